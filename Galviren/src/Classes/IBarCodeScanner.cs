/*
 * Scanner contract offering pull access through ScannerRead, push access through the ScannerData
 * event, and ScannerWrite for sending raw bytes.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface IBarCodeScanner
    {
        byte[] ScannerRead();

        void ScannerWrite(byte[] data);

        event EventHandlerScanner ScannerData;
    }
}
