/*
 * Adapts the static WCFServerHost to the IListeningServer interface. It keeps a
 * ListeningServerState in ClientStorage whose changes are forwarded to GlobalGalviren, and starts
 * listening only when the POSServer configuration flag is set.
 */
using Galviren.Classes.ProcessingData;
using System.Diagnostics;
using Galviren.Classes;

namespace Galviren.Classes.Device.ServerService
{
    [System.Runtime.InteropServices.ComVisible(false)]
   public class WCFServer : IListeningServer
    {
        public WCFServer()
        {
            // Reading ServerState creates and stores the default stopped state on first access, so
            // the object exists before Server is assigned.
            ServerState.Server = this;
        }


        #region IListeningServer Members

        public void StartLisening()
        {
            if (GlobalGalviren.Config.POSServer)
            {
                WCFServerHost.Start();
                ServerState.SetStateStart();
            }
        }

        public void StopLisening()
        {
            // The host is destroyed only while listening, but the stopped state is set in either
            // case.
            if (IsLisening)
                WCFServerHost.Stop();

            ServerState.SetStateStop();
        }

        public bool IsLisening
        {
            get
            {
                return WCFServerHost.IsLisening;
            }
        }

        public bool IsActive
        {
            get { return GlobalGalviren.Config.POSServer; }
        }

        public void Dispose()
        {
            WCFServerHost.DestroyService();
        }

   public ListeningServerState ServerState
{
    get
    {
        // Held in ClientStorage under a fixed key rather than a field; ChangeState is subscribed
        // only when the state is first created, so repeated reads never add the handler twice.
        var serverState = Core.ClientStorage.GetItem<ListeningServerState>("WCFServer.ServerState", () => null);

        if (serverState == null)
        {
            serverState = new ListeningServerState(Galviren.Properties.Resources.MSS_ServerStopped, TraceEventType.Error, false, ListeningServerType.Server);
            serverState.ChangeState += serverState_ChangeState;
            ServerState = serverState;
        }

        return serverState;
    }
    set
    {
        Core.ClientStorage.SetItem("WCFServer.ServerState", value);
    }
}

        private static void serverState_ChangeState(Galviren.Classes.ProcessingData.OutputDevice sender, DeviceState4 state)
        {
            GlobalGalviren.ServerStateChange(sender, state);
        }

        #endregion
    }
}
