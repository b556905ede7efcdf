using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace MuckShrineOfTheMountain;

/// <summary>
/// Scales the next boss spawned by the server when the ledger holds an
/// armed buff, and records which mob received it.
/// </summary>
[HarmonyPatch(typeof(MobSpawner), nameof(MobSpawner.ServerSpawnNewMob))]
internal static class SpawnBossPatch
{
    /// <summary>
    /// Carries the buff from Prefix to the matching Postfix. It is safe only because spawning runs
    /// on one thread with no reentry between the two.
    /// </summary>
    private static FightBuff pending = FightBuff.None;

    /// <summary>
    /// Runs after the named patches and at very low priority, so __3 already holds their changes
    /// when it is scaled.
    /// </summary>
    [HarmonyAfter("obnozo.muck.ror2enemies", "obnozo.muck.artifactofthenight")]
    [HarmonyPriority(Priority.VeryLow)]
    private static void Prefix(ref float __3, Mob.BossType __5, int __6)
    {
        // Cleared before anything that can return, or a scale from a
        // spawn we failed on would be committed by the next one.
        pending = FightBuff.None;
        try
        {
            // Only the host scales spawns; clients return with pending already cleared.
            if (!LocalClient.serverOwner || MountainPlugin.Ledger == null || MountainPlugin.Cfg == null)
            {
                return;
            }

            // Frees the armed slot when its mob has despawned, so a new boss can take the buff.
            MountainPlugin.Ledger.ReleaseIfGone(MobStillThere(MountainPlugin.Ledger.ArmedMobId));
            var buff = MountainPlugin.Ledger.Peek(
                __5 == Mob.BossType.BossNight,
                __6,
                MountainPlugin.Cfg.BonusPerStack.Value,
                MountainPlugin.Cfg.BonusDropsPerStack.Value,
                MountainPlugin.Cfg.MaxFactor.Value);
            if (!buff.Active)
            {
                return;
            }

            // Scales the multiplier passed into the original method, so the original spawns the
            // boss already scaled.
            __3 = MountainMath.ScaledMultiplier(__3, buff.Factor);
            pending = buff;
        }
        catch (System.Exception ex)
        {
            pending = FightBuff.None;
            MountainPlugin.Log.LogError("Shrine of the Mountain boss scale failed: " + ex);
        }
    }

    /// <summary>
    /// __0 is treated as the new mob id. Commit happens only after the mob exists, so stacks are
    /// not spent on a failed spawn.
    /// </summary>
    private static void Postfix(int __0)
    {
        var buff = pending;
        // Cleared before use, so one buff can never be committed twice.
        pending = FightBuff.None;
        if (!buff.Active)
        {
            return;
        }

        try
        {
            if (!MobStillThere(__0))
            {
                // The spawned mob cannot be found, so nothing is committed
                // and the stacks stay.
                MountainPlugin.Log.LogWarning("Shrine of the Mountain scaled a spawn but mob "
                    + __0 + " was not in MobManager.mobs. Stacks were kept.");
                return;
            }

            MountainPlugin.Ledger.Commit(__0, buff);
            MountainPlugin.Log.LogInfo(MountainText.Armed(__0, buff.Factor, buff.Stacks));
        }
        catch (System.Exception ex)
        {
            MountainPlugin.Log.LogError("Shrine of the Mountain could not arm boss " + __0 + ": " + ex);
        }
    }

    private static bool MobStillThere(int mobId)
    {
        // Negative ids are taken to mean "no mob".
        if (mobId < 0)
        {
            return false;
        }

        var manager = MobManager.Instance;
        return manager != null && manager.mobs != null && manager.mobs.TryGetValue(mobId, out var mob)
               && mob != null;
    }
}
