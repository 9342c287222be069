/*
 * Holds the settings of the Pegas eKasa device driver and describes each one to a property editor
 * through display name, category, description, order and browsable attributes. Most properties are
 * plain field-backed values whose defaults come from initializers. A few setters reject or reset
 * numbers outside a fixed range. Refresh decides, from CommunicationType and ControlService, which
 * connection and service properties the DynamicAttributeManager marks browsable, then raises
 * AfterRefresh. IsPossible answers which device operations the driver supports.
 * PegasEKasaBillFormatSettings reads the discount, goods-code and non-fiscal text properties by
 * these names through driver.Config.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Newtonsoft.Json;
using Galviren.Models;
using Galviren.Models.Devices;
using Galviren.UI;
using Tools.ComponentModel;
using Tools.ComponentModel.Design;

namespace Galviren.Devices.Pegas
{
    /// <summary>
    /// ComVisible(false) keeps this class out of COM type exposure even if its assembly is
    /// COM-visible.
    /// </summary>
    [ComVisible(false)]
    public class ConfigPegasEKasa : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
    {
        /// <summary>
        /// Category names carry a numeric prefix. Several properties repeat the same text as
        /// literals, such as "4. Účtenka a tlač" for CategoryPrint, "2. Zľavy" and "5. Rozšírené",
        /// so renaming a category means changing both the constant and those literals.
        /// </summary>
        public const string CategoryBasic = "1. Základné";
        public const string CategoryDiscount = "2. Zľavy";
        public const string CategoryJournal = "3. Elektronický žurnál";
        public const string CategoryPrint = "4. Účtenka a tlač";
        public const string CategoryExt = "5. Rozšírené";
        public const string CategoryBarCode = "6. Čiarový kód";
        /// <summary>
        /// BasicCategoryNumber is passed with the "FPro_BasicCategory" resource key to
        /// LocalizedCategory, and with "Základné" it forms the same text as CategoryBasic.
        /// </summary>
        protected const string BasicCategoryNumber = "1. ";
        protected const string PrintCategoryNumber = "2. ";
        protected const string AdvancedSettingsCategoryNumber = "3. ";
        protected const string BillCategoryNumber = "4. ";
        /// <summary>
        /// The text named in PrintNotValidPaper's display name and description.
        /// </summary>
        public const string NotValidPaperText = "NEPLATNÝ DOKLAD";
        /// <summary>
        /// Millisecond defaults for readTimeout and printTimeout; the "(ms)" unit appears in
        /// PrintTimeout's display name.
        /// </summary>
        public const int ReadTimeoutDefault = 5000;
        public const int PrintTimeoutDefault = 25000;

        /// <summary>
        /// Every default comes from the field and auto-property initializers. These also run when a
        /// serializer creates the object through this constructor, before it applies the stored
        /// values.
        /// </summary>
        public ConfigPegasEKasa()
        {
        }

        /// <summary>
        /// Members are not numbered in declaration order (DataAndPayments 1, DataOnlyWithZeroData
        /// 2, DataAndPaymentsWithZeroData 3, DataOnly 4), so casting to or from int depends on the
        /// explicit numbers, not on position.
        /// </summary>
        public enum PegasReportType
        {
            [Description("Povinné údaje a súpis platidiel")]
            DataAndPayments = 1,
            [Description("Len povinné údaje")]
            DataOnly = 4,
            [Description("Povinné údaje a súpis platidiel (aj nulové údaje)")]
            DataAndPaymentsWithZeroData = 3,
            [Description("Len povinné údaje (aj nulové údaje)")]
            DataOnlyWithZeroData = 2,
        }

        /// <summary>
        /// Pin2 is 1 and Pin5 is 2; the DrawerConnectionType property that uses this enum is marked
        /// ReadOnly for the editor.
        /// </summary>
        public enum PegasDrawerConnectionType
        {
            Pin2 = 1,
            Pin5 = 2,
        }

        /// <summary>
        /// Fiscal is the default; the description contrasts it with the text-only non-fiscal mode.
        /// </summary>
        private PegasSaleMode saleMode = PegasSaleMode.Fiscal;
        [DisplayName("Mód predaja")]
        [Category(BasicCategoryNumber + "Základné")]
        [Description("Mód predaja definuje ako sa budú účtovať účtenky. Fislákny mód je normálny predaj. Nefiskálny mód (textový) je mód, v ktorom sa tlačí len text a účtenky nie je potebné uchovávať a nie sú skutočne účtované.")]
        [OrderProperty(5)]
        [Browsable(true)]
        public PegasSaleMode SaleMode
        {
            get { return saleMode; }
            set { saleMode = value; }
        }
        private bool printNotValidPaper = true;
        [DisplayName("Tlačiť text \"NEPLATNÝ DOKLAD\"")]
        [Category("4. Účtenka a tlač")]
        [Description("Každý nefiskálny doklad, ktorý obsahuje cenu tovaru alebo služby, bude označený slovami \"NEPLATNÝ DOKLAD\" v každom treťom riadku dokladu. Ak vypnete toto nastavenie, musíte si byť istý, že zákon tlač tohto textu nenariaďuje.")]
        [OrderProperty(610)]
        [Browsable(true)]
        public bool PrintNotValidPaper
        {
            get { return printNotValidPaper; }
            set { printNotValidPaper = value; }
        }

        /// <summary>
        /// Hidden from the editor; its DefaultValue attribute matches the TCPIP initializer.
        /// Refresh reads it to choose between showing Speed and Port or IpAddress and TcpPort, so
        /// after changing it, call Refresh for the editor to follow.
        /// </summary>
        [LocalizedDisplayName("FPro_PortType")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_PortTypeDesc")]
        [OrderProperty(40)]
        [Browsable(false)]
        [DefaultValue(CommunicationType.TCPIP)]
        public CommunicationType CommunicationType { get; set; } = CommunicationType.TCPIP;

        /// <summary>
        /// Defaults to 57600. The setter accepts any int, while the ListProperty attribute lists
        /// the rates from 9600 to 115200.
        /// </summary>
        private int speed = 57600;
        [DisplayName("Rýchlosť komunikácie")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Browsable(true)]
        [Description("Komunikačná rýchlosť")]
        [ListProperty(new object[] { 9600, 19200, 38400, 57600, 115200 })]
        [OrderProperty(130)]
        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }


        /// <summary>
        /// Serial port number; Refresh shows it only when CommunicationType is RS232.
        /// </summary>
        private int port = 1;
        [DisplayName("Číslo portu")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("Číslo komunikačného portu.")]
        [Browsable(true)]
        [OrderProperty(110)]
        public int Port
        {
            get { return port; }
            set
            {
                // Values outside 1..255 are dropped without an error and the previous port stays,
                // so setting 0 or 300 leaves the default 1.
                if (value < 1 || value > 255) return;
                port = value;
            }
        }

        /// <summary>
        /// Host of the TCP/IP service, "localhost" by default; Refresh shows it only for TCPIP.
        /// </summary>
        private string ipAddress = "localhost";
        [LocalizedDisplayName("FPro_IPAddress")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("IP adresa služby PPEKK")]
        [Browsable(true)]
        [OrderProperty(50)]
        public string IpAddress
        {
            get { return ipAddress; }
            // This is the only setter that goes through the base class Set helper with the
            // property name; every other setter in the class writes its field directly.
            set { Set(ref ipAddress, value, "IpAddress"); }
        }

        /// <summary>
        /// Default 30000; shown only when CommunicationType is TCPIP.
        /// </summary>
        private int tcpPort = 30000;
        [LocalizedDisplayName("FPro_TCPPort")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("TCP/IP Port služby s PPEKK")]
        [Browsable(true)]
        [OrderProperty(51)]
        public int TcpPort
        {
            get { return tcpPort; }
            set
            {
                // Accepts the full TCP port range 1..65535; 0 or 70000 is ignored and the old
                // value is kept.
                if (value < 1 || value > 65535) return;
                tcpPort = value;
            }
        }

        /// <summary>
        /// Starts at ReadTimeoutDefault (5000 ms). The setter accepts any int, including zero or
        /// negative values.
        /// </summary>
        private int readTimeout = ReadTimeoutDefault;
        [LocalizedDisplayName("FPro_TimeWaitAnsw")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [LocalizedDescription("FPro_TimeWaitAnswDesc")]
        [Browsable(true)]
        [OrderProperty(560)]
        public int ReadTimeout
        {
            get { return readTimeout; }
            set { readTimeout = value; }
        }

        private int deviceDN = 1;
        [DisplayName("Číslo zariadenia")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("Číslo používaného zariadenia.")]
        [Browsable(true)]
        [OrderProperty(80)]
        public int DeviceDN
        {
            get { return deviceDN; }
            set
            {
                // Same rule as Port: a number outside 1..255 is ignored rather than clamped,
                // leaving the default 1 in place.
                if (value < 1 || value > 255) return;
                deviceDN = value;
            }
        }
        /// <summary>
        /// When this is true, Refresh makes NameService browsable; when false, NameService is
        /// hidden but keeps its value.
        /// </summary>
        private bool controlService = true;
        [DisplayName("Kontrola služby")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("Kontrolovať či služba BOWA EKasaSK2 je spustená, inak sa spustí.")]
        [Browsable(true)]
        [OrderProperty(81)]
        public bool ControlService
        {
            get { return controlService; }
            set { controlService = value; }
        }

        /// <summary>
        /// Name of the service whose state is checked; it is visible in the editor only while
        /// ControlService is true.
        /// </summary>
        private string nameService = "BOWA EKasaSK2";
        [DisplayName("Meno služby")]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("Meno služby pre komunikáciu s BOWA eKasa zariadeniami, ktorej sa kotnroluje stav")]
        [Browsable(true)]
        [OrderProperty(81)]
        public string NameService
        {
            get { return nameService; }
            set { nameService = value; }
        }

        /// <summary>
        /// Defaults to DataAndPayments, whose numeric value is 1.
        /// </summary>
        private PegasReportType reportType = PegasReportType.DataAndPayments;
        [DisplayName("Formát uzávierky")]
        [Category("4. Účtenka a tlač")]
        [Description("Formát tlačenej uzávierky definuje aké hodnoty sa na uzávierke vytlačia.")]
        [OrderProperty(550)]
        [Browsable(true)]
        public PegasReportType ReportType
        {
            get { return reportType; }
            set { reportType = value; }
        }

        /// <summary>
        /// Starts at PrintTimeoutDefault (25000 ms) and is hidden from the editor, so it changes
        /// only through code or stored settings.
        /// </summary>
        private int printTimeout = PrintTimeoutDefault;
        [DisplayName("Max. čakanie na odpoveď (ms)")]
        [Category("4. Účtenka a tlač")]
        [Description("Ako dlho sa má čakať na odpoveď od zariadenia (nie pri tlači, ale pri bežnej komunikácii). Default je 5000. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie.")]
        [OrderProperty(560)]
        [Browsable(false)]
        public int PrintTimeout
        {
            get { return printTimeout; }
            set { printTimeout = value; }
        }

        /// <summary>
        /// Pin2 by default; ReadOnly(true) lets the editor show the value but not change it.
        /// </summary>
        private PegasDrawerConnectionType drawerConnectionType = PegasDrawerConnectionType.Pin2;
        [DisplayName("Zapojenie pokl. zásuvky")]
        [ReadOnly(true)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("Typ zapojenia pokladničnej zásuvky.")]
        [Browsable(true)]
        [OrderProperty(140)]
        public PegasDrawerConnectionType DrawerConnectionType
        {
            get { return drawerConnectionType; }
            set { drawerConnectionType = value; }
        }

        /// <summary>
        /// Also shown read-only in the editor; false by default.
        /// </summary>
        private bool externalDislay;
        [DisplayName("Externý displej")]
        [ReadOnly(true)]
        [LocalizedCategory(BasicCategoryNumber, "FPro_BasicCategory")]
        [Description("Fiskálny modul nepoužíva interný displej ale externý displej.")]
        [Browsable(true)]
        [OrderProperty(145)]
        public bool ExternalDislay
        {
            get { return externalDislay; }
            set { externalDislay = value; }
        }

        /// <summary>
        /// On by default, and exposed to bill formatting as SendDiscount. The four discount options
        /// that follow are hidden in the editor and can be changed only through code or stored
        /// settings.
        /// </summary>
        private bool sendDiscountItem = true;
        [DisplayName("Posielať zľavu")]
        [Category("2. Zľavy")]
        [Description("Zľava sa bude na zariadenie posielaľ ako položka. Ak túto možnosť nezvolíte, potom sa bude posielať k položkám už zľavnená cena.")]
        [OrderProperty(200)]
        [Browsable(true)]
        public bool SendDiscountItem
        {
            get { return sendDiscountItem; }
            set { sendDiscountItem = value; }
        }
        /// <summary>
        /// Off by default; bill formatting reads it as DiscountShowPercentage.
        /// </summary>
        private bool discountShowPercentage;
        [DisplayName(" └Zobraziť aj percentuálnu zľavu")]
        [Category("2. Zľavy")]
        [Description("Na účtenke bude zľava vyčíslená nie len hodnotou, ale bude tam aj percentuálna zľava. Nevýhodou je, že percentuálna informácia je oveľa výrečnejšia a vo väčšine prípadov býva malá.")]
        [OrderProperty(210)]
        [Browsable(false)]
        public bool DiscountShowPercentage
        {
            get { return discountShowPercentage; }
            set { discountShowPercentage = value; }
        }

        /// <summary>
        /// Off by default and hidden like the other discount sub-options.
        /// </summary>
        private bool discountPrintAtEnd = false;
        [DisplayName(" └Sumárne na konci dokladu")]
        [Category("2. Zľavy")]
        [Description("Zľava sa nebude vypisovať ku každej položke zvlášť, ale bude sa sumárne vypisovať na konci dokladu.")]
        [OrderProperty(205)]
        [Browsable(false)]
        public bool DiscountPrintAtEnd
        {
            get { return discountPrintAtEnd; }
            set { discountPrintAtEnd = value; }
        }
        /// <summary>
        /// Off by default; bill formatting reads it as SendDiscountAsText.
        /// </summary>
        private bool sendDiscountItemAsText;
        [DisplayName(" └Zľava ako informačný text")]
        [Category("2. Zľavy")]
        [Description("Cena k tovaru bude zobrazená už zľavnená a pod túto cenu sa zobrazí informačne hodnota aplikovanej zľavy. Výhoda je, že na uzávierke sa nevyčísľuje hodnota zľavy. Nevýhou je menšia prehľadnosť účtenky.")]
        [OrderProperty(220)]
        [Browsable(false)]
        public bool SendDiscountItemAsText
        {
            get { return sendDiscountItemAsText; }
            set { sendDiscountItemAsText = value; }
        }

        /// <summary>
        /// The three leading spaces are part of the default value and reach bill formatting
        /// unchanged through DiscountItemText.
        /// </summary>
        private string discountText = "   Aplikovaná zľava";
        [DisplayName("  └Informačný text")]
        [Category("2. Zľavy")]
        [Description("Inforačný text zľavy. Obyčajne býva \"Aplikovaná zľava\".")]
        [OrderProperty(230)]
        [Browsable(false)]
        public string DiscountText
        {
            get { return discountText; }
            set { discountText = value; }
        }

        /// <summary>
        /// Both default demo lines fit the default DisplayLineLength of 20: with their leading
        /// spaces they are 15 and 17 characters long.
        /// </summary>
        private string displayDemoTextLine1 = "     VÍTAME VÁS";
        [DisplayName(" └Display demo text 1.riadok")]
        [Category(CategoryExt)]
        [Description("Text v prvom riadku na zobrazovacom zariadení, keď sa zobrazuje demo text.")]
        [OrderProperty(405)]
        [Browsable(true)]
        public string DisplayDemoTextLine1
        {
            get { return displayDemoTextLine1; }
            set { displayDemoTextLine1 = value; }
        }
        private string displayDemoTextLine2 = "   PRÍJEMNÝ NÁKUP";
        [DisplayName(" └Display demo text 2.riadok")]
        [Category(CategoryExt)]
        [Description("Text v druhom riadku na zobrazovacom zariadení, keď sa zobrazuje demo text.")]
        [OrderProperty(410)]
        [Browsable(true)]
        public string DisplayDemoTextLine2
        {
            get { return displayDemoTextLine2; }
            set { displayDemoTextLine2 = value; }
        }
        private int displayLineLength = 20;
        [DisplayName("Počet znakov displeja")]
        [Category(CategoryExt)]
        [Description("Počet znakov displeja v jednom riadku.")]
        [OrderProperty(411)]
        [Browsable(false)]
        public int DisplayLineLength
        {
            get { return displayLineLength; }
            set
            {
                // Hidden from the editor. Values outside 10..50 are ignored, so the default 20
                // stays unless an in-range value is set.
                if (value < 10 || value > 50) return;
                displayLineLength = value;
            }
        }
        /// <summary>
        /// Several codes are entered as one comma-separated string; this class stores the string as
        /// given and does not split or check it.
        /// </summary>
        private string externDisplayCodes = "";
        [DisplayName("Kód externého displeja")]
        [Category(CategoryExt)]
        [Description("Kód externého displeja. Môžete zadať viac displejov a oddeliť ich čiarkou.")]
        [OrderProperty(412)]
        [Browsable(true)]
        public string ExternDisplayCodes
        {
            get { return externDisplayCodes; }
            set { externDisplayCodes = value; }
        }
        private int headerBitmapId;
        [DisplayName("Horné grafické logo")]
        [Category("4. Účtenka a tlač")]
        [Description("Poradové číslo horného grafického loga. Ak sa nemá tlačiť žiadne, potom nastavte 0.")]
        [OrderProperty(413)]
        [Browsable(true)]
        public int HeaderBitmapId
        {
            get { return headerBitmapId; }
            set
            {
                // Unlike the other range checks in this class, an out-of-range value is not
                // ignored here but resets the field to 0. For example, 7 or -1 turns the header
                // logo off, while 0..6 are kept.
                if (value < 0 || value > 6) { headerBitmapId = 0; return; }
                headerBitmapId = value;
            }
        }
        private int trailerBitmapId;
        [DisplayName("Dolné grafické logo")]
        [Category("4. Účtenka a tlač")]
        [Description("Poradové číslo dolného grafického loga. Ak sa nemá tlačiť žiadne, potom nastavte 0.")]
        [OrderProperty(418)]
        [Browsable(true)]
        public int TrailerBitmapId
        {
            get { return trailerBitmapId; }
            set
            {
                // Same rule as HeaderBitmapId: any value outside 0..6 switches the trailer logo
                // off.
                if (value < 0 || value > 6) { trailerBitmapId = 0; return; }
                trailerBitmapId = value;
            }
        }
        /// <summary>
        /// Bill formatting reads this as PrintCode, and PrintCodeAlone below as PrintCodeAlone.
        /// </summary>
        private bool printCodeGoods;
        [DisplayName("Tlačiť kód tovaru")]
        [Category("4. Účtenka a tlač")]
        [Description("Na účtenku tlačiť kód tovaru.")]
        [OrderProperty(420)]
        [Browsable(true)]
        public bool PrintCodeGoods
        {
            get { return printCodeGoods; }
            set { printCodeGoods = value; }
        }

        private bool printCodeAlone;
        [DisplayName(" └Tlačiť kód na samostatný riadok")]
        [Category("4. Účtenka a tlač")]
        [Description("Kód tovaru netlačiť za názov položky, ale tlačiť ho pred názov položky na samostatný riadok.")]
        [OrderProperty(421)]
        [Browsable(true)]
        public bool PrintCodeAlone
        {
            get { return printCodeAlone; }
            set { printCodeAlone = value; }
        }

        /// <summary>
        /// Off by default; the tolerance and auto-correction settings below are stored whether or
        /// not it is on.
        /// </summary>
        private bool checkDateTime;
        [DisplayName("Kontrolovať čas")]
        [Category("5. Rozšírené")]
        [Description("Definuje, či sa pred predajom bude kontrolovať, či má zariadenie správne nastavený čas.")]
        [OrderProperty(430)]
        [Browsable(true)]
        public bool CheckDateTime
        {
            get { return checkDateTime; }
            set { checkDateTime = value; }
        }
        private int checkDateTimeTolerance = 90;
        [DisplayName(" └Tolerancia (min)")]
        [Category("5. Rozšírené")]
        [Description("Tolerancia odchýlky od aktuálneho času. Odporúčame 90minút. Ak dáte menej ako 60minút, zákazník nebude môcť predávať po časovom prechode dokiaľ zariadenie nanastavý.")]
        [OrderProperty(440)]
        [Browsable(true)]
        public int CheckDateTimeTolerance
        {
            get { return checkDateTimeTolerance; }
            set
            {
                // Tolerance in minutes, kept within 0..300; for example, 400 is ignored and the
                // previous value, 90 by default, stays.
                if (value < 0 || value > 300) return;
                checkDateTimeTolerance = value;
            }
        }

        /// <summary>
        /// On by default; the 5 and 90 minute bounds in its display name are the defaults of
        /// TimeAutoCorrectionMin and TimeAutoCorrectionMax.
        /// </summary>
        private bool timeAutoCorrection = true;
        [DisplayName(" └Automatická korekcia (od 5 do 90 minút)")]
        [Category("5. Rozšírené")]
        [Description("Automaticka korekcia času, ak sa zariadenie od počítača odchyľuje o viac ako 5 minút a menej ako 90 minút.")]
        [OrderProperty(445)]
        [Browsable(true)]
        public bool TimeAutoCorrection
        {
            get { return timeAutoCorrection; }
            set { timeAutoCorrection = value; }
        }
        /// <summary>
        /// Hidden lower bound in minutes, with no range check in its setter.
        /// </summary>
        private int timeAutoCorrectionMin = 5;
        [DisplayName("  └Dolná hranica (min)")]
        [Category("5. Rozšírené")]
        [Description("")]
        [OrderProperty(446)]
        [Browsable(false)]
        public int TimeAutoCorrectionMin
        {
            get { return timeAutoCorrectionMin; }
            set { timeAutoCorrectionMin = value; }
        }
        /// <summary>
        /// Hidden upper bound in minutes, also with no range check in its setter.
        /// </summary>
        private int timeAutoCorrectionMax = 90;
        [DisplayName("  └Horná hranica (min)")]
        [Category("5. Rozšírené")]
        [Description("")]
        [OrderProperty(447)]
        [Browsable(false)]
        public int TimeAutoCorrectionMax
        {
            get { return timeAutoCorrectionMax; }
            set { timeAutoCorrectionMax = value; }
        }

        /// <summary>
        /// One copy by default; the setter accepts any int.
        /// </summary>
        private int autoInvoicePaperCopy = 1;
        [DisplayName("Počet automatickej kópie úhrady faktúry")]
        [Category("5. Rozšírené")]
        [Description("Ak je účtovaná úhrada/vrátenie faktúry, automaticky bude vytlačený aj daný počet kópií dokladu.")]
        [OrderProperty(450)]
        [Browsable(true)]
        public int AutoInvoicePaperCopy
        {
            get { return autoInvoicePaperCopy; }
            set { autoInvoicePaperCopy = value; }
        }

        /// <summary>
        /// Empty by default; bill formatting reads it as AdditionalNonFiscalBanner, and
        /// NonFiscalDocumentFoot below as AdditionalNonFiscalFooter.
        /// </summary>
        private string nonFiscalDocumentBanner = "";
        [DisplayName("Hlavička nefiskálneho dokladu")]
        [Category("5. Rozšírené")]
        [Description("Hlavička nefiskálneho dokladu, ktorá sa celá vytlačí na začiatku každého nefiskálneho dokladu.")]
        [OrderProperty(460)]
        [Browsable(true)]
        public string NonFiscalDocumentBanner
        {
            get { return nonFiscalDocumentBanner; }
            set { nonFiscalDocumentBanner = value; }
        }

        private string nonFiscalDocumentFoot = "";
        [DisplayName("Päta nefiskálneho dokladu")]
        [Category("5. Rozšírené")]
        [Description("Päta nefiskálneho dokladu, ktorá sa celá vytlačí na konci každého nefiskálneho dokladu.")]
        [OrderProperty(470)]
        [Browsable(true)]
        public string NonFiscalDocumentFoot
        {
            get { return nonFiscalDocumentFoot; }
            set { nonFiscalDocumentFoot = value; }
        }

        /// <summary>
        /// On by default; ControlFreeJournalTolerance is the percentage threshold this check uses.
        /// </summary>
        private bool controlFreeJournal = true;
        [DisplayName("Kontrolovať voľné miesto žurnálu")]
        [Category(CategoryJournal)]
        [Description("Po dennnej uzávierke sa bude kontrolovať zostávajúce voľné miesto v pamäti žurnálu a ak je menej ako nastavená percentuálna hranice, tak to oznámi obsluhe.")]
        [OrderProperty(530)]
        [Browsable(true)]
        public bool ControlFreeJournal
        {
            get { return controlFreeJournal; }
            set { controlFreeJournal = value; }
        }

        private int controlFreeJournalTolerance = 3;
        [DisplayName(" └Min. voľné miesto (%)")]
        [Category(CategoryJournal)]
        [Description("Definuje minumálne voľné miesto v pamäti žurnálu, pri ktorom ešte nebude hlásiť zaplnenú pamäť žurnálu. Ak sa pri dennej uzávierke zistí, že voľného miesta je pod túto hranicu, oznámi to obsluhe.")]
        [OrderProperty(540)]
        [Browsable(true)]
        public int ControlFreeJournalTolerance
        {
            get { return controlFreeJournalTolerance; }
            set
            {
                // Percentage kept within 1..100; 0 or 150 is ignored, leaving the default 3.
                if (value < 1 || value > 100) return;
                controlFreeJournalTolerance = value;
            }
        }

        /// <summary>
        /// On by default.
        /// </summary>
        private bool deniedTotalPriceWithPaymentsDiff2 = true;
        [DisplayName("Nedovoliť dopĺňanie plat. sumy")]
        [Category(CategoryPrint)]
        [Description("Ak z predajného systému neprídu presne definované platidlá pre doklad a vznikne rozdiel (kladný alebo záporný), predaj nebude povolený. Povolí sa predaj len ak platidlá presne vyhovujú dokladu alebo nie sú zadané žiadne platidlá.")]
        [OrderProperty(600)]
        [Browsable(true)]
        public bool DeniedTotalPriceWithPaymentsDiff2
        {
            get { return deniedTotalPriceWithPaymentsDiff2; }
            set { deniedTotalPriceWithPaymentsDiff2 = value; }
        }

        /// <summary>
        /// Raised at the end of Refresh, after the browsable flags are updated, so handlers see the
        /// new visibility state.
        /// </summary>
        public event AfterRefreshHandler AfterRefresh;

        /// <summary>
        /// Holds the per-property attribute overrides that Refresh writes.
        /// </summary>
        private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();
        /// <summary>
        /// XmlIgnore and JsonIgnore keep the manager out of XML and JSON settings, so a loaded
        /// configuration uses the fresh instance from the field initializer.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        public DynamicAttributeManager DynamicAttributeManager
        {
            get { return dynamicAttributeManager; }
            set { dynamicAttributeManager = value; }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value fields and string references are copied, but
        /// the clone shares the same DynamicAttributeManager instance and starts with the same
        /// AfterRefresh subscribers as the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Returns the version of the process's entry assembly, not of the assembly that contains
        /// this class.
        /// </summary>
        public string GetVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Capability table for the driver: each listed operation maps to a fixed answer, and any
        /// operation not listed falls to default and is reported as unsupported. The following are
        /// answered false: document copies, day and month report copies, journal export, interval
        /// reports, inspection confirmation, DisplayBill and DisplayHtml.
        /// </summary>
        public bool IsPossible(Operation operation)
        {
            switch (operation)
            {
                case Operation.CopyDocument:
                    return false;
                case Operation.SaleBill:
                    return true;
                case Operation.PortOpen:
                    return true;
                case Operation.CopyDayReport:
                    return false;
                case Operation.CopyMonthReport:
                    return false;
                case Operation.ReadLastBillNo:
                    return true;
                case Operation.DayReport:
                    return true;
                case Operation.XReport:
                    return true;
                case Operation.MonthReport:
                    return true;
                case Operation.ReadLastBillDate:
                    return true;
                case Operation.ExportJournalToExternDevice:
                    return false;
                case Operation.CopyLastBill:
                    return true;
                case Operation.PrintIntervalReport:
                    return false;
                case Operation.CashIn:
                    return true;
                case Operation.CashOut:
                    return true;
                case Operation.OpenCashDrawer:
                    return true;
                case Operation.IsDrawerOpened:
                    return true;
                case Operation.PrintFreeText:
                    return true;
                case Operation.ConfirmInspectionRequest:
                    return false;
                case Operation.SetTime:
                    return true;
                case Operation.GetTestModeState:
                    return true;
                case Operation.DisplayShowText:
                    return true;
                case Operation.DisplayBill:
                    return false;
                case Operation.DisplayClear:
                    return true;
                case Operation.DisplayRunDemo:
                    return true;
                case Operation.DisplayData:
                    return true;
                case Operation.EKasaSend:
                    return true;
                case Operation.DisplayHtml:
                    return false;
                case Operation.EKasaUnprocessedRequests:
                    return true;
                case Operation.EKasa:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Brings editor visibility in line with the current settings: the serial fields for RS232,
        /// the network fields for TCPIP, and the service name for ControlService. If
        /// CommunicationType is neither RS232 nor TCPIP, all four connection fields are hidden.
        /// Call it after changing CommunicationType or ControlService.
        /// </summary>
        public void Refresh()
        {
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Speed", CommunicationType == CommunicationType.RS232);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Port", CommunicationType == CommunicationType.RS232);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "IpAddress", CommunicationType == CommunicationType.TCPIP);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TcpPort", CommunicationType == CommunicationType.TCPIP);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "NameService", ControlService);

            // The null check is needed because invoking an event with no subscribers throws;
            // handlers receive this object and EventArgs.Empty.
            if (AfterRefresh != null) AfterRefresh(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only SetConfigurationMode sets this field, and this class never resets it to false.
        /// </summary>
        private bool setConfigDefaults = false;
        public void SetConfigurationMode()
        {
            setConfigDefaults = true;
        }
    }
}
