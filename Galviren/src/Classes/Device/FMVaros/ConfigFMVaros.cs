/*
 * Stores the settings for one FMVaros device as properties, covering the serial link, display
 * texts, discounts, number formatting, journal checks and printing options. Defaults come from
 * field initialisers, so a new instance is usable without further setup. Some properties carry
 * standard System.ComponentModel attributes (DisplayName, Category, Description, Browsable) that
 * shape how a property grid shows them. Almost every accessor just stores and returns a field. The
 * exception is the PrinterConfig getter, which builds a CashPrinterConfig on first read and picks
 * its drawer connector from PrinterType. For that reason PrinterType should be set before
 * PrinterConfig is first read.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Tools.ComponentModel.Design;
using Tools.ComponentModel;
using System.Runtime.InteropServices;
using Galviren.Classes.Device.CashPrinter;

using FT5000 = Galviren.Classes.Device.FT5000;
namespace Galviren.Classes.Device.FMVaros
{
    /// <summary>
    /// Kept out of COM, like the device status class.
    /// </summary>
    [ComVisible(false)]
    public class ConfigFMVaros
    {
        /// <summary>
        /// The leading spaces are part of the stored default; nothing here trims the text, pads it,
        /// or checks it against DisplayLength.
        /// </summary>
        private string displayDemoTextLine1 = "     VITAME VAS";
        /// <summary>
        /// Prvy riadok DemoText zobrazovany na displeji ked je zariadenie nevyuzity
        /// </summary>
        public string DisplayDemoTextLine1
        {
            get { return displayDemoTextLine1; }
            set { displayDemoTextLine1 = value; }
        }


        private string displayDemoTextLine2 = "   PRIJEMNY NAKUP";
        /// <summary>
        /// Druhy riadok DemoText zobrazovany na displeji ked je zariadenie nevyuzity
        /// </summary>
        public string DisplayDemoTextLine2
        {
            get { return displayDemoTextLine2; }
            set { displayDemoTextLine2 = value; }
        }


        /// <summary>
        /// This value is not enforced by either demo text setter, so a line longer than 20
        /// characters is stored unchanged.
        /// </summary>
        private int displayLength = 20;
        /// <summary>
        /// Dlzka DemoText zobrazovaneho na displeji ked je zariadenie nevyuzity
        /// </summary>
        public int DisplayLength
        {
            get { return displayLength; }
            set { displayLength = value; }
        }
  

        /// <summary>
        /// Only CategoryExt is used by the attributes in this class. The leading digits make an
        /// alphabetic sort of the category names follow their numbered order.
        /// </summary>
        public const string CategoryDiscount = "2. Zľavy";
        public const string CategoryBasic = "1. Základné";
        public const string CategoryExt = "3. Rozšírené";

        /// <summary>
        /// Several codes can be entered separated by commas, but the string is stored raw and
        /// nothing here splits or validates it. An empty string means no code is configured.
        /// </summary>
        private string externDisplayCodes = "";
        [DisplayName("Kód externého displeja")]
        [OrderProperty(412)]
        [Category(ConfigFMVaros.CategoryExt)]
        [Description("Kód externého displeja. Môžete zadať viac displejov a oddeliť ich čiarkou.")]
        [Browsable(true)]
        public string ExternDisplayCodes
        {
            get { return externDisplayCodes; }
            set { externDisplayCodes = value; }
        }


        /// <summary>
        /// The serial speed and port number are stored without validation; 115200 and port 1 are
        /// only the starting values.
        /// </summary>
        private int speed = 115200;
        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }
  

        private int port = 1;
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
  

        private bool discountShowPercentage;
        public bool DiscountShowPercentage
        {
            get { return discountShowPercentage; }
            set { discountShowPercentage = value; }
        }
  

        private string discountText = "Aplikovaná zľava";
        public string DiscountText
        {
            get { return discountText; }
            set { discountText = value; }
        }


        private string version = "1.2.0.0";
        public string Version
        {
            get { return version; }
            set { version = value; }
        }


        private bool accentSesitive = true;
        public bool AccentSesitive
        {
            get { return accentSesitive; }
            set { accentSesitive = value; }
        }

        /// <summary>
        /// The defaults of 5 and 90 match the range written into the TimeAutoCorrection display
        /// name. Changing the two bounds does not update that label text.
        /// </summary>
        private bool timeAutoCorrection = true;
        private int timeAutoCorrectionMin = 5;
        private int timeAutoCorrectionMax = 90;

        [DisplayName(" └Automatická korekcia (od 5 do 90 minút)")]
        [OrderProperty(445)]
        [Category(ConfigFMVaros.CategoryExt)]
        [Description("Automaticka korekcia času, ak sa zariadenie od počítača odchyľuje o viac ako 5 minút a menej ako 90 minút.")]
        [Browsable(true)]
        public bool TimeAutoCorrection
        {
            get { return timeAutoCorrection; }
            set { timeAutoCorrection = value; }
        }

        /// <summary>
        /// Browsable(false) hides both bounds from a property grid, but they stay public and can
        /// still be set in code.
        /// </summary>
        [DisplayName("  └Dolná hranica (min)")]
        [OrderProperty(446)]
        [Category(ConfigFMVaros.CategoryExt)]
        [Description("")]
        [Browsable(false)]
        public int TimeAutoCorrectionMin
        {
            get { return timeAutoCorrectionMin; }
            set { timeAutoCorrectionMin = value; }
        }

        [DisplayName("  └Horná hranica (min)")]
        [OrderProperty(447)]
        [Category(ConfigFMVaros.CategoryExt)]
        [Description("")]
        [Browsable(false)]
        public int TimeAutoCorrectionMax
        {
            get { return timeAutoCorrectionMax; }
            set { timeAutoCorrectionMax = value; }
        }
  
    
        private string memorySerialNumber;
        public string MemorySerialNumber
        {
            get { return memorySerialNumber; }
            set { memorySerialNumber = value; }
        }


        /// <summary>
        /// Date and time checking is on by default, with a tolerance of 90. The unit of the
        /// tolerance is not stated here.
        /// </summary>
        private bool checkDateTime = true;
        public bool CheckDateTime
        {
            get { return checkDateTime; }
            set { checkDateTime = value; }
        }
  

        private int checkDateTimeTolerance = 90;
        public int CheckDateTimeTolerance
        {
            get { return checkDateTimeTolerance; }
            set { checkDateTimeTolerance = value; }
        }

 
        
        /// <summary>
        /// Stored as a bare integer with a default of 2; nothing here limits it to particular
        /// values.
        /// </summary>
        private int handshaking = 2;
        public int Handshaking
        {
            get { return handshaking; }
            set { handshaking = value; }
        }

        private int portDelayTime;
        public int PortDelayTime
        {
            get { return portDelayTime; }
            set { portDelayTime = value; }

        }

        private int printerTypeIndex;
        public int PrinterTypeIndex
        {
            get { return printerTypeIndex; }
            set { printerTypeIndex = value; }

        }

        private bool extendedReportMode;
        public bool ExtendedReportMode
        {
            get { return extendedReportMode; }
            set { extendedReportMode = value; }
        }


        /// <summary>
        /// A new configuration starts in fiscal sale mode.
        /// </summary>
        private FMVarosSaleMode saleMode = FMVarosSaleMode.Fiscal;
        public FMVarosSaleMode SaleMode
        {
            get { return saleMode; }
            set { saleMode = value; }
        }
  

        private bool printItemsTitle = true;
        public bool PrintItemsTitle
        {
            get { return printItemsTitle; }
            set { printItemsTitle = value; }
        }
        

        private bool openBoxBeforeSale = true;
        public bool OpenBoxBeforeSale
        {
            get { return openBoxBeforeSale; }
            set { openBoxBeforeSale = value; }
        }

        private bool discountOnEndOfBill;
        public bool DiscountOnEndOfBill
        {
            get { return discountOnEndOfBill; }
            set { discountOnEndOfBill = value; }
        }


        private bool printCodeGoods;
        public bool PrintCodeGoods
        {
            get { return printCodeGoods; }
            set { printCodeGoods = value; }
        }

        private bool printCodeAlone = true;
        public bool PrintCodeAlone
        {
            get { return printCodeAlone; }
            set { printCodeAlone = value; }
        }

        /// <summary>
        /// Each Decimals value has a matching Show value, both defaulting to the same number (2 for
        /// prices, 3 for quantity). Nothing keeps the Show value at or below its pair.
        /// </summary>
        private int decimalsItemPrice = 2;
        public int DecimalsItemPrice
        {
            get { return decimalsItemPrice; }
            set { decimalsItemPrice = value; }

        }

        private int decimalsItemPriceShow = 2;
        public int DecimalsItemPriceShow
        {
            get { return decimalsItemPriceShow; }
            set { decimalsItemPriceShow = value; }
        }
  

        private int decimalsPrice = 2;
        public int DecimalsPrice
        {
            get { return decimalsPrice; }
            set { decimalsPrice = value; }
        }
  

        private int decimalsPriceShow = 2;
        public int DecimalsPriceShow
        {
            get { return decimalsPriceShow; }
            set { decimalsPriceShow = value; }
        }
  

        private int decimalsQuantity = 3;
        public int DecimalsQuantity
        {
            get { return decimalsQuantity; }
            set { decimalsQuantity = value; }
        }
  

        private int decimalsQuantityShow = 3;
        public int DecimalsQuantityShow
        {
            get { return decimalsQuantityShow; }
            set { decimalsQuantityShow = value; }
        }
  

        private bool showCurrencySymbolOnItem = true;
        public bool ShowCurrencySymbolOnItem
        {
            get { return showCurrencySymbolOnItem; }
            set { showCurrencySymbolOnItem = value; }
        }
  

        private int decimalsPaymentShow = 2;
        public int DecimalsPaymentShow
        {
            get { return decimalsPaymentShow; }
            set { decimalsPaymentShow = value; }
        }


        private bool printQuantityUnitOnBill;
        public bool PrintQuantityUnitOnBill
        {
            get { return printQuantityUnitOnBill; }
            set { printQuantityUnitOnBill = value; }
        }


        /// <summary>
        /// This property is marked obsolete, yet the PrinterConfig getter still reads it to choose
        /// the drawer connector. It therefore still affects behaviour until PrinterConfig has been
        /// created.
        /// </summary>
        private PrinterType printerType = PrinterType.Epson4_2;
        [Obsolete("Presmerovane na PrinterConfig.Drawer....nieco")]
        public PrinterType PrinterType
        {
            get { return printerType; }
            set { printerType = value; }
        }


        
        private PrintMode printMode = PrintMode.TwoLine;
        public PrintMode PrintMode
        {
            get { return printMode; }
            set { printMode = value; }
        }


        /// <summary>
        /// Defaults to connection through the printer. This value is stored separately from
        /// PrinterConfig.DrawerConnectorType, and nothing here keeps the two in step.
        /// </summary>
        private FT5000.CashDrawerConnection cashDrawerConnection = FT5000.CashDrawerConnection.Printer;
        public FT5000.CashDrawerConnection CashDrawerConnection
        {
            get { return cashDrawerConnection; }
            set { cashDrawerConnection = value; }
        }


        private int numberOfPriceDigitsOnBill = 4;
        public int NumberOfPriceDigitsOnBill
        {
            get { return numberOfPriceDigitsOnBill; }
            set { numberOfPriceDigitsOnBill = value; }
        }


        private bool printUnitText = true;
        public bool PrintUnitText
        {
            get { return printUnitText; }
            set { printUnitText = value; }
        }

        private bool cutName;
        public bool CutName
        {
            get { return cutName; }
            set { cutName = value; }
        }


        private bool cutCode;
        public bool CutCode
        {
            get { return cutCode; }
            set { cutCode = value; }
        }


        /// <summary>
        /// Discount items are sent by default, but not as text. SendDiscountItemAsText starts
        /// false.
        /// </summary>
        private bool sendDiscountItem = true;
        public bool SendDiscountItem
        {
            get { return sendDiscountItem; }
            set { sendDiscountItem = value; }
        }


        private bool sendDiscountItemAsText;
        public bool SendDiscountItemAsText
        {
            get { return sendDiscountItemAsText; }
            set { sendDiscountItemAsText = value; }
        }


        private bool discountShowNegative;
        public bool DiscountShowNegative
        {
            get { return discountShowNegative; }
            set { discountShowNegative = value; }
        }
        
        /// <summary>
        /// Hidden from a property grid; as an auto-property it defaults to false.
        /// </summary>
        [Browsable(false)]
        public bool HideDPHTitleOnDiscount { get; set; }


        private int defaultDigitsPrice = 6;
        public int DefaultDigitsPrice
        {
            get { return defaultDigitsPrice; }
            set { defaultDigitsPrice = value; }
        }



        /// <summary>
        /// The backing fields sit further down, but field initialisers run before any accessor, so
        /// the defaults of true and 5000 apply from construction. These properties have no Category
        /// attribute, unlike the time correction entries.
        /// </summary>
        [DisplayName("Kontrolovať voľné miesto žurnálu")]
        [OrderProperty(530)]
        [Description("")]
        [Browsable(true)]
        public bool ControlFreeJournal
        {
            get { return controlFreeJournal; }
            set { controlFreeJournal = value; }
        }

        [DisplayName(" └Min. počet zostavajucih dokladov")]
        [OrderProperty(540)]
        [Description("")]
        [Browsable(true)]
        public int ControlFreeJournalTolerance
        {
            get { return controlFreeJournalTolerance; }
            set { controlFreeJournalTolerance = value; }
        }
  

        private bool controlFreeJournal = true;
        private int controlFreeJournalTolerance = 5000;


        /// <summary>
        /// An empty default means no banner is configured; the text is stored as given.
        /// </summary>
        private string nonFiscalDocumentBanner = "";
        [DisplayName("Hlavička nefiskálneho odokaldu")]
        [OrderProperty(460)]
        [Description("Hlavička nefiskálneho dokladu, ktorá sa celá vytlačí na začiatku každého nefiskálneho dokladu.")]
        [Browsable(true)]
        public string NonFiscalDocumentBanner
        {
            get { return nonFiscalDocumentBanner; }
            set { nonFiscalDocumentBanner = value; }
        }

        private string nonFiscalDocumentFoot = "";
        [DisplayName("Päta nefiskálneho odokaldu")]
        [OrderProperty(470)]
        [Description("Päta nefiskálneho dokladu, ktorá sa celá vytlačí na konci každého nefiskálneho dokladu.")]
        [Browsable(true)]
        public string NonFiscalDocumentFoot
        {
            get { return nonFiscalDocumentFoot; }
            set { nonFiscalDocumentFoot = value; }
        }

        /// <summary>
        /// Null means no payment number is configured. This property shares order value 530 with
        /// PaymentPartialNo and the journal check, so those entries have no distinct order relative
        /// to each other.
        /// </summary>
        [DisplayName("Číslo platidla výdavku")]
        [OrderProperty(530)]
        [Description("")]
        [Browsable(true)]
        public int? PaymentCashBackNo { get; set; }


        [DisplayName("Číslo platidla splatok")]
        [OrderProperty(530)]
        [Description("")]
        [Browsable(true)]
        public int? PaymentPartialNo { get; set; }


        /// <summary>
        /// Defaults to 2000; the value is stored without a range check.
        /// </summary>
        private int readTimeout = 2000;
        public int ReadTimeout
        {
            get { return readTimeout; }
            set { readTimeout = value; }
        }
  

        /// <summary>
        /// Starts null and is filled lazily by the getter, so code reading the field directly can
        /// see null while the property never returns null.
        /// </summary>
        private CashPrinterConfig printerConfig;
        public CashPrinterConfig PrinterConfig
        {
            get {
                // The config is built only once. Later changes to PrinterType do not reach an
                // existing config, but assigning null through the setter makes the next read
                // rebuild it from the current PrinterType.
                if (printerConfig == null)
                {
                    // Only Epson4_5 or Star4_5 select ToCashPrinter; every other type selects
                    // FT5000. With the default Epson4_2, for example, the condition is false and
                    // the connector becomes FT5000. The line lengths are fixed at 54 for font B
                    // and 40 for font A.
                    printerConfig = new CashPrinterConfig()
                    {
                        AdvancedSettings = true,
                        CommType = CashPrinterCommType.RS232,
                        CashPrinterType = CashPrinterType.NoSet,
                        DrawerConnectorType = this.PrinterType == Classes.PrinterType.Epson4_5 || this.PrinterType == Classes.PrinterType.Star4_5 ? CashPrinter.DrawerConnectorType.ToCashPrinter : CashPrinter.DrawerConnectorType.FT5000,
                        FontBLineLength = 54,
                        FontALineLength = 40

                    };
                }
                return printerConfig; 
            }
            // Any instance is accepted as is, and its settings are not merged with the lazy
            // defaults.
            set { printerConfig = value; }
        }
  

        /// <summary>
        /// Defaults to true and is stored with no other logic.
        /// </summary>
        private bool printNotValidPaper = true;
        public bool PrintNotValidPaper
        {
            get { return printNotValidPaper; }
            set { printNotValidPaper = value; }
        }


        /// <summary>
        /// The default of 0 adds no wait. The description recommends 500 when formatted texts are
        /// printed with items, and the display name gives the unit as milliseconds.
        /// </summary>
        private int printTextDelay = 0;
        [DisplayName("Čakať X ms po formatovanem texte")]
        [OrderProperty(470)]
        [Description("Niekedy je potrebné na zariadenie čakať ak sa tlačia formatovane doplnkove texty s položkami. Odporučaná hodnota 500")]
        [Browsable(true)]
        public int PrintTextDelay
        {
            get { return printTextDelay; }
            set { printTextDelay = value; }
        }
  




    }
}
