/*
 * Four plain boolean flags describing a device test result, with no validation.
 */
namespace Galviren
{
    public class TestDeviceInfo
    {
        public bool DeviceConnected { get; set; }
        public bool ReadyForSale { get; set; }
        public bool ReadyForSaleErrorMessage { get; set; }
        public bool ReadyForPrinting { get; set; }
    }
}
