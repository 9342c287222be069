/*
 * FiskalPRO connection types. RS232 is zero and thus the default. AndroidUSB is 4, the same number
 * used by the other connection enums, and is marked not browsable.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FiskalPRO {
    [ComVisible(false)]
    public enum CommunicationType {
        [Browsable(true)]
        [LocalizedDescription("FPro_CommTypeUSB")]
        RS232 = 0,

        [Browsable(true)]
        [LocalizedDescription("FPro_CommTypeTCP")]
        TCPIP = 1,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,
    }
}
