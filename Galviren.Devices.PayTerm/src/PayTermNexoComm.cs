using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Galviren.Devices.PayTerm.Properties;
using Galviren.Models;
using System.Diagnostics;
using System.Net;
using Tools;
using static Galviren.Devices.PayTerm.Nexo.NexoModels;

namespace Galviren.Devices.PayTerm
{
    /// <summary>
    /// HTTP link to a nexo payment service. Every nexo message (payment, reversal, status,
    /// diagnosis, reconciliation) is POSTed as JSON to "{base}/nexo" and answered with a
    /// DataModelResponse; the Dotypay terminal list is GET "{base}/terminals". The base is the
    /// terminal's URI, or "{CloudUrl}/{CloudId}/" for a Cloud link (cloud key in header
    /// X-Cloud-Key). Dotypay authorises with a bearer token, the others with basic user and
    /// password. With an IP3kPaymentService (Android host) the JSON goes to it instead of HTTP.
    /// </summary>
    internal class PayTermNexoComm : IDisposable
    {
        internal const string NexoPath = "nexo", TerminalsPath = "terminals";
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        private readonly Uri baseUri;
        private readonly PtcCommType commType;
        private readonly string cloudKey;
        private IAuthenticator authenticator;
        private IP3kPaymentService paymentService;
        private RestClient client;
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Milliseconds one HTTP answer may take.
        /// </summary>
        private const int Timeout = 30000;

        public PayTermNexoComm(Uri uri, string token, bool dbg, string cloudKey, PtcCommType commType, PtcBankCommType bankCommType, string cloudUrl, string cloudId)
            : this(commType == PtcCommType.Cloud ? new Uri($"{cloudUrl?.TrimEnd('/')}/{cloudId}/") : uri, cloudKey, commType)
        {
            if (!string.IsNullOrEmpty(token)) authenticator = new JwtAuthenticator(token);
        }

        public PayTermNexoComm(Uri uri, string user, string password, bool dbg, string cloudKey, PtcCommType commType, PtcBankCommType bankCommType, IP3kPaymentService paymentService)
            : this(uri, cloudKey, commType)
        {
            if (!string.IsNullOrEmpty(user)) authenticator = new HttpBasicAuthenticator(user, password ?? "");
            this.paymentService = paymentService;
        }

        private PayTermNexoComm(Uri uri, string cloudKey, PtcCommType commType)
        {
            baseUri = uri;
            this.cloudKey = cloudKey;
            this.commType = commType;
        }

        /// <summary>
        /// The service runs on this machine (the P3Pay service of an Android till).
        /// </summary>
        public bool isLocalService => commType == PtcCommType.AndroidService || baseUri.IsLoopback;

        public void SetServiceComm(IP3kPaymentService paymentService) => this.paymentService = paymentService;

        public void Open() => client ??= new RestClient(new RestClientOptions(baseUri) { Timeout = TimeSpan.FromMilliseconds(Timeout), Authenticator = authenticator });

        public void Close()
        {
            client?.Dispose();
            client = null;
        }

        public void Dispose()
        {
            cts.Cancel();
            Close();
        }

        public DataResponse<DataModelResponse> DoPayment(DataModelRequest request) => Nexo(request);

        public DataResponse<DataModelResponse> GetDiagnosisStatus(DataModelRequest request) => Nexo(request);

        public DataResponse<DataModelResponse> GetTransactionStatus(DataModelRequest request) => Nexo(request);

        public DataResponse<DataModelResponse> DoReconciliation(DataModelRequest request) => Nexo(request);

        public DataResponse<TerminalList> GetTerminalList() => Send<TerminalList>(Method.Get, TerminalsPath, null);

        /// <summary>
        /// A nexo answer without a readable body is an error: an empty success throws
        /// PayTermErrMsg501 (the driver then polls the transaction status), an HTTP error its status.
        /// </summary>
        private DataResponse<DataModelResponse> Nexo(DataModelRequest request)
        {
            var ret = Send<DataModelResponse>(Method.Post, NexoPath, JsonConvert.SerializeObject(request, jsonSettings));
            if (ret.Response is not null) return ret;
            if (ret.IsSuccessStatusCode) throw new MessageException(PayResources.PayTermErrMsg501, TraceEventType.Warning);
            string format = ret.StatusCode != HttpStatusCode.InternalServerError ? PayResources.PayTermStatusHTTPDesc
                : commType == PtcCommType.Cloud ? PayResources.PayTermStatusHTTP500Cloud : PayResources.PayTermStatusHTTP500Local;
            throw new MessageException(string.Format(format, (int)ret.StatusCode, ret.StatusCode, ret.Message), TraceEventType.Error);
        }

        /// <summary>
        /// Throws only when no answer came (no service); an HTTP error status is returned with its
        /// message and a null Response unless the body parses.
        /// </summary>
        private DataResponse<T> Send<T>(Method method, string path, string json)
        {
            var ret = new DataResponse<T> { StatusCode = HttpStatusCode.OK };
            string content;
            if (paymentService is not null)
                content = paymentService.NexoIntentExecute(json, cts.Token).GetAwaiter().GetResult();
            else
            {
                Open();
                var request = new RestRequest(path, method);
                if (!string.IsNullOrEmpty(cloudKey) && commType == PtcCommType.Cloud) request.AddHeader("X-Cloud-Key", cloudKey);
                if (json is not null) request.AddStringBody(json, DataFormat.Json);
                var response = client.ExecuteAsync(request, cts.Token).GetAwaiter().GetResult();
                if (response.ResponseStatus != ResponseStatus.Completed)
                    throw new MessageException(string.Format(PayResources.PayTermNoServiceAvailable, response.ResponseStatus, baseUri, response.ErrorMessage), TraceEventType.Error);
                ret.StatusCode = response.StatusCode;
                content = response.Content;
            }
            ret.Response = Parse<T>(content);
            ret.EventType = ret.IsSuccessStatusCode ? TraceEventType.Information : TraceEventType.Error;
            ret.Message = ret.IsSuccessStatusCode ? "" : Parse<CloudGatewayDotypayResponse>(content)?.Message ?? content;
            return ret;
        }

        private static T Parse<T>(string content)
        {
            try
            {
                return string.IsNullOrWhiteSpace(content) ? default : JsonConvert.DeserializeObject<T>(content);
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}
