/*
 * Holds the settings of one cash-printer device: connection, eKasa access, e-mail delivery,
 * printing and document texts. The settings are shown in a property grid through the attributes on
 * each property, and are persisted to JSON or XML. When the printer type changes, Refresh decides
 * which grid rows are visible and then raises AfterRefresh. The CashPrinterType setter copies
 * per-type defaults only after SetConfigurationMode has been called. Secret values are kept in
 * plain fields, persisted only through encrypting properties, and shown in the grid as a mask.
 */
using Newtonsoft.Json;
using Galviren.UI;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Tools.ComponentModel.Design;

namespace Galviren.Devices.Portos
{
  /// <summary>
  /// Settings object edited in a property grid. IDynamicAttributeManager lets Refresh change the
  /// Browsable state of individual properties at run time.
  /// </summary>
  [ComVisible(false)]
  public class ConfigPortosEKasa : BindableBase, IConfigDevice, System.ICloneable, IDynamicAttributeManager
  {
    /// <summary>
    /// The six category prefixes have the same values as the string literals passed as the first
    /// LocalizedCategory argument on each property. The attributes repeat the literals instead of
    /// referring to these constants.
    /// </summary>
    protected const string BasicCategoryNumber = "1. ";

    protected const string EKasaSettingsCategoryNumber = "2. ";

    protected const string EmailCategoryNumber = "3. ";

    protected const string BillCategoryNumber = "4. ";

    protected const string PrintCategoryNumber = "5. ";

    protected const string AdvancedSettingsCategoryNumber = "6. ";

    internal const string AccessKey = "ACCESS_KEY_PLACEHOLDER";

    /// <summary>
    /// Exposed only through the read-only APIUrl property, which is also excluded from
    /// serialization. Assigning this field in code is therefore the only way to change it.
    /// </summary>
    private string apiUrl = "https://ekasa-portal.ninedigit.sk/api/v1.0";

    /// <summary>
    /// Default port number. The Port setter rejects values outside 1..255, so this field always
    /// stays in that range.
    /// </summary>
    private int port = 4;

    /// <summary>
    /// Default baud rate. It matches the first entry of the ListProperty choices on Speed.
    /// </summary>
    private int speed = 9600;

    private DrawerConnectorType drawerConnectorType = DrawerConnectorType.Pin42;

    /// <summary>
    /// Stays false until SetConfigurationMode is called. While it is false, the CashPrinterType
    /// setter only stores the new value and applies no per-type defaults.
    /// </summary>
    private bool setConfigDefaults = false;

    private CashPrinterType cashPrinterType;

    private bool controlPrinterState = true;

    private int fontALineLength = 42;

    private int fontBLineLength = 56;

    private TextConvertType textConvertType = TextConvertType.Latin2;

    private bool openDrawerAfterPrint = false;

    private string documentBanner = "";

    private string documentFoot = "";

    private bool discountShowPercentage = false;

    private bool sendDiscountItem = true;

    private bool discountPrintAtEnd = false;

    private bool sendDiscountItemAsText = false;

    private bool disableFormating = false;

    /// <summary>
    /// Three leading spaces are put in front of the localized default discount text.
    /// </summary>
    private string discountText = "   " + Galviren.Properties.Resources.FPro_DiscountTextDefault;

    private string nonFiscalDocumentBanner = "";

    private bool printCodeGoods = false;

    private bool printCodeAlone;

    private int autoInvoicePaperCopy = 1;

    /// <summary>
    /// Public field excluded from JSON and XML output, so it does not survive a save and load. It
    /// is not read anywhere in this class.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    public bool DoMigrateCheck;

    private string nonFiscalDocumentFoot = "";

    private string externDisplayCodes = "";

    /// <summary>
    /// Public field that starts as true and is excluded from serialization, so a loaded instance
    /// always starts with true.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    public bool DeniedTotalPriceWithPaymentsDiff2 = true;

    private SaleMode saleMode = SaleMode.Fiscal;

    private string ekasaRegisterCode = "";

    /// <summary>
    /// Defaults to true. Refresh uses it to switch whole groups of grid rows on or off, and its
    /// setter calls Refresh right away.
    /// </summary>
    private bool configFromFile = true;

    /// <summary>
    /// Plain form of the certificate password. It reaches storage only through
    /// EkasaCertHesloEncrypted and reaches the grid only as a mask through UIEkasaCertHeslo.
    /// </summary>
    private string ekasaCertHeslo = "";

    private string configFile = "C:\\ProgramData\\NineDigit\\Portos.eKasa\\settings.json";

    private string emailUserName = "";

    private string emailPassword = "";

    private string emailSubject = Galviren.Properties.Resources.Email_SubjectDefault;

    private string emailBody = Galviren.Properties.Resources.Email_BodyDefault;

    private int emailSMTPPort = 587;

    private bool emailAuthenticate = true;

    private int emailTimeout = 5000;

    /// <summary>
    /// Null means "work it out from the e-mail fields". Once IsEmailSetup is assigned, the stored
    /// value is used from then on, and no shown code resets it to null.
    /// </summary>
    private bool? isEmailSetup = null;

    /// <summary>
    /// Holds the run-time attribute overrides written by Refresh. Clone shares this one instance
    /// between the copy and the original.
    /// </summary>
    private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

    /// <summary>
    /// Hidden from the grid, read-only, and not serialized, so it always reports the field's
    /// built-in value.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    [JsonIgnore]
    [ReadOnly(true)]
    [LocalizedDisplayName("PayTermConfigAPIURL")]
    [OrderProperty(62)]
    [LocalizedCategory("1. ", "PayTermConfigBasicCategory")]
    [LocalizedDescription("PayTermConfigAPIURLDesc")]
    public string APIUrl
    {
      get
      {
        return this.apiUrl;
      }
    }

    [LocalizedDisplayName("FPro_PortNo")]
    [OrderProperty(60)]
    [LocalizedCategory("1. ", "FPro_BasicCategory")]
    [LocalizedDescription("FPro_PortNoDesc")]
    public int Port
    {
      get
      {
        return this.port;
      }
      set
      {
        // Out-of-range values are ignored, not clamped. For example, setting 0 or 300 leaves the
        // previous port, such as 4, in place.
        if (value < 1 || value > 255)
          return;
        this.port = value;
      }
    }

    /// <summary>
    /// Not persisted, so after loading it holds the enum's default value until a caller assigns it.
    /// Refresh shows Speed and Port only when it equals RS232.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    [Browsable(false)]
    [LocalizedDisplayName("FPro_PortType")]
    [OrderProperty(40)]
    [LocalizedCategory("1. ", "FPro_BasicCategory")]
    [LocalizedDescription("FPro_PortTypeDesc")]
    public CommunicationType CommunicationType { get; set; }

    /// <summary>
    /// Not persisted, and hidden until Refresh makes it visible for RS232 connections.
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    [XmlIgnore]
    [LocalizedDisplayName("FPro_Speed")]
    [OrderProperty(61)]
    [LocalizedCategory("1. ", "FPro_BasicCategory")]
    [LocalizedDescription("FPro_SpeedDesc")]
    [ListProperty(new object[] { 9600, 19200, 38400, 57600, 115200 })]
    public int Speed
    {
      get
      {
        return this.speed;
      }
      set
      {
        // Only the upper bound is enforced. For example, 230400 becomes 115200, while values below
        // 9600 are stored unchanged.
        if (value > 115200)
          this.speed = 115200;
        else
          this.speed = value;
      }
    }

    [LocalizedDisplayName("CashPrinter_PrinterType")]
    [OrderProperty(205)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_PrinterTypeDesc")]
    public CashPrinterType CashPrinterType
    {
      get
      {
        return this.cashPrinterType;
      }
      set
      {
        // Keeps the previous type so the DisableFormating rule below can be based on the type
        // being left.
        CashPrinterType cashPrinterType = this.cashPrinterType;
        this.cashPrinterType = value;
        // Defaults are applied only in configuration mode. Without it, assigning a type stores
        // nothing but the type and leaves the font lengths and formatting as they were.
        if (this.setConfigDefaults)
        {
          GlobalGalviren.GetAtt<CashPrinterTypeAttribute>((Enum) cashPrinterType, (CashPrinterTypeAttribute) null);
          // Leaving the None type turns formatting back on. This happens before the new type's
          // attribute is checked, so it also applies when the new type has no attribute.
          if (cashPrinterType == CashPrinterType.None)
            this.DisableFormating = false;
          // Looks up the CashPrinterTypeAttribute on the new enum value. A null result skips the
          // copying of defaults, but the refresh and the event below still run.
          CashPrinterTypeAttribute att = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>((Enum) value, (CashPrinterTypeAttribute) null);
          if (att != null)
          {
            // The line lengths come from the new type's attribute. For example, a type whose
            // attribute gives 48 and 64 overwrites the defaults of 42 and 56.
            this.FontALineLength = att.FontALineLength;
            this.FontBLineLength = att.FontBLineLength;
            this.DrawerConnectorType = this.DrawerConnectorType;
            // Choosing None turns formatting off. Together with the rule for the old type,
            // switching None to another type and back toggles DisableFormating to false and then
            // to true.
            if (value == CashPrinterType.None)
              this.DisableFormating = true;
          }
          // Refresh runs before subscribers are told of the change, so their handlers already see
          // the updated visibility.
          this.Refresh();
          if (this.PrinterTypedChanged != null)
            this.PrinterTypedChanged(this, System.EventArgs.Empty);
        }
      }
    }

/// <summary>
/// Raised only by the CashPrinterType setter, and only in configuration mode.
/// </summary>
public event ConfigPortosEKasa.PrinterTypeChangedEventHandler PrinterTypedChanged;

    [LocalizedDisplayName("FPro_CashDrawerOpen")]
    [OrderProperty(254)]
    [LocalizedCategory("1. ", "FPro_BasicCategory")]
    [LocalizedDescription("FPro_CashDrawerOpenDesc")]
    [Browsable(true)]
    public bool OpenDrawerAfterPrint
    {
      get
      {
        return this.openDrawerAfterPrint;
      }
      set
      {
        this.openDrawerAfterPrint = value;
      }
    }

    [LocalizedDisplayName(" └", "CashPrinter_DrawerConnectorType")]
    [OrderProperty(256)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_DrawerConnectorTypeDesc")]
    public DrawerConnectorType DrawerConnectorType
    {
      get
      {
        return this.drawerConnectorType;
      }
      set
      {
        this.drawerConnectorType = value;
      }
    }

    [LocalizedDisplayName(" └", "CashPrinter_PrinterState")]
    [OrderProperty(207)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_PrinterStateDesc")]
    public bool ControlPrinterState
    {
      get
      {
        return this.controlPrinterState;
      }
      set
      {
        this.controlPrinterState = value;
      }
    }

    [LocalizedDisplayName(" └", "CashPrinter_FontALength")]
    [OrderProperty(210)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_FontALengthDesc")]
    public int FontALineLength
    {
      get
      {
        return this.fontALineLength;
      }
      set
      {
        this.fontALineLength = value;
      }
    }

    [LocalizedDisplayName(" └", "CashPrinter_FontBLength")]
    [OrderProperty(211)]
    [Browsable(true)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_FontBLengthDesc")]
    public int FontBLineLength
    {
      get
      {
        return this.fontBLineLength;
      }
      set
      {
        this.fontBLineLength = value;
      }
    }

    [LocalizedDisplayName(" └", "CashPrinter_DisableFormats")]
    [OrderProperty(212)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_DisableFormatsDesc")]
    [Browsable(true)]
    public bool DisableFormating
    {
      get
      {
        return this.disableFormating;
      }
      set
      {
        this.disableFormating = value;
      }
    }

    [LocalizedDisplayName(" └", "CashPrinter_LogoMemoryAddress")]
    [OrderProperty(217)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_LogoMemoryAddressDesc")]
    [Browsable(true)]
    public int? LogoMemoryAddress { get; set; }

    [LocalizedDisplayName("CashPrinter_ConvertType")]
    [OrderProperty(260)]
    [LocalizedCategory("5. ", "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_ConvertTypeDesc")]
    [Browsable(true)]
    public TextConvertType TextConvertType
    {
      get
      {
        return this.textConvertType;
      }
      set
      {
        this.textConvertType = value;
      }
    }

    [LocalizedDisplayName("CashPrinter_Header")]
    [OrderProperty(480)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("CashPrinter_HeaderDesc")]
    [Browsable(true)]
    public virtual string DocumentBanner
    {
      get
      {
        return this.documentBanner;
      }
      set
      {
        this.documentBanner = value;
      }
    }

    [LocalizedDisplayName("CashPrinter_Footer")]
    [OrderProperty(490)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("CashPrinter_FooterDesc")]
    [Browsable(true)]
    public virtual string DocumentFoot
    {
      get
      {
        return this.documentFoot;
      }
      set
      {
        this.documentFoot = value;
      }
    }

    [LocalizedDisplayName(" └", "FPro_DisplayDiscountPer")]
    [OrderProperty(210)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_DisplayDiscountPerDesc")]
    [Browsable(false)]
    public bool DiscountShowPercentage
    {
      get
      {
        return this.discountShowPercentage;
      }
      set
      {
        this.discountShowPercentage = value;
      }
    }

    [LocalizedDisplayName("FPro_SendDiscount")]
    [OrderProperty(200)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_SendDiscountDesc")]
    [Browsable(false)]
    public bool SendDiscountItem
    {
      get
      {
        return this.sendDiscountItem;
      }
      set
      {
        this.sendDiscountItem = value;
      }
    }

    [LocalizedDisplayName(" └", "FPro_DiscountEnd")]
    [OrderProperty(205)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_DiscountEndDesc")]
    [Browsable(false)]
    public bool DiscountPrintAtEnd
    {
      get
      {
        return this.discountPrintAtEnd;
      }
      set
      {
        this.discountPrintAtEnd = value;
      }
    }

    [LocalizedDisplayName(" └", "FPro_DiscountTextInfo")]
    [OrderProperty(220)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_DiscountTextInfoDesc")]
    [Browsable(false)]
    public bool SendDiscountItemAsText
    {
      get
      {
        return this.sendDiscountItemAsText;
      }
      set
      {
        this.sendDiscountItemAsText = value;
      }
    }

    [OrderProperty(230)]
    [LocalizedDescription("FPro_DiscountTextDesc")]
    [Browsable(false)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDisplayName("  └", "FPro_DiscountText")]
    public string DiscountText
    {
      get
      {
        return this.discountText;
      }
      set
      {
        this.discountText = value;
      }
    }

    [LocalizedDisplayName("FPro_IdemCode")]
    [OrderProperty(420)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_IdemCodeDesc")]
    [Browsable(true)]
    public bool PrintCodeGoods
    {
      get
      {
        return this.printCodeGoods;
      }
      set
      {
        this.printCodeGoods = value;
      }
    }

    [LocalizedDisplayName(" └", "FPro_IdemCodeRow")]
    [OrderProperty(421)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_IdemCodeRowDesc")]
    [Browsable(true)]
    public bool PrintCodeAlone
    {
      get
      {
        return this.printCodeAlone;
      }
      set
      {
        this.printCodeAlone = value;
      }
    }

    [LocalizedDisplayName("FPro_CopyInvoice")]
    [OrderProperty(450)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_CopyInvoiceDesc")]
    [Browsable(true)]
    public int AutoInvoicePaperCopy
    {
      get
      {
        return this.autoInvoicePaperCopy;
      }
      set
      {
        this.autoInvoicePaperCopy = value;
      }
    }

    [LocalizedDisplayName("FPro_NonInvoide")]
    [OrderProperty(460)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_NonInvoideDesc")]
    [Browsable(true)]
    public string NonFiscalDocumentBanner
    {
      get
      {
        return this.nonFiscalDocumentBanner;
      }
      set
      {
        this.nonFiscalDocumentBanner = value;
      }
    }

    [LocalizedDisplayName("FPro_MemNonInvoice")]
    [OrderProperty(470)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_MemNonInvoiceDesc")]
    [Browsable(true)]
    public string NonFiscalDocumentFoot
    {
      get
      {
        return this.nonFiscalDocumentFoot;
      }
      set
      {
        this.nonFiscalDocumentFoot = value;
      }
    }

    [LocalizedDisplayName("FPro_DisplayKod")]
    [OrderProperty(412)]
    [LocalizedCategory("6. ", "FPro_AdvancedSettingsCategory")]
    [LocalizedDescription("FPro_DisplayKodDesc")]
    [Browsable(true)]
    public string ExternDisplayCodes
    {
      get
      {
        return this.externDisplayCodes;
      }
      set
      {
        this.externDisplayCodes = value;
      }
    }

    [LocalizedDisplayName("FPro_ModeSale")]
    [OrderProperty(5)]
    [LocalizedCategory("1. ", "FPro_BasicCategory")]
    [LocalizedDescription("FPro_ModeSaleDesc")]
    public SaleMode SaleMode
    {
      get
      {
        return this.saleMode;
      }
      set
      {
        this.saleMode = value;
      }
    }

    [Browsable(true)]
    [OrderProperty(60)]
    [LocalizedDisplayName("Por_ORPRegCode")]
    [LocalizedCategory("2. ", "Portos_EKasaCategory")]
    [LocalizedDescription("Por_ORPRegCodeDesc")]
    public string EKasaRegisterCode
    {
      get
      {
        return this.ekasaRegisterCode;
      }
      set
      {
        this.ekasaRegisterCode = value;
      }
    }

    [Browsable(true)]
    [OrderProperty(61)]
    [LocalizedDisplayName("Por_ConfigFromFile")]
    [LocalizedCategory("2. ", "Portos_EKasaCategory")]
    [LocalizedDescription("Por_ConfigFromFileDesc")]
    public bool ConfigFromFile
    {
      get
      {
        return this.configFromFile;
      }
      set
      {
        this.configFromFile = value;
        // Refreshing at once updates which rows the grid shows. For example, turning
        // ConfigFromFile off reveals the printer rows, the SaleMode row and, for RS232, the Port
        // row, and hides ConfigFile.
        this.Refresh();
      }
    }

    [OrderProperty(65)]
    [Browsable(true)]
    [LocalizedDisplayName("Por_ConfigFile")]
    [LocalizedCategory("2. ", "Portos_EKasaCategory")]
    [LocalizedDescription("Por_ConfigFileDesc")]
    public string ConfigFile
    {
      get
      {
        return this.configFile;
      }
      set
      {
        this.configFile = value;
      }
    }

    /// <summary>
    /// Grid-facing view of the certificate password. It is never serialized, so a stored file holds
    /// only the encrypted form.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    [OrderProperty(70)]
    [Browsable(false)]
    [LocalizedDisplayName("Por_CertPassword")]
    [LocalizedCategory("2. ", "Portos_EKasaCategory")]
    [LocalizedDescription("Por_CertPasswordDesc")]
    public string UIEkasaCertHeslo
    {
      get
      {
        // The mask is a fixed eight asterisks, whatever the length of the real value.
        if (!string.IsNullOrEmpty(this.ekasaCertHeslo))
          return "********";
        else
          return "";
      }
      set
      {
        // When the grid writes the displayed mask back, it begins with four asterisks and is
        // dropped, so the stored password survives an edit that did not change it.
        if (value.StartsWith("****"))
          return;
        this.ekasaCertHeslo = value;
      }
    }

    /// <summary>
    /// Returns the plain value for code that needs the real password. It is read-only and excluded
    /// from serialization.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    [Browsable(false)]
    public string EkasaCertHesloDecrypted
    {
      get
      {
        return this.ekasaCertHeslo;
      }
    }

    /// <summary>
    /// The only persisted form of the certificate password. The serializers write it under the name
    /// EkasaCertHeslo through its getter and restore the plain field through its setter.
    /// </summary>
    [Browsable(false)]
    [XmlElement("EkasaCertHeslo")]
    [JsonProperty("EkasaCertHeslo")]
    public string EkasaCertHesloEncrypted
    {
      get
      {
        // The password is encrypted anew on every read, using SecurePassword with a null
        // PasswordDeriveBytes argument.
        return SecurePassword.Encrypt(this.ekasaCertHeslo, (PasswordDeriveBytes) null);
      }
      set
      {
        // Decrypting during load fills the plain field. The UI and Decrypted properties then work
        // from that value.
        this.ekasaCertHeslo = SecurePassword.Decrypt(value, (PasswordDeriveBytes) null);
      }
    }

    [LocalizedDisplayName("Email_AddressFrom")]
    [OrderProperty(701)]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_AddressFromdDesc")]
    public string EmailAddressFrom { get; set; }

    [OrderProperty(702)]
    [LocalizedDisplayName("Email_DisplayName")]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_DisplayNameDesc")]
    public string EmailDisplayName { get; set; }

    [LocalizedDisplayName("Email_Subject")]
    [OrderProperty(703)]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_SubjectDesc")]
    public string EmailSubject
    {
      get
      {
        return this.emailSubject;
      }
      set
      {
        this.emailSubject = value;
      }
    }

    [LocalizedDisplayName("Email_Body")]
    [OrderProperty(704)]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_BodyDesc")]
    public string EmailBody
    {
      get
      {
        return this.emailBody;
      }
      set
      {
        this.emailBody = value;
      }
    }

    [LocalizedDisplayName("Email_SMTPHost")]
    [OrderProperty(711)]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_SMTPHostDesc")]
    public string EmailSMTPHost { get; set; }

    [OrderProperty(712)]
    [LocalizedDisplayName("Email_SMTPPort")]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_SMTPPortDesc")]
    public int EmailSMTPPort
    {
      get
      {
        return this.emailSMTPPort;
      }
      set
      {
        // Values below 0 or above 65536 fall back to 587. For example, -1 becomes 587 and 25 is
        // stored unchanged.
        if (value > 65536 || value < 0)
          value = 587;
        this.emailSMTPPort = value;
      }
    }

    [LocalizedDisplayName("Email_EnableSSL")]
    [OrderProperty(713)]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_EnableSSLDesc")]
    public bool EmailEnableSSL { get; set; }

    [OrderProperty(714)]
    [LocalizedDisplayName("Email_Authenticate")]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_AuthenticateDesc")]
    public bool EmailAuthenticate
    {
      get
      {
        return this.emailAuthenticate;
      }
      set
      {
        this.emailAuthenticate = value;
      }
    }

    /// <summary>
    /// Masked grid view of the SMTP user name. It follows the same pattern as UIEkasaCertHeslo: an
    /// eight-asterisk mask on read and writes starting with four asterisks ignored.
    /// </summary>
    [OrderProperty(715)]
    [JsonIgnore]
    [XmlIgnore]
    [LocalizedDescription("Email_UserNameDesc")]
    [LocalizedDisplayName("Email_UserName")]
    [LocalizedCategory("3. ", "EmailCategory")]
    public string UIEmailUserName
    {
      get
      {
        if (!string.IsNullOrEmpty(this.emailUserName))
          return "********";
        else
          return "";
      }
      set
      {
        if (value.StartsWith("****"))
          return;
        this.emailUserName = value;
      }
    }

    [JsonIgnore]
    [XmlIgnore]
    [Browsable(false)]
    public string EmailUserNameDecrypted
    {
      get
      {
        return this.emailUserName;
      }
    }

    /// <summary>
    /// Persisted under the name EmailUserName. Like EkasaCertHesloEncrypted, it encrypts on each
    /// read and decrypts into the plain field on write.
    /// </summary>
    [Browsable(false)]
    [JsonProperty("EmailUserName")]
    [XmlElement("EmailUserName")]
    public string EmailUserNameEncrypted
    {
      get
      {
        return SecurePassword.Encrypt(this.emailUserName, (PasswordDeriveBytes) null);
      }
      set
      {
        this.emailUserName = SecurePassword.Decrypt(value, (PasswordDeriveBytes) null);
      }
    }

    [OrderProperty(716)]
    [JsonIgnore]
    [XmlIgnore]
    [LocalizedCategory("3. ", "EmailCategory")]
    [LocalizedDescription("Email_SMTPPasswordDesc")]
    [LocalizedDisplayName("Email_SMTPPassword")]
    public string UIEmailPassword
    {
      get
      {
        if (!string.IsNullOrEmpty(this.emailPassword))
          return "********";
        else
          return "";
      }
      set
      {
        if (value.StartsWith("****"))
          return;
        this.emailPassword = value;
      }
    }

    [XmlIgnore]
    [JsonIgnore]
    [Browsable(false)]
    public string EmailPasswordDecrypted
    {
      get
      {
        return this.emailPassword;
      }
    }

    /// <summary>
    /// Persisted under the name EmailPassword, using the same encrypt-on-read and decrypt-on-write
    /// pattern as the other secret values.
    /// </summary>
    [Browsable(false)]
    [XmlElement("EmailPassword")]
    [JsonProperty("EmailPassword")]
    public string EmailPasswordEncrypted
    {
      get
      {
        return SecurePassword.Encrypt(this.emailPassword, (PasswordDeriveBytes) null);
      }
      set
      {
        this.emailPassword = SecurePassword.Decrypt(value, (PasswordDeriveBytes) null);
      }
    }

    [OrderProperty(717)]
    [LocalizedDescription("Email_TimeoutDesc")]
    [LocalizedDisplayName("Email_Timeout")]
    [LocalizedCategory("3. ", "EmailCategory")]
    public int EmailTimeout
    {
      get
      {
        return this.emailTimeout;
      }
      set
      {
        this.emailTimeout = value;
      }
    }

    [XmlIgnore]
    [Browsable(false)]
    [JsonIgnore]
    public bool IsEmailSetup
    {
      get
      {
        // Computed when no explicit value is set. It needs a sender address, an SMTP host and a
        // positive port, and needs a user name and password only when EmailAuthenticate is on. For
        // example, with authentication off, a sender, a host and port 587 give true even with
        // empty credentials.
        if (!this.isEmailSetup.HasValue)
          return !string.IsNullOrEmpty(this.EmailAddressFrom) && !string.IsNullOrEmpty(this.EmailSMTPHost) && this.EmailSMTPPort > 0 && (!this.EmailAuthenticate || !string.IsNullOrEmpty(this.EmailPasswordDecrypted) && !string.IsNullOrEmpty(this.EmailUserNameDecrypted));
        else
          return this.isEmailSetup.GetValueOrDefault();
      }
      // An explicit value overrides the computed check from then on.
      set
      {
        this.isEmailSetup = new bool?(value);
      }
    }

    /// <summary>
    /// Raised at the end of each Refresh, after all visibility overrides have been written.
    /// </summary>
    public event AfterRefreshHandler AfterRefresh;

    [JsonIgnore]
    [Browsable(false)]
    [XmlIgnore]
    public DynamicAttributeManager DynamicAttributeManager
    {
      get
      {
        return this.dynamicAttributeManager;
      }
      set
      {
        this.dynamicAttributeManager = value;
      }
    }

    /// <summary>
    /// Shallow copy: the clone shares the DynamicAttributeManager instance and the current event
    /// subscribers with the original, while value fields and string references are copied.
    /// </summary>
    public object Clone()
    {
      return this.MemberwiseClone();
    }

    /// <summary>
    /// Reports the version of the process's entry assembly, not of the library that contains this
    /// class.
    /// </summary>
    public string GetVersion()
    {
      return Assembly.GetEntryAssembly().GetName().Version.ToString();
    }

    public void Refresh()
    {
      // The ConfigFromFile row itself is visible only when GlobalGalviren.IsDebugMode is set.
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "ConfigFromFile", (object) GlobalGalviren.IsDebugMode);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "Speed", (object) (this.CommunicationType == CommunicationType.RS232));
      // Port is shown only for RS232 and only when settings do not come from the file, because
      // both conditions must hold.
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "Port", (object) (this.CommunicationType == CommunicationType.RS232 && !this.ConfigFromFile));
      // When settings are read from the file, only the file path is shown. The printer rows and
      // SaleMode below are hidden, because each is the inverse of ConfigFromFile.
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "ConfigFile", (object) this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "CashPrinterType", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "FontALineLength", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "FontBLineLength", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "DisableFormating", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "LogoMemoryAddress", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "DrawerConnectorType", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "TextConvertType", (object) !this.ConfigFromFile);
      this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, (object) this, "SaleMode", (object) !this.ConfigFromFile);
      // Nothing is raised when there are no subscribers. The visibility changes above are applied
      // either way.
      if (this.AfterRefresh == null)
        return;
      this.AfterRefresh((object) this, System.EventArgs.Empty);
    }

    /// <summary>
    /// Its driver (PortosEKasa) is not here, so no operation is offered.
    /// </summary>
    public bool IsPossible(Operation operation) => false;

    /// <summary>
    /// Turns on per-type defaults for later CashPrinterType assignments. No shown code turns the
    /// flag off again, so it lasts for the life of the instance.
    /// </summary>
    public void SetConfigurationMode()
    {
      this.setConfigDefaults = true;
    }

    /// <summary>
    /// Signature of PrinterTypedChanged. The sender is typed as this class rather than object.
    /// </summary>
    public delegate void PrinterTypeChangedEventHandler(ConfigPortosEKasa sender, System.EventArgs e);
  }
}
