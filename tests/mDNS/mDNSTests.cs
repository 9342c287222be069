using System.Diagnostics;
using System.Threading;
using Galviren.Comm.mDNS;
using Galviren.Stubs.EscPosPrinter;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.mDNS
{
    /// <summary>
    /// A till that publishes its HTTP API (007's LAN listener) in mDNS, joined as the program start
    /// joins it; a receipt printer on the ESC/POS stand-in.
    /// </summary>
    public class PublishingTill : MarshalByRefObject, IDisposable
    {
        readonly EscPosPrinterStub printer = new EscPosPrinterStub();

        public PublishingTill()
        {
            Http.Till.InitFactories();
            Galviren.Comm.mDNS.Factory.Init();
            GlobalGalviren.Config = new ConfigDriver
            {
                HttpServer = true,
                PublishHttpInMDns = true,
                UseHttps = false,
                ConfigDevices = new List<ConfigDevice>
                {
                    PrinterDevice("kasa1", printer.Port),
                }
            };
            GlobalGalviren.ServerManager.PublishService = new mDNSService(GlobalGalviren.Config.ServerClientKey, () => GlobalGalviren.Config.AppIdent);
            GlobalGalviren.CreateOutputDevices();
            GlobalGalviren.ServerManager.StartServer(true);
            GlobalGalviren.TestDevicesReady();
        }

        public string InstanceId => GlobalGalviren.Config.ServerClientKey;

        public int DrawerPulses => printer.DrawerPulses;

        /// <summary>Stops the servers as the program's end does: the HTTP server unpublishes (goodbye).</summary>
        public void Dispose()
        {
            GlobalGalviren.ServerManager.StopServer(true);
            GlobalGalviren.DisposeOutputDevices();
            printer.Dispose();
        }
    }

    public class mDNSTests
    {
        const string NetnsVariable = "GALVIREN_MDNS_NETNS";

        /// <summary>
        /// A second till (own AppDomain) publishes; this one discovers it, gets its printer as a LAN
        /// device, opens the drawer on it over HTTP, and drops it when the first till's goodbye comes.
        /// </summary>
        [Fact]
        public void Peer_is_discovered_runs_a_job_and_leaves_with_its_goodbye()
        {
            if (Environment.GetEnvironmentVariable(NetnsVariable) == null)
            {
                RunInNetworkNamespace();
                return;
            }
            AppDomain domain = AppDomain.CreateDomain("till1", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var till = (PublishingTill)domain.CreateInstanceAndUnwrap(typeof(PublishingTill).Assembly.FullName, typeof(PublishingTill).FullName);
                Http.Till.InitFactories();
                Galviren.Comm.mDNS.Factory.Init();
                GlobalGalviren.Config = new ConfigDriver { DiscoveryServer = true };
                var mdns = new mDNSService(GlobalGalviren.Config.ServerClientKey, () => GlobalGalviren.Config.AppIdent);
                GlobalGalviren.ServerManager.PublishService = mdns;
                GlobalGalviren.CreateOutputDevices();
                GlobalGalviren.ServerManager.StartServer(true);
                // Attached after the discovery server's handler, so it sees the device list as the
                // goodbye left it: an announcement still on its way from the till may add it again.
                string instanceId = till.InstanceId;
                bool removedOnGoodbye = false;
                var goodbye = new ManualResetEventSlim();
                mdns.ServiceTurnedOff += (sender, profile) => { removedOnGoodbye = GlobalGalviren.GetOutputDeviceByClientKey(instanceId) == null; goodbye.Set(); };

                Assert.True(SpinWait.SpinUntil(() => GlobalGalviren.GetOutputDeviceByClientKey(till.InstanceId) != null, 20000), "the publishing till was not discovered");
                Assert.Equal(new[] { "kasa1" }, Assert.Single(GlobalGalviren.GetKnownLanServices()).Codes);

                Bill bill = GlobalGalviren.ServerManager.JobExecute(Http.HttpTests.Job(Command.OpenDrawer), true);
                Assert.Equal(Command.OpenDrawer, Assert.Single(bill.ReturnedAnswerCollection).Command);
                Assert.Equal(1, till.DrawerPulses);

                till.Dispose();
                Assert.True(goodbye.Wait(10000) && removedOnGoodbye, "the goodbye did not remove the device");
            }
            finally
            {
                GlobalGalviren.ServerManager.StopServer(true);
                GlobalGalviren.DisposeOutputDevices();
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Multicast stays off the machine's network: this test runs again in a network namespace of
        /// its own, whose LAN is a veth pair with private addresses (a till's LAN listener needs one).
        /// </summary>
        static void RunInNetworkNamespace()
        {
            string ns = "galviren-mdns-" + Process.GetCurrentProcess().Id;
            Assert.Equal(0, Run("ip", "netns add " + ns).Code);
            try
            {
                foreach (string command in new[] { "link set lo up", "link add galv0 type veth peer name galv1", "addr add 192.168.77.1/24 dev galv0",
                    "addr add 192.168.77.2/24 dev galv1", "link set galv0 up", "link set galv1 up", "route add 224.0.0.0/4 dev galv0" })
                    Assert.Equal(0, Run("ip", "-n " + ns + " " + command).Code);
                var run = Run("ip", $"netns exec {ns} dotnet test {new Uri(typeof(mDNSTests).Assembly.CodeBase).LocalPath} --filter FullyQualifiedName~Galviren.Tests.mDNS");
                Assert.True(run.Code == 0 && run.Output.Contains("Passed!"), run.Output);
            }
            finally
            {
                Run("ip", "netns del " + ns);
            }
        }

        static (int Code, string Output) Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables[NetnsVariable] = "1";
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output + error.Result);
            }
        }
    }
}
