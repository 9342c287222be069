/*
 * Device categories attached to DeviceType members through the DeviceSystemType attribute.
 */
using Galviren.Models;

namespace Galviren
{
    public enum DeviceTypeSystem
    {
        Others = 999,
        Printers = 10,
        Bill = 20,
        Payment = 30,
        ServerClient = 800
    }
}
