namespace MuckShrineOfTheMountain
{
    // What the next boss fight is offered, or nothing. Values, so nothing here touches Unity.
    internal readonly struct FightBuff
    {
        public readonly bool Active;
        public readonly int Stacks;
        public readonly float Factor;
        public readonly int BonusDrops;

        public FightBuff(bool active, int stacks, float factor, int bonusDrops)
        {
            Active = active;
            Stacks = stacks;
            Factor = factor;
            BonusDrops = bonusDrops;
        }

        /// <summary>
        /// default(FightBuff) has Active false and Factor 0. Callers must check Active before using
        /// Factor.
        /// </summary>
        public static FightBuff None { get { return new FightBuff(); } }
    }

    internal static class MountainMath
    {
        // Multiplied health and damage have to stay representable in a float and, more
        // importantly, must not drown the encounter.
        public const int MaxBonusDrops = 12;
        public const float DefaultMaxFactor = 8f;

        // One boss fight is offered every pending stack, or nothing.
        // Only a boss on a boss night with no guardian type takes it.
        public static FightBuff Offer(int stacks, bool bossNight, int guardianType, float perStack,
            int dropsPerStack, float maxFactor = DefaultMaxFactor)
        {
            // Any guardian type of 0 or more means not a plain boss. Only a negative type takes
            // the buff.
            if (stacks <= 0 || !bossNight || guardianType >= 0) return FightBuff.None;
            return new FightBuff(true, stacks, Factor(stacks, perStack, maxFactor), BonusDrops(stacks, dropsPerStack));
        }

        public static float Factor(int stacks, float perStack, float maxFactor = DefaultMaxFactor)
        {
            if (stacks <= 0 || perStack <= 0f || float.IsInfinity(perStack)) return 1f;
            // For example, 3 stacks at 1.0 give 4, and 128 stacks at 4 give 513, which is capped
            // to 8.
            float raw = 1f + stacks * perStack;
            if (float.IsNaN(raw) || float.IsInfinity(raw) || raw < 1f) return 1f;
            float cap = maxFactor;
            // !(cap >= 1f) also catches NaN, so the later NaN test is redundant but harmless.
            if (!(cap >= 1f) || float.IsNaN(cap) || float.IsInfinity(cap)) cap = DefaultMaxFactor;
            return raw > cap ? cap : raw;
        }

        public static int BonusDrops(int stacks, int dropsPerStack)
        {
            if (stacks <= 0 || dropsPerStack <= 0) return 0;
            // long keeps stacks times dropsPerStack from overflowing before the cap. For example,
            // 5 stacks at 3 per stack give 15, capped to 12.
            long raw = (long)stacks * dropsPerStack;
            return raw > MaxBonusDrops ? MaxBonusDrops : (int)raw;
        }

        // newMulti = incoming * factor, so a NaN or infinite operand hands back the incoming
        // multiplier unchanged rather than producing NaN or an invincible boss.
        public static float ScaledMultiplier(float incoming, float factor)
        {
            if (float.IsNaN(incoming) || float.IsInfinity(incoming)) return incoming;
            if (float.IsNaN(factor) || float.IsInfinity(factor) || factor <= 0f) return incoming;
            return incoming * factor;
        }
    }
}
