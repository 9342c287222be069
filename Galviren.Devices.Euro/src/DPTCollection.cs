/*
 * Holds department records for the register and turns them into one flat list of byte values to
 * send. Before encoding, the list is checked against the register's department count and filled
 * in, so GetDPTCollection changes the collection itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8260E848-034B-3565-BBCC-76C9E7E665D6")]
    [ProgId("Kelp.Galviren.EuroCashRegister.DPTCollection")]
    public class DPTCollection : List<DPT>
	{
		#region IList skeleton

        /// <summary>
        /// Pridá položku do kolekcie.
        /// </summary>
		public void Add(DPT dpt) 
		{
			base.Add(dpt);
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
		public DPT Create(clsComm euroComm)
		{
			return new DPT(euroComm);
		}
		#endregion

		#region internals

		/// <summary>
		/// Calls ControlOdrerCollection first, so the result always has one record for each number
		/// from 1 to CashOptions.CountDPT, in ascending order. It then appends each record's bytes
		/// from DPT.GetDPT.
		/// </summary>
		internal List<int> GetDPTCollection(int decimalsPrice, clsComm euroComm)
		{
			List<int> ret = new List<int>();
			ControlOdrerCollection(euroComm.CashOptions.CountDPT, euroComm);
			foreach(Galviren.Devices.Euro.DPT dpt in this)
			{
				ret.AddRange(dpt.GetDPT(decimalsPrice, euroComm));
			}
			return ret;
		}

		/// <summary>
		/// Throws if there are more records than count, or if any record's number is above count.
		/// Every missing number from 1 to count then gets a new default DPT, and the list is
		/// sorted. Example: count 3 with records {2} adds 1 and 3, giving 1, 2, 3.
		/// </summary>
		private void ControlOdrerCollection(int count, clsComm euroComm)
		{
			if (Count > count)
			{
				throw new MessageException("Príliš veľa tovarovavých skupín. Maximály počet tovarových skupín: '" + count.ToString() + "'.");
			}
			foreach(Galviren.Devices.Euro.DPT dpt in this)
			{
				if (dpt.DPTNumber > count)
				{
					throw new MessageException("Nepovolené poradové číslo '" + dpt.DPTNumber.ToString() + "' tovarovej skupiny '" + dpt.Name + "'.");
				}
			}
			for(int i = 1; i <= count; i++)
			{
				bool found = false;
				foreach(DPT dpt in this)
				{
					if (dpt.DPTNumber == i)
					{
						found = true;
						break;
					}
				}
				if (found == false)
				{
                    this.Add(new Galviren.Devices.Euro.DPT(i, euroComm));
				}
			}
            this.Sort(this.Compare);
		}

        /// <summary>
        /// Orders records by ascending DPTNumber for List.Sort.
        /// </summary>
        int Compare(DPT dpt1, DPT dpt2)
        {
            if (dpt1.DPTNumber > dpt2.DPTNumber) return 1;
            else if (dpt1.DPTNumber != dpt2.DPTNumber) return -1;
            return 0;
        }

		#endregion
	}
}
