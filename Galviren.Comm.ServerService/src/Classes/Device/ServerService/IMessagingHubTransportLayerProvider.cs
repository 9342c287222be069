/*
 * Describes a transport to a messaging hub. Initialize supplies the server URL, a handler for
 * received packet strings, a registration-packet factory and an optional reconnect interval.
 */
using System;
using System.Threading.Tasks;

namespace Galviren.Classes.Device.ServerService
{
    interface IMessagingHubTransportLayerProvider
    {
        bool IsListening { get; }
        bool IsConnected { get; }
        bool IsDisconnected { get; }
        void Dispose();
        void Initialize(string serverUrl, Action<string> onReceivePacket, Func<Packet> getRegistrationPacketMethod, int? reconnectIntervalMiliseconds);
        Task SendPacket(Packet packet);
    }
}
