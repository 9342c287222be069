using System.Diagnostics;
using System.Threading;
using Galviren.Devices.ServerService;
using Galviren.Properties;
using Microsoft.AspNet.SignalR.Client;

namespace Galviren.Comm.SignalR
{
  /// <summary>
  /// The POMS cloud hub server (Config.PomServer): keeps PomServerHub's SignalR connection to
  /// Config.PomServerUrl, registers to the hub and reports the devices' state; the hub pushes the jobs.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class PomServer : ICommServer, IDisposable
  {
    public static string DeviceCode = "POM";

    // Keep-alive ping and device status; SendDevicesStatus runs its full device check at most every 5 minutes.
    static readonly TimeSpan StatusInterval = TimeSpan.FromMinutes(1);

    Timer statusTimer;

    public PomServer()
    {
      this.ServerState.Server = this;
    }

    public PomServerHub PomHub { get; set; }

    /// <summary>
    /// Wait before a new connection when the hub has closed it or could not be reached.
    /// </summary>
    static int ReconnectIntervalMs => GlobalGalviren.Config.MirovikClientReconnectIntervalMs >= 1000 ? GlobalGalviren.Config.MirovikClientReconnectIntervalMs : 10000;

    public async Task StartServer()
    {
      if (!GlobalGalviren.Config.PomServer)
      {
        try
        {
          StopServer();
        }
        catch (Exception) { }

        return;
      }

      if (!IsRunning)
      {
        if (PomHub != null)
          StopServer();

        PomServerHub hub = PomHub = new PomServerHub();
        hub.Initialize(true, GlobalGalviren.Config.PomAccessToken, ReconnectIntervalMs, GlobalGalviren.Config.PomServerUrl, GlobalGalviren.Config.AppIdent);
        hub.TransportProvider.StateChanged += PomServer_StateChanged;
        hub.TransportProvider.ConnectionSlow += PomServer_ConnectionSlow;
        hub.TransportProvider.Closed += PomServer_Closed;
        try
        {
          await hub.TransportProvider.Start();
        }
        catch (Exception ex)
        {
          // A failed start closes the connection, so Closed brings the next try.
          GlobalGalviren.HandleMessage(TraceEventType.Warning, $"{Resources.Pom_CantConnectToURL} {hub.TransportProvider?.Url}: {ex.GetBaseException().Message}", false, false, DeviceCode);
          return;
        }

        hub.RegisterToHub();
        hub.SendDevicesStatus();
        statusTimer?.Dispose();
        statusTimer = new Timer(_ =>
        {
          PomHub?.InvokePing();
          PomHub?.SendDevicesStatus();
        }, null, StatusInterval, StatusInterval);
      }

      ServerState.SetStateStart();
    }

    private void PomServer_StateChanged(StateChange change)
    {
      GlobalGalviren.HandleMessage(TraceEventType.Information, $"{Resources.Pom_ConnectionStatusChanged}: {change.OldState} -> {change.NewState}", false, false, DeviceCode);

      switch (change.NewState)
      {
        case ConnectionState.Connecting:
          ServerState.SetState(Resources.MSS_Connecting, TraceEventType.Information, true);
          break;
        case ConnectionState.Connected:
          ServerState.SetStateStart();
          break;
        case ConnectionState.Reconnecting:
          ServerState.SetState(Resources.Pom_Reconnecting, TraceEventType.Warning, true);
          break;
        case ConnectionState.Disconnected:
          ServerState.SetStateStop();
          break;
      }
    }

    private void PomServer_ConnectionSlow()
    {
      GlobalGalviren.HandleMessage(TraceEventType.Warning, Resources.Pom_SlowConnection, false, false, DeviceCode);
    }

    /// <summary>
    /// The hub closed the connection (SignalR's own reconnecting gave up) or was not reached: a new
    /// connection is made after the reconnect interval, unless the server was stopped meanwhile.
    /// </summary>
    private void PomServer_Closed()
    {
      PomServerHub hub = PomHub;
      if (hub == null)
        return;

      int time = ReconnectIntervalMs;
      GlobalGalviren.HandleMessage(TraceEventType.Warning, $"{Resources.Pom_ReconnectAgainForSeconds}: {time / 1000}", false, false, DeviceCode);
      Task.Delay(time).ContinueWith(t =>
      {
        if (hub == PomHub && GlobalGalviren.Config.PomServer)
          StartServer().ContinueWith(s => GlobalGalviren.HandleException(CommClientType.PomServer, s.Exception.GetBaseException(), false), TaskContinuationOptions.OnlyOnFaulted);
      });
    }

    public void StopServer()
    {
      if (PomHub == null)
      {
        return;
      }

      // Unsubscribing first keeps the closing connection from changing the stopped state or
      // reconnecting.
      if (PomHub.TransportProvider != null)
      {
        PomHub.TransportProvider.StateChanged -= PomServer_StateChanged;
        PomHub.TransportProvider.ConnectionSlow -= PomServer_ConnectionSlow;
        PomHub.TransportProvider.Closed -= PomServer_Closed;
      }

      Dispose();
      ServerState.SetStateStop();
    }

    public bool IsRunning
    {
      get
      {
        return PomHub != null && PomHub.IsLisening;
      }
    }

    public bool IsActive
    {
      get
      {
        return GlobalGalviren.Config.PomServer;
      }
    }

    public void Dispose()
    {
      statusTimer?.Dispose();
      statusTimer = null;
      PomServerHub hub = PomHub;
      PomHub = null;
      hub?.Dispose();
    }

    CommServerState serverState;

    public CommServerState ServerState
    {
      get
      {
        if (serverState == null)
        {
          serverState = new CommServerState(Resources.MSS_ServerStopped, TraceEventType.Error, false, CommServerType.PomServer);
          serverState.ChangeState += serverState_ChangeState;
        }
        return serverState;
      }
      set { serverState = value; }
    }

    public CommClientType ServerType
    {
      get { return CommClientType.PomServer; }
    }

    private static void serverState_ChangeState(IOutputDevice sender, DeviceState4 state)
    {
      GlobalGalviren.GalvirenEvents.ServerStateChange(sender, state);
    }
  }
}
