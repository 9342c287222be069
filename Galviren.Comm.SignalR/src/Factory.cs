/*
 * Subscribes two handlers to global events; each fills in a default object only when the event
 * args still carry none. Device config requests get a POS client config for POSServerClient
 * devices, and server requests get a PomServer for the PomServer type. Other types pass through
 * unchanged, and nothing happens until Init has subscribed.
 */
namespace Galviren.Comm.SignalR;

public class Factory
{
    public static void Init()
    {
        // Calling Init twice subscribes each handler twice; the second run then finds the value
        // already set and returns.
        GlobalGalviren.GalvirenEvents.InitServer += GalvirenEvents_InitServer;
        GlobalGalviren.GalvirenEvents.InitializeDeviceConfig += GalvirenEvents_InitializeDeviceConfig;
    }

    internal static void GalvirenEvents_InitializeDeviceConfig(object sender,
        GalvirenGlobalEvents.InitializeDeviceConfigArgs e)
    {
        IConfigDevice config = e.ConfigDevice;

        DeviceType commClientType = e.DeviceType;
        // A config set earlier wins, so this handler never overwrites one.
        if (config is not null)
        {
            return;
        }

        if (commClientType == DeviceType.POSServerClient)
        {
            config = new Devices.ServerService.POSClientConfig();
        }
        else
        {
            return;
        }

        if (config is not null)
        {
            e.ConfigDevice = config;
        }
    }

    internal static void GalvirenEvents_InitServer(object sender, GalvirenGlobalEvents.InitServerArgs e)
    {
        CommClientType commClientType = e.ServerType;
        ICommServer iserver = e.Server;
        // A server that is already set is kept.
        if (iserver is not null)
        {
            return;
        }

        if (commClientType == CommClientType.PomServer)
        {
            iserver = new PomServer();
        }
        else
        {
            return;
        }

        if (iserver is not null)
        {
            e.Server = iserver;
        }
    }
}
