using System;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Info vrácena při provádění příkazu
    /// </summary>
    [ComVisibleAttribute(false)]
    public class CommandReturnInfo
    {
        /// <summary>
        /// Číslo dokladu
        /// </summary>
        public int? DocumentNo { get; set; }

        /// <summary>
        /// Datum dokladu
        /// </summary>
        public DateTime? DocumentDate { get; set; }

        /// <summary>
        /// E kasa data
        /// </summary>
        public EKasaData EKasaData { get; set; }
    }
}
