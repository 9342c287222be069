using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Scanner
{
    /// <summary>
    /// Art vom Scanner: Barcode, RFID, MIFARE
    /// </summary>
    [ComVisible(false)]
    public enum ScannerType
    {
        /// <summary>
        /// Barcode
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("ScannerTypeBarcode")]
        Barcode = 1,

        /// <summary>
        /// RFID
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("ScannerTypeRFID")]
        RFID = 2,

        /// <summary>
        /// MIFARE
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("ScannerTypeMIFARE")]
        MIFARE = 3,
    }
}
