/*
 * Android connection types for displays. Values come from DisplayCommType, so casting a member
 * there and back keeps it, and here both members are browsable.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.Display {
    [ComVisible(false)]
    public enum DisplayCommTypeAndroid {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = DisplayCommType.AndroidUSB,

        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = DisplayCommType.AndroidService,
    }
}
