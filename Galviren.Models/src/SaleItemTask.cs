namespace Galviren
{
    /// <summary>
    /// Éčidlo predmetu.
    /// </summary>
    public enum SaleItemTask
    {
        /// <summary>
        /// Ordinary sale of an item with no special handling.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Storno predmet.
        /// </summary>
        Storno = 1,
        /// <summary>
        /// Zlava na predmet.
        /// </summary>
        Discount = 2,
        /// <summary>
        /// Vratenie predmetu.
        /// </summary>
        NegativeItem = 3
    }
}
