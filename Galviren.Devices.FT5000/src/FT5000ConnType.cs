/*
 * FT5000 connection types. Value 2 is left unused, so USB 1 and TCPIP 3 match the same members of
 * the Efox ElfpConnType.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Devices.FT5000 {
    [ComVisible(false)]
    public enum FT5000ConnType {
        [Browsable(true)]
        [System.ComponentModel.Description("USB")] USB = 1,
        [Browsable(true)]
        [System.ComponentModel.Description("TCP/IP")] TCPIP = 3,
    }
}
