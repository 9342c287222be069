/*
 * Declares WCF service contracts for exchanging packet strings in both directions, using the
 * Begin/End asynchronous pattern. The hub contract takes a packet and returns a reply string,
 * while the client callback contract receives packets and returns nothing.
 */
using Galviren.Classes;
using System;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using Tools.Exception;

namespace Galviren.Classes.Device.ServerService
{
    [ServiceContract(CallbackContract = typeof(IMessagingClientCallback), SessionMode = SessionMode.Allowed)]
    public interface IMessagingClientCallback
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOnReceivePacket(string packetData, AsyncCallback callback, Object asyncState);

        /// <summary>
        /// Pairs with BeginOnReceivePacket; under the async pattern only the Begin method carries
        /// the OperationContract attribute.
        /// </summary>
        void EndOnReceivePacket(IAsyncResult result);
    }
    [ServiceContract(CallbackContract = typeof(IMessagingClientCallback), SessionMode = SessionMode.Allowed)]
    public interface IMessagingHub
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOnSendPacket(string packetData, AsyncCallback callback, Object asyncState);

        /// <summary>
        /// Completes a send and returns the reply string for the packet given to BeginOnSendPacket.
        /// </summary>
        string EndOnSendPacket(IAsyncResult result);
    }
}
