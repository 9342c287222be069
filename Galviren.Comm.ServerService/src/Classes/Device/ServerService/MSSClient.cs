/*
 * Keeps a duplex WCF connection over net.tcp to a messaging hub, sends serialized packets through
 * it and hands incoming packets to a caller-supplied handler. Initialize stores the handler and
 * registration-packet factory, connects once, then starts a background loop that waits on
 * controlConnectionArs or a timeout and either reconnects or sends the registration packet as a
 * keepalive. Senders and WCF callbacks share the connectionState value and the
 * controlConnectionArs event: a failed send signals the event so the loop reconnects early.
 * SendPacket waits up to five seconds, twice, for the state to become Connected before it gives
 * up. The disposed flag stops the loop, sends and receive dispatch.
 */
using Microsoft.AspNet.SignalR;
using Galviren;
using Galviren.Core;
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace Galviren.Classes.Device.ServerService {
    [CallbackBehavior(UseSynchronizationContext = false)]   // There is no synchronisation since ASP.NET does not provide synchronisation contexts
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.PerSession, // Create a new service for every session
        ConcurrencyMode = ConcurrencyMode.Multiple // Allows the WCF to create a new thread for every incoming call
    )]
    public class MSSClient : IMessagingHubTransportLayerProvider, IMessagingClientCallback {
        /// <summary>
        /// Session ident captured in Initialize; restored on WCF callback threads so received
        /// packets are handled under the same session.
        /// </summary>
        private string sourceThreadIdent;
        /// <summary>
        /// Replaced on every connect; its Closed and Faulted events push the state to Disconnected.
        /// </summary>
        private DuplexChannelFactory<IMessagingHub> dupFactory;
        private IMessagingHub clientProxy;
        private ConnectionStateType connectionState;
        /// <summary>
        /// Set once a channel exists; while false, the monitor loop reconnects and SendPacketRepeat
        /// waits.
        /// </summary>
        private bool clientProxyInitialized;
        /// <summary>
        /// Checked by the monitor loop, SendPacket, SendPacketRepeat and both receive paths; set
        /// only by Dispose.
        /// </summary>
        private bool disposed;
        private object connectionStateChangedLock = new object();
        /// <summary>
        /// Wakes the monitor loop before its timeout; set after failed sends and by
        /// SendPacketRepeat when it needs a connection.
        /// </summary>
        private AutoResetEvent controlConnectionArs = new AutoResetEvent(false);

        public MSSClient() {

        }
        /// <summary>
        /// Runs the same shutdown as Close on the finalizer thread, including the attempt to send
        /// the disconnect packet.
        /// </summary>
        ~MSSClient() {
           ForceCloseProxy();
        }
        #region public class ConnectionStateEventArgs
        /// <summary>
        /// Both states default to Disconnected; the setter of ConnectionState fills them before
        /// raising the event.
        /// </summary>
        public class ConnectionStateChangedEventArgs {
            public ConnectionStateChangedEventArgs() {
                OldState = ConnectionStateType.Disconnected;
                NewState = ConnectionStateType.Disconnected;
            }
            public ConnectionStateType OldState { get; set; }
            public ConnectionStateType NewState { get; set; }
        }
        #endregion

        /// <summary>
        /// Event notifikujuci o zmene stavu pripojenia
        /// </summary>
        public event ConnectionStateChangedEventHandler ConnectionStateChanged;
        public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs e);

        public ConnectionStateType ConnectionState {
            get { return connectionState; }
            // The event args are built under the lock, but the event is raised after the lock is
            // released, so other threads can still change the state while handlers run. The event
            // fires only on a real change, and handler exceptions go to HandleException instead of
            // the code that set the state.
            set {
                ConnectionStateChangedEventArgs e = null;
                lock (connectionStateChangedLock) {
                    if (connectionState != value) {
                        e = new ConnectionStateChangedEventArgs { NewState = value, OldState = connectionState };
                    }
                    connectionState = value;
                }
                if (e != null && ConnectionStateChanged != null) {
                    try {
                        ConnectionStateChanged.Invoke(this, e);
                    } catch (Exception Exc) {
                        GlobalGalviren.HandleException(Exc);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the WCF 'OpenTimeout' and 'CloseTimeout' parameters (see <a
        /// href="http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.binding.opentimeout.aspx">http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.binding.opentimeout.aspx)</a>(5)
        /// </summary>
        public int? OpenTimeout { get; set; }
        /// <summary>
        /// Sets the WCF 'OpenTimeout' and 'CloseTimeout' parameters (see <a
        /// href="http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.binding.opentimeout.aspx">http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.binding.opentimeout.aspx)</a>(5)
        /// </summary>
        public int? CloseTimeout { get; set; }
        /// <summary>
        /// Sets the WCF 'ReceiveTimeout' parameter (see <a
        /// href="http://msdn.microsoft.com/en-us/library/system.servicemodel.nettcpbinding.receivetimeout.aspx">http://msdn.microsoft.com/en-us/library/system.servicemodel.nettcpbinding.receivetimeout.aspx)</a>(1200)
        /// </summary>
        public int? ReceiveTimeout { get; set; }
        /// <summary>
        /// Sets the WCF 'SendTimeout' parameter (see <a
        /// href="http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.binding.sendtimeout.aspx">http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.binding.sendtimeout.aspx)</a>(120)
        /// </summary>
        public int? SendTimeout { get; set; }
        /// <summary>
        /// tumeout na kontrolu pripojenia v sekundach (10s)
        /// </summary>
        public int? ControlConnectionTimeout { get; set; }
        #region public class PacketNotSentException
        /// <summary>
        /// Thrown by LowSendPacket when the proxy is faulted or the callback reports an error;
        /// SendPacketRepeat catches it to retry.
        /// </summary>
        [Serializable]
        public class PacketNotSentException : Exception {
            public PacketNotSentException() { }
            public PacketNotSentException(string message) : base(message) { }
            public PacketNotSentException(string message, Exception inner) : base(message, inner) { }
            protected PacketNotSentException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }
        #endregion

        #region private void InitializeAndConnect()
        /// <summary>
        /// Builds a fresh binding and factory, closes any previous one, opens a channel with this
        /// object as the callback target, and sends the registration packet at once. The state is
        /// Connecting until a send completes or a packet arrives, which is when it becomes
        /// Connected.
        /// </summary>
        private void InitializeAndConnect(string urlAddress) {
            try {
                // Timeouts are in whole seconds, with defaults of 5, 5, 1200 and 120 when the
                // properties are null; the size quotas are all int.MaxValue.
                NetTcpBinding netTcpBinding = new NetTcpBinding(SecurityMode.None) {
                    ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                    MaxBufferPoolSize = 2147483647L,
                    MaxBufferSize = 2147483647,
                    MaxReceivedMessageSize = 2147483647L,
                    OpenTimeout = new TimeSpan(0, 0, OpenTimeout ?? 5),
                    CloseTimeout = new TimeSpan(0, 0, CloseTimeout ?? 5),
                    ReceiveTimeout = new TimeSpan(0, 0, ReceiveTimeout ?? 1200),
                    SendTimeout = new TimeSpan(0, 0, SendTimeout ?? 120)
                };
                if (GlobalGalviren.AspNetBackgroundApp) {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("MSS Server url address {0}", urlAddress));
                }

                urlAddress = urlAddress.Replace("https", "http").Replace("http", "net.tcp");
                if (!urlAddress.EndsWith("/")) { urlAddress += "/"; }
                urlAddress += "MessagingHub.svc";

                EndpointAddress endpointAddress = new EndpointAddress(urlAddress);
                
                //pre istotu sa najskor odpoji...
                ForceCloseProxy();

                // Passing this as the callback instance routes the hub's ReceivePacket and
                // BeginOnReceivePacket calls into this object.
                dupFactory = new DuplexChannelFactory<IMessagingHub>(this, netTcpBinding, endpointAddress);
                dupFactory.Closed += dupFactory_Closed;
                dupFactory.Closing += dupFactory_Closing;
                dupFactory.Opening += dupFactory_Opening;
                dupFactory.Opened += dupFactory_Opened;
                dupFactory.Faulted += dupFactory_Faulted;

                ConnectionState = MSSClient.ConnectionStateType.Connecting;

                dupFactory.Open();
                clientProxy = dupFactory.CreateChannel();
                clientProxyInitialized = true;

                //ihned sa poska registracny packet...
                try {
                    // The registration packet gets only one second to complete. A failure does not
                    // abort initialization; it signals the monitor loop so a reconnect happens
                    // soon.
                    LowSendPacket(GetRegistrationPacketMethod(), new TimeSpan(0, 0, 1));
                } catch (CommunicationObjectFaultedException ex) {
                    if (GlobalGalviren.IsDebugMSS) {
                        GlobalGalviren.HandleException(ex, false, "Inicializácia padla: " + ex.Message, TraceEventType.Warning);
                    }
                    controlConnectionArs.Set();
                } catch (Exception ex) {
                    GlobalGalviren.HandleException(ex);
                    controlConnectionArs.Set();
                }
            } catch (Exception Exc) {
                // Any failure while building or opening the connection leaves the state at
                // Disconnected. The monitor loop retries, because clientProxyInitialized or
                // IsConnected still calls for a reconnect.
                ConnectionState = MSSClient.ConnectionStateType.Disconnected;
                string str = string.Format(Galviren.Properties.Resources.MSS_ConnectionFailed2, urlAddress);

                GlobalGalviren.HandleException(Exc);
                GlobalGalviren.RefreshFunction(false);
            }
        }
        #endregion

        #region private void ForceCloseProxy()
        /// <summary>
        /// If the factory is open, it first sends a clone of the registration packet with
        /// CommandText "disconnect", waiting up to one second. It then tries Close and falls back
        /// to Abort when Close did not succeed. Every exception is swallowed and logged only in MSS
        /// debug mode.
        /// </summary>
        private void ForceCloseProxy() {
            if (dupFactory != null) {
                bool inovkedOk = false;
                try {
                    try {
                        if (IsOpen) {
                            //ukonci iniciativne spojenie..
                            var disconnectPacket = GetRegistrationPacketMethod().Clone();
                            disconnectPacket.CommandText = "disconnect";
                            LowSendPacket(disconnectPacket, TimeSpan.FromMilliseconds(1000));
                        }
                    } catch (Exception ex) {
                        if (GlobalGalviren.IsDebugMSS) {
                            GlobalGalviren.HandleException(ex, false, "Pri snahe o odpojenie: " + ex.Message, TraceEventType.Warning);
                        }
                    }
                    //najslusnejsie je volat close...
                    try {
                        try {
                            try {
                                dupFactory.Close();
                                inovkedOk = true;
                            } catch (CommunicationObjectFaultedException ex) {
                                if (GlobalGalviren.IsDebugMSS) {
                                    GlobalGalviren.HandleException(ex, false, "Pri snahe o close kanála: " + ex.Message, TraceEventType.Warning);
                                }
                            } catch (Exception Exc) {
                                if (GlobalGalviren.IsDebugMSS) {
                                    GlobalGalviren.HandleException(Exc);
                                }
                            }
                        } catch (Exception) {
                        }
                        // Abort tears the factory down without the closing handshake, so a faulted
                        // factory still ends up released.
                        if (!inovkedOk) {
                            dupFactory.Abort();
                        }
                    } catch (CommunicationObjectFaultedException ex) {
                        if (GlobalGalviren.IsDebugMSS) {
                            GlobalGalviren.HandleException(ex, false, "Pri snahe o close kánala: " + ex.Message, TraceEventType.Warning);
                        }
                    } catch (Exception ex) {
                        if (GlobalGalviren.IsDebugMSS) {
                            GlobalGalviren.HandleException(ex, false, "Pri snahe o close kanála: " + ex.Message, TraceEventType.Warning);
                        }
                    }
                } catch (Exception) {
                }
            }
        }
        #endregion

        #region public void Initialize()
        /// <summary>
        /// reconnectIntervalMiliseconds is converted to whole seconds by integer division, so 2500
        /// gives 2 s. Values below 1000 or null keep the 10 s default.
        /// </summary>
        public void Initialize(string serverUrl, Action<string> onReceivePacket, Func<Packet> getRegistrationPacketMethod, int? reconnectIntervalMiliseconds) {
            sourceThreadIdent = ClientSessionManagement.ClientIdentThread;
            OnReceivePacket = onReceivePacket;
            GetRegistrationPacketMethod = getRegistrationPacketMethod;

            if (reconnectIntervalMiliseconds.HasValue && reconnectIntervalMiliseconds.Value>=1000) {
                ControlConnectionTimeout = reconnectIntervalMiliseconds.Value / 1000;
            }

            //injektuje cestu z MSS...
            InitializeAndConnect(serverUrl);

            //vykonava novy task...
            GlobalGalviren.RunTask(() => {
                // Monitor loop state: activeTimeout drops to one second after an error,
                // lastErrorDt and disconnectedIterations drive the back-off, and forceReconnect
                // makes the next pass rebuild the connection.
                TimeSpan controlTimeout = new TimeSpan(0, 0, ControlConnectionTimeout ?? 10);
                TimeSpan activeTimeout = controlTimeout;
                bool forceReconnect = false;
                DateTime? lastErrorDt = null;
                int disconnectedIterations = 0;

                while (!disposed) {
                    try {
                        // Returns either when signalled or when the timeout elapses; both cases
                        // fall through to the same check.
                        controlConnectionArs.WaitOne(activeTimeout);

                        if (lastErrorDt != null) {
                            // Passes are kept at least about a second apart after an error; for
                            // example, 300 ms since the error gives a further 700 ms sleep, while
                            // 950 ms gives none.
                            int msFromLastError = (int)(DateTime.Now - lastErrorDt.Value).TotalMilliseconds;
                            //da timeout vzdy aspon po 1.0sek od posledneho erorru
                            if (msFromLastError < 900) {
                                System.Threading.Thread.Sleep(1000 - msFromLastError);
                            }
                            
                            // After more than 10 failed passes there is an extra back-off of 5 s
                            // times disconnectedIterations / 10, capped at 25 s. For example, 25
                            // failures give 25 / 10 = 2, so 10 s.
                            if (disconnectedIterations > 10) {
                                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format(Galviren.Properties.Resources.MSS_ReconnectingFailed, disconnectedIterations, (5 * Math.Min(5, disconnectedIterations / 10))));
                                System.Threading.Thread.Sleep(5000 * Math.Min(5, disconnectedIterations / 10));
                            }
                        }
                        //koniec
                        if (disposed) {
                            break;
                        }

                        // IsConnected only checks whether the factory is Opened, so a faulted or
                        // closed factory or an earlier send error leads to a full Close and
                        // rebuild.
                        if (forceReconnect || !clientProxyInitialized || !IsConnected) {
                            try {
                                Close();
                            } catch (Exception ex) {
                                GlobalGalviren.HandleException(ex);
                            }

                            InitializeAndConnect(serverUrl);
                            forceReconnect = false;
                            activeTimeout = controlTimeout;

                        } else if (IsConnected) {
                            if (disposed) {
                                break;
                            }
                            // Keepalive: the registration packet is resent every controlTimeout
                            // with a 5 s wait. A pass with no exception clears the error counters.
                            LowSendPacket(GetRegistrationPacketMethod(), new TimeSpan(0, 0, 5));
                            activeTimeout = controlTimeout;                        
                            lastErrorDt = null;
                            disconnectedIterations = 0;
                        }
                    } catch (Exception ex) {
                        // Faulted-channel exceptions are expected while the link is down and are
                        // not logged; every exception still forces a reconnect one second later.
                        if (!(ex is CommunicationObjectFaultedException)) {
                            GlobalGalviren.HandleException(ex);
                        }
                        activeTimeout = TimeSpan.FromMilliseconds(1000);
                        forceReconnect = true;
                        lastErrorDt = DateTime.Now;
                        disconnectedIterations++;
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Returns null without sending once the object is disposed; otherwise the send runs on a
        /// task with a 3 s wait. Errors are logged there and the monitor loop is woken, so the
        /// caller's task does not fault.
        /// </summary>
        public Task SendPacket(Packet packet) {
            if (disposed) {
                if (GlobalGalviren.IsDebugMSS) {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("disposed: {0}", packet.CommandText));
                }
                return null; 
            }
            return GlobalGalviren.RunTask(() => {
                try {
                    SendPacketRepeat(packet, 0, new TimeSpan(0, 0, 3));
                } catch (Exception ex) {
                    GlobalGalviren.HandleException(ex);
                    controlConnectionArs.Set();
                }
            }); 
        }


        /// <summary>
        /// Each level that finds no connection wakes the monitor loop and polls every 400 ms for up
        /// to 5 s before it recurses. Levels 0 and 1 may wait, and level 2 throws, so a packet
        /// waits at most about 10 s. A PacketNotSentException also moves the send to the next
        /// level.
        /// </summary>
        private void SendPacketRepeat(Packet packet, int iterationNo, TimeSpan receiveTimeout) {

            if(iterationNo >= 2) {
                throw new Exception(string.Format("Message '{1}' cannot be sent (iterationNo:{2}). Packet:{0}", packet.Guid, packet.CommandText, iterationNo));
            }

            // The wait is based on ConnectionState, which becomes Connected only after a completed
            // send or a received packet. An open channel alone does not end the wait.
            if (!clientProxyInitialized || ConnectionState != ConnectionStateType.Connected) {
                ConnectionState = ConnectionStateType.Reconnecting;
                controlConnectionArs.Set();
                //timeout
                DateTime now = DateTime.Now;
                while ((DateTime.Now - now).TotalSeconds < 5) {
                    if (disposed) {
                        return;
                    }
                    if (!clientProxyInitialized || ConnectionState!= ConnectionStateType.Connected) {
                        if (GlobalGalviren.IsDebugMSS) {
                            GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("waiting for initialization: {0}", packet.CommandText));
                        }
                        System.Threading.Thread.Sleep(400);
                    } else {
                        if (GlobalGalviren.IsDebugMSS) {
                            GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Initialized: {0}", packet.CommandText));
                        }
                        break;
                    }
                }
            }
            if (disposed) {
                return;
            }
            if (!clientProxyInitialized || ConnectionState != ConnectionStateType.Connected) {
                SendPacketRepeat(packet, ++iterationNo, receiveTimeout);
                return;
            }
            try {
                if (GlobalGalviren.IsDebugMSS && packet.CommandText != "reg") {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("sending: {0} / {1}", packet.CommandText, packet.Guid));
                }
                LowSendPacket(packet, receiveTimeout);
            } catch (PacketNotSentException) { 
                SendPacketRepeat(packet, ++iterationNo, receiveTimeout);
            }
        }



        /// <summary>
        /// Starts an asynchronous send and blocks up to receiveTimeout for its callback. If the
        /// callback has not fired by then, the method returns without an exception; only a faulted
        /// proxy or an error recorded by the callback raises PacketNotSentException.
        /// </summary>
        private void LowSendPacket(Packet packet, TimeSpan receiveTimeout) {
          string srcSession        ;

            string data = packet.Serialize();
            data = Compress(data);     
            AutoResetEvent ars = new AutoResetEvent(false);
            Exception sendError = null;
            try
            {

                if (GlobalGalviren.IsDebugParams("RawMSSLog")) {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Sending: " + data.Replace("\r", "").Replace("\n", "").Replace("\t", ""));
                }

                // The caller's session ident is captured here and restored on the callback thread,
                // which may be a different pool thread.
                srcSession = ClientSessionManagement.ClientIdentThread;
                // The proxy is copied to a local so that Begin and End use the same channel even
                // if a reconnect replaces clientProxy in between.
                IMessagingHub proxy = clientProxy;
                proxy.BeginOnSendPacket(data, delegate (IAsyncResult ar) {
                    if(!string.IsNullOrWhiteSpace(srcSession)) {
                        ClientSessionManagement.SetCurrentSessionId(srcSession);
                    }
                    try {
                        proxy.EndOnSendPacket(ar);
                    } catch (Exception ex) {
                        sendError = ex;
                        ars.Set();
                        return;
                    }
                    // A completed send is the signal that the link works, so the state becomes
                    // Connected here and any waiting SendPacketRepeat can go on.
                    ConnectionState = ConnectionStateType.Connected;
                    ars.Set();

                    if (GlobalGalviren.IsDebugMSS && packet.CommandText != "reg") {
                        GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("received: {0} / {2}", packet.CommandText, null, packet.Guid));
                    }
                }, null);
            } catch (CommunicationObjectFaultedException ex) {
                // Faults containing that server text are logged only in MSS debug mode; all other
                // faults are always logged. Either way the loop is woken and the send fails.
                if (!ex.Message.Contains("The server did not provide a meaningful reply") || GlobalGalviren.IsDebugMSS) {
                    GlobalGalviren.HandleException(ex);
                }
                controlConnectionArs.Set();
                throw new PacketNotSentException();
            }
            ars.WaitOne(receiveTimeout);
            if (sendError != null) {
                controlConnectionArs.Set();
                throw new PacketNotSentException(sendError.Message, sendError);
            }
        }


        #region WCF eventy...
        /// <summary>
        /// A faulted factory forces the state to Disconnected; the monitor loop then sees
        /// IsConnected false and rebuilds.
        /// </summary>
        private void dupFactory_Faulted(object sender, EventArgs e) {
            ConnectionState = ConnectionStateType.Disconnected;
            if (GlobalGalviren.IsDebugMSS) {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - faulted");
            }
        }
        private void dupFactory_Opened(object sender, EventArgs e) {
            if (GlobalGalviren.IsDebugMSS) {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - opened");
            }
        }
        private void dupFactory_Opening(object sender, EventArgs e) {
            if (GlobalGalviren.IsDebugMSS) {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - opening");
            }
        }
        private void dupFactory_Closing(object sender, EventArgs e) {
            if (GlobalGalviren.IsDebugMSS) {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - closing");
            }
        }
        private void dupFactory_Closed(object sender, EventArgs e) {
            ConnectionState = ConnectionStateType.Disconnected;
            if (GlobalGalviren.IsDebugMSS) {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - closed");
            }
        }
        #endregion

        /// <summary>
        /// bez timeoutu, hned skonci
        /// </summary>
        public void Close() {
            ForceCloseProxy();
            ConnectionState = ConnectionStateType.Disconnected;
        }
        /// <summary>
        /// disposed is set first so the monitor loop and pending sends stop instead of reconnecting
        /// after the close.
        /// </summary>
        public void Dispose() {
            disposed = true;
            Close();
            ConnectionState = ConnectionStateType.Disconnected;
        }


        /// <summary>
        /// Reflects only the factory's WCF state; IsConnected, IsListening and IsDisconnected are
        /// all derived from it rather than from ConnectionState.
        /// </summary>
        public bool IsOpen {
            get {
                try {
                    return dupFactory != null && dupFactory.State == CommunicationState.Opened;
                } catch (Exception ex) {
                    GlobalGalviren.HandleException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// If the message contains the marker, the text between its first two occurrences becomes
        /// the message of a new exception that wraps the original. For example, "a|**| text|**| b"
        /// becomes "text". The exception is logged, and logging errors are ignored, before it is
        /// thrown.
        /// </summary>
        internal void ThrowEx(Exception ex) {
            if (ex != null && ex.Message.IndexOf("|**| ") >= 0)
                ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
            try {
                GlobalGalviren.HandleException(ex);
            } catch (Exception) {
            }

            throw ex;
        }

        /// <summary>
        /// Synchronous callback path: the handler runs on the calling WCF thread, and the reply is
        /// always null.
        /// </summary>
        public string ReceivePacket(string packetData) {
            if (disposed) {
                return null;
            }
            OnReceivePacket?.Invoke(packetData);
            return null;
        }


        /// <summary>
        /// Restores the session, marks the link Connected and queues the handler on a separate
        /// task, so the WCF call completes without waiting for it. The IAsyncResult comes from
        /// BeginInvoke on an empty delegate, which lets WCF's callback and EndOnReceivePacket run
        /// normally.
        /// </summary>
        public IAsyncResult BeginOnReceivePacket(string packetData, AsyncCallback callback, object asyncState) {
           
            if(sourceThreadIdent!=null) {
                ClientSessionManagement.SetCurrentSessionId(sourceThreadIdent);
            }

            ConnectionState = ConnectionStateType.Connected;
            packetData = Decompress(packetData);

            if (GlobalGalviren.IsDebugParams("RawMSSLog")) {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "Receiving: " + packetData.Replace("\r", "").Replace("\n", "").Replace("\t", ""));
            }
            if (!disposed) { 
                if (OnReceivePacket != null) {
                    GlobalGalviren.RunTask(() => {
                        OnReceivePacket?.Invoke(packetData);
                    });
                }
            }
            Action<string> act = new Action<string>((string fake) => {/*nothing*/});
            var result = act.BeginInvoke("", callback, asyncState);
            return result;
        }
        public void EndOnReceivePacket(IAsyncResult result) {
            // Expects the result produced by BeginOnReceivePacket; it recovers the delegate from
            // the AsyncResult to call EndInvoke on it.
            var act = (((System.Runtime.Remoting.Messaging.AsyncResult)result)).AsyncDelegate as Action<string>;
            act.EndInvoke(result);
        }

        public bool IsListening => IsOpen;

        /// <summary>
        /// Connecting is set while a connection is built, Connected after a completed send or a
        /// received packet, and Reconnecting by SendPacketRepeat while it waits for the link.
        /// </summary>
        public enum ConnectionStateType {
            Disconnected,
            Connecting,
            Connected,
            Reconnecting
        }

        public bool IsConnected => IsOpen;

        public bool IsDisconnected => !IsOpen;

        private Action<string> OnReceivePacket { get; set; }
        private Func<Packet> GetRegistrationPacketMethod { get; set; }

        /// <summary>
        /// Both return the input unchanged, so the serialized packet text is sent and received as
        /// is.
        /// </summary>
        public string Compress(string data) {          
            return data;
        }

        public string Decompress(string data) {
            return data;
        }
    }

    #region MessagingSystemException
    /// <summary>
    /// Despite its name this is a plain data holder, not an Exception; the constructor sets the
    /// level to Error.
    /// </summary>
    public class MessagingSystemException {
        public MessagingSystemException(string message) {
            Message = message;
            EventType = TraceEventType.Error;
        }

        public string Message { get; set; }
        public TraceEventType EventType { get; set; }
    }
    #endregion
}
