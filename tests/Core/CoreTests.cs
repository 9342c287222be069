/*
 * Tests the core layer with xUnit: a two-device configuration is saved to a temporary file and
 * loaded back, device settings are round-tripped through serialization, an unknown device code is
 * looked up with and without throwing, and the licence check runs against empty storage. The tests
 * read and set static state on GlobalGalviren, so the first test resets the embedded flag before
 * saving.
 */
using System.IO;
using Galviren.Core;
using Galviren.Storage;
using Tools;
using Xunit;

namespace Galviren.Tests.Core
{
    /// <summary>
    /// The core (004): configuration file, device lookup by code, licence check.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Every call puts the file under a new GUID-named folder, so tests and repeated runs never
        /// share a path.
        /// </summary>
        static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "galviren-core-" + System.Guid.NewGuid().ToString("N"), name);

        [Fact]
        public void Config_saved_and_loaded_keeps_its_devices()
        {
            GlobalGalviren.Embedded = false; // other test classes leave the embedded mode on
            string path = TempFile("config.json");
            string currentVersion = ConfigDriver.GetVersion();
            var config = new ConfigDriver
            {
                Version = "1.2.0.0",
                ConfigDevices = new List<ConfigDevice>
                {
                    new ConfigDevice { Active = true, DeviceType = DeviceType.CashPrinter, Codes = new List<string> { "k1", "k2" } },
                    new ConfigDevice { Active = false, DeviceType = DeviceType.PayTeya, Codes = new List<string> { "pay" } },
                }
            };
            config.Save(path);

            ConfigDriver loaded = ConfigDriver.Load(path, true, null);

            Assert.False(loaded.LoadFailed);
            // Order is checked too: the printer entry must come back first and the PayTeya entry
            // second.
            Assert.Equal(2, loaded.ConfigDevices.Count);
            Assert.Equal(DeviceType.CashPrinter, loaded.ConfigDevices[0].DeviceType);
            Assert.Equal(new[] { "k1", "k2" }, loaded.ConfigDevices[0].Codes);
            Assert.True(loaded.ConfigDevices[0].Active);
            Assert.Equal(DeviceType.PayTeya, loaded.ConfigDevices[1].DeviceType);
            Assert.False(loaded.ConfigDevices[1].Active);
            Assert.Equal("1.2.0.0", loaded.Version);
            Assert.Equal(currentVersion, ConfigDriver.GetVersion()); // an older stored version leaves the current one
        }

        [Fact]
        public void Device_setting_turned_off_stays_off_after_save_and_load()
        {
            var config = new Galviren.Devices.PayTeya.ConfigPayTeya { PrintMerchant = false };

            var loaded = (Galviren.Devices.PayTeya.ConfigPayTeya)config.Deserialize(config.Serialize());

            Assert.False(loaded.PrintMerchant); // the member starts as true
            var printer = new Galviren.Devices.Printers.CashPrinterConfig { PrintItemsHeader = false };
            // The data is read into a fresh default instance, so a false PrintItemsHeader can only
            // come from the serialized text.
            Assert.False(((Galviren.Devices.Printers.CashPrinterConfig)new Galviren.Devices.Printers.CashPrinterConfig().Deserialize(printer.Serialize())).PrintItemsHeader);
        }

        [Fact]
        public void Unknown_device_code_raises_the_configuration_error()
        {
            var ex = Assert.Throws<MessageException>(() => GlobalGalviren.GetOutputDeviceByCode("nosuchdevice", true));
            Assert.Equal(string.Format(Properties.Resources.ConfigIssueNoDeviceWithCode, "nosuchdevice"), ex.Message);
            // With the second argument false, the same failed lookup returns null instead of
            // throwing.
            Assert.Null(GlobalGalviren.GetOutputDeviceByCode("nosuchdevice", false));
        }

        [Fact]
        public void Licence_check_refuses_when_no_licence_is_stored()
        {
            var storage = new FileStoragePersistVariablesProvider(TempFile("storage.json"));
            ILicensesManager manager = GlobalGalviren.LicensesManager;
            // The storage path is new, so no licence is stored for "till-1" when ValidLicenses is
            // called below.
            manager.LoadLicenses(storage, "till-1");

            var ex = Assert.Throws<MessageException>(() => manager.ValidLicenses(1, "till-1"));
            Assert.Equal(Properties.Resources.GalvirenNotEntryDeviceLicense, ex.Message);
        }
    }
}
