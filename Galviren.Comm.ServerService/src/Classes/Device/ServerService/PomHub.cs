/*
 * Implements a SignalR hub through which remote POS clients authenticate, connect, exchange
 * serialized packets and disconnect. Each entry point first calls StartConnection to raise the
 * static init events, then reads the client key and server instance ID from request headers.
 * GetOutputDevice maps the key to an OutputDevice whose communicator is a PomClient, falling back
 * to the HubClientVerifyAccess event for unknown keys. Connection state lives on that PomClient
 * (ServerInstance, IsServerConnected) rather than on the hub, so OnConnected, OnReconnected and
 * OnDisconnected read and update it to bind a device to one server instance at a time.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Galviren.Classes;
using Galviren.Classes.Config;
using Galviren.Classes.Device;
using Galviren.Classes.ProcessingData;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Galviren.Classes.GalvirenGlobalEvents;

namespace Galviren.Classes.Device.ServerService
{
    /// <summary>
    /// Because SignalR creates a hub instance per call, nothing is kept in fields here; shared
    /// state lives in the static events, GlobalGalviren and each device's PomClient.
    /// </summary>
    public class PomHub : Hub
    {

        /// <summary>
        /// Carries the caller context to HubClientConnectionInit subscribers each time a hub entry
        /// point runs.
        /// </summary>
        public class HubClientConnectionInitArgs
        {
            public HubCallerContext Context { get; set; }
        }

        public delegate void HubClientConnectionInitHandler(object sender, HubClientConnectionInitArgs e);
        /// <summary>
        /// Static, so one subscriber list is shared by every hub instance and every connection.
        /// </summary>
        public static event HubClientConnectionInitHandler HubClientConnectionInit;
        public static void OnHubClientConnectionInit(object sender, HubClientConnectionInitArgs e)
        {
            // Any exception thrown by a subscriber is swallowed without being logged, so a failing
            // subscriber cannot stop the hub method that raised the event.
            try
            {
                if (HubClientConnectionInit != null)
                    HubClientConnectionInit(sender, e);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Subscribers decide on an unknown key by setting AllowClient to true and optionally
        /// supplying Device; leaving AllowClient null or false denies the client.
        /// </summary>
        public class HubClientVerifyAccessHandlerArgs
        {
            public string AccessToken;
            public OutputDevice Device { get; set; }
            public bool? AllowClient;
        }

        public delegate void HubClientVerifyAccessHandler(object sender, HubClientVerifyAccessHandlerArgs e);

        public static event HubClientVerifyAccessHandler HubClientVerifyAccess;
        /// <summary>
        /// Unlike OnHubClientConnectionInit, subscriber exceptions here are reported through
        /// GlobalGalviren.HandleException, and the args then keep whatever values were set before
        /// the failure.
        /// </summary>
        internal static void OnHubClientVerifyAccess(object sender, HubClientVerifyAccessHandlerArgs e)
        {
            try
            {
                if (HubClientVerifyAccess != null)
                    HubClientVerifyAccess(sender, e);
            }
            catch (Exception exc) { GlobalGalviren.HandleException(exc, false); }
        }

        /// <summary>
        /// Initialize All combine with this hub
        /// </summary>
        private void StartConnection()
        {
            // Runs at the start of Ping, Packet, OnConnected, OnReconnected and OnDisconnected, so
            // both events fire on every call, not only on the first connection.
            OnHubClientConnectionInit(this, new HubClientConnectionInitArgs() { Context = this.Context });

            GlobalGalviren.GalvirenEvents.OnHubInitialize(this, new HubInitializeArgs());
        }


        /// <summary>
        /// Only raises the init events and logs the connection ID; it does no authentication.
        /// </summary>
        public void Ping()
        {
            StartConnection();

            GlobalGalviren.ServerManager.LogAction(string.Format("Client ping: {0}", Context.ConnectionId));
        }

        /// <summary>
        /// Entry point for all client messages: the sender is authenticated by header key on every
        /// call, and packets from unknown keys are dropped silently.
        /// </summary>
        public void Packet(string packetData)
        {
            StartConnection();



            // GetOutputDevice only returns devices whose communicator is a PomClient, which is
            // what makes the PomClient casts in the switch below non-null.
            string clientKey = GetAuthorizationKeyFromHeader();
            OutputDevice outputDevice = GetOutputDevice(clientKey);
            if (outputDevice == null)
            {
                return;
            }


            // Deserialization failures and a null result both end up here with packet still null,
            // so the method returns after the exception, including the raw packetData, has been
            // reported.
            Packet packet = null;
            try
            {
                packet = global::Galviren.Classes.ProcessingData.Packet.Deserialize(packetData);
                if (packet == null)
                {
                    throw new Exception("Packet data hasn't valid format.");
                }
            }
            catch (Exception exc)
            {
                GlobalGalviren.HandleException(exc, false, packetData);
            }
            if (packet == null)
            {
                return;
            }
            try
            {

                // Routes on CommandText: answers, job statuses and device states go to the
                // device's PomClient, "disconnect" and unknown commands are only logged, and
                // "galviren-exception" is re-raised as a local message.
                switch (packet.CommandText)
                {
                    case "answer":
                        {
                            (outputDevice.POSClient.Communicator as PomClient).PomHub_ReceiveAnswerEvent(packet);
                        }
                        break;
                    case "job-status":
                        (outputDevice.POSClient.Communicator as PomClient).PomHub_ReceiveStatusEvent(packet);
                        break;
                    case "disconnect":
                        GlobalGalviren.ServerManager.LogAction(string.Format("Client {0} ({2}), sent command: {1}", Context.ConnectionId, packet.CommandText, clientKey));
                        break;
                    // exceptions
                    case "galviren-exception":
                        // The exception arrives as a Base64 string under the "galviren-exception"
                        // data key and is decoded back into an object whose EventType and Message
                        // are passed to HandleMessage.
                        var ex = GalvirenMirovikException.DeserializeFromBase64(packet.Data["galviren-exception"].ToStringOrDefault());
                        GlobalGalviren.HandleMessage(ex.EventType, ex.Message, false, false, packet);
                        break;
                    case "status":
                        (outputDevice.POSClient.Communicator as PomClient).SetDevicesSates(packet);
                        break;
                    default:
                        GlobalGalviren.ServerManager.LogAction(string.Format("Client {0} ({2}), sent unknow command: {1}", Context.ConnectionId, packet.CommandText, clientKey));
                        break;
                }
            }
            catch (Exception exc)
            {
                // Errors from any command handler are reported against the specific device rather
                // than globally.
                outputDevice.HandleException(exc, false);
            }


        }

        /// <summary>
        /// Inform client it's invalid 
        /// </summary>
        private void ClientDisconnect(string connectionId, string message, string clientKey)
        {
            // Does not close the connection itself; it only logs and sends the client a
            // "disconnect" packet whose "text" entry carries the reason.
            GlobalGalviren.ServerManager.LogAction(string.Format("Client disconnect command: {0} ({2}), msg:{1}", connectionId, message, string.IsNullOrWhiteSpace(clientKey) ? "empty" : clientKey));

            Packet packet = new Packet()
            {
                Guid = Guid.NewGuid().ToString(),
                CommandText = "disconnect",
                Data = new Dictionary<string, object>(),
                CreationTime = DateTime.Now
            };
            packet.Data.Add("text", message);
            // The send runs on a background task after a one second sleep, so the calling hub
            // method returns without waiting for the packet to go out.
            GlobalGalviren.RunTask(() =>
            {
                Thread.Sleep(1000);
                Clients.Client(connectionId).Packet(packet.Serialize());
            });
        }

        /// <summary>
        /// Repeats the OnConnected checks, but a device bound to a different server instance is
        /// left untouched with no disconnect packet, and group membership is not added again.
        /// </summary>
        public override Task OnReconnected()
        {
            StartConnection();

            string clientKey = GetAuthorizationKeyFromHeader();
            if (string.IsNullOrEmpty(clientKey))
            {
                ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_NotAuthKey, clientKey);
                return base.OnReconnected();
            }
            GlobalGalviren.ServerManager.LogAction(string.Format("Client reconnected: {0} ({1})", Context.ConnectionId, clientKey));


            OutputDevice outputDevice = GetOutputDevice(clientKey);
            if (outputDevice != null)
            {
                string serverInstanceID = GetServerInstanceFromHeader();
                if (string.IsNullOrEmpty(serverInstanceID))
                {
                    ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_NotServerInstance, clientKey);
                    return base.OnReconnected();
                }

                PomClient pomClient = (outputDevice.POSClient.Communicator as PomClient);
                // Takes over the device when it is not connected, has no recorded instance, or is
                // already bound to this same instance; otherwise the reconnect is ignored.
                if (!pomClient.IsServerConnected || string.IsNullOrEmpty(pomClient.ServerInstance) || pomClient.ServerInstance == serverInstanceID)
                {
                    pomClient.ServerInstance = serverInstanceID;
                    pomClient.IsServerConnected = true;

                    // The true flag marks the HubDeviceConnected event as a reconnect.
                    OnConnectedDevice(outputDevice,clientKey,true);
                }


            }
            else
            {
                ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_BadAuthKey, clientKey);
            }


            return base.OnReconnected();
        }

        /// <summary>
        /// Validates the key, resolves the device and requires a server instance ID before binding;
        /// each failure sends a disconnect packet with a resource message naming the reason.
        /// </summary>
        public override Task OnConnected()
        {
            StartConnection();

            string clientKey = GetAuthorizationKeyFromHeader();
            if (string.IsNullOrEmpty(clientKey))
            {
                ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_NotAuthKey, clientKey);
                return base.OnConnected();
            }
            GlobalGalviren.ServerManager.LogAction(string.Format("Client connected: {0} ({1})", Context.ConnectionId, clientKey));


            OutputDevice outputDevice = GetOutputDevice(clientKey);
            if (outputDevice != null)
            {
                string serverInstanceID = GetServerInstanceFromHeader();
                if (string.IsNullOrEmpty(serverInstanceID))
                {
                    ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_NotServerInstance, clientKey);
                    return base.OnConnected();
                }

                PomClient pomClient = (outputDevice.POSClient.Communicator as PomClient);
                // A device already connected under a different non-empty instance ID rejects the
                // new connection, so one device key is served by one server instance at a time.
                if (pomClient.IsServerConnected && !string.IsNullOrEmpty(pomClient.ServerInstance) && pomClient.ServerInstance != serverInstanceID)
                {
                    ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_BadServerInstaceConfig, clientKey);
                }
                else
                {
                    pomClient.ServerInstance = serverInstanceID;
                    pomClient.IsServerConnected = true;

                    // Group membership is only added here, after the instance check has passed.
                    AddClientToGroups(Context.ConnectionId, clientKey);

                    OnConnectedDevice(outputDevice, clientKey, false);
                }




            }
            else
            {
                ClientDisconnect(Context.ConnectionId, Properties.Resources.MSS_BadAuthKey, clientKey);
            }


            return base.OnConnected();
        }

        /// <summary>
        /// Joins the connection to a group named by its own key and to the shared group named by
        /// appDomain, so messages can target one device or every client.
        /// </summary>
        private void AddClientToGroups(string connectionId, string clientKey)
        {
            AddClientToGroup(connectionId, clientKey);
            // appDomain reads the configured ServerClientKey, so all clients join that same group.
            AddClientToGroup(connectionId, appDomain);
        }
        private void AddClientToGroup(string connectionId, string clientKey)
        {
            if (GlobalGalviren.IsDebugMode) { GlobalGalviren.ServerManager.LogAction(string.Format("Client adding to group: {0}", clientKey)); }
            Groups.Add(connectionId, clientKey);
            if (GlobalGalviren.IsDebugMode) { GlobalGalviren.ServerManager.LogAction(string.Format("Client added to group: {0}", clientKey)); }
        }

        private void RemoveClientFromGroups(string connectionId, string clientKey)
        {
            RemoveClientFromGroup(connectionId, clientKey);
            RemoveClientFromGroup(connectionId, appDomain);
        }
        /// <summary>
        /// Failures to leave a group are caught and only logged in debug mode, so disconnect
        /// handling continues.
        /// </summary>
        private void RemoveClientFromGroup(string connectionId, string clientKey)
        {
            try
            {
                if (GlobalGalviren.IsDebugMode) { GlobalGalviren.ServerManager.LogAction(string.Format("Client removing from group: {0}", clientKey)); }
                Groups.Remove(connectionId, clientKey);
                if (GlobalGalviren.IsDebugMode) { GlobalGalviren.ServerManager.LogAction(string.Format("Client removed from group: {0}", clientKey)); }
            }
            catch (Exception e)
            {
                if (GlobalGalviren.IsDebugMode) { GlobalGalviren.ServerManager.LogAction(string.Format("Client removed from group: {0} failed, {1}", clientKey, e.Message)); }
            }
        }


        /// <summary>
        /// Also used by ReconnectAllClients as a key that is accepted without a matching device.
        /// </summary>
        private string appDomain
        {
            get { return GlobalGalviren.Config.ServerClientKey; }
        }


        /// <summary>
        /// A stop requested by the client clears the device binding; a timeout (stopCalled false)
        /// is only logged and leaves ServerInstance and IsServerConnected unchanged.
        /// </summary>
        public override Task OnDisconnected(bool stopCalled)
        {
            StartConnection();

            string clientKey = GetAuthorizationKeyFromHeader();
            if (stopCalled)
            {
                GlobalGalviren.ServerManager.LogAction(string.Format("Client disconnected: {0} ({1})", Context.ConnectionId, clientKey));

                if (!string.IsNullOrEmpty(clientKey))
                {
                    OutputDevice outputDevice = GetOutputDevice(clientKey);
                    if (outputDevice != null)
                    {
                        string serverInstanceID = GetServerInstanceFromHeader();

                        PomClient pomClient = (outputDevice.POSClient.Communicator as PomClient);
                        if (!string.IsNullOrEmpty(serverInstanceID))
                        {
                            // The binding is cleared only when the disconnecting connection owns
                            // it, that is its instance ID matches or none is recorded, so a stale
                            // connection cannot unbind a device now served by another instance.
                            if (string.IsNullOrEmpty(pomClient.ServerInstance) || pomClient.ServerInstance == serverInstanceID)
                            {
                                RemoveClientFromGroups(Context.ConnectionId, clientKey);

                                pomClient.ServerInstance = string.Empty;
                                pomClient.IsServerConnected = false;
                            }
                        }

                        // Raised for any resolved device, even when the instance check above kept
                        // the binding in place.
                        OnDisconnectedDevice(outputDevice, clientKey);
                    }
                }

            }
            else
            {
                GlobalGalviren.ServerManager.LogAction(string.Format("Client timeout: {0} ({1})", Context.ConnectionId, clientKey));
            }

            return base.OnDisconnected(stopCalled);
        }

        /// <summary>
        /// Prefers the POS-Authorization header and falls back to Authorization; the first four
        /// characters of the unescaped value are dropped, so "Tok xyz1" yields "xyz1".
        /// </summary>
        private string GetAuthorizationKeyFromHeader()
        {
            string values = Context.Request.Headers.Get("POS-Authorization");
            if (string.IsNullOrWhiteSpace(values))
            {
                values = Context.Request.Headers.Get("Authorization");
            }
            // Values shorter than five characters cannot leave at least one character after the
            // four-character cut and are treated as no key.
            if (string.IsNullOrWhiteSpace(values) || values.Length < 5)
            {
                return string.Empty;
            }
            string token = Uri.UnescapeDataString(values).Substring(4);
            if (string.IsNullOrWhiteSpace(token) || token.Length < 1)
            {
                return string.Empty;
            }
            return token;
        }


        /// <summary>
        /// Returns an empty string for a missing or whitespace ID, for one shorter than 16
        /// characters, and for any unescaping error, so callers only need an IsNullOrEmpty check.
        /// </summary>
        private string GetServerInstanceFromHeader()
        {
            string result = string.Empty;
            try
            {
                result = Uri.UnescapeDataString(Context.Request.Headers.Get("POS-InstanceID") ?? string.Empty);
                if (string.IsNullOrWhiteSpace(result)) { result = Uri.UnescapeDataString(Context.Request.Headers.Get("InstanceID") ?? string.Empty); }
                if (string.IsNullOrWhiteSpace(result) || result.Length < 16) { throw new Exception(); }
            }
            catch (Exception) { result = string.Empty; }
            return result;
        }



        /// <summary>
        /// Return device correspodning to the given clientKey
        /// </summary>
        private OutputDevice GetOutputDevice(string clientKey)
        {


            // Resolution order is configured device first, then the HubClientVerifyAccess event;
            // null is returned, with a log entry, when neither yields a device with a PomClient
            // communicator.
            if (string.IsNullOrWhiteSpace(clientKey))
            {
                GlobalGalviren.ServerManager.LogAction(string.Format("Client {0}, no authkey", Context.ConnectionId));
                return null;
            }

            // Find the output device
            OutputDevice outputDevice = GlobalGalviren.OutputDevices.Where(x => x.ConfigDevice?.DeviceType == DeviceType.POSServer && (x.ConfigDevice.ConfigDeviceInternal as POSClientConfig)?.ClientType == POSClientType.POMHub && (x.ConfigDevice.ConfigDeviceInternal as POSClientConfig)?.ClientKey == clientKey).FirstOrDefault();
            if (outputDevice == null)
            {
                HubClientVerifyAccessHandlerArgs args = new HubClientVerifyAccessHandlerArgs() { AccessToken = clientKey };
                OnHubClientVerifyAccess(this, args);
                // Only an explicit true admits the client; when no Device is supplied, a new POS
                // server client device is created for the key.
                if (args?.AllowClient == true)
                {
                    outputDevice = args?.Device ?? GlobalGalviren.AddPOSServerClientDevice(clientKey);
                }

                if (outputDevice == null)
                {
                    GlobalGalviren.ServerManager.LogAction(string.Format("Client {0}, device not found, key {1}", Context.ConnectionId, clientKey));
                    return null;
                }
            }
            // Devices with any other communicator are rejected, which lets every caller cast
            // Communicator to PomClient without a null check.
            if (!(outputDevice.POSClient?.Communicator is PomClient))
            {
                GlobalGalviren.ServerManager.LogAction(string.Format("Client {0}, device not found, key {1}", Context.ConnectionId, clientKey));
                return null;
            }


            return outputDevice;
        }

        /// <summary>
        /// Forwards the connect to GlobalGalviren's HubDeviceConnected event with the device, key
        /// and reconnect flag.
        /// </summary>
        private void OnConnectedDevice(OutputDevice device, string clientKey, bool reconnect)
        {
            GlobalGalviren.GalvirenEvents.OnHubDeviceConnected(this, new HubDeviceConnecArgs() { Device = device, ClientKey = clientKey, IsReconnect = reconnect });
        }
        private void OnDisconnectedDevice(OutputDevice device, string clientKey)
        {
            GlobalGalviren.GalvirenEvents.OnHubDeviceDisconnected(this, new HubDeviceConnecArgs() { Device = device, ClientKey = clientKey });
        }


        /// <summary>
        /// Reconnect all client
        /// </summary>
        public bool ReconnectAllClients(int milisecondToReconnect = 10000)
        {
            // The caller must present either the shared appDomain key or a key that resolves to a
            // device; otherwise false is returned without doing anything.
            string clientKey = GetAuthorizationKeyFromHeader();
            if (string.IsNullOrEmpty(clientKey) || (clientKey != appDomain && GetOutputDevice(clientKey) == null))
            {
                return false;
            }
            // Runs only when the app is an ASP.NET background app, and acts on the first POMHub
            // device found rather than on the caller's device, passing the delay (10000 ms by
            // default) to its PomClient.
            if (GlobalGalviren.AspNetBackgroundApp)
            {
                // Find the output device
                OutputDevice outputDevice = GlobalGalviren.OutputDevices?.Where(x => x.ConfigDevice?.DeviceType == DeviceType.POSServer && (x.ConfigDevice.ConfigDeviceInternal as POSClientConfig)?.ClientType == POSClientType.POMHub).FirstOrDefault();
                if (outputDevice != null)
                {
                    if (outputDevice.POSClient?.Communicator is PomClient)
                    {
                        (outputDevice.POSClient?.Communicator as PomClient).PomHub_ReconnectAllClients(milisecondToReconnect);
                        return true;
                    }
                }
            }



            return false;
        }



    }
}
