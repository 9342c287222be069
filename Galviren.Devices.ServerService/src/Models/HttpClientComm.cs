using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Galviren.Comm.HttpServer.Models;
using Newtonsoft.Json;

namespace Galviren.Devices.ServerService.Models
{
    /// <summary>
    /// Transport of the HTTP client to a peer's HTTP API (007): each job is a POST of its JSON to
    /// {base}/jobexecute|testserver|jobcancel/{tag}, the answer a GalvirenJob JSON.
    /// </summary>
    public class HttpClientComm
    {
        // Longer than the 40 s answer wait of the client, so the peer's own device timeout answers first.
        const int TimeoutSeconds = 60;
        readonly System.Net.Http.HttpClient client;
        readonly string baseUrl;
        readonly bool isDebugMode;

        public HttpClientComm(string baseUrl, bool isDebugMode)
        {
            this.baseUrl = baseUrl.TrimEnd('/');
            this.isDebugMode = isDebugMode;
            // The peer's https listener serves a self-made certificate; a 302 (job queued) is an answer, not a redirect.
            var handler = new HttpClientHandler { AllowAutoRedirect = false, ServerCertificateCustomValidationCallback = (m, c, ch, e) => true };
            client = new System.Net.Http.HttpClient(handler) { Timeout = TimeSpan.FromSeconds(TimeoutSeconds) };
        }

        public HttpResponse<GalvirenJob> DoJob(GalvirenJobData jobData, string tag) => Post("jobexecute", jobData, tag);

        public HttpResponse<GalvirenJob> DoTestServer(GalvirenJobData jobData, string tag) => Post("testserver", jobData, tag);

        public HttpResponse<GalvirenJob> DoCancel(GalvirenJobData jobData, string tag) => Post("jobcancel", jobData, tag);

        public HttpResponse<PingResponse> DoPingServer() => Send<PingResponse>(new HttpRequestMessage(HttpMethod.Get, baseUrl + "/ping"));

        HttpResponse<GalvirenJob> Post(string route, GalvirenJobData jobData, string tag)
        {
            string json = JsonConvert.SerializeObject(jobData, GalvirenJobData.GalvirenJobConverter.Settings);
            return Send<GalvirenJob>(new HttpRequestMessage(HttpMethod.Post, $"{baseUrl}/{route}/{Uri.EscapeDataString(tag)}") { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }

        /// <summary>
        /// The answer is read only from a 200; a timeout throws TimeoutException.
        /// </summary>
        HttpResponse<T> Send<T>(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (isDebugMode)
                        GlobalGalviren.ServerManager.LogAction($"HTTP {request.Method} {request.RequestUri}: {(int)response.StatusCode} {body}");
                    return new HttpResponse<T>
                    {
                        IsSuccessStatusCode = response.IsSuccessStatusCode,
                        Response = response.StatusCode == HttpStatusCode.OK ? GalvirenJob.FromJSON<T>(body) : default,
                    };
                }
            }
            catch (TaskCanceledException ex)
            {
                throw new TimeoutException(ex.Message, ex);
            }
        }
    }

    public class HttpResponse<T>
    {
        public bool IsSuccessStatusCode { get; set; }
        public T Response { get; set; }
    }
}
