/*
 * Holds sold items and decodes received packets into them. Each packet has a two-byte prefix
 * followed by fixed-length records, which SaledPLU.GetSaledPLU parses. When the records carry no
 * item number, numbers are given in receive order starting at firstPlu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("211EB4C1-E180-37C5-A686-0BD1AAD4401E")]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.SaledPLUCollection")]
    public class SaledPLUCollection : List<SaledPLU>
	{
        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public SaledPLUCollection()
		{
		}

		/// <summary>
		/// Inicializuje novú inštanciu.
		/// </summary>
		public SaledPLUCollection(SaledPLU[] array) : base(array)
		{
		}

		#region internals

		internal static SaledPLUCollection GetCollection(List<clsComm.Packet> packets,
			CashType cashType, int decimalsDispPrice, int decimalsShowPrice, clsComm euroComm)
		{
			// Used when each record starts with its own item number, so firstPlu is not used.
			return GetCollection(packets, cashType, decimalsDispPrice, decimalsShowPrice, true, 0, euroComm);
		}

		internal static SaledPLUCollection GetCollection(List<clsComm.Packet> packets,
			CashType cashType, int decimalsDispPrice, int decimalsShowPrice, bool isPluNumber, int firstPlu, clsComm euroComm)
		{
			SaledPLUCollection ret = new SaledPLUCollection();
			// For example, with a 7-byte bar code, an 18-byte name and 5 flag bytes: 2 + 7 + 18 +
			// 5 + 4 + 8 + 4 = 48 bytes, or 52 with stock.
			int packetLenth = (isPluNumber ? 2 : 0) + euroComm.CashOptions.LengthBarCode + 
				euroComm.CashOptions.LengthName +
				euroComm.CashOptions.CreatePLUFlag().Data.Count +
				4 +
				8 +
				4 + (euroComm.CashOptions.HasQuantityStock ? 4 : 0);
			// t counts records across all packets and is the index of the item just added.
			int t = 0;
			foreach(clsComm.Packet packet in packets)
			{ 
				// Removes each packet's two-byte prefix from the packet's own list.
				packet.Data.RemoveRange(0, 2);
				int i = 0;
				while(i < packet.Data.Count)
				{
					ret.Add(SaledPLU.GetSaledPLU(cashType, packet.Data.GetRange(i, packetLenth), 
						decimalsDispPrice, decimalsShowPrice, isPluNumber, euroComm));
					// Without a stored number, items are numbered firstPlu + t. For example,
					// firstPlu 1 gives 1, 2, 3 across all packets.
					if (!isPluNumber)
						ret[t].PLU.PluNumber = t + firstPlu;
					t++;
					i += packetLenth;
				}
			}
			return ret;
		}
		#endregion

		#region IList skeleton

        /// <summary>
        /// Pridá položku do kolekcie.
        /// </summary>
		public void Add(SaledPLU saledPlu) 
		{
			base.Add(saledPlu);
		}

        /// <summary>
        /// Vymaže kolekciu.
        /// </summary>
        public void Clear()
        {
            base.Clear();
        }



		#endregion

		#region IPLUCollection skeleton

        /// <summary>
        /// Vytvorý novú položku.
        /// </summary>
		public SaledPLU Create() 
		{
			return new SaledPLU();
		}

		#endregion

	}
}
