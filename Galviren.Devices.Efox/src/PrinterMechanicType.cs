/*
 * Printer mechanism choices. The zero member None is described as automatic detection, so a
 * default-initialized value asks for detection rather than naming dot-matrix or thermal.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galviren.Devices.Efox {
    [ComVisible(false)]
    public enum PrinterMechanicType {
        [System.ComponentModel.Description("Zistiť automaticky")]
        [Browsable(true)]
        None = 0,

        [System.ComponentModel.Description("Ihličková tlačiareň")]
        DotPrinter = 1,

        [System.ComponentModel.Description("Termo tlačiareň")]
        TermoPrinter = 2,
    }
}
