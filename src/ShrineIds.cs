namespace MuckShrineOfTheMountain
{
    /// <summary>
    /// Our own ids: the range from <see cref="Base"/> spanning
    /// <see cref="Span"/> values.
    /// </summary>
    internal static class ShrineIds
    {
        /// <summary>
        /// Base + Span stays below int.MaxValue, so the range check cannot overflow.
        /// </summary>
        public const int Base = 1_400_000_000;
        public const int Span = 1_000_000;

        /// <summary>
        /// Stays inside the range only while attempt is between 0 and Span - 1.
        /// </summary>
        public static int For(int attempt)
        {
            return Base + attempt;
        }

        public static bool IsOurs(int id)
        {
            return id >= Base && id < Base + Span;
        }
    }
}
