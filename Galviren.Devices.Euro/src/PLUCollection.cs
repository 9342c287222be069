/*
 * Holds items and decodes a batch of received packets into items with consecutive numbers,
 * starting at startPlu. Each packet has a two-byte prefix followed by fixed-length item records,
 * which PLU.GetPLU parses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("CC69E3BA-355E-3DE1-9E0E-EEE5904F1E2C")]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.PLUCollection")]
    public class PLUCollection : List<PLU>
	{
        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public PLUCollection()
		{
		}

        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
        public PLUCollection(PLU[] array) : base(array)
        {
        }


		#region IList skeleton

        /// <summary>
        /// Prida položku do kolekcie.
        /// </summary>
		public void Add(PLU plu) 
		{
			base.Add(plu);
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
        /// Vytvorí novú položku.
        /// </summary>
		public PLU Create(CashType cashType) 
		{
			return new PLU(cashType);
		}

		#endregion


		#region internals

		internal static PLUCollection GetCollection(List<clsComm.Packet> packets, CashType cashType, int startPlu, int priceDispDecimals, clsComm euroComm)
		{
			PLUCollection col = new PLUCollection();
			// One record is the bar code, the name, the flag bytes and a 4-byte price, plus 4
			// quantity bytes when the register keeps stock. For example, 7 + 18 + 5 + 4 = 34
			// bytes, or 38 with stock.
			int packetLenth = euroComm.CashOptions.LengthBarCode + 
				euroComm.CashOptions.LengthName +
				euroComm.CashOptions.CreatePLUFlag().Data.Count +
				4  + (euroComm.CashOptions.HasQuantityStock ? 4 : 0);
			foreach(clsComm.Packet packet in packets)
			{
				// Removes the prefix from the packet's own list, so the packets are changed.
				packet.Data.RemoveRange(0, 2);
				int i = 0;
				while(i < packet.Data.Count)
				{
					// Each record gets a GetRange copy, because the decoder removes bytes from its
					// input. Numbers continue across packets. If the remaining data is shorter
					// than a record, GetRange throws.
					col.Add(PLU.GetPLU(cashType, packet.Data.GetRange(i, packetLenth), startPlu++, priceDispDecimals, euroComm));
					i += packetLenth;
				}
			}
			return col;
		}
		#endregion
	}
}
