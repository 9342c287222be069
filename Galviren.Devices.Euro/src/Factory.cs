/*
 * Hooks this assembly into the global device events so it can supply an ElcomReg configuration and
 * output driver. Init must run before those events are raised. Each handler returns without change
 * when an earlier subscriber has already set its result or the device type is not ElcomReg.
 */
using Galviren;

namespace Galviren.Devices.Euro
{
    public class Factory
    {
        public static void Init()
        {
            // A second call to Init subscribes each handler again; each extra invocation returns
            // early because the result is already set.
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }
        

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            IConfigDevice configDevice = e.ConfigDevice;
            DeviceType deviceType = e.DeviceType;

            if (configDevice != null)
                return;

            if (deviceType == DeviceType.ElcomReg)
            {
                configDevice = new ConfigRegElcom();
            }
            else
                return;

            if (configDevice != null)
                e.ConfigDevice = configDevice;
        }

        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            ConfigDevice configDevice = e.ConfigDevice;
            DeviceType deviceType = e.DeviceType;
            IOutputDriver driver = e.OutputDriver;

            if (driver != null)
                return;

            if (deviceType == DeviceType.ElcomReg)
            {
                // If the inner config is not a ConfigRegElcom, driver stays null and
                // e.OutputDriver is left for other handlers.
                if (configDevice.ConfigDeviceInternal is ConfigRegElcom)
                {
                    // For example, CashType EuroF50CashE (11003) builds EuroEKasa, while
                    // EuroF2000T (75) builds EuroCash.
                    if ((int)((ConfigRegElcom)configDevice.ConfigDeviceInternal).CashType > 10000)
                        driver = new EuroEKasa(configDevice.ConfigDeviceInternal);
                    else
                        driver = new EuroCash(configDevice.ConfigDeviceInternal);
                }
            }
            else
                return;


            if (driver != null)
                e.OutputDriver = driver;
        }
    }
}
