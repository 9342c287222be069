namespace Tools
{
    /// <summary>
    /// Collection and text helpers called as extension methods.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>True when the sequence is not null and holds an item.</summary>
        public static bool HasAny<T>(this IEnumerable<T> list) => list != null && list.Any();

        /// <summary>True when the sequence is not null and holds an item that matches.</summary>
        public static bool HasAny<T>(this IEnumerable<T> list, Func<T, bool> predicate) => list != null && list.Any(predicate);

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }
}
