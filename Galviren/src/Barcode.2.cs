/*
 * Defines the enums for barcode output: the barcode type, the horizontal justification, and where
 * the code's text is placed. Each enum has a zero None member labelled with the "Automatic"
 * description key, so an unset value reads as automatic.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Galviren.Classes;

namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum BarCodeType
	{
		[LocalizedDescriptionAttribute("Automatic")]
		None = 0,

		EAN8 = 1,

		EAN13 = 2,

		Code39 = 3,

		Code128 = 4,

		UPCA = 5,

		UPCB = 6,

		ITF = 7,

		CODABAR = 8,
		
		/// <summary>
		/// QR is numbered 20, apart from the linear types numbered 1 to 8.
		/// </summary>
		QR = 20
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum BarCodeJustification
	{
		[LocalizedDescriptionAttribute("Automatic")]
		None = 0,

		[LocalizedDescriptionAttribute("BarCodeJustificationLeft")]
		Left = 0x30,

		[LocalizedDescriptionAttribute("BarCodeJustificationCenter")]
		Center = 0x31,

		[LocalizedDescriptionAttribute("BarCodeJustificationRight")]
		Right = 0x32
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum BarCodeStringPosition
	{
		[LocalizedDescriptionAttribute("Automatic")]
		None = 0,

		[LocalizedDescriptionAttribute("BarCodeStringPositionHide")]
		Hide = 1,

		[LocalizedDescriptionAttribute("BarCodeStringPositionAboveCode")]
		AboveCode = 2,

		[LocalizedDescriptionAttribute("BarCodeStringPositionBelowCode")]
		BelowCode = 3
	}
}
