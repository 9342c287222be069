/*
 * Tests that join the POS server intakes and clients inside one process. Start builds a
 * desktop-mode config with the printer "kasa1" on the ESC/POS stub plus any POSServerClient
 * devices given as anonymous objects. A callback then switches servers on before the devices are
 * created and the servers started. Relay sends a sale job through a client device, and
 * AssertPrinted checks that the stub printed it with no error answers. One test starts a second
 * till in its own AppDomain through RemoteTill, and the relay tests run a RelayHub and read the
 * traffic and group states it records.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Galviren.Devices.ServerService;
using Galviren.ProcessingData;
using Galviren.Stubs.EscPosPrinter;
using Galviren.Stubs.Relay;
using Newtonsoft.Json;
using Tools;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;
using Res = Galviren.Properties.Resources;

namespace Galviren.Tests.ServerService
{
    /// <summary>
    /// The 005 intakes and clients as the program joins them: the net.tcp POS server, the LAN
    /// client of a POSServerClient device, and the cloud relay (server and client) through its
    /// stand-in. This one process is the server and, through its POSServerClient devices, the
    /// client; the receipt printer "kasa1" (023 over the ESC/POS stand-in) runs the jobs.
    /// </summary>
    public class ServerServiceTests : IDisposable
    {
        /// <summary>
        /// A static constructor runs once per AppDomain. The second till's domain therefore gets
        /// its own Init calls in RemoteTill.
        /// </summary>
        static ServerServiceTests()
        {
            Galviren.Comm.Factory.Init();
            Galviren.Devices.Printers.Factory.Init();
        }

        readonly EscPosPrinterStub printer = new EscPosPrinterStub();
        /// <summary>
        /// Each test instance takes its own free port for the POS server.
        /// </summary>
        readonly int port = FreePort();
        /// <summary>
        /// The relay is set only by StartRelay, which is why Dispose checks it for null.
        /// </summary>
        RelayHub relay;
        readonly string working = Path.Combine(Path.GetTempPath(), "galviren-ss-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            GlobalGalviren.ServerManager.StopServer(true);
            GlobalGalviren.DisposeOutputDevices();
            relay?.Dispose();
            printer.Dispose();
            foreach (string dir in new[] { working, working + "-ok", working + "-failed" })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
        }

        /// <summary>
        /// The desktop program with its servers started, "kasa1" and the given server client devices.
        /// </summary>
        void Start(Action<ConfigDriver> set, params (string code, object client)[] clients)
        {
            var devices = new List<ConfigDevice> { PrinterDevice("kasa1", printer.Port) };
            foreach (var (code, client) in clients)
            {
                var device = new ConfigDevice { Active = true, DeviceType = DeviceType.POSServerClient, Codes = new List<string> { code } };
                // Each client's settings are serialized to JSON from an anonymous object, such as
                // { ClientType = "Lan", ServerPort = port }, and loaded as the device's config.
                device.LoadConfigDeviceInternal(DeviceType.POSServerClient, JsonConvert.SerializeObject(client));
                devices.Add(device);
            }
            GlobalGalviren.Embedded = false;
            GlobalGalviren.Config = new ConfigDriver { POSServerIP = "127.0.0.1", POSServerPort = port, ConfigDevices = devices };
            set(GlobalGalviren.Config);
            GlobalGalviren.CreateOutputDevices();
            GlobalGalviren.ServerManager.StartServer(true);
        }

        void StartRelay(params (string code, string group)[] clients)
        {
            relay = new RelayHub(FreePort());
            string url = $"http://127.0.0.1:{relay.Port}/";
            // This process's relay server registers with key "srv1" for group "shop1". Each client
            // gets key "cli-" plus its code and the group passed in, so only clients given "shop1"
            // have a server behind them.
            Start(c => { c.MirovikServer = true; c.MirovikServerUrl = url; c.ServerClientKey = "srv1"; c.MirovikDestinationGroup = "shop1"; },
                clients.Select(x => (x.code, (object)new { ClientType = "MessagingServer", MirovikServerUrl = url, MirovikDestinationGroup = x.group, ClientKey = "cli-" + x.code })).ToArray());
            Assert.True(GlobalGalviren.ServerManager.AllServers.Single(s => s.ServerType == CommClientType.MessagingServer).IsRunning);
        }

        /// <summary>
        /// One item, 2 × 0.15 = 0.30, is paid in full with 0.30 cash.
        /// </summary>
        static GalvirenJobData SaleJob() => new GalvirenJobData
        {
            Bill = new Bill
            {
                DeviceInfo = new DeviceInfo { Code = "kasa1" },
                BillItems = { new BillItem { Name = "Rožok", Quantity = 2, UnitPrice = 0.15m, Price = 0.30m } },
                Payments = { new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 0.30m, Text = "Hotovosť" } },
            }
        };

        /// <summary>
        /// A job relayed by a server client device, as ServerManager hands it on.
        /// </summary>
        static CommServerAnswer[] Relay(string code) => GlobalGalviren.GetOutputDeviceByCode(code, true).POSClient.SendXml(SaleJob(), false, true);

        void AssertPrinted(CommServerAnswer[] answers)
        {
            Assert.NotEmpty(answers);
            Assert.DoesNotContain(answers, a => a.EventType == TraceEventType.Error);
            // Both the item name and the payment text must appear in one printed job.
            Assert.Contains(printer.Jobs, j => j.ToString().Contains("Rožok") && j.ToString().Contains("Hotovosť"));
        }

        [Fact]
        public void Job_sent_over_net_tcp_to_the_POS_server_is_run_and_answered()
        {
            Start(c => c.POSServer = true);
            Assert.True(GlobalGalviren.ServerManager.AllServers.Single(s => s.ServerType == CommClientType.WCFServer).IsRunning);
            WCFClient client = WCFClient.GetNewClient(true, new POSClientConfig { ServerIP = "127.0.0.1", ServerPort = port }, null, null);

            // The state check names the device the job is addressed to, here "kasa1", a
            // CashPrinter.
            ServerState state = client.TestServer(SaleJob());
            AssertPrinted(client.SendXml(SaleJob()));

            Assert.Equal(DeviceType.CashPrinter, state.DeviceType);
            Assert.True(state.GetDeviceState4().DeviceConnected);
            client.Close();
        }

        [Fact]
        public void Server_client_device_relays_a_bill_over_the_LAN_and_gets_the_answer()
        {
            // The LAN client points at this process's own POS server port, so the job goes out
            // over net.tcp and comes back to "kasa1".
            Start(c => c.POSServer = true, ("pos1", new { ClientType = "Lan", LanTransport = "NetTcp", ServerIP = "127.0.0.1", ServerPort = port }));

            AssertPrinted(Relay("pos1"));
            Assert.IsType<WCFClient>(GlobalGalviren.GetOutputDeviceByCode("pos1", true).POSClient.Communicator);
            // a server of the client's own version is not taken for an old one
            Assert.DoesNotContain(GlobalGalviren.ServerManager.GetLogData(), l => l.Contains(Res.MSS_OldClientVersion.Split('{')[0]));
        }

        [Fact]
        public void Bill_file_for_a_device_of_the_other_till_is_relayed_over_the_LAN()
        {
            // The new domain uses the same setup as the current one and has its own statics, so
            // its GlobalGalviren is separate from this process's.
            AppDomain domain = AppDomain.CreateDomain("till2", null, AppDomain.CurrentDomain.SetupInformation);
            string working = Path.Combine(Path.GetTempPath(), "galviren-ss-" + Guid.NewGuid().ToString("N"));
            try
            {
                int remotePort = FreePort();
                // The constructor argument remotePort is passed to RemoteTill. Since RemoteTill is
                // a MarshalByRefObject, the call returns a proxy into the other domain.
                var till = (RemoteTill)domain.CreateInstanceAndUnwrap(typeof(RemoteTill).Assembly.FullName, typeof(RemoteTill).FullName, false, 0, null, new object[] { remotePort }, null, null);
                Directory.CreateDirectory(working);
                Start(c => { c.FileServer = true; c.WorkingFolderPath = working; c.SuccessfulFolderPath = working + "-ok"; c.FailedFolderPath = working + "-failed"; },
                    ("pos1", new { ClientType = "Lan", LanTransport = "NetTcp", ServerIP = "127.0.0.1", ServerPort = remotePort }));

                Bill bill = SaleJob().Bill;
                // Only the remote till has "kasa2". The test expects the bill to travel there
                // through "pos1" and the answer to be written back as blocek[1].xin.
                bill.DeviceInfo.Code = "kasa2";
                File.WriteAllText(Path.Combine(working, "blocek[1].xout"), bill.BillToXml(), Encoding.GetEncoding(1250));
                XElement answer = WaitForXml(Path.Combine(working, "blocek[1].xin"), 200);

                Assert.Equal("false", answer.Element("odpoved").Element("chyba").Value);
                Assert.Contains("Rožok", till.Printed);
                // The till is disposed before its domain is unloaded; finally unloads the domain
                // and deletes the folders even when an assertion fails.
                till.Dispose();
            }
            finally
            {
                AppDomain.Unload(domain);
                foreach (string dir in new[] { working, working + "-ok", working + "-failed" })
                    if (Directory.Exists(dir))
                        Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The file exchange server on its own working folder, "kasa1" its printer.
        /// </summary>
        void StartFileServer()
        {
            Directory.CreateDirectory(working);
            Start(c => { c.FileServer = true; c.WorkingFolderPath = working; c.SuccessfulFolderPath = working + "-ok"; c.FailedFolderPath = working + "-failed"; });
        }

        void PutFile(string name, Bill bill) => File.WriteAllText(Path.Combine(working, name), bill.BillToXml(), Encoding.GetEncoding(1250));

        [Fact]
        public void Bill_file_named_without_its_closing_bracket_does_not_stop_the_other_bills()
        {
            StartFileServer();
            // The file without a closing bracket is written first. The test expects the well-named
            // bill after it to still be answered without error.
            PutFile("blocek[2.xout", SaleJob().Bill);
            PutFile("blocek[1].xout", SaleJob().Bill);

            Assert.Equal("false", WaitForXml(Path.Combine(working, "blocek[1].xin")).Element("odpoved").Element("chyba").Value);
        }

        [Fact]
        public void Command_file_named_as_its_bill_runs_with_the_bill()
        {
            StartFileServer();
            var commands = new Bill { DeviceInfo = new DeviceInfo { Code = "kasa1" } };
            commands.Commands.Add(new CommandDef(true, Command.OpenDrawer, 1, null, false));
            PutFile("blocek[1].xout", SaleJob().Bill);
            // The command file shares the bill's base name "blocek[1]" and differs only in the
            // .xcmd extension.
            PutFile("blocek[1].xcmd", commands);

            WaitForXml(Path.Combine(working, "blocek[1].xin"));
            // the drawer opens before the sale is printed, as the command asks
            List<EscPosPrinterStub.Job> jobs = printer.Jobs;
            // The job containing the drawer event must come before the job that printed the sale.
            Assert.True(jobs.FindIndex(j => j.Events.Any(e => e.StartsWith("drawer"))) < jobs.FindIndex(j => j.ToString().Contains("Rožok")));
        }

        [Fact]
        public void Job_sent_through_the_relay_to_a_served_group_is_run_and_answered()
        {
            StartRelay(("cloud1", "shop1"));

            AssertPrinted(Relay("cloud1"));
            // The relay's log shows the job arriving under the client's key and the answer under
            // the server's key.
            Assert.Contains("job cli-cloud1", relay.Received);
            Assert.Contains("answer srv1", relay.Received);
        }

        [Fact]
        public void Job_through_the_relay_for_a_group_nobody_serves_gives_the_client_error()
        {
            StartRelay(("cloud2", "nobody"));

            var ex = Assert.Throws<MessageException>(() => Relay("cloud2"));
            Assert.Equal(Res.MSS_ConnectionFailedClientNotRegistered, ex.Message);
            // Besides the error, the stub printed nothing, so the job never reached "kasa1".
            Assert.DoesNotContain(printer.Jobs, j => j.ToString().Contains("Rožok"));
        }

        /// <summary>
        /// The served group's state as the relay reports it: its server gone, or the group
        /// deactivated or blocked by the relay's operator.
        /// </summary>
        [Theory]
        [InlineData(ClientState.Offline, "MSS_ConnectionRefused")]
        [InlineData(ClientState.Deaktive, "MSS_ConnectionFailedClientInactive")]
        [InlineData(ClientState.Block, "MSS_ConnectionBlocked")]
        public void Relay_group_state_gives_its_client_error(ClientState state, string message)
        {
            StartRelay(("cloud3", "shop1"));
            // The group's state is set on the relay before the job is sent, so the client reads it
            // on this very send.
            relay.SetStates["shop1"] = (int)state;

            var ex = Assert.Throws<MessageException>(() => Relay("cloud3"));
            // The expected text is looked up by the resource name from the theory data.
            Assert.Equal(Res.ResourceManager.GetString(message), ex.Message);
        }
    }

    /// <summary>
    /// The other till, in its own application domain: its net.tcp POS server and its receipt printer "kasa2".
    /// </summary>
    public class RemoteTill : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// This printer stub lives in the other domain and serves only "kasa2".
        /// </summary>
        readonly EscPosPrinterStub printer = new EscPosPrinterStub();

        public RemoteTill(int port)
        {
            // These Init calls repeat the test class's static constructor, which does not run in
            // this domain.
            Galviren.Comm.Factory.Init();
            Galviren.Devices.Printers.Factory.Init();
            GlobalGalviren.Embedded = false;
            GlobalGalviren.Config = new ConfigDriver { POSServer = true, POSServerIP = "127.0.0.1", POSServerPort = port, ConfigDevices = new List<ConfigDevice> { PrinterDevice("kasa2", printer.Port) } };
            GlobalGalviren.CreateOutputDevices();
            GlobalGalviren.ServerManager.StartServer(true);
        }

        /// <summary>
        /// A string crosses the AppDomain boundary by value, so the caller gets the jobs' text
        /// joined with newlines rather than the jobs themselves.
        /// </summary>
        public string Printed => string.Join("\n", printer.Jobs);

        public void Dispose()
        {
            GlobalGalviren.ServerManager.StopServer(true);
            GlobalGalviren.DisposeOutputDevices();
            printer.Dispose();
        }
    }
}
