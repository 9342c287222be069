/*
 * Sends one EETData record with a firstSentDefault flag and returns an EETData result.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface IEETDevice
    {
        EETData SendEETData(EETData data, bool firstSentDefault);
    }
}
