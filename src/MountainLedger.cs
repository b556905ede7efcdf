namespace MuckShrineOfTheMountain
{
    // The pending-fight ledger, kept free of Unity so it can be tested. The host owns one.
    //
    // Nothing about a pending fight is remembered past the one boss it was offered on, which keeps
    // the boss, its loot and its acknowledgement from meeting a leftover by accident.
    internal sealed class MountainLedger
    {
        /// <summary>
        /// These are stacks waiting for a boss that has not been armed yet. Armed stacks have
        /// already been moved out of this count.
        /// </summary>
        public int Stacks { get; private set; }

        /// <summary>
        /// -1 means unarmed. Any mob id of 0 or more counts as armed, so mob ids have to be
        /// non-negative.
        /// </summary>
        public int ArmedMobId { get; private set; } = -1;
        public int ArmedStacks { get; private set; }
        public float ArmedFactor { get; private set; }
        public int ArmedDrops { get; private set; }

        public bool Armed { get { return ArmedMobId >= 0; } }

        // The pending bonus from another shrine adds to whatever is already waiting.
        public int AddStack()
        {
            Stacks += 1;
            return Stacks;
        }

        // The boss that was armed has left without paying out. Its bonus comes back for the next
        // boss instead of being spent on something it never became.
        public void ReleaseIfGone(bool stillPresent)
        {
            if (!Armed || stillPresent) return;
            // The armed stacks are returned in full. A stack added while the boss was alive is
            // kept alongside them.
            Stacks += ArmedStacks;
            ClearArmed();
        }

        // Answers only when one fight can be armed. A second boss while one is armed is an
        // ordinary spawn and never takes a fight that is already waiting.
        public FightBuff Peek(bool bossNight, int guardianType, float perStack, int dropsPerStack,
            float maxFactor = MountainMath.DefaultMaxFactor)
        {
            if (Armed) return FightBuff.None;
            return MountainMath.Offer(Stacks, bossNight, guardianType, perStack, dropsPerStack, maxFactor);
        }

        public void Commit(int mobId, FightBuff buff)
        {
            // A second Commit while armed is ignored, so the first boss keeps the fight.
            if (!buff.Active || Armed) return;

            int spent = buff.Stacks;
            // This guards against a buff built from more stacks than are now pending. Stacks never
            // goes negative.
            if (spent > Stacks) spent = Stacks;
            Stacks -= spent;

            ArmedMobId = mobId;
            // The buff's own count is recorded, not the clamped amount spent. A release therefore
            // returns what the buff claimed.
            ArmedStacks = buff.Stacks;
            ArmedFactor = buff.Factor;
            ArmedDrops = buff.BonusDrops;
        }

        // Consumes the armed fight exactly when this is the boss that was offered a buff, on a
        // boss fight, and it dies. Anything else leaves it armed.
        public bool TryTakeReward(bool bossNight, int mobId, out int drops)
        {
            drops = 0;
            // A non-boss death, or a different mob, leaves the fight armed for the right boss.
            if (!bossNight || !Armed || mobId != ArmedMobId) return false;
            drops = ArmedDrops;
            ClearArmed();
            return true;
        }

        // A new world is a new map cycle. Whatever was left pending belongs to a mountain that no
        // longer exists.
        public void OnNewWorld()
        {
            // Unlike OnNewMap, this drops the armed stacks instead of returning them.
            Stacks = 0;
            ClearArmed();
        }

        // A new map keeps the character and its inventory, so stacks taken on the way out still
        // describe the run in front of you. Only an armed fight on a map that is gone is released.
        public void OnNewMap()
        {
            // Passing false always releases. The armed boss cannot survive a map change.
            ReleaseIfGone(false);
        }

        void ClearArmed()
        {
            ArmedMobId = -1;
            ArmedStacks = 0;
            ArmedFactor = 0f;
            ArmedDrops = 0;
        }
    }
}
