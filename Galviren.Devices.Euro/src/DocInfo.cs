/*
 * Holds one document record read from the register: numbers, day, two text fields, an error code
 * and message, and a status that starts as 'R'.
 */
using System;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Informácie o doklade z pokladnice.
	/// </summary>
	[ComVisible(false)]
	internal class DocInfo
	{
		public int ErrorCode;

		public int No { get; set; }

		public int DayNo { get; set; }

		public DateTime Day { get; set; }

		public string OKP { get; set; }

		public string UID { get; set; }

		public char Status = 'R';

		public string ErrorMessage = "";
	}
}
