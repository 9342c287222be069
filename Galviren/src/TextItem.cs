using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Text je obsah tlacoveho riadku a fontAtributes je atribut textu.
    /// </summary>
    [ComVisible(false)]
    public class TextItem
	{
		/// <summary>
		/// Serialized as "text" from the private field, because the Newtonsoft attribute is on the
		/// field, not on the Text property.
		/// </summary>
		[JsonProperty("text")]
		string text;
		FontAttribute textFontAtt;
		BarCode barCode;

		/// <summary>
		/// Konstruktor TextItem pre vytvorenie poloziek s defaultnymi hodnotami
		/// </summary>
		public TextItem() { }

		/// <summary>
		/// Konstruktor TextItem pre vytvorenie poloziek s nastavenymi hodnotami
		/// </summary>
		/// <param name="text"></param>
		/// <param name="fa"></param>
		public TextItem(string text, FontAttribute fa)
		{
			Text = text;
			TextFontAtt = fa;
        }

        /// <summary>
        /// Text tlačovej položky
        /// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

        /// <summary>
        /// Atribúty textu tlačovej položky
        /// </summary>
        [JsonProperty("fontAtt")]
        public FontAttribute TextFontAtt
		{
			get
			{
				// Lazy default: the getter never returns null, so reading it (even from ToString
				// or the serializer) stores a new FontAttribute with value 0.
				if (textFontAtt == null)
				{ //default values
                    textFontAtt = new FontAttribute();
				}

				return textFontAtt;
			}
			set { textFontAtt = value; }
		}

        /// <summary>
        /// Čiarový kód tlačového riadku
        /// </summary>
        [JsonProperty("ciarkod")]
        public BarCode BarCode
		{
			get { return barCode; }
			set { barCode = value; }
		}

        /// <summary>
        /// Nerozdelovať text
        /// </summary>
        [JsonProperty("nerozdelovat")]
        public bool SuppressStringSplit { get; set; }

        public override string ToString()
		{
			// The font is printed before the text ({1} before {0}); the int cast goes through the
			// implicit operator, and a null BarCode adds nothing.
			return string.Format("Font: {1}, {0}{2}", Text, (int)TextFontAtt, BarCode != null ? BarCode.Code : "");
		}
	}
}
