using System.Collections.Generic;
using System.Linq;

namespace Galviren
{
    /// <summary>
    /// Argumenty události <see cref="BluetoothLE.Device.DataReceived"/>
    /// </summary>
    public sealed class EventArgsBLEComm
    {
        /// <summary>
        /// RAW data doručená událostí <see cref="BluetoothLE.Device.DataReceived"/>
        /// </summary>
        public readonly List<byte> RawData;

        /// <summary>
        /// Doručený string 
        /// </summary>
        public string Data
        {
            get
            {
                // Drops every byte of 32 or less, meaning controls and space. Each other byte
                // becomes the char with the same code. Example: 65, 32, 66, 13 gives "AB". RawData
                // must not be null.
                return string.Join(string.Empty, this.RawData
                    .Select(x => x <= 32 ? string.Empty : ((char)x).ToString())
                    .ToList());
            }
        }

        public EventArgsBLEComm(List<byte> rawData)
        {
            this.RawData = rawData;
        }
    }
}
