namespace MuckShrineOfTheMountain;

/// <summary>
/// How many uses are left, and the decision to spend one.
/// The count starts at zero or above and never falls below zero.
/// </summary>
internal sealed class ShrineUses
{
    public ShrineUses(int uses)
    {
        // Negative starting counts are clamped to zero.
        Left = uses < 0 ? 0 : uses;
    }

    public int Left { get; private set; }

    public bool Spent
    {
        get { return Left <= 0; }
    }

    public bool TrySpend()
    {
        // Never decrements below zero; returns false when nothing is left.
        if (Left <= 0)
        {
            return false;
        }

        Left--;
        return true;
    }
}
