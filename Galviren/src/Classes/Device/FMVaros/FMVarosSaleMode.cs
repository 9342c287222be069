/*
 * Sale modes for FMVaros: fiscal, non-fiscal text mode and training. Values start at 1, so zero
 * names no mode.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FMVaros {
    // enum pre rezim predaja FM Varos
    [ComVisible(false)]
    public enum FMVarosSaleMode {
        [Description("Fiskálny mód (normálny predaj)")]
        Fiscal = 1,
        [Description("Nefiskálny mód (textový mód)")]
        NoFiscal = 2,
        [Description("Tréningový mód")]
        Training = 3,
    }
}
