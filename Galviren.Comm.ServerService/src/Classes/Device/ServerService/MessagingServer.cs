/*
 * Runs the listening side of the messaging hub. StartLisening creates a MessagingServerHub with
 * the server client key and initializes it with true as the first argument when the configuration
 * enables it, and StopLisening disposes it. Connection state events from an MSSClient transport
 * are turned into ListeningServerState changes, which are forwarded to
 * GlobalGalviren.ServerStateChange.
 */
using System;
using System.Diagnostics;
using Galviren.Properties;

namespace Galviren.Classes.Device.ServerService
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MessagingServer : ProcessingData.IListeningServer
    {
        Classes.ListeningServerState serverState;

        public MessagingServer()
        {
            // Reading ServerState here creates the lazy state object, so its change handler is
            // attached from construction on.
            ServerState.Server = this;
        }
        public MessagingServerHub MessagingHub { get; set; }

        public void StartLisening()
        {
            // With the server disabled in the configuration, any running hub is stopped, errors
            // are ignored, and the state is not marked started.
            if(!GlobalGalviren.Config.MirovikServer)
            {
                try
                {
                    StopLisening();
                }
                catch(Exception) { }
                return;
            }
            // A hub that exists but is not listening is disposed and replaced; the state is marked
            // started even when an already listening hub is kept.
            if (!IsLisening)
            {
                if(MessagingHub != null)
                {
                    Dispose();
                }
                MessagingHub = new MessagingServerHub(GlobalGalviren.Config.ServerClientKey);
                MessagingHub.Initialize(true, GlobalGalviren.Config.MirovikDestinationGroup, GlobalGalviren.Config.MirovikClientReconnectIntervalMs, GlobalGalviren.Config.MirovikServerUrl, null);
                if(MessagingHub.TransportProvider is MSSClient)
                {
                    (MessagingHub.TransportProvider as MSSClient).ConnectionStateChanged += MessagingServer_ConnectionStateChanged;
                }
            }
            this.ServerState.SetStateStart();
        }

        private void MessagingServer_ConnectionStateChanged(object sender, MSSClient.ConnectionStateChangedEventArgs e)
        {
            GlobalGalviren.HandleMessage(TraceEventType.Information, $"lorviTo Cloud: {e.OldState} -> {e.NewState}");
            // Disconnected marks the server stopped and Connected marks it started; Connecting and
            // Reconnecting show a message with the flag set to true; any other state changes
            // nothing.
            switch (e.NewState)
            {
                case MSSClient.ConnectionStateType.Disconnected:
                    this.ServerState.SetStateStop();
                    break;
                case MSSClient.ConnectionStateType.Connecting:
                    this.ServerState.SetState(Resources.MSS_Connecting,TraceEventType.Information,true);
                    break;
                case MSSClient.ConnectionStateType.Connected:
                    this.ServerState.SetStateStart();
                    break;
                case MSSClient.ConnectionStateType.Reconnecting:
                    this.ServerState.SetState(Resources.MSS_Reconnecting, TraceEventType.Warning, true);
                    break;
            }
        }

        public void StopLisening()
        {
            if (MessagingHub == null) return;
            // Unsubscribing before Dispose keeps events from the old transport from changing the
            // state after it is stopped.
            if (MessagingHub.TransportProvider is MSSClient)
            {
                (MessagingHub.TransportProvider as MSSClient).ConnectionStateChanged -= MessagingServer_ConnectionStateChanged;
            }
            Dispose();
            this.ServerState.SetStateStop();
        }
        public bool IsLisening
        {
            get
            {
                return this.MessagingHub !=null && this.MessagingHub.IsLisening;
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
            if (MessagingHub != null) MessagingHub.Dispose();
        }
        public Galviren.Classes.ListeningServerState ServerState
        {
            get
            {
                // Created on first access as stopped at Error level, with ChangeState forwarded
                // globally; a value assigned through the setter gets no such subscription.
                if (serverState == null)
                {
                    serverState = new Galviren.Classes.ListeningServerState(Properties.Resources.MSS_ServerStopped, TraceEventType.Error, false, Galviren.Classes.ProcessingData.ListeningServerType.MessagingServerService);
                    serverState.ChangeState += serverState_ChangeState;
                }
                return serverState;
            }
            set
            {
                serverState = value;
            }
        }
        static void serverState_ChangeState(Galviren.Classes.ProcessingData.OutputDevice sender, DeviceState4 state)
        {
            GlobalGalviren.ServerStateChange(sender, state);
        }
    }
}
