/*
 * Holds the EET settings on top of the cash printer configuration and shapes how they appear in a
 * property grid. Attributes supply localized names, categories and order, and Refresh switches
 * visibility from the online mode, the debug mode and the certificate source. The certificate
 * password is kept in one private field behind three views: a masked UI property, a plain property
 * that EETOnline reads, and an encrypted property, which is the only one written to XML, as the
 * Password element. Most of the bill and advanced properties override the base only to attach new
 * display attributes.
 */
using Galviren.Devices.Printers.Properties;
using Tools.ComponentModel.Design;
using Tools.Exception;

namespace Galviren.Devices.Printers
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml.Serialization;

    using Tools.ComponentModel;


    [System.Runtime.InteropServices.ComVisible(false)]
    public class EETOnlineConfig : CashPrinterConfig, IConfigDevice
    {
        // Constants
        protected const string EETCategoryNumber = "3. ";
        /// <summary>
        /// Numeric prefixes passed to LocalizedCategory for the EET, advanced and bill categories.
        /// </summary>
        protected const string AdvancedSettingsCategoryNumber = "4. ";
        protected const string BillCategoryNumber = "5. ";


        // Class variables
        private EETOnlineMode onlineMode;
        private string password;
        /// <summary>
        /// Default of 4000, exposed as ServiceMaxWait and handed to EETEmbedded as its maximum
        /// wait.
        /// </summary>
        private int serviceMaxWait = 4000;
        /// <summary>
        /// The two built-in endpoints that ServiceUrl chooses between when no custom URL is set.
        /// </summary>
        private const string TestGatewayURL = "https://pg.eet.cz/eet/services/EETServiceSOAP/v3"; private const string ProdGatewayURL = "https://prod.eet.cz/eet/services/EETServiceSOAP/v3";

        // Properties
        [LocalizedDisplayName("EETOnlineConfig_OnlineMode"), OrderProperty(17)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory")]
        [LocalizedDescription("EETOnlineConfig_OnlineModeDesc")]
        [System.ComponentModel.Browsable(true)]
        public EETOnlineMode OnlineMode { 
            get => onlineMode; 
            // The setter normalizes the two generic modes: Production is stored as
            // Production_ProductionURL and Test as Test_PlaygroundURL. A value set through this
            // property is therefore never Production or Test, and the checks elsewhere compare
            // only with the specific values.
            set => onlineMode = value == EETOnlineMode.Production ? EETOnlineMode.Production_ProductionURL : (value == EETOnlineMode.Test ? EETOnlineMode.Test_PlaygroundURL : value); 
        }

        [LocalizedDisplayName("EETOnlineConfig_LoadCertificate"), OrderProperty(18)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory")]
        [LocalizedDescription("EETOnlineConfig_LoadCertificateDesc")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Editor(typeof(UISelectCertificateFileEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [XmlIgnore()]
        public string Cert
        {
            // Status text for display only. It reads as set when the chosen source is usable,
            // meaning a file path that exists on disk or a non-empty thumbprint, and as not set
            // otherwise. The empty setter discards any assigned value.
            get {
                if (!CertFromStore)
                    return string.IsNullOrEmpty(CertPath) ? Resources.EETOnlineConfig_StringNotSet : (new System.IO.FileInfo(ToolsLocal.ToStringOrDefault(CertPath)).Exists ? Resources.EETOnlineConfig_StringSet : Resources.EETOnlineConfig_StringNotSet);
                else
                    return string.IsNullOrEmpty(CertThumbprint) ? Resources.EETOnlineConfig_StringNotSet : Resources.EETOnlineConfig_StringSet;
            }
            set { /*empty*/ }
        }

        /// <summary>
        /// These hidden, serialized fields choose the certificate source. When CertFromStore is
        /// false, CertPath is used together with the password; when it is true, CertThumbprint is
        /// looked up in CertStoreName under CertStoreLocation, which default to My and CurrentUser.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool CertFromStore { get; set; }
        [System.ComponentModel.Browsable(false)]
        public string CertPath { get; set; }
        [System.ComponentModel.Browsable(false)]
        public StoreName CertStoreName { get; set; } = StoreName.My;
        [System.ComponentModel.Browsable(false)]
        public StoreLocation CertStoreLocation { get; set; } = StoreLocation.CurrentUser;
        [System.ComponentModel.Browsable(false)]
        public string CertThumbprint { get; set; }

        [XmlIgnore()]
        [LocalizedDisplayName("EETOnlineConfig_CertificatePassword"), OrderProperty(19)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory")]
        [LocalizedDescription("EETOnlineConfig_CertificatePasswordDesc")]
        [System.ComponentModel.Browsable(true)]
        public string UIPassword
        {
            // The grid only shows eight asterisks or an empty string. When a value starting with
            // "****" is written back, the stored password is kept, so re-saving the grid does not
            // overwrite it with the mask.
            get => string.IsNullOrEmpty(password) ? "" : "********";
            set => password = value.StartsWith("****") ? password : value;
        }

        [XmlIgnore()]
        [Newtonsoft.Json.JsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public string PasswordDecrypted => password;

        [XmlElement("Password")]
        [System.ComponentModel.Browsable(false)]
        public string PasswordEncrypted { get => Crypto.Encrypt(password); set => password = Crypto.Decrypt(value); }
        
        [LocalizedDisplayName("EETOnlineConfig_CustomServiceUrl"), OrderProperty(21)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory")]
        [LocalizedDescription("EETOnlineConfig_CustomServiceUrlDesc")]
        [System.ComponentModel.Browsable(true)]
        public string CustomServiceUrl { get; set; }

        [LocalizedDisplayName("EETOnlineConfig_ServiceUrl"), OrderProperty(22)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory")]
        [LocalizedDescription("EETOnlineConfig_ServiceUrlDesc")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        public string ServiceUrl => string.IsNullOrWhiteSpace(CustomServiceUrl) ? (OnlineMode == EETOnlineMode.Production_ProductionURL || OnlineMode == EETOnlineMode.Test_ProductionURL ? ProdGatewayURL : TestGatewayURL) : CustomServiceUrl;

        [LocalizedDisplayName("EETOnlineConfig_Timeout"), OrderProperty(23)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory")]
        [LocalizedDescription("EETOnlineConfig_TimeoutDesc")]
        [System.ComponentModel.Browsable(true)]
        public int ServiceMaxWait { get => serviceMaxWait; set => serviceMaxWait = value; }

        /// <summary>
        /// This override and the ones below keep the base getters and setters and differ only in
        /// their display attributes.
        /// </summary>
        [OrderProperty(105)]
        [System.ComponentModel.Browsable(true)]
        [LocalizedDisplayName("CashPrinter_AdvancedSettings")]
        [LocalizedDescription("CashPrinter_AdvancedSettingsDesc")]
        [LocalizedCategory(AdvancedSettingsCategoryNumber, "CashPrinter_AdvancedSettingsCategory")]
        public override bool AdvancedSettings
        {
            get => base.AdvancedSettings;
            set => base.AdvancedSettings = value;
        }

        [LocalizedDisplayName("CashPrinter_DiscountItem"), OrderProperty(200)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_DiscountItemDesc")]
        [System.ComponentModel.Browsable(true)]
        public override bool SendDiscountItem
        {
            get => base.SendDiscountItem;
            set => base.SendDiscountItem = value;
        }

        /// <summary>
        /// With two arguments, the first is a prefix placed before the localized text. DiscountText
        /// carries a longer prefix than its neighbours.
        /// </summary>
        [LocalizedDisplayName(" └", "CashPrinter_ShowPercentage"), OrderProperty(210)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_ShowPercentageDesc")]
        [System.ComponentModel.Browsable(true)]
        public override bool DiscountShowPercentage
        {
            get => base.DiscountShowPercentage;
            set => base.DiscountShowPercentage = value;
        }

        [LocalizedDisplayName(" └", "CashPrinter_DiscountAsText"), OrderProperty(220)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_DiscountAsTextDesc")]
        [System.ComponentModel.Browsable(true)]
        public override bool SendDiscountItemAsText
        {
            get => base.SendDiscountItemAsText;
            set => base.SendDiscountItemAsText = value;
        }

        [LocalizedDisplayName("  └", "CashPrinter_DiscountText"), OrderProperty(230)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_DiscountTextDesc")]
        [System.ComponentModel.Browsable(true)]
        public override string DiscountText
        {
            get => base.DiscountText;
            set => base.DiscountText = value;
        }

        [LocalizedDisplayName("CashPrinter_PrintCodes"), OrderProperty(420)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_PrintCodesDesc")]
        [System.ComponentModel.Browsable(true)]
        public override bool PrintCodeGoods
        {
            get => base.PrintCodeGoods;
            set => base.PrintCodeGoods = value;
        }

        [LocalizedDisplayName(" └", "CashPrinter_PrintCodeAlone"), OrderProperty(421)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_PrintCodeAloneDesc")]
        [System.ComponentModel.Browsable(true)]
        public override bool PrintCodeAlone
        {
            get => base.PrintCodeAlone;
            set => base.PrintCodeAlone = value;
        }

        [LocalizedDisplayName("CashPrinter_Header"), OrderProperty(480)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_HeaderDesc")]
        [System.ComponentModel.Browsable(true)]
        public override string DocumentBanner
        {
            get => base.DocumentBanner;
            set => base.DocumentBanner = value;
        }

        [LocalizedDisplayName("CashPrinter_Footer"), OrderProperty(490)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_FooterDesc")]
        [System.ComponentModel.Browsable(true)]
        public override string DocumentFoot
        {
            get => base.DocumentFoot;
            set => base.DocumentFoot = value;
        }

        [LocalizedDisplayName("CashPrinter_Logo"), OrderProperty(491)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_LogoDesc")]
        [System.ComponentModel.Browsable(true)]
        public override LogoPosition Logo
        {
            get => base.Logo;
            set => base.Logo = value;
        }

        [LocalizedDisplayName("CashPrinter_ExternalDisplayCodes"), OrderProperty(495)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
        [LocalizedDescription("CashPrinter_ExternalDisplayCodesDesc")]
        [System.ComponentModel.Browsable(true)]
        public override string ExternDisplayCodes
        {
            get => base.ExternDisplayCodes;
            set => base.ExternDisplayCodes = value;
        }

        // Methods
        public override bool IsPossible(Operation operation)
        {
            // EET is always allowed here; every other operation defers to the cash printer rules.
            if (operation == Galviren.Operation.EET)
                return true;

            return base.IsPossible(operation);
        }

        public override void Refresh()
        {
            // With EET disabled, every EET field is hidden. The URLs and the timeout show only in
            // debug mode, and the password only for file certificates. The base Refresh runs after
            // these visibility settings.
            var isOnline = OnlineMode != EETOnlineMode.Disabled;

            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Visible, this, nameof(CustomServiceUrl), isOnline && GlobalGalviren.IsDebugMode);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Visible, this, nameof(ServiceUrl), isOnline && GlobalGalviren.IsDebugMode);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Visible, this, nameof(ServiceMaxWait), isOnline && GlobalGalviren.IsDebugMode);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Visible, this, nameof(Cert), isOnline);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Visible, this, nameof(UIPassword), isOnline && !CertFromStore);
            base.Refresh();
        }
    }
}
