/*
 * Logo placement choices None, Top and Bottom, each with a localized description. None is zero, so
 * a default-initialized setting selects no placement.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.CashPrinter {
    [ComVisible(false)]
    public enum LogoPosition {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterLogoPositionNone")]
        None = 0,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterLogoPositionTop")]
        Top = 1,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterLogoPositionBottom")]
        Bottom = 2,
    }
}
