/*
 * Bluetooth Low Energy link contract. Callers configure the device and timeout and then Open it.
 * Alongside async reads and writes, notifications are switched with StartNotifyAsync and
 * StopNotifyAsync, incoming data is raised through DataReceived, and events report connection and
 * loss.
 */
using Galviren.ConvertObjects;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren
{
	public interface IDeviceBLEComm : IDisposable
	{
		void SetBtDevice(DeviceBLESetup setup);

		void SetTimeout(int miliseconds);
		
		Task<int> ReadAsync(byte[] dest, CancellationToken cancellationToken);
		
		Task<int> WriteAsync(byte[] src, 	CancellationToken cancellationToken);
			
		
		event EventHandlerBLEComm DataReceived;
		event EventHandler DeviceConnectionLost;
		event EventHandler DeviceConnected;

		bool Open(CancellationToken cancellationToken, bool autoConnect = true, bool controlPrinterState = false);
		void Close();

		void InitBLEDevice();

		Task<bool> StartNotifyAsync(CancellationToken cancellationToken);
		Task<bool> StopNotifyAsync(CancellationToken cancellationToken);
	}
}
