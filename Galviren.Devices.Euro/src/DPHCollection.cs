/*
 * A list of VAT levels that can be built from register packets and searched by rate or by index.
 * GetCollection cuts each packet's data into 68-byte records, passes each one to DPH.GetDPH and
 * numbers them from 1 across all packets.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.DPHCollection")]
    [Guid("68BEE45A-8EA8-34FC-9A06-060ECE64E66E")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DPHCollection : List<DPH>
    {
        public DPHCollection()
        {
        }

        public DPHCollection(DPH[] array) : base(array)
        {
        }

        public new void Add(DPH dph)
        {
            base.Add(dph);
        }

        public new void Clear()
        {
            base.Clear();
        }

        public DPH Create()
        {
            return new DPH();
        }

        internal static DPHCollection GetCollection(List<clsComm.Packet> packets, int decimalsShowPrice)
        {
            DPHCollection collection = new DPHCollection();
            const int DPH_LENGTH = 68;
            int DPHNo = 1;
            // The counter is not reset per packet, so two packets of two records each yield levels
            // 1, 2, 3 and 4. If the data length is not a multiple of 68, GetRange throws on the
            // last partial record. GetDPH reads only the first 28 bytes of each record.
            foreach (clsComm.Packet packet in packets)
            {
                for (int i = 0; i < packet.Data.Count; i += DPH_LENGTH)
                    collection.Add(DPH.GetDPH(packet.Data.GetRange(i, DPH_LENGTH), DPHNo++, decimalsShowPrice));
            }
            return collection;
        }

        /// <summary>
        /// Určuje, či existuje daná hladina DPH.
        /// </summary>
        /// <param name="dph">Hladina DPH.</param>
        /// <returns></returns>
        public bool ExistDPH(decimal dph)
        {
            return GetDPH(dph) != null;
        }

        /// <summary>
        /// Vráti DPH na základe zistenej hodnote DPH.
        /// </summary>
        /// <param name="dph">Hladina DPH.</param>
        /// <returns></returns>
        public DPH GetDPH(decimal dph)
        {
            // A linear scan that returns the first level whose rate equals the argument, or null.
            // Decimal equality ignores scale, so 20 matches 20.00.
            foreach (DPH result in this)
            {
                if (result.DphVal == dph) return result;
            }
            return null;
        }

        /// <summary>
        /// Vráti DPH na základe zistenej hodnote DPH.
        /// </summary>
        /// <param name="dphIndex">Číslo hladiny DPH.</param>
        /// <returns></returns>
        public DPH GetDPHByIndex(int dphIndex)
        {
            foreach (DPH result in this)
            {
                if (result.DphIndex == dphIndex) return result;
            }
            return null;
        }
    }
}
