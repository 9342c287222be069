/*
 * Connects a client or server process to a remote messaging hub, registers with it, and turns
 * incoming packets into state updates, job executions and events. Initialize creates an MSSClient
 * transport once and hands it two callbacks: one parses each received string and routes it through
 * ReceivePacket, and one builds a "reg" registration packet. ReceivePacket first stores the server
 * state and this client's state carried by the packet, logs any state transition, and then
 * branches on CommandText to handle answers, exceptions, jobs, registration replies or unknown
 * commands. Jobs run through POSServerBase and their results go back to the sender's client key.
 * Every outgoing packet is built by NewPacket, and Dispose detaches the transport so later sends
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MessagingServerHub
    {
        /// <summary>
        /// Carries the destination group the hub assigns in reply to a GetFreeDestinationGroup
        /// request.
        /// </summary>
        public class ClientRegistrationSucessfullEventArgs
        {
            public string NewDestinationGroup { get; set; }
        }
        public delegate void ClientRegistrationSucessfullEventHandler(object sender, ClientRegistrationSucessfullEventArgs e);
        /// <summary>
        /// Raised synchronously inside ReceivePacket when a "get-free-destination-group" packet
        /// arrives and its data holds a "new-destination-group" entry.
        /// </summary>
        public event ClientRegistrationSucessfullEventHandler ClientRegistrationSucessfullEvent;

        /// <summary>
        /// Used by Initialize when the serverUrl argument is null or empty.
        /// </summary>
        public const string DefaultMirovikServerUrl = "https://pos-messaging.example:8080/";

        /// <summary>
        /// Replaced whenever an incoming packet carries ServerState and never cleared; it stays
        /// null until the first such packet.
        /// </summary>
        private ServerStateData mssServerStateData = null;

        /// <summary>
        /// Set only through UpdateClientState, from the entry under ClientKey in an incoming
        /// packet; null before that.
        /// </summary>
        private ClientStateData clientState = null;

        /// <summary>
        /// Built lazily by the InterestGroups getter unless a list is assigned first.
        /// </summary>
        private List<string> interestGroups = null;

        /// <summary>
        /// Last state that was logged, so only transitions are reported. In embedded mode it is
        /// compared with POSServerState, otherwise with ClientState.ClientKeyState. Both kinds of
        /// value share this one field.
        /// </summary>
        private ClientState lastState = Galviren.ClientState.None;

        /// <summary>
        /// Invoked for packets whose CommandText matches no known command. Each handler is started
        /// with BeginInvoke and is not awaited.
        /// </summary>
        public List<Action<Packet>> UnknownJobReceiveHandler = new List<Action<Packet>>();

        /// <summary>
        /// A null or empty key is rejected because the key stamps every outgoing packet and selects
        /// this client's entry in incoming state. ClientStateUpdateTime starts at construction even
        /// though ClientState is still null.
        /// </summary>
        public MessagingServerHub(string clientKey)
        {
            if (string.IsNullOrEmpty(clientKey))
                throw new ArgumentNullException("clientKey");

            this.ClientKey = clientKey;

            ClientStateUpdateTime = DateTime.Now;
        }

        public string ClientKey { get; set; }

        /// <summary>
        /// Null before Initialize and after Dispose. In that state the connection flags read false
        /// and InvokeSendPacket returns null.
        /// </summary>
        internal IMessagingHubTransportLayerProvider TransportProvider { get; private set; }

        public ServerStateData MMSServerStateData
        {
            get { return this.mssServerStateData; }
            set { this.mssServerStateData = value; }
        }

        /// <summary>
        /// Looks up the POS server's destination group in the latest client state. It returns None
        /// when no group is set, as in server mode, or when the state has no entry for that group.
        /// </summary>
        public ClientState POSServerState
        {
            get
            {
                if (!string.IsNullOrEmpty(this.POSServerDestinationGroup))
                {
                    if (this.ClientState.DestinationGroupsState.ContainsKey(this.POSServerDestinationGroup))
                        return this.ClientState.DestinationGroupsState[this.POSServerDestinationGroup];
                }

                return Galviren.ClientState.None;
            }
        }

        /// <summary>
        /// When there is no entry, a new empty dictionary is returned on every call, so writes to
        /// it are not kept.
        /// </summary>
        public IDictionary<string, object> POSServerStateValues
        {
            get
            {
                if (!string.IsNullOrEmpty(this.POSServerDestinationGroup))
                {
                    if (this.ClientState.DestinationGroupsStateValues.ContainsKey(this.POSServerDestinationGroup))
                        return this.ClientState.DestinationGroupsStateValues[this.POSServerDestinationGroup];
                }

                return new Dictionary<string, object>();
            }
        }

        public ClientStateData ClientState
        {
            get
            {
                return this.clientState;
            }
        }

        public DateTime ClientStateUpdateTime { get; private set; }

        /// <summary>
        /// Every client state change goes through here so the timestamp moves with it.
        /// </summary>
        private void UpdateClientState(ClientStateData clientState)
        {
            this.clientState = clientState;
            ClientStateUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Set only by Initialize in client mode; it stays null when IsServer is true.
        /// </summary>
        public string POSServerDestinationGroup { get; private set; }

        /// <summary>
        /// On first read the getter creates the list and, for a client, adds
        /// POSServerDestinationGroup as it is at that moment. Reading it before Initialize
        /// therefore stores null, and a later Initialize does not change the stored value.
        /// Assigning null makes the next read rebuild the list.
        /// </summary>
        public List<string> InterestGroups
        {
            get
            {
                if (this.interestGroups == null)
                {
                    this.interestGroups = new List<string>();

                    if (!this.IsServer)
                        interestGroups.Add(this.POSServerDestinationGroup);
                }

                return this.interestGroups;
            }

            set
            {
                this.interestGroups = value;
            }
        }

        public bool IsServer { get; set; }

        /// <summary>
        /// Returns the same value as IsConnected.
        /// </summary>
        public bool IsLisening
        {
            get
            {
                return TransportProvider == null ? false : TransportProvider.IsConnected;
            }
        }

        public bool IsConnected
        {
            get
            {
                return TransportProvider == null ? false : TransportProvider.IsConnected;
            }
        }

        /// <summary>
        /// Also false when there is no transport, so IsConnected and IsDisconnected can both be
        /// false at once.
        /// </summary>
        public bool IsDisconnected
        {
            get
            {
                return TransportProvider == null ? false : TransportProvider.IsDisconnected;
            }
        }

        /// <summary>
        /// The property is cleared before disposal, so sends made in the meantime see no transport
        /// and return null. The old provider is disposed on a background task and any exception it
        /// throws is swallowed. A second call does nothing, and afterwards Initialize may be called
        /// again.
        /// </summary>
        public void Dispose()
        {
            if (TransportProvider != null)
            {
                IMessagingHubTransportLayerProvider tempTransportProvider = TransportProvider;

                TransportProvider = null;

                GlobalGalviren.RunTask(() =>
                {
                    try
                    {
                        tempTransportProvider.Dispose();
                    }
                    catch (Exception) { }
                });
            }
        }

        /// <summary>
        /// The guard relies on TransportProvider being null. The MSSClient is created before the
        /// try block, so even if transport initialization fails, a second call still throws.
        /// Transport errors are reported through HandleException and are not rethrown to the
        /// caller.
        /// </summary>
        public void Initialize(bool isServer, string destinationGroup, Nullable<int> reconnectIntervalMiliseconds, string serverUrl, POSClientConfig config)
        {
            if(TransportProvider != null)
            {
                throw new Exception("Calling initialization is not allowed twice or more times.");
            }

            TransportProvider = new MSSClient();

            this.IsServer = isServer;

            if(!isServer)
            {
                POSServerDestinationGroup = destinationGroup;
            }

            try
            {
                if (string.IsNullOrEmpty(serverUrl))
                    serverUrl = DefaultMirovikServerUrl;

                serverUrl = serverUrl.Trim();

                // The second callback builds the same "reg" packet as RegisterToHub, through
                // NewPacket.
                TransportProvider.Initialize(serverUrl, (packetData) =>
                {
                    ReceivePacket(packetData);
                },
                () =>
                {
                    Packet packet = NewPacket();

                    packet.CommandText = "reg";

                    return packet;
                }, reconnectIntervalMiliseconds);
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false);
            }
        }

        /// <summary>
        /// A null deserialization result is turned into an exception, so the report includes the
        /// raw packet text.
        /// </summary>
        private void ReceivePacket(string packetData)
        {
            try
            {
                Packet packet = Packet.Deserialize(packetData);

                if (packet == null)
                    throw new Exception("Packet data hasn't valid format.");

                ReceivePacket(packet);
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false, packetData);
            }
        }

        /// <summary>
        /// State is applied before the command dispatch, so every handler and event sees the values
        /// just received. Any failure, including a missing data key, is reported together with the
        /// packet and does not escape.
        /// </summary>
        private void ReceivePacket(Packet packet)
        {
            try
            {
                if (packet == null)
                    throw new Exception("Packet data hasn't valid format.");

                if (packet.ServerState != null)
                    MMSServerStateData = packet.ServerState;

                // Only this client's entry is used. If it asks for reregistration, a "reg" packet
                // is sent at once.
                if (packet.ClientsState != null && packet.ClientsState.ContainsKey(ClientKey))
                {
                    UpdateClientState(packet.ClientsState[ClientKey]);

                    if (this.ClientState.ReregistrationRequired)
                        RegisterToHub();
                }

                // Because lastState starts at None, the first state other than None gets logged.
                // For example, repeated packets carrying the same state log only once, and
                // "(conf)" is appended while reregistration is required.
                if (GlobalGalviren.Embedded)
                {
                    if (lastState != POSServerState)
                    {
                        GlobalGalviren.HandleMessage(System.Diagnostics.TraceEventType.Information, string.Format("{0} (v{1}):{2}. {3} POS Server: {4} {5}", MMSServerStateData.ServerName, MMSServerStateData.ServerVersion, MMSServerStateData.ServerState, this.ClientState.ClientKeyState, POSServerState.ToString(), this.ClientState.ReregistrationRequired ? "(conf)" : ""), false);

                        lastState = POSServerState;
                    }
                }
                else
                {
                    if (lastState != this.ClientState.ClientKeyState)
                    {
                        GlobalGalviren.HandleMessage(System.Diagnostics.TraceEventType.Information, string.Format("{0} (v{1}):{2}. {3} {4}", MMSServerStateData.ServerName, MMSServerStateData.ServerVersion, MMSServerStateData.ServerState, this.ClientState.ClientKeyState, this.ClientState.ReregistrationRequired ? "(conf)" : ""), false);
                        lastState = this.ClientState.ClientKeyState;
                    }
                }

                // "state-request" is answered by registering again. Both exception commands share
                // one handler. "state-info" needs nothing beyond the state updates above, and any
                // other command goes to UnknownJobReceiveHandler.
                switch (packet.CommandText)
                {
                    case "state-request":
                        RegisterToHub();
                        break;

                    case "answer":
                        ReceiveAnswer(packet);
                        break;

                    case "mss-exception":
                        ReceiveException(packet);
                        break;

                    case "galviren-exception":
                        ReceiveException(packet);
                        break;

                    case "job":
                        ReceiveJob(packet);
                        break;

                    case "get-free-destination-group":
                        {
                            // If the "new-destination-group" key is missing, the indexer throws,
                            // the outer catch reports it, and the event is not raised.
                            GlobalGalviren.ServerManager.LogAction(string.Format(Properties.Resources.MSS_NewRegistration, ((Dictionary<string, Object>)packet.Data)["new-destination-group"].ToString()));

                            if (this.ClientRegistrationSucessfullEvent != null)
                                this.ClientRegistrationSucessfullEvent(this, new ClientRegistrationSucessfullEventArgs { NewDestinationGroup = ((Dictionary<string, Object>)packet.Data)["new-destination-group"].ToString() });

                            break;
                        }

                    case "state-info":
                        break;
                    default:
                        ReceiveUnknownJob(packet);
                        break;
                }
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false, packet);
            }
        }

        /// <summary>
        /// The returned Task is ignored by every caller in this class, so send failures are not
        /// observed here.
        /// </summary>
        private Task InvokeSendPacket(Packet packet)
        {
            if (TransportProvider == null)
                return null;

            return TransportProvider.SendPacket(packet);
        }

        /// <summary>
        /// For a normal answer ex is null. For an exception reply, job may be null.
        /// </summary>
        public delegate void ReceiveAnswerEventHandler(Packet packet, GalvirenJob job, GalvirenException ex);

        public event ReceiveAnswerEventHandler ReceiveAnswerEvent;

        /// <summary>
        /// A packet is accepted only when it is addressed to ClientKey or to the configured
        /// MirovikDestinationGroup. Other packets are dropped, with a log entry only in MSS debug
        /// mode. The answer arrives as a base64 job under "answer", the same key SendAnswer writes.
        /// </summary>
        private void ReceiveAnswer(Packet packet)
        {
            try
            {
                if (!packet.DestinationGroups.Contains(this.ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.MirovikDestinationGroup))
                {
                    if (GlobalGalviren.IsDebugMSS)
                        GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + ToolsLocal.Join(packet.DestinationGroups, ","), false);

                    return;
                }

                GalvirenJob job2 = GalvirenJob.DeserializeFromBase64(((Dictionary<string, Object>)packet.Data)["answer"].ToStringOrDefault(), System.Text.Encoding.Default);

                if (ReceiveAnswerEvent != null)
                    ReceiveAnswerEvent(packet, job2, null);
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false, packet);
            }
        }

        /// <summary>
        /// This reads the "job" and "galviren-exception" keys that SendException writes, plus an
        /// optional MessagingSystemException object under "mss-exception". When only that object is
        /// present, a GalvirenException is built from its event type and message. If the result has
        /// no job and no TaskGuid, it goes to the general message log; otherwise it reaches
        /// ReceiveAnswerEvent. For example, a packet with only an "mss-exception" entry and no job
        /// has a null TaskGuid and is logged.
        /// </summary>
        private void ReceiveException(Packet packet)
        {
            try
            {
                if (!packet.DestinationGroups.Contains(this.ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.MirovikDestinationGroup))
                {
                    if (GlobalGalviren.IsDebugMSS)
                        GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + ToolsLocal.Join(packet.DestinationGroups, ","), false);
                    return;
                }

                MessagingSystemException mssException = (packet.Data.TryGetValue("mss-exception", out object mss) ? mss : null) as MessagingSystemException;
                GalvirenJob job2 = GalvirenJob.DeserializeFromBase64(((Dictionary<string, Object>)packet.Data)["job"].ToStringOrDefault(), System.Text.Encoding.Default);

                GalvirenException ex = GalvirenException.DeserializeFromBase64(((Dictionary<string, Object>)packet.Data)["galviren-exception"].ToStringOrDefault(), System.Text.Encoding.Default);

                if (mssException != null && ex == null)
                {
                    ex = new GalvirenException
                    {
                        EventType = mssException.EventType,
                        Message = mssException.Message
                    };
                }

                if (job2 == null && string.IsNullOrEmpty(ex.TaskGuid))
                    GlobalGalviren.HandleMessage(ex.EventType, ex.Message, false, false, MessagingServer.DeviceCode, packet);
                else if (ReceiveAnswerEvent != null)
                    ReceiveAnswerEvent(packet, job2, ex);
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false, packet);
            }
        }

        /// <summary>
        /// Unlike the answer handlers, this one logs dropped packets even outside debug mode. When
        /// the local PomServerUrl is empty, it is taken from the packet and saved, and any failure
        /// there is ignored. The answer reuses the job's TaskGuid so the requester can match it. If
        /// execution throws, an exception packet goes to the sender and no answer follows.
        /// ShowProgress(0) runs in every case.
        /// </summary>
        private void ReceiveJob(Packet packet)
        {
            try
            {
                if (!packet.DestinationGroups.Contains(this.ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.MirovikDestinationGroup))
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + ToolsLocal.Join(packet.DestinationGroups, ","), false);

                    return;
                }

                if (string.IsNullOrEmpty(GlobalGalviren.Config.PomServerUrl))
                {
                    try
                    {
                        GlobalGalviren.Config.PomServerUrl = ((Dictionary<string, Object>)packet.Data)["PomServerUrl"].ToString();
                        GlobalGalviren.Config.Save();
                    }
                    catch (Exception) { }
                }

                GalvirenJob job = GalvirenJob.DeserializeFromBase64(((Dictionary<string, Object>)packet.Data)["job"].ToString(), System.Text.Encoding.Default);

                GalvirenJob jobAnswer = new GalvirenJob
                {
                    TaskGuid = job.TaskGuid
                };

                LogClientRequest("");

                try
                {
                    // Answers are sent by default. Only asynchronous display commands skip them.
                    // For example, an async SendXml with Command DisplayTotal is executed but not
                    // answered, while the same command without IsAsync is answered.
                    bool serverAnswerRequired = true;

                    try
                    {
                        LogClientRequest(string.Format(Properties.Resources.MSS_ActionInProgress, packet.SourceClientKey, job.TaskGuid));

                        if (job.CommandName == "SendXml")
                        {
                            if(job.JobData != null)
                            {
                                // The job is marked as coming from the messaging server before
                                // execution.
                                job.JobData.SourceServerType = CommServerType.MirovikServer;

                                if (job.JobData.IsAsync)
                                {
                                    if (job.JobData.Command.HasValue)
                                    {
                                        switch (job.JobData.Command.Value)
                                        {
                                            case Command.DisplaySaleItem:
                                            case Command.DisplayClear:
                                            case Command.DisplayShowText:
                                            case Command.DisplayTotal:
                                            case Command.DisplayBill:
                                                serverAnswerRequired = false;
                                                break;
                                        }
                                    }
                                }
                            }

                            jobAnswer.ServerAnswer = POSServerBase.JobExecute(job.JobData, null, true);
                        }
                        else if (job.CommandName == "JobCancel")
                        {
                            jobAnswer.ServerAnswer = POSServerBase.JobCancel(job.JobData, true);
                        }
                        else if (job.CommandName == "TestServer")
                        {
                            if (job.JobData != null)
                                job.JobData.SourceServerType = CommServerType.MirovikServer;

                            jobAnswer.ServerState = POSServerBase.TestServerDevice(job.JobData, true);
                        }
                        else if (job.CommandName == "GetServerAppVersion")
                        {
                            jobAnswer.ServerState = new ServerState
                            {
                                DeviceType = DeviceType.None,
                                ServerVersion = GlobalGalviren.GalvirenVersion
                            };
                        }
                        else
                            throw new Exception(string.Format("Unknown command name {0}.", job.CommandName));
                    }
                    catch (Exception e)
                    {
                        GlobalGalviren.HandleException(e, false, packet);

                        SendException(packet.SourceClientKey, job, new GalvirenException
                        {
                            EventType = TraceEventType.Error,
                            Message = e.Message,
                            TaskGuid = job.TaskGuid
                        });

                        return;
                    }

                    if (serverAnswerRequired)
                    {
                        SendAnswer(packet.SourceClientKey, jobAnswer);
                    }
                }
                finally
                {
                    GlobalGalviren.ShowProgress(0);
                }
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false, packet);
            }
        }

        /// <summary>
        /// Each handler is started asynchronously, and the method returns without waiting for any
        /// of them.
        /// </summary>
        private void ReceiveUnknownJob(Packet packet)
        {
            foreach (Action<Packet> act in UnknownJobReceiveHandler)
            {
                act.BeginInvoke(packet, null, null);
            }
        }

        /// <summary>
        /// Addresses the POS server's destination group, which is null in server mode.
        /// </summary>
        private Packet NewPacket()
        {
            return NewPacket(POSServerDestinationGroup);
        }

        /// <summary>
        /// Each packet gets a new Guid and fresh Data and StateValues dictionaries. The optional
        /// keys added here ("KelpDBGuid", "InterestGroups", "PomServerUrl", "SubscribedGroups")
        /// differ from the "job", "answer" and "galviren-exception" keys callers add later, so
        /// Dictionary.Add does not collide. Reading InterestGroups here creates that list if it
        /// does not exist yet.
        /// </summary>
        private Packet NewPacket(string destinationGroup)
        {
            Packet packet = new Packet
            {
                Guid = System.Guid.NewGuid().ToString(),
                DestinationGroups = new List<string>() { destinationGroup.TrimOrDefault() },
                Data = new Dictionary<string, object>(),
                StateValues = new Dictionary<string, object>(),
                CommandText = "",
                CreationTime = DateTime.Now,
                SourceClientKey = ClientKey.TrimOrDefault(),
                ClientAppType = 11000,
                ClientVersion = GlobalGalviren.GalvirenVersion
            };

            if (!string.IsNullOrEmpty(GlobalGalviren.KelpDBGuid))
                packet.Data.Add("KelpDBGuid", GlobalGalviren.KelpDBGuid);

            if (InterestGroups != null && InterestGroups.Count > 0)
                packet.Data.Add("InterestGroups", ToolsLocal.Join(InterestGroups, ";"));

            if (!string.IsNullOrEmpty(GlobalGalviren.Config.PomServerUrl))
                packet.Data.Add("PomServerUrl", GlobalGalviren.Config.PomServerUrl);

            // In server mode the packet also reports the subscribed group and the GUIDs of queued
            // jobs, joined with ';'.
            if (this.IsServer)
            {
                packet.Data.Add("SubscribedGroups", GlobalGalviren.Config.MirovikDestinationGroup.TrimOrDefault());
                packet.StateValues.Add("EnqueuedJobs", ToolsLocal.Join(GlobalGalviren.ServerManager.JobQueue.EnqueuedGuids, ";"));
            }

            return packet;
        }

        /// <summary>
        /// Called on demand, when the hub sends "state-request", and when client state asks for
        /// reregistration.
        /// </summary>
        public void RegisterToHub()
        {
            Packet packet = NewPacket();

            packet.CommandText = "reg";

            InvokeSendPacket(packet);
        }

        /// <summary>
        /// The requester's client key is used as the destination group, so the answer goes to that
        /// one client.
        /// </summary>
        private void SendAnswer(string destinationClientKey, GalvirenJob job)
        {
            Packet packet = NewPacket(destinationClientKey);

            packet.CommandText = "answer";

            packet.Data.Add("answer", job.SerializeToBase64(System.Text.Encoding.Default));

            InvokeSendPacket(packet);
        }       

        /// <summary>
        /// Sent to POSServerDestinationGroup. The reply comes back as an "answer" or an exception
        /// packet and is surfaced through ReceiveAnswerEvent.
        /// </summary>
        public void SendJob(GalvirenJob job)
        {
            Packet packet = NewPacket();
            
            packet.CommandText = "job";
            packet.Data.Add("job", job.SerializeToBase64(System.Text.Encoding.Default));

            InvokeSendPacket(packet);
        }

        /// <summary>
        /// Both job and exception are base64-encoded under the keys that ReceiveException reads.
        /// </summary>
        public void SendException(string destinationClientKey, GalvirenJob job, GalvirenException ex)
        {
            Packet packet = NewPacket(destinationClientKey);

            packet.CommandText = "galviren-exception";
            packet.Data.Add("job", job.SerializeToBase64(System.Text.Encoding.Default));
            packet.Data.Add("galviren-exception", ex.SerializeToBase64(System.Text.Encoding.Default));

            InvokeSendPacket(packet);
        }

        /// <summary>
        /// The reply is handled in ReceivePacket, which raises ClientRegistrationSucessfullEvent
        /// with the assigned group.
        /// </summary>
        public void GetFreeDestinationGroup()
        {
            Packet packet = NewPacket();

            packet.CommandText = "get-free-destination-group";

            InvokeSendPacket(packet);
        }
        
        /// <summary>
        /// A hub instance that receives "state-request" responds by calling RegisterToHub.
        /// </summary>
        public void InvokeControlClientActivity()
        {
            Packet packet = NewPacket();

            packet.CommandText = "state-request";

            InvokeSendPacket(packet);
        }

        /// <summary>
        /// When an ASP.NET request context exists, the remote host address is put in front of the
        /// message, since the format places argument 1 first. Logging errors are reported and never
        /// thrown.
        /// </summary>
        private void LogClientRequest(string message)
        {
            try
            {
                if(System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Request != null)
                {
                    message = string.Format("{1}: {0}", message, System.Web.HttpContext.Current.Request.UserHostAddress);
                }

                GlobalGalviren.ServerManager.LogAction(message);
            }
            catch (Exception e)
            {
                GlobalGalviren.HandleException(e, false, message);
            }
        }
    }
}
