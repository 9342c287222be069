/*
 * Runs ApiRequest calls against a local CallistoApiServer and checks both the parsed replies and
 * what the server recorded in its Events and Notifications. The constructor starts a fresh server
 * on a free port for each test instance (xUnit makes one per test), and Dispose stops it, so no
 * test sees another's tokens or events. The server knows one user, and every ApiRequest is made
 * for the device id "till-1". The last test covers failures: an HTTP error status with its parsed
 * error body, and a connection that never reaches a server.
 */
using System.Net;
using System.Threading.Tasks;
using Callisto.Api.Core;
using Galviren.Stubs.CallistoApi;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.CallistoApi
{
    /// <summary>
    /// ApiRequest (001) against the cloud API stand-in.
    /// </summary>
    public class ApiRequestTests : IDisposable
    {
        readonly CallistoApiServer _server;
        readonly ApiRequest _api;

        public ApiRequestTests()
        {
            // The dictionary holds the only user and password the server accepts, so any other
            // pair is refused with invalid_grant.
            _server = new CallistoApiServer(FreePort(), new Dictionary<string, string> { ["anna"] = "s3cret" });
            _server.Start();
            // "till-1" is the device id the server records with each event and uses in the
            // notification key.
            _api = new ApiRequest(_server.Url, "till-1");
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Each call logs in again and returns a new token, so tests take it once and reuse it.
        /// </summary>
        string Token() => _api.GetAccessToken("anna", "s3cret").Response.AccessToken;

        [Fact]
        public void GetAccessToken_issues_bearer_token()
        {
            var r = _api.GetAccessToken("anna", "s3cret");
            Assert.True(r.IsSuccess, r.RawResponse);
            Assert.Equal("bearer", r.Response.TokenType);
            Assert.False(string.IsNullOrEmpty(r.Response.AccessToken));
        }

        [Fact]
        public void ValidAccessToken_accepts_issued_token()
        {
            var token = Token();
            var r = _api.ValidAccessToken(token);
            Assert.True(r.IsSuccess, r.RawResponse);
            Assert.Equal(token, r.Response.AccessToken);
        }

        [Fact]
        public void LogEvent_is_stored_with_default_type_device_and_utc_time()
        {
            // The event time is given in local time, but the server stores 1577836800, the Unix
            // seconds of 2020-01-01 00:00 UTC. This shows that ApiRequest converts the time to UTC
            // before sending it.
            var r = _api.LogEvent(Token(), "Drawer opened", eventTime: new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime());
            Assert.True(r.IsSuccess, r.RawResponse);
            var e = Assert.Single(_server.Events);
            Assert.Equal(("anna", "till-1", "Drawer opened", 8, 1577836800L, (string)null), (e.User, e.DeviceId, e.Message, e.Type, e.Time, e.Data));
        }

        [Fact]
        public void NotificationToken_is_set_then_cleared()
        {
            var token = Token();
            Assert.True(_api.SetNotificationFCMToken(token, "fcm-1").IsSuccess);
            // The server keys notification settings by "user/device".
            Assert.True(_server.Notifications["anna/till-1"].Enabled);
            Assert.True(_api.ClearNotificationFCMToken(token).IsSuccess);
            // Clearing removes the entry entirely instead of leaving it disabled.
            Assert.Empty(_server.Notifications);
        }

        [Fact]
        public void Ping_answers_server_time()
        {
            var r = _api.Ping();
            Assert.True(r.IsSuccess, r.RawResponse);
            // A ±5 second window allows for clock reads and the round trip.
            Assert.InRange(r.Response.Time.Value, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
        }

        [Fact]
        public async Task Errors_are_carried_by_the_response()
        {
            // Wrong password: the HTTP status and the parsed error body, sync and async.
            foreach (var r in new[] { _api.GetAccessToken("anna", "wrong"), await _api.GetAccessTokenAsync("anna", "wrong") })
            {
                Assert.False(r.IsSuccess);
                // A failed call keeps the WebException and still parses the error body and status.
                Assert.IsType<WebException>(r.Exception);
                Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
                Assert.Equal("invalid_grant", r.Response.Error);
            }
            // Unknown token.
            var v = _api.ValidAccessToken("no-such-token");
            Assert.Equal((HttpStatusCode?)HttpStatusCode.Unauthorized, v.StatusCode);
            Assert.Equal("invalid_token", v.Response.Error);
            // No server: exception kept, no status.
            var down = new ApiRequest($"http://127.0.0.1:{FreePort()}/").Ping();
            Assert.NotNull(down.Exception);
            Assert.Null(down.StatusCode);
            Assert.Null(down.Response);
        }
    }
}
