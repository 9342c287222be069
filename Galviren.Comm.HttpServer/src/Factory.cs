namespace Galviren.Comm.HttpServer
{
    public class Factory
    {
        /// <summary>
        /// Call once; each call adds the handler again.
        /// </summary>
        public static void Init()
        {
            GlobalGalviren.GalvirenEvents.InitServer += GalvirenEvents_InitServer;
        }

        internal static void GalvirenEvents_InitServer(object sender, GalvirenGlobalEvents.InitServerArgs e)
        {
            // Another factory has already supplied a server, or the type is not HTTP.
            if (e.Server != null || e.ServerType != CommClientType.HttpServer)
                return;
            var server = new HttpServer();
            // The LAN listener publishes itself in mDNS when the config asks for it (ServerManager.PublishService).
            server.SetConfig(GlobalGalviren.Config.ServerClientKey, () => GlobalGalviren.Config.AppIdent, 21209, GlobalGalviren.Config.PublishHttpInMDns);
            e.Server = server;
        }
    }
}
