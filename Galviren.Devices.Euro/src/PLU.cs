/*
 * Holds a sellable item and converts it to and from the register's record bytes, which are kept as
 * a list of ints. The instance GetPLU writes, in this order: two bytes of item number, a BCD bar
 * code, the name, the flag bytes, the scaled price and, when the register keeps stock, the
 * quantity. The static GetPLU reads the same layout without the item number. FlagBase stores the
 * flag bytes and has the bit and field helpers that the model-specific flag classes use for their
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Reprezentuje položku, ktorú je možné predávať pri pokladni.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3FD1F429-9C43-37C0-8F36-D6EDE71613F6")]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.PLU")]
	public class PLU : object
	{
		private int plu;
		private string name;
		private decimal price;
		private decimal quantity;
        /// <summary>
        /// Starts as an empty string so that BarCode and the length check in GetPLU work before any
        /// bar code is set.
        /// </summary>
        private string barCode = "";
		/// <summary>
		/// Created for the register type by InitializeFlags; SetFlags and the decoder replace it
		/// with a new object.
		/// </summary>
		private PLUFlag flag;
		private decimal totalSum;
		private decimal totalQuantity;
        /// <summary>
        /// GetPLU does not write this value. The tax index sent to the register is the one in
        /// flag.DPH.
        /// </summary>
        private decimal dph;

        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public PLU(CashType cashType)
		{
			InitializeFlags(cashType);
		}

		private void InitializeFlags(CashType cashType)
		{
			flag = CashOptions.CreatePLUFlag(cashType);
		}

        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public PLU(int plu, string name, decimal price, decimal quantity, CashType cashType)
		{
			this.plu = plu;
			this.name = name;
			this.price = price;
			this.quantity = quantity;
			InitializeFlags(cashType);
		}

        /// <summary>
        /// Vráti alebo nastaví index položky v pokladnici.
        /// </summary>
		public int PluNumber 
		{
			get { return plu; }
			set { plu = value; }
		}

        /// <summary>
        /// Vráti alebo nastaví názov položky.
        /// </summary>
		public string Name 
		{
			get { return name; }
			set { name = value; }
		}

        /// <summary>
        /// Vráti alebo nastaví jednotkovú cenu položky.
        /// </summary>
		public decimal Price 
		{
			get { return price; }
			set { price = value; }
		}

        /// <summary>
        /// Vráti alebo nastaví jednotkové množstvo položky.
        /// </summary>
		public decimal Quantity 
		{
			get { return quantity; }
			set { quantity = value; }
		}

        /// <summary>
        /// Vráti alebo nastaví čiarový kód položky.
        /// </summary>
        public string BarCode
        {
            get { return barCode.Trim(); }
            set { barCode = value.Trim(); }
        }

		/// <summary>
		/// Vráti alebo nastaví Flag pre definovanie atribútov položky pre pokladňu. 
		/// Položka musí vyhovovať definícií pokladne. Pre zjednodušenie potreby diferencovania jednotlivých pokladní
		/// existuje špecifická trieda PLUFlag pre konkrétny pokladničný systém.
		/// </summary>
		public PLUFlag Flag 
		{
			get { return flag; }
			set { flag = value; }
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

        /// <summary>
        /// Vráti alebo nastaví DPH položky v percentách ako v spin-e.
        /// </summary>
        public decimal DPH
        {
            get { return dph; }
            set { dph = value; }
        }

        /// <summary>
        /// Nastaví jednotlivé flagy pre platobnú jednotku, ktorá by mala nahrádzať starú metódu SetFlags.
        /// nastavuju len tie veci, ktore je mozne pouzivat aj na jedinej hmotnostnej
        /// pokladnici (IMP) SM, DM, VM, US,FQ, JN
        /// </summary>
        public void SetFlags(bool descriptivePLU, bool saleOneItemOnly, bool printQuantityByReport, 
            bool saleUnderStock, bool fragmentaryQuantity, int unitItem, int dpt, int dph, 
            int saleKind, int joinPLU, int priceLimit, clsComm euroComm)
        {
            // Starts from a new flag for euroComm.CashType, not the type given to the constructor,
            // so bits from earlier calls are cleared. A setter that throws on an out-of-range
            // value leaves the fields set before it in place.
            InitializeFlags(euroComm.CashType);
            flag.DescriptivePLU = descriptivePLU;
            flag.SaleOneItemOnly = saleOneItemOnly;
            flag.PrintQuantityByReport = printQuantityByReport;
            flag.SaleUnderStock = saleUnderStock;
            flag.FragmentaryQuantity = fragmentaryQuantity;
            flag.UnitItem = unitItem;
            flag.DPT = dpt;
            flag.DPH = dph;
            flag.SaleKind = saleKind;
            flag.JoinPLU = joinPLU;
            flag.PriceLimit = priceLimit;
        }

		#region internals

		internal List<int> GetPLU(CashType cashType, int priceDispDecimals, clsComm euroComm)
		{
            try
            {
                List<int> data = new List<int>();
                // The item number goes first as two single bytes, taken by GetByte with indexes 0
                // and 1.
                data.Add(clsComm.GetByte(plu, 0));
                data.Add(clsComm.GetByte(plu, 1));
                // BCD packs two digits into each byte, so the limit is twice LengthBarCode
                // characters. For example, 7 bytes allow 14 digits.
                if (barCode.Length > (euroComm.CashOptions.LengthBarCode * 2))
                {
                    throw new MessageException("Položka '" + name + "', PLU " + this.PluNumber.ToString() + " má príliš " +
                        "dlhý čiarový kód '" + barCode + "'. ");
                }
                try
                {
                    // Wraps conversion errors with the item's name and number. The outer catch
                    // wraps them again, so the messages add up.
                    data.AddRange(clsComm.ConvertStringToBCD(barCode, euroComm.CashOptions.LengthBarCode));
                }
                catch (Exception exception)
                {
                    throw new MessageException(exception.Message + 
                        "Chyba pri konverzii čiarového kódu položky '" + name + "', PLU " + this.PluNumber.ToString() + ".", exception);
                }
                // The flag bytes follow the name unchanged, so their count must match what the
                // register type expects.
                data.AddRange(clsPacket.GetCashText(name, euroComm.CashOptions.LengthName));
                data.AddRange(flag.Data);
                // The price becomes an integer in units of the last shown decimal. For example,
                // 12.345 with 2 decimals scales to 1234.5, passes the range check, and the cast
                // below cuts it to 1234.
                clsComm.CheckPozitiveIntRange(price * (decimal)Math.Pow(10d, priceDispDecimals), string.Format("Cena položky '{0}', PLU '{1}'", name, PluNumber));
                int dPrice = (int)(price * (decimal)Math.Pow(10d, priceDispDecimals));
                data.AddRange(clsComm.GetWord(dPrice));
                // Quantity is sent in thousandths, so 2.5 becomes 2500. It is range-checked even
                // when the register does not keep stock and the value is not sent.
                clsComm.CheckIntRange(quantity * 1000, string.Format("Množstvo položky '{0}', PLU '{1}'", name, PluNumber));
                if (euroComm.CashOptions.HasQuantityStock)
                {
                    data.AddRange(clsComm.GetWord((int)(quantity * 1000)));
                }
                return data;
            }
            catch (Exception exception)
            {
                // Any failure while building the record is rethrown with the item's name and
                // number added to the message.
                throw new MessageException(exception.Message + string.Format(" Problém nastal pri príprave položky '{0}' (číslo PLU {1}).", name, PluNumber), exception);
            }
		}

		/// <summary>
		/// Reads a record that starts at the bar code. The item number comes from pluNo. Each field
		/// is taken from index 0 and then removed, so the list passed in is consumed. PLUCollection
		/// passes a copy made by GetRange.
		/// </summary>
		internal static PLU GetPLU(CashType cashType, List<int> data, int pluNo, int priceDispDecimals, clsComm euroComm)
		{
			PLU ret = new PLU(cashType);
			ret.plu = pluNo;
			// The flag object made by the constructor is replaced with the one from CashOptions.
			// Its default Data length sets how many flag bytes are read below.
			ret.flag = euroComm.CashOptions.CreatePLUFlag();
            try
            {
                ret.barCode = clsComm.ConvertBCDToString(data, 0, euroComm.CashOptions.LengthBarCode);
            }
            catch (Exception exception)
            {
                throw new MessageException(exception.Message + "Chyba pri konverzii čiarového kódu pri príjme položky '" + ret.Name + "', PLU " + ret.PluNumber.ToString() + ".", exception);
            }
			data.RemoveRange(0, euroComm.CashOptions.LengthBarCode);
			ret.Name = clsPacket.GetCashString(data, 0, euroComm.CashOptions.LengthName);
			data.RemoveRange(0, euroComm.CashOptions.LengthName);			
			// Each flag class in this code starts with five Data bytes, so for those classes five
			// bytes are taken here.
			ret.flag.Data = data.GetRange(0, ret.flag.Data.Count);
			data.RemoveRange(0, ret.flag.Data.Count);
			// The price is 4 bytes divided by 10^priceDispDecimals. For example, 1234 with 2
			// decimals gives 12.34. The quantity at offset 4 is in thousandths, so 2500 gives 2.5.
			ret.price = (decimal)clsComm.GetDouble(data, 0, 4) / (decimal)Math.Pow(10, priceDispDecimals);
			if (euroComm.CashOptions.HasQuantityStock)
			{
				ret.quantity = (decimal)clsComm.GetDouble(data, 4, 4) / 1000;
			}
			return ret;
		}
		#endregion

		#region object members
		public override string ToString()
		{
			return base.ToString() + " {PluNo:" + plu.ToString() + ",Name:" + name + "}";
		}

		#endregion
		#region ICloneable Members
		/// <summary>
		/// MemberwiseClone copies the fields shallowly, so the flag is cloned separately to keep
		/// the copy from sharing it with the original. The flag classes shown also copy their Data
		/// list when cloned.
		/// </summary>
		internal object Clone()
		{
            PLU ret = MemberwiseClone() as PLU;
			if (ret.flag != null)
			{
				ret.flag = flag.Clone() as PLUFlag;
			}
			return ret;
		}
		#endregion
	}

	#region flags

	/// <summary>
	/// Predek pre triedy reprezentujúce flagy pre jednotlivé modely pokladní.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("6645578f-e850-44ef-8021-21fa78b17fe2")]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.FlagBase")]
	public class FlagBase : object
	{ 
		
		/// <summary>
		/// One int per flag byte. The bit helpers below treat each entry as an 8-bit value.
		/// </summary>
		private List<int> data;

		/// <summary>
		/// Byty pre konkrétnu flag trieda.
		/// </summary>
		[Browsable(false)]
		public List<int> Data 
		{
			get { return data; }
			set { data = value; }
		}

		/// <summary>
		/// Tests one bit of one byte. For example, byte 0x1F with bit 2 gives 0x1F &amp; 4 = 4,
		/// which is true.
		/// </summary>
		internal bool GetBit(int index, int bit)
		{
			int val = data[index];
			return (((int)val) & ((int)Math.Pow(2d, (double)bit))) > 0;
		}

		/// <summary>
		/// Clearing uses data &amp; (255 - 2^bit), because subtraction binds tighter than &amp;.
		/// This also drops any bits above bit 7.
		/// </summary>
		internal void SetBit(int index, int bit, bool val)
		{
			if (val)
			{
				data[index] = data[index] | (int)Math.Pow(2d, bit);
			}
			else
			{
				data[index] = data[index] &	(int)255 - (int)Math.Pow(2d, bit);
			}
		}

		/// <summary>
		/// The modulo removes the bits above the field, and the shift removes the bits below it.
		/// For example, byte 152 with startBit 4 and length 3 gives 152 % 128 = 24, and 24 &gt;&gt;
		/// 4 = 1.
		/// </summary>
		internal int GetInt(int index, int startBit, int length)
		{
			return (data[index] % (int)Math.Pow(2d, startBit + length)) >> startBit;
		}

		/// <summary>
		/// Clears the field's bits and adds the shifted value. val must fit in length bits, which
		/// the flag setters check beforehand. For example, byte 152 with startBit 4, length 3 and
		/// val 5 gives 152 &amp; 143 = 136, then 136 + 80 = 216.
		/// </summary>
		internal void SetInt(int index, int startBit, int length, int val)
		{
			val <<= startBit;
			for(int i = startBit; i < startBit + length; i++)
			{
				data[index] = data[index] &	(int)255 - (int)Math.Pow(2d, i);
			}
			data[index] = data[index] + val;
		}

		/// <summary>
		/// Only two-byte values are read, and they are combined by clsComm.GetInt. Any other
		/// countBytes returns -1.
		/// </summary>
		internal int GetInt(int indexFrom, int countBytes)
		{
			if (countBytes == 2)
				return clsComm.GetInt(data[indexFrom], data[indexFrom + 1]);
			return -1;
		}

		/// <summary>
		/// Reads one character per byte, starting from the first byte, so countBytes should be at
		/// least 1. NUL characters become spaces and the result is trimmed.
		/// </summary>
		internal string GetString(int indexFrom, int countBytes)
		{
			string ret = ((char)data[indexFrom]).ToString();
			for(int i = 1; i < countBytes; i++)
			{
				ret += ((char)data[indexFrom + i]).ToString();
			}
			if (string.IsNullOrEmpty(ret))
				ret = "";
			ret = ret.Replace('\0', ' ');
			return ret.Trim();
		}
	}
	#endregion
}
