using Callisto.Api.Core;
using Galviren.Stubs.CallistoApi;

namespace CallistoApiExample
{
    /// <summary>
    /// CallistoApiExample.exe [url|port] [user] [password]: with a URL it talks to that service, else it starts
    /// the stand-in of stubs/CallistoApi on 127.0.0.1:port (default 18090) with the given user.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string url = args.Length > 0 && args[0].StartsWith("http") ? args[0] : null;
            string user = args.Length > 1 ? args[1] : "demo", password = args.Length > 2 ? args[2] : "demo123";
            CallistoApiServer stub = null;
            if (url == null)
            {
                stub = new CallistoApiServer(args.Length > 0 ? int.Parse(args[0]) : 18090, new Dictionary<string, string> { [user] = password });
                stub.Start();
                url = stub.Url;
                Console.WriteLine("Stand-in listening on " + url);
            }

            var api = new ApiRequest(url, "till-1") { UserAgent = "CallistoApiExample" };
            var token = api.GetAccessToken(user, password);
            Console.WriteLine($"GetToken: {(token.IsSuccess ? "OK" : token.StatusCode?.ToString() ?? token.Exception.Message)} {token.RawResponse}");
            // A failed login ends with exit code 1 before any call that needs the token.
            if (!token.IsSuccess)
                return 1;
            var accessToken = token.Response.AccessToken;
            Console.WriteLine("ValidToken: " + api.ValidAccessToken(accessToken).RawResponse);
            Console.WriteLine("Log: " + api.LogEvent(accessToken, "Example started", "{\"till\":1}").RawResponse);
            Console.WriteLine("Notification token: " + api.SetNotificationFCMToken(accessToken, "fcm-example-token").RawResponse);
            var ping = api.Ping();
            // A ping with no response prints time 0, which is the Unix epoch.
            Console.WriteLine($"Ping: server time {DateTimeOffset.FromUnixTimeSeconds(ping.Response?.Time ?? 0):u}");
            stub?.Dispose();
            // The exit code depends only on the ping; the results of the earlier calls are printed
            // but not checked.
            return ping.IsSuccess ? 0 : 1;
        }
    }
}
