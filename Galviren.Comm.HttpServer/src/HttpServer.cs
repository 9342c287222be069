/*
 * Serves a JSON HTTP API on up to two WatsonWebserver Lite listeners: one bound to loopback on a
 * fixed port, and one bound to all interfaces on the LAN port that runs only when the config
 * enables it. Both listeners get the same routes, the same CORS pre-routing step and a default
 * route that answers 403. StartServer stops any running listeners, starts the loopback one and
 * then the LAN one, while connectivity events start or stop only the LAN listener. The job routes
 * parse a GalvirenJobData from the request body, pass it to POSServerBase and return its answer as
 * JSON. For HTTPS, certificate bytes come from a provider delegate and must pass a loopback TLS
 * handshake before use; after the LAN listener starts, the service can be published, waiting on a
 * semaphore released by the device-reload event when devices are not loaded yet.
 */
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galviren.Comm.HttpServer.Models;
using Galviren.Models;
using WatsonWebserver.Core;
using WatsonWebserver.Lite;
using static Galviren.GlobalGalviren;

namespace Galviren.Comm.HttpServer
{
    /// <summary>
    /// Owns both listener instances, their cancellation sources, the publish state and the lazily
    /// created server state object, and subscribes to the global device and connectivity events for
    /// its whole lifetime until Dispose.
    /// </summary>
    public class HttpServer : ICommServer, IDisposable
    {
        private WebserverLite? _localhostServer; // localhost-only server for local HTTP API
        /// <summary>
        /// Cancelling this ends the background task that keeps the localhost start task alive; the
        /// listener itself is stopped separately through Stop and Dispose.
        /// </summary>
        private CancellationTokenSource? _localhostCts;
        private WebserverLite? _lanServer; // LAN-accessible HTTP API
        private CancellationTokenSource? _lanCts;

        /// <summary>
        /// Provider set by SetConfig; appIdent calls it on each read, so the published profile gets
        /// the current value, or an empty string when no provider was set.
        /// </summary>
        private Func<string>? getAppIdent;
        private string appIdent => getAppIdent?.Invoke() ?? string.Empty;

        /// <summary>
        /// Used both as the published instance name and as the key passed when unpublishing, so it
        /// must not change between the two calls.
        /// </summary>
        private string serviceInstanceName = string.Empty;
        /// <summary>
        /// Set only through SetConfig; when false, StartLanServer never tries to publish the LAN
        /// service.
        /// </summary>
        private bool publishService = false;

        /// <summary>
        /// First private IPv4 address found by StartLanServer; it goes into the published URL and
        /// profile, and publishing is refused while it is null.
        /// </summary>
        private IPAddress? ipAddress = null;
        /// <summary>
        /// Port of the loopback listener; the shown code gives it no setter.
        /// </summary>
        private UInt16 port = 21210;
        /// <summary>
        /// Port of the LAN listener, replaced by SetConfig; it is read when the LAN listener
        /// starts, so a change applies only on the next start.
        /// </summary>
        private UInt16 portLan = 21209;
        /// <summary>
        /// Route prefix read by RegisterRoutes at start time and also sent in the published profile
        /// as the path.
        /// </summary>
        private string apiPath = "/api/v1";
        /// <summary>
        /// Built by StartLanServer from the protocol, the chosen LAN address and portLan.
        /// </summary>
        private string urlEndPoint = string.Empty;

        private bool configAvailable = false;
        /// <summary>
        /// Starts with no permit and holds at most one; a device reload releases it, and the
        /// waiting publish task takes it before publishing.
        /// </summary>
        private readonly SemaphoreSlim _configAvailableSemaphore = new(0, 1);
        /// <summary>
        /// True from the moment PublishServiceInternal hands the profile to the publisher; it gates
        /// both a repeated publish and UnPublishService.
        /// </summary>
        private bool publishedService;
        /// <summary>
        /// Cancels the publish task that waits for device configuration; replaced each time a new
        /// wait is started and cancelled whenever the LAN listener stops.
        /// </summary>
        private CancellationTokenSource? _publishServiceCts;
        /// <summary>
        /// Kept so PublishServiceAsync can tell that a wait is still pending and avoid starting a
        /// second one.
        /// </summary>
        private Task? _publishServiceTask;

        /// <summary>
        /// A provider supplies the certificate (fresh on each call) so the server always uses the CURRENT
        /// certificate instead of a stale snapshot, and a manual regeneration takes effect without an app restart.
        /// </summary>
        private Func<byte[]?>? getCertFunc;

        /// <summary>
        /// Password passed with the certificate bytes to every X509Certificate2 load in
        /// LoadServerCertificate.
        /// </summary>
        private string certKey = "<CERT_PASSWORD>";


        public HttpServer()
        {
            // Reading ServerState here goes through its lazy getter, so the state object and its
            // ChangeState subscription exist from construction on.
            ServerState.Server = this;
            // These three subscriptions are removed in Dispose; without that the global events
            // would keep this instance reachable and keep calling it.
            GlobalGalviren.GalvirenEvents.OutputDevicesReloaded += GalvirenEvents_OutputDevicesReloaded;
            GlobalGalviren.GalvirenEvents.OutputDevicesClear += GalvirenEvents_OutputDevicesClear;
            GlobalGalviren.GalvirenEvents.ConnectionChanged += GalvirenEvents_ConnectionChanged;
        }

        /// <summary>
        /// Reacts only while the HTTP server is enabled in the config; only the LAN listener is
        /// touched and the localhost listener keeps running in both branches.
        /// </summary>
        private void GalvirenEvents_ConnectionChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            if (IsActive)
            {
                if (e.IsLocalNetwork)
                {
                    // A second start is prevented only by the null check, so a LAN listener that
                    // is already running is left alone when the network reports local connectivity
                    // again.
                    if (_lanServer == null && GlobalGalviren.Config.PublishHttpInMDns)
                    {
                        // Started without awaiting; the OnlyOnFaulted continuation reports the
                        // task's AggregateException, so a failing start does not go unobserved.
                        _ = StartLanServer().ContinueWith(t => GlobalGalviren.HandleException(t.Exception!, false, "HttpServer (LAN) error"), TaskContinuationOptions.OnlyOnFaulted);
                    }
                }
                else
                {
                    if (_lanServer != null)
                    {
                        // The published service is withdrawn only when the event also reports
                        // internet access and the service was published; otherwise only the
                        // listener and the pending publish wait are stopped.
                        StopLanServer(e.IsInternet);
                    }
                }
            }
        }

        // -------------------------------
        // HANDLE EVENTS
        // -------------------------------
        private void GalvirenEvents_OutputDevicesClear(object? sender, EventArgs e)
        {
            // Device logging happens only in debug mode; the handler only flips the flag below.
            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction("HttpServer device cleared");
            }
            configAvailable = false;
        }

        private void GalvirenEvents_OutputDevicesReloaded(object? sender, EventArgs e)
        {
            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction("HttpServer device reloaded");
            }
            // Releasing the semaphore wakes a publish task that is waiting for the device
            // configuration.
            configAvailable = true;
            // Release on a full semaphore with a maximum of one would throw
            // SemaphoreFullException, so several reloads before a wait collapse into a single
            // permit.
            if (_configAvailableSemaphore.CurrentCount == 0)
            {
                _configAvailableSemaphore.Release();
            }
        }

        /// <summary>
        /// A listener field becomes null only in the stop methods, so this reports true from the
        /// moment a listener object is created.
        /// </summary>
        public bool IsRunning => _localhostServer != null || _lanServer != null;
        /// <summary>
        /// Read from the global config on every access, so a config change is seen by the next
        /// connectivity event without a restart.
        /// </summary>
        public bool IsActive => GlobalGalviren.Config.HttpServer;

        public CommClientType ServerType => CommClientType.HttpServer;

        // -------------------------------
        // DISPOSE
        // -------------------------------
        public void Dispose()
        {
            // The cancellation sources are cancelled first so the keep-alive tasks and any pending
            // publish wait end before the listeners are stopped below.
            _localhostCts?.Cancel();
            _lanCts?.Cancel();
            _publishServiceCts?.Cancel();
            // The parameterless overload passes true, so a published service is withdrawn during
            // disposal.
            StopServer();
            // Disposed only after the publish wait was cancelled above, so no task is left
            // awaiting the semaphore.
            _configAvailableSemaphore?.Dispose();
            _publishServiceCts?.Dispose();

            // Unsubscribing here balances the three subscriptions made in the constructor.
            GlobalGalviren.GalvirenEvents.OutputDevicesReloaded -= GalvirenEvents_OutputDevicesReloaded;
            GlobalGalviren.GalvirenEvents.OutputDevicesClear -= GalvirenEvents_OutputDevicesClear;
            GlobalGalviren.GalvirenEvents.ConnectionChanged -= GalvirenEvents_ConnectionChanged;
        }


        // -------------------------------
        // START SERVER 
        // -------------------------------
        public async Task StartServer()
        {
            // Ak už beží, najprv zastav (napr. po zmene connectivity)
            if (_localhostServer != null || _lanServer != null)
            {
                // Stops both listeners and withdraws a published service before the new start, so
                // ports and the publish flag begin from a clean state.
                StopServer();
            }

            // 1) Localhost server (only on 127.0.0.1)
            await StartLocalhostServer();

            // 2) LAN server (on all interfaces)
            if (GlobalGalviren.Config.PublishHttpInMDns)
            {
                // Awaited after the localhost start, so the LAN listener comes up second and only
                // when mDNS publishing of HTTP is enabled in the config.
                await StartLanServer();
            }
        }

        private async Task StartLocalhostServer()
        {
            bool useHttps = false;
            string protocol = useHttps ? "https" : "http";

            // Binds to the loopback address only, so this listener is reachable from the same
            // machine and not from the network.
            WebserverSettings settings = new(IPAddress.Loopback.ToString(), port, useHttps);

            if (useHttps)
            {
                X509Certificate2? cert = LoadServerCertificate();
                if (cert != null)
                {
                    settings.Ssl = new WebserverSettings.SslSettings
                    {
                        SslCertificate = cert,
                        Enable = true,
                        AcceptInvalidAcertificates = true,
                    };
                }
            }

            // The previous server (restart after a connectivity change) may still hold the port for a short
            // moment — wait so this start does not fail with an address-already-in-use error.
            await WaitForPortFreeAsync(IPAddress.Loopback, port, "Localhost");

            // DefaultRoute answers every request that matches no registered route; the PreRouting
            // step runs before routing and adds the CORS headers to all responses.
            _localhostServer = new WebserverLite(settings, DefaultRoute);
            _localhostServer.Routes.PreRouting = async (ctx) =>
            {
                AddResponseCORSHeaders(ctx);
            };
            RegisterRoutes(_localhostServer);
            // A fresh source per start, because the previous one was cancelled by the stop that
            // ran before.
            _localhostCts = new CancellationTokenSource();

            GlobalGalviren.ServerManager.LogAction($"HttpServer (Localhost) starting: {protocol}://127.0.0.1:{port}");
            ServerState.SetState($"Načítava sa (Localhost)", TraceEventType.Information);

            // The task starts the listener and then waits on the token until a stop cancels it;
            // the cancellation is swallowed, while an exception from Start is reported without
            // rethrowing.
            _ = Task.Run(async () =>
            {
                try
                {
                    _localhostServer.Start();
                    await Task.Delay(Timeout.Infinite, _localhostCts.Token);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exc)
                {
                    GlobalGalviren.HandleException(exc, false, "HttpServer (Localhost) error");
                }
            });

            // The state is set to started after a fixed 300 ms without any confirmation that Start
            // succeeded in the background task.
            await Task.Delay(300);
            ServerState.SetStateStart();
        }

        /// <summary>
        /// Sends 403 with the body {"error":"Error"}; details is null and so omitted by the
        /// NullValueHandling setting on ErrorApiResponse.
        /// </summary>
        private static async Task DefaultRoute(HttpContextBase ctx)
        {
            ctx.Response.StatusCode = 403;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Error", null)));
            return;
        }

        private async Task StartLanServer()
        {
            // Only private-range IPv4 addresses of interfaces that are up qualify; the first one
            // found becomes the advertised address even though the listener binds to all
            // interfaces.
            var list = HttpServer.GetDeviceIpAddresses().ToList();
            // Without a LAN address the method logs and returns, leaving _lanServer null so a
            // later connectivity event can try again.
            if (list == null || list.Count == 0)
            {
                GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) nie je možné spustiť - žiadna LAN IP adresa.");
                return;
            }
            ipAddress = list.First();
            string protocol = GlobalGalviren.Config.UseHttps ? "https" : "http";
            urlEndPoint = $"{protocol}://{ipAddress}:{portLan}";

            WebserverSettings settings = new("0.0.0.0", portLan, GlobalGalviren.Config.UseHttps);

            // With HTTPS required and no usable certificate the LAN listener is not started at
            // all, and the state carries a warning instead.
            if (GlobalGalviren.Config.UseHttps == true)
            {
                X509Certificate2? cert = LoadServerCertificate();
                if (cert == null)
                {
                    GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) sa nespusti — chyba certifikat pre HTTPS.");
                    ServerState.SetState($"Certifikat pre HTTPS (LAN) sa nepodarilo nacitat", TraceEventType.Warning);
                    return;
                }
                settings.Ssl = new WebserverSettings.SslSettings
                {
                    SslCertificate = cert,
                    Enable = true,
                    AcceptInvalidAcertificates = true,
                };
            }

            // Probes the same wildcard address the listener binds to, so a leftover binding from
            // the previous LAN listener is detected.
            await WaitForPortFreeAsync(IPAddress.Any, portLan, "LAN");

            _lanServer = new WebserverLite(settings, DefaultRoute);
            _lanServer.Routes.PreRouting = async (ctx) =>
            {
                AddResponseCORSHeaders(ctx);
            };
            RegisterRoutes(_lanServer);
            _lanCts = new CancellationTokenSource();

            GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) starting: " + urlEndPoint + ", name " + serviceInstanceName);
            ServerState.SetState($"Načítava sa (LAN)", TraceEventType.Information);

            _ = Task.Run(async () =>
            {
                try
                {
                    _lanServer.Start();
                    await Task.Delay(Timeout.Infinite, _lanCts.Token);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exc)
                {
                    GlobalGalviren.HandleException(exc, false, "HttpServer (LAN) error");
                }
            });

            await Task.Delay(300);

            // PublishServiceAsync is not awaited; it either publishes at once or leaves a
            // background task waiting for the device configuration.
            if (publishService)
            {
                PublishServiceAsync();
            }

            // Like the localhost start, this marks the server as started after the fixed delay and
            // not after a confirmed listener start.
            ServerState.SetStateStart();
        }

        // Zaregistruje rovnaké routy na akýkoľvek server instance (DRY pre localhost + LAN)
        private void RegisterRoutes(WebserverLite server)
        {
            // Ping is reachable both at the root and under the API prefix, with GET or POST; with
            // apiPath "/api/v1" the same handler serves /ping and /api/v1/ping.
            server.Routes.PreAuthentication.Static.Add(HttpMethod.GET, "/ping", Ping);
            server.Routes.PreAuthentication.Static.Add(HttpMethod.POST, "/ping", Ping);
            server.Routes.PreAuthentication.Static.Add(HttpMethod.GET, apiPath + "/ping", PingApi);
            server.Routes.PreAuthentication.Static.Add(HttpMethod.POST, apiPath + "/ping", PingApi);

            // Throws on every request, so the response to this path depends on how the webserver
            // handles an exception thrown by a route.
            server.Routes.PreAuthentication.Static.Add(HttpMethod.GET, apiPath + "/http500", async (ctx) =>
            {
                throw new Exception("Chyba 500");
            });

            server.Routes.PreAuthentication.Static.Add(HttpMethod.GET, apiPath + "/version", Version);
            server.Routes.PreAuthentication.Static.Add(HttpMethod.POST, apiPath + "/version", Version);

            // Parameter routes take the last path segment as the tag; with apiPath "/api/v1", a
            // POST to /api/v1/jobexecute/abc passes the tag "abc".
            server.Routes.PreAuthentication.Parameter.Add(HttpMethod.POST, apiPath + "/jobexecute/{tag}", async (ctx) =>
            {
                string tag = ctx.Request.Url.Parameters["tag"];
                await JobExecute(ctx, tag);
            });
            server.Routes.PreAuthentication.Parameter.Add(HttpMethod.POST, apiPath + "/jobcancel/{tag}", async (ctx) =>
            {
                string tag = ctx.Request.Url.Parameters["tag"];
                await JobCancel(ctx, tag);
            });
            server.Routes.PreAuthentication.Parameter.Add(HttpMethod.POST, apiPath + "/testserver/{tag}", async (ctx) =>
            {
                string tag = ctx.Request.Url.Parameters["tag"];
                await JobTestServer(ctx, tag);
            });
        }

        /// <summary>
        /// The timestamp is local time in 18 digits: four for the year, two each for month, day,
        /// hour, minute and second, then four for ten-thousandths of a second.
        /// </summary>
        private static async Task Ping(HttpContextBase ctx)
        {
            var response = new PingResponse
            {
                message = "Ok",
                timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff"),
            };
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Send(JsonConvert.SerializeObject(response));
        }

        private static async Task PingApi(HttpContextBase ctx)
        {
            await Ping(ctx);
        }

        /// <summary>
        /// Reuses PingResponse so clients parse the same shape; the message field carries the short
        /// version instead of "Ok".
        /// </summary>
        private static async Task Version(HttpContextBase ctx)
        {
            var response = new PingResponse
            {
                message = GlobalGalviren.GalvirenShortVersion,
                timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff"),
            };
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Send(JsonConvert.SerializeObject(response));
        }

        private async Task JobExecute(HttpContextBase ctx, string tag)
        {
            GalvirenJobData? taskData;
            try
            {
                // Any parse failure in this block, including from the second parse of the body
                // below, goes to the catch and produces a 400 response.
                taskData = GalvirenJobData.FromJSON(ctx.Request.DataAsString);
                // JObject.Parse also throws when the body is valid JSON but not an object; with no
                // guid in the body and the URL tag "abc", the job's Guid becomes "abc".
                if (taskData != null && string.IsNullOrEmpty((string)JObject.Parse(ctx.Request.DataAsString)["guid"])) // the Guid getter makes up an id when the job has none
                {
                    taskData.Guid = tag;
                }
            }
            catch (Exception exc)
            {
                // The exception message reaches the client only in debug mode; otherwise the
                // details field is left out of the JSON.
                GlobalGalviren.HandleException(exc, false, "Nezname data");
                ctx.Response.StatusCode = 400;
                ctx.Response.ContentType = "application/json";
                await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Bad request", GlobalGalviren.IsDebugMode ? exc.Message : null)));
                return;
            }

            if (taskData != null)
            {
                // The status callback is bound to the URL tag, so every status report of this job
                // is sent through SendTaskStatus together with that tag.
                CommServerAnswer[]? serverAnswer = Devices.ServerService.POSServerBase.JobExecute(taskData, (xmlTask, isDone) => SendTaskStatus(xmlTask, isDone, tag), true);
                // A non-null answer is returned immediately with 200 as a GalvirenJob holding the
                // job's Guid and the answer array; a null answer gives 302 and a message instead.
                if (serverAnswer != null)
                {
                    GalvirenJob answer = new GalvirenJob()
                    {
                        TaskGuid = taskData.Guid,
                        ServerAnswer = serverAnswer
                    };
                    string json = GalvirenJob.ToJSON(answer, Newtonsoft.Json.Formatting.None);
                    ctx.Response.StatusCode = 200;
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.Send(json);
                }
                else
                {
                    ctx.Response.StatusCode = 302;
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Job enqued to executing", null)));
                }
                return;
            }

            // Reached when FromJSON returned null without throwing; the 400 then carries no
            // details.
            ctx.Response.StatusCode = 400;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Bad request", null)));
            return;
        }

        private async Task JobCancel(HttpContextBase ctx, string tag)
        {
            GalvirenJobData? taskData;
            try
            {
                // Same parsing and Guid rule as JobExecute: a missing or empty guid in the body is
                // replaced by the URL tag.
                taskData = GalvirenJobData.FromJSON(ctx.Request.DataAsString);
                if (taskData != null && string.IsNullOrEmpty((string)JObject.Parse(ctx.Request.DataAsString)["guid"]))
                {
                    taskData.Guid = tag;
                }
            }
            catch (Exception exc)
            {
                GlobalGalviren.HandleException(exc, false, "Nezname data");
                ctx.Response.StatusCode = 400;
                ctx.Response.ContentType = "application/json";
                await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Bad request", GlobalGalviren.IsDebugMode ? exc.Message : null)));
                return;
            }

            if (taskData != null)
            {
                // The cancel call takes no status callback, unlike JobExecute; a non-null answer
                // is wrapped the same way as an executed job.
                CommServerAnswer[]? serverAnswer = Devices.ServerService.POSServerBase.JobCancel(taskData, true);
                if (serverAnswer != null)
                {
                    GalvirenJob answer = new GalvirenJob()
                    {
                        TaskGuid = taskData.Guid,
                        ServerAnswer = serverAnswer
                    };
                    string json = GalvirenJob.ToJSON(answer, Newtonsoft.Json.Formatting.None);
                    ctx.Response.StatusCode = 200;
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.Send(json);
                }
                else
                {
                    ctx.Response.StatusCode = 302;
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Job enqued to executing", null)));
                }
                return;
            }

            ctx.Response.StatusCode = 400;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Bad request", null)));
            return;
        }

        private async Task JobTestServer(HttpContextBase ctx, string tag)
        {
            GalvirenJobData? taskData;
            try
            {
                // Same parsing and Guid rule as the other job routes, so a body without a guid
                // uses the URL tag.
                taskData = GalvirenJobData.FromJSON(ctx.Request.DataAsString);
                if (taskData != null && string.IsNullOrEmpty((string)JObject.Parse(ctx.Request.DataAsString)["guid"]))
                {
                    taskData.Guid = tag;
                }
            }
            catch (Exception exc)
            {
                GlobalGalviren.HandleException(exc, false, "Nezname data");
                ctx.Response.StatusCode = 400;
                ctx.Response.ContentType = "application/json";
                await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Bad request", GlobalGalviren.IsDebugMode ? exc.Message : null)));
                return;
            }

            if (taskData != null)
            {
                // This route returns a ServerState in the GalvirenJob rather than an answer array,
                // and a null result still gets status 200 with a message.
                ServerState? serverAnswer = Devices.ServerService.POSServerBase.TestServerDevice(taskData, false);
                if (serverAnswer != null)
                {
                    GalvirenJob answer = new GalvirenJob()
                    {
                        TaskGuid = taskData.Guid,
                        ServerState = serverAnswer
                    };
                    string json = GalvirenJob.ToJSON(answer, Newtonsoft.Json.Formatting.None);
                    ctx.Response.StatusCode = 200;
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.Send(json);
                }
                else
                {
                    ctx.Response.StatusCode = 200;
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Job enqued to executing", null)));
                }
                return;
            }

            ctx.Response.StatusCode = 400;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.Send(JsonConvert.SerializeObject(new ErrorApiResponse("Bad request", null)));
            return;
        }

        private void SendTaskStatus(GalvirenJobData xmlTask, bool isDone, string tag)
        {
        }

        /// <summary>
        /// Waits until the given address+port can be bound, retrying briefly.
        /// </summary>
        private static async Task WaitForPortFreeAsync(IPAddress bindAddress, int checkPort, string serverName)
        {
            // Up to three bind attempts with 300 ms after each failed one, so a port that stays
            // busy delays the start by about 900 ms; after that the method returns anyway and the
            // real listener start runs regardless.
            const int maxAttempts = 3;
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                TcpListener? probe = null;
                try
                {
                    probe = new TcpListener(bindAddress, checkPort);
                    // A successful Start means the address and port can be bound now; the loop
                    // ends and the finally block frees the port again.
                    probe.Start();
                    break; // port free
                }
                catch (SocketException)
                {
                    // Only a SocketException counts as a busy port and leads to another attempt;
                    // any other exception ends the wait at once.
                    GlobalGalviren.ServerManager.LogAction($"HttpServer ({serverName}) port {checkPort} je este obsadeny, caka sa na uvolnenie ({attempt + 1}/{maxAttempts}).");
                }
                catch (Exception)
                {
                    break;
                }
                finally
                {
                    try
                    {
                        // The probe must release the port before the real listener binds it; the
                        // finally block runs on the success path through break as well.
                        probe?.Stop();
                    }
                    catch (Exception)
                    {
                    }
                }
                await Task.Delay(300);
            }
        }

        // -------------------------------
        // STOP SERVER
        // -------------------------------
        public void StopServer(bool isInternet)
        {
            // The service is withdrawn only when isInternet is true, but the published flag is
            // cleared either way, so a later LAN start can publish again.
            if (isInternet && publishedService)
            {
                UnPublishService();
            }
            publishedService = false;

            // Cancel any localhost server tasks
            _localhostCts?.Cancel();

            if (_localhostServer != null)
            {
                try
                {
                    _localhostServer.Stop();
                    _localhostServer.Dispose();
                }
                catch { }
                _localhostServer = null;
            }

            // Stop LAN server as well (if running)
            StopLanServer(false);

            // The stopped state is set after both listeners are released, even when neither was
            // running.
            ServerState.SetStateStop();
        }

        private void StopLanServer(bool isInternet)
        {
            // With isInternet false a published service stays registered with the publisher while
            // the LAN listener goes down.
            if (isInternet && publishedService)
            {
                UnPublishService();
            }

            // Cancelling this makes a pending semaphore wait throw OperationCanceledException,
            // which the publish task catches and logs in debug mode.
            _publishServiceCts?.Cancel();
            _lanCts?.Cancel();

            if (_lanServer != null)
            {
                try
                {
                    _lanServer.Stop();
                    _lanServer.Dispose();
                }
                catch { }
                // Clearing the field lets the connectivity handler start a new LAN listener later;
                // errors from Stop or Dispose are swallowed so the field is always cleared.
                _lanServer = null;
            }

            // Logged on every call, even when no LAN listener was running.
            GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) stopped.");
        }

        private async Task RestartServer()
        {
            StopServer(true);
            await Task.Delay(1000);
            await StartServer();
        }

        /// <summary>
        /// Must be called before StartServer, because the LAN port and the API prefix are read when
        /// the listeners start and the routes are registered.
        /// </summary>
        public void SetConfig(string serviceInstanceName, Func<string> appIdent, UInt16 portLan = 21209, bool publishService = false, string apiPath = "/api/v1")
        {
            this.serviceInstanceName = serviceInstanceName;
            this.getAppIdent = appIdent;
            this.portLan = portLan;
            this.publishService = publishService;
            this.apiPath = apiPath;
        }

        /// <summary>
        /// Sets a provider for the TLS certificate. The delegate is called on each (re)start so the server
        /// always takes the CURRENT certificate — a regenerated certificate no longer needs an app restart.
        /// </summary>
        public void SetCertificate(Func<byte[]?> func)
        {
            // Only the delegate is stored; LoadServerCertificate calls it on every load, so each
            // server (re)start reads whatever certificate the provider holds at that moment.
            this.getCertFunc = func;
        }

        // Loading the PKCS#12 needs key storage flags. Windows offers UserKeySet and MachineKeySet,
        // other platforms may reject them; DefaultKeySet is portable, but Windows still gets
        // UserKeySet first.
        private static readonly object _certLock = new();
        /// <summary>
        /// Static, so it is shared by every instance; it stays null until a load passes the
        /// handshake check and is reset when a fast-path load fails.
        /// </summary>
        private static X509KeyStorageFlags? _certFlags;

        /// <summary>
        /// Evaluated on each access; on Windows, for example, UserKeySet is tried first, then
        /// MachineKeySet, then DefaultKeySet.
        /// </summary>
        private static X509KeyStorageFlags[] CertFlagsOrder => Environment.OSVersion.Platform == PlatformID.Win32NT
            ? new[] { X509KeyStorageFlags.UserKeySet, X509KeyStorageFlags.MachineKeySet, X509KeyStorageFlags.DefaultKeySet }
            : new[] { X509KeyStorageFlags.DefaultKeySet, X509KeyStorageFlags.UserKeySet };

        /// <summary>
        /// Loads the server certificate and proves it can actually serve TLS.
        ///
        /// A certificate may load cleanly and still fail as a serving one (e.g. without a usable
        /// private key), so it is also run through a disposable local TLS handshake; the first key
        /// storage flags whose certificate passes are cached, so later (re)starts don't repeat the trial.
        ///
        /// Returns null when no combination hands out a usable certificate, so the caller skips the HTTPS
        /// listener instead of letting it fail on every single connection.
        /// </summary>
        private X509Certificate2? LoadServerCertificate()
        {
            // The provider returns a fresh certificate on every call, so a manually regenerated
            // certificate is picked up on the next server (re)start.
            if (getCertFunc == null)
            {
                // Without a provider there is no certificate; the HTTPS LAN start then stops with
                // a warning.
                return null;
            }

            byte[]? raw;
            try
            {
                // The provider runs outside the lock, and its exceptions are logged and turned
                // into a null result.
                raw = getCertFunc.Invoke();
            }
            catch (Exception exc)
            {
                GlobalGalviren.ServerManager.LogAction("Certifikat pre HTTPS sa nepodarilo ziskat: " + exc.Message);
                return null;
            }
            // A null or empty byte array is treated the same as a missing provider.
            if (raw == null || raw.Length == 0)
            {
                GlobalGalviren.ServerManager.LogAction("Certifikat pre HTTPS je prazdny — HTTPS listener sa nespusti.");
                return null;
            }

            // The lock keeps the static flags cache from being read and written by two loads at
            // the same time.
            lock (_certLock)
            {
                // Fast path: flags that already passed verification.
                if (_certFlags.HasValue)
                {
                    try
                    {
                        // The fast path only loads and does not repeat the handshake; only a load
                        // exception sends it back to the full trial below.
                        return new X509Certificate2(raw, certKey, _certFlags.Value);
                    }
                    catch (Exception exc)
                    {
                        // The certificate was replaced since the verified load (the provider hands out a
                        // fresh one after a regeneration) — fall through and re-verify with all flags.
                        GlobalGalviren.ServerManager.LogAction($"Certifikat sa uz nedal nacitat cez {_certFlags.Value} ({exc.Message}), skusam ostatne moznosti.");
                        _certFlags = null;
                    }
                }

                string? lastError = null;
                // Each flag value is tried in turn: a load failure moves to the next one, a load
                // that passes the handshake is cached and returned, and a load that fails it is
                // disposed before the next try; for example, on Windows a UserKeySet load failure
                // followed by a MachineKeySet load that passes caches MachineKeySet.
                foreach (X509KeyStorageFlags flags in CertFlagsOrder)
                {
                    X509Certificate2 cert;
                    try
                    {
                        cert = new X509Certificate2(raw, certKey, flags);
                    }
                    catch (Exception exc)
                    {
                        lastError = $"{flags}: nacitanie zlyhalo — {exc.Message}";
                        GlobalGalviren.ServerManager.LogAction($"Certifikat sa nedal nacitat cez {flags}: {exc.Message}");
                        continue;
                    }

                    string? verifyError = VerifyServerCertificate(cert);
                    if (verifyError == null)
                    {
                        _certFlags = flags;
                        GlobalGalviren.ServerManager.LogAction($"Certifikat pre HTTPS nacitany a overeny cez {flags}.");
                        return cert;
                    }

                    // Only the last failure is kept, so the final log line shows the error of the
                    // last flag tried.
                    lastError = $"{flags}: handshake zlyhal — {verifyError}";
                    GlobalGalviren.ServerManager.LogAction($"Certifikat nacitany cez {flags} sa neda pouzit ako serverovy: {verifyError}");
                    try
                    {
                        cert.Dispose();
                    }
                    catch
                    {
                    }
                }

                GlobalGalviren.ServerManager.LogAction("Certifikat pre HTTPS sa nepodarilo pouzit ziadnym sposobom — HTTPS listener sa nespusti. Posledna chyba: " + lastError);
                // Null here makes StartLanServer skip the HTTPS listener instead of starting one
                // whose handshakes would fail.
                return null;
            }
        }

        // The whole disposable handshake must finish within this limit, so a stalled handshake
        // does not hold up the HTTP startup; a stall counts as a failed verification.
        private const int CertVerifyTimeoutMs = 5000;

        /// <summary>
        /// Runs the certificate through a local TLS handshake on loopback.
        /// Returns null when it serves, otherwise the error as a readable string.
        /// </summary>
        private static string? VerifyServerCertificate(X509Certificate2 cert)
        {
            TcpListener? listener = null;
            try
            {
                // Port 0 lets the operating system pick a free ephemeral port, so the check never
                // collides with the real listener ports.
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int boundPort = ((IPEndPoint)listener.LocalEndpoint).Port;

                // The server side accepts one connection and authenticates with the certificate;
                // SslProtocols.None leaves the protocol choice to the operating system, and the
                // last argument turns off the revocation check.
                Task serverSide = Task.Run(async () =>
                {
                    using TcpClient accepted = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                    using SslStream ssl = new SslStream(accepted.GetStream(), leaveInnerStreamOpen: false);
                    await ssl.AuthenticateAsServerAsync(cert, clientCertificateRequired: false, SslProtocols.None, false).ConfigureAwait(false);
                });
                // The client side connects to the same loopback port so the handshake has a peer;
                // its validation callback accepts any certificate.
                Task clientSide = Task.Run(async () =>
                {
                    using TcpClient tcp = new TcpClient();
                    await tcp.ConnectAsync(IPAddress.Loopback, boundPort).ConfigureAwait(false);
                    // The self-hosted certificate isn't in the system trust store; that must not fail the check,
                    // it isn't this function's purpose. Only the server handshake matters here.
                    using SslStream ssl = new SslStream(tcp.GetStream(), leaveInnerStreamOpen: false, (s, c, ch, e) => true);
                    // The host name is only the target name for the handshake; because the
                    // callback returns true, a name mismatch does not fail the check.
                    await ssl.AuthenticateAsClientAsync("galviren.local").ConfigureAwait(false);
                });

                // WaitAll returns false on timeout and throws an AggregateException when either
                // side faults; that exception is handled by the catch below.
                if (!Task.WaitAll(new[] { serverSide, clientSide }, CertVerifyTimeoutMs))
                {
                    return $"overovaci handshake nedobehol do {CertVerifyTimeoutMs} ms";
                }
                return null;
            }
            catch (Exception exc)
            {
                // Walks to the innermost exception so the returned text names both the outer
                // wrapper and the actual TLS or socket error, joined by " -> ".
                Exception inner = exc;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                return ReferenceEquals(inner, exc) ? exc.GetType().Name + ": " + exc.Message : $"{exc.GetType().Name}: {exc.Message} -> {inner.GetType().Name}: {inner.Message}";
            }
            finally
            {
                try
                {
                    // Stopping the listener frees the ephemeral port; errors while stopping are
                    // ignored so they cannot replace the result of the check.
                    listener?.Stop();
                }
                catch { }
            }
        }

        private void PublishServiceAsync()
        {
            // Returns at once when publishing is off or the service is already published, so
            // repeated calls from restarts do nothing extra.
            if (!publishService || publishedService)
            {
                return;
            }

            // Must only ever bind to the LAN listener.
            if (_lanServer == null || ipAddress == null)
            {
                return;
            }

            // A wait that is still pending is reused instead of starting a second task on the same
            // semaphore.
            if (_publishServiceTask != null && !_publishServiceTask.IsCompleted)
            {
                return;
            }

            // Ak už sú devices načítané, publikuj hneď
            if (GlobalGalviren.IsOutputDevicesLoaded)
            {
                PublishServiceInternal();
                return;
            }

            // Zruš predchádzajúci task ak existuje
            _publishServiceCts?.Cancel();
            _publishServiceCts?.Dispose();
            _publishServiceCts = new CancellationTokenSource();

            _publishServiceTask = Task.Run(async () =>
            {
                try
                {
                    // The token passed to Task.Run also keeps the task from starting at all if it
                    // is cancelled first.
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) waiting for configuration...");
                    }
                    // Čaká na event alebo zrušenie
                    await _configAvailableSemaphore.WaitAsync(_publishServiceCts.Token);

                    // Skontroluj či bol task zrušený alebo či už service bol publikovaný
                    if (_publishServiceCts.Token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Skontroluj znovu či podmienky sú stále platné
                    if (!publishedService && _lanServer != null && ipAddress != null)
                    {
                        PublishServiceInternal();
                    }
                }
                catch (OperationCanceledException)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) publish service cancelled.");
                    }
                }
                catch (Exception exc)
                {
                    GlobalGalviren.HandleException(exc, false, "HttpServer PublishServiceAsync error");
                }
            }, _publishServiceCts.Token);
        }

        /// <summary>
        /// Builds the profile from the current config and the LAN settings; the flag is set before
        /// handing it over, so a second call returns at the guard above.
        /// </summary>
        private void PublishServiceInternal()
        {
            if (publishedService || _lanServer == null || ipAddress == null)
            {
                return;
            }

            ServerServiceProfile profile = new ServerServiceProfile()
            {
                ServiceType = CommClientType.HttpServer,
                ServiceName = "_galviren._tcp",
                ServiceInstaneceName = serviceInstanceName,
                AppIdent = appIdent,
                ServerIP = ipAddress,
                UrlEndPoint = urlEndPoint,
                Port = portLan,
                CodeDevices = GlobalGalviren.ServerManager.GetDevicesCode(),
                Path = apiPath,
                Version = GlobalGalviren.GalvirenShortVersion,
                ServerProtocol = GlobalGalviren.Config.UseHttps ? "https" : "http",
                DeviceName = GlobalGalviren.Config.DeviceName
            };
            publishedService = true;
            // When the server manager has no publisher, the null-conditional call does nothing
            // while the flag above stays true.
            GlobalGalviren.ServerManager.PublishService?.PublishService(profile);
            GlobalGalviren.ServerManager.LogAction($"HttpServer (LAN) service published.");
        }

        /// <summary>
        /// Does nothing unless a publish happened; the flag is cleared before the call so a
        /// repeated stop does not unpublish twice.
        /// </summary>
        private void UnPublishService()
        {
            if (!publishedService)
            {
                return;
            }

            publishedService = false;

            GlobalGalviren.ServerManager.PublishService?.UnPublishService(serviceInstanceName);
        }

        /// <summary>
        /// Created lazily by the getter with a stopped message and an error level; the getter
        /// subscribes to ChangeState once, while the setter stores the given object without
        /// subscribing.
        /// </summary>
        CommServerState? serverState = null;
        public CommServerState ServerState
        {
            get
            {
                if (serverState == null)
                {
                    serverState = new CommServerState(Galviren.Properties.Resources.MSS_ServerStopped, TraceEventType.Error, false, CommServerType.Http);
                    serverState.ChangeState += serverState_ChangeState;
                }
                return serverState;
            }
            set
            {
                serverState = value;
            }
        }
        /// <summary>
        /// Forwards every state change of this server to the global event so listeners elsewhere
        /// see it.
        /// </summary>
        private void serverState_ChangeState(IOutputDevice sender, DeviceState4 state)
        {
            GlobalGalviren.GalvirenEvents.ServerStateChange(sender, state);
        }

        public static List<IPAddress> GetDeviceIpAddresses()
        {
            // returns all private-range IPv4 addresses of the active network interfaces
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up)
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                .Where(ip => ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                .Where(ip => !IPAddress.IsLoopback(ip.Address))
                .Select(ip => ip.Address)
                .Where(e => e.ToString().StartsWith("192.168") || e.ToString().StartsWith("172.") || e.ToString().StartsWith("10."))
                .ToList();
        }

        private static List<IPAddress> GetLocalIPAddresses()
        {
            string hostName = Dns.GetHostName();
            IPHostEntry host = Dns.GetHostEntry(hostName);
            return host.AddressList
                .Where(x => x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                .Where(e => e.ToString().StartsWith("192.168") || e.ToString().StartsWith("172.") || e.ToString().StartsWith("10."))
                .ToList();
        }

        /// <summary>
        /// Runs in PreRouting for every request; each header is added only when absent, so a value
        /// set earlier is kept, and any origin is allowed.
        /// </summary>
        internal static void AddResponseCORSHeaders(HttpContextBase context)
        {
            // A response without a header collection gets a new empty one first, so the key checks
            // below never run on null.
            if (context.Response.Headers == null)
            {
                context.Response.Headers = new System.Collections.Specialized.NameValueCollection();
            }
            if (!context.Response.Headers.AllKeys.Contains("Access-Control-Allow-Headers"))
            {
                context.Response.Headers.Add("Access-Control-Allow-Headers", "accept, content-type, X-Requested-With");
            }
            if (!context.Response.Headers.AllKeys.Contains("Access-Control-Allow-Origin"))
            {
                context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
            }
            if (!context.Response.Headers.AllKeys.Contains("Access-Control-Allow-Methods"))
            {
                context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
            }
        }

        /// <summary>
        /// Always passes true, so a published service is withdrawn whenever this overload is used,
        /// including from Dispose and StartServer.
        /// </summary>
        public void StopServer()
        {
            StopServer(true);
        }

        /// <summary>
        /// Readonly fields serialized as "error" and "details"; null values are left out, so new
        /// ErrorApiResponse("Bad request", null) serializes to {"error":"Bad request"}.
        /// </summary>
        public class ErrorApiResponse
        {
            [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
            public readonly string? Error;

            [JsonProperty("details", NullValueHandling = NullValueHandling.Ignore)]
            public readonly string? Details;

            public ErrorApiResponse(string? error, string? details = null)
            {
                Error = error;
                Details = details;
            }
        }
    }
}
