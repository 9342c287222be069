/*
 * Hooks weight scales into the global device events. For type WeightScale, and only where no
 * earlier handler has filled the slot, it supplies a new ConfigScale or a WeightScale built from
 * the device's inner config.
 */
namespace Galviren.Devices.ScaleWeight;

/// <summary>
/// Factory for weight scales: registers the config and the driver of DeviceType.WeightScale.
/// </summary>
public class Factory
{
    /// <summary>
    /// Each call subscribes both handlers again.
    /// </summary>
    public static void Init()
    {
        GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
        GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
    }

    internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
    {
        if (e.ConfigDevice == null && e.DeviceType == DeviceType.WeightScale)
            e.ConfigDevice = new ConfigScale();
    }

    internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
    {
        if (e.OutputDriver == null && e.DeviceType == DeviceType.WeightScale)
            e.OutputDriver = new WeightScale(e.ConfigDevice.ConfigDeviceInternal);
    }
}
