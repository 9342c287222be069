/*
 * Display connection types. Their numbers and description names match CashPrinterCommType's RS232,
 * AndroidUSB and AndroidService, and the two Android members are marked not browsable.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum DisplayCommType {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeRS232")]
        RS232 = 1,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5,
    }
}
