using Makaretu.Dns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Tools;

namespace Galviren.Comm.mDNS
{
  public class mDNSServiceProfile : IDisposable
  {
    // TTL used when the discovered record carries no TTL.
    private static readonly TimeSpan DefaultLivenessTtl = TimeSpan.FromSeconds(120);
    // Upper bound, so a long on-the-wire TTL does not keep a removed host listed.
    private static readonly TimeSpan MaxLivenessTtl = TimeSpan.FromSeconds(120);
    // Lower bound, so a short TTL does not drop a host after a single missed refresh.
    private static readonly TimeSpan MinLivenessTtl = TimeSpan.FromSeconds(30);
    // Active probe-before-expiry is expressed as a fraction of the effective liveness TTL.
    private const double ProbeAtTtlRatio = 0.8;

    // Set only when the relevant (A / TXT) records actually change (added or different),
    // not on every record the provider delivers.
    private bool needNotify;

    public readonly string ServiceName;
    public readonly string InstanceID;
    private mDNSSendQueryService queryServiceAtype;
    private mDNSSendQueryService queryServiceTXTtype;

    private TimeSpan? srvTtl;
    private TimeSpan? addressTtl;

    public DomainName InstanceFullName { get; private set; }
    public DomainName HostName { get; private set; }

    // Liveness bookkeeping. timestamps are UTC; access is serialised via lockLiveness.
    public DateTime LastSeenUtc { get; private set; } = DateTime.UtcNow;

    /// <summary>
    /// Effective time-to-live of this service profile: the shorter of the SRV / address TTL announced by the peer,
    /// clamped to <see cref="MinLivenessTtl"/> / <see cref="MaxLivenessTtl"/>,
    /// falling back to the default when no TTL was announced.
    /// </summary>
    public TimeSpan LivenessTtl
    {
      get
      {
        lock (lockLiveness)
        {
          TimeSpan ttl = DefaultLivenessTtl;

          // The shorter of the SRV and address TTL wins. For example SRV 4500 s and A 10 s gives
          // 10 s, which the floor raises to 30 s.
          if (srvTtl.HasValue && addressTtl.HasValue)
            ttl = srvTtl.Value < addressTtl.Value ? srvTtl.Value : addressTtl.Value;
          else if (srvTtl.HasValue)
            ttl = srvTtl.Value;
          else if (addressTtl.HasValue)
            ttl = addressTtl.Value;

          if (ttl > MaxLivenessTtl)
            ttl = MaxLivenessTtl;
          if (ttl < MinLivenessTtl)
            ttl = MinLivenessTtl;

          return ttl;
        }
      }
    }

    private DateTime lastProbeUtc = DateTime.MinValue;
    private DateTime recheckDeadlineUtc = DateTime.MinValue;
    private DateTime recheckBaselineSeenUtc = DateTime.MinValue;
    private readonly object lockLiveness = new object();

    private readonly List<ResourceRecord> dnsRecords = new List<ResourceRecord>();
    public mDNSServiceProfile(string instanceID, string serviceName)
    {
      this.InstanceID = instanceID;
      this.ServiceName = serviceName;
    }

    /// <summary>
    /// Adds a DNS resource record (SRV / A / TXT) to the profile.
    /// </summary>
    internal void AddResourceRecord(ResourceRecord resourceRecord)
    {
      lock (lockLiveness)
      {
        // Any record counts as a sign of life, including those that change nothing.
        LastSeenUtc = DateTime.UtcNow;

        if (resourceRecord is SRVRecord srv)
        {
          srvTtl = srv.TTL;
          InstanceFullName = srv.Name;
          HostName = srv.Target;
        }
        if (resourceRecord is AddressRecord address)
        {
          addressTtl = address.TTL;
        }
      }

      // The record list and the query services are updated outside lockLiveness.
      if (resourceRecord is AddressRecord)
      {
        var newAddress = resourceRecord as AddressRecord;
        var currentAddress = dnsRecords.Find(e => e is AddressRecord) as AddressRecord;

        // Set when no address was known or when it differs. It stays set until ClearNotify, so
        // several changes give one notification.
        needNotify = needNotify || (currentAddress == null || (currentAddress != null && !newAddress.Address.Equals(currentAddress.Address)));

        // At most one address record is kept; a newer A or AAAA record replaces the previous one.
        if (currentAddress != null)
          dnsRecords.Remove(currentAddress);

        dnsRecords.Add(newAddress);

        // A matching answer stops the retrying query; the reference is dropped so a later record
        // does not notify it again.
        queryServiceAtype?.NotifyResponseReceived();
        queryServiceAtype = null;
      }
      if (resourceRecord is TXTRecord)
      {
        var newTXTrecord = resourceRecord as TXTRecord;
        var currentTXTrecord = dnsRecords.Find(e => e is TXTRecord) as TXTRecord;

        // TXT strings are compared in order, so the same strings in a different order count as a
        // change.
        needNotify = needNotify || (currentTXTrecord == null || (currentTXTrecord != null && !newTXTrecord.Strings.SequenceEqual(currentTXTrecord.Strings)));

        if (currentTXTrecord != null)
          dnsRecords.Remove(currentTXTrecord);

        dnsRecords.Add(newTXTrecord);

        queryServiceTXTtype?.NotifyResponseReceived();
        queryServiceTXTtype = null;
      }
    }

    /// <summary>
    /// Converts mDNS service profile representation to <see cref="ServerServiceProfile"/>.
    /// </summary>
    public static ServerServiceProfile ToHttpServerServiceProfile(mDNSServiceProfile galvirenServiceProfile)
    {
      var serviceProfile = new ServerServiceProfile
      {
        ServiceName = galvirenServiceProfile.ServiceName,
        ServiceInstaneceName = galvirenServiceProfile.InstanceID,
        ServiceType = CommClientType.DiscoveryServer,
        CodeDevices = galvirenServiceProfile.GetTXTValues("devices"),
        Version = galvirenServiceProfile.GetTXTValue("version"),
        Path = galvirenServiceProfile.GetTXTValue("path"),
        Port = (ushort)galvirenServiceProfile.GetTXTValue("port").ToInt().GetValueOrDefault(),
        ServerIP = galvirenServiceProfile.GetIP(),
        UrlEndPoint = galvirenServiceProfile.GetTXTValue("endpoint"),
        ServerProtocol = galvirenServiceProfile.GetTXTValue("protocol")
      };

      var deviceName = galvirenServiceProfile.GetTXTValue("name");
      // A missing name becomes null rather than an empty string.
      serviceProfile.DeviceName = string.IsNullOrEmpty(deviceName) ? null : deviceName;

      return serviceProfile;
    }

    /// <summary>
    /// Indicates whether a change that requires notification has been observed since last reset.
    /// </summary>
    public bool NeedNotifyChanges()
    {
      return needNotify;
    }

    /// <summary>
    /// Clears the notification flag.
    /// </summary>
    public void ClearNotify()
    {
      needNotify = false;
    }

    /// <summary>
    /// Indicates whether the minimal set of records (A + TXT with devices) defines a usable service.
    /// </summary>
    public bool IsServiceProfileValid()
    {
      // Valid only with an address and a non-empty "devices" TXT value.
      var containsRecords = (dnsRecords.Count > 0);
      var isIP = IsIP();
      var isDevicesCodes = IsDevicesCodes();

      return containsRecords && isIP && isDevicesCodes;
    }

    /// <summary>
    /// Parses a TXT value into a list of semicolon separated values.
    /// </summary>
    public List<string> GetTXTValues(string key)
    {
      var value = GetTXTValue(key);
      // GetTXTValue never returns null, so a missing key gives the split of an empty string.
      if (value != null)
        return value.SplitToString(";");

      return new List<string>();
    }

    /// <summary>
    /// Gets the raw value for the specified TXT key or empty string when not found.
    /// </summary>
    public string GetTXTValue(string key)
    {
      var value = string.Empty;
      var txtRecords = dnsRecords.FindAll(e => e is TXTRecord).Select(x => x as TXTRecord).ToList();
      foreach (var txsRecord in txtRecords)
      {
        foreach (var s in txsRecord.Strings)
        {
          if (string.IsNullOrEmpty(s)) continue;
          // The key match is case-sensitive. "key=" with nothing after it counts as missing. The
          // break leaves only the inner loop, so a later TXT record can overwrite the value.
          if (s.StartsWith(key + "=") && s.Length > key.Length + 1)
          {
            value = s.Substring(key.Length + 1);
            break;
          }
        }
      }

      return value;
    }

    /// <summary>
    /// Checks presence of the "devices" TXT record.
    /// </summary>
    private bool IsDevicesCodes()
    {
      return !string.IsNullOrEmpty(GetTXTValue("devices"));
    }

    /// <summary>
    /// Checks whether an IP address was resolved for the service instance.
    /// </summary>
    private bool IsIP()
    {
      return !string.IsNullOrEmpty(GetIP()?.ToString());
    }

    /// <summary>
    /// Returns the IPv4 or IPv6 address from A / AAAA records, or null.
    /// </summary>
    public IPAddress GetIP()
    {
      var record = dnsRecords.Find(e => e is AddressRecord) as AddressRecord;
      if (record != null)
        return record.Address;

      return null;
    }

    /// <summary>
    /// Liveness: true when the peer has not been heard within <see cref="LivenessTtl"/>.
    /// In addition, when a re-check request has been issued, the peer that did not
    /// answer within the given timeout is also considered expired.
    /// </summary>
    /// <param name="nowUtc">Current time. UTC.</param>
    /// <param name="reason">Explanation of the cause of the missing service.</param>
    public bool IsExpired(DateTime nowUtc, out string reason)
    {
      lock (lockLiveness)
      {
        // A pending re-check fails when nothing was heard after it was requested, even if the TTL
        // has not run out.
        if (recheckDeadlineUtc != DateTime.MinValue && nowUtc >= recheckDeadlineUtc)
        {
          if (LastSeenUtc <= recheckBaselineSeenUtc)
          {
            reason = "na vyziadane overenie neodpovedala";
            return true;
          }

          // The peer answered, so the re-check is cleared and only the TTL rule applies from here
          // on.
          recheckDeadlineUtc = DateTime.MinValue;
        }

        var elapsed = nowUtc - LastSeenUtc;
        var ttl = LivenessTtlNoLock();
        // For example, last seen 130 s ago with a 120 s TTL gives expired.
        if (elapsed >= ttl)
        {
          reason = "neohlasila sa " + elapsed.TotalSeconds.ToString("F0") + " s (TTL " + ttl.TotalSeconds.ToString("F0") + " s)";
          return true;
        }
      }

      reason = null;
      return false;
    }

    /// <summary>
    /// True when the profile should receive an active probe: the minimum probe interval has elapsed and
    /// either a re-check is pending or the probe-at-TTL-ratio deadline has been reached.
    /// </summary>
    public bool NeedsLivenessProbe(DateTime nowUtc, TimeSpan minProbeInterval)
    {
      lock (lockLiveness)
      {
        // Limits the probe rate; a re-check sets lastProbeUtc to MinValue, so its first probe
        // passes this check.
        if (nowUtc - lastProbeUtc < minProbeInterval)
          return false;

        // While a re-check is waiting for its deadline, probes keep going out at minProbeInterval.
        if (recheckDeadlineUtc != DateTime.MinValue && nowUtc < recheckDeadlineUtc)
          return true;

        // Probes before the TTL runs out, giving the peer time to answer before IsExpired drops
        // it.
        return nowUtc - LastSeenUtc >= TimeSpan.FromTicks((long)(LivenessTtlNoLock().Ticks * ProbeAtTtlRatio));
      }
    }

    public void MarkProbeSent(DateTime nowUtc)
    {
      lock (lockLiveness)
        lastProbeUtc = nowUtc;
    }

    /// <summary>
    /// Requests an active re-check of the peer: remembers the last seen time, sets the deadline
    /// for an answer and resets the probe timer so the next probe is sent immediately.
    /// </summary>
    public void MarkRecheckRequested(DateTime nowUtc, TimeSpan timeout)
    {
      lock (lockLiveness)
      {
        // IsExpired compares against this baseline, so only records that arrive after the request
        // count as an answer.
        recheckBaselineSeenUtc = LastSeenUtc;
        recheckDeadlineUtc = nowUtc + timeout;
        lastProbeUtc = DateTime.MinValue;
      }
    }

    /// <summary>
    /// Same rule as LivenessTtl, for callers that already hold lockLiveness; the lock is not
    /// re-entered.
    /// </summary>
    private TimeSpan LivenessTtlNoLock()
    {
      TimeSpan ttl = DefaultLivenessTtl;

      if (srvTtl.HasValue && addressTtl.HasValue)
        ttl = srvTtl.Value < addressTtl.Value ? srvTtl.Value : addressTtl.Value;
      else if (srvTtl.HasValue)
        ttl = srvTtl.Value;
      else if (addressTtl.HasValue)
        ttl = addressTtl.Value;

      if (ttl > MaxLivenessTtl)
        ttl = MaxLivenessTtl;
      if (ttl < MinLivenessTtl)
        ttl = MinLivenessTtl;

      return ttl;
    }

    /// <summary>
    /// Each query retries until the matching record arrives in AddResourceRecord or its retries run
    /// out.
    /// </summary>
    internal void QueryOtherRecords(mDNSSendQueryService mDNSSendQueryServiceA, mDNSSendQueryService mDNSSendQueryServiceTXT)
    {
      this.queryServiceAtype = mDNSSendQueryServiceA;
      queryServiceAtype?.Start();

      this.queryServiceTXTtype = mDNSSendQueryServiceTXT;
      queryServiceTXTtype?.Start();
    }

    public void Dispose()
    {
      try
      {
        queryServiceAtype?.NotifyResponseReceived();
        queryServiceTXTtype?.NotifyResponseReceived();
      }
      catch (Exception)
      { }
    }
  }
}
