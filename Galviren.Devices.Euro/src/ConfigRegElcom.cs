/*
 * Holds the settings for one cash register and decides, from the numeric value of its cash type,
 * which settings are shown and which operations are allowed. Property attributes place each
 * setting in a category and order for a property grid, and some hide it outright. Refresh
 * recomputes the visibility of several settings from CashType, CheckDateTime and CashInfo, then
 * raises AfterRefresh. IsPossible uses similar value thresholds on CashType to answer whether an
 * operation may run. Clone returns a shallow copy, so the copy shares reference members such as
 * DynamicAttributeManager and CashInfo with the original.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Galviren.UI;
using Tools.Text;
using Tools.ComponentModel.Design;
using Galviren.Models.Devices;
using Galviren.Models;
using Tools.Enums;
using System.Xml.Serialization;

namespace Galviren.Devices.Euro
{
    [ComVisible(false)]
    public class ConfigRegElcom : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
    {
        #region Categories

        /// <summary>
        /// The numeric prefixes on these category names set their order when categories are sorted
        /// by name, so "1. Základné" comes before "2. Zľavy", then "3." and "4.".
        /// </summary>
        public const string CategoryDiscount = "2. Zľavy";
        public const string CategoryBasic = "1. Základné";
        public const string CategoryExt = "3. Rozšírené";
        public const string CategoryCashInfo = "4. Informácie";

        #endregion

        /// <summary>
        /// The default of 38400 is one of the two values that ListProperty offers on Speed; the
        /// other is 9600.
        /// </summary>
        private int speed = 38400;

        /// <summary>
        /// Typ pokladnice
        /// </summary>
        private CashType cashType;

        /// <summary>
        /// Typ pokladnice
        /// </summary>
        [DisplayName("Typ reg. pokladnice")]
        [OrderProperty(100)]
        [Category(ConfigRegElcom.CategoryBasic)]
        [Browsable(true)]
        [Description("Typ registračnej pokladnice")]
        public CashType CashType
        {
            get { return cashType; }
            set 
			{ 
				// The value is stored first and then normalized, so seven variant enum values are
				// folded onto a base model. For example, setting EuroF100T_FISCAL stores
				// EuroF100T, and setting EuroF2100TE_v2_55 stores EuroF2100TE. The getter
				// therefore never returns any of these seven variants. CheckDateTime, Refresh and
				// IsPossible compare the numeric value of the normalized type, not of the value
				// that was assigned.
				cashType = value;

				if (cashType == CashType.EuroF2100TE_UNDEF)
					cashType = CashType.EuroF2100TE;
				else if (cashType == CashType.EuroF2100TE_v2_55)
					cashType = CashType.EuroF2100TE;
				else if (cashType == CashType.EuroF100T_FISCAL)
					cashType = CashType.EuroF100T;
				else if (cashType == CashType.EuroF200TX_FISCALOP2)
					cashType = CashType.EuroF200TX;
				else if (cashType == CashType.EuroF200TE_FISCALOP2)
					cashType = CashType.EuroF200TE;
				else if (cashType == CashType.EuroF2100TE_v2)
					cashType = CashType.EuroF2100TE;
				else if (cashType == CashType.EuroF200TX_v2)
					cashType = CashType.EuroF200TX;
			}
        }

        /// <summary>
        /// Rýchlosť
        /// </summary>
        [DisplayName("Rýchlosť")]
        [OrderProperty(120)]
        [Category(ConfigRegElcom.CategoryBasic)]
        [Browsable(true)]
        [Description("Komunikačná rýchlosť")]
        [ListProperty(9600, 38400)]
        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        /// <summary>
        /// The default is register number 1. The setter accepts values from 0 to 255.
        /// </summary>
        private int cashNo = 1;

        /// <summary>
        /// Číslo pokladnice
        /// </summary>
        [DisplayName("Číslo reg. pokladnice")]
        [OrderProperty(140)]
        [Category(ConfigRegElcom.CategoryBasic)]
        [Browsable(true)]
        [Description("Číslo registračnej pokladnice")]
        public int CashNo
        {
            get { return cashNo; }
            set 
			{ 
				// An out-of-range value is ignored without an error and the previous value stays.
				// For example, setting 300 leaves 1 in place, while setting 0 is accepted.
				if (value < 0 || value > 255) 
					return;

				cashNo = value; 
			}
        }

        /// <summary>
        /// The default is port 1. Unlike CashNo, this setter rejects 0 and accepts only values from
        /// 1 to 255.
        /// </summary>
        private int port = 1;

        /// <summary>
        /// Komunikačný port na zariadení
        /// </summary>
        [DisplayName("Port")]
        [OrderProperty(110)]
        [Category(CategoryBasic)]
        [Browsable(true)]
        [Description("Komunikačný port")]
        public int Port
        {
            get { return port; }
            set 
			{ 
				// A rejected value leaves the stored port unchanged and raises no error.
				if (value < 1 || value > 255) 
					return;

				port = value; 
			}
        }

        /// <summary>
        /// GetVersion returns this same backing field, so Version and GetVersion always agree.
        /// </summary>
        private string version = "2.2.0.0";

        /// <summary>
        /// Verzia software na zariadení
        /// </summary>
        [Browsable(false)]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// When this is false, the description says items are sent with their already discounted
        /// price instead of a separate discount item.
        /// </summary>
        bool sendDiscountItem = true;

        /// <summary>
        /// Zľava sa bude posielať ako položka
        /// </summary>
        [DisplayName("Posielať zľavu")]
        [OrderProperty(200)]
        [Category(CategoryDiscount)]
        [Browsable(true)]
        [Description("Zľava sa bude na zariadenie posielaľ ako položka. Ak túto možnosť nezvolíte, potom sa bude posielať k položkám už zľavnená cena.")]
        public bool SendDiscountItem
        {
            get { return sendDiscountItem; }
            set { sendDiscountItem = value; }
        }

        /// <summary>
        /// These timing values are in milliseconds, as their summaries state. They are hidden from
        /// the grid, so they can only be changed in code or by loading stored settings.
        /// </summary>
        int delayAfterAnswer = 0;

        /// <summary>
        /// Čakanie ms po každom príkaze poslaným do pokladnice 
        /// </summary>
        [Browsable(false)]
        public int DelayAfterAnswer
        {
            get { return delayAfterAnswer; }
            set { delayAfterAnswer = value; }
        }

        /// <summary>
        /// The property that exposes this field is named DelayAfterSale2, so serialized settings
        /// use that property name.
        /// </summary>
        int delayAfterSale = 100;

        /// <summary>
        /// Čakanie ms po každom príkaze pri predaji
        /// </summary>
        [Browsable(false)]
        public int DelayAfterSale2
        {
            get { return delayAfterSale; }
            set { delayAfterSale = value; }
        }

        int delayBeforeEndingSale = 800;

        /// <summary>
        /// Čakanie ms pred uzávierkou predaja
        /// </summary>
        [Browsable(false)]
        public int DelayBeforeEndingSale
        {
            get { return delayBeforeEndingSale; }
            set { delayBeforeEndingSale = value; }
        }

        /// <summary>
        /// The default communication timeout is 8000 ms. Its setter does not validate the value.
        /// </summary>
        int timeout = 8000;

        /// <summary>
        /// Timeout komunikacie
        /// </summary>
        [Browsable(false)]
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        /// <summary>
        /// The three drawer pulse settings below have no range checks. The "2 to 1000" stated for
        /// ImpulseTime is not enforced here.
        /// </summary>
        int delayBeforeImpulse = 20;
        /// <summary>
        /// Pauza pred otvaranim zasuvky (ms), v elcome modeli sa nepouziva
        /// </summary>
        [Browsable(false)]
        public int DelayBeforeImpulse
        {
            get { return delayBeforeImpulse; }
            set { delayBeforeImpulse = value; }
        }

        int impulseTime = 20;
        /// <summary>
        /// Cas impulzu min=2, max=1000, v elcome modeli sa nepoziva
        /// </summary>
        [Browsable(false)]
        public int ImpulseTime
        {
            get { return impulseTime; }
            set { impulseTime = value; }
        }

        int delayAfterImpulse = 20;
        /// <summary>
        /// Pauza po otvoreni zasuvky (ms), v elcome modeli sa nepouziva
        /// </summary>
        [Browsable(false)]
        public int DelayAfterImpulse
        {
            get { return delayAfterImpulse; }
            set { delayAfterImpulse = value; }
        }

        /// <summary>
        /// The decimal place settings are hidden, and AutomaticDecimalsControl controls whether
        /// they are set and checked automatically.
        /// </summary>
        int decimalsQuantity = 3;
        /// <summary>
        /// Kolko desatinnych miest sa vypisuje pri mnozstve
        /// </summary>
        [Browsable(false)]
        public int DecimalsQuantity
        {
            get { return decimalsQuantity; }
            set { decimalsQuantity = value; }
        }

        int decimalsDispPrice = 2;
        /// <summary>
        /// Kolko desatinnych miest sa vypisuje na displeji pri cene
        /// </summary>
        [Browsable(false)]
        public int DecimalsDispPrice
        {
            get { return decimalsDispPrice; }
            set { decimalsDispPrice = value; }
        }

        int decimalsShowPrice = 2;
        /// <summary>
        /// Kolko desatinnych miest sa vypisuje v bloku pri cene
        /// </summary>
        [Browsable(false)]
        public int DecimalsShowPrice
        {
            get { return decimalsShowPrice; }
            set { decimalsShowPrice = value; }
        }

        /// <summary>
        /// Rounding precision is separate from display and printing precision, so a price can be
        /// rounded to fewer places than it is shown with.
        /// </summary>
        int decimalsRoundPrice = 2;
        /// <summary>
        /// Kolko desatinnych miest sa pouziva pri zokruhlovani ceny (v CZ je to kvoli eurofickalizacii 1)
        /// </summary>
        [Browsable(false)]
        public int DecimalsRoundPrice
        {
            get { return decimalsRoundPrice; }
            set { decimalsRoundPrice = value; }
        }

        bool readLastBillNo = false;

        /// <summary>
        /// Pred predajom si zoberie posledne nacitane cislo dokladu zo zariadenia
        /// </summary>
        [Browsable(false)]
        public bool ReadLastBillNo
        {
            get { return readLastBillNo; }
            set { readLastBillNo = value; }
        }
        /// <summary>
        /// The field below starts at the same 5000 ms through its own literal, not through this
        /// constant, so changing one of them does not change the other.
        /// </summary>
        public const int ReadTimeoutDefault = 5000;

        int readTimeout = 5000;

        /// <summary>
        /// Kolko ms sa má čakať v každom cykle na odpoveď z pokladne pri testovaní komunikácie a pri čakaní na odpoveď pri predaji.
        /// </summary>
        [LocalizedDisplayName("FPro_TimeWaitAnsw")]
        [OrderProperty(418)]
        [Category(ConfigRegElcom.CategoryExt)]
        [LocalizedDescription("FPro_TimeWaitAnswDesc")]
        [Browsable(true)]
        public int ReadTimeout
        {
            get { return readTimeout; }
            set { readTimeout = value; }
        }

        /// <summary>
        /// This flag has no visible effect in this class; it is hidden from the grid.
        /// </summary>
        bool automaticDecimalsControl = true;

        /// <summary>
        /// Automaticke urcovanie a kontrola poctu desatinnych miest
        /// </summary>
        [Browsable(false)]
        public bool AutomaticDecimalsControl
        {
            get { return automaticDecimalsControl; }
            set { automaticDecimalsControl = value; }
        }

        bool controlSafeMode = true;

        /// <summary>
        /// Kontrolovať úsporný režim
        /// </summary>
        [DisplayName("Kontrolovať úsporný režim")]
        [OrderProperty(420)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Browsable(true)]
        [Description("Ak je na zariadení nastavený úsporný režim, nebude možné predávať kým nebude vypnutý.")]
        public bool ControlSafeMode
        {
            get { return controlSafeMode; }
            set { controlSafeMode = value; }
        }      

        bool checkDateTime = false;

        /// <summary>
        /// Kontrolovat cas
        /// </summary>
        [DisplayName("Kontrolovať čas")]
        [OrderProperty(430)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Browsable(true)]
        [Description("Definuje, či sa pred predajom bude kontrolovať, či má zariadenie správne nastavený čas.")]
        public bool CheckDateTime
        {
            // The getter combines the stored flag with the cash type. For example, with the flag
            // set to true and a type value of 11500, it returns false. The setter stores the flag
            // unchanged, so switching back to a type below 11000 makes the stored value visible
            // again.
            get { return (int)CashType < 11000 && checkDateTime; }
            set { checkDateTime = value; }
        }

        int checkDateTimeTolerance = 90;

        /// <summary>
        /// Tolerancia rozdielu casu (min.)
        /// </summary>
        [DisplayName(" └Tolerancia (min)")]
        [OrderProperty(440)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Browsable(true)]
        [Description("Tolerancia odchýlky od aktuálneho času. Odporúčame 90minút. Ak dáte menej ako 60minút, zákazník nebude môcť predávať po časovom prechode dokiaľ zariadenie nanastavý.")]
        public int CheckDateTimeTolerance
        {
            get { return checkDateTimeTolerance; }
            set 
			{ 
				// The accepted range is 0 to 300 minutes, and any other value is ignored. The
				// default of 90 matches the recommendation in the description.
				if (value < 0 || value > 300) 
					return;

				checkDateTimeTolerance = value; 
			}
        }

        /// <summary>
        /// The summary states that this setting does not work on Elcom devices, but the grid still
        /// shows it.
        /// </summary>
        bool deniedTotalPriceWithPaymentsDiff = false;

        /// <summary>
        /// Zakaze predaj, ak suma platidiel nedava presne sumu dokladu
        /// V elcome nefunguje
        /// </summary>
        [DisplayName("Nedovoliť dopĺňanie plat. sumy")]
        [OrderProperty(500)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("Ak z predajného systému neprídu presne definované platidlá pre doklad a vznikne rozdiel (kladný alebo záporný), predaj nebude povolený. Povolí sa predaj len ak platidlá presme vyhovujú dokladu alebo nie sú zadané žiadne platidlá.")]
        [Browsable(true)]
        public bool DeniedTotalPriceWithPaymentsDiff
        {
            get { return deniedTotalPriceWithPaymentsDiff; }
            set { deniedTotalPriceWithPaymentsDiff = value; }
        }

        private bool timeAutoCorrection = true;

        /// <summary>
        /// Refresh shows this option only when CheckDateTime is true and the type value is from
        /// 10000 to 11000 inclusive.
        /// </summary>
        [DisplayName(" └Automatická korekcia (od 5 do 90 minút)")]
        [OrderProperty(445)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("Automaticka korekcia času, ak sa zariadenie od počítača odchyľuje o viac ako 5 minút a menej ako 90 minút.")]
        [Browsable(true)]
        public bool TimeAutoCorrection
        {
            get { return this.timeAutoCorrection; }
            set { this.timeAutoCorrection = value; }
        }


        /// <summary>
        /// The lower bound defaults to 5 minutes and is not validated. It is hidden, and its value
        /// matches the "5" written in the TimeAutoCorrection display name.
        /// </summary>
        private int timeAutoCorrectionMin = 5;

        /// <summary>
        /// Tolerancia rozdielu casu (min.)
        /// </summary>
        [DisplayName("  └Dolná hranica (min)")]
        [OrderProperty(446)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("")]
        [Browsable(false)]
        public int TimeAutoCorrectionMin
        {
            get { return timeAutoCorrectionMin; }
            set 
			{
				timeAutoCorrectionMin = value;
			}
        }

        /// <summary>
        /// The upper bound defaults to 90 minutes and is not validated. Nothing here checks that it
        /// is at least TimeAutoCorrectionMin.
        /// </summary>
        private int timeAutoCorrectionMax = 90;

        /// <summary>
        /// Tolerancia rozdielu casu (min.)
        /// </summary>
        [DisplayName("  └Horná hranica (min)")]
        [OrderProperty(447)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("")]
        [Browsable(false)]
        public int TimeAutoCorrectionMax
        {
            get { return timeAutoCorrectionMax; }
            set 
			{
				timeAutoCorrectionMax = value;
			}
        }

        /// <summary>
        /// Refresh shows this option only for type values below 10000.
        /// </summary>
        bool controlFreeJournal = true;

        /// <summary>
        /// Kontrolovať volné miesto žurnálu
        /// </summary>
        [DisplayName("Kontrolovať voľné miesto žurnálu")]
        [OrderProperty(445)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("Po dennnej uzávierke sa bude kontrolovať zostávajúce voľné miesto v pamäti žurnálu a ak je menej ako nastavená percentuálna hranice, tak to oznámi obsluhe.")]
        [Browsable(true)]
        public bool ControlFreeJournal
        {
            get { return this.controlFreeJournal; }
            set { this.controlFreeJournal = value; }
        }

        /// <summary>
        /// The value is a percentage of free journal memory. Only values from 0 to 100 are
        /// accepted, and others are ignored. The default is 30.
        /// </summary>
        int controlFreeJournalTolerance = 30;

        /// <summary>
        /// Relacia % pri kontrole zaplnenia pamäti žurnálu
        /// </summary>
        [DisplayName(" └Min. voľné miesto (%)")]
        [OrderProperty(448)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("Definuje minumálne voľné miesto v pamäti žurnálu, pri ktorom ešte nebude hlásiť zaplnenú pamäť žurnálu. Ak sa pri dennej uzávierke zistí, že voľného miesta je pod túto hranicu, oznámi to obsluhe.")]
        [Browsable(true)]
        public int ControlFreeJournalTolerance
        {
            get { return controlFreeJournalTolerance; }
            set
            {
                if (value < 0 || value > 100)
                    return;

                controlFreeJournalTolerance = value;
            }
        }

        /// <summary>
        /// The display name and description are resource keys resolved by the Localized attributes,
        /// not literal text.
        /// </summary>
        int autoInvoicePaperCopy = 1;

        /// <summary>
        /// Ak sa tlaci faktura, tak kolko kopii sa bude tlacit
        /// </summary>
        [LocalizedDisplayName("FPro_CopyInvoice")]
        [OrderProperty(450)]
        [Category(ConfigRegElcom.CategoryExt)]
        [LocalizedDescription("FPro_CopyInvoiceDesc")]
        [Browsable(true)]
        public int AutoInvoicePaperCopy
        {
            get { return autoInvoicePaperCopy; }
            set { autoInvoicePaperCopy = value; }
        }

        /// <summary>
        /// The default is an empty string. The setter does not validate the value.
        /// </summary>
        private string externDisplayCodes = "";

        [DisplayName("Kód externého displeja")]
		[OrderProperty(510)]
        [Category(ConfigRegElcom.CategoryExt)]
        [Description("Kód externého displeja, na ktorom sa budú zobrazovať informácie o aktuálnom predaji.")]
        [Browsable(true)]
        public string ExternDisplayCodes
        {
            get { return externDisplayCodes; }
            set { externDisplayCodes = value; }
        }

        /// <summary>
        /// This property is excluded from XML and JSON serialization, so it is never restored with
        /// the other settings. Refresh shows it only when it is not null.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [DisplayName("Informácie o pokladni")]
		[OrderProperty(520)]
        [ReadOnly(true)]
        [Category(ConfigRegElcom.CategoryCashInfo)]
        [Description("Informácie o pokladni. Zobrazia sa až po teste komunikácie.")]
        [Browsable(true)]
        public CashInfo CashInfo { get; set; }

        #region IDynamicAttributeManager

        /// <summary>
        /// Raised as the last step of Refresh, after every visibility attribute has been set.
        /// </summary>
        public event AfterRefreshHandler AfterRefresh;

		/// <summary>
		/// This manager holds the per-instance attribute overrides that Refresh writes. Because it
		/// is excluded from serialization, the field initializer supplies a fresh manager for each
		/// new instance.
		/// </summary>
		private DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

        [Browsable(false)]
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public DynamicAttributeManager DynamicAttributeManager
        {
            get { return dynamicAttributeManager; }
            set { dynamicAttributeManager = value; }
        }

        /// <summary>
        /// The two flags split the type values into three ranges. Below 10000, isDM is true. Above
        /// 11000, isFT is true. From 10000 to 11000 inclusive, neither is true. For example, a
        /// value of 10500 with CheckDateTime true shows TimeAutoCorrection and
        /// CheckDateTimeTolerance but hides CashNo, Speed and the journal and safe mode settings. A
        /// value of 9000 shows those five and hides both time settings.
        /// </summary>
        public void Refresh()
        {
			bool isDM = (int)CashType < 10000;
			bool isFT = (int)CashType > 11000;

            // For isFT types, CheckDateTime already returns false, so the !isFT test agrees with
            // the getter. The !isDM test also hides these settings for types below 10000.
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "TimeAutoCorrection", CheckDateTime && !isDM && !isFT);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "CheckDateTimeTolerance", CheckDateTime && !isDM && !isFT);

            // CashNo, Speed, ControlSafeMode and the two journal settings are all shown only for
            // types below 10000.
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "CashNo", isDM);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "Speed", isDM);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "ControlSafeMode", isDM);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "ControlFreeJournal", isDM);
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "ControlFreeJournalTolerance", isDM);

            // CashInfo is shown only after something has assigned it. The description says this
            // happens after a communication test.
            DynamicAttributeManager.SetAttribute(DynamicAttributeType.Browse, this, "CashInfo", this.CashInfo != null);

            // The null-conditional call skips raising the event when no handler is subscribed.
            AfterRefresh?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies field values, so reference members are shared. Changing
        /// attributes through the copy's DynamicAttributeManager also affects the original until
        /// one of them is given a new manager.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public bool IsPossible(Operation operation)
        {
            // intervalova pokladnica
            bool isIN = (int)CashType > 11000;
           
            // the eKasa models (EuroEKasa); the others speak the binary protocol (EuroCash)
            bool isEKasa = (int)CashType > 10000;

            // Worked example: a type value of 10500 makes isEKasa true and isIN false. So
            // MonthReport, XReport and GetJournalMemoryState return false, CopyLastBill and
            // SetTime return true, and PrintIntervalReport returns false.
            switch (operation)
            {
                case Operation.SaleBill: return true;
                case Operation.DayReport: return true;
                case Operation.MonthReport: return !isEKasa;
                case Operation.XReport: return !isEKasa;
                case Operation.CopyLastBill: return isEKasa;
                case Operation.SetTime: return isEKasa;
                case Operation.OpenCashDrawer: return true;
                case Operation.ReadLastBillNo: return true;
                case Operation.CashIn: return true;
                case Operation.CashOut: return true;
                case Operation.GetJournalMemoryState: return !isEKasa;
                case Operation.DisplayShowText: return true;
                case Operation.DisplayClear: return true;
                case Operation.DisplayRunDemo: return true;
                case Operation.DisplayData: return true;
                case Operation.PrintIntervalReport: return isIN;

                // Any operation not listed above is reported as not possible.
                default: return false;
            }
        }

        public string GetVersion()
        {
            return version;
        }

        /// <summary>
        /// The body is empty, so calling this has no effect on the settings.
        /// </summary>
        public void SetConfigurationMode()
        {
        }
    }
}
