/*
 * Sends XmlTask jobs to POS servers: SendXml returns an array of POSServerAnswer, TestServer
 * returns a ServerState, and ReconnectAllClients takes a millisecond value.
 */
using Galviren.Classes.Device.ServerService;
using Galviren.Classes.ProcessingData;
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface IPOSClientCommunicator
	{
        OutputDevice OutputDevice { get; set; }
        POSServerDevice Driver { get; set; }
        POSServerAnswer[] SendXml(XmlTask xmlTask);
		ServerState TestServer(XmlTask xmlTask);
		bool IsOpen { get; }
		/// <summary>
		/// The interface does not extend IDisposable, so a using statement won't accept it and
		/// Dispose is called directly.
		/// </summary>
		void Dispose();
		void Close();
        void ReconnectAllClients(int milisecondToReconnect);
	}
}
