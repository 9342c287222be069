using System.Collections.Concurrent;
using Galviren.Stubs.EscPosPrinter;
using Galviren.Stubs.SignalRHub;
using Newtonsoft.Json.Linq;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.SignalR
{
    /// <summary>
    /// A till whose POMS cloud hub server (009) ServerManager starts against the SignalR hub stand-in, with a
    /// receipt printer on the ESC/POS stand-in.
    /// </summary>
    public class SignalRTests : IDisposable
    {
        const string Token = "pos-token";
        /// <summary>
        /// Static, so the device and comm factories are set up once per process, not once per test
        /// instance.
        /// </summary>
        static bool factoryInit;
        readonly EscPosPrinterStub printer = new EscPosPrinterStub();
        /// <summary>
        /// Not readonly: the reconnect test swaps in a new hub on the same port, and Dispose then
        /// disposes that one.
        /// </summary>
        PomHubStub hub = new PomHubStub(Token) { DisconnectTimeout = 2 };

        public SignalRTests()
        {
            lock (typeof(SignalRTests))
            {
                if (!factoryInit)
                {
                    Galviren.Comm.Factory.Init();
                    Galviren.Devices.Printers.Factory.Init();
                    Galviren.Comm.SignalR.Factory.Init();
                }
                factoryInit = true;
            }
            GlobalGalviren.Config = new ConfigDriver
            {
                PomServer = true,
                PomServerUrl = hub.Url,
                PomAccessToken = Token,
                MirovikClientReconnectIntervalMs = 1000,
                ConfigDevices = new List<ConfigDevice>
                {
                    PrinterDevice("kasa1", printer.Port),
                }
            };
            GlobalGalviren.CreateOutputDevices();
            GlobalGalviren.ServerManager.StartServer(true);
            // Waits for the client's registration packet, which ends up in the hub's Received
            // queue.
            WaitFor(hub, "reg");
        }

        public void Dispose()
        {
            GlobalGalviren.ServerManager.StopServer(true);
            GlobalGalviren.DisposeOutputDevices();
            hub.Dispose();
            printer.Dispose();
        }

        /// <summary>
        /// Takes packets off Received until one has the wanted CommandText, so packets before it
        /// are consumed and lost to later checks. The wait is recomputed before each take, and
        /// Math.Max keeps it at zero once the deadline passes. With a 20 s limit and 5 s already
        /// spent, the next take waits at most 15 s.
        /// </summary>
        static JObject WaitFor(PomHubStub hub, string commandText, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (hub.Received.TryTake(out JObject packet, TimeSpan.FromSeconds(Math.Max(0, (end - DateTime.Now).TotalSeconds))))
                if ((string)packet["CommandText"] == commandText)
                    return packet;
            throw new TimeoutException("No " + commandText + " packet from the POS.");
        }

        static string JobXml(string commandName, string clientGuid = null)
        {
            string guid = clientGuid ?? Guid.NewGuid().ToString();
            // The same guid goes in as both the TaskGuid and the inner check-state job's guid.
            return new GalvirenJob { TaskGuid = guid, CommandName = commandName, JobData = Http.HttpTests.Job(Command.CheckState, guid) }.Serialize();
        }

        [Fact]
        public void Job_pushed_by_the_hub_runs_on_the_named_device_and_is_answered()
        {
            GalvirenJob answer = GalvirenJob.Deserialize(hub.RunJob(Token, JobXml("JobExecute"), TimeSpan.FromSeconds(30)));

            Assert.Equal(Command.CheckState, Assert.Single(answer.ServerAnswer).Command);
            System.Threading.Thread.Sleep(1000); // a job answered at once is not answered again by the queue
            // The answer packet's Data.answer is Base64 of UTF-8 text, decoded here and searched
            // for the job's TaskGuid.
            Assert.Single(hub.Received.ToList(), p => (string)p["CommandText"] == "answer"
                && System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)p["Data"]["answer"])).Contains(answer.TaskGuid));
            Assert.True(GlobalGalviren.GetOutputDeviceByCode("kasa1", true).DeviceState.DeviceConnected);

            // The state request names the device type; the hub's ping reaches the POS.
            Assert.Equal(DeviceType.CashPrinter, GalvirenJob.Deserialize(hub.RunJob(Token, JobXml("TestServer"), TimeSpan.FromSeconds(30))).ServerState.DeviceType);
            hub.Ping();
            // Polls for at most 50 × 100 ms = 5 s.
            for (int i = 0; i < 50 && !GlobalGalviren.ServerManager.GetLogData().Any(l => l.Contains("Ping from server")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains(GlobalGalviren.ServerManager.GetLogData(), l => l.Contains("POM: Ping from server"));
        }

        [Fact]
        public void Unknown_commands_get_the_error_and_jobs_for_other_keys_no_answer()
        {
            GalvirenException error = GalvirenException.Deserialize(hub.RunJob(Token, JobXml("Nonsense"), TimeSpan.FromSeconds(30)));
            Assert.Contains("Nonsense", error.Message);

            // A job sent under a key the till did not register with gets no reply, so RunJob
            // returns null after its 2 s timeout.
            Assert.Null(hub.RunJob("another-pos", JobXml("JobExecute"), TimeSpan.FromSeconds(2)));
        }

        [Fact]
        public void Client_connects_again_when_the_hub_asks_or_goes_away()
        {
            // The hub's reconnect packet: stopped and started again after time-reconnect ms.
            hub.PushPacket(Token, "reconnect", new Dictionary<string, string> { ["time-reconnect"] = "500" });
            WaitFor(hub, "reg");

            // The hub goes away longer than the SignalR reconnect window and comes back on its address.
            int port = hub.Port;
            hub.Dispose();
            System.Threading.Thread.Sleep(4000);
            // Reuses the old port, because the client still has the first hub's URL in its config.
            hub = new PomHubStub(Token, port);
            WaitFor(hub, "reg", 30);
            Assert.Contains(Token, hub.ConnectedKeys);
            Assert.True(GlobalGalviren.ServerManager.AnyServerIsRunning);
        }
    }
}
