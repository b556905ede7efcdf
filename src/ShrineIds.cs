namespace MuckShrineOfTheMountain
{
    // The shrine network id only has to agree on both sides. 7919 keeps these clear of the
    // id numbers the game and SpawnEverthing use for bosses and fish.
    internal static class ShrineIds
    {
        public static int For(int attempt)
        {
            // 7919 is prime, so the ids are spread out. The OR keeps attempt values small enough
            // to stay below 0x7100000.
            return 0x7100000 | (attempt * 7919);
        }
    }
}
