/*
 * Plugs cash drawer support into the global device events: after Init has run, one handler
 * supplies a new ConfigCashDrawer and the other a CashDrawer driver built from that config, both
 * only for DeviceType.CashDrawer.
 */
namespace Galviren.Devices.Drawer;

/// <summary>
/// Factory for Cash Drawers
/// </summary>
/// <pdm name="Galviren.Factory.DRWR"/>
public class Factory
{
  /// <summary>
  /// Registers the device event handlers
  /// </summary>
  public static void Init()
  {
    // The handlers only take effect once subscribed here, so Init has to run before these events
    // are raised.
    GlobalGalviren.GalvirenEvents.InitDevice += new(GalvirenEvents_InitDevice);
    GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += new(GalvirenEvents_InitializeDeviceConfig);
  }

  internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
  {
    var configDevice = e.ConfigDevice;
    // A config already supplied by another handler is kept; this handler only fills an empty slot.
    if (configDevice != null) return;

    var deviceType = e.DeviceType;
    if (deviceType == DeviceType.CashDrawer)
    {
      configDevice = new ConfigCashDrawer();
    }
    else
      return;

    if (configDevice != null) e.ConfigDevice = configDevice;
  }

  internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
  {
    var configDevice = e.ConfigDevice;
    var deviceType = e.DeviceType;
    var outputDriver = e.OutputDriver;
    // Drivers follow the same rule: an existing output driver wins, and other device types are
    // left untouched.
    if (outputDriver != null) return;

    if (deviceType == DeviceType.CashDrawer)
    {
      outputDriver = new Galviren.Devices.Drawer.CashDrawer(configDevice.ConfigDeviceInternal);
    }
    else
      return;

    if (outputDriver != null) e.OutputDriver = outputDriver;
  }
}
