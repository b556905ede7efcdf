/*
 * Builds every string the mod shows or logs. Activation and Payout lines begin with fixed heads
 * that IsOurs looks for, which lets ChatEchoPatch tell the mod's own chat lines from anyone
 * else's. Activation passes the name through Player and the whole line through Fit. Spot and Armed
 * format with the invariant culture, so decimals use a point on any locale.
 */
using System;
using System.Globalization;

namespace MuckShrineOfTheMountain
{
    // Pure string work, no Unity, so the prompt, the chat lines and the log lines can be tested.
    internal static class MountainText
    {
        // Longest line sent to chat.
        public const int ChatMax = 120;

        /// <summary>
        /// Changing either head changes which chat lines IsOurs matches and therefore which lines
        /// the echo gate filters.
        /// </summary>
        public const string ActivationHead = "Shrine of the Mountain: ";
        public const string PayoutHead = "The mountain boss falls.";

        public static string Prompt(bool spent)
        {
            return spent ? "Shrine of the Mountain (spent)" : "Shrine of the Mountain (free)";
        }

        // Blank or hostile display names cannot reach the vanilla chat as-is.
        public static string Player(string name)
        {
            const string fallback = "Someone";
            if (string.IsNullOrWhiteSpace(name)) return fallback;
            // Carriage returns and line feeds become spaces, and the name is trimmed. Past 40
            // characters it is cut and trimmed again.
            name = name.Replace('\r', ' ').Replace('\n', ' ').Trim();
            if (name.Length > 40) name = name.Substring(0, 40).Trim();
            return name.Length == 0 ? fallback : name;
        }

        public static string Activation(string playerName, int stacks, int usesLeftHere)
        {
            string name = Player(playerName);
            string stackWord = stacks == 1 ? "stack" : "stacks";
            // With usesLeftHere at 0 or below the tail is "It is spent.", with 1 it is "1 use left
            // here.", and with 3 it is "3 uses left here."
            string tail = usesLeftHere <= 0 ? "It is spent."
                : usesLeftHere == 1 ? "1 use left here."
                : usesLeftHere + " uses left here.";
            // For a blank name, 2 stacks and 1 use left, this gives "Shrine of the Mountain:
            // Someone added a stack (2 stacks on the next boss). 1 use left here." That is 91
            // characters, so Fit leaves it whole.
            return Fit(ActivationHead + name + " added a stack (" + stacks + " " + stackWord +
                " on the next boss). " + tail);
        }

        public static string Payout(int dropped)
        {
            // Null for zero or fewer drops makes BossLootPatch send no chat line.
            if (dropped <= 0) return null;
            if (dropped == 1) return PayoutHead + " An extra powerup spills out.";
            return PayoutHead + " " + dropped + " extra powerups spill out.";
        }

        // One format for the spot log line.
        public static string Spot(float standX, float standY, float standZ, float aimX, float aimY,
            float aimZ)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Shrine of the Mountain spot {0:0.0} {1:0.0} {2:0.0} {3:0.0} {4:0.0} {5:0.0}",
                standX, standY, standZ, aimX, aimY, aimZ);
        }

        public static string Placed(int count, int seed)
        {
            return "Placed " + count + " Shrines of the Mountain (seed " + seed + ")";
        }

        public static string Armed(int mobId, float factor, int stacks)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Shrine of the Mountain armed boss {0} x{1:0.00} ({2} stacks).",
                mobId, factor, stacks);
        }

        // The echo patch only swallows lines we poured ourselves.
        public static bool IsOurs(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;
            // A message qualifies by its start alone, whoever sent it.
            return message.StartsWith(ActivationHead) || message.StartsWith(PayoutHead);
        }

        // Lines that start with a reserved chat command prefix.
        public static bool UsesReservedPrefix(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;
            return message.StartsWith("~sv") || message.StartsWith("~wr");
        }

        public static string Fit(string line)
        {
            if (string.IsNullOrEmpty(line)) return "";
            // Longer lines are cut to exactly 120 characters with no marker, and null or empty
            // input becomes an empty string.
            return line.Length <= ChatMax ? line : line.Substring(0, ChatMax);
        }
    }
}
