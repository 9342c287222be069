// Pairs the Teya cloud terminal (019) as a settings screen would: the device login (RegisterDeviceStart /
// RegisterDeviceFinish), then the store and terminal lists. It runs the stand-in of stubs/Teya on 127.0.0.1
// (port from the first argument or 18095), confirms the login as the merchant would at the verification address,
// and leaves the token in the program's storage and the store, terminal and URLs in its config (device "teya"
// of the SK edition), so the program started while the stand-in still runs takes card payments.
// "--exit" stops the stand-in at once instead of waiting for Enter.
using System.Net;
using System.Threading;
using Galviren;
using Galviren.Core;
using Galviren.Devices.PayTeya;
using Galviren.Stubs.Teya;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static class Program
{
    static int Main(string[] args)
    {
        int port = args.Select(a => int.TryParse(a, out int p) ? p : 0).FirstOrDefault(p => p > 0);
        Country.SetCurrentCountry(CountryCode.SK);
        Factory.Init();
        // The other parts are not loaded here: their devices' settings are kept as read, else saving would drop them.
        GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += (s, e) => e.ConfigDevice ??= new KeptConfig();
        GlobalGalviren.Config = ConfigDriver.Load();
        var device = GlobalGalviren.Config.ConfigDevices.FirstOrDefault(d => d.DeviceType == DeviceType.PayTeya);
        if (device == null)
            GlobalGalviren.Config.ConfigDevices.Add(device = new ConfigDevice { Active = true, DeviceType = DeviceType.PayTeya, Codes = new List<string> { "teya" }, ConfigDeviceInternal = new ConfigPayTeya() });
        var config = (ConfigPayTeya)device.ConfigDeviceInternal;

        using (var cloud = new TeyaCloudStub(port > 0 ? port : 18095))
        {
            cloud.Start();
            config.APIUrl = cloud.ApiUrl;
            config.AuthUrl = cloud.AuthUrl;
            var driver = new PayTeyaDriver(config);

            var login = driver.RegisterDeviceStart(config);
            Console.WriteLine($"User code {login.UserCode}: confirm at {login.VerificationUrlComplete}");
            Console.WriteLine("Merchant: " + new WebClient().DownloadString(login.VerificationUrlComplete));
            if (!driver.RegisterDeviceFinish(login.DeviceCode, TimeSpan.FromMinutes(1), CancellationToken.None, config))
                return 1;
            Console.WriteLine($"Paired: token {config.AccessToken} until {config.TokenExpiration} (storage key {config.PrefixKeyId}AccessToken)");

            var store = driver.GetStoreList().First();
            var terminals = driver.GetTerminalList(store.Id);
            Console.WriteLine($"Store {store.Name} ({store.Id}): terminals {string.Join(", ", terminals.Select(t => $"{t.TerminalName} ({t.TerminalId})"))}");
            config.StoreID = store.Name + "@" + store.Id;
            config.TerminalID = terminals[0].TerminalName + "@" + terminals[0].TerminalId;
            GlobalGalviren.Config.Save();
            GlobalGalviren.Storage.SaveVariables();
            Console.WriteLine($"Saved device '{device.Codes[0]}' to {ConfigDriver.ConfigFileFullName}");

            if (!args.Contains("--exit"))
            {
                Console.WriteLine("The stand-in runs until Enter.");
                Console.ReadLine();
            }
        }
        return 0;
    }

    /// <summary>The stored settings of a device of another part, written back unchanged.</summary>
    class KeptConfig : IConfigDevice
    {
        [JsonExtensionData] public Dictionary<string, JToken> Stored = new Dictionary<string, JToken>();
        public bool IsPossible(Operation operation) => false;
        public string GetVersion() => "";
        public void SetConfigurationMode() { }
    }
}
