/*
 * Plugs the Portos device type into the global device setup. Init attaches two handlers to shared
 * events: one supplies a configuration object, and the other supplies the output driver built from
 * that configuration. Each handler leaves the event untouched unless the type is ePortosEKasa and
 * no earlier handler has filled the slot.
 */
using Galviren.EventArgs;
using Galviren.Models;
using Galviren.Models.Devices;

namespace Galviren.Devices.Portos
{
    public class Factory
    {
        public static void Init()
        {
            // Init must run before these events are raised. Calling it twice attaches each handler
            // twice, and the second run of each handler returns early on its null check.
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            IConfigDevice oConfigDevice = e.ConfigDevice;
            DeviceType oDeviceType = e.DeviceType;

            if (oConfigDevice != null) return;

            switch (oDeviceType)
            {
                case DeviceType.ePortosEKasa:
                    oConfigDevice = new ConfigPortosEKasa();
                    break;

                default:
                    return;
            }

            if (oConfigDevice != null)
                e.ConfigDevice = oConfigDevice;
        }

        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            ConfigDevice oConfigDevice = e.ConfigDevice;
            DeviceType oDeviceType = e.DeviceType;
            IOutputDriver oOutputDriver = e.OutputDriver;

            if (oOutputDriver != null) return;
            switch (oDeviceType)
            {
                case DeviceType.ePortosEKasa:
                    // This reads ConfigDeviceInternal, so the event's ConfigDevice must already be
                    // filled in when this event fires.
                    oOutputDriver = new PortosEKasa(oConfigDevice.ConfigDeviceInternal);
                    break;

                default:
                    return;
            }

            if (oOutputDriver != null)
                e.OutputDriver = oOutputDriver;
        }
    }
}
