/*
 * Placement of a barcode's readable text: None (0) carries the Automatic label key, Hide
 * suppresses the text, and AboveCode or BelowCode place it.
 */
using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Pozicia textu kodu
    /// </summary>
    public enum BarCodeStringPosition
    {
        [LocalizedDescription("BarCodeStringPositionAutomatic")]
        None = 0,
        [LocalizedDescription("BarCodeStringPositionHide")]
        Hide = 1,
        [LocalizedDescription("BarCodeStringPositionAboveCode")]
        AboveCode = 2,
        [LocalizedDescription("BarCodeStringPositionBelowCode")]
        BelowCode = 3
    }
}
