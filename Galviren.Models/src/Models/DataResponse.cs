using System.Diagnostics;
using System.Net;

namespace Galviren.Models
{
    /// <summary>
    /// The answer of one HTTP call of a device's REST client: the status and the parsed body
    /// (also for an error status, when the body parses).
    /// </summary>
    public class DataResponse<T>
    {
        public T Response { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode <= 299;

        public string Message { get; set; }

        public TraceEventType EventType { get; set; }
    }
}
