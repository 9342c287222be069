/*
 * Runs the WCF server side: it starts and stops the static WCFServerHost when configuration
 * enables it. The server state object is kept in client storage, so all instances share it.
 * Changes to that state are forwarded to the global event hub.
 */
using Galviren;
using Galviren.Properties;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService
{
    [ComVisible(false)]
    public class WCFServer : ICommServer, IDisposable
    {
        internal static string DeviceCode = "WCF";

        public WCFServer()
        {
            // Reading ServerState here creates and stores the shared state on first use, so the
            // state points back to the most recently constructed server.
            ServerState.Server = this;
        }

        public Task StartServer()
        {
            if (GlobalGalviren.Config.POSServer)
            {
                WCFServerHost.Start();
                ServerState.SetStateStart();
            }
            // The host starts synchronously, so an already completed task is returned. When
            // POSServer is off, nothing starts and the state is left unchanged.
            return Task.CompletedTask;
        }

        public void StopServer()
        {
            if (IsRunning)
            {
                WCFServerHost.Stop();                
            }

            // Runs even when the host was not listening, so the state reads stopped after every
            // call.
            ServerState.SetStateStop();            
        }

        public bool IsRunning
        {
            get
            {
                return WCFServerHost.IsLisening;
            }
        }

        public bool IsActive
        {
            get
            {
                return GlobalGalviren.Config.POSServer;
            }
        }

        public void Dispose()
        {
            WCFServerHost.DestroyService();
        }

        public CommServerState ServerState
        {
            get
            {
                CommServerState retVal = Core.ClientStorage.GetItem<CommServerState>("WCFServer.ServerState", delegate ()
                {
                    return null;
                });

                // On first access, or when storage no longer holds the item, a stopped-state
                // object is created with its change handler attached and then stored. The handler
                // is hooked only when a new object is made.
                if (retVal == null)
                {
                    retVal = new CommServerState(Resources.MSS_ServerStopped, TraceEventType.Error, false, CommServerType.WcfServer);
                    retVal.ChangeState += new DeviceState4.ChangeStateHandler(serverState_ChangeState);
                    ServerState = retVal;
                }

                return retVal;
            }
            set
            {
                Core.ClientStorage.SetItem<CommServerState>("WCFServer.ServerState", value);
            }
        }

        public CommClientType ServerType
        {
            get { return CommClientType.WCFServer; }
        }

        private static void serverState_ChangeState(IOutputDevice sender, DeviceState4 state)
        {
            GlobalGalviren.GalvirenEvents.ServerStateChange(sender, state);
        }        
    }
}
