/*
 * Barcode symbologies, each tagged with a label key, with None (0) labeled Automatic. The linear
 * types run from 1 to 8 while QR jumps to 20, so the values aren't contiguous.
 */
using Galviren.Models;

namespace Galviren
{
    public enum BarCodeType
    {
        [LocalizedDescription("Automatic")]
        None = 0,
        [LocalizedDescription("EAN8")]
        EAN8 = 1,
        [LocalizedDescription("EAN13")]
        EAN13 = 2,
        [LocalizedDescription("Code39")]
        Code39 = 3,
        [LocalizedDescription("Code128")]
        Code128 = 4,
        [LocalizedDescription("UPC-A")]
        UPCA = 5,
        [LocalizedDescription("UPC-B")]
        UPCB = 6,
        [LocalizedDescription("ITF")]
        ITF = 7,
        [LocalizedDescription("CodaBar")]
        CODABAR = 8,
        [LocalizedDescription("QR")]
        QR = 20
    }
}
