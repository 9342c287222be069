/*
 * VAT exclusion kinds: None as 0, and six coded kinds numbered 1 to 6.
 */
using Newtonsoft.Json;
using Galviren.Classes;

namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum VATExcludeType
	{
		None = 0,

		PDP = 1,

		OOD = 2,

		CK = 3,

		PT = 4,

		UD = 5,

		ZPS = 6,
	}
}
