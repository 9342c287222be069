using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Scanner
{
    /// <summary>
    /// Art der Kommunikation mit dem Scanner
    /// </summary>
    [ComVisible(false)]
    public enum ScannerCommType
    {
        #region Domain Data Part 1

        /// <summary>
        /// RS232.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeRS232")]
        RS232 = 1,

        /// <summary>
        /// intern über USB.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,

        /// <summary>
        /// Android Service.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5,

        /// <summary>
        /// BT.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidBT")]
        AndroidBT = 6,

        /// <summary>
        /// BLE.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidBLE")]
        AndroidBLE = 7,

        /// <summary>
        /// Zeiger auf externes Gerät übergeben.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeExternDevice")]
        ExtDevice = 99

        #endregion
    }
}
