/*
 * Exposes a set of string constants, each holding its own identifier as its value.
 */
namespace Galviren.Library.Core.Context.Other
{
    /// <summary>
    /// Names of the resource keys the FiskalPRO enums describe themselves with (read through nameof).
    /// </summary>
    internal static class General
    {
        /// <summary>
        /// Each value comes from nameof on the field itself, so it always equals the field's name:
        /// renaming a field also changes the string it yields, and any lookup by the old text stops
        /// matching.
        /// </summary>
        public const string FPro_CommTypeUSB = nameof(FPro_CommTypeUSB);
        public const string FPro_CommTypeTCP = nameof(FPro_CommTypeTCP);
        /// <summary>
        /// Unlike the other constants, this one has no FPro_ prefix, and its value keeps that name
        /// exactly.
        /// </summary>
        public const string CashPrinterCommTypeAndroidUSB = nameof(CashPrinterCommTypeAndroidUSB);
        public const string FPro_DeviceModeECRDesc = nameof(FPro_DeviceModeECRDesc);
        public const string FPro_DeviceModeFPDesc = nameof(FPro_DeviceModeFPDesc);
        public const string FPro_DeviceModePTDesc = nameof(FPro_DeviceModePTDesc);
        public const string FPro_FPFiscal = nameof(FPro_FPFiscal);
        public const string FPro_FPNonFiscal = nameof(FPro_FPNonFiscal);
        public const string FPro_ProtocolEPSONDesc = nameof(FPro_ProtocolEPSONDesc);
        public const string FPro_ProtocolNativeDesc = nameof(FPro_ProtocolNativeDesc);
        public const string FPro_ProtocolUnknowDesc = nameof(FPro_ProtocolUnknowDesc);
    }
}
