// A stand-in for the WatsonWebserver.Core package (not served): settings, context and routes that 007's HttpServer uses.
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace WatsonWebserver.Core
{
    /// <summary>
    /// Only GET and POST are declared here, while the library's HttpMethod also lists others such
    /// as PUT, DELETE and OPTIONS, so in this stub a request with any other method never matches a
    /// route.
    /// </summary>
    public enum HttpMethod { GET, POST }

    public class WebserverSettings
    {
        public WebserverSettings(string hostname, int port, bool ssl = false)
        {
            Hostname = hostname;
            Port = port;
            Ssl.Enable = ssl;
        }

        public string Hostname { get; set; }
        public int Port { get; set; }
        public SslSettings Ssl { get; set; } = new SslSettings();

        public class SslSettings
        {
            public bool Enable { get; set; }
            public X509Certificate2 SslCertificate { get; set; }
            public bool AcceptInvalidAcertificates { get; set; }
        }
    }

    public class HttpContextBase
    {
        public HttpRequestBase Request { get; set; }
        public HttpResponseBase Response { get; set; }
    }

    public class HttpRequestBase
    {
        public string Method { get; set; }
        public UrlDetails Url { get; set; } = new UrlDetails();
        public NameValueCollection Headers { get; set; } = new NameValueCollection();
        public string DataAsString { get; set; }
    }

    public class UrlDetails
    {
        public string RawWithoutQuery { get; set; }
        public NameValueCollection Parameters { get; set; } = new NameValueCollection();
    }

    public class HttpResponseBase
    {
        readonly Stream stream;

        public HttpResponseBase(Stream stream)
        {
            this.stream = stream;
        }

        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; }
        public NameValueCollection Headers { get; set; } = new NameValueCollection();
        public bool ResponseSent { get; private set; }

        /// <summary>
        /// Writes status, headers and the body, then the connection closes (one request a connection).
        /// </summary>
        public async Task<bool> Send(string data)
        {
            byte[] body = Encoding.UTF8.GetBytes(data ?? string.Empty);
            var head = new StringBuilder($"HTTP/1.1 {StatusCode} {System.Web.HttpWorkerRequest.GetStatusDescription(StatusCode)}\r\n");
            if (ContentType != null)
                head.Append($"Content-Type: {ContentType}\r\n");
            foreach (string key in Headers?.AllKeys ?? new string[0])
                head.Append($"{key}: {Headers[key]}\r\n");
            head.Append($"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            ResponseSent = true;
            await stream.WriteAsync(headBytes, 0, headBytes.Length);
            await stream.WriteAsync(body, 0, body.Length);
            await stream.FlushAsync();
            return true;
        }
    }

    public class WebserverRoutes
    {
        public WebserverRoutes(Func<HttpContextBase, Task> defaultRoute)
        {
            Default = defaultRoute;
        }

        public Func<HttpContextBase, Task> PreRouting { get; set; }
        public RoutingGroup PreAuthentication { get; } = new RoutingGroup();
        public Func<HttpContextBase, Task> Default { get; set; }
    }

    public class RoutingGroup
    {
        /// <summary>
        /// Static and Parameter are the same matcher in this stub, so a static route with a
        /// "{name}" segment also fills Url.Parameters; in the library, static routes match the
        /// whole path and take no parameters.
        /// </summary>
        public RouteManager Static { get; } = new RouteManager();
        public RouteManager Parameter { get; } = new RouteManager();

        internal Func<HttpContextBase, Task> Match(HttpContextBase ctx) => Static.Match(ctx) ?? Parameter.Match(ctx);
    }

    /// <summary>
    /// Routes by method and path; a path segment "{name}" takes any value into Url.Parameters[name].
    /// </summary>
    public class RouteManager
    {
        readonly List<(HttpMethod Method, string[] Segments, Func<HttpContextBase, Task> Handler)> routes = new List<(HttpMethod, string[], Func<HttpContextBase, Task>)>();

        public void Add(HttpMethod method, string path, Func<HttpContextBase, Task> handler)
        {
            routes.Add((method, path.Trim('/').Split('/'), handler));
        }

        internal Func<HttpContextBase, Task> Match(HttpContextBase ctx)
        {
            string[] segments = ctx.Request.Url.RawWithoutQuery.Trim('/').Split('/');
            foreach (var route in routes)
            {
                if (route.Method.ToString() != ctx.Request.Method || route.Segments.Length != segments.Length)
                    continue;
                var parameters = new NameValueCollection();
                int i = 0;
                for (; i < segments.Length; i++)
                {
                    string s = route.Segments[i];
                    if (s.StartsWith("{") && s.EndsWith("}"))
                        parameters[s.Substring(1, s.Length - 2)] = Uri.UnescapeDataString(segments[i]);
                    else if (!string.Equals(s, segments[i], StringComparison.OrdinalIgnoreCase))
                        break;
                }
                if (i < segments.Length)
                    continue;
                ctx.Request.Url.Parameters = parameters;
                return route.Handler;
            }
            return null;
        }
    }
}
