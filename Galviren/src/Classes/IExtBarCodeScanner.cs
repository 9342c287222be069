/*
 * Pull-only external scanner read returning raw bytes, without IBarCodeScanner's event or write.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface IExtBarCodeScanner
    {
        byte[] ExtScannerRead();
    }
}
