// A stand-in for the cloud relay ("lorviTo Cloud", MSS) that 005's MSSClient talks to; not the real service.
// A WCF duplex service over net.tcp on 127.0.0.1 at /MessagingHub.svc: clients send packets (JSON) with
// OnSendPacket and get packets pushed through the OnReceivePacket callback. It registers each client by its
// key ("reg" with SubscribedGroups of a server and InterestGroups of a client), routes "job"/"state-request"
// to the servers of the destination groups and "answer"/"galviren-exception" to the client keys named, and
// keeps the state it sends back with every pushed packet: per client its key state, the state of each group
// it is interested in (online while a server of the group is connected, offline once it left, not found if
// none ever served it) and the group server's last state values (EnqueuedJobs).
using System.ServiceModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galviren.Stubs.Relay
{
    // One-way here: Mono's service side takes the next message on the session as the reply, which may be
    // the client's next packet; the client's reply comes in as OnReceivePacketResponse and is dropped.
    [ServiceContract(Name = "IMessagingClientCallback", Namespace = "http://tempuri.org/")]
    public interface IRelayCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnReceivePacket(string packetData);
    }

    [ServiceContract(Name = "IMessagingHub", Namespace = "http://tempuri.org/", CallbackContract = typeof(IRelayCallback), SessionMode = SessionMode.Allowed)]
    public interface IRelayHub
    {
        [OperationContract]
        string OnSendPacket(string packetData);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IMessagingClientCallback/OnReceivePacketResponse")]
        void OnReceivePacketResponse();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RelayHub : IRelayHub, IDisposable
    {
        // Numbers of the client's ClientState enum.
        const int NotFound = 1, Online = 2, Offline = 3;

        class Client
        {
            public IRelayCallback Callback;
            public bool Connected;
            public List<string> Subscribed = new List<string>(), Interests = new List<string>();
            public JObject StateValues = new JObject();
        }

        readonly Dictionary<string, Client> clients = new Dictionary<string, Client>(StringComparer.OrdinalIgnoreCase);
        readonly ServiceHost host;

        public int Port { get; }

        /// <summary>
        /// A group's state as the relay's operator set it (e.g. 4 deactivated, 5 blocked), over the computed one.
        /// </summary>
        public Dictionary<string, int> SetStates { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Every packet the relay got, in order (command text and source key), for the tests to read.
        /// </summary>
        public List<string> Received { get; } = new List<string>();

        public RelayHub(int port)
        {
            Port = port;
            host = new ServiceHost(this, new Uri($"net.tcp://127.0.0.1:{port}/"));
            host.AddServiceEndpoint(typeof(IRelayHub), new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max }, "MessagingHub.svc");
            host.Open();
        }

        public string OnSendPacket(string packetData)
        {
            JObject packet = JObject.Parse(packetData);
            string key = (string)packet["SourceClientKey"] ?? "", command = (string)packet["CommandText"];
            List<string> groups = packet["DestinationGroups"]?.ToObject<List<string>>() ?? new List<string>();
            var data = packet["Data"] as JObject ?? new JObject();
            List<string> touched;
            lock (clients)
            {
                Received.Add(command + " " + key);
                if (!clients.TryGetValue(key, out Client client))
                    clients[key] = client = new Client();
                client.Callback = OperationContext.Current.GetCallbackChannel<IRelayCallback>();
                client.Connected = command != "disconnect";
                if (command == "reg")
                {
                    client.Subscribed = Split(data["SubscribedGroups"]);
                    client.Interests = Split(data["InterestGroups"]);
                    client.StateValues = packet["StateValues"] as JObject ?? new JObject();
                }
                // Who hears of it: the sender, the servers of the groups a job or state request is for, the
                // client keys an answer is for; after a (dis)connect of a server, the clients of its groups.
                touched = new List<string> { key };
                if (command == "job" || command == "state-request")
                    touched.AddRange(clients.Where(c => c.Value.Connected && c.Value.Subscribed.Intersect(groups, StringComparer.OrdinalIgnoreCase).Any()).Select(c => c.Key));
                else if (command == "answer" || command == "galviren-exception")
                    touched.AddRange(groups.Where(clients.ContainsKey));
                if (client.Subscribed.Count > 0 && (command == "reg" || command == "disconnect"))
                    touched.AddRange(clients.Where(c => c.Value.Interests.Intersect(client.Subscribed, StringComparer.OrdinalIgnoreCase).Any()).Select(c => c.Key));
                touched = touched.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }
            foreach (string to in touched)
            {
                // The sender gets the state only; the others get the packet.
                Push(to, to != key ? packet : new JObject { ["CommandText"] = "state-info", ["DestinationGroups"] = new JArray(to) });
            }
            return null;
        }

        public void OnReceivePacketResponse()
        {
        }

        static List<string> Split(JToken value) => ((string)value ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        int GroupState(string group)
        {
            if (SetStates.TryGetValue(group, out int set))
                return set;
            List<Client> servers = clients.Values.Where(c => c.Subscribed.Contains(group, StringComparer.OrdinalIgnoreCase)).ToList();
            return servers.Any(c => c.Connected) ? Online : servers.Count > 0 ? Offline : NotFound;
        }

        void Push(string to, JObject packet)
        {
            string text;
            IRelayCallback callback;
            lock (clients)
            {
                Client client = clients[to];
                if (!client.Connected)
                    return;
                callback = client.Callback;
                var copy = (JObject)packet.DeepClone();
                copy["ServerState"] = new JObject { ["ServerName"] = "relay stand-in", ["ServerVersion"] = "1.0", ["ServerState"] = "running" };
                copy["ClientsState"] = new JObject
                {
                    [to] = new JObject
                    {
                        ["ClientKeyState"] = Online,
                        ["DestinationGroupsState"] = new JObject(client.Interests.Select(g => new JProperty(g, GroupState(g)))),
                        ["DestinationGroupsStateValues"] = new JObject(client.Interests.Select(g => new JProperty(g,
                            clients.Values.FirstOrDefault(c => c.Connected && c.Subscribed.Contains(g, StringComparer.OrdinalIgnoreCase))?.StateValues ?? new JObject()))),
                    }
                };
                text = copy.ToString(Formatting.None);
            }
            // Not on the caller's call: a client may be the one waiting for this reply.
            Task.Run(() =>
            {
                try { callback.OnReceivePacket(text); }
                catch (Exception) { lock (clients) clients[to].Connected = false; }
            });
        }

        public void Dispose()
        {
            try { host.Close(TimeSpan.FromSeconds(2)); }
            catch (Exception) { host.Abort(); }
        }
    }
}
