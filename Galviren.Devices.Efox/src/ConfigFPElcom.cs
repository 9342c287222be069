/*
 * Holds the settings of a fiscal printer device and controls how they appear in a property grid.
 * Each property carries attributes for display name, category, order, description and visibility.
 * Refresh reads the current values, such as connection type, printer mechanism, the eKasa flag and
 * the discount options, and from them sets which properties the DynamicAttributeManager shows; it
 * then raises AfterRefresh. Setters handle bad input in three ways: some ignore out-of-range
 * values, some clamp them, and some reset them to zero. LoadPaymentsState reads the
 * payment-registration state from an EfoxDriver into display-only text. IsPossible reports which
 * device operations this configuration allows.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Xml.Serialization;
using Galviren.UI;
using Tools.ComponentModel.Design;


namespace Galviren.Devices.Efox
{
	/// <summary>
	/// Only Version, CommType, Speed, LinkedNo, IpAddress, TcpPort, PortAuto and Port assign
	/// through the inherited Set; every other setter writes its field directly, so whatever Set
	/// adds happens only for those eight properties.
	/// </summary>
	public class ConfigFPElcom : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
	{	
        /// <summary>
        /// Every Category attribute below uses one of these constants, so editing a constant moves
        /// all of its properties together in the grid.
        /// </summary>
        public const string CategoryDiscount = "2. Zľavy";
        public const string CategoryBasic = "1. Základné";
        public const string CategoryJournal = "3. Elektronický žurnál";
        public const string CategoryPrint = "4. Účtenka a tlač";
        public const string CategoryExt = "5. Rozšírené";
        public const string CategoryBarCode = "6. Čiarový kód";

        /// <summary>
        /// Hidden from the grid but still serialized, because it has no ignore attributes.
        /// </summary>
        private string version = "1.2.0.0";

        [Browsable(false)]
        public string Version
        {
            get { return this.version; }
            set { this.Set(ref version, value, "Version"); }
        }

//#
//# Typ fiskálneho modulu
//#
		private ElfpConnType commType = ElfpConnType.USB;
		/// <summary>
		/// This value decides in Refresh which connection fields are visible: RS232 shows Speed,
		/// LinkedNo and Port; TCPIP shows IpAddress and TcpPort; USB shows PortAuto; AndroidUSB
		/// shows the USB driver fields. The setter does not call Refresh itself.
		/// </summary>
		[DisplayName("Spôsob zapojenia"), OrderProperty(105), Category(CategoryBasic), Description("Spôsob zapojenia zariadenia."), Browsable(true)]
		public ElfpConnType CommType
		{
			get { return this.commType; }
			set { this.Set(ref this.commType, value, "CommType"); }
		}
        private int speed = 115200;
		/// <summary>
		/// ListProperty lists the baud rates offered; the setter itself accepts any int.
		/// </summary>
		[DisplayName(" └Rýchlosť komunikácie"), OrderProperty(130), Category(CategoryBasic), Browsable(true), Description("Komunikačná rýchlosť"), ListProperty(9600, 19200, 38400, 57600, 115200)]
		public int Speed
		{
			get { return this.speed; }
			set { this.Set(ref this.speed, value, "Speed"); }
		}
        private int linkedNo = 2;
		[DisplayName(" └Číslo zariadenia"), OrderProperty(133), Category(CategoryBasic), Description("Číslo zariadenia na linkovej vrstve."), Browsable(true)]
		public int LinkedNo
		{
			get { return this.linkedNo; }
			set
			{
				// Values outside 2..255 are dropped silently and the previous value stays, so
				// assigning 1 leaves the default 2 in place.
				if (value < 2 || value > 255)
					return;
				this.Set(ref this.linkedNo, value, "LinkedNo");
			}
		}
		private string ipAddress;
		[DisplayName(" └IP Adresa"), OrderProperty(150), Category(CategoryBasic), Description("IP adresa zariadenia"), Browsable(true)]
		public string IpAddress
		{
			get { return this.ipAddress; }
			set { this.Set(ref this.ipAddress, value, "IpAddress"); }
		}
		private int tcpPort = 49999;
		[DisplayName(" └TCP Port"), OrderProperty(151), Category(CategoryBasic), Description("TCP port zariadenia na ktorom počúva"), Browsable(true)]
		public int TcpPort
		{
			get { return this.tcpPort; }
			set
			{
				// Only 1..65535 is accepted; 0 or 70000 leaves the current port unchanged without
				// any error.
				if (value < 1 || value > 65535)
					return;
				this.Set(ref this.tcpPort, value, "TcpPort");
			}
		}

		/// <summary>
		/// When this is true and CommType is USB, Refresh hides Port.
		/// </summary>
		private bool portAuto;
		[DisplayName(" └Číslo portu - automaticky (len USB)"), OrderProperty(109), Category(CategoryBasic), Description("Aplikácia nájde automaticky, na ktorom porte je EFox pripojený. Táto automatika funguje len pre EFox, ktorý je zapojený cez USB. Ak zákazník používa len jeden EFox cez USB, je vhodné nechať aplikáciu samu, nech si hľadá EFox automaticky, aby sa vyhlo problémom pri zmene portu, ktorá môže nastať samovoľne vzhľadom na operačný systém."), Browsable(true)]
		public bool PortAuto
		{
			get { return this.portAuto; }
			set { this.Set(ref this.portAuto, value, "PortAuto"); }
		}
		private int port = 1;
		[DisplayName(" └Číslo portu"), OrderProperty(110), Category(CategoryBasic), Description("Číslo komunikačného portu."), Browsable(true)]
		public int Port
		{
			get { return this.port; }
			set
			{
				// Values outside 1..255 are ignored and the previous value is kept.
				if (value < 1 || value > 255)
					return;
				this.Set(ref this.port, value, "Port");
			}
		}

        /// <summary>
        /// Computed from EKasa on every read and never stored; ReadOnly keeps the grid from editing
        /// it.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        [ReadOnly(true)]
        [Browsable(true)]
        [DisplayName(" └eKasa režim")]
        [OrderProperty(306)]
        [Category(CategoryBasic)]
        [Description("Či je eKasa zariadenie, vyčíta si zo zariadenia")]
        public string EKasaDescription
        {
            get
            {
                // This goes through the EKasa getter, so a flag that was never set reads as the
                // "no" text.
                if (!this.EKasa)
                    return "Nie";
                else
                    return "Áno";
            }
        }

        /// <summary>
        /// The backing field is nullable, but the public property only exposes a plain bool. The
        /// JSON and XML name is fixed to EkasaProtocol, so renaming the property does not change
        /// the stored key.
        /// </summary>
        private bool? eKasa;
        [Browsable(false)]
        [DisplayName("eKasa protokol")]
        [JsonProperty("EkasaProtocol")]
        [XmlElement("EkasaProtocol")]
        [OrderProperty(307)]
        [Category(CategoryBasic)]
        [Description("Či je eKasa zariadenie, vyčíta si zo zariadenia")]
        public bool EKasa
        {
            // A null field (never assigned, or missing from the stored settings) reads as false.
            get { return this.eKasa.HasValue ? this.eKasa.GetValueOrDefault() : false; }
            // Assigning always makes the field non-null, because a bool value is stored into the
            // bool? field.
            set { this.eKasa = value; }
        }

        /// <summary>
        /// Refresh shows this field and the other USB fields only when CommType is AndroidUSB.
        /// Their labels come from localization keys rather than literal text.
        /// </summary>
        private UsbDriverType usbDriverType;
        [LocalizedDisplayName("CashPrinter_UsbDriverType")]
        [OrderProperty(260)]
        [Category(CategoryBasic)]
        [LocalizedDescription("CashPrinter_UsbDriverTypeDesc")]
        [Browsable(true)]
        public UsbDriverType UsbDriverType
        {
            get { return this.usbDriverType; }
            set { this.usbDriverType = value; }
        }

        /// <summary>
        /// USB vendor and product ids have fixed integer defaults; the setters store any int
        /// without a range check.
        /// </summary>
        private int usbVID = 7458;
        [LocalizedDisplayName("CashPrinter_UsbVID")]
        [OrderProperty(261)]
        [Category(CategoryBasic)]
        [LocalizedDescription("CashPrinter_UsbVIDDesc")]
        [Browsable(true)]
        public int UsbVID
        {
            get { return this.usbVID; }
            set { this.usbVID = value; }
        }
        private int usbPID = 8224;
        [LocalizedDisplayName("CashPrinter_UsbPID")]
        [OrderProperty(262)]
        [Category(CategoryBasic)]
        [LocalizedDescription("CashPrinter_UsbPIDDesc")]
        [Browsable(true)]
        public int UsbPID
        {
            get { return this.usbPID; }
            set { this.usbPID = value; }
        }

        private int usbPort = 0;
        [LocalizedDisplayName("CashPrinter_UsbPort")]
        [OrderProperty(263)]
        [Category(CategoryBasic)]
        [LocalizedDescription("CashPrinter_UsbPortDesc")]
        [Browsable(true)]
        public int UsbPort
        {
            get { return this.usbPort; }
            set { this.usbPort = value; }
        }
        
        /// <summary>
        /// When false, Refresh hides UsbSN even if CommType is AndroidUSB.
        /// </summary>
        [LocalizedDisplayName("CashPrinter_UsbSNValid")]
        [OrderProperty(264)]
        [Category(CategoryBasic)]
        [LocalizedDescription("CashPrinter_UsbSNValidDesc")]
        [Browsable(true)]
        public bool UsbSNValid { get; set; }

        private string usbSN;
        [LocalizedDisplayName("CashPrinter_UsbSN")]
        [OrderProperty(265)]
        [Category(CategoryBasic)]
        [LocalizedDescription("CashPrinter_UsbSNDesc")]
        [Browsable(true)]
        public string UsbSN
        {
            get { return this.usbSN; }
            set { this.usbSN = value; }
        }

		/// <summary>
		/// Defaults to Fiscal. It is stored and read as given, with no validation.
		/// </summary>
		private SaleMode saleMode = SaleMode.Fiscal;
		[DisplayName("Mód predaja"), OrderProperty(305), Category(CategoryBasic), Description("Mód predaja definuje ako sa budú účtovať účtenky. Fislákny mód je normálny predaj. V tréningovom móde sa tlačia testovacie účtenky, ktoré treba uchovávať pre daňový úrad. Nefiskálny mód (textový) je mód, v ktorom sa tlačí len text a účtenky nie je potebné uchovávať."), Browsable(true)]
		public SaleMode SaleMode
		{
			get { return this.saleMode; }
			set { this.saleMode = value; }
		}


		/// <summary>
		/// Starts as a placeholder prompt until LoadPaymentsState replaces it. It is excluded from
		/// XML and JSON, so every newly loaded instance shows the placeholder again.
		/// </summary>
		private string paymentsMode = "Spravte test komunikácie pre načítanie...";
		[DisplayName("Evidencia platidiel"), OrderProperty(308), Category(CategoryBasic), Description("Nastavenie platidiel.")]
		[XmlIgnore, JsonIgnore]
		[ReadOnly(true)]
		public string PaymentsMode
		{
			get { return this.paymentsMode; }
			set { this.paymentsMode = value; }
		}

		/// <summary>
		/// Refresh copies this text into the grid description of PaymentsMode, so a change becomes
		/// visible only after the next Refresh.
		/// </summary>
		private string paymentsModeDescription = "Nastavenie evidencie platidiel. Aby sa nastavenie zobrazilo, stlačte test komunikácie alebo kliknite na konfiguráciu nastavenia.";
		[Browsable(false)]
		[XmlIgnore, JsonIgnore]
		public string PaymentsModeDescription
		{
			get { return this.paymentsModeDescription; }
			set { this.paymentsModeDescription = value; }
		}

		/// <summary>
		/// An empty string by default. SerialNumberCheck is a separate flag, and nothing in this
		/// class compares the two.
		/// </summary>
		private string serialNumber = "";
		[DisplayName("Identifikačné číslo"), OrderProperty(309), Category(CategoryBasic), Description("Identifikačné číslo zariadenia (sériové číslo), ktoré sa použije pre jednoznačnú identifikáciu zariadenia."), Browsable(true)]
		public string SerialNumber
		{
			get { return this.serialNumber; }
			set { this.serialNumber = value; }
		}

		private bool serialNumberCheck;
		[DisplayName(" └kontrola pri komunikácii"), OrderProperty(310), Category(CategoryBasic), Description("Kontrola identifikačného čísla zariadenia (sériové číslo)."), Browsable(true)]
		public bool SerialNumberCheck
		{
			get { return this.serialNumberCheck; }
			set { this.serialNumberCheck = value; }
		}

		/// <summary>
		/// Read-only in the grid: with no setter, the grid cannot edit it.
		/// </summary>
		private string protocolVersion = "";
		[DisplayName("Verzia protokolu (firmware)"), OrderProperty(311), Category(CategoryBasic), Description("Verzia komunikačného protokolu (verzia firmware) zariadena. Verzia sa prečíta po úspešnom teste komunikácie."), Browsable(true)]
        [XmlIgnore, JsonIgnore]
        [ReadOnly(true)]
		public string ProtocolVersion
		{
			get { return this.protocolVersion; }
		}
        /// <summary>
        /// Hidden writable twin of ProtocolVersion sharing the same field, so code can store the
        /// value the device reports. Neither one is persisted.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        [Browsable(false)]
        public string ProtocolVersion_
        {
            get { return this.protocolVersion; }
            set { this.protocolVersion = value; }
        }


//#
//# Zľavy
//#
		private bool sendDiscountItem = true;
		/// <summary>
		/// When true and EKasa is false, Refresh shows the three discount sub-options; with eKasa
		/// on, they stay hidden whatever this value is.
		/// </summary>
		[DisplayName("Posielať zľavu"), OrderProperty(200), Category(CategoryDiscount), Description("Zľava sa bude na zariadenie posielaľ ako položka. Ak túto možnosť nezvolíte, potom sa bude posielať k položkám už zľavnená cena."), Browsable(true)]
		public bool SendDiscountItem
		{
			get { return this.sendDiscountItem; }
			set { this.sendDiscountItem = value; }
		}

		private bool discountShowPercentage;
		/// <summary>
		/// Visible only when SendDiscountItem is true and EKasa is false.
		/// </summary>
		[DisplayName(" └Zobraziť aj percentuálnu zľavu"), OrderProperty(210), Category(CategoryDiscount), Description("Na účtenke bude zľava vyčíslená nie len hodnotou, ale bude tam aj percentuálna zľava. Nevýhodou je, že percentuálna informácia je oveľa výrečnejšia a vo väčšine prípadov býva malá."), Browsable(true)]
		public bool DiscountShowPercentage
		{
			get { return this.discountShowPercentage; }
			set { this.discountShowPercentage = value; }
		}

		private bool discountPrintAtEnd;
		[DisplayName(" └Sumárne na konci dokladu"), OrderProperty(205), Category(CategoryDiscount), Description("Zľava sa nebude vypisovať ku každej položke zvlášť, ale bude sa sumárne vypisovať na konci dokladu."), Browsable(true)]
		public bool DiscountPrintAtEnd
		{
			get { return this.discountPrintAtEnd; }
			set { this.discountPrintAtEnd = value; }
		}

		private bool sendDiscountItemAsText;
		/// <summary>
		/// Turning this on, together with SendDiscountItem and not eKasa, is the only case in which
		/// Refresh shows DiscountText.
		/// </summary>
		[DisplayName(" └Zľava ako informačný text"), OrderProperty(220), Category(CategoryDiscount), Description("Cena k tovaru bude zobrazená už zľavnená a pod túto cenu sa zobrazí informačne hodnota aplikovanej zľavy. Výhoda je, že na uzávierke sa nevyčísľuje hodnota zľavy. Nevýhou je menšia prehľadnosť účtenky."), Browsable(true)]
		public bool SendDiscountItemAsText
		{
			get { return this.sendDiscountItemAsText; }
			set { this.sendDiscountItemAsText = value; }
		}

		private string discountText = "Aplikovaná zľava";
		/// <summary>
		/// Defaults to a fixed label. It is visible only under the three conditions checked in
		/// Refresh.
		/// </summary>
		[DisplayName("  └Informačný text"), OrderProperty(230), Category(CategoryDiscount), Description("Inforačný text zľavy. Obyčajne býva \"Aplikovaná zľava\"."), Browsable(true)]
		public string DiscountText
		{
			get { return this.discountText; }
			set { this.discountText = value; }
		}

//#
//# Rozšírené nastavenia
//#
		private bool demoTextTime = true;
		/// <summary>
		/// When true, Refresh hides both custom demo text lines, because the display shows date and
		/// time instead.
		/// </summary>
		[DisplayName("Display demo je čas"), OrderProperty(400), Category(CategoryExt), Description("Demo text na displeji je dátum a čas. Ak nie, budete môcť nastaviť vlastný text."), Browsable(true)]
		public bool DemoTextTime
		{
			get { return this.demoTextTime; }
			set { this.demoTextTime = value; }
		}

		/// <summary>
		/// The leading spaces are part of the default text; the setter stores any string, with no
		/// trimming and no length check against DisplayLineLength.
		/// </summary>
		private string displayDemoTextLine1 = "   VÍTAME VÁS";
		[DisplayName(" └Display demo text 1.riadok"), OrderProperty(405), Category(CategoryExt), Description("Text v prvom riadku na zobrazovacom zariadení, keď sa zobrazuje demo text."), Browsable(true)]
		public string DisplayDemoTextLine1
		{
			get { return this.displayDemoTextLine1; }
			set { this.displayDemoTextLine1 = value; }
		}
		private string displayDemoTextLine2 = " PRÍJEMNÝ NÁKUP";
		[DisplayName(" └Display demo text 2.riadok"), OrderProperty(410), Category(CategoryExt), Description("Text v druhom riadku na zobrazovacom zariadení, keď sa zobrazuje demo text."), Browsable(true)]
		public string DisplayDemoTextLine2
		{
			get { return this.displayDemoTextLine2; }
			set { this.displayDemoTextLine2 = value; }
		}

		private int displayLineLength = 16;
		[DisplayName("Počet znakov displeja"), OrderProperty(411), Category(CategoryExt), Description("Počet znakov displeja v jednom riadku."), Browsable(true)]
		public int DisplayLineLength
		{
			get { return this.displayLineLength; }
			set
			{
				// Values outside 10..40 are ignored, so assigning 8 leaves the current length, by
				// default 16.
				if (value < 10 || value > 40)
					return;
				this.displayLineLength = value;
			}
		}
		string externDisplayCodes = "";
		/// <summary>
		/// Per its description, several codes may be entered separated by commas. The string is
		/// stored unparsed here.
		/// </summary>
		[DisplayName("Kód externého displeja"), OrderProperty(412), Category(CategoryExt), Description("Kód externého displeja. Môžete zadať viac displejov a oddeliť ich čiarkou."), Browsable(true)]
		public string ExternDisplayCodes
		{
			get { return this.externDisplayCodes; }
			set { this.externDisplayCodes = value; }
		}
        /// <summary>
        /// Hidden from the grid but persisted, because it has no ignore attributes.
        /// </summary>
        bool printDashLineAtTop = true;
        [Browsable(false)]
        public bool PrintDashLineAtTop
        {
            get { return this.printDashLineAtTop; }
            set { this.printDashLineAtTop = value; }
        }
//#
//# Formát dokladu
//#
		int formatProfileNo = 3;
        [Browsable(false)]
        public int FormatProfileNo
        {
            get { return this.formatProfileNo; }
            set { this.formatProfileNo = value; }
        }

		/// <summary>
		/// XmlIgnore/JsonIgnore keep this view out of storage, so FormatProfileNo alone carries the
		/// value across saves.
		/// </summary>
		[DisplayName("Formátovanie položiek"), OrderProperty(405), Category(CategoryPrint), Description("Spôsob formátovania položiek."), Browsable(true)]
        [XmlIgnore, JsonIgnore]
		public EfoxDriver.FPFormatProfile FormatProfile
		{
			// A plain cast, so any stored int passes through even if no enum member matches; the
			// default 3 reads as the enum value 3.
			get { return (EfoxDriver.FPFormatProfile)this.FormatProfileNo; }
			set { this.FormatProfileNo = (int)value; }
		}

		/// <summary>
		/// Starts as a new instance. The hidden setter stores whatever it is given.
		/// </summary>
		private BillItemFormats billItemFormats = new BillItemFormats();
		[DisplayName("Formátovanie dokladu"), OrderProperty(405), Category(CategoryPrint), Description("Definícia formátovania dokladu."), Browsable(false)]
		public BillItemFormats BillItemFormats
		{
			get { return this.billItemFormats; }
			set { this.billItemFormats = value; }
		}

		private int headerBitmapId;
		[DisplayName("Horné grafické logo"), OrderProperty(413), Category(CategoryPrint), Description("Poradové číslo horného grafického loga. Ak sa nemá tlačiť žiadne, potom nastavte 0. Maximálna výška je 512px, šírka je daná typom tlačiarne a pohybuje sa v rozmedzí 256px až 512px."), Browsable(true)]
		public int HeaderBitmapId
		{
			get { return this.headerBitmapId; }
			set
			{
				// Unlike most setters here, an out-of-range value resets the id to 0 instead of
				// keeping the old one: 9 becomes 0 and -1 becomes 0, while 0..8 is stored as
				// given.
				if (value < 0 || value > 8)
				{
					this.headerBitmapId = 0;
					return;
				}

				this.headerBitmapId = value;
			}
		}
		private int trailerBitmapId;
		[DisplayName("Dolné grafické logo"), OrderProperty(418), Category(CategoryPrint), Description("Poradové číslo dolného grafického loga. Ak sa nemá tlačiť žiadne, potom nastavte 0. Maximálna výška je 512px, šírka je daná typom tlačiarne a pohybuje sa v rozmedzí 256px až 512px."), Browsable(true)]
		public int TrailerBitmapId
		{
			get { return this.trailerBitmapId; }
			set
			{
				// Same rule as HeaderBitmapId: anything outside 0..8 becomes 0.
				if (value < 0 || value > 8)
				{
					this.trailerBitmapId = 0;
					return;
				}

				this.trailerBitmapId = value;
			}
		}
		private bool printCodeGoods;
		[DisplayName("Tlačiť kód tovaru"), OrderProperty(420), Category(CategoryPrint), Description("Na účtenku tlačiť kód tovaru."), Browsable(true)]
		public bool PrintCodeGoods
		{
			get { return this.printCodeGoods; }
			set { this.printCodeGoods = value; }
		}
		private bool printCodeAlone;
		/// <summary>
		/// Refresh shows this only while PrintCodeGoods is true.
		/// </summary>
		[DisplayName(" └Tlačiť kód na samostatný riadok"), OrderProperty(421), Category(CategoryPrint), Description("Kód tovaru netlačiť za názov položky, ale tlačiť ho pred názov položky na samostatný riadok."), Browsable(true)]
		public bool PrintCodeAlone
		{
			get { return this.printCodeAlone; }
			set { this.printCodeAlone = value; }
		}

		private bool checkDateTime = true;
		/// <summary>
		/// Refresh shows CheckDateTimeTolerance and TimeAutoCorrection only while this is true.
		/// </summary>
		[DisplayName("Kontrolovať čas"), OrderProperty(430), Category(CategoryExt), Description("Definuje, či sa pred predajom bude kontrolovať, či má zariadenie správne nastavený čas."), Browsable(true)]
		public bool CheckDateTime
		{
			get { return this.checkDateTime; }
			set { this.checkDateTime = value; }
		}

		private int checkDateTimeTolerance = 90;
		[DisplayName(" └Tolerancia (min)"), OrderProperty(440), Category(CategoryExt), Description("Tolerancia odchýlky od aktuálneho času. Odporúčame 90minút. Ak dáte menej ako 60minút, zákazník nebude môcť predávať po časovom prechode dokiaľ zariadenie nanastavý."), Browsable(true)]
		public int CheckDateTimeTolerance
		{
			get { return this.checkDateTimeTolerance; }
			set
			{
				// Values outside 0..300 minutes are ignored. 0 is allowed.
				if (value < 0 || value > 300)
					return;
				this.checkDateTimeTolerance = value;
			}
		}

		private bool timeAutoCorrection = true;
		/// <summary>
		/// The label and description mention 5 and 90 minutes, which match the defaults of
		/// TimeAutoCorrectionMin and TimeAutoCorrectionMax below; those two fields are hidden from
		/// the grid.
		/// </summary>
		[DisplayName(" └Automatická korekcia (od 5 do 90 minút)"), OrderProperty(445), Category(CategoryExt), Description("Automaticka korekcia času, ak sa zariadenie od počítača odchyľuje o viac ako 5 minút a menej ako 90 minút."), Browsable(true)]
		public bool TimeAutoCorrection
		{
			get { return this.timeAutoCorrection; }
			set { this.timeAutoCorrection = value; }
		}

		private int timeAutoCorrectionMin = 5;
		/// <summary>
		/// Hidden and unvalidated. Nothing here keeps Min at or below Max, or either of them within
		/// the tolerance.
		/// </summary>
		[DisplayName("  └Dolná hranica (min)"), OrderProperty(446), Category(CategoryExt), Description(""), Browsable(false)]
		public int TimeAutoCorrectionMin
		{
			get { return this.timeAutoCorrectionMin; }
			set { this.timeAutoCorrectionMin = value; }
		}

		private int timeAutoCorrectionMax = 90;
		[DisplayName("  └Horná hranica (min)"), OrderProperty(447), Category(CategoryExt), Description(""), Browsable(false)]
		public int TimeAutoCorrectionMax
		{
			get { return this.timeAutoCorrectionMax; }
			set { this.timeAutoCorrectionMax = value; }
		}

		private bool checkDevice = true;
		/// <summary>
		/// Refresh does not use this flag, so the interval settings below stay visible even when
		/// checking is off.
		/// </summary>
		[DisplayName("Kontrolovať stav zariadenia"), OrderProperty(449), Category(CategoryExt), Description("Či sa priebežne kontroluje zariadenie. Pozor pri každom doklade v daných intervaloch, podľa závažnosti."), Browsable(true)]
		public bool CheckDevice
		{
			get { return this.checkDevice; }
			set { this.checkDevice = value; }
		}

		private int checkDeviceUnsentMessageInterval = 4;
		[DisplayName(" └Neodoslané správy (hod)"), OrderProperty(450), Category(CategoryExt), Description("Kontrola neodoslaných správ na zariadení každých X hodín."), Browsable(true)]
		public int CheckDeviceUnsentMessageInterval
		{
			get { return this.checkDeviceUnsentMessageInterval; }
			set
			{
				// Accepts 1..300 hours; 0 is ignored, which keeps the interval from becoming zero.
				if (value < 1 || value > 300)
					return;
				this.checkDeviceUnsentMessageInterval = value;
			}
		}

		private int checkDeviceMaxUnsentMessageWarrning = 100;
		[DisplayName("  └Upozornenie pri (počet)"), OrderProperty(451), Category(CategoryExt), Description("Užívateľ je upozornený, ak sa prekročí daný počet neodoslaných správ."), Browsable(true)]
		public int CheckDeviceMaxUnsentMessageWarrning
		{
			get { return this.checkDeviceMaxUnsentMessageWarrning; }
			set
			{
				// Accepts 1..500; anything else leaves the previous count.
				if (value < 1 || value > 500)
					return;
				this.checkDeviceMaxUnsentMessageWarrning = value;
			}
		}

		private int checkDeviceFWUpdateInterval = 1;
		[DisplayName(" └FW kontrolovať (dni)"), OrderProperty(452), Category(CategoryExt), Description("Kontrola aktualizácie FW každých X dní. Pozor ak sa aktualizácia nevykoná do 31 dní, zariadenie sa automaticky samé zablokuje."), Browsable(true)]
		public int CheckDeviceFWUpdateInterval
		{
			get { return this.checkDeviceFWUpdateInterval; }
			set
			{
				// Accepts 1..30 days; other values are ignored.
				if (value < 1 || value > 30)
					return;
				this.checkDeviceFWUpdateInterval = value;
			}
		}
        private int deferFWUpdateHour = 8;
        /// <summary>
        /// Shown only when EKasa is true. OrderProperty 15 sorts it far ahead of the other extended
        /// settings, which start at 400.
        /// </summary>
        [DisplayName("Odkladať aktualizáciu FW"), OrderProperty(15), Category(CategoryExt), Description("O koľko hodín má odložiť aktualizáciu FW, užívateľ je len informovaný aby ju vykonal ak bude mať čas. Max. 24 hodín"), Browsable(true)]
        public int DeferFWUpdateHour
        {
            get { return this.deferFWUpdateHour; }
            set 
            {
                // The value is stored first and then clamped instead of rejected: 30 becomes 24, 0
                // or any negative becomes 1, and 8 stays 8.
                this.deferFWUpdateHour = value;
                if (this.deferFWUpdateHour > 24)
                    this.deferFWUpdateHour = 24;
                if (this.deferFWUpdateHour < 1)
                    this.deferFWUpdateHour = 1;
            }
        }

		private int checkDeviceFWUpdateMaxDays = 10;
		[DisplayName("  └Stále upozornenie pri (dni)"), OrderProperty(453), Category(CategoryExt), Description("Užívateľ je upozornený, po každom doklade posledných X dní než sa zariadenie zablokuje."), Browsable(true)]
		public int CheckDeviceFWUpdateMaxDays
		{
			get { return this.checkDeviceFWUpdateMaxDays; }
			set
			{
				// Accepts 5..30 days; smaller or larger values are ignored.
				if (value < 5 || value > 30)
					return;
				this.checkDeviceFWUpdateMaxDays = value;
			}
		}

		private int autoInvoicePaperCopy = 1;
		/// <summary>
		/// Stored without a range check, so 0 or negative values pass through.
		/// </summary>
		[DisplayName("Počet automatickej kópie úhrady faktúry"), OrderProperty(460), Category(CategoryExt), Description("Ak je účtovaná úhrada/vrátenie faktúry, automaticky bude vytlačený aj daný počet kópií dokladu."), Browsable(true)]
		public int AutoInvoicePaperCopy
		{
			get { return this.autoInvoicePaperCopy; }
			set { this.autoInvoicePaperCopy = value; }
		}

		private string nonFiscalDocumentBanner = "";
		[DisplayName("Hlavička nefiskálneho dokladu"), OrderProperty(461), Category(CategoryExt), Description("Hlavička nefiskálneho dokladu, ktorá sa celá vytlačí na začiatku každého nefiskálneho dokladu."), Browsable(true)]
		public string NonFiscalDocumentBanner
		{
			get { return this.nonFiscalDocumentBanner; }
			set { this.nonFiscalDocumentBanner = value; }
		}

		private string nonFiscalDocumentFoot = "";
		[DisplayName("Päta nefiskálneho dokladu"), OrderProperty(470), Category(CategoryExt), Description("Päta nefiskálneho dokladu, ktorá sa celá vytlačí na konci každého nefiskálneho dokladu."), Browsable(true)]
		public string NonFiscalDocumentFoot
		{
			get { return this.nonFiscalDocumentFoot; }
			set { this.nonFiscalDocumentFoot = value; }
		}

		private bool autoExportJournlaToSDMemory = true;
		/// <summary>
		/// Hidden in eKasa mode, which matches IsPossible refusing ExportJournalToExternDevice
		/// there.
		/// </summary>
		[DisplayName("Presúvať žurnál po dennej uzávierke na SD"), OrderProperty(525), Category(CategoryJournal), Description("Automaticky po dennej uzávierke presúvať elektronický žurnál na SD pamäťovú kartu."), Browsable(true)]
		public bool AutoExportJournlaToSDMemory
		{
			get { return this.autoExportJournlaToSDMemory; }
			set { this.autoExportJournlaToSDMemory = value; }
		}

		private bool controlFreeJournal = true;
		/// <summary>
		/// Refresh always shows both journal space settings, whatever the eKasa flag is.
		/// </summary>
		[DisplayName("Kontrolovať voľné miesto žurnálu"), OrderProperty(530), Category(CategoryJournal), Description("Po dennnej uzávierke sa bude kontrolovať zostávajúce voľné miesto v pamäti žurnálu a ak je menej ako nastavená percentuálna hranice, tak to oznámi obsluhe."), Browsable(true)]
		public bool ControlFreeJournal
		{
			get { return this.controlFreeJournal; }
			set { this.controlFreeJournal = value; }
		}

		private int controlFreeJournalTolerance = 3;
		[DisplayName(" └Min. voľné miesto (%)"), OrderProperty(540), Category(CategoryJournal), Description("Definuje minimálne voľné miesto v Chdú, pri ktorom ešte nebude hlásiť jeho zaplnenosť. Ak sa pri dennej uzávierke zistí, že voľného miesta je pod túto hranicu, oznámi to obsluhe."), Browsable(true)]
		public int ControlFreeJournalTolerance
		{
			get { return this.controlFreeJournalTolerance; }
			set
			{
				// Accepts 1..100 percent; 0 is ignored.
				if (value < 1 || value > 100)
					return;
				this.controlFreeJournalTolerance = value;
			}
		}

		private PrinterMechanicType printerMechanicType2;
		/// <summary>
		/// Chooses the timeout group Refresh shows: TermoPrinter shows the three Termo timeouts;
		/// DotPrinter shows the three Dot timeouts plus both DotSleep settings; any other value
		/// hides both groups.
		/// </summary>
		[DisplayName("Typ tlačiarne"), OrderProperty(550), Category(CategoryPrint), Description("Typ tlačiarne fiskálneho modulu. Odporúčame nechať automatické zistenie typu tlačiarne."), Browsable(true)]
		public PrinterMechanicType PrinterMechanicType2
		{
			get { return this.printerMechanicType2; }
			set { this.printerMechanicType2 = value; }
		}

		private int dotReadTimeout = 8000;
		/// <summary>
		/// The Default constants repeat the field initializers as separate literals, so changing
		/// one does not change the other.
		/// </summary>
		public const int DotReadTimeoutDefault = 8000;
		[DisplayName(" └Max. čakanie na odpoveď (ms)"), OrderProperty(560), Category(CategoryPrint), Description("Ako dlho sa má čakať na odpoveď od zariadenia (nie pri tlači, ale pri bežnej komunikácii). Default je 8000. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie."), Browsable(true)]
		public int DotReadTimeout
		{
			get { return this.dotReadTimeout; }
			set { this.dotReadTimeout = value; }
		}

		private int dotReadTimeoutForPrint = 25000;
		public const int DotReadTimeoutForPrintDefault = 25000;
		[DisplayName(" └Max. čakanie na tlač (ms)"), OrderProperty(565), Category(CategoryPrint), Description("Ako dlho sa má maximálne čakať na dokončenie tlače. Tento čas môže byť väčší pre ihličkovú tlačiareň. Default je 25000. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie."), Browsable(true)]
		public int DotReadTimeoutForPrint
		{
			get { return this.dotReadTimeoutForPrint; }
			set { this.dotReadTimeoutForPrint = value; }
		}

		private int dotReadTimeoutPerItem = 2000;
		public const int DotReadTimeoutPerItemDefault = 2000;
		[DisplayName(" └Max. čakanie na tlač položky (ms/položka)"), OrderProperty(570), Category(CategoryPrint), Description("Na vytlačenie dokladu sa čaká nastavený čas na tlač dokladu a pri predaji účtenky sa navyše ešte čaká na dotlačenie položiek. Pri ihličkovej tlačiarni by tento čas na položku nemal byť mänší ako 1500 a odporúčaná hodnota je 2000. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie."), Browsable(true)]
		public int DotReadTimeoutPerItem
		{
			get { return this.dotReadTimeoutPerItem; }
			set { this.dotReadTimeoutPerItem = value; }
		}

		private int dotSleepBeforeTotalItemsOverCount = 60;
		/// <summary>
		/// As its description states, each item beyond this count adds
		/// DotSleepBeforeTotalTimeoutForItem of waiting: with the defaults 60 and 1000 ms, a
		/// 90-item bill waits (90 - 60) × 1000 = 30000 ms. That computation happens outside this
		/// class.
		/// </summary>
		[DisplayName(" └Čakanie na dotlač nad počet položiek"), OrderProperty(580), Category(CategoryPrint), Description("Ak je účtenka príliš dlhá, je potrebné čakať na dotlač položiek, inak bude preručený predaj. Čakať na dotlač položiek je potrebné v prípade, že všetky položky nestihnú byť vytlačené do jednej minúty. To nastáva, ak je položiek viac ako 80-90. Pre toto nastavenie je preto vhodná hodnota 60, aby bola daná rezerva."), Browsable(true)]
		public int DotSleepBeforeTotalItemsOverCount
		{
			get { return this.dotSleepBeforeTotalItemsOverCount; }
			set { this.dotSleepBeforeTotalItemsOverCount = value; }
		}

		private int dotSleepBeforeTotalTimeoutForItem = 1000;
		[DisplayName(" └Čakanie na dotlač na jednu položku (ms)"), OrderProperty(590), Category(CategoryPrint), Description("Ak má účtenka veľa položiek, vďaka čomu sa nestihne dotlačiť do jednej minúty, je potrebné na dotlačenie počkať. Toto nastavenie rozpráva, ako dlho je v priemere tlačená jedna položka. Vo výsledku sa bude na každú položku nad počet položiek nastavený v predchádzajúcom nastavení čakať tento čas. Odporúčaná hodnota je 1000ms. "), Browsable(true)]
		public int DotSleepBeforeTotalTimeoutForItem
		{
			get { return this.dotSleepBeforeTotalTimeoutForItem; }
			set { this.dotSleepBeforeTotalTimeoutForItem = value; }
		}

		private int termoReadTimeout = 8000;
		public const int TermoReadTimeoutDefault = 8000;
		/// <summary>
		/// Shares OrderProperty 560 with DotReadTimeout. Refresh shows only one of the two, chosen
		/// by the printer type.
		/// </summary>
		[DisplayName(" └Max. čakanie na odpoveď (ms)"), OrderProperty(560), Category(CategoryPrint), Description("Ako dlho sa má čakať na odpoveď od zariadenia (nie pri tlači). Tento čas môže byť malý pri termo tlačiarni. Default je 8000ms. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie."), Browsable(true)]
		public int TermoReadTimeout
		{
			get { return this.termoReadTimeout; }
			set { this.termoReadTimeout = value; }
		}
		private int termoReadTimeoutForPrint = 8000;
		public const int TermoReadTimeoutForPrintDefault = 8000;
		[DisplayName(" └Max. čakanie na tlač (ms)"), OrderProperty(565), Category(CategoryPrint), Description("Ako dlho sa má maximálne čakať na dokončenie tlače. Default je 8000ms. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie."), Browsable(true)]
		public int TermoReadTimeoutForPrint
		{
			get { return this.termoReadTimeoutForPrint; }
			set { this.termoReadTimeoutForPrint = value; }
		}

		private int termoReadTimeoutPerItem = 200;
		public const int TermoReadTimeoutPerItemDefault = 200;
		[DisplayName(" └Max. čakanie na tlač položky (ms/položka)"), OrderProperty(570), Category(CategoryPrint), Description("Na odpoveď pri pradaji sa čaká maximálný nastavený čas pre tlač dokladu a pri predaji účtenky sa navyše čaká ešte na dotlačenie položiek. Default hodnota na každú položku je pri termo tlačiarni 200ms. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie."), Browsable(true)]
		public int TermoReadTimeoutPerItem
		{
			get { return this.termoReadTimeoutPerItem; }
			set { this.termoReadTimeoutPerItem = value; }
		}



		/// <summary>
		/// The default is decided by the system clock when the instance is created, compared with a
		/// fixed cutoff. Since the property is neither serialized nor shown, every new or reloaded
		/// instance computes it again.
		/// </summary>
		private bool sendRoundingTotal = DateTime.Now >= new DateTime(2022, 7, 1) ? true : false;
        [XmlIgnore, JsonIgnore]
        [Browsable(false)]
        public bool SendRoundingTotal
        {
            get { return this.sendRoundingTotal; }
            set { this.sendRoundingTotal = value; }
        }


		private int drawerNo = 1;
		/// <summary>
		/// Stored without a range check. Shares OrderProperty 430 with CheckDateTime.
		/// </summary>
		[DisplayName("Číslo pokl. zásuvky"), OrderProperty(430), Category(CategoryExt), Description("Poradové číslo pokladničnej zásuvky."), Browsable(true)]
		public int DrawerNo
		{
			get { return this.drawerNo; }
			set { this.drawerNo = value; }
		}

		private int readTimeoutJournal = 600000;
		/// <summary>
		/// Hidden from the grid; the default of 600000 ms is ten minutes.
		/// </summary>
		[DisplayName("Max. čakanie na presun žurnálu (ms)"), OrderProperty(570), Category(CategoryJournal), Description("Ako dlho sa môže maximálne čakať na presun žurnálu. Pozor, ak sa žurnál nestihne presunúť do tohto času, tak jeho presun nepotvrdí a tým pádom sa nepresunie."), Browsable(false)]
		public int ReadTimeoutJournal
		{
			get { return this.readTimeoutJournal; }
			set { this.readTimeoutJournal = value; }
		}

		private bool deniedTotalPriceWithPaymentsDiff2 = true;
		/// <summary>
		/// Despite the Denied name, true is the restrictive setting: a sale is refused when the
		/// payments differ from the bill total, unless no payments were supplied.
		/// </summary>
		[DisplayName("Nedovoliť dopĺňanie plat. sumy"), OrderProperty(600), Category(CategoryPrint), Description("Ak z predajného systému neprídu presne definované platidlá pre doklad a vznikne rozdiel (kladný alebo záporný), predaj nebude povolený. Povolí sa predaj len ak platidlá presne vyhovujú dokladu alebo nie sú zadané žiadne platidlá."), Browsable(true)]
		public bool DeniedTotalPriceWithPaymentsDiff2
		{
			get { return this.deniedTotalPriceWithPaymentsDiff2; }
			set { this.deniedTotalPriceWithPaymentsDiff2 = value; }
		}

		private bool printNotValidPaper = true;
		[DisplayName("Tlačiť text \"NEPLATNÝ DOKLAD\""), OrderProperty(610), Category(CategoryPrint), Description("Každý nefiskálny doklad, ktorý obsahuje cenu tovaru alebo služby, bude označený slovami \"NEPLATNÝ DOKLAD\" v každom treťom riadku dokladu. Ak vypnete toto nastavenie, musíte si byť istý, že zákon tlač tohto textu nenariaďuje."), Browsable(true)]
		public bool PrintNotValidPaper
		{
			get { return this.printNotValidPaper; }
			set { this.printNotValidPaper = value; }
		}
        /// <summary>
        /// The fixed text that PrintNotValidPaper refers to.
        /// </summary>
        public const string NotValidPaperText = "NEPLATNÝ DOKLAD";


        /// <summary>
        /// Hidden and persisted; stored as given, with no range check.
        /// </summary>
        int delayBeforeOpenPort = 40;
        [Browsable(false)]
        public int DelayBeforeOpenPort
        {
            get { return this.delayBeforeOpenPort; }
            set { this.delayBeforeOpenPort = value; }
        }

		/// <summary>
		/// Backing field of BarCodeWidthType, which is declared further down.
		/// </summary>
		private EfoxDriver.BarCodeWidthType barCodeWidthType;
		private bool barCodePrint = true;
		/// <summary>
		/// Refresh shows the four barcode detail settings only while this is true.
		/// </summary>
		[DisplayName("Povoliť tlač čiarových kódov"), OrderProperty(610), Category(CategoryBarCode), Description("Povolí tlač čiarových kódov, ak sú na účtenke definované."), Browsable(true)]
		public bool BarCodePrint
		{
			get { return this.barCodePrint; }
			set { this.barCodePrint = value; }
		}
		private BarCodeType barCodeType = BarCodeType.Code128;
		[DisplayName(" └Typ čiarového kódu"), OrderProperty(610), Category(CategoryBarCode), Description("Typ tlačeného čiarového kódu."), Browsable(true)]
		public BarCodeType BarCodeType
		{
			get { return this.barCodeType; }
			set { this.barCodeType = value; }
		}
		private int barCodeHeight = 100;
		[DisplayName(" └Vyska čiarového kódu"), OrderProperty(620), Category(CategoryBarCode), Description("Výška tlačeného čiarového kódu (ak ho neudá aplikácia). Povolené sú hodnoty od 1 do 255. Prednastavená hodnota 100."), Browsable(true)]
		public int BarCodeHeight
		{
			get { return this.barCodeHeight; }
			// Clamped rather than ignored: 0 becomes 1, 300 becomes 255, and 100 is kept.
			set { this.barCodeHeight = value < 1 ? 1 : value > 255 ? 255 : value; }
		}
        private BarCodeStringPosition barCodeStringPosition = BarCodeStringPosition.BelowCode;
		[DisplayName(" └Pozícia textového kódu"), OrderProperty(630), Category(CategoryBarCode), Description("Či sa bude zobrazovať kód čiarového kódu a kde sa bude zobrazovať."), Browsable(true)]
		public BarCodeStringPosition BarCodeStringPosition
		{
			get { return this.barCodeStringPosition; }
			set { this.barCodeStringPosition = value; }
		}
		[DisplayName(" └Šírka čiarového kódu"), OrderProperty(630), Category(CategoryBarCode), Description("Akú šírku bude mať čiarový kód. Ak zvolíte konkrétnu hodnotu a aplikácia zistí, že čiarový kód danej šírky nie je možné vytlačiť, vytlačí ho mänší."), Browsable(true)]
		public EfoxDriver.BarCodeWidthType BarCodeWidthType
		{
			get { return this.barCodeWidthType; }
			set { this.barCodeWidthType = value; }
		}
		/// <summary>
		/// Raised as the last step of Refresh, after all visibility and description updates.
		/// </summary>
		public event AfterRefreshHandler AfterRefresh;

		/// <summary>
		/// Holds the per-instance overrides that Refresh writes. It is not serialized, so a loaded
		/// instance needs Refresh before the grid reflects its values.
		/// </summary>
		DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();
		[Browsable(false), XmlIgnore, JsonIgnore]
		public DynamicAttributeManager DynamicAttributeManager
		{
			get { return this.dynamicAttributeManager; }
			set { this.dynamicAttributeManager = value; }
		}
        
		/// <summary>
		/// Recomputes visibility, and one description, from the current values. No setter calls it,
		/// so callers must call it after changing any value that a rule here depends on. Within
		/// this class, only LoadPaymentsState calls it.
		/// </summary>
		public void Refresh()
		{
            // eKasa mode hides the whole discount chain. Otherwise each deeper option also needs
            // its parent: DiscountText needs both SendDiscountItem and SendDiscountItemAsText.
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountText", !this.EKasa && this.SendDiscountItem && this.SendDiscountItemAsText);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "SendDiscountItemAsText", !this.EKasa && this.SendDiscountItem);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountShowPercentage", !this.EKasa && this.SendDiscountItem);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DiscountPrintAtEnd", !this.EKasa && this.SendDiscountItem);
			// TimeAutoCorrectionMin and TimeAutoCorrectionMax are not set here, so they keep their
			// static Browsable(false).
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "CheckDateTimeTolerance", CheckDateTime);

			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TimeAutoCorrection", CheckDateTime);
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TermoReadTimeout", (this.PrinterMechanicType2 == PrinterMechanicType.TermoPrinter));
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TermoReadTimeoutPerItem", (this.PrinterMechanicType2 == PrinterMechanicType.TermoPrinter));
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TermoReadTimeoutForPrint", (this.PrinterMechanicType2 == PrinterMechanicType.TermoPrinter));

			// Together with the Termo lines above, each printer type shows only its own timeouts;
			// this keeps the duplicate OrderProperty slots from appearing twice.
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DotReadTimeout", (this.PrinterMechanicType2 == PrinterMechanicType.DotPrinter));
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DotReadTimeoutPerItem", (this.PrinterMechanicType2 == PrinterMechanicType.DotPrinter));
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DotReadTimeoutForPrint", (this.PrinterMechanicType2 == PrinterMechanicType.DotPrinter));

			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DotSleepBeforeTotalTimeoutForItem", (this.PrinterMechanicType2 == PrinterMechanicType.DotPrinter));
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DotSleepBeforeTotalItemsOverCount", (this.PrinterMechanicType2 == PrinterMechanicType.DotPrinter));

			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AutoExportJournlaToSDMemory", !this.EKasa);
			// These two are set visible unconditionally.
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "ControlFreeJournal", true);
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "ControlFreeJournalTolerance", true);

			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "PrintCodeAlone", this.PrintCodeGoods);
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DisplayDemoTextLine1", !this.DemoTextTime);
			this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DisplayDemoTextLine2", !this.DemoTextTime);

            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BarCodeHeight", this.BarCodePrint);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BarCodeStringPosition", this.BarCodePrint);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BarCodeType", this.BarCodePrint);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "BarCodeWidthType", this.BarCodePrint);

            // Sets the description, not the visibility, of PaymentsMode, so the text written by
            // LoadPaymentsState appears as the grid help.
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Description, this, "PaymentsMode", this.PaymentsModeDescription);

            // Speed and LinkedNo apply only to RS232.
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Speed", this.CommType == ElfpConnType.RS232);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "LinkedNo", this.CommType == ElfpConnType.RS232);

            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "IpAddress", this.CommType == ElfpConnType.TCPIP);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TcpPort", this.CommType == ElfpConnType.TCPIP);

            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "PortAuto", this.CommType == ElfpConnType.USB);
            // With RS232, Port is shown whatever PortAuto is; with USB, only when PortAuto is off;
            // with TCPIP or AndroidUSB, never. For example, USB with PortAuto true hides it.
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Port", (!this.PortAuto && this.CommType == ElfpConnType.USB) || this.CommType == ElfpConnType.RS232);

            // Tied to the eKasa flag, in contrast to the discount and journal settings, which
            // eKasa hides.
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DeferFWUpdateHour", this.EKasa);

            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbDriverType", this.CommType == ElfpConnType.AndroidUSB);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbPID", this.CommType == ElfpConnType.AndroidUSB);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbVID", this.CommType == ElfpConnType.AndroidUSB);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbPort", this.CommType == ElfpConnType.AndroidUSB);
            // UsbSN needs both AndroidUSB and the UsbSNValid flag; UsbSNValid itself needs only
            // AndroidUSB.
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbSN", this.CommType == ElfpConnType.AndroidUSB && this.UsbSNValid);
            this.dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "UsbSNValid", this.CommType == ElfpConnType.AndroidUSB);

			// The null check skips raising the event when nobody has subscribed.
			if (this.AfterRefresh != null)
				this.AfterRefresh(this, EventArgs.Empty);
		}
		/// <summary>
		/// MemberwiseClone is shallow: the copy shares BillItemFormats, the DynamicAttributeManager
		/// and the AfterRefresh subscribers with the original, so Refresh on either one writes into
		/// the same manager.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Reads the payment state from a driver whose Comm the caller has already opened, and
		/// always tries to close that Comm afterwards. If f is null, the first access throws; the
		/// finally block still runs Refresh, and the outer catch shows the error.
		/// </summary>
		public void LoadPaymentsState(EfoxDriver f)
		{
			try
			{
				try
				{
					// On the older protocol, no query is sent; both texts are replaced with fixed
					// messages.
					if (!f.IsProtocol50)
					{
						this.PaymentsMode = "Verzia firmware nepodporuje platidlá. Nahrajte verziu 3.078.";
						this.PaymentsModeDescription = "Verzia firmware zariadenia EFox je staršia a nepodporuje platidlá. Potrebujete verziu firmware minimálne 3.078.";
					}
					else
					{
						// The registration flag is read once, and that single value drives both
						// texts.
						bool payments = f.PaymentsRegistration;
						this.PaymentsMode = payments ? "Evidencia platidiel je zapnutá" : "Evidencia platidiel je vypnutá";
						this.PaymentsModeDescription = payments ? "Na fiskálnom module je zapnutá evidencia platidiel. Na dennej uzavierke sa bude zobrazovat rozpis platidiel." : "Na fiskálnom module je vypnutá evidencia platidiel. Na dennej uzávierke sa nebude zobrazovat rozpis platidiel.";
					}
				}
				finally
				{
					// Runs after success or failure, so the connection is released and the grid
					// picks up the new description through Refresh either way.
					if (f != null && f.Comm != null)
						f.Comm.Close();
					this.Refresh();
				}
			}
			catch (Exception ex)
			{
				// Any exception from the query, from Close or from Refresh ends here. It is
				// reported in a message box and not rethrown, so callers cannot tell that the call
				// failed.
				GlobalGalviren.GalvirenMsg.ShowErrorBox(ex.Message);
			}
		}


		/// <summary>
		/// Answers which operations this device configuration supports. Most answers are fixed;
		/// only the eKasa-dependent cases vary, and any operation not listed falls to the default
		/// and returns false.
		/// </summary>
		public bool IsPossible(Operation operation)
		{
			switch (operation)
			{
				// Of the copy operations, only CopyLastBill is allowed; CopyDocument and
				// CopyDayReport return false.
				case Operation.CopyDocument:
					return false;
				case Operation.PortOpen:
					return true;
				case Operation.OpenCashDrawer:
					return true;
				case Operation.DisplayBill:
					return false;
				case Operation.DisplayHtml:
					return false;
				case Operation.SaleBill:
					return true;
				case Operation.ReadLastBillNo:
					return true;
				case Operation.CashOut:
					return true;
				case Operation.CashIn:
					return true;
				case Operation.DayReport:
					return true;
				case Operation.XReport:
					return true;
				case Operation.ReadLastBillDate:
					return true;
				case Operation.CopyDayReport:
					return false;
				case Operation.CopyLastBill:
					return true;
				case Operation.DisplayRunDemo:
					return true;
				case Operation.PrintIntervalReport:
					return true;
				case Operation.GetJournalMemoryState:
					return true;
				case Operation.SetTime:
					return true;
				// The journal goes to the memory card only outside eKasa mode.
				case Operation.ExportJournalToExternDevice:
					return !this.EKasa;
				case Operation.IsDrawerOpened:
					return true;
				case Operation.DisplayShowText:
					return true;
				case Operation.DisplayClear:
					return true;
				case Operation.DisplayData:
					return true;
				case Operation.ConfirmInspectionRequest:
					return true;
				case Operation.GetTestModeState:
					return true;
				// Location and unsent requests are eKasa matters.
				case Operation.EKasaSetLocation:
				case Operation.EKasaUnprocessedRequests:
					return this.EKasa;
				default:
					return false;
			}
		}

		/// <summary>
		/// Reports the version of the running application's entry assembly, not the Version
		/// property of this configuration.
		/// </summary>
		public string GetVersion()
		{
			Version v = Assembly.GetEntryAssembly().GetName().Version;
			return v.ToString();
		}


		bool setConfigDefaults = false;
		/// <summary>
		/// Sets the flag to true; no member of this class sets it back to false.
		/// </summary>
		public void SetConfigurationMode()
		{
			this.setConfigDefaults = true;
		}
	}

}
