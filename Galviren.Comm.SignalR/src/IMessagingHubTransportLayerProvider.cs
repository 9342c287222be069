/*
 * Defines a transport contract with connection-state flags, setup from a server URL plus receive
 * and registration-packet callbacks, asynchronous packet sending, and disposal.
 */
namespace Galviren.Comm.SignalR
{
    using System;
    using System.Threading.Tasks;

    internal interface IMessagingHubTransportLayerProvider
    {
        bool IsListening { get; }
        bool IsConnected { get; }
        bool IsDisconnected { get; }

        void Initialize(string serverUrl, Action<string> onReceivePacket, Func<Packet> getRegistrationPacketMethod, int? reconnectIntervalMiliseconds = null);
        Task SendPacket(Packet packet);

        void Dispose();
    }
}
