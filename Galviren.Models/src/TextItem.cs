/*
 * One printable text line with font attributes, an optional barcode and a no-split flag. It is
 * serialized to JSON by the listed names, with text going through its private field.
 */
using System;
using Newtonsoft.Json;

namespace Galviren
{
	public class TextItem
	{
		[JsonProperty("text")]
		private string text;
		private FontAttribute textFontAtt;
		private BarCode barCode;

		public TextItem() { }
		public TextItem(string text, FontAttribute fa)
		{
			Text = text;
			TextFontAtt = fa;
		}

		public string Text { get { return text; } set { text = value; } }

		[JsonProperty("fontAtt")]
		public FontAttribute TextFontAtt
		{
			get
			{
				// Created on first read, so the getter never returns null.
				if (textFontAtt == null)
					textFontAtt = new FontAttribute();
				return textFontAtt;
			}
			set { textFontAtt = value; }
		}

		[JsonProperty("ciarkod")]
		public BarCode BarCode { get { return barCode; } set { barCode = value; } }

		[JsonProperty("nerozdelovat")]
		public bool SuppressStringSplit { get; set; }

		public override string ToString()
		{
			// For example, text Sum with font value 3 and no barcode gives "Font: 3, Sum".
			return String.Format("Font: {1}, {0}{2}", Text, (int)TextFontAtt, BarCode != null ? BarCode.Code : "");
		}
	}
}
