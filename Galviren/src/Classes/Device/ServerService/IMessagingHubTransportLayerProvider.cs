/*
 * Internal contract for a packet transport. Initialize gives it a server URL, a callback for
 * received text, a source of registration packets and an optional reconnect interval.
 */
using System;
using System.Threading.Tasks;

namespace Galviren.Classes.Device.ServerService {
    interface IMessagingHubTransportLayerProvider {
        bool IsListening { get; }
        bool IsConnected { get; }
        bool IsDisconnected { get; }

        void Dispose();
        void Initialize(string serverUrl, Action<string> onReceivePacket, Func<Packet> getRegistrationPacketMethod, int? reconnectIntervalMiliseconds);
        Task SendPacket(Packet packet);
    }
}
