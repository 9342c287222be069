using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Trieda reprezentujúca flagy pre pokladnice Eseko Mini.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.PLUFlag50Mini")]
	class PLUFlag50Mini : FlagBase, PLUFlag, ICloneable
    {
        /// <summary>
        /// On this model the tax index is held only in this field and never written to Data, so it
        /// is not sent to the register and reads back as 0.
        /// </summary>
        private int dphIndex;

        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
		public PLUFlag50Mini()
		{
			// The 200+ flags' default bytes without bit 7 of byte 1 (their tax bit), which here
			// carries the unit index's top bit.
			Data = new List<int>(new int[]{ 0, 24, 24, 0, 0 });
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
			get { return true; }
			set {  }
		}


		/// <summary>
		/// Vráti alebo nastaví index predajnej jednotky. Index musí byť v rozmedzí 1 - 8.
		/// </summary>
		public int UnitItem 
		{
			// Bits 4-7 of byte 1; bit 7 is free here (the tax index is not kept in Data), so 8 fits.
			get { return GetInt(1, 4, 4); }
			set 
			{
                if (value < 1 || value > 8)
					throw new MessageException("Index predajnej jednotky mimo rozsah.");
				SetInt(1, 4, 4, value); 
			}
		}

		/// <summary>
        /// Vráti alebo nastaví index tovarovejj skupiny.
		/// </summary>
		public int DPT
		{
			get { return GetInt(0, 0, 8); }
			set 
			{
                // The caller's index is zero-based while the register's is one-based, so 0 is
                // stored as 1. Example: 19 is stored as 20.
                value++;
                if (value < 0 || value > 20)
					throw new MessageException("Index tovarovej skupiny mimo rozsah.");
				// After the increment only an input of -1 gives 0 here; it is stored as 1.
				if (value == 0)
					value = 1;
				SetInt(0, 0, 8, value); 
			}
		}

		/// <summary>
		/// Vráti alebo nastaví index daňovej hladiny.
		/// </summary>
		public int DPH
		{
            // Reads the field, not Data, so a flag decoded from register bytes reports 0.
            get { return this.dphIndex; }
            set { this.dphIndex = value; }
		}

		/// <summary>
		/// Vráti alebo nastaví väzbové PLU. Index musí byť väčší ako 0.
		/// </summary>
		public int JoinPLU 
		{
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
            // Copies the byte list; dphIndex is a value field and is copied by MemberwiseClone.
            PLUFlag50Mini ret = MemberwiseClone() as PLUFlag50Mini;
			ret.Data = GlobalGalviren.CloneList<int>(ret.Data);
			return ret;
		}

		#endregion

        /// <summary>
        /// nacitanie specialneho flagu
        /// </summary>
        public int SpecReg { get; set; }
    }



/// <summary>
	/// Trieda reprezentujúca flagy pre pokladnice Eseko Cash-50.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgIdAttribute("Kelp.Galviren.EuroCashRegister.PLUFlag50Cash")]
    class PLUFlag50Cash : FlagBase, PLUFlag, ICloneable
    {
        /// <summary>
        /// Tax index kept outside Data, so it never reaches the register bytes.
        /// </summary>
        private int dphIndex;

        /// <summary>
        /// Inicializuje novú inštanciu.
        /// </summary>
        public PLUFlag50Cash()
        {
            // Same default bytes as the Mini flags.
            Data = new List<int>(new int[] { 0, 24, 24, 0, 0 });
        }

        /// <summary>
        /// Vráti alebo nastaví zoznam bytov, ktoré reprezentujú túto flag triedu.
        /// </summary>
        public new List<int> Data
        {
            get { return base.Data; }
            set { base.Data = value; }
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
            get { return true; }
            set { }
        }


        /// <summary>
        /// Vráti alebo nastaví index predajnej jednotky. Index musí byť v rozmedzí 1 - 8.
        /// </summary>
        public int UnitItem
        {
            // Bits 4-7 of byte 1, as on the Mini flags, so 8 fits.
            get { return GetInt(1, 4, 4); }
            set
            {
                if (value < 1 || value > 8)
                    throw new MessageException("Index predajnej jednotky mimo rozsah.");
                SetInt(1, 4, 4, value);
            }
        }

        /// <summary>
        /// Vráti alebo nastaví index tovarovejj skupiny.
        /// </summary>
        public int DPT
        {
            get { return GetInt(0, 0, 8); }
            set
            {
                // Zero-based input becomes one-based; only inputs -1, 0 and 1 pass, stored as 1, 1
                // and 2.
                value++;
                if (value < 0 || value > 2)
                    throw new MessageException("Index tovarovej skupiny mimo rozsah. Pokladňa má len dve tovarové skupiny.");
                if (value == 0)
                    value = 1;
                SetInt(0, 0, 8, value);
            }
        }

        /// <summary>
        /// Vráti alebo nastaví index daňovej hladiny.
        /// </summary>
        public int DPH
        {
            get { return this.dphIndex; }
            set { this.dphIndex = value; }
        }

        /// <summary>
        /// Vráti alebo nastaví väzbové PLU. Index musí byť väčší ako 0.
        /// </summary>
        public int JoinPLU
        {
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

        /// <summary>
        /// Vytvorí kópiu tejto inštancie.
        /// </summary>
        public object Clone()
        {
            PLUFlag50Cash ret = MemberwiseClone() as PLUFlag50Cash;
            // Deep-copies the byte list so clones do not share flag state.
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
