/*
 * Wraps a primary mDNS provider and, the first time one of its operations throws, disposes it,
 * builds a replacement from a factory and retries the same operation on the replacement. Every
 * operation runs as a lambda through ExecuteWithFallback under one lock. The lambdas read
 * currentProvider only when they run, so the retry reaches the new provider. Event subscribers are
 * kept in delegate fields so they can be moved onto the replacement, and once the switch has
 * succeeded, later failures are rethrown.
 */
using System;
using System.Collections.Generic;
using Galviren.Comm.mDNS;

namespace Galviren.Comm.mDNS.Internal
{
    /// <summary>
    /// Provider, ktorý pri zlyhaní primárneho providera automaticky prepína na fallback
    /// </summary>
    internal class FallbackMdnsProvider : IMdnsProvider, IDisposable
    {
        private IMdnsProvider currentProvider;
        private readonly IMdnsProvider primaryProvider;
        private readonly Func<IMdnsProvider> fallbackProviderFactory;
        /// <summary>
        /// Set only after the factory succeeded and the handlers were reattached, and never reset,
        /// so after one successful switch no further replacement is created.
        /// </summary>
        private bool hasFallenBack = false;
        /// <summary>
        /// Combined delegate of every subscriber added through ServiceDiscovered, held apart from
        /// any provider so the whole chain can be attached to the fallback in one step.
        /// </summary>
        private EventHandler<ServerServiceProfile> serviceDiscoveredHandlers;
        private EventHandler<ServerServiceProfile> serviceTurnedOffHandlers;
        
        /// <summary>
        /// After Dispose, currentProvider is null, so the name falls back to the constant and
        /// IsRunning reports false.
        /// </summary>
        public string ProviderName => currentProvider?.ProviderName ?? "FallbackProvider";
        public bool IsRunning => currentProvider?.IsRunning ?? false;
        
        // Event forwarding
        public event EventHandler<ServerServiceProfile> ServiceDiscovered
        {
            // Handlers are attached to the active provider and kept here so they move to the
            // fallback on the switch. When currentProvider is null, only the kept list changes.
            add { serviceDiscoveredHandlers += value; if (currentProvider != null) currentProvider.ServiceDiscovered += value; }
            remove { serviceDiscoveredHandlers -= value; if (currentProvider != null) currentProvider.ServiceDiscovered -= value; }
        }
        
        public event EventHandler<ServerServiceProfile> ServiceTurnedOff
        {
            add { serviceTurnedOffHandlers += value; if (currentProvider != null) currentProvider.ServiceTurnedOff += value; }
            remove { serviceTurnedOffHandlers -= value; if (currentProvider != null) currentProvider.ServiceTurnedOff -= value; }
        }
        
        public FallbackMdnsProvider(IMdnsProvider primary, Func<IMdnsProvider> fallbackFactory)
        {
            this.primaryProvider = primary ?? throw new ArgumentNullException(nameof(primary));
            this.fallbackProviderFactory = fallbackFactory ?? throw new ArgumentNullException(nameof(fallbackFactory));
            this.currentProvider = primaryProvider;
        }
        
        private readonly object lockObj = new object();

        public void PublishService(ServerServiceProfile serviceProfile)
        {
            ExecuteWithFallback(() => currentProvider.PublishService(serviceProfile), nameof(PublishService));
        }
        
        public void UnPublishService(string serviceInstanceName)
        {
            ExecuteWithFallback(() => currentProvider.UnPublishService(serviceInstanceName), nameof(UnPublishService));
        }
        
        public void StartDiscovery()
        {
            ExecuteWithFallback(() => currentProvider.StartDiscovery(), nameof(StartDiscovery));
        }
        
        public void StopDiscovery()
        {
            ExecuteWithFallback(() => currentProvider.StopDiscovery(), nameof(StopDiscovery));
        }
        
        public void RestartDiscoveryBurst()
        {
            ExecuteWithFallback(() => currentProvider.RestartDiscoveryBurst(), nameof(RestartDiscoveryBurst));
        }
        
        /// <summary>
        /// result is assigned inside the lambda, so a successful retry on the fallback supplies the
        /// value. If both attempts throw, the exception propagates and the initial false is never
        /// returned.
        /// </summary>
        public bool RequestRecheck(string instanceId, int timeoutSeconds = 0)
        {
            bool result = false;
            ExecuteWithFallback(() => 
            { 
                result = currentProvider.RequestRecheck(instanceId, timeoutSeconds); 
            }, nameof(RequestRecheck));
            return result;
        }
        
        public bool RequestDiscoveryRefresh()
        {
            bool result = false;
            ExecuteWithFallback(() => 
            { 
                result = currentProvider.RequestDiscoveryRefresh(); 
            }, nameof(RequestDiscoveryRefresh));
            return result;
        }
        
        /// <summary>
        /// A read-only query that never triggers a switch: with no provider, or on any exception,
        /// it returns the empty list, and the error is only logged at debug level.
        /// </summary>
        public IReadOnlyList<LanServiceLivenessInfo> GetKnownServices()
        {
            IReadOnlyList<LanServiceLivenessInfo> result = new List<LanServiceLivenessInfo>();
            try
            {
                lock (lockObj)
                {
                    result = currentProvider?.GetKnownServices() ?? result;
                }
            }
            catch (Exception ex)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] GetKnownServices zlyhalo: {ex.Message}");
            }
            return result;
        }
        
        /// <summary>
        /// After a switch this disposes the fallback, since the primary was already disposed during
        /// the switch.
        /// </summary>
        public void Dispose()
        {
            lock (lockObj)
            {
                try
                {
                    currentProvider?.Dispose();
                }
                catch (Exception ex)
                {
                    MdnsLogger.LogDebug($"[{ProviderName}] Dispose error: {ex.Message}");
                }
                currentProvider = null;
            }
        }

        private void ExecuteWithFallback(Action action, string operationName)
        {
            lock (lockObj)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    MdnsLogger.LogAlways($"[{ProviderName}] {operationName} zlyhalo: {ex.Message}");
                    
                    // The switch is taken only while the active provider is still the primary.
                    // After a switch, or after Dispose has cleared currentProvider, the original
                    // exception is rethrown.
                    if (!hasFallenBack && currentProvider == primaryProvider)
                    {
                        // Prepni na fallback len ak ešte nie sme na ňom
                        MdnsLogger.LogAlways("[mDNS] Prepínam na fallback provider...");
                        try
                        {
                            // The primary is disposed before the factory runs, and its disposal
                            // errors are ignored. If the factory throws, currentProvider stays on
                            // the primary and hasFallenBack stays false, so the next failing call
                            // tries the switch again.
                            try { primaryProvider?.Dispose(); } catch { }
                            
                            currentProvider = fallbackProviderFactory();
                            if (serviceDiscoveredHandlers != null) currentProvider.ServiceDiscovered += serviceDiscoveredHandlers;
                            if (serviceTurnedOffHandlers != null) currentProvider.ServiceTurnedOff += serviceTurnedOffHandlers;
                            hasFallenBack = true;
                            // The retry below calls the same lambda, which now reaches the new
                            // provider. A failure there is logged and rethrown with hasFallenBack
                            // already set.
                            MdnsLogger.LogAlways($"[mDNS] Použitý fallback provider: {currentProvider.ProviderName}");
                            
                            // Skúsime znova s fallbackom
                            action();
                        }
                        catch (Exception fallbackEx)
                        {
                            MdnsLogger.LogAlways($"[{ProviderName}] Fallback provider tiež zlyhal: " + fallbackEx.Message);
                            // This rethrows the factory or retry exception, not the primary's
                            // original one.
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
    }
}
