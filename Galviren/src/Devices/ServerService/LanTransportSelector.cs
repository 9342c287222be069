/*
 * Chooses how the client reaches a LAN server by probing the version endpoint over https and http.
 * For the first scheme that answers, it builds an HTTP client through the global init-client
 * event. Otherwise it returns null and the caller falls back to net.tcp. The chosen transport is
 * kept in ClientStorage per server address and port. RememberNetTcp, ForgetTransport and
 * ShouldRetryHttpAfterNetTcpFailure let the caller steer that memory; in Auto mode a remembered
 * net.tcp makes TryCreateHttpClient skip probing until it is forgotten.
 */
using Newtonsoft.Json.Linq;
using Galviren.Core;
using Galviren.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Galviren.Devices.ServerService;

/// <summary>
/// LAN-only transport election for the client. The HTTP transport (https or http) is probed
/// and the working one is remembered per server; when none answers, the caller keeps using net.tcp.
/// </summary>
internal static class LanTransportSelector
{
    /// <summary>
    /// Source tag passed with every message this class sends to HandleMessage.
    /// </summary>
    internal const string DeviceCode = "LAN";
    private const string SchemeHttps = "https";
    private const string SchemeHttp = "http";
    /// <summary>
    /// Stored marker for net.tcp; unlike the two schemes it is never probed.
    /// </summary>
    private const string TransportNetTcp = "nettcp";
    internal const string HttpApiPath = "/api/v1";
    /// <summary>
    /// Applied to both the request and the stream reads, so an unresponsive server costs about this
    /// long per scheme, twice in all before fallback.
    /// </summary>
    private const int ProbeTimeoutMs = 2000;

    private static string MemoryKey(POSClientConfig config)
    {
        return $"{nameof(LanTransportSelector)}.{(config.ServerIP ?? string.Empty).Trim().ToLowerInvariant()}:{config.ServerPort}";
    }

    private static string Remembered(POSClientConfig config)
    {
        // Null when nothing is stored; otherwise "https", "http" or "nettcp".
        return Galviren.Core.ClientStorage.GetItemOrDefault<string>(MemoryKey(config), null);
    }

    internal static void RememberNetTcp(POSClientConfig config)
    {
        Galviren.Core.ClientStorage.SetItem<string>(MemoryKey(config), TransportNetTcp);
    }

    internal static void ForgetTransport(POSClientConfig config)
    {
        Galviren.Core.ClientStorage.RemoveItem(MemoryKey(config));
    }

    internal static bool ShouldRetryHttpAfterNetTcpFailure(POSClientConfig config)
    {
        // True only in the case where TryCreateHttpClient skipped probing, so HTTP gets another
        // try after net.tcp fails.
        return config.LanTransport == POSClientLanTransport.Auto && Remembered(config) == TransportNetTcp;
    }

    /// <summary>
    /// Tries to give the LAN a working HTTP transport. Returns the POSClient (HTTP) that must be used;
    /// null means the caller must use the legacy net.tcp client.
    /// </summary>
    internal static POSClient TryCreateHttpClient(bool openImmediate, POSClientConfig config, Galviren.ProcessingData.OutputDevice outputDevice, POSServerDevice driver, out string failure)
    {
        failure = null;

        var remembered = Remembered(config);
        if (config.LanTransport == POSClientLanTransport.Auto && remembered == TransportNetTcp)
        {
            return null;
        }

        // A remembered http is probed first; anything else, including nothing stored, starts with
        // https.
        string[] probeOrder = remembered == SchemeHttp
            ? new[] { SchemeHttp, SchemeHttps }
            : new[] { SchemeHttps, SchemeHttp };

        var errors = new StringBuilder();
        foreach (var scheme in probeOrder)
        {
            var version = ProbeVersion(scheme, config.ServerIP, config.ServerPort, out var error);
            if (version == null)
            {
                errors.Append(scheme).Append(": ").Append(error).Append("; ");
                continue;
            }

            // HTTP settings go onto the result of Clone, while MemoryKey and the messages below
            // still use config.
            var cfg = (POSClientConfig)config.Clone();
            cfg.ClientType = CommClientType.HttpServer;
            cfg.UseHttp = true;
            cfg.UseHttps = string.Equals(scheme, SchemeHttps, StringComparison.Ordinal);
            cfg.ServerPath = HttpApiPath;
            cfg.ServerUrl = null;
            cfg.TryTSClientIP = false;
            cfg.DnsBackup = false;
            cfg.LanTransport = POSClientLanTransport.Http;

            var args = new GalvirenGlobalEvents.InitClientArgs
            {
                ClientType = CommClientType.HttpServer,
                Config = cfg,
                Driver = driver,
                OpenImmediate = openImmediate,
                OutputDevice = outputDevice
            };
            // A subscriber is expected to fill args.Client; if none does, the method gives up
            // without trying the next scheme.
            GlobalGalviren.GalvirenEvents.OnInitClient(null, args);
            if (args.Client == null)
            {
                failure = Resources.POSClient_LanHttpFactoryMissing;
                GlobalGalviren.HandleMessage(TraceEventType.Warning, failure, false, false, DeviceCode);
                return null;
            }
            if (driver != null)
            {
                // The probed version is 0.0 when the server's answer held no parsable version.
                driver.ServerVersion = version;
            }

            // The scheme is stored on every success, but the message is logged only when it
            // differs from the remembered one.
            var changed = string.Equals(remembered, scheme, StringComparison.Ordinal) == false;
            Galviren.Core.ClientStorage.SetItem<string>(MemoryKey(config), scheme);
            if (changed)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format(Resources.POSClient_LanHttpConnected, $"{config.ServerIP}:{config.ServerPort}", scheme.ToUpperInvariant(), version), false, false, DeviceCode);
            }
            return POSClient.FromCommunicator(args.Client);
        }

        // Trims the trailing separator: "https: A; http: B; " becomes "https: A; http: B".
        failure = errors.ToString().TrimEnd(' ', ';');
        if (string.Equals(remembered, SchemeHttp, StringComparison.Ordinal) || string.Equals(remembered, SchemeHttps, StringComparison.Ordinal))
        {
            //remembered transport stopped answering: re-decide next time
            ForgetTransport(config);
            // Forgetting makes the next call probe https first again.
            if (config.LanTransport == POSClientLanTransport.Auto)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Warning, string.Format(Resources.POSClient_LanFallbackNetTcp, config.ServerIP, config.ServerPort, failure), false, false, DeviceCode);
            }
        }
        else if (config.LanTransport == POSClientLanTransport.Auto && GlobalGalviren.IsDebugMode)
        {
            // With nothing remembered, a fallback is logged only in debug mode.
            GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format(Resources.POSClient_LanFallbackNetTcp, config.ServerIP, config.ServerPort, failure), false, false, DeviceCode);
        }
        return null;
    }

    private static Version ProbeVersion(string scheme, string host, int port, out string error)
    {
        error = null;
        var url = $"{scheme}://{host}:{port}{HttpApiPath}/version";
        try
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = ProbeTimeoutMs;
            request.ReadWriteTimeout = ProbeTimeoutMs;
            // Bypasses any system proxy for the LAN address.
            request.Proxy = null;
            using var response = (HttpWebResponse)request.GetResponse();
            using var stream = response.GetResponseStream();
            // A null stream reads as empty text, which makes the parse below throw and counts as a
            // failed probe.
            using var reader = new StreamReader(stream ?? Stream.Null, Encoding.UTF8);
            var jsonObject = JObject.Parse(reader.ReadToEnd());
            var value = jsonObject["message"]?.ToString();
            // {"message":"1.2.3"} gives 1.2.3; a missing or unparsable message still counts as
            // success, with version 0.0.
            return Version.TryParse(value, out var version) ? version : new Version(0, 0);
        }
        catch (Exception ex)
        {
            // Prefers the inner exception's message, which usually names the underlying network
            // error.
            error = (ex.InnerException ?? ex).Message;
            return null;
        }
    }
}
