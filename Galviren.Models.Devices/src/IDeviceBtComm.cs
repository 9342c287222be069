/*
 * Classic Bluetooth link contract with blocking Read and Write plus an async read, each taking an
 * optional per-call timeout in milliseconds, and an IsConnected flag.
 */
using Galviren.ConvertObjects;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren
{
	public interface IDeviceBtComm : IDisposable
	{
		void SetBtDevice(DeviceBtSetup setup);

		void SetTimeout(int miliseconds);

		int Read(byte[] dest, int? timeoutMillis);

		Task<int> ReadAsync(byte[] dest, int? timeoutMillis, CancellationTokenSource cancellationTokenSource = null);

		int Write(byte[] src, int? timeoutMillis);

		bool Open(bool controlPrinterState);

		bool IsConnected { get; }

		void Close();

		void InitBtDevice();
	}

}
