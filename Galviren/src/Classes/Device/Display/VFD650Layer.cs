/*
 * Single VFD650 layers. Layer3 is 51 here but 52 in VFD650DisplayLayer.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum VFD650Layer {
        Layer1 = 49,
        Layer2 = 50,
        Layer3 = 51,
    }
}
