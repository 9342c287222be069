/*
 * Lists the Elfp connection types. USB, RS232 and TCP/IP carry literal, browsable descriptions,
 * while AndroidUSB is marked not browsable and passes a name to LocalizedDescription instead. No
 * member is zero.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Devices.Efox {
    [ComVisible(false)]
    public enum ElfpConnType {
        [Browsable(true)]
        [System.ComponentModel.Description("USB")] USB = 1,
        [Browsable(true)]
        [System.ComponentModel.Description("RS232")] RS232 = 2,
        [Browsable(true)]
        [System.ComponentModel.Description("TCP/IP")] TCPIP = 3,

        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,
    }
}
