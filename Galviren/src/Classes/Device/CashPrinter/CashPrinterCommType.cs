/*
 * Ways to reach a cash printer, numbered 1 to 5 with no zero member. Each description is a name
 * passed to LocalizedDescription, and the two Android members are marked not browsable.
 * CashPrinterCommTypeAndroid takes its values from here, so casting between the two keeps the
 * member.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.CashPrinter {
    [ComVisible(false)]
    public enum CashPrinterCommType {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeRS232")]
        RS232 = 1,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeWindowsPrinter")]
        WindowsPrinter = 2,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeTCPIP")]
        TCPIP = 3,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5,
    }
}
