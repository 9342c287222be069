/*
 * Sale modes for the FT5000: fiscal, non-fiscal text mode and training. Values start at 1, so
 * default(FT5000SaleMode) is zero and names no mode.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace Galviren.Devices.FT5000 {
    // enum pre rezim predaja FM Ekasa
    [ComVisible(false)]
    public enum FT5000SaleMode {
        [Description("Fiskálny mód (normálny predaj)")]
        Fiscal = 1,
        [Description("Nefiskálny mód (textový mód)")]
        NoFiscal = 2,
        [Description("Tréningový mód")]
        Training = 3,
    }
}
