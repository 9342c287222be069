/*
 * Declares nested helpers and protocol enums for the Efox driver. PaymentFilters holds small
 * predicate and selector methods over bill payments, bill items and discount items, written to be
 * passed as delegates to filters and sums. VatIdMatcher keeps one VAT entry in a field and tests
 * discount items against it, so the field must be set before the match method is used. The enums
 * give named codes for receipts, customer IDs, registration and transaction states, dates, font
 * groups, barcode widths, format profiles, printer states and adjustments; many declare explicit
 * values, so those codes stay fixed if members are reordered.
 */
using System;
using System.ComponentModel;
using Galviren.Comm;
using Galviren.Models;
using Galviren.Models.Devices;
using Tools.ComponentModel;

namespace Galviren.Devices.Efox
{
    public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, System.IDisposable, ICash,
                        ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog
    {
        [Serializable]
        private sealed partial class PaymentFilters
        {
            /// <summary>
            /// Makes cash-back count against the total: a CashBack payment of 10 returns -10, and
            /// any other medium of 10 returns 10. Summing this over all payments gives the net
            /// amount paid.
            /// </summary>
            internal decimal SignedPaymentValue(Bill.Payment x)
            {
                return (x.MediumOfPayment == MediumOfPayment.CashBack ? -1 : 1) * x.PaymentValue;
            }

            /// <summary>
            /// Returns true for every medium except CreditCard, including Rounding and CashBack.
            /// </summary>
            internal bool IsPaymentNotType2(Bill.Payment x)
            {
                return x.MediumOfPayment != MediumOfPayment.CreditCard;
            }

            /// <summary>
            /// Selector for summing or projecting the cash amount of each discount item.
            /// </summary>
            internal decimal GetDiscountCash(DiscountItem x)
            {
                return x.DiscountCash;
            }

            /// <summary>
            /// Keeps only payments that add real tender. Rounding and CashBack are dropped whatever
            /// their sign, and so is any other medium whose value is zero or negative. For example,
            /// cash 5 gives true, cash 0 gives false and CashBack 5 gives false.
            /// </summary>
            internal bool IsPositiveCountedPayment(Bill.Payment x)
            {
                return x.MediumOfPayment != MediumOfPayment.Rounding && x.PaymentValue > 0m && x.MediumOfPayment != MediumOfPayment.CashBack;
            }

            /// <summary>
            /// Exact complement of IsRegularItem, so each bill item matches exactly one of the two.
            /// </summary>
            internal bool IsSpecialItem(BillItem x)
            {
                return x.ItemType == ItemType.TotalSumar;
            }

            /// <summary>
            /// Matches every item type except TotalSumar; use it with IsSpecialItem to split a
            /// bill's items into two disjoint sets.
            /// </summary>
            internal bool IsRegularItem(BillItem x)
            {
                return x.ItemType != ItemType.TotalSumar;
            }
        }

        /// <summary>
        /// Holds a VAT entry so that a match can be expressed as an instance-method predicate over
        /// discount items.
        /// </summary>
        private sealed class VatIdMatcher
        {
            /// <summary>
            /// Read on every call to MatchesVatEntry, so assign it before the matcher is used as a
            /// filter.
            /// </summary>
            public VatEntry discountVatEntry;

            public VatIdMatcher()
            {
            }

            /// <summary>
            /// Compares only VatId. Two entries that differ in other fields but share an id count
            /// as a match.
            /// </summary>
            internal bool MatchesVatEntry(DiscountItem x)
            {
                return x.DiscountDph.VatId == discountVatEntry.VatId;
            }
        }

        /// <summary>
        /// Numbering starts at 1 and has no zero member, so default(FiscalCustomerId) is not a
        /// named value.
        /// </summary>
        private enum FiscalCustomerId
        {
            // ákaznk identifikaný pomocou IÈO, alebo dôchodca s PIN, alebo ÚPSVR, alebo v inom ísle, alebo s priradeným iným
            // spôsobom úhrady (napr. v tam¾jete)
            FP_CIT_ICO = 1,
            FP_CIT_DIC,         // ktorý identifikuje daòový subjekt
            FP_CIT_IC_DPH,      // s IÈ DPH
            FP_CIT_INE          // inej identity zákazníka
        }

        /// <summary>
        /// Starts at 1 with no zero member. The later members take 2 to 5 implicitly, so inserting
        /// a member would shift their codes.
        /// </summary>
        private enum FiscalParagonType
        {
            FP_PAR_SALE = 1,    // predaj
            FP_PAR_RETURN,      // vrátenie predaja
            FP_PAR_CORRECTION,
            FP_PAR_INVOICE,     // faktúra
            FP_PAR_INVOICE_RTN  // faktúra, vrátenie predaja
        }

        /// <summary>
        /// Starts at 1; the later members are 2 and 3.
        /// </summary>
        private enum FiscalReceiptRefType
        {
            FP_RRT_UID = 1,     // referencia na UID
            FP_RRT_OKP,         // referencia na OKP
            FP_RRT_RCPTNUM      // na úètenku v aktuálne otvorenej denej uzávierke (na èíslo)
        }

        /// <summary>
        /// Every value is explicit, and they are not in declaration order: 5 sits between 2 and 3.
        /// Reordering the declarations does not change the codes, but editing a value does.
        /// </summary>
        private enum FiscalReceiptType
        {
            FP_RT_SALES = 1,    // predaj
            FP_RT_REFUND = 2,       // vrátenie predaja
            FP_RT_SIMPLE_INVOICE = 5,   // 4.4.0-FP-PMU-09 - jednoduchá faktúra
            FP_RT_CASH_IN = 3,      // deposit  4.2.1 Vklad v hotovosti
            FP_RT_CASH_OUT = 4,      // withdrawal  4.2.2 Výber v hotovosti
            FP_RT_SINGLE_PURPOSE_VOUCHER = 6 // 4.4.1 - FP-PMU-27 - voucher
        }

        /// <summary>
        /// Unlike the fiscal enums above, this one starts at 0 and counts up to 3.
        /// </summary>
        private enum InspectionRequestType
        {
            FP_INSPRQ_FIRED = 0,
            FP_INSPRQ_BACK_BAT_LOW,
            FP_INSPRQ_SCHEDULED,
            FP_INSPRQ_FM_SATUR,
        }

        private enum JournalType
        {
            None = 0,
            Text,
            Binary
        }

        /// <summary>
        /// The first five message kinds take 1 to 5, while NonFiscal is set apart at 100.
        /// </summary>
        private enum MessageType { None = 0, FREE_TEXT1, FREE_TEXT2, EMPTY_LINE, DASH_LINE, DOT_LINE, NonFiscal = 100 }

        /// <summary>
        /// Each member carries a LocalizedDescription, so a status can be turned into readable
        /// text. FP_NONE (0) is the fallback for a value that maps to no status.
        /// </summary>
        public enum AuthRegistStatus
        {
            [LocalizedDescription("Zlá návatová hodnota od zariadenia")]
            FP_NONE = 0,
            [LocalizedDescription("Doklad bol úspešne zaregistrovaný do systému eKasa")]
            FP_TARS_REGISTERED = 1, // úspešne zaregistrovaný v systéme eKasa
            [LocalizedDescription("Registrácia dokladu v systéme eKasa nebola začatá.")]
            FP_TARS_REG_NOT_STARTED = 2, // registrácia v systéme eKasa nebola začatá
            [LocalizedDescription("Process registrácie dokladu v systéme eKasa alebo tlač údajov z tejto registrácie nebola dokončená")]
            FP_TARS_REG_IN_PROGRESS = 3, // proces registrácie ešte nebol dokonèený (v tomto stave nieje možné zavolaním endFiscalReceipt dokonči ani zruši registráciu v ChDÚ, je potrebné poèka, kým bude registrácia dokonèená)
            [LocalizedDescription("Doklad bol odpamätaný v ChDÚ a do eKasa bude zaregistrovaný dodatočne. Dôvod odloženia - FP nie je pripojený do internetu")]
            FP_TARS_SUSP_OFFLINE = 4,
            [LocalizedDescription("Doklad bol odpamätaný v ChDÚ a do eKasa bude zaregistrovaný dodatočne. Dôvod odloženia - komunikácia so serverom eKasa zlyhala")]
            FP_TARS_SUSP_NO_ACCESS = 5,
            [LocalizedDescription("Doklad bol odpamätaný v ChDÚ a do eKasa bude zaregistrovaný dodatočne. Dôvod odloženia - počas komunikácie bola prekročená medzná doba odozvy")]
            FP_TARS_SUSP_TIMEOUT = 6, // neúspenná registrácia, doba odozvy bola prekroèená
            [LocalizedDescription("Doklad bol zamietnutý serverom eKasa, dôvod zamietnutia je uvedený v parametroch eKasaErrorCode a eKasaErrorText")]
            FP_TARS_REJECTED = 7,   // doklad bol zamietnutý serverom eKasa (v prípade chyby 3.3.2, 3.3.4, .., 3.3.8, 3.4.4, .., 3.4.9 a 3.7.10)
            [LocalizedDescription("Stav registrácie dokladu na serveri eKasa nie je známy kvôli chybe komunikácie s ChDÚ, pre zistenie stavu registrácie a dokončenie celého procesu je nutné zavolať príkaz endFiscalReceipt znova")]
            FP_TARS_UNKNOWN = 8,    // stav dokladu nie je známy (v tomto prípade nieje možné doklad zruši príkazom resetPrinter, je potrebné zavola endFiscalReceipt)
            [LocalizedDescription("Počas komunikácie s ChDÚ došlo k neočakávanej chybe, doklad je nutné zrušiť volaním príkazu resetPrinter")]
            FP_TARS_INTERNAL_ERROR = 9,// vnútorná chyba ChDÚ, doklad je potrebné zrui volaním príkazu resetPrinter
        }


        /// <summary>
        /// None (0) sits outside the FP_TS codes, which run from 1 to 6.
        /// </summary>
        private enum TransactionStatus
        {
            None = 0,
            FP_TS_UNKNOWN = 1, // stav transakcie je nezámy (napr. stav komunikácie)
            FP_TS_DONE,        // transakcia bola dokonèená (napr. doklad bol úspešne registrovaný)
            FP_TS_ABORTED,     // transakcia bola odmietnutá (napr. doklad bol odmietnutý serverom eKasa)
            FP_TS_VOIDED,      // transakcia bola zrušená (napr. doklad bol zrušený odberate¾om, pokladníkom alebo obsluhou)
            FP_TS_FAILED,      // neoèakávaná chyba
            FP_TS_STARTED      // transakcia bola úspešne naštartovaná
        }


        private enum VatEntryType
        {
            None = 0,
            FP_VF_NORMAL = 1, // daòový subjekt
            FP_VF_NONTAXABLE, // nemá daòový subjekt
            FP_VF_CONTAINER, // nemá daòový subjekt, pod¾a prílohy è.1 zákona è.296/2008 Z.z.
            FP_VF_UNUSED,  // vrátenie už nepoužitých služieb
            FP_VF_SIMPINVOICE // 4.4.0-FP-PMU-09
        }

        /// <summary>
        /// None is 0 and the FP_DT codes run from 1 to 10 in declaration order.
        /// </summary>
        public enum DateType
        {
            None = 0,
            FP_DT_CONF = 1,
            FP_DT_EOD,
            FP_DT_RESET,
            FP_DT_RTC,
            FP_DT_VAT,
            FP_DT_START,
            FP_DT_RECEIPT,
            FP_DT_FM_FIRST,
            FP_DT_FM_LAST,
            FP_DT_SETTING_LIMIT
        }

        /// <summary>
        /// Browsable marks which groups a property browser exposes. Implicit numbering gives 1 to
        /// 19, then 21, 23 and 24 are explicit, so 20 and 22 have no member. None is declared last
        /// but still has the value 0.
        /// </summary>
        public enum FontAttributeGroup
        {
            [Browsable(true), LocalizedDescription("Fiskálny doklad - hlavička")]
            FP_FAG_HEADER = 1,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - DIČ a IČO")]
            FP_FAG_TPN,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - DKP pokladnice")]
            FP_FAG_PRINTER_ID,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - Identifikátor transakcie")]
            FP_FAG_TRANSACTION_ID,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - Položka - predaj")]
            FP_FAG_ITEM,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - Položka - vrátenie")]
            FP_FAG_REFUND,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - Položka - zľava")]
            FP_FAG_ADJUSTMENT,
            [Browsable(false), LocalizedDescription("Fiskálny doklad - Položka - skupinová zľava")]
            FP_FAG_PACKAGE,
            [Browsable(false), LocalizedDescription("Text na účtenke")]
            FP_FAG_MESSAGE,
            [Browsable(false), LocalizedDescription("Položka - zrušenie položky")]
            FP_FAG_VOID,
            [Browsable(false), LocalizedDescription("Fiskálny doklad - medzisúčet")]
            FP_FAG_SUBTOTAL,
            [Browsable(false), LocalizedDescription("Fiskálny doklad - zrušenie dokladu")]
            FP_FAG_REC_VOID,
            [Browsable(false), LocalizedDescription("Fiskálny doklad - platidlo")]
            FP_FAG_PAYMENT,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - výdavok")]
            FP_FAG_CHANGE,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - daňový sumár")]
            FP_FAG_VAT_SUMMARY,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - výsledná hodnota nákupu")]
            FP_FAG_TOTAL,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - dátum a čas")]
            FP_FAG_DATE_TIME,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - pätička")]
            FP_FAG_TRAILER,
            [Browsable(true), LocalizedDescription("Fiskálny doklad - Položka - vklad/výber")]
            FP_FAG_CASH_IN_OUT,
            [Browsable(false), LocalizedDescription("Nefiskáklny doklad")]
            FP_FAG_NONFISCAL_LINE = 21,
            [Browsable(false), LocalizedDescription("Pri korekcii poloziek")]
            FP_FAG_CORRECTION = 23,
            [Browsable(false), LocalizedDescription("Identifikačné údaje")]
            FP_FAG_IDENTITY_DATA = 24,
            [Browsable(true), LocalizedDescription("Nenastavené")]
            None = 0
        }


        /// <summary>
        /// None (0) means automatic width, and the FC_BC members take 1 to 5. Per the descriptions,
        /// a wider element allows fewer Code39 characters.
        /// </summary>
        public enum BarCodeWidthType
        {
            [LocalizedDescription("Automaticky")]
            None = 0,
            [LocalizedDescription("Element 0,282mm (Code39 max. 15 znakov)")]
            FC_BC_282,
            [LocalizedDescription("Element 0,423mm (Code39 max. 9 znakov)")]
            FC_BC_423,
            [LocalizedDescription("Element 0,564mm (Code39 max. 6 znakov)")]
            FC_BC_564,
            [LocalizedDescription("Element 0,706mm (Code39 max. 4 znakov)")]
            FC_BC_706,
            [LocalizedDescription("Element 0,847mm (Code39 max. 3 znakov)")]
            FC_BC_847
        }

        /// <summary>
        /// Has no zero member, so an uninitialised FPFormatProfile field holds 0, which matches
        /// none of the four profiles.
        /// </summary>
        public enum FPFormatProfile
        {
            [Browsable(true), LocalizedDescription("Jednoriadkový")]
            FP_FP_Compressed = 1,
            [Browsable(true), LocalizedDescription("Dvojriadkový")]
            FP_FP_Expanded,
            [Browsable(true), LocalizedDescription("Riadky podľa potreby")]
            FP_FP_Optimized,
            [Browsable(true), LocalizedDescription("Riadky podľa potreby (bez jedn. cien)")]
            FP_FP_Reduced
        }

        /// <summary>
        /// None is 0 and the states run from MONITOR (1) to PROGRESS (8) in declaration order.
        /// </summary>
        private enum PrinterState
        {
            None = 0,
            MONITOR = 1,
            RECEIPT,
            RECEIPT_TOTAL,
            RECEIPT_ENDING,
            NONFISCAL,
            REPORT,
            LOCKED,
            PROGRESS,
        }

        /// <summary>
        /// None is 0, DISCOUNT is 1 and SURCHARGE is 2.
        /// </summary>
        private enum AdjustmentType { None = 0, DISCOUNT = 1, SURCHARGE }
    }
}
