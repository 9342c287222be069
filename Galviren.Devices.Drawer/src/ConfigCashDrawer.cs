namespace Galviren.Devices.Drawer;

using System;
using Galviren;
using Galviren.Comm.UsbSerialPort;
using Tools.ComponentModel.Design;

/// <summary>
/// Configuration class for cash drawer
/// </summary>
/// <pdm name="DRWR.ConfigCashDrawer"/>
[System.Runtime.InteropServices.ComVisible(false)]
public class ConfigCashDrawer : Galviren.UI.BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
{
  #region Constants

  /// <summary>
  /// Category name for the advanced settings
  /// </summary>
  public const string CategoryAdvancedSettings = "Display_AdvancedCategory";

  /// <summary>
  /// Category name for the basic settings
  /// </summary>
  public const string CategoryBasic = "Display_BasicCategory";

  #endregion

  #region Variables

  /// <summary>
  /// Is the advanced edit mode enabled
  /// </summary>
  private bool advancedSettings = false;

  #endregion

  #region Properties

  /// <inheritdoc />
  [System.ComponentModel.Browsable(false)]
  public string Version
  {
    get => version;
    set => version = value;
  }

  /// <summary>
  /// Type of the cash drawer as a string
  /// </summary>
  [System.Runtime.Serialization.DataMember]
  [System.Xml.Serialization.XmlElement("ScannerType")]
  [Newtonsoft.Json.JsonProperty("ScannerType")]
  [System.ComponentModel.Browsable(false)]
  public string DeviceTypeStr
  {
    // Falls back to the enum name when the stored string is null, so a successfully parsed value
    // always serializes as the current DrawerType.
    get => drawerTypeStr ?? DrawerType.ToString();
    set
    {
      drawerTypeStr = value;
      // An unparseable string is kept and returned by the getter unchanged, while drawerType keeps
      // whatever value TryParse wrote, so the raw text survives a load/save round trip.
      if (!System.Enum.TryParse(drawerTypeStr, out drawerType))
      {
        // The false argument is passed through to the handler, so an unknown type in a saved
        // configuration does not stop the load.
        GlobalGalviren.HandleException(new Tools.MessageException("Unrecognized display type " + drawerTypeStr), false);
      }
      else
      {
        // Clearing the string after a good parse makes the getter follow later changes to
        // DrawerType.
        drawerTypeStr = null;
      }
    }
  }

  /// <summary>
  /// Type of the cash drawer
  /// </summary>
  [System.Runtime.Serialization.IgnoreDataMember]
  [System.Xml.Serialization.XmlIgnore]
  [Newtonsoft.Json.JsonIgnore]
  [LocalizedDisplayName("Scanner_Type")]
  [OrderProperty(90)]
  [LocalizedCategory(ConfigCashDrawer.CategoryBasic)]
  [LocalizedDescription("Scanner_TypeDesc")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(DrawerType.BT100U)]
  public DrawerType DrawerType
  {
    get => drawerType;
    set
    {
      drawerType = value;
      // Drops any unparsed text from DeviceTypeStr, so the enum becomes the single source for
      // serialization.
      drawerTypeStr = null;
    }
  }

  /// <summary>
  /// Is the advanced edit mode enabled
  /// </summary>
  [LocalizedDisplayName("Display_AdvancedSettings")]
  [OrderProperty(105)]
  [LocalizedCategory(CategoryAdvancedSettings)]
  [LocalizedDescription("Display_AdvancedSettingsDesc")]
  [System.ComponentModel.Browsable(false)]
  public bool AdvancedSettings
  {
    get => advancedSettings;
    set => advancedSettings = value;
  }

  /// <summary>
  /// Communication channel of the cash drawer
  /// </summary>
  [LocalizedDisplayName("CashPrinter_PortType")]
  [OrderProperty(105)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_PortTypeDesc")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(DrawerCommType.AndroidUSB)]
  public DrawerCommType CommType
  {
    get => commType;
    set => commType = value;
  }

  /// <summary>
  /// Android-type of communication channel that shall be used to connect to the cash drawer
  /// </summary>
  [LocalizedDisplayName("CashPrinter_CommService")]
  [OrderProperty(106)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_CommServiceDesc")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DefaultValue(DrawerCommServiceAndroid.iMin)]
  public DrawerCommServiceAndroid CommService
  {
    get => commService;
    set => commService = value;
  }

  /// <summary>
  /// Communication speed
  /// </summary>
  [LocalizedDisplayName("Display_Speed")]
  [OrderProperty(130)]
  [LocalizedCategory(CategoryBasic)]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(9600)]
  [ListProperty(75, 110, 134, 150, 300, 600, 1200, 1800, 2400, 4800, 7200, 9600, 14400, 19200, 38400, 57600, 115200, 128000)]
  public int Speed
  {
    get => speed;
    set => speed = value;
  }

  /// <summary>
  /// Port
  /// </summary>
  [LocalizedDisplayName("Display_Port")]
  [OrderProperty(120)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("Display_PortDesc")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(1)]
  public int Port
  {
    get => port;
    set
    {
      // Values outside 1 to 255 are ignored silently and the previous port is kept; no exception
      // is raised.
      if (value < 1 || value > 255)
        return;

      port = value;
    }
  }

  /// <summary>
  /// Parity
  /// </summary>
  [LocalizedDisplayName("Display_Parity")]
  [OrderProperty(150)]
  [LocalizedCategory(CategoryBasic)]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(Parity.None)]
  public Parity Parity
  {
    get => parity;
    set => parity = value;
  }

  /// <summary>
  /// Data bits
  /// </summary>
  [LocalizedDisplayName("Display_DataBits")]
  [OrderProperty(160)]
  [LocalizedCategory(CategoryBasic)]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(8)]
  public int DataBits
  {
    get => dataBits;
    set => dataBits = value;
  }

  /// <summary>
  /// Stop bits
  /// </summary>
  [LocalizedDisplayName("Display_StopBits")]
  [OrderProperty(170)]
  [LocalizedCategory(CategoryBasic)]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(StopBits.One)]
  public StopBits StopBits
  {
    get => stopBits;
    set => stopBits = value;
  }

  #region USB

  /// <summary>
  /// Windows usb service for the USB device communication 
  /// </summary>
  [LocalizedDisplayName("CashPrinter_UsbDriverType")]
  [OrderProperty(101)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_UsbDriverTypeDesc")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(UsbDriverType.None)]
  public UsbDriverType UsbDriverType
  {
    get => usbDriverType;
    set => usbDriverType = value;
  }

  private UsbDriverType usbDriverType;

  /// <summary>
  /// USB vendors identificator
  /// </summary>
  [LocalizedDisplayName("CashPrinter_UsbVID")]
  [OrderProperty(102)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_UsbVIDDesc")]
  [System.ComponentModel.Browsable(true)]
  public int UsbVID
  {
    get => usbVID;
    set => usbVID = value;
  }

  private int usbVID;

  /// <summary>
  /// USB products indentifikator
  /// </summary>
  [LocalizedDisplayName("CashPrinter_UsbPID")]
  [OrderProperty(103)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_UsbPIDDesc")]
  [System.ComponentModel.Browsable(true)]
  public int UsbPID
  {
    get => usbPID;
    set => usbPID = value;
  }

  private int usbPID;

  /// <summary>
  /// Port number on which the device is connected (used with LIBUSB_K driver)
  /// </summary>
  [LocalizedDisplayName("CashPrinter_UsbPort")]
  [OrderProperty(104)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_UsbPortDesc")]
  [System.ComponentModel.Browsable(true)]
  public int UsbPort
  {
    get => usbPort;
    set => usbPort = value;
  }

  private int usbPort;

  /// <summary>
  /// Use USB number for the communication with the cash drawer
  /// </summary>
  [LocalizedDisplayName("CashPrinter_UsbSNValid")]
  [OrderProperty(264)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_UsbSNValidDesc")]
  [System.ComponentModel.Browsable(true)]
  public bool UsbSNValid
  { get; set; } // Initialized to false by default.

  /// <summary>
  /// USB device serial number
  /// </summary>
  [LocalizedDisplayName("CashPrinter_UsbSN")]
  [OrderProperty(265)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_UsbSNDesc")]
  [System.ComponentModel.Browsable(true)]
  public string UsbSN
  {
    get => usbSN;
    set => usbSN = value;
  }

  private string usbSN;

  #endregion USB

  /// <summary>
  /// Read timeout
  /// </summary>
  [System.ComponentModel.DisplayName("Max. čakanie (ms)")]
  [OrderProperty(290)]
  [LocalizedCategory(CategoryBasic)]
  [System.ComponentModel.Description("Toto nastavenie definuje len maximálne čakanie.")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(2000)]
  public int ReadTimeout
  {
    get => readTimeout;
    set
    {
      // Values below 200 ms are ignored silently, so the timeout never goes under 200 and stays
      // 2000 until a valid value is set.
      if (value < 200)
        return;

      readTimeout = value;
    }
  }

  /// <summary> 
  /// Drawer Connector Type
  /// </summary>
  [LocalizedDisplayName(" └", "CashPrinter_DrawerConnectorType")]
  [OrderProperty(256)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_DrawerConnectorTypeDesc")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(DrawerConnectorType.RJ11)]
  public DrawerConnectorType DrawerConnectorType
  {
    get => drawerConnectorType;
    set
    {
      drawerConnectorType = value;
      // Defaults are applied only after SetConfigurationMode, so loading a saved configuration
      // does not overwrite a custom OpenDrawerSequence.
      if (setConfigDefaults == true)
      {
        switch (drawerConnectorType)
        {
          case (DrawerConnectorType.In9pCV):
            OpenDrawerSequence = "";
            break;
          case (DrawerConnectorType.RJ11):
            // RJ11 and In25pOC differ only in the third byte, 0 versus 1; the rest of the sequence
            // is identical.
            OpenDrawerSequence = "27, 112, 0, 20, 150";
            break;
          case (DrawerConnectorType.In25pOC):
            OpenDrawerSequence = "27, 112, 1, 20, 150";
            break;
          // Connector types without a known sequence leave it empty.
          default:
            OpenDrawerSequence = "";
            break;
        }

        // Refresh recomputes the editor visibility and raises AfterRefresh so the editor shows the
        // new sequence.
        Refresh();
      }
    }

  }


  /// <summary> 
  /// Drawer Sequence
  /// </summary>
  [LocalizedDisplayName(" └", "CashPrinter_DrawerSequence")]
  [OrderProperty(257)]
  [LocalizedCategory(CategoryBasic)]
  [LocalizedDescription("CashPrinter_DrawerSequenceDesc")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue("27, 112, 0, 20, 150")]
  public string OpenDrawerSequence
  {
    get => openDrawerSequence;
    set => openDrawerSequence = value;
  }

  #endregion

  #region Methods
  public event AfterRefreshHandler AfterRefresh;

  /// <summary>
  /// Dynamic Attribute Manager
  /// </summary>
  [System.ComponentModel.Browsable(false)]
  [System.Xml.Serialization.XmlIgnore]
  public DynamicAttributeManager DynamicAttributeManager
  {
    get => dynamicAttributeManager;
    set => dynamicAttributeManager = value;
  }

  /// <summary>
  /// Updates attributes considering the communication type
  /// </summary>
  public void Refresh()
  {
    // The serial line parameters are shown only for RS232.
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(Parity), CommType == DrawerCommType.RS232);
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(DataBits), CommType == DrawerCommType.RS232);
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(StopBits), CommType == DrawerCommType.RS232);
    // The USB fields are shown only for AndroidUSB.
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(UsbDriverType), CommType == DrawerCommType.AndroidUSB);
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(UsbPID), CommType == DrawerCommType.AndroidUSB);
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(UsbVID), CommType == DrawerCommType.AndroidUSB);
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(UsbPort), CommType == DrawerCommType.AndroidUSB);
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(UsbSNValid), CommType == DrawerCommType.AndroidUSB);
    // The serial number field also needs UsbSNValid set, so changing UsbSNValid takes effect in
    // the editor only after the next Refresh.
    dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(UsbSN), CommType == DrawerCommType.AndroidUSB && UsbSNValid);
    AfterRefresh?.Invoke(this, EventArgs.Empty);
  }

  /// <inheritdoc />
  public object Clone()
  {
    // The copy is shallow: the clone shares dynamicAttributeManager and the AfterRefresh
    // subscribers with the original.
    return MemberwiseClone();
  }

  /// <summary>
  /// Checks operations allowed by the device
  /// </summary>
  /// <param name="operation">
  /// Operation to test
  /// </param>
  /// <returns>
  /// Is operation allowed
  /// </returns>
  public bool IsPossible(Operation operation)
  {
    // Reset, opening the drawer and reading its state are the only supported operations; every other operation reports false.
    switch (operation)
    {
      case Operation.Reset:
      case Operation.OpenCashDrawer:
      case Operation.IsDrawerOpened:
        return true;
      default:
        return false;
    }
  }

  /// <inheritdoc />
  public string GetVersion() => System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();

  /// <summary>
  /// Set Defaults when configuring Device type 
  /// </summary>
  public void SetConfigurationMode()
  {
    // There is no way to reset the flag, so every later DrawerConnectorType assignment on this
    // instance rewrites the sequence.
    setConfigDefaults = true;
  }

  #endregion

  #region Static, Const, Variable:

  /// <summary>
  /// Type of the cash drawer as a string
  /// </summary>
  private string drawerTypeStr;
  private DrawerType drawerType = DrawerType.BT100U;
  /// <summary>
  /// Communication channel of the cash drawer
  /// </summary>
  private DrawerCommType commType = DrawerCommType.AndroidUSB;

  /// <summary>
  /// Android-type of communication channel that shall be used to connect to the cash drawer
  /// </summary>
  private DrawerCommServiceAndroid commService = DrawerCommServiceAndroid.iMin;

  /// <summary>
  /// Communication speed
  /// </summary>
  private int speed = 9600;

  /// <summary>
  /// Port
  /// </summary>
  private int port = 1;

  /// <summary>
  /// Parity
  /// </summary>
  private Parity parity;

  /// <summary>
  /// Data bits
  /// </summary>
  private int dataBits = 8;

  /// <summary>
  /// Stop bits
  /// </summary>
  private StopBits stopBits = StopBits.One;

  /// <summary>
  /// Timeout
  /// </summary>
  private int readTimeout = 2000;

  /// <summary> 
  /// Drawer Connector Type
  /// </summary>
  private DrawerConnectorType drawerConnectorType = DrawerConnectorType.RJ11;

  /// <summary> 
  /// Drawer Sequence
  /// </summary>
  private string openDrawerSequence = "27, 112, 0, 20, 150";

  /// <summary>
  /// Indicates usage of the configuration defaults.
  /// </summary>
  private bool setConfigDefaults = false;

  private string version = "1.0.0.0";

  /// <summary>
  /// Dynamic Attribute Manager
  /// </summary>
  private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

  #endregion
}
