using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Scanner
{
    /// <summary>
    /// Art des Sendens der Device-Daten
    /// </summary>
    [ComVisible(false)]
    public enum ScannerDataSendType
    {
        /// <summary>
        /// Datenversand als Event-Daten
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("ScannerDataSendTypeEvent")]
        Event = 0,

        /// <summary>
        /// Datenversand als Cloud-Daten
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("ScannerDataSendTypeCloud")]
        Cloud = 1,

        /// <summary>
        /// Datenversand als Service-Daten
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("ScannerDataSendTypeService")]
        Service = 2,
    }
}
