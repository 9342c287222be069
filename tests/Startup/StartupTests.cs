using System.IO;
using System.Threading;
using Galviren.Core;
using Newtonsoft.Json;
using Wrap.Desktop;
using Xunit;

namespace Galviren.Tests.Startup
{
    public class StartupTests
    {
        /// <summary>
        /// The start as an edition's Main runs it: the config from the data folder, the device
        /// created, the file server answering a job file, and the AppExit job ending the program.
        /// It runs in an AppDomain of its own, so the program's statics (config, culture, servers)
        /// stay apart from the other tests.
        /// </summary>
        [Fact]
        public void Start_runs_device_and_file_server_until_AppExit()
        {
            string dir = Path.Combine(Path.GetTempPath(), "galviren-start-" + Guid.NewGuid().ToString("N"));
            AppDomain domain = AppDomain.CreateDomain("startup", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("dir", dir);
                domain.DoCallBack(RunStart);
                Assert.Null(domain.GetData("failure"));
            }
            finally
            {
                // The device's timers may still write the log; they end with the domain.
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        // Assert's exceptions do not cross AppDomains: the failure comes back as text.
        static void RunStart()
        {
            try { Start(); }
            catch (Exception ex) { AppDomain.CurrentDomain.SetData("failure", ex.ToString()); }
        }

        static void Start()
        {
            string dir = (string)AppDomain.CurrentDomain.GetData("dir");
            string working = Directory.CreateDirectory(Path.Combine(dir, "Working")).FullName;
            GlobalGalviren.AppDataPath = new DirectoryInfo(dir);
            ConfigDriver.ConfigFileFullName = Path.Combine(dir, "POSManagerConfigServer.json");
            File.WriteAllText(ConfigDriver.ConfigFileFullName, "{\"FileServer\":true,\"PomServer\":false,\"WorkingFolderPath\":" + JsonConvert.ToString(working)
                + ",\"ConfigDevices\":[{\"DeviceType\":\"POSServerClient\",\"Codes\":[\"POS1\"],\"Active\":true}]}");
            Exception error = null;
            var start = new Thread(() =>
            {
                try { ApplicationStartup.StartApplication(new string[0], CountryCode.SK); }
                catch (Exception ex) { error = ex; }
            });
            start.SetApartmentState(ApartmentState.STA);
            start.Start();
            for (int i = 0; i < 300 && ApplicationStartup.NotifyIcon == null && start.IsAlive; i++)
                Thread.Sleep(100);

            Assert.True(GlobalGalviren.OutputDevices.Single(d => d.ConfigDevice.Codes.Contains("POS1")).DeviceCreated);
            Assert.Contains(GlobalGalviren.ServerManager.AllServers, s => s.ServerType == CommClientType.FileServer && s.IsRunning);

            File.WriteAllText(Path.Combine(working, "exit.xcmd"), "<uctenka><zariadenie><kod>POS1</kod></zariadenie><povely><povel><prikaz>APP_EXIT</prikaz><odpovedat>true</odpovedat></povel></povely></uctenka>");
            Assert.True(start.Join(30000), "AppExit did not end the program");
            Assert.Null(error);
            Assert.Contains("<chyba>false</chyba>", File.ReadAllText(Path.Combine(working, "exit.xin")));
        }
    }
}
