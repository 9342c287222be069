using System;
using System.Collections.Generic;
using System.Linq;
using Tools;
using Makaretu.Dns;
using static Tools.DebugTools;
using Galviren.Comm.mDNS.Internal;
namespace Galviren.Comm.mDNS
{
  /// <summary>
  /// Provides publishing and discovery services over Multicast DNS (mDNS) using the Makaretu library.
  /// This is a facade delegating to the internal <see cref="IMdnsProvider"/> implementation.
  /// </summary>
  public class mDNSService : IPublishService, IDisposable, IDiscoveryService
  {
    /// <summary>
    /// Replaced whenever the context or the provider type changes. The events of this facade stay
    /// the same, so subscribers never re-attach.
    /// </summary>
    private IMdnsProvider provider;
    private readonly string localInstanceID;
    private readonly Func<string> getAppIdent;
    private Func<object> getPlatformContext;
    private MdnsProviderType providerType;

    /// <summary>
    /// Creates an mDNS service that selects the provider according to the requested provider type.
    /// </summary>
    /// <param name="localInstanceID">Instance identifier of the local device.</param>
    /// <param name="getAppIdentFnc">Function returning the application identifier.</param>
    /// <param name="getPlatformContextFnc">Optional function returning platform-specific context.</param>
    /// <param name="providerType">Provider type selection.</param>
    public mDNSService(string localInstanceID, Func<string> getAppIdentFnc, Func<object> getPlatformContextFnc = null, MdnsProviderType providerType = MdnsProviderType.Auto)
    {
      this.localInstanceID = localInstanceID;
      this.getAppIdent = getAppIdentFnc;
      this.getPlatformContext = getPlatformContextFnc;
      this.providerType = providerType;
      InitializeProvider();
    }

    /// <summary>
    /// Updates the platform context function (e.g., for Android context change).
    /// </summary>
    public void SetPlatformContext(Func<object> getPlatformContextFnc)
    {
      this.getPlatformContext = getPlatformContextFnc;
      
      // If provider already exists, reinitialize it
      if (provider != null)
      {
        // Read before disposal, because a new provider starts idle.
        bool wasRunning = provider.IsRunning;
        provider?.Dispose();
        InitializeProvider();
        if (wasRunning)
          StartDiscoveryServices();
      }
    }

    /// <summary>
    /// Switches the provider implementation at runtime.
    /// Re-initializes and restarts discovery if it was running.
    /// </summary>
    /// <param name="newProviderType">Requested provider type.</param>
    public void SetProviderType(MdnsProviderType newProviderType)
    {
      // Returns early so that setting the same type does not tear down a running provider.
      if (providerType == newProviderType)
        return;

      this.providerType = newProviderType;

      // With no provider yet, the new type only takes effect at the next lazy initialisation.
      if (provider != null)
      {
        bool wasRunning = provider.IsRunning;
        provider?.Dispose();
        InitializeProvider();
        if (wasRunning)
          StartDiscoveryServices();
        MdnsLogger.LogAlways($"[mDNS] Provider type changed to: {providerType}");
      }
    }

    /// <summary>
    /// Gets the current provider type.
    /// </summary>
    public MdnsProviderType GetProviderType()
    {
      return providerType;
    }

    /// <summary>
    /// Gets the name of the actual provider implementation being used.
    /// </summary>
    public string GetProviderName()
    {
      return provider?.ProviderName ?? "None";
    }

    private void InitializeProvider()
    {
      // Unsubscribe from old provider if exists
      if (provider != null)
      {
        // Handlers are detached before disposal so late callbacks from the old provider are not
        // forwarded.
        provider.ServiceDiscovered -= Provider_ServiceDiscovered;
        provider.ServiceTurnedOff -= Provider_ServiceTurnedOff;
        provider?.Dispose();
      }

      // Create and subscribe to new provider
      provider = MdnsProviderSelector.CreateProvider(localInstanceID, getAppIdent, getPlatformContext, providerType);
      // Events from the provider are re-raised with this facade as sender, so listeners never see
      // the inner provider.
      provider.ServiceDiscovered += Provider_ServiceDiscovered;
      provider.ServiceTurnedOff += Provider_ServiceTurnedOff;
    }

    /// <summary>
    /// Forwards provider-discovered service profiles to the consumers of this service.
    /// </summary>
    private void Provider_ServiceDiscovered(object sender, ServerServiceProfile e)
    {
      OnLocalServiceDiscovered(this, e);
    }

    private void Provider_ServiceTurnedOff(object sender, ServerServiceProfile e)
    {
      OnLocalServiceTurnedOff(this, e);
    }

    /// <summary>
    /// Ensures provider is initialized and returns it.
    /// </summary>
    private IMdnsProvider EnsureProvider()
    {
      // Publishing or starting recreates a provider disposed by Dispose; stop, recheck and refresh
      // calls do not, and do nothing without one.
      if (provider == null)
        InitializeProvider();
      return provider;
    }

    /// <summary>
    /// Publishes a service profile through the provider.
    /// </summary>
    public void PublishService(ServerServiceProfile httpServerServiceProfile)
    {
      EnsureProvider()?.PublishService(httpServerServiceProfile);
    }

    /// <summary>
    /// Stops publishing the specified service instance.
    /// </summary>
    public void UnPublishService(string ServiceInstanceName)
    {
      provider?.UnPublishService(ServiceInstanceName);
    }

    /// <summary>
    /// Starts background discovery listening for services on the local network (via the provider).
    /// </summary>
    public void StartDiscoveryServices()
    {
      EnsureProvider()?.StartDiscovery();
    }

    /// <summary>
    /// Stops the discovery listener.
    /// </summary>
    public void StopDiscoveryServices()
    {
      provider?.StopDiscovery();
    }

    /// <summary>
    /// Forces a short burst of discovery queries so cached records are refreshed
    /// (used right after a network change).
    /// </summary>
    public void RestartDiscoveryBurst()
    {
      provider?.RestartDiscoveryBurst();
    }

    /// <inheritdoc />
    public bool RequestRecheck(string instanceId, int timeoutSeconds = 0)
    {
      // Returns false when no provider exists.
      return provider?.RequestRecheck(instanceId, timeoutSeconds) ?? false;
    }

    /// <inheritdoc />
    public bool RequestDiscoveryRefresh()
    {
      return provider?.RequestDiscoveryRefresh() ?? false;
    }

    /// <inheritdoc />
    public System.Collections.Generic.IReadOnlyList<LanServiceLivenessInfo> GetKnownServices()
    {
      // Never null; an empty list when no provider exists.
      return provider?.GetKnownServices() ?? new System.Collections.Generic.List<LanServiceLivenessInfo>();
    }

    public void Dispose()
    {
      if (provider != null)
      {
        provider.ServiceDiscovered -= Provider_ServiceDiscovered;
        provider.ServiceTurnedOff -= Provider_ServiceTurnedOff;
        // Handlers are detached before disposal, and provider is nulled so EnsureProvider can
        // build a new one.
        provider?.Dispose();
        provider = null;
      }
    }
    /// <summary>
    /// Notifies listeners that a service has been discovered.
    /// </summary>
    public event EventHandler<ServerServiceProfile> ServiceDiscovered;

    public void OnLocalServiceDiscovered(object sender, ServerServiceProfile serviceProfile)
    {
      ServiceDiscovered?.Invoke(this, serviceProfile);
    }

    /// <summary>
    /// Notifies listeners that a previously known service is no longer available.
    /// </summary>
    public event EventHandler<ServerServiceProfile> ServiceTurnedOff;

    public void OnLocalServiceTurnedOff(object sender, ServerServiceProfile serviceProfile)
    {
      ServiceTurnedOff?.Invoke(this, serviceProfile);
    }
  }
}
