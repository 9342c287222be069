/*
 * Plugs two device types into the application's global device events. InitializeDeviceConfig fills
 * an empty config slot with a ConfigPegasEKasa, and InitDevice then builds a PegasEKasa driver
 * from that config's internal settings. Both types share the same config and driver classes.
 * Neither handler overwrites a value another subscriber has already set.
 */
using Galviren.Devices.Pegas;
using Galviren.Models;
using Galviren.Models.Devices;

namespace Galviren.Devices.Pegas
{
    public class Factory
    {
        /// <summary>
        /// Must run before the host raises these events, or the two device types get no config or
        /// driver from this assembly.
        /// </summary>
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitDevice+= GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig+= GalvirenEvents_InitializeDeviceConfig;
        }

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            var config = e.ConfigDevice;
            var deviceType = e.DeviceType;
            if (config != null)
                return;
            switch (deviceType)
            {
                case DeviceType.PegasEKasa:
                    config = new ConfigPegasEKasa();
                    break;
                
                case DeviceType.AegasEKasa:
                    config = new ConfigPegasEKasa();
                    break;
            }
            if (config != null)
                e.ConfigDevice = config;
        }


        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            var config = e.ConfigDevice;
            var deviceType = e.DeviceType;
            var outputDriver = e.OutputDriver;
            if (outputDriver != null) return;
            switch (deviceType)
            {
                case DeviceType.PegasEKasa:
                    // This reads from the config in the args, so for these two types that config
                    // must already be set when InitDevice is raised.
                    outputDriver = new PegasEKasa(config.ConfigDeviceInternal);
                    break;
                case DeviceType.AegasEKasa:
                    outputDriver = new PegasEKasa(config.ConfigDeviceInternal);
                    break;
            }
            if (outputDriver != null)
                e.OutputDriver = outputDriver;
        }
    }
}
