/*
 * Advertises local services and discovers remote "_galviren._tcp" services over multicast DNS,
 * using a Makaretu.Dns MulticastService and ServiceDiscovery that are created lazily and shared by
 * both roles. PublishService builds a ServiceProfile with TXT properties, advertises it and
 * re-announces it on the thread pool; Dispose sends goodbyes for every published profile before
 * stopping the multicast service. StartDiscovery starts the service, sends a burst of PTR queries,
 * schedules a jittered keep-alive PTR query and starts a periodic liveness timer. The
 * AnswerReceived handler filters records by label, app identity and own instance ID, and
 * accumulates them into per-instance profiles kept in remoteServiceProfiles under
 * lockRemoteProfiles. A profile raises ServiceDiscovered once valid and ServiceTurnedOff when a
 * goodbye or expiry removes it; refresh and recheck calls return false until StartDiscovery has
 * run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Makaretu.Dns;

namespace Galviren.Comm.mDNS.Internal
{
    /// <summary>
    /// mDNS implementačný provider pre multicast discovery
    /// </summary>
    internal class MulticastMdnsProvider : IMdnsProvider, IDisposable
    {
        /// <summary>
        /// Base period of the keep-alive PTR query; NextKeepAliveInterval scales it by 1 ±
        /// KeepAliveJitterRatio, so every delay falls between 48 and 72 seconds.
        /// </summary>
        private const int KeepAliveIntervalSeconds = 60;
        private const double KeepAliveJitterRatio = 0.2; // ±20 % jitter, aby sa zariadenia nesynchronizovali
        /// <summary>
        /// Number of Announce calls made by the background loop after the initial Advertise; the
        /// loop stops sooner if the provider is disposed or the ServiceDiscovery instance has been
        /// replaced.
        /// </summary>
        private const int AnnounceRepeatCount = 5; // prvý multicast announce sa asi občas stratí — zopakuj

        // Goodbye paket (odhlásenie služby) sa posiela len RAZ — ak sa stratí, zariadenie
        // zostane v zozname až do vypršania TTL (~75 min). Pri ukončení aplikácie sa preto
        // pred zastavením mDNS odhlási každá zverejnená služba (+ krátke čakanie na odoslanie).
        private const int GoodbyeFlushMs = 200;
        /// <summary>
        /// Upper bound on how long WaitForAnnounceToStop blocks; once it elapses the goodbye is
        /// sent even if the announce task is still running.
        /// </summary>
        private const int AnnounceStopWaitMs = 1500;

        // === Živosť známych zariadení ===
        // Zariadenie, ktoré zmizne bez goodbye paketu (vypnutie bez odhlásenia, výpadok
        // siete, uspanie), by inak zostalo v zozname až do vypršania TTL — známe služby
        // sa preto priebežne overujú a vypršané sa odoberajú.
        private const int LivenessCheckIntervalSeconds = 5;
        /// <summary>
        /// Minimum spacing passed to the profile's NeedsLivenessProbe, so the 5-second liveness
        /// tick does not query the same service on every tick.
        /// </summary>
        private const int LivenessProbeMinIntervalSeconds = 8;
        /// <summary>
        /// Default timeout for RequestRecheck, used when the caller passes zero or a negative
        /// number.
        /// </summary>
        private const int RecheckTimeoutSeconds = 10;
        /// <summary>
        /// Minimum gap between two accepted RequestDiscoveryRefresh calls; a call made sooner
        /// returns false and sends nothing.
        /// </summary>
        private const int RefreshMinIntervalSeconds = 10;

        /// <summary>
        /// Instance ID of this host; IsMyOwnInstance matches it exactly or as a prefix followed by
        /// a dot, so answers that come from this host's own advertisements are dropped.
        /// </summary>
        readonly string filterlocalInstanceID;
        /// <summary>
        /// Service type sent in every PTR query (joined with "local") and passed to each new remote
        /// profile.
        /// </summary>
        readonly string instanceName = "_galviren._tcp";
        /// <summary>
        /// AnswerReceived accepts a record when any label of its name starts with this text, either
        /// bare or with a leading underscore.
        /// </summary>
        readonly string filterAnswers = "galviren";  //podla nazvu sa filtruju odpovede
        /// <summary>
        /// Read through the callback on every access, so a changed app identity applies to the next
        /// answer; a null callback or null result gives an empty string, which turns off the
        /// app-identity filter.
        /// </summary>
        string filterAppIdent => getAppIdent?.Invoke() ?? string.Empty;
        /// <summary>
        /// Keyed by the caller's ServiceInstaneceName, not by the advertised name that may carry
        /// the app-ident suffix, so UnPublishService must be called with that same key.
        /// </summary>
        readonly Dictionary<string, ServiceProfile> localServiceProfiles = new Dictionary<string, Makaretu.Dns.ServiceProfile>();
        /// <summary>
        /// Remote instances keyed by the first label of the record name; every read and write goes
        /// through lockRemoteProfiles.
        /// </summary>
        readonly Dictionary<string, mDNSServiceProfile> remoteServiceProfiles = new Dictionary<string, mDNSServiceProfile>();

        /// <summary>
        /// Separate locks guard the liveness timer, the lazy creation of ServiceDiscovery and
        /// MulticastService, event raising, the keep-alive timer together with lastRefreshUtc, and
        /// the remote profile dictionary.
        /// </summary>
        readonly object lockLivenessTimer = new object();
        readonly object lockServiceDiscovery = new object();
        readonly object lockMulticastService = new object();
        readonly object lockNotify = new object();
        readonly object lockKeepAlive = new object();
        readonly object lockRemoteProfiles = new object();
        /// <summary>
        /// Time of the last accepted refresh; MinValue lets the first RequestDiscoveryRefresh pass
        /// the interval check.
        /// </summary>
        DateTime lastRefreshUtc = DateTime.MinValue;
        readonly Func<string> getAppIdent;
        /// <summary>
        /// Acquired when discovery starts and on each restart burst, released in StopDiscovery and
        /// disposed in Dispose.
        /// </summary>
        readonly IMulticastLockHolder? multicastLockHolder;
        private MulticastService? multicastService;
        private Makaretu.Dns.ServiceDiscovery? serviceDiscovery;
        /// <summary>
        /// Set by whichever of PublishService or StartDiscovery first starts the multicast service;
        /// only Dispose clears it.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// volatile because timer callbacks and the announce task read it on other threads.
        /// </summary>
        private volatile bool disposed = false;
        /// <summary>
        /// Holds only the most recently started announce task, which is the one
        /// WaitForAnnounceToStop waits on.
        /// </summary>
        private volatile System.Threading.Tasks.Task? announceTask;

        /// <summary>
        /// Gate read by the timer callbacks and by ScheduleKeepAlive; while it is false no
        /// keep-alive is scheduled and the ticks return at once.
        /// </summary>
        private volatile bool isDiscovering = false;
        private mDNSSendQueryService? queryServiceSRVtype;
        private mDNSSendQueryService? queryServicePTRtype;
        /// <summary>
        /// One-shot timer with an infinite period; each schedule sets a new jittered due time
        /// instead of using a fixed period.
        /// </summary>
        private System.Threading.Timer? queryServiceKeepAlive;
        /// <summary>
        /// Periodic timer that runs LivenessTick every LivenessCheckIntervalSeconds while discovery
        /// is active.
        /// </summary>
        private System.Threading.Timer? livenessTimer;

        public string ProviderName => "Makaretu.Dns (Multicast)";
        public bool IsRunning => isRunning;

        public event EventHandler<ServerServiceProfile>? ServiceDiscovered;
        public event EventHandler<ServerServiceProfile>? ServiceTurnedOff;

        /// <summary>
        /// Only stores its arguments; nothing is sent or created until PublishService or
        /// StartDiscovery is called.
        /// </summary>
        public MulticastMdnsProvider(string localInstanceID, Func<string> getAppIdentFnc, IMulticastLockHolder? multicastLockHolder = null)
        {
            this.filterlocalInstanceID = localInstanceID;
            this.getAppIdent = getAppIdentFnc;
            this.multicastLockHolder = multicastLockHolder;
        }

        /// <summary>
        /// Publikuje službu cez mDNS (multicast variant)
        /// </summary>
        public void PublishService(ServerServiceProfile httpServerServiceProfile)
        {
            // After Dispose, publishing does nothing and nothing is stored.
            if (disposed) return;

            // The first call from either publishing or discovery starts the shared multicast
            // service; later calls reuse it.
            if (!isRunning)
            {
                GetMulticastService()?.Start();
                isRunning = true;
            }

            // Example: instance "abc" with AppIdent "app" is advertised as "abc.app", and a
            // receiver whose app identity is "app" matches it through IsMyAppIdent's ".app" suffix
            // test; an empty AppIdent leaves the bare instance name.
            string serviceName = string.IsNullOrEmpty(httpServerServiceProfile.AppIdent)
                ? httpServerServiceProfile.ServiceInstaneceName
                : httpServerServiceProfile.ServiceInstaneceName + "." + httpServerServiceProfile.AppIdent;

            var serviceDiscovery = GetServiceDiscovery();
            var serviceProfile = new ServiceProfile(
                      serviceName, //instance name
                      httpServerServiceProfile.ServiceName,//"_myservice._tcp", //service name
                      httpServerServiceProfile.Port,
                      new List<IPAddress>() { httpServerServiceProfile.ServerIP });

            // TXT properties are added only when their value is present; device codes are joined
            // with ";", so ["A","B"] becomes "A;B".
            if (httpServerServiceProfile.CodeDevices?.Count > 0)
                serviceProfile.AddProperty("devices", string.Join(";", httpServerServiceProfile.CodeDevices));

            if (!string.IsNullOrEmpty(httpServerServiceProfile.UrlEndPoint))
                serviceProfile.AddProperty("endpoint", httpServerServiceProfile.UrlEndPoint);

            if (!string.IsNullOrEmpty(httpServerServiceProfile.Path))
                serviceProfile.AddProperty("path", httpServerServiceProfile.Path);

            if (!string.IsNullOrEmpty(httpServerServiceProfile.Version))
                serviceProfile.AddProperty("version", httpServerServiceProfile.Version);

            // The port goes into the TXT data as text only when it is positive.
            if (httpServerServiceProfile.Port > 0)
                serviceProfile.AddProperty("port", httpServerServiceProfile.Port.ToString());

            if (!string.IsNullOrEmpty(httpServerServiceProfile.ServerProtocol))
                serviceProfile.AddProperty("protocol", httpServerServiceProfile.ServerProtocol);

            // Written from ServiceType's string form whenever that string is non-empty.
            if (!string.IsNullOrEmpty(httpServerServiceProfile.ServiceType.ToString()))
                serviceProfile.AddProperty("servertype", httpServerServiceProfile.ServiceType.ToString());

            if (!string.IsNullOrEmpty(httpServerServiceProfile.AppIdent))
                serviceProfile.AddProperty("ident", httpServerServiceProfile.AppIdent);

            if (!string.IsNullOrEmpty(httpServerServiceProfile.DeviceName))
                serviceProfile.AddProperty("name", httpServerServiceProfile.DeviceName);

            // Replaces any earlier entry for the same instance name, so UnPublishService and the
            // shutdown goodbyes act on the most recently published profile.
            localServiceProfiles[httpServerServiceProfile.ServiceInstaneceName] = serviceProfile;

            // Advertise registers the profile with the discovery object; the task below adds
            // repeated unsolicited announcements of it.
            serviceDiscovery.Advertise(serviceProfile);

            // Referencia na discovery, cez ktorú sa služba zverejnila — ak sa medzitým
            // vymení (alebo zastaví), opakovaný announce sa ukončí.
            var serviceDiscoverySnapshot = serviceDiscovery;
            var serviceProfileSnapshot = serviceProfile;
            var httpServerServiceProfileSnapshot = httpServerServiceProfile;

            // Announce sa spusti na threadpoole, aby metoda vratila okamzite — inak by
            // opakovany announce blokoval volajuce vlakno.
            announceTask = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    for (int i = 0; i < AnnounceRepeatCount; i++)
                    {
                        // Compares against the live field: once Dispose has nulled
                        // serviceDiscovery, or a new instance has been created, the check fails
                        // and announcing stops.
                        if (disposed || !ReferenceEquals(serviceDiscoverySnapshot, this.serviceDiscovery))
                        {
                            MdnsLogger.LogDebug($"[{ProviderName}] Announce zastaveny — sluzba mDNS sa medzitym zastavila");
                            break;
                        }
                        // The loop adds no delay between iterations; any spacing between
                        // announcements comes from Announce itself.
                        serviceDiscoverySnapshot.Announce(serviceProfileSnapshot);
                    }
                }
                catch (Exception exAnnounce)
                {
                    // Exceptions are only logged, so the task completes normally and the Wait in
                    // WaitForAnnounceToStop does not throw because of an announce failure.
                    MdnsLogger.LogDebug($"[{ProviderName}] Announce error {exAnnounce}, zariadenia: {string.Join(", ", httpServerServiceProfileSnapshot.CodeDevices ?? new List<string>())}");
                }
            });

            MdnsLogger.LogDebug($"[{ProviderName}] Zverejnená služba {httpServerServiceProfile.UrlEndPoint}, zariadenia: {string.Join(", ", httpServerServiceProfile.CodeDevices ?? new List<string>())}");
        }

        /// <summary>
        /// Počká (s ohraničením), kým dobehne pozadný Announce task — aby sa goodbye
        /// nevysielalo naraz s rozpracovaným announce vysielaním.
        /// </summary>
        private void WaitForAnnounceToStop()
        {
            // The volatile field is read once, so a concurrent PublishService that replaces
            // announceTask does not change which task is waited on.
            var task = announceTask;
            if (task == null || task.IsCompleted) return;
            try
            {
                // Returns after at most AnnounceStopWaitMs whether or not the task finished; the
                // result is not checked.
                task.Wait(AnnounceStopWaitMs);
            }
            catch (Exception)
            {
                // task skončil zrušením/chybou — ideme ďalej
            }
        }

        /// <summary>
        /// Odhlási (unpublish) lokálnu službu
        /// </summary>
        public void UnPublishService(string ServiceInstanceName)
        {
            // Lookup uses the same key PublishService stored the profile under, which is the
            // instance name without the app-ident suffix.
            if (localServiceProfiles.TryGetValue(ServiceInstanceName, out var serviceProfile))
            {
                // The entry is removed before the goodbye is sent, so a second call for the same
                // name takes the else branch even if this goodbye fails.
                localServiceProfiles.Remove(ServiceInstanceName);

                // Without a discovery object there is nothing to send the goodbye through; the
                // entry is still dropped.
                if (disposed || this.serviceDiscovery == null)
                {
                    MdnsLogger.LogAlways($"[{ProviderName}] Odhlásenie služby {serviceProfile.FullyQualifiedName} sa neposlalo — mDNS je už zastavená");
                    return;
                }

                // Local copy keeps a concurrent Dispose, which nulls the field, from changing the
                // instance used below.
                var serviceDiscovery = this.serviceDiscovery;
                // Waiting first keeps the goodbye from interleaving with announcements that are
                // still being sent for the same profile.
                WaitForAnnounceToStop();
                try
                {
                    serviceDiscovery.Unadvertise(serviceProfile);
                    MdnsLogger.LogAlways($"[{ProviderName}] Odhlásená služba {serviceProfile.FullyQualifiedName} (goodbye)");
                }
                catch (Exception exUnpub)
                {
                    MdnsLogger.LogAlways($"[{ProviderName}] Odhlásenie služby {serviceProfile.FullyQualifiedName} zlyhalo: {exUnpub.Message}");
                }
            }
            else
            {
                MdnsLogger.LogDebug($"[{ProviderName}] Služba {ServiceInstanceName} sa neodhlasuje — nie je medzi zverejnenými " +
                    "(už bola odhlásená, alebo ju zverejnil niekto iný)");
            }
        }

        /// <summary>
        /// Odhlási (goodbye) všetky lokálne zverejnené služby — volá sa pri ukončení
        /// aplikácie pred zastavením mDNS, aby zariadenia v zozname nenechalo viseť
        /// až do vypršania TTL (bez goodbye by zostali ~75 min).
        /// </summary>
        private void UnpublishAllLocalServices()
        {
            // With nothing published, both the announce wait and the flush sleep are skipped.
            if (localServiceProfiles.Count == 0) return;

            var serviceDiscovery = this.serviceDiscovery;
            if (serviceDiscovery == null) return;

            // Rozpracovaný announce sa nechá dobehnúť, až potom ide goodbye
            WaitForAnnounceToStop();

            // Each profile is unadvertised separately; a failure is logged and the remaining
            // profiles still get their goodbye.
            foreach (var serviceProfile in localServiceProfiles.Values.ToList())
            {
                try
                {
                    serviceDiscovery.Unadvertise(serviceProfile);
                    MdnsLogger.LogAlways($"[{ProviderName}] Odhlásená služba {serviceProfile.FullyQualifiedName} (goodbye pri ukončení)");
                }
                catch (Exception exUnpub)
                {
                    MdnsLogger.LogAlways($"[{ProviderName}] Odhlásenie služby {serviceProfile.FullyQualifiedName} pri ukončení zlyhalo: {exUnpub.Message}");
                }
            }
            // Cleared whether or not the individual goodbyes succeeded.
            localServiceProfiles.Clear();

            // Krátke čakanie, kým sa goodbye paket naozaj odošle
            try { System.Threading.Thread.Sleep(GoodbyeFlushMs); } catch { }
        }

        /// <summary>
        /// Spustí externé nájdenie služieb multicast verzia
        /// </summary>
        public void StartDiscovery()
        {
            // Calling this again while discovery runs replaces the PTR burst, moves the keep-alive
            // due time, resets the liveness period and acquires the lock holder again.
            var mdns = GetMulticastService();
            if (!isRunning)
            {
                mdns?.Start();
                isRunning = true;
            }

            // Multicast Lock musí byť držaný počas celého discovery — systém inak
            // multicast pakety filtruje.
            multicastLockHolder?.Acquire();

            MdnsLogger.LogAlways($"[{ProviderName}] Hľadanie dostupných lokálnych služieb");
            // Called so the ServiceDiscovery and its event handlers exist before any query goes
            // out; the returned reference is not used here.
            var serviceDiscovery = GetServiceDiscovery();

            // Must be set before ScheduleKeepAlive, which returns without scheduling while this
            // flag is false.
            isDiscovering = true;
            StartQueryBurst(mdns);
            ScheduleKeepAlive("štart discovery");
            StartLivenessCheck();
        }

        public void StopDiscovery()
        {
            // Cleared first so timer callbacks already in progress return at their isDiscovering
            // check.
            isDiscovering = false;
            StopLivenessCheck();
            lock (lockKeepAlive)
            {
                DisposeSilent(queryServiceKeepAlive);
                queryServiceKeepAlive = null;
            }

            // The multicast service and service discovery are not stopped here, so services
            // published by this provider stay advertised.
            DisposeSilent(queryServicePTRtype);
            queryServicePTRtype = null;

            multicastLockHolder?.Release();

            // Po stope discovery sa zoznam služieb už nemá ako obnoviť — zahoď ho,
            // aby po znovu-štarte UI neukazovalo zastarané služby
            ClearRemoteServiceProfiles();
        }

        /// <summary>
        /// Reštartuje hľadanie služieb po zmene siete: vyčistí zoznam objavených služieb
        /// a pošle nový burst PTR dotazov. Ak discovery nebeží, spustí ho.
        /// </summary>
        public void RestartDiscoveryBurst()
        {
            // When discovery is not active, this falls back to a full StartDiscovery, which also
            // starts the liveness timer.
            if (!isDiscovering)
            {
                StartDiscovery();
                return;
            }

            MdnsLogger.LogAlways($"[{ProviderName}] Nový burst hľadania lokálnych služieb (zmena siete)");

            // V novej sieti môžu byť dostupné iné služby — vyčistený zoznam
            // sa zostaví nanovo z odpovedí
            ClearRemoteServiceProfiles();

            // The lock is acquired again because the network change may have come after discovery
            // started.
            multicastLockHolder?.Acquire();

            // The liveness timer is left running with its current period.
            var mdns = GetMulticastService();
            StartQueryBurst(mdns);
            ScheduleKeepAlive("reštart po zmene siete");
        }

        /// <summary>
        /// The previous burst is disposed before it is replaced, so only one PTR burst is active at
        /// a time; the numeric arguments are passed unchanged to mDNSSendQueryService, and the same
        /// values are used for the A queries in QueryOtherRecords.
        /// </summary>
        private void StartQueryBurst(MulticastService? mdns)
        {
            // Burst PTR dotazov ("_galviren._tcp.local"), ktorý sa rýchlo ukončí sám (queryMax).
            DisposeSilent(queryServicePTRtype);
            queryServicePTRtype = new mDNSSendQueryService(() =>
            {
                var instance = DomainName.Join(instanceName, "local");
                mdns?.SendQuery(instance, DnsClass.IN, DnsType.PTR);
                MdnsLogger.LogDebug($"[{ProviderName}] Query PTR '{instance}'");
            },
            TimeSpan.FromMilliseconds(800), TimeSpan.Zero, 5);
            queryServicePTRtype?.Start();
        }

        /// <summary>
        /// Static, so one generator is shared by every provider instance.
        /// </summary>
        static readonly Random random = new Random();

        private static TimeSpan NextKeepAliveInterval()
        {
            // Perióda KeepAliveIntervalSeconds (60 s) s ±jitterom — zariadenia sa tak
            // nemajú na sieti odpoveďami synchronizovať (thundering herd).
            var jitter = (random.NextDouble() * 2 - 1) * KeepAliveJitterRatio;
            // Example: NextDouble 0.75 gives jitter (1.5 − 1) × 0.2 = 0.1 and a 66 s delay;
            // NextDouble 0.0 gives −0.2 and 48 s.
            return TimeSpan.FromSeconds(KeepAliveIntervalSeconds * (1 + jitter));
        }

        /// <summary>
        /// Creates the one-shot timer on the first call and otherwise moves its due time, so every
        /// call pushes the next keep-alive a full jittered interval into the future.
        /// </summary>
        private void ScheduleKeepAlive(string reason)
        {
            lock (lockKeepAlive)
            {
                // Checked inside the lock, where StopDiscovery and Dispose also dispose the timer,
                // so a late schedule cannot leave a live timer behind once discovery has stopped.
                if (!isDiscovering) return;

                var interval = NextKeepAliveInterval();
                if (queryServiceKeepAlive == null)
                    queryServiceKeepAlive = new System.Threading.Timer(KeepAliveTick, null, interval, System.Threading.Timeout.InfiniteTimeSpan);
                else
                    queryServiceKeepAlive.Change(interval, System.Threading.Timeout.InfiniteTimeSpan);

                MdnsLogger.LogDebug($"[{ProviderName}] Udržovací PTR dotaz naplánovaný o {interval.TotalSeconds:F0} s ({reason})");
            }
        }

        /// <summary>
        /// Volá sa po prijatí odpovede od inej služby — vlastný udržovací PTR dotaz sa odloží.
        /// </summary>
        private void DeferKeepAlive(string instanceId)
        {
            // Each answer from another instance postpones this host's own keep-alive, so while
            // others keep answering, this host seldom sends one; ScheduleKeepAlive checks the flag
            // again under its lock.
            if (!isDiscovering || queryServiceKeepAlive == null) return;
            ScheduleKeepAlive($"odložený, zachytená cudzia odpoveď od '{instanceId}'");
        }

        /// <summary>
        /// Reads the field instead of calling GetMulticastService, so a tick arriving after Dispose
        /// does not create a new multicast service.
        /// </summary>
        private void KeepAliveTick(object? state)
        {
            try
            {
                if (!isDiscovering) return;
                var mdns = multicastService;
                if (mdns == null) return;

                var instance = DomainName.Join(instanceName, "local");
                mdns.SendQuery(instance, DnsClass.IN, DnsType.PTR);
                MdnsLogger.LogDebug($"[{ProviderName}] Query PTR '{instance}' (udržovací)");
            }
            catch (Exception ex)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] Udržovací PTR dotaz zlyhal: {ex.Message}");
            }
            finally
            {
                // Rescheduling in finally keeps the chain going after a failed send; once
                // discovery stops, ScheduleKeepAlive returns without rescheduling, which ends the
                // chain.
                ScheduleKeepAlive("ďalší cyklus");  // keep-alive musí bežať bez prerušenia
            }
        }

        // === Živosť známych zariadení ===

        private void StartLivenessCheck()
        {
            // After Dispose the timer is never created again; otherwise an existing timer only has
            // its period reset.
            lock (lockLivenessTimer)
            {
                if (disposed) return;
                var interval = TimeSpan.FromSeconds(LivenessCheckIntervalSeconds);
                if (livenessTimer == null)
                    livenessTimer = new System.Threading.Timer(LivenessTick, null, interval, interval);
                else
                    livenessTimer.Change(interval, interval);
            }
        }

        /// <summary>
        /// Disposed and nulled under the same lock that StartLivenessCheck uses, so a restart
        /// creates a fresh timer.
        /// </summary>
        private void StopLivenessCheck()
        {
            lock (lockLivenessTimer)
            {
                DisposeSilent(livenessTimer);
                livenessTimer = null;
            }
        }

        /// <summary>
        /// Priebežná kontrola živosti známych služieb: vypršaná služba sa odoberie
        /// (rovnako ako pri goodbye pakete), inak sa podľa potreby ešte raz overí.
        /// </summary>
        private void LivenessTick(object? state)
        {
            // Runs on a timer thread; every exception is caught and logged so the periodic timer
            // keeps firing.
            try
            {
                if (disposed || !isDiscovering) return;
                var mdns = multicastService;
                if (mdns == null) return;

                var now = DateTime.UtcNow;
                var probeMinInterval = TimeSpan.FromSeconds(LivenessProbeMinIntervalSeconds);
                List<KeyValuePair<string, mDNSServiceProfile>> snapshot;
                lock (lockRemoteProfiles)
                {
                    // Iterates over a copy because RemoveServiceInstance takes the same lock and
                    // removes entries during the loop.
                    snapshot = remoteServiceProfiles.ToList();
                }

                foreach (var kv in snapshot)
                {
                    var profile = kv.Value;
                    if (profile == null) continue;

                    // Expiry goes through RemoveServiceInstance, the same path as a goodbye, so a
                    // valid profile raises ServiceTurnedOff.
                    if (profile.IsExpired(now, out var expireReason))
                    {
                        MdnsLogger.LogAlways($"[{ProviderName}] Služba '{kv.Key}' {expireReason} — odoberá sa");
                        RemoveServiceInstance(kv.Key);
                        continue;
                    }

                    // The probe is sent only to services that have not expired.
                    if (profile.NeedsLivenessProbe(now, probeMinInterval))
                        SendLivenessProbe(mdns, kv.Key, profile, now);
                }
            }
            catch (Exception ex)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] Kontrola živosti zlyhala: {ex.Message}");
            }
        }

        /// <summary>
        /// Pošle overovací SRV dotaz (+ A dotaz na host) pre danú službu.
        /// </summary>
        private void SendLivenessProbe(MulticastService mdns, string instanceId, mDNSServiceProfile profile, DateTime nowUtc)
        {
            try
            {
                // Without a full instance name, nothing is sent and the probe time is not
                // recorded.
                var fullName = profile.InstanceFullName;
                if (fullName == null) return;

                // Recorded before sending, so a send that throws still counts toward the minimum
                // probe interval.
                profile.MarkProbeSent(nowUtc);
                mdns.SendQuery(fullName, DnsClass.IN, DnsType.SRV);

                var hostName = profile.HostName;
                // The A query for the host is added only when the profile already knows a host
                // name.
                if (hostName != null)
                    mdns.SendQuery(hostName, DnsClass.IN, DnsType.A);

                MdnsLogger.LogDebug($"[{ProviderName}] Overenie živosti '{instanceId}' — dotaz SRV '{fullName}'" +
                    (hostName != null ? $" + A '{hostName}'" : string.Empty));
            }
            catch (Exception ex)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] Overenie živosti '{instanceId}' zlyhalo: {ex.Message}");
            }
        }

        /// <summary>
        /// Žiadosť o obnovu zoznamu služieb (návrat aplikácie do popredia): spustí nový
        /// burst PTR dotazov. Limitované najmenším odstupom, aby sa dotazy
        /// neodosielali stále dookola.
        /// </summary>
        public bool RequestDiscoveryRefresh()
        {
            // Refused while discovery is off or after Dispose; the caller sees false.
            if (disposed || !isDiscovering) return false;
            var mdns = multicastService;
            if (mdns == null) return false;

            var now = DateTime.UtcNow;
            lock (lockKeepAlive)
            {
                // Example: with the last accepted refresh at 12:00:00, a call at 12:00:07 returns
                // false and one at 12:00:10 is accepted.
                if (now - lastRefreshUtc < TimeSpan.FromSeconds(RefreshMinIntervalSeconds))
                    return false;
                // Updated inside the lock, so two concurrent callers cannot both pass the interval
                // check.
                lastRefreshUtc = now;
            }

            MdnsLogger.LogAlways($"[{ProviderName}] Vyžiadaná obnova zoznamu služieb (návrat z pozadia)");
            // Unlike RestartDiscoveryBurst, the list of known services is kept and only new
            // queries are sent.
            StartQueryBurst(mdns);
            ScheduleKeepAlive("vyžiadaná obnova");

            return true;
        }

        /// <summary>
        /// Copies the dictionary under the lock, then builds the result outside it; profiles that
        /// are not yet valid are left out.
        /// </summary>
        public IReadOnlyList<LanServiceLivenessInfo> GetKnownServices()
        {
            List<KeyValuePair<string, mDNSServiceProfile>> snapshot;
            lock (lockRemoteProfiles)
            {
                snapshot = remoteServiceProfiles.ToList();
            }

            var result = new List<LanServiceLivenessInfo>();
            foreach (var kv in snapshot)
            {
                var profile = kv.Value;
                if (profile == null || !profile.IsServiceProfileValid()) continue;

                var sp = mDNSServiceProfile.ToHttpServerServiceProfile(profile);
                // TtlSeconds is cast from a double and truncated, so 74.9 seconds becomes 74;
                // missing IP and codes become an empty string and an empty list.
                result.Add(new LanServiceLivenessInfo
                {
                    InstanceId = kv.Key,
                    DeviceName = sp.DeviceName,
                    LastSeenUtc = profile.LastSeenUtc,
                    TtlSeconds = (int)profile.LivenessTtl.TotalSeconds,
                    ServerIp = sp.ServerIP?.ToString() ?? string.Empty,
                    Port = sp.Port,
                    Codes = sp.CodeDevices ?? new List<string>()
                });
            }

            return result;
        }

        /// <summary>
        /// Vynúti overenie jednej konkrétnej služby (kontrola odpojenia):
        /// pošle jej SRV dotaz a služba sa odoberie, ak do timeoutu
        /// neodpovie.
        /// </summary>
        public bool RequestRecheck(string instanceId, int timeoutSeconds = 0)
        {
            // Returns false for an empty ID, after Dispose, while discovery is off, or when the ID
            // is not among the known services.
            if (string.IsNullOrEmpty(instanceId) || disposed || !isDiscovering) return false;
            var mdns = multicastService;
            if (mdns == null) return false;

            mDNSServiceProfile? profile;
            lock (lockRemoteProfiles)
            {
                if (!remoteServiceProfiles.TryGetValue(instanceId, out profile))
                    return false;
            }

            // Example: timeoutSeconds 0 gives the 10 s default, timeoutSeconds 3 gives 3 s.
            var timeout = TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : RecheckTimeoutSeconds);
            var now = DateTime.UtcNow;
            // This method removes nothing itself; profiles are removed only through
            // RemoveServiceInstance, called from LivenessTick when IsExpired reports expiry, or
            // from a goodbye.
            profile.MarkRecheckRequested(now, timeout);

            MdnsLogger.LogAlways($"[{ProviderName}] Overuje sa, či služba '{instanceId}' ešte žije " +
                $"(odpoveď do {timeout.TotalSeconds:F0} s, inak sa odoberie)");

            // The probe is sent at once, regardless of the minimum probe interval used by
            // LivenessTick.
            SendLivenessProbe(mdns, instanceId, profile, now);
            return true;
        }

        /// <summary>
        /// Vyčistí a uvoľní všetky dočasné (objavené) profily vzdialených služieb
        /// </summary>
        private void ClearRemoteServiceProfiles()
        {
            // The dictionary is emptied under the lock, but the profiles are disposed outside it.
            List<mDNSServiceProfile> snapshot;
            lock (lockRemoteProfiles)
            {
                snapshot = remoteServiceProfiles.Values.ToList();
                remoteServiceProfiles.Clear();
            }

            // No ServiceTurnedOff event is raised for the cleared profiles.
            foreach (var profile in snapshot)
                profile?.Dispose();
        }

        /// <summary>
        /// Order matters: flags first so callbacks stop, then timers, then goodbyes while the
        /// multicast service still runs, and only then stop and dispose.
        /// </summary>
        public void Dispose()
        {
            // Set first so the announce loop and timer callbacks stop at their next check.
            disposed = true;
            isDiscovering = false;
            StopLivenessCheck();

            lock (lockKeepAlive)
            {
                DisposeSilent(queryServiceKeepAlive);
                queryServiceKeepAlive = null;
            }
            // The PTR burst is disposed here as well as in StopDiscovery, so Dispose does not
            // depend on StopDiscovery having been called.
            DisposeSilent(queryServicePTRtype);
            DisposeSilent(queryServiceSRVtype);

            // Pred zastavením mDNS sa korektne odhlásia všetky zverejnené služby (goodbye),
            // inak zariadenia v zozname zostanú ~75 min (do vypršania TTL zverejnenej služby)
            try { UnpublishAllLocalServices(); } catch (Exception exUnpub) { MdnsLogger.LogAlways($"[{ProviderName}] Odhlásenie zverejnených služieb pri ukončení zlyhalo: {exUnpub.Message}"); }

            // Stop mDNS before disposing
            try { multicastService?.Stop(); } catch (Exception) { }
            // A second Dispose finds the fields null and the dictionaries empty, so it sends
            // nothing.
            DisposeSilent(multicastService);
            DisposeSilent(serviceDiscovery);
            DisposeSilent(multicastLockHolder);

            localServiceProfiles.Clear();
            ClearRemoteServiceProfiles();
            // Nulling after disposal makes the announce loop's reference check fail and keeps tick
            // callbacks from using the disposed service.
            multicastService = null;
            serviceDiscovery = null;
            isRunning = false;
        }

        /// <summary>
        /// Disposes multicast discovery objects without throwing
        /// </summary>
        private void DisposeSilent(IDisposable? disposable)
        {
            // Null input is allowed; any exception thrown by Dispose is swallowed.
            try
            {
                disposable?.Dispose();
            }
            catch (Exception)
            {
                // chyby pri disposeovani ignoruj
            }
        }

        /// <summary>
        /// Double-checked creation: the unlocked test avoids taking the lock once the object
        /// exists, and the second test inside the lock keeps two threads from both creating one.
        /// </summary>
        private ServiceDiscovery GetServiceDiscovery()
        {
            if (serviceDiscovery == null)
            {
                lock (lockServiceDiscovery)
                {
                    if (serviceDiscovery == null)
                    {
                        var mdns = GetMulticastService();
                        // The ServiceDiscovery is constructed without arguments; the multicast
                        // service obtained just above is captured by the handler below for its SRV
                        // query.
                        serviceDiscovery = new Makaretu.Dns.ServiceDiscovery();

                        // Each handler ignores names with no label starting with "_galviren".
                        serviceDiscovery.ServiceInstanceDiscovered += (s, e) =>
                        {
                            // Events are ignored unless some label starts with "_galviren", so
                            // other mDNS services on the network do not trigger SRV queries.
                            if (!e.ServiceInstanceName.Labels.Any(x => x.StartsWith("_galviren")))
                                return;

                            // The field is read when the event fires, so the notice reaches
                            // whichever PTR burst is running at that moment.
                            this.queryServicePTRtype?.NotifyResponseReceived();
                            MdnsLogger.LogDebug($"[{ProviderName}] mDNS instance discovered {e.ServiceInstanceName}");
                            // The SRV answer comes back through AnswerReceived, which stores it
                            // and then asks for the A and TXT records.
                            mdns.SendQuery(e.ServiceInstanceName, type: DnsType.SRV);
                        };
                        serviceDiscovery.ServiceDiscovered += (s, serviceName) =>
                        {
                            if (!serviceName.Labels.Any(e => e.StartsWith("_galviren")))
                                return;

                            MdnsLogger.LogDebug($"[{ProviderName}] mDNS service discovered {serviceName}");
                        };
                        // A goodbye from another instance removes its profile; the app-identity
                        // and own-instance filters are not applied here, and unknown IDs are
                        // ignored by RemoveServiceInstance.
                        serviceDiscovery.ServiceInstanceShutdown += (s, e) =>
                        {
                            if (!e.ServiceInstanceName.Labels.Any(x => x.StartsWith("_galviren")))
                                return;
                            // Uses the first label as the ID, the same key AnswerReceived stores
                            // profiles under.
                            var instanceId = e.ServiceInstanceName.Labels.FirstOrDefault();
                            if (!string.IsNullOrEmpty(instanceId))
                                RemoveServiceInstance(instanceId);
                        };
                    }
                }
            }

            return serviceDiscovery;
        }

        /// <summary>
        /// Case-insensitive; with app identity "app", the labels "app" and "abc.APP" match, but
        /// "abcapp" does not.
        /// </summary>
        bool IsMyAppIdent(string label)
        {
            return label.Equals(filterAppIdent, StringComparison.InvariantCultureIgnoreCase) ||
                label.EndsWith($".{filterAppIdent}", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Case-insensitive; with ID "host1", the labels "host1" and "HOST1.app" match, but
        /// "host10" does not.
        /// </summary>
        bool IsMyOwnInstance(string instanceLabel)
        {
            return instanceLabel.Equals(filterlocalInstanceID, StringComparison.InvariantCultureIgnoreCase) ||
                instanceLabel.StartsWith(filterlocalInstanceID + ".", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Same double-checked creation as GetServiceDiscovery; handlers are attached here, before
        /// any caller starts the service.
        /// </summary>
        private MulticastService GetMulticastService()
        {
            if (multicastService == null)
            {
                lock (lockMulticastService)
                {
                    if (multicastService == null)
                    {
                        multicastService = new Makaretu.Dns.MulticastService();
                        // Only IPv4 is used for sending and receiving.
                        multicastService.UseIpv4 = true;
                        multicastService.UseIpv6 = false; //nahodou nezapinat

                        multicastService.QueryReceived += (s, e) =>
                        {
                        };

                        multicastService.NetworkInterfaceDiscovered += (s, e) =>
                        {
                            foreach (var item in e.NetworkInterfaces)
                            {
                                MdnsLogger.LogDebug($"[{ProviderName}] Network new '{item.Description}' multi '{item.SupportsMulticast}'");
                            }
                        };

                        // Runs for every received answer message; matching records are stored per
                        // instance, and an SRV record also triggers the A and TXT queries.
                        multicastService.AnswerReceived += (s, e) =>
                        {
                            string? foundInstanceId = null;
                            foreach (var record in e.Message.Answers)
                            {
                                // The label test accepts both "_galviren…" service labels and
                                // instance labels starting with "galviren". Records whose names
                                // contain neither are skipped.
                                if (!record.Name.Labels.Any(x => x.StartsWith($"_{filterAnswers}") || x.StartsWith(filterAnswers)))
                                    continue;

                                // Only SRV, TXT and address records are handled here; PTR answers
                                // reach the code through ServiceDiscovery's
                                // ServiceInstanceDiscovered instead.
                                if (record is SRVRecord || record is TXTRecord || record is AddressRecord)
                                {
                                    // Applied only when an app identity is set; with identity
                                    // "app", a record for "abc.app" passes and one for "abc.other"
                                    // is skipped.
                                    if (!string.IsNullOrEmpty(filterAppIdent) &&
                                        !record.Name.Labels.Any(IsMyAppIdent))
                                    {
                                        MdnsLogger.LogDebug($"[{ProviderName}] Not my appIdent {filterAppIdent} != {record}, {record.Type}");
                                        continue;  //nie je to moja appca
                                    }

                                    //ID inštancie je prvý label názvu záznamu
                                    var instanceId = record.Name.Labels.FirstOrDefault();
                                    if (!string.IsNullOrEmpty(instanceId) &&
                                        !IsMyOwnInstance(instanceId))
                                    {
                                        // Only the last matching instance in the message is kept,
                                        // so the keep-alive is postponed once per message.
                                        foundInstanceId = instanceId;
                                        AddAnswerToInstance(instanceId, record);

                                        if (record is SRVRecord)
                                        {
                                            // Uses the field instead of a captured local, so the
                                            // queries go through the service that exists when the
                                            // answer arrives.
                                            QueryOtherRecords(instanceId, multicastService, record);
                                        }
                                    }
                                }

                            }

                            // Prijatá odpoveď od inej služby — vlastný keep-alive PTR dotaz
                            // sa odloží.
                            if (foundInstanceId != null) DeferKeepAlive(foundInstanceId);
                        };

                        MdnsLogger.LogDebug($"[{ProviderName}] mDNS multi service created");
                    }
                }
            }
            return multicastService;
        }

        /// <summary>
        /// Returns the existing profile or creates and stores a new one under the lock, so
        /// concurrent answers for one ID share one profile.
        /// </summary>
        private mDNSServiceProfile GetOrAddRemoteServiceProfile(string instanceId)
        {
            lock (lockRemoteProfiles)
            {
                if (!remoteServiceProfiles.TryGetValue(instanceId, out var profile))
                {
                    profile = new mDNSServiceProfile(instanceId, instanceName);
                    remoteServiceProfiles[instanceId] = profile;
                }

                return profile;
            }
        }

        /// <summary>
        /// Po prijatí SRV odpovede dopytuje súvisiace A a TXT záznamy.
        /// </summary>
        private void QueryOtherRecords(string instanceId, MulticastService mdns, ResourceRecord answerRecord)
        {
            // Only SRV answers lead to follow-up queries; other record types pass through without
            // effect.
            if (answerRecord is SRVRecord answerSRVRecord)
            {
                try
                {
                    if (string.IsNullOrEmpty(instanceId))
                        return;

                    var instance = GetOrAddRemoteServiceProfile(instanceId);
                    if (instance != null)
                    {
                        // The SRV target host, as text, is the name queried for its A record.
                        var targetIP = answerSRVRecord.Target.ToString();
                        // The owner name of the SRV record is the name queried for its TXT record.
                        var targetTXT = answerSRVRecord.CanonicalName;
                        var queryServiceAtype = new mDNSSendQueryService(() =>
                        {
                            mdns.SendQuery(targetIP, type: DnsType.A);
                            MdnsLogger.LogDebug($"[{ProviderName}] Query A '{targetIP}'");
                        },
                        TimeSpan.FromMilliseconds(800), TimeSpan.Zero, 5);

                        var queryServiceTXTtype = new mDNSSendQueryService(() =>
                        {
                            mdns.SendQuery(targetTXT, type: DnsType.TXT);
                            MdnsLogger.LogDebug($"[{ProviderName}] Query TXT '{targetTXT}'");
                        },
                        TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(250), 5);

                        // Each SRV answer builds a new pair of query services and hands both to
                        // the profile.
                        instance.QueryOtherRecords(queryServiceAtype, queryServiceTXTtype);
                    }
                }
                catch (Exception ex)
                {
                    MdnsLogger.LogDebug($"[{ProviderName}] Query Ex {ex}");
                }
            }
        }

        /// <summary>
        /// Zapíše prijatú odpoveď (SRV/A/TXT) do logu a do profilu služby.
        /// </summary>
        private void AddAnswerToInstance(string instanceId, ResourceRecord answerRecord)
        {
            // The type-specific branches only log; storing happens below for every type alike.
            if (answerRecord is SRVRecord answerSRVRecord)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] IP Host '{answerSRVRecord.Target}' for '{answerSRVRecord.Name}' port '{answerSRVRecord.Port}'");
            }
            else if (answerRecord is AddressRecord addressRecord)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] A Record '{addressRecord.Name}' at {addressRecord.Address}");
            }
            else if (answerRecord is TXTRecord answerTXTRecord)
            {
                MdnsLogger.LogDebug($"[{ProviderName}] TXT Record '{answerTXTRecord.Name}' values : {string.Join("# ", answerTXTRecord.Strings)}");
            }

            // IDs of 10 characters or fewer are logged but not stored, so an 8-character ID is
            // dropped and an 11-character one is kept; QueryOtherRecords still calls
            // GetOrAddRemoteServiceProfile with the same ID afterward.
            if (!string.IsNullOrEmpty(instanceId) && instanceId.Length > 10)
                AddRecordToServiceInstance(instanceId, answerRecord);
        }

        /// <summary>
        /// Odstráni profil služby a oznámi jej zmiznutie cez ServiceTurnedOff.
        /// </summary>
        private void RemoveServiceInstance(string instanceId)
        {
            // The profile is taken out under the lock first, so a second removal of the same ID
            // returns at the lookup.
            mDNSServiceProfile? network;
            lock (lockRemoteProfiles)
            {
                if (!remoteServiceProfiles.TryGetValue(instanceId, out network))
                    return;
                remoteServiceProfiles.Remove(instanceId);
            }

            // Only profiles that were valid, and so could have been reported as discovered, are
            // reported as turned off.
            if (network.IsServiceProfileValid())
            {
                // Raised under lockNotify, so it does not interleave with a ServiceDiscovered
                // event from AddRecordToServiceInstance.
                lock (lockNotify)
                {
                    var httpServerServiceProfile = mDNSServiceProfile.ToHttpServerServiceProfile(network);
                    MdnsLogger.LogDebug($"[{ProviderName}] Removed {httpServerServiceProfile}");
                    MdnsLogger.LogAlways($"Odobratá dostupná služba.");

                    ServiceTurnedOff?.Invoke(this, httpServerServiceProfile);
                }
            }
        }

        /// <summary>
        /// Stores the record in the instance's profile and, once the profile is valid, reports it
        /// through ServiceDiscovered.
        /// </summary>
        private void AddRecordToServiceInstance(string instanceId, ResourceRecord record)
        {
            if (string.IsNullOrEmpty(instanceId)) return;

            var network = GetOrAddRemoteServiceProfile(instanceId);

            // Every accepted record is added, even when the profile has not yet become valid.
            network.AddResourceRecord(record);

            if (network.IsServiceProfileValid())
            {
                lock (lockNotify)
                {
                    // Checked and cleared under lockNotify, so two threads handling answers for
                    // the same profile cannot both pass the check before ClearNotify runs.
                    if (network.NeedNotifyChanges())
                    {
                        var httpServerServiceProfile = mDNSServiceProfile.ToHttpServerServiceProfile(network);
                        MdnsLogger.LogDebug($"[{ProviderName}] Discovered {httpServerServiceProfile}");
                        MdnsLogger.LogAlways($"Objavená nová služba. Zariadenia: {string.Join("; ", httpServerServiceProfile.CodeDevices)}");
                        network.ClearNotify();
                        ServiceDiscovered?.Invoke(this, httpServerServiceProfile);
                    }
                }
            }
        }
    }
}
