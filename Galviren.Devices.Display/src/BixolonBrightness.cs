using System.ComponentModel;

namespace Galviren.Devices.Display
{
    /// <summary>
    /// Brightness levels for Bixolon BDC-V20 display devices.
    /// </summary>
    public enum BixolonBrightness : int
    {
        /// <summary>
        /// Value 40% (0x31).
        /// </summary>
        [Browsable(true), Description("40%")]
        N40 = 49,

        /// <summary>
        /// Value 60% (0x32).
        /// </summary>
        [Browsable(true), Description("60%")]
        N60 = 50,

        /// <summary>
        /// Value 80% (0x33).
        /// </summary>
        [Browsable(true), Description("80%")]
        N80 = 51,

        /// <summary>
        /// Value 100% (0x34).
        /// </summary>
        [Browsable(true), Description("100%")]
        N100 = 52
    }
}
