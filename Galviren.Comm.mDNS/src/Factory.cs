/*
 * Registers for the global InitServer event and handles only DiscoveryServer requests, creating a
 * server when no earlier handler has supplied one.
 */
namespace Galviren.Comm.mDNS
{
  public class Factory
  {
    public static void Init()
    {
      GlobalGalviren.GalvirenEvents.InitServer += new GalvirenGlobalEvents.InitServerHandler(GalvirenEvents_InitServer);
    }

    internal static void GalvirenEvents_InitServer(object sender, GalvirenGlobalEvents.InitServerArgs e)
    {
      var serverType = e.ServerType;
      var server = e.Server;

      if (server != null) return;

      if (serverType == CommClientType.DiscoveryServer)
        server = new DiscoveryServer();
      else
        return;

      if (server != null)
        e.Server = server;
    }
  }
}
