/*
 * Runs the server side of the messaging link. StartServer builds and initializes a
 * MessagingServerHub in server mode only when the configuration enables it, and otherwise stops
 * any running hub. Connection changes of an MSSClient transport are mirrored into a lazily created
 * CommServerState. Each change of that state is forwarded to the global server-state event.
 */
using Galviren.Core;
using Galviren.Properties;
using Tools;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService
{
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class MessagingServer : ICommServer, IDisposable
    {
        public static string DeviceCode = "MSS";

        /// <summary>
        /// Reading ServerState here creates the state object and its event subscription before it
        /// is linked to this server.
        /// </summary>
        public MessagingServer()
        {
            this.ServerState.Server = this;
        }

        public MessagingServerHub MessagingHub { get; set; }

        /// <summary>
        /// Errors from stopping are swallowed when the feature is disabled. When no hub is
        /// listening, any old hub is disposed and replaced by a new one in server mode with no
        /// client configuration. The state is set to started in both the new and the
        /// already-running case.
        /// </summary>
        public Task StartServer()
        {
            if (!GlobalGalviren.Config.MirovikServer)
            {
                try
                {
                    StopServer();
                }
                catch (Exception) { }

                return Task.CompletedTask;
            }

            if (!IsRunning)
            {
                if (MessagingHub != null)
                {
                    Dispose();
                }

                MessagingHub = new MessagingServerHub(GlobalGalviren.Config.ServerClientKey);

                MessagingHub.Initialize(true, GlobalGalviren.Config.MirovikDestinationGroup, GlobalGalviren.Config.MirovikClientReconnectIntervalMs, GlobalGalviren.Config.MirovikServerUrl, null);

                // The handler is attached only to an MSSClient transport; StopServer detaches it
                // the same way.
                if (MessagingHub.TransportProvider is MSSClient)
                {
                    (MessagingHub.TransportProvider as MSSClient).ConnectionStateChanged += MessagingServer_ConnectionStateChanged;
                }
            }
            ServerState.SetStateStart();

            return Task.CompletedTask;
        }

        private void MessagingServer_ConnectionStateChanged(object sender, MSSClient.ConnectionStateChangedEventArgs e)
        {
            GlobalGalviren.HandleMessage(TraceEventType.Information, $"lorviTo Cloud: {e.OldState} -> {e.NewState}");

            // Unlisted connection states leave the server state unchanged.
            switch (e.NewState)
            {
                case MSSClient.ConnectionStateType.Disconnected:
                    ServerState.SetStateStop();
                    break;
                case MSSClient.ConnectionStateType.Connecting:
                    ServerState.SetState(Resources.MSS_Connecting, TraceEventType.Information, true);
                    break;
                case MSSClient.ConnectionStateType.Connected:
                    ServerState.SetStateStart();
                    break;
                case MSSClient.ConnectionStateType.Reconnecting:
                    ServerState.SetState(Resources.MSS_Reconnecting, TraceEventType.Warning, true);
                    break;
            }
        }

        /// <summary>
        /// Dispose leaves MessagingHub assigned, so IsRunning afterwards depends on the hub's
        /// IsLisening value.
        /// </summary>
        public void StopServer()
        {
            if (MessagingHub == null)
            {
                return;
            }

            if (MessagingHub.TransportProvider is MSSClient)
            {
                (MessagingHub.TransportProvider as MSSClient).ConnectionStateChanged -= MessagingServer_ConnectionStateChanged;
            }

            Dispose();
            ServerState.SetStateStop();
        }

        public bool IsRunning
        {
            get
            {
                return MessagingHub != null && MessagingHub.IsLisening;
            }
        }

        public bool IsActive
        {
            get
            {
                return GlobalGalviren.Config.MirovikServer;
            }
        }

        public void Dispose()
        {
            if (MessagingHub != null)
            {
                MessagingHub.Dispose();
            }
        }

        /// <summary>
        /// Created on first access in a stopped error state, together with the subscription that
        /// forwards its changes.
        /// </summary>
        CommServerState serverState;

        public CommServerState ServerState
        {
            get
            {
                if (serverState == null)
                {
                    serverState = new CommServerState(Resources.MSS_ServerStopped, TraceEventType.Error, false, CommServerType.MirovikServer);
                    serverState.ChangeState += serverState_ChangeState;
                }
                return serverState;
            }
            set { serverState = value; }
        }

        public CommClientType ServerType
        {
            get { return CommClientType.MessagingServer; }
        }

        private static void serverState_ChangeState(IOutputDevice sender, DeviceState4 state)
        {
            GlobalGalviren.GalvirenEvents.ServerStateChange(sender, state);
        }
    }
}
