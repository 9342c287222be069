/*
 * Lets the host create PayTeya devices by subscribing two handlers to global events, so Init must
 * run before the host raises them. For the PayTeya device type, one handler supplies a new
 * configuration object and the other builds a driver from the configuration's internal settings.
 * Each handler leaves the event arguments untouched if an earlier subscriber already filled them
 * or the type differs.
 */
using Galviren.Models.Devices;

namespace Galviren.Devices.PayTeya
{
    public class Factory
    {
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            IConfigDevice? configDevice = e.ConfigDevice;
            DeviceType deviceType = e.DeviceType;

            // A configuration set by an earlier subscriber is kept, never replaced.
            if (configDevice != null)
                return;

            if (deviceType == DeviceType.PayTeya)
                configDevice = new ConfigPayTeya();
            else
                return;

            if (configDevice != null)
                e.ConfigDevice = configDevice;
        }

        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            ConfigDevice configDevice = e.ConfigDevice;
            DeviceType deviceType = e.DeviceType;
            IOutputDriver? outputDriver = e.OutputDriver;

            // Same rule as for the configuration: a driver already supplied wins.
            if (outputDriver != null)
                return;

            if (deviceType == DeviceType.PayTeya)
                outputDriver = new PayTeyaDriver(configDevice.ConfigDeviceInternal);
            else
                return;

            if (outputDriver != null)
                e.OutputDriver = outputDriver;
        }
    }
}
