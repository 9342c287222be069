/*
 * Delegates for device events: progress as an int or as an args object, and scanner and BLE data
 * in the sender-plus-args shape.
 */
using Galviren.ConvertObjects;
using System.Xml.Serialization;

namespace Galviren
{
	public delegate void ShowProgressEventHandler(int progress);

	public delegate void ShowProgressExtEventHandler(ShowProgressExtArgs args);

	public delegate void EventHandlerScanner(object sender, EventArgsScanner e);

	public delegate void EventHandlerBLEComm(object sender, EventArgsBLEComm e);
}
