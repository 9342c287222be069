/*
 * Decodes one sold-item record into an item together with its sold amount and sold quantity. The
 * record may start with a two-byte item number. Then come the bar code, the name, the flag bytes,
 * a 4-byte price, an 8-byte total, a 4-byte sold quantity and, when the register keeps stock, a
 * 4-byte stock quantity. Fields before the price are removed from the list as they are read, and
 * the fields after them are read at fixed offsets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Represents item at money box, which has been sold.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("BA436068-FB5C-39D9-AF4D-597EF2BA490B")]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.SaledPLU")]
	public class SaledPLU
	{
		private PLU plu;
		private decimal totalSum;
		private decimal totalQuantity;


        /// <summary>
        /// Vráti alebo nastaví objekt reprezentujúci položku v pokladnici.
        /// </summary>
		public PLU PLU 
		{
			get { return plu; }
			set { plu = value; }
		}

        /// <summary>
        /// Vráti predanú celkovú cenu položky.
        /// </summary>
		public decimal TotalSum
		{
			get { return totalSum; }
			set { totalSum = value; }
		}

        /// <summary>
        /// Vráti predané celkové množstvo položky.
        /// </summary>
		public decimal TotalQuantity
		{
			get { return totalQuantity; }
			set { totalQuantity = value; }
		}


		#region internals

		internal static SaledPLU GetSaledPLU(CashType cashType, List<int> data, int decimalsDispPrice, int decimalsShowPrice,
			bool isPluNumber, clsComm euroComm)
		{
            try
            {
                SaledPLU ret = new SaledPLU();
                ret.plu = new PLU(cashType);
                if (isPluNumber)
                {
                    // The number received is one lower than PluNumber, so a stored 0 becomes item
                    // 1.
                    ret.PLU.PluNumber = (int)clsComm.GetDouble(data, 0, 2) + 1;
                    data.RemoveRange(0, 2);
                }
                // BarCode is set through the property, which trims the value. This is unlike PLU's
                // decoder, which sets the field directly.
                ret.plu.BarCode = clsComm.ConvertBCDToString(data, 0, euroComm.CashOptions.LengthBarCode);
                data.RemoveRange(0, euroComm.CashOptions.LengthBarCode);
                ret.PLU.Name = clsPacket.GetCashString(data, 0, euroComm.CashOptions.LengthName);
                data.RemoveRange(0, euroComm.CashOptions.LengthName);
                ret.PLU.Flag = euroComm.CashOptions.CreatePLUFlag();
                ret.PLU.Flag.Data = data.GetRange(0, ret.PLU.Flag.Data.Count);
                data.RemoveRange(0, ret.PLU.Flag.Data.Count);
                ret.PLU.Price = (decimal)clsComm.GetDouble(data, 0, 4) / (decimal)Math.Pow(10, decimalsDispPrice);
                // The total has 8 bytes at offset 4 and uses decimalsShowPrice, not the price's
                // decimals. For example, 15000 with 2 decimals gives 150.00.
                ret.TotalSum = (decimal)clsComm.GetDouble8(data, 4) / (decimal)Math.Pow(10, decimalsShowPrice);
                // Sold quantity is in thousandths: 2500 gives 2.5.
                ret.totalQuantity = (decimal)clsComm.GetDouble(data, 12, 4) / 1000;
                if (euroComm.CashOptions.HasQuantityStock)
                {
                    // The stock quantity is at offset 16, right after the sold quantity, also in
                    // thousandths.
                    ret.PLU.Quantity = (decimal)clsComm.GetDouble(data, 16, 4) / 1000;
                }
                return ret;
            }
            catch (Exception exception)
            {
                // Any decoding failure, including a short record, is rethrown with a note that a
                // sold item was being converted.
                throw new MessageException(exception.Message + string.Format(" Problém nastal pri konverzii predanej položky z pokladne."), exception);
            }
		}
		#endregion
	}
}
