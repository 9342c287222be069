/*
 * Client status values, numbered implicitly from None = 0 up to Block = 5.
 */
namespace Galviren.Classes
{
	public enum ClientState
	{
		None,
		NotFound,
		Online,
		Offline,
		Deaktive,
		Block
	}
}
