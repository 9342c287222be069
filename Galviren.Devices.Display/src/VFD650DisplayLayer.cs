using Tools.Text;
using Tools;
using System.Xml.Serialization;
using System.Text.Json;
using Newtonsoft.Json;
using Tools.ComponentModel;

namespace Galviren.Devices.Display
{
    /// <summary>
    /// Class for understanding layer of VFD-650.
    /// </summary>
    public enum VFD650DisplayLayer : int
    {
        /// <summary>
        /// Gets or sets only layer 1.
        /// </summary>
        [LocalizedDescription("Display_Layer1")]
        Layer1 = 49,

        /// <summary>
        /// Gets or sets only layer 2.
        /// </summary>
        [LocalizedDescription("Display_Layer2")]
        Layer2 = 50,

        /// <summary>
        /// Gets or sets layer 1 and 2.
        /// </summary>
        [LocalizedDescription("Display_Layer12")]
        Layer1_2 = 51,

        /// <summary>
        /// Gets or sets only layer 3.
        /// </summary>
        [LocalizedDescription("Display_Layer3")]
        Layer3 = 52,

        /// <summary>
        /// Gets or sets layer 1 and 3.
        /// </summary>
        [LocalizedDescription("Display_Layer13")]
        Layer1_3 = 53,

        /// <summary>
        /// Gets or sets layer 2 and 3.
        /// </summary>
        [LocalizedDescription("Display_Layer23")]
        Layer2_3 = 54,

        /// <summary>
        /// Gets or sets layer 1, 2 and 3.
        /// </summary>
        [LocalizedDescription("Display_Layer123")]
        Layer1_2_3 = 55
    }
}
