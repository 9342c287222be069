/*
 * Bank choices for the payment terminal. CSOB is zero and therefore the default.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.PayTermEcr {
    [ComVisible(false)]
    public enum PtcBankCommType {
        [Description("CSOB")]
        CSOB = 0,
        [Description("Tatrabanka")]
        TB = 1,
    }
}
