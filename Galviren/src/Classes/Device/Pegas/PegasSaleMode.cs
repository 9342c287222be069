/*
 * Pegas sale modes, fiscal 1 and non-fiscal text mode 2. With no zero member, an unset value names
 * no mode.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Pegas {
    // enum pre rezim predaja
    [ComVisible(false)]
    public enum PegasSaleMode {
        [Description("Fiskálny mód (normálny predaj)")]
        Fiscal = 1,
        [Description("Nefiskálny mód (textový mód)")]
        NoFiscal = 2,
    }
}
