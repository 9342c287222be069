using System;

namespace Galviren.Comm.mDNS.Internal
{
  /// <summary>
  /// Factory for creating the appropriate mDNS provider based on configuration.
  /// </summary>
  internal static class MdnsProviderSelector
  {
    /// <summary>
    /// Creates the appropriate mDNS provider for the requested provider type.
    /// </summary>
    /// <param name="localInstanceID">Local device instance identifier</param>
    /// <param name="getAppIdentFnc">Function to retrieve application identifier</param>
    /// <param name="getPlatformContextFnc">Optional function to retrieve platform-specific context (e.g., Android Context)</param>
    /// <param name="providerType">Selection policy: Auto (multicast), Multicast, or AndroidNsd (not available here).</param>
    /// <returns>Selected IMdnsProvider instance</returns>
    public static IMdnsProvider CreateProvider(string localInstanceID, Func<string> getAppIdentFnc, Func<object> getPlatformContextFnc = null, MdnsProviderType providerType = MdnsProviderType.Multicast)
    {
      // Always null here, so multicast providers get no lock holder.
      var multicastLockHolder = CreateMulticastLockHolder(getPlatformContextFnc);

      switch (providerType)
      {
        case MdnsProviderType.Multicast:
          return CreateMulticastProvider(localInstanceID, getAppIdentFnc, multicastLockHolder);

        case MdnsProviderType.AndroidNsd:
          // Requesting AndroidNsd explicitly throws PlatformNotSupportedException; it does not
          // fall back to multicast.
          return CreateAndroidNsdProvider(localInstanceID, getAppIdentFnc, getPlatformContextFnc, multicastLockHolder, throwIfNotAvailable: true);

        case MdnsProviderType.Auto:
        // Unknown enum values are treated as Auto.
        default:
          return CreateAutoProvider(localInstanceID, getAppIdentFnc, getPlatformContextFnc, multicastLockHolder);
      }
    }

    /// <summary>
    /// Auto-selection policy: always the multicast provider.
    /// </summary>
    private static IMdnsProvider CreateAutoProvider(string localInstanceID, Func<string> getAppIdentFnc, Func<object> getPlatformContextFnc, IMulticastLockHolder multicastLockHolder)
    {
      return CreateMulticastProvider(localInstanceID, getAppIdentFnc, multicastLockHolder);
    }

    /// <summary>
    /// Creates the Makaretu.Dns.Multicast based provider.
    /// </summary>
    private static IMdnsProvider CreateMulticastProvider(string localInstanceID, Func<string> getAppIdentFnc, IMulticastLockHolder multicastLockHolder)
    {
      var provider = new MulticastMdnsProvider(localInstanceID, getAppIdentFnc, multicastLockHolder);
      // Logged at Always level, so the chosen provider is recorded even without the debug flag.
      MdnsLogger.LogAlways("[mDNS] Použitý provider: " + provider.ProviderName);
      return provider;
    }

    /// <summary>
    /// Creates a lock holder for multicast traffic; no lock holder is created here.
    /// </summary>
    private static IMulticastLockHolder CreateMulticastLockHolder(Func<object> getPlatformContextFnc)
    {
      return null;
    }

    /// <summary>
    /// Android NSD-based provider; not available in this build.
    /// </summary>
    private static IMdnsProvider CreateAndroidNsdProvider(string localInstanceID, Func<string> getAppIdentFnc, Func<object> getPlatformContextFnc, IMulticastLockHolder multicastLockHolder, bool throwIfNotAvailable)
    {
      if (throwIfNotAvailable)
        throw new PlatformNotSupportedException("Android NSD provider je dostupný len na Android platforme");

      // Reached only when throwIfNotAvailable is false; callers must then handle a null provider.
      return null;
    }
  }
}
