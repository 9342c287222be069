/*
 * Holds the settings for one receipt printer and decides which of them a property grid shows. Each
 * setting is a property with localized name, description, category and sort attributes; the
 * numeric prefixes on the category keys set the order of the grid's sections. When
 * SetConfigDefaults is true, choosing a printer type copies that type's command sequences, line
 * lengths and protocol into the other properties and rebuilds the drawer sequence through the
 * DrawerConnectorType setter. Refresh then turns each property's visibility on or off from
 * CommType, AdvancedSettings and a few flags, and raises AfterRefresh. Other setters don't call
 * Refresh, so callers run it after changing those inputs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using Tools;
using Tools.ComponentModel.Design;
using Tools.Xml;

namespace Galviren.Classes.Device.CashPrinter
{
  /// <summary>
  /// Kept out of COM. Clone returns a shallow copy, and the IDynamicAttributeManager contract is
  /// met by the DynamicAttributeManager property, which Refresh fills with per-property visibility
  /// and read-only switches.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class CashPrinterConfig : BindableBase, ICloneable, IDynamicAttributeManager
  {
    private string version = "1.2.0.0";
    
    /// <summary>
    /// Category prefixes put in front of the localized category names. Since they sit at the start
    /// of the text, the grid's sections order by these digits, so basic settings come first and bar
    /// codes come last.
    /// </summary>
    protected const string BasicCategoryNumber = "1. ";
    protected const string PrintCategoryNumber = "2. ";
    protected const string AdvancedSettingsCategoryNumber = "3. ";
    protected const string BillCategoryNumber = "4. ";
    protected const string BarCodeCategoryNumber = "6. ";

    /// <summary>
    /// Built from the same prefix and resource key that the print-section properties use, so the
    /// text matches the category those properties show in the grid. It is static and has no backing
    /// state.
    /// </summary>
    [Browsable(false)]
    public static string PrinterCategoryFullName
    {
      get { return new LocalizedCategoryAttribute(PrintCategoryNumber, "CashPrinter_PrintCategory").Category; }
    }
    
    [Browsable(false)]
    public string Version
    {
      get { return version; }
      set { version = value; }
    }

    private bool advancedSettings = false;

    /// <summary>
    /// Gates most of the visibility switches in Refresh, in every section. Its setter only stores
    /// the value, so the grid changes only after Refresh runs.
    /// </summary>
    [OrderProperty(105)]
    [Browsable(true)]
    [LocalizedDisplayName("CashPrinter_AdvancedSettings")]
    [LocalizedDescription("CashPrinter_AdvancedSettingsDesc")]
    [LocalizedCategory(AdvancedSettingsCategoryNumber, "CashPrinter_AdvancedSettingsCategory")]
    public virtual bool AdvancedSettings
    {
      get { return advancedSettings; }
      set { advancedSettings = value; }
    }

    private CashPrinterCommType commType = CashPrinterCommType.WindowsPrinter;

    /// <summary>
    /// Picks which connection settings Refresh shows: IP fields for TCP/IP, serial fields for
    /// RS232, PrinterName for the Windows printer path, and USB fields for AndroidUSB. It starts on
    /// the Windows printer path.
    /// </summary>
    [LocalizedDisplayName("CashPrinter_PortType")]
    [OrderProperty(105)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_PortTypeDesc")]
    [Browsable(true)]
    public CashPrinterCommType CommType
    {
      get { return commType; }
      set { commType = value; }
    }

    /// <summary>
    /// Shown only when CommType is TCP/IP. The value is stored without any format check.
    /// </summary>
    [LocalizedDisplayName("CashPrinter_IPAddres")]
    [OrderProperty(250)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_IPAddresDesc")]
    [Browsable(true)]
    public string IpAddress { get; set; }

    private int tcpPort = 9100;

    [LocalizedDisplayName("CashPrinter_TCPPort")]
    [OrderProperty(251)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_TCPPortDesc")]
    [Browsable(true)]
    public int TcpPort
    {
      get { return tcpPort; }
      // Out-of-range values are dropped without an error, not clamped: setting 70000 or 0 leaves
      // the previous value in place. The bounds are the valid TCP port range.
      set { if (value >= 1 && value <= 65535) tcpPort = value; }
    }
    
    [LocalizedDisplayName("CashPrinter_UsbDriverType")]
    [OrderProperty(260)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_UsbDriverTypeDesc")]
    [Browsable(true)]
    public UsbDriverType UsbDriverType
    {
      get { return usbDriverType; }
      set { usbDriverType = value; }
    }

    private UsbDriverType usbDriverType = UsbDriverType.CommUsb;

    [LocalizedDisplayName("CashPrinter_UsbVID")]
    [OrderProperty(261)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_UsbVIDDesc")]
    [Browsable(true)]
    public int UsbVID
    {
      get { return usbVID; }
      set { usbVID = value; }
    }

    private int usbVID;

    [LocalizedDisplayName("CashPrinter_UsbPID")]
    [OrderProperty(262)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_UsbPIDDesc")]
    [Browsable(true)]
    public int UsbPID
    {
      get { return usbPID; }
      set { usbPID = value; }
    }

    private int usbPID;

    [LocalizedDisplayName("CashPrinter_UsbPort")]
    [OrderProperty(263)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_UsbPortDesc")]
    [Browsable(true)]
    public int UsbPort
    {
      get { return usbPort; }
      set { usbPort = value; }
    }

    private int usbPort;
    
    /// <summary>
    /// Only affects visibility. UsbSN appears when this is true, CommType is AndroidUSB and
    /// AdvancedSettings is on.
    /// </summary>
    [LocalizedDisplayName("CashPrinter_UsbSNValid")]
    [OrderProperty(264)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_UsbSNValidDesc")]
    [Browsable(true)]
    public bool UsbSNValid { get; set; }

    [LocalizedDisplayName("CashPrinter_UsbSN")]
    [OrderProperty(265)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_UsbSNDesc")]
    [Browsable(true)]
    public string UsbSN
    {
      get { return usbSN; }
      set { usbSN = value; }
    }

    /// <summary>
    /// Starts as null, not empty, so readers of UsbSN must handle null.
    /// </summary>
    private string usbSN = null;

    [Browsable(false)]
    public CashPrinterCommTypeAndroidServices CommService
    {
      get { return commService; }
      set { commService = value; }
    }

    private CashPrinterCommTypeAndroidServices commService = CashPrinterCommTypeAndroidServices.SUNMIWoyou;

    /// <summary>
    /// Shown only on the Windows printer path. The converter and editor types give the grid a way
    /// to pick the name, while the setter stores any string, empty included.
    /// </summary>
    [LocalizedDisplayName("CashPrinter_PrinterName")]
    [OrderProperty(110)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_PrinterNameDesc")]
    [Browsable(true)]
    [TypeConverter(typeof(UICashPrinterConvertor))]
    [Editor(typeof(UICashPrinterSelectEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string PrinterName
    {
      get { return printerName; }
      set { printerName = value; }
    }

    private string printerName = "";

    /// <summary>
    /// The attribute lists the baud rates offered for RS232. The setter itself stores any int,
    /// whether or not it is in that list.
    /// </summary>
    [LocalizedDisplayName("CashPrinter_Speed")]
    [OrderProperty(130)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [Browsable(true)]
    [LocalizedDescription("CashPrinter_SpeedDesc")]
    [ListProperty(75, 110, 134, 150, 300, 600, 1200, 1800, 2400, 4800, 7200, 9600, 14400, 19200, 38400, 57600, 115200, 128000)]
    public int Speed
    {
      get { return speed; }
      set { speed = value; }
    }

    int speed = 9600;

    [LocalizedDisplayName("CashPrinter_PortNumber")]
    [OrderProperty(110)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [LocalizedDescription("CashPrinter_PortNumberDesc")]
    [Browsable(true)]
    public int Port
    {
      get { return port; }
      // Same drop-silently rule as TcpPort, over the range 1 to 255: setting 300 keeps the old
      // port, while setting 3 takes it.
      set { if (value >= 1 && value <= 255) port = value; }
    }

    int port = 1;

    [LocalizedDisplayName("CashPrinter_Parity")]
    [OrderProperty(150)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [Browsable(true)]
    public UsbSerialPort.Parity Parity
    {
      get { return parity; }
      set { parity = value; }
    }

    /// <summary>
    /// Has no initializer, so it starts on the enum member whose value is zero.
    /// </summary>
    UsbSerialPort.Parity parity;

    [LocalizedDisplayName("CashPrinter_DataBits")]
    [OrderProperty(160)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [Browsable(true)]
    public int DataBits
    {
      get { return dataBits; }
      set { dataBits = value; }
    }

    int dataBits = 8;

    [LocalizedDisplayName("CashPrinter_StopBits")]
    [OrderProperty(170)]
    [LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
    [Browsable(true)]
    public UsbSerialPort.StopBits StopBits
    {
      get { return stopBits; }
      set { stopBits = value; }
    }

    UsbSerialPort.StopBits stopBits = UsbSerialPort.StopBits.One;

    [Browsable(false)]
    public int ReadTimeout
    {
      get { return readTimeout; }
      set { readTimeout = value; }
    }

    int readTimeout = 2000;

    /// <summary>
    /// Not serialized. A freshly built or XML-loaded instance therefore has it false, and its
    /// printer type and drawer connector values load as stored without triggering the default
    /// cascade. Code must set it to true before assigning CashPrinterType or DrawerConnectorType if
    /// it wants the per-type defaults applied.
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public bool SetConfigDefaults;

    public delegate void PrinterTypeChangedEventHandler(CashPrinterConfig sender, EventArgs e);

    /// <summary>
    /// Raised only from the CashPrinterType setter, and only when SetConfigDefaults is true, after
    /// Refresh has updated visibility.
    /// </summary>
    public event PrinterTypeChangedEventHandler PrinterTypedChanged;

    CashPrinterType cashPrinterType = CashPrinterType.NoSet;

    [LocalizedDisplayName("CashPrinter_PrinterType")]
    [OrderProperty(205)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_PrinterTypeDesc")]
    [Browsable(true)]
    public CashPrinterType CashPrinterType
    {
      get { return cashPrinterType; }
      // The new value is stored first, and without any equality check. Reassigning the same type
      // with SetConfigDefaults on therefore still reapplies all its defaults, overwriting any hand
      // edits to the sequences and line lengths.
      set
      {
        CashPrinterType oldType = cashPrinterType;
        cashPrinterType = value;

        if (SetConfigDefaults)
        {
          // The old type's attribute is read only to undo what that type set: formatting is
          // re-enabled when leaving NoSet, and state control is turned back on when leaving the
          // protocol tested below.
          CashPrinterTypeAttribute oldAtt = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>(oldType);
          if (oldType == CashPrinterType.NoSet)
            DisableFormating = false;

          if (oldAtt != null && oldAtt.PrinterProtocol == Galviren.Classes.PrinterProtocol.Star)
            ControlPrinterState = true;

          // When the lookup gives null, none of the per-type values are copied. Refresh and the
          // event still run.
          CashPrinterTypeAttribute cashTypeAtt = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>(value);
          if (cashTypeAtt != null)
          {
            CutSequence = cashTypeAtt.CutSequence;
            LogoSequence = cashTypeAtt.LogoSequence;
            FooterEnterCount = cashTypeAtt.FooterEnterCount;
            TextConvertType = cashTypeAtt.TextConvertType;
            FontALineLength = cashTypeAtt.FontALineLength;
            FontBLineLength = cashTypeAtt.FontBLineLength;

            // Reassigning the property to itself runs its setter again. Because cashPrinterType
            // already holds the new type, the drawer sequence is rebuilt from the new type's Pin42
            // or Pin45 sequence for the current connector.
            DrawerConnectorType = DrawerConnectorType;
            // Set after the line-length and sequence copies and before the state check, which has
            // to see the new type's protocol.
            PrinterProtocol = cashTypeAtt.PrinterProtocol;

            // This can undo the true set above. Going from one type with this protocol to another
            // leaves state control off, while going to any other protocol leaves it on.
            if (PrinterProtocol == Galviren.Classes.PrinterProtocol.Star)
              ControlPrinterState = false;


            // Runs only when NoSet has its own attribute. Together with the earlier line, picking
            // NoSet turns formatting off and leaving it turns formatting back on.
            if (value == CashPrinterType.NoSet)
              DisableFormating = true;
          }

          switch (value)
          {
            case Galviren.Classes.CashPrinterType.None:
              break;
            case Galviren.Classes.CashPrinterType.SamsungSRP350:
              break;
            case Galviren.Classes.CashPrinterType.EpsonTMU220A:
              break;
            default:
              break;
          }
          // Visibility and read-only flags are refreshed before listeners are told of the change,
          // so handlers see the final grid state.
          Refresh();
          PrinterTypedChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// A plain store. Changing it by hand doesn't recompute ControlPrinterState or its read-only
    /// flag until Refresh runs.
    /// </summary>
    [LocalizedDisplayName(" └", "CashPrinter_PrinterProtocol")]
    [OrderProperty(206)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_PrinterProtocolDesc")]
    [Browsable(true)]
    public PrinterProtocol PrinterProtocol
    {
      get { return printerProtocol; }
      set { printerProtocol = value; }
    }
    
    PrinterProtocol printerProtocol = PrinterProtocol.Epson;

    /// <summary>
    /// Shown only for RS232 with AdvancedSettings on, and made read-only by Refresh when
    /// PrinterProtocol has the value tested there. The printer type setter switches it off for that
    /// protocol and back on when leaving it.
    /// </summary>
    [LocalizedDisplayName(" └", "CashPrinter_PrinterState")]
    [OrderProperty(207)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_PrinterStateDesc")]
    [Browsable(true)]
    public bool ControlPrinterState
    {
      get { return controlPrinterState; }
      set { controlPrinterState = value; }
    }

    bool controlPrinterState = true;

    [LocalizedDisplayName(" └", "CashPrinter_FontALength")]
    [OrderProperty(210)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_FontALengthDesc")]
    [Browsable(true)]
    public int FontALineLength
    {
      get { return fontALineLength; }
      set { fontALineLength = value; }
    }

    int fontALineLength = 42;

    [LocalizedDisplayName(" └", "CashPrinter_FontBLength")]
    [OrderProperty(211)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_FontBLengthDesc")]
    [Browsable(true)]
    public int FontBLineLength
    {
      get { return fontBLineLength; }
      set { fontBLineLength = value; }
    }

    int fontBLineLength = 56;

    /// <summary>
    /// Cleared when leaving NoSet and set when picking NoSet, but only while SetConfigDefaults is
    /// on.
    /// </summary>
    private bool disableFormating = false;

    [LocalizedDisplayName(" └", "CashPrinter_DisableFormats")]
    [OrderProperty(212)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_DisableFormatsDesc")]
    [Browsable(true)]
    public bool DisableFormating
    {
      get { return disableFormating; }
      set { disableFormating = value; }
    }

    /// <summary>
    /// Overwritten by the printer type's FooterEnterCount whenever a type with an attribute is
    /// chosen with defaults on.
    /// </summary>
    private int footerEnterCount = 10;

    [LocalizedDisplayName(" └", "CashPrinter_Enters")]
    [OrderProperty(215)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_EntersDesc")]
    [Browsable(true)]
    public int FooterEnterCount
    {
      get { return footerEnterCount; }
      set { footerEnterCount = value; }
    }

    /// <summary>
    /// Comma-separated decimal byte values kept as text. A type change with defaults on replaces it
    /// with the type attribute's sequence.
    /// </summary>
    private string cutSequence = "29,86,48";

    [LocalizedDisplayName(" └", "CashPrinter_CutSequence")]
    [OrderProperty(216)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_CutSequenceDesc")]
    [Browsable(true)]
    public string CutSequence
    {
      get { return cutSequence; }
      set { cutSequence = value; }
    }

    /// <summary>
    /// Same comma-separated format as CutSequence, and replaced the same way on a type change.
    /// </summary>
    [LocalizedDisplayName(" └", "CashPrinter_LogoSequence")]
    [OrderProperty(217)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_LogoSequenceDesc")]
    [Browsable(true)]
    public string LogoSequence { get; set; } = "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1";

    /// <summary>
    /// Controls whether DrawerConnectorType is visible. This property itself is shown only with
    /// AdvancedSettings on, so the connector can be visible in the grid while this switch is
    /// hidden.
    /// </summary>
    [LocalizedDisplayName("CashPrinter_OpenDrawer")]
    [OrderProperty(255)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_OpenDrawerDesc")]
    [Browsable(true)]
    public bool OpenDrawerAfterPrint
    {
      get { return openDrawerAfterPrint; }
      set { openDrawerAfterPrint = value; }
    }

    private bool openDrawerAfterPrint;

    [LocalizedDisplayName(" └", "CashPrinter_DrawerConnectorType")]
    [OrderProperty(256)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_DrawerConnectorTypeDesc")]
    [Browsable(true)]
    public DrawerConnectorType DrawerConnectorType
    {
      get { return drawerConnectorType; }
      set
      {
        // Stored before the lookup so the switch reads the new connector. The lookup uses the
        // current CashPrinterType, which the printer type setter has already updated when it
        // reassigns this property.
        drawerConnectorType = value;
        if (SetConfigDefaults)
        {
          CashPrinterTypeAttribute cashTypeAtt = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>(CashPrinterType);

          // Example: switching to Pin45 with a type that has an attribute takes that type's Pin45
          // sequence; with no attribute, it takes the literal fallback instead. None and any
          // unknown value clear the sequence to empty.
          switch (drawerConnectorType)
          {
            case DrawerConnectorType.None:
              OpenDrawerSequence = "";
              break;
            case DrawerConnectorType.Pin42:
              OpenDrawerSequence = cashTypeAtt != null ? cashTypeAtt.OpenDrawerSequencePin42 : "27, 112, 0, 20, 150";
              break;
            case DrawerConnectorType.Pin45:
              OpenDrawerSequence = cashTypeAtt != null ? cashTypeAtt.OpenDrawerSequencePin45 : "27, 112, 1, 20, 150";
              break;
            default:
              OpenDrawerSequence = "";
              break;
          }

          // Only on the defaults path. A plain load still leaves visibility for Refresh to set
          // later.
          Refresh();
        }
      }
    }

    /// <summary>
    /// The initializer bypasses the setter, so no sequence is derived here. The openDrawerSequence
    /// initializer uses the same literal as the Pin42 fallback, which keeps the two consistent on a
    /// new instance.
    /// </summary>
    private DrawerConnectorType drawerConnectorType = DrawerConnectorType.Pin42;

    [LocalizedDisplayName(" └", "CashPrinter_DrawerSequence")]
    [OrderProperty(257)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_DrawerSequenceDesc")]
    [Browsable(true)]
    public string OpenDrawerSequence
    {
      get { return openDrawerSequence; }
      set { openDrawerSequence = value; }
    }

    /// <summary>
    /// Editable text, and it stays as typed until the next connector or type change made with
    /// defaults on.
    /// </summary>
    private string openDrawerSequence = "27, 112, 0, 20, 150";

    [LocalizedDisplayName("CashPrinter_ConvertType")]
    [OrderProperty(260)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_ConvertTypeDesc")]
    [Browsable(true)]
    public CashPrinterTextConvertType TextConvertType
    {
      get { return textConvertType; }
      set { textConvertType = value; }
    }

    /// <summary>
    /// Copied from the printer type's attribute on a type change with defaults on.
    /// TextConvertCodePage and SendDeviceCodePage are never touched by that path.
    /// </summary>
    CashPrinterTextConvertType textConvertType = CashPrinterTextConvertType.Latin2;

    [LocalizedDisplayName(" └", "CashPrinter_CodePage")]
    [OrderProperty(270)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_CodePageDesc")]
    [Browsable(true)]
    public int TextConvertCodePage
    {
      get { return textConvertCodePage; }
      set { textConvertCodePage = value; }
    }

    [LocalizedDisplayName(" └", "CashPrinter_SendCodePage")]
    [OrderProperty(271)]
    [LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
    [LocalizedDescription("CashPrinter_SendCodePageDesc")]
    [Browsable(true)]
    public bool SendDeviceCodePage
    {
      get { return sendDeviceCodePage; }
      set { sendDeviceCodePage = value; }
    }

    /// <summary>
    /// A public field without XmlIgnore, so XmlSerializer still writes and reads it even though it
    /// is hidden from the grid.
    /// </summary>
    [Browsable(false)]
    public bool PrinterProtocolFM4000 = false;

    private int textConvertCodePage = 0;
    private bool sendDeviceCodePage = true;

    [LocalizedDisplayName("CashPrinter_DiscountItem")]
    [OrderProperty(200)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_DiscountItemDesc")]
    [Browsable(true)]
    public virtual bool SendDiscountItem
    {
      get { return sendDiscountItem; }
      set { sendDiscountItem = value; }
    }
    bool sendDiscountItem = false;

    [LocalizedDisplayName(" └", "CashPrinter_ShowPercentage")]
    [OrderProperty(210)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_ShowPercentageDesc")]
    [Browsable(true)]
    public virtual bool DiscountShowPercentage
    {
      get { return discountShowPercentage; }
      set { discountShowPercentage = value; }
    }
    bool discountShowPercentage = false;

    [LocalizedDisplayName(" └", "CashPrinter_DiscountAsText")]
    [OrderProperty(220)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_DiscountAsTextDesc")]
    [Browsable(true)]
    public virtual bool SendDiscountItemAsText
    {
      get { return sendDiscountItemAsText; }
      set { sendDiscountItemAsText = value; }
    }

    private bool sendDiscountItemAsText = false;

    [LocalizedDisplayName("  └", "CashPrinter_DiscountText")]
    [OrderProperty(230)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_DiscountTextDesc")]
    [Browsable(true)]
    public virtual string DiscountText
    {
      get { return discountText; }
      set { discountText = value; }
    }
    /// <summary>
    /// Its initial text comes from the project's resources, so a new instance starts with the
    /// localized default. Shown only when AdvancedSettings is on.
    /// </summary>
    string discountText = Properties.Resources.CashPrinter_DiscountTextDefault;

    [LocalizedDisplayName("CashPrinter_ExternalDisplayCodes")]
    [OrderProperty(495)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_ExternalDisplayCodesDesc")]
    [Browsable(true)]
    public virtual string ExternDisplayCodes { get; set; } = "";

    [LocalizedDisplayName("CashPrinter_PrintCodes")]
    [OrderProperty(420)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_PrintCodesDesc")]
    [Browsable(true)]
    public virtual bool PrintCodeGoods
    {
      get { return printCodeGoods; }
      set { printCodeGoods = value; }
    }
    bool printCodeGoods = false;

    [LocalizedDisplayName(" └", "CashPrinter_PrintCodeAlone")]
    [OrderProperty(421)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_PrintCodeAloneDesc")]
    [Browsable(true)]
    public virtual bool PrintCodeAlone
    {
      get { return printCodeAlone; }
      set { printCodeAlone = value; }
    }
    bool printCodeAlone = false;


    [LocalizedDisplayName("CashPrinter_Header")]
    [OrderProperty(480)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_HeaderDesc")]
    [Browsable(true)]
    public virtual string DocumentBanner
    {
      get { return documentBanner; }
      set { documentBanner = value; }
    }
    string documentBanner = "";

    [LocalizedDisplayName("CashPrinter_Footer")]
    [OrderProperty(490)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_FooterDesc")]
    [Browsable(true)]
    public virtual string DocumentFoot
    {
      get { return documentFoot; }
      set { documentFoot = value; }
    }
    string documentFoot = "";

    [LocalizedDisplayName("CashPrinter_Logo")]
    [OrderProperty(491)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_LogoDesc")]
    [Browsable(true)]
    public virtual LogoPosition Logo { get; set; }

    [LocalizedDisplayName("CashPrinter_BarCodeAllow")]
    [OrderProperty(601)]
    [LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
    [LocalizedDescription("CashPrinter_BarCodeAllowDesc")]
    [Browsable(true)]
    public bool BarCodePrint
    {
      get { return barCodePrint; }
      set { barCodePrint = value; }
    }
    bool barCodePrint = true;

    [LocalizedDisplayName(" └", "CashPrinter_BarCodeType")]
    [OrderProperty(610)]
    [LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
    [LocalizedDescription("CashPrinter_BarCodeTypeDesc")]
    [Browsable(true)]
    public BarCodeType BarCodeType
    {
      get { return barCodeType; }
      set { barCodeType = value; }
    }
    BarCodeType barCodeType = BarCodeType.Code39;

    [LocalizedDisplayName(" └", "CashPrinter_BarCodeHeight")]
    [OrderProperty(620)]
    [LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
    [LocalizedDescription("CashPrinter_BarCodeHeightDesc")]
    [Browsable(true)]
    public int BarCodeHeight
    {
      get { return barCodeHeight; }
      // Clamps instead of rejecting: 0 becomes 1, 300 becomes 255 and 80 stays 80.
      set { barCodeHeight = value < 1 ? 1 : value > 255 ? 255 : value; }
    }
    int barCodeHeight = 50;

    [LocalizedDisplayName(" └", "CashPrinter_BarCodeTextPosition")]
    [OrderProperty(630)]
    [LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
    [LocalizedDescription("CashPrinter_BarCodeTextPositionDesc")]
    [Browsable(true)]
    public BarCodeStringPosition BarCodeStringPosition
    {
      get { return barCodeStringPosition; }
      set { barCodeStringPosition = value; }
    }
    BarCodeStringPosition barCodeStringPosition = BarCodeStringPosition.Hide;

    [LocalizedDisplayName(" └", "CashPrinter_BarCodeWidth")]
    [OrderProperty(630)]
    [LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
    [LocalizedDescription("CashPrinter_BarCodeWidthDesc")]
    [Browsable(true)]
    public int BarCodeWidth
    {
      get { return barCodeWidthType; }
      // Clamps to 2 through 6: 1 becomes 2 and 9 becomes 6. It shares sort order 630 with the
      // text-position setting.
      set { barCodeWidthType = value < 2 ? 2 : value > 6 ? 6 : value; }
    }
    int barCodeWidthType = 2;
    
    [LocalizedDisplayName("CashPrinter_ExternalDevicesCodes")]
    [OrderProperty(498)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_ExternalDevicesCodesDesc")]
    [Browsable(true)]
    public virtual string ExternalDevices { get; set; } = "";

    [LocalizedDisplayName(" └", "CashPrinter_ExternalDevicesCopy")]
    [OrderProperty(499)]
    [LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
    [LocalizedDescription("CashPrinter_ExternalDevicesCopyDesc")]
    [Browsable(true)]
    public int ExternalDevicesCopy
    {
      get { return externalDevicesCopy; }
      // Clamps to 0 through 5, so a negative input stores 0 and 12 stores 5.
      set { externalDevicesCopy = value < 0 ? 0 : value > 5 ? 5 : value; }
    }
    
    int externalDevicesCopy = 0;

    /// <summary>
    /// Not serialized. Each new instance gets its own manager from the field initializer, and the
    /// switches live only in memory until Refresh recomputes them.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public DynamicAttributeManager DynamicAttributeManager
    {
      get { return dynamicAttributeManager; }
      set { dynamicAttributeManager = value; }
    }

    DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

    /// <summary>
    /// Recomputes every visibility switch from the current values, in a single pass with no stored
    /// state of its own. Call it after loading or after changing CommType, AdvancedSettings,
    /// UsbSNValid, OpenDrawerAfterPrint or PrinterProtocol. It is virtual, so subclasses can add
    /// switches for their own properties.
    /// </summary>
    public virtual void Refresh()
    {
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "IpAddress", CommType == CashPrinterCommType.TCPIP);
      // Needs both conditions: with CommType on TCP/IP and AdvancedSettings off, IpAddress is
      // shown and TcpPort is hidden.
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "TcpPort", CommType == CashPrinterCommType.TCPIP && AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "Speed", CommType == CashPrinterCommType.RS232);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "Port", CommType == CashPrinterCommType.RS232);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "Parity", CommType == CashPrinterCommType.RS232 && AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DataBits", CommType == CashPrinterCommType.RS232 && AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "StopBits", CommType == CashPrinterCommType.RS232 && AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "PrinterName", CommType == CashPrinterCommType.WindowsPrinter);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "FontALineLength", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "FontBLineLength", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "PrinterProtocol", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "UsbDriverType", CommType == CashPrinterCommType.AndroidUSB);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "UsbPID", CommType == CashPrinterCommType.AndroidUSB);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "UsbVID", CommType == CashPrinterCommType.AndroidUSB);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "UsbPort", CommType == CashPrinterCommType.AndroidUSB);
      // Three conditions: the AndroidUSB path, AdvancedSettings, and the UsbSNValid flag that is
      // itself shown only under the first two.
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "UsbSN", CommType == CashPrinterCommType.AndroidUSB && UsbSNValid && AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "UsbSNValid", CommType == CashPrinterCommType.AndroidUSB && AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DisableFormating", AdvancedSettings);

      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "CutSequence", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "LogoSequence", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "TextConvertCodePage", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "SendDeviceCodePage", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "TextConvertType", AdvancedSettings);
      // The only print-section switch that also depends on CommType. Outside RS232,
      // ControlPrinterState stays hidden whatever AdvancedSettings is.
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "ControlPrinterState", CommType == CashPrinterCommType.RS232 && AdvancedSettings);

      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DrawerConnectorType", OpenDrawerAfterPrint);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "OpenDrawerSequence", OpenDrawerAfterPrint && AdvancedSettings);
      // A read-only switch, not a visibility one. It applies even while the property is hidden, so
      // it is already in place when the property becomes visible.
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.ReadOnly, this, "ControlPrinterState", PrinterProtocol == PrinterProtocol.Star);

      // Every bill-section setting from here down is tied to AdvancedSettings alone.
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DiscountShowPercentage", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "SendDiscountItem", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "SendDiscountItemAsText", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DiscountText", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "PrintCodeGoods", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "PrintCodeAlone", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DocumentBanner", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "DocumentFoot", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "Logo", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "ExternDisplayCodes", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "ExternalDevices", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "ExternalDevicesCopy", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "FooterEnterCount", AdvancedSettings);
      dynamicAttributeManager.SetAttribute(DynamicAttributeType.BrowsableSwitch, this, "OpenDrawerAfterPrint", AdvancedSettings);

      // Raised after all switches are set, so a handler that redraws the grid sees the complete
      // state.
      AfterRefresh?.Invoke(this, EventArgs.Empty);
    }

    public event AfterRefreshHandler AfterRefresh;

    /// <summary>
    /// Shallow copy. The clone shares this instance's DynamicAttributeManager object and carries
    /// over the current event subscribers, because both are references copied field by field.
    /// Calling Refresh on either copy therefore writes into the same manager.
    /// </summary>
    public object Clone()
    {
      return this.MemberwiseClone();
    }
  }
}
