/*
 * Android printer services. None is zero even though it is declared last, so Enum.GetValues lists
 * it before SUNMIWoyou.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.CashPrinter {
    [ComVisible(false)]
    public enum CashPrinterCommTypeAndroidServices {
        [Browsable(true)]
        SUNMIWoyou = 1,

        [Browsable(true)]
        None = 0,
    }
}
