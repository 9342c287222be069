using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Galviren.Devices.FiskalPRO.Models;
using Newtonsoft.Json;
using Tools;

namespace Galviren.Devices.FiskalPRO
{
    /// <summary>
    /// Driver of the FiskalPRO printer in the native protocol, over FiskalPROSerialPort (COM or TCP).
    /// The device's command set is not in the tree beyond FRLOC; the set below is this project's
    /// (the stand-in in stubs/FiskalPRO speaks the same). Every request is one frame whose data is
    /// the command name followed by its arguments, each after a TAB (FRLOC takes its number right
    /// after the name); texts are CP1250, amounts use '.', dates are ddMMyyyyHHmmss.
    /// A reply is either OK (last byte 0x06), a single status byte of FiskalPROSerialPort's table,
    /// or TAB-separated fields:
    ///   FRLOC n                    Loc:'value'; n: 1 serial no, 2 protocol version, 3 mode (1 ECR, 2 FP, 3 PT),
    ///                              4 eKasa (1/0), 5 last document no, 6 its date, 7 drawer open, 8 test mode,
    ///                              9 unsent eKasa documents, 10 clock, 11 firmware, 12 paper out
    ///   FTOPEN type                OK; opens a document: 0 sale, 1 non-fiscal, 2 invoice payment
    ///   FTITEM name qty price vat code   OK; a sale item (negative qty returns), vat as a rate in %
    ///   FTDISC text amount vat     OK; a discount of amount in the VAT rate
    ///   FTTEXT text                OK; a text line on the open document
    ///   FTPAY medium amount        OK; a payment, medium as MediumOfPayment's number
    ///   FTCLOSE                    no date UID OKP; ends and registers the document
    ///   FTCANCEL                   OK; drops the open document
    ///   FTGETPRN no                OK; prints a copy of document no (0 the last)
    ///   FTCASH dir amount text     no date UID OKP; cash in (1) or out (2)
    ///   FTXREP                     OK; X report
    ///   FTZREP type                no date; Z report (1 normal, 2 detailed), closes the day
    ///   FTTIME date                OK; sets the clock
    ///   FTDRAWER pin               OK; opens the drawer
    ///   FTDISP line text           OK; a line (1, 2) of the customer display, line 0 clears it
    ///   FTDISPJ json               OK; an FJsonDisp message for the customer display
    ///   FTLOC type lat lon street building regNo municipality postal other   OK; eKasa location
    ///   FTSEND                     OK; sends the stored eKasa documents
    ///   FTPAYCARD mode amount ref  result authCode cardNo brand seq terminal; card payment (PT),
    ///                              mode as PayMode's number, result 0 approved, 1 declined
    ///   FTPAYREP subtotal          count total; terminal report (1 subtotal, 0 total, which closes the batch)
    ///   FTPAYTEST                  OK; terminal link test
    /// </summary>
    [ComVisible(false)]
    public class FiskalPRODriver : IOutputDriver, IOutputDriverLog, ICash, ICashEKasa, ICustomerDisplay, IEKasaRegisterLocation, ITerminal
    {
        const char Sep = '\t';
        const string DateFormat = "ddMMyyyyHHmmss";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly FiskalPROSerialPort port;
        readonly object sync = new object();

        public FiskalPRODriver(IConfigDevice config)
        {
            Config = config as ConfigFiskalPRO ?? throw new ArgumentException(nameof(ConfigFiskalPRO), nameof(config));
            port = new FiskalPROSerialPort(Config) { LogAction = OnLogDevice };
        }

        public ConfigFiskalPRO Config { get; }

        public int NormalLineLength => Config.NormalLineLength;

        public event DeviceState4.ChangeStateHandler ChangeState;
        public event ShowProgressEventHandler ShowProgress;
        public event LogDeviceEventHandler LogDevice;

        void OnLogDevice(string text, TraceEventType eventType)
        {
            LogDevice?.Invoke(new LogDeviceArgs(text, eventType));
        }

        #region Link
        /// <summary>
        /// One job at a time; TCP stays connected between jobs, a serial port is closed unless kept open.
        /// </summary>
        T Run<T>(Func<T> job, int? readTimeout = null)
        {
            lock (sync)
            {
                if (Config.CommunicationType == CommunicationType.TCPIP && !port.IsOpenTCP)
                    port.OpenTCP();
                if (readTimeout != null)
                    port.ReadTimeout = readTimeout.Value;
                try
                {
                    return job();
                }
                finally
                {
                    if (readTimeout != null)
                        port.ReadTimeout = Config.ReadTimeout;
                    port.ClosePort(true);
                }
            }
        }

        void Send(string command, params object[] args)
        {
            var data = new List<object> { command };
            foreach (var arg in args)
            {
                data.Add(Sep.ToString());
                data.Add(arg is string text ? text.Replace(Sep, ' ') : arg is DateTime date ? date.ToString(DateFormat, Inv) : arg);
            }
            port.SendPacket(data.ToArray());
        }

        bool Cmd(string command, params object[] args)
        {
            Send(command, args);
            return port.ReadBool();
        }

        string[] Query(int count, string command, params object[] args)
        {
            Send(command, args);
            return port.ReceivePars(Sep, count);
        }

        string Loc(int locationNo) => port.ReceiveLocStringValue(locationNo);

        static DateTime ToDate(string value) => DateTime.ParseExact(value, DateFormat, Inv);

        /// <summary>A registered document: no, date, UID, OKP.</summary>
        CommandReturnInfo ReadDocument(string[] fields) => new CommandReturnInfo
        {
            DocumentNo = int.Parse(fields[0], Inv),
            DocumentDate = ToDate(fields[1]),
            EKasaData = fields[2].Length + fields[3].Length > 0 ? new EKasaData(EKasaSaleMode.Print, null, fields[2].Length > 0 ? fields[2] : null, fields[3], null, null, null, null, null) : null
        };
        #endregion

        #region IOutputDriver
        /// <summary>
        /// Reads the device's identity and mode (an unknown configured mode takes the device's),
        /// and sets the clock to the PC's when it is off by more than the tolerance.
        /// </summary>
        public bool TestDevice(int situation = 0) => Run(() =>
        {
            Config.SerialNo = Loc(1);
            Config.ProtocolVersionNo = decimal.Parse(Loc(2) ?? "0", Inv);
            if (Config.AppMode == FiskalPROMode.Unknow)
                Config.AppMode = (FiskalPROMode)port.ReceiveLocIntValue(3);
            Config.EKasa = port.ReceiveLocIntValue(4) == 1;

            if (Config.CheckDateTime && Config.AppMode != FiskalPROMode.PT)
            {
                var diff = Math.Abs((DateTime.Now - ToDate(Loc(10))).TotalSeconds);
                if (diff > Config.CheckDateTimeTolerance)
                {
                    if (!Config.TimeAutoCorrection || diff > Config.TimeAutoCorrectionMax * 60)
                        throw new MessageException(Properties.Resources.FPro_TimeSetBad, TraceEventType.Warning);
                    Cmd("FTTIME", DateTime.Now);
                    OnLogDevice(Properties.Resources.FPro_TimeSet1, TraceEventType.Warning);
                }
            }
            return true;
        });

        public bool CheckPortIdentity(PortChangeEventArgs e) => false;

        public void InitDriver()
        {
        }

        public InfoDevice GetDeviceInfo() => Run(() => new InfoDevice(typeof(FiskalPRODriver).Assembly.GetName().Version.ToString(), Loc(1),
            $"FiskalPRO {Loc(11)}, {Config.AppMode}", Config.CommunicationType.ToString()));

        public void Dispose()
        {
            lock (sync)
                port.Close();
        }
        #endregion

        #region ICash
        public bool SendBill(Bill bill)
        {
            var doc = Run(() =>
            {
                try
                {
                    Cmd("FTOPEN", bill.NonFiscal ? 1 : bill.BillType == BillType.PaperPayment ? 2 : 0);
                    if (bill.NonFiscal)
                        PrintLines(bill.ToStringList(new FiskalPROBillFormatSettings(this, false, bill.TotalInfo)).Select(x => x.Text));
                    else
                        SendFiscalBill(bill);
                    return ReadDocument(Query(4, "FTCLOSE"));
                }
                catch
                {
                    // A document left open (this one, or one a broken link left) would block the next one.
                    try { Cmd("FTCANCEL"); } catch { }
                    throw;
                }
            }, Config.PrintTimeout);

            bill.NewBillNo = doc.DocumentNo ?? 0;
            bill.NewBillSaleDate = doc.DocumentDate ?? DateTime.Now;
            if (doc.EKasaData != null)
            {
                bill.EKasaData = (bill.EKasaData ?? EKasaData.Empty).With(doc.EKasaData.UID, doc.EKasaData.OKP);
                // An OKP without a UID: the document is stored and waits to be sent.
                if (doc.EKasaData.UID == null)
                    bill.ReturnedAnswerCollection.Add(new Answer(Command.Sale, bill.NewBillSaleDate, bill.NewBillNo)
                    { Message = Properties.Resources.EKasa_DocumentNotSent, EventType = TraceEventType.Warning, EventTypeApp = TraceEventType.Warning });
            }

            int copies = bill.CountOfCopies ?? 0;
            if (copies < 1 && bill.BillType == BillType.PaperPayment)
                copies = Config.AutoInvoicePaperCopy;
            for (int i = 0; i < copies; i++)
                CopyLastBill();
            if (!bill.NonFiscal && Config.OpenDrawerAfterPrint)
                OpenCashDrawer();
            return true;
        }

        void SendFiscalBill(Bill bill)
        {
            foreach (var item in bill.BillItems.Where(x => x != null))
            {
                if (item.ItemType == ItemType.TextItem)
                {
                    Cmd("FTTEXT", item.Name);
                    continue;
                }
                if (item.ItemType != ItemType.Normal)
                    continue;
                decimal quantity = item.Quantity ?? 1;
                decimal unitPrice = item.UnitPrice ?? (quantity == 0 ? 0 : (item.Price ?? 0) / quantity);
                Cmd("FTITEM", item.Name, quantity, unitPrice, item.Dph?.Value, Config.PrintCodeGoods ? item.Code : null);
                if (item.DiscountItem != null)
                    SendDiscount(item.DiscountItem);
            }
            foreach (var discount in bill.DiscountBill.Where(x => x != null))
                SendDiscount(discount);
            foreach (var payment in bill.Payments.Where(x => x != null && x.MediumOfPayment != MediumOfPayment.Rounding))
                Cmd("FTPAY", (int)payment.MediumOfPayment, payment.PaymentValue);
        }

        void SendDiscount(Bill.Discount discount)
        {
            if (!Config.SendDiscountItem)
                return;
            var text = Config.SendDiscountItemAsText ? Config.DiscountText.Trim() : discount.text;
            if (Config.DiscountShowPercentage && discount.discount != null)
                text = $"{text} {discount.discount.Value.ToString("0.##", Inv)}%";
            Cmd("FTDISC", text, Math.Abs(discount.discountCash ?? 0), discount.dph?.Value);
        }

        void PrintLines(IEnumerable<string> lines)
        {
            if (Config.PrintNotValidPaper)
                Cmd("FTTEXT", ConfigFiskalPRO.NotValidPaperText);
            foreach (var line in lines)
                Cmd("FTTEXT", line);
        }

        public bool PrintFreeText(string text) => Run(() =>
        {
            Cmd("FTOPEN", 1);
            PrintLines(text.Replace("\r", "").Split('\n'));
            Query(4, "FTCLOSE");
            return true;
        });

        public bool OpenCashDrawer() => Run(() => Cmd("FTDRAWER", (int)Config.DrawerConnectionType));

        public bool IsDrawerOpened() => Run(() => port.ReceiveLocIntValue(7) == 1);

        public bool XReport() => Run(() => Cmd("FTXREP"), Config.PrintTimeout);

        public DayReportInfo DayReport() => Run(() =>
        {
            var fields = Query(2, "FTZREP", (int)Config.ReportType);
            var closed = ToDate(fields[1]);
            return new DayReportInfo { ReportNo = int.Parse(fields[0], Inv), ClosedDay = closed, PrintDateTime = closed, ReportPrinted = true };
        }, Config.PrintTimeout);

        /// <summary>Printing only when the device has paper; a PT device prints nothing.</summary>
        public bool TestPrinter() => Config.AppMode == FiskalPROMode.PT || Run(() =>
        {
            if (port.ReceiveLocIntValue(12) != 0)
                throw new MessageException(Properties.Resources.FPro_PaperOut, TraceEventType.Warning);
            return true;
        });

        public int GetLastBillNo() => Run(() => port.ReceiveLocIntValue(5));

        public bool CopyLastBill() => Run(() => Cmd("FTGETPRN", 0), Config.PrintTimeout);

        public bool SetTime(DateTime dateTime) => Run(() => Cmd("FTTIME", dateTime));

        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop) => Run(() => ReadDocument(Query(4, "FTCASH", 1, val, text)), Config.PrintTimeout);

        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop) => Run(() => ReadDocument(Query(4, "FTCASH", 2, val, text)), Config.PrintTimeout);

        public bool GetTestModeState() => Run(() => port.ReceiveLocIntValue(8) == 1);

        public MonthReportInfo MonthReport() => throw NotSupported();
        public bool CopyLastDayReport() => throw NotSupported();
        public bool CopyLastMonthReport() => throw NotSupported();
        public JournalStateInfo GetJournalMemoryState() => throw NotSupported();
        public void ExportJournalToExternDevice() => throw NotSupported();
        public void PrintIntervalReport(IntervalReport report) => throw NotSupported();
        public void AffirmCurrentInspectionRequest() => throw NotSupported();

        static MessageException NotSupported() => new MessageException(Properties.Resources.FPro_NotSupportedCommand, TraceEventType.Warning);
        #endregion

        #region ICashEKasa, IEKasaRegisterLocation
        public bool SendDataNow() => Run(() => Cmd("FTSEND"), Config.PrintTimeout);

        public bool SendDataNowX(IntervalData intervalData) => throw NotSupported();

        public int GetUnprocessedRequestsCount() => Run(() => port.ReceiveLocIntValue(9));

        public InfoEKasa GetInfoEKasa() => Config.EKasa ? Run(() => new InfoEKasa(Loc(11), Loc(2), Loc(1))) : null;

        public CommandReturnInfo EKasaRegisterLocation(EKasaLocation location) => Run(() =>
        {
            Cmd("FTLOC", (int)location.Type, location.Latitude, location.Longitude, location.StreetName, location.BuildingNumber,
                location.PropertyRegNumber, location.Municipality, location.PostalCode, location.Description);
            return new CommandReturnInfo { DocumentDate = DateTime.Now };
        });
        #endregion

        #region ICustomerDisplay
        public void DisplayText(int position, string text) => Run(() => Cmd("FTDISP", position, Fit(text)));

        public void DisplayClear() => Run(() => Cmd("FTDISP", 0, ""));

        public void DisplayRunDemo() => Run(() => Cmd("FTDISP", 1, Fit(Config.DisplayDemoTextLine1)) && Cmd("FTDISP", 2, Fit(Config.DisplayDemoTextLine2)));

        /// <summary>A sale item or the total goes to the display as an FJsonDisp message.</summary>
        public void DisplayData(DisplayData data)
        {
            var message = FJsonDisp.CreateNewEmpty();
            var item = data.DisplaySaleItem;
            if (item != null)
                message.Payload.Items.Add(new FJsonDispItem
                {
                    Id = 1, Name = item.Name, Price = item.ItemPrice.ToString("0.0", Inv),
                    Quantity = item.Quantity.ToString("0.###", Inv), UnitPrice = item.UnitPrice.ToString("0.0", Inv)
                });
            decimal total = data.DisplayTotal?.Total ?? item?.ItemPrice ?? 0;
            message.Payload.Total = $"{total.ToString("0.00", Inv).Replace('.', ',')} {data.DisplayTotal?.CurrencySymbol ?? item?.CurrencySymbol ?? "€"}";
            Run(() => Cmd("FTDISPJ", JsonConvert.SerializeObject(message)));
        }

        string Fit(string text) => (text ?? "").Length > Config.DisplayLineLength ? text.Substring(0, Config.DisplayLineLength) : text ?? "";
        #endregion

        #region ITerminal (PT mode)
        /// <summary>The terminal's answer fills the pay data: approved, or declined as a warning.</summary>
        public PayData PayExecute(PayData payData)
        {
            if (payData.PayMode == PayMode.Reserve)
                throw new MessageException(Properties.Resources.FPro_PayReserveNotSupport);
            var fields = Run(() => Query(6, "FTPAYCARD", (int)payData.PayMode, payData.suma, payData.referencia), Config.MaxWaitTransact * 1000);
            payData.je_odpoved = true;
            payData.dat_vykonane = DateTime.Now;
            payData.odpoved = fields[0] == "0" ? PayResult.Approved : PayResult.Decline;
            payData.autorizacny_kod = fields[1];
            payData.karta_cislo = fields[2];
            payData.karta_znacka = fields[3];
            payData.sekvencny_kod = fields[4];
            payData.terminal = fields[5];
            if (payData.odpoved == PayResult.Approved)
            {
                payData.ErrorType = TraceEventType.Information;
                payData.text = Properties.Resources.FPro_PaySuccess;
            }
            else
            {
                payData.ErrorType = TraceEventType.Warning;
                payData.ErrorMessage = Properties.Resources.FPro_PayDecline;
                payData.ErrorNo = (int)PayData.PayErrorNo.TransactionError;
            }
            return payData;
        }

        public DayReportInfo PayDayReport(bool onlySubTotal) => Run(() =>
        {
            var fields = Query(2, "FTPAYREP", onlySubTotal ? 1 : 0);
            return new DayReportInfo { PrintDateTime = DateTime.Now, ReportPrinted = true, RerortInfoText = $"{fields[0]}; {fields[1]}" };
        }, Config.MaxWaitTransact * 1000);

        public bool PayLinkTest() => Run(() => Cmd("FTPAYTEST"));
        #endregion
    }
}
