namespace Tools
{
    /// <summary>
    /// Text helpers called as extension methods.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text between the first <paramref name="from"/> and the next <paramref name="to"/> (to the end
        /// when <paramref name="to"/> does not follow); null when <paramref name="from"/> is not in the text.
        /// </summary>
        public static string Substring(this string text, string from, string to)
        {
            int start = text.IndexOf(from, StringComparison.Ordinal);
            if (start < 0)
                return null;
            start += from.Length;
            int end = text.IndexOf(to, start, StringComparison.Ordinal);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }
    }
}
