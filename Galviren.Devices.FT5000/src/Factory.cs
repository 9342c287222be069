/*
 * Hooks the FT5000 module into the host's global device events. Once Init has run, a request for
 * the FT5000 device type gets a new ConfigFT5000 as its settings object and a new FT5000Driver as
 * its output driver. Both handlers leave a request untouched when another handler has already
 * filled the result or when the device type differs, so several device modules can share the same
 * events.
 */
using Galviren;
namespace Galviren.Devices.FT5000
{
    public class Factory
    {

        /// <summary>
        /// Init must run before the host raises these events. Calling it twice subscribes each
        /// handler twice, but the second call returns early because the first has already filled
        /// the result.
        /// </summary>
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            IConfigDevice configDevice = e.ConfigDevice;
            DeviceType deviceType = e.DeviceType;
            // A configuration already supplied by an earlier handler is kept and not replaced.
            if (configDevice != null)
                return;

            if (deviceType == DeviceType.FT5000)
            {
                configDevice = new Galviren.Devices.FT5000.ConfigFT5000();
            }
            else
                return;

            if (configDevice != null)
            {
                e.ConfigDevice = configDevice;
            }
        }

        /// <summary>
        /// The driver is created from the ConfigDeviceInternal of the configuration carried in the
        /// event arguments.
        /// </summary>
        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            ConfigDevice configDevice = e.ConfigDevice;
            DeviceType deviceType = e.DeviceType;
            IOutputDriver outputDriver = e.OutputDriver;
            // An output driver already set by another handler wins, so nothing is created here.
            if (outputDriver != null)
                return;

            if (deviceType == DeviceType.FT5000)
            {
                outputDriver = new FT5000Driver(configDevice.ConfigDeviceInternal);
            }
            else
                return;

            if (outputDriver != null)
            {
                e.OutputDriver = outputDriver;
            }
        }
    }
}
