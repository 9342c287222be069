/*
 * Drives an eFox fiscal printer over a serial or USB link for cash-register, journal, report and
 * customer-display operations. Each public operation opens the link with Connect, does its work
 * through the Low-prefixed device calls, and releases the link with Disconnect in a finally block,
 * so a failing device call never leaves the link open. TestDevice is the gatekeeper: it brings the
 * device back to its monitor state, checks alarms, the clock, the open day, the serial number,
 * paper and cover, and throws a MessageException on the first failed check. Journal export and
 * clearing, cash in and out, and the display methods all use that same connect-and-release
 * pattern.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Tools;
using Galviren.Comm;
using UsbSerialPort = Galviren.Comm.UsbSerialPort.UsbSerialPort;

#endregion

namespace Galviren.Devices.Efox
{
    public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa,IEKasaRegisterLocation
    {
        /// <summary>
        /// Holds one device inspection request as reported by LowGetInspectionRequest; TestDevice
        /// reads only IsFired, Description and Message from it.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        private class InspectionRequest
        {
            private int id;
            private string monitoredValue;
            private string limitValue;
            private string description;
            private string message;
            private bool isFired;

            public int Id
            {
                get { return id; }
                set { id = value; }
            }

            /// <summary>
            /// Casts the numeric Id straight to the enum with no range check, so an Id with no
            /// matching member still yields a value rather than an error.
            /// </summary>
            public InspectionRequestType InspectionRequestType
            {
                get { return (InspectionRequestType) Id; }
            }

            public string MonitoredValue
            {
                get { return monitoredValue; }
                set { monitoredValue = value; }
            }

            public string LimitValue
            {
                get { return limitValue; }
                set { limitValue = value; }
            }

            public string Description
            {
                get { return description; }
                set { description = value; }
            }

            public string Message
            {
                get { return message; }
                set { message = value; }
            }

            public bool IsFired
            {
                get { return isFired; }
                set { isFired = value; }
            }
        }

        /// <summary>
        /// One VAT slot: VatVal is nullable so a slot with no rate can be told apart from a zero
        /// rate, and VatId identifies the slot.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        private class VatEntry
        {
            public decimal? VatVal { get; set; }
            public int VatId { get; set; }
            public VatEntryType VatType { get; set; }
        }

        public class PackageAdjustmentDef
        {
            public int VatId { get; set; }
            public decimal Amount { get; set; }
        }

        /// <summary>
        /// Totals for the whole journal: InternalLoadJournal uses BusinessDayCount to decide how
        /// many days to query and JournalLineCount as the divisor for progress.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        private class JournalStorageInfo
        {
            public int JournalLineCount { get; set; }
            public int BusinessDayCount { get; set; }
        }

        /// <summary>
        /// One business day in the journal; StartLineNumber and EndLineNumber are both inclusive,
        /// and Journal stays unset until InternalLoadJournal fills it line by line.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        private class BusinessDayStorageInfo
        {
            public int DocumentCount { get; set; }
            public int StartLineNumber { get; set; }
            public int EndLineNumber { get; set; }
            public DateTime BusinessDayDate { get; set; }
            public int BusinessDayID { get; set; }
            public List<string> Journal { get; set; }
        }

        /// <summary>
        /// Device error raised by the low-level calls; FPErrorCode is a string, so callers such as
        /// TestDevice compare it to literal text like "226" rather than to a number.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class FPException : MessageException
        {
            private string fpErrorCode;

            private string fpErrorIdent;
            public FPException()
            {
            }

            public FPException(string message)
                : base(message)
            {
            }

            public FPException(string message, System.Exception inner)
                : base(message, inner)
            {
            }

            protected FPException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }

            public string FPErrorCode
            {
                get { return fpErrorCode; }
                set { fpErrorCode = value; }
            }

            public string FPErrorIdent
            {
                get { return fpErrorIdent; }
                set { fpErrorIdent = value; }
            }
        }

        /// <summary>
        /// Last-document data read back by LowGetLastBill; a non-zero ErrorCode makes CashIn and
        /// CashOut throw with ErrorMessage, which defaults to an empty string.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        private class DocInfo
        {
            public AuthRegistStatus Status;
            public int ErrorCode;
            public int No { get; set; }

            public int DayNo { get; set; }
            public DateTime Day { get; set; }
            public string OKP { get; set; }
            public string UID { get; set; }
            public string PKP { get; set; }
            public string ErrorMessage = "";
        }

        /// <summary>
        /// Pairs a discount amount with the VAT slot it applies to.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        private class DiscountItem
        {
            public decimal DiscountCash { get; set; }

            public VatEntry DiscountDph { get; set; }
        }

        /// <summary>
        /// Raised through ShowProgressMethod while the journal is read: 8 after the journal totals
        /// are read, then values between 10 and 80 as lines arrive, then 85 when reading ends.
        /// </summary>
        public event ShowProgressEventHandler ShowProgress;
        public event DeviceState4.ChangeStateHandler ChangeState;

        /// <summary>
        /// Returns true only when every check passes; any failed check throws instead of returning
        /// false. Passing situation 1 also enables the full-test extras, and fullTest is reset in
        /// the finally block so it never carries into a later call.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            testDeviceMethodCounter++;
            // fullTest is only ever set here, never cleared, so a value already true from
            // elsewhere stays true until the finally block runs.
            if (situation == 1)
                fullTest = true;
            Connect();
            try
            {
                PrinterState printerState = PropPrinterState;
                // MONITOR is treated as the ready state; LOCKED cannot be recovered from software,
                // and every other state is pushed back toward ready before the remaining checks.
                switch (printerState)
                {
                    case PrinterState.MONITOR:
                        break;

                    case PrinterState.LOCKED:
                        GlobalGalviren.ServerManager.LogAction($"Zariadenie je v stave {printerState}");
                        throw new MessageException(
                            "eFox - Zariadenie je v stave LOCKED. Pre pokračovanie je potrebné odstrániť závadu na zariadení. Skúste zariadenie vypnúť na 10s. Podľa závažnosti môže vyžadovať zásah technika.",
                            true);

                    // A device left in REPORT state is finished with a Z report; any other state
                    // not handled above gets a reset.
                    default:
                        GlobalGalviren.ServerManager.LogAction($"Zariadenie je v stave {printerState}");

                        try
                        {
                            if (printerState == PrinterState.REPORT)
                            {
                                GlobalGalviren.ServerManager.LogAction($"Vykonanie uzávierky z Report stavu.");
                                LowPrintZReport();
                            }
                            else
                            {
                                GlobalGalviren.ServerManager.LogAction($"Vykonanie reset tlačiarne.");
                                LowResetPrinter();
                            }
                        }
                        catch (FPException ex)
                        {
                            // Error 226 from the recovery step is answered by closing the pending
                            // receipt with LowEndFiscalReceipt(true); every other device error
                            // propagates and aborts the test.
                            if (ex.FPErrorCode == "226")
                            {
                                GlobalGalviren.ServerManager.LogAction($"Ukončenie predchádzajúceho dokladu. {ex.FPErrorCode}");
                                LowEndFiscalReceipt(true);
                            }
                            else throw;
                        }
                        break;
                }

                //Kontrola hlasok na zariadeni
                InspectionRequest inspectionRequest =
                    LowGetInspectionRequest(InspectionRequestType.FP_INSPRQ_FIRED);
                // A fired alarm blocks the operation with a warning until it is acknowledged on
                // the device menu.
                if (inspectionRequest != null && inspectionRequest.IsFired)
                {
                    throw new MessageException(
                        $"Alarm zariadenia:{inspectionRequest.Description}, {inspectionRequest.Message}.\r\n\r\nAlarm potvrdíte v menu.",
                        TraceEventType.Warning);
                }

                //Automatické načítanie dátumu z EFox do Galviren
                if (ControledOpenDay == null || ControledOpenDay.Value.Date < DateTime.Now.Date)
                {
                    // d holds the device clock once it has been read, so the open-day check
                    // further down can reuse it instead of asking the device again.
                    DateTime? d = null;
                    if (Config.CheckDateTime)
                    {
                        d = LowGetDate(DateType.FP_DT_RTC).Value;
                        TimeSpan diff = DateTime.Now - d.Value;

                        // The clock is corrected only when the gap lies strictly between the
                        // configured minimum and maximum. With a minimum of 1 and a maximum of 60,
                        // a device 5 minutes behind is set from the PC, while one 2 hours off is
                        // left alone and then fails the tolerance check below.
                        if (Config.TimeAutoCorrection &&
                            (Math.Abs(diff.TotalMinutes) > Config.TimeAutoCorrectionMin) &&
                            Math.Abs(diff.TotalMinutes) < Config.TimeAutoCorrectionMax)
                        {
                            try
                            {
                                LowSetDate(DateTime.Now);

                                string msg =
                                    "EFox - zariadeniu bol automaticky upravený čas podľa počítača. Čas na zariadení je '{1}' a čas v PC je '{0}'.";
                                string hmsg = string.Format(msg, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"),
                                    d.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                                GlobalGalviren.HandleMessage(TraceEventType.Warning, hmsg);

                                // The clock is read again after setting it so that the tolerance
                                // check below measures the corrected time, not the gap that was
                                // just fixed.
                                d = LowGetDate(DateType.FP_DT_RTC).Value;
                                diff = DateTime.Now - d.Value;
                            }
                            catch (MessageException exx)
                            {
                                // If setting the clock fails, the failure is only reported and
                                // diff keeps the old gap, so the tolerance check below can still
                                // throw.
                                string msg = "EFox - zariadenie nemá správne nastavený čas a nepodarilo sa ho nastaviť. " + exx.Message;
                                string hmsg = string.Format(msg, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"),
                                    d.Value.ToString("dd.MM.yyyy HH:mm:ss"));

                                GlobalGalviren.HandleException(new MessageException(exx.Message, TraceEventType.Warning, exx) { LogEvent = true }, false, hmsg, TraceEventType.Warning);
                            }
                            catch (Exception exx)
                            {
                                string msg = "EFox - zariadenie nemá správne nastavený čas a nepodarilo sa ho nastaviť. Čas na zariadení je '{1}' a čas v PC je '{0}'.";
                                string hmsg = string.Format(msg, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), d.Value.ToString("dd.MM.yyyy HH:mm:ss"));

                                GlobalGalviren.HandleException(new MessageException(exx.Message, TraceEventType.Warning, exx) { LogEvent = true }, false, hmsg, TraceEventType.Warning);
                            }
                        }

                        // This check runs whether or not auto-correction was attempted; any
                        // remaining gap above CheckDateTimeTolerance minutes blocks the device.
                        if (Math.Abs(diff.TotalMinutes) > Config.CheckDateTimeTolerance)
                        {
                            string msg =
                                "Na zariadení je nastavený nesprávny čas. Aktuálny čas je: {0}, čas na zariadení je: {1}.";
                            throw new MessageException(
                                string.Format(msg, DateTime.Now.ToString("dd.MM.yyy HH:mm:ss"),
                                    d.Value.ToString("dd.MM.yyy HH:mm:ss")), TraceEventType.Warning);
                        }
                    }

                    //Čas v EFox je v poriadku
                    if (!IsEKasa)
                    {
                        // Only non-eKasa devices with an open day are checked; otherwise
                        // ControledOpenDay stays null and the whole date block runs again on the
                        // next call.
                        if (PropDayOpened)
                        {
                            if (d == null)
                            {
                                d = LowGetDate(DateType.FP_DT_RTC).Value;
                            }

                            DateTime? FP_DT_START = LowGetDate(DateType.FP_DT_START);
                            if (FP_DT_START != null)
                            {
                                // A day opened on an earlier device date must be closed first; the
                                // message shows the start date of that unclosed day.
                                if (d.Value.Date > FP_DT_START.Value.Date)
                                {
                                    string msg = "Je potrebné vykonať dennú uzávierku za deň {1}.";

                                    throw new MessageException(
                                        string.Format(msg, d.Value.ToString("dd.MM.yyyy"),
                                            FP_DT_START.Value.ToString("dd.MM.yyyy")), TraceEventType.Warning);
                                }
                            }

                            if (FP_DT_START != null)
                            {
                                // diff is the device clock minus the PC clock, so subtracting it
                                // converts the day start into PC time. A device running 2 minutes
                                // fast whose day started at 08:00 device time gives 07:58 PC time.
                                TimeSpan diff = d.Value - DateTime.Now;
                                DateTime cod = FP_DT_START.Value - diff;
                                // Once this holds today's date, later calls on the same day skip
                                // the whole clock and open-day block.
                                ControledOpenDay = cod;
                            }
                        }
                    }
                }

                //Kontrola zariadenia, či sa jedná o rovnaké zariadenie
                if (Config.SerialNumberCheck && !string.IsNullOrEmpty(Config.SerialNumber))
                {
                    string sn = PropSerialNumber;
                    // Only the configured value is trimmed; the number read from the device is
                    // compared exactly as returned.
                    if (Config.SerialNumber.Trim() != sn)
                    {
                        throw new MessageException(
                            $"Je pripojené iné zariadenie! Zariadenie má mať sériové číslo '{Config.SerialNumber.Trim()}' ale má číslo '{sn}'.",
                            TraceEventType.Error, true);
                    }
                }


                // Paper and cover are checked after the device and clock checks, so an earlier
                // failure is reported first.
                if (PropRecEmpty)
                {
                    throw new MessageException("Tlačiareň nemá papier.");
                }

                if (PropCoverOpen)
                {
                    throw new MessageException("Tlačiareň má otvorený kryt.");
                }

                if (fullTest)
                {
                    if (IsEKasa)
                    {
                        // A missing IP is only logged, not thrown, so the full test still passes
                        // without one.
                        string ip = IpChdu;
                        if (string.IsNullOrEmpty(ip))
                        {
                            GlobalGalviren.ServerManager.LogAction("Chdú zariadenia nemá pridelenú komunikačnú IP, doklady nebudú nahlasované na eKasa portál!");
                        }
                        else
                        {
                            GlobalGalviren.ServerManager.LogAction($"Chdú zariadenia má pridelenú komunikačnú IP {ip}");
                        }
                    }

                    // checkBillStatus is set only on a full test that reached this point without
                    // throwing.
                    checkBillStatus = true;
                }

                return true;
            }
            finally
            {
                // Runs on both success and failure, so the link is released and fullTest is
                // cleared even when a check throws.
                Disconnect();
                fullTest = false;
            }
        }

        public bool TestPrinter()
        {
            return true;
        }

        public bool Initialized
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the whole text journal day by day. It queries each day's line range first and then
        /// fetches every line in that range, raising ShowProgress along the way.
        /// </summary>
        private List<BusinessDayStorageInfo> InternalLoadJournal()
        {
            Connect();
            try
            {
                // The journal totals must be read first, because BusinessDayCount drives the day
                // loop and JournalLineCount scales the progress.
                JournalStorageInfo journalInfo = LowGetJournalStorageInfoJournal(JournalType.Text);
                ShowProgressMethod(8);

                List<BusinessDayStorageInfo> ExportDayInfo =
                    new List<BusinessDayStorageInfo>();

                // Business days are numbered from 1 on the device, hence i + 1.
                for (int i = 0; i < journalInfo.BusinessDayCount; i++)
                {
                    ExportDayInfo.Add(LowGetBusinessDayJournalInfo(JournalType.Text, i + 1));
                }

                foreach (BusinessDayStorageInfo dayInfo in ExportDayInfo)
                {
                    dayInfo.Journal = new List<string>();
                    // Both range ends are inclusive, so a day with StartLineNumber 5 and
                    // EndLineNumber 7 yields three lines.
                    for (int i = dayInfo.StartLineNumber; i <= dayInfo.EndLineNumber; i++)
                    {
                        dayInfo.Journal.Add(LowGetJournalLine(JournalType.Text, i));
                        int calculatedProgress =
                            (int)(10 + (decimal)i / journalInfo.JournalLineCount * 70);
                        ShowProgressMethod(calculatedProgress);
                    }
                }

                ShowProgressMethod(85);
                return ExportDayInfo;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        ///     Načíta a vráti textový výstup z tlačiarne, ktorý obsahuje všetky doklady, ktoré
        ///     sú v tlačiarni.
        /// </summary>
        public string LoadJournal()
        {
            // Each day's lines are joined with CRLF and the days are appended one after another
            // into a single string.
            string ret = "";

            foreach (BusinessDayStorageInfo dayInfo in InternalLoadJournal())
            {
                ret += String.Join("\r\n", dayInfo.Journal.ToArray());
            }

            return ret;
        }

        /// <summary>
        /// Reads the journal, confirms its content to the device with a hash, and only then clears
        /// it. InternalLoadJournal opens and releases the link itself, so this method connects
        /// again for the confirm and clear steps.
        /// </summary>
        public void ClearJournal()
        {
            int startMemSize = PropTJFreeSpace;

            List<BusinessDayStorageInfo> ExportDayInfo = InternalLoadJournal();

            Connect();
            try
            {
                List<string> allExportLines = new List<string>();
                foreach (BusinessDayStorageInfo dayInfo in ExportDayInfo)
                {
                    allExportLines.AddRange(dayInfo.Journal);
                }

                // The hash covers every line concatenated with no separators, encoded as UTF-8 and
                // hashed with SHA-1. The result is rendered as uppercase hex and left-padded to 40
                // characters, which is the full length of a 20-byte digest.
                string hash = ToHex(GetHash(String.Join("", allExportLines.ToArray())), false).PadLeft(40, '0');

                // Confirmation comes before clearing, so if LowConfirmJournalStorageContent
                // throws, the journal is not cleared.
                LowConfirmJournalStorageContent(JournalType.Text, hash);
                LowClearJournal(JournalType.Text);
                int RemainingMemSize = PropTJFreeSpace;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Copies both journals with clearing enabled, then sets PortOpen to false even when the
        /// copy throws.
        /// </summary>
        public void ExportJournalToExternDevice()
        {
            try
            {
                CopyJournalBothToJMB(true);
            }
            finally
            {
                PortOpen = false;
            }
        }

        /// <summary>
        /// The text journal goes first; if it throws, the binary journal is not copied.
        /// </summary>
        public void CopyJournalBothToJMB(bool clear)
        {
            CopyJournalTextToJMB(clear);
            CopyJournalBinaryToJMB(clear);
        }

        /// <summary>
        /// Exports the text journal and clears it only when clear is true, in the same connection;
        /// a failed export skips the clear.
        /// </summary>
        public void CopyJournalTextToJMB(bool clear)
        {
            Connect();
            try
            {
                LowExportJournal(JournalType.Text);

                if (clear)
                {
                    LowClearJournal(JournalType.Text);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Same sequence as CopyJournalTextToJMB, but for the binary journal.
        /// </summary>
        public void CopyJournalBinaryToJMB(bool clear)
        {
            Connect();
            try
            {
                LowExportJournal(JournalType.Binary);

                if (clear)
                {
                    LowClearJournal(JournalType.Binary);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        public void PrintIntervalReport(IntervalReport report)
        {
            Connect();
            try
            {
                // The first argument selects the range kind (2 for dates, 1 for document numbers)
                // and the second selects detail (1) or summary (2). Date bounds are formatted as
                // day, month, four-digit year, hour and minute with no separators.
                LowPrintReport((report.StartEndIsDate ? 2 : 1),
                    (report.Detail ? 1 : 2),
                    (report.StartEndIsDate ? report.StartDate.ToString("ddMMyyyyHHmm") : report.StartNo.ToString()),
                    (report.StartEndIsDate ? report.EndDate.ToString("ddMMyyyyHHmm") : report.EndNo.ToString()));
            }
            finally
            {
                Disconnect();
            }
        }

        public string GetSerialNumber()
        {
            Connect();
            try
            {
                return PropSerialNumber;
            }
            finally
            {
                Disconnect();
            }
        }

        public int GetLastBillNo()
        {
            Connect();
            try
            {
                return LowGetLastBillNo();
            }
            finally
            {
                Disconnect();
            }
        }

        public bool IsDrawerOpened()
        {
            Connect();
            try
            {
                return PropDrawerOpened;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool CopyLastBill()
        {
            Connect();
            try
            {
                LowPrintDuplicate();
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool SetTime(DateTime dateTime)
        {
            Connect();
            try
            {
                //Nastavi datum a cas podla zadania
                LowSetDate(dateTime);

                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Needs protocol 5.0 support and otherwise throws with an information-level message. The
        /// registration flag is written only when it differs from the current setting.
        /// </summary>
        public bool SetPaymentsMode(bool enablePayments)
        {
            Connect();
            try
            {
                if (!PropIsProtocol50)
                {
                    throw new MessageException("Verzia firmware zariadenia EFox je staršia a nepodporuje platidlá. Potrebujete verziu firmware minimálne 3.078.", TraceEventType.Information);
                }

                if (enablePayments != PropPaymentsRegistration)
                {
                    PropPaymentsRegistration = enablePayments;
                    // The five payment names are written only when enabling; disabling leaves the
                    // stored names unchanged.
                    if (enablePayments)
                    {
                        LowSetPaymentType(1, "Hotovosť");
                        LowSetPaymentType(2, "Šek");
                        LowSetPaymentType(3, "Kredit");
                        LowSetPaymentType(4, "Stravné lístky");
                        LowSetPaymentType(5, "Splátky");
                    }
                }

                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        ///     Zapne tréningový režim tlačiarne
        /// </summary>
        public void SetTrainingState(bool trainingMode)
        {
            // Starts training with LowBeginTraining when trainingMode is true and ends it with
            // LowEndTraining otherwise.
            Connect();
            try
            {
                if (trainingMode)
                    LowBeginTraining();
                else
                    LowEndTraining();
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Issues a cash-in receipt: begin, text, amount, end, then read back the last document. It
        /// returns the document number and date, plus eKasa data when IsEKasa is set.
        /// </summary>
        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            Connect(false);
            try
            {
                // On older firmware the medium of payment is dropped, and the cash-in is recorded
                // without a payment index instead of failing.
                if (!PropIsProtocol50)
                {
                    mop = null;
                }

                LowBeginFiscalReceipt(FiscalReceiptType.FP_RT_CASH_IN, null);

                try
                {
                    // paymentIdx stays null when no medium is given, so LowPrintRecCash receives
                    // no payment index.
                    int? paymentIdx = null;
                    if (mop != null)
                    {
                        paymentIdx = GetModeOfPaymentId(mop.Value);
                    }

                    LowPrintMessage(MessageType.FREE_TEXT2, text);

                    LowPrintRecCash(val, paymentIdx);

                    // The longer read timeout covers only the closing call and the last-document
                    // read. The inner finally restores ReadTimeout even when either of them
                    // throws.
                    SetReadTimeout(80000);

                    LowEndFiscalReceipt(true);

                    // Document number and date come from the device after closing, not from local
                    // state.
                    DocInfo docInfo = LowGetLastBill();

                    CommandReturnInfo ret = new CommandReturnInfo
                    {
                        DocumentNo = docInfo.No,
                        DocumentDate = docInfo.Day
                    };
                    if (IsEKasa)
                    {
                        ret.EKasaData = new EKasaData(EKasaSaleMode.Print,
                            null,
                            docInfo.UID,
                            docInfo.OKP, null, null, null, null, null);

                        // This throw happens after LowEndFiscalReceipt returned, so the caller
                        // gets an exception instead of ret.
                        if (docInfo.ErrorCode != 0)
                            throw new MessageException(docInfo.ErrorMessage, TraceEventType.Error, true);
                    }
                    return ret;
                }
                finally
                {
                    SetReadTimeout(ReadTimeout);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Mirrors CashIn but with the cash-out receipt type, and unlike CashIn it refuses older
        /// firmware outright instead of dropping the medium of payment.
        /// </summary>
        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            Connect(false);
            try
            {
                if (!PropIsProtocol50)
                {
                    throw new MessageException(
                        "Výber hotovosti zariadenie nepodporuje.");
                }

                LowBeginFiscalReceipt(FiscalReceiptType.FP_RT_CASH_OUT, null);
                try
                {
                    int? paymentIdx = null;
                    if (mop != null)
                    {
                        paymentIdx = GetModeOfPaymentId(mop.Value);
                    }

                    LowPrintMessage(MessageType.FREE_TEXT2, text);

                    LowPrintRecCash(val, paymentIdx);

                    // Raises the read timeout for the closing call and the last-document read,
                    // exactly as in CashIn.
                    SetReadTimeout(80000);

                    LowEndFiscalReceipt(true);

                    DocInfo docInfo = LowGetLastBill();

                    CommandReturnInfo ret = new CommandReturnInfo
                    {
                        DocumentNo = docInfo.No,
                        DocumentDate = docInfo.Day
                    };
                    if (IsEKasa)
                    {
                        ret.EKasaData = new EKasaData(EKasaSaleMode.Print,
                            null,
                            docInfo.UID,
                            docInfo.OKP, null, null, null, null, null);
                        // A non-zero device error code turns a completed closing call into an
                        // exception, as in CashIn.
                        if (docInfo.ErrorCode != 0)
                            throw new MessageException(docInfo.ErrorMessage, TraceEventType.Error, true);
                    }
                    return ret;
                }
                finally
                {
                    SetReadTimeout(ReadTimeout);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Sends a location only for devices configured as eKasa and registered as portable; both
        /// checks run before anything is sent.
        /// </summary>
        public CommandReturnInfo EKasaRegisterLocation(EKasaLocation ekasaLocation)
        {
            Connect(false);
            try
            {
                // This checks Config.EKasa, whereas the cash methods check IsEKasa.
                if (!Config.EKasa)
                {
                    throw new MessageException("Polohu možno nahlásiť len pre eKasa zariadenie.", TraceEventType.Error, true);
                }

                if (!IsPortableCashRegister)
                {
                    throw new MessageException("Polohu možno nahlásiť len pre zariadenie registrované ako prenosné.", TraceEventType.Error, true);
                }

                LowRegisterLocation(ekasaLocation);
                // The returned document number is always 1 and the date is the PC's current time;
                // neither is read from the device.
                DocInfo docInfo = new DocInfo { No = 1, Day = DateTime.Now };
                CommandReturnInfo ret = new CommandReturnInfo
                {
                    DocumentNo = docInfo.No,
                    DocumentDate = docInfo.Day
                };
                return ret;
            }
            finally
            {
                // The read timeout is reset to ReadTimeout before disconnecting, whatever the
                // outcome.
                SetReadTimeout(ReadTimeout);
                Disconnect();
            }
        }

        public bool GetTestModeState()
        {
            // Any sale mode other than Fiscal counts as test mode.
            return Config.SaleMode != SaleMode.Fiscal;
        }

        public bool CopyLastDayReport()
        {
            throw new MessageException("Požadovanú operáciu zariadenie nepodporuje.");
        }

        public bool PrintFreeText(string text)
        {
            throw new MessageException("Požadovanú operáciu zariadenie nepodporuje.");
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public bool PortOpenHard
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Clears the configured external displays first, then both lines of the device's own
        /// display.
        /// </summary>
        public void DisplayClear()
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayClear(), Config.ExternDisplayCodes);

            Connect();
            try
            {
                LowClearDisplay(1);
                LowClearDisplay(2);
            }
            finally
            {
                Disconnect();
            }
        }

        public void DisplayRunDemo()
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayRunDemo(), Config.ExternDisplayCodes);

            Connect();
            try
            {
                LowClearDisplay(1);
                LowClearDisplay(2);

                // The placeholder call LowDisplayText(0, 0, "") is used when DemoTextTime is set
                // or both demo lines are empty; otherwise each configured line is shown from
                // column 1.
                if (Config.DemoTextTime || (String.IsNullOrEmpty(Config.DisplayDemoTextLine1) && String.IsNullOrEmpty(Config.DisplayDemoTextLine2)))
                    LowDisplayText(0, 0, "");
                else
                {
                    LowDisplayText(1, 1, Config.DisplayDemoTextLine1);
                    LowDisplayText(2, 1, Config.DisplayDemoTextLine2);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Forwards the same position and text to the external displays, then shows them on the
        /// device through DisplayText_.
        /// </summary>
        public void DisplayText(int position, string text)
        {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayText(position, text), Config.ExternDisplayCodes);

            DisplayText_(position, text);
        }

        public void DisplayText_(int position, string text)
        {
            int lineLength = Config.DisplayLineLength;
            // With a 20-character line, valid positions are 1–40, and anything outside that range
            // throws before connecting.
            if (position < 1 || position > lineLength * 2)
                throw new MessageException("Nesprávna pozícia na nastavenie kurzora displaya.");

            if (position > lineLength && text.Length > lineLength)
                text = text.Substring(0, lineLength);

            string secondLineText = "";
            if (text.Length > lineLength && position < lineLength)
            {
                position = 1;
                secondLineText = text.Substring(lineLength);
                if (secondLineText.Length > lineLength)
                    secondLineText = secondLineText.Substring(0, lineLength);
            }

            int line = 1;
            if (position > lineLength)
            {
                line = 2;
                position -= lineLength;
            }

            Connect();
            try
            {
                LowDisplayText(line, position, text);

                // The second call is made only when the split above produced overflow text.
                if (!String.IsNullOrEmpty(secondLineText))
                    LowDisplayText(2, 1, secondLineText);
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// A null argument returns at once without touching the external displays either.
        /// </summary>
        public void DisplayData(DisplayData data)
        {
            if (data == null)
                return;

            GlobalGalviren.DoOnExternalDevice(c => c.DisplayData(data), Config.ExternDisplayCodes);

            // Shows the text on the device through DisplayText_ at position 1 directly, so the
            // external displays, already handled by DisplayData, are not sent the text a second
            // time.
            DisplayText_(1,
                data.GetText(2, Config.DisplayLineLength));
        }

        /// <summary>
        /// Renders each byte as two uppercase hex digits. When deleteZeroBefore is true, leading
        /// '0' characters are stripped but at least one character is kept: bytes 0x00, 0x0A give
        /// "000A" and then "A", while 0x00 alone gives "0".
        /// </summary>
        public static string ToHex(byte[] bytes, bool deleteZeroBefore)
        {
            string ret = "";
            foreach (byte t in bytes)
            {
                ret += string.Format("{0:X2}", t);
            }

            if (deleteZeroBefore)
            {
                while (ret.Length > 1 && (ret[0] == '0'))
                    ret = ret.Substring(1, ret.Length - 1);
            }

            return ret.ToUpper();
        }

        /// <summary>
        /// Raises ShowProgress only when at least one handler is attached.
        /// </summary>
        private void ShowProgressMethod(int progress)
        {
            if (ShowProgress != null)
                ShowProgress(progress);
        }


        /// <summary>
        /// Returns null for a null or empty string; otherwise it returns the 20-byte SHA-1 digest
        /// of the string's UTF-8 bytes.
        /// </summary>
        public static byte[] GetHash(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;

            var hashAlgo = new SHA1Managed();
            return hashAlgo.ComputeHash(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Always throws; forcing pending eKasa messages to be sent is not offered by this driver.
        /// </summary>
        public bool SendDataNow()
        {
            throw new MessageException("Aktuálna verzia FW nepodporuje vynútenie odoslania neodoslaných správ na eKasu", TraceEventType.Error);
        }

        /// <summary>
        /// Always throws, whatever interval is given, with the same message as SendDataNow.
        /// </summary>
        public bool SendDataNowX(IntervalData intervalData)
        {
            throw new MessageException("Aktuálna verzia FW nepodporuje vynútenie odoslania neodoslaných správ na eKasu", TraceEventType.Error);
        }

        /// <summary>
        /// Always reports zero pending requests.
        /// </summary>
        public int GetUnprocessedRequestsCount()
        {
            return 0;
        }

        /// <summary>
        /// Reads and writes the port held by Comm, so the driver and its communication object share
        /// one UsbSerialPort.
        /// </summary>
        public override UsbSerialPort UsbSerialPort
        {
            get { return Comm.UsbSerialPort; }
            set { Comm.UsbSerialPort = value; }
        }

        /// <summary>
        /// The USB identifiers and the port below are taken from Config on each read.
        /// </summary>
        public override int UsbPID => Config.UsbPID;

        public override int UsbVID => Config.UsbVID;

        public override int UsbPort => Config.UsbPort;

        public override string UsbSN => Config.UsbSN;

        public override bool UsbSNValid => Config.UsbSNValid;

        /// <summary>
        /// USB is used only when both vendor and product IDs are positive and the connection type
        /// is AndroidUSB; a zero ID in the configuration turns it off.
        /// </summary>
        public override bool IsUseUsb
        {
            get => UsbVID > 0 && UsbPID > 0 && Config.CommType == ElfpConnType.AndroidUSB;
        }

        /// <summary>
        /// Like the other USB values, the driver type comes from Config on each read.
        /// </summary>
        public override UsbDriverType UsbDriverType => Config.UsbDriverType;

    }
}
