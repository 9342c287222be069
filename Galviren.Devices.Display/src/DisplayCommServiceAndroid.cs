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
    /// Class with basic properties for communcation service.
    /// </summary>
    public enum DisplayCommServiceAndroid : int
    {
		/// Iminer microcash
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidiMin")]
        iMin = 1,

        /// Iminer microcash 2.0
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidiMin2")]
        iMin2 = 2,

		/// Sunmi Android (IRPrinter sevice)
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidSunmi")]
        Sunmi = 0,
	}
}
