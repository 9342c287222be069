/*
 * Scale modes and result codes, where OK is 0 and Error is 9, each with a localized description
 * key.
 */
namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum ScaleResult
	{
		[LocalizedDescription("ScaleResult_OK")]
		OK = 0,

		[LocalizedDescription("ScaleResult_Error")]
		Error = 9 
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum ScaleMode
	{
		[LocalizedDescription("ScaleMode_Weight")]
		Weight = 1,
		[LocalizedDescription("ScaleMode_PLUProgram")]
		PLU = 70
	}
}
