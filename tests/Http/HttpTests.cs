/*
 * Runs the program's HTTP server inside the test process and calls it with real HttpWebRequest
 * calls on the loopback port, checking jobs, ping, version, state, the CORS preflight and error
 * answers. Till builds a whole till: it initialises the factories, installs a config with the
 * printer "kasa1" on an EscPosPrinterStub, creates the devices, starts the server and polls /ping
 * until it answers. Dispose tears these down in reverse order. HttpTests shares its Job and Call
 * helpers with HttpLanTests, which puts one Till in a second application domain so its global
 * state stays apart, and points a LAN client there.
 */
using System.IO;
using System.Net;
using System.Text;
using Galviren.Devices.ServerService;
using Galviren.Stubs.EscPosPrinter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.Http
{
    /// <summary>
    /// A till as the program joins it: the HTTP API (007) that ServerManager starts on 127.0.0.1:21210
    /// (the port the code fixes), a receipt printer on the ESC/POS stand-in.
    /// </summary>
    public class Till : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Static fields are per application domain, so each domain that builds a Till runs the
        /// four factory inits once for itself.
        /// </summary>
        static bool factoryInit;
        readonly EscPosPrinterStub printer;

        public static void InitFactories()
        {
            // The lock on the type makes the check and set atomic when Tills are created from
            // several threads; any later call finds the flag set and does nothing.
            lock (typeof(Till))
            {
                if (!factoryInit)
                {
                    Galviren.Comm.Factory.Init();
                    Galviren.Comm.HttpServer.Factory.Init();
                    Galviren.Devices.ServerService.Factory.Init();
                    Galviren.Devices.Printers.Factory.Init();
                }
                factoryInit = true;
            }
        }

        public Till()
        {
            InitFactories();
            printer = new EscPosPrinterStub();
            // Replaces this domain's global config as a whole; the printer device is bound to the
            // stub's port, so jobs for "kasa1" print to the stub.
            GlobalGalviren.Config = new ConfigDriver
            {
                HttpServer = true,
                ConfigDevices = new List<ConfigDevice>
                {
                    PrinterDevice("kasa1", printer.Port),
                }
            };
            GlobalGalviren.CreateOutputDevices();
            // Started only after the devices exist; Dispose stops it before disposing them, the
            // mirror order.
            GlobalGalviren.ServerManager.StartServer(true);
            // As the program start does: the devices' states are known before the first state request.
            GlobalGalviren.TestDevicesReady();
            // Waits for the listener: Call returns code 0 while the connection fails, so this
            // retries up to 50 times at 100 ms, about five seconds, and then goes on even if /ping
            // never gave 200.
            for (int i = 0; i < 50 && HttpTests.Call("GET", "/ping", null).Code != 200; i++)
                System.Threading.Thread.Sleep(100);
        }

        public void Dispose()
        {
            // Reverse of construction: the server first, then the devices, then the printer stub
            // they print to.
            GlobalGalviren.ServerManager.StopServer(true);
            GlobalGalviren.DisposeOutputDevices();
            printer.Dispose();
        }
    }

    public class HttpTests : IDisposable
    {
        const string Api = "http://127.0.0.1:21210";
        /// <summary>
        /// xUnit builds a new HttpTests for every test and disposes it afterwards, so each test
        /// runs against its own freshly started Till.
        /// </summary>
        readonly Till till = new Till();

        public void Dispose()
        {
            till.Dispose();
        }

        /// <summary>
        /// Wraps one command in a Bill addressed to device code "kasa1". Without a guid a fresh one
        /// is made, so separate calls never share a job id. It is internal so that HttpLanTests can
        /// send the same job through ServerManager.
        /// </summary>
        internal static GalvirenJobData Job(Command command, string guid = null)
        {
            var bill = new Bill { DeviceInfo = new DeviceInfo { Code = "kasa1" } };
            bill.Commands.Add(new CommandDef(false, command, 1, null, true));
            return new GalvirenJobData { Bill = bill, Guid = guid ?? Guid.NewGuid().ToString() };
        }

        /// <summary>
        /// Serialises with the converter's own settings, the same JSON shape the models test reads
        /// back.
        /// </summary>
        static string JobJson(Command command, string guid) => JsonConvert.SerializeObject(Job(command, guid), GalvirenJobData.GalvirenJobConverter.Settings);

        /// <summary>
        /// Sends one request and never throws for an HTTP status. An error status still yields its
        /// code, body and headers. Only a failed connection gives (0, null, null), which the /ping
        /// wait in Till relies on.
        /// </summary>
        internal static (int Code, string Body, WebHeaderCollection Headers) Call(string method, string path, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(Api + path);
            request.Method = method;
            // Redirects are not followed, so a 3xx shows up as its own status.
            request.AllowAutoRedirect = false;
            // No proxy, so loopback requests go straight to the local server.
            request.Proxy = null;
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json";
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // HttpWebRequest throws for 4xx and 5xx; the response carried by the exception is
                // read like a normal one, so the tests can assert 400, 403 and 500.
                response = (HttpWebResponse)ex.Response;
            }
            catch (WebException)
            {
                return (0, null, null);
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return ((int)response.StatusCode, reader.ReadToEnd(), response.Headers);
        }

        [Fact]
        public void Job_posted_to_the_api_runs_and_returns_its_answers()
        {
            string tag = Guid.NewGuid().ToString();
            // The same tag goes in the URL and in the job's guid, so the answer's TaskGuid can be
            // matched to it.
            var result = Call("POST", "/api/v1/jobexecute/" + tag, JobJson(Command.CheckState, tag));

            Assert.Equal(200, result.Code);
            GalvirenJob job = GalvirenJob.FromJSON(result.Body);
            Assert.Equal(tag, job.TaskGuid);
            // Assert.Single both checks that there is exactly one answer and returns it.
            Assert.Equal(Command.CheckState, Assert.Single(job.ServerAnswer).Command);

            // A cancel of a job that has run answers through the same shape.
            var cancel = Call("POST", "/api/v1/jobcancel/" + tag, JobJson(Command.JobCancel, tag));
            Assert.Equal(200, cancel.Code);
            Assert.NotEmpty(GalvirenJob.FromJSON(cancel.Body).ServerAnswer);
        }

        [Fact]
        public void Ping_version_and_state_routes_answer()
        {
            // Ping answers on the bare route and on the versioned one, for GET and for POST with
            // an empty body.
            Assert.Equal("Ok", (string)JObject.Parse(Call("GET", "/ping", null).Body)["message"]);
            Assert.Equal("Ok", (string)JObject.Parse(Call("POST", "/api/v1/ping", "").Body)["message"]);
            Assert.Equal(GlobalGalviren.GalvirenShortVersion, (string)JObject.Parse(Call("GET", "/api/v1/version", null).Body)["message"]);
            // OPTIONS is the browser's CORS preflight; it must get 200 and list the allowed
            // methods.
            var preflight = Call("OPTIONS", "/api/v1/jobexecute/x1", null);
            Assert.Equal((200, "POST, GET, OPTIONS"), (preflight.Code, preflight.Headers["Access-Control-Allow-Methods"]));

            // A job without its own id takes the one in the URL.
            string tag = Guid.NewGuid().ToString();
            var job = JObject.Parse(JobJson(Command.CheckState, tag));
            // With "guid" removed, the URL tag is the only id left, so a matching TaskGuid shows
            // the fallback.
            job.Remove("guid");
            var state = Call("POST", "/api/v1/testserver/" + tag, job.ToString());
            Assert.Equal(200, state.Code);
            GalvirenJob answer = GalvirenJob.FromJSON(state.Body);
            // The state answer describes the device the job names, "kasa1", as a CashPrinter.
            Assert.Equal((tag, DeviceType.CashPrinter), (answer.TaskGuid, answer.ServerState.DeviceType));
        }

        [Fact]
        public void Bad_requests_get_the_servers_error_answers()
        {
            // Malformed JSON gives 400 with "Bad request" in the error field.
            var bad = Call("POST", "/api/v1/jobexecute/x1", "{ not json");
            Assert.Equal((400, "Bad request"), (bad.Code, (string)JObject.Parse(bad.Body)["error"]));
            var unknown = Call("GET", "/api/v1/nosuch", null);
            // An unknown route gives 403 with "Error", and even this answer carries the CORS
            // origin header.
            Assert.Equal((403, "Error"), (unknown.Code, (string)JObject.Parse(unknown.Body)["error"]));
            Assert.Equal("*", unknown.Headers["Access-Control-Allow-Origin"]);
            // A route handler that fails gives 500.
            Assert.Equal(500, Call("GET", "/api/v1/http500", null).Code);
        }
    }

    /// <summary>
    /// Two tills: the first runs in its own application domain (its own config and devices), the
    /// second has a LAN device that reaches it over HTTP (006).
    /// </summary>
    public class HttpLanTests : IDisposable
    {
        /// <summary>
        /// Built from the current domain's setup, so the new domain loads the same assemblies from
        /// the same base.
        /// </summary>
        readonly AppDomain firstDomain = AppDomain.CreateDomain("till1", null, AppDomain.CurrentDomain.SetupInformation);
        readonly Till first;

        public HttpLanTests()
        {
            // Till derives from MarshalByRefObject, so this returns a proxy. The Till and its
            // config, devices and server live in till1, apart from this domain's GlobalGalviren.
            first = (Till)firstDomain.CreateInstanceAndUnwrap(typeof(Till).Assembly.FullName, typeof(Till).FullName);
            // This domain needs its own factory init, because the flag set inside till1 is a
            // separate static.
            Till.InitFactories();
            GlobalGalviren.Config = new ConfigDriver
            {
                ConfigDevices = new List<ConfigDevice>
                {
                    new ConfigDevice { Active = true, DeviceType = DeviceType.POSServerClient, Codes = new List<string> { "lan1" },
                        ConfigDeviceInternal = new POSClientConfig { ClientType = CommClientType.Lan, LanTransport = POSClientLanTransport.Http, ServerIP = "127.0.0.1", ServerPort = 21210 } },
                }
            };
            GlobalGalviren.CreateOutputDevices();
        }

        public void Dispose()
        {
            // This domain's devices go first, then the first till is stopped through the proxy,
            // and only then is its domain unloaded.
            GlobalGalviren.DisposeOutputDevices();
            first.Dispose();
            AppDomain.Unload(firstDomain);
        }

        [Fact]
        public void Lan_device_relays_a_job_over_http()
        {
            // The job names the first till's printer; the second till finds it among its LAN peer's devices.
            Galviren.ProcessingData.OutputDevice lan = GlobalGalviren.GetOutputDeviceByCode("kasa1", true);

            // Runs the job through this domain's ServerManager; the relayed answers come back on
            // the returned bill.
            Bill bill = GlobalGalviren.ServerManager.JobExecute(HttpTests.Job(Command.CheckState), true);

            // Checks that the relay used the HTTP communicator and not another LAN transport.
            Assert.IsType<Galviren.Devices.ServerService.HttpClient>(((POSClient)lan.POSClient).Communicator);
            Assert.Equal(Command.CheckState, Assert.Single(bill.ReturnedAnswerCollection).Command);
        }
    }
}
