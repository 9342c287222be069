using System.Collections.Generic;
using System.Linq;

namespace Galviren
{
    /// <summary>
    /// Argument pro událost OnDataReceived (dataReceived) scanneru.
    /// </summary>
    public class EventArgsScanner
    {
        /// <summary>
        /// Vratí a nastaví data v podobě byte[].
        /// </summary>
        public List<byte> RawData { get; }

        /// <summary>
        /// Vratí a nastaví data v podobě string.
        /// </summary>
        public string Data
        {
            get
            {
                // Drops bytes of 32 or less, meaning controls and space. Each other byte maps to
                // the char with the same code, so 65, 10, 66 gives "AB". RawData must not be null.
                return string.Join(string.Empty, this.RawData
                    .Select(x => x <= 32 ? "" : ((char)x).ToString()).ToArray());
            }
        }

        public IOutputDriver OutputDriver;
        public EventArgsScanner(List<byte> rawData, IOutputDriver outputDriver)
        {
            RawData = rawData;
            OutputDriver = outputDriver;
        }
    }
}
