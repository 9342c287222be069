/*
 * Wraps a device service's HTTP JSON API behind synchronous methods, one per endpoint, each
 * returning a DataResponse. Each endpoint method builds a RestRequest from the configured endpoint
 * URI, attaches any request object as a JSON body through SetDataTo, and passes it to
 * GetRequestWithAuth with the shared Basic-auth authenticator and a per-call timeout.
 * GetRequestWithAuth records the request when logging is on, runs the retry loop and hands a
 * received HTTP response to ProcessResponse, which fills the result. Only the most recent call's
 * CancellationTokenSource is kept in a field, so Dispose can cancel a call still in progress.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Galviren.Devices.PC3000.Models;
using Galviren.Devices.PC3000.Models.PC3000Models;
using Galviren.Devices.PC3000.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Tools;
using Galviren.Models;

namespace Galviren.Devices.PC3000
{
    internal class PC3000EKasaComm : IDisposable
    {
        readonly string _apiUser;
        readonly string _apiPassword;
        readonly Uri _endpointUri;
        readonly bool _logRequest;
        PtcCommType _commType = PtcCommType.TCPIP;

        /// <summary>
        /// Created on first use by GetApiAuthenticator and then shared by every request from this
        /// instance.
        /// </summary>
        IAuthenticator authenticator = null;

        /// <summary>
        /// Replaced at the start of every GetRequestWithAuth call, so it always refers to the
        /// latest call only.
        /// </summary>
        private CancellationTokenSource _cts = null;

        public PC3000EKasaComm(Uri endpointUri, string user, string password, bool logRequest = false, PtcCommType commType = PtcCommType.TCPIP)
        {
            // Only the user is validated; a null password or endpoint is accepted here and fails
            // later, when requests are built.
            if (string.IsNullOrWhiteSpace(user)) throw new ArgumentNullException("user");
            _apiUser = user;
            _apiPassword = password;
            _logRequest = logRequest;
            _endpointUri = endpointUri;
            _commType = commType;
        }
        /// <summary>
        /// Posts to the endpoint URI itself, with no path appended, and uses the shorter 15000 ms
        /// timeout, unlike the other POST methods except SendOfflineDocumentsRequest.
        /// </summary>
        internal DataResponse<StoreDocumentResponse> DoBill(StoreDocumentRequest dataRequest)
        {
            RestRequest request = new RestRequest(_endpointUri, Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<StoreDocumentResponse>(request, 15000, GetApiAuthenticator());
        }

        internal DataResponse<SWInfoReponse> GetVersionPPEKK()
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/swinfo"), Method.Get);

            return GetRequestWithAuth<SWInfoReponse>(request, 15000, GetApiAuthenticator());
        }

        internal DataResponse<ChduUsageReponse> GetChduUsage()
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/chdu/usage"), Method.Get);

            return GetRequestWithAuth<ChduUsageReponse>(request, 15000, GetApiAuthenticator());
        }

        internal DataResponse<CertificateExpirationReponse> GetCertifikatExpiration()
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/merchant/expiration"), Method.Get);

            return GetRequestWithAuth<CertificateExpirationReponse>(request, 15000, GetApiAuthenticator());
        }

        internal DataResponse<MerchantResponse> GetMerchantLast()
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/merchant/get"), Method.Get);

            return GetRequestWithAuth<MerchantResponse>(request, 15000, GetApiAuthenticator());
        }

        internal DataResponse<PrinterSizeResponse> GetPrinterSupportedSize()
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/printer/supported_char_sizes"), Method.Get);

            return GetRequestWithAuth<PrinterSizeResponse>(request, 15000, GetApiAuthenticator());
        }

        internal DataResponse<OfflineReportResponse> SendOfflineDocumentsRequest(SendOfflineDocumentsRequest dataRequest)
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/document/send/offline"), Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<OfflineReportResponse>(request, 15000, GetApiAuthenticator());
        }


        /// <summary>
        /// The update, print, document and cash calls allow 30000 ms per attempt, which makes the
        /// overall cancellation 31000 ms.
        /// </summary>
        internal DataResponse<LocationResponse> UpdateLocationRequest(LocationRequest dataRequest)
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/location/update"), Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<LocationResponse>(request, 30000, GetApiAuthenticator());
        }

        internal DataResponse<PrintStringResponse> SendPrintStringRequest(PrintStringRequest dataRequest)
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/print"), Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<PrintStringResponse>(request, 30000, GetApiAuthenticator());
        }

        internal DataResponse<StoreDocumentResponse> GetDocumentRequest(DocumentRequest dataRequest)
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/document/get"), Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<StoreDocumentResponse>(request, 30000, GetApiAuthenticator());
        }

        internal DataResponse<StoreDocumentResponse> GetDocumentRequestByDocId(string clientDocId)
        {
            // The leading slash makes this path resolve from the host root, ignoring any path in
            // _endpointUri, and clientDocId is appended as given.
            RestRequest request = new RestRequest(new Uri(_endpointUri, "/api/documents/" + clientDocId), Method.Get);

            return GetRequestWithAuth<StoreDocumentResponse>(request, 30000, GetApiAuthenticator());
        }
        
        internal DataResponse<CashResponse> StoreCashRequest(CashRequest dataRequest)
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/cash"), Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<CashResponse>(request, 30000, GetApiAuthenticator());
        }

        internal DataResponse<StoreDocumentResponse> SendDocumentStoreRequest(StoreDocumentRequest dataRequest)
        {
            RestRequest request = new RestRequest(new Uri(_endpointUri, "api/document/store"), Method.Post);
            SetDataTo(request, dataRequest);

            return GetRequestWithAuth<StoreDocumentResponse>(request, 30000, GetApiAuthenticator());
        }


        /// <summary>
        /// Lazily builds one HttpBasicAuthenticator from the constructor credentials; later calls
        /// return that same object.
        /// </summary>
        IAuthenticator GetApiAuthenticator()
        {
            if (authenticator == null)
            {
                authenticator = new HttpBasicAuthenticator(_apiUser, _apiPassword);
            }
            return authenticator;
        }

        void SetDataTo(RestRequest request, object data, NullValueHandling nullValueHandling = NullValueHandling.Ignore)
        {
            request.AddHeader("Content-Type", "application/json");
            // Null properties are left out of the JSON body by default; the body parameter is what
            // GetRequestWithAuth later sends unchanged.
            request.AddParameter("application/json", JsonConvert.SerializeObject(data, Formatting.None, new JsonSerializerSettings() { NullValueHandling = nullValueHandling }), ParameterType.RequestBody);
        }

        /// <summary>
        /// Request Process with all issues, CommErrorCodes and Notifications
        /// </summary>
        /// <param name="request">The Request raw</param>
        /// <param name="timeout">The timeout for requests</param>
        /// <param name="authenticator">An IAuthenticator</param>
        /// <returns>The Raw Response</returns>
        DataResponse<T> GetRequestWithAuth<T>(RestRequest request, int timeout = 15000, IAuthenticator authenticator = null) where T : new()
        {
            // Retries until the service returns an HTTP response. A failing call is tried again every 200
            // ms. The third failure asks for the local service to be started, and the sixth
            // throws. Each attempt is bounded by its own timeout, and the whole loop by timeout +
            // 1000 ms. Example: timeout 15000 gives a 16000 ms overall cancellation.
            DataResponse<T> ret = new DataResponse<T>();
            try
            {
                SetRequestToResponse(ret, request, _logRequest);
                // The request was built from an absolute Uri, so its Resource is the full address
                // and the client is created for that address.
                RestClientOptions clientOptions = new RestClientOptions(request.Resource)
                {
                    Timeout = TimeSpan.FromMilliseconds(timeout),
                    Encoding = Encoding.UTF8
                };

                // Body-carrying methods get the JSON content type again here, even when SetDataTo
                // already set it.
                if (request.Method != Method.Get &&
                    request.Method != Method.Head &&
                    request.Method != Method.Delete)
                    request.AddOrUpdateHeader("Content-Type", "application/json");

                if (authenticator != null)
                    clientOptions.Authenticator = authenticator;
                // The overall deadline is one second longer than a single attempt, so a slow
                // attempt can finish before the loop is cancelled.
                _cts = new CancellationTokenSource();
                _cts.CancelAfter(timeout + 1000);
                RestClient client = new RestClient(clientOptions);

                bool connected;
                CancellationToken token = _cts.Token;
                int attempt = 0;
                do
                {
                    RestResponse communicationResponse = client.ExecuteAsync(request, token).GetAwaiter().GetResult();
                    // Completed means some HTTP response arrived, even one with an error status,
                    // so a 500 reply ends the loop and goes to ProcessResponse instead of being
                    // retried.
                    connected = communicationResponse.IsSuccessStatusCode || communicationResponse.ResponseStatus == ResponseStatus.Completed;
                    if (connected)
                    {
                        ProcessResponse(ret, communicationResponse, _logRequest);
                        break;
                    }
                    else
                    {
                        attempt++;
                        // The format receives the status code text, or "500" when there is no
                        // response object, plus the expected type name and the attempt count.
                        GlobalGalviren.ServerManager.LogAction(string.Format(PC3000Resources.PC3000_NoServiceAvailableComm, communicationResponse?.StatusCode.ToString() ?? "500", typeof(T).Name, attempt));
                        // The start request is raised once, only when the host is local and
                        // exactly at the third failure.
                        if (attempt == 3 && isLocalService)
                        {
                            GlobalGalviren.GalvirenEvents.OnStartServiceForDevice(this, new GalvirenGlobalEvents.StartServiceForDeviceArgs() { DeviceType = DeviceType.PC3000, ServiceName = "com.pc3000.fiscalcore.swb.sunmi" });
                        }
                    }

                    // Reached only after a failure, because a success breaks out of the loop
                    // before this pause.
                    System.Threading.Thread.Sleep(200);
                    // The check runs after the pause, so the sixth failure throws after its 200 ms
                    // sleep.
                    if (attempt > 5)
                    {
                        throw new MessageException(PC3000Resources.PC3000_NoServiceAvailableDesc, true) { ErrorCode = 500 };
                    }
                } while ((!connected) && (!token.IsCancellationRequested) && (!_cts.IsCancellationRequested));
                // Covers the loop ending through cancellation before any HTTP response was
                // received.
                if (!connected)
                {
                    throw new MessageException(PC3000Resources.PC3000_NoServiceAvailableDesc, true) { ErrorCode = 500 };
                }
            }
            catch (Exception ex)
            {
                // The exception is stored on the result before rethrowing, so the finally block
                // can still log it.
                ret.WebResponse.SetException(ex);
                throw;
            }
            finally
            {
                // Runs on both success and failure, so logged output includes the request, the raw
                // body and any exception.
                if (_logRequest && ret != null)
                {
                    LogResponse(ret);
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes the whole result as indented JSON, then the raw request, its data, the response
        /// body and the status, each as its own log entry.
        /// </summary>
        void LogResponse<T>(DataResponse<T> dataResponse)
        {
            try
            {
                var retString = Newtonsoft.Json.JsonConvert.SerializeObject(dataResponse, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                GlobalGalviren.ServerManager.LogAction($"ResponseObject:\r\n{retString}");
                if (dataResponse?.WebResponse != null)
                {
                    GlobalGalviren.ServerManager.LogAction($"RawRequest:\r\n{dataResponse.WebResponse.Request?.ToString()}");
                    GlobalGalviren.ServerManager.LogAction($"RawRequestData:\r\n{dataResponse.WebResponse.Request?.DatToString()}");
                    GlobalGalviren.ServerManager.LogAction($"RawResponse:\r\n{dataResponse.WebResponse.RawResponse}");
                    GlobalGalviren.ServerManager.LogAction($"RawStatus:\r\n HttpCode {dataResponse.WebResponse.StatusCode} Message {dataResponse.WebResponse.Message}");
                    if (dataResponse.WebResponse.Exception != null)
                    {
                        GlobalGalviren.ServerManager.LogAction($"RawException:\r\n{dataResponse.WebResponse.Exception.ToString()}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging failures are reported and swallowed, so they cannot replace the
                // exception GetRequestWithAuth is rethrowing.
                GlobalGalviren.HandleException(ex, false, "Can't log response");
            }
        }

        void SetRequestToResponse<T>(DataResponse<T> ret, RestRequest request, bool logRequests)
        {
            if (logRequests)
            {
                List<string> parameters = null;
                try
                {
                    // Each parameter becomes "Type Name (ContentType): Value", with the bracket
                    // part only when a content type is set; a formatting failure leaves the list
                    // null.
                    parameters = request.Parameters?.Select(r => string.Format("{0} {1}{2}: {3}",
                                                                  r.Type,
                                                                  r.Name,
                                                                  !string.IsNullOrWhiteSpace(r.ContentType) ? string.Format(" ({0})", r.ContentType) : "",
                                                                  r.Value)
                                                                 ).ToList();

                }
                catch { }
                // Recorded only when logging is on; otherwise WebResponse.Request stays as the
                // DataResponse created it.
                ret.WebResponse.Request = new DataResponse<T>.WebRequestResponse.RequestObject(
                     request.Resource,
                     parameters,
                     request.Method.ToString()
                     );
            }
        }

        /// <summary>
        /// A substring test on the host only, so any host name containing "localhost" also counts
        /// as local.
        /// </summary>
        bool isLocalService => _endpointUri.Host.Contains("localhost") || _endpointUri.Host.Contains("127.0.0.1");

        void ProcessResponse<T>(DataResponse<T> ret, RestResponse response, bool logRequests)
        {
            // The HTTP status is copied on every path, so callers can still see an error code
            // after the error handling below clears the message.
            ret.StatusCode = response.StatusCode;
            ret.WebResponse.ContentType = response.ContentType;
            var resString = response.Content;
            if (logRequests)
            {
                ret.WebResponse.RawResponse = resString;
            }
            // IsSuccessful means a 2xx status with no transport error; other responses take the
            // error branch.
            if (response.IsSuccessful)
            {
                // For bool results no body is parsed; the value is true here because this branch
                // runs only on success.
                if (typeof(T) == typeof(bool))
                {
                    ret.Response = (T)Convert.ChangeType(response.IsSuccessful, typeof(T));
                }
                else
                    ret.Response = JsonConvert.DeserializeObject<T>(resString);
            }
            else
            {
                ret.Message = response.ErrorMessage;
                // Falls back to the raw body when RestSharp supplies no error text.
                if (string.IsNullOrWhiteSpace(ret.Message)) ret.Message = response.Content;
                ret.EventType = TraceEventType.Error;
                if (resString != null && !resString.IsNullOrEmpty())
                {
                    try
                    {
                        // If an error body parses as T, the call is treated as informational, with
                        // the parsed object and an empty message; a body that fails to parse keeps
                        // the error state.
                        ret.Response = JsonConvert.DeserializeObject<T>(resString);
                        ret.EventType = TraceEventType.Information;
                        ret.Message = string.Empty;
                    }
                    catch (Exception){ }
                }
            }
        }

        /// <summary>
        /// Cancels only the latest call's token; an in-progress attempt ends at the next
        /// cancellation check, and the loop then throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _cts?.Cancel();
            }
            catch { }
        }
    }
}
