namespace MuckShrineOfTheMountain
{
    // Use count for one shrine. Each client keeps one for the prompt and the grey-out; the host
    // keeps another for what it charges.
    internal sealed class ShrineUses
    {
        public int Left { get; private set; }
        public int Max { get; private set; }
        public bool Spent { get { return Left <= 0; } }

        public ShrineUses(int max)
        {
            // Values below 1 are raised to 1. Every shrine starts with at least one use.
            Max = max < 1 ? 1 : max;
            Left = Max;
        }

        public bool TrySpend()
        {
            if (Left <= 0) return false;
            Left -= 1;
            return true;
        }
    }
}
