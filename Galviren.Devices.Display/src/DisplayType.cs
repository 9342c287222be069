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
    /// Class with attributes for displays types.
    /// </summary>
    public enum DisplayType : int
    {
		///VFD 650 - under solution Elzab's apis
        [Browsable(true)]
        [LocalizedDescription("DisplayTypeVFD650")]
        VFD650 = 1,

		///Bixolon BCD-V20.
        [Browsable(true)]
        [LocalizedDescription("DisplayTypeBixolon")]
        Bixolon,

        /// <summary>
        /// Epson Integrated VFD COMMAND REF.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DisplayTypeEpson")]
        Epson,

        /// <summary>
        /// Gets or sets web display (HTML).
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DisplayTypeDisplayWeb")]
        DisplayWeb = 6,

        /// <summary>
        /// Gets or sets display device TV like Android.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DisplayTypeDisplayDevice")]
        DisplayDevice = 7
	}
}
