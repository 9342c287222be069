// A stand-in for the WatsonWebserver.Lite package (not served): an HTTP/1.1 server on a TcpListener,
// https through SslStream with the settings' certificate, one request a connection.
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using WatsonWebserver.Core;

namespace WatsonWebserver.Lite
{
    public class WebserverLite : IDisposable
    {
        readonly WebserverSettings settings;
        TcpListener listener;

        public WebserverLite(WebserverSettings settings, Func<HttpContextBase, Task> defaultRoute)
        {
            this.settings = settings;
            Routes = new WebserverRoutes(defaultRoute);
        }

        public WebserverRoutes Routes { get; }

        public void Start()
        {
            // The hostname must be a literal IP address here, because IPAddress.Parse throws on a
            // name such as "localhost"; the library also accepts host names.
            listener = new TcpListener(IPAddress.Parse(settings.Hostname), settings.Port);
            // A restart must not wait for the closed connections' TIME_WAIT on this port.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            TcpListener started = listener;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await started.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return; // stopped
                    }
                    _ = Task.Run(() => Handle(client));
                }
            });
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        async Task Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    if (settings.Ssl.Enable)
                    {
                        var ssl = new SslStream(stream, false);
                        await ssl.AuthenticateAsServerAsync(settings.Ssl.SslCertificate, false, SslProtocols.Tls12, false);
                        stream = ssl;
                    }
                    HttpContextBase ctx = await ReadRequest(stream);
                    try
                    {
                        if (Routes.PreRouting != null)
                            await Routes.PreRouting(ctx);
                        // No preflight route is registered: a browser's OPTIONS preflight is answered 200 with
                        // the headers that pre-routing set.
                        if (ctx.Request.Method != "OPTIONS")
                            await (Routes.PreAuthentication.Match(ctx) ?? Routes.Default)(ctx);
                    }
                    catch (Exception) when (!ctx.Response.ResponseSent)
                    {
                        ctx.Response.StatusCode = 500;
                        ctx.Response.ContentType = "text/plain";
                        await ctx.Response.Send("Internal Server Error");
                    }
                    if (!ctx.Response.ResponseSent)
                        await ctx.Response.Send(null);
                }
                catch (Exception)
                {
                    // a dropped connection or a failed handshake ends only this request
                }
            }
        }

        static async Task<HttpContextBase> ReadRequest(Stream stream)
        {
            // Head: bytes up to the empty line.
            var head = new List<byte>();
            byte[] one = new byte[1];
            while (head.Count < 4 || head[head.Count - 1] != '\n' || head[head.Count - 3] != '\n')
            {
                if (await stream.ReadAsync(one, 0, 1) == 0)
                    throw new EndOfStreamException();
                head.Add(one[0]);
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] requestLine = lines[0].Split(' ');
            var request = new HttpRequestBase { Method = requestLine[0].ToUpperInvariant() };
            // Everything after '?' is dropped and no query values are kept, whereas the library
            // exposes the query string on the request.
            request.Url.RawWithoutQuery = requestLine[1].Split('?')[0];
            foreach (string line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                await stream.WriteAsync(proceed, 0, proceed.Length);
            }
            byte[] body = new byte[int.TryParse(request.Headers["Content-Length"], out int length) ? length : 0];
            for (int read = 0; read < body.Length;)
            {
                int n = await stream.ReadAsync(body, read, body.Length - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            request.DataAsString = Encoding.UTF8.GetString(body);
            return new HttpContextBase { Request = request, Response = new HttpResponseBase(stream) };
        }
    }
}
