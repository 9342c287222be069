namespace Galviren.Devices.ServerService
{
    public class Factory
    {
        /// <summary>
        /// Call once; each call adds the handler again.
        /// </summary>
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitClient += GalvirenEvents_InitClient;
        }

        internal static void GalvirenEvents_InitClient(object sender, GalvirenGlobalEvents.InitClientArgs e)
        {
            // Another factory has already supplied a client, or the type is not the HTTP API (LAN HTTP, mDNS peer).
            if (e.Client != null || e.ClientType != CommClientType.HttpServer)
                return;
            e.Client = HttpClient.GetNewClient(e.OpenImmediate, e.Config, e.OutputDevice, e.Driver);
        }
    }
}
