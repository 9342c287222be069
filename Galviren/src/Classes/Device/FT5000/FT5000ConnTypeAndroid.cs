/*
 * Android FT5000 connection type. Its only member, TCPIP, takes its value from
 * FT5000ConnType.TCPIP.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Classes.Device.FT5000 {
    [ComVisible(false)]
    public enum FT5000ConnTypeAndroid {
        [Browsable(true)]
        [System.ComponentModel.Description("TCP/IP")] TCPIP = FT5000ConnType.TCPIP,
    }
}
