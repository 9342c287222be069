using System;
using System.Collections.Generic;
using Tools.Xml;

namespace Galviren
{
	/// <summary>
	/// Printer font attributes packed into one int: bit 0 bold, 1 underline, 2 double height, 3
	/// double width, 4 alternative font, 5 alternative colour, 6 inverted.
	/// </summary>
	public class FontAttribute : ICloneable
	{
		private int fontAttDefNo = 0;

		public FontAttribute()
		{
		}

		public FontAttribute(int? fontAttDefNo)
		{
			this.FontAttDefNo = fontAttDefNo.GetValueOrDefault();
		}

		/// <summary>
		/// Maps the attributes to a different bit layout: 0x01 alternative font, 0x08 bold, 0x10
		/// double height, 0x20 double width, 0x80 underline; colour and inversion are dropped.
		/// </summary>
		public int GetEscNo()
		{
			int result = 0;
			if (AlternativeFontType) result |= 0x01;
			if (Bold) result |= 0x08;
			if (DoubleHeight) result |= 0x10;
			if (DoubleWidth) result |= 0x20;
			if (Underline) result |= 0x80;
			return result;
		}

		public FontAttribute SetEscNo(int escNo)
		{
			// Clears every bit first, so colour and inversion are lost and only flags present in
			// escNo remain.
			fontAttDefNo = 0;
			AlternativeFontType = GetBit(escNo, 0);
			Bold = GetBit(escNo, 3);
			DoubleHeight = GetBit(escNo, 4);
			DoubleWidth = GetBit(escNo, 5);
			Underline = GetBit(escNo, 7);
			return this;
		}

		[Newtonsoft.Json.JsonIgnore]
		public int FontAttDefNo { get => fontAttDefNo; set => fontAttDefNo = value; }

		[Newtonsoft.Json.JsonIgnore]
		public bool AlternativeFontType
		{
			get
			{
				return GetBit(FontAttDefNo, 4);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 4, value);
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool DoubleWidth
		{
			get
			{
				return GetBit(FontAttDefNo, 3);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 3, value);
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool DoubleHeight
		{
			get
			{
				return GetBit(FontAttDefNo, 2);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 2, value);
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool Bold
		{
			get
			{
				return GetBit(FontAttDefNo, 0);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 0, value);
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool Underline
		{
			get
			{
				return GetBit(FontAttDefNo, 1);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 1, value);
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool AlternativeColor
		{
			get
			{
				return GetBit(FontAttDefNo, 5);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 5, value);
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool Inverted
		{
			get
			{
				return GetBit(FontAttDefNo, 6);
			}
			set
			{
				FontAttDefNo = SetBit(FontAttDefNo, 6, value);
			}
		}

		public static implicit operator int(FontAttribute m)
		{
			if (m == null) return 0;
			return m.FontAttDefNo;
		}

		public static implicit operator FontAttribute(int? m)
		{
			if (!m.HasValue) return null;
			return new FontAttribute(m);
		}

		/// <summary>
		/// A negative value gives default attributes, not a negative bit set.
		/// </summary>
		public static implicit operator FontAttribute(int m)
		{
			if (m < 0)
				return new FontAttribute();
			else
				return new FontAttribute(m);
		}


		/// <summary>
		/// Sets every combination of bits 0 to 3 (16 entries), with the font and colour flags
		/// forced on all of them.
		/// </summary>
		public static List<FontAttribute> GetTemplateList(bool alternativeFont, bool alternativeColor)
		{
			List<FontAttribute> result = new List<FontAttribute>();
			for (int i = 0; i < 16; i++)
			{
				var fa = new FontAttribute(i);
				fa.AlternativeFontType = alternativeFont;
				fa.AlternativeColor = alternativeColor;
				result.Add(fa);
			}
			return result;
		}

		/// <summary>
		/// Double width halves the columns, e.g. 42 becomes 21; odd lengths round down.
		/// </summary>
		public static int GetLineLength(FontAttribute fontAtt, int normalLineLength, int altLineLength, bool disableFormating)
		{
			// A null font or disabled formatting always uses the normal line length.
			if (fontAtt == null | disableFormating == true)
			{
				return normalLineLength;
			}
			else
			{
				var lineLength = fontAtt.AlternativeFontType == false ? normalLineLength : altLineLength;
				if (fontAtt.DoubleWidth) lineLength = lineLength / 2;
				return lineLength;
			}
		}

		public static bool GetBit(int number, int bit)
		{
			return ((number & (int)Math.Pow(2, bit)) > 0);
		}

		public static int SetBit(int number, int bit, bool val)
		{
			if (val)
				number = number | (int)Math.Pow(2, bit);
			else
				number = number & (255 - (int)Math.Pow(2, bit));
			return number;
		}

		/// <summary>
		/// A shallow copy is enough because the state is a single int.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
