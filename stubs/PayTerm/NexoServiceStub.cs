// A stand-in for a nexo payment service (Dotypay / P3Pay / MPosPay terminal service) over HTTP on
// 127.0.0.1 (not a real terminal). Paths as the driver's PayTermNexoComm uses them: POST "nexo"
// (every SaleToPOIRequest: Diagnosis, Payment, Reversal, TransactionStatus, Reconciliation) and GET
// "terminals" (Dotypay terminal list), optionally under a cloud id ("/{cloudId}/nexo"). It keeps the
// day's transactions (payments approved or declined by amount: cents 13 decline, refunds,
// reversals), answers status queries from them and computes the reconciliation totals (closing
// resets them). A request without an Authorization header gets 401.
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Galviren.Stubs.PayTerm
{
    public class NexoServiceStub : IDisposable
    {
        public class Transaction
        {
            public string Id, SaleId, Kind, AuthCode;
            public decimal Amount;
            public bool Approved;
            public JObject Response;
        }

        readonly HttpListener listener = new HttpListener();
        int lastId = 5000;

        public readonly List<Transaction> Journal = new List<Transaction>();
        public string TerminalId = "P3T00001", Currency = "EUR";

        public int Port { get; }
        public string Url => $"http://127.0.0.1:{Port}/";

        public NexoServiceStub(int port)
        {
            Port = port;
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    int status = 200;
                    JObject answer;
                    // Only the presence of an Authorization header is checked here, so any
                    // non-empty value passes, whereas a real service authenticates the credentials
                    // it is given.
                    if (string.IsNullOrEmpty(context.Request.Headers["Authorization"]))
                    {
                        status = 401;
                        answer = new JObject { ["message"] = "Unauthorized" };
                    }
                    else if (context.Request.Url.AbsolutePath.EndsWith("/terminals"))
                        answer = new JObject { ["DeviceID"] = "DEV1", ["POITerminalList"] = new JArray(new JObject { ["POIID"] = TerminalId, ["Currency"] = Currency, ["MerchantName"] = "Predajňa Centrum", ["BusinessId"] = "12345678" }) };
                    else
                        answer = Nexo(JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd())["SaleToPOIRequest"]);
                    var bytes = Encoding.UTF8.GetBytes(answer.ToString());
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 400;
                    var bytes = Encoding.UTF8.GetBytes(ex.Message);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        static string Now => DateTime.Now.ToString("yyyy-MM-dd'T'H:mm:ss'Z'", CultureInfo.InvariantCulture);

        static JObject Result(bool ok, string condition = null, string text = null) => ok
            ? new JObject { ["Result"] = "Success" }
            : new JObject { ["Result"] = "Failure", ["ErrorCondition"] = condition, ["AdditionalResponse"] = text };

        /// <summary>Envelope: ResultCode (0 OK, 300 host refused, 202 nothing to reverse) and the response body.</summary>
        JObject Nexo(JToken request)
        {
            var header = (JObject)request["MessageHeader"].DeepClone();
            header["MessageType"] = "Response";
            int resultCode = 0;
            JObject body;
            switch ((string)header["MessageCategory"])
            {
                case "Diagnosis":
                    body = new JObject
                    {
                        ["DiagnosisResponse"] = new JObject
                        {
                            ["Response"] = Result(true),
                            ["POIStatus"] = new JObject { ["GlobalStatus"] = "OK", ["CardReaderOKFlag"] = true, ["CommunicationOKFlag"] = true, ["PEDOKFlag"] = true, ["PrinterOKFlag"] = true, ["SecurityOKFlag"] = true, ["PrinterStatusType"] = "OK" },
                            ["HostStatus"] = new JObject { ["IsReachableFlag"] = true, ["ProprietaryTags"] = new JObject { ["HostResponseOK"] = true } },
                        }
                    };
                    break;
                case "Payment":
                    var t = Pay(request["PaymentRequest"], (string)header["SaleID"]);
                    resultCode = t.Approved ? 0 : 300;
                    body = new JObject { ["PaymentResponse"] = t.Response };
                    break;
                case "Reversal":
                    var r = Reverse((string)request["ReversalRequest"]["OriginalPOITransaction"]["POITransactionID"]["TransactionID"], (string)header["SaleID"]);
                    resultCode = r.Approved ? 0 : 202;
                    body = new JObject { ["ReversalResponse"] = r.Response };
                    break;
                case "TransactionStatus":
                    var reference = request["TransactionStatusRequest"]["MessageReference"];
                    Transaction found;
                    lock (Journal) found = Journal.LastOrDefault(j => j.SaleId == (string)reference["SaleID"] && (j.Kind == "reversal") == ((string)reference["MessageCategory"] == "Reversal"));
                    body = new JObject
                    {
                        ["TransactionStatusResponse"] = found == null
                            ? new JObject { ["Response"] = Result(false, "NotFound", "NO TRANSACTION") }
                            : new JObject { ["Response"] = Result(true), ["RepeatedMessageResponse"] = new JObject { ["RepeatedResponseMessageBody"] = new JObject { [found.Kind == "reversal" ? "ReversalResponse" : "PaymentResponse"] = found.Response } } }
                    };
                    break;
                case "Reconciliation":
                    string type = (string)request["ReconciliationRequest"]["ReconciliationType"];
                    List<Transaction> day;
                    lock (Journal)
                    {
                        day = Journal.Where(j => j.Approved).ToList();
                        if (type == "AcquirerSynchronisation") Journal.Clear();
                    }
                    var sales = day.Where(j => j.Kind == "sale").ToList();
                    var back = day.Where(j => j.Kind == "refund").ToList();
                    body = new JObject
                    {
                        ["ReconciliationResponse"] = new JObject
                        {
                            ["ReconciliationType"] = type,
                            ["Response"] = Result(true),
                            ["TransactionTotals"] = new JArray(new JObject
                            {
                                ["PaymentCurrency"] = Currency,
                                ["PaymentTotals"] = new JArray(
                                    new JObject { ["TransactionType"] = "Debit", ["TransactionCount"] = sales.Count, ["TransactionAmount"] = sales.Sum(j => j.Amount) },
                                    new JObject { ["TransactionType"] = "Credit", ["TransactionCount"] = back.Count, ["TransactionAmount"] = back.Sum(j => j.Amount) }),
                            }),
                            ["ProprietaryTags"] = new JObject
                            {
                                ["ReceiptDate"] = Now,
                                ["ReceiptData"] = new JArray(
                                    new JObject { ["type"] = "text", ["format"] = new JObject { ["align"] = "center", ["bold"] = true, ["size"] = 24 }, ["text"] = type == "AcquirerSynchronisation" ? "CLOSING" : "SUBTOTAL" },
                                    new JObject { ["type"] = "twocolumns", ["left"] = new JObject { ["text"] = $"SALES {sales.Count}" }, ["right"] = new JObject { ["text"] = sales.Sum(j => j.Amount).ToString("0.00", CultureInfo.InvariantCulture) } }),
                            },
                        }
                    };
                    break;
                default:
                    return new JObject { ["ResultCode"] = 104 };
            }
            body["MessageHeader"] = header;
            return new JObject { ["ResultCode"] = resultCode, ["SaleToPOIResponse"] = body };
        }

        static JObject Receipt(string qualifier, string text) => new JObject
        {
            ["DocumentQualifier"] = qualifier,
            ["OutputContent"] = new JObject { ["OutputFormat"] = "Text", ["OutputText"] = new JArray(text.Split('\n').Select(l => new JObject { ["Text"] = l })) },
        };

        Transaction Pay(JToken request, string saleId)
        {
            var amounts = request["PaymentTransaction"]["AmountsReq"];
            decimal amount = (decimal)amounts["RequestedAmount"] + ((decimal?)amounts["TipAmount"] ?? 0);
            string kind = (string)request["PaymentData"]["PaymentType"] == "Refund" ? "refund" : "sale";
            // Approval depends only on the amount, unlike a real terminal, where the card's issuer
            // decides. Refunds always pass. A sale is declined when its cents are 13: 10.13 gives
            // 1013 % 100 = 13 and is declined, while 10.14 gives 14 and is approved.
            var t = new Transaction { Id = (Interlocked.Increment(ref lastId)).ToString(), SaleId = saleId, Kind = kind, Amount = amount, Approved = kind == "refund" || (amount * 100) % 100 != 13 };
            t.AuthCode = t.Approved ? "A" + t.Id : null;
            string text = $"{TerminalId}\n{(kind == "sale" ? "SALE" : "REFUND")} {amount.ToString("0.00", CultureInfo.InvariantCulture)} {Currency}\nCARD 411111******1111\n{(t.Approved ? "APPROVED AUTH " + t.AuthCode : "DECLINED")}";
            // The card details in this response are one fixed Visa test card read contactless, the
            // same for every payment, where a real terminal reports the card actually presented.
            t.Response = new JObject
            {
                ["Response"] = Result(t.Approved, "Refusal", "DECLINED"),
                ["POIData"] = new JObject { ["POITransactionID"] = new JObject { ["TransactionID"] = t.Id, ["TimeStamp"] = Now } },
                ["PaymentResult"] = new JObject
                {
                    ["PaymentType"] = kind == "sale" ? "Normal" : "Refund",
                    ["AmountsResp"] = new JObject { ["AuthorizedAmount"] = t.Approved ? amount : 0m, ["TipAmount"] = amounts["TipAmount"] ?? 0m, ["Currency"] = (string)amounts["Currency"] ?? Currency },
                    ["PaymentInstrumentData"] = new JObject { ["CardData"] = new JObject { ["MaskedPan"] = "411111******1111", ["PaymentBrand"] = "VISA" } },
                    ["ProprietaryTags"] = new JObject { ["AuthorizationCode"] = t.AuthCode, ["TerminalId"] = TerminalId, ["Brand"] = "VISA", ["ApplicationName"] = "VISA CREDIT", ["CardPresentationMethod"] = "CLESS", ["CardExpiration"] = "12/26", ["ReceiptDate"] = Now, ["VerifiedByDevice"] = true, ["SignatureRequired"] = false },
                },
                ["PaymentReceipt"] = new JArray(Receipt("CashierReceipt", text), Receipt("SaleReceipt", text)),
            };
            lock (Journal) Journal.Add(t);
            return t;
        }

        Transaction Reverse(string originalId, string saleId)
        {
            Transaction sale;
            lock (Journal) sale = Journal.FirstOrDefault(j => j.Id == originalId && j.Kind == "sale" && j.Approved);
            var t = new Transaction { Id = (Interlocked.Increment(ref lastId)).ToString(), SaleId = saleId, Kind = "reversal", Amount = sale?.Amount ?? 0, Approved = sale != null };
            if (sale != null) sale.Kind = "reversed";
            string text = $"{TerminalId}\nREVERSAL {t.Amount.ToString("0.00", CultureInfo.InvariantCulture)} {Currency}\n{(t.Approved ? "APPROVED" : "NO TRANSACTION")}";
            t.Response = new JObject
            {
                ["Response"] = Result(t.Approved, "NO_TRN_FOUND", "NO TRANSACTION"),
                ["POIData"] = new JObject { ["POITransactionID"] = new JObject { ["TransactionID"] = t.Id, ["TimeStamp"] = Now } },
                ["PaymentReceipt"] = new JArray(Receipt("SaleReceipt", text)),
            };
            lock (Journal) Journal.Add(t);
            return t;
        }
    }
}
