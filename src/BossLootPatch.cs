using System;
using HarmonyLib;
using UnityEngine;

namespace MuckShrineOfTheMountain
{
    // Paid at the moment the next boss is killed, and only then. BossLoot is the game's own boss
    // drop; we hang a few powerups off it. Postfix so the vanilla drop has already happened.
    [HarmonyPatch(typeof(LootExtra), nameof(LootExtra.BossLoot))]
    static class BossLootPatch
    {
        /// <summary>
        /// __0 is the transform the game drops the loot around and __1 the boss type. They are
        /// taken by position, so their order has to follow BossLoot's own parameter list.
        /// </summary>
        static void Postfix(Transform __0, Mob.BossType __1)
        {
            try
            {
                // Only the host owns the ledger and spawns items. A client that paid out as well
                // would drop a second set of powerups.
                if (!LocalClient.serverOwner || MountainPlugin.Ledger == null) return;
                bool boss = __1 == Mob.BossType.BossNight;
                // -1 when no live mob matches. The ledger never arms -1, so such a drop never
                // pays.
                int mobId = DyingBossId(__0);

                int drops;
                if (!MountainPlugin.Ledger.TryTakeReward(boss, mobId, out drops))
                {
                    // A boss night with an armed fight on a different mob is logged so a missed
                    // payout can be traced. The armed fight stays armed.
                    if (boss && MountainPlugin.Ledger.Armed && mobId != MountainPlugin.Ledger.ArmedMobId)
                        MountainPlugin.Log.LogInfo("Shrine of the Mountain skipped boss " + mobId +
                            "; stacked boss is " + MountainPlugin.Ledger.ArmedMobId + ".");
                    return;
                }

                // With a null transform the drops land around the world origin rather than
                // failing.
                Vector3 at = __0 != null ? __0.position : Vector3.zero;
                MountainConfig cfg = MountainPlugin.Cfg;
                // Without a config the weights fall back to the config defaults of 1, 3 and 1.
                float white = cfg != null ? cfg.BonusWhite.Value : 1f;
                float blue = cfg != null ? cfg.BonusBlue.Value : 3f;
                float orange = cfg != null ? cfg.BonusOrange.Value : 1f;

                int done = MountainPayout.Pay(drops, white, blue, orange, at);
                MountainPlugin.Log.LogInfo("Shrine of the Mountain paid " + done + " bonus powerups.");

                // Payout returns null when nothing dropped, so a failed payout puts no line in
                // chat.
                string line = MountainText.Payout(done);
                if (line == null) return;
                ServerSend.SendChatMessage(-1, "", line);
                ChatBox box = ChatBox.Instance;
                // The host appends its own copy. ChatEchoPatch lets one copy through and swallows
                // the echo of the broadcast.
                if (box != null) box.AppendMessage(-1, line, "");
            }
            catch (Exception e)
            {
                // An exception inside a postfix would disturb the game's own loot path, so it is
                // logged and swallowed.
                MountainPlugin.Log.LogError("Shrine of the Mountain boss loot failed: " + e);
            }
        }

        // Match the transform the game just gave LootExtra.BossLoot to a live mob, by identity or
        // containment, because loot is spawned around the corpse rather than on it.
        internal static int DyingBossId(Transform drop)
        {
            if (drop == null) return -1;
            MobManager mobs = MobManager.Instance;
            if (mobs == null || mobs.mobs == null) return -1;

            foreach (var pair in mobs.mobs)
            {
                Mob m = pair.Value;
                if (m == null) continue;
                Transform t = m.transform;
                // IsChildOf also returns true when drop is t itself. The identity test only avoids
                // that call for the common case.
                if (t == drop || drop.IsChildOf(t)) return pair.Key;
            }
            return -1;
        }
    }
}
