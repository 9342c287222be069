/*
 * Drives a payment terminal over a PayTermEcrComm link, using single control bytes for the
 * handshake and FS-separated, tag-prefixed text fields for requests and replies. Each public
 * operation (payment, device test, day report) opens the link and sends ENQ, going on only when
 * the terminal answers ACK. It then sends one request packet and parses the reply, and a finally
 * block closes the link again. PayExecute records the outcome, card details and error fields on
 * the PayData it was given, while PayDayReport builds a DayReportInfo with a sale item and a
 * reversal item. Shared state is the comm object, the config and a transaction counter that
 * advances on each read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Tools;

namespace Galviren.Devices.PayTerm
{
    /// <summary>
    /// Callers need not open the port first, because every terminal operation calls Connect and
    /// Disconnect around its own work.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.Guid("DCB554CF-0493-4B45-8638-E61C9721FEE1")]
    public class PayTermEcrDriver : IOutputDriver, IDisposable, ITerminal, IOutputDriverLog
    {
        /// <summary>
        /// Besides the driver's own messages, the constructor routes the comm object's LogAction
        /// here, so link-level logging reaches the same subscribers.
        /// </summary>
        public event LogDeviceEventHandler LogDevice;

        /// <summary>
        /// Any exception thrown by a subscriber is swallowed, so a failing log handler can never
        /// interrupt a payment or a report halfway through.
        /// </summary>
        internal void OnLogDevice(string text, TraceEventType eventType = TraceEventType.Information)
        {
            try
            {
                if (this.LogDevice != null)
                {
                    this.LogDevice(new LogDeviceArgs(text, eventType));
                }
            }
            catch
            {
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        private class DeviceStatus
        {
            public Int32 Code { get; set; }

            public Boolean Ok { get { return this.Code == 6; } }

            public String Info1 { get; set; }
        }

        /// <summary>
        /// Stays null until TransactionID is first read. It then advances by one on every later
        /// read and wraps back to 1 after 99999.
        /// </summary>
        private Int32? lastTransactionID = null;
        private InfoDevice infoDevice = null;

        /// <summary>
        /// Control bytes of the link protocol. FS is also the separator that every reply string is
        /// split on.
        /// </summary>
        private const Byte NAK = 0x15;
        private const Byte ACK = 0x06;
        private const Byte ENQ = 0x05;
        private const Byte FS = 0x1c;

        /// <summary>
        /// Only gates the retry log message in LowGetDeviceStatus.
        /// </summary>
        private bool IsDebug
        {
            get { return this.Config.IsDebugMode; }
        }

        private PayTermEcrComm commPort = null;
        private ConfigPayTermEcr config = null;

        /// <summary>
        /// Flow: status check, then progress 10, the request packet, the reply, progress 70,
        /// parsing, progress 90, and finally the result on payData. The first reply field must be
        /// 0, 1 or 9 and is cast straight to PayResult. The other fields are identified by their
        /// first character.
        /// </summary>
        public PayData PayExecute(PayData payData)
        {
            try
            {
                this.Connect();

                // A NAK or unexpected byte raises a MessageException here, before any payment data
                // reaches the terminal.
                var deviceStatus = this.LowGetDeviceStatus();
                if (!deviceStatus.Ok)
                {
                    throw new MessageException(deviceStatus.Info1 + " - " + deviceStatus.Code, TraceEventType.Warning);
                }

                this.ShowProgressMethod(10);

                // A caller-supplied uid is kept. Otherwise reading TransactionID advances the
                // counter and supplies the next number.
                if (String.IsNullOrEmpty(payData.uid))
                {
                    payData.uid = this.TransactionID.ToString();
                }

                this.LowSendPayData(payData);

                if (this.Config.BankCommType == PtcBankCommType.ECR)
                {
                    Thread.Sleep(1500);
                }

                // An empty reply becomes a NoData error flagged to show a balloon, which the catch
                // below turns into DeclineLocal.
                String data = this.Comm.ReceiveData(648000);

                this.ShowProgressMethod(70);

                if (String.IsNullOrEmpty(data))
                {
                    throw new MessageException(Properties.PayResources.PayTermEcrNoData) { ShowBallon = true };
                }

                // Example: the reply "0<FS>I00042<FS>A654321" splits into
                // ["0","I00042","A654321"]. The result is 0, uid becomes "00042" and
                // autorizacny_kod becomes "654321". A non-numeric first field falls back to -1 and
                // is rejected as unknown.
                String[] rows = data.Split((char)0x1c);
                if (rows.Length < 2)
                {
                    throw new MessageException(Properties.PayResources.PayTermEcrUnknowData);
                }

                Int32? result = rows.FirstOrDefault().ToInt(-1);
                if (!result.Value.InList(0, 1, 9))
                {
                    throw new MessageException(Properties.PayResources.PayTermEcrUnknowAnswer);
                }

                payData.odpoved = (PayResult)result.Value;
                payData.dat_vykonane = DateTime.Now;

                String reason = "";
                String reasonCode = "";
                String autAnswer = "";

                // The first field (the result code) also passes through this loop, but its leading
                // digit matches no case. Unknown tags and fields with no value after the tag are
                // skipped.
                foreach (String row in rows)
                {
                    Char tag = row.FirstOrDefault();
                    String value = row.Length > 1 ? row.Substring(1) : "";

                    if (String.IsNullOrEmpty(value))
                        continue;

                    switch (tag)
                    {
                        case 'Y':
                            break;
                        case 'I':
                            payData.uid = value;
                            break;
                        case 'C':
                            // The value is split at its first '='. For example, "ABC=2512" gives
                            // karta_cislo "ABC" and karta_exp "2512". With no '=', or with '=' at
                            // position 0, the whole value goes to karta_cislo.
                            Int32 lastIndex = value.IndexOf('=');
                            if (lastIndex > 0)
                            {
                                payData.karta_cislo = value.Substring(0, lastIndex);
                                payData.karta_exp = value.Substring(lastIndex + 1);
                            }
                            else
                            {
                                payData.karta_cislo = value;
                            }
                            break;
                        case 'D':
                            payData.terminal = value;
                            break;
                        case 'A':
                            payData.autorizacny_kod = value;
                            break;
                        case 'P':
                            // Both flags are set from the same character: 'Y' means PIN and 'S'
                            // means a signature check. Any other character clears both.
                            payData.pin = value.FirstOrDefault() == 'Y';
                            payData.podpis_kontrola = value.FirstOrDefault() == 'S';
                            break;
                        case 'B':
                            payData.karta_znacka = value;
                            break;
                        // R, L and T are kept aside and used only to build the error message when
                        // the payment is not approved.
                        case 'R':
                            reasonCode = value;
                            break;
                        case 'L':
                            reason = value;
                            break;
                        case 'T':
                            autAnswer = value;
                            break;
                    }
                }

                this.ShowProgressMethod(90);

                // ErrorNo takes the numeric result code. The message comes from T for Decline and
                // from L otherwise, with a resource text used when that field is blank. For
                // example, L "X" with R "05" gives "X <code label> 05".
                if (payData.odpoved != PayResult.Approved)
                {
                    payData.ErrorType = TraceEventType.Error;
                    payData.ErrorNo = (Int32)payData.odpoved;

                    if (payData.odpoved == PayResult.Decline)
                    {
                        payData.ErrorMessage = (String.IsNullOrWhiteSpace(autAnswer) ? Properties.PayResources.PayTermEcrDeclineAutorizeCenter : autAnswer);
                    }
                    else
                    {
                        payData.ErrorMessage = (String.IsNullOrWhiteSpace(reason) ? Properties.PayResources.PayTermEcrUnknowStateDevice : reason);
                    }

                    if (!String.IsNullOrWhiteSpace(reasonCode))
                    {
                        payData.ErrorMessage += " " + Properties.PayResources.PayTermEcrTxtCode + " " + reasonCode;
                    }
                }
                else
                {
                    // Customer print text is read only after approval. A failure here is logged
                    // and leaves the approved result as it is.
                    if (this.Config.ReadCustomerText)
                    {
                        try
                        {
                            var inData = this.LowGetPrintText('c');
                            if (!String.IsNullOrWhiteSpace(inData))
                            {
                                payData.text = inData;
                            }
                        }
                        catch (Exception ex)
                        {
                            this.OnLogDevice(ex.ToString(), TraceEventType.Error);
                        }
                    }

                    // A signature requirement keeps the approved odpoved but sets a Warning with
                    // ErrorNo 100, so the caller can ask for a signature.
                    if (payData.podpis_kontrola.GetValueOrDefault())
                    {
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorNo = 100;
                        payData.ErrorMessage = Properties.PayResources.PayTermEcrSignRequiredBank;
                    }
                }

                this.OnLogDevice(Properties.PayResources.PayTermPaymentExecuted + " " + payData.ToString(), TraceEventType.Information);
            }
            catch (MessageException ex)
            {
                payData.odpoved = PayResult.DeclineLocal;

                if (payData.ErrorType == TraceEventType.Information)
                {
                    payData.ErrorType = TraceEventType.Error;
                }
                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = (String.IsNullOrEmpty(ex.Message) ? Properties.PayResources.PayTermUnknowComunicationError : ex.Message);

                // TraceEventType orders Critical=1, Error=2, Warning=4, Information=8. The
                // exception is rethrown when payData.ErrorType is Critical or Error, which
                // includes an Information value promoted just above. A Warning is swallowed, and
                // payData is returned as DeclineLocal.
                if (payData.ErrorType <= TraceEventType.Error)
                    throw;
            }
            finally
            {
                // Runs on every exit, including a rethrow, so the port is closed and the progress
                // display is reset to 0.
                this.Disconnect();
                this.ShowProgressMethod(0);
            }

            // Reached only when no exception escaped, that is, on a parsed reply or a swallowed
            // MessageException.
            GlobalGalviren.LogStat(payData);

            return payData;
        }

        private Int32 TransactionID
        {
            get
            {
                if (this.lastTransactionID == null)
                {
                    if (config.BankCommType == PtcBankCommType.ECR)
                    {
                        this.lastTransactionID = (Int32)(DateTime.Now.GetSeconds() * 0.0115);
                    }
                    else
                    {
                        this.lastTransactionID = (Int32)DateTime.Now.GetSeconds();
                    }
                }
                else
                {
                    this.lastTransactionID = this.lastTransactionID + 1;
                }
                if (this.lastTransactionID > 99999)
                {
                    this.lastTransactionID = 1;
                }

                return this.lastTransactionID.GetValueOrDefault();
            }
            set
            {
                this.lastTransactionID = value;
            }
        }

        /// <summary>
        /// The text is requested in pages with "P" FS "v" plus the type. Page text in 'p' fields is
        /// concatenated, and paging continues while the terminal's N field starts with 'Y'. A reply
        /// without an N field ends the loop.
        /// </summary>
        private String LowGetPrintText(Char type)
        {
            String result = "";

            Boolean more = false;

            do
            {
                // One request is sent per page, and the same packet is repeated while the terminal
                // reports more pages.
                this.Comm.SendPacket("P", FS, "v", type);

                String data = this.Comm.ReceiveData(1000);

                // The flag is reset before each reply, so only an N field in the current page can
                // continue the loop.
                more = false;

                String[] rows = data.Split((char)0x1c);

                if (rows.Length > 0)
                {
                    foreach (String row in rows)
                    {
                        Char tag = row.FirstOrDefault();
                        String value = row.Length > 1 ? row.Substring(1) : "";

                        if (String.IsNullOrEmpty(value))
                            continue;

                        switch (tag)
                        {
                            case 'N':
                                more = value.FirstOrDefault() == 'Y';
                                break;
                            case 'p':
                                // Page texts are appended in arrival order with no separator
                                // added.
                                result += value;
                                break;
                        }
                    }
                }
            }
            while (more);

            return result;
        }

        /// <summary>
        /// Does nothing, because each operation opens and configures the link on demand.
        /// </summary>
        public void InitDriver()
        {
        }

        /// <summary>
        /// Vytvori packet pre zaplatenie platby a posle ho do zariadenia
        /// </summary>
        private void LowSendPayData(PayData payData)
        {
            // Items are added in wire order. Strings, numbers and FS bytes are mixed, and
            // SendPacket is given them as one object array.
            List<object> data = new List<object>();

            switch (payData.PayMode)
            {
                case PayMode.Debit:
                    data.Add("S");

                    // The amount is sent in hundredths, cast to Int32 (which truncates). For
                    // example, suma 12.34 is sent as 1234.
                    data.Add((Int32)((Decimal)(payData.suma * 100)));

                    if (!String.IsNullOrEmpty(payData.uid) && payData.uid.Length <= 5)
                    {
                        Int32? uid = payData.uid.ToInt(-1);
                        if (uid > 0)
                        {
                            data.Add(FS);
                            data.Add("I");
                            data.Add(payData.uid);
                        }
                    }

                    // The card number is sent under tag C only when it has at most 41 characters.
                    if (!String.IsNullOrEmpty(payData.karta_cislo) && payData.karta_cislo.Length <= 41)
                    {
                        data.Add(FS);
                        data.Add("C");
                        data.Add(payData.karta_cislo);
                    }

                    // The reference is sent under tag s only when it has at most 10 characters and
                    // ToInt gives a value above zero.
                    if (!String.IsNullOrEmpty(payData.referencia) && payData.referencia.Length <= 10)
                    {
                        Int32? referencia = payData.referencia.ToInt(-1);
                        if (referencia > 0)
                        {
                            data.Add(FS);
                            data.Add("s");
                            data.Add(payData.referencia);
                        }
                    }
                    break;
                case PayMode.Refund:
                    data.Add("R");
                    data.Add((Int32)((Decimal)(payData.suma * 100)));
                    break;
                case PayMode.Reserve:
                    throw new MessageException(Properties.PayResources.PayTermEcrReservationNotSupportedByDevice);
                case PayMode.Cancel:

                    if (this.Config.BankCommType == PtcBankCommType.TB)
                    {
                        if (!String.IsNullOrEmpty(payData.uid) && payData.uid.Length <= 5)
                        {
                            Int32? uid = payData.uid.ToInt(-1);
                            if (uid > 0)
                            {
                                data.Add("C");
                                data.Add((Int32)((Decimal)(payData.suma * 100)));
                                data.Add(FS);
                                data.Add("I");
                                data.Add(payData.uid);
                                break;
                            }
                        }
                        data.Add("R");
                        data.Add((Int32)((Decimal)(payData.suma * 100)));
                    }
                    else
                    {
                        data.Add("R");
                        data.Add((Int32)((Decimal)(payData.suma * 100)));
                    }
                    break;
                default:
                    throw new MessageException(Properties.PayResources.PayTermEcrUnknowPayMode);
            }

            if (data.Count > 0)
            {
                // After the packet, the terminal must answer with the single byte ACK (0x06). Any
                // other byte is reported as data that did not arrive correctly.
                this.Comm.SendPacket(data.ToArray());

                var byteResult = this.Comm.ReadByte();
                if (byteResult != 0x06)
                {
                    throw new MessageException(Properties.PayResources.PayTermEcrDeviceNoCorrectDataArrived);
                }
            }
            else
            {
                throw new MessageException(Properties.PayResources.PayTermEcrBadDataPayment);
            }
        }

        /// <summary>
        /// Built on first call and cached, so later changes to Config are not reflected in the
        /// returned InfoDevice.
        /// </summary>
        public InfoDevice GetDeviceInfo()
        {
            return this.infoDevice ?? (this.infoDevice = new InfoDevice(VersionDll.GetMyDllVersion(), "", "" + this.Config.BankCommType, this.Config.CommunicationType.ToString()));
        }

        /// <summary>
        /// Returns true only when the terminal answers ENQ with ACK. Any other byte raises a
        /// MessageException, so the method never returns false.
        /// </summary>
        public Boolean TestDevice(Int32 situation = 0)
        {
            this.Connect();

            try
            {
                var deviceStatus = this.LowGetDeviceStatus();
                if (!deviceStatus.Ok)
                {
                    throw new MessageException(deviceStatus.Info1 + " - " + deviceStatus.Code, TraceEventType.Warning);
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// Vykona poziadavku na zistenie stavu zariadenia a vrati ho
        /// </summary>
        private DeviceStatus LowGetDeviceStatus()
        {
            // ENQ is sent and one byte is read. A NAK (busy) leads to a 500 ms pause and another
            // try. The loop ends on the first byte that is not NAK, after the fourth attempt, or
            // after 15 seconds. For example, the answers NAK, NAK, ACK use three ENQs and give
            // Code 6.
            DateTime until = DateTime.Now.AddSeconds(15);
            Int32 answer = 0;
            Int32 sendrecvRetry = 0;

            do
            {
                try
                {
                    sendrecvRetry++;
                    this.Comm.SendByte(ENQ);
                    answer = this.Comm.ReadByte(); //0x15  NAK - Zaneprazdneny
                }
                catch (Exception)
                {
                    if (IsDebug)
                        OnLogDevice(Properties.PayResources.PayTermEcrRetrySendData, TraceEventType.Error);
                }

                if (!answer.InList(NAK) || sendrecvRetry > 3)
                {
                    break;
                }

                Thread.Sleep(500);
            }
            while (until > DateTime.Now);

            // An answer of 0 means no byte was read, which is reported as no answer rather than as
            // a device status.
            if (answer == 0)
            {
                throw new MessageException(Properties.PayResources.PayTermEcrNoAnswer);
            }

            // ACK leaves Info1 empty and NAK gets the not-ready text. Any other byte gets the
            // unknown-answer text, with the raw byte kept in Code for the caller's message.
            DeviceStatus deviceStatus = new DeviceStatus() { Code = answer, Info1 = (answer == ACK ? "" : Properties.PayResources.PayTermEcrUnknowAnswer) };
            if (deviceStatus.Code == NAK)
            {
                deviceStatus.Info1 = Properties.PayResources.PayTermEcrDeviceNoReady;
            }

            return deviceStatus;
        }

        /// <summary>
        /// A null config is replaced by a default ConfigPayTermEcr. Only a ConfigPayTermEcr
        /// instance is stored in config.
        /// </summary>
        public PayTermEcrDriver(IConfigDevice config)
        {
            if (config == null)
            {
                config = new ConfigPayTermEcr();
            }

            if (config is ConfigPayTermEcr)
            {
                this.config = config as ConfigPayTermEcr;
            }

            this.Comm = new PayTermEcrComm(this.Config, null);
            this.Comm.LogAction = this.OnLogDevice;
        }

        /// <summary>
        /// SerialPort and Comm read and write the same commPort field.
        /// </summary>
        internal PayTermEcrComm SerialPort { get { return this.commPort; } set { this.commPort = value; } }

        internal PayTermEcrComm Comm { get { return this.commPort; } set { this.commPort = value; } }

        public ConfigPayTermEcr Config
        {
            get { return this.config; }
            set { this.config = value; }
        }

        /// <summary>
        /// Reads and writes fail with a MessageException when no comm object exists. Setting true
        /// opens the link and setting false closes it.
        /// </summary>
        public Boolean PortOpen
        {
            get
            {
                if (this.Comm == null)
                    throw new MessageException(Properties.PayResources.PayTermEcrNoSerialPortObject);

                return this.Comm.IsOpen;
            }
            set
            {
                if (this.Comm == null)
                    throw new MessageException(Properties.PayResources.PayTermEcrNoSerialPortObject);

                if (value)
                {
                    this.Comm.Open();
                }
                else
                {
                    this.Comm.Close();
                }
            }
        }

        /// <summary>
        /// Closes the link only if a comm object exists, so disposing an instance without one does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.Comm != null)
            {
                this.Comm.Close(false);
            }
        }

        private void Connect()
        {
            this.Comm.Open();
        }

        private void Disconnect()
        {
            this.Comm.Close();
        }

        /// <summary>
        /// True when the comm object's serial port number equals the COM port reported in the
        /// event.
        /// </summary>
        public Boolean CheckPortIdentity(PortChangeEventArgs e)
        {
            return this.Comm.SerialPortNumber == e.COMPortNo;
        }

        /// <summary>
        /// PayExecute raises this with 10, 70, 90 and finally 0.
        /// </summary>
        private void ShowProgressMethod(Int32 progress)
        {
            if (this.ShowProgress != null)
            {
                this.ShowProgress(progress);
            }
        }

        /// <summary>
        /// The link is closed even when the report fails, and the exception is passed on to the
        /// caller.
        /// </summary>
        public DayReportInfo PayDayReport(Boolean onlySubTotal)
        {
            DayReportInfo reportInfo = null;

            try
            {
                this.Connect();

                reportInfo = this.LowDoReportSumary(onlySubTotal);
            }
            finally
            {
                this.Disconnect();
            }

            return reportInfo;
        }

        /// <summary>
        /// The status check and single-packet request follow the same pattern as a payment. Unlike
        /// a payment, only NAK is rejected after the request, and any other byte is accepted. 't'
        /// asks for a subtotal and 'T' for the final report.
        /// </summary>
        private DayReportInfo LowDoReportSumary(Boolean onlySubTotal)
        {
            DayReportInfo reportInfo = null;

            DeviceStatus deviceStatus = this.LowGetDeviceStatus();
            if (!deviceStatus.Ok)
            {
                throw new MessageException(deviceStatus.Info1 + " - " + deviceStatus.Code, TraceEventType.Warning);
            }

            List<Object> data = new List<object>()
            {
                (onlySubTotal ? "t" : "T")  //'t' - medzisucet, 'T' - koncovy
            };

            this.Comm.SendPacket(data.ToArray());

            var byteResult = this.Comm.ReadByte();
            if (byteResult == NAK)
            {
                throw new MessageException(Properties.PayResources.PayTermEcrDeviceNoReady);
            }

            if (this.Config.BankCommType == PtcBankCommType.ECR)
            {
                Thread.Sleep(1500);
            }

            String data_result = this.Comm.ReceiveData(108000);
            if (String.IsNullOrEmpty(data_result))
            {
                throw new MessageException(Properties.PayResources.PayTermEcrNoData) { ShowBallon = true };
            }

            String[] rows = data_result.Split((char)0x1c);
            if (rows.Length < 2)
            {
                throw new MessageException(Properties.PayResources.PayTermEcrUnknowData);
            }

            Int32? result = rows.FirstOrDefault().ToInt(-1);
            if (!result.Value.InList(0, 1, 9))
            {
                throw new MessageException(Properties.PayResources.PayTermEcrUnknowAnswer);
            }

            String reason = null;
            String answer = null;

            // L and T both fill reason, so whichever comes later in the reply wins. The n field
            // holds the fixed-width totals.
            foreach (String row in rows)
            {
                Char tag = row.FirstOrDefault();
                String value = row.Length > 1 ? row.Substring(1) : "";

                if (String.IsNullOrEmpty(value))
                    continue;

                switch (tag)
                {
                    case 'L':
                        reason = value;
                        break;
                    case 'T':
                        reason = value;
                        break;
                    case 'n':
                        answer = value;
                        break;
                    default:
                        break;
                }
            }

            // Only result 0 produces a report. Results 1 and 9 pass validation but end in the
            // exception at the bottom, carrying the terminal's reason.
            if (result == 0)
            {
                // Two blocks of 4-digit count plus 9-digit amount need 26 characters. For example,
                // "0003000012550" followed by "0001000002000" gives Predaj with 3 transactions and
                // 125.50, and Storno with 1 transaction and 20.00.
                if (String.IsNullOrEmpty(answer) || answer.Length < 26)
                {
                    throw new MessageException(reason ?? Properties.PayResources.PayTermEcrUnknowAnswer);
                }

                reportInfo = new DayReportInfo()
                {
                    ReportPrinted = true,
                    ReportInfoType = TraceEventType.Information,
                    RerortInfoText = "",
                    ReportNo = 0,
                    PrintDateTime = DateTime.Now,
                    ClosedDay = DateTime.Now,
                };

                // The list is created here so the two Add calls below always have a list to add
                // to.
                if (reportInfo.Items == null)
                {
                    reportInfo.Items = new List<DayReportItem>();
                }

                Int32? count;
                Decimal sumPrice;
                //Transaction count 
                count = answer.Substring(0, 4).ToInt(0);
                //Transaction Amount
                sumPrice = (Decimal)(answer.Substring(4, 9).ToInt(0) ?? 0) / 100;
                reportInfo.Items.Add(new DayReportItem()
                {
                    RecordID = "1",
                    Name = "Predaj",
                    Count = count,
                    Amount = sumPrice,
                    InCome = true,
                });

                //Transaction count 
                count = answer.Substring(13, 4).ToInt(0);
                //Transaction Amount
                sumPrice = (Decimal)(answer.Substring(17, 9).ToInt(0) ?? 0) / 100;
                reportInfo.Items.Add(new DayReportItem()
                {
                    RecordID = "2",
                    Name = "Storno",
                    Count = count,
                    Amount = sumPrice,
                    InCome = false,
                });

                return reportInfo;
            }

            // Reached for results 1 and 9. The terminal's reason is used when present, otherwise
            // the unknown-data text.
            throw new MessageException(reason ?? Properties.PayResources.PayTermEcrUnknowData);
        }

        /// <summary>
        /// Runs the same ENQ status check as TestDevice, with the same open and close around it.
        /// </summary>
        public Boolean PayLinkTest()
        {
            return this.TestDevice(1);
        }

        /// <summary>
        /// Carries the progress values from ShowProgressMethod, and is skipped when no handler is
        /// attached.
        /// </summary>
        public event ShowProgressEventHandler ShowProgress;

        public event DeviceState4.ChangeStateHandler ChangeState;
    }
}
