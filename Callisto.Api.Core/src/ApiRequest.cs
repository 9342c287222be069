/*
 * Client for a token-based HTTP API. Each public method builds a form-encoded parameter set with
 * UrlParamsDictionary, appends a fixed path to the base URL normalized in the constructor, and
 * passes the result to one of two shared helpers. The helpers perform the request and wrap the
 * outcome in ApiResponse<T>. Most calls add the optional device id, and every helper call sends
 * the instance's UserAgent. Most operations come in sync and async pairs with identical payloads,
 * and the helpers turn every exception into a recorded failure instead of throwing.
 */
using Callisto.Api.Core.Support;
using Callisto.Api.Data.Request;
using Callisto.Api.Data.Response;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;

namespace Callisto.Api.Core
{
    public class ApiRequest
    {
        /// <summary>
        /// Member names are sent verbatim as the HTTP verb through ToString(), so they must stay
        /// spelled exactly as the verbs; only POST writes a request body.
        /// </summary>
        public enum HttpMethod
        {
            GET,
            POST
        }

        /// <summary>
        /// Sent as the User-Agent header by the helpers, but only when it is not null or
        /// whitespace; it is read on each call, so changing it affects later requests.
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// Null unless a non-whitespace id was given; when set, it is added as device_id to token,
        /// log and notification requests.
        /// </summary>
        private readonly string _deviceId;
        /// <summary>
        /// Base URL with one trailing slash removed; each endpoint path appended to it begins with
        /// '/'.
        /// </summary>
        private readonly string _applicationUrl;

        public ApiRequest(string applicationUrl)
        {
            if (!String.IsNullOrEmpty(applicationUrl) && applicationUrl.EndsWith("/"))
            {
                applicationUrl = applicationUrl.Length > 1 ? applicationUrl.Substring(0, applicationUrl.Length - 1) : "";
            }

            _applicationUrl = applicationUrl;
        }

        public ApiRequest(string applicationUrl, string deviceId) : this(applicationUrl)
        {
            // A null, empty or whitespace device id leaves _deviceId null, so later calls omit
            // device_id entirely.
            if (!String.IsNullOrWhiteSpace(deviceId))
                _deviceId = deviceId;
        }

        /// <summary>
        /// Posts the credentials to /api/GetToken with grant_type set to the lowercased name of
        /// ApiLoginGrantTypes.Password; a null userName or password drops that key, since
        /// ConvertToUrlString skips null values.
        /// </summary>
        public ApiResponse<ApiTokenResponse> GetAccessToken(string userName, string password)
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "username" , userName },
                { "password" , password },
                { "grant_type", ApiLoginGrantTypes.Password.ToString().ToLowerInvariant() }
            };
            if (!String.IsNullOrWhiteSpace(_deviceId))
                postData["device_id"] = _deviceId;

            var payload = postData.ConvertToUrlString();
            return CreateApiRequest<ApiTokenResponse>(_applicationUrl + "/api/GetToken", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        /// <summary>
        /// Async twin of GetAccessToken with the same payload and endpoint.
        /// </summary>
        public async Task<ApiResponse<ApiTokenResponse>> GetAccessTokenAsync(string userName, string password)
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "username" , userName },
                { "password" , password },
                { "grant_type", ApiLoginGrantTypes.Password.ToString().ToLowerInvariant() }
            };
            if (!String.IsNullOrWhiteSpace(_deviceId))
                postData["device_id"] = _deviceId;

            var payload = postData.ConvertToUrlString();
            return await CreateApiRequestAsync<ApiTokenResponse>(_applicationUrl + "/api/GetToken", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        /// <summary>
        /// Posts the token to /api/ValidToken; the reply is parsed as ApiTokenResponse, the same
        /// type as the login call.
        /// </summary>
        public ApiResponse<ApiTokenResponse> ValidAccessToken(string accessToken)
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "access_token" , accessToken }
            };

            if (!string.IsNullOrWhiteSpace(_deviceId))
                postData["device_id"] = _deviceId;

            var payload = postData.ConvertToUrlString();
            return CreateApiRequest<ApiTokenResponse>(_applicationUrl + "/api/ValidToken", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        public async Task<ApiResponse<ApiTokenResponse>> ValidAccessTokenAsync(string accessToken)
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "access_token" , accessToken }
            };
            if (!String.IsNullOrWhiteSpace(_deviceId))
                postData["device_id"] = _deviceId;

            var payload = postData.ConvertToUrlString();
            return await CreateApiRequestAsync<ApiTokenResponse>(_applicationUrl + "/api/ValidToken", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        /// <summary>
        /// A null message is sent as an empty emsg, etype defaults to 8, and etime defaults to the
        /// current local time, converted with ApiResponseBase.ToUnixTimestamp.
        /// </summary>
        public ApiResponse<ApiTokenResponse> LogEvent(string accessToken, string message, string eventData = null, int? eventTrackType = null, DateTime? eventTime = null)
        {
            var postdata = new UrlParamsDictionary
            {
                { "access_token" , accessToken },
                {"emsg", message ?? ""},
                { "etype" , eventTrackType ?? 8 },
                {"etime", ApiResponseBase.ToUnixTimestamp(eventTime ?? DateTime.Now) }
            };

            // edata is sent only when it has non-whitespace content; otherwise the key is absent
            // rather than empty.
            if (!String.IsNullOrWhiteSpace(eventData))
                postdata["edata"] = eventData;

            if (!string.IsNullOrWhiteSpace(_deviceId))
                postdata["device_id"] = _deviceId;

            var payload = postdata.ConvertToUrlString();
            return CreateApiRequest<ApiTokenResponse>(_applicationUrl + "/api/Log", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        /// <summary>
        /// Same payload rules as LogEvent; DateTime.Now is read when the method is called, before
        /// any await.
        /// </summary>
        public async Task<ApiResponse<ApiTokenResponse>> LogEventAsync(string accessToken, string message, string eventData = null, int? eventTrackType = null, DateTime? eventTime = null)
        {
            var postdata = new UrlParamsDictionary
            {
                { "access_token" , accessToken },
                {"emsg", message ?? ""},
                { "etype" , eventTrackType ?? 8 },
                {"etime", ApiResponseBase.ToUnixTimestamp(eventTime ?? DateTime.Now) }
            };

            if (!String.IsNullOrWhiteSpace(eventData))
                postdata["edata"] = eventData;

            if (!string.IsNullOrWhiteSpace(_deviceId))
                postdata["device_id"] = _deviceId;

            var payload = postdata.ConvertToUrlString();
            return await CreateApiRequestAsync<ApiTokenResponse>(_applicationUrl + "/api/Log", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        public ApiResponse<ApiTokenResponse> SetNotificationFCMToken(string accessToken, string fcmToken)
        {
            // Defaults enable_notify to true.
            return SetNotificationFCMToken(accessToken, fcmToken, true);
        }

        /// <summary>
        /// A null token is sent as an empty fcmt value rather than omitted, because
        /// ConvertToUrlString drops only null values; enable_notify is sent as the bool's text,
        /// "True" or "False".
        /// </summary>
        public ApiResponse<ApiTokenResponse> SetNotificationFCMToken(string accessToken, string fcmToken, bool enableNotify)
        {
            var postdata = new UrlParamsDictionary
            {
                { "access_token" , accessToken },
                {"fcmt", fcmToken ?? ""},
                {"enable_notify", enableNotify }
            };

            if (!string.IsNullOrWhiteSpace(_deviceId))
                postdata["device_id"] = _deviceId;

            var payload = postdata.ConvertToUrlString();
            return CreateApiRequest<ApiTokenResponse>(_applicationUrl + "/api/Notification/Token", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        public ApiResponse<ApiTokenResponse> ClearNotificationFCMToken(string accessToken)
        {
            // Clearing is a Set call with a null token, so the payload carries an empty fcmt and
            // enable_notify=True, plus device_id when set.
            return SetNotificationFCMToken(accessToken, null);
        }

        public async Task<ApiResponse<ApiTokenResponse>> SetNotificationFCMTokenAsync(string accessToken, string fcmToken)
        {
            return await SetNotificationFCMTokenAsync(accessToken, fcmToken, true);
        }

        public async Task<ApiResponse<ApiTokenResponse>> SetNotificationFCMTokenAsync(string accessToken, string fcmToken, bool enableNotify)
        {
            var postdata = new UrlParamsDictionary
            {
                { "access_token" , accessToken },
                {"fcmt", fcmToken ?? ""},
                {"enable_notify", enableNotify }
            };

            if (!string.IsNullOrWhiteSpace(_deviceId))
                postdata["device_id"] = _deviceId;

            var payload = postdata.ConvertToUrlString();
            return await CreateApiRequestAsync<ApiTokenResponse>(_applicationUrl + "/api/Notification/Token", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        public async Task<ApiResponse<ApiTokenResponse>> ClearNotificationFCMTokenAsync(string accessToken)
        {
            return await SetNotificationFCMTokenAsync(accessToken, null);
        }

        /// <summary>
        /// Sends a fixed f=b form body to /api/Ping without a token or device id; the reply is
        /// parsed only as ApiResponseBase.
        /// </summary>
        public ApiResponse<ApiResponseBase> Ping()
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "f" , "b" }
            };

            var payload = postData.ConvertToUrlString();
            return CreateApiRequest<ApiResponseBase>(_applicationUrl + "/api/Ping", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        public async Task<ApiResponse<ApiResponseBase>> PingAsync()
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "f" , "b" }
            };

            var payload = postData.ConvertToUrlString();
            return await CreateApiRequestAsync<ApiResponseBase>(_applicationUrl + "/api/Ping", HttpMethod.POST, payload, "application/x-www-form-urlencoded", UserAgent);
        }

        public string GetOpenAppUrl(string accessToken)
        {
            UrlParamsDictionary postData = new UrlParamsDictionary
            {
                { "access_token" , accessToken },
            };

            return $"{_applicationUrl}/api/OpenApp?{postData.ConvertToUrlString()}";
        }

        /// <summary>
        /// Concatenates apiUrl directly onto the base URL, so it needs a leading '/' (e.g.
        /// "/api/Items"); postData is sent as given and used only for POST. Uses the synchronous
        /// helper.
        /// </summary>
        public ApiResponse<T> CreateCustomApiRequest<T>(string apiUrl, HttpMethod method, string postData = null, string dataType = "application/x-www-form-urlencoded")
        {
            return CreateApiRequest<T>($"{_applicationUrl}{apiUrl}", method, postData, dataType, UserAgent);
        }

        #region Helpers

        /// <summary>
        /// Never throws: any failure is caught and stored on the returned ApiResponse via
        /// SetException. On success RawResponse holds the body text and Response its JSON
        /// deserialization into T; a deserialization error also lands in the catch.
        /// </summary>
        private ApiResponse<T> CreateApiRequest<T>(string url, HttpMethod method, string postData = null, string dataType = "application/x-www-form-urlencoded", string userAgent = null)
        {
            ApiResponse<T> ret = new ApiResponse<T>();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (!String.IsNullOrWhiteSpace(userAgent))
                    request.UserAgent = userAgent;
                request.Method = method.ToString();

                if (method == HttpMethod.POST)
                {
                    // A null or whitespace body becomes empty, so the POST still sends
                    // Content-Length 0.
                    if (String.IsNullOrWhiteSpace(postData))
                    {
                        postData = "";
                    }

                    // ContentLength is set from the UTF-8 byte count, not the string length,
                    // before the request stream is opened; "é" is 1 char but 2 bytes.
                    request.ContentType = dataType;
                    byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                    request.ContentLength = byteArray.Length;
                    using (Stream dataStreamReq = request.GetRequestStream())
                    {
                        dataStreamReq.Write(byteArray, 0, byteArray.Length);
                        dataStreamReq.Close();
                    }
                }

                // GetResponse throws WebException for non-success HTTP statuses, which routes
                // those replies to the catch block.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream dataStreamReq = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(dataStreamReq))
                        {
                            string responseFromServer = sr.ReadToEnd();
                            ret.RawResponse = responseFromServer;
                            ret.Response = JsonConvert.DeserializeObject<T>(responseFromServer);
                            sr.Close();
                            dataStreamReq.Close();
                            response.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ret.SetException(ex);
                // Only HTTP-level errors carry an HttpWebResponse; this method sets StatusCode
                // here and nowhere on the success path. The error body is read and parsed the same
                // way, so callers can see the server's error payload. Failures with no response,
                // such as name resolution errors, skip this block.
                if (ex is WebException && (((WebException)ex).Response) is HttpWebResponse)
                {
                    ret.StatusCode = ((HttpWebResponse)((WebException)ex).Response).StatusCode;

                    // Reading or parsing the error body may fail, for example on a non-JSON page;
                    // that exception is discarded, leaving the recorded exception and status as
                    // the result.
                    try
                    {
                        using (Stream dataStreamReq = ((WebException)ex).Response.GetResponseStream())
                        {
                            using (StreamReader sr = new StreamReader(dataStreamReq))
                            {
                                string responseFromServer = sr.ReadToEnd();
                                ret.RawResponse = responseFromServer;
                                ret.Response = JsonConvert.DeserializeObject<T>(responseFromServer);
                                sr.Close();
                                dataStreamReq.Close();
                                ((WebException)ex).Response.Close();
                            }
                        }
                    }
                    catch { }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same contract and error handling as CreateApiRequest, using the awaited variants of the
        /// request-stream, response and read calls.
        /// </summary>
        private async Task<ApiResponse<T>> CreateApiRequestAsync<T>(string url, HttpMethod method, string postData = null, string dataType = "application/x-www-form-urlencoded", string userAgent = null)
        {
            ApiResponse<T> ret = new ApiResponse<T>();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (!String.IsNullOrWhiteSpace(userAgent))
                    request.UserAgent = userAgent;
                request.Method = method.ToString();

                if (method == HttpMethod.POST)
                {
                    if (String.IsNullOrWhiteSpace(postData))
                    {
                        postData = "";
                    }

                    request.ContentType = dataType;
                    byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                    request.ContentLength = byteArray.Length;
                    using (Stream dataStreamReq = await request.GetRequestStreamAsync())
                    {
                        await dataStreamReq.WriteAsync(byteArray, 0, byteArray.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)(await request.GetResponseAsync()))
                {
                    using (Stream dataStreamReq = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(dataStreamReq))
                        {
                            string responseFromServer = await sr.ReadToEndAsync();
                            ret.RawResponse = responseFromServer;
                            ret.Response = JsonConvert.DeserializeObject<T>(responseFromServer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ret.SetException(ex);
                if (ex is WebException && (((WebException)ex).Response) is HttpWebResponse)
                {
                    ret.StatusCode = ((HttpWebResponse)((WebException)ex).Response).StatusCode;

                    try
                    {
                        using (Stream dataStreamReq = ((WebException)ex).Response.GetResponseStream())
                        {
                            using (StreamReader sr = new StreamReader(dataStreamReq))
                            {
                                string responseFromServer = await sr.ReadToEndAsync();
                                ret.RawResponse = responseFromServer;
                                ret.Response = JsonConvert.DeserializeObject<T>(responseFromServer);
                                sr.Close();
                                dataStreamReq.Close();
                                ((WebException)ex).Response.Close();
                            }
                        }
                    }
                    catch { }
                }
            }
            return ret;
        }

        #endregion
    }
}
