/*
 * Bluetooth Low Energy transport contract. It is configured through SetBtDevice and SetTimeout,
 * opened with Open and closed with Close. Bytes go through ReadAsync and WriteAsync, incoming data
 * is raised as DataReceived, and StartNotifyAsync and StopNotifyAsync toggle notifications.
 * DeviceConnected and DeviceConnectionLost report link changes, and every async call takes a
 * CancellationToken.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace Galviren.Classes
{
    public interface IDeviceBLEComm : IDisposable
    {
        #region Public Methods and Operators

        event EventHandlerBLEComm DataReceived;

        event EventHandler DeviceConnectionLost;

        event EventHandler DeviceConnected;

        void SetBtDevice(DeviceBLESetup setup);

        void SetTimeout(int miliseconds);

        Task<int> ReadAsync(byte[] dest, CancellationToken cancellationToken);

        Task<int> WriteAsync(byte[] src, CancellationToken cancellationToken);

        /// <summary>
        /// autoConnect defaults to true and controlPrinterState to false, so a call passing only
        /// the token uses those values; unlike the other calls taking a token, Open returns
        /// synchronously.
        /// </summary>
        bool Open(CancellationToken cancellationToken, bool autoConnect = true, bool controlPrinterState = false);

        void Close();

        void InitBLEDevice();

        Task<bool> StartNotifyAsync(CancellationToken cancellationToken);

        Task<bool> StopNotifyAsync(CancellationToken cancellationToken);

        #endregion
    }
}
