/*
 * eKasa transfer contract: send data now, send it for a given IntervalData, and count unprocessed
 * requests.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface ICashEKasa
    {
        bool SendDataNow();

        bool SendDataNowX(IntervalData intervalData);

        int GetUnprocessedRequestsCount();
    }
}
