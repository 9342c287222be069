using Galviren.Devices.ServerService;

namespace Galviren.Comm
{
    /// <summary>
    /// Wires up creation of communication clients, servers and device configs, keyed by transport
    /// or device type, through the global event hooks.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Call once; each call adds the handlers again, so repeated calls would run each handler
        /// more than once per event.
        /// </summary>
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitServer += GalvirenEvents_InitServer;
            GlobalGalviren.GalvirenEvents.InitClient += GalvirenEvents_InitClient;
            GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
        }

        internal static void GalvirenEvents_InitializeDeviceConfig(object sender, GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
        {
            IConfigDevice configDevice = e.ConfigDevice;
            // An earlier handler already supplied a config, so leave it in place rather than
            // replace it.
            if (configDevice != null)
                return;
            switch (e.DeviceType)
            {
                case DeviceType.POSServerClient:
                    configDevice = new Devices.ServerService.POSClientConfig();
                    break;
                // Other device types are left for other handlers; the args stay unchanged.
                default:
                    return;
            }
            if (configDevice == null)
                return;
            e.ConfigDevice = configDevice;
        }

        internal static void GalvirenEvents_InitClient(object sender, GalvirenGlobalEvents.InitClientArgs e)
        {
            var clientType = e.ClientType;
            ICommClientCommunicator commClientCommunicator = e.Client;
            // Another subscriber already produced a client; keep the first one.
            if (commClientCommunicator != null)
                return;
            switch (clientType)
            {
                case CommClientType.WCFServer:
                case CommClientType.Lan:
                    commClientCommunicator = WCFClient.GetNewClient(e.OpenImmediate, e.Config, e.OutputDevice, e.Driver);
                    break;
                case CommClientType.MessagingServer:
                    commClientCommunicator = MessagingClient.GetNewClient(e.OpenImmediate, e.Config, e.OutputDevice, e.Driver);
                    break;
#if POM_CLIENT // PomClient is out of the build (README)
                case CommClientType.POM:
                    commClientCommunicator = Galviren.Devices.ServerService.PomClient.GetNewClient(e.OpenImmediate,
                                                                                e.Config, e.OutputDevice, e.Driver);
                    break;
#endif
                // Unknown client types leave e.Client null so the caller can tell nothing was
                // built.
                default:
                    return;
            }
            // A factory method may return null; never overwrite the args with null.
            if (commClientCommunicator == null)
                return;
            e.Client = commClientCommunicator;
        }

        internal static void GalvirenEvents_InitServer(object sender, GalvirenGlobalEvents.InitServerArgs e)
        {
            var serverType = e.ServerType;
            ICommServer commServer = e.Server;
            // Keep a server set by an earlier subscriber.
            if (commServer != null)
                return;
            switch (serverType)
            {
                case CommClientType.WCFServer:
                    commServer = new WCFServer();
                    break;
                case CommClientType.MessagingServer:
                    commServer = new MessagingServer();
                    break;
                case CommClientType.FileServer:
                    commServer = new FileServer();
                    break;
                // Only WCF, Messaging and File are served here; POM has a client but no server.
                default:
                    return;
            }
            if (commServer == null)
                return;
            e.Server = commServer;
        }
    }
}
