using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceProcess;
using Tools;

namespace Galviren.Devices.Pegas
{
    /// <summary>
    /// Driver of the BOWA Pegas eKasa register, over the framed link of <see cref="PegasSerialPort"/> (TCP to the
    /// register's service or serial). The register's own command codes are not known here: the driver speaks the
    /// set of <see cref="PegasCommand"/>, which is this project's and which the stand-in (stubs/Pegas) speaks too.
    /// </summary>
    public class PegasEKasa : IOutputDriver, ICash, ICashEKasa, ICustomerDisplay
    {
        /// <summary>
        /// The command codes (this project's set). Arguments follow the code, each closed by a 0 byte; decimals with a
        /// dot, dates "dd.MM.yyyy HH:mm:ss". A command answers ACK, NAK + error code (PegasSerialPort's table), or a data
        /// frame whose ';' fields are: command code, register clock, count of documents not yet sent to eKasa, then the
        /// command's own fields (listed here).
        /// </summary>
        public enum PegasCommand
        {
            /// <summary>Data: paper (1 ok), drawer (1 open), training mode (1), receipt open (1), last document no, its date, register code (DKP), firmware.</summary>
            Status = 0x20,
            /// <summary>Arg: date and time. ACK.</summary>
            SetClock = 0x21,
            /// <summary>Arg: 1 fiscal receipt, 2 non-fiscal text document. ACK.</summary>
            BeginReceipt = 0x30,
            /// <summary>Args: name, quantity, unit price, VAT rate, kind (0 sale, 1 discount, 2 return). ACK.</summary>
            Item = 0x31,
            /// <summary>Arg: a text line. ACK.</summary>
            Text = 0x32,
            /// <summary>Args: medium no (1 cash, 2 card, 3 cheque, 4 meal ticket, 5 transfer), amount. ACK.</summary>
            Payment = 0x33,
            /// <summary>Data: document no, date, UID, OKP (both empty for a text document).</summary>
            CloseReceipt = 0x34,
            /// <summary>Drops the open receipt. ACK.</summary>
            CancelReceipt = 0x35,
            /// <summary>ACK.</summary>
            XReport = 0x40,
            /// <summary>Arg: report type (ConfigPegasEKasa.PegasReportType). Data: report no, day total.</summary>
            DayReport = 0x41,
            /// <summary>Arg: month "MM.yyyy". ACK.</summary>
            MonthReport = 0x42,
            /// <summary>Args: amount, text. Data: document no, date, UID, OKP.</summary>
            CashIn = 0x50,
            /// <summary>As CashIn.</summary>
            CashOut = 0x51,
            /// <summary>ACK.</summary>
            OpenDrawer = 0x60,
            /// <summary>Args: line (1, 2), text. ACK.</summary>
            DisplayText = 0x61,
            /// <summary>ACK.</summary>
            DisplayClear = 0x62,
            /// <summary>Prints a copy of the last document. ACK.</summary>
            CopyLastDocument = 0x70,
            /// <summary>Sends the stored documents to eKasa now. ACK.</summary>
            SendData = 0x71,
        }

        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        private const int DisplayLineLength = 20;

        public PegasEKasa(IConfigDevice config)
        {
            Config = config as ConfigPegasEKasa ?? new ConfigPegasEKasa();
            Comm = new PegasSerialPort(Config);
        }

        public ConfigPegasEKasa Config { get; }

        internal PegasSerialPort Comm { get; }

        /// <summary>
        /// Characters of a receipt line in the normal font.
        /// </summary>
        public int NormalLineLength => 40;

        public event DeviceState4.ChangeStateHandler ChangeState;

        public event ShowProgressEventHandler ShowProgress;

        public void InitDriver()
        {
        }

        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// The register must answer; a receipt left open (an earlier failure) is dropped, and with CheckDateTime the
        /// register's clock is compared with this computer's: set within the auto-correction range, else refused
        /// beyond the tolerance.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            return Run(() =>
            {
                var status = Status();
                if (status[6] == "1")
                    Send(PegasCommand.CancelReceipt);
                if (Config.CheckDateTime)
                {
                    var diff = Math.Abs((DateTime.Now - ParseDate(status[1])).TotalMinutes);
                    if (Config.TimeAutoCorrection && diff > Config.TimeAutoCorrectionMin && diff < Config.TimeAutoCorrectionMax)
                        Send(PegasCommand.SetClock, DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
                    else if (diff > Config.CheckDateTimeTolerance)
                        throw new MessageException($"Pegas - čas na zariadení ({status[1]}) sa líši od času počítača o viac ako {Config.CheckDateTimeTolerance} minút.", TraceEventType.Error, true);
                }
                return true;
            });
        }

        public bool TestPrinter()
        {
            if (Run(Status)[3] != "1")
                throw new MessageException("Pegas - v tlačiarni chýba papier.", TraceEventType.Error, true);
            return true;
        }

        public InfoDevice GetDeviceInfo()
        {
            var status = Run(Status);
            return new InfoDevice(typeof(PegasEKasa).Assembly.GetName().Version.ToString(), status[9], status[10], Config.CommunicationType.ToString());
        }

        public InfoEKasa GetInfoEKasa()
        {
            var status = Run(Status);
            return new InfoEKasa(status[10], null, status[9]);
        }

        /// <summary>
        /// A fiscal bill is registered item by item and answers its number, date, UID and OKP; a non-fiscal bill (or
        /// any bill in the non-fiscal sale mode) is printed as text. A command the register refuses drops the receipt
        /// and throws the register's error text.
        /// </summary>
        public bool SendBill(Bill bill)
        {
            if (bill.NonFiscal || Config.SaleMode == PegasSaleMode.NoFiscal)
            {
                var settings = new PegasEKasaBillFormatSettings(this, false, bill.TotalInfo);
                PrintText(bill.ToStringList(settings).Select(x => x.Text), Config.PrintNotValidPaper && bill.ExistPriceOnBill);
                return true;
            }
            var items = bill.BillItems.Where(x => x != null && x.ItemType == ItemType.Normal).ToList();
            decimal total = items.Sum(x => x.Price ?? (x.UnitPrice ?? 0) * (x.Quantity ?? 1)) - bill.DiscountBill.Sum(x => x.discountCash ?? 0);
            var payments = bill.Payments.Where(x => x != null && x.PaymentValue != 0 && x.MediumOfPayment != MediumOfPayment.None).ToList();
            if (Config.DeniedTotalPriceWithPaymentsDiff2 && payments.Count > 0 && payments.Sum(x => x.PaymentValue) != total)
                throw new MessageException($"Pegas - platidlá ({payments.Sum(x => x.PaymentValue):0.00}) sa nezhodujú so sumou dokladu ({total:0.00}).");
            var fields = Run(() => InReceipt(1, () =>
            {
                foreach (var item in bill.BillItems.Where(x => x != null))
                {
                    if (item.ItemType != ItemType.Normal)
                    {
                        if (item.ItemType == ItemType.TextItem && !string.IsNullOrEmpty(item.Name))
                            Send(PegasCommand.Text, item.Name);
                        continue;
                    }
                    decimal quantity = item.Quantity ?? 1;
                    decimal discount = item.DiscountItem?.discountCash ?? 0;
                    decimal unitPrice = item.UnitPrice ?? (item.Price ?? 0) / quantity;
                    bool sendDiscount = Config.SendDiscountItem && discount != 0;
                    int kind = quantity < 0 || item.SpecificationSale == SaleItemTask.Storno || item.SpecificationSale == SaleItemTask.NegativeItem ? 2 : 0;
                    Send(PegasCommand.Item, item.Name, Math.Abs(quantity), sendDiscount ? unitPrice + discount : unitPrice, item.Dph?.Value ?? 0m, kind);
                    if (sendDiscount)
                        Send(PegasCommand.Item, item.DiscountItem.text ?? Config.DiscountText, 1m, discount * quantity, item.Dph?.Value ?? 0m, 1);
                }
                foreach (var discount in bill.DiscountBill.Where(x => (x.discountCash ?? 0) != 0))
                    Send(PegasCommand.Item, discount.text ?? Config.DiscountText, 1m, discount.discountCash.Value, discount.dph?.Value ?? 0m, 1);
                foreach (var payment in payments)
                    Send(PegasCommand.Payment, MediumNo(payment.MediumOfPayment), payment.PaymentValue);
                if (payments.Count == 0)
                    Send(PegasCommand.Payment, MediumNo(MediumOfPayment.Cash), total);
                return Query(PegasCommand.CloseReceipt, 4);
            }));
            bill.NewBillNo = int.Parse(fields[0]);
            bill.NewBillSaleDate = ParseDate(fields[1]);
            bill.EKasaData = (bill.EKasaData ?? EKasaData.Empty).With(fields[2], fields[3], null, 0);
            return true;
        }

        public bool XReport()
        {
            Run(() => Send(PegasCommand.XReport));
            return true;
        }

        public DayReportInfo DayReport()
        {
            var fields = Run(() => Query(PegasCommand.DayReport, 2, (int)Config.ReportType));
            return new DayReportInfo { ReportNo = int.Parse(fields[0]), RerortInfoText = $"Obrat dňa: {fields[1]}", ClosedDay = DateTime.Now, PrintDateTime = DateTime.Now, ReportPrinted = true, ReportInfoType = TraceEventType.Information };
        }

        public MonthReportInfo MonthReport()
        {
            Run(() => Send(PegasCommand.MonthReport, DateTime.Now.ToString("MM.yyyy")));
            return new MonthReportInfo { PrintDateTime = DateTime.Now, ReportPrinted = true, ReportInfoType = TraceEventType.Information };
        }

        public int GetLastBillNo()
        {
            return int.Parse(Run(Status)[7]);
        }

        public bool IsDrawerOpened()
        {
            return Run(Status)[4] == "1";
        }

        public bool GetTestModeState()
        {
            return Run(Status)[5] == "1";
        }

        public bool OpenCashDrawer()
        {
            Run(() => Send(PegasCommand.OpenDrawer));
            return true;
        }

        public bool CopyLastBill()
        {
            Run(() => Send(PegasCommand.CopyLastDocument));
            return true;
        }

        public bool SetTime(DateTime dateTime)
        {
            Run(() => Send(PegasCommand.SetClock, dateTime.ToString(DateFormat, CultureInfo.InvariantCulture)));
            return true;
        }

        public bool PrintFreeText(string text)
        {
            PrintText(text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None), false);
            return true;
        }

        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            return CashMove(PegasCommand.CashIn, val, text);
        }

        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            return CashMove(PegasCommand.CashOut, val, text);
        }

        public bool SendDataNow()
        {
            Run(() => Send(PegasCommand.SendData));
            return true;
        }

        public int GetUnprocessedRequestsCount()
        {
            return int.Parse(Run(Status)[2]);
        }

        public void DisplayText(int position, string text)
        {
            Run(() => Send(PegasCommand.DisplayText, position < 2 ? 1 : 2, Fit(text)));
        }

        public void DisplayClear()
        {
            Run(() => Send(PegasCommand.DisplayClear));
        }

        public void DisplayRunDemo()
        {
            DisplayText(1, "Pegas eKasa");
        }

        public void DisplayData(DisplayData data)
        {
            var lines = data.GetText(2, DisplayLineLength).Split('\n');
            Run(() =>
            {
                for (int i = 0; i < Math.Min(2, lines.Length); i++)
                    Send(PegasCommand.DisplayText, i + 1, Fit(lines[i]));
            });
        }

        // Not offered by the register (ConfigPegasEKasa.IsPossible refuses them).
        public bool CopyLastDayReport() => throw new NotSupportedException();
        public bool CopyLastMonthReport() => throw new NotSupportedException();
        public JournalStateInfo GetJournalMemoryState() => throw new NotSupportedException();
        public void ExportJournalToExternDevice() => throw new NotSupportedException();
        public void PrintIntervalReport(IntervalReport report) => throw new NotSupportedException();
        public void AffirmCurrentInspectionRequest() => throw new NotSupportedException();
        public bool SendDataNowX(IntervalData intervalData) => throw new NotSupportedException();

        public void Dispose()
        {
            Comm.ClosePort(false);
        }

        private CommandReturnInfo CashMove(PegasCommand command, decimal value, string text)
        {
            var fields = Run(() => Query(command, 4, value, text ?? ""));
            return new CommandReturnInfo { DocumentNo = int.Parse(fields[0]), DocumentDate = ParseDate(fields[1]), EKasaData = EKasaData.Empty.With(fields[2], fields[3], null, 0) };
        }

        /// <summary>
        /// A non-fiscal document; with markInvalid every third line is "NEPLATNÝ DOKLAD".
        /// </summary>
        private void PrintText(IEnumerable<string> lines, bool markInvalid)
        {
            Run(() => InReceipt(2, () =>
            {
                int no = 0;
                foreach (var line in lines)
                {
                    if (markInvalid && ++no % 3 == 0)
                        Send(PegasCommand.Text, ConfigPegasEKasa.NotValidPaperText);
                    Send(PegasCommand.Text, line ?? "");
                }
                return Query(PegasCommand.CloseReceipt, 4);
            }));
        }

        /// <summary>
        /// Opens a receipt of the kind and runs the job in it; when the register refuses a command the receipt is dropped.
        /// </summary>
        private T InReceipt<T>(int kind, Func<T> job)
        {
            Send(PegasCommand.BeginReceipt, kind);
            try
            {
                return job();
            }
            catch (MessageException)
            {
                try
                {
                    Send(PegasCommand.CancelReceipt);
                }
                catch (Exception ex)
                {
                    GlobalGalviren.ServerManager.LogAction($"Pegas - doklad sa nepodarilo zrušiť: {ex.Message}");
                }
                throw;
            }
        }

        /// <summary>
        /// Runs the job on an open link (one job at a time), closing the link after it.
        /// </summary>
        private T Run<T>(Func<T> job)
        {
            lock (Comm)
            {
                Connect();
                try
                {
                    return job();
                }
                finally
                {
                    Comm.ClosePort();
                }
            }
        }

        private void Run(Action job)
        {
            Run(() => { job(); return true; });
        }

        /// <summary>
        /// With ControlService the register's Windows service (NameService) is started when it is not running; an OS
        /// without Windows services has none to control.
        /// </summary>
        private void Connect()
        {
            if (Config.ControlService && Config.CommunicationType == CommunicationType.TCPIP && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var service = new ServiceController(Config.NameService))
                {
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                }
            }
            Comm.ReadTimeout = Config.ReadTimeout;
            Comm.OpenPort();
        }

        private void Send(PegasCommand command, params object[] args)
        {
            Comm.SendPacket((int)command, args);
            Comm.ReadBool();
        }

        private string[] Query(PegasCommand command, int count, params object[] args)
        {
            Comm.SendPacket((int)command, args);
            return Comm.ReceivePars(count);
        }

        /// <summary>
        /// All fields of the Status answer: 1 clock, 2 unsent documents, then from 3 the command's fields.
        /// </summary>
        private string[] Status()
        {
            Comm.SendPacket((int)PegasCommand.Status);
            var fields = Comm.ReceiveParams();
            if (fields.Length < 11)
                throw new MessageException($"Pegas - neúplná odpoveď na stav zariadenia: {string.Join(";", fields)}.");
            return fields;
        }

        private static int MediumNo(MediumOfPayment medium)
        {
            switch (medium)
            {
                case MediumOfPayment.Cash: return 1;
                case MediumOfPayment.CreditCard: return 2;
                case MediumOfPayment.Cheque: return 3;
                case MediumOfPayment.EatTicket: return 4;
                case MediumOfPayment.BankTransaction:
                case MediumOfPayment.QRTransaction: return 5;
                default: return (int)medium;
            }
        }

        private static string Fit(string text) => (text ?? "").Length > DisplayLineLength ? text.Substring(0, DisplayLineLength) : text ?? "";

        private static DateTime ParseDate(string text) => DateTime.ParseExact(text, DateFormat, CultureInfo.InvariantCulture);
    }
}
