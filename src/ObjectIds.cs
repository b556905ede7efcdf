using System;

namespace MuckShrineOfTheMountain
{
    // Mints an id that is not already taken, skipping the ones that are.
    internal static class ObjectIds
    {
        public const int MaxTries = 1000;

        // Gives up after maxTries rather than spinning forever.
        public static bool TryMint(Func<int> next, Func<int, bool> isTaken, int maxTries,
            out int id, out int skipped)
        {
            if (next == null) throw new ArgumentNullException("next");
            if (isTaken == null) throw new ArgumentNullException("isTaken");

            skipped = 0;
            for (int i = 0; i < maxTries; i++)
            {
                // Each try consumes one id from next, even the ones that turn out to be taken.
                id = next();
                if (!isTaken(id)) return true;
                skipped++;
            }
            // On failure, id is -1 and skipped equals maxTries.
            id = -1;
            return false;
        }
    }
}
