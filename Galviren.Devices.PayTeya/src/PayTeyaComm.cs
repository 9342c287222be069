/*
 * Teya calls run synchronously through one HttpClient. Each public API method builds a path and
 * goes through Api<T>, which refreshes the token if needed, sends the call with Send, retries once
 * after a 401 and wraps the result in a DataResponse. Device login is a separate chain:
 * GetDeviceRegistration runs first, then GetDeviceAccessTokenByDeviceCode is polled until it
 * returns a token, and SaveAccessTokens writes that token into a config. The token fields of
 * config are the state all calls share; a refresh changes them in place.
 */
using Galviren.Devices.PayTeya.Models;
using Galviren.Devices.PayTeya.Properties;
using Galviren.Models;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Tools;

namespace Galviren.Devices.PayTeya
{
    /// <summary>
    /// REST client of the Teya cloud: the POS-link API at Config.APIUrl with a Bearer token, and
    /// the OAuth device login and token refresh at Config.AuthUrl. An access token that has expired
    /// (or is refused with 401) is renewed once with the refresh token before the call is repeated.
    /// </summary>
    internal class PayTeyaComm : IDisposable
    {
        /// <summary>
        /// This is the caller's config object, so tokens and expiry written by RefreshAccessToken
        /// persist beyond this client.
        /// </summary>
        private readonly ConfigPayTeya config;
        private readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Only Dispose cancels this source, which aborts any blocked Send with an
        /// OperationCanceledException.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        public Action<string, TraceEventType> LogAction { get; set; }

        public PayTeyaComm(ConfigPayTeya config)
        {
            this.config = config;
            // A ReadTimeout of zero or less falls back to the default, and the timeout covers auth
            // calls as well as API calls.
            client.Timeout = TimeSpan.FromMilliseconds(config.ReadTimeout > 0 ? config.ReadTimeout : ConfigPayTeya.ReadTimeoutDefault);
        }

        public DataResponse<TeyaPaymentResponse> DoPayment(TeyaPaymentRequest request) => Api<TeyaPaymentResponse>(HttpMethod.Post, "payment-requests", request);

        /// <summary>
        /// A null id becomes an empty segment, and escaping keeps a '/' in the id from changing the
        /// path: "a/b" becomes "a%2Fb".
        /// </summary>
        public DataResponse<TeyaPaymentResponse> GetTransactionStatus(string paymentRequestId) => Api<TeyaPaymentResponse>(HttpMethod.Get, "payment-requests/" + Uri.EscapeDataString(paymentRequestId ?? ""));

        public DataResponse<TeyaUpdatePaymentResponse> DoPaymentUpdate(string paymentRequestId, TeyaUpdatePaymentRequest request) => Api<TeyaUpdatePaymentResponse>(new HttpMethod("PATCH"), "payment-requests/" + Uri.EscapeDataString(paymentRequestId ?? ""), request);

        public DataResponse<TeyaPaymentCancelResponse> DoCancel(TeyaPaymentCancelRequest request) => Api<TeyaPaymentCancelResponse>(HttpMethod.Post, "refunds", request);

        public DataResponse<TeyaRetrieveStoreResponse> GetStoreList() => Api<TeyaRetrieveStoreResponse>(HttpMethod.Get, "stores");

        public DataResponse<TeyaRetrieveTerminalResponse> GetTerminalList(string storeId) => Api<TeyaRetrieveTerminalResponse>(HttpMethod.Get, "stores/" + Uri.EscapeDataString(storeId ?? "") + "/terminals");

        /// <summary>
        /// Starts the device login: the answer carries the user code and QR code that the merchant
        /// confirms, and the device code that GetDeviceAccessTokenByDeviceCode polls with.
        /// </summary>
        public TeyaDeviceVerificationResponse GetDeviceRegistration()
        {
            // Without AuthUrl the method throws before any request is sent.
            if (string.IsNullOrEmpty(config.AuthUrl))
                throw new MessageException(PayTeyaResources.PayTeyaRegistrationNoURL);
            var body = new TeyaDeviceVerificationRequest { ClientId = config.ClientID, ClientSecret = config.ClientSecret }.ToJson();
            // The auth endpoints get no Bearer header; the client id and secret travel in the
            // body.
            var (status, text) = Send(HttpMethod.Post, Url(config.AuthUrl, "device/authorize"), new StringContent(body, Encoding.UTF8, "application/json"), null);
            if (status != HttpStatusCode.OK)
                throw new MessageException(HttpText(status, "device/authorize", text));
            return JsonConvert.DeserializeObject<TeyaDeviceVerificationResponse>(text, Converter.Settings);
        }

        /// <summary>
        /// One poll of the device-code grant: null while the merchant has not confirmed the login
        /// yet; a refused or expired login throws.
        /// </summary>
        public TeyaTokenRefreshResponse GetDeviceAccessTokenByDeviceCode(string deviceCode)
        {
            // The grant type is the standard OAuth device-code grant; deviceCode comes from the
            // registration answer.
            var token = Token("urn:ietf:params:oauth:grant-type:device_code", "device_code", deviceCode);
            // Both errors mean the login is not confirmed yet, so null tells the caller to poll
            // again; this method does not wait between polls.
            if (token.Error == "authorization_pending" || token.Error == "slow_down")
                return null;
            if (!string.IsNullOrEmpty(token.Error) || string.IsNullOrEmpty(token.AccessToken))
                throw new MessageException(PayTeyaResources.PayTeyaNoAuthorizationWithTerminal + " " + token.Error);
            return token;
        }

        /// <summary>
        /// The expiry uses the local clock: an ExpiresIn of 3600 received at 10:00:00 gives
        /// 11:00:00. An answer without a refresh token keeps the old one.
        /// </summary>
        public void SaveAccessTokens(TeyaTokenRefreshResponse response, ConfigPayTeya config)
        {
            config.AccessToken = response.AccessToken;
            if (!string.IsNullOrEmpty(response.RefreshToken))
                config.RefreshToken = response.RefreshToken;
            config.TokenExpiration = DateTime.Now.AddSeconds(response.ExpiresIn);
        }

        private TeyaTokenRefreshResponse Token(string grantType, string name, string value)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = grantType, [name] = value, ["client_id"] = config.ClientID, ["client_secret"] = config.ClientSecret });
            var (status, text) = Send(HttpMethod.Post, Url(config.AuthUrl, "token"), form, null);
            // The token answer is read without Converter.Settings. An empty body yields a response
            // whose Error is the status name, such as "BadRequest".
            var token = string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<TeyaTokenRefreshResponse>(text);
            return token ?? new TeyaTokenRefreshResponse { Error = status.ToString() };
        }

        /// <summary>
        /// Renews the access token with the refresh token; false when there is none or it is refused.
        /// </summary>
        private bool RefreshAccessToken()
        {
            if (string.IsNullOrEmpty(config.RefreshToken))
                return false;
            var token = Token("refresh_token", "refresh_token", config.RefreshToken);
            if (!string.IsNullOrEmpty(token.Error) || string.IsNullOrEmpty(token.AccessToken))
            {
                // A refused refresh is logged, not thrown; callers go on with the old token.
                LogAction?.Invoke(PayTeyaResources.PayTeyaNoAccessToComunication + " " + token.Error, TraceEventType.Warning);
                return false;
            }
            SaveAccessTokens(token, config);
            return true;
        }

        private DataResponse<T> Api<T>(HttpMethod method, string path, object body = null) where T : TeyaErrorResponse, new()
        {
            if (string.IsNullOrEmpty(config.AccessToken))
                throw new MessageException(PayTeyaResources.PayTeyaNoAccessToComunication, TraceEventType.Error);
            // A 30-second margin refreshes a token that will expire before it arrives: an expiry
            // of 10:00:20 checked at 10:00:00 triggers a refresh. If the refresh fails, the call
            // still goes out and may end in a 401.
            if (config.TokenExpiration <= DateTime.Now.AddSeconds(30))
                RefreshAccessToken();

            // The body is serialized once so a retry resends the same JSON. Each Send gets new
            // content because disposing the request disposes its content.
            string url = Url(config.APIUrl, path), json = body == null ? null : JsonConvert.SerializeObject(body, Converter.Settings);
            var (status, text) = Send(method, url, json == null ? null : new StringContent(json, Encoding.UTF8, "application/json"), config.AccessToken);
            // There is only one retry: if the refresh fails or the retry also answers 401, that
            // status is returned.
            if (status == HttpStatusCode.Unauthorized && RefreshAccessToken())
                (status, text) = Send(method, url, json == null ? null : new StringContent(json, Encoding.UTF8, "application/json"), config.AccessToken);

            var ret = new DataResponse<T> { StatusCode = status };
            try
            {
                // A body that is not JSON leaves Response null instead of failing the call.
                ret.Response = JsonConvert.DeserializeObject<T>(text, Converter.Settings);
            }
            catch (JsonException) { }
            // A body that is no JSON error still answers an error the driver can show.
            if (!ret.IsSuccessStatusCode && ret.Response?.IsError != true)
                ret.Response = new T { Code = "HTTP_ERROR_CODE", Description = HttpText(status, url, text) };
            ret.Message = ret.Response?.ToString();
            return ret;
        }

        /// <summary>
        /// Blocking with GetAwaiter().GetResult raises the original exception, for example a
        /// timeout's TaskCanceledException, rather than an AggregateException.
        /// </summary>
        private (HttpStatusCode, string) Send(HttpMethod method, string url, HttpContent content, string bearer)
        {
            using (var request = new HttpRequestMessage(method, url) { Content = content })
            {
                if (bearer != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
                using (var response = client.SendAsync(request, cts.Token).GetAwaiter().GetResult())
                {
                    var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // Debug mode logs the full URL and response body.
                    if (config.IsDebugMode)
                        LogAction?.Invoke($"{method} {url} -> {(int)response.StatusCode} {text}", TraceEventType.Verbose);
                    return (response.StatusCode, text);
                }
            }
        }

        /// <summary>
        /// A trailing slash on the base is dropped so the join gives exactly one: "api/" and
        /// "stores" give "api/stores".
        /// </summary>
        private static string Url(string baseUrl, string path) => baseUrl.TrimEnd('/') + "/" + path;

        /// <summary>
        /// The placeholders are filled into the resource text; {httpCode} takes the number, e.g.
        /// 404 for NotFound.
        /// </summary>
        private static string HttpText(HttpStatusCode status, string url, string body) =>
            PayTeyaResources.PayTermStatusHTTPDesc.Replace("{httpCode}", ((int)status).ToString()).Replace("{httpUrl}", url).Replace("{resultBody}", body);

        public void Dispose()
        {
            // Cancelling before disposing ends sends that are still blocked.
            cts.Cancel();
            client.Dispose();
        }
    }
}
