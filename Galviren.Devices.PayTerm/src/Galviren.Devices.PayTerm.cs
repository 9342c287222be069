/*
 * Drives a card payment terminal by building Nexo sale-to-POI request models, sending them through
 * a lazily created PayTermNexoComm, and turning the answers into PayData results, day-report data
 * and printable Bill receipts. PayExecute, PayLinkTest, PayDayReport and TestDevice each open the
 * link with Connect, run a status check or a command, and close the link again in a finally block.
 * A payment or reversal is sent once. When no usable answer comes back, the driver polls with
 * transaction status requests until it gets a result, a final error condition or a timeout.
 * Receipts from the terminal become Bill objects queued in a merchant list and a customer list,
 * and the finally blocks drain those lists to external print devices chosen by configured codes.
 * State shared between calls is the Comm object, the two print queues, the last printed bill and
 * the full-test timing fields that TestDevice uses.
 */
using Newtonsoft.Json;
using RestSharp;
using Galviren.Devices.PayTerm;
using Galviren.Devices.PayTerm.Nexo;
using static Galviren.Devices.PayTerm.Nexo.NexoModels;
using Galviren.Devices.PayTerm.Properties;
using Galviren.Models;
using Galviren.Models.Devices;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Tools;
using Tools.ComponentModel;
using Tools.ConvertObjects;
using Tools.Enums;

namespace Galviren.Devices.PayTerm
{
    /// <summary>
    /// One instance holds one communication object and two print queues, and every public operation
    /// fills or drains them. Bills left unsent in a queue, and lastPrintBill, therefore carry over
    /// from one call to the next.
    /// </summary>
    public class PayTermNexoDriver : IOutputDriver, IDisposable, ITerminal, ITerminalPrintCopyLast, IOutputDriverLog
    {
        /// <summary>
        /// Built on the first GetDeviceInfo call and returned unchanged on later calls.
        /// </summary>
        private InfoDevice infoDevice;
        /// <summary>
        /// Overwritten with a fresh timestamp every time the ServiceID getter is read.
        /// </summary>
        private string lastServiceID;
        /// <summary>
        /// The last bill handed to a print device by PrintMessageToDevice, from either queue.
        /// PayPrintCopyLast prints it again.
        /// </summary>
        private Bill lastPrintBill;
        private PayTermNexoComm comm;
        /// <summary>
        /// Kept only until Comm builds the PayTermNexoComm. Comm passes it to the constructor of
        /// every type except the bearer-token one.
        /// </summary>
        private IP3kPaymentService initPaymentService;
        private ConfigPayTermNexo config;
        /// <summary>
        /// Created by TestDevice for its startup wait loop and cancelled by Dispose, so disposing
        /// the driver ends that wait early.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool disposed;

        /// <summary>
        /// Only a ConfigPayTermNexo is stored. Any other IConfigDevice, including the
        /// ConfigPayTermEcr fallback created for null, leaves Config null, and then Comm never
        /// builds a communication object.
        /// </summary>
        public PayTermNexoDriver(IConfigDevice config)
        {
            if (config == null) config = new ConfigPayTermEcr();
            if (config is ConfigPayTermNexo) this.config = config as ConfigPayTermNexo;
        }

        #region Device object
        /// <summary>
        /// Creates the communication object lazily on first read, and only when Config is set and
        /// the communication type is TCPIP, Cloud or AndroidService. For any other type it returns
        /// null, which is why Connect, Disconnect and Dispose use null-conditional calls.
        /// </summary>
        internal PayTermNexoComm Comm
        {
            get
            {
                if (comm == null && Config != null)
                {
                    if (Config.CommunicationType == PtcCommType.TCPIP || Config.CommunicationType == PtcCommType.Cloud || Config.CommunicationType == PtcCommType.AndroidService)
                    {
                        Uri uri = null;
                        if (Config.CommunicationType == PtcCommType.AndroidService) uri = new Uri("https://127.0.0.1:7500");
                        else uri = new Uri($"{Config.Protocol}://{Config.IpAddress}:{Config.TcpPort}");
                        // This bank type authenticates with a bearer token and cloud URL/ID. Every
                        // other bank type uses user name and password plus the payment service
                        // stored by SetCommServiceDriver.
                        if (Config.BankCommType == PtcBankCommType.Dotypay)
                        {
                            comm = new PayTermNexoComm(uri, Config.TokenBearer, Config.IsDebugMode, Config.CloudKey, Config.CommunicationType, Config.BankCommType, Config.CloudUrl, Config.CloudId);
                        }
                        else comm = new PayTermNexoComm(uri, Config.AuthUser, Config.AuthPassword, Config.IsDebugMode, Config.CloudKey, Config.CommunicationType, Config.BankCommType, initPaymentService);
                    }
                }
                return comm;
            }
            set
            {
                comm = value;
            }
        }

        /// <summary>
        /// If Comm has already been built, the service goes to it straight away. Otherwise the
        /// service is held in initPaymentService and passed to the constructor when Comm is first
        /// read. A call made before that first read takes effect either way.
        /// </summary>
        public void SetCommServiceDriver(IP3kPaymentService paymentService)
        {
            if (comm != null)
            {
                comm.SetServiceComm(paymentService);
            }
            else initPaymentService = paymentService;
        }

        public ConfigPayTermNexo Config
        {
            get { return config; }
            set { config = value; }
        }

        /// <summary>
        /// Always reports true, and the setter does nothing. The link is opened per operation
        /// through Connect and Disconnect rather than held open.
        /// </summary>
        public bool PortOpen { get => true; set { } }


        /// <summary>
        /// Releases the communication object and cancels any running startup wait in TestDevice.
        /// The disposed flag is set even if the cancel throws, because that exception is swallowed.
        /// </summary>
        public void Dispose()
        {
            if (IsDebug)
                OnLogDevice($"Rušenie objektu");
            Comm?.Dispose();
            try
            {
                _cts?.Cancel();
            }
            catch
            { }
            this.disposed = true;
        }

        private void Connect()
        {
            Comm?.Open();
        }

        private void Disconnect()
        {
            Comm?.Close();
        }

        /// <summary>
        /// Always false, so this driver never claims a port change event.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return false;
        }

        public event ShowProgressEventHandler ShowProgress;

        private void ShowProgressMethod(int progress)
        {
            if (ShowProgress != null) ShowProgress(progress);
        }

        public event DeviceState4.ChangeStateHandler ChangeState;

        #endregion Device object

        #region PaymentTerminal
        /// <summary>
        /// Requires a bill printed earlier in this instance's life, otherwise it throws a warning
        /// MessageException. The bill is queued and printed with doPrint forced to true, which
        /// sends it to the customer codes unless PrintCustomer is None.
        /// </summary>
        public bool PayPrintCopyLast()
        {
            if (lastPrintBill == null) throw new MessageException(PayResources.PayTermNoDocumentToPrint, TraceEventType.Warning);
            printBillCustomer.Add(lastPrintBill);
            return PrintMessagesCustomer(true);
        }
        #endregion

        #region LogEvent
        public event LogDeviceEventHandler LogDevice;

        /// <summary>
        /// Exceptions thrown by LogDevice handlers are swallowed, so logging can never interrupt a
        /// payment or report in progress.
        /// </summary>
        internal void OnLogDevice(string text, TraceEventType eventType = TraceEventType.Information)
        {
            try
            {
                if (LogDevice is object) LogDevice(new LogDeviceArgs(text, eventType));
            }
            catch
            {
            }
        }
        #endregion LogEvent


        /// <summary>
        /// Reads Config without a null check, so it assumes the constructor received a
        /// ConfigPayTermNexo.
        /// </summary>
        private bool IsDebug { get => Config.IsDebugMode; }
        /// <summary>
        /// Builds the header for every request sent by this class. saleID must be non-blank. When
        /// serviceID is null, the ServiceID property supplies a second-resolution timestamp, so two
        /// headers built within the same second share that ID.
        /// </summary>
        internal MessageHeader LowGetNewMessageHeader(string saleID, MessageCategory messageCategory = MessageCategory.Payment, string serviceID = null)
        {

            if (string.IsNullOrWhiteSpace(saleID)) throw new ArgumentNullException("saleID");
            return new MessageHeader()
            {
                MessageCategory = messageCategory,
                MessageType = MessageType.Request,
                MessageClass = MessageClass.Service,
                POIID = Config.TerminalID,
                SaleID = saleID,
                ServiceID = serviceID ?? ServiceID
            };
        }

        /// <summary>
        /// Runs a debit, refund, cancel or state query and always returns payData instead of
        /// throwing. Failures are recorded as odpoved DeclineLocal with
        /// ErrorType/ErrorNo/ErrorMessage: 700 for a failed status check, 450 for a Nexo error or
        /// timeout, 404 when polling ends without a result, and 500 otherwise. Queued receipts are
        /// printed in the outer finally block even after an error.
        /// </summary>
        public PayData PayExecute(PayData payData)
        {
            bool doPrint = false;
            try
            {
                // Reservations are rejected before Connect. The finally block still runs
                // Disconnect and the print queues.
                if (payData.PayMode == PayMode.Reserve) throw new MessageException(PayResources.PayTermReservationNotSupported, TraceEventType.Error);
                Connect();

                // A failed pre-check sets ErrorNo 700 before throwing. The outer catch keeps it
                // because it only fills ErrorNo when it is null.
                var response = LowGetDeviceStatus();
                if (!response.IsSuccess)
                {
                    payData.ErrorNo = 700;
                    throw new MessageException(response.ToString(), TraceEventType.Warning);
                }

                // A cancel needs the terminal's transaction ID (uid). A state query needs the task
                // ID that was used as SaleID when the transaction was started.
                if (payData.uid.IsNullOrEmpty() && payData.PayMode == PayMode.Cancel) throw new MessageException(PayResources.PayTermNoTransactioID, TraceEventType.Error);
                if (payData.taskid.IsNullOrEmpty() && payData.PayMode == PayMode.State) throw new MessageException(PayResources.PayTermNoTransactioID, TraceEventType.Error);
                // The state query runs its own Connect/Disconnect and prints, and bypasses the
                // polling below.
                if (payData.PayMode == PayMode.State) return LowGetTransactionStatusFromDevice(payData);

                String headerSaleID = null;
                // A missing taskid gets a new GUID, which is written back to payData. The caller
                // can later use that GUID to ask for the state of this transaction.
                if (payData.taskid.IsNullOrEmpty()) payData.taskid = Guid.NewGuid().ToString();
                var saleID = payData.taskid;
                headerSaleID = saleID;
                // The task ID serves as both SaleID and ServiceID of the request header. That lets
                // the status requests below reference the transaction with the same pair, and it
                // means the timestamp ServiceID is not used here.
                var header = LowGetNewMessageHeader(saleID, payData.PayMode == PayMode.Cancel ? MessageCategory.Reversal : MessageCategory.Payment, headerSaleID);
                headerSaleID = header.ServiceID;

                ShowProgressMethod(10);
                try
                {
                    // The polling deadline is MaxWaitTransact seconds plus ReadTimeoutHttp
                    // milliseconds from now. For example, 120 and 30000 give a deadline 150
                    // seconds away.
                    var waitTimeout = DateTime.Now;
                    waitTimeout = waitTimeout.AddSeconds(Config.MaxWaitTransact);
                    var timeOut = waitTimeout.AddMilliseconds(Config.ReadTimeoutHttp);
                    var errCond = ErrorCondition.Unknow;
                    PaymentResponse payTran = null;
                    try
                    {
                        if (payData.PayMode == PayMode.Cancel)
                            payTran = LowDoCancel(saleID, payData, header);
                        else payTran = LowDoPayment(saleID, payData, header);
                    }
                    catch (NexoException ex1)
                    {
                        payData.odpoved = PayResult.DeclineLocal;
                        if (payData.ErrorType == TraceEventType.Information) payData.ErrorType = TraceEventType.Error;
                        payData.ErrorNo = 450;
                        payData.ErrorMessage = ex1.Message ?? PayResources.PayTermComunicationUnknowError;
                        return payData;
                    }
                    catch (Exception ex)
                    {
                        if (IsDebug)
                            OnLogDevice($"{PayResources.PayTermCantWaitCommunicationBroken} {ex.ToString()}", TraceEventType.Error);
                    }
                    if (payTran is null)
                    {
                        ShowProgressMethod(50);
                        // Gives a few more polls for NotFound, Unknow or NotAllowed answers.
                        // Starting at 5, the sixth such answer ends the loop. InProgress, Cancel
                        // or Aborted set it to 0, so after that the next such answer ends the loop
                        // at once.
                        int observerCycle = 5;
                        const int delay = 200;
                        while (timeOut > DateTime.Now)
                        {
                            // Every poll waits 1.5 seconds first, including the first one. A
                            // broken payment call is therefore not queried again immediately.
                            System.Threading.Thread.Sleep(1500);
                            if (IsDebug)
                                OnLogDevice($"{PayResources.PayTermPaymentStatusCheck} {payData.ToString()}", TraceEventType.Verbose);
                            TransactionStatusResponse retStatus = null;
                            try
                            {
                                // The status request uses "taskid-state" as its own header SaleID,
                                // while its MessageReference points at the original
                                // SaleID/ServiceID and the payment or reversal category.
                                retStatus = LowGetTransactionStatus(saleID, headerSaleID, saleID + "-state", payData.PayMode == PayMode.Cancel ? MessageCategory.Reversal : MessageCategory.Payment);
                            }
                            catch (NexoException ex)
                            {
                                if (IsDebug)
                                    OnLogDevice(string.Format(PayResources.PayTermPaymentState, ex.ResultCode, ex.Message), TraceEventType.Error);
                                // A failed status request just moves to the next poll. Only the
                                // deadline limits how often this can happen.
                                continue;
                            }
                            catch (Exception ex)
                            {
                                if (IsDebug)
                                    OnLogDevice($"{PayResources.PayTermCantWaitCommunicationBroken}{ex.ToString()}", TraceEventType.Error);
                                continue;
                            }

                            if (retStatus.Response is not null)
                            {
                                if (IsDebug)
                                    OnLogDevice(string.Format(PayResources.PayTermPaymentState, retStatus.Response.ToString(), ""), TraceEventType.Verbose);
                                // A successful status carries the original response as a repeated
                                // message. A payment response is preferred over a reversal
                                // response, and only a found response ends the loop.
                                if (retStatus.Response.IsSuccess)
                                {
                                    payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.PaymentResponse;
                                    if (payTran == null)
                                    {
                                        payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.ReversalResponse;
                                    }
                                    if (payTran != null) break;
                                }
                                errCond = retStatus.Response?.ErrorCondition ?? ErrorCondition.Unknow;
                                if (IsDebug)
                                    OnLogDevice($"{PayResources.PayTermPaymentExecuted} {payData.ToString()}", TraceEventType.Verbose);
                                // NotFound can mean the terminal has not registered the
                                // transaction yet, so a limited number of retries is allowed
                                // before giving up.
                                if (errCond == ErrorCondition.NotFound)
                                {

                                    if (observerCycle > 0)
                                    {
                                        observerCycle--;
                                        continue;
                                    }
                                    else break;
                                }
                                else
                                if (errCond == ErrorCondition.Refusal)
                                {
                                    // A refusal is final. Whatever payment or reversal response is
                                    // attached is taken, and if neither exists the loop ends with
                                    // payTran null.
                                    payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.PaymentResponse;
                                    if (payTran != null) break;

                                    payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.ReversalResponse;
                                    break;

                                }
                                else
                                if (errCond == ErrorCondition.Cancel || errCond == ErrorCondition.Aborted)
                                {
                                    // Cancel and Aborted are also final. Clearing observerCycle
                                    // has no further effect here because the branch always breaks.
                                    observerCycle = 0;
                                    payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.PaymentResponse;
                                    if (payTran != null) break;
                                    payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.ReversalResponse;
                                    break;
                                }
                                else
                                if (errCond == ErrorCondition.InProgress)
                                {
                                    // The customer is still working at the terminal. The wait is
                                    // lengthened by 2 seconds, and the deadline moves forward by
                                    // ReadTimeoutHttp plus 200 ms, for example 30.2 seconds, so a
                                    // slow customer does not cause a timeout.
                                    observerCycle = 0;
                                    string displayText = retStatus.Response?.MerchantDisplayOutput;
                                    if (!string.IsNullOrEmpty(displayText))
                                    {
                                        OnLogDevice(string.Format(PayResources.PayTermStatusInprogressInfoDesc, displayText), TraceEventType.Information);
                                    }
                                    Thread.Sleep(2000);
                                    timeOut = timeOut.AddMilliseconds(Config.ReadTimeoutHttp + delay);//posunie observation time
                                }
                                else if (errCond != ErrorCondition.Busy)
                                {
                                    // Busy falls through with nothing done and is polled again
                                    // after the usual 1.5 seconds. Unknow and NotAllowed use the
                                    // retry allowance. Any other condition adds a 200 ms pause.
                                    if (errCond == ErrorCondition.Unknow || errCond == ErrorCondition.NotAllowed)
                                    {
                                        if (observerCycle > 0)
                                        {
                                            observerCycle--;
                                            continue;
                                        }
                                        else break;
                                    }
                                    else Thread.Sleep(delay);
                                }
                            }
                        }

                        // Only a loop that ran out of time ends here. The MessageException goes to
                        // the outer catch, which keeps ErrorNo 450 and sets DeclineLocal.
                        if ((timeOut <= DateTime.Now) && payTran is null)
                        {
                            payData.ErrorNo = 450;
                            throw new MessageException(PayResources.PayTermComunicationTimoutError);
                        }
                    }
                    if (payTran is not null)
                    {
                        ShowProgressMethod(90);
                        OnLogDevice($"{PayResources.PayTermPaymentRestultInfo} {payData.ToString()}", TraceEventType.Information);
                        // Copies result, IDs, amounts and card data from the response before the
                        // receipts are read. LowFillPayDataTextFromReceipt may then fill
                        // payData.text from the first receipt.
                        LowFillPayDataFromResponse(payData, payTran);
                        if (payTran.PaymentReceipt is not null)
                            foreach (var item in payTran.PaymentReceipt)
                            {
                                var payMessage = LowFillPayDataTextFromReceipt(item, item.DocumentQualifier.ToString(), payData);
                                if (payMessage is not null)
                                    if (item.DocumentQualifier == DocumentQualifier.CashierReceipt)
                                    {
                                        // The cashier receipt is queued only when merchant
                                        // printing is on. It is printed in the outer finally block
                                        // regardless of doPrint.
                                        if (Config.PrintMerchant) printBillMerchant.Add(payMessage);
                                    }
                                    else
                                    {
                                        // In Send mode, the customer receipt is printed only for a
                                        // non-approved result or for a cancel or refund. An
                                        // approved debit receipt is not printed here.
                                        if (Config.PrintCustomer == PtcPrintCustomer.Send)
                                        {
                                            if (payData.odpoved != PayResult.Approved ||
                                            (Config.PrintCustomer == PtcPrintCustomer.Send &&
                                            (payData.PayMode == PayMode.Cancel || payData.PayMode == PayMode.Refund)
                                            ))
                                            {
                                                doPrint = true;
                                                printBillCustomer.Add(payMessage);
                                            }
                                        }
                                        // In Device mode, every customer receipt is printed.
                                        if (Config.PrintCustomer == PtcPrintCustomer.Device)
                                        {
                                            doPrint = true;
                                            printBillCustomer.Add(payMessage);
                                        }
                                    }
                            }
                    }
                    else
                    {
                        // No response was obtained, for example after NotFound retries ran out.
                        // The error number and message are filled only if nothing earlier marked
                        // payData as an error. The default message includes the last error
                        // condition.
                        if (payData.ErrorType == TraceEventType.Information)
                        {
                            payData.ErrorType = TraceEventType.Error;
                            payData.ErrorNo = payData.ErrorNo ?? 404;
                            if (payData.ErrorMessage.IsNullOrEmpty()) payData.ErrorMessage = string.Format(PayResources.PayTermUserAboted, errCond);
                        }
                    }
                }
                finally
                {
                    ShowProgressMethod(0);
                }

                OnLogDevice($"{PayResources.PayTermPaymentExecuted} {payData.ToString()}", TraceEventType.Information);
                return payData;
            }
            catch (MessageException ex)
            {
                // Every MessageException, including the timeout and the failed pre-check, becomes
                // a local decline. An empty message is replaced by the generic communication error
                // text.
                payData.odpoved = PayResult.DeclineLocal;
                if (payData.ErrorType == TraceEventType.Information) payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = string.IsNullOrEmpty(ex.Message) ? PayResources.PayTermComunicationUnknowError : ex.Message;
                return payData;
            }
            finally
            {
                // Runs on every exit path, including the early returns. Queued merchant bills are
                // always attempted, and customer bills only when a branch above set doPrint.
                Disconnect();
                ShowProgressMethod(0);
                PrintMessagesMerchant();
                PrintMessagesCustomer(doPrint);
            }
        }

        /// <summary>
        /// Maps a payment or reversal response onto payData. The numeric Result is cast straight to
        /// PayResult, so both enums must keep matching values. A response without PaymentResult is
        /// treated as a reversal and handled by LowFillPayDataFromResponseCancel.
        /// </summary>
        private void LowFillPayDataFromResponse(PayData payData, PaymentResponse payTran)
        {
            payData.odpoved = (PayResult)payTran.Response.Result;
            payData.uid = payTran.POIData?.POITransactionID?.TransactionID;
            if (payTran.PaymentResult is null)
            {
                LowFillPayDataFromResponseCancel(payData, payTran);
                return;
            }
            // Creates empty proprietary tags when the terminal sent none, so the reads below
            // return nulls instead of throwing.
            payTran.PaymentResult.ProprietaryTags ??= new ProprietaryTags();
            payData.dat_vykonane = payTran.PaymentResult.ProprietaryTags.ReceiptDate ?? DateTime.Now;
            payData.terminal = payTran.PaymentResult.ProprietaryTags.TerminalId;
            payData.autorizacny_kod = payTran.PaymentResult.ProprietaryTags.AuthorizationCode;
            if (payTran.PaymentResult?.AmountsResp is not null)
            {
                payData.mena = payTran.PaymentResult.AmountsResp.Currency;
                // The amount check compares amounts without tip on both sides. For example, suma
                // 12.50 with tip 2.50 matches AuthorizedAmount 12.50 with TipAmount 2.50, since
                // both give 10.00. A mismatch is only logged.
                if (payData.suma != 0)
                {
                    if (payData.suma - payData.tip != (payTran.PaymentResult.AmountsResp.AuthorizedAmount ?? 0) - (payTran.PaymentResult.AmountsResp.TipAmount ?? 0))
                        OnLogDevice(string.Format(PayResources.PayTermAmountDifference, payTran.PaymentResult.AmountsResp.AuthorizedAmount, payData.suma, payData.mena), TraceEventType.Warning);
                }
                // The device's tip replaces the requested tip and is marked as coming from the
                // device. suma is taken from the device only when the caller sent 0.
                payData.tip = payTran.PaymentResult.AmountsResp.TipAmount ?? 0;
                payData.tip_zariadenie = true;
                if (payData.suma == 0) payData.suma = payTran.PaymentResult.AmountsResp.AuthorizedAmount ?? 0;
            }
            // A variable symbol from the terminal overrides the caller's reference only when it is
            // not empty.
            if (!payTran.PaymentResult.ProprietaryTags.VariableSymbol.IsNullOrEmpty()) payData.referencia = payTran.PaymentResult.ProprietaryTags.VariableSymbol;

            if (payData.odpoved == PayResult.Approved)
            {
                // Card details are copied only for an approved payment of type Normal. A missing
                // PaymentType counts as Normal. The brand field joins brand, application name and
                // presentation method with ", ".
                if ((payTran.PaymentResult?.PaymentType ?? PaymentType.Normal) == PaymentType.Normal)
                {
                    payData.pin = payTran.PaymentResult.ProprietaryTags.VerifiedByDevice;
                    payData.karta_cislo = payTran.PaymentResult.PaymentInstrumentData?.CardData?.MaskedPan ?? "";
                    payData.karta_exp = payTran.PaymentResult.ProprietaryTags.CardExpiration;
                    payData.karta_znacka = payTran.PaymentResult.ProprietaryTags.Brand + ", " + payTran.PaymentResult.ProprietaryTags.ApplicationName + ", " + payTran.PaymentResult.ProprietaryTags.CardPresentationMethod.ToString();
                    // A signature flag the caller already set is left as it is.
                    if (!payData.podpis_kontrola.HasValue) payData.podpis_kontrola = payTran.PaymentResult.ProprietaryTags.SignatureRequired;
                }
            }
            // For a decline, ErrorNo takes the numeric PayResult value. An error message already
            // present is kept, and otherwise the localized additional response is used.
            if (payData.odpoved != PayResult.Approved)
            {
                payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = (int)payData.odpoved;
                payData.ErrorMessage = payData.ErrorMessage ?? payTran.Response.GetAdditionalResponseLocalizedMessage();
            }
            else
            {
                // An approved payment that needs a signature is downgraded to a Warning with
                // ErrorNo 100, unless payData is already marked as an Error.
                if (payData.podpis_kontrola ?? false)
                    if (payData.ErrorType != TraceEventType.Error)
                    {
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorNo = 100;
                        payData.ErrorMessage = payData.ErrorMessage ?? PayResources.PayTermCustomerSignRequired;
                    }
            }
        }

        /// <summary>
        /// Fills payData from a response that has no PaymentResult. Only result, timestamp,
        /// transaction ID and the signature flag are available.
        /// </summary>
        private void LowFillPayDataFromResponseCancel(PayData payData, PaymentResponse payTran)
        {
            payData.odpoved = (PayResult)payTran.Response.Result;
            // Uses the terminal's transaction timestamp when it is later than DateTime.MinValue,
            // otherwise the current time.
            payData.dat_vykonane = (payTran.POIData?.POITransactionID?.TimeStamp ?? DateTime.MinValue) > DateTime.MinValue ? (payTran.POIData?.POITransactionID?.TimeStamp ?? DateTime.Now) : DateTime.Now;
            payData.uid = payTran.POIData?.POITransactionID?.TransactionID;

            if (payData.odpoved == PayResult.Approved)
                if (!payData.podpis_kontrola.HasValue)
                {
                    // Signature is required when any returned receipt has requiredSignatureFlag
                    // set. It stays null when no receipts were returned.
                    payData.podpis_kontrola = payTran.PaymentReceipt?.HasAny(e => e.requiredSignatureFlag);
                }
            if (payData.odpoved != PayResult.Approved)
            {
                payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = (int)payData.odpoved;
                payData.ErrorMessage = payData.ErrorMessage ?? payTran.Response.GetAdditionalResponseLocalizedMessage();
            }
            else
            {
                if (payData.podpis_kontrola ?? false)
                    if (payData.ErrorType != TraceEventType.Error)
                    {
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorNo = 100;
                        // Unlike the payment path, this path replaces any existing ErrorMessage
                        // with the signature notice.
                        payData.ErrorMessage = PayResources.PayTermCustomerSignRequired;
                    }
            }
        }

        /// <summary>
        /// Turns a diagnosis answer into a single Response. It starts as Success, becomes Failure
        /// when GlobalStatus is not OK, and becomes Partial when only other problems were found,
        /// whose texts are collected in AdditionalResponse. Exceptions are caught and never reach
        /// callers.
        /// </summary>
        private Response LowGetDeviceStatus(bool hostDiagnosisFlag = false)
        {
            Response tcres = new Response()
            {
                ErrorConditionFull = ErrorCondition.Unknow,
                Result = Result.Success
            };
            try
            {

                OnLogDevice(PayResources.PayTermCheckingState, TraceEventType.Information);
                StringBuilder sb = new StringBuilder();
                var getDiagnosisStatus = LowGetDiagnosticStatus(hostDiagnosisFlag);
                // For these two bank types, host reachability and communication problems count
                // only when Config.CheckLine is above 0.
                if (Config.BankCommType == PtcBankCommType.P3Pay || Config.BankCommType == PtcBankCommType.MPosPay)
                {
                    // A missing flag counts as OK (?? true), so the check reports only flags the
                    // terminal explicitly set to false.
                    if (!(getDiagnosisStatus.HostStatus?.IsReachableFlag ?? true) && Config.CheckLine > 0) sb.AppendLine($"{PayResources.PayTermStatusHostStatusNotReachable}");
                    if (getDiagnosisStatus.POIStatus is not null)
                    {
                        if (getDiagnosisStatus.POIStatus.GlobalStatus != GlobalStatus.OK)
                        {
                            tcres.Result = Result.Failure;
                            sb.Append($"{string.Format(PayResources.PayTermStatusGlobalStatus, Galviren.Devices.PayTerm.Nexo.NexoModels.BaseDataModel.GetGlobalStatusMessage(getDiagnosisStatus.POIStatus.GlobalStatus))}");
                        }
                        if (!(getDiagnosisStatus.POIStatus.CardReaderOKFlag ?? true)) sb.AppendLine($"{PayResources.PayTermStatusCardReaderOKFlag}");
                        if (!(getDiagnosisStatus.POIStatus.CommunicationOKFlag ?? true) && Config.CheckLine > 0) sb.AppendLine($"{PayResources.PayTermStatusCommunicationOKFlag}");
                        if (!(getDiagnosisStatus.POIStatus.PEDOKFlag ?? true)) sb.AppendLine($"{PayResources.PayTermStatusPEDOKFlag}");
                        // A printer fault fails the check only when the terminal itself prints
                        // customer receipts (Device mode). Otherwise it is only logged.
                        if (!(getDiagnosisStatus.POIStatus.PrinterOKFlag ?? true))
                            if (Config.PrintCustomer != PtcPrintCustomer.Device) OnLogDevice($"{PayResources.PayTermStatusPrinterOKFlag}");
                            else sb.AppendLine($"{PayResources.PayTermStatusPrinterOKFlag}");
                        if (!(getDiagnosisStatus.POIStatus.SecurityOKFlag ?? true)) sb.AppendLine($"{PayResources.PayTermStatusSecurityOKFlag}");
                    }
                }
                else
                {
                    if (!(getDiagnosisStatus.HostStatus?.IsReachableFlag ?? true)) sb.AppendLine($"{PayResources.PayTermStatusHostStatusNotReachable}");
                    // For the remaining bank types, a host response failure is reported only when
                    // the host sent a message text.
                    if (!(getDiagnosisStatus.HostStatus?.ProprietaryTags.HostResponseOK ?? true)) if (!string.IsNullOrEmpty(getDiagnosisStatus.HostStatus?.ProprietaryTags.HostResponseMessage)) sb.AppendLine($"{getDiagnosisStatus.HostStatus?.ProprietaryTags.HostResponseMessage}");
                    if (getDiagnosisStatus.POIStatus is not null)
                    {
                        if (getDiagnosisStatus.POIStatus.GlobalStatus != GlobalStatus.OK)
                        {
                            tcres.Result = Result.Failure;
                            sb.Append($"{string.Format(PayResources.PayTermStatusGlobalStatus, Galviren.Devices.PayTerm.Nexo.NexoModels.BaseDataModel.GetGlobalStatusMessage(getDiagnosisStatus.POIStatus.GlobalStatus))}");
                        }
                        if (!(getDiagnosisStatus.POIStatus.CommunicationOKFlag ?? true)) sb.AppendLine($"{PayResources.PayTermStatusCommunicationOKFlag}");
                        // These bank types report a printer status enum rather than an OK flag,
                        // and any value other than OK is added as a message.
                        if (getDiagnosisStatus.POIStatus.PrinterStatus != PrinterStatus.OK) sb.Append($"{string.Format(PayResources.PayTermStatusPrinter, BaseDataModel.GetPrinterStatusMessage(getDiagnosisStatus.POIStatus.PrinterStatus))}");
                        if (!(getDiagnosisStatus.POIStatus.SecurityOKFlag ?? true)) sb.AppendLine($"{PayResources.PayTermStatusSecurityOKFlag}");
                    }
                }
                if (sb.Length > 0)
                {
                    // Collected messages without a global failure give Partial.
                    if (tcres.Result != Result.Failure) tcres.Result = Result.Partial;
                    tcres.AdditionalResponse = sb.ToString();
                }
            }
            catch (NexoException nex)
            {
                // MANDATORY_DATA_MISSING, which LowGetDiagnosticStatus also produces from a
                // message format error, becomes a Cancel-condition Failure with the text for that
                // result code.
                if (nex.ResultCode == ResultCode.MANDATORY_DATA_MISSING)
                {
                    tcres.ErrorConditionFull = ErrorCondition.Cancel;
                    tcres.Result = Result.Failure;
                    tcres.AdditionalResponse = Galviren.Devices.PayTerm.Nexo.NexoModels.BaseDataModel.GetResultMessage(nex.ResultCode);
                }
            }
            catch (Exception ex)
            {
                // Any non-Nexo exception, such as a connection error, becomes a Failure with
                // condition Unknow. TestDevice treats exactly that case as a local service that
                // has not started yet.
                tcres.ErrorConditionFull = ErrorCondition.Unknow;
                tcres.Result = Result.Failure;
                tcres.AdditionalResponse = ex.Message;
            }
            return tcres;
        }

        /// <summary>
        /// Sends a payment or refund request and returns its PaymentResponse. A missing payload is
        /// thrown as a NexoException, using the outer result code when it is not OK and UNDEFINED
        /// otherwise.
        /// </summary>
        private PaymentResponse LowDoPayment(
          string headerSaleID,
          PayData payData,
          MessageHeader messageHeader)
        {
            DataModelRequest tocmenew = new DataModelRequest();
            tocmenew.SaleToPOIRequest.MessageHeader = messageHeader;

            tocmenew.SaleToPOIRequest.PaymentRequest = new PaymentRequest();

            tocmenew.SaleToPOIRequest.PaymentRequest.PaymentData.PaymentType = GetPaymentType(payData.PayMode);
            // Uses the configured currency when payData has none.
            tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.AmountsReq.Currency = payData.mena.IsNullOrEmpty() ? Config.CurrencyCode : payData.mena;
            // The request amount excludes the tip. For example, suma 12.50 with tip 2.50 is sent
            // as RequestedAmount 10.00 and TipAmount 2.50.
            if (payData.tip > 0)
            {
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.AmountsReq.RequestedAmount = payData.suma - payData.tip;
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.AmountsReq.TipAmount = payData.tip;
            }
            else
            {
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.AmountsReq.RequestedAmount = payData.suma;
            }

            // Tip prompting and variable-symbol tags are sent only for debits. The terminal is
            // asked for a tip only when none was given and AskForTip is on.
            if (payData.PayMode == PayMode.Debit)
            {
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.ProprietaryTags.AskForTip = payData.tip <= 0 && Config.AskForTip;
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.ProprietaryTags.VariableSymbol = payData.referencia.IsNullOrEmpty() ? null : payData.referencia;
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.ProprietaryTags.AskForVariableSymbol = Config.AskForVariableSymbol;
            }

            // A refund is tied to an original transaction only when a uid is known.
            if (payData.PayMode == PayMode.Cancel || payData.PayMode == PayMode.Refund)
            {
                if (!payData.uid.IsNullOrEmpty())
                {
                    tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.OriginalPOITransaction = new OriginalPOITransaction();
                    tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.OriginalPOITransaction.POITransactionID.TransactionID = payData.uid;
                    tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.OriginalPOITransaction.POITransactionID.TimeStamp = payData.dat_vykonane;
                }
            }
            // The bearer-token bank type is told whether to return receipt data for the ECR to
            // print. The two other types are told to print on the terminal itself only when the
            // ECR does no customer printing.
            if (Config.BankCommType == PtcBankCommType.Dotypay)
            {
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.ProprietaryTags.ECRPrint = Config.PrintCustomer != PtcPrintCustomer.None;
            }
            if (Config.BankCommType == PtcBankCommType.P3Pay || Config.BankCommType == PtcBankCommType.MPosPay)
            {
                tocmenew.SaleToPOIRequest.PaymentRequest.PaymentTransaction.ProprietaryTags.PrintReceipt = Config.PrintCustomer == PtcPrintCustomer.None;
            }
            // taskid is always set by PayExecute, so the sale transaction carries the same ID as
            // the header SaleID.
            if (!payData.taskid.IsNullOrEmpty())
            {
                tocmenew.SaleToPOIRequest.PaymentRequest.SaleData.SaleTransactionID.TimeStamp = payData.dat_vykonane;
                tocmenew.SaleToPOIRequest.PaymentRequest.SaleData.SaleTransactionID.TransactionID = payData.taskid;
            }

            // Every request this class sends is built on the same DataModelRequest model.
            // DoPayment also carries reversal requests, as LowDoCancel shows.
            var respPacka = this.Comm.DoPayment(tocmenew);

            PaymentResponse response = respPacka.Response.SaleToPOIResponse?.PaymentResponse;

            if (respPacka.Response.GetResultCode() != ResultCode.OK && response is null)
            {
                throw new NexoException(respPacka.Response.GetResultMessage(), TraceEventType.Error, respPacka.Response.GetResultCode());
            }
            if (response is null)
            {
                throw new NexoException(BaseDataModel.GetResultMessage(ResultCode.UNDEFINED), TraceEventType.Error, ResultCode.UNDEFINED);
            }
            // The outer result code is copied into the inner response. A null code (treated as
            // 9999) or any positive code replaces AdditionalResponse with its localized form.
            response.Response.ResultCode = respPacka.Response.ResultCode;
            if ((response.Response.ResultCode ?? 9999) > 0)
            {
                response.Response.AdditionalResponse = response.Response.GetAdditionalResponseLocalizedMessage();
            }
            return response;
        }

        /// <summary>
        /// Sends a reversal with reason MerchantCancel for the transaction given by payData.uid and
        /// dat_vykonane. The response comes from ReversalResponse, and errors follow the same rules
        /// as LowDoPayment.
        /// </summary>
        private PaymentResponse LowDoCancel(
          string headerSaleID,
          PayData payData,
          MessageHeader messageHeader)
        {

            DataModelRequest tocmenew = new DataModelRequest();
            tocmenew.SaleToPOIRequest.MessageHeader = messageHeader;
            tocmenew.SaleToPOIRequest.ReversalRequest = new ReversalRequest();
            tocmenew.SaleToPOIRequest.ReversalRequest.ReversalReason = ReversalReason.MerchantCancel;
            // A cancel without a uid is refused before anything is sent. PayExecute maps this
            // NexoException to ErrorNo 450.
            if (!payData.uid.IsNullOrEmpty())
            {
                tocmenew.SaleToPOIRequest.ReversalRequest.OriginalPOITransaction.POITransactionID.TimeStamp = payData.dat_vykonane;
                tocmenew.SaleToPOIRequest.ReversalRequest.OriginalPOITransaction.POITransactionID.TransactionID = payData.uid;
            }
            else
            {
                throw new NexoException(PayResources.PayTermNoTransactioID, TraceEventType.Error, ResultCode.UNDEFINED);
            }
            // Same receipt printing rules as LowDoPayment, applied to the reversal request tags.
            if (Config.BankCommType == PtcBankCommType.Dotypay)
            {
                tocmenew.SaleToPOIRequest.ReversalRequest.ProprietaryTags.ECRPrint = Config.PrintCustomer != PtcPrintCustomer.None;
            }
            if (Config.BankCommType == PtcBankCommType.P3Pay || Config.BankCommType == PtcBankCommType.MPosPay)
            {
                tocmenew.SaleToPOIRequest.ReversalRequest.ProprietaryTags.PrintReceipt = Config.PrintCustomer == PtcPrintCustomer.None;
            }
            var reqNexo = tocmenew;

            var respPacka = this.Comm.DoPayment(reqNexo);


            PaymentResponse response = respPacka.Response.SaleToPOIResponse?.ReversalResponse;

            if (respPacka.Response.GetResultCode() != ResultCode.OK && response is null)
            {
                throw new NexoException(respPacka.Response.GetResultMessage(), TraceEventType.Error, respPacka.Response.GetResultCode());
            }
            if (response is null)
            {
                throw new NexoException(BaseDataModel.GetResultMessage(ResultCode.UNDEFINED), TraceEventType.Error, ResultCode.UNDEFINED);
            }
            response.Response.ResultCode = respPacka.Response.ResultCode;
            if ((response.Response.ResultCode ?? 9999) > 0)
            {
                response.Response.AdditionalResponse = response.Response.GetAdditionalResponseLocalizedMessage();
            }
            return response;
        }

        /// <summary>
        /// Answers a PayMode.State query with one or two status requests for payData.taskid: first
        /// the payment category, and the reversal category when the payment is NotFound. Receipts
        /// are queued and printed as in PayExecute. Nexo and communication exceptions are logged
        /// and rethrown.
        /// </summary>
        private PayData LowGetTransactionStatusFromDevice(PayData payData)
        {
            bool doPrint = false;
            Connect();
            try
            {
                ErrorCondition errCond;
                PaymentResponse payTran = null;
                if (IsDebug)
                    OnLogDevice($"{PayResources.PayTermPaymentStatusCheck} {payData.ToString()}", TraceEventType.Verbose);
                TransactionStatusResponse retStatus = null;
                try
                {
                    var saleID = payData.taskid;
                    var serviceID = saleID;
                    var category = MessageCategory.Payment;
                    retStatus = LowGetTransactionStatus(saleID, serviceID, saleID + "-state", category);
                    if (!retStatus.Response.IsSuccess)
                    {
                        // A failed answer with no error condition is treated as NotFound, which
                        // triggers the reversal lookup.
                        errCond = retStatus?.Response?.ErrorCondition ?? ErrorCondition.NotFound;
                        if (errCond == ErrorCondition.NotFound)
                        {
                            category = MessageCategory.Reversal;
                            retStatus = LowGetTransactionStatus(saleID, serviceID, saleID + "-state", category);
                        }
                    }
                }
                catch (NexoException ex)
                {
                    if (IsDebug)
                        OnLogDevice(string.Format(PayResources.PayTermPaymentState, ex.ResultCode, ex.Message), TraceEventType.Error);
                    throw;
                }
                catch (Exception ex)
                {
                    if (IsDebug)
                        OnLogDevice($"{PayResources.PayTermCantWaitCommunicationBroken}{ex.ToString()}", TraceEventType.Error);
                    throw;
                }

                // A status answer without a Response is reported as a MessageException and handled
                // by the catch below.
                if (retStatus.Response is null) throw new MessageException(PayResources.PayTermNoCorrectAnswer);
                if (IsDebug)
                    OnLogDevice(string.Format(PayResources.PayTermPaymentState, retStatus.Response.ToString(), ""), TraceEventType.Verbose);

                if (retStatus.Response.IsSuccess)
                {
                    payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.PaymentResponse
                        ?? retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.ReversalResponse;
                }
                else
                {
                    errCond = retStatus.Response?.ErrorCondition ?? ErrorCondition.Unknow;
                    if (IsDebug)
                        OnLogDevice($"{PayResources.PayTermPaymentExecuted} {payData.ToString()}", TraceEventType.Information);
                    // An unknown task returns a Warning with ErrorNo 600 instead of throwing. The
                    // caller can tell this apart from a real decline.
                    if (errCond == ErrorCondition.NotFound)
                    {
                        payData.odpoved = PayResult.DeclineLocal;
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorNo = 600;
                        payData.ErrorMessage = PayResources.PayTermTaskNotFound;
                        return payData;
                    }
                    // Final error conditions still carry the original response, which is read like
                    // a successful one.
                    if (errCond == ErrorCondition.Refusal || errCond == ErrorCondition.Cancel || errCond == ErrorCondition.Aborted)
                    {
                        payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.PaymentResponse
                            ?? retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.ReversalResponse;
                    }
                    else if (errCond == ErrorCondition.InProgress)
                    {
                        // In-progress and busy answers throw, since a single query cannot wait for
                        // the outcome.
                        throw new MessageException(PayResources.PayTermTaskInProgress);
                    }
                    else if (errCond == ErrorCondition.Busy)
                    {
                        throw new MessageException(PayResources.PayTermTaskBusy);
                    }
                    else if (errCond == ErrorCondition.Unknow || errCond == ErrorCondition.NotAllowed)
                    {
                        // Unknow and NotAllowed also try to take an attached response. Without
                        // one, the code below reports missing information.
                        payTran = retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.PaymentResponse
                            ?? retStatus.RepeatedMessageResponse?.RepeatedResponseMessageBody?.ReversalResponse;
                    }
                }

                if (payTran is null) throw new MessageException(PayResources.PayTermTaskNoInfo);

                LowFillPayDataFromResponse(payData, payTran);
                if (payTran.PaymentReceipt is not null)
                    foreach (var item in payTran.PaymentReceipt)
                    {
                        var payMessage = LowFillPayDataTextFromReceipt(item, item.DocumentQualifier.ToString(), payData);
                        if (payMessage is null) continue;
                        if (item.DocumentQualifier == DocumentQualifier.CashierReceipt)
                        {
                            if (Config.PrintMerchant) printBillMerchant.Add(payMessage);
                        }
                        else if (Config.PrintCustomer == PtcPrintCustomer.Device ||
                            (Config.PrintCustomer == PtcPrintCustomer.Send && payData.odpoved != PayResult.Approved))
                        {
                            // Customer receipts are printed only for non-approved results, even in
                            // Device mode. Approved receipts are queued but stay in the list
                            // because doPrint is false.
                            doPrint = payData.odpoved != PayResult.Approved;
                            printBillCustomer.Add(payMessage);
                        }
                    }
                return payData;
            }
            catch (MessageException ex)
            {
                payData.odpoved = PayResult.DeclineLocal;
                if (payData.ErrorType == TraceEventType.Information) payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = string.IsNullOrEmpty(ex.Message) ? PayResources.PayTermComunicationUnknowError : ex.Message;
                // TraceEventType values rank Critical below Error below Warning. Anything marked
                // Error or worse is rethrown to PayExecute's caller path, and only a Warning that
                // was already set returns normally.
                if (payData.ErrorType <= TraceEventType.Error) throw;
                return payData;
            }
            finally
            {
                Disconnect();
                ShowProgressMethod(0);
                PrintMessagesMerchant();
                PrintMessagesCustomer(doPrint);
            }
        }

        /// <summary>
        /// Sends a diagnosis request with a new GUID as SaleID. hostDiagnosisFlag also asks for
        /// host reachability. Failures become NexoExceptions, and LowGetDeviceStatus interprets
        /// their result codes.
        /// </summary>
        private DiagnosisResponse LowGetDiagnosticStatus(bool hostDiagnosisFlag = true)
        {
            var saleID = Guid.NewGuid().ToString();
            var reqNexo = new DataModelRequest();
            reqNexo.SaleToPOIRequest.MessageHeader = LowGetNewMessageHeader(saleID, MessageCategory.Diagnosis);
            reqNexo.SaleToPOIRequest.DiagnosisRequest = new DiagnosisRequest();
            reqNexo.SaleToPOIRequest.DiagnosisRequest.HostDiagnosisFlag = hostDiagnosisFlag;
            reqNexo.SaleToPOIRequest.DiagnosisRequest.POIID = Config.TerminalID;

            var respDiagnosis = this.Comm.GetDiagnosisStatus(reqNexo);
            DiagnosisResponse response = respDiagnosis.Response.SaleToPOIResponse?.DiagnosisResponse;

            if (respDiagnosis.Response.GetResultCode() != ResultCode.OK && response is null)
            {
                string message = respDiagnosis.Response.GetResultMessage();
                var resultCode = respDiagnosis.Response.GetResultCode();
                // For UNDEFINED, error text embedded in a PaymentResponse is put in front of the
                // message. A message format error becomes MANDATORY_DATA_MISSING, which
                // LowGetDeviceStatus reports as a Cancel failure.
                if (resultCode == ResultCode.UNDEFINED)
                {
                    string additional = respDiagnosis.Response?.SaleToPOIResponse?.PaymentResponse?.Response?.AdditionalResponse ?? string.Empty;
                    if (!string.IsNullOrEmpty(additional))
                    {
                        if (respDiagnosis.Response?.SaleToPOIResponse?.PaymentResponse?.Response?.ErrorConditionFull == ErrorCondition.MESSAGE_FORMAT_ERROR)
                            resultCode = ResultCode.MANDATORY_DATA_MISSING;
                        message = additional + "\n" + message;
                    }
                }
                throw new NexoException(message, TraceEventType.Error, resultCode);
            }
            // A failed call without a diagnosis payload is reported as NOT_FOUND.
            if (response is null)
            {
                throw new NexoException(BaseDataModel.GetResultMessage(ResultCode.NOT_FOUND), TraceEventType.Error, ResultCode.NOT_FOUND);
            }
            // The bearer-token bank type may omit the inner Response. A success Response is
            // created so that the lines below and the status evaluation do not dereference null.
            if (Config.BankCommType == PtcBankCommType.Dotypay && response.Response is null)
            {
                response.Response = new Response() { Result = Result.Success, ResultCode = 0 };
            }
            response.Response.ResultCode = respDiagnosis.Response?.ResultCode ?? 0;
            if ((response.Response.ResultCode ?? 9999) > 0)
            {
                response.Response.AdditionalResponse = response.Response.GetAdditionalResponseLocalizedMessage();
            }
            return response;
        }

        /// <summary>
        /// Asks the terminal for the state of an earlier request, identified by its SaleID,
        /// ServiceID and category. headerSaleID gives the status request its own header SaleID and
        /// defaults to the transaction's SaleID. A missing payload becomes a NexoException with
        /// NOT_FOUND.
        /// </summary>
        private TransactionStatusResponse LowGetTransactionStatus(string transactionSaleID, string transactionServiceID, string headerSaleID = null, MessageCategory messageCategory = MessageCategory.Payment)
        {
            var reqNexo = new DataModelRequest();
            // The header category is always TransactionStatus. The category passed in only fills
            // the MessageReference, for example Payment or Reversal for the same task ID "abc"
            // queried as "abc-state".
            reqNexo.SaleToPOIRequest.MessageHeader = LowGetNewMessageHeader(headerSaleID ?? transactionSaleID, MessageCategory.TransactionStatus);
            reqNexo.SaleToPOIRequest.TransactionStatusRequest = new TransactionStatusRequest();
            reqNexo.SaleToPOIRequest.TransactionStatusRequest.MessageReference.MessageCategory = messageCategory;
            reqNexo.SaleToPOIRequest.TransactionStatusRequest.MessageReference.SaleID = transactionSaleID;
            reqNexo.SaleToPOIRequest.TransactionStatusRequest.MessageReference.ServiceID = transactionServiceID;

            var respStatus = this.Comm.GetTransactionStatus(reqNexo);
            TransactionStatusResponse response = respStatus.Response.SaleToPOIResponse?.TransactionStatusResponse;

            if (respStatus.Response.GetResultCode() != ResultCode.OK && response is null)
            {
                throw new NexoException(respStatus.Response.GetResultMessage(), TraceEventType.Error, respStatus.Response.GetResultCode());
            }
            if (response is null)
            {
                throw new NexoException(BaseDataModel.GetResultMessage(ResultCode.NOT_FOUND), TraceEventType.Error, ResultCode.NOT_FOUND);
            }
            response.Response.ResultCode = respStatus.Response.ResultCode;
            if ((response.Response.ResultCode ?? 9999) > 0)
            {
                response.Response.AdditionalResponse = response.Response.GetAdditionalResponseLocalizedMessage();
            }
            return response;
        }

        /// <summary>
        /// Only Debit maps to a Normal payment. Every other mode sent through LowDoPayment, such as
        /// Refund, becomes a Refund.
        /// </summary>
        private PaymentType GetPaymentType(PayMode payMode)
        {
            if (payMode == PayMode.Debit) return PaymentType.Normal;
            return PaymentType.Refund;
        }

        /// <summary>
        /// Picks the converter by output format: structured print data or plain text lines. Any
        /// other format, or an empty receipt, gives null, and callers skip null bills.
        /// </summary>
        private Bill LowFillPayDataTextFromReceipt(PaymentReceipt receipt, string receiptName = null, PayData payData = null)
        {
            Bill bill = null;
            if (receipt.OutputContent.OutputFormat == OutputFormat.Dotypay)
            {
                bill = LowFillBillFromDotypayData(receipt.OutputContent.DotypayData, receiptName);
            }
            if (receipt.OutputContent.OutputFormat == OutputFormat.Text)
            {
                bill = LowFillBillFromP3PayData(receipt.OutputContent.OutputText, receiptName);
            }
            if (bill is null) return bill;

            // Only the first receipt converted for a payData fills its text, as unformatted lines
            // of NormalLineLength joined with "\n". Later receipts, for example the customer copy
            // after the cashier copy, leave it unchanged.
            if (payData is not null)
                if (string.IsNullOrEmpty(payData.text))
                {
                    payData.text = ToolsLocal.Join(bill.ToStringList(new Bill.DefaultBillFormatSettings(null) { DisableFormating = true, NormalLineLength = Config.NormalLineLength }).Select(e => e.Text).ToList(), false, "\n");
                    if (IsDebug)
                        OnLogDevice(string.Format(PayResources.PayTermPaymentPrint, payData.text), TraceEventType.Information);
                }
            return bill;
        }

        /// <summary>
        /// Builds a non-fiscal text-only bill from plain text lines. Entries with empty text are
        /// skipped. All items share one default FontAttribute instance.
        /// </summary>
        private Bill LowFillBillFromP3PayData(List<OutputText> receipt, string receiptName = null)
        {
            if (receipt is null || receipt.Count == 0)
                return null;
            Bill bill = new Bill();
            bill.IsCopy = false;
            bill.AutoOpenDrawer = false;
            bill.BillCutMode = BillCutMode.CutAndRolled;
            bill.TotalInfo = new TotalDesc(false, null, "", "", new FontAttribute(), null, null);
            bill.Guid = Guid.NewGuid().ToString();
            bill.NonFiscal = true;
            bill.DocumentName = receiptName;
            FontAttribute fa = new FontAttribute(0);

            foreach (var txt in receipt)
            {
                if (!string.IsNullOrEmpty(txt.Text))
                {
                    BillItem bi = new BillItem();
                    bi.ItemType = ItemType.TextItem;
                    // With centering on, an entry holding "A\nB" becomes two centered items, while
                    // a single-line entry becomes one centered item. If splitting yields no lines,
                    // nothing is added.
                    if (Config.PrintAlignCenter)
                    {
                        var lines = txt.Text.SplitToString("\n");
                        if (lines.Count == 1)
                        {
                            bi.NameCenter = true;
                            bi.Name = txt.Text;
                            bi.FontAtt = fa;
                        }
                        else
                        if (lines.Count > 1)
                        {
                            foreach (var line in lines)
                            {
                                bill.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = line, FontAtt = fa });
                            }
                            bi = null;
                        }
                        else bi = null;

                    }
                    else
                    {
                        bi.Name = txt.Text;
                        bi.FontAtt = fa;
                    }
                    if (bi is not null)
                        bill.BillItems.Add(bi);


                }
            }
            return bill;
        }

        /// <summary>
        /// Builds a non-fiscal bill from structured print entries. Images are dropped, divisions
        /// become separators, two-column entries fill Name and NameRight, and text is
        /// right-aligned, centered or left-aligned according to its format.
        /// </summary>
        private Bill LowFillBillFromDotypayData(List<DotypayPrintData> receipt, string receiptName = null)
        {
            if (receipt is null || receipt.Count == 0)
                return null;
            Bill bill = new Bill();
            bill.IsCopy = false;
            bill.AutoOpenDrawer = false;
            bill.BillCutMode = BillCutMode.CutAndRolled;
            bill.TotalInfo = new TotalDesc(false, null, "", "", new FontAttribute(), null, null);
            bill.Guid = Guid.NewGuid().ToString();
            bill.NonFiscal = true;
            bill.DocumentName = receiptName;
            foreach (var txt in receipt)
            {
                BillItem bi = new BillItem();
                bi.ItemType = ItemType.TextItem;
                switch (txt.type)
                {
                    case PrintType.image:
                        bi = null;
                        break;
                    case PrintType.division:
                        bi.ItemType = ItemType.SeparatorItem;
                        break;
                    // Both columns use the left column's format for the font.
                    case PrintType.twocolumns:
                        bi.NameRight = txt.right.text;
                        bi.Name = txt.left.text;
                        bi.FontAtt = FormatToFontAttribute(txt.left?.format);
                        break;
                    case PrintType.text:
                        // End alignment places the text in NameRight with Name left empty, which
                        // right-aligns it on the bill.
                        if (txt.format.align == PrintAlign.end)
                        {
                            bi.NameRight = txt.text;
                            bi.FontAtt = FormatToFontAttribute(txt?.format);
                        }
                        else
                        if (txt.format.align == PrintAlign.center)
                        {
                            // Multi-line centered text is split into one centered item per line,
                            // all with the same font attributes.
                            var lines = txt.text.SplitToString("\n");
                            if (lines.Count == 1)
                            {
                                bi.NameCenter = true;
                                bi.Name = txt.text;
                                bi.FontAtt = FormatToFontAttribute(txt?.format);
                            }
                            else
                            if (lines.Count > 1)
                            {
                                foreach (var line in lines)
                                {
                                    bill.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = line, FontAtt = FormatToFontAttribute(txt?.format) });
                                }
                                bi = null;
                            }
                            else bi = null;
                        }
                        else
                        {
                            bi.Name = txt.text;
                            bi.FontAtt = FormatToFontAttribute(txt?.format);
                        }
                        break;
                }
                if (bi is not null)
                    bill.BillItems.Add(bi);
            }
            return bill;
        }


        /// <summary>
        /// Maps a point size to printer font flags: sizes up to 18 stay normal, 19–25 become double
        /// height, and 26 or more become double height and width. For example, 24 gives double
        /// height and 30 gives both. A null format gives a plain font.
        /// </summary>
        private FontAttribute FormatToFontAttribute(PrintFormat format)
        {
            FontAttribute fontAttribute = new FontAttribute(0);
            if (format is null)
                return fontAttribute;
            if (format.size > 18 && format.size < 26)
            {
                fontAttribute.DoubleHeight = true;
            }
            else if (format.size >= 26)
            {
                fontAttribute.DoubleHeight = true;
                fontAttribute.DoubleWidth = true;
            }
            fontAttribute.Bold = format.bold;
            return fontAttribute;
        }

        /// <summary>
        /// Makes TestDevice run the service startup wait only once per instance.
        /// </summary>
        private bool firstInit = true;
        /// <summary>
        /// Starts true, so the first TestDevice call is a full test. It is cleared only after a
        /// successful test.
        /// </summary>
        private bool fullTest = true;
        private DateTime lastFullTest = DateTime.Now;
        /// <summary>
        /// Cleared by PayLinkTest and not otherwise used in this class.
        /// </summary>
        private PayTermEcrComm.ListData printMessages = new PayTermEcrComm.ListData();
        /// <summary>
        /// Queues filled by payment, state and report processing. PrintMessageToDevice removes each
        /// bill only after it was sent, so bills that could not be printed stay queued for the next
        /// print call.
        /// </summary>
        private List<Bill> printBillCustomer = new List<Bill>();
        private List<Bill> printBillMerchant = new List<Bill>();

        #region Device test
        public void InitDriver()
        {
        }

        /// <summary>
        /// Built once with the DLL version and the bank and communication type names, then returned
        /// from the cache.
        /// </summary>
        public InfoDevice GetDeviceInfo()
        {
            infoDevice = infoDevice ?? new InfoDevice(VersionDll.GetMyDllVersion(), string.Empty, $"{Config.BankCommType}", Config.CommunicationType.ToString());
            return infoDevice;
        }

        /// <summary>
        /// Checks the terminal and returns true, or throws a warning MessageException with the
        /// status text. A full test also runs host diagnosis and, for the bearer-token bank type,
        /// the terminal list check. On the first call, when ServiceStartWait is set, it can wait
        /// for a local payment service to start.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            Connect();
            try
            {
                // A full test runs when requested with situation 1 or after CheckLine hours since
                // the last one. For example, with CheckLine 4 and a last full test at 08:00, a
                // call at 12:01 is full. With CheckLine 0, almost every call is full.
                if (situation == 1 || lastFullTest.AddHours(Config.CheckLine) < DateTime.Now) fullTest = true;
                OnLogDevice(string.Format("Kontrola zariadenia {0}", fullTest ? "Úplná" : "Základná"), TraceEventType.Information);
                if (fullTest)
                {
                    // A terminal list that is reachable but fails validation throws inside
                    // CheckTerminalConfig. The return false here only happens if that check
                    // returns false.
                    if (Config.BankCommType == PtcBankCommType.Dotypay && !CheckTerminalConfig()) return false;
                }

                Response status = null;
                // Polls every 5 seconds for up to ServiceStartWait minutes. It stops on the first
                // answer other than the P3Pay not-running case, at the deadline, or when Dispose
                // cancels the token.
                if (firstInit && Config.ServiceStartWait > 0)
                {
                    var waitUntil = DateTime.Now.AddMinutes(Config.ServiceStartWait);
                    _cts = new CancellationTokenSource();
                    var token = _cts.Token;
                    int attempt = 0;
                    do
                    {
                        attempt++;
                        status = LowGetDeviceStatus(fullTest);
                        // Only P3Pay with an Unknow condition counts as a service not yet running.
                        // Any other answer ends the wait and is judged below.
                        if (Config.BankCommType == PtcBankCommType.P3Pay && !status.IsSuccess && status.ErrorConditionFull == ErrorCondition.Unknow)
                        {
                            OnLogDevice(string.Format(PayResources.PayTermNoServiceAvailable, (int)status.ErrorConditionFull, status.ErrorConditionFull, attempt), TraceEventType.Warning);
                            // The request to start the local service is raised only on the first
                            // failed attempt, so later retries wait without requesting it again.
                            if (attempt == 1 && this.Comm.isLocalService && Config.BankCommType == PtcBankCommType.P3Pay)
                            {
                                GlobalGalviren.GalvirenEvents.OnStartServiceForDevice(this, new GalvirenGlobalEvents.StartServiceForDeviceArgs()
                                {
                                    DeviceType = DeviceType.PayP3Pay,
                                    ServiceName = "com.talsaren.sunmip2smartpad.sia.ipos"
                                });
                            }
                            Thread.Sleep(5000);
                        }
                        else
                        {
                            OnLogDevice(string.Format(PayResources.PayTermDeviceStatus, status.ToString()), TraceEventType.Information);
                            break;
                        }
                        if (!(waitUntil > DateTime.Now) || token.IsCancellationRequested) break;
                    } while (!_cts.IsCancellationRequested);
                    // Reached only when the loop ends. Later calls take the plain status path even
                    // if the service never came up.
                    firstInit = false;
                }
                else status = LowGetDeviceStatus(fullTest);

                // Partial results, such as a card reader warning, count as success. Only a Failure
                // ends the test with a warning exception.
                if (status == null || !status.IsSuccess)
                {
                    throw new MessageException(status?.ToString(), TraceEventType.Warning);
                }
                OnLogDevice(string.Format(PayResources.PayTermDeviceStatus, status.ToString()), TraceEventType.Information);
                // lastFullTest moves only after a successful full test. After a failure, fullTest
                // stays true and the next call repeats the full test.
                if (fullTest) lastFullTest = DateTime.Now;
                fullTest = false;
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Validates the terminal list from the cloud service. It fails on an HTTP error or an
        /// empty list. It fills an empty TerminalID with the first terminal that has a POIID,
        /// requires the configured ID to be in the list, and adopts that terminal's currency into
        /// Config.
        /// </summary>
        private bool CheckTerminalConfig()
        {
            var terminals = this.Comm.GetTerminalList();
            if (!terminals.IsSuccessStatusCode)
            {
                throw new MessageException(string.Format(PayResources.PayTermDeviceNotReponse, terminals.EventType, terminals.Message), TraceEventType.Warning);
            }
            if (terminals.Response is not null && terminals.Response.POITerminalList.Count == 0)
            {
                throw new MessageException(PayResources.PayTermConfigErrorNoConfiguration, TraceEventType.Error);
            }
            if (Config.TerminalID.IsNullOrEmpty())
            {
                Config.TerminalID = terminals.Response.POITerminalList.Where(t => !t.POIID.IsNullOrEmpty()).FirstOrDefault().POIID;
            }
            if (!string.IsNullOrEmpty(Config.TerminalID))
            {
                var terminal = terminals.Response.POITerminalList.Where(t => t.POIID.Equals(Config.TerminalID)).FirstOrDefault();
                if (terminal is null)
                {
                    throw new MessageException(string.Format(PayResources.PayTermConfigErrorTerminalID, Config.TerminalID), TraceEventType.Error);
                }
                OnLogDevice(string.Format(PayResources.PayTermDotypayPrefix, terminal.ToString()), TraceEventType.Information);
                // Config.CurrencyCode is changed in place, so later payments without a currency
                // use the terminal's currency.
                if (!terminal.Currency.Equals(Config.CurrencyCode)) Config.CurrencyCode = terminal.Currency;
            }
            return true;
        }

        /// <summary>
        /// Every read returns a new timestamp with one-second resolution, such as "yyMMddHHmmss",
        /// and stores it in lastServiceID. Headers built in the same second get the same ServiceID.
        /// </summary>
        private string ServiceID
        {
            get
            {
                lastServiceID = DateTime.Now.ToString("yyMMddHHmmss");
                return lastServiceID;
            }
            set { lastServiceID = value; }
        }
        #endregion

        #region TestLink
        /// <summary>
        /// Runs a status check with host diagnosis. It returns true for Success or Partial and
        /// throws a warning MessageException otherwise. Merchant bills still queued from earlier
        /// calls are printed afterwards.
        /// </summary>
        public bool PayLinkTest()
        {
            printMessages.Clear();
            Connect();
            try
            {
                var response = LowGetDeviceStatus(true);
                if (!response.IsSuccess)
                {
                    throw new MessageException(response.ToString(), TraceEventType.Warning);
                }
                return true;
            }
            finally
            {
                Disconnect();
                PrintMessagesMerchant();
            }
        }
        #endregion

        #region Report
        /// <summary>
        /// Runs a reconciliation with the link open only for this call and returns its report.
        /// Exceptions from LowDoReportSumary propagate. Queued merchant bills, including the report
        /// bill, are printed in finally even when the call fails.
        /// </summary>
        public DayReportInfo PayDayReport(bool onlySubtotal)
        {

            DayReportInfo report = null;
            Connect();
            try
            {
                String headerSaleID = null;
                // The header has a new GUID as SaleID. With serviceID null, the timestamp
                // ServiceID is used.
                var header = LowGetNewMessageHeader(Guid.NewGuid().ToString(), MessageCategory.Reconciliation, headerSaleID);
                headerSaleID = header.ServiceID;

                report = LowDoReportSumary(header, onlySubtotal);

            }
            finally
            {
                Disconnect();
                // ReportPrinted reflects whether any merchant bill was actually sent.
                var printed = PrintMessagesMerchant();
                if (report is not null)
                {
                    report.PrintDateTime = DateTime.Now;
                    report.ReportPrinted = printed;
                }
            }
            return report;
        }




        /// <summary>
        /// Returns false and leaves the queue unchanged when merchant printing is off or no device
        /// codes are configured.
        /// </summary>
        private bool PrintMessagesMerchant()
        {
            if (printBillMerchant.Count == 0) return false;
            if (!Config.PrintMerchant) return false;
            return (Config.PrintMerchant && !string.IsNullOrEmpty(Config.PrintMerchantCodes) && PrintMessageToDevice(printBillMerchant, Config.PrintMerchantCodes));
        }


        /// <summary>
        /// Customer bills are sent when PrintCustomer is Device or doPrint is set, and device codes
        /// exist. Otherwise they stay queued and are sent together with the next customer print
        /// that goes ahead.
        /// </summary>
        private bool PrintMessagesCustomer(bool doPrint = false)
        {
            if (printBillCustomer.Count == 0) return false;
            if (Config.PrintCustomer == PtcPrintCustomer.None) return false;
            return ((Config.PrintCustomer == PtcPrintCustomer.Device | doPrint) && !string.IsNullOrEmpty(Config.PrintCustomerCodes) && PrintMessageToDevice(printBillCustomer, Config.PrintCustomerCodes));
        }


        /// <summary>
        /// Sends bills in queue order to the devices named by deviceCodes. It returns true when at
        /// least one bill was sent, even if a later one failed.
        /// </summary>
        private bool PrintMessageToDevice(List<Bill> bills, string deviceCodes)
        {
            bool print = false;
            string txt = "";
            try
            {
                while (bills.Count > 0)
                {
                    var bill = bills[0];
                    txt = bill.DocumentName ?? bill.Guid;
                    // lastPrintBill is set before sending, so a bill that failed to print can
                    // still be reprinted with PayPrintCopyLast.
                    lastPrintBill = bill;
                    GlobalGalviren.DoOnExternalDevice(new Action<ICash>(c => { c.SendBill(bill); }), deviceCodes);
                    print = true;
                    bills.Remove(bill);
                }
            }
            catch (Exception ex)
            {
                // A failed send stops the loop and leaves that bill and all later ones in the
                // queue. The error goes to the global handler with the document name, or GUID, and
                // the device codes.
                GlobalGalviren.HandleException(ex, true, string.Format(PayResources.PayTermPrintError, txt, deviceCodes));
            }
            return print;
        }


        #region Commands


        /// <summary>
        /// Sends a reconciliation: a subtotal (X report) or a closing acquirer synchronisation (Z
        /// report). Any non-OK result code, missing payload or unsuccessful inner response throws a
        /// NexoException. Otherwise the report is filled from the answer.
        /// </summary>
        private DayReportInfo LowDoReportSumary(MessageHeader headerReqeuest, bool subTotal = false)
        {
            DayReportInfo report = new DayReportInfo()
            {
                ReportPrinted = false,
                ReportInfoType = TraceEventType.Information,
                RerortInfoText = "",
                ReportNo = 0,
            };
            ReconciliationResponse retVal = null;
            try
            {
                var reqNexo = new DataModelRequest();
                reqNexo.SaleToPOIRequest.MessageHeader = headerReqeuest;
                reqNexo.SaleToPOIRequest.ReconciliationRequest = new ReconciliationRequest();
                reqNexo.SaleToPOIRequest.ReconciliationRequest.ReconciliationType = subTotal ? ReconciliationType.SaleReconciliation : ReconciliationType.AcquirerSynchronisation;
                // The terminal returns receipt data for the ECR exactly when merchant printing is
                // on. That data becomes the report bill in FillReportFromPacket.
                reqNexo.SaleToPOIRequest.ReconciliationRequest.ProprietaryTags.ECRPrint = Config.PrintMerchant;
                reqNexo.SaleToPOIRequest.ReconciliationRequest.ProprietaryTags.Note = subTotal ? PayResources.PayTermReportXTitle : PayResources.PayTermReportZTitle;

                var respReport = this.Comm.DoReconciliation(reqNexo);
                // Unlike payment requests, any non-OK outer result code fails the report, even
                // when a payload is present.
                if (respReport.Response.GetResultCode() != ResultCode.OK)
                {
                    throw new NexoException(respReport.Response.GetResultMessage(), TraceEventType.Error, respReport.Response.GetResultCode());
                }

                retVal = respReport.Response.SaleToPOIResponse?.ReconciliationResponse;
                if (retVal is null)
                {
                    throw new NexoException(BaseDataModel.GetResultMessage(ResultCode.UNKNOWN_REQUEST), TraceEventType.Error, ResultCode.UNKNOWN_REQUEST);

                }
                if (!retVal.Response.IsSuccess)
                {
                    throw new NexoException(retVal.Response.AdditionalResponse, TraceEventType.Error, ResultCode.UNDEFINED);
                }
            }
            catch (NexoException ex)
            {
                report.ReportInfoType = TraceEventType.Error;
                report.RerortInfoText = ex.Message ?? PayResources.PayTermUnknowComunicationError;
                throw;
            }
            catch (Exception ex)
            {
                if (IsDebug)
                    OnLogDevice($"{PayResources.PayTermReportNoResponse} {ex.ToString()}", TraceEventType.Warning);
                throw;
            }
            if (retVal != null)
            {
                FillReportFromPacket(report, retVal, Config.PrintMerchant);
            }
            return report;
        }

        /// <summary>
        /// Fills report fields from a successful reconciliation and, when readPrintData is set,
        /// queues the returned print data as a merchant bill titled X or Z. The same bill's text
        /// becomes RerortInfoText.
        /// </summary>
        private void FillReportFromPacket(DayReportInfo report, ReconciliationResponse retVal, bool readPrintData)
        {
            Bill bill = null;
            if (readPrintData)
            {
                bill = LowFillBillFromDotypayData(retVal?.ProprietaryTags?.ReceiptData, retVal.ReconciliationType == ReconciliationType.SaleReconciliation ? PayResources.PayTermReportXTitle : PayResources.PayTermReportZTitle);
                if (bill is not null)
                    printBillMerchant.Add(bill);
            }
            // ClosedDay uses the terminal's receipt date, or the current time when none was sent.
            report.ClosedDay = retVal?.ProprietaryTags?.ReceiptDate ?? DateTime.Now;
            if (!retVal.Response.IsSuccess)
            {
                report.ReportInfoType = TraceEventType.Error;
                report.RerortInfoText = retVal.Response.AdditionalResponse;
                return;
            }
            else
            {
                report.RerortInfoText = "";
                if (bill is not null)
                    report.RerortInfoText = ToolsLocal.Join(bill.ToStringList(new Bill.DefaultBillFormatSettings(null) { DisableFormating = true, NormalLineLength = Config.NormalLineLength }).Select(e => e.Text).ToList(), false, "\n");

            }
            // Without totals, the report keeps Items null.
            if (retVal?.TransactionTotals is null) return;
            if (retVal.TransactionTotals.Count > 0)
            {
                int DayReportItemID = 0;
                foreach (var td in retVal.TransactionTotals)
                {
                    string moneyType = td.PaymentCurrency;
                    foreach (var trT in td.PaymentTotals)
                    {
                        // Record IDs count every payment total across all currencies, including
                        // skipped ones. For example, totals of 100×3, 0×0 and 50×1 produce records
                        // "1" and "3".
                        DayReportItemID = DayReportItemID + 1;
                        string RecordID = DayReportItemID.ToString();
                        decimal Amount = trT.TransactionAmount;
                        int Count = trT.TransactionCount;

                        // Totals with zero amount and zero count are left out. Items is created on
                        // the first row kept.
                        if (Amount != 0 || Count > 0)
                        {
                            if (report.Items is null)
                                report.Items = new List<DayReportItem>();
                            // Name holds the currency of the group. InCome is true only for debit
                            // totals, so refunds and other types count as outgoing.
                            report.Items.Add(new DayReportItem()
                            {
                                RecordID = RecordID,
                                Name = moneyType,
                                Count = Count,
                                Amount = Amount,
                                InCome = trT.TransactionType == TransactionType.Debit
                            });
                        }
                    }
                }
            }
        }
        #endregion Commands
        #endregion Report
    }
}
