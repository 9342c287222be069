// A stand-in for the Teya cloud that 019 (PayTeyaDriver/PayTeyaComm) calls; not the real service.
// Loopback HttpListener: the POS-link REST API under /poslink/v1 and its OAuth device login under /oauth/v2.
// It keeps stores, terminals, tokens and payment requests, and moves each payment through its states as the
// terminal would: NEW until the terminal picks it up (first status query), IN_PROGRESS until the card is read
// (next query), then SUCCESSFUL or FAILED; a request set to CANCELLING ends CANCELLED.
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galviren.Stubs.Teya
{
    public class TeyaCloudStub : IDisposable
    {
        public class Store
        {
            public string Id = Guid.NewGuid().ToString(), Name, Street, City, Zipcode;
            public Dictionary<string, string> Terminals = new Dictionary<string, string>();
        }

        public class Payment
        {
            public string Id, GatewayId, StoreId, TerminalId, Currency, SourceReference, EposInstance, Status = "NEW", Reason, AuthCode;
            public int Amount, Refunded;
            public int? Tip;
            public DateTime Created = DateTime.UtcNow, Updated = DateTime.UtcNow;
        }

        class Login
        {
            public string UserCode;
            public bool Confirmed;
            public DateTime Expires;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Login> _logins = new Dictionary<string, Login>();
        readonly Dictionary<string, DateTime> _accessTokens = new Dictionary<string, DateTime>();
        readonly HashSet<string> _refreshTokens = new HashSet<string>();
        int _authCodes = 100000;

        public string ApiUrl { get; }
        public string AuthUrl { get; }
        public List<Store> Stores { get; } = new List<Store>();
        public Dictionary<string, Payment> Payments { get; } = new Dictionary<string, Payment>();
        /// <summary>Lifetime of the access tokens issued from now on.</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);
        /// <summary>False: the customer does not present a card, so a payment stays IN_PROGRESS.</summary>
        public bool CardPresented { get; set; } = true;

        public TeyaCloudStub(int port)
        {
            string root = $"http://127.0.0.1:{port}/";
            ApiUrl = root + "poslink/v1";
            AuthUrl = root + "oauth/v2";
            _listener.Prefixes.Add(root);
            var store = new Store { Name = "Predajňa Centrum", Street = "Hlavná 1", City = "Bratislava", Zipcode = "81101" };
            store.Terminals["T0000001"] = "Pokladňa 1";
            store.Terminals["T0000002"] = "Pokladňa 2";
            Stores.Add(store);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        /// <summary>Every access token issued so far stops being accepted (as when it times out).</summary>
        public void ExpireAccessTokens()
        {
            lock (_logins)
                foreach (var key in _accessTokens.Keys.ToList())
                    _accessTokens[key] = DateTime.UtcNow;
        }

        void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch { return; }
                int status;
                object answer;
                try
                {
                    string body;
                    using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        body = sr.ReadToEnd();
                    lock (_logins)
                        (status, answer) = ctx.Request.Url.AbsolutePath.StartsWith("/oauth/v2/")
                            ? OAuth(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath.Substring(10), ctx.Request.ContentType?.Contains("json") == true ? null : HttpUtility.ParseQueryString(body), ctx.Request.QueryString)
                            : Api(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ctx.Request.Headers["Authorization"], body);
                }
                catch (Exception ex) { (status, answer) = (500, Error("INTERNAL_SERVER_ERROR", ex.Message)); }
                var bytes = Encoding.UTF8.GetBytes(answer as string ?? JsonConvert.SerializeObject(answer));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = answer is string ? "text/plain; charset=utf-8" : "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        (int, object) OAuth(string method, string path, NameValueCollection form, NameValueCollection query)
        {
            if (method == "POST" && path == "device/authorize")
            {
                string deviceCode = Guid.NewGuid().ToString("N"), userCode = deviceCode.Substring(0, 4).ToUpper() + "-" + deviceCode.Substring(4, 4).ToUpper();
                _logins[deviceCode] = new Login { UserCode = userCode, Expires = DateTime.UtcNow.AddMinutes(10) };
                string url = AuthUrl + "/device";
                return (200, new { user_code = userCode, verification_url = url, verification_url_complete = url + "?user_code=" + userCode, device_code = deviceCode, qr_code = url + "?user_code=" + userCode, interval = 5, expires_in = 600 });
            }
            // The merchant opens the verification address and confirms the device.
            if (method == "GET" && path == "device")
            {
                var login = _logins.Values.FirstOrDefault(l => l.UserCode == query["user_code"] && l.Expires > DateTime.UtcNow);
                if (login == null)
                    return (404, "Unknown or expired code.");
                login.Confirmed = true;
                return (200, "Device confirmed.");
            }
            if (method != "POST" || path != "token" || form == null)
                return (404, new { error = "invalid_request" });
            if (form["grant_type"] == "urn:ietf:params:oauth:grant-type:device_code")
            {
                if (!_logins.TryGetValue(form["device_code"] ?? "", out var login) || login.Expires <= DateTime.UtcNow)
                    return (400, new { error = "expired_token" });
                if (!login.Confirmed)
                    return (400, new { error = "authorization_pending" });
                _logins.Remove(form["device_code"]);
                return (200, IssueTokens());
            }
            if (form["grant_type"] == "refresh_token")
            {
                // A refresh token is used once; the answer carries the next one.
                if (!_refreshTokens.Remove(form["refresh_token"] ?? ""))
                    return (400, new { error = "invalid_grant" });
                return (200, IssueTokens());
            }
            return (400, new { error = "unsupported_grant_type" });
        }

        object IssueTokens()
        {
            string access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
            _accessTokens[access] = DateTime.UtcNow + TokenLifetime;
            _refreshTokens.Add(refresh);
            return new { access_token = access, refresh_token = refresh, token_type = "Bearer", expires_in = (int)TokenLifetime.TotalSeconds };
        }

        (int, object) Api(string method, string path, string authorization, string body)
        {
            string token = authorization?.StartsWith("Bearer ") == true ? authorization.Substring(7) : "";
            if (!_accessTokens.TryGetValue(token, out var expires) || expires <= DateTime.UtcNow)
                return (401, Error("UNAUTHORIZED", "The access token is missing, unknown or expired."));
            var parts = path.Substring("/poslink/v1/".Length).Split('/');
            var json = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);

            if (method == "GET" && parts.Length == 1 && parts[0] == "stores")
                return (200, new { stores = Stores.Select(s => new { id = s.Id, name = s.Name, address = new { street_address_line1 = s.Street, city = s.City, zipcode = s.Zipcode } }), pagination = new { limit = 100, offset = 0, total_count = Stores.Count } });
            if (method == "GET" && parts.Length == 3 && parts[0] == "stores" && parts[2] == "terminals")
            {
                var store = Stores.FirstOrDefault(s => s.Id == parts[1]);
                return store == null ? (404, Error("STORE_NOT_FOUND", parts[1])) : (200, new { terminals = store.Terminals.Select(t => new { terminal_id = t.Key, terminal_name = t.Value }) });
            }
            if (method == "POST" && path.EndsWith("/payment-requests"))
                return CreatePayment(json);
            if (parts[0] == "payment-requests" && parts.Length == 2)
            {
                if (!Guid.TryParse(parts[1], out _))
                    return (400, Error("BAD_REQUEST", "Invalid UUID: " + parts[1]));
                if (!Payments.TryGetValue(parts[1], out var p))
                    return (404, Error("PAYMENT_REQUEST_NOT_FOUND", parts[1]));
                if (method == "GET")
                    return (200, Query(p));
                if (method == "PATCH" && (string)json["status"] == "CANCELLING")
                {
                    if (p.Status != "NEW" && p.Status != "IN_PROGRESS")
                        return (406, Error("NOT_ACCEPTABLE", "The payment is " + p.Status));
                    Set(p, "CANCELLING", null);
                    return (200, new { status = p.Status });
                }
            }
            if (method == "POST" && path.EndsWith("/refunds"))
                return Refund(json);
            return (404, Error("NOT_FOUND", method + " " + path));
        }

        (int, object) CreatePayment(JObject json)
        {
            var store = Stores.FirstOrDefault(s => s.Id == (string)json["store_id"]);
            if (store == null)
                return (404, Error("STORE_NOT_FOUND", (string)json["store_id"]));
            if (!store.Terminals.ContainsKey((string)json["terminal_id"] ?? ""))
                return (400, Error("BAD_REQUEST", "Unknown terminal " + json["terminal_id"]));
            int amount = (int?)json["requested_amount"]?["amount"] ?? 0;
            if (amount <= 0 || (string)json["transaction_type"] != "SALE")
                return (400, Error("BAD_REQUEST", "A SALE of a positive amount is expected."));
            var p = new Payment
            {
                Id = Guid.NewGuid().ToString(), StoreId = store.Id, TerminalId = (string)json["terminal_id"], Amount = amount,
                Tip = (int?)json["requested_amount"]["tip"], Currency = (string)json["requested_amount"]["currency"],
                SourceReference = (string)json["source_reference_id"], EposInstance = (string)json["epos_instance_id"],
            };
            Payments[p.Id] = p;
            return (201, Json(p));
        }

        /// <summary>
        /// One status query is one step of the terminal. The card decides at its step: an amount
        /// whose cents are 13 is declined by the host, 14 lacks funds, any other is approved.
        /// </summary>
        object Query(Payment p)
        {
            if (p.Status == "NEW")
                Set(p, "IN_PROGRESS", null);
            else if (p.Status == "CANCELLING")
                Set(p, "CANCELLED", "CANCELLED_BY_EPOS");
            else if (p.Status == "IN_PROGRESS" && CardPresented)
            {
                int cents = p.Amount % 100;
                if (cents == 13 || cents == 14)
                    Set(p, "FAILED", cents == 13 ? "DECLINED_ONLINE" : "INSUFFICIENT_FUNDS");
                else
                {
                    p.GatewayId = Guid.NewGuid().ToString();
                    p.AuthCode = (++_authCodes).ToString();
                    Set(p, "SUCCESSFUL", null);
                }
            }
            return Json(p);
        }

        (int, object) Refund(JObject json)
        {
            var p = Payments.Values.FirstOrDefault(x => x.GatewayId != null && x.GatewayId == (string)json["gateway_payment_id"]);
            if (p == null)
                return (400, Error("INVALID_REFUND_GATEWAY_PAYMENT_ID", (string)json["gateway_payment_id"]));
            int amount = (int?)json["amount"] ?? 0;
            if (amount <= 0 || amount > p.Amount - p.Refunded)
                return (400, Error("INVALID_REFUND_AMOUNT", $"{p.Amount - p.Refunded} can be refunded"));
            p.Refunded += amount;
            return (201, new
            {
                id = Guid.NewGuid().ToString(), gateway_payment_id = p.GatewayId, status = "SUCCESSFUL", created_at = Time(DateTime.UtcNow),
                store_id = p.StoreId, terminal_id = p.TerminalId, amounts = new { total_amount = amount, currency = p.Currency }, metadata = Metadata(p, "00"),
            });
        }

        static void Set(Payment p, string status, string reason)
        {
            p.Status = status;
            p.Reason = reason;
            p.Updated = DateTime.UtcNow;
        }

        static object Metadata(Payment p, string responseCode) => new
        {
            payment_method_details = new
            {
                authorisation_code = p.AuthCode, response_code = responseCode, entry_mode = "EMV_CONTACTLESS", verification_method = "NONE",
                apn = "VISA DEBIT", application_id = "A0000000031010", card = new { brand = "VISA", type = "DEBIT", bin = "476173", last4 = "0010", issuing_country = "SK" },
            }
        };

        object Json(Payment p) => new
        {
            payment_request_id = p.Id, gateway_payment_id = p.GatewayId, status = p.Status, status_reason = p.Reason, store_id = p.StoreId, terminal_id = p.TerminalId,
            transaction_type = "SALE", source_reference_id = p.SourceReference, epos_instance_id = p.EposInstance,
            requested_amount = new { amount = p.Amount, currency = p.Currency, tip = p.Tip },
            created_at = Time(p.Created), updated_at = Time(p.Updated),
            metadata = p.Status == "SUCCESSFUL" || p.Status == "FAILED" ? Metadata(p, p.Status == "SUCCESSFUL" ? "00" : "05") : null,
        };

        static string Time(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ss");

        static object Error(string code, string description) => new { code, description };
    }
}
