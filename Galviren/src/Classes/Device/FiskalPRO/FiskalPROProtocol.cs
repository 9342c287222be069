/*
 * FiskalPRO protocols. Unknow is zero and so is the default; it is followed by Native 1 and EPSON
 * 2, and each member has a localized description.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FiskalPRO {
    [ComVisible(false)]
    public enum FiskalPROProtocol {
        [LocalizedDescription("FPro_ProtocolUnknowDesc")]
        Unknow = 0,

        [LocalizedDescription("FPro_ProtocolNativeDesc")]
        Native = 1,

        [LocalizedDescription("FPro_ProtocolEPSONDesc")]
        EPSON = 2,
    }
}
