using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Scanner
{
    /// <summary>
    /// Art der Android-Kommunikation mit dem Scanner
    /// </summary>
    [ComVisible(false)]
    public enum ScannerCommTypeAndroid
    {
        #region Domain Data Part 1

        /// <summary>
        /// BLE.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidBLE")]
        AndroidBLE = 7,

        /// <summary>
        /// BT.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidBT")]
        AndroidBT = 6,

        /// <summary>
        /// intern über USB.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,

        /// <summary>
        /// Android Service.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5,

        /// <summary>
        /// Zeiger auf externes Gerät übergeben.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeExternDevice")]
        ExtDevice = 99

        #endregion
    }
}
