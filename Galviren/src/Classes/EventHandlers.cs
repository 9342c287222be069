/*
 * Delegates for IDeviceBLEComm.DataReceived and IBarCodeScanner.ScannerData, each with its own
 * event-args type.
 */
namespace Galviren.Classes
{
    public delegate void EventHandlerBLEComm(object sender, EventArgsBLEComm e);

    public delegate void EventHandlerScanner(object sender, EventArgsScanner e);
}
