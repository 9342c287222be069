/*
 * Runs card payments, refunds, cancellations, status queries, bank line tests and day reports
 * against a payment terminal over a byte-level link. Each payment, line test and day report opens
 * the port, sends a start packet for a new session number and then one service request, then polls
 * incoming packets until the final service response arrives or a deadline passes, and finally ends
 * the session and closes the port. Payments first send an ENQ byte and go on only if the terminal
 * answers ACK. Receipt text from INFO packets collects in printMessages and is sent to external
 * printing devices after the port is closed. The session and packet counters and the one-time
 * license check are shared by every call on the same instance.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Mime;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Timers;
using Tools;
using Galviren.Devices.PayTerm.Properties;
using static Galviren.Devices.PayTerm.PayTermEcrComm;

namespace Galviren.Devices.PayTerm
{
    using Packet = PayTermEcrComm.Packet;

    /// <summary>
    /// One instance owns a single comm object, the print buffer and the session and packet
    /// counters, and every public operation works through them.
    /// </summary>
    public class PayTermEcrv2Driver : IOutputDriver, IDisposable, ITerminal, IOutputDriverLog
    {

        #region Trieda z drivera

        /// <summary>
        /// Cached result of GetDeviceInfo, built on its first call.
        /// </summary>
        private InfoDevice infoDevice;
        /// <summary>
        /// Last issued session number; null until SessionID is first read, which then seeds it from
        /// the clock.
        /// </summary>
        private int? lastSessionID;
        /// <summary>
        /// Backing value of PacketID, which increments it before returning, so after a reset to 0
        /// the next packet gets ID 1.
        /// </summary>
        private int packetID;

        /// <summary>
        /// NAK and ESC from the terminal both mean it cannot take a request now: LowSendPacket
        /// resends after them, and LowGetDeviceStatus pauses and asks again.
        /// </summary>
        const byte NAK = 0x15; //NAK = 21;
        const byte ESC = 0x1B; //ESC = 27;
        /// <summary>
        /// ACK is the only byte LowSendPacket accepts as receipt of a packet and the only status
        /// code for which DeviceStatus.Ok is true.
        /// </summary>
        const byte ACK = 0x06; //ACK = 6;
        /// <summary>
        /// Sent on its own, with no packet around it, as the readiness query in LowGetDeviceStatus.
        /// </summary>
        const byte ENQ = 0x05; //ENQ = 5;
        /// <summary>
        /// FS and ESC are trimmed off the end of customer receipt text before it is added to
        /// payData.text.
        /// </summary>
        const byte FS = 0x1C; //FS = 28;

        /// <summary>
        /// The same field is exposed as both SerialPort and Comm.
        /// </summary>
        private PayTermEcrComm commPort;
        /// <summary>
        /// Set in the constructor only when the given configuration is a ConfigPayTermEcrv2.
        /// </summary>
        private ConfigPayTermEcrv2 config;

        /// <summary>
        /// Zdroj zrušenia prebiehajúcej transakcie.
        /// </summary>
        private CancellationTokenSource _cts = null;

        /// <summary>
        /// Príznak, že licencia už bola overená.
        /// </summary>
        private bool isValidLicense = false;


        /// <summary>
        /// Also receives the comm object's own log lines, because the constructor points
        /// Comm.LogAction at OnLogDevice.
        /// </summary>
        public event LogDeviceEventHandler LogDevice;
        /// <summary>
        /// Exceptions thrown by a subscriber are swallowed, so a failing log handler never breaks a
        /// transaction step.
        /// </summary>
        internal void OnLogDevice(string text, TraceEventType eventType = TraceEventType.Information)
        {
            try
            {
                LogDevice?.Invoke(new LogDeviceArgs(text, eventType));
            }
            catch { }
        }

        /// <summary>
        /// Gates the verbose logging of every received packet, busy retry and unexpected status
        /// byte.
        /// </summary>
        private bool IsDebug => Config.IsDebugMode;

        /// <summary>
        /// Opens a terminal session with START_RQ; every session-based operation calls this before
        /// its service request and calls LowEndSession in a finally block.
        /// </summary>
        private void LowBeginSession(int sessionID)
        {
            LowSendPacket(PayTermEcrComm.Command.START_RQ, PayTermEcrComm.SubCommand.None, sessionID, null, false);
            // The reply is read and discarded, with a wait of 5000 passed to ReceivePacket; only
            // the exchange itself matters here.
            _ = Comm.ReceivePacket(5000, false);
        }

        /// <summary>
        /// Sends END for the session; a failure is only logged at Verbose, so closing a session
        /// inside a finally block never replaces the exception that is already leaving.
        /// </summary>
        private void LowEndSession(int sessionID)
        {
            try
            {
                LowSendPacket(PayTermEcrComm.Command.END, PayTermEcrComm.SubCommand.None, sessionID, null, false);
            }
            catch (Exception ex)
            {
                OnLogDevice(string.Format(PayResources.PayTermEcrDebugNoEndedComm, ex), TraceEventType.Verbose);
            }

        }

        /// <summary>
        /// Vykoná platbu v POS. Parametrom PayData je plnené dátami, bez vrátených hodnôt. 
        /// </summary>	
        /// <param name="payData">Objekt trieda PayData</param>        
        public PayData PayExecute(PayData payData)
        {
            // The license check runs before the try block, so a non-warning license failure leaves
            // without opening the port, without setting a decline result and without printing.
            ValidMyLicense();
            // Set when the final result code is 1; the finally block passes it on so the customer
            // receipt is printed even when customer printing mode is not Device.
            bool isDecline = false;
            try
            {
                // The port stays open for the whole exchange and is closed in the outer finally
                // block on every path.
                Connect();

                // Each payment numbers its packets from 1 again.
                PacketID = 0;

                if (payData.PayMode == PayMode.Reserve)
                    throw new MessageException(PayResources.PayTermReservationNotSupported, TraceEventType.Error);

                // Any reply other than ACK, including a busy or not-ready terminal, aborts the
                // payment before a session is opened.
                DeviceStatus deviceSt = LowGetDeviceStatus();
                if (!deviceSt.Ok)
                {
                    throw new MessageException($"{deviceSt.Info1} - {deviceSt.Code}", TraceEventType.Warning);
                }

                // A cancellation needs the uid of the original transaction, and a status query
                // needs the task id it asks about.
                if (payData.uid.IsNullOrEmpty() && payData.PayMode == PayMode.Cancel)
                    throw new MessageException(PayResources.PayTermNoTransactioID, TraceEventType.Error);

                if (payData.taskid.IsNullOrEmpty() && payData.PayMode == PayMode.State)
                    throw new MessageException(PayResources.PayTermNoTransactioID, TraceEventType.Error);

                // Status queries are only sent when the bank protocol is GPECRv3.
                if (payData.PayMode == PayMode.State && Config.BankCommType != PtcBankCommType.GPECRv3)
                    throw new MessageException(PayResources.PayTermStateNotSupported, TraceEventType.Error);

                ShowProgressMethod(10);

                var packetId = "";
                // Reading SessionID advances the counter, so it is read once here and the local
                // copy is used for the whole exchange.
                var sessionId = SessionID;
                // An empty task id, or one longer than 16 characters, is replaced by "T" plus the
                // session number, e.g. session 42 gives "T42"; it is written back into payData so
                // the caller can see it.
                if (payData.taskid.IsNullOrEmpty() || payData.taskid.Length > 16)
                    payData.taskid = $"T{sessionId}";
                var taskID = payData.taskid;

                Packet payTran = null;

                // Clears receipt text left over from earlier operations so only this payment's
                // receipts are printed in the finally block.
                printMessages.Clear();

                // From here on the session is always ended by the inner finally block, even on
                // early return or exception.
                LowBeginSession(sessionId);
                try
                {                    
                    var toLong = false;

                    LowSendPayData(payData, sessionId, taskID);

                    // Deadline for the final response; it restarts whenever the terminal asks for
                    // input before a final response has arrived.
                    var waitTransact = DateTime.Now.AddSeconds(Config.MaxWaitTransact);

                    // Budget of five non-timeout receive failures in a row; it is reset after each
                    // packet that parses without error.
                    int yetManyTimesTryReceive = 5;

                    // A hard limit 30 seconds beyond MaxWaitTransact that does not move when the
                    // deadline restarts; Dispose can also cancel it to stop the loop.
                    _cts = new CancellationTokenSource();
                    _cts.CancelAfter(TimeSpan.FromSeconds(Config.MaxWaitTransact + 30));
                    var ct = _cts.Token;

                    Packet lastTransactionPacket = null;

                    // Each pass waits for one packet, handles INFO and RQ_IN, and leaves on
                    // RSP_SRV; the loop ends when the deadline has passed or the token is
                    // cancelled.
                    do
                    {
                        // A continue statement jumps straight to the while condition, so this
                        // value decides whether an empty or failed read ends the loop.
                        toLong = waitTransact < DateTime.Now;
                        try
                        {
                            packetId = Comm.ReceiveData(5000);
                            // Nothing was received within the wait; loop again unless the deadline
                            // has passed.
                            if (string.IsNullOrEmpty(packetId))
                                continue;
                            payTran = new Packet(packetId);
                            if (payTran.IsError)
                            {
                                // In status-query mode a nonzero code marks the result as Warning
                                // 600; because the outer catch rethrows only Error and Critical,
                                // this query then returns its result instead of throwing.
                                if (payData.PayMode == PayMode.State && payTran.ResponseCode != 0)
                                {
                                    payData.ErrorType = TraceEventType.Warning;
                                    payData.ErrorNo = 600;
                                }
                                var newErrTxt = $"{payTran.ResponseMessage} - {payTran.ResponseCode}";
                                // For a cancellation answered with code 1501 an extra explanatory
                                // resource text is put in front of the terminal's message.
                                if (payTran.ResponseCode > 0 && payTran.ResponseCode == 1501 && payData.PayMode == PayMode.Cancel)
                                {
                                    newErrTxt = $"{PayResources.PayTermErrMsg1599}\n{newErrTxt}";
                                }
                                //Transakcia neexistuje / Transaction not exist
                                if (payTran.ResponseCode > 0 && payTran.ResponseCode == 2002)
                                {
                                    // Returning here still runs the session end, disconnect and
                                    // printing in the finally blocks, but skips the
                                    // license-warning merge and LogStat at the end of the method.
                                    payData.ErrorMessage = newErrTxt;
                                    payData.ErrorType = TraceEventType.Error;
                                    payData.ErrorNo = 404;
                                    return payData;
                                }
                                else

                                    throw new MessageException(newErrTxt, TraceEventType.Warning);
                            }
                            // A well-formed packet restores the full failure budget.
                            yetManyTimesTryReceive = 5;
                        }
                        catch (Exception e)
                        {
                            var isTimeOut = PayTermEcrComm.IsTimeOut(e);
                            toLong = waitTransact < DateTime.Now;

                            // Timeouts do not use up the failure budget; the loop simply waits
                            // again until the deadline.
                            if (isTimeOut)
                                continue;
                            else
                            {
                                // An error packet's MessageException is passed on unchanged to the
                                // outer catch.
                                if (payTran?.IsError == true)
                                    throw;

                                //neplatny paket:
                                OnLogDevice(string.Format(PayResources.PayTermEcrTxtUnknowData, packetId), TraceEventType.Error);
                                if (payTran != null)    //čiastočná správa paketu:
                                    OnLogDevice(string.Format(PayResources.PayTermEcrTxtUnknowPacket, payTran?.ToString()), TraceEventType.Error);
                                // Counts down the budget: failures 1 to 4 are logged and retried
                                // after 250 ms, and the fifth goes to the global handler.
                                yetManyTimesTryReceive--;
                                if (yetManyTimesTryReceive > 0)
                                {
                                    OnLogDevice(string.Format(PayResources.PayTermEcrTxtIgnoreError, e.ToString(), e?.InnerException?.ToString() ?? ""), TraceEventType.Error);
                                    Thread.Sleep(250);    //pauza medzi pokusmi
                                    continue;
                                }
                                else
                                {
                                    // Once the budget reaches zero every later failure is reported
                                    // again here, because the counter only goes further below zero
                                    // until a good packet resets it.
                                    GlobalGalviren.HandleException(e, false, "Nečakaný problém s komunikáciou so zariadením");
                                    if (payTran == null)
                                        continue;
                                }
                            }
                        }
                        if (IsDebug)
                            OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, payTran.Command, payTran.ToString()), TraceEventType.Verbose);
                        // INFO packets carry display text and receipt lines; they do not end the
                        // loop.
                        if (payTran.Command == PayTermEcrComm.Command.INFO)
                        {
                            LowPacketInfoDataRetrieved(payTran, payData);
                        }
                        else if (payTran.Command == PayTermEcrComm.Command.RQ_IN)
                        {
                            // The deadline counts from the terminal's latest input request, so
                            // slow card or PIN entry does not run out the time.
                            if(lastTransactionPacket == null)
                            waitTransact = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
                            LowPacketRqInRetrieved(payTran, payData, sessionId, taskID);
                        }
                        else if (payTran.Command == PayTermEcrComm.Command.RSP_SRV)
                        {
                            // RSP_SRV is the final answer to the service request; break leaves
                            // without rechecking the deadline.
                            lastTransactionPacket = payTran;
                            break;
                        }
                        // Cleared after each handled packet so the catch block can tell whether a
                        // new packet was parsed in the current pass.
                        payTran = null;
                        toLong = waitTransact < DateTime.Now;
                        Thread.Sleep(20);

                        // Cancellation, either from CancelAfter or from Dispose, ends the loop as
                        // if the deadline had passed.
                        if (ct.IsCancellationRequested || _cts.IsCancellationRequested)
                            toLong = true;

                    } while (!toLong);


                    if (lastTransactionPacket != null)
                    {
                        var ts = lastTransactionPacket;
                        // Only result codes 0, 1 and 9 are accepted; any other code is logged with
                        // the whole packet and aborts the payment.
                        if(!ToolsLocal.InList(ts.PayResult, 0,1,9) )
                        {
                            OnLogDevice(string.Format(PayResources.PayTermEcrTxtUnknowPacket, ts.ToString()), TraceEventType.Error);
                            throw new MessageException(PayResources.PayTermEcrUnknowAnswer);
                        }
                        isDecline = ts.PayResult == 1;

                        // Copies result, transaction id, auth code and card data into payData
                        // before the FINISH exchange, which needs the auth code.
                        LowFillPayDataFromPacket(payData, ts);
                        ShowProgressMethod(90);

                        OnLogDevice(PayResources.PayTermPaymentExecuted + " " + payData.ToString(), TraceEventType.Information);

                        // Sends FINISH and waits for CONFIRM, but only when an auth code came
                        // back.
                        LowFinishPayExecuteWithDevice(sessionId, payData);
                        // A final response that arrived after the deadline check at the top of the
                        // pass must not be reported as a timeout below.
                        toLong = false;
                    }

                    // Reached without a final response only when the deadline passed or the token
                    // was cancelled.
                    if (toLong)
                        throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry);
                }
                finally
                {
                    // Ends the session on every path and drops the token source so a later Dispose
                    // does not cancel anything.
                    LowEndSession(sessionId);
                    _cts = null;
                }
                OnLogDevice(" " + payData.ToString(), TraceEventType.Information);
            }
            catch (MessageException me)
            {
                // Every MessageException becomes a local decline; an Information level is raised
                // to Error and a missing ErrorNo defaults to 500, so the exception is rethrown
                // unless an earlier step had already set a lower level, such as the Warning 600 of
                // a status query.
                payData.odpoved = PayResult.DeclineLocal;
                if (payData.ErrorType == TraceEventType.Information)
                    payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = string.IsNullOrEmpty(me.Message) ? PayResources.PayTermEcrUnknowStateDevice : me.Message;
                if (payData.ErrorType == TraceEventType.Critical || payData.ErrorType == TraceEventType.Error)
                    throw;
            }
            finally
            {
                // Runs on success and on every exception: the port is closed first, progress is
                // reset, then buffered merchant and customer receipts are printed.
                Disconnect();
                ShowProgressMethod(0);
                PrintMessagesMerchant();
                PrintMessagesCustomer(isDecline);
            }

            // A license warning saved by ValidMyLicense is reported only when the payment itself
            // left the level at Information, and it is consumed so it reaches at most one result.
            if (payData.ErrorType == TraceEventType.Information && infoOdpoved != null)
            {
                payData.ErrorType = infoOdpoved.EventType;
                payData.ErrorNo = infoOdpoved.ErrorLevel;
                payData.ErrorMessage = infoOdpoved.Message;

                infoOdpoved = null;
            }

            GlobalGalviren.LogStat(payData);

            return payData;
        }
        /// <summary>
        /// Pending license warning; set by ValidMyLicense only while empty and cleared by the next
        /// PayExecute that reports it.
        /// </summary>
        private Answer infoOdpoved { get; set; }
       
        /// <summary>
        /// Sends FINISH with an empty X field and waits for CONFIRM, handling INFO packets
        /// meanwhile; it returns the CONFIRM packet, or null when no auth code is present or the
        /// deadline passes without a CONFIRM.
        /// </summary>
        private Packet LowFinishPayExecuteWithDevice(int sessionID, PayData payData)
        {
            var retVal = (Packet)null;
            if (payData.autorizacny_kod != "" && payData.autorizacny_kod != null)
            {
                var ans = (Packet)null;
                var packetSt = "";
                var data = new ListData();
                data.AddData("X", string.Empty);
                LowSendPacket(PayTermEcrComm.Command.FINISH, PayTermEcrComm.SubCommand.None, sessionID, data, false);

                // The deadline restarts with each INFO packet that arrives before CONFIRM.
                var waitTransact = DateTime.Now.AddSeconds(Config.MaxWaitTransact);

                do
                {
                    try
                    {
                        packetSt = Comm.ReceiveData(5000);
                        if (string.IsNullOrEmpty(packetSt))
                            continue;
                        ans = new Packet(packetSt);
                        if (ans.IsError)
                        {
                            throw new MessageException($"{ans.ResponseMessage} - {ans.ResponseCode}", TraceEventType.Warning);
                        }
                    }
                    catch (Exception ec)
                    {
                        // Timeouts retry, error packets pass their own MessageException on, and
                        // any other failure is wrapped in a retry-or-unknown-state
                        // MessageException that keeps the inner exception.
                        var isTimeOut = PayTermEcrComm.IsTimeOut(ec);
                        if (isTimeOut)
                            continue;
                        else
                        {
                            if (ans?.IsError == true)
                                throw;
                            else
                                throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, ec?.InnerException ?? ec, true);
                        }
                    }
                    if (IsDebug)
                        OnLogDevice(string.Format("Received {0}: {1}", ans.Command, ans.ToString()), TraceEventType.Verbose);
                    if (ans.Command == PayTermEcrComm.Command.INFO)
                    {
                        OnLogDevice(string.Format("Správa: {1}", ans.Command, ans.DisplayMessage), TraceEventType.Information);
                        LowPacketInfoDataRetrieved(ans, payData);
                        if (retVal == null)
                            waitTransact = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
                    }
                    else if (ans.Command == PayTermEcrComm.Command.CONFIRM)
                    {
                        // CONFIRM ends the wait successfully.
                        retVal = ans;
                        break;
                    }

                    Thread.Sleep(20);

                } while (waitTransact > DateTime.Now);

            }

            return retVal;
        }
       
        private void LowFillPayDataFromPacket(PayData payData, Packet payTran)
        {
            // The terminal's numeric result is cast straight to PayResult, so 0, 1 and 9 keep
            // their values in payData.odpoved and ErrorNo.
            payData.odpoved = (PayResult)payTran.PayResult;
            payData.dat_vykonane = payTran.PayDateTime;
            payData.uid = payTran.PayTransactionID;
            // The terminal id is taken from the packet header's source field with spaces trimmed.
            payData.terminal = payTran.Head.SourceID.Trim();
            payData.autorizacny_kod = payTran.PayAuthCode;

            if (payData.odpoved == PayResult.Approved)
            {
                // Card details are filled only for approved operations other than a cancellation
                // (CC).
                if (payTran.SubCommand.Value != PayTermEcrComm.SubCommand.CC.Value)
                {
                    payData.pin = payTran.PayPIN;
                    payData.karta_cislo = payTran.PayCardNo;
                    payData.karta_exp = "";
                    // Brand, type and card interface are joined with ", " into one text.
                    payData.karta_znacka = payTran.PayCardBrand + ", " + payTran.PayCardType + ", " + payTran.PayCardInterface;
                    // A signature flag already set, for example by the manual-input reply in
                    // LowPacketRqInRetrieved, wins over the packet's own flag.
                    payData.podpis_kontrola = payData.podpis_kontrola ?? payTran.PaySign;
                }
            }

            // A non-approved result becomes an Error whose number is the result code, e.g. a
            // decline with result 1 gives ErrorNo 1.
            if (payData.odpoved != PayResult.Approved)
            {
                payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = (int)payData.odpoved;
                if (payData.odpoved == PayResult.Decline)
                    payData.ErrorMessage = string.IsNullOrWhiteSpace(payTran.ResponseMessage) ? PayResources.PayTermEcrDeclineAutorizeCenter : payTran.ResponseMessage;
                else
                    payData.ErrorMessage = string.IsNullOrWhiteSpace(payTran.DisplayMessage) ? PayResources.PayTermEcrUnknowStateDevice : payTran.DisplayMessage;
                // A positive response code is appended after the code label, e.g. code 5 ends the
                // message with the label text and " 5".
                if (payTran.ResponseCode > 0)
                    payData.ErrorMessage = payData.ErrorMessage + " " + PayResources.PayTermEcrTxtCode + " " + payTran.ResponseCode;
            }
            else if (payData.podpis_kontrola == true && payData.ErrorType != TraceEventType.Error)
            {
                // An approved payment that still needs a signature check is reported as Warning
                // 100, unless an error is already recorded.
                payData.ErrorType = TraceEventType.Warning;
                payData.ErrorNo = 100;
                payData.ErrorMessage = PayResources.PayTermEcrSignRequiredBank;
            }
        }

        /// <summary>
        /// Answers input requests from the terminal automatically; only requests for device 'K' get
        /// a reply, and any other request is just logged.
        /// </summary>
        private void LowPacketRqInRetrieved(Packet ans, PayData payData, int sessionID, string taskID)
        {
            OnLogDevice(string.Format(PayResources.PayTermEcrTxtMessage, ans.Command, ans.DisplayMessage), TraceEventType.Information);
            if (ans.RqInputDevice == 'K')    //požadovana manualna varianta
            {
                var selVariant = '1';
                try
                {
                    // The first character of the offered variants is chosen, e.g. "23" gives '2';
                    // an empty or missing value makes Substring throw and the default '1' is kept.
                    selVariant = char.Parse(ans.RqInputDeviceVals.Substring(0, 1));
                }
                catch (Exception)
                {
                    selVariant = '1';
                }
                var data = new ListData();
                data.AddData("I", taskID);
                data.AddData("V", selVariant);
                // The reply goes back as RQ_IN with no subcommand, carrying the task id and the
                // chosen variant.
                LowSendPacket(PayTermEcrComm.Command.RQ_IN, null, sessionID, data, false);
                OnLogDevice(string.Format(PayResources.PayTermEcrTxtAutoAnswer, ans.Command, selVariant), TraceEventType.Information);
                // Choosing a manual variant marks the payment for a signature check, which
                // LowFillPayDataFromPacket keeps.
                payData.podpis_kontrola = true;
            }

        }

        /// <summary>
        /// Logs the display text and routes receipt text by type: "C" for the customer, "M" for the
        /// merchant; callers without a payment pass no payData.
        /// </summary>
        private void LowPacketInfoDataRetrieved(Packet ans, PayData payData = null)
        {
            OnLogDevice(string.Format(PayResources.PayTermEcrTxtMessage, ans.Command, ans.DisplayMessage), TraceEventType.Information);
            if (!string.IsNullOrEmpty(ans.PrintMessage))
            {
                OnLogDevice(string.Format(PayResources.PayTermEcrTxtPrint, ans.PrintMessageType, ans.PrintMessage), TraceEventType.Information);

                if (ans.PrintMessageType == "C")
                {
                    // Customer text is buffered for device printing in Device mode or when there
                    // is no payment; in Send mode it is unescaped, trimmed and appended to
                    // payData.text instead, with a newline between parts.
                    if (Config.PrintCustomer == PtcPrintCustomer.Device || payData == null)
                    {
                        var exPrCust = printMessages.GetDataValue<string>(ans.PrintMessageType);
                        // Buffered parts are joined with a newline unless the earlier text already
                        // ends with one, e.g. "A" then "B" gives "A\nB".
                        printMessages.AddData(ans.PrintMessageType, exPrCust + (exPrCust.EndsWith("\n") ? "" : "\n") + ans.PrintMessage);
                    }
                    else
                        if (payData != null && Config.PrintCustomer == PtcPrintCustomer.Send)
                        payData.text += (string.IsNullOrEmpty(payData.text) || payData.text.EndsWith("\n") ? "" : "\n") + Regex.Unescape(ans.PrintMessage).TrimEnd(new char[] { (char)ESC, (char)FS }).Trim();
                }
                // Merchant text is buffered only when merchant printing is switched on.
                if (ans.PrintMessageType == "M" && Config.PrintMerchant)
                {
                    var exPrMerch = printMessages.GetDataValue<string>(ans.PrintMessageType);
                    printMessages.AddData(ans.PrintMessageType, exPrMerch + (exPrMerch.EndsWith("\n") ? "" : "\n") + ans.PrintMessage);
                }
            }
        }
        #endregion

        #region Trieda Device

        /// <summary>
        /// Nothing to prepare here; the constructor already creates the comm object.
        /// </summary>
        public void InitDriver()
        {
        }

        /// <summary>
        /// Builds and sends the service request: a status query (RR) carries both session and task
        /// ids, while every other mode carries amount, task id, optional reference and a mode
        /// subcommand.
        /// </summary>
        private void LowSendPayData(PayData payData,  int sessionID, string taskID)
        {
            var data = new ListData();
            var payMode = PayTermEcrComm.SubCommand.CP;
            if (payData.PayMode == PayMode.State)
            {
                payMode = PayTermEcrComm.SubCommand.RR;
                data.AddData("I", $"T{sessionID}");
                data.AddData("i", taskID);
                if (Config.BankCommType == PtcBankCommType.GPECRv3)
                {
                    // Status queries ask for signature check and no INFO packets: 1 | 4 = 5.
                    PayTermEcrv2Driver.OperationOptions optionVal = (PayTermEcrv2Driver.OperationOptions.SignatureCheck | PayTermEcrv2Driver.OperationOptions.TurnOffInfos);
                    data.AddData("G", (int)optionVal);
                }
                LowSendPacket(PayTermEcrComm.Command.RQ_SRV, payMode, sessionID, data, false);
            }
            else
            {
                // The amount is sent unsigned in hundredths and truncated, e.g. -12.345 gives
                // 1234.
                data.AddData("C", (int)(Math.Abs(payData.suma) * 100));
                data.AddData("I", taskID);
                if (!payData.referencia.IsNullOrEmpty())
                    data.AddData("S", payData.referencia.Length > 20 ? payData.referencia.Substring(0, 16) : payData.referencia.Trim());
                if (payData.PayMode == PayMode.Debit)
                    payMode = PayTermEcrComm.SubCommand.CP;
                else if (payData.PayMode == PayMode.Refund)
                    payMode = PayTermEcrComm.SubCommand.CR;
                else if (payData.PayMode == PayMode.Cancel)
                {
                    payMode = PayTermEcrComm.SubCommand.CC;
                    // A cancellation names the original transaction by its uid in field F.
                    data.AddData("F", payData.uid);
                }
                else if (payData.PayMode == PayMode.Reserve)
                {
                    throw new MessageException(PayResources.PayTermEcrReservationNotSupportedByDevice);
                }
                else
                    throw new MessageException(PayResources.PayTermEcrUnknowPayMode); //Neznámy typ/režim platby 

                if (Config.BankCommType == PtcBankCommType.GPECRv3)
                {
                    // Signature check is always requested; receipt printing on the cash register
                    // is added when customer printing is off, and tips when configured, e.g. all
                    // three give 1 + 2 + 32 = 35.
                    PayTermEcrv2Driver.OperationOptions optionVal = (PayTermEcrv2Driver.OperationOptions.SignatureCheck);
                    if (Config.PrintCustomer == PtcPrintCustomer.None)
                        optionVal = optionVal | PayTermEcrv2Driver.OperationOptions.PrintReceiptEcr;
                    if (Config.AskForTip)
                        optionVal = optionVal | PayTermEcrv2Driver.OperationOptions.AskForTip;
                    data.AddData("G", (int)optionVal);
                }

                LowSendPacket(PayTermEcrComm.Command.RQ_SRV, payMode, sessionID, data, false);
            }
        }

       

        public InfoDevice GetDeviceInfo()
        {
            // Built once from the configuration at first call, so later configuration changes are
            // not shown.
            return infoDevice = infoDevice ?? new InfoDevice(VersionDll.GetMyDllVersion(), $"TID:{Config.TerminalID}", $"{Config.BankCommType}", Config.CommunicationType.ToString()); ;
        }

        /// <summary>
        /// True so the first TestDevice after construction runs a full test.
        /// </summary>
        private bool fullTest = true;
        /// <summary>
        /// Starts at construction time, so the CheckLine interval counts from then.
        /// </summary>
        private DateTime lastFullTest = DateTime.Now;

        /// <summary>
        /// Zisti stav zariadenia.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            // The port is opened before the try block and closed in its finally block.
            Connect();
            try
            {
                ValidMyLicense();

                // Situation 1, or CheckLine hours since the last full test, forces a full test,
                // e.g. with CheckLine 4 and a last test at 08:00 the next full test comes after
                // 12:00.
                if (situation == 1 || lastFullTest.AddHours(Config.CheckLine) < DateTime.Now)
                    fullTest = true;

                DeviceStatus deviceSt = LowGetDeviceStatus();
                if (!deviceSt.Ok)
                {
                    throw new MessageException($"{deviceSt.Info1} - {deviceSt.Code}", TraceEventType.Warning);
                }
                // The bank line test runs only when CheckLine is positive, and its receipts are
                // discarded.
                if (fullTest && Config.CheckLine > 0)
                    PayLinkTest(true);
                // The full-test time is recorded even when no line test ran because CheckLine is
                // zero or less.
                if (fullTest) lastFullTest = DateTime.Now;
                fullTest = false;

                return true;
            }
            catch (Exception e) 
            {                
                // Rethrows the caught exception with its original stack trace.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Every read advances the number: the first read seeds it from a scaled clock value, later
        /// reads add 1, and a value above 9999 wraps to 1, e.g. 9999 then 1.
        /// </summary>
        int SessionID
        {
            get
            {
                if (lastSessionID == null)
                    lastSessionID = ((int)((DateTime.Now).GetSeconds() * 0.115));
                else
                    lastSessionID = lastSessionID + 1;
                // Checked after the increment, so 10000 is never returned.
                if (lastSessionID.GetValueOrDefault() > 9999)
                    lastSessionID = 1;
                return lastSessionID.GetValueOrDefault();
            }
            set
            {
                lastSessionID = value;
            }
        }
        /// <summary>
        /// Increments before returning, so every packet built gets a new number.
        /// </summary>
        int PacketID
        {
            get
            {
                packetID = packetID + 1;
                return packetID;
            }
            set
            {
                packetID = value;
            }
        }

        /// <summary>
        /// Odoslanie paketu na zariadenie a čakanie na potvrdenie prijatia
        /// </summary>
        /// <param name="command">Príkaz</param>
        /// <param name="subcommand">Podpríkaz určujúci typ správy</param>
        /// <param name="sessionID">Identifikátor relácie</param>
        /// <param name="data">Dáta odosielaného paketu</param>
        /// <param name="nowaitAck">Nečakať na potvrdenie ACK od zariadenia</param>
        private void LowSendPacket(Galviren.Devices.PayTerm.PayTermEcrComm.Command command, Galviren.Devices.PayTerm.PayTermEcrComm.SubCommand subcommand, int sessionID, ListData data, bool nowaitAck = false)
        {
            // The packet is built once with a new PacketID, so a resend after a busy reply keeps
            // the same ID; at most two sends are made.
            var pack = new Packet(new Head(Config.DeviceID, Config.TerminalID, sessionID, Config), PacketID, command, subcommand, data);
            var yetTryCommunication = 1;
            while (yetTryCommunication <= 2)
            {
                Comm.SendData(pack.ToSend());
                // All calls in this class pass false and therefore read the acknowledgement byte.
                if (nowaitAck)
                    return;
                var bytedRet = Comm.ReadByte();
                if (bytedRet == ACK)//0x06)
                    return;
                else if (bytedRet == ESC || bytedRet == NAK)//bussy situation řídícího počítače. (v terminálu existuje jiná otevřená aplikační relace !)
                {
                    if (IsDebug)
                        OnLogDevice(string.Format(PayResources.PayTermEcrBusyDeviceRetry, yetTryCommunication), TraceEventType.Verbose);
                    // Waits a second before resending when the terminal replies busy or not ready.
                    Thread.Sleep(1000);
                    yetTryCommunication += 1;
                    continue;
                }
                if (IsDebug)
                    OnLogDevice(string.Format(PayResources.PayTermEcrUnknowAnswerDevice, bytedRet.ToString("X")), TraceEventType.Verbose);
                // Any byte other than ACK, NAK or ESC aborts the send.
                throw new MessageException(PayResources.PayTermEcrUnknowAnswerDevice2); //Získaná neočakávaná odpoveď
            }
        }

        /// <summary>
        /// Sends a result query (RR) for the given task and returns the single packet received
        /// within 15000.
        /// </summary>
        private Packet LowGetResultTask(int sessionID, string taskID)
        {
            var data = new ListData();
            data.AddData("I", $"T{sessionID}");
            data.AddData("i", taskID);
            LowSendPacket(PayTermEcrComm.Command.RQ_SRV, PayTermEcrComm.SubCommand.RR, sessionID, data, false);

            return Comm.ReceivePacket(15000, false);
        }

        /// <summary>
        /// Runs the line test and keeps its receipt text in the buffer.
        /// </summary>
        public bool PayLinkTest()
        {
            return PayLinkTest(false);
        }

        /// <summary>
        /// Tests the terminal's bank link in its own session: an AL request, then polling for up to
        /// 90 seconds until the final response; result 0 returns true and anything else throws.
        /// </summary>
        private bool PayLinkTest(bool noPrint)
        {
            printMessages.Clear();
            Connect();
            try
            {
                var sessionID = SessionID;
                var taskID = $"T{sessionID}";

                LowBeginSession(sessionID);
                try
                {
                    LowLineCheck(sessionID, taskID);
                    string packetId;
                    Packet ans = null;
                    Packet payTran = null;
                    // Fixed 1 minute 30 seconds; unlike payments this deadline never restarts.
                    var waitTestLink = DateTime.Now.AddMinutes(1).AddSeconds(30); //Interval na test linky
                    do
                    {
                        try
                        {
                            packetId = Comm.ReceiveData(5000);
                            if (string.IsNullOrEmpty(packetId))
                                continue;
                            ans = new Packet(packetId);
                            // Result 9 ends the wait at once; an empty or "Error" m field is first
                            // replaced by a no-bank-connection text that carries the response
                            // code.
                            if (ans != null && ans.Command == PayTermEcrComm.Command.RSP_SRV && ans?.PayResult == 9)
                            {
                                var m = (string)ans.Data.GetDataValue<string>("m");
                                if (string.IsNullOrEmpty(m) || m.Equals("Error"))
                                    ans.Data.AddData("m", string.Format(PayResources.PayTermEcrNoBankConnection, ans.ResponseCode));
                                payTran = ans;
                                if (IsDebug)
                                    OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, ans?.Command, ans?.ToString()), TraceEventType.Verbose);
                                break;
                            }
                            else if (ans.IsError)
                            {
                                // An error packet aborts the test; the catch below passes this
                                // exception on unchanged.
                                throw new MessageException($"{ans.ResponseMessage} - {ans.ResponseCode}", TraceEventType.Warning);
                            }
                        }
                        catch (Exception e)
                        {
                            var isTimeOut = PayTermEcrComm.IsTimeOut(e);
                            if (isTimeOut)
                                continue;
                            else
                            {
                                if (ans?.IsError == true)
                                {
                                    if (IsDebug)
                                        OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, ans?.Command, ans?.ToString()), TraceEventType.Verbose);
                                    throw;
                                }

                                // Any non-timeout failure ends the test at once, wrapped with the
                                // inner exception; there is no retry budget here.
                                throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, e?.InnerException ?? e, true);
                            }
                        }
                        if (IsDebug)
                            OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, ans.Command, ans.ToString()), TraceEventType.Verbose);
                        if (ans.Command == PayTermEcrComm.Command.INFO)
                        {
                            OnLogDevice(string.Format(PayResources.PayTermEcrTxtMessage, ans.Command, ans.DisplayMessage), TraceEventType.Information);
                            // INFO packets do not extend the deadline during a line test.
                            LowPacketInfoDataRetrieved(ans);
                        }
                        else if (ans.Command == PayTermEcrComm.Command.RSP_SRV)
                        {
                            payTran = ans;
                            break;
                        }

                        Thread.Sleep(20);

                    } while (waitTestLink > DateTime.Now);
                    // Any final result other than 0 is thrown with the terminal's message and
                    // code.
                    if (payTran != null)
                    {
                        if (payTran?.PayResult == 0)
                            return true;
                        else
                            throw new MessageException($"{payTran.ResponseMessage} - {payTran.ResponseCode}", TraceEventType.Error);
                    }
                    else if (waitTestLink <= DateTime.Now)
                        throw new MessageException(PayResources.PayTermEcrTestLinkUnknowAnsewr, TraceEventType.Error);
                    else
                        throw new MessageException(PayResources.PayTermEcrTestLinkUnknowState, TraceEventType.Error);
                }
                finally
                {
                    LowEndSession(sessionID);
                }

            }
            finally
            {
                // The port closes before the buffer is cleared.
                Disconnect();
                //Pri test linke nechceme tlačiť - musia ostať vymazane
                if (noPrint)
                    printMessages.Clear();
            }
        }

        /// <summary>
        /// Requests the line check (AL) with "T" plus the session number as its id.
        /// </summary>
        private void LowLineCheck(int sessionID, string taskID)
        {
            var data = new ListData();
            data.AddData("I", $"T{sessionID}");
            LowSendPacket(PayTermEcrComm.Command.RQ_SRV, PayTermEcrComm.SubCommand.AL, sessionID, data, false);
        }

        /// <summary>
        /// Runs the day report in its own session; onlySubtotal selects AS, otherwise AT.
        /// </summary>
        public DayReportInfo PayDayReport(bool onlySubtotal)
        {
            DayReportInfo retVal = null;
            printMessages.Clear();
            Connect();
            try
            {
                var sessionID = SessionID;
                var taskID = $"T{sessionID}";

                LowBeginSession(sessionID);
                try
                {
                    retVal = LowDoReportSumary(sessionID, taskID, onlySubtotal);
                }
                finally
                {
                    LowEndSession(sessionID);
                }

            }
            finally
            {
                Disconnect();
                // The merchant receipt is printed even when the report failed; print time and the
                // printed flag are set only when a report object was built.
                var prnt = PrintMessagesMerchant();
                if (retVal != null)
                {
                    retVal.PrintDateTime = DateTime.Now;
                    retVal.ReportPrinted = prnt;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Prints the buffered merchant text only when there is buffered text, merchant printing is
        /// on and device codes are configured.
        /// </summary>
        private bool PrintMessagesMerchant()
        {
            if (printMessages?.Count == 0 || !Config.PrintMerchant)
                return false;
            return Config.PrintMerchant && !Config.PrintMerchantCodes.IsNullOrEmpty() && PrintMessageToDevice("M", Config.PrintMerchantCodes);
        }
        /// <summary>
        /// Because | binds tighter than &amp;&amp;, this reads (mode Device or doPrint) and codes
        /// present and printed, e.g. Send mode with a decline still prints the buffered customer
        /// text.
        /// </summary>
        private bool PrintMessagesCustomer(bool doPrint = false)
        {
            if (printMessages?.Count == 0 || Config.PrintCustomer == PtcPrintCustomer.None)
                return false;
            return Config.PrintCustomer == PtcPrintCustomer.Device | doPrint && !Config.PrintCustomerCodes.IsNullOrEmpty() && PrintMessageToDevice("C", Config.PrintCustomerCodes);
        }
        /// <summary>
        /// Splits the buffered text of one type into bills, sends each bill to the external devices
        /// named by the codes, and returns true once one has been handed over; errors go to the
        /// global handler.
        /// </summary>
        private bool PrintMessageToDevice(string id, string deviceCodes)
        {
            var retVal = false;
            try
            {
                var msg = printMessages.GetData(id);
                if (!string.IsNullOrEmpty((string)msg?.Value))
                {
                    var bills = TransformMessageToBill((string)msg?.Value);
                    if (bills?.Count > 0)
                        foreach (Bill doc in bills)
                        {
                            GlobalGalviren.DoOnExternalDevice((ICash c) =>
                            {
                                c.SendBill(doc);
                            }, deviceCodes);
                            retVal = true;
                        }
                }
                // The entry is removed after the attempt, so the same receipt is not printed
                // twice.
                printMessages.Remove(msg);
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, true, PayResources.PayTermPrintError, id, deviceCodes);
            }
            return retVal;
        }

        /// <summary>
        /// Each literal "\e" sequence starts a new bill and each literal "\n" sequence a new line;
        /// control characters 3 and 16 are used only as temporary split marks, e.g. "A\nB\eC" gives
        /// bills [A, B] and [C].
        /// </summary>
        private List<Bill> TransformMessageToBill(string messages)
        {
            List<Bill> retVal = new List<Bill>();
            foreach (var msgPart in messages.Replace("\\e", ((char)3).ToString()).Split((char)3))
            {
                if (!string.IsNullOrEmpty(msgPart))
                {
                    var lines = msgPart.Replace("\\n", ((char)16).ToString()).Split(((char)16));
                    if (lines.Any())
                    {
                        var bill = new Bill();
                        bill.IsCopy = false;
                        bill.AutoOpenDrawer = false;
                        // Every bill is cut, non-fiscal, does not open the drawer and gets a new
                        // Guid.
                        bill.BillCutMode = BillCutMode.Cut;
                        bill.TotalInfo = new TotalDesc(false, null, string.Empty, string.Empty, new FontAttribute(), null, null);
                        bill.Guid = Guid.NewGuid().ToString();
                        bill.NonFiscal = true;
                        foreach (var line in lines)
                        {
                            BillItem billLine = new BillItem();
                            FontAttribute fontAtt = new FontAttribute();
                            // Markers \h (double height), \b (bold) and \c (centred) set the
                            // line's format and are removed from its text.
                            fontAtt.DoubleHeight = line.IndexOf("\\h") >= 0;
                            fontAtt.Bold = line.IndexOf("\\b") >= 0;
                            billLine.NameCenter = line.IndexOf("\\c") > 0;
                            var lineTxt = line.Replace("\\b", string.Empty).Replace("\\h", string.Empty).Replace("\\c", string.Empty);
                            billLine.Name = lineTxt;
                            billLine.FontAtt = fontAtt;
                            bill.BillItems.Add(billLine);
                        }
                        retVal.Add(bill);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Strips the format markers for plain report text, e.g. "\bTotal\n5" becomes "Total",
        /// CRLF, "5".
        /// </summary>
        private string ClearTextFromMessage(string msg)
        {
            // The report text turns line and receipt breaks into new lines.
            return msg.Replace("\\b", string.Empty).Replace("\\h", string.Empty).Replace("\\c", string.Empty).Replace("\\n", "\r\n").Replace("\\e", "\r\n");
        }

        /// <summary>
        /// Sends the report request and waits like a payment: INFO packets are logged and buffered
        /// and restart the deadline, RSP_SRV ends the wait, error packets throw.
        /// </summary>
        private DayReportInfo LowDoReportSumary(int sessionID, string taskID, bool subTotal = false)
        {
            // Defaults that are returned unchanged when no final response arrives before the
            // deadline.
            DayReportInfo retVal = new DayReportInfo() { ReportPrinted = false, ReportInfoType = TraceEventType.Information, RerortInfoText = "", ReportNo = 0 };
            var data = new ListData();
            data.AddData("I", taskID);
            var ans = subTotal ? PayTermEcrComm.SubCommand.AS : PayTermEcrComm.SubCommand.AT;
            LowSendPacket(PayTermEcrComm.Command.RQ_SRV, ans, sessionID, data, false);
            string packetId;
            Packet payTran = null;
            Packet lastTransactionPacket = null;
            var waitTransact = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
            do
            {
                try
                {
                    packetId = Comm.ReceiveData(5000);
                    if (string.IsNullOrEmpty(packetId))
                        continue;
                    payTran = new Packet(packetId);
                    if (payTran.IsError)
                    {
                        throw new MessageException($"{payTran.ResponseMessage} - {payTran.ResponseCode}", TraceEventType.Warning);
                    }
                }
                catch (Exception e)
                {
                    var isTimeOut = PayTermEcrComm.IsTimeOut(e);
                    if (isTimeOut)
                        continue;
                    else
                    {
                        // An error packet's MessageException passes on unchanged; other failures
                        // are wrapped with their inner exception.
                        if (payTran?.IsError == true)
                            throw;
                        else
                            throw new MessageException(PayResources.PayTermEcrUnknowStateTryRetry, e?.InnerException ?? e, true);
                    }
                }
                if (IsDebug)
                    OnLogDevice(string.Format(PayResources.PayTermEcrDebugReceived, payTran.Command, payTran.ToString()), TraceEventType.Verbose);
                if (payTran.Command == PayTermEcrComm.Command.INFO)
                {
                    OnLogDevice(string.Format(PayResources.PayTermEcrTxtMessage, payTran.Command, payTran.DisplayMessage), TraceEventType.Information);
                    LowPacketInfoDataRetrieved(payTran);
                    if (lastTransactionPacket == null)
                        waitTransact = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
                }
                else if (payTran.Command == PayTermEcrComm.Command.RSP_SRV)
                {
                    lastTransactionPacket = payTran;
                    break;
                }

                Thread.Sleep(20);

            } while (waitTransact > DateTime.Now);
            if (lastTransactionPacket != null)
            {
                // Runs before PayDayReport prints, so the merchant text it reads is still in the
                // buffer.
                FillReportFromPacket(retVal, lastTransactionPacket);
            }

            return retVal;
        }
        /// <summary>
        /// Fills the report from the final packet: close date always, an error text when the code
        /// or result is nonzero, and otherwise the merchant receipt text and per-name totals.
        /// </summary>
        private void FillReportFromPacket(DayReportInfo report, Packet retVal)
        {
            report.ClosedDay = retVal.PayDateTime;
            if (retVal.ResponseCode > 0 || retVal.PayResult != 0)
            {
                report.ReportInfoType = TraceEventType.Error;
                report.RerortInfoText = retVal.ResponseMessage;
            }
            else
            {
                report.RerortInfoText = string.Empty;
                var m = printMessages.GetData("M");
                if (!string.IsNullOrEmpty((string)m?.Value))
                {
                    report.RerortInfoText = ClearTextFromMessage((string)m.Value);
                }
                // Totals come from field n, or from field h when n is empty.
                var n = retVal.Data.GetData("n");
                if (string.IsNullOrEmpty((string)n?.Value))
                    n = retVal.Data.GetData("h");
                if (!string.IsNullOrEmpty((string)n?.Value))
                {
                    // Entries are "name:count,amount,count,amount" separated by ';', e.g.
                    // "VISA:3,1500,1,200" gives an income item of 3 for 15.00 and a non-income
                    // item of 1 for 2.00.
                    var z = ((string)n?.Value).Split(';');
                    if (z.Any())
                    {
                        foreach (var itm in z)
                        {
                            var nn = itm.Substring(0, itm.IndexOf(':'));
                            var vv = itm.Substring(itm.IndexOf(':') + 1);
                            if (!string.IsNullOrEmpty(nn) && !string.IsNullOrEmpty(vv))
                            {
                                if (report.Items == null)
                                    report.Items = new List<DayReportItem>();
                                var vals = vv.Split(',');
                                var cnt = vals[0].ToInt() ?? 0;
                                // Amounts arrive in hundredths and are divided by 100.
                                var amn = (decimal)(vals[1].ToInt() ?? 0) / 100;
                                report.Items.Add(new DayReportItem() { RecordID = nn, Name = nn, Count = cnt, Amount = amn, InCome = true });
                                cnt = vals[2].ToInt() ?? 0;
                                amn = (decimal)(vals[3].ToInt() ?? 0) / 100;
                                report.Items.Add(new DayReportItem() { RecordID = nn, Name = nn, Count = cnt, Amount = amn, InCome = false });
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Vseliake


        /// <summary>
        /// Ok holds only when the status byte equals ACK (6).
        /// </summary>
        [ComVisible(false)]
        class DeviceStatus
        {
            public int Code { get; set; }
            public bool Ok => Code == 6;
            public string Info1 { get; set; }
        }

        /// <summary>
        /// Bit flags combined into the G field of a service request.
        /// </summary>
        [Flags]
        internal enum OperationOptions
        {
            None = 0,
            SignatureCheck = 1,
            PrintReceiptEcr = 2,
            TurnOffInfos = 4,
            TurnOffReceiptData = 8,
            AskForTip = 32,
        }

        /// <summary>
        /// Nájde vypytku na stav zariadenia - ak sa stále môže opakovať tak len do definovaného času
        /// </summary>
        private DeviceStatus LowGetDeviceStatus()
        {
            // Sends ENQ and reads one byte, repeating while the reply is NAK or ESC for at most
            // four ENQs and within 15 seconds.
            var timeMax = DateTime.Now.AddSeconds(15);
            int c = 0;
            int retryes = 0;

            do
            {
                try
                {
                    retryes = retryes + 1;
                    Comm.SendByte(ENQ); //enq = 5
                    // If the send or read throws, c keeps its previous value, so a failure on the
                    // first attempt leaves 0 and the loop stops.
                    c = Comm.ReadByte();
                }
                catch (Exception)
                {
                    if (IsDebug)
                        OnLogDevice(PayResources.PayTermEcrDebugRetry500, TraceEventType.Verbose);
                }
                // Pauses 500 ms after NAK and 4900 ms after ESC; the fourth attempt gets no pause
                // because no further attempt follows.
                if ((c == NAK || c == ESC) && retryes <= 3)
                {
                    Thread.Sleep(500);
                    if (c == ESC)
                        Thread.Sleep(4400);
                }
            } while (ToolsLocal.InList(c, NAK, ESC) && retryes <= 3 && timeMax > DateTime.Now);

            // Zero means no status byte was obtained, as when the first exchange threw.
            if (c == 0)
                throw new MessageException(PayResources.PayTermEcrCheckDeviceConfig); //skontroluj adresu zariadenia, nastavenie komunikačných portov PC, nastavenie bránky..

            // ACK gives an empty info text, NAK and ESC get their own texts, and any other byte
            // gets the unexpected-answer text.
            var retVal = new DeviceStatus()
            {
                Code = c,
                Info1 = c == ACK ? "" : PayResources.PayTermEcrUnknowAnswerDevice2 //Získaná neočakávaná odpoveď
            };
            if (retVal.Code == NAK)
                retVal.Info1 = PayResources.PayTermEcrDeviceNotReadyState; //Zariadenie nie je pripravené
            if (retVal.Code == ESC)
                retVal.Info1 = PayResources.PayTermEcrDeviceBusyState; //Zariadenie obsadené - nestíhá spracovať

            return retVal;
        }


        #endregion

        #region constructor
        /// <summary>
        /// Receipt buffer keyed "C" and "M"; cleared at the start of payments, line tests and
        /// reports, filled by INFO packets and emptied entry by entry as receipts are printed.
        /// </summary>
        private ListData printMessages = new ListData();

        /// <summary>
        /// A missing configuration is replaced by a new ConfigPayTermEcr, and only a
        /// ConfigPayTermEcrv2 is stored as Config before the comm object is built from it.
        /// </summary>
        public PayTermEcrv2Driver(IConfigDevice config)
        {
            if (config == null)
                config = new ConfigPayTermEcr();
            if (config is ConfigPayTermEcrv2)
                this.config = config as ConfigPayTermEcrv2;
            Comm = new PayTermEcrComm(Config);
            Comm.LogAction = OnLogDevice;
        }

        #endregion

        #region GET/PUT



        /// <summary>
        /// Both properties read and write the same commPort field.
        /// </summary>
        internal PayTermEcrComm SerialPort { get => commPort; set => commPort = value; }
        internal PayTermEcrComm Comm { get => commPort; set => commPort = value; }

        public ConfigPayTermEcrv2 Config { get => config; set => config = value; }


        #endregion

        #region Methods
        /// <summary>
        /// Reading reports whether the comm object is open; writing true opens it and false closes
        /// it; both throw when no comm object exists.
        /// </summary>
        public bool PortOpen
        {
            get
            {
                if (Comm == null)
                    throw new MessageException(PayResources.PayTermEcrNoSerialPortObject);
                return Comm.IsOpen;
            }
            set
            {
                if (Comm == null)
                    throw new MessageException(PayResources.PayTermEcrNoSerialPortObject);
                if (value)
                    Comm.Open();
                else
                    Comm.Close();
            }
        }

        /// <summary>
        /// Cancelling the token stops a running PayExecute loop at its next check; errors from
        /// Cancel are ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _cts?.Cancel();
            }
            catch { }

            if (Comm != null)
                Comm.Close(false);
        }

        /// <summary>
        /// Does nothing when no comm object exists.
        /// </summary>
        private void Connect()
        {
            Comm?.Open();
        }

        private void Disconnect()
        {
            Comm?.Close();
        }

        /// <summary>
        /// Tells whether a port-change event refers to the COM port this driver uses.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return Comm.SerialPortNumber == e.COMPortNo;
        }

        private void ShowProgressMethod(int progress)
        {
            if (ShowProgress != null)
                ShowProgress(progress);
        }

        public event ShowProgressEventHandler ShowProgress;
        public event DeviceState4.ChangeStateHandler ChangeState;

        /// <summary>
        /// Only the GPECRv3 bank protocol needs a license.
        /// </summary>
        private bool IsLicenseNeed()
        {
            switch (Config.BankCommType)
            {
                case PtcBankCommType.GPECRv3:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The returned value is both passed to the license manager and cast to DeviceType to look
        /// up the description used in warnings.
        /// </summary>
        private byte TypeLicenseNeed()
        {
            switch (Config.BankCommType)
            {
                case PtcBankCommType.GPECRv3:
                    return 24;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Checks the license at most once per instance: success or a warning marks it valid, while
        /// any other exception leaves the flag unset so the next call checks again.
        /// </summary>
        private void ValidMyLicense()
        {
            if (isValidLicense)
                return;
            if (IsLicenseNeed() == false)
            {
                isValidLicense = true;
                return;
            }
            try
            {
                GlobalGalviren.LicensesManager.ValidLicenses(TypeLicenseNeed(), Config.TerminalID);
                isValidLicense = true;
            }
            catch (MessageException mex1) when (mex1.EventType == TraceEventType.Warning)
            {
                // The warning names the device type from its Description attribute, or an empty
                // text when there is none.
                string msgWarning = GlobalGalviren.GetAtt<DescriptionAttribute>((DeviceType)TypeLicenseNeed(), new DescriptionAttribute(string.Empty)).Description; //nazov zariadenia na ktore nieje informacia v licencii
                OnLogDevice($"{msgWarning}: {mex1.Message}", TraceEventType.Warning);
                // Only the first warning is kept until PayExecute reports it, with error level 60.
                if (infoOdpoved == null)
                    infoOdpoved = new Answer() { Message = $"{msgWarning}: {mex1.Message}", EventType = mex1.EventType, ErrorLevel = 60 };
                isValidLicense = true;
            }
        }

        #endregion
    }
}
