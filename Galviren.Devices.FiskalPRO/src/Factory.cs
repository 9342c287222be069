/*
 * Hooks two static handlers onto global device events so that the three FiskalPRO device types get
 * a ConfigFiskalPRO when no config is set, and a FiskalPRODriver built from the config's
 * ConfigDeviceInternal when no driver is set. Init must run before those events are raised.
 */
namespace Galviren.Devices.FiskalPRO;


public class Factory
{
    public static void Init()
    {
        GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
        GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
    }

    internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
    {
        var configDevice = e.ConfigDevice;
        var deviceType = e.DeviceType;
        // An existing config is kept, so whichever subscriber set it first wins.
        if (configDevice is not null)
            return;

        switch (deviceType)
        {
            case DeviceType.FiskalPRO:
                configDevice = new ConfigFiskalPRO();
                break;
            case DeviceType.PayFiskalPRO:
                configDevice = new ConfigFiskalPRO();
                (configDevice as ConfigFiskalPRO).AppMode = FiskalPROMode.PT;
                break;
            case DeviceType.eFiskalPRO: configDevice = new ConfigFiskalPRO(); break;
            // Other device types leave the event arguments unchanged for other subscribers.
            default: return;
        }

        if (configDevice is not null)
            e.ConfigDevice = configDevice;
    }

    internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
    {
        ConfigDevice configDevice = e.ConfigDevice;
        DeviceType deviceType = e.DeviceType;
        IOutputDriver outputDriver = e.OutputDriver;
        if (outputDriver is not null)
            return;

        // All three device types get the same driver type, and any difference between them travels
        // in the config.
        switch (deviceType)
        {
            case DeviceType.FiskalPRO: outputDriver = new FiskalPRODriver(configDevice.ConfigDeviceInternal); break;
            case DeviceType.PayFiskalPRO: outputDriver = new FiskalPRODriver(configDevice.ConfigDeviceInternal); break;
            case DeviceType.eFiskalPRO: outputDriver = new FiskalPRODriver(configDevice.ConfigDeviceInternal); break;
            default: return;
        }

        if (outputDriver is not null)
            e.OutputDriver = outputDriver;
    }


}
