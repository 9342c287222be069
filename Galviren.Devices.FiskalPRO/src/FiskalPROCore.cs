/*
 * Defines the enums that configure the device: how it is connected, its operating mode, its
 * protocol and its sale mode. Each visible choice carries a LocalizedDescription key into the
 * General resources, and every enum is hidden from COM.
 */
using Galviren.Library.Core.Context.Other;
using Galviren.Models;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.FiskalPRO
{
    [ComVisible(false)]
    public enum CommunicationType
    {
        [Browsable(true)]
        [LocalizedDescription(nameof(General.FPro_CommTypeUSB))]
        RS232,

        [Browsable(true)]
        [LocalizedDescription(nameof(General.FPro_CommTypeTCP))]
        TCPIP,

        /// <summary>
        /// AndroidUSB is set to 4, while RS232 and TCPIP take the implicit values 0 and 1. No
        /// member has 2 or 3, so any stored numbers must keep these values.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription(nameof(General.CashPrinterCommTypeAndroidUSB))]
        AndroidUSB = 4
    }
    
    [ComVisible(false)]
    public enum FiskalPROMode
    {
        /// <summary>
        /// Unknow is 0, the default of an unset field, and it has no LocalizedDescription.
        /// </summary>
        Unknow = 0,

        [LocalizedDescription(nameof(General.FPro_DeviceModeECRDesc))]
        ECR = 1,

        [LocalizedDescription(nameof(General.FPro_DeviceModeFPDesc))]
        FP = 2,

        [LocalizedDescription(nameof(General.FPro_DeviceModePTDesc))]
        PT = 3
    }

    [ComVisible(false)]
    public enum FiskalPROProtocol
    {
        [LocalizedDescription(nameof(General.FPro_ProtocolUnknowDesc))]
        Unknow = 0,

        [LocalizedDescription(nameof(General.FPro_ProtocolNativeDesc))]
        Native = 1,

        [LocalizedDescription(nameof(General.FPro_ProtocolEPSONDesc))]
        EPSON = 2
    }

    [ComVisible(false)]
    public enum FiskalPROSaleMode
    {
        /// <summary>
        /// Fiscal starts at 1, so default(FiskalPROSaleMode) is 0, which matches no named member.
        /// </summary>
        [LocalizedDescription(nameof(General.FPro_FPFiscal))]
        Fiscal = 1,

        [LocalizedDescription(nameof(General.FPro_FPNonFiscal))]
        NoFiscal = 2
    }
}
