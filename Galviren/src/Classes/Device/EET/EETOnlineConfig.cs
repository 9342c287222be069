/*
 * Holds the EET settings of the cash-printer device, which are edited in a property grid and
 * serialized to XML: online mode, certificate source, password, service URL and wait time. It also
 * redeclares inherited bill options so they show under its own categories and order. Several
 * properties are derived views. OnlineMode folds the plain Production and Test values into
 * URL-specific ones, Cert and UIPassword show only set or not-set text, PasswordEncrypted is the
 * XML form of the password, and ServiceUrl is computed from the mode and the custom URL. Refresh
 * toggles which properties are browsable. UISelectCertificateFileEditor fills in either a copied
 * file path or a store thumbprint and then calls Refresh.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.ComponentModel.Design;
using Galviren.Classes.ProcessingData;
using System.Xml.Serialization;
using Galviren.Core;
using Galviren.Properties;
using Galviren.Classes.Device.CashPrinter;

namespace Galviren.Classes.Device.EET
{
    [ComVisible(false)]
    public class EETOnlineConfig : CashPrinterConfig
    {
        /// <summary>
        /// Prefixes passed to LocalizedCategory to group the EET, advanced and bill properties.
        /// </summary>
        protected const string EETCategoryNumber = "3. ";
        protected const string AdvancedSettingsCategoryNumber = "4. ";
        protected const string BillCategoryNumber = "5. ";

        /// <summary>
        /// When set through the property, it holds only the folded values.
        /// </summary>
        private EETOnlineMode onlineMode;

        [LocalizedDisplayName("EETOnlineConfig_OnlineMode"), Tools.ComponentModel.Design.OrderProperty(17)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory"), LocalizedDescription("EETOnlineConfig_OnlineModeDesc")]
        [Browsable(true)]
        public EETOnlineMode OnlineMode
        {
            get
            {
                return this.onlineMode;
            }
            set
            {
                // Example: setting Test stores Test_PlaygroundURL and setting Production stores
                // Production_ProductionURL; every other value is kept as it is. Reading the
                // property back therefore never returns plain Production or Test, and ServiceUrl
                // chooses the gateway from the stored value.
                this.onlineMode = value == EETOnlineMode.Production ? EETOnlineMode.Production_ProductionURL :
                    value == EETOnlineMode.Test ? EETOnlineMode.Test_PlaygroundURL : value;
            }
        }

        /// <summary>
        /// Display-only: it is not serialized and its setter ignores input. The editor writes
        /// CertPath or CertThumbprint instead.
        /// </summary>
        [LocalizedDisplayName("EETOnlineConfig_LoadCertificate"), Tools.ComponentModel.Design.OrderProperty(18)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory"), LocalizedDescription("EETOnlineConfig_LoadCertificateDesc")]
        [Browsable(true)]
        [XmlIgnore]
        [Editor(typeof(UISelectCertificateFileEditor), typeof(UITypeEditor))]
        public string Cert
        {
            get
            {
                // In store mode, only the presence of a thumbprint counts. In file mode, the
                // getter also checks that the file exists on disk on every read.
                if (CertFromStore)
                {
                    if (!string.IsNullOrEmpty(this.CertThumbprint))
                    {
                        return Resources.EETOnlineConfig_StringSet;
                    }
                    else
                    {
                        return Resources.EETOnlineConfig_StringNotSet;
                    }
                }
                if (!string.IsNullOrEmpty(this.CertPath))
                {
                    if (new FileInfo(this.CertPath.ToStringOrDefault()).Exists)
                    {
                        return Resources.EETOnlineConfig_StringSet; // Return friendly value, not the path.
                    }
                    else
                    {
                        return Resources.EETOnlineConfig_StringNotSet;
                    }
                }
                else
                {
                    return Resources.EETOnlineConfig_StringNotSet;
                }
            }
            // The editor changes the other properties and calls Refresh, so the value given here
            // is discarded.
            set
            {
                // editor only
            }
        }

        /// <summary>
        /// CertFromStore chooses which of CertPath and CertThumbprint WithCertificate requires; all
        /// three are hidden from the grid but serialized.
        /// </summary>
        [Browsable(false)]
        public bool CertFromStore { get; set; }
        [Browsable(false)]
        public string CertPath { get; set; }
        [Browsable(false)]
        public string CertThumbprint { get; set; }

        /// <summary>
        /// Plain password in memory; it is written to XML only through PasswordEncrypted.
        /// </summary>
        private string password;

        [XmlIgnore]
        [LocalizedDisplayName("EETOnlineConfig_CertificatePassword"), Tools.ComponentModel.Design.OrderProperty(19)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory"), LocalizedDescription("EETOnlineConfig_CertificatePasswordDesc")]
        [Browsable(true)]
        public string UIPassword
        {
            // Returns eight asterisks whenever a password is set, so the real value never reaches
            // the grid.
            get
            {
                if (!(string.IsNullOrEmpty(this.password)))
                {
                    return "********";
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // Text starting with four asterisks is ignored, so writing back the masked
                // "********" keeps the stored password. Example: "abc" replaces it, while an empty
                // string clears it.
                if (!(value.StartsWith("****")))
                {
                    this.password = value;
                }
            }
        }

        /// <summary>
        /// Read-only plain value used by WithCertificate to open the certificate file; excluded
        /// from XML.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string PasswordDecrypted
        {
            get
            {
                return this.password;
            }
        }

        /// <summary>
        /// Serialized as the Password element. Writing stores Crypto.Encrypt of the field, and
        /// reading sets the field from Crypto.Decrypt.
        /// </summary>
        [XmlElement("Password")]
        [Browsable(false)]
        public string PasswordEncrypted
        {
            get
            {
                return Crypto.Encrypt(this.password);
            }
            set
            {
                this.password = Crypto.Decrypt(value);
            }
        }

        /// <summary>
        /// When not blank, it replaces the computed gateway in ServiceUrl.
        /// </summary>
        [LocalizedDisplayName("EETOnlineConfig_CustomServiceUrl"), Tools.ComponentModel.Design.OrderProperty(21)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory"), LocalizedDescription("EETOnlineConfig_CustomServiceUrlDesc")]
        [Browsable(true)]
        public string CustomServiceUrl { get; set; }

        /// <summary>
        /// Fixed gateways that ServiceUrl chooses between when no custom URL is set.
        /// </summary>
        private const string TestGatewayURL = "https://pg.eet.cz/eet/services/EETServiceSOAP/v3";
        private const string ProdGatewayURL = "https://prod.eet.cz/eet/services/EETServiceSOAP/v3";

        [LocalizedDisplayName("EETOnlineConfig_ServiceUrl"), Tools.ComponentModel.Design.OrderProperty(22)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory"), LocalizedDescription("EETOnlineConfig_ServiceUrlDesc")]
        [Browsable(true)]
        [ReadOnly(true)]
        public string ServiceUrl
        {
            // A whitespace-only custom URL counts as unset. Example: with CustomServiceUrl " " and
            // mode Test_ProductionURL, the production gateway is returned; Test_PlaygroundURL,
            // Disabled and any other mode give the test gateway.
            get
            {
                if (string.IsNullOrWhiteSpace(CustomServiceUrl))
                {
                    if (OnlineMode == EETOnlineMode.Production_ProductionURL || OnlineMode == EETOnlineMode.Test_ProductionURL)
                    {
                        return EETOnlineConfig.ProdGatewayURL;
                    }
                    else
                    {
                        return EETOnlineConfig.TestGatewayURL;
                    }
                }
                else
                {
                    return CustomServiceUrl;
                }
            }
        }

        /// <summary>
        /// Defaults to the current user's personal store. SelectFromStore overwrites both values,
        /// and WithCertificate uses them with the thumbprint.
        /// </summary>
        [Browsable(false)]
        public StoreName CertStoreName { get; set; } = StoreName.My;
        [Browsable(false)]
        public StoreLocation CertStoreLocation { get; set; } = StoreLocation.CurrentUser;

        /// <summary>
        /// Default passed as the wait limit to the service client by ProvideEmbedded.
        /// </summary>
        private int serviceMaxWait = 4000;

        [LocalizedDisplayName("EETOnlineConfig_Timeout"), Tools.ComponentModel.Design.OrderProperty(23)]
        [LocalizedCategory(EETCategoryNumber, "EETOnline_EETCategory"), LocalizedDescription("EETOnlineConfig_TimeoutDesc")]
        [Browsable(true)]
        public int ServiceMaxWait
        {
            get { return serviceMaxWait; }
            set { serviceMaxWait = value; }
        }

        /// <summary>
        /// This and the overrides below return and store the base values unchanged; only their
        /// display attributes differ. Names starting with " └" are the options shown indented under
        /// the entry above them in the grid.
        /// </summary>
        [Browsable(true)]
        [LocalizedDisplayName("CashPrinter_AdvancedSettings"), LocalizedDescription("CashPrinter_AdvancedSettingsDesc")]
        [LocalizedCategory("4. ", "CashPrinter_AdvancedSettingsCategory"), Tools.ComponentModel.Design.OrderProperty(105)]
        public override bool AdvancedSettings
        {
            get { return base.AdvancedSettings; }
            set { base.AdvancedSettings = value; }
        }

        [LocalizedDisplayName("CashPrinter_DiscountItem"), Tools.ComponentModel.Design.OrderProperty(200)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_DiscountItemDesc")]
        [Browsable(true)]
        public override bool SendDiscountItem
        {
            get { return base.SendDiscountItem; }
            set { base.SendDiscountItem = value; }
        }

        [LocalizedDisplayName(" └", "CashPrinter_ShowPercentage"), Tools.ComponentModel.Design.OrderProperty(210)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_ShowPercentageDesc")]
        [Browsable(true)]
        public override bool DiscountShowPercentage
        {
            get { return base.DiscountShowPercentage; }
            set { base.DiscountShowPercentage = value; }
        }

        [LocalizedDisplayName(" └", "CashPrinter_DiscountAsText"), Tools.ComponentModel.Design.OrderProperty(220)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_DiscountAsTextDesc")]
        [Browsable(true)]
        public override bool SendDiscountItemAsText
        {
            get { return base.SendDiscountItemAsText; }
            set { base.SendDiscountItemAsText = value; }
        }

        [LocalizedDisplayName("  └", "CashPrinter_DiscountText"), Tools.ComponentModel.Design.OrderProperty(230)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_DiscountTextDesc")]
        [Browsable(true)]
        public override string DiscountText
        {
            get { return base.DiscountText; }
            set { base.DiscountText = value; }
        }

        [LocalizedDisplayName("CashPrinter_PrintCodes"), Tools.ComponentModel.Design.OrderProperty(420)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_PrintCodesDesc")]
        [Browsable(true)]
        public override bool PrintCodeGoods
        {
            get { return base.PrintCodeGoods; }
            set { base.PrintCodeGoods = value; }
        }

        [LocalizedDisplayName(" └", "CashPrinter_PrintCodeAlone"), Tools.ComponentModel.Design.OrderProperty(421)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_PrintCodeAloneDesc")]
        [Browsable(true)]
        public override bool PrintCodeAlone
        {
            get { return base.PrintCodeAlone; }
            set { base.PrintCodeAlone = value; }
        }

        [LocalizedDisplayName("CashPrinter_Header"), Tools.ComponentModel.Design.OrderProperty(480)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_HeaderDesc")]
        [Browsable(true)]
        public override string DocumentBanner
        {
            get { return base.DocumentBanner; }
            set { base.DocumentBanner = value; }
        }

        [LocalizedDisplayName("CashPrinter_Footer"), Tools.ComponentModel.Design.OrderProperty(490)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_FooterDesc")]
        [Browsable(true)]
        public override string DocumentFoot
        {
            get { return base.DocumentFoot; }
            set { base.DocumentFoot = value; }
        }

        [LocalizedDisplayName("CashPrinter_Logo"), Tools.ComponentModel.Design.OrderProperty(491)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_LogoDesc")]
        [Browsable(true)]
        public override LogoPosition Logo
        {
            get { return base.Logo; }
            set { base.Logo = value; }
        }

        [LocalizedDisplayName("CashPrinter_ExternalDisplayCodes"), Tools.ComponentModel.Design.OrderProperty(495)]
        [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory"), LocalizedDescription("CashPrinter_ExternalDisplayCodesDesc")]
        [Browsable(true)]
        public override string ExternDisplayCodes
        {
            get { return base.ExternDisplayCodes; }
            set { base.ExternDisplayCodes = value; }
        }

        /// <summary>
        /// enabled is false only in Disabled mode. Example: mode Test_PlaygroundURL, not debug,
        /// CertFromStore true: Cert is shown, while UIPassword, CustomServiceUrl, ServiceUrl and
        /// ServiceMaxWait are hidden. The password shows only for file certificates, and the URL
        /// and wait settings only in debug mode.
        /// </summary>
        public override void Refresh()
        {
            var enabled = this.OnlineMode != EETOnlineMode.Disabled;

            DynamicAttributeManager.SetAttribute(Tools.ComponentModel.Design.DynamicAttributeType.Browsable, this, nameof(CustomServiceUrl), enabled && GlobalGalviren.IsDebugMode);
            DynamicAttributeManager.SetAttribute(Tools.ComponentModel.Design.DynamicAttributeType.Browsable, this, nameof(ServiceUrl), enabled && GlobalGalviren.IsDebugMode);
            DynamicAttributeManager.SetAttribute(Tools.ComponentModel.Design.DynamicAttributeType.Browsable, this, nameof(ServiceMaxWait), enabled && GlobalGalviren.IsDebugMode);

            DynamicAttributeManager.SetAttribute(Tools.ComponentModel.Design.DynamicAttributeType.Browsable, this, nameof(Cert), enabled);
            DynamicAttributeManager.SetAttribute(Tools.ComponentModel.Design.DynamicAttributeType.Browsable, this, nameof(UIPassword), enabled && !CertFromStore);

            base.Refresh();
        }
    }

    /// <summary>
    /// The editor for Cert returns the value unchanged; the menu handlers change the config later,
    /// when the user clicks.
    /// </summary>
    [ComVisible(false)]
    public class UISelectCertificateFileEditor : CollectionEditor
    {
        public UISelectCertificateFileEditor(Type type) : base(type) { }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var ctx = new System.Windows.Forms.ContextMenuStrip();
            ctx.Items.Add(Resources.UIPOSClientConfig_CertFromFile, null, (o, e) =>
            {
                SelectFromFile(context.Instance as EETOnlineConfig);
            });
            // The store submenu always offers the current user's store; the local machine store is
            // added only in debug mode.
            var certStore = new System.Windows.Forms.ToolStripMenuItem(Resources.UIPOSClientConfig_CertFromStore, null,
                new System.Windows.Forms.ToolStripMenuItem(Resources.UIPOSClientConfig_CertFromStore_CurrentUser, null, (o, e) =>
                {
                    SelectFromStore(context.Instance as EETOnlineConfig, StoreName.My, StoreLocation.CurrentUser);
                })
            );
            if (GlobalGalviren.IsDebugMode)
            {
                certStore.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Resources.UIPOSClientConfig_CertFromStore_LocalPC, null, (o, e) =>
                {
                    SelectFromStore(context.Instance as EETOnlineConfig, StoreName.My, StoreLocation.LocalMachine);
                }));
            }
            ctx.Items.Add(certStore);
            // The menu opens at the mouse position and the method returns at once, before any
            // selection is made.
            ctx.Show(System.Windows.Forms.Cursor.Position);
            return value;
        }

        /// <summary>
        /// The chosen .p12 or .pfx file is copied into the certificates folder under a random
        /// prefix, so two files with the same name get different paths. CertPath then points at the
        /// copy, not the original.
        /// </summary>
        private void SelectFromFile(EETOnlineConfig config)
        {
            var openFiledlg = new System.Windows.Forms.OpenFileDialog()
            {
                Filter = Resources.EETOnlineConfig_CertificateFileOpenFilter + " (*.p12, *.pfx)|*.p12;*.pfx",
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                Title = Resources.EETOnlineConfig_CertificateFileOpenTitle
            };
            if (openFiledlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var selectedCertFile = new FileInfo(openFiledlg.FileName);
                var destinationCertFile = Path.Combine(
                    GlobalGalviren.ServerManager.CertificatesFullPath,
                    Path.GetRandomFileName() + "_" + selectedCertFile.Name
                );
                // Without overwrite, File.Copy throws if the destination exists; the random prefix
                // makes a clash unlikely.
                File.Copy(selectedCertFile.FullName, destinationCertFile);
                config.CertPath = destinationCertFile;
                // Switches to file mode; the thumbprint and store settings are left as they were.
                config.CertFromStore = false;
                config.Refresh();
            }
        }

        /// <summary>
        /// If the user cancels, the returned certificate is null and the config stays unchanged.
        /// Otherwise the thumbprint is stored together with the store name and location, so
        /// WithCertificate can find it again; CertPath is left intact.
        /// </summary>
        private void SelectFromStore(EETOnlineConfig config, StoreName storeName, StoreLocation storeLocation)
        {
            var cert = X509CertUISelect.LoadWithUI(storeName, storeLocation);
            if (cert != null)
            {
                config.CertThumbprint = cert.Thumbprint;
                config.CertFromStore = true;
                config.CertStoreName = storeName;
                config.CertStoreLocation = storeLocation;
                config.Refresh();
            }
        }
    }

    /// <summary>
    /// Passes the value through without showing any UI.
    /// </summary>
    [ComVisible(false)]
    public class UISetCertificatePasswordEditor : CollectionEditor
    {
        public UISetCertificatePasswordEditor(Type type) : base(type) { }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return value;
        }
    }

    /// <summary>
    /// Shows set or not-set text instead of the value. CanConvertTo accepts every type, and
    /// ConvertTo returns a string whatever destinationType asks for. Example: null or "  " gives
    /// the not-set text.
    /// </summary>
    public class UISetCertificatePasswordConvertor : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && !string.IsNullOrWhiteSpace(Tools.ObjectExtensions.ToStringOrDefault(value)))
            {
                return Resources.EETOnlineConfig_StringSet;
            }
            else
            {
                return Resources.EETOnlineConfig_StringNotSet;
            }
        }
    }
}
