/*
 * Abstracts the hub connection through state flags, setup with a receive callback, and
 * asynchronous packet sending.
 */
using System;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService {
    internal interface IMessagingHubTransportLayerProvider {

        bool IsListening { get; }

        bool IsConnected { get; }

        bool IsDisconnected { get; }

        void Dispose();

        /// <summary>
        /// The registration packet is supplied by a callback, and the reconnect interval is
        /// nullable.
        /// </summary>
        void Initialize(string serverUrl, Action<string> onReceivePacket, Func<Packet> getRegistrationPacketMethod, int? reconnectIntervalMiliseconds);

        Task SendPacket(Packet packet);
    }
}
