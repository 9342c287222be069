using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

using Tools;
using Tools.Text;
using Tools.EET;
using Tools.ComponentModel.Design;

using Galviren.Comm;
using Galviren.Comm.UsbSerialPort;

using Parity = Galviren.Comm.UsbSerialPort.Parity;
using StopBits = Galviren.Comm.UsbSerialPort.StopBits;
using Galviren.Models.Devices;
using Galviren;
using Galviren.Models;
using Galviren.UI;



namespace Galviren.Devices.Printers
{
	/// <summary>
	/// Printer settings edited in a property grid and stored as XML. Which options are visible
	/// depends on the connection type, the advanced-settings switch and the drawer choices; Refresh
	/// recomputes this.
	/// </summary>
	public class CashPrinterConfig : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
	{
		#region Konstanty

		/// <summary>
		/// Numeric prefixes sort the categories in the grid, because category names are sorted as
		/// text.
		/// </summary>
		protected const string BasicCategoryNumber = "1. ";
		protected const string PrintCategoryNumber = "2. ";
		protected const string AdvancedSettingsCategoryNumber = "3. ";
		protected const string BillCategoryNumber = "4. ";
		protected const string BarCodeCategoryNumber = "6. ";

		#endregion

		private string version = "1.2.0.0";

		#region Public properties

		[Browsable(false)]
		public static string PrinterCategoryFullName
		{
			// Builds the same attribute the print-category properties carry, so callers get the
			// identical localized category name.
			get { return new LocalizedCategoryAttribute(PrintCategoryNumber, "CashPrinter_PrintCategory").Category; }
		}

		[Browsable(false)]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		bool advancedSettings;
		[OrderProperty(105)]
		[Browsable(true)]
		[LocalizedDisplayName("CashPrinter_AdvancedSettings")]
		[LocalizedDescription("CashPrinter_AdvancedSettingsDesc")]
		[LocalizedCategory(AdvancedSettingsCategoryNumber, "CashPrinter_AdvancedSettingsCategory")]
		public virtual bool AdvancedSettings { get { return advancedSettings; } set { advancedSettings = value; } }

		private CashPrinterCommType commType = CashPrinterCommType.WindowsPrinter;
		[LocalizedDisplayName("CashPrinter_PortType")]
		[OrderProperty(105)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_PortTypeDesc")]
		[Browsable(true)]
		[DefaultValue(CashPrinterCommType.WindowsPrinter)]
		public CashPrinterCommType CommType { get { return commType; } set { commType = value; } }

		[LocalizedDisplayName("CashPrinter_IPAddres")]
		[OrderProperty(250)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_IPAddresDesc")]
		[Browsable(true)]
		public string IpAddress { get; set; }

		int tcpPort = 9100;
		[LocalizedDisplayName("CashPrinter_TCPPort")]
		[OrderProperty(251)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_TCPPortDesc")]
		[Browsable(true)]
		[DefaultValue(9100)]
		public int TcpPort { get { return tcpPort; } set { if (value > 0 && value <= 65535) tcpPort = value; } }


		[LocalizedDisplayName("CashPrinter_BTName")]
		[OrderProperty(256)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BTNameDesc")]
		[Browsable(true)]
		public string BtName { get; set; }


		string btAdress;
		[LocalizedDisplayName("CashPrinter_BTAddres")]
		[OrderProperty(257)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BTAddresDesc")]
		[Browsable(true)]
		public string BtAddress { get { return btAdress; } set { btAdress = value; } }

		[LocalizedDisplayName("CashPrinter_BLEGuid")]
		[OrderProperty(258)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEGuidDesc")]
		[Browsable(false)]
		public string BLEGuid { get; set; }

		[LocalizedDisplayName("CashPrinter_BLEService")]
		[OrderProperty(259)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEServiceDesc")]
		[Browsable(false)]
		public string BLEService { get; set; }

		[LocalizedDisplayName("CashPrinter_BLEWrite")]
		[OrderProperty(260)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEWriteDesc")]
		[Browsable(false)]
		public string BLEWrite { get; set; }

		[LocalizedDisplayName("CashPrinter_BLEAutoConnect")]
		[OrderProperty(261)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEAutoConnect")]
		[Browsable(false)]
		public bool BLEAutoConnect { get { return bleAutoConnect; } set { bleAutoConnect = value; } }
		bool bleAutoConnect = true;

		bool bleWriteWaitResponse = false;
		[LocalizedDisplayName("CashPrinter_BLEWriteWaitResponse")]
		[OrderProperty(262)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BLEWriteWaitResponseDesc")]
		[Browsable(false)]
		public bool BLEWriteWaitResponse { get { return bleWriteWaitResponse; } set { bleWriteWaitResponse = value; } }


		int btMaxTryConnect = 3;
		[LocalizedDisplayName("CashPrinter_BtMaxTryConnect")]
		[OrderProperty(263)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_BtMaxTryConnectDesc")]
		[Browsable(true)]
		[DefaultValue(3)]
		public int BtMaxTryConnect { get { return btMaxTryConnect; } set { btMaxTryConnect = value; } }

		UsbDriverType usbDriverType = UsbDriverType.Ftdi;
		[LocalizedDisplayName("CashPrinter_UsbDriverType")]
		[OrderProperty(260)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbDriverTypeDesc")]
		[Browsable(true)]
		[DefaultValue(UsbDriverType.Ftdi)]
		public UsbDriverType UsbDriverType { get { return usbDriverType; } set { usbDriverType = value; } }

		int usbVID = 0;
		[LocalizedDisplayName("CashPrinter_UsbVID")]
		[OrderProperty(261)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbVIDDesc")]
		[Browsable(true)]
		public int UsbVID { get { return usbVID; } set { usbVID = value; } }

		int usbPID = 0;
		[LocalizedDisplayName("CashPrinter_UsbPID")]
		[OrderProperty(262)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbPIDDesc")]
		[Browsable(true)]
		public int UsbPID { get { return usbPID; } set { usbPID = value; } }

		int usbPort = 0;
		[LocalizedDisplayName("CashPrinter_UsbPort")]
		[OrderProperty(263)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbPortDesc")]
		[Browsable(true)]
		public int UsbPort { get { return usbPort; } set { usbPort = value; } }

		[LocalizedDisplayName("CashPrinter_UsbSNValid")]
		[OrderProperty(264)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbSNValidDesc")]
		[Browsable(true)]
		public bool UsbSNValid { get; set; }

		string usbSN = null;
		[LocalizedDisplayName("CashPrinter_UsbSN")]
		[OrderProperty(265)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_UsbSNDesc")]
		[Browsable(true)]
		public string UsbSN { get { return usbSN; } set { usbSN = value; } }

		private CashPrinterCommTypeAndroidServices commService = CashPrinterCommTypeAndroidServices.SUNMIWoyouPrinter;
		[LocalizedDisplayName("CashPrinter_CommServiceType")]
		[OrderProperty(107)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_CommServiceTypeDesc")]
		[Browsable(false)]
		[DefaultValue(CashPrinterCommTypeAndroidServices.SUNMIWoyouPrinter)]
		public CashPrinterCommTypeAndroidServices CommService { get { return commService; } set { commService = value; } }


		string fileDirectory = null;
		[LocalizedDisplayName("CashPrinter_FileDirectory")]
		[OrderProperty(270)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_FileDirectoryDesc")]
		[Browsable(true)]
		public string FileDirectory { get { return fileDirectory; } set { fileDirectory = value; } }

		[LocalizedDisplayName("CashPrinter_FileEscOutput")]
		[OrderProperty(271)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_FileEscOutputDesc")]
		[Browsable(true)]
		public bool FileEscOutput { get; set; }

		string printerName = "";

		[LocalizedDisplayName("CashPrinter_PrinterName")]
		[OrderProperty(110)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_PrinterNameDesc")]
		[Browsable(true)]
		[Editor(typeof(UICashPrinterSelectEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string PrinterName { get { return printerName; } set { printerName = value; } }

		[LocalizedDisplayName("CashPrinter_Speed")]
		[OrderProperty(130)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[Browsable(true)]
		[LocalizedDescription("CashPrinter_SpeedDesc")]
		[ListProperty(75, 110, 134, 150, 300, 600, 1200, 1800, 2400, 4800, 7200, 9600, 14400, 19200, 38400, 57600, 115200, 128000)]
		[DefaultValue(9600)]
		public int Speed { get { return speed; } set { speed = value; } }
		int speed = 9600;

		int port = 1;
		[LocalizedDisplayName("CashPrinter_PortNumber")]
		[OrderProperty(110)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[LocalizedDescription("CashPrinter_PortNumberDesc")]
		[Browsable(true)]
		[DefaultValue(1)]
		public int Port { get { return port; } set { if (value >= 1 && value <= 255) port = value; } }

		Comm.UsbSerialPort.Parity parity = Comm.UsbSerialPort.Parity.None;
		[LocalizedDisplayName("CashPrinter_Parity")]
		[OrderProperty(150)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[Browsable(true)]
		[DefaultValue(Comm.UsbSerialPort.Parity.None)]
		public Comm.UsbSerialPort.Parity Parity { get { return parity; } set { parity = value; } }

		int dataBits = 8;
		[LocalizedDisplayName("CashPrinter_DataBits")]
		[OrderProperty(160)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[Browsable(true)]
		[DefaultValue(8)]
		public int DataBits { get { return dataBits; } set { dataBits = value; } }

		Comm.UsbSerialPort.StopBits stopBits = StopBits.One;
		[LocalizedDisplayName("CashPrinter_StopBits")]
		[OrderProperty(170)]
		[LocalizedCategory(BasicCategoryNumber, "CashPrinter_BasicCategory")]
		[Browsable(true)]
		[DefaultValue(Comm.UsbSerialPort.StopBits.One)]
		public Comm.UsbSerialPort.StopBits StopBits { get { return stopBits; } set { stopBits = value; } }

		int readTimeout = 2000;
		[Browsable(false)]
		[DefaultValue(2000)]
		public int ReadTimeout { get { return readTimeout; } set { readTimeout = value; } }

		int writeTimeout = 20000;
		[Browsable(false)]
		[DefaultValue(20000)]
		public int WriteTimeout { get { return writeTimeout; } set { writeTimeout = value; } }

		/// <summary>
		/// Not serialized, so after loading from XML it is false. Assigning CashPrinterType or
		/// DrawerConnectorType then stores the value without overwriting the dependent settings
		/// that were loaded.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public bool SetConfigDefaults = false;

		/// <summary>
		/// A public field, so the XML serializer still writes and reads it even though the grid
		/// hides it.
		/// </summary>
		[Browsable(false)]
		public bool PrinterProtocolFM4000;

		CashPrinterType cashPrinterType;
		[LocalizedDisplayName("CashPrinter_PrinterType")]
		[OrderProperty(205)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_PrinterTypeDesc")]
		[Browsable(true)]
		[DefaultValue(CashPrinterType.None)]
		public CashPrinterType CashPrinterType
		{
			get { return cashPrinterType; }
			set
			{
				// The previous type is captured before overwriting, so the adjustments it forced
				// can be undone below.
				CashPrinterType prev = cashPrinterType;
				cashPrinterType = value;
				// Defaults are applied only while the user edits interactively. Otherwise the
				// setter is a plain assignment.
				if (SetConfigDefaults)
				{
					var prev_type = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>(prev, null);
					// These two lines reverse what the previous type imposed: FM4000 turned
					// formatting off, and VCI turned state control off. Without this, those forced
					// values would stay on the new type.
					if (prev == CashPrinterType.NoSet) DisableFormating = false;
					if (prev_type != null && prev_type.PrinterProtocol == PrinterProtocol.Star) ControlPrinterState = true;

					// With no attribute on the new type, every dependent setting keeps its current
					// value.
					var att = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>(value, null);
					if (att != null)
					{
						CutSequence = att.CutSequence;
						LogoSequence = att.LogoSequence;
						FooterEnterCount = att.FooterEnterCount;
						TextConvertType = att.TextConvertType;
						FontALineLength = att.FontALineLength;
						FontBLineLength = att.FontBLineLength;
						DrawerConnectorType = DrawerConnectorType;
						// The protocol must be assigned before the VCI check on the next line,
						// which reads the property and not the attribute.
						PrinterProtocol = att.PrinterProtocol;
						// VCI forces state control off. Refresh also makes the option read-only
						// while the protocol is VCI.
						if (PrinterProtocol == PrinterProtocol.Star) ControlPrinterState = false;
						if (value == CashPrinterType.NoSet) DisableFormating = true;
					}

					// Refresh runs before the event, so handlers see the new visibility already
					// applied.
					Refresh();
					PrinterTypedChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public delegate void PrinterTypeChangedEventHandler(CashPrinterConfig sender, EventArgs e);
		public event PrinterTypeChangedEventHandler PrinterTypedChanged;

		PrinterProtocol printerProtocol = PrinterProtocol.Epson;
		[LocalizedDisplayName(" └", "CashPrinter_PrinterProtocol")]
		[OrderProperty(206)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_PrinterProtocolDesc")]
		[Browsable(true)]
		[DefaultValue(PrinterProtocol.Epson)]
		public PrinterProtocol PrinterProtocol { get { return printerProtocol; } set { printerProtocol = value; } }

		bool controlPrinterState = true;
		[LocalizedDisplayName(" └", "CashPrinter_PrinterState")]
		[OrderProperty(207)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_PrinterStateDesc")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool ControlPrinterState { get { return controlPrinterState; } set { controlPrinterState = value; } }

		int fontALineLength = 42;
		[LocalizedDisplayName(" └", "CashPrinter_FontALength")]
		[OrderProperty(210)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_FontALengthDesc")]
		[Browsable(true)]
		[DefaultValue(42)]
		public int FontALineLength { get { return fontALineLength; } set { fontALineLength = value; } }

		int fontBLineLength = 56;
		[LocalizedDisplayName(" └", "CashPrinter_FontBLength")]
		[OrderProperty(211)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_FontBLengthDesc")]
		[Browsable(true)]
		[DefaultValue(56)]
		public int FontBLineLength { get { return fontBLineLength; } set { fontBLineLength = value; } }

		bool disableFormating = false;
		[LocalizedDisplayName(" └", "CashPrinter_DisableFormats")]
		[OrderProperty(212)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_DisableFormatsDesc")]
		[Browsable(true)]
		public bool DisableFormating { get { return disableFormating; } set { disableFormating = value; } }

		int footerEnterCount = 10;

		[LocalizedDisplayName(" └", "CashPrinter_Enters")]
		[OrderProperty(215)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_EntersDesc")]
		[Browsable(true)]
		[DefaultValue(10)]
		public int FooterEnterCount { get { return footerEnterCount; } set { footerEnterCount = value; } }

		string cutSequence = "29,86,48";

		[LocalizedDisplayName(" └", "CashPrinter_CutSequence")]
		[OrderProperty(216)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_CutSequenceDesc")]
		[Browsable(true)]
		[DefaultValue("29,86,48")]
		public string CutSequence { get { return cutSequence; } set { cutSequence = value; } }

		[LocalizedDisplayName(" └", "CashPrinter_LogoSequence")]
		[OrderProperty(217)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_LogoSequenceDesc")]
		[Browsable(true)]
		[DefaultValue("29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		public string LogoSequence { get; set; } = "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1";

		bool openDrawerAfterPrint = false;
		[LocalizedDisplayName("CashPrinter_OpenDrawer")]
		[OrderProperty(255)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_OpenDrawerDesc")]
		[Browsable(true)]
		public bool OpenDrawerAfterPrint { get { return openDrawerAfterPrint; } set { openDrawerAfterPrint = value; } }

		private DrawerConnectorType drawerConnectorType = DrawerConnectorType.Pin42;
		[LocalizedDisplayName(" └", "CashPrinter_DrawerConnectorType")]
		[OrderProperty(256)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_DrawerConnectorTypeDesc")]
		[Browsable(true)]
		[DefaultValue(DrawerConnectorType.Pin42)]
		public DrawerConnectorType DrawerConnectorType
		{
			get { return drawerConnectorType; }
			set
			{
				// The value is always stored. Only in configuration mode does it also rewrite
				// OpenDrawerSequence.
				drawerConnectorType = value; 
				if (SetConfigDefaults)
				{
					// Uses the currently selected printer type. With no attribute, the literal pin
					// sequences below are used instead.
					var att = GlobalGalviren.GetAtt<CashPrinterTypeAttribute>(CashPrinterType, null);
					switch (drawerConnectorType)
					{
						case DrawerConnectorType.None:
							// With no connector, the drawer sequence is emptied rather than left
							// at the previous value.
							OpenDrawerSequence = "";
							break;
						case DrawerConnectorType.Pin42:
							OpenDrawerSequence = att != null ? att.OpenDrawerSequencePin42 : "27, 112, 0, 20, 150";
							break;
						case DrawerConnectorType.Pin45:
							OpenDrawerSequence = att != null ? att.OpenDrawerSequencePin45 : "27, 112, 1, 20, 150";
							break;
						// Any other connector, including Externado, also clears the sequence. The
						// external codes in ExternalDrawerCodes are used instead.
						default:
							OpenDrawerSequence = "";
							break;
					}
					Refresh();
				}
			}
		}

		string openDrawerSequence = "27, 112, 0, 20, 150";
		[LocalizedDisplayName(" └", "CashPrinter_DrawerSequence")]
		[OrderProperty(258)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_DrawerSequenceDesc")]
		[Browsable(true)]
		[DefaultValue("27, 112, 0, 20, 150")]
		public string OpenDrawerSequence { get { return openDrawerSequence; } set { openDrawerSequence = value; } }

		[LocalizedDisplayName("CashPrinter_ExternalDrawerCodes")]
		[OrderProperty(257)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_ExternalDrawerCodesDesc")]
		[Browsable(true)]
		public virtual string ExternalDrawerCodes { get; set; } = "";


		TextConvertType textConvertType = TextConvertType.Latin2;
		[LocalizedDisplayName("CashPrinter_ConvertType")]
		[OrderProperty(260)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_ConvertTypeDesc")]
		[Browsable(true)]
		[DefaultValue(TextConvertType.Latin2)]
		public TextConvertType TextConvertType { get { return textConvertType; } set { textConvertType = value; } }

		int textConvertCodePage = 0;
		[LocalizedDisplayName(" └", "CashPrinter_CodePage")]
		[OrderProperty(270)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_CodePageDesc")]
		[Browsable(true)]
		public int TextConvertCodePage { get { return textConvertCodePage; } set { textConvertCodePage = value; } }

		bool sendDeviceCodePage = true;
		[LocalizedDisplayName(" └", "CashPrinter_SendCodePage")]
		[OrderProperty(271)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_SendCodePageDesc")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool SendDeviceCodePage { get { return sendDeviceCodePage; } set { sendDeviceCodePage = value; } }

		bool sendDeviceInit = true;
		[LocalizedDisplayName(" └", "CashPrinter_SendDeviceInit")]
		[OrderProperty(272)]
		[LocalizedCategory(PrintCategoryNumber, "CashPrinter_PrintCategory")]
		[LocalizedDescription("CashPrinter_SendDeviceInitDesc")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool SendDeviceInit { get { return sendDeviceInit; } set { sendDeviceInit = value; } }

		private bool printItemsHeader = true;
		[LocalizedDisplayName("CashPrinter_ItemsHeader")]
		[OrderProperty(100)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_ItemsHeaderDesc")]
		[Browsable(true)]
		[DefaultValue(true)]
		public virtual bool PrintItemsHeader { get { return printItemsHeader; } set { printItemsHeader = value; } }

		private bool sendDiscountItem = false;
		[LocalizedDisplayName("CashPrinter_DiscountItem")]
		[OrderProperty(200)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_DiscountItemDesc")]
		[Browsable(true)]
		public virtual bool SendDiscountItem { get { return sendDiscountItem; } set { sendDiscountItem = value; } }

		bool discountShowPercentage = false;
		[LocalizedDisplayName(" └", "CashPrinter_ShowPercentage")]
		[OrderProperty(210)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_ShowPercentageDesc")]
		[Browsable(true)]
		public virtual bool DiscountShowPercentage { get { return discountShowPercentage; } set { discountShowPercentage = value; } }

		bool sendDiscountItemAsText = false;
		[LocalizedDisplayName(" └", "CashPrinter_DiscountAsText")]
		[OrderProperty(220)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_DiscountAsTextDesc")]
		[Browsable(true)]
		public virtual bool SendDiscountItemAsText { get { return sendDiscountItemAsText; } set { sendDiscountItemAsText = value; } }


		string discountText = Properties.Resources.CashPrinter_DiscountTextDefault;
		[LocalizedDisplayName("  └", "CashPrinter_DiscountText")]
		[OrderProperty(230)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_DiscountTextDesc")]
		[Browsable(true)]
		public virtual string DiscountText { get { return discountText; } set { discountText = value; } }

		bool printCodeGoods = false;
		[LocalizedDisplayName("CashPrinter_PrintCodes")]
		[OrderProperty(420)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_PrintCodesDesc")]
		[Browsable(true)]
		public virtual bool PrintCodeGoods { get { return printCodeGoods; } set { printCodeGoods = value; } }

		bool printCodeAlone = false;
		[LocalizedDisplayName(" └", "CashPrinter_PrintCodeAlone")]
		[OrderProperty(421)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_PrintCodeAloneDesc")]
		[Browsable(true)]
		public virtual bool PrintCodeAlone { get { return printCodeAlone; } set { printCodeAlone = value; } }

		string documentBanner = string.Empty;
		[LocalizedDisplayName("CashPrinter_Header")]
		[OrderProperty(480)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_HeaderDesc")]
		[Browsable(true)]
		public virtual string DocumentBanner { get { return documentBanner; } set { documentBanner = value; } }


		string documentFoot = string.Empty;
		[LocalizedDisplayName("CashPrinter_Footer")]
		[OrderProperty(490)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_FooterDesc")]
		[Browsable(true)]
		public virtual string DocumentFoot { get { return documentFoot; } set { documentFoot = value; } }


		[LocalizedDisplayName("CashPrinter_Logo")]
		[OrderProperty(491)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_LogoDesc")]
		[Browsable(true)]
		[DefaultValue(LogoPosition.None)]
		public virtual LogoPosition Logo { get; set; }


		[LocalizedDisplayName("CashPrinter_ExternalDisplayCodes")]
		[OrderProperty(495)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_ExternalDisplayCodesDesc")]
		[Browsable(true)]
		public virtual string ExternDisplayCodes { get; set; } = string.Empty;


		[LocalizedDisplayName("CashPrinter_ExternalDevicesCodes")]
		[OrderProperty(498)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_ExternalDevicesCodesDesc")]
		[Browsable(true)]
		public virtual string ExternalDevices { get; set; } = string.Empty;

		#endregion

		#region Barcode

		bool barCodePrint = true;
		[LocalizedDisplayName("CashPrinter_BarCodeAllow")]
		[OrderProperty(601)]
		[LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
		[LocalizedDescription("CashPrinter_BarCodeAllowDesc")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool BarCodePrint { get { return barCodePrint; } set { barCodePrint = value; } }

		BarCodeType barCodeType = BarCodeType.Code39;
		[LocalizedDisplayName(" └", "CashPrinter_BarCodeType")]
		[OrderProperty(610)]
		[LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
		[LocalizedDescription("CashPrinter_BarCodeTypeDesc")]
		[Browsable(true)]
		[DefaultValue(BarCodeType.Code39)]
		public BarCodeType BarCodeType { get { return barCodeType; } set { barCodeType = value; } }


		int barCodeHeight = 50;
		[LocalizedDisplayName(" └", "CashPrinter_BarCodeHeight")]
		[OrderProperty(620)]
		[LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
		[LocalizedDescription("CashPrinter_BarCodeHeightDesc")]
		[Browsable(true)]
		[DefaultValue(50)]
		public int BarCodeHeight { get { return barCodeHeight; } set { barCodeHeight = value < 1 ? 1 : value > 255 ? 255 : value; } }


		BarCodeStringPosition barCodeStringPosition = BarCodeStringPosition.BelowCode;
		[LocalizedDisplayName(" └", "CashPrinter_BarCodeTextPosition")]
		[OrderProperty(630)]
		[LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
		[LocalizedDescription("CashPrinter_BarCodeTextPositionDesc")]
		[Browsable(true)]
		[DefaultValue(BarCodeStringPosition.BelowCode)]
		public BarCodeStringPosition BarCodeStringPosition { get { return barCodeStringPosition; } set { barCodeStringPosition = value; } }


		byte barCodeWidthType = 2;
		[LocalizedDisplayName(" └", "CashPrinter_BarCodeWidth")]
		[OrderProperty(630)]
		[LocalizedCategory(BarCodeCategoryNumber, "CashPrinter_BarCodeCategory")]
		[LocalizedDescription("CashPrinter_BarCodeWidthDesc")]
		[Browsable(true)]
		[DefaultValue(2)]
		public int BarCodeWidth { get { return barCodeWidthType; } set { barCodeWidthType = (byte)(value < 2 ? 2 : value > 6 ? 6 : value); } }


		int externalDevicesCopy = 0;
		[LocalizedDisplayName(" └", "CashPrinter_ExternalDevicesCopy")]
		[OrderProperty(499)]
		[LocalizedCategory(BillCategoryNumber, "CashPrinter_BillCategory")]
		[LocalizedDescription("CashPrinter_ExternalDevicesCopyDesc")]
		[Browsable(true)]
		public int ExternalDevicesCopy { get { return externalDevicesCopy; } set { externalDevicesCopy = value < 0 ? 0 : value > 5 ? 5 : value; } }

		#endregion

		#region IDynamicAttributeManager Members

		[Browsable(false)]
		[XmlIgnore]
		public DynamicAttributeManager DynamicAttributeManager
		{
			get { return dynamicAttributeManager; }
			set { dynamicAttributeManager = value; }
		}

		/// <summary>
		/// Recomputes which grid properties are visible or read-only from the current values. Call
		/// it after changing CommType, AdvancedSettings, OpenDrawerAfterPrint, DrawerConnectorType,
		/// TextConvertType or PrinterProtocol, or the grid shows stale options. AfterRefresh fires
		/// last, once all attributes are set.
		/// </summary>
		public virtual void Refresh()
		{
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "IpAddress",
				CommType == CashPrinterCommType.TCPIP);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "TcpPort",
				CommType == CashPrinterCommType.TCPIP && AdvancedSettings);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "Speed",
				CommType == CashPrinterCommType.RS232);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "Port",
				CommType == CashPrinterCommType.RS232);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "Parity",
				CommType == CashPrinterCommType.RS232 && AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DataBits",
				CommType == CashPrinterCommType.RS232 && AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "StopBits",
				CommType == CashPrinterCommType.RS232 && AdvancedSettings);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "PrinterName",
				CommType == CashPrinterCommType.WindowsPrinter);


			// Font widths, protocol, footer feed and the drawer switch are all tied to the
			// advanced-settings switch.
			var atPrinter = AdvancedSettings;
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "FontALineLength",
				atPrinter);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "FontBLineLength",
				atPrinter);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "PrinterProtocol",
				atPrinter);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "UsbDriverType",
				CommType == CashPrinterCommType.AndroidUSB);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "UsbPID",
				CommType == CashPrinterCommType.AndroidUSB);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "UsbVID",
				CommType == CashPrinterCommType.AndroidUSB);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "UsbPort",
				CommType == CashPrinterCommType.AndroidUSB);

			// The serial number field needs both the USB connection and UsbSNValid, so it appears
			// only after its checkbox is ticked.
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "UsbSN",
				CommType == CashPrinterCommType.AndroidUSB && UsbSNValid && AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "UsbSNValid",
				CommType == CashPrinterCommType.AndroidUSB && AdvancedSettings);



			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "BtName",
				CommType == CashPrinterCommType.AndroidBT);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "BtAddress",
				CommType == CashPrinterCommType.AndroidBT);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "BtMaxTryConnect",
				CommType == CashPrinterCommType.AndroidBT);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DisableFormating",
				AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "CutSequence",
				AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "LogoSequence",
				AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "TextConvertCodePage",
				AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "SendDeviceCodePage",
				AdvancedSettings);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "TextConvertType",
				AdvancedSettings);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "TextConvertCodePage",
				TextConvertType == TextConvertType.Custom);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "ControlPrinterState",
				CommType == CashPrinterCommType.RS232 && AdvancedSettings);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DrawerConnectorType",
				OpenDrawerAfterPrint);

			// OpenDrawerSequence and ExternalDrawerCodes are mutually exclusive on Externado, so
			// only one drawer code field shows at a time.
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "OpenDrawerSequence",
				OpenDrawerAfterPrint && AdvancedSettings && this.DrawerConnectorType != DrawerConnectorType.ExternDevice);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "ExternalDrawerCodes",
				OpenDrawerAfterPrint && AdvancedSettings && this.DrawerConnectorType == DrawerConnectorType.ExternDevice);

			// Read-only under VCI, because selecting a VCI printer type forces this value off.
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.ReadOnlyProperty, this, "ControlPrinterState",
				this.PrinterProtocol == PrinterProtocol.Star);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "FileDirectory",
				CommType == CashPrinterCommType.ToFile);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "FileEscOutput",
				CommType == CashPrinterCommType.ToFile);


			// The receipt-content options share the same advanced-settings switch.
			var atCopies = AdvancedSettings;
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DiscountShowPercentage",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "SendDiscountItem",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "SendDiscountItemAsText",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DiscountText",
				atCopies);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "PrintCodeGoods",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "PrintCodeAlone",
				atCopies);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DocumentBanner",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "DocumentFoot",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "Logo",
				atCopies);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "ExternDisplayCodes",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "ExternalDevices",
				atCopies);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "ExternalDevicesCopy",
				atCopies);

			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "FooterEnterCount",
				atPrinter);
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.VisibleProperty, this, "OpenDrawerAfterPrint",
				atPrinter);

			AfterRefresh?.Invoke(this, EventArgs.Empty);
		}

		public event AfterRefreshHandler AfterRefresh;

		#endregion

		DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

		public object Clone()
		{
			// A shallow copy. The clone shares the DynamicAttributeManager instance and copies the
			// current event subscribers. Visibility changes made through either object therefore
			// affect both.
			return MemberwiseClone();
		}

		/// <summary>
		/// Opening the drawer is always allowed. Every display operation needs a non-empty
		/// ExternDisplayCodes. ExternalDevices is not consulted here.
		/// Any operation not listed returns false.
		/// </summary>
		public virtual bool IsPossible(Operation operation)
		{
			var config = this;
			switch (operation)
			{
				case Operation.OpenCashDrawer:
					return true;

				case Operation.DisplayShowText:
				case Operation.DisplayData:
				case Operation.DisplayClear:
					return !string.IsNullOrEmpty(config.ExternDisplayCodes);
				case Operation.DisplayRunDemo:
					return !string.IsNullOrEmpty(config.ExternDisplayCodes);
			}
			return false;
		}

		public string GetVersion()
		{
			// Reports the running application's version, not the Version property stored with the
			// configuration.
			return Assembly.GetEntryAssembly().GetName().Version.ToString();
		}

        #region Configuration mode

        bool setConfigDefaults = false;
        public void SetConfigurationMode()
        {
			SetConfigDefaults = true;
        }

        #endregion
	}



}
