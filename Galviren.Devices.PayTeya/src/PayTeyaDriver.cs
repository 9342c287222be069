/*
 * Runs card payments, cancellations and status queries on a cloud payment terminal through the
 * service client in Comm, and turns the service's answers into PayData results and printable
 * receipts. PayExecute checks the setup with LowGetDeviceStatus, submits the request with
 * LowDoPayment or LowDoCancel, polls LowGetTransactionStatus until a final status or the deadline,
 * and then LowFillPayDataFromResponse copies amounts, card data and error codes into PayData and
 * queues receipts built by LowGetPrintPaper. The queued receipts are printed in PayExecute's
 * finally block, so they go out even after an error. Two id maps link the caller's task id and the
 * gateway payment id to the service's payment request id, so later State queries and CancelJob can
 * find the same transaction. Device registration and store and terminal lookups are thin wrappers
 * over Comm, with async versions that run the same calls on the thread pool.
 */
using PtcPrintCustomer = Galviren.Devices.PayTerm.PtcPrintCustomer;
using Galviren.Devices.PayTeya.Models;
using Galviren.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Tools;

namespace Galviren.Devices.PayTeya
{
    /// <summary>
    /// Ovladač platobného terminálu TeyaCloud.
    /// </summary>
    [ComVisible(false)]
    public class PayTeyaDriver : IOutputDriver, IDisposable, ITerminal, ITerminalPrintCopyLast, ICancelJob, IOutputDriverLog
    {
        //Cache
        private List<Bill> printBillCustomer = new List<Bill>();
        /// <summary>
        /// Receipts waiting to be printed. LowFillPayDataFromResponse adds to both lists, and
        /// PrintMessageToDevice removes each bill once it has been sent, so a bill that failed to
        /// print stays queued for the next print call.
        /// </summary>
        private List<Bill> printBillMerchant = new List<Bill>();
        /// <summary>
        /// Maps the caller's original task id to the service's payment request id. PayExecute adds
        /// entries, and the State query and CancelJob read them; it is constructed with 15.
        /// </summary>
        private SlidingBuffer<string> actualTransactions = new SlidingBuffer<string>(15);
        /// <summary>
        /// Maps a gateway payment id to its payment request id. It is filled after each non-cancel
        /// result, so that a cancel answer, which carries only the gateway id, can fetch the
        /// original payment's metadata.
        /// </summary>
        private SlidingBuffer<string> actualRequestIDs = new SlidingBuffer<string>(15);

        private bool? isDebug;

        //Test HW
        private bool fullTest = true;
        /// <summary>
        /// Set at construction; together with fullTest starting true, it makes the first TestDevice
        /// call run a full check. After that, a full check repeats once CheckLine hours have passed
        /// since the last successful one.
        /// </summary>
        private DateTime lastFullTest = DateTime.Now;
        /// <summary>
        /// Last bill handed to a printer by PrintMessageToDevice, customer or merchant;
        /// PayPrintCopyLast re-queues it for a copy.
        /// </summary>
        private Bill lastPrintBill;
        /// <summary>
        /// MinValue makes the first LowGetDeviceStatus call fetch the terminal and store lists. It
        /// is reset to MinValue whenever that check ends with an error code, so the next call
        /// retries.
        /// </summary>
        private DateTime lastTerminalListCheck = DateTime.MinValue;

        //Common
        private string activeTransactionId;
        /// <summary>
        /// Set by the constructor or the Config setter; Comm captures this object when it is first
        /// created.
        /// </summary>
        private ConfigPayTeya config;
        private InfoDevice infoDevice;
        /// <summary>
        /// Created lazily by the Comm property and disposed in Dispose.
        /// </summary>
        private PayTeyaComm comm;
        #region Constructors

        /// <summary>
        /// A null argument gets a default ConfigPayTeya. An argument of any other IConfigDevice
        /// type leaves config unset, so Config stays null until the setter is used.
        /// </summary>
        public PayTeyaDriver(IConfigDevice config)
        {
            if (config == null)
                config = new ConfigPayTeya();

            if (config is ConfigPayTeya)
                this.config = config as ConfigPayTeya;
        }

        #endregion Constructors

        #region Properties, Events

        /// <summary>
        /// Day reports are not available through this driver; every call throws a MessageException
        /// with the not-supported text.
        /// </summary>
        public DayReportInfo PayDayReport(bool onlySubTotal)
        {
            throw new MessageException(Properties.PayTeyaResources.PayTeyaNotSupportedCommand);
        }

        /// <summary>
        /// Read on each use, so switching debug mode in Config affects the next log call.
        /// </summary>
        private bool IsDebug => Config.IsDebugMode;

        /// <summary>
        /// Replacing Config after Comm has been created does not rebuild Comm, which keeps the
        /// object it was created with.
        /// </summary>
        public ConfigPayTeya Config
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
            }
        }

    #endregion Properties, Events

    #region Driver - Interface

    /// <summary>
    /// Entry point for Sale, Cancel and State requests; it returns the same PayData it received,
    /// with odpoved, ErrorNo, ErrorType and ErrorMessage set. A MessageException thrown in the body
    /// ends in the outer catch as DeclineLocal, with ErrorNo defaulting to 500. A failure of the
    /// submit call itself returns Decline with 450. The finally block clears the active id and
    /// prints queued receipts on every path. LogStat and the completion log run only when the body
    /// finishes without returning early or throwing.
    /// </summary>
    public PayData PayExecute(PayData payData)
        {
            bool exceptionRetry = false;
            try
            {
                // Reservations and refunds are rejected before any network call; the outer catch
                // turns the exception into DeclineLocal with ErrorNo 500 unless one was already
                // set.
                if (payData.PayMode == PayMode.Reserve)
                    throw new MessageException(Properties.PayTeyaResources.PayTeyaReservationNotSupported, TraceEventType.Error);

                if (payData.PayMode == PayMode.Refund)
                    throw new MessageException(Properties.PayTeyaResources.PayTeyaReservationNotRefund, TraceEventType.Error);

                // Connect and Disconnect have empty bodies; the service client is created on first
                // use of Comm.
                Connect();
                //Check status terminal
                var response = LowGetDeviceStatus();
                // The setup check returns an error object rather than throwing. ErrorNo 700 is set
                // before the throw, so the outer catch keeps it instead of using 500.
                if (response.IsError)
                {
                    payData.ErrorNo = 700; // chyba komunikácie
                    throw new MessageException(response.ToString(), TraceEventType.Warning);
                }

                // A cancel needs the uid that an approved payment received from GatewayPaymentId;
                // a State query needs the task id of an earlier request.
                if ((payData.uid.IsNullOrEmpty() && payData.PayMode == PayMode.Cancel))
                    throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionNoTranId, TraceEventType.Error);

                if (payData.taskid.IsNullOrEmpty() && payData.PayMode == PayMode.State)
                    throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionNoTranId, TraceEventType.Error);

                // State queries return here without polling. The finally block still runs, but
                // LogStat and the completion log are skipped.
                if (payData.PayMode == PayMode.State)
                    return LowGetTransactionStatusFromService(payData);

                // Without a caller task id, a timestamp string is used. The value is kept in
                // orgTaskId because payData.taskid is overwritten with the service id after
                // submission.
                if (payData.taskid.IsNullOrEmpty())
                    payData.taskid = DateTime.Now.ToString("yyMMddhhmmss");

                var orgTaskId = payData.taskid;
                // Progress reports 10 as submission starts, 50 once the service returns a request
                // id, 90 before the result is copied, and 0 when done.
                this.ShowProgressMethod(10);
                try
                {
                    // Deadline for polling; the loop below extends it while the terminal reports
                    // New, InProgress or Cancelling. Example: MaxWaitTransact 60 gives a deadline
                    // one minute from now.
                    DateTime waiting = DateTime.Now.AddSeconds(Config.MaxWaitTransact);
                    // Defaults used when no usable status arrives; endReason goes into the
                    // cancelled message if polling ends without a result.
                    TeyaBase.StatusReason endReason = TeyaBase.StatusReason.Unknown;
                    TeyaBase.Status endStatus = TeyaBase.Status.Failed;

                    TeyaPaymentResponse result = null;
                    try
                    {
                        // A cancel answer is used directly as the result. Every other mode creates
                        // a payment request whose creation answer is only used for its id, then
                        // polled below.
                        if (payData.PayMode == PayMode.Cancel)
                            result = LowDoCancel(payData);
                        else
                            result = LowDoPayment(payData);
                    }
                    catch (Exception e)
                    {
                        // A failed submission returns at once with Decline and ErrorNo 450. The
                        // outer finally still runs, so any queued receipts are printed.
                        payData.odpoved = PayResult.Decline;
                        if (payData.ErrorType == TraceEventType.Information)
                            payData.ErrorType = TraceEventType.Error;

                        payData.ErrorNo = 450;
                        payData.ErrorMessage = e.Message ?? Properties.PayTeyaResources.PayTeyaComminicationError;

                        if (IsDebug)
                            OnLogDevice(payData.ErrorMessage, TraceEventType.Verbose);

                        return payData;
                    }

                    string paymentRequestId = string.Empty;
                    if (result != null)
                    {
                        ShowProgressMethod(50);
                        // For a cancel, the request id is the cancel answer's Id; for a payment,
                        // it is PaymentRequestId.
                        paymentRequestId = (payData.PayMode == PayMode.Cancel) ? (result as TeyaPaymentCancelResponse).Id : result.PaymentRequestId;
                        if (string.IsNullOrEmpty(paymentRequestId))
                        {
                            //Ak neznam transactionId, tak nemam sance skontrolovat, či ma byt spracovanie zrusene.
                            payData.ErrorNo = 450;
                            throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionNoTransactionId);
                        }

                        // activeTransactionId lets CancelJob cancel this request while polling
                        // runs. The map entry lets later State and CancelJob calls translate
                        // orgTaskId. A failure to store either is ignored.
                        try
                        {
                            activeTransactionId = paymentRequestId;
                            actualTransactions.Add(orgTaskId, paymentRequestId);
                        }
                        catch (Exception) { }

                        // From here on, payData.taskid holds the service id, which the caller gets
                        // back for later State queries.
                        payData.taskid = paymentRequestId;
                        // Each counter allows two tolerated repeats. With tryTestWorking at 2, the
                        // first two NotFound answers continue polling and the third sets ErrorNo
                        // 600 and stops. With tryTestNew at 2, the second New status triggers a
                        // cancel attempt.
                        int tryTestWorking = 2;
                        int tryTestNew = 2;
                        //Rušenie pri stave new spôsobuje problémy
                        if (payData.PayMode != PayMode.Cancel)
                        {
                            // The creation response is no outcome: only a final status below
                            // fills result.
                            result = null;
                            // The loop ends by break on a final or error status, or when the
                            // deadline passes; each pass waits 1.5 s before asking.
                            while (waiting > DateTime.Now) //Mám časový limit na spracovanie
                            {
                                Thread.Sleep(1500); //Čakám na dokončenie
                                if (IsDebug)
                                    OnLogDevice($"{Properties.PayTeyaResources.PayTeyaTransactionCheckingState} {payData.ToString()}", TraceEventType.Verbose);

                                TeyaPaymentResponse status = null;
                                try
                                {
                                    // A failed status request, whether thrown as MessageException
                                    // or anything else, is logged in debug mode and polling
                                    // continues without extending the deadline.
                                    status = LowGetTransactionStatus(paymentRequestId); //Skontrolujeme stav platby
                                }
                                catch (MessageException e)
                                {
                                    if (IsDebug)
                                        OnLogDevice(string.Format(Properties.PayTeyaResources.PayTeyaTransactionCheckState, e.ErrorCode, e.Message), TraceEventType.Verbose);
                                    continue;
                                }
                                catch (Exception be)
                                {
                                    if (IsDebug)
                                        OnLogDevice($"{Properties.PayTeyaResources.PayTeyaTransactionErrorCheckState} {be.ToString()}", TraceEventType.Verbose);
                                    continue;
                                }

                                if (status != null)
                                {
                                    if (IsDebug)
                                        OnLogDevice(string.Format(Properties.PayTeyaResources.PayTeyaTransactionState, status.ToString()), TraceEventType.Verbose);
                                    // NotFound right after creation is retried while
                                    // tryTestWorking lasts. Any other error stops polling with
                                    // ErrorNo 450 and leaves result null.
                                    if (status.IsError)
                                    {
                                        if (status.IsNotFound)
                                        {
                                            if (tryTestWorking <= 0)
                                            {
                                                payData.ErrorNo = 600; // neznámy interný stav
                                                break;
                                            }
                                            tryTestWorking--;
                                            continue;
                                        }
                                        else
                                        {
                                            payData.ErrorNo = 450;
                                            payData.ErrorMessage = status.ToString();
                                            break;
                                        }
                                    }

                                    // StatusReason may be absent; GetValueOrDefault then gives the
                                    // enum's default value.
                                    endReason = status.StatusReason.GetValueOrDefault();
                                    endStatus = status.Status;
                                    if (IsDebug)
                                        OnLogDevice($"{Properties.PayTeyaResources.PayTeyaTransactionInfo} {payData.ToString()}", TraceEventType.Verbose);

                                    // New means the terminal has not picked the request up. Trace:
                                    // the first New drops tryTestNew to 1, waits 0.5 s more and
                                    // extends the deadline by 0.5 s. The second New drops it to 0
                                    // and asks the service to cancel. If the cancel is accepted,
                                    // polling stops with ErrorNo 700. If not, tryTestWorking
                                    // becomes 0 and polling goes on, trying the cancel again on
                                    // each further New with one extra second each time.
                                    if (endStatus == TeyaBase.Status.New)
                                    {
                                        tryTestNew--;
                                        if (tryTestNew <= 0)
                                        {
                                            if (IsDebug)
                                                OnLogDevice($"{Properties.PayTeyaResources.PayTeyaTransactionCencelling} {payData.ToString()}", TraceEventType.Verbose);

                                            if (LowDoCancelTrancastion(paymentRequestId))
                                            {
                                                payData.ErrorMessage = Properties.PayTeyaResources.PayTeyaUnknowCommErrorNew;
                                                payData.ErrorNo = 700; // chyba komunikácie
                                                result = null;
                                                break; //Preruš cakanie
                                            }
                                            else
                                                tryTestWorking = 0; //Ak mi je jedno, tak rušim okamžite
                                            waiting = waiting.AddMilliseconds(1000);
                                        }
                                        else
                                        {
                                            Thread.Sleep(500); //Čakám na dokončenie
                                            waiting = waiting.AddMilliseconds(500);
                                        }
                                    }
                                    else if (endStatus == TeyaBase.Status.InProgress || endStatus == TeyaBase.Status.Cancelling)
                                    {
                                        // While the terminal works or cancels, each pass sleeps an
                                        // extra 2 s and pushes the deadline by ReadTimeout
                                        // milliseconds, so a long card interaction does not time
                                        // out. Setting tryTestWorking to 0 makes a later NotFound
                                        // or unknown reason stop at once.
                                        tryTestWorking = 0; //A moze trvat stale dlho, takže skúšam 30 sekúnd pri predovšetkym pri storne
                                        Thread.Sleep(2000); //Cele pokusanie o storno trva 10 sekúnd
                                        waiting = waiting.AddMilliseconds(Config.ReadTimeout);
                                    }
                                    else if (endStatus == 0 || endStatus == TeyaBase.Status.Failed || endStatus == TeyaBase.Status.Successful)//Platba je dokoncena, mozem skoncit, odpoved je v result
                                    {
                                        //Sú to jediné stavy, kde čakanie na dokončenie je ukončené, aj čas upovania.
                                        result = status;
                                        break;
                                    }
                                    else //Nepoznam a prechodny stav
                                    {
                                        if (endReason == TeyaBase.StatusReason.DeclinedOffline || endReason == TeyaBase.StatusReason.DeclinedOnline || endReason == TeyaBase.StatusReason.InsufficientFunds)//Zmamietnutie (karta, neplatna, iny problem?)
                                        {
                                            //Je to koniec, odpoved je v result
                                            result = status;
                                            break;
                                        }
                                        else if (endReason == TeyaBase.StatusReason.CancelledByEpos || endReason == TeyaBase.StatusReason.CancelledByUser)//Uzivatel zrusil akciu
                                        {
                                            tryTestWorking = 0; //A toto som zrusil ja
                                            payData.ErrorNo = 404; //zrusené
                                            result = status;
                                            break;
                                        }
                                        else if (endReason == TeyaBase.StatusReason.Timeout || endReason == TeyaBase.StatusReason.CommTimeout)//Nedostatok času (neodpoveda ani zaradenie do fronty)
                                        {
                                            tryTestWorking = 0; //A toto som zrusil ja
                                            payData.ErrorNo = 700; // chyba komunikácie
                                            result = status;
                                            break;
                                        }
                                        else if (endReason == TeyaBase.StatusReason.Unknown || endReason == TeyaBase.StatusReason.UnknowError)//Neznamy problem
                                        {
                                            // Trace for an unknown reason with tryTestWorking at
                                            // 2: it is polled twice more and the third unknown
                                            // answer stops with result null and ErrorNo 500. After
                                            // any InProgress status the counter is already 0, so
                                            // it stops at once.
                                            payData.ErrorNo = 500; //iný problem na strane terminalu
                                            if (tryTestWorking <= 0)
                                            {
                                                break;
                                            }
                                            tryTestWorking--;
                                        }
                                        else
                                        {
                                            Thread.Sleep(200); //Pocká trocha  a skúsim dalej
                                        }
                                    }
                                }
                            }

                            // Reaching the deadline without a final status throws into the outer
                            // catch, which returns DeclineLocal with ErrorNo 450. A break that
                            // leaves result null before the deadline skips this and goes to the
                            // else branch below.
                            if (waiting <= DateTime.Now && result == null)
                            {
                                payData.ErrorNo = 450;
                                throw new MessageException(Properties.PayTeyaResources.PayTeyaCommunicationError);
                            }
                        }
                    }

                    // result is set only by a cancel answer or by a polled final status, decline
                    // or cancellation.
                    if (result != null)
                    {
                        ShowProgressMethod(90);
                        LowFillPayDataFromResponse(payData, result);
                    }
                    else
                    {
                        // Only a still-Information ErrorType is raised. ErrorNo defaults to 404
                        // unless a polling branch set 700, 600, 500 or 450, and the default
                        // message names the last status reason.
                        if (payData.ErrorType == TraceEventType.Information)
                        {
                            payData.ErrorType = TraceEventType.Error;
                            payData.ErrorNo = payData.ErrorNo ?? 404;
                            if (payData.ErrorMessage.IsNullOrEmpty())
                                payData.ErrorMessage = string.Format(Properties.PayTeyaResources.PayTeyaTransactionCanceled, endReason); //fail
                        }
                    }
                }
                finally
                {
                    ShowProgressMethod(0);
                }
                OnLogDevice($"{Properties.PayTeyaResources.PayTeyaTransactionDone} {payData.ToString()}", TraceEventType.Information);
            }
            catch (MessageException e)
            {
                // An ErrorNo set before the throw, such as 700 or 450, is kept; otherwise 500 is
                // used.
                payData.odpoved = PayResult.DeclineLocal;
                if (payData.ErrorType == TraceEventType.Information)
                    payData.ErrorType = TraceEventType.Error;

                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = string.IsNullOrEmpty(e.Message) ? Properties.PayTeyaResources.PayTeyaUnknowCommError : e.Message;
                return payData;
            }
            finally
            {
                // Runs on every exit, including early returns. Merchant receipts print before
                // customer receipts, so lastPrintBill ends on the customer copy when one was
                // queued.
                activeTransactionId = null;
                this.Disconnect();
                ShowProgressMethod(0);
                PrintMessagesMerchant();
                PrintMessagesCustomer(exceptionRetry);
            }
            // Reached only when the body ran to its end; early returns and caught exceptions skip
            // the statistics.
            GlobalGalviren.LogStat(payData);
            return payData;
        }

        /// <summary>
        /// Asks the service to move a payment request to the Cancelling status. Returns true only
        /// when the HTTP call succeeded and the body reports Success and echoes Cancelling; an
        /// error body or any other combination returns false. Used by the New-status handling in
        /// PayExecute and by CancelJob.
        /// </summary>
        private bool LowDoCancelTrancastion(string paymentRequestId)
        {
            var request = new TeyaUpdatePaymentRequest()
            {
                Status = TeyaBase.Status.Cancelling
            };

            var response = Comm.DoPaymentUpdate(paymentRequestId, request);
            var payData = response.Response;
            if (payData?.IsError == true)
            {
                //Nastala chyba pri storne, zariadenie sa otvori pri kazdom rusení
                return false;
            }

            if (response.IsSuccessStatusCode && payData.Success && payData.Status == TeyaBase.Status.Cancelling)
                return true;

            return false;
        }

        /// <summary>
        /// Copies a final service answer into PayData: result code, time, terminal, amounts, card
        /// details and error fields, and queues customer and merchant receipts. Amounts arrive in
        /// minor units and are divided by 100. A missing answer gives DeclineLocal with ErrorNo
        /// defaulting to 500. Called from PayExecute after polling and from the State query.
        /// </summary>
        private void LowFillPayDataFromResponse(PayData payData, TeyaPaymentResponse paymentData)
        {
            bool isCancelPayment = payData.PayMode == PayMode.Cancel;
            if (paymentData == null)
            {
                payData.odpoved = PayResult.DeclineLocal;
                payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = payData.ErrorNo ?? 500;
                payData.ErrorMessage = Properties.PayTeyaResources.PayTeyaTransactionNoData;
                return;
            }

            //Translate status to odpoved
            payData.odpoved = paymentData.Status == TeyaBase.Status.Successful ? PayResult.Approved : PayResult.Decline;
            // Only Successful counts as Approved, and every other final status is Decline. The
            // time falls back to now when CreatedAt gives nothing.
            payData.dat_vykonane = paymentData.CreatedAt.ToDateTime(DateTime.Now) ?? DateTime.Now;
            payData.terminal = paymentData.TerminalId;
            decimal pCoalescedAmountGiven;
            if (isCancelPayment)
            {
                var cancelData = paymentData as TeyaPaymentCancelResponse;
                if (cancelData != null)
                {
                    // Requested cancel amount in minor units with the sign dropped: suma -12.34
                    // gives 1234, which is compared with the amount the service returned.
                    decimal requestedPayAmmout = Math.Abs(payData.suma * 100);

                    payData.uid = cancelData.Id; //Request ID
                    // A differing amount on a successful cancel is only logged and reported as a
                    // warning. suma is then replaced by the service amount, so the caller sees
                    // what was actually cancelled.
                    if (paymentData.Status == TeyaBase.Status.Successful && requestedPayAmmout != cancelData.Amounts.Amount)
                    {
                        string message = string.Format(Properties.PayTeyaResources.PayTeyaTransactionAmountNotSame, requestedPayAmmout / 100, (decimal)cancelData.Amounts.Amount / 100);
                        OnLogDevice(message, TraceEventType.Warning);
                        //neresime, vraciame ako zrusene
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorMessage = message;
                    }
                    payData.suma = (decimal)cancelData.Amounts.Amount / 100;

                    if (cancelData.Metadata == null) //Vrati also detaily metadata
                    {
                        // A cancel answer may come without card metadata. For about 3 s, every 0.5
                        // s, the original payment is fetched by its gateway id and its metadata is
                        // copied onto this answer, which is the same object as paymentData.
                        DateTime waiting = DateTime.Now.AddSeconds(3);
                        do //Doplnim detaily
                        {
                            var autData = LowGetTransactionStatusFromService(cancelData.GatewayPaymentId);
                            if (autData != null)
                            {
                                paymentData.Metadata = autData.Metadata;
                                break;
                            }
                            Thread.Sleep(500);
                        }
                        while (waiting > DateTime.Now);
                    }
                }
            }
            else
            {
                // uid receives the gateway id, which a later Cancel sends back as
                // GatewayPaymentId.
                payData.uid = paymentData.GatewayPaymentId; //Formating for merchant - Reference number
                payData.referencia = paymentData.SourceReferenceId; //Formating for merchant - Bill
                payData.mena = paymentData.RequestedAmount.Currency;
                // Amount asked for, without tip, in minor units: suma 12.34 with tip 1.00 gives
                // 1134.
                pCoalescedAmountGiven = (payData.suma - payData.tip) * 100;
                // A tip entered on the device replaces the caller's tip and is flagged with
                // tip_zariadenie; otherwise the tip is reset to 0.
                if ((paymentData.RequestedAmount.Tip).GetValueOrDefault() > 0)
                {
                    payData.tip = (paymentData.RequestedAmount.Tip).GetValueOrDefault() / (decimal)100;
                    payData.tip_zariadenie = true;
                }
                else
                    payData.tip = 0;

                if (payData.PayMode != PayMode.State) //Pri overovaní stavu sa spravcova suma nemusi zhodovať
                {
                    // The service amount is treated as including the tip: Amount 1234 with Tip 100
                    // gives 1134, which matches the example above. A mismatch on a successful
                    // payment only adds a warning.
                    var pCoalescedPaidAmount = (decimal)paymentData.RequestedAmount.Amount - (decimal)paymentData.RequestedAmount.Tip.GetValueOrDefault();
                    if (paymentData.Status == TeyaBase.Status.Successful && pCoalescedAmountGiven != pCoalescedPaidAmount)
                    {
                        string message = string.Format(Properties.PayTeyaResources.PayTeyaTransactionAmountNotSame, pCoalescedAmountGiven / 100, pCoalescedPaidAmount / 100);
                        OnLogDevice(message, TraceEventType.Warning);
                        //neresime, vraciame ako zrusene
                        payData.ErrorType = TraceEventType.Warning;
                        payData.ErrorMessage = message;
                    }
                }
                // suma becomes the full service amount including tip, so 1234 minor units gives
                // 12.34.
                payData.suma = (decimal)paymentData.RequestedAmount.Amount / 100; //Vraciame dodatok? -celkova suma
            }

            // Same metadata backfill as for cancels, but looked up by the payment request id,
            // which is passed on as is when the map has no entry for it.
            if (!isCancelPayment && paymentData.Metadata == null) //Vrati also detaily metadata
            {
                DateTime waiting = DateTime.Now.AddSeconds(3); //Zvysit cas cakania a skusat viackrat
                do //Doplnim detaily
                {
                    var autData = LowGetTransactionStatusFromService(paymentData.PaymentRequestId);
                    if (autData != null)
                    {
                        paymentData.Metadata = autData.Metadata;
                        break;
                    }
                    Thread.Sleep(500);
                }
                while (waiting > DateTime.Now);
            }

            if (!isCancelPayment)
            {
                try
                {
                    // Remembers gateway id to request id, so a later cancel of this payment can
                    // fetch its metadata.
                    if (!string.IsNullOrEmpty(paymentData.GatewayPaymentId))
                        actualRequestIDs.Add(paymentData.GatewayPaymentId, paymentData.PaymentRequestId);
                }
                catch (Exception) { }
            }

            var detailsResponse = paymentData.Metadata?.PaymentMethodDetails;
            if (detailsResponse != null)
            {
                // The card fields depend on today's date against the fixed cutoff below. From then
                // on, karta_cislo shows BIN, a space, **** and the last four digits, and
                // karta_znacka takes Apn. Before it, karta_cislo shows only **** with the last
                // four digits, and karta_znacka shows card type plus brand.
                if (detailsResponse.Card != null)
                {
                    //from 1 May 2025
                    if (DateTime.Now >= new DateTime(2025, 5, 1))
                    {
                        payData.karta_cislo = $"{detailsResponse.Card.Bin} **** {detailsResponse.Card.Last4}";
                        payData.karta_znacka = detailsResponse.Apn;
                    }
                    else
                    {
                        payData.karta_cislo = $"****{detailsResponse.Card.Last4}";
                        payData.karta_znacka = $"{detailsResponse.Card.Type} {detailsResponse.Card.Brand}";
                    }
                }
                // The authorisation code is copied whenever payment method details exist, with or
                // without card data.
                payData.autorizacny_kod = detailsResponse.AuthorisationCode;
            }

            // The customer receipt is always built. It also supplies payData.text when the caller
            // gave none, wrapped at NormalLineLength.
            var pr = LowGetPrintPaper(paymentData, true, isCancelPayment);
            if (pr != null)
            {
                if (string.IsNullOrEmpty(payData.text))
                    payData.text = LowBillToText(pr, Config.NormalLineLength);

                // Send mode queues the customer receipt only for declines and for cancels or
                // refunds. Device mode always queues it, and other modes never do.
                if (Config.PrintCustomer == PtcPrintCustomer.Send)
                {
                    if (payData.odpoved != PayResult.Approved || (Config.PrintCustomer == PtcPrintCustomer.Send && (payData.PayMode == PayMode.Cancel || payData.PayMode == PayMode.Refund)))
                        printBillCustomer.Add(pr);
                }
                if (Config.PrintCustomer == PtcPrintCustomer.Device)
                    printBillCustomer.Add(pr);
            }

            //Merchant
            if (Config.PrintMerchant)
            {
                // The merchant receipt is built separately with isCustomer false, so its title and
                // date label differ.
                pr = LowGetPrintPaper(paymentData, false, isCancelPayment);
                if (pr != null)
                    printBillMerchant.Add(pr);
            }

            // A non-approved result gets the numeric PayResult value as ErrorNo, and the answer's
            // text as message when none was set.
            if (payData.odpoved != PayResult.Approved)
            {
                if (payData.ErrorType == TraceEventType.Information)
                    payData.ErrorType = TraceEventType.Error;
                payData.ErrorNo = ((int)payData.odpoved);
                if (payData.ErrorMessage.IsNullOrEmpty())
                    payData.ErrorMessage = paymentData.ToString();
            }
            else if ((payData.podpis_kontrola ?? false) && (payData.ErrorType != TraceEventType.Error)) //Nastala nejaka chyba, ignorujem len vyzvanie platby
            {
                // Approved payments needing a signature check become warnings with ErrorNo 100,
                // unless an earlier step already marked an error.
                payData.ErrorType = TraceEventType.Warning;
                payData.ErrorNo = 100; // platba potvrdena s upozornenim
                if (payData.ErrorMessage.IsNullOrEmpty())
                    payData.ErrorMessage = Properties.PayTeyaResources.PayTeyaTransactionSignInRequired;
            }
        }

        /// <summary>
        /// Formátovanie sprav do textu
        /// </summary>
        /// <param name="printReceipt"></param>
        /// <param name="lineLenght"></param>
        /// <returns></returns>
        private string LowBillToText(Bill printReceipt, int lineLenght)
        {
            // Renders the bill without formatting codes at the given line length and joins the
            // line texts with CRLF.
            var lines = printReceipt.ToStringList(new Bill.DefaultBillFormatSettings() { NormalLineLength = lineLenght, DisableFormating = true });
            return ToolsLocal.Join(lines.Select(e => e.Text).ToList(), false, "\r\n");
        }

        /// <summary>
        /// Builds a non-fiscal receipt from a service answer: an optional store header from Config,
        /// status and reason lines, and the amount in large bold type. Date, terminal, instance,
        /// codes, card and verification lines follow, then a tip breakdown when there is a tip.
        /// Lines whose value is empty are left out. For cancels, the amount comes from the cancel
        /// answer's Amounts and tip stays 0. receiptName overrides the document title.
        /// </summary>
        private Bill LowGetPrintPaper(TeyaPaymentResponse paymentData, bool isCustomer, bool isCancel, string receiptName = null, bool addStoreInfo = true)
        {
            decimal tip = 0;
            decimal amount = 0;
            // Currency used when a cancel answer is not a TeyaPaymentCancelResponse.
            string mena = "EUR";
            if (isCancel)
            {
                var cancelData = paymentData as TeyaPaymentCancelResponse;
                if (cancelData != null)
                {
                    amount = (decimal)cancelData.Amounts.Amount / 100;
                    mena = cancelData.Amounts.Currency;
                }
            }
            else
            {
                amount = (decimal)paymentData.RequestedAmount.Amount / 100;
                tip = (decimal)paymentData.RequestedAmount.Tip.GetValueOrDefault() / 100;
                mena = paymentData.RequestedAmount.Currency;
            }
            Bill pr = new Bill();
            pr.IsCopy = false;
            pr.AutoOpenDrawer = false;
            pr.BillCutMode = BillCutMode.NoAction;
            pr.TotalInfo = new TotalDesc(false, null, "", "", new FontAttribute(), null, null);
            pr.Guid = Guid.NewGuid().ToString();
            pr.NonFiscal = true;
            pr.DocumentName = receiptName ?? (isCustomer ? Properties.PayTeyaResources.PayTeyaPrintTitleCustomer : Properties.PayTeyaResources.PayTeyaPrintTitleMerchant);

            var fFont = new FontAttribute(0);
            var fFontB = new FontAttribute(0) { Bold = true };
            var fFontBBigH = new FontAttribute(0) { Bold = true, DoubleHeight = true, DoubleWidth = true };
            // billHead is an empty text line used as top and bottom spacing; billLine is a
            // separator.
            var billHead = new BillItem() { ItemType = ItemType.TextItem, NameCenter = false, Name = "", FontAtt = fFont };
            var billLine = new BillItem() { ItemType = ItemType.SeparatorItem, Name = "", NameCenter = true, FontAtt = fFont };

            string s = string.Empty;
            if (addStoreInfo)
            {
                s = Config.StoreName;
                if (!string.IsNullOrEmpty(s))
                    pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = s, FontAtt = fFont });
                s = Config.StoreAddress;
                if (!string.IsNullOrEmpty(s))
                    pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = s, FontAtt = fFont });
                s = Config.StoreCity;
                if (!string.IsNullOrEmpty(s))
                    pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = s, FontAtt = fFont });
            }
            pr.BillItems.Add(billHead);

            s = paymentData.GetStatusText();
            if (!string.IsNullOrEmpty(s))
            {
                s = (isCancel ? Properties.PayTeyaResources.PayTeyaPrintCancel : Properties.PayTeyaResources.PayTeyaPrintPayment) + " " + s;
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = s, FontAtt = fFontBBigH });
            }
            if (paymentData.StatusReason != null)
            {
                s = paymentData.GetStatusReasonText();
                if (!string.IsNullOrEmpty(s))
                    pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = s, FontAtt = fFontB });
            }

            // Amount text: 1234.5 formats as 1,234.50 followed by the currency sign, with group
            // and decimal separators taken from the current culture.
            s = amount.ToString("###,###,##0.00") + " " + LowGetMenaChar(mena);
            pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameCenter = true, Name = s, FontAtt = fFontBBigH });
            pr.BillItems.Add(billLine);

            // The receipt time is the service's CreatedAt, or now when that gives nothing; the
            // line is labelled with the receipt title.
            s = (paymentData.CreatedAt.ToDateTime(DateTime.Now) ?? DateTime.Now).ToString("dd.MM.yyyy HH:mm:ss");
            if (!string.IsNullOrEmpty(s))
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = isCustomer ? Properties.PayTeyaResources.PayTeyaPrintTitleCustomer : Properties.PayTeyaResources.PayTeyaPrintTitleMerchant, FontAtt = fFontB });

            s = paymentData.TerminalId;
            if (!string.IsNullOrEmpty(s))
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintTID, FontAtt = fFont });

            //instance poskytnuta pri volani API
            s = paymentData.EposInstanceId;
            // The instance id is shown only when it differs from both the device code and the
            // terminal id. This way the default sender, DeviceCode from LowDoPayment, is not
            // repeated.
            if (!string.IsNullOrEmpty(s) && !s.Equals(Config.DeviceCode) && !s.Equals(paymentData.TerminalId))
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintEPOS, FontAtt = fFont });

            s = paymentData.Metadata?.PaymentMethodDetails?.AuthorisationCode;
            if (!string.IsNullOrEmpty(s))
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintApproveCode, FontAtt = fFont });

            s = paymentData.Metadata?.PaymentMethodDetails?.ResponseCode;
            if (!string.IsNullOrEmpty(s))
            {
                // Response code 00 gets an approved or void word depending on isCancel; other
                // codes are printed as they are.
                if (s == "00")
                    s = s + ", " + (isCancel ? Properties.PayTeyaResources.PayTeyaPrintTypeAnswerVoid : Properties.PayTeyaResources.PayTeyaPrintTypeAnswerApproved);
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintAnswerCode, FontAtt = fFont });
            }

            s = paymentData.Metadata?.PaymentMethodDetails?.Card?.Last4;
            if (!string.IsNullOrEmpty(s))
            {
                // The card is shown as **** plus the last four digits, prefixed by the BIN when
                // present: BIN 123456 with last four 7890 gives 123456****7890.
                s = $"****{s}";
                if (!string.IsNullOrEmpty(paymentData.Metadata?.PaymentMethodDetails?.Card?.Bin))
                    s = $"{paymentData.Metadata?.PaymentMethodDetails?.Card?.Bin}{s}";
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintCard, FontAtt = fFont });
            }
            // Apn takes precedence over brand and type; entry mode text is added for payments
            // only.
            s = paymentData.Metadata?.PaymentMethodDetails?.Apn;
            if (!string.IsNullOrEmpty(s))
            {
                if (!isCancel)
                    s = s + " " + paymentData.Metadata?.PaymentMethodDetails?.GetEntryModeText();
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = string.Empty, FontAtt = fFont });
            }
            else
            {
                s = paymentData.Metadata?.PaymentMethodDetails?.Card?.Brand;
                if (!string.IsNullOrEmpty(s))
                {
                    s = s + " " + (paymentData.Metadata?.PaymentMethodDetails?.Card?.Type ?? string.Empty);
                    if (!isCancel)
                        s = s + " " + paymentData.Metadata?.PaymentMethodDetails?.GetEntryModeText();
                    pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = string.Empty, FontAtt = fFont });
                }
            }
            s = paymentData.Metadata?.PaymentMethodDetails?.AuthorisationCode;
            if (!string.IsNullOrEmpty(s))
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintAID, FontAtt = fFont });

            s = paymentData.Metadata?.PaymentMethodDetails?.VerificationMethod.ToString();
            // The verification method is printed only for payments.
            if (!string.IsNullOrEmpty(s) && !isCancel)
            {
                s = paymentData.Metadata?.PaymentMethodDetails?.GetVerificationMethodText();
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintVerification, FontAtt = fFont });
            }

            // With a tip, the amount above is the total and this block splits it: total 12.34 with
            // tip 1.00 prints 11.34, 1.00 and 12.34.
            if (tip > 0)
            {
                pr.BillItems.Add(billLine);
                s = (amount - tip).ToString("###,###,##0.00") + " " + LowGetMenaChar(mena);
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintAmount, FontAtt = fFont });
                s = (tip).ToString("###,###,##0.00") + " " + LowGetMenaChar(mena);
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintTip, FontAtt = fFont });
                s = (amount).ToString("###,###,##0.00") + " " + LowGetMenaChar(mena);
                pr.BillItems.Add(new BillItem() { ItemType = ItemType.TextItem, NameRight = s, Name = Properties.PayTeyaResources.PayTeyaPrintTotalAmount, FontAtt = fFont });
            }
            pr.BillItems.Add(billHead);

            return pr;
        }

        /// <summary>
        /// Maps four currency codes to the sign printed on receipts; any other code, including
        /// null, is returned unchanged.
        /// </summary>
        private string LowGetMenaChar(string mena)
        {
            if (mena == "EUR")
                return "EUR";
            if (mena == "CZK")
                return "Kč";
            if (mena == "GBP")
                return "£";
            if (mena == "USD")
                return "$";
            return mena;
        }

        #region IO
        /// <summary>
        /// Prints queued merchant receipts only when PrintMerchant is on and printer device codes
        /// are set; otherwise they stay in the list and false is returned.
        /// </summary>
        private bool PrintMessagesMerchant()
        {
            if (printBillMerchant.Count == 0)
                return false;
            if (Config.PrintMerchant == false)
                return false;
            if (Config.PrintMerchant && !string.IsNullOrEmpty(Config.PrintMerchantCodes))
                return PrintMessageToDevice(printBillMerchant, Config.PrintMerchantCodes);
            return false;
        }

        /// <summary>
        /// Prints queued customer receipts unless the customer mode is None or no printer codes are
        /// set. Returns whether any bill was sent.
        /// </summary>
        private bool PrintMessagesCustomer(bool doPrint = false)
        {
            if (printBillCustomer.Count == 0)
                return false;
            if ((Config.PrintCustomer == PtcPrintCustomer.None) || string.IsNullOrEmpty(Config.PrintCustomerCodes))
                return false;
            return PrintMessageToDevice(printBillCustomer, Config.PrintCustomerCodes);
        }

        /// <summary>
        /// Sends bills in queue order to the devices named by deviceCodes, removing each one after
        /// it is sent. An exception stops the loop and goes to the global handler with the document
        /// name, leaving the failing bill and those after it in the list. Returns true if at least
        /// one bill was sent.
        /// </summary>
        private bool PrintMessageToDevice(List<Bill> bills, string deviceCodes)
        {
            bool doneSomething = false;
            string docName = "";
            try
            {
                while (bills.Count > 0)
                {
                    var mes = bills[0];
                    docName = mes.DocumentName ?? mes.Guid;
                    lastPrintBill = mes;
                    GlobalGalviren.DoOnExternalDevice(c => c.SendBill(mes), deviceCodes);
                    doneSomething = true;
                    bills.Remove(mes);
                }
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, true, string.Format(Properties.PayTeyaResources.PayTermPrintError, docName, deviceCodes));
            }
            return doneSomething;
        }
        #endregion
        /// <summary>
        /// Returns the parsed body whatever the HTTP status. PayExecute's polling relies on IsError
        /// and IsNotFound in that body to tell the cases apart.
        /// </summary>
        private TeyaPaymentResponse LowGetTransactionStatus(string transactionId)
        {
            var response = Comm.GetTransactionStatus(transactionId);
            return response.Response;
        }

        /// <summary>
        /// Builds the cancel request from the original gateway id in uid and the absolute amount in
        /// minor units, so suma -12.34 gives 1234. An error body or non-success status throws
        /// MessageException, which PayExecute turns into Decline with ErrorNo 450.
        /// </summary>
        private TeyaPaymentResponse LowDoCancel(PayData payData)
        {
            var request = new TeyaPaymentCancelRequest();
            request.Amount = Math.Abs((payData.suma * 100).ToInt(0).GetValueOrDefault());
            request.GatewayPaymentId = payData.uid;
            var response = Comm.DoCancel(request);

            var payResponse = response.Response;
            if (payResponse?.IsError == true)
            {
                throw new MessageException(payResponse.ToString(), TraceEventType.Error);
            }

            if (response.IsSuccessStatusCode)
                return payResponse;
            throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionCantRefund, TraceEventType.Error);
        }

        /// <summary>
        /// Builds a Sale request from the Config store and terminal ids and the PayData amounts in
        /// minor units. suma 12.34 with tip 1.00 sends Amount 1234 and Tip 100, and a zero tip
        /// sends none. Errors throw MessageException, as in LowDoCancel.
        /// </summary>
        private TeyaPaymentResponse LowDoPayment(PayData payData)
        {
            var request = new TeyaPaymentRequest();
            request.StoreId = Config.StoreID; //ulozene v procese connect
            request.TerminalId = Config.TerminalID; //ulozene v procese connect
            request.TransactionType = TeyaBase.TransactionType.Sale;
            request.SourceReferenceId = payData.referencia;
            // The sender id is NameUser when set, else DeviceCode.
            request.EposInstanceId = string.IsNullOrWhiteSpace(Config.NameUser) ? Config.DeviceCode : Config.NameUser;
            request.RequestedAmount.Amount = (payData.suma * 100).ToInt(0).GetValueOrDefault();
            // The PayData currency wins; Config.CurrencyCode is the fallback.
            request.RequestedAmount.Currency = string.IsNullOrEmpty(payData.mena) ? Config.CurrencyCode : payData.mena;
            request.RequestedAmount.Tip = (payData.tip > 0) ? (payData.tip * 100).ToInt(0).GetValueOrDefault() : null;

            var response = Comm.DoPayment(request);
            var payResponse = response.Response;
            if (payResponse?.IsError == true)
            {
                throw new MessageException(payResponse.ToString(), TraceEventType.Error);
            }

            if (response.IsSuccessStatusCode)
                return payResponse;
            throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionCantBeDone, TraceEventType.Error);
        }


        /// <summary>
        /// Metoda stažení stavu transakci ze service
        /// </summary>
        /// <param name="payData"></param>
        /// <returns></returns>
        private PayData LowGetTransactionStatusFromService(PayData payData)
        {
            // The caller's task id is first translated through actualTransactions, so both the
            // original task id and the service id returned by PayExecute work.
            string requestId = payData.taskid;
            string paymentRequestId = string.Empty;
            try
            {
                var qq = actualTransactions.FindById(requestId);
                paymentRequestId = qq ?? null;
            }
            catch (Exception) { }
            if (!string.IsNullOrEmpty(paymentRequestId))
                requestId = paymentRequestId;

            // A success status fills PayData exactly as after polling, except that PayMode State
            // skips the amount comparison. NotFound and bad-id answers return DeclineLocal
            // warnings with ErrorNo 600, and any other failure throws.
            var response = Comm.GetTransactionStatus(requestId);
            var payResponse = response.Response;
            if (response.IsSuccessStatusCode)
            {
                LowFillPayDataFromResponse(payData, payResponse);
                return payData;
            }

            //Not found
            if (payResponse?.IsError == true && payResponse.IsNotFound)
            {
                payData.odpoved = PayResult.DeclineLocal;
                payData.ErrorType = TraceEventType.Warning;
                payData.ErrorNo = 600; // neznámy interný stav
                payData.ErrorMessage = payResponse.ToString();
                return payData;
            }
            if (payResponse?.IsError == true && payResponse.IsBadUUID)
            {
                payData.odpoved = PayResult.DeclineLocal;
                payData.ErrorType = TraceEventType.Warning;
                payData.ErrorNo = 600; // neznámy interný stav
                payData.ErrorMessage = Properties.PayTeyaResources.PayTeyaTransactionStateUnknowDoManualCheck;
                return payData;
            }
            if (payResponse?.IsError == true)
                throw new MessageException(payResponse.ToString(), TraceEventType.Error);
            else
                throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionStateUnknow, TraceEventType.Error);
        }

        /// <summary>
        /// Stiahnutie stavu zo servicu podľa GatewayPaymentId
        /// </summary>
        /// <param name="gatewayPaymentId"></param>
        /// <returns></returns>
        private TeyaPaymentResponse LowGetTransactionStatusFromService(string gatewayPaymentId)
        {
            // Returns the answer for the request id mapped from gatewayPaymentId, or for
            // gatewayPaymentId itself when no mapping exists. Any non-success status returns null,
            // which makes the metadata backfill loops try again.
            string paymentRequestId = string.Empty;
            try
            {
                var qq = actualRequestIDs.FindById(gatewayPaymentId);
                paymentRequestId = qq ?? null;
            }
            catch (Exception) { }
            if (string.IsNullOrEmpty(paymentRequestId))
                paymentRequestId = gatewayPaymentId;

            var response = Comm.GetTransactionStatus(paymentRequestId);
            if (response.IsSuccessStatusCode)
            {
                return response.Response;
            }

            return null;
        }
        #endregion Driver - Interface

        #region Driver2 - Interface
        /// <summary>
        /// Forces a full setup check by passing situation 1.
        /// </summary>
        public bool PayLinkTest()
        {
            return TestDevice(1);
        }

        public InfoDevice GetDeviceInfo()
        {
            // Built on first call and cached afterwards.
            infoDevice = infoDevice ?? new InfoDevice(VersionDll.GetMyDllVersion(), "", string.Format("Teya Andr Cloud", ""), "TeyaCloud");
            return infoDevice;
        }

        /// <summary>
        /// Returns true when the setup check passes or is not due, and throws otherwise; an access
        /// token is required in every case. A full check runs when situation is 1, on the first
        /// call, or once CheckLine hours have passed since the last successful check. A failure
        /// leaves fullTest set, so the next call checks again.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            Connect();
            try
            {
                if (string.IsNullOrEmpty(Config.AccessToken))
                    throw new MessageException(Properties.PayTeyaResources.PayTeyaDeviceNoConnectedSetup, TraceEventType.Error);
                //Schedule test
                if ((situation == 1) || (lastFullTest.AddHours(Config.CheckLine) < DateTime.Now))
                    fullTest = true;

                if (fullTest)
                {
                    //Check status terminal
                    var response = LowGetDeviceStatus();
                    if (response.IsError)
                    {
                        throw new MessageException(response.ToString(), TraceEventType.Warning);
                    }

                    lastFullTest = DateTime.Now;
                }
                //Not full test flag
                fullTest = false;
                return true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Validates the store and terminal setup without throwing. It returns a TeyaErrorResponse
        /// left untouched when nothing is wrong, or one carrying a Code and Description. With
        /// CheckLine 0 and terminal id, store name and store id all set, no check is made. Missing
        /// ids give setup error codes. The remote check against the terminal and store lists runs
        /// at most once every 30 minutes while it keeps succeeding.
        /// </summary>
        private TeyaErrorResponse LowGetDeviceStatus(bool hostDiagnosisFlag = false)
        {

            var errorStatus = new TeyaErrorResponse();
            if (Config.CheckLine == 0 && !string.IsNullOrEmpty(Config.TerminalID) && !string.IsNullOrEmpty(Config.StoreName) && !string.IsNullOrEmpty(Config.StoreID))
                return errorStatus;

            if (string.IsNullOrEmpty(Config.StoreID))
            {
                errorStatus.Code = "SETUP_MISSING_STORE_ID";
                errorStatus.Description = Properties.PayTeyaResources.PayTeyaNoStoreIdSetup;
                return errorStatus;
            }
            if (string.IsNullOrEmpty(Config.TerminalID))
            {
                errorStatus.Code = "SETUP_MISSING_TERMINAL_ID";
                errorStatus.Description = Properties.PayTeyaResources.PayTeyaNoTerminalIdSetup;
                return errorStatus;
            }

            // The timestamp moves before the calls. The finally block puts it back to MinValue
            // whenever the result has a Code, so a failing check repeats on the next call instead
            // of after 30 minutes.
            if (DateTime.Now > lastTerminalListCheck.AddMinutes(30))
            {
                lastTerminalListCheck = DateTime.Now;
                try
                {
                    OnLogDevice(Properties.PayTeyaResources.PayTeyaCheckingDeviceState, TraceEventType.Information);

                    //Retrieve Terminal List
                    var terminalResponse = Comm.GetTerminalList(Config.StoreID);
                    // A failed request returns the service's error body when there is one,
                    // otherwise an HTTP_ERROR_CODE built from the status code.
                    if (!terminalResponse.IsSuccessStatusCode)
                    {
                        if (terminalResponse?.Response.IsError == true)
                        {
                            errorStatus = terminalResponse.Response;
                        }
                        else
                        {
                            errorStatus.Code = "HTTP_ERROR_CODE";
                            errorStatus.Description = string.Format(Properties.PayTeyaResources.PayTeyaServiceNoResponse, terminalResponse.StatusCode.ToString());
                        }
                        return errorStatus;
                    }

                    var terminalData = terminalResponse.Response;
                    // The configured terminal id must appear in the store's terminal list.
                    var terminal1 = terminalData.Terminals.Where(e => e.TerminalId.Equals(Config.TerminalID)).FirstOrDefault();
                    if (terminal1 != null)
                    {
                        OnLogDevice(Properties.PayTeyaResources.PayTeyaDeviceSetupOK, TraceEventType.Information);
                    }
                    else
                    {
                        errorStatus.Code = "TERMINAL_ID_NOT_FOUND";
                        errorStatus.Description = Properties.PayTeyaResources.PayTeyaDeviceSetupTerminalIdBad;
                        return errorStatus;
                    }

                    //retrieve Stores
                    var storeResponse = Comm.GetStoreList();
                    if (!storeResponse.IsSuccessStatusCode)
                    {
                        if (storeResponse?.Response.IsError == true)
                        {
                            errorStatus = storeResponse.Response;
                        }
                        else
                        {
                            errorStatus.Code = "HTTP_ERROR_CODE";
                            errorStatus.Description = string.Format(Properties.PayTeyaResources.PayTeyaServiceNoResponse, storeResponse.StatusCode.ToString());
                        }
                        return errorStatus;
                    }
                    var storeData = storeResponse.Response;
                    var store1 = storeData.Stores.Where(e => e.Id == Config.StoreID).FirstOrDefault();
                    if (store1 != null)
                    {
                        // Store name, address and city missing from Config are filled from the
                        // store record, and values already set are kept. The address becomes
                        // line1, line2 and the city becomes city, zip when the second part exists.
                        if (string.IsNullOrEmpty(Config.StoreName))
                        {
                            if (!string.IsNullOrEmpty(store1.Name))
                                Config.StoreName = store1.Name;
                        }

                        if (string.IsNullOrEmpty(Config.StoreAddress))
                        {
                            if (!string.IsNullOrEmpty(store1.Address?.StreetAddressLine1))
                            {
                                Config.StoreAddress = store1.Address.StreetAddressLine1;
                                if (!string.IsNullOrEmpty(store1.Address.StreetAddressLine2))
                                    Config.StoreAddress += ", " + store1.Address.StreetAddressLine2;
                            }
                        }

                        if (string.IsNullOrEmpty(Config.StoreCity))
                        {
                            if (!string.IsNullOrEmpty(store1.Address?.City))
                            {
                                Config.StoreCity = store1.Address.City;
                                if (!string.IsNullOrEmpty(store1.Address.Zipcode))
                                    Config.StoreCity += ", " + store1.Address.Zipcode;
                            }
                        }
                        OnLogDevice(Properties.PayTeyaResources.PayTeyaDeviceSetupStoreOK, TraceEventType.Information);
                    }
                    else
                    {
                        errorStatus.Code = "STORE_ID_NOT_FOUND";
                        errorStatus.Description = Properties.PayTeyaResources.PayTeyaDeviceSetupStoreIdBad;
                        return errorStatus;
                    }
                }
                catch (Exception e)
                {
                    // Any exception becomes EXCEPTION_LOCAL with its message, so callers still get
                    // an error object.
                    errorStatus.Code = "EXCEPTION_LOCAL";
                    errorStatus.Description = e.Message;
                }
                finally
                {
                    if (!string.IsNullOrEmpty(errorStatus.Code))
                        lastTerminalListCheck = DateTime.MinValue;
                }
            }
            return errorStatus;
        }

        private void Disconnect()
        {
        }

        private void Connect()
        {
        }
        #endregion Driver2 - Interface

        #region IO - Interface
        /// <summary>
        /// Always reports open; assignments are ignored.
        /// </summary>
        public bool PortOpen { get => true; set { } }
        #endregion IO - Interface

        #region IOutputDriver - Interface
        public event DeviceState4.ChangeStateHandler ChangeState;
        #endregion IOutputDriver - Interface

        #region Device - Interface
        public event ShowProgressEventHandler ShowProgress;

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return false;
        }
        #endregion Device - Interface

        #region Helpers

        /// <summary>
        /// Progress goes only to subscribers; with none, the call does nothing.
        /// </summary>
        private void ShowProgressMethod(int progress)
        {
            ShowProgress?.Invoke(progress);
        }

        /// <summary>
        /// Disposes the service client only if Comm created one.
        /// </summary>
        public void Dispose()
        {
            comm?.Dispose();
        }
        #endregion Helpers

        public void InitDriver()
        {
        }

        /// <summary>
        /// Starts device registration through Comm and returns the service's verification data
        /// unchanged.
        /// </summary>
        public TeyaDeviceVerificationResponse RegisterDeviceStart(ConfigPayTeya config)
        {
            var deviceVerificationData = Comm.GetDeviceRegistration();
            return deviceVerificationData;
        }

        /// <summary>
        /// Ověřuje aktuální stav verifikace, jestli již je dokončena. 
        /// Bloku!!!!!
        /// </summary>
        /// <param name="config"></param>
        public bool RegisterDeviceFinish(string deviceCode, TimeSpan maxWaitTime, CancellationToken cancellationToken, ConfigPayTeya config)
        {
            // Polls for an access token every 5 s until one arrives, cancellation is requested or
            // maxWaitTime passes; the first try happens at once, even when the token is already
            // cancelled. On success, DeviceCode and the tokens are stored in the config passed in,
            // which may differ from this driver's Config.
            TeyaTokenRefreshResponse refreshResponse;
            var waiting = DateTime.Now.Add(maxWaitTime);
            do
            {
                refreshResponse = Comm.GetDeviceAccessTokenByDeviceCode(deviceCode);
                if (refreshResponse != null)
                    break;
                Thread.Sleep(5000);
            }
            while (!cancellationToken.IsCancellationRequested && DateTime.Now < waiting);
            if (refreshResponse != null)
            {
                //Uloz stav
                config.DeviceCode = deviceCode;
                Comm.SaveAccessTokens(refreshResponse, config);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the call or its body gives no terminal list.
        /// </summary>
        public List<TeyaRetrieveTerminalResponse.Terminal> GetTerminalList(string storeId)
        {
            var response = Comm.GetTerminalList(storeId);
            return response?.Response?.Terminals;
        }

        public List<TeyaRetrieveStoreResponse.Store> GetStoreList()
        {
            var response = Comm.GetStoreList();
            return response?.Response?.Stores;
        }

        /// <summary>
        /// Runs the registration call on the thread pool, so the caller's thread is not blocked.
        /// </summary>
        public async Task<TeyaDeviceVerificationResponse> RegisterDeviceStartAsync(ConfigPayTeya config)
        {
            Task<TeyaDeviceVerificationResponse> result = Task.Run(() =>
            {
                var deviceCertificationData = Comm.GetDeviceRegistration();
                return deviceCertificationData;
            });
            return await result;
        }

        public async Task<bool> RegisterDeviceFinishAsync(string deviceCode, TimeSpan maxWaitTime, CancellationToken cancellationToken, ConfigPayTeya config)
        {
            // Same 5 s polling as RegisterDeviceFinish, on a pool thread. If the token is
            // cancelled before the task starts, Task.Run cancels it and the await throws a
            // cancellation exception. Tokens are saved after the await.
            Task<TeyaTokenRefreshResponse> result = Task.Run(() =>
            {
                var waiting = DateTime.Now.Add(maxWaitTime);
                do
                {
                    var refreshResponse = Comm.GetDeviceAccessTokenByDeviceCode(deviceCode);
                    if (refreshResponse != null)
                        return refreshResponse;
                    Thread.Sleep(5000);
                }
                while (!cancellationToken.IsCancellationRequested && DateTime.Now < waiting);
                return null;
            }, cancellationToken);

            var refreshData = await result;
            if (refreshData != null)
            {
                //Uloz stav
                config.DeviceCode = deviceCode;
                Comm.SaveAccessTokens(refreshData, config);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same lookup as GetTerminalList, run on the thread pool.
        /// </summary>
        public async Task<List<TeyaRetrieveTerminalResponse.Terminal>> GetTerminalListAsync(string storeId)
        {
            Task<List<TeyaRetrieveTerminalResponse.Terminal>> result = Task.Run(() =>
            {
                var response = Comm.GetTerminalList(storeId);
                return response?.Response?.Terminals;
            });
            return await result;
        }

        public async Task<List<TeyaRetrieveStoreResponse.Store>> GetStoreListAsync()
        {
            Task<List<TeyaRetrieveStoreResponse.Store>> result = Task.Run(() =>
            {
                var response = Comm.GetStoreList();
                return response?.Response?.Stores;
            });
            return await result;
        }

        #region Comm

        /// <summary>
        /// Ovládací driver TeyaCloud API
        /// </summary>
        internal PayTeyaComm Comm
        {
            // Created on first use with the Config object current at that moment; its LogAction
            // forwards to OnLogDevice, so messages reach LogDevice subscribers.
            get
            {
                if (comm == null)
                {
                    comm = new PayTeyaComm(this.Config);
                    comm.LogAction = (t, e) => OnLogDevice(t, e);
                }
                return comm;
            }
            set
            {
                comm = value;
            }
        }
        #endregion Comm
        #region ITerminalReprintCopyLast - interface
        /// <summary>
        /// Re-queues the last printed bill, customer or merchant, as a customer receipt and prints
        /// it. Throws a warning when nothing has been printed yet. If customer printing is off, the
        /// bill stays queued.
        /// </summary>
        public bool PayPrintCopyLast()
        {
            if (lastPrintBill == null)
            {
                throw new MessageException(Properties.PayTeyaResources.PayTermNoDocumentToPrint, TraceEventType.Warning);
            }
            printBillCustomer.Add(lastPrintBill);
            return PrintMessagesCustomer(true);
        }
        #endregion ITerminalReprintCopyLast - interface

        #region ICancelJob - interface
        /// <summary>
        /// With no task id, this cancels the request PayExecute is polling right now, since
        /// activeTransactionId is set only during that polling. A given id is translated from the
        /// caller's task id to the service id when the map knows it, otherwise used as is. Returns
        /// whether the service accepted the Cancelling status.
        /// </summary>
        public bool CancelJob(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
                taskId = activeTransactionId;
            else
            {
                //Presutovanie id na tabidata Id, Ak vieme
                string paymentRequestId = string.Empty;
                try
                {
                    var qq = actualTransactions.FindById(taskId);
                    paymentRequestId = qq ?? null;
                }
                catch (Exception) { }
                if (!string.IsNullOrEmpty(paymentRequestId))
                    taskId = paymentRequestId;
            }
            if (string.IsNullOrEmpty(taskId))
                throw new MessageException(Properties.PayTeyaResources.PayTeyaTransactionStateUnknowDoManualCheck, TraceEventType.Warning);

            return LowDoCancelTrancastion(taskId);
        }
        #endregion ICancelJob - interface
        #region Log
        public event LogDeviceEventHandler LogDevice;
        /// <summary>
        /// Handler exceptions are swallowed, so logging never interrupts a payment.
        /// </summary>
        internal void OnLogDevice(string text, TraceEventType eventType = TraceEventType.Information)
        {
            try
            {
                LogDevice?.Invoke(new LogDeviceArgs(text, eventType));
            }
            catch (Exception)
            {

            }
        }
        #endregion Log
    }

}
