using Galviren.Interface;
using System.Collections.Generic;
using System.Linq;
using Tools;

namespace Galviren.Classes
{

    /// <summary>
    /// Argumenty události skeneru
    /// </summary>
    public class EventArgsScanner
    {
        /// <summary>
        /// Data ve formě byte
        /// </summary>
        public List<byte> RawData { get; }

        /// <summary>
        /// Obejekt pro odopověď do ovladače
        /// </summary>
        public IOutputDriver OutputDriver;

        /// <summary>
        /// Načtená data
        /// </summary>
        public string Data
        {
            // Bytes up to 32 (controls and space) are dropped and the rest map one-to-one to
            // chars, so "A B\r" reads as "AB"; multi-byte encodings are not decoded.
            get { return GlobalGalviren.Join(RawData.Select(x=> x <= 32 ? "" : ((char)x).ToString()).ToList(), ""); }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="rawData">Data ve formě byte</param>
        /// <param name="outputDriver">Obejekt pro odopověď do ovladače</param>
        public EventArgsScanner(List<byte> rawData, IOutputDriver outputDriver)
        {
            // The list is held, not copied, so later changes by the caller show up in Data.
            RawData = rawData;
            this.OutputDriver = outputDriver;
        }

    }

}
