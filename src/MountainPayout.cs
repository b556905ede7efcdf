using System;
using System.Collections.Generic;
using UnityEngine;

namespace MuckShrineOfTheMountain
{
    // The game's own powerup drop, pointed at the boss instead of the sky. Split out of the boss
    // loot patch.
    internal static class MountainPayout
    {
        // A ring so the drops do not stack inside one another.
        public static void Offset(int index, out float x, out float z)
        {
            // The golden angle in radians. Successive drops spiral around the ring instead of
            // repeating the same spots.
            double angle = index * 2.399963229728653; // golden angle, so no two in line
            // Every drop sits 1.6 units from the corpse. Only the angle changes.
            x = (float)(Math.Cos(angle) * 1.6);
            z = (float)(Math.Sin(angle) * 1.6);
        }

        // Powerups come from the game, through the game's own weighting, so the white, blue and
        // orange weights are the knob.
        public static int Pay(int count, float white, float blue, float orange, Vector3 at)
        {
            if (count <= 0) return 0;

            ItemManager items = ItemManager.Instance;
            // ReferenceEquals skips Unity's overloaded == on purpose, so only a truly missing
            // instance counts.
            if (ReferenceEquals(items, null))
            {
                MountainPlugin.Log.LogWarning("Shrine of the Mountain bonus skipped: ItemManager.Instance is not set.");
                return 0;
            }

            int dropped = 0;
            // One failed drop is logged and the loop moves on. The return value counts only the
            // drops that actually happened.
            for (int i = 0; i < count; i++)
            {
                try
                {
                    if (DropOne(items, white, blue, orange, at, i)) dropped += 1;
                }
                catch (Exception e)
                {
                    MountainPlugin.Log.LogError("Shrine of the Mountain bonus drop " + (i + 1) + " failed: " + e);
                }
            }
            return dropped;
        }

        static bool DropOne(ItemManager items, float white, float blue, float orange, Vector3 at,
            int index)
        {
            Powerup powerup = items.GetRandomPowerup(white, blue, orange);
            if (powerup == null)
            {
                MountainPlugin.Log.LogWarning("Shrine of the Mountain bonus: GetRandomPowerup returned nothing.");
                return false;
            }

            Dictionary<int, GameObject> list = items.list;
            int id;
            int skipped;
            // GetNextId may hand out ids that are already present in ItemManager.list. Taken ids
            // are skipped, for up to 1000 tries.
            if (!ObjectIds.TryMint(items.GetNextId, i => list != null && list.ContainsKey(i), ObjectIds.MaxTries,
                out id, out skipped))
            {
                MountainPlugin.Log.LogError("Shrine of the Mountain bonus skipped: item ids are already in ItemManager.list.");
                return false;
            }
            if (skipped > 0)
                MountainPlugin.Log.LogWarning("Shrine of the Mountain bonus skipped " + skipped +
                    " taken item ids, using " + id + ".");

            float ox, oz;
            Offset(index, out ox, out oz);
            // Raised 0.5 so the item spawns above the ground instead of in it.
            Vector3 spot = at + new Vector3(ox, 0.5f, oz);

            // The host drops locally with the same id it sends to clients, so every copy of the
            // item shares one id.
            items.DropPowerupAtPosition(powerup.id, spot, id);
            ServerSend.DropPowerupAtPosition(powerup.id, id, spot);
            return true;
        }
    }
}
