/*
 * Holds a Bluetooth device's address and name, fixed at construction; the BLE setup builds on it.
 */
namespace Galviren
{
    public class DeviceBtSetup
    {
        public readonly string Address;
        public readonly string Name;

        public DeviceBtSetup(string address, string name)
        {
            Address = address;
            Name = name;
        }
    }
}
