/*
 * Cash drawer connector choices None, Pin42 and Pin45, each with a localized description. None is
 * zero, so a default value means no connector.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.CashPrinter {
    [ComVisible(false)]
    public enum DrawerConnectorType {
        [Browsable(true)]
        [LocalizedDescription("DrawerConnectorTypeNone")]
        None = 0,

        [Browsable(true)]
        [LocalizedDescription("DrawerConnectorTypePin42")]
        Pin42 = 1,

        [Browsable(true)]
        [LocalizedDescription("DrawerConnectorTypePin45")]
        Pin45 = 2,
    }
}
