/*
 * Places shrines once per map when the top-level StructureSpawner starts. WorldGate.Decide
 * compares the live ResourceManager and seed with those remembered in static fields, and the
 * ledger and echo gate are reset to match. Seeded candidates are then kept if spaced, hit by a ray
 * onto terrain and judged grass.
 */
using System.Collections.Generic;

namespace MuckShrineOfTheMountain
{
    internal static class MountainWorld
    {
        // One placement set per map cycle. StructureSpawner.Start can fire more than once, so
        // placement is gated on the decision, not on Start firing.
        static ResourceManager placedFor;
        static int placedSeed;
        static readonly List<(double x, double z)> placed = new List<(double x, double z)>();
        static bool warnedMissingManager;

        public static void PlaceOnce(StructureSpawner spawner)
        {
            ResourceManager resources = ResourceManager.Instance;
            int seed = GameManager.GetSeed();

            // sameManager is false whenever the manager is missing. The first call, with placedFor
            // null, is NewWorld. The same manager and seed again is AlreadyPlaced, and the same
            // manager with a new seed is NewMap.
            switch (WorldGate.Decide(
                !ReferenceEquals(resources, null),
                !ReferenceEquals(resources, null) && placedFor == resources,
                placedSeed == seed))
            {
                case PlaceKind.Skip:
                    return;
                case PlaceKind.MissingManager:
                    if (!warnedMissingManager)
                    {
                        warnedMissingManager = true;
                        MountainPlugin.Log.LogWarning("Shrine of the Mountain skipped placement: ResourceManager.Instance is null.");
                    }
                    return;
                case PlaceKind.AlreadyPlaced:
                    return;
                // A new world clears every pending stack and the echo memory, while a new map only
                // returns an armed boss's stacks to the pool.
                case PlaceKind.NewWorld:
                    MountainPlugin.Ledger.OnNewWorld();
                    MountainPlugin.Echo.Reset();
                    break;
                case PlaceKind.NewMap:
                    MountainPlugin.Ledger.OnNewMap();
                    break;
            }

            // These are recorded before the loop, so a later Start for this manager and seed
            // returns AlreadyPlaced even if fewer shrines were built.
            placedFor = resources;
            placedSeed = seed;
            placed.Clear();
            warnedMissingManager = false;

            float half = Placement.HalfExtent(MapGenerator.mapChunkSize, spawner.worldScale);
            MountainConfig cfg = MountainPlugin.Cfg;
            int want = Placement.ClampCount(cfg.Count.Value);
            float spacing = cfg.MinSpacing.Value;
            int uses = cfg.Uses.Value;
            // Eight attempts per wanted shrine means Count 2 gives 16 tries. Rejected spots use up
            // tries, so made can end below want.
            int attempts = want * 8;

            int made = 0;
            for (int attempt = 0; attempt < attempts && made < want; attempt++)
            {
                (double x, double z) xz = Placement.Candidate(seed, attempt, half);
                if (!Placement.FarEnough(placed, xz.x, xz.z, spacing)) continue;

                // The ray starts 200 units up, reaches 500 down and only hits the spawner's
                // terrain mask.
                if (!UnityEngine.Physics.Raycast(
                    new UnityEngine.Vector3((float)xz.x, 200f, (float)xz.z),
                    UnityEngine.Vector3.down, out UnityEngine.RaycastHit hit, 500f,
                    spawner.whatIsTerrain)) continue;

                float ground = hit.point.y;
                bool grass = WorldUtility.WorldHeightToBiome(ground) == TextureData.TerrainType.Grass;
                // The biome is also sampled BiomeMargin below and above the hit, and InsideGrass
                // judges the three results.
                bool low = WorldUtility.WorldHeightToBiome(ground - Placement.BiomeMargin) == TextureData.TerrainType.Grass;
                bool high = WorldUtility.WorldHeightToBiome(ground + Placement.BiomeMargin) == TextureData.TerrainType.Grass;
                if (!Placement.InsideGrass(grass, low, high)) continue;

                // The id comes from the attempt index rather than from made, so rejected attempts
                // leave gaps in the ids.
                MountainShrine.Build(ShrineIds.For(attempt), hit.point, uses);
                placed.Add(xz);
                made++;

                // Log where the player will stand, facing the shrine.
                float standX, standY, standZ, aimX, aimY, aimZ;
                Placement.StandAndAim(hit.point.x, hit.point.y, hit.point.z,
                    out standX, out standY, out standZ, out aimX, out aimY, out aimZ);
                MountainPlugin.Log.LogInfo(MountainText.Spot(standX, standY, standZ, aimX, aimY, aimZ));
            }

            MountainPlugin.Log.LogInfo(MountainText.Placed(made, seed));
            MountainPlugin.Log.LogInfo("Shrine of the Mountain config " + cfg.Code() + ".");
        }
    }
}
