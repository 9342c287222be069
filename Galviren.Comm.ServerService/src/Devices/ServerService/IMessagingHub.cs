/*
 * Service contract for sending packet strings to the hub; the hub calls back through
 * IMessagingClientCallback.
 */
using System;
using System.ServiceModel;

namespace Galviren.Devices.ServerService {

    [ServiceContract(CallbackContract = typeof(IMessagingClientCallback), SessionMode = SessionMode.Allowed)]
    public interface IMessagingHub {

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOnSendPacket(string packetData, AsyncCallback callback, object asyncState);
        /// <summary>
        /// Completes the send and returns the hub's string reply.
        /// </summary>
        string EndOnSendPacket(IAsyncResult result);
    }
}
