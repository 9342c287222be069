using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;


namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Trieda reprezentujúca flagy pre pokladnice Eseko 200+.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.PLUFlag200")]
    class PLUFlag200_500_2000 : FlagBase, PLUFlag, ICloneable
	{
        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public PLUFlag200_500_2000()
		{
			// Default bytes for this model family; byte 1 = 152 and byte 2 = 24 preset unit, tax
			// and sale-kind bits.
			Data = new List<int>(new int[]{ 0, 152, 24, 0, 0 });
		}

        /// <summary>
        /// Vráti alebo nastaví zoznam bytov, ktoré reprezentujú túto flag triedu.
        /// </summary>
		public new List<int> Data 
		{
			get { return base.Data; }
			set { base.Data = value;}
		}


		/// <summary>
		/// true v prípade, ak položke prislúcha aj popis, inak false.
		/// </summary>
		public bool DescriptivePLU 
		{
			get { return GetBit(1, 0); }
			set { SetBit(1, 0, value); }
		}

		/// <summary>
		/// true v prípade, že položka môže byť na doklade len raz.
		/// </summary>
		public bool SaleOneItemOnly 
		{
			get { return GetBit(1, 1); }
			set { SetBit(1, 1, value); }
		}

		/// <summary>
		/// true v prípade, ak je potreba zaznamenávať počet predaných kusov do zostáv, inak false.
		/// </summary>
		public bool PrintQuantityByReport
		{
			// Report-quantity bit is in byte 1 here, so it does not clash with DPT in byte 0.
			get { return GetBit(1, 2); }
			set { SetBit(1, 2, value); }
		}

		/// <summary>
		/// true ak sa jedná o predaj a nie o vydaj tovaru.
		/// </summary>
		public bool SaleUnderStock
		{
			get { return GetBit(1, 3); }
			set { SetBit(1, 3, value); }
		}

		/// <summary>
		/// Vždy vráti true. Nastavenie hodnoty nemá vplyv.
		/// </summary>
		public bool FragmentaryQuantity
		{
			// Not stored; reads are always true and writes are ignored.
			get { return true; }
			set {  }
		}


		/// <summary>
		/// Vráti alebo nastaví index predajnej jednotky. Index musí byť v rozmedzí 0 - 7.
		/// </summary>
		public int UnitItem 
		{
			get { return GetInt(1, 4, 3); }
			set 
			{
				if (value < 0 || value > 7)
					throw new MessageException("Index predajnej jednotky mimo rozsah.");
				SetInt(1, 4, 3, value); 
			}
		}

		/// <summary>
		/// Vráti alebo nastaví index tovarovejj skupiny. Index musí byť v rozmedzí 0 - 29.
		/// </summary>
		public int DPT
		{
			get { return GetInt(0, 0, 8); }
			set 
			{
				// Allowed range is 0-29; the full byte would hold more, so this check is the only
				// limit.
				if (value < 0 || value > 29)
					throw new MessageException("Index tovarovej skupiny mimo rozsah.");
				SetInt(0, 0, 8, value); 
			}
		}

		/// <summary>
		/// Vráti alebo nastaví index daňovej hladiny. Index musí byť v rozsahu 0 - 7.
		/// </summary>
		public int DPH
		{
			// Same split layout as the other models: low bit in byte 1 bit 7, rest in byte 2 bits
			// 0-2.
			get { return GetInt(1, 7, 1) + GetInt(2, 0, 3) * 2; }
			set 
			{
				if (value < 0 || value > 7)
					throw new MessageException("Index daňovej hladiny mimo rozsah.");
				SetInt(1, 7, 1, value % 2); 
				SetInt(2, 0, 3, value / 2);
			}
		}

		/// <summary>
		/// Vráti alebo nastaví väzbové PLU. Index musí byť väčší ako 0.
		/// </summary>
		public int JoinPLU 
		{
			// Little-endian two-byte PLU number in bytes 3 and 4; values of 65536 and over do not
			// fit the two bytes.
			get { return GetInt(3, 0, 8) + GetInt(4, 0, 8) * 256; }
			set 
			{
				if (value < 0)
					throw new MessageException("Index väzbového PLU mimo rozsah.");
				SetInt(3, 0, 8, value % 256);
				SetInt(4, 0, 8, value / 256);
			}
		}

		/// <summary>
		/// true v prípade, že položkou je vratný obal, inak false.
		/// </summary>
		public bool ReturnableContainer 
		{
			get { return  GetBit(2, 5); }
			set { SetBit(2, 5, value); }
		}

		/// <summary>
		/// Vráti alebo nastaví index spôsobu predaja. 
		/// 0=Zakázané celý predaj a zrušenie,
		/// 1=Dovolený celý predaj,
		/// 2=Dovolený časový predaj,
		/// 3=Zakázané celý predaj len zrušenie.
		/// </summary>
		public int SaleKind 
		{
			get { return GetInt(2, 3, 2); }
			set 
			{
				if (value < 0 || value > 3)
					throw new MessageException("Index možnosti predaja mimo rozsah.");
				SetInt(2, 3, 2, value); 
			}
		}

        /// <summary>
        /// platna len pre E1000
        /// </summary>
        public int PriceLimit
        {
            get { return 0; }
            set { }
        }	

		#region ICloneable Members

		/// <summary>
		/// Vytvorí kópiu tejto inštancie.
		/// </summary>
		public object Clone()
		{
            PLUFlag200_500_2000 ret = MemberwiseClone() as PLUFlag200_500_2000;
			// Copies the byte list so the clone and the original do not share flag bytes.
			ret.Data = GlobalGalviren.CloneList<int>(ret.Data);
			return ret;
		}

		#endregion

        /// <summary>
        /// nacitanie specialneho flagu
        /// </summary>
        public int SpecReg { get; set; }
    }
}
