/*
 * Lists the devices the program can be set up for. Each member is tagged with a localized
 * description key, a Browsable flag, and a DeviceTypeSystem category given through
 * DeviceSystemType. The category splits them into Bill devices, Payment terminals, the CashPrinter
 * printer, the POSServerClient link, and Others such as the display, scanner, drawer and scale.
 * Browsable(false) hides a member from any listing that reads BrowsableAttribute. The values are
 * explicit and unique but declared out of numeric order.
 */
using System.ComponentModel;
using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Numbers 61 to 69 all belong to Bill devices, and 51 to 60 plus the used numbers from 21 to
    /// 26 to Payment devices. The declared order follows neither range, so check the existing
    /// values before reusing a number.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// None (0) is visible and filed under Others, so an unselected device still has a
        /// category.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DeviceTypeNotSelected")]
        [DeviceSystemType(DeviceTypeSystem.Others)]
        None = 0,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeElcomFPDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        ElcomFP = 6,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeElcomRegDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        ElcomReg = 8,

        /// <summary>
        /// POSServerClient is the only ServerClient member, and CashPrinter below is the only
        /// Printers member.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DeviceTypePOSServerClientDesc")]
        [DeviceSystemType(DeviceTypeSystem.ServerClient)]
        POSServerClient = 9,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeCashPrinter")]
        [DeviceSystemType(DeviceTypeSystem.Printers)]
        CashPrinter = 10,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeDisplay")]
        [DeviceSystemType(DeviceTypeSystem.Others)]
        Display = 11,

        /// <summary>
        /// EET (13) sits among the Bill devices and is separate from the EET member of Command.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DeviceTypeEETDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        EET = 13,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeFiskalPRODesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        FiskalPRO = 15,

        /// <summary>
        /// eFox through PortosService are hidden from browsable lists but still carry Bill
        /// categories and label keys.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DeviceTypeeFoxDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        eFox = 63,

        /// <summary>
        /// Reuses FiskalPRO's description key, so both members show the same label text.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DeviceTypeFiskalPRODesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        eFiskalPRO = 64,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePortosEKasaDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        PortosEKasa = 65,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePortosServiceDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        PortosService = 69,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePC3000EKasaDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        PC3000EKasa = 67,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePegasEKasaDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        PegasEKasa = 62,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypeAegasEKasaDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        AegasEKasa = 68,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeFT4000BDesc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        FT4000B = 66,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeFT5000Desc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        FT5000 = 61,

        /// <summary>
        /// FM4000 (7) and PegasFM06 (12) hold low numbers next to ElcomFP and ElcomReg, yet they
        /// are declared after the 60s and hidden.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DeviceTypeFM4000Desc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        FM4000 = 7,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePegasFM06Desc")]
        [DeviceSystemType(DeviceTypeSystem.Bill)]
        PegasFM06 = 12,

        /// <summary>
        /// Payment terminals start here; PayTermEcrTB5, PayDotypay, PayAeya, PayOnepos and GPtom
        /// among them are hidden.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayTermEcrV2Desc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayTermEcrV2 = 54,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayTermGPEcrV3Desc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayTermGPEcrV3 = 24,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayTermEcrDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayTermEcr = 51,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayTermEcrTBDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayTermEcrTB = 52,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePayTermEcrTB5Desc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayTermEcrTB5 = 58,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayFiskalPRODesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayFiskalPRO = 53,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePayDotypayDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayDotypay = 56,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayP3PayDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayP3Pay = 57,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayMPosPayDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayMPosPay = 60,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayTeyaDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayTeya = 59,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePayAeyaDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayAeya = 21,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypePayOneposDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayOnepos = 22,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypePayKverkomDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayKverkom = 25,
        /// <summary>
        /// The blank line below doesn't detach this attribute; Browsable(true) still applies to
        /// PayMposSwitchio, together with the next two attributes.
        /// </summary>
        [Browsable(true)]

        [LocalizedDescription("DeviceTypePayTermMposSwitchioDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        PayMposSwitchio = 26,

        [Browsable(false)]
        [LocalizedDescription("DeviceTypeGPtomDesc")]
        [DeviceSystemType(DeviceTypeSystem.Payment)]
        GPtom = 55,

        /// <summary>
        /// Scanner, CashDrawer and WeightScale use the round numbers 70, 80 and 90, all in the
        /// Others category.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DeviceTypeScannerDesc")]
        [DeviceSystemType(DeviceTypeSystem.Others)]
        Scanner = 70,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeCashDrawerDesc")]
        [DeviceSystemType(DeviceTypeSystem.Others)]
        CashDrawer = 80,

        [Browsable(true)]
        [LocalizedDescription("DeviceTypeWeightScaleDesc")]
        [DeviceSystemType(DeviceTypeSystem.Others)]
        WeightScale = 90,

        /// <summary>
        /// Unknow (9999) is hidden and filed under Others, far above every other value.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DeviceTypeUnKnowDesc")]
        [DeviceSystemType(DeviceTypeSystem.Others)]
        Unknow = 9999
    }
}
