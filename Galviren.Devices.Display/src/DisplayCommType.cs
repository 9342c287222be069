using Newtonsoft.Json;
using System.ComponentModel;
using System.Text.Json;
using System.Xml.Serialization;
using Tools;
using Tools.ComponentModel;
using Tools.Text;

namespace Galviren.Devices.Display
{
    /// <summary>
    /// Class with basic properties for communcation type device.
    /// </summary>
    public enum DisplayCommType : int
    {
        /// <summary>
        /// Gets or sets RS232.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeRS232")]
        RS232 = 1,

        /// <summary>
        /// Gets or sets USB device (Android service).
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,

        /// <summary>
        /// Gets or sets service for Android (IRPrinter for Sunmi).
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5,

        /// <summary>
        /// Gets or sets Android Present Display (Android 4.2 and newer).
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidDisplayPre")]
        AndroidPresentDisplay = 6,

        /// <summary>
        /// Gets or sets Android Main Display (it will use Android2Serial interface apk).
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidDisplayMain")]
        AndroidMainDisplay = 7,
    }
}
