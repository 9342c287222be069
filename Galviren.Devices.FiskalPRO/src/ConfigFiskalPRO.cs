/*
 * Holds the connection, printing, display, discount and timing settings for a FiskalPRO device,
 * and exposes them as attributed properties for an editor and for serialization. Most setters
 * write their backing field directly. Several validate instead: some ignore out-of-range values,
 * some clamp them and some replace them with a fixed fallback. Refresh recomputes which properties
 * are browsable from the communication type, application mode, country and several toggles, then
 * raises AfterRefresh, so it has to run again after any of those inputs change. IsPossible
 * decides, per Operation, whether the current mode and options allow it, and Clone returns a
 * shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Galviren.Core;
using Galviren.UI;
using Tools.Text;
using Tools.ComponentModel.Design;

namespace Galviren.Devices.FiskalPRO
{
    /// <summary>
    /// Implements IDynamicAttributeManager so Refresh can switch Browsable on and off at run time.
    /// ICloneable is served by a shallow copy. IpAddress is the only property stored through the
    /// inherited Set helper, while every other setter writes its field directly.
    /// </summary>
    [ComVisible(false)]
    public class ConfigFiskalPRO : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
    {
        /// <summary>
        /// Numbered prefixes that are passed to LocalizedCategory together with a resource key.
        /// They put the properties into basic, print, advanced and bill groups.
        /// </summary>
        protected const string BasicCategoryNumber = "1. ";
        protected const string PrintCategoryNumber = "2. ";
        protected const string AdvancedSettingsCategoryNumber = "3. ";
        protected const string BillCategoryNumber = "4. ";

        /// <summary>
        /// Starts true, which matches the DefaultValue(true) on CheckCRC.
        /// </summary>
        private bool checkCRC = true;
        private bool isIntepreter;
        /// <summary>
        /// Initial value equals the DefaultValue on Version, so XmlSerializer omits it when it is
        /// unchanged. It is unrelated to GetVersion, which reads the entry assembly instead.
        /// </summary>
        private string version = "2.0.0.0";

        [Browsable(false)]
        [ReadOnly(true)]
        [DefaultValue(true)]
        public bool CheckCRC { get => checkCRC; set => checkCRC = value; }

        [Browsable(false)]
        [ReadOnly(true)]
        public bool IsIntepreter { get => isIntepreter; set => isIntepreter = value; }

        [Browsable(false)]
        [DefaultValue("2.0.0.0")]
        public string Version { get => version; set => version = value; }
        
        /// <summary>
        /// Hidden by default. Refresh makes it browsable only when CommunicationType is RS232, and
        /// ListProperty limits the editor to the five listed rates.
        /// </summary>
        [LocalizedDisplayName("FPro_Speed")]
        [OrderProperty(61)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Browsable(false)]
        [LocalizedDescription("FPro_SpeedDesc")]
        [DefaultValue(115200)]
        [ListProperty(new object[] { 9600, 19200, 38400, 57600, 115200 })]
        public int Speed
        {
            get => speed;
            // Only the upper bound is enforced. For example, 230400 is stored as 115200, while
            // 4800 or even 0 is stored unchanged.
            set => speed = value > 115200 ? 115200 : value;
        }

        /// <summary>
        /// Refresh reads this value to choose between showing Speed and Port (RS232) or IpAddress
        /// (TCPIP). Changing it without calling Refresh again leaves the visibility from the
        /// previous type.
        /// </summary>
        [LocalizedDisplayName("FPro_PortType")]
        [OrderProperty(40)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Browsable(true)]
        [LocalizedDescription("FPro_PortTypeDesc")]
        [DefaultValue(CommunicationType.TCPIP)]
        public CommunicationType CommunicationType { get; set; } = CommunicationType.TCPIP;

        [LocalizedDisplayName("FPro_IPAddress")]
        [OrderProperty(50)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_IPAddressDesc")]
        [Browsable(true)]
        public string IpAddress
        {
            get => ipAddress;
            // Goes through the inherited Set helper rather than a plain assignment. The address
            // text is not checked here.
            set => Set(ref ipAddress, value);
        }

        /// <summary>
        /// Stays hidden, because Refresh never changes its Browsable flag.
        /// </summary>
        [LocalizedDisplayName("FPro_TCPPort")]
        [OrderProperty(51)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_TCPPortDesc")]
        [Browsable(false)]
        [DefaultValue(6090)]
        public int TcpPort
        {
            get => tcpPort;
            set
            {
                // An out-of-range value is ignored and the previous port kept. For example, 70000
                // leaves the initial 6090, and 0 is rejected as well.
                if (value < 1 || value > 65535)
                {
                    return;
                }
                tcpPort = value;
            }
        }

        [LocalizedDisplayName("FPro_PortNo")]
        [OrderProperty(60)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_PortNoDesc")]
        [Browsable(true)]
        [DefaultValue(9)]
        public int Port
        {
            get => port;
            set
            {
                // Accepts only 1 to 255. Any other value leaves the previous number in place,
                // initially 9.
                if (value < 1 || value > 255)
                {
                    return;
                }
                port = value;
            }
        }

        /// <summary>
        /// Excluded from XML, so an instance read from XML keeps the field initializer value
        /// Fiscal.
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName("FPro_ModeSale")]
        [OrderProperty(5)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_ModeSaleDesc")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DefaultValue(FiskalPROSaleMode.Fiscal)]
        public FiskalPROSaleMode SaleMode
        {
            get => saleMode;
            set => saleMode = value;
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool EKasa
        {
            // An unset protocolEKasa counts as true. The value is false only after false has been
            // assigned explicitly.
            get => protocolEKasa == null || protocolEKasa.GetValueOrDefault();
            set => protocolEKasa = value;
        }

        /// <summary>
        /// Read-only view of the string that is written either by ProtocolVersionNo or directly by
        /// ProtocolVersion_.
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName("FPro_ProtocolNo")]
        [OrderProperty(10)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_ProtocolNoDesc")]
        [Browsable(true)]
        [ReadOnly(true)]
        public string ProtocolVersion => protocolVersion;

        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public decimal ProtocolVersionNo
        {
            get => protocolVersionNo;
            set
            {
                protocolVersionNo = value;
                // Rebuilds the display string on every assignment. With the custom format, 2.12345
                // becomes "2.123" and 2.100 becomes "2.1". The Replace turns a comma decimal
                // separator from a comma-using culture into a dot.
                protocolVersion = this.protocolVersionNo.ToString("####.###").Replace(',', '.');
            }
        }

        /// <summary>
        /// Writes the display string directly and leaves ProtocolVersionNo untouched, so after this
        /// assignment the two can disagree. Whichever setter ran last determines ProtocolVersion.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string ProtocolVersion_
        {
            get => protocolVersion;
            set => protocolVersion = value;
        }

        [XmlIgnore]
        [Browsable(false)]
        public String SerialNo
        {
            get => serialNo;
            set => serialNo = value;
        }

        /// <summary>
        /// Read-only twin of SerialNo, shown in the editor while SerialNo itself stays hidden. Both
        /// read the same field.
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName("FPro_SerialNo")]
        [OrderProperty(12)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_SerialNoDesc")]
        [Browsable(true)]
        [ReadOnly(true)]
        public string SerialNoText => serialNo;

        /// <summary>
        /// Shows the enum member name of appMode and is hidden. The DefaultValue string is only
        /// compared with that name.
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName("FPro_AppMode")]
        [OrderProperty(15)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_AppModeDesc")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DefaultValue("Unknow")]
        public string AppModeText => appMode.ToString();

        /// <summary>
        /// Displays EKasa, so it shows true both when protocolEKasa was never set and when it was
        /// set to true.
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName("FPro_EKasaMode")]
        [OrderProperty(30)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_EKasaModeDesc")]
        [Browsable(true)]
        [ReadOnly(true)]
        public bool EKasaText => EKasa;

        /// <summary>
        /// Feeds configFpOrEkr in Refresh and isFPOrUnknown in IsPossible, so it decides the
        /// visibility of most options and which operations are allowed. It is itself browsable only
        /// when Country.CurrentCountry is SK.
        /// </summary>
        [LocalizedDisplayName("FPro_AppMode")]
        [OrderProperty(100)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_AppModeDesc")]
        [Browsable(true)]
        public FiskalPROMode AppMode
        {
            get => appMode;
            set => appMode = value;
        }

        [LocalizedDisplayName("FPro_AppProtocol")]
        [OrderProperty(190)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_AppProtocolDesc")]
        [Browsable(false)]
        [DefaultValue(FiskalPROProtocol.Native)]
        public FiskalPROProtocol AppProtocol
        {
            // Starts as Native, which matches its DefaultValue. It is hidden and not consulted by
            // Refresh or IsPossible.
            get => appProtocol;
            set => appProtocol = value;
        }

        [LocalizedDisplayName("FPro_CheckDeviceInterval")]
        [OrderProperty(195)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_CheckDeviceIntervalDesc")]
        [Browsable(true)]
        public int CheckStatusDevice
        {
            get => checkStatusDevice;
            set
            {
                // Clamps into 0 to 60 instead of rejecting the value. For example, 90 is stored as
                // 60 and -5 as 0.
                if (value > 60)
                {
                    value = 60;
                }
                if (value < 0)
                {
                    value = 0;
                }
                checkStatusDevice = value;
            }
        }

        /// <summary>
        /// Excluded from both XML and JSON. After deserialization it therefore holds whatever its
        /// field initializer computed from the clock when the instance was constructed.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        [DefaultValue(true)]
        public bool SendRoundingTotal { get => sendRoundingTotal; set => sendRoundingTotal = value; }
        
        /// <summary>
        /// Also excluded from both serializers, so a deserialized instance is always true unless
        /// code assigns it afterwards.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        [DefaultValue(true)]
        public bool SendReturnableContainer { get => sendReturnableContainer; set => sendReturnableContainer = value; }

        /// <summary>
        /// Gates the visibility of DrawerConnectionType, and together with ExternDevice that of
        /// ExternalDrawerCodes. Both also require FP or ECR mode.
        /// </summary>
        [LocalizedDisplayName("FPro_CashDrawerOpen")]
        [OrderProperty(144)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_CashDrawerOpenDesc")]
        [Browsable(true)]
        public bool OpenDrawerAfterPrint { get => openDrawerAfterPrint; set => openDrawerAfterPrint = value; }

        /// <summary>
        /// Marked ReadOnly, so it is shown but cannot be edited. Refresh shows it only in FP or ECR
        /// mode with OpenDrawerAfterPrint on.
        /// </summary>
        [LocalizedDisplayName("FPro_CashDrawer")]
        [OrderProperty(145)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_CashDrawerDesc")]
        [Browsable(true)]
        [ReadOnly(true)]
        [DefaultValue(FiskalPRODrawerConnectionType.Pin2)]
        public FiskalPRODrawerConnectionType DrawerConnectionType { get => drawerConnectionType; set => drawerConnectionType = value; }

        /// <summary>
        /// Made browsable only when the mode is FP or ECR, drawer opening after print is on, and
        /// the connection type is ExternDevice.
        /// </summary>
        [LocalizedDisplayName("FPro_ExternalDrawerCodes")]
        [OrderProperty(146)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_ExternalDrawerCodesDesc")]
        [Browsable(true)]
        [DefaultValue("")]
        public string ExternalDrawerCodes { get; set; } = "";

        /// <summary>
        /// Controls the visibility of MediumPaymentDefault and RefundCreditCardPaymentAsCash. It
        /// also lets IsPossible allow the payment operations in any mode, not only in PT.
        /// </summary>
        [LocalizedDisplayName("FPro_POSTerminal")]
        [OrderProperty(139)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_POSTerminalDesc")]
        [Browsable(true)]
        public bool UsePayTerminal { get => usePayTerminal; set => usePayTerminal = value; }

        /// <summary>
        /// Shown only in FP or ECR mode while the backing field usePayTerminal is true.
        /// </summary>
        [LocalizedDisplayName("FPro_PTPayCash")]
        [OrderProperty(140)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_PTPayCashDesc")]
        [Browsable(true)]
        public bool RefundCreditCardPaymentAsCash { get => refundCreditCardPaymentAsCash; set => refundCreditCardPaymentAsCash = value; }

        /// <summary>
        /// Starts as None, which is member 0 of FiskalPROPayType because that member has no
        /// explicit value.
        /// </summary>
        [LocalizedDisplayName("FPro_MediumPaymentDefault")]
        [OrderProperty(141)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_MediumPaymentDefaultDesc")]
        [Browsable(true)]
        [DefaultValue(FiskalPROPayType.None)]
        public FiskalPROPayType MediumPaymentDefault { get => mediumPaymentDefault; set => mediumPaymentDefault = value; }

        /// <summary>
        /// The " └" prefix marks this as a sub-option of SendDiscountItem, and Refresh ties its
        /// first visibility setting to SendDiscountItem.
        /// </summary>
        [LocalizedDisplayName(" └", "FPro_DisplayDiscountPer")]
        [OrderProperty(210)]
        [LocalizedCategory(BillCategoryNumber, "FPro_BillCategory")]
        [LocalizedDescription("FPro_DisplayDiscountPerDesc")]        
        [Browsable(true)]
        public bool DiscountShowPercentage { get => discountShowPercentage; set => discountShowPercentage = value; }

        /// <summary>
        /// Parent of the three discount sub-options. Refresh also shows or hides it on its own
        /// through the mode check.
        /// </summary>
        [LocalizedDisplayName("FPro_SendDiscount")]
        [OrderProperty(200)]
        [LocalizedCategory(BillCategoryNumber, "FPro_BillCategory")]
        [LocalizedDescription("FPro_SendDiscountDesc")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool SendDiscountItem { get => sendDiscountItem; set => sendDiscountItem = value; }

        [LocalizedDisplayName(" └", "FPro_DiscountEnd")]
        [OrderProperty(205)]
        [LocalizedCategory(BillCategoryNumber, "FPro_BillCategory")]
        [LocalizedDescription("FPro_DiscountEndDesc")]
        [Browsable(true)]
        public bool DiscountPrintAtEnd { get => discountPrintAtEnd; set => discountPrintAtEnd = value; }

        [LocalizedDisplayName(" └", "FPro_DiscountTextInfo")]
        [OrderProperty(220)]
        [LocalizedCategory(BillCategoryNumber, "FPro_BillCategory")]
        [LocalizedDescription("FPro_DiscountTextInfoDesc")]
        [Browsable(true)]
        public bool SendDiscountItemAsText { get => sendDiscountItemAsText; set => sendDiscountItemAsText = value; }

        /// <summary>
        /// The deeper "  └" prefix nests this option under SendDiscountItemAsText. Refresh's first
        /// pass shows it only when both SendDiscountItem and SendDiscountItemAsText are true.
        /// </summary>
        [LocalizedDisplayName("  └", "FPro_DiscountText")]
        [OrderProperty(230)]
        [LocalizedCategory(BillCategoryNumber, "FPro_BillCategory")]
        [LocalizedDescription("FPro_DiscountTextDesc")]      
        [Browsable(true)]
        public string DiscountText { get => discountText; set => discountText = value; }

        /// <summary>
        /// The starting text comes from a resource string prefixed with spaces in the field
        /// initializer, not from the DefaultValue literal.
        /// </summary>
        [LocalizedDisplayName(" └", "FPro_DisplayText1")]
        [OrderProperty(405)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_DisplayText1Desc")]
        [Browsable(true)]
        [DefaultValue("     VÍTAME VÁS")]
        public string DisplayDemoTextLine1 { get => displayDemoTextLine1; set => displayDemoTextLine1 = value; }

        [LocalizedDisplayName(" └", "FPro_DisplayText2")]
        [OrderProperty(410)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_DisplayText2Desc")]
        [Browsable(true)]
        [DefaultValue("   PRÍJEMNÝ NÁKUP")]
        public string DisplayDemoTextLine2 { get => displayDemoTextLine2; set => displayDemoTextLine2 = value; }

        [LocalizedDisplayName("FPro_DisplayCol")]
        [OrderProperty(411)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_DisplayColDesc")]
        [Browsable(false)]
        [DefaultValue(20)]
        public int DisplayLineLength
        {
            get => displayLineLength;
            set
            {
                // Values outside 10 to 80 are ignored and the previous length kept. For example, 5
                // leaves 20 in place.
                if (value < 10 || value > 80)
                {
                    return;
                }
                displayLineLength = value;
            }
        }

        /// <summary>
        /// When true, IsPossible allows the four display operations even when the mode is neither
        /// FP nor unknown.
        /// </summary>
        [LocalizedDisplayName("FPro_DisplayExt")]
        [OrderProperty(411)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_DisplayExtDesc")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool ExternalDislay { get => externalDislay; set => externalDislay = value; }

        /// <summary>
        /// Stored as given. Starts as an empty string.
        /// </summary>
        [LocalizedDisplayName("FPro_DisplayKod")]
        [OrderProperty(412)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_DisplayKodDesc")]
        [Browsable(true)]
        public string ExternDisplayCodes { get => externDisplayCodes; set => externDisplayCodes = value; }

        [LocalizedDisplayName("FPro_LogoUp")]
        [OrderProperty(413)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_LogoUpDesc")]
        [Browsable(false)]        
        public int HeaderBitmapId
        {
            get => headerBitmapId;
            set
            {
                // Unlike TcpPort, an out-of-range id is not ignored but resets the field to 0. For
                // example, 7 or -1 both store 0, and 6 is stored unchanged.
                if (value < 0 || value > 6)
                {
                    headerBitmapId = 0;
                    return;
                }
                headerBitmapId = value;
            }
        }

        [LocalizedDisplayName("FPro_LogoDown")]
        [OrderProperty(418)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_LogoDownDesc")]
        [Browsable(false)]
        public int TrailerBitmapId
        {
            get => trailerBitmapId;
            set
            {
                // Same rule as HeaderBitmapId: only 0 to 6 are kept, and anything else becomes 0.
                if (value < 0 || value > 6)
                {
                    trailerBitmapId = 0;
                    return;
                }
                trailerBitmapId = value;
            }
        }

        /// <summary>
        /// Hidden, but Refresh uses its value to show or hide PrintCodeAlone.
        /// </summary>
        [LocalizedDisplayName("FPro_IdemCode")]
        [OrderProperty(420)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_IdemCodeDesc")]
        [Browsable(false)]
        public bool PrintCodeGoods { get => printCodeGoods; set => printCodeGoods = value; }

        [LocalizedDisplayName(" └", "FPro_IdemCodeRow")]
        [OrderProperty(421)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_IdemCodeRowDesc")]
        [Browsable(true)]
        public bool PrintCodeAlone { get => printCodeAlone; set => printCodeAlone = value; }

        /// <summary>
        /// No range check. Starts at 32.
        /// </summary>
        [LocalizedDisplayName("FPro_ConfigPrintNormalLineLenght")]
        [OrderProperty(572)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_ConfigPrintNormalLineLenghtDesc")]
        [Browsable(true)]
        public int NormalLineLength { get => normalLineLength; set => normalLineLength = value; }

        /// <summary>
        /// When false, Refresh hides CheckDateTimeTolerance and TimeAutoCorrection.
        /// </summary>
        [LocalizedDisplayName("FPro_CeckTime")]
        [OrderProperty(430)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_CeckTimeDesc")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool CheckDateTime { get => checkDateTime; set => checkDateTime = value; }

        [LocalizedDisplayName(" └", "FPro_TimeTol")]
        [OrderProperty(440)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_TimeTolDesc")]        
        [Browsable(true)]
        [DefaultValue(90)]
        public int CheckDateTimeTolerance
        {
            get => checkDateTimeTolerance;
            set
            {
                // Values outside 0 to 300 are ignored and the previous tolerance kept. 0 itself is
                // accepted.
                if (value < 0 || value > 300)
                {
                    return;
                }
                checkDateTimeTolerance = value;
            }
        }

        [LocalizedDisplayName(" └", "FPro_TimeAuto")]
        [OrderProperty(445)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_TimeAutoDesc")]        
        [Browsable(true)]
        [DefaultValue(true)]
        public bool TimeAutoCorrection { get => timeAutoCorrection; set => timeAutoCorrection = value; }

        /// <summary>
        /// Hidden and stored as given. Neither it nor TimeAutoCorrectionMax is compared with the
        /// other or with the tolerance here.
        /// </summary>
        [LocalizedDisplayName("  └", "FPro_TimeAutoDw")]
        [OrderProperty(446)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_TimeAutoDwDesc")]    
        [Browsable(false)]
        [DefaultValue(5)]
        public int TimeAutoCorrectionMin { get => timeAutoCorrectionMin; set => timeAutoCorrectionMin = value; }

        [LocalizedDisplayName("  └", "FPro_TimeAutoUp")]
        [OrderProperty(447)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_TimeAutoUpDesc")]    
        [Browsable(false)]
        [DefaultValue(90)]
        public int TimeAutoCorrectionMax { get => timeAutoCorrectionMax; set => timeAutoCorrectionMax = value; }

        /// <summary>
        /// Stored without a range check. Refresh shows it only in FP or ECR mode.
        /// </summary>
        [LocalizedDisplayName("FPro_CopyInvoice")]
        [OrderProperty(450)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_CopyInvoiceDesc")]
        [Browsable(true)]
        [DefaultValue(1)]
        public int AutoInvoicePaperCopy { get => autoInvoicePaperCopy; set => autoInvoicePaperCopy = value; }

        [LocalizedDisplayName("FPro_NonInvoide")]
        [OrderProperty(460)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_NonInvoideDesc")]
        [Browsable(true)]
        public string NonFiscalDocumentBanner { get => nonFiscalDocumentBanner; set => nonFiscalDocumentBanner = value; }

        [LocalizedDisplayName("FPro_MemNonInvoice")]
        [OrderProperty(470)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_MemNonInvoiceDesc")]
        [Browsable(true)]
        public string NonFiscalDocumentFoot { get => nonFiscalDocumentFoot; set => nonFiscalDocumentFoot = value; }
       
        /// <summary>
        /// Backed by noEKasa, which is separate from protocolEKasa. EKasa and this flag never read
        /// each other in this class.
        /// </summary>
        [LocalizedDisplayName("FPro_NoEkasaNeed")]
        [OrderProperty(511)]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "FPro_AdvancedSettingsCategory")]
        [LocalizedDescription("FPro_NoEkasaNeedDesc")]
        [Browsable(true)]
        public bool NoEKasaNeeded { get => noEKasa; set => noEKasa = value; }

        /// <summary>
        /// Runtime-only: hidden and excluded from both XML and JSON.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public bool SendNoHeaderAndFooter { get; set; }

        /// <summary>
        /// Null until assigned. Not excluded from serialization.
        /// </summary>
        [Browsable(false)]
        public int? DeviceDN { get; set; }

        [LocalizedDisplayName("FPro_ZReportFormat")]
        [OrderProperty(550)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_ZReportFormatDesc")]
        [Browsable(true)]
        public FiskalPROReportType ReportType { get => reportType; set => reportType = value; }

        /// <summary>
        /// Its DefaultValue uses the shared ReadTimeoutDefault constant, the same value the field
        /// starts with. No range check is applied.
        /// </summary>
        [LocalizedDisplayName("FPro_TimeWaitAnsw")]
        [OrderProperty(560)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_TimeWaitAnswDesc")]
        [Browsable(true)]
        [DefaultValue(ReadTimeoutDefault)]
        public int ReadTimeout { get => readTimeout; set => readTimeout = value; }

        /// <summary>
        /// Hidden. It shares its display-name key with ReadTimeout but uses its own description key
        /// and the print category.
        /// </summary>
        [LocalizedDisplayName("FPro_TimeWaitAnsw")]
        [OrderProperty(561)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_TimeWaitAnswPDesc")]
        [Browsable(false)]
        [DefaultValue(PrintTimeoutDefault)]
        public int PrintTimeout { get => printTimeout; set => printTimeout = value; }

        [LocalizedDisplayName("PayTermConfigTransactionWait")]
        [OrderProperty(562)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("PayTermConfigTransactionWaitDesc")]
        [Browsable(true)]
        [DefaultValue(120)]
        public int MaxWaitTransact
        {
            get => maxWaitTransact;
            set
            {
                maxWaitTransact = value;
                // Out-of-range values are replaced by 120 rather than rejected. For example, 3 or
                // 301 store 120, while 5 and 300 are kept.
                if (maxWaitTransact < 5 || maxWaitTransact > 300)
                {
                    maxWaitTransact = 120;
                }
            }
        }

        /// <summary>
        /// Starts true, matching its DefaultValue. Refresh shows it only in FP or ECR mode.
        /// </summary>
        [LocalizedDisplayName("FPro_PaymentAuto")]
        [OrderProperty(600)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_PaymentAutoDesc")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool DeniedTotalPriceWithPaymentsDiff2 { get => deniedTotalPriceWithPaymentsDiff2; set => deniedTotalPriceWithPaymentsDiff2 = value; }

        [LocalizedDisplayName("FPro_PrintNonFiscalText")]
        [OrderProperty(610)]
        [LocalizedCategory(PrintCategoryNumber, "FPro_PrintCategory")]
        [LocalizedDescription("FPro_PrintNonFiscalTextDesc")]
        [Browsable(true)]        
        public bool PrintNotValidPaper
        {
            // With no explicit value, the result is the opposite of EKasa. Since EKasa is true
            // while protocolEKasa is unset, this reads false until one of them is assigned.
            get => printNotValidPaper ?? !EKasa;
            set => printNotValidPaper = value;
        }

        /// <summary>
        /// Hidden and not touched by Refresh.
        /// </summary>
        [LocalizedDisplayName("FPro_ScannerUseFrontCamera")]
        [OrderProperty(144)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_ScannerUseFrontCameraDesc")]
        [Browsable(false)]
        public bool ScannerUseFrontCamera { get => scannerUseFrontCamera; set => scannerUseFrontCamera = value; }

        /// <summary>
        /// Raised at the very end of Refresh, after every Browsable flag has been set.
        /// MemberwiseClone copies the delegate, so a clone notifies the same handlers.
        /// </summary>
        public event AfterRefreshHandler AfterRefresh;

        /// <summary>
        /// Excluded from XML. Assigning a new manager makes the following Refresh calls write to
        /// that instance.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public DynamicAttributeManager DynamicAttributeManager { get => dynamicAttributeManager; set => dynamicAttributeManager = value; }

        /// <summary>
        /// Recomputes Browsable for the dependent properties from current values, then raises
        /// AfterRefresh. For properties named twice, both calls are made in order, and the
        /// mode-based second call comes last.
        /// </summary>
        public void Refresh()
        {
            // Serial settings are visible only for RS232 and the IP address only for TCPIP.
            // TcpPort is not included, so it stays hidden either way.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Speed", this.CommunicationType == CommunicationType.RS232);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Port", this.CommunicationType == CommunicationType.RS232);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "IpAddress", this.CommunicationType == CommunicationType.TCPIP);            
            // First pass over the discount chain. Every sub-option requires SendDiscountItem, and
            // DiscountText additionally requires SendDiscountItemAsText.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountText", SendDiscountItem && SendDiscountItemAsText);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "SendDiscountItemAsText", SendDiscountItem);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountShowPercentage", SendDiscountItem);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountPrintAtEnd", SendDiscountItem);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "CheckDateTimeTolerance", CheckDateTime);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TimeAutoCorrection", CheckDateTime);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "PrintCodeAlone", PrintCodeGoods);            
            // AppMode is offered only when the current country is SK.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AppMode", Country.CurrentCountry == CountryCode.SK);
            // True for ECR or FP and false for every other mode, including Unknow and PT. Most
            // later calls depend on it.
            bool configFpOrEkr = AppMode == FiskalPROMode.ECR || AppMode == FiskalPROMode.FP;            
            // Reads the field usePayTerminal. The MediumPaymentDefault call below reads the
            // UsePayTerminal property, which returns the same field.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "RefundCreditCardPaymentAsCash", configFpOrEkr && usePayTerminal);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "NoEKasaNeeded", configFpOrEkr && Country.CurrentCountry == CountryCode.SK);

            // Second pass over the discount properties, this time based only on the mode.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountShowPercentage", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "SendDiscountItem", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountPrintAtEnd", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "SendDiscountItemAsText", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountText", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsePayTerminal", configFpOrEkr);
            // Depends only on UsePayTerminal and not on the mode. Its visibility therefore
            // survives a switch away from FP or ECR.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "MediumPaymentDefault", UsePayTerminal);            
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DrawerConnectionType", configFpOrEkr && OpenDrawerAfterPrint);
            // All three conditions must hold. For example, FP mode with OpenDrawerAfterPrint on
            // but Pin2 selected keeps the codes hidden.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "ExternalDrawerCodes", configFpOrEkr && OpenDrawerAfterPrint && DrawerConnectionType == FiskalPRODrawerConnectionType.ExternDevice);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DisplayDemoTextLine1", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DisplayDemoTextLine2", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "ExternalDislay", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "ExternDisplayCodes", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AutoInvoicePaperCopy", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "NonFiscalDocumentBanner", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "NonFiscalDocumentFoot", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "ReportType", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DeniedTotalPriceWithPaymentsDiff2", configFpOrEkr);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "PrintNotValidPaper", configFpOrEkr);
            // Raised only after all flags are set, so handlers see the final visibility.
            AfterRefresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shallow copy. The clone shares the same DynamicAttributeManager and AfterRefresh
        /// handlers, so a Refresh on either instance writes to the shared manager.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Maps an operation to whether the current configuration allows it. Operations not listed
        /// in the switch always return false.
        /// </summary>
        public bool IsPossible(Operation operation)
        {
            ConfigFiskalPRO config = this;
            // Unknow is grouped with FP, so a configuration whose mode has not been determined
            // still allows the fiscal operations.
            bool isFPOrUnknown = config?.AppMode == FiskalPROMode.FP || config?.AppMode == FiskalPROMode.Unknow;
            switch (operation)
            {
                // Fiscal printing, report and clock operations require FP or unknown mode. ECR and
                // PT are refused here.
                case Operation.DayReport:
                case Operation.XReport:
                case Operation.ReadLastBillNo:
                case Operation.ReadLastBillDate:
                case Operation.CashOut:
                case Operation.CashIn:
                case Operation.SaleBill:
                case Operation.CopyLastBill:
                case Operation.PrintFreeText:
                case Operation.SetTime:
                case Operation.GetTestModeState:
                    return isFPOrUnknown;

                // Opening the drawer and reading its state are allowed in every mode.
                case Operation.OpenCashDrawer:
                case Operation.IsDrawerOpened:
                    return true;

                // Display operations are allowed with an external display even outside FP mode.
                case Operation.DisplayShowText:
                case Operation.DisplayData:
                case Operation.DisplayClear:
                case Operation.DisplayRunDemo:
                    return config.ExternalDislay || isFPOrUnknown;

                // Payment-terminal operations are allowed when a terminal is enabled or when the
                // device runs in PT mode. For example, ECR mode with UsePayTerminal true returns
                // true.
                case Operation.PAY:
                case Operation.PayLinkTest:
                case Operation.PayDayReportTotal:
                case Operation.PayDayReportSubTotal:
                    return config.UsePayTerminal || config.AppMode == FiskalPROMode.PT;

                // Requires both EKasa and FP or unknown mode. Because EKasa defaults to true, a
                // new instance in FP mode allows these.
                case Operation.EKasaSend:
                case Operation.EKasaUnprocessedRequests:
                case Operation.EKasaSetLocation:
                    return config.EKasa && isFPOrUnknown;

                // Any operation outside the listed cases is refused.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the version of the process entry assembly, not the Version property.
        /// </summary>
        public string GetVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Refresh compares against ExternDevice to decide whether ExternalDrawerCodes is shown.
        /// </summary>
        public enum FiskalPRODrawerConnectionType
        {
            [Browsable(true)]
            [LocalizedDescription("DrawerConnectorTypePin42")]
            Pin2 = 1,
            [Browsable(true)]
            [LocalizedDescription("DrawerConnectorTypePin47")]
            Pin7 = 2,
            [Browsable(true)]
            [LocalizedDescription("DrawerConnectorExternalDevice")]
            ExternDevice = 99
        }

        /// <summary>
        /// None has no explicit value and is therefore 0. That is the value the
        /// mediumPaymentDefault field starts with.
        /// </summary>
        public enum FiskalPROPayType
        {
            [LocalizedDescription("FPro_MediumPayDefault")]
            None,
            [LocalizedDescription("FPro_MediumPayCard")]
            Card = 2,
            [LocalizedDescription("FPro_MediumPayQrCode")]
            QR = 101
        }

        /// <summary>
        /// No member is 0, which is why the field initializer sets ReportNormal explicitly.
        /// </summary>
        public enum FiskalPROReportType
        {            
            [LocalizedDescription("FPro_ZReportNormal")]
            ReportNormal = 1,
            [LocalizedDescription("FPro_ZReportDetail")]
            ReportDetailed = 2
        }

        /// <summary>
        /// Several initializers repeat the matching DefaultValue attributes (speed, tcpPort, port),
        /// so a fresh instance already holds those defaults.
        /// </summary>
        private int speed = 115200;
        private string ipAddress;
        private int tcpPort = 6090;
        private int port = 9;
        private FiskalPROSaleMode saleMode = FiskalPROSaleMode.Fiscal;
        /// <summary>
        /// Nullable so that "never set" can be told apart from false. EKasa treats null as true,
        /// and PrintNotValidPaper falls back to the inverse of EKasa.
        /// </summary>
        private bool? protocolEKasa;
        private string protocolVersion = string.Empty;
        private decimal protocolVersionNo;
        private string serialNo = string.Empty;
        private FiskalPROMode appMode;
        private FiskalPROProtocol appProtocol = FiskalPROProtocol.Native;
        private int checkStatusDevice;
        /// <summary>
        /// Evaluated once per instance at construction by comparing the current clock with a fixed
        /// cutoff. The value therefore depends on when the object is created.
        /// </summary>
        private bool sendRoundingTotal = DateTime.Now >= new DateTime(2022, 7, 1);
        private bool sendReturnableContainer = true;
        private bool openDrawerAfterPrint;
        private FiskalPRODrawerConnectionType drawerConnectionType = FiskalPRODrawerConnectionType.Pin2;
        private bool usePayTerminal;
        private bool refundCreditCardPaymentAsCash;
        private FiskalPROPayType mediumPaymentDefault;
        private bool sendDiscountItem = true;
        private bool discountShowPercentage;
        private bool discountPrintAtEnd;
        private bool sendDiscountItemAsText;
        /// <summary>
        /// These three defaults come from resource strings prefixed with fixed runs of spaces.
        /// </summary>
        private string discountText = $"   {Properties.Resources.FPro_DiscountTextDefault}";
        private string displayDemoTextLine1 = $"     {Properties.Resources.FPro_DisplayText1Def}";
        private string displayDemoTextLine2 = $"   {Properties.Resources.FPro_DisplayText2Def}";
        private int displayLineLength = 20;
        private bool externalDislay = true;
        private string externDisplayCodes = string.Empty;                
        private int headerBitmapId;
        private int trailerBitmapId;
        private bool printCodeGoods;
        private bool printCodeAlone;
        private int normalLineLength = 32;
        private bool checkDateTime = true;
        private int checkDateTimeTolerance = 90;
        private bool timeAutoCorrection = true;
        private int timeAutoCorrectionMin = 5;
        private int timeAutoCorrectionMax = 90;
        private int autoInvoicePaperCopy = 1;
        private string nonFiscalDocumentBanner = string.Empty;
        private string nonFiscalDocumentFoot = string.Empty;
        private bool noEKasa;
        /// <summary>
        /// Public so other code can reuse them, and referenced by the DefaultValue attributes and
        /// the field initializers below.
        /// </summary>
        public const int ReadTimeoutDefault = 10000;
        public const int PrintTimeoutDefault = 25000;

        public const string NotValidPaperText = "NEPLATNÝ DOKLAD";
        /// <summary>
        /// Null until PrintNotValidPaper is assigned, which is what triggers its EKasa-based
        /// fallback.
        /// </summary>
        private bool? printNotValidPaper;
        private FiskalPROReportType reportType = FiskalPROReportType.ReportNormal;
        private int readTimeout = ReadTimeoutDefault;
        private int printTimeout = PrintTimeoutDefault;

        private int maxWaitTransact = 120;
        private bool deniedTotalPriceWithPaymentsDiff2 = true;
        private bool scannerUseFrontCamera;

        /// <summary>
        /// Created per instance. Clone shares it rather than creating a new one.
        /// </summary>
        private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();
        private bool setConfigDefaults;

        /// <summary>
        /// Raises setConfigDefaults. Clone copies the flag along with all other fields.
        /// </summary>
        public void SetConfigurationMode()
        {
            this.setConfigDefaults = true;
        }
        
    }
}
