namespace Galviren
{
    /// <summary>
    /// Zpo centov.
    /// </summary>
    public enum RoundType
    {
        /// <summary>
        /// Zaokruhlovanie nie je urcene.
        /// </summary>
        None = 0,
        /// <summary>
        /// Zaokruhlenie na desaťinné miesta (0,01). Zaokrúhľuje sa smerom dole (9,00 – 9,04 => 9,00; 9,05 – 9,09 => 9,10).
        /// </summary>
        Downward = 1,
        /// <summary>
        /// Zaokruhlenie na desaťinné miesta (0,01). Zaokrúhľuje sa smerom hore (9,01 – 9,05 => 9,10; 9,06 – 9,00 => 9,10).
        /// </summary>
        Upward = 2,
        /// <summary>
        /// Aritmeticke zaokruhlenie na desaťinné miesta (0,01). (0.01 - 0.04 => 0.00,0.05 - 0.09 => 0.10).
        /// </summary>
        Arithmetic = 3,
        /// <summary>
        /// Zaokruhluje realny rozdiel pri finalnom vypocte.
        /// </summary>
        OnCent = 4
    }
}
