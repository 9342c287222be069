/*
 * VFD650 text modes. Mode1_2 is 51, the bitwise OR of Mode1 49 and Mode2 50.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum VFD650DisplayMode {
        [LocalizedDescription("Display_TextMode1")]
        Mode1 = 49,

        [LocalizedDescription("Display_TextMode2")]
        Mode2 = 50,

        [LocalizedDescription("Display_TextMode12")]
        Mode1_2 = 51,
    }
}
