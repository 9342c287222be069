/*
 * FiskalPRO sale modes, fiscal 1 and non-fiscal 2. No member is zero, so the default names no
 * mode.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FiskalPRO {
    // enum pre rezim predaja FiskalPRO
    [ComVisible(false)]
    public enum FiskalPROSaleMode {
        [LocalizedDescription("FPro_FPFiscal")]
        Fiscal = 1,
        [LocalizedDescription("FPro_FPNonFiscal")]
        NoFiscal = 2,
    }
}
