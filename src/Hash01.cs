namespace MuckShrineOfTheMountain
{
    // Tiny deterministic [0,1) used for map placement. splitmix64. No floats are involved in the
    // hash itself.
    internal static class Hash01
    {
        public static ulong SplitMix64(ulong x)
        {
            ulong z = x + 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        // a (x), b (z), c (attempt) -> a double in [0,1).
        public static double Of(int a, int b, int c)
        {
            // Sign-extension is avoided by going through uint. For example, a=-1 gives 0xFFFFFFFF
            // in the high half, not a full 64-bit -1.
            ulong key = ((ulong)(uint)a << 32) | (uint)b;
            // Hashing twice with c folded between keeps nearby attempts on the same x and z from
            // giving correlated values.
            ulong h = SplitMix64(SplitMix64(key) ^ (uint)c);
            // The top 53 bits fill a double's mantissa exactly, so the result is below 1.0 and
            // never reaches it.
            return (h >> 11) * (1.0 / 9007199254740992.0); // 2^53 = 9007199254740992
        }
    }
}
