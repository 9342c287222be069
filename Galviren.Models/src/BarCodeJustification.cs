/*
 * Barcode alignment choices with localized label keys; None is 0, while Left, Center and Right
 * take 48, 49 and 50.
 */
using Galviren.Models;

namespace Galviren
{
    public enum BarCodeJustification
    {

        [LocalizedDescription("BarCodeJustificationLeftAutomatic")]
        None = 0,
        [LocalizedDescription("BarCodeJustificationLeft")]
        Left = 48,
        [LocalizedDescription("BarCodeJustificationCenter")]
        Center = 49,
        [LocalizedDescription("BarCodeJustificationRight")]
        Right = 50
    }
}
