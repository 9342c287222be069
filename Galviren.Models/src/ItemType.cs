namespace Galviren
{
    /// <summary>
    /// There is no value 4. Undefined (999) lies outside the item codes, and an unset field holds
    /// 0, which matches no name.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Normalna platba, predaj.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// Text.
        /// </summary>
        TextItem = 2,
        /// <summary>
        /// Oddelovac.
        /// </summary>
        SeparatorItem = 3,
        /// <summary>
        /// Celkova suma dokladu.
        /// </summary>
        TotalSumar = 5,
        /// <summary>
        /// Logo.
        /// </summary>
        Logo = 6,

        Undefined = 999
    }
}
