// A stand-in for the cloud REST API that Callisto.Api.Core (Callisto.Api.Core) calls; not the real service.
// Loopback HttpListener: issues and checks tokens for the users it is given, stores log events and notification tokens.
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace Galviren.Stubs.CallistoApi
{
    public class CallistoApiServer : IDisposable
    {
        public class LogEvent
        {
            public string User, DeviceId, Message, Data;
            public int Type;
            public long Time;
        }

        public class Notification
        {
            public string FcmToken;
            public bool Enabled;
        }

        class Token
        {
            public string User;
            public DateTime Expires;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly IDictionary<string, string> _users;
        readonly TimeSpan _tokenLifetime;
        readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();

        public string Url { get; }
        public List<LogEvent> Events { get; } = new List<LogEvent>();
        /// <summary>Notification tokens by "user/device id".</summary>
        public Dictionary<string, Notification> Notifications { get; } = new Dictionary<string, Notification>();

        public CallistoApiServer(int port, IDictionary<string, string> users, TimeSpan? tokenLifetime = null)
        {
            _users = users;
            _tokenLifetime = tokenLifetime ?? TimeSpan.FromHours(1);
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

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
                    using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        (status, answer) = Answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(sr.ReadToEnd()));
                }
                catch (Exception ex) { (status, answer) = (500, Error("server_error", ex.Message)); }
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        (int, object) Answer(string method, string path, NameValueCollection f)
        {
            if (method != "POST")
                return (405, Error("invalid_request", "POST expected"));
            lock (_tokens)
            {
                if (path == "/api/Ping")
                    return (200, new { time = Now });
                if (path == "/api/GetToken")
                {
                    // OAuth grant types are case-sensitive.
                    if (f["grant_type"] != "password")
                        return (400, Error("unsupported_grant_type", $"Grant type '{f["grant_type"]}' is not supported."));
                    if (f["username"] == null || !_users.TryGetValue(f["username"], out var pwd) || pwd != f["password"])
                        return (400, Error("invalid_grant", "The user name or password is incorrect."));
                    var bytes = new byte[24];
                    using (var rng = RandomNumberGenerator.Create())
                        rng.GetBytes(bytes);
                    var token = Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
                    _tokens[token] = new Token { User = f["username"], Expires = DateTime.UtcNow + _tokenLifetime };
                    return (200, TokenAnswer(token, _tokens[token]));
                }
                if (path != "/api/ValidToken" && path != "/api/Log" && path != "/api/Notification/Token")
                    return (404, Error("not_found", path));
                if (!_tokens.TryGetValue(f["access_token"] ?? "", out var t) || t.Expires <= DateTime.UtcNow)
                    return (401, Error("invalid_token", "The access token is unknown or expired."));
                if (path == "/api/ValidToken")
                    return (200, TokenAnswer(f["access_token"], t));
                if (path == "/api/Log")
                {
                    Events.Add(new LogEvent { User = t.User, DeviceId = f["device_id"], Message = f["emsg"], Data = f["edata"], Type = int.Parse(f["etype"]), Time = long.Parse(f["etime"]) });
                    return (200, new { count = Events.Count(e => e.User == t.User), time = Now });
                }
                // An empty token clears the device's registration.
                var key = t.User + "/" + f["device_id"];
                if (string.IsNullOrEmpty(f["fcmt"]))
                    Notifications.Remove(key);
                else
                    Notifications[key] = new Notification { FcmToken = f["fcmt"], Enabled = bool.Parse(f["enable_notify"]) };
                return (200, new { time = Now });
            }
        }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static object Error(string error, string description) => new { error, error_description = description, time = Now };

        static object TokenAnswer(string token, Token t) =>
            new { access_token = token, token_type = "bearer", expires_in = (long)(t.Expires - DateTime.UtcNow).TotalSeconds, time = Now };
    }
}
