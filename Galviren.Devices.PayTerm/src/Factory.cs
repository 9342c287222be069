using Galviren.Models.Devices;

namespace Galviren.Devices.PayTerm
{
    /// <summary>
    /// Creates the card terminals of this part: the device type chooses the config class, the bank
    /// protocol and the driver.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Subscribes both handlers to shared events; calling it twice would subscribe them twice.
        /// </summary>
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }

        /// <summary>
        /// The bank protocol a device type speaks, null for types of other parts. PayTermEcrV2 is
        /// CSOBv2 unless its stored setting says TB.
        /// </summary>
        internal static PtcBankCommType? BankFor(DeviceType deviceType, PtcBankCommType stored)
        {
            switch (deviceType)
            {
                case DeviceType.PayTermEcr: return PtcBankCommType.CSOB;
                case DeviceType.PayTermEcrTB: return PtcBankCommType.TB;
                case DeviceType.PayTermEcrV2: return stored == PtcBankCommType.TB ? stored : PtcBankCommType.CSOBv2;
                case DeviceType.PayTermGPEcrV3: return PtcBankCommType.GPECRv3;
                case DeviceType.PayTermEcrTB5: return PtcBankCommType.TBv5;
                case DeviceType.PayDotypay: return PtcBankCommType.Dotypay;
                case DeviceType.PayP3Pay: return PtcBankCommType.P3Pay;
                case DeviceType.PayMPosPay: return PtcBankCommType.MPosPay;
                default: return null;
            }
        }

        /// <summary>
        /// A config another handler already set is kept as it is.
        /// </summary>
        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            if (e.ConfigDevice != null || BankFor(e.DeviceType, default) is not PtcBankCommType bank)
                return;
            ConfigPayTermEcr config = e.DeviceType switch
            {
                DeviceType.PayTermEcr or DeviceType.PayTermEcrTB => new ConfigPayTermEcr(),
                DeviceType.PayDotypay or DeviceType.PayP3Pay or DeviceType.PayMPosPay => new ConfigPayTermNexo(),
                _ => new ConfigPayTermEcrv2(),
            };
            config.BankCommType = bank;
            e.ConfigDevice = config;
        }

        /// <summary>
        /// The device type decides the bank again here, over a stored setting that names another
        /// (PayTermEcrV2 keeps a stored TB).
        /// </summary>
        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            if (e.OutputDriver != null || e.ConfigDevice?.ConfigDeviceInternal is not ConfigPayTermEcr config || BankFor(e.DeviceType, config.BankCommType) is not PtcBankCommType bank)
                return;
            config.BankCommType = bank;
            e.OutputDriver = bank switch
            {
                PtcBankCommType.CSOB or PtcBankCommType.TB => new PayTermEcrDriver(config),
                PtcBankCommType.TBv5 => new PayTermEcrv5Driver(config),
                PtcBankCommType.Dotypay or PtcBankCommType.P3Pay or PtcBankCommType.MPosPay => new PayTermNexoDriver(config),
                _ => new PayTermEcrv2Driver(config),
            };
        }
    }
}
