namespace MuckShrineOfTheMountain
{
    internal enum PlaceKind
    {
        Skip,
        MissingManager,
        AlreadyPlaced,
        NewWorld,
        NewMap,
    }

    internal static class WorldGate
    {
        // The instance check runs before the seed check. On the real world the ResourceManager from
        // the previous world is gone before its replacement fires Start, so a seed-only check would
        // never reset and trees would stay un-grown for the whole session.
        public static PlaceKind Decide(bool managerIsAlive, bool sameManager, bool sameSeed)
        {
            // A missing manager is checked first, so a null instance never counts as a new world.
            if (!managerIsAlive) return PlaceKind.MissingManager;
            if (sameManager && sameSeed) return PlaceKind.AlreadyPlaced;
            // A new instance is always a new world, whatever the seed says.
            if (!sameManager) return PlaceKind.NewWorld;
            // Same manager with a new seed means a new map, for example a Wave Run island, and
            // stacks carry over.
            return PlaceKind.NewMap;
        }
    }
}
