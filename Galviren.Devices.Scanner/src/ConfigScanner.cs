/*
 * Holds the settings for a scanner device: its kind, the connection type (RS232, Android service,
 * USB or Bluetooth), serial line parameters, USB identifiers, Bluetooth and BLE details, a read
 * timeout and font sizes for two lines. The attributes on each property supply a property editor
 * with localized names, categories, descriptions, order and defaults. They also steer the XML,
 * JSON and data-contract serializers. Refresh reads CommType and UsbSNValid and sets which
 * properties the editor shows through the DynamicAttributeManager, then raises AfterRefresh. The
 * scanner kind is persisted only as text through DeviceTypeStr.
 */
using Galviren.Comm;
using Galviren.Comm.USBPort;
using Galviren.Comm.UsbSerialPort;
using Galviren.Models;
using Galviren.Models.Devices;
using Galviren.UI;
using Tools;
using Tools.ComponentModel;
using Tools.ComponentModel.Design;
using Tools.Exception;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galviren.Devices.Scanner
{
	[ComVisible(false)]
	public class ConfigScanner : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
	{
		/// <summary>
		/// The property attributes below spell these category keys out as literals instead of using
		/// the constants, so renaming a key means changing both places.
		/// </summary>
		public const string CategoryAdvancedSettings = "Display_AdvancedCategory";

		public const string CategoryBasic = "Display_BasicCategory";

		private string version = "1.0.0.0";

		private ScannerType scannerType = ScannerType.Barcode;

		private bool advancedSettings;

		/// <summary>
		/// Keeps the raw text of a scanner type that failed to parse, so it is written back
		/// unchanged on the next save; it is null whenever scannerType holds the real value.
		/// </summary>
		private string scannerTypeStr;

		private Galviren.Comm.UsbSerialPort.Parity parity;

		private ScannerCommType commType = ScannerCommType.RS232;

		private ScannerCommServiceAndroid commService = ScannerCommServiceAndroid.NFC;

		private string btAdress;

		private bool bleAutoConnect = true;

		private bool bleWriteWaitResponse;

		private int fontSizeLine1 = 36;

		private int fontSizeLine2 = 40;

		private UsbDriverType usbDriverType;

		private int usbVID;

		private int usbPID;

		private int usbPort;

		private string usbSN;

		/// <summary>
		/// These initial values, like the font sizes above, equal the DefaultValue attributes on
		/// their properties. XmlSerializer omits a member whose value equals its DefaultValue, so
		/// on load the initializer supplies it. Changing one side alone changes what saved
		/// configurations load as.
		/// </summary>
		private int speed = 9600;

		private int port = 1;

		private int dataBits = 8;

		private Galviren.Comm.UsbSerialPort.StopBits stopBits = Galviren.Comm.UsbSerialPort.StopBits.One;

		private int btMaxTryConnect = 3;

		private int readTimeout = 2000;

		private string externScannerCodes = string.Empty;

		/// <summary>
		/// Each instance creates its own manager, but Clone copies only the reference, so a clone
		/// and its source use one manager object.
		/// </summary>
		private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

		private ScannerDataSendType scannerDataSendType;

		private bool setConfigDefaults;

		[Browsable(false)]
		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		/// <summary>
		/// The scanner kind is persisted only through this string, under the name ScannerType in
		/// XML, JSON and data contracts; the enum property of that name is excluded from all three.
		/// </summary>
		[XmlElement("ScannerType")]
		[DataMember]
		[Newtonsoft.Json.JsonProperty("ScannerType")]
		[Browsable(false)]
		public string DeviceTypeStr
		{
			get
			{
				// Returns held unparsed text if there is any, else the enum's name; for example,
				// after ScannerType is set to Barcode this yields "Barcode".
				return scannerTypeStr ?? ScannerType.ToString();
			}
			set
			{
				scannerTypeStr = value;
				// Enum.TryParse here is case-sensitive and accepts numeric strings. On failure it
				// writes the enum's default value into scannerType, so an unknown name such as
				// "Foo" also resets the kind while its text is kept.
				if (!Enum.TryParse<ScannerType>(scannerTypeStr, out scannerType))
				{
					// The failed text stays in scannerTypeStr, so the getter returns it as is and
					// the value survives a load-save cycle.
					GlobalGalviren.HandleException(new MessageException("Unrecognized display type " + scannerTypeStr));
				}
				else
				{
					scannerTypeStr = null;
				}
			}
		}

		[LocalizedDisplayName("Scanner_Type")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("Scanner_TypeDesc")]
		[DefaultValue(ScannerType.Barcode)]
		[XmlIgnore]
		[Newtonsoft.Json.JsonIgnore]
		[IgnoreDataMember]
		[OrderProperty(90)]
		[Browsable(true)]
		public ScannerType ScannerType
		{
			get
			{
				return scannerType;
			}
			set
			{
				scannerType = value;
				// Clearing the held text makes DeviceTypeStr report the enum just set instead of
				// an older unparsed string.
				scannerTypeStr = null;
			}
		}

		/// <summary>
		/// Hidden from the editor and not touched by Refresh.
		/// </summary>
		[OrderProperty(105)]
		[LocalizedDisplayName("Display_AdvancedSettings")]
		[LocalizedCategory("Display_AdvancedCategory")]
		[LocalizedDescription("Display_AdvancedSettingsDesc")]
		[Browsable(false)]
		public bool AdvancedSettings
		{
			get
			{
				return advancedSettings;
			}
			set
			{
				advancedSettings = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_PortType")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_PortTypeDesc")]
		[DefaultValue(ScannerCommType.RS232)]
		[OrderProperty(105)]
		[Browsable(true)]
		public ScannerCommType CommType
		{
			get
			{
				return commType;
			}
			set
			{
				commType = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_CommService")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_CommServiceDesc")]
		[DefaultValue(ScannerCommServiceAndroid.NFC)]
		[OrderProperty(106)]
		[Browsable(true)]
		public ScannerCommServiceAndroid CommService
		{
			get
			{
				return commService;
			}
			set
			{
				commService = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_FontSizeLine1")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_FontSizeLine1Desc")]
		[DefaultValue(36)]
		[OrderProperty(107)]
		[Browsable(true)]
		public int FontSizeLine1
		{
			get
			{
				return fontSizeLine1;
			}
			set
			{
				fontSizeLine1 = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_FontSizeLine2")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_FontSizeLine2Desc")]
		[DefaultValue(40)]
		[OrderProperty(107)]
		[Browsable(true)]
		public int FontSizeLine2
		{
			get
			{
				return fontSizeLine2;
			}
			set
			{
				fontSizeLine2 = value;
			}
		}

		/// <summary>
		/// The setter does not check values against this list; any integer is stored.
		/// </summary>
		[LocalizedDisplayName("Display_Speed")]
		[LocalizedCategory("Display_BasicCategory")]
		[DefaultValue(9600)]
		[OrderProperty(130)]
		[Browsable(true)]
		[ListProperty(new object[]
		{
			75, 110, 134, 150, 300, 600, 1200, 1800, 2400, 4800,
			7200, 9600, 14400, 19200, 38400, 57600, 115200, 128000
		})]
		public int Speed
		{
			get
			{
				return speed;
			}
			set
			{
				speed = value;
			}
		}

		[LocalizedDisplayName("Display_Port")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("Display_PortDesc")]
		[DefaultValue(1)]
		[OrderProperty(120)]
		[Browsable(true)]
		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				// Values outside 1 to 255 are dropped without error: setting 0 or 256 keeps the
				// previous port, which is 1 by default.
				if (value >= 1 && value <= 255)
				{
					port = value;
				}
			}
		}

		[LocalizedDisplayName("Display_Parity")]
		[LocalizedCategory("Display_BasicCategory")]
		[DefaultValue(Galviren.Comm.UsbSerialPort.Parity.None)]
		[OrderProperty(150)]
		[Browsable(true)]
		public Galviren.Comm.UsbSerialPort.Parity Parity
		{
			get
			{
				return parity;
			}
			set
			{
				parity = value;
			}
		}

		[LocalizedDisplayName("Display_DataBits")]
		[LocalizedCategory("Display_BasicCategory")]
		[DefaultValue(8)]
		[OrderProperty(160)]
		[Browsable(true)]
		public int DataBits
		{
			get
			{
				return dataBits;
			}
			set
			{
				dataBits = value;
			}
		}

		[LocalizedDisplayName("Display_StopBits")]
		[LocalizedCategory("Display_BasicCategory")]
		[DefaultValue(Galviren.Comm.UsbSerialPort.StopBits.One)]
		[OrderProperty(170)]
		[Browsable(true)]
		public Galviren.Comm.UsbSerialPort.StopBits StopBits
		{
			get
			{
				return stopBits;
			}
			set
			{
				stopBits = value;
			}
		}

		/// <summary>
		/// With two strings this attribute binds to the (prefix, resourceName) constructor. The
		/// category text is the literal first string followed by the localized second one, or the
		/// bare second name if no resource is found. The same holds for the other Bluetooth and BLE
		/// properties.
		/// </summary>
		[LocalizedDisplayName("CashPrinter_BTName")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BTNameDesc")]
		[OrderProperty(256)]
		[Browsable(false)]
		public string BtName { get; set; }

		[LocalizedDisplayName("CashPrinter_BTAddres")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BTAddresDesc")]
		[OrderProperty(257)]
		[Browsable(false)]
		public string BtAddress
		{
			get
			{
				return btAdress;
			}
			set
			{
				btAdress = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_BLEGuid")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEGuidDesc")]
		[OrderProperty(258)]
		[Browsable(false)]
		public string BLEGuid { get; set; }

		[LocalizedDisplayName("CashPrinter_BLEService")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEServiceDesc")]
		[OrderProperty(259)]
		[Browsable(false)]
		public string BLEService { get; set; }

		[LocalizedDisplayName("CashPrinter_BLENotify")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLENotifyDesc")]
		[OrderProperty(260)]
		[Browsable(false)]
		public string BLENotify { get; set; }

		[LocalizedDisplayName("CashPrinter_BLEAutoConnect")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEAutoConnectDesc")]
		[OrderProperty(261)]
		[Browsable(false)]
		public bool BLEAutoConnect
		{
			get
			{
				return bleAutoConnect;
			}
			set
			{
				bleAutoConnect = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_BLEWriteWaitResponse")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEWriteWaitResponseDesc")]
		[OrderProperty(262)]
		[Browsable(false)]
		public bool BLEWriteWaitResponse
		{
			get
			{
				return bleWriteWaitResponse;
			}
			set
			{
				bleWriteWaitResponse = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_BtMaxTryConnect")]
		[LocalizedCategory("Display_BasicCategory", "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BtMaxTryConnectDesc")]
		[OrderProperty(263)]
		[Browsable(false)]
		[DefaultValue(3)]
		public int BtMaxTryConnect
		{
			get
			{
				return btMaxTryConnect;
			}
			set
			{
				btMaxTryConnect = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_UsbDriverType")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbDriverTypeDesc")]
		[DefaultValue(UsbDriverType.None)]
		[OrderProperty(101)]
		[Browsable(true)]
		public UsbDriverType UsbDriverType
		{
			get
			{
				return usbDriverType;
			}
			set
			{
				usbDriverType = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_UsbVID")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbVIDDesc")]
		[OrderProperty(102)]
		[Browsable(true)]
		public int UsbVID
		{
			get
			{
				return usbVID;
			}
			set
			{
				usbVID = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_UsbPID")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbPIDDesc")]
		[OrderProperty(103)]
		[Browsable(true)]
		public int UsbPID
		{
			get
			{
				return usbPID;
			}
			set
			{
				usbPID = value;
			}
		}

		[LocalizedDisplayName("CashPrinter_UsbPort")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbPortDesc")]
		[OrderProperty(104)]
		[Browsable(true)]
		public int UsbPort
		{
			get
			{
				return usbPort;
			}
			set
			{
				usbPort = value;
			}
		}

		/// <summary>
		/// Refresh shows UsbSN only when this is true and CommType is AndroidUSB.
		/// </summary>
		[LocalizedDisplayName("CashPrinter_UsbSNValid")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbSNValidDesc")]
		[OrderProperty(264)]
		[Browsable(true)]
		public bool UsbSNValid { get; set; }

		[LocalizedDisplayName("CashPrinter_UsbSN")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbSNDesc")]
		[OrderProperty(265)]
		[Browsable(true)]
		public string UsbSN
		{
			get
			{
				return usbSN;
			}
			set
			{
				usbSN = value;
			}
		}

		[LocalizedDisplayName("FPro_TimeWaitAnsw")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("FPro_TimeWaitAnswDesc")]
		[OrderProperty(290)]
		[Browsable(true)]
		public int ReadTimeout
		{
			get
			{
				return readTimeout;
			}
			set
			{
				// Values below 200 are ignored without error, so setting 100 keeps 2000 or
				// whatever was set before; there is no upper limit.
				if (value >= 200)
				{
					readTimeout = value;
				}
			}
		}

		[LocalizedDisplayName("FPro_ScannerExtKod")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("FPro_ScannerExtKodDesc")]
		[OrderProperty(200)]
		[Browsable(true)]
		public string ExternScannerCodes
		{
			get
			{
				return externScannerCodes;
			}
			set
			{
				externScannerCodes = value;
			}
		}

		[LocalizedDisplayName("Scanner_SendDataType")]
		[LocalizedCategory("Display_BasicCategory")]
		[LocalizedDescription("Scanner_SendDataTypeDesc")]
		[DefaultValue(ScannerDataSendType.Event)]
		[OrderProperty(505)]
		[Browsable(false)]
		public ScannerDataSendType ScannerDataSendType
		{
			get
			{
				return scannerDataSendType;
			}
			set
			{
				scannerDataSendType = value;
			}
		}

		/// <summary>
		/// Raised at the end of Refresh, after every visibility change has been applied.
		/// </summary>
		public event AfterRefreshHandler AfterRefresh;

		/// <summary>
		/// XmlIgnore keeps the manager out of saved XML configuration.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public DynamicAttributeManager DynamicAttributeManager
		{
			get
			{
				return dynamicAttributeManager;
			}
			set
			{
				dynamicAttributeManager = value;
			}
		}

		/// <summary>
		/// Property names are passed as strings, so renaming a property requires updating it here.
		/// For example, CommType AndroidUSB with UsbSNValid false shows UsbDriverType, UsbPID,
		/// UsbVID, UsbPort and UsbSNValid. It hides UsbSN, Parity, DataBits, StopBits and the
		/// Bluetooth fields. Visibility follows CommType and UsbSNValid only when this runs again
		/// after they change.
		/// </summary>
		public void Refresh()
		{
			// The three serial line settings are shown only for an RS232 connection.
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Parity", CommType == ScannerCommType.RS232);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DataBits", CommType == ScannerCommType.RS232);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "StopBits", CommType == ScannerCommType.RS232);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "CommService", CommType == ScannerCommType.AndroidService);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbDriverType", CommType == ScannerCommType.AndroidUSB);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbPID", CommType == ScannerCommType.AndroidUSB);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbVID", CommType == ScannerCommType.AndroidUSB);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbPort", CommType == ScannerCommType.AndroidUSB);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbSNValid", CommType == ScannerCommType.AndroidUSB);
			// UsbSN needs both the USB connection and the UsbSNValid flag, so toggling UsbSNValid
			// alone does not reveal it until Refresh runs.
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbSN", CommType == ScannerCommType.AndroidUSB && UsbSNValid);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BtName", CommType == ScannerCommType.AndroidBT);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BtAddress", CommType == ScannerCommType.AndroidBT);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BtMaxTryConnect", CommType == ScannerCommType.AndroidBT);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "CommService", CommType == ScannerCommType.ExtDevice);
			// With no subscribers the null-conditional call skips the event.
			this.AfterRefresh?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy: value and string fields become independent. The
		/// clone holds the same DynamicAttributeManager object and starts with the same
		/// AfterRefresh subscribers, which then receive the clone as sender.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Only PortOpen is reported as supported; every other operation returns false.
		/// </summary>
		public bool IsPossible(Operation operation)
		{
			switch (operation)
			{
			case Operation.PortOpen:
				return true;
			default:
				return false;
			}
		}

		public string GetVersion()
		{
			// Reports the version of the process's entry assembly, not the Version property of
			// this configuration.
			return Assembly.GetEntryAssembly().GetName().Version.ToString();
		}

		public void SetConfigurationMode()
		{
			setConfigDefaults = true;
		}
	}
}
