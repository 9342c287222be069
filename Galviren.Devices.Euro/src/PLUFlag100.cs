using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Trieda reprezentujúca flagy pre pokladnice Eseko 100.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.PLUFlag100")]
	class PLUFlag100 : FlagBase, PLUFlag, ICloneable
	{
        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public PLUFlag100()
		{
			// Default flag bytes for this model; five bytes, so records sized from this flag use
			// five flag bytes.
			Data = new List<int>(new int[] { 0x38, 0x00, 0x01, 0x1F, 0x00 });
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
			// The report-quantity bit is in byte 1, next to the other item bits.
			get { return GetBit(1, 2); }
			set { SetBit(1, 2, value); }
		}

		/// <summary>
		/// Platná iba pre pokladnice E200+. Na nie nie je platná. Vráti FALSE.
		/// </summary>
		public bool SaleUnderStock
		{
			// Not stored on this model; writes are ignored and reads are always false.
			get { return false; }
			set { }
		}

		/// <summary>
		/// Platná iba pre pokladnice E200+. Na nie nie je platná. Vráti FALSE.
		/// </summary>
		public bool FragmentaryQuantity
		{
			get { return false; }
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
		/// Vráti alebo nastaví index tovarovejj skupiny. Index musí byť v rozmedzí 0 - 8.
		/// </summary>
		public int DPT
		{
			// DPT uses the whole of byte 0.
			get { return GetInt(0, 0, 8); }
			set 
			{
				if (value < 0 || value > 8)
					throw new MessageException("Index tovarovej skupiny mimo rozsah.");
				SetInt(0, 0, 8, value); 
			}
		}

        /// <summary>
        /// Vráti alebo nastaví index daňovej hladiny. Index musí byť v rozsahu 0 - 7.
        /// </summary>
        public int DPH
        {
            // Tax index is split: its lowest bit is bit 7 of byte 1, the upper two bits are bits
            // 0-2 of byte 2. Example: 5 stores 1 and 2.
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
            // Linked PLU is little-endian over bytes 3 and 4. Example: 300 stores 44 and 1.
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
            get { return GetBit(2, 5); }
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

		public object Clone()
		{
            PLUFlag100 ret = MemberwiseClone() as PLUFlag100;
			// MemberwiseClone shares the Data list, so it is replaced by a copy to keep the
			// clone's bits separate.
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
