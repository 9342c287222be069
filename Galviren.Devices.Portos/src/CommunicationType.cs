/*
 * Lists the transports a device connection can be set to use, each with a localized description
 * key; only RS232 is Browsable, so property grids show just that member.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using Tools.ComponentModel;

namespace Galviren.Devices.Portos
{
    [ComVisible(false)]
    public enum CommunicationType
    {
        [Browsable(true)]
        [LocalizedDescription("FPro_CommTypeUSB")]
        RS232 = 0,
        [Browsable(false)]
        [LocalizedDescription("FPro_CommTypeTCP")]
        TCPIP = 1,
        /// <summary>
        /// Explicit value 4 leaves 2 and 3 unassigned.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4
    }
}
