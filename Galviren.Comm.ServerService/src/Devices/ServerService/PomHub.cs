/*
 * Authenticates SignalR callers by a key sent in a request header, binds each connection to a
 * SignalR POS client output device whose communicator is a PomClient, and routes the packets that
 * client sends to it. Every hub entry point first raises the static init and hub-initialize
 * events, then resolves the key through GetOutputDevice. That method searches the configured
 * devices and, failing that, asks subscribers of HubClientVerifyAccess. An instance header ties
 * each PomClient to one server instance through its shared IsServerConnected and ServerInstance
 * state. Rejected connections are sent a "disconnect" packet about a second later by
 * ClientDisconnect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Galviren;
using Galviren.ProcessingData;

namespace Galviren.Devices.ServerService
{
    public class PomHub : Hub
    {
        /// <summary>
        /// Passed as deviceCode to every HandleException and HandleMessage call here, so these log
        /// entries can be told apart from other devices'.
        /// </summary>
        private static string DeviceCode = "PomHub";

        #region Handlers

        public delegate void HubClientConnectionInitHandler(object sender, HubClientConnectionInitArgs e);

        /// <summary>
        /// Static, so one subscription covers every hub instance and every connection; it is raised
        /// on each hub call, not only on connect.
        /// </summary>
        public static event HubClientConnectionInitHandler HubClientConnectionInit;

        public class HubClientConnectionInitArgs
        {
            public Microsoft.AspNet.SignalR.Hubs.HubCallerContext Context { get; set; }
        }

        /// <summary>
        /// Exceptions thrown by subscribers are discarded without logging, so the hub call goes on.
        /// </summary>
        public static void OnHubClientConnectionInit(object sender, HubClientConnectionInitArgs e)
        {
            try
            {
                HubClientConnectionInit?.Invoke(sender, e);
            }
            catch (Exception)
            {

            }
        }

        public delegate void HubClientVerifyAccessHandler(object sender, HubClientVerifyAccessHandlerArgs e);

        /// <summary>
        /// Consulted only when no configured device matches the key; handlers admit the client by
        /// setting AllowClient to true.
        /// </summary>
        public static event HubClientVerifyAccessHandler HubClientVerifyAccess;

        public class HubClientVerifyAccessHandlerArgs
        {
            public string AccessToken;
            /// <summary>
            /// Nullable so "not decided" differs from "denied"; GetOutputDevice admits the client
            /// only on an explicit true.
            /// </summary>
            public bool? AllowClient;
            /// <summary>
            /// Optional; when a handler admits the client but leaves this null, GetOutputDevice
            /// creates a device with AddPOSServerClientDevice.
            /// </summary>
            public OutputDevice Device { get; set; }
        }

        /// <summary>
        /// Subscriber exceptions are logged, and the args keep whatever earlier handlers set before
        /// the throw, so a prior approval still counts.
        /// </summary>
        internal static void OnHubClientVerifyAccess(object sender, HubClientVerifyAccessHandlerArgs e)
        {
            try
            {
                HubClientVerifyAccess?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, ex.Message, System.Diagnostics.TraceEventType.Error, deviceCode: DeviceCode);
            }
        }

        #endregion

        #region Client Connect

        /// <summary>
        /// Runs first in Ping, Packet and the connect, reconnect and disconnect overrides, so
        /// subscribers can rely on being notified before any key check.
        /// </summary>
        void StartConnection()
        {
            PomHub.OnHubClientConnectionInit(this, new HubClientConnectionInitArgs() { Context = Context });
            GlobalGalviren.GalvirenEvents.OnHubInitialize(this, new GalvirenGlobalEvents.HubInitializeArgs());
        }

        public void Ping()
        {
            this.StartConnection();
            GlobalGalviren.ServerManager.LogAction($"Client ping: {Context.ConnectionId}");
        }

        /// <summary>
        /// The device is resolved before the payload is parsed, so a caller with an unknown key is
        /// dropped without logging the payload.
        /// </summary>
        public void Packet(string packetData)
        {
            this.StartConnection();

            string clientKey = this.GetAuthorizationKeyFromHeader();

            OutputDevice device = this.GetOutputDevice(clientKey);
            if (device == null)
            {
                return;
            }

            Packet packet = null;

            try
            {
                // A null result and a thrown parse error both end in the same log entry carrying
                // the raw packetData, then the method returns.
                packet = Galviren.Packet.Deserialize(packetData);
                if (packet == null)
                {
                    throw new Exception("Packet data hasn't valid format.");
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, ex.Message, System.Diagnostics.TraceEventType.Error, deviceCode: DeviceCode, objs: new[] { packetData });
            }

            if (packet == null)
            {
                return;
            }

            try
            {
                // GetOutputDevice returns only devices whose communicator is a PomClient, so the
                // casts in these cases yield a non-null client.
                switch (packet.CommandText)
                {
                    case "answer":
                        (device.POSClient.Communicator as PomClient).PomHub_ReceiveAnswerEvent(packet);
                        break;

                    case "job-status":
                        (device.POSClient.Communicator as PomClient).PomHub_ReceiveStatusEvent(packet);
                        break;

                    case "disconnect":
                        GlobalGalviren.ServerManager.LogAction($"Client {Context.ConnectionId} ({clientKey}), sent command: {packet.CommandText}");
                        break;

                    case "galviren-exception":
                        // The client sends its exception base64-encoded under the
                        // "galviren-exception" data key; it is logged with its own event type and
                        // the whole packet attached.
                        GalvirenException sex = GalvirenException.DeserializeFromBase64(packet.Data["galviren-exception"].ToStringOrDefault());
                        GlobalGalviren.HandleMessage(sex.EventType, sex.Message, false, false, DeviceCode, new[] { packet });
                        break;

                    case "status":
                        (device.POSClient.Communicator as PomClient).SetDevicesSates(packet);
                        break;

                    // Accepted with no action so that it is not logged as an unknown command.
                    case "job-cancel":
                        break;

                    default:
                        GlobalGalviren.ServerManager.LogAction($"Client {Context.ConnectionId} ({clientKey}), sent unknow command: {packet.CommandText}");
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, ex.Message, System.Diagnostics.TraceEventType.Error, deviceCode: DeviceCode);
            }
        }

        /// <summary>
        /// The client is asked to leave by a "disconnect" packet whose "text" entry holds the
        /// message; it is sent about one second after this handler has returned.
        /// </summary>
        void ClientDisconnect(string connectionId, string message, string clientKey)
        {
            GlobalGalviren.ServerManager.LogAction($"Client disconnect command: {connectionId} ({(string.IsNullOrWhiteSpace(clientKey) ? "empty" : clientKey)}), msg:{message}");
            Packet packet = new Packet()
            {
                Guid = Guid.NewGuid().ToString(),
                CommandText = "disconnect",
                Data = new Dictionary<string, object>(),
                CreationTime = DateTime.Now,
            };
            packet.Data.Add("text", message);
            // Sent on a background task so the caller is not blocked by the one-second sleep.
            GlobalGalviren.RunTask(() =>
            {
                Thread.Sleep(1000);
                Clients.Client(connectionId).Invoke("Packet", packet.Serialize());
            });
        }

        /// <summary>
        /// Unlike OnConnected, this override does not add the connection to groups again, and an
        /// instance mismatch is skipped without a disconnect packet or event.
        /// </summary>
        public override Task OnReconnected()
        {
            this.StartConnection();

            string clientKey = this.GetAuthorizationKeyFromHeader();
            if (string.IsNullOrEmpty(clientKey))
            {
                this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_NotAuthKey, clientKey);
                return base.OnReconnected();
            }

            GlobalGalviren.ServerManager.LogAction($"Client reconnected: {Context.ConnectionId} ({clientKey})");

            OutputDevice clientDevice = this.GetOutputDevice(clientKey);
            if (clientDevice != null)
            {
                string serverInstance = this.GetServerInstanceFromHeader();
                if (string.IsNullOrEmpty(serverInstance))
                {
                    this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_NotServerInstance, clientKey);
                    return base.OnReconnected();
                }
                else
                {
                    var pclient = clientDevice.POSClient.Communicator as PomClient;

                    // Claims the client when it is not marked connected, has no recorded instance,
                    // or has the same one; for example a client held by instance A reconnecting
                    // with header B is left as it is.
                    if (!pclient.IsServerConnected || string.IsNullOrEmpty(pclient.ServerInstance) || pclient.ServerInstance == serverInstance)
                    {
                        pclient.ServerInstance = serverInstance;
                        pclient.IsServerConnected = true;
                        this.OnConnectedDevice(clientDevice, clientKey, true);
                    }
                }
            }
            else
            {
                this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_BadAuthKey, clientKey);
            }

            return base.OnReconnected();
        }

        /// <summary>
        /// A missing key, unknown key, missing instance header or instance conflict each end with a
        /// delayed disconnect packet, and base.OnConnected still runs.
        /// </summary>
        public override Task OnConnected()
        {
            this.StartConnection();

            string clientKey = this.GetAuthorizationKeyFromHeader();
            if (string.IsNullOrEmpty(clientKey))
            {
                this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_NotAuthKey, clientKey);
                return base.OnConnected();
            }
            GlobalGalviren.ServerManager.LogAction($"Client connected: {Context.ConnectionId} ({clientKey})");

            OutputDevice clientDevice = GetOutputDevice(clientKey);
            if (clientDevice != null)
            {
                string serverInstance = this.GetServerInstanceFromHeader();

                if (string.IsNullOrEmpty(serverInstance))
                {
                    this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_NotServerInstance, clientKey);
                    return base.OnConnected();
                }
                else
                {
                    var pclient = clientDevice.POSClient.Communicator as PomClient;

                    // For example, if the PomClient is connected under instance A and this
                    // connection sends B, it is rejected; if it sends A again it is accepted and
                    // joined to its groups.
                    if (pclient.IsServerConnected == true && !string.IsNullOrEmpty(pclient.ServerInstance) && pclient.ServerInstance != serverInstance)
                    {
                        this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_BadServerInstaceConfig, clientKey);
                        return base.OnConnected();
                    }
                    else
                    {
                        pclient.ServerInstance = serverInstance;
                        pclient.IsServerConnected = true;
                        // Groups are joined before the connected event, so subscribers can address
                        // the device group at once.
                        this.AddClientToGroups(Context.ConnectionId, clientKey);
                        this.OnConnectedDevice(clientDevice, clientKey, false);
                    }
                }
            }
            else
            {
                this.ClientDisconnect(Context.ConnectionId, Galviren.Properties.Resources.MSS_BadAuthKey, clientKey);
            }

            return base.OnConnected();
        }

        /// <summary>
        /// Joins a group named by the device key and one named by the configured server client key,
        /// so the server can reach one device or every client.
        /// </summary>
        void AddClientToGroups(string connectionId, string clientKey)
        {
            this.AddClientToGroup(connectionId, clientKey);
            this.AddClientToGroup(connectionId, this.appDomain);
        }

        /// <summary>
        /// Unlike removal, no exception is caught here, so a failure in Groups.Add leaves
        /// OnConnected before the connected event is raised.
        /// </summary>
        void AddClientToGroup(string connectionId, string clientKey)
        {
            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction($"Client adding to group: {clientKey}");
            }

            Groups.Add(connectionId, clientKey);

            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction($"Client added to group: {clientKey}");
            }
        }

        void RemoveClientFromGroups(string connectionId, string clientKey)
        {
            this.RemoveClientFromGroup(connectionId, clientKey);
            this.RemoveClientFromGroup(connectionId, this.appDomain);
        }

        /// <summary>
        /// Errors are swallowed, and logged only in debug mode, so a failed removal does not stop
        /// OnDisconnected from releasing the client.
        /// </summary>
        void RemoveClientFromGroup(string connectionId, string clientKey)
        {
            try
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Client removing from group: {clientKey}");
                }

                Groups.Remove(connectionId, clientKey);

                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Client removed from group: {clientKey}");
                }
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Client removed from group: {clientKey} failed, {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The configured server client key: used as the shared group name and, in
        /// ReconnectAllClients, accepted as a key that needs no device.
        /// </summary>
        string appDomain => GlobalGalviren.Config.ServerClientKey;

        /// <summary>
        /// Only a disconnect with stopCalled releases the client; a timeout is just logged and
        /// leaves IsServerConnected and ServerInstance set, so OnConnected keeps rejecting other
        /// instances.
        /// </summary>
        public override Task OnDisconnected(bool stopCalled)
        {
            this.StartConnection();
            string clientKey = this.GetAuthorizationKeyFromHeader();

            if (stopCalled)
            {
                GlobalGalviren.ServerManager.LogAction($"Client disconnected: {Context.ConnectionId} ({clientKey})");
                if (!string.IsNullOrEmpty(clientKey))
                {
                    OutputDevice clientDevice = GetOutputDevice(clientKey);
                    if (clientDevice != null)
                    {
                        string serverInstance = this.GetServerInstanceFromHeader();
                        var pclient = clientDevice.POSClient.Communicator as PomClient;

                        // Without an instance header the client is not released, but the
                        // disconnected event below is still raised.
                        if (!string.IsNullOrEmpty(serverInstance))
                        {
                            if (string.IsNullOrEmpty(pclient.ServerInstance) || pclient.ServerInstance == serverInstance)
                            {
                                this.RemoveClientFromGroups(Context.ConnectionId, clientKey);
                                pclient.ServerInstance = String.Empty;
                                pclient.IsServerConnected = false;
                            }
                        }
                        this.OnDisconnectedDevice(clientDevice, clientKey);
                    }
                }
            }
            else
            {
                GlobalGalviren.ServerManager.LogAction($"Client timeout: {Context.ConnectionId} ({clientKey})");
            }
            return base.OnDisconnected(stopCalled);
        }

        #endregion

        #region IPOSServerDeviceSynchronization

        /// <summary>
        /// The caller must present either the server client key or a device key, and this works
        /// only when AspNetBackgroundApp is set; returns true only when the call is passed to a
        /// PomClient.
        /// </summary>
        public bool ReconnectAllClients(int milisecondToReconnect = 10000)
        {
            string clientKey = this.GetAuthorizationKeyFromHeader();
            if (string.IsNullOrEmpty(clientKey) || (clientKey != this.appDomain && this.GetOutputDevice(clientKey) == null))
            {
                return false;
            }
            if (GlobalGalviren.AspNetBackgroundApp)
            {
                // Takes the first SignalR POS client device found, not the caller's own device, to
                // reach the PomClient that reconnects the clients.
                OutputDevice device = GlobalGalviren.OutputDevices?.Where(x => x.ConfigDevice?.DeviceType == DeviceType.POSClient && (x.ConfigDevice?.ConfigDeviceInternal as POSClientConfig)?.ClientType == CommClientType.SignalR).FirstOrDefault();
                if (device != null)
                {
                    if ((device.POSClient?.Communicator) is PomClient)
                    {
                        (device.POSClient?.Communicator as PomClient).PomHub_ReconnectAllClients(milisecondToReconnect);
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Utils

        /// <summary>
        /// POS-Authorization takes precedence over Authorization; after unescaping, the first four
        /// characters are removed, so "Key%20abc1" becomes "Key abc1" and yields "abc1".
        /// </summary>
        private string GetAuthorizationKeyFromHeader()
        {
            string posKey = this.Context.Request.Headers.Get("POS-Authorization");
            if (string.IsNullOrWhiteSpace(posKey))
            {
                posKey = this.Context.Request.Headers.Get("Authorization");
            }
            // Values shorter than five characters cannot leave a non-empty key after the
            // four-character prefix is removed, so they count as absent.
            if (string.IsNullOrWhiteSpace(posKey) || posKey.Length < 5)
            {
                return String.Empty;
            }
            string posToken = System.Uri.UnescapeDataString(posKey).Substring(4);
            if (string.IsNullOrWhiteSpace(posToken) || posToken.Length < 1)
            {
                return String.Empty;
            }

            return posToken;
        }

        /// <summary>
        /// Returns an empty string when neither instance header has at least 16 characters or when
        /// unescaping fails, so callers need only test for empty.
        /// </summary>
        private string GetServerInstanceFromHeader()
        {
            string instanceID = String.Empty;

            try
            {
                instanceID = System.Uri.UnescapeDataString(this.Context.Request.Headers.Get("POS-InstanceID") ?? String.Empty);
                if (string.IsNullOrWhiteSpace(instanceID))
                {
                    instanceID = System.Uri.UnescapeDataString(this.Context.Request.Headers.Get("InstanceID") ?? String.Empty);
                }

                if (string.IsNullOrWhiteSpace(instanceID) || instanceID.Length < 16)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                instanceID = String.Empty;
            }

            return instanceID;
        }

        /// <summary>
        /// Looks the key up among SignalR POS client configs by ClientKey, then falls back to the
        /// verify-access event; each rejection is logged and returns null.
        /// </summary>
        private OutputDevice GetOutputDevice(string clientKey)
        {
            if (string.IsNullOrWhiteSpace(clientKey))
            {
                GlobalGalviren.ServerManager.LogAction($"Client {Context.ConnectionId}, no authkey");
                return null;
            }

            OutputDevice device = GlobalGalviren.OutputDevices.Where(x => x.ConfigDevice?.DeviceType == DeviceType.POSClient && (x.ConfigDevice?.ConfigDeviceInternal as POSClientConfig)?.ClientType == CommClientType.SignalR && (x.ConfigDevice?.ConfigDeviceInternal as POSClientConfig).ClientKey == clientKey)?.FirstOrDefault();

            if (device == null)
            {
                HubClientVerifyAccessHandlerArgs args = new HubClientVerifyAccessHandlerArgs() { AccessToken = clientKey };
                PomHub.OnHubClientVerifyAccess(this, args);

                if (args?.AllowClient == true)
                {
                    // A device supplied by the handler wins; otherwise one is created for the key.
                    device = args?.Device ?? GlobalGalviren.AddPOSServerClientDevice(clientKey);
                }
            }

            // Devices from config, a handler or creation all pass this check, so callers may cast
            // the communicator to PomClient.
            if (device == null || device.POSClient?.Communicator is PomClient == false)
            {
                GlobalGalviren.ServerManager.LogAction($"Client {Context.ConnectionId}, device not found, key {clientKey}");
                return null;
            }
            return device;
        }

        /// <summary>
        /// The reconnect flag tells subscribers whether the call came from OnReconnected (true) or
        /// OnConnected (false).
        /// </summary>
        private void OnConnectedDevice(OutputDevice device, string clientKey, bool reconnect)
        {
            GlobalGalviren.GalvirenEvents.OnHubDeviceConnected(this, new GalvirenGlobalEvents.HubDeviceConnecArgs() { Device = device, ClientKey = clientKey, IsReconnect = reconnect });
        }

        /// <summary>
        /// The args here leave IsReconnect unset.
        /// </summary>
        private void OnDisconnectedDevice(OutputDevice device, string clientKey)
        {
            GlobalGalviren.GalvirenEvents.OnHubDeviceDisconnected(this, new GalvirenGlobalEvents.HubDeviceConnecArgs() { Device = device, ClientKey = clientKey });
        }

        #endregion
    }
}
