namespace Galviren
{
    /// <summary>
    /// Druh vytlaceny oddelovacov
    /// </summary>
    public enum PrintMode
    {
        /// <summary>
        /// Number of lines used for a separator.
        /// </summary>
        OneLine = 1,
        TwoLine = 2
    }
}
