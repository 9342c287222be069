/*
 * Classic Bluetooth transport contract with blocking Read and Write plus ReadAsync, each taking a
 * nullable timeout in milliseconds; unlike IDeviceBLEComm it raises no events and exposes
 * IsConnected instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren.Classes
{
    public interface IDeviceBtComm : IDisposable
    {
        #region Public Methods and Operators

        void SetBtDevice(DeviceBtSetup setup);

        void SetTimeout(int miliseconds);

        int Read(byte[] dest, int? timeoutMillis);

        /// <summary>
        /// cancellationTokenSource defaults to null, so callers may leave it out.
        /// </summary>
        Task<int> ReadAsync(byte[] dest, int? timeoutMillis, CancellationTokenSource cancellationTokenSource = null);

        int Write(byte[] src, int? timeoutMillis);

        bool Open(bool controlPrinterState);

        bool IsConnected { get; }

        void Close();

        void InitBtDevice();

        #endregion
    }
}
