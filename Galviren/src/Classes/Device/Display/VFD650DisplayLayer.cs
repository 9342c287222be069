/*
 * VFD650 layer selections with localized descriptions. Values run from 49 to 55, and each combined
 * member equals the bitwise OR of its parts: for example, Layer1 49 | Layer2 50 = 51 = Layer1_2,
 * and Layer1 49 | Layer3 52 = 53 = Layer1_3.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum VFD650DisplayLayer {
        [LocalizedDescription("Display_Layer1")]
        Layer1 = 49,

        [LocalizedDescription("Display_Layer2")]
        Layer2 = 50,

        [LocalizedDescription("Display_Layer12")]
        Layer1_2 = 51,

        [LocalizedDescription("Display_Layer3")]
        Layer3 = 52,

        [LocalizedDescription("Display_Layer13")]
        Layer1_3 = 53,

        [LocalizedDescription("Display_Layer23")]
        Layer2_3 = 54,

        [LocalizedDescription("Display_Layer123")]
        Layer1_2_3 = 55,
    }
}
