/*
 * Hooks the scanner into the global device events. Init subscribes two handlers: one supplies a
 * new ConfigScanner when a scanner configuration is requested, and one builds the Scanner driver
 * from an existing configuration's ConfigDeviceInternal. Each handler leaves the args alone when
 * they are already filled or the device type is not Scanner. Other factories on the same events
 * therefore keep their results, and a second Init does not replace them.
 */
using Galviren.Models.Devices;
using System.Diagnostics.CodeAnalysis;

namespace Galviren.Devices.Scanner
{
	[SuppressMessage("Minor Code Smell", "S1118:Utility classes should not have public constructors", Justification = "<Pending>")]
	public class Factory
	{
		public static void Init()
		{
			GlobalGalviren.GalvirenEvents.InitDevice += GalvirenEvents_InitDevice;
			GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
		}

		internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
		{
			IConfigDevice configDevice = e.ConfigDevice;
			DeviceType deviceType = e.DeviceType;
			if (configDevice != null)
			{
				return;
			}
			if (deviceType == DeviceType.Scanner)
			{
				configDevice = new ConfigScanner();
			}
			else
			{
				return;
			}
			if (configDevice != null)
			{
				e.ConfigDevice = configDevice;
			}
		}

		internal static void GalvirenEvents_InitDevice(object sender, GalvirenGlobalEvents.InitDeviceArgs e)
		{
			ConfigDevice configDevice = e.ConfigDevice;
			DeviceType deviceType = e.DeviceType;
			IOutputDriver outputDriver = e.OutputDriver;
			if (outputDriver != null)
			{
				return;
			}
			if (deviceType == DeviceType.Scanner)
			{
				outputDriver = new Scanner(configDevice.ConfigDeviceInternal);
			}
			else
			{
				return;
			}
			if (outputDriver != null)
			{
				e.OutputDriver = outputDriver;
			}
		}
	}
}
