namespace MuckShrineOfTheMountain;

/// <summary>
/// What to do when a map is loaded.
/// Kept free of Unity types.
/// </summary>
internal enum PlaceKind
{
    NewWorld,
    NewMap,
    AlreadyPlaced,
    MissingManager
}

internal static class WorldGate
{
    /// <summary>
    /// A missing manager takes precedence over everything else; only the same manager with the same
    /// seed skips placement.
    /// </summary>
    public static PlaceKind Decide(bool hasManager, bool sameManager, bool sameSeed)
    {
        if (!hasManager)
        {
            return PlaceKind.MissingManager;
        }

        if (sameManager && sameSeed)
        {
            return PlaceKind.AlreadyPlaced;
        }

        // The same manager with a new seed is a new map. A different manager is a new world.
        return sameManager ? PlaceKind.NewMap : PlaceKind.NewWorld;
    }
}
