/*
 * Registers an eKasa location and reports the outcome as CommandReturnInfo.
 */
namespace Galviren
{
	public interface IEKasaRegisterLocation
	{
		CommandReturnInfo EKasaRegisterLocation(EKasaLocation ekasaLocation);
	}
}
