/*
 * Brightness levels for Bixolon displays, 40 to 100 percent in steps of 20. Values run from 49 to
 * 52 rather than from zero, so default(BixolonBrightness) names no level.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum BixolonBrightness {
        [Browsable(true)]
        [System.ComponentModel.Description("40%")] N40 = 49,

        [Browsable(true)]
        [System.ComponentModel.Description("60%")] N60 = 50,

        [Browsable(true)]
        [System.ComponentModel.Description("80%")] N80 = 51,

        [Browsable(true)]
        [System.ComponentModel.Description("100%")] N100 = 52,
    }
}
