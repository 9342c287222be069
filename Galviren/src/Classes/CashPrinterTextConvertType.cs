/*
 * Lists the text encodings a cash printer's text can be converted to, each with a display
 * description.
 */
using System.ComponentModel;

namespace Galviren.Classes
{
	/// <summary>
	/// Most values equal the code page number given in their description; None (UTF8), Custom and
	/// Ascii use 0, 1 and 2 instead.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum CashPrinterTextConvertType
	{
		[Description("Unicode (UTF8)")]                    None = 0,

		[Description("Windows (1250)")]                    Windows1250 = 1250,

		[Description("Nordic (865)")]                      Nordic = 865,

		[Description("Latin 1 (1252)")]                    Latin1 = 1252,

		[Description("Latin 2 (852)")]                     Latin2 = 852,

		[Description("Euro (858)")]                        Euro = 858,
		[Description("Cyrillic (1251)")]                   Cyrillic1251 = 1251,
		[Description("Cyrillic (855)")]                    Cyrillic855 = 855,
		[Description("Cyrillic #2 (866)")]                 Cyrillic2 = 866,

		/// <summary>
		/// Custom is the only member with a localized description key rather than fixed text.
		/// </summary>
		[LocalizedDescription("CodePageTypeCustom")]       Custom = 1,

		[Description("ASCII")]                             Ascii = 2,
	}
}
