/*
 * Holds the settings of an FT5000 device as bindable properties that a property editor shows and
 * that are saved to and loaded from JSON. Attributes on each property set its editor category,
 * order and visibility. Properties marked XmlIgnore and JsonIgnore are not persisted, so they keep
 * their field defaults after every load. Refresh shows either the network fields or the serial
 * fields according to CommType and then raises AfterRefresh, so it should run after CommType
 * changes. PrinterConfig is built lazily from PrinterLineLenght on first read, and Clone,
 * Serialize and Deserialize hand copies to the host.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Galviren;
using Galviren.Devices;
using Galviren.Devices.Printers;
using Galviren.UI;
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml.Serialization;
using Tools.ComponentModel.Design;
using System.Runtime.InteropServices;
using Galviren.Devices.FT5000;
namespace Galviren.Devices.FT5000
{
	/// <summary>
	/// ComVisible(false) keeps this type out of COM even when the assembly is exposed to COM.
	/// </summary>
	[ComVisible(false)]
	public class ConfigFT5000 : BindableBase, ICloneable, IConfigDevice, IDynamicAttributeManager
	{
		/// <summary>
		/// The attributes below repeat these category strings as literals instead of using the
		/// constants, so changing a constant does not move any property to another category.
		/// </summary>
		public const string CategoryBasic = "1. Základné";

        public const string CategoryDiscount = "3. Zľavy";

        public const string CategoryExt = "2. Rozšírené";

        /// <summary>
        /// Refresh reads this value to decide which connection fields are browsable. The default
        /// TCPIP therefore shows IpAddress and TcpPort and hides Port and Speed.
        /// </summary>
        [DisplayName("Spôsob zapojenia")]
        [OrderProperty(105)]
        [Category("1. Základné")]
        [Description("Spôsob zapojenia zariadenia.")]
        [Browsable(true)]
        public FT5000ConnType CommType
        {
            get { return this.commType; }
            // Only CommType, IpAddress and TcpPort go through base.Set with their property name.
            // Every other setter in this class writes its field directly.
            set { base.Set<FT5000ConnType>(ref this.commType, value, "CommType"); }
        }
        private FT5000ConnType commType = FT5000ConnType.TCPIP;
        /// <summary>
        /// No format check is made on the address, and it stays null until it is set.
        /// </summary>
        [DisplayName("IP Adresa")]
        [OrderProperty(150)]
        [Category("1. Základné")]
        [Description("IP adresa zariadenia")]
        [Browsable(true)]
        public string IpAddress
        {
            get { return this.ipAddress; }
            set { base.Set<string>(ref this.ipAddress, value, "IpAddress"); }
        }
        private string ipAddress;
        
        [DisplayName("TCP Port")]
        [OrderProperty(151)]
        [Category("1. Základné")]
        [Description("TCP port zariadenia na ktorom počúva")]
        [Browsable(true)]
        public int TcpPort
        {
            get { return this.tcpPort; }
            // An out-of-range value is dropped silently and the previous port stays. For example,
            // setting 70000 leaves 20543 in place, while 0 and negative values are ignored the
            // same way.
            set {  if (value < 1 || value > 65535)
                    return;
                base.Set<int>(ref this.tcpPort, value, "TcpPort"); }
        }
        private int tcpPort = 20543;
        /// <summary>
        /// No validation is made here, and the setter writes the field directly, unlike the
        /// Set-based connection properties.
        /// </summary>
        [DisplayName("Počet znakov display")]
        [OrderProperty(800)]
        [Category("2. Rozšírené")]
        [Description("Počet znakov v riadku zakaznického display")]
        [Browsable(true)]
        public int DisplayLength
        {
            get { return this.displayLength; }
            set { this.displayLength = value; }
        }
        private int displayLength = 20;

        [DisplayName("Display text 1")]
        [OrderProperty(801)]
        [Category("2. Rozšírené")]
        [Description("Prednastavený text pre zákaznícky display, prvý riadok")]
        [Browsable(true)]
        public string DisplayDemoTextLine1
        {
            get { return this.displayDemoTextLine1; }
            set { this.displayDemoTextLine1 = value; }
        }
        private string displayDemoTextLine1 = "     VITAME VAS";

        [DisplayName("Display text 2")]
        [OrderProperty(802)]
        [Category("2. Rozšírené")]
        [Description("Prednastavený text pre zákaznícky display, druhý riadok")]
        [Browsable(true)]
        public string DisplayDemoTextLine2
        {
            get { return this.displayDemoTextLine2; }
            set { this.displayDemoTextLine2 = value; }
        }
        private string displayDemoTextLine2 = "   PRIJEMNY NAKUP";

		/// <summary>
		/// DefaultValue(true) matches the field initializer. The attribute itself only tells the
		/// editor which value counts as the default; it does not assign anything.
		/// </summary>
		[LocalizedDisplayName("FPro_DisplayExt")]
		[OrderProperty(411)]
		[Category("2. Rozšírené")]
		[LocalizedDescription("FPro_DisplayExtDesc")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool ExternalDislay
		{
			get
			{
				return this.externalDislay;
			}
			set
			{
				this.externalDislay = value;
			}
		}
        private bool externalDislay = true;

        /// <summary>
        /// Several codes are kept as one raw string. This class does not split, trim or check them.
        /// </summary>
        [DisplayName("Kód externého displeja")]
        [OrderProperty(412)]
        [Category("2. Rozšírené")]
        [Description("Kód externého displeja. Môžete zadať viac displejov a oddeliť ich čiarkou.")]
        [Browsable(true)]
        public string ExternDisplayCodes
        {
            get { return this.externDisplayCodes; }
            set { this.externDisplayCodes = value; }
        }
        private string externDisplayCodes = "";

		[LocalizedDisplayName("FPro_PortNo")]
		[OrderProperty(160)]
		[Category("1. Základné")]
		[LocalizedDescription("FPro_PortNoDesc")]
		[Browsable(true)]
		public int Port
		{
			get
			{
				return this.port;
			}
			set
			{
				// Values outside 1 to 255 are ignored and the old port number stays. For example,
				// 300 leaves the default 1 in place.
				if (value < 1 || value > 255)
					return;
				this.port = value;
			}
		}

        private int port = 1;

        /// <summary>
        /// ListProperty offers only 9600, 57600 and 115200, but the setter accepts other values
        /// too.
        /// </summary>
        [LocalizedDisplayName("FPro_Speed")]
        [OrderProperty(161)]
        [Category("1. Základné")]
        [Browsable(true)]
        [LocalizedDescription("FPro_SpeedDesc")]
        [ListProperty(new object[] { 9600, 57600, 115200 })]
        public int Speed
        {
            get
            {
                return this.speed;
            }
            set
            {


                // Only values above 250000 are corrected, and they become 115200. For example,
                // 460800 is stored as 115200, while 19200, 0 or a negative number is stored
                // unchanged.
                if (value > 250000)

                {
                    this.speed = 115200;
                    return;
                }
                this.speed = value;
                return;

            }
        }
        private int speed = 57600;

        /// <summary>
        /// This property and the others marked XmlIgnore, JsonIgnore and Browsable(false) are
        /// neither shown nor saved. After Deserialize they hold their field defaults and can only
        /// be changed from code.
        /// </summary>
        [XmlIgnore]
		[JsonIgnore]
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
        private bool discountShowPercentage;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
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
        private string  discountText = "Aplikovaná zľava";

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }
        /// <summary>
        /// This value is separate from GetVersion, which reports the entry assembly's version
        /// instead.
        /// </summary>
        private string version = "1.2.0.0";

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public bool AccentSesitive
        {
            get
            {
                return this.accentSesitive;
            }
            set
            {
                this.accentSesitive = value;
            }
        }
        private bool accentSesitive = true;

        /// <summary>
        /// No lower or upper bound is enforced, so 0 or a negative count is stored as given.
        /// </summary>
        [DisplayName("Počet automatickej kópie úhrady faktúry")]
        [OrderProperty(450)]
        [Category("2. Rozšírené")]
        [Description("Ak je účtovaná úhrada/vrátenie faktúry, automaticky bude vytlačený aj daný počet kópií dokladu.")]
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
        private int autoInvoicePaperCopy = 1;

        /// <summary>
        /// The value is in milliseconds and is stored without range checks.
        /// </summary>
        [DisplayName("Min. čas na ďalší doklad. (ms)")]
        [OrderProperty(455)]
        [Category("2. Rozšírené")]
        [Description("Ak sú doklady hneď za sebou, tak vie zariadenie zblbnúť a hodiť náhodnú chybu. Aký čas v ms má minimálne čakať, než pošle ďalší.")]
        [Browsable(true)]
        public int MinimumPauseNextBill
        {
            get
            {
                return this.minimumPauseNextBill;
            }
            set
            {
                this.minimumPauseNextBill = value;
            }
        }
        private int minimumPauseNextBill = 2000;

        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        public int Handshaking
        {
            get
            {
                return this.handshaking;
            }
            set
            {
                this.handshaking = value;
            }
        }
        private int handshaking = 2;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public bool ExtendedReportMode
        {
            get
            {
                return this.extendedReportMode;
            }
            set
            {
                this.extendedReportMode = value;
            }
        }
        private bool extendedReportMode;
        [DisplayName("Mód predaja")]
        [OrderProperty(700)]
        [Category("1. Základné")]
        [Description("Mód predaja na zariadení")]
        [Browsable(true)]
        public FT5000SaleMode SaleMode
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
        private FT5000SaleMode saleMode = FT5000SaleMode.Fiscal;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public bool DiscountOnEndOfBill
        {
            get
            {
                return this.discountOnEndOfBill;
            }
            set
            {
                this.discountOnEndOfBill = value;
            }
        }
        private bool discountOnEndOfBill;
        /// <summary>
        /// This property shares OrderProperty 700 with SaleMode but belongs to the other category.
        /// </summary>
        [DisplayName("Tlačiť kód položky")]
        [OrderProperty(700)]
        [Category("2. Rozšírené")]
        [Description("")]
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
        private bool printCodeGoods;

        /// <summary>
        /// This property defaults to true while PrintCodeGoods defaults to false.
        /// </summary>
        [DisplayName("Tlačiť kód samostnatne")]
        [OrderProperty(701)]
        [Category("2. Rozšírené")]
        [Description("Tlačiť kód položkz na samostatnom riadku")]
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
        private bool printCodeAlone = true;

        /// <summary>
        /// The decimal settings come in pairs, one value and one Show value, for item price, price
        /// and quantity. Each of them is hidden and not persisted.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsItemPrice
        {
            get
            {
                return this.decimalsItemPrice;
            }
            set
            {
                this.decimalsItemPrice = value;
            }
        }
        private int decimalsItemPrice = 2;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsItemPriceShow
        {
            get
            {
                return this.decimalsItemPriceShow;
            }
            set
            {
                this.decimalsItemPriceShow = value;
            }
        }
        private int decimalsItemPriceShow = 2;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsPrice
        {
            get
            {
                return this.decimalsPrice;
            }
            set
            {
                this.decimalsPrice = value;
            }
        }
        private int decimalsPrice = 2;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsPriceShow
        {
            get
            {
                return this.decimalsPriceShow;
            }
            set
            {
                this.decimalsPriceShow = value;
            }
        }
        private int decimalsPriceShow = 2;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsQuantity
        {
            get
            {
                return this.decimalsQuantity;
            }
            set
            {
                this.decimalsQuantity = value;
            }
        }
        private int decimalsQuantity = 3;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsQuantityShow
        {
            get
            {
                return this.decimalsQuantityShow;
            }
            set
            {
                this.decimalsQuantityShow = value;
            }
        }
        private int decimalsQuantityShow = 3;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public bool ShowCurrencySymbolOnItem
        {
            get
            {
                return this.showCurrencySymbolOnItem;
            }
            set
            {
                this.showCurrencySymbolOnItem = value;

            }
        }
        private bool showCurrencySymbolOnItem;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public int DecimalsPaymentShow
        {
            get
            {
                return this.decimalsPaymentShow;
            }
            set
            {
                this.decimalsPaymentShow = value;
            }
        }
        private int decimalsPaymentShow = 2;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public bool PrintQuantityUnitOnBill
        {
            get
            {
                return this.printQuantityUnitOnBill;
            }
            set
            {
                this.printQuantityUnitOnBill = value;
            }
        }
        private bool printQuantityUnitOnBill;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public PrintMode PrintMode
        {
            get
            {
                return this.printMode;
            }
            set
            {
                this.printMode = value;
            }
        }
        /// <summary>
        /// The default is single-line item printing.
        /// </summary>
        private PrintMode printMode = PrintMode.OneLine;
        /// <summary>
        /// The drawer is wired through the printer by default, and this setting is shown and
        /// persisted.
        /// </summary>
        [DisplayName("Zapojenie pokladničnej zásuvky")]
        [OrderProperty(680)]
        [Category("2. Rozšírené")]
        [Description("Zapojenie pokladničnej zásuvky")]
        [Browsable(true)]
        public CashDrawerConnection CashDrawerConnection
        {
            get
            {
                return this.cashDrawerConnection;
            }
            set
            {
                this.cashDrawerConnection = value;
            }
        }
        private CashDrawerConnection cashDrawerConnection = CashDrawerConnection.Printer;

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public bool PrintUnitText
        {
            get
            {
                return this.printUnitText;
            }
            set
            {
                this.printUnitText = value;
            }
        }
        private bool printUnitText = true;

        [XmlIgnore]
        [JsonIgnore]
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
        private bool sendDiscountItem = true;

        [XmlIgnore]
        [JsonIgnore]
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
        private bool sendDiscountItemAsText = false;

        /// <summary>
        /// This auto-property has no backing field of its own and starts as false.
        /// </summary>
        [XmlIgnore]
		[JsonIgnore]
		[Browsable(false)]
		public bool HideDPHTitleOnDiscount
		{
			get;
			set;
		} = false;

        /// <summary>
        /// Browsable(false) hides this option from the editor. It has no JsonIgnore, so it is still
        /// written and read by Serialize and Deserialize. The same applies to
        /// ControlFreeJournalTolerance and PrintTextDelay.
        /// </summary>
        [DisplayName("Kontrolovať voľné miesto žurnálu")]
        [OrderProperty(530)]
        [Category("2. Rozšírené")]
        [Description("")]
        [Browsable(false)]
        public bool ControlFreeJournal
        {
            get
            {
                return this.controlFreeJournal;
            }
            set
            {
                this.controlFreeJournal = value;
            }
        }
        private bool controlFreeJournal;

        [DisplayName(" └Min. počet zostavajucih dokladov")]
        [OrderProperty(540)]
        [Category("2. Rozšírené")]
        [Description("")]
        [Browsable(false)]
        public int ControlFreeJournalTolerance
        {
            get
            {
                return this.controlFreeJournalTolerance;
            }
            set
            {
                this.controlFreeJournalTolerance = value;
            }
        }
        private int controlFreeJournalTolerance = 5000;

        /// <summary>
        /// Both the header and the footer default to empty strings rather than null.
        /// </summary>
        [DisplayName("Hlavička nefiskálneho odokaldu")]
        [OrderProperty(460)]
        [Category("2. Rozšírené")]
        [Description("Hlavička nefiskálneho dokladu, ktorá sa celá vytlačí na začiatku každého nefiskálneho dokladu.")]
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
        private string nonFiscalDocumentBanner = "";

        [DisplayName("Päta nefiskálneho odokaldu")]
        [OrderProperty(470)]
        [Category("2. Rozšírené")]
        [Description("Päta nefiskálneho dokladu, ktorá sa celá vytlačí na konci každého nefiskálneho dokladu.")]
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
        private string nonFiscalDocumentFoot = "";

        /// <summary>
        /// This property and PaymentPartialNo are nullable. They default to null, which Serialize
        /// writes out as a JSON null.
        /// </summary>
        [DisplayName("Číslo platidla výdavku")]
        [OrderProperty(530)]
        [Category("2. Rozšírené")]
        [Description("")]
        [Browsable(true)]
        public int? PaymentCashBackNo
        {
            get; set;
        } = null;

        [DisplayName("Číslo platidla splatok")]
        [OrderProperty(530)]
        [Category("2. Rozšírené")]
        [Description("")]
        [Browsable(true)]
        public int? PaymentPartialNo
        {
            get; set;
        } = null;

        /// <summary>
        /// The PrinterConfig getter reads this value only when it first creates its config. A later
        /// change here does not reach an already built PrinterConfig.
        /// </summary>
        [DisplayName("Počet znakov na riadok")]
        [OrderProperty(300)]
        [Category("1. Základné")]
        [Description("Počet znakov pre danú tlačiareň na riadok. Abz sa vedeli formátovať doplnkové texty")]
        [Browsable(true)]
        public int PrinterLineLenght
        {
            get
            {
                return this.printerLineLenght;
            }
            set
            {
                this.printerLineLenght = value;
            }
        }
        private int printerLineLenght = 48;
        /// <summary>
        /// No bounds are enforced on the timeout.
        /// </summary>
        [LocalizedDisplayName("FPro_TimeWaitAnsw")]
		[OrderProperty(560)]
		[Category("1. Základné")]
		[LocalizedDescription("FPro_TimeWaitAnswDesc")]
		[Browsable(true)]
		public int ReadTimeout
		{
			get
			{
				return this.readTimeout;
			}
			set
			{
				this.readTimeout = value;
			}
		}
        private int readTimeout = 5000;

        [XmlIgnore]
		[JsonIgnore]
		[Browsable(false)]
		public CashPrinterConfig PrinterConfig
		{
			get
			{
				// The printer config is created lazily on the first read, so the getter never
				// returns null unless null was assigned through the setter.
				bool flag = this.printerConfig == null;
				if (flag)
				{
					// The line lengths are copied from PrinterLineLenght at creation time. For
					// example, setting PrinterLineLenght to 42 before the first read gives 42 for
					// both fonts. Setting it after the first read leaves both at the value
					// captured then, 48 by default.
					this.printerConfig = new CashPrinterConfig
					{
						AdvancedSettings = true,
						CommType = CashPrinterCommType.RS232,
						CashPrinterType = (CashPrinterType)999999,
						DrawerConnectorType = DrawerConnectorType.Pin45,
						// the module's code page; 0 would take the OS default (UTF-8 on Mono)
						TextConvertCodePage = 1250,
						FontBLineLength = this.PrinterLineLenght,
                        FontALineLength = this.PrinterLineLenght
                    };
				}
				return this.printerConfig;
			}
			set
			{
				this.printerConfig = value;
			}
		}

		[XmlIgnore]
		[JsonIgnore]
		[Browsable(false)]
		public bool PrintNotValidPaper
		{
			get
			{
				return this.printNotValidPaper;
			}
			set
			{
				this.printNotValidPaper = value;
			}
		}
        /// <summary>
        /// The field is held without persistence, so a deserialized instance builds a fresh printer
        /// config on its first read.
        /// </summary>
        private CashPrinterConfig printerConfig;
        private bool printNotValidPaper;

        /// <summary>
        /// This property has no Category attribute and is hidden from the editor, but it is still
        /// persisted. The default 0 means no wait.
        /// </summary>
        [DisplayName("Čakať X ms po formatovanem texte")]
        [OrderProperty(470)]
        [Description("Niekedy je potrebné na zariadenie čakať ak sa tlačia formatovane doplnkove texty s položkami. Odporučaná hodnota 500")]
        [Browsable(false)]
        public int PrintTextDelay
        {
            get
            {
                return this.printTextDelay;
            }
            set
            {
                this.printTextDelay = value;
            }
        }
        private int printTextDelay = 0;

		/// <summary>
		/// MemberwiseClone makes a shallow copy. The clone shares the same PrinterConfig, the same
		/// DynamicAttributeManager and the same AfterRefresh subscribers as the original.
		/// </summary>
		public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// This event is raised only by Refresh, after the visibility of the connection fields has
        /// been updated.
        /// </summary>
        public event AfterRefreshHandler AfterRefresh;
		[XmlIgnore]
		[JsonIgnore]
		[Browsable(false)]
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
        /// Each new instance gets its own manager. Because the property is JsonIgnore, a
        /// deserialized object also starts with a fresh one.
        /// </summary>
        private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

        /// <summary>
        /// The method recomputes which connection fields the editor shows from the current
        /// CommType. It should run again whenever CommType changes.
        /// </summary>
        public void Refresh()
		{
			// With TCPIP, IpAddress and TcpPort become browsable. Any other connection type hides
			// them.
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "IpAddress", this.CommType == FT5000ConnType.TCPIP);
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TcpPort", this.CommType == FT5000ConnType.TCPIP);
			// With USB, Port and Speed become browsable. Any value that is neither TCPIP nor USB
			// hides all four fields.
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Port", this.CommType == FT5000ConnType.USB);
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Speed", this.CommType == FT5000ConnType.USB);
			// The null check avoids invoking the event when nobody has subscribed.
			bool flag = this.AfterRefresh != null;
			if (flag)
			{
				this.AfterRefresh(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The method acts as a whitelist of operations the FT5000 supports. Each case listed below
		/// returns true.
		/// </summary>
		public bool IsPossible(Operation operation)
		{
			Operation operation2 = operation;
			switch (operation2)
			{
				case Operation.SaleBill:
				case Operation.ReadLastBillNo:
				case Operation.ReadLastBillDate:
				case Operation.GetTestModeState:
				case Operation.PrintFreeText:
				case Operation.PortOpen:
				case Operation.DayReport:
				case Operation.XReport:
				case Operation.MonthReport:
				case Operation.CopyDayReport:
				case Operation.CopyMonthReport:
				case Operation.CopyLastBill:
				case Operation.CopyDocument:
				case Operation.SetTime:
				case Operation.OpenCashDrawer:
				case Operation.CashIn:
				case Operation.CashOut:
				case Operation.DisplayShowText:
				case Operation.DisplayClear:
				case Operation.DisplayRunDemo:
				case Operation.DisplayData:
				case Operation.PrintIntervalReport:
				case Operation.EKasa:
				case Operation.EKasaSend:
				case Operation.EKasaSendX:
				case Operation.EKasaUnprocessedRequests:
					return true;
			}
			// Every operation not listed above, including any added to the enum later, is reported
			// as not possible.
			return false;
		}

        /// <summary>
        /// The result is the version of the process's entry assembly, not of this device library
        /// and not the Version property.
        /// </summary>
        public string GetVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Only public properties without JsonIgnore are written.
        /// </summary>
        public string Serialize()
        {
            try
            {
                return JsonConvert.SerializeObject(this);
            }
            catch
            {

            }
            // Any serialization exception is swallowed, and null is returned instead.
            return null;
        }
        public object Deserialize(string data)
        {
            // A null or empty string yields null rather than a default configuration.
            if (string.IsNullOrEmpty(data))
                return null;

            try
            {
                // Properties absent from the JSON, including every JsonIgnore one, keep the
                // defaults from the field initializers.
                return JsonConvert.DeserializeObject<ConfigFT5000>(data);

            }
            catch
            {

            }
            // Malformed JSON or a type mismatch ends here with null, and the exception is
            // discarded.
            return null;
        }
        private bool setConfigDefaults;
        public void SetConfigurationMode()
        {
            this.setConfigDefaults = true;
        }
	}

}
