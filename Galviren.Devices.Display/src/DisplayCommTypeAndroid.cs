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
    public enum DisplayCommTypeAndroid : int
    {
        /// <summary>
        /// Gets or sets USB device (Android service).
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,

        /// <summary>
        /// Gets or sets service for Android (IRPrinter for Sunmi).
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5,

        /// <summary>
        /// Gets or sets Android Present Display (Android 4.2 and newer).
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidDisplayPre")]
        AndroidPresentDisplay = 6,

        /// <summary>
        /// Gets or sets Android Main Display (it will use Android2Serial interface apk).
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidDisplayMain")]
        AndroidMainDisplay = 7,
    }
}
