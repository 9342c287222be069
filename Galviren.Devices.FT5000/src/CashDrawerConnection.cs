/*
 * Where the FT5000 cash drawer is connected: none, through the printer, or through the device.
 * None is zero, so a default value means no drawer.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Devices.FT5000 {
    // enum pre pripojenie pokladnicnej zasuvky pre FT5000
    [ComVisible(false)]
    public enum CashDrawerConnection {
        [Description("Bez pokl. zás.")] None = 0,
        [Description("Pokl. zás. cez tlačiareň")] Printer = 1,
        [Description("Pokl. zás. cez FM")] Device = 2,
    }
}
