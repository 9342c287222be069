/*
 * Supported customer display models, numbered 1 to 3. With no zero member, default(DisplayType) is
 * not a listed model.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum DisplayType {
        [Browsable(true)]
        [System.ComponentModel.Description("VFD-650 (VFD-450)")] VFD650 = 1,

        [Browsable(true)]
        [System.ComponentModel.Description("Standard / Bixolon")] Bixolon = 2,

        [Browsable(true)]
        [System.ComponentModel.Description("Standard / Epson")] Epson = 3,
    }
}
