/*
 * Contract a messaging client exposes so the hub can push packet strings to it over WCF.
 */
using System;
using System.ServiceModel;

namespace Galviren.Devices.ServerService {

    [ServiceContract(CallbackContract = typeof(IMessagingClientCallback), SessionMode = SessionMode.Allowed)]
    public interface IMessagingClientCallback {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOnReceivePacket(string packetData, AsyncCallback callback, object asyncState);
        /// <summary>
        /// Pairs with BeginOnReceivePacket; no reply value is returned.
        /// </summary>
        void EndOnReceivePacket(IAsyncResult result);
    }
}
