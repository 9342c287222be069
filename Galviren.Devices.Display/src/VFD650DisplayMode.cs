using Newtonsoft.Json;
using System.Text.Json;
using System.Xml.Serialization;
using Tools;
using Tools.ComponentModel;
using Tools.Text;

namespace Galviren.Devices.Display
{
    /// <summary>
    /// Class for understanding mode of VFD-650.
    /// </summary>
    public enum VFD650DisplayMode : int
    {
        /// <summary>
        /// Gets or sets only text mode 1.
        /// </summary>
        [LocalizedDescription("Display_TextMode1")]
        Mode1 = 49,

        /// <summary>
        /// Gets or sets only text mode 2.
        /// </summary>
        [LocalizedDescription("Display_TextMode2")]
        Mode2 = 50,

        /// <summary>
        /// Gets or sets text mode 1 and text mode 2.
        /// </summary>
        [LocalizedDescription("Display_TextMode12")]
        Mode1_2 = 51
    }
}
