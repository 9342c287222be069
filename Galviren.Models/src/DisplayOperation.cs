namespace Galviren
{
    /// <summary>
    /// Operacie pri zaznamenavani do zobrazovaca.
    /// </summary>
    [Flags]
    public enum DisplayOperation
    {
        /// <summary>
        /// None (0) records nothing. The values can be combined bitwise.
        /// </summary>
        None = 0,
        /// <summary>
        /// Total, Items and Payments combined: 1 | 2 | 4 = 7.
        /// </summary>
        All = Total | Items | Payments,
        /// <summary>
        /// Cela suma dokladu.
        /// </summary>
        Total = 1,
        /// <summary>
        /// Polozky dokladu.
        /// </summary>
        Items = 2,
        /// <summary>
        /// Platby.
        /// </summary>
        Payments = 4
    }
}
