using HarmonyLib;

namespace MuckShrineOfTheMountain
{
    // Postfix, not Prefix. Start is still generating the other structures and none of them reads
    // the terrain, so this is an ordering choice rather than a requirement.
    [HarmonyPatch(typeof(StructureSpawner), nameof(StructureSpawner.Start))]
    static class StructureSpawnerStartPatch
    {
        static void Postfix(StructureSpawner __instance)
        {
            if (__instance == null) return;
            // This only acts on the spawner with no chunk size and world scale 1. Any other
            // instance is skipped.
            if (__instance.ChunkSize > 0 || __instance.worldScale != 1) return;

            // A placement error is logged and kept from reaching StructureSpawner.Start.
            try { MountainWorld.PlaceOnce(__instance); }
            catch (System.Exception e)
            {
                MountainPlugin.Log.LogError("Shrine of the Mountain placement failed: " + e);
            }
        }
    }
}
