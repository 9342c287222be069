/*
 * Registers one EKasaLocation and reports the outcome as a CommandReturnInfo.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface IEKasaRegisterLocation
    {
        CommandReturnInfo EKasaRegisterLocation(EKasaLocation ekasaLocation);
    }
}
