namespace Galviren
{
    /// <summary>
    /// Typ pokladnicneho tlaciaraka.
    /// </summary>
    public enum PrinterType
    {
        /// <summary>
        /// Nenastavene.
        /// </summary>
        None = 0,
        /// <summary>
        /// Epson, sirka tlace 48 mm.
        /// </summary>
        Epson4_5 = 1,
        /// <summary>
        /// Epson, sirka tlace 35 mm.
        /// </summary>
        Epson4_2 = 2,
        /// <summary>
        /// Star, sirka tlace 48 mm.
        /// </summary>
        Star4_5 = 3,
        /// <summary>
        /// Star, sirka tlace 35 mm.
        /// </summary>
        Star4_2 = 4
    }
}
