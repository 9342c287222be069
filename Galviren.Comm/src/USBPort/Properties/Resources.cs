using System.Resources;

namespace Galviren.Comm.USBPort.Properties;

/// <summary>
/// Texts of the USB-serial library: they stand with the program's own.
/// </summary>
internal static class Resources
{
    internal static ResourceManager ResourceManager => Galviren.Properties.Resources.ResourceManager;
}
