/*
 * Item kinds numbered 1 to 6, with 4 unused and Undefined at 999.
 */
namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum ItemType
	{
		Normal = 1,

		TextItem = 2,

		SeparatorItem = 3,

		TotalSumar = 5,

		Logo = 6,

		Undefined = 999,
	}
}
