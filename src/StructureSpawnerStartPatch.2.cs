using BepInEx.Logging;
using HarmonyLib;

namespace MuckShrineOfTheMountain;

/// <summary>
/// Places the shrines after <c>StructureSpawner.Start</c> has run.
/// </summary>
[HarmonyPatch(typeof(StructureSpawner), "Start")]
internal static class StructureSpawnerStartPatch
{
    /// <summary>
    /// Exceptions are caught and logged so a placement failure does not break the game's own Start.
    /// </summary>
    private static void Postfix(StructureSpawner __instance)
    {
        try
        {
            MountainWorld.PlaceOnce(__instance);
        }
        catch (System.Exception ex)
        {
            MountainPlugin.Log.LogError("Shrine of the Mountain placement failed: " + ex);
        }
    }
}
