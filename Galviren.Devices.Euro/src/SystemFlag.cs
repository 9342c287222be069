/*
 * Wraps the register's system flag bytes and exposes single settings as range-checked properties
 * over FlagBase bit fields. The constructor picks a default byte image by register type: 40 bytes
 * for EuroF100T, EuroF200TE, EuroF200TX and EuroF2100TE, and 34 bytes for every other type.
 * Several members choose byte and bit offsets by the same type test, so the layout of Data and
 * EuroComm.CashType must agree. Setters throw a MessageException for out-of-range values before
 * touching Data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [Guid("17CC563E-5E61-396F-94C9-C1AF6C7FA4D1")]
    [ProgId("Kelp.Galviren.EuroCashRegister.SystemFlag")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SystemFlag : FlagBase
    {
        #region Constructor

        public SystemFlag(clsComm euroComm)
        {
            // EuroComm is set first because the type test below and every type-dependent member
            // read it; a null argument makes that test throw NullReferenceException.
            EuroComm = euroComm;
            // In each image, the last 12 bytes lie where DateByteIndex points (28 or 22), and the
            // SafeModeByteIndex pair (18–19 or 12–13) also falls inside it.
            if (EuroComm.CashType == CashType.EuroF100T
                || EuroComm.CashType == CashType.EuroF200TE
                || EuroComm.CashType == CashType.EuroF200TX
                || EuroComm.CashType == CashType.EuroF2100TE)
                Data = new List<int>(new[] { 0x12, 0x12, 0x2F, 0x09, 0x00, 0x00, 0x01, 0x00, 0x02, 0x00, 0x09, 0x00, 0x1A, 0x82, 0x00, 0x00, 0x02, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x31, 0x38, 0x31, 0x30, 0x34, 0x30, 0x33, 0x30, 0x30, 0x34, 0x30, 0x3A });
            else
                Data = new List<int>(new[] { 0x12, 0x12, 0xCF, 0x04, 0x02, 0x00, 0x01, 0x00, 0x02, 0x00, 0x2C, 0x00, 0x10, 0x00, 0xE8, 0x03, 0x0F, 0x00, 0xE8, 0x03, 0x0F, 0x00, 0x31, 0x37, 0x35, 0x33, 0x33, 0x36, 0x33, 0x30, 0x30, 0x34, 0x30, 0x39 });
        }
        public clsComm EuroComm
        {
            get { return euroComm; }
            set { euroComm = value; }
        }
        // ReSharper disable once InconsistentNaming
        private clsComm euroComm;
        /// <summary>
        /// Exposes FlagBase.Data as a public member; every property below reads and writes through
        /// it.
        /// </summary>
        public new List<int> Data
        {
            get { return base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Počet desatinných miest pre zobrazenie ceny a dane v registračných pokladniciach radu 500
        /// </summary>
        public int DecimalsDispPrice
        {
            get
            {
                // The EuroF500 and EuroF2000 types listed keep this value in the two-bit field at
                // bit 4 of byte 3. The four types of the 40-byte image keep it at bit 5, and any
                // other type throws.
                if (EuroComm.CashType == CashType.EuroF500FP
                    || EuroComm.CashType == CashType.EuroF500TEHandy
                    || EuroComm.CashType == CashType.EuroF500THandy
                    || EuroComm.CashType == CashType.EuroF500TXHandy
                    || EuroComm.CashType == CashType.EuroF2000T
                    || EuroComm.CashType == CashType.EuroF2000TE)
                {
                    return GetInt(3, 4, 2);
                }
                else
                    if (EuroComm.CashType == CashType.EuroF100T
                        || EuroComm.CashType == CashType.EuroF200TE
                        || EuroComm.CashType == CashType.EuroF200TX
                        || EuroComm.CashType == CashType.EuroF2100TE)
                    {
                        return GetInt(3, 5, 2);
                    }
                throw new MessageException("Pre daný typ pokladne nie sú implementované systémové príznaky.");
            }
            set
            {
                // The range is checked before the type, so an unsupported type with a valid value
                // still reaches the exception below.
                if (value < 0 || value > 3) throw new MessageException("Počet desatinných miest pre zobrazenie ceny a dane mimo rozsah.");
                if (EuroComm.CashType == CashType.EuroF500FP
                    || EuroComm.CashType == CashType.EuroF500TEHandy
                    || EuroComm.CashType == CashType.EuroF500THandy
                    || EuroComm.CashType == CashType.EuroF500TXHandy
                    || EuroComm.CashType == CashType.EuroF2000T
                    || EuroComm.CashType == CashType.EuroF2000TE)
                {
                    SetInt(3, 4, 2, value);
                }
                else
                    if (EuroComm.CashType == CashType.EuroF100T
                        || EuroComm.CashType == CashType.EuroF200TE
                        || EuroComm.CashType == CashType.EuroF200TX
                        || EuroComm.CashType == CashType.EuroF2100TE)
                    {
                        SetInt(3, 5, 2, value);
                    }
                    else
                        throw new MessageException("Pre daný typ pokladne nie sú implementované systémové príznaky.");
            }
        }

        /// <summary>
        /// Počet desatinných miest pre zobrazenie ceny v registračných pokladniciach radu 100 alebo 200
        /// </summary>
        public int DecimalsShowPrice
        {
            // The calls GetInt(0, 0, 3), (0, 3, 3) and (0, 6, 2) split byte 0 among this value,
            // DecimalsRoundPrice and RoundType. The three-bit fields could hold 7, but the setters
            // stop at 3.
            get { return GetInt(0, 0, 3); }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Počet desatinných miest pre zobrazenie ceny a dane mimo rozsah.");
                SetInt(0, 0, 3, value);
            }
        }

        /// <summary>
        /// Počet desatinných miest, na ktoré sa má zaokrúhľovať cena v registračných pokladniciach radu 100 alebo 200
        /// </summary>
        public int DecimalsRoundPrice
        {
            get { return GetInt(0, 3, 3); }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Počet desatinných miest, na ktoré sa má zaokrúhľovať cena mimo rozsah.");
                SetInt(0, 3, 3, value);
            }
        }

        /// <summary>
        /// Spôsob zaokrúhľovania v registračných pokladniciach radu 100 alebo 200
        /// </summary>
        public int RoundType
        {
            get { return GetInt(0, 6, 2); }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Spôsob zaokrúhľovania mimo rozsah.");
                SetInt(0, 6, 2, value);
            }
        }

        /// <summary>
        /// Počet desatinných miest, na ktoré sa má zaokrúhľovať daň v registračných pokladniciach radu 100 alebo 200
        /// </summary>
        public int DecimalsRoundTax
        {
            // Byte 1 is split the same way: this value, then DecimalsRoundTotalSum at bit 3, then
            // TaxCalculationType at bit 6.
            get { return GetInt(1, 0, 3); }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Počet desatinných miest, na ktoré sa má zaokrúhľovať daň mimo rozsah.");
                SetInt(1, 0, 3, value);
            }
        }

        /// <summary>
        /// Počet desatinných miest, na ktoré sa má zaokrúhľovať cena nákupu (TOTAL)
        /// </summary>
        public int DecimalsRoundTotalSum
        {
            get { return GetInt(1, 3, 3); }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Počet desatinných miest pre zaokrúhľovanie ceny nákupu mimo rozsah.");
                SetInt(1, 3, 3, value);
            }
        }

        /// <summary>
        /// Spôsob výpočtu dane
        /// </summary>
        public int TaxCalculationType
        {
            get { return GetInt(1, 6, 2); }
            set
            {
                // Only 0 and 1 are accepted, although the field spans two bits.
                if (value < 0 || value > 1) throw new MessageException("Spôsob výpočtu dane mimo rozsah.");
                SetInt(1, 6, 2, value);
            }
        }

        /// <summary>
        /// Počet desatinných miest pre zadávanie množstva
        /// </summary>
        public int DecimalsInputQuantity
        {
            // Byte 2 holds this value in bits 0–1 and CountFreeLineBeetweanTwoBills in the three
            // bits from bit 2.
            get { return GetInt(2, 0, 2); }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Počet desatinných miest pre zadávanie množstva mimo rozsah.");
                SetInt(2, 0, 2, value);
            }
        }

        /// <summary>
        /// Počet voľných riadkov medzi dvoma účtenkami
        /// </summary>
        public int CountFreeLineBeetweanTwoBills
        {
            get { return GetInt(2, 2, 3); }
            set
            {
                if (value < 0 || value > 6) throw new MessageException("Počet voľných riadkov medzi účtenkami mimo rozsah.");
                SetInt(2, 2, 3, value);
            }
        }

        /// <summary>
        /// Posledné číslo účtenky
        /// </summary>
        public int LastBillNo
        {
            // Reads bytes 4–5 as one number; the added and subtracted 1 cancel, so the stored
            // value is returned as is.
            get { return (int)clsComm.GetDouble(Data, 4, 2) + 1 - 1; }
            set
            {
                // Accepts 1–9998 and writes the two bytes that GetWord produces into Data[4] and
                // Data[5], the positions the getter reads.
                if (value < 1 || value > 9998) throw new MessageException("Číslo účtenky mimo rozsah.");
                Data[4] = clsComm.GetWord(value - 1 + 1)[0];
                Data[5] = clsComm.GetWord(value - 1 + 1)[1];
            }
        }

        /// <summary>
        /// Číslo pokladnice
        /// </summary>
        public int CashNo
        {
            // Uses all 8 bits of byte 6, but only 0–7 is accepted.
            get { return GetInt(6, 0, 8); }
            set
            {
                if (value < 0 || value > 7) throw new MessageException("Číslo pokladnice mimo rozsah.");
                SetInt(6, 0, 8, value);
            }
        }

        public int LastBillNoReset
        {
            get { return GetInt(7, 0, 1); }
            set
            {
                if (value < 0 || value > 1) throw new MessageException("Nulovanie poradového čísla účtenky mimo rozsah.");
                SetInt(7, 0, 1, value);
            }
        }

        /// <summary>
        /// Úsporný režim.
        /// 0 - Bez úsporného režimu
        /// 1 - Pomalý (teplý povoz)
        /// 2 - Rýchly (studený povoz)
        /// 3 - Teplý povoz
        /// 4 - Studený povoz
        /// </summary>
        public int SafeMode
        {
            // The mode is split over two bytes: bit 7 of the byte at SafeModeByteIndex holds value
            // % 2, and the two-bit field at bit 0 of the next byte holds value / 2. For example, 3
            // is stored as 1 and 1 and read back as 1 + 1 * 2 = 3, and 4 is stored as 0 and 2 and
            // read as 4.
            get { return GetInt(SafeModeByteIndex(), 7, 1) + GetInt(SafeModeByteIndex() + 1, 0, 2) * 2; }
            set
            {
                if (value < 0 || value > 4) throw new MessageException("Úsporný režim mimo rozsah.");
                SetInt(SafeModeByteIndex(), 7, 1, value % 2);
                SetInt(SafeModeByteIndex() + 1, 0, 2, value / 2);
            }
        }

        /// <summary>
        /// Read-only; the time can only be parsed from Data, not written to it.
        /// </summary>
        public DateTime Date
        {
            get
            {
                // Each of the 12 entries from DateByteIndex is cast to one character, and the
                // string must match the pattern HHmmssddMMyy exactly, using the current culture.
                // Any other content throws a MessageException that quotes the string.
                int[] data = Data.GetRange(DateByteIndex(), 12).ToArray();
                string strRes = "";
                for (int i = 0; i < data.Length; i++) strRes += ((char)data[i]).ToString();
                DateTime result = DateTime.Now;
                if (!DateTime.TryParseExact(strRes, "HHmmssddMMyy", null, System.Globalization.DateTimeStyles.None, out result))
                {
                    throw new MessageException($"Zo systémových príznakov pokladne sa nepodarilo zistiť čas (dáta času: {strRes}).");
                }
                return result;
            }
        }

        /// <summary>
        /// These offsets are chosen on each call from the current CashType, while the image in Data
        /// was chosen once in the constructor. Changing EuroComm's type afterwards makes the two
        /// disagree.
        /// </summary>
        private int SafeModeByteIndex()
        {
            if (EuroComm.CashType == CashType.EuroF100T
                || EuroComm.CashType == CashType.EuroF200TE
                || EuroComm.CashType == CashType.EuroF200TX
                || EuroComm.CashType == CashType.EuroF2100TE)
            {
                return 18;
            }
            return 12;
        }

        private int DateByteIndex()
        {
            if (EuroComm.CashType == CashType.EuroF100T
                || EuroComm.CashType == CashType.EuroF200TE
                || EuroComm.CashType == CashType.EuroF200TX
                || EuroComm.CashType == CashType.EuroF2100TE)
            {
                return 28;
            }
            return 22;
        }
    }
}
#endregion
