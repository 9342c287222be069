/*
 * Hooks two handlers into the global device events, so Init must run before those events fire. For
 * the CashPrinter and EET device types, the handlers create a default configuration and then a
 * driver, but only when the event arguments carry none. Other device types are left untouched.
 */
using Galviren;
using Tools.ComponentModel.Design;

namespace Galviren.Devices.Printers
{
    public class Factory
    {
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice; ;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig; ;
        }

        /// <summary>
        /// A config already on the arguments is kept. Only when it is null is a new one picked by
        /// device type, and e.ConfigDevice is written only if one was picked.
        /// </summary>
        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            var config = e.ConfigDevice;
            var type = e.DeviceType;

            if (config == null)
                switch (type)
                {
                    case DeviceType.CashPrinter:
                        config = new CashPrinterConfig();
                        break;
                    case DeviceType.EET:
                        config = new EETOnlineConfig();
                        break;
                }

            if (config != null) e.ConfigDevice = config;
        }

        /// <summary>
        /// An existing OutputDriver wins. The new driver is built from config.ConfigDeviceInternal,
        /// so for the two handled types ConfigDevice must be non-null here or the access throws.
        /// </summary>
        internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
        {
            var config = e.ConfigDevice;
            var type = e.DeviceType;
            var device = e.OutputDriver;

            if (device == null)
                switch (type)
                {
                    case DeviceType.CashPrinter:
                        device = new CashPrinter(config.ConfigDeviceInternal);
                        break;
                    case DeviceType.EET:
                        device = new EETOnline(config.ConfigDeviceInternal);
                        break;
                }

            if (device != null) e.OutputDriver = device;
        }
    }
}
