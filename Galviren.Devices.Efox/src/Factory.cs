namespace Galviren.Devices.Efox
{
    /// <summary>
    /// Registers the Efox (ELFP) fiscal printer: DeviceType.ElcomFP and eFox get ConfigFPElcom and EfoxDriver.
    /// </summary>
    public class Factory
    {
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            // A config another handler already supplied is kept.
            if (e.ConfigDevice == null && (e.DeviceType == DeviceType.ElcomFP || e.DeviceType == DeviceType.eFox))
                e.ConfigDevice = new ConfigFPElcom();
        }

        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            if (e.OutputDriver == null && (e.DeviceType == DeviceType.ElcomFP || e.DeviceType == DeviceType.eFox))
                e.OutputDriver = new EfoxDriver(e.ConfigDevice.ConfigDeviceInternal);
        }
    }
}
