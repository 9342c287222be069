using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Trieda pre nastavenie atributov fontov
    /// </summary>
    [ComVisible(false)]
    public class FontAttribute : ICloneable
    {
        public FontAttribute() { }

        /// <summary>
        /// A null value gives 0, meaning no attributes set.
        /// </summary>
        public FontAttribute(int? fontAttDefNo)
        {
            FontAttDefNo = fontAttDefNo.GetValueOrDefault();
        }

        int fontAttDefNo;

        /// <summary>
        /// Font Attribute Definition Number, ktora definuje attributy textu.
        /// 
        /// Bity:
        /// 0 - Bold (hodnota 1)
        /// 1 - Single underline (hodnota 2)
        /// 2 - Double height (hodnota 4)
        /// 3 - Double width (hodnota 8)
        /// 4 - Alternative font type (hodnota 16)
        /// 5 - Alternative color (hodnota 32)
        /// 6 - Inverted (hodnota 64)
        /// 7 - NOT USED (hodnota 128)
        /// </summary>
        [JsonIgnore]
        public int FontAttDefNo
        {
            get { return fontAttDefNo; }
            set { fontAttDefNo = value; }
        }

        /// <summary>
        /// Pouzit alternativne pismo fontu
        /// </summary>
        [JsonIgnore]
        public bool AlternativeFontType
        {
            get { return GetBit(FontAttDefNo, 4); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 4, value); }
        }

        /// <summary>
        /// Atribute textu: dvojnasobna sirka
        /// </summary>
        [JsonIgnore]
        public bool DoubleWidth
        {
            get { return GetBit(FontAttDefNo, 3); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 3, value); }
        }

        /// <summary>
        /// Atribute textu: dvojnasobna vyska
        /// </summary>
        [JsonIgnore]
        public bool DoubleHeight
        {
            get { return GetBit(FontAttDefNo, 2); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 2, value); }
        }

        /// <summary>
        /// Tucne pismo fontu
        /// </summary>
        [JsonIgnore]
        public bool Bold
        {
            get { return GetBit(FontAttDefNo, 0); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 0, value); }
        }

        /// <summary>
        /// Podčiarknuté pismo fontu
        /// </summary>
        [JsonIgnore]
        public bool Underline
        {
            get { return GetBit(FontAttDefNo, 1); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 1, value); }
        }

        /// <summary>
        /// Alternatívn farba pre fontu
        /// </summary>
        [JsonIgnore]
        public bool AlternativeColor
        {
            get { return GetBit(FontAttDefNo, 5); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 5, value); }
        }

        /// <summary>
        /// Invertované pozadie textu - biele písmo na tmavom pozadí
        /// </summary>
        [JsonIgnore]
        public bool Inverted
        {
            get { return GetBit(FontAttDefNo, 6); }
            set { FontAttDefNo = SetBit(FontAttDefNo, 6, value); }
        }

        /// <summary>
        /// A null attribute converts to 0, so (int) casts on unset fonts are safe to use as plain
        /// text.
        /// </summary>
        public static implicit operator int(FontAttribute m)
        {
            return m == null ? 0 : m.FontAttDefNo;
        }

        /// <summary>
        /// Unlike the int overload, a null int? gives a null FontAttribute, not a default one.
        /// </summary>
        public static implicit operator FontAttribute(int? m)
        {
            if (m == null)
                return null;

            return new FontAttribute(m.Value);
        }

        /// <summary>
        /// Negative values map to 0 instead of being stored.
        /// </summary>
        public static implicit operator FontAttribute(int m)
        {
            if(m < 0)
                return new FontAttribute();

            return new FontAttribute(m);
        }

        /// <summary>
        /// Vrati zoznam FontAttDef z 0 - 15.
        /// </summary>
        /// <param name="alternativeFont">Alternativne pismo.</param>
        /// <param name="alternativeColor">Alternativna farba.</param>
        /// <returns>Zoznam FontAttDef</returns>
        public static List<FontAttribute> GetTemplateList(bool alternativeFont, bool alternativeColor)
        {
            List<FontAttribute> fontAtts = new List<FontAttribute>();

            // 0 to 15 covers every mix of bold, underline, double height and double width (bits
            // 0-3); bits 4 and 5 are then set from the arguments.
            for(int i = 0; i < 16; i++)
            {
                FontAttribute fa = new FontAttribute(i);
                fa.AlternativeFontType = alternativeFont;
                fa.AlternativeColor = alternativeColor;
                fontAtts.Add(fa);
            }

            return fontAtts;
        }

        /// <summary>
        /// Vráti dĺžku riadka
        /// </summary>
        /// <param name="fontAtt"></param>
        /// <param name="normalLineLength"></param>
        /// <param name="altLineLength"></param>
        /// <param name="disableFormating">Ak true vráti vždy hodnotu normalLineLength</param>
        /// <returns></returns>
        public static int GetLineLength(FontAttribute fontAtt, int normalLineLength, int altLineLength, bool disableFormating)
        {
            // The non-short-circuit | still evaluates both operands; a null font or disabled
            // formatting gives the normal length.
            if (fontAtt == null | disableFormating)
            {
                return normalLineLength;
            }

            // Alternative font picks altLineLength; double width then halves it with integer
            // division, e.g. 42 gives 21 and 33 gives 16.
            int retVal = fontAtt.AlternativeFontType ? altLineLength : normalLineLength;

            if (fontAtt.DoubleWidth)
                retVal = retVal / 2;

            return retVal;
        }

        /// <summary>
        /// Vráti true ak ak number má daný bit nastavený na true.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="bit"></param>
        /// <returns></returns>
        public static bool GetBit(int number, int bit)
        {
            // Bit n has mask 2^n, e.g. bit 3 is 8; any nonzero masked value counts as set.
            return (number & (int)Math.Pow(2, bit)) > 0;
        }

        /// <summary>
        /// Vráti int ktorý bude obsahovať nastavenú / vynulovanú bit hodnotu na pozícií.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="bit"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int SetBit(int number, int bit, bool val)
        {
            if (val)
            {
                number = number | (int)Math.Pow(2, bit);
            }
            else
            {
                // The clear mask is 255 minus the bit, so clearing any bit also drops every bit
                // above 7.
                number = number & (255 - (int)Math.Pow(2, bit));
            }

            return number;
        }

        public object Clone()
        {
            // A memberwise copy is enough because the only state is one int.
            return this.MemberwiseClone();
        }
	}
}
