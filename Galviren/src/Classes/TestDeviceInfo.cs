using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    /// <summary>
    /// Info z testu zařízení
    /// </summary>
    [ComVisibleAttribute(false)]
    public class TestDeviceInfo
      {
        /// <summary>
        /// Zařízení je připojeno.
        /// </summary>
        public bool DeviceConnected { get; set; }
        /// <summary>
        /// Zařízení je připraveno k prodeji.
        /// </summary>
        public bool ReadyForSale { get; set; }
        /// <summary>
        /// Příznak chybové zprávy připravenosti k prodeji
        /// </summary>
        public bool ReadyForSaleErrorMessage { get; set; }
        /// <summary>
        /// Zařízení je připraveno na tisk
        /// </summary>
        public bool ReadyForPrinting { get; set; }
    }
}
