/*
 * Subset of CashPrinterCommType offered for Android. Each value is taken from the matching
 * CashPrinterCommType member, so casting a member there and back keeps it. AndroidService stays
 * marked not browsable.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.CashPrinter {
    [ComVisible(false)]
    public enum CashPrinterCommTypeAndroid {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeTCPIP")]
        TCPIP = CashPrinterCommType.TCPIP,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = CashPrinterCommType.AndroidUSB,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = CashPrinterCommType.AndroidService,
    }
}
