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
    public enum VFD650Layer : int
    {
        /// <summary>
        /// Gets or sets only layer 1.
        /// </summary>
        Layer1 = 49,

        /// <summary>
        /// Gets or sets only layer 2.
        /// </summary>
        Layer2 = 50,

        /// <summary>
        /// Gets or sets only layer 3.
        /// </summary>
        Layer3 = 51
    }
}
