/*
 * Declares the numeric codes used by the Elfp device class: private enums for customer identifier
 * kinds, paragon and receipt kinds, receipt references, inspection requests, journal, message and
 * printer states, transaction statuses and VAT entry kinds, plus one public enum of font attribute
 * groups. Being private, most of these enums can be used only inside Elfp. Most start from an
 * explicit value, so each code is fixed by its integer rather than by where it sits in the list.
 */
using System.Windows.Forms;

using System.Collections.Concurrent;

using System.ComponentModel;
using System.Runtime.InteropServices;

using Tools.ObjectList;
using Tools.ConvertObjects;
using Tools.Serial;
using Tools.EET;
using Tools.Enums;
using Tools.Text;
using Tools.Xml;
using Tools.Printers.Device;
using Tools.Exception;
using Tools.ExceptionEET;

using EETControllerEnums = Tools.EET;
using EETControllerClasses = Tools.EET;

namespace Galviren.Classes.Device.Elfp
{
  public partial class Elfp : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation
  {
    #region enum

    /// <summary>
    /// Starts at 1 with no zero member, so ICO is 1, DIC 2, IC_DPH 3 and INE 4.
    /// </summary>
    private enum FiscalCustomerId
    {
      FP_CIT_ICO = 1,
      FP_CIT_DIC,
      FP_CIT_IC_DPH,
      FP_CIT_INE
    }

    /// <summary>
    /// Counts from 1, so sale is 1 and corrective invoice is 5.
    /// </summary>
    private enum FiscalParagonType
    {
      FP_PAR_SALE = 1,    // Predaj
      FP_PAR_RETURN,      // Vrátenie tovaru 
      FP_PAR_CORRECTION,  // Prenos obratu
      FP_PAR_INVOICE,     // Faktúra
      FP_PAR_INVOICE_RTN, // Opravná faktúra
    }

    [ComVisible(false)]
    private enum FiscalReceiptRefType
    {
      /// <summary>
      /// Reference kinds run UID 1, OKP 2 and receipt number 3.
      /// </summary>
      FP_RRT_UID = 1,
      FP_RRT_OKP,
      FP_RRT_RCPTNUM
    }

    [ComVisible(false)]
    private enum FiscalReceiptType
    {
      /// <summary>
      /// Values are assigned explicitly. CASH_OUT is declared after SIMPLE_INVOICE yet holds 4, so
      /// the codes run sales 1, refund 2, cash in 3, cash out 4, simple invoice 5 and voucher 6.
      /// Reordering these lines changes nothing, but changing a number changes the code.
      /// </summary>
      FP_RT_SALES = 1,
      FP_RT_REFUND,
      FP_RT_CASH_IN = 3,
      FP_RT_SIMPLE_INVOICE = 5,
      FP_RT_CASH_OUT = 4,
      FP_RT_SINGLE_PURPOSE_VOUCHER = 6,    //* jednoúčelová kupon
    }

    [ComVisible(false)]
    private enum InspectionRequestType
    {
      /// <summary>
      /// Fired is 0, and the other reasons follow as 1 to 3.
      /// </summary>
      FP_INSPRQ_FIRED = 0,
      FP_INSPRQ_BACK_BAT_LOW = 1,    // Výmena batérie pre hodiny
      FP_INSPRQ_SCHEDULED = 2,       // Periodická revízia
      FP_INSPRQ_FM_SATUR = 3,        // Fiškálna pamäť čoskoro skončí
    }

    [ComVisible(false)]
    private enum JournalType
    {
      None = 0,  // Nie je možné
      Text,      // Čitateľný text
      Binary     // Binárny dáta pre periodickú továrenskú analýzu
    }

    [ComVisible(false)]
    private enum MessageType
    {
      None = 0,
      FREE_TEXT1,
      FREE_TEXT2,
      EMPTY_LINE,
      DASH_LINE,
      DOT_LINE,
      /// <summary>
      /// NonFiscal is set to 100, well apart from the line kinds 1 to 5, so it cannot coincide with
      /// them.
      /// </summary>
      NonFiscal = 100
    }

    [ComVisible(false)]
    private enum PrinterState
    {
      /// <summary>
      /// None is 0, then the states run from monitor at 1 to progress at 8.
      /// </summary>
      None = 0,
      MONITOR,
      RECEIPT,
      RECEIPT_TOTAL,
      RECEIPT_ENDING,
      NONFISCAL,
      REPORT,
      LOCKED,
      PROGRESS        // Vykonáva sa dôležitá operácia
    }

    //-----Transaction statuses
    [ComVisible(false)]
    private enum TransactionStatus
    {
      /// <summary>
      /// None (0) lies outside the FP_TS codes, which run from 1 (unknown) to 6 (started).
      /// </summary>
      None = 0,
      FP_TS_UNKNOWN = 1,  // Prenos nie je spustený
      FP_TS_DONE,         // Prenos bol vytvorený
      FP_TS_ABORTED,      // Prenos bol vytvorený a ukončený
      FP_TS_VOIDED,       // Prenos bol zrušený
      FP_TS_FAILED,       // Prenos zlyhal
      FP_TS_STARTED       // Prenos bol nedokončený
    }

    [ComVisible(false)]
    private enum VatEntryType
    {
      /// <summary>
      /// None is 0, and each FP_VF code from 1 to 5 is written out explicitly.
      /// </summary>
      None = 0,
      FP_VF_NORMAL = 1, //             daň platná v aktuálnom období ( t.j. podlieha dani)
      FP_VF_NONTAXABLE = 2, //         je daňou zdanená iba v predchádzajúcom období ( t.j. nepodlieha dani)
      FP_VF_CONTAINER = 3, //          obal
      FP_VF_UNUSED = 4, //             nevyužito
      FP_VF_SIMPINVOICE = 5  //        oslobodenie podľa § 59
    }
    #endregion enum

    #region Enums

    /// <summary>
    /// Public, unlike the enums above. Each member carries the System.ComponentModel Browsable and
    /// Description attributes, which is metadata readable through reflection, with Slovak
    /// description text.
    /// </summary>
    public enum FontAttributeGroup
    {
      [Browsable(true), Description("Fiskálny doklad - hlavička")]
      FP_FAG_HEADER = 1,

      [Browsable(true), Description("Fiskálny doklad - DIČ a IČO")]
      FP_FAG_TPN,

      [Browsable(true), Description("Fiskálny doklad - DKP pokladnice")]
      FP_FAG_PRINTER_ID,

      [Browsable(true), Description("Fiskálny doklad - Identifikátor transakcie")]
      FP_FAG_TRANSACTION_ID,

      [Browsable(true), Description("Fiskálny doklad - Položka - predaj")]
      FP_FAG_ITEM,

      [Browsable(true), Description("Fiskálny doklad - Položka - vrátenie")]
      FP_FAG_REFUND,

      [Browsable(true), Description("Fiskálny doklad - Položka - zľava")]
      FP_FAG_ADJUSTMENT,

      [Browsable(false), Description("Fiskálny doklad - Položka - skupinová zľava")]
      FP_FAG_PACKAGE,

      [Browsable(false), Description("Text na účtenke")]
      FP_FAG_MESSAGE,

      [Browsable(false), Description("Položka - zrušenie položky")]
      FP_FAG_VOID,

      [Browsable(false), Description("Fiskálny doklad - medzisúčet")]
      FP_FAG_SUBTOTAL,

      [Browsable(false), Description("Fiskálny doklad - zrušenie dokladu")]
      FP_FAG_REC_VOID,

      [Browsable(false), Description("Fiskálny doklad - platidlo")]
      FP_FAG_PAYMENT,

      [Browsable(true), Description("Fiskálny doklad - výdavok")]
      FP_FAG_CHANGE,

      [Browsable(true), Description("Fiskálny doklad - daňový sumár")]
      FP_FAG_VAT_SUMMARY,

      [Browsable(true), Description("Fiskálny doklad - výsledná hodnota nákupu")]
      FP_FAG_TOTAL,

      [Browsable(true), Description("Fiskálny doklad - dátum a čas")]
      FP_FAG_DATE_TIME,

      [Browsable(true), Description("Fiskálny doklad - pätička")]
      FP_FAG_TRAILER,

      [Browsable(true), Description("Fiskálny doklad - Položka - vklad/výber")]
      FP_FAG_CASH_IN_OUT,

      /// <summary>
      /// After CASH_IN_OUT at 19 the numbering jumps: 21, 23 and 24 are set explicitly, while 20
      /// and 22 have no member. Casting either of those integers gives an unnamed value.
      /// </summary>
      [Browsable(false), Description("Nefiskáklny doklad")]
      FP_FAG_NONFISCAL_LINE = 21,

      [Browsable(false), Description("Pri korekcii poloziek")]
      FP_FAG_CORRECTION = 23,

      [Browsable(false), Description("Identifikačné údaje")]
      FP_FAG_IDENTITY_DATA = 24,

      /// <summary>
      /// None is declared last but equals 0, which is the default value of an unassigned field of
      /// this type.
      /// </summary>
      [Browsable(true), Description("Nenastavené")]
      None = 0
    }

    #endregion
  }
}
