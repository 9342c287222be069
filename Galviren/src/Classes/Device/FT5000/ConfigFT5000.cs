/*
 * Holds the connection, display, printing and payment settings for one FT5000 device, and exposes
 * them to a property editor through display-name, category, order and browsable attributes.
 * Refresh reads CommType and shows either the TCP/IP fields or the USB fields through the shared
 * DynamicAttributeManager, then raises AfterRefresh. Serialize and Deserialize turn the public
 * properties into JSON and back; members marked JsonIgnore are left out and return to their field
 * defaults on a round trip. IsPossible tells callers which operations this device type accepts.
 */
using Newtonsoft.Json;
using Galviren.Classes.Device;
using Galviren.Classes.Device.CashPrinter;
using Galviren.Classes.ProcessingData;
using Tools.ComponentModel.Design;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galviren.Classes.Device.FT5000
{
	/// <summary>
	/// Hidden from COM. The class is both the editable settings object and the IConfigDevice answer
	/// for supported operations, cloning and JSON storage.
	/// </summary>
	[ComVisible(false)]
	public class ConfigFT5000 : BindableBase, ICloneable, IConfigDevice, IDynamicAttributeManager
	{
        /// <summary>
        /// The field: target puts both ignore attributes on the compiler-generated delegate field
        /// behind the event, not on the event itself.
        /// </summary>
        [field: XmlIgnore]
        [field: JsonIgnore]
        public event AfterRefreshHandler AfterRefresh;


        /// <summary>
        /// Not serialized and not shown in the editor. Refresh writes through whatever instance
        /// this holds, so replacing it changes where visibility is recorded.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public DynamicAttributeManager DynamicAttributeManager { get => dynamicAttributeManager; set => dynamicAttributeManager = value; }

        /// <summary>
        /// Makes the connection fields match CommType. For TCPIP, IpAddress and TcpPort are
        /// browsable and Port and Speed are hidden; for USB it is the reverse; any other CommType
        /// value hides all four. The CommType setter does not call this, so callers must run
        /// Refresh after changing the connection type.
        /// </summary>
        public void Refresh()
        {
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, nameof(IpAddress), (CommType == FT5000ConnType.TCPIP));
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, nameof(TcpPort), (CommType == FT5000ConnType.TCPIP));

            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, nameof(Port), CommType == FT5000ConnType.USB);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, nameof(Speed), CommType == FT5000ConnType.USB);
            // Raised only after all four attributes are set, so handlers see the final visibility.
            // The null-conditional call skips the event when nobody has subscribed.
            AfterRefresh?.Invoke(this, EventArgs.Empty);
        }





        /// <summary>
        /// Created once per instance. Clone copies this reference, so clones share it with the
        /// original.
        /// </summary>
        private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

		/// <summary>
		/// Category names for the editor. The leading digits keep an alphabetical category sort in
		/// the order basic, extended, discounts.
		/// </summary>
		public const string CategoryBasic = "1. Základné";
		public const string CategoryExt = "2. Rozšírené";
		public const string CategoryDiscount = "3. Zľavy";



        /// <summary>
        /// Selects which connection settings Refresh makes browsable. It starts as TCPIP, so a new
        /// instance shows the IP address and TCP port.
        /// </summary>
        [DisplayName("Spôsob zapojenia")]
        [Tools.ComponentModel.Design.OrderProperty(105)]
        [Category(CategoryBasic)]
        [Description("Spôsob zapojenia zariadenia.")]
        [Browsable(true)]
        public FT5000ConnType CommType
        {
            get { return commType; }
            // Goes through BindableBase.Set with the field by reference. Unlike most setters
            // below, it does not assign the field directly.
            set { Set(ref commType, value); }
        }
        private FT5000ConnType commType = FT5000ConnType.TCPIP;

        private string ipAddress;
		[DisplayName("IP Adresa")]
		[Tools.ComponentModel.Design.OrderProperty(150)]
		[Category(CategoryBasic)]
		[Description("IP adresa zariadenia")]
		[Browsable(true)]
		public string IpAddress
		{
			get
			{
				return ipAddress;
			}
			set
			{
				Set(ref ipAddress, value);
			}
		}

		/// <summary>
		/// Default port 20543. The setter keeps the value within the valid TCP port range.
		/// </summary>
		private int tcpPort = 20543;
		[DisplayName("TCP Port")]
		[Tools.ComponentModel.Design.OrderProperty(151)]
		[Category(CategoryBasic)]
		[Description("TCP port zariadenia na ktorom počúva")]
		[Browsable(true)]
		public int TcpPort
		{
			get
			{
				return tcpPort;
			}
			set
			{

				// Out-of-range values are dropped silently and the old port stays. Setting 0 or
				// 70000 leaves 20543 in place.
				if (value < 1 || value > 65535) return;
				Set(ref tcpPort, value);
			}
		}

		/// <summary>
		/// Characters per line of the customer display. The setter accepts any integer without a
		/// range check.
		/// </summary>
		private int displayLength = 20;
		[DisplayName("Počet znakov display")]
		[Tools.ComponentModel.Design.OrderProperty(800)]
		[Category(CategoryExt)]
		[Description("Počet znakov v riadku zakaznického display")]
		[Browsable(true)]
		public int DisplayLength
		{
			get { return displayLength; }
			set { displayLength = value; }
		}


		/// <summary>
		/// Default first and second display lines. The leading spaces are part of the stored text.
		/// </summary>
		private string displayDemoTextLine1 = "     VITAME VAS";
		[DisplayName("Display text 1")]
		[Tools.ComponentModel.Design.OrderProperty(801)]
		[Category(CategoryExt)]
		[Description("Prednastavený text pre zákaznícky display, prvý riadok")]
		[Browsable(true)]
		public string DisplayDemoTextLine1
		{
			get { return displayDemoTextLine1; }
			set { displayDemoTextLine1 = value; }
		}


		private string displayDemoTextLine2 = "   PRIJEMNY NAKUP";
		[DisplayName("Display text 2")]
		[Tools.ComponentModel.Design.OrderProperty(802)]
		[Category(CategoryExt)]
		[Description("Prednastavený text pre zákaznícky display, druhý riadok")]
		[Browsable(true)]
		public string DisplayDemoTextLine2
		{
			get { return displayDemoTextLine2; }
			set { displayDemoTextLine2 = value; }
		}

        /// <summary>
        /// Turns on the external display. ExternDisplayCodes holds one or more display codes,
        /// comma-separated per its description.
        /// </summary>
        private bool externalDislay = true;
        [LocalizedDisplayName("FPro_DisplayExt")]
        [Tools.ComponentModel.Design.OrderProperty(411)]
        [Category(CategoryExt)]
        [LocalizedDescription("FPro_DisplayExtDesc")]
        [Browsable(true)]
        public bool ExternalDislay
        {
            get { return externalDislay; }
            set { externalDislay = value; }
        }
        private string externDisplayCodes = "";
        [DisplayName("Kód externého displeja")]
        [Tools.ComponentModel.Design.OrderProperty(412)]
        [Category(CategoryExt)]
        [Description("Kód externého displeja. Môžete zadať viac displejov a oddeliť ich čiarkou.")]
        [Browsable(true)]
        public string ExternDisplayCodes
        {
            get { return externDisplayCodes; }
            set { externDisplayCodes = value; }
        }

        /// <summary>
        /// Port number, kept in 1..255. Values outside that range are ignored and the previous
        /// number stays, so 0 or 300 leaves the default 1.
        /// </summary>
        private int port = 1;
		
		[LocalizedDisplayName("FPro_PortNo")]
		[Tools.ComponentModel.Design.OrderProperty(160)]
		[Category(CategoryBasic)]
		[LocalizedDescription("FPro_PortNoDesc")]
		[Browsable(true)]
		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				if (value < 1 || value > 255) return;
				port = value;
			}
		}

		/// <summary>
		/// Line speed. The editor offers 9600, 57600 and 115200, but the setter accepts other
		/// values up to 250000.
		/// </summary>
		private int speed = 57600;
		
		[LocalizedDisplayName("FPro_Speed")]
		[Tools.ComponentModel.Design.OrderProperty(161)]
		[Category(CategoryBasic)]
		[Browsable(true)]
		[LocalizedDescription("FPro_SpeedDesc")]
		[Tools.ComponentModel.Design.ListProperty(9600, 57600, 115200)]
		public int Speed
		{
			get
			{
				return speed;
			}
			set
			{
				// Any speed above 250000 is replaced with 115200: setting 300000 stores 115200,
				// while 19200 is stored as given.
				if (value > 250000)
				{
					speed = 115200;
					return;
				}
				speed = value;
			}
		}

        /// <summary>
        /// This and the other members marked JsonIgnore, XmlIgnore and Browsable(false) are neither
        /// edited nor stored. An object returned by Deserialize therefore carries their field
        /// initializer values.
        /// </summary>
        private bool discountShowPercentage = false;
		[Browsable(false)]
		[XmlIgnore]
        [JsonIgnore]
		public bool DiscountShowPercentage {
			get { return discountShowPercentage; }
			set { discountShowPercentage = value; }
		}

		private string discountText = "Aplikovaná zľava";

        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public string DiscountText
		{
			get { return discountText; }
			set { discountText = value; }
		}

		/// <summary>
		/// A fixed, non-serialized string. It is separate from GetVersion, which reads the entry
		/// assembly instead.
		/// </summary>
		private string version = "1.2.0.0";
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		private bool accentSesitive = true;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool AccentSesitive
		{
			get { return accentSesitive; }
			set { accentSesitive = value; }
		}

		private int autoInvoicePaperCopy = 1;
		[DisplayName("Počet automatickej kópie úhrady faktúry")]
		[Tools.ComponentModel.Design.OrderProperty(450)]
		[Category(CategoryExt)]
		[Description("Ak je účtovaná úhrada/vrátenie faktúry, automaticky bude vytlačený aj daný počet kópií dokladu.")]
		[Browsable(true)]
		public int AutoInvoicePaperCopy
		{
			get { return autoInvoicePaperCopy; }
			set { autoInvoicePaperCopy = value; }
		}

		private int handshaking = 2;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int Handshaking
		{
			get { return handshaking; }
			set { handshaking = value; }
		}

		private bool extendedReportMode = false;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool ExtendedReportMode
		{
			get { return extendedReportMode; }
			set { extendedReportMode = value; }
		}

		/// <summary>
		/// Sale mode, default Fiscal. It is editable and serialized.
		/// </summary>
		private FT5000SaleMode saleMode = FT5000SaleMode.Fiscal;
		[DisplayName("Mód predaja")]
		[Tools.ComponentModel.Design.OrderProperty(700)]
		[Category(CategoryBasic)]
		[Description("Mód predaja na zariadení")]
		[Browsable(true)]
		public FT5000SaleMode SaleMode
		{
			get { return saleMode; }
			set { saleMode = value; }
		}

        private bool discountOnEndOfBill = false;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool DiscountOnEndOfBill
		{
			get { return discountOnEndOfBill; }
			set { discountOnEndOfBill = value; }
		}

        /// <summary>
        /// Item code printing. PrintCodeAlone sets whether the code goes on its own line; its
        /// default true applies once codes are printed.
        /// </summary>
        private bool printCodeGoods = false;
        [DisplayName("Tlačiť kód položky")]
        [Tools.ComponentModel.Design.OrderProperty(700)]
        [Category(CategoryExt)]
        [Description("")]
        [Browsable(true)]
        public bool PrintCodeGoods
        {
            get { return printCodeGoods; }
            set { printCodeGoods = value; }
        }

        private bool printCodeAlone = true;
        [DisplayName("Tlačiť kód samostnatne")]
        [Tools.ComponentModel.Design.OrderProperty(701)]
        [Category(CategoryExt)]
        [Description("Tlačiť kód položkz na samostatnom riadku")]
        [Browsable(true)]
        public bool PrintCodeAlone
        {
            get { return printCodeAlone; }
            set { printCodeAlone = value; }
        }


        /// <summary>
        /// Decimal places for item price, price, quantity and payment, each with a display
        /// counterpart. All default to 2 except the two quantity members, which default to 3.
        /// </summary>
        private int decimalsItemPrice = 2;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsItemPrice
		{
			get { return decimalsItemPrice; }
			set { decimalsItemPrice = value; }
		}

		private int decimalsItemPriceShow = 2;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsItemPriceShow
		{
			get { return decimalsItemPriceShow; }
			set { decimalsItemPriceShow = value; }
		}

		private int decimalsPrice = 2;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsPrice
		{
			get { return decimalsPrice; }
			set { decimalsPrice = value; }
		}

		private int decimalsPriceShow = 2;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsPriceShow
		{
			get { return decimalsPriceShow; }
			set { decimalsPriceShow = value; }
		}

		private int decimalsQuantity = 3;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsQuantity
		{
			get { return decimalsQuantity; }
			set { decimalsQuantity = value; }
		}

		private int decimalsQuantityShow = 3;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsQuantityShow
		{
			get { return decimalsQuantityShow; }
			set { decimalsQuantityShow = value; }
		}

		private bool showCurrencySymbolOnItem = false;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool ShowCurrencySymbolOnItem
		{
			get { return showCurrencySymbolOnItem; }
			set { showCurrencySymbolOnItem = value; }
		}

		private int decimalsPaymentShow = 2;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public int DecimalsPaymentShow
		{
			get { return decimalsPaymentShow; }
			set { decimalsPaymentShow = value; }
		}

		private bool printQuantityUnitOnBill = false;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool PrintQuantityUnitOnBill
		{
			get { return printQuantityUnitOnBill; }
			set { printQuantityUnitOnBill = value; }
		}

		private PrintMode printMode = PrintMode.TwoLine;
        [JsonIgnore]
		[XmlIgnore]
        [Browsable(false)]
		public PrintMode PrintMode
		{
			get { return printMode; }
			set { printMode = value; }
		}

        /// <summary>
        /// Says how the cash drawer is wired; the default is through the printer.
        /// </summary>
        private CashDrawerConnection cashDrawerConnection = CashDrawerConnection.Printer;
        [DisplayName("Zapojenie pokladničnej zásuvky")]
        [Tools.ComponentModel.Design.OrderProperty(680)]
        [Category(CategoryExt)]
        [Description("Zapojenie pokladničnej zásuvky")]
        [Browsable(true)]
        public CashDrawerConnection CashDrawerConnection
        {
            get { return cashDrawerConnection; }
            set { cashDrawerConnection = value; }
        }

        private bool printUnitText = true;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool PrintUnitText
		{
			get { return printUnitText; }
			set { printUnitText = value; }
		}

        private bool sendDiscountItem = true;
        [JsonIgnore]
        [XmlIgnore]
        [Browsable(false)]
        public bool SendDiscountItem
        {
            get { return sendDiscountItem; }
            set { sendDiscountItem = value; }
        }

        private bool sendDiscountItemAsText = false;
        [JsonIgnore]
        [XmlIgnore]
        [Browsable(false)]
        public bool SendDiscountItemAsText
        {
            get { return sendDiscountItemAsText; }
            set { sendDiscountItemAsText = value; }
        }

        /// <summary>
        /// Auto-property with the same hide-and-ignore treatment as the fields above. It starts
        /// false.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        [Browsable(false)]
        public bool HideDPHTitleOnDiscount { get; set; } = false;

        /// <summary>
        /// Hidden from the editor but not JsonIgnore'd, so Serialize still writes this and the
        /// tolerance below. A stored value survives a round trip even though users cannot see it.
        /// </summary>
        private bool controlFreeJournal = false;
        [DisplayName("Kontrolovať voľné miesto žurnálu")]
        [Tools.ComponentModel.Design.OrderProperty(530)]
        [Category(CategoryExt)]
        [Description("")]
        [Browsable(false)]
        public bool ControlFreeJournal
        {
            get { return controlFreeJournal; }
            set { controlFreeJournal = value; }
        }
        /// <summary>
        /// Remaining-document threshold used with ControlFreeJournal, default 5000. The display
        /// name starts with a tree glyph so it reads as nested under that setting.
        /// </summary>
        private int controlFreeJournalTolerance = 5000;
        [DisplayName(" └Min. počet zostavajucih dokladov")]
        [Tools.ComponentModel.Design.OrderProperty(540)]
        [Category(CategoryExt)]
        [Description("")]
        [Browsable(false)]
        public int ControlFreeJournalTolerance
        {
            get { return controlFreeJournalTolerance; }
            set { controlFreeJournalTolerance = value; }
        }


        /// <summary>
        /// Texts printed whole at the start and at the end of each non-fiscal document. Both
        /// default to empty.
        /// </summary>
        private string nonFiscalDocumentBanner="";
        [DisplayName("Hlavička nefiskálneho odokaldu")]
        [Tools.ComponentModel.Design.OrderProperty(460)]
        [Category(CategoryExt)]
        [Description("Hlavička nefiskálneho dokladu, ktorá sa celá vytlačí na začiatku každého nefiskálneho dokladu.")]
        [Browsable(true)]
        public string NonFiscalDocumentBanner
        {
            get { return nonFiscalDocumentBanner; }
            set { nonFiscalDocumentBanner = value; }
        }

        private string nonFiscalDocumentFoot = "";
        [DisplayName("Päta nefiskálneho odokaldu")]
        [Tools.ComponentModel.Design.OrderProperty(470)]
        [Category(CategoryExt)]
        [Description("Päta nefiskálneho dokladu, ktorá sa celá vytlačí na konci každého nefiskálneho dokladu.")]
        [Browsable(true)]
        public string NonFiscalDocumentFoot
        {
            get { return nonFiscalDocumentFoot; }
            set { nonFiscalDocumentFoot = value; }
        }

        /// <summary>
        /// Nullable payment numbers for cash-back and partial payments. Both start null, and the
        /// serializer writes null until a value is set.
        /// </summary>
        [DisplayName("Číslo platidla výdavku")]
        [Tools.ComponentModel.Design.OrderProperty(530)]
		[Category(CategoryExt)]
		[Description("")]
		[Browsable(true)]
        public int? PaymentCashBackNo { get; set; }

        [DisplayName("Číslo platidla splatok")]
        [Tools.ComponentModel.Design.OrderProperty(530)]
        [Category(CategoryExt)]
        [Description("")]
        [Browsable(true)]
        public int? PaymentPartialNo { get; set; }

        /// <summary>
        /// Printer characters per line, default 48. PrinterConfig copies this value into its font
        /// line lengths when that config is first built.
        /// </summary>
        private int printerLineLenght = 48;
        [DisplayName("Počet znakov na riadok")]
        [Tools.ComponentModel.Design.OrderProperty(300)]
        [Category(CategoryBasic)]
        [Description("Počet znakov pre danú tlačiareň na riadok. Abz sa vedeli formátovať doplnkové texty")]
        [Browsable(true)]
        public int PrinterLineLenght
        {
            get { return printerLineLenght; }
            set { printerLineLenght = value; }
        }

        /// <summary>
        /// Answer wait time, default 5000. It is editable and serialized; the field has no modifier
        /// and so is private.
        /// </summary>
        int readTimeout = 5000;
        [LocalizedDisplayName("FPro_TimeWaitAnsw")]
        [Tools.ComponentModel.Design.OrderProperty(560)]
        [Category(CategoryBasic)]
        [LocalizedDescription("FPro_TimeWaitAnswDesc")]
        [Browsable(true)]
        public int ReadTimeout
        {
            get { return readTimeout; }
            set { readTimeout = value; }
        }

        /// <summary>
        /// Printer settings built on demand. The backing field is not serialized, so after
        /// Deserialize it starts null and is rebuilt on the next read.
        /// </summary>
        private CashPrinterConfig printerConfig;
        [JsonIgnore]
        [XmlIgnore]
        [Browsable(false)]
        public CashPrinterConfig PrinterConfig
        {
            get 
            {
                // Builds the config only on first access: RS232, printer type NoSet, Pin45 drawer
                // connector, and both font line lengths from PrinterLineLenght at that moment. If
                // PrinterLineLenght is 42 on the first read, both lengths become 42, and a later
                // change to 48 does not update them.
                if(printerConfig == null)
                    printerConfig = new CashPrinterConfig()
                    {
                        AdvancedSettings = true,
                        CommType = CashPrinterCommType.RS232,
                        CashPrinterType = CashPrinterType.NoSet,
                        DrawerConnectorType = DrawerConnectorType.Pin45,
                        FontBLineLength = PrinterLineLenght,
                        FontALineLength = PrinterLineLenght
                    };
                return printerConfig; 
            }
            set { printerConfig = value; }
        }


        private bool printNotValidPaper = false;
        [JsonIgnore]
		[XmlIgnore]
		[Browsable(false)]
		public bool PrintNotValidPaper
		{
			get { return printNotValidPaper; }
			set { printNotValidPaper = value; }
		}

        /// <summary>
        /// Wait time after formatted text. It is hidden and has no Category, but is still
        /// serialized because it lacks JsonIgnore.
        /// </summary>
        private int printTextDelay = 0;
        [DisplayName("Čakať X ms po formatovanem texte")]
        [Tools.ComponentModel.Design.OrderProperty(470)]
        [Description("Niekedy je potrebné na zariadenie čakať ak sa tlačia formatovane doplnkove texty s položkami. Odporučaná hodnota 500")]
        [Browsable(false)]
        public int PrintTextDelay
        {
            get { return printTextDelay; }
            set { printTextDelay = value; }
        }




        /// <summary>
        /// Shallow copy. Value fields and strings are copied, but the clone shares
        /// dynamicAttributeManager and any built printerConfig with the original, and starts with
        /// the original's current AfterRefresh subscribers.
        /// </summary>
        public object Clone()
		{
			return this.MemberwiseClone();
		}

        private bool setConfigDefaults = false;

        

        /// <summary>
        /// Je možné vykonať operáciu?
        /// </summary>
        /// <param name="operation">Operácia</param>
        /// <returns>True / False</returns>
        public bool IsPossible(Operation operation)
        {
            // Acts as an allow-list: each listed operation returns true at once. Anything not
            // listed falls to default and then returns false, so supporting a new operation needs
            // its own case here.
            switch (operation)
            {
                case Operation.CopyDayReport: return true;
                case Operation.CopyLastBill: return true;
                case Operation.DayReport: return true;
                case Operation.MonthReport: return true;
                case Operation.CopyMonthReport: return true;
                case Operation.SetTime: return true;
                case Operation.XReport: return true;
                case Operation.OpenCashDrawer: return true;
                case Operation.SaleBill: return true;
                case Operation.ReadLastBillNo: return true;
                case Operation.ReadLastBillDate: return true;
                case Operation.PortOpen: return true;
                case Operation.PrintFreeText: return true;
                case Operation.CopyDocument: return true;

                /*
                 * Zákaznícky displej
                 */
                case Operation.DisplayClear: return true;
                case Operation.DisplayRunDemo: return true;
                case Operation.DisplayShowText: return true;
                /*
                 * FP pokl. vloženie, výber
                 */
                case Operation.CashIn: return true;
                case Operation.CashOut: return true;
                case Operation.DisplayData: return true;
                case Operation.PrintIntervalReport: return true;
                case Operation.GetJournalMemoryState: return true;
                case Operation.GetTestModeState: return true;

                case Operation.EKasa: return true;
                case Operation.EKasaSend: return true;
                case Operation.EKasaSendX: return true;

                // Unlisted operations leave the switch and reach the final false.
                default:
                    break;
            }
            return false;
        }

		/// <summary>
		/// Získať verziu OPOS alebo JPOS
		/// </summary>
		/// <returns>Verzia</returns>
		public string GetVersion()
        {
            // Reports the version of the process's entry assembly, not this config's Version
            // property.
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }


        /// <summary>
        /// Writes every public property not marked JsonIgnore, including hidden-but-stored ones
        /// such as ControlFreeJournal. Any exception during serialization is swallowed, so callers
        /// must treat null as failure.
        /// </summary>
        public string Serialize()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns a new ConfigFT5000 as object and does not change this instance. It returns null
        /// for null or empty input, and for JSON that fails to parse.
        /// </summary>
        public object Deserialize(string data)
        {
            if (string.IsNullOrEmpty(data))
                return null;
            try
            {
                // Values pass through the property setters, so their range rules apply. For
                // example, {"TcpPort":0} keeps 20543, and a Speed of 300000 becomes 115200. The
                // new object has its own DynamicAttributeManager and no AfterRefresh subscribers.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigFT5000>(data);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// One-way switch: it sets setConfigDefaults to true, and no member here sets it back to
        /// false.
        /// </summary>
        public void SetConfigurationMode()
        {
            setConfigDefaults = true;
        }

    }
}
