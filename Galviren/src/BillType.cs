/*
 * Bill kinds, with None as the zero default and PaperPayment as 1.
 */
namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum BillType
	{
		None = 0,

		PaperPayment = 1,
	}
}
