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
    /// Class with display control layout modes.
    /// </summary>
    public enum DisplayLayoutMode : int
    {
        /// <summary>
        /// Gets or sets mode Auto (Lite or Full).
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DisplayLayoutModeAuto")]
        Auto = 0,

        /// <summary>
        /// Gets or sets mode Lite.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DisplayLayoutModeLite")]
        Lite,

        /// <summary>
        /// Gets or sets mode Full.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DisplayLayoutModeFull")]
        Full,

        /// <summary>
        /// Gets or sets mode as DCP-101.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DisplayLayoutModeMode10")]
        Mode10,

        /// <summary>
        /// Gets or sets mode as DCP-201.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("DisplayLayoutModeMode20")]
        Mode20
    }
}
