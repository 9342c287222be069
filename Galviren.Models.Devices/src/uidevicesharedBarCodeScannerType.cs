/*
 * Scanner contracts: bytes can be pulled with ScannerRead or pushed through the ScannerData event,
 * while the Ext variant only reads.
 */
using Galviren.ConvertObjects;

namespace Galviren
{
	public interface IBarCodeScanner
	{
		byte[] ScannerRead();

		void ScannerWrite(byte[] data);

		event EventHandlerScanner ScannerData;
	}

	public interface IExtBarCodeScanner
	{
		byte[] ExtScannerRead();
	}
}
