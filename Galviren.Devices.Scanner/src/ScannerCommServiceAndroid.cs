using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Scanner
{
    /// <summary>
    /// Art von Android Communication Service wie z.B. iMin oder Sunmi
    /// </summary>
    [ComVisible(false)]
    [DefaultValue(ScannerCommServiceAndroid.NFC)]
    public enum ScannerCommServiceAndroid
    {
        #region Domain Data Part 1

        /// <summary>
        /// SUNMI
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidSunmi")]
        Sunmi = 0,

        /// <summary>
        /// iMIN
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidiMin")]
        iMin = 1,

        /// <summary>
        /// NFC
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidNFC")]
        NFC = 99,

        #endregion
    }
}
