/*
 * Keeps the list of LAN servers found over mDNS in step with the discovery service. Discovered
 * announcements add an HTTP client device and turned-off ones remove it, while connectivity events
 * start, stop or re-run discovery. After a network change, a set of known instance names, a
 * lock-guarded candidate set and a one-shot timer remove services that do not re-announce within
 * 15 seconds. Recheck, refresh and listing calls go to the underlying service only when it is an
 * mDNSService and the server is running; otherwise they return false or an empty list.
 */
using Galviren.Models.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren.Comm.mDNS
{
  public class DiscoveryServer : ICommServer, IDisposable, ILanServiceRecheck, ILanServiceLiveness
  {
    bool isRunning = false;

    /// <summary>
    /// Instance names from announcements, compared case-insensitively, each mapped to the UTC time
    /// it was last announced. A network change marks its keys for re-verification, and StopServer
    /// clears it.
    /// </summary>
    private readonly ConcurrentDictionary<string, DateTime> knownInstances = new(StringComparer.InvariantCultureIgnoreCase);

    private readonly object lockStale = new object();
    /// <summary>
    /// Instances still waiting to re-announce after a network change; null when no check is
    /// pending. Timer callbacks and event handlers both touch it, so it is read and replaced only
    /// under lockStale.
    /// </summary>
    private HashSet<string> staleCandidates;
    /// <summary>
    /// One-shot timer that runs StaleCleanupTick; later network changes re-arm it instead of
    /// creating another.
    /// </summary>
    private Timer staleCleanupTimer;

    private IDiscoveryService discoveryService;
    private CommServerState serverState;

    private const int StaleRemoveDelaySeconds = 15;

    public string ServiceInstanceID => GlobalGalviren.Config.ServerClientKey;

    public string AppIdent => GlobalGalviren.Config.AppIdent;

    public DiscoveryServer()
    {
      // Reading ServerState here creates the initial stopped state and hooks its change event
      // before this server is linked to it.
      ServerState.Server = this;
      GlobalGalviren.GalvirenEvents.ConnectionChanged += GalvirenEvents_ConnectionChanged;
    }

    internal IDiscoveryService DiscoveryService
    {
      get
      {
        if (discoveryService == null)
        {
          // Taken lazily from the server manager's publish service, so publishing and discovery
          // share one object. After StopServer clears the field, the next access fetches it again
          // and re-subscribes both handlers.
          discoveryService = GlobalGalviren.ServerManager.PublishService as IDiscoveryService;

          discoveryService.ServiceDiscovered += DiscoveryService_ServiceDiscovered;
          discoveryService.ServiceTurnedOff += DiscoveryService_ServiceTurnedOff;
        }

        return discoveryService;
      }

      private set => discoveryService = value;
    }

    public bool IsRunning => isRunning;

    public bool IsActive => GlobalGalviren.Config.DiscoveryServer;

    public CommClientType ServerType => CommClientType.DiscoveryServer;


    public CommServerState ServerState
    {
      get
      {
        if (serverState == null)
        {
          serverState = new CommServerState(Properties.Resources.MSS_ServerStopped, TraceEventType.Error, false, CommServerType.DiscoveryService);
          serverState.ChangeState += serverState_ChangeState;
        }

        return serverState;
      }
      set => serverState = value;
    }

    private void serverState_ChangeState(IOutputDevice sender, DeviceState4 state)
    {
      GlobalGalviren.GalvirenEvents.ServerStateChange(sender, state);
    }

    public void Dispose()
    {
      try
      {
        GlobalGalviren.GalvirenEvents.ConnectionChanged -= GalvirenEvents_ConnectionChanged;

        discoveryService.ServiceDiscovered -= DiscoveryService_ServiceDiscovered;
        discoveryService.ServiceTurnedOff -= DiscoveryService_ServiceTurnedOff;
      }
      catch (Exception)
      { }

      CancelStaleCleanup();

      discoveryService = null;
    }

    public async Task StartServer()
    {
      DiscoveryService?.StartDiscoveryServices();

      isRunning = true;

      // API Endpoint server start
      ServerState.SetStateStart();

      await Task.CompletedTask;
    }

    private void GalvirenEvents_ConnectionChanged(object sender, ConnectivityChangedEventArgs e)
    {
      // Acts only when discovery is enabled in config. Gaining a local network starts the server,
      // or re-verifies known services if it is already running; losing it stops a running server
      // and passes on whether internet is still reachable.
      if (IsActive)
      {
        if (e.IsLocalNetwork)
        {
          if (!isRunning)
            StartServer();
          else
            RediscoverAfterNetworkChange();
        }
        else
        {
          if (isRunning)
            StopServer(e.IsInternet);
        }
      }
    }

    private void DiscoveryService_ServiceDiscovered(object sender, ServerServiceProfile serviceProfile)
    {
      // The instance is recorded first so that it leaves any pending stale set, which keeps a
      // service that re-announces after a network change. The protocol check ignores case, so
      // "HTTPS" also selects a secure client.
      MarkInstanceSeen(serviceProfile.ServiceInstaneceName);
      GlobalGalviren.AddHttpServerClientDevice(serviceProfile.ServiceInstaneceName, serviceProfile.CodeDevices, serviceProfile.ServerIP.ToString(), serviceProfile.UrlEndPoint, serviceProfile.Port, serviceProfile.Path, serviceProfile.ServerProtocol.Equals("https", StringComparison.InvariantCultureIgnoreCase), serviceProfile.DeviceName);
    }

    private void DiscoveryService_ServiceTurnedOff(object sender, ServerServiceProfile serviceProfile)
    {
      ForgetInstance(serviceProfile.ServiceInstaneceName);
      GlobalGalviren.RemoveHttpServerClientDevice(serviceProfile.ServiceInstaneceName);
    }

    public bool RequestRecheck(string serviceInstanceName, int timeoutSeconds = 0)
    {
      // Returns false for an empty name, while stopped, when the service is not an mDNSService, or
      // when the call throws; a thrown error is logged.
      if (string.IsNullOrEmpty(serviceInstanceName) || !isRunning)
        return false;
      try
      {
        if (DiscoveryService is mDNSService mds)
          return mds.RequestRecheck(serviceInstanceName, timeoutSeconds);
      }
      catch (Exception ex)
      {
        GlobalGalviren.ServerManager.LogAction("[mDNS] Overenie živosti služby '" + serviceInstanceName + "' zlyhalo: " + ex.Message);
      }
      return false;
    }

    public bool RequestDiscoveryRefresh()
    {
      if (!isRunning)
        return false;
      try
      {
        if (DiscoveryService is mDNSService mds)
          return mds.RequestDiscoveryRefresh();
      }
      catch (Exception ex)
      {
        GlobalGalviren.ServerManager.LogAction("[mDNS] Obnova zoznamu nájdených služieb zlyhala: " + ex.Message);
      }
      return false;
    }

    public IReadOnlyList<LanServiceLivenessInfo> GetKnownLanServices()
    {
      if (!isRunning)
        return new List<LanServiceLivenessInfo>();
      try
      {
        if (DiscoveryService is mDNSService mds)
          return mds.GetKnownServices();
      }
      catch (Exception ex)
      {
        GlobalGalviren.ServerManager.LogAction("[mDNS] Zoznam nájdených služieb sa nepodarilo zostaviť: " + ex.Message);
      }
      return new List<LanServiceLivenessInfo>();
    }

    private void MarkInstanceSeen(string serviceInstanceName)
    {
      if (string.IsNullOrEmpty(serviceInstanceName))
        return;

      knownInstances[serviceInstanceName] = DateTime.UtcNow;

      // Locked because the cleanup tick swaps this set out from a timer thread; a null set means
      // no check is pending, so nothing is removed.
      lock (lockStale)
        staleCandidates?.Remove(serviceInstanceName);
    }

    private void ForgetInstance(string serviceInstanceName)
    {
      if (string.IsNullOrEmpty(serviceInstanceName))
        return;

      knownInstances.TryRemove(serviceInstanceName, out _);

      lock (lockStale)
        staleCandidates?.Remove(serviceInstanceName);
    }

    /// <summary>
    /// Marks every known instance as stale, then starts fresh discovery. MarkInstanceSeen clears
    /// any instance that re-announces within StaleRemoveDelaySeconds, and StaleCleanupTick removes
    /// the rest. Example: with A, B and C known at t=0 and only A answering by t=4, the tick at
    /// t=15 removes B and C.
    /// </summary>
    private void RediscoverAfterNetworkChange()
    {
      try
      {
        List<string> previouslyKnown = knownInstances.Keys.ToList();

        lock (lockStale)
        {
          if (staleCandidates == null)
            staleCandidates = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

          foreach (string instance in previouslyKnown)
            staleCandidates.Add(instance);

          // A second change before the tick re-arms the same timer, which moves the deadline to 15
          // s after the latest change and merges the current names into the existing set.
          if (staleCleanupTimer == null)
            staleCleanupTimer = new Timer(StaleCleanupTick, null, TimeSpan.FromSeconds(StaleRemoveDelaySeconds), Timeout.InfiniteTimeSpan);
          else
            staleCleanupTimer.Change(TimeSpan.FromSeconds(StaleRemoveDelaySeconds), Timeout.InfiniteTimeSpan);
        }

        GlobalGalviren.ServerManager.LogAction($"[mDNS] Zmena siete: nový burst hľadania, {previouslyKnown.Count} známych služieb označených na overenie ({StaleRemoveDelaySeconds} s)");

        if (DiscoveryService is mDNSService mds)
          mds.RestartDiscoveryBurst();
        else
        {
          DiscoveryService?.StopDiscoveryServices();
          DiscoveryService?.StartDiscoveryServices();
        }
      }
      catch (Exception ex)
      {
        GlobalGalviren.ServerManager.LogAction("[mDNS] Re-discovery po zmene siete zlyhalo: " + ex.Message);
      }
    }

    private void StaleCleanupTick(object state)
    {
      List<string> stale;

      lock (lockStale)
      {
        // Taking the set and nulling it under the lock ends this round; any marks made afterwards
        // start a new set.
        stale = staleCandidates?.ToList() ?? new List<string>();
        staleCandidates = null;
      }

      if (!isRunning || stale.Count == 0)
        return;

      foreach (string instance in stale)
      {
        // Each removal has its own try, so one failing device does not leave the others listed.
        try
        {
          knownInstances.TryRemove(instance, out _);
          GlobalGalviren.ServerManager.LogAction("[mDNS] Služba '" + instance + "' sa po zmene siete neohlásila, odoberá sa");
          GlobalGalviren.RemoveHttpServerClientDevice(instance);
        }
        catch (Exception ex)
        {
          GlobalGalviren.ServerManager.LogAction("[mDNS] Odobratie služby '" + instance + "' zlyhalo: " + ex.Message);
        }
      }
    }

    private void CancelStaleCleanup()
    {
      lock (lockStale)
      {
        staleCandidates = null;
        try { staleCleanupTimer?.Dispose(); }
        catch (Exception) { }
        staleCleanupTimer = null;
      }
    }

    public void StopServer(bool isInternet)
    {
      try
      {
        DiscoveryService?.StopDiscoveryServices();
        (DiscoveryService as IDisposable)?.Dispose();
      }
      catch (Exception)
      { }
      // Clearing the field lets the next StartServer fetch the publish service again through the
      // getter and subscribe anew.
      DiscoveryService = null;

      isRunning = false;
      CancelStaleCleanup();
      knownInstances.Clear();

      // API Endpoint server stop
      ServerState.SetStateStop();
    }
    public void StopServer()
    {
      StopServer(true);
    }
  }
}
