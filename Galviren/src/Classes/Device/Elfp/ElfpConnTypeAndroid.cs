/*
 * Elfp connection types for Android. Values are taken from ElfpConnType's TCPIP and AndroidUSB, so
 * casting a member there and back keeps it.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Elfp {
    [ComVisible(false)]
    public enum ElfpConnTypeAndroid {
        [Browsable(true)]
        [System.ComponentModel.Description("TCP/IP")] TCPIP = ElfpConnType.TCPIP,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = ElfpConnType.AndroidUSB,
    }
}
