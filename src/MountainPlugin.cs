using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace MuckShrineOfTheMountain
{
    [BepInPlugin(Guid, Name, Version)]
    public class MountainPlugin : BaseUnityPlugin
    {
        public const string Guid = "example.muck.shrineofthemountain";
        public const string Name = "Shrine of the Mountain";
        public const string Version = "0.1.0";

        internal static ManualLogSource Log;
        internal static MountainConfig Cfg;

        // Shared by every host class so the main world and every Wave Run island answer to one
        // ledger, and a boss armed on one of them is released rather than kept armed forever.
        internal static MountainLedger Ledger = new MountainLedger();
        internal static EchoGate Echo = new EchoGate();

        void Awake()
        {
            Log = Logger;
            Cfg = new MountainConfig(Config);
            Ledger = new MountainLedger();
            Echo = new EchoGate();

            Harmony harmony = new Harmony(Guid);

            // Placement is the only required hook. If it fails, the other patches are not applied
            // at all.
            if (!TryPatch(harmony, typeof(StructureSpawnerStartPatch)))
            {
                Log.LogError("Shrine of the Mountain " + Version + " could not hook world generation. No shrines will appear.");
                return;
            }

            // These three complete the bonus. Without them the shrines still appear, so a failure
            // is logged, not a reason to unpatch the part that works.
            if (!TryPatch(harmony, typeof(SpawnBossPatch)))
                Log.LogError("Shrine of the Mountain could not hook boss spawns. Shrines will not toughen the next boss.");
            if (!TryPatch(harmony, typeof(BossLootPatch)))
                Log.LogError("Shrine of the Mountain could not hook boss loot. A stacked boss will not drop the bonus powerups.");
            if (!TryPatch(harmony, typeof(ChatEchoPatch)))
                Log.LogWarning("Shrine of the Mountain could not hook chat. The host can see an activation line twice.");

            Log.LogInfo("Shrine of the Mountain " + Version + " loaded. Config " + Cfg.Code() + ".");
        }

        static bool TryPatch(Harmony harmony, Type patchClass)
        {
            try
            {
                // Each class is patched separately, so one bad target does not stop the others.
                harmony.CreateClassProcessor(patchClass).Patch();
                return true;
            }
            catch (Exception e)
            {
                Log.LogError("Shrine of the Mountain failed to patch " + patchClass.Name + ": " + e);
                return false;
            }
        }
    }
}
