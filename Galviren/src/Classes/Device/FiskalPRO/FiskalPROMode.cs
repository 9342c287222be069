/*
 * FiskalPRO device modes. Unknow is zero, so it is the default, and it is the only member without
 * a localized description.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FiskalPRO {
    [ComVisible(false)]
    public enum FiskalPROMode {
        Unknow = 0,

        [LocalizedDescription("FPro_DeviceModeECRDesc")]
        ECR = 1,

        [LocalizedDescription("FPro_DeviceModeFPDesc")]
        FP = 2,

        [LocalizedDescription("FPro_DeviceModePTDesc")]
        PT = 3,
    }
}
