/*
 * Payment terminal link types. RS232 is zero, so it is the default, and its description covers USB
 * as well.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.PayTermEcr {
    [ComVisible(false)]
    public enum PtcCommType {
        [Description("RS232 alebo USB")]
        RS232 = 0,
        [Description("TCP/IP")]
        TCPIP = 1,
    }
}
