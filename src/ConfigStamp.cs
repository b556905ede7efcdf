namespace MuckShrineOfTheMountain
{
    // One token for the config, folded the same way on every client. Placement and the boss fight
    // both depend on it, so two clients with the same code are the same game as far as the mod is
    // concerned. FNV rather than the .NET string hash, which differs between runtimes. Scaled
    // values are folded as integers so nothing here is a float.
    internal static class ConfigStamp
    {
        public static string Code(int count, int spacingCm, int uses,
            int perThousand, int maxFactorThousand, int dropsPerStack, int white, int blue, int orange)
        {
            // FNV-1a 32-bit offset basis. Any change to it, to the prime or to the order of the
            // Mix calls changes every code.
            uint h = 2166136261u;
            h = Mix(h, count);
            h = Mix(h, spacingCm);
            h = Mix(h, uses);
            h = Mix(h, perThousand);
            h = Mix(h, maxFactorThousand);
            h = Mix(h, dropsPerStack);
            h = Mix(h, white);
            h = Mix(h, blue);
            h = Mix(h, orange);
            // Eight uppercase hex digits, fixed width, so codes can be compared by eye.
            return h.ToString("X8");
        }

        /// <summary>
        /// Negative values are reinterpreted as uint, so -1 folds as 0xFFFFFFFF and never throws.
        /// </summary>
        static uint Mix(uint h, int value) { h ^= (uint)value; return h * 16777619u; }
    }
}
