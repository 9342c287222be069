/*
 * Public contract for talking to a POS server: SendXml returns an array of answers for an XmlTask,
 * and TestServer reports a ServerState. Dispose is declared directly rather than inherited from
 * IDisposable.
 */
using Galviren.Classes.ProcessingData;
using System;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.ServerService {
    [ComVisible(false)]
    public interface IPOSClientCommunicator {
        OutputDevice OutputDevice { get; set; }
        POSServerDevice Driver { get; set; }

        POSServerAnswer[] SendXml(XmlTask xmlTask);
        ServerState TestServer(XmlTask xmlTask);

        bool IsOpen { get; }

        void Dispose();
        void Close();
        void ReconnectAllClients(Int32 milisecondToReconnect);
    }
}
