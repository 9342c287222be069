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
    /// Class for working with Android fonts colors.
    /// </summary>
    public enum DisplayFontColorAndroid : int
    {
        /// <summary>
        /// Gets or sets font YELLOW (iminer incomapatible to another APIs).
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterFontColorAndroidYellow")]
        Yellow = 0,

        /// <summary>
        /// Gets or sets font RED.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterFontColorAndroidRed")]
        Red = 1,

        /// <summary>
        /// Gets or sets font BLUE.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterFontColorAndroidBlue")]
        Blue = 2,

        /// <summary>
        /// Gets or sets font GREEN.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterFontColorAndroidGreen")]
        Green = 3
    }
}
