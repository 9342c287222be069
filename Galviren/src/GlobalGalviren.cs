/*
 * Holds the process-wide state of the device layer as static properties, most of them kept in
 * ClientStorage under string keys and created on first read, so configuration, device lists, the
 * server manager, debug settings and paths resolve per storage scope. Output devices are built
 * from the configuration by CreateOutputDevices or added at run time from LAN discovery, and the
 * code that adds, removes or rebuilds them takes outputDevicesLock and clears the optional code
 * cache. Callers reach a device by code through GetOutputDeviceByCode, which ranks configured
 * codes ahead of codes a remote server reports, or run an action on matching drivers through
 * DoOnExternalDevice. Errors and messages funnel into HandleException and HandleMessage, which
 * raise log and progress events and write the server log. Payment and bill totals go into
 * persisted day counters whose current values, with device and system details, form the cached
 * statistics string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Galviren.Core;
using Galviren.Devices.ServerService;
using Galviren.ProcessingData;
using Newtonsoft.Json;
using Tools;
using Tools.Exception;
using Tools.Xml;
using Tools.ComponentModel;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using static Galviren.GlobalGalviren;
using Tools.ConvertObjects;
using System.Collections;
using System.Reflection;

namespace Galviren
{
    public class GlobalGalviren
    {
        /// <summary>
        /// Forms part of the data folder name in AppDataPath, where it is joined with
        /// Country.CodeForPaths under the lorviTo folder.
        /// </summary>
        public const string ProjectOficialAjName = "POSManager";
        /// <summary>
        /// Storage variable read by GalvirenParamsStat into the lic pair; in this class it is only
        /// read, never written.
        /// </summary>
        internal const string StorStatLics = "galviren.lics";
        /// <summary>
        /// Prefix of the persisted day counters: ".cc" for approved payments, ".dev" for fiscal
        /// bill totals and ".devcc" for card payments on those bills, giving keys such as
        /// galviren.stat.cc.
        /// </summary>
        internal const string StorStatKey = "galviren.stat";

        public static readonly string PrimaryCurrencySymbol = Properties.Resources.CurrencyCode;

        /// <summary>
        /// The three version caches are plain static fields, not ClientStorage entries, so every
        /// scope shares them; two threads racing the first read both compute the same value.
        /// </summary>
        static string galvirenVersion;
        public static string GalvirenVersion
        {
            get
            {
                if (string.IsNullOrEmpty(galvirenVersion))
                {
                    galvirenVersion = typeof(GlobalGalviren).Assembly.GetName().Version.ToString();
                }
                return galvirenVersion;
            }
        }

        static string galvirenShortVersion;
        public static string GalvirenShortVersion
        {
            get
            {
                if (string.IsNullOrEmpty(galvirenShortVersion))
                {
                    galvirenShortVersion = typeof(GlobalGalviren).Assembly.GetName().Version.ToString(3);
                }
                return galvirenShortVersion;
            }
        }

        static Version galvirenVersionObj;
        public static Version GalvirenVersionObj
        {
            get
            {
                if (galvirenVersionObj == null)
                {
                    galvirenVersionObj = typeof(GlobalGalviren).Assembly.GetName().Version;
                }
                return galvirenVersionObj;
            }
        }

        // for show by Galviren Server in POS Manager
        public static string GalvirenGuidClient {
            get { return  Config.PomServer ? Config.PomServerUrl : Config.MirovikDestinationGroup; }
        }

        // for store in cloud data base
        public static string GalvirenGuidDB {
            get { return  Config.PomServer ? Config.PomAccessToken : Config.ServerClientKey; }
        }

        /// <summary>
        /// Builds key/value pairs describing the installation, its devices and its counters, and
        /// caches the list in ClientStorage.
        /// </summary>
        public static List<KeyValuePair<string, string>> GalvirenParamsStat {
            get {
                // A list built earlier is returned as is, so later changes to counters or devices
                // only show once null is assigned, which the Config setter does through
                // ReloadConfig.
                List<KeyValuePair<string, string>> v = ClientStorage.GetItemOrDefault<List<KeyValuePair<string, string>>>("GlobalGalviren.GalvirenParamsStat");
                if (v == null)
                {
                    List<KeyValuePair<string, string>> stat = new List<KeyValuePair<string, string>>();
                    // Values that can hold free text are URI-escaped because GetGalvirenStat joins
                    // the pairs as "k=v&k=v".
                    if (!string.IsNullOrEmpty(KelpIco))
                    {
                        stat.Add(new KeyValuePair<string, string>("idb", Uri.EscapeDataString(KelpIco)));
                    }
                    if (!string.IsNullOrEmpty(Config.DeviceName))
                    {
                        // Commas in the device name become dots before escaping, as the sn and ek
                        // values below also replace commas.
                        stat.Add(new KeyValuePair<string, string>("na", Uri.EscapeDataString(Config.DeviceName?.Replace(',', '.')) ?? string.Empty));
                    }
                    // Device, counter and licence pairs are added only once a configuration is
                    // stored; ConfigIsNull tests storage without loading one.
                    if (!ConfigIsNull)
                    {
                        try
                        {
                            // Only active, non-dynamic device types are listed, joined with ';',
                            // so devices added from LAN discovery are left out.
                            List<string> actDevs = Config?.ConfigDevices?.Where(x => x.Active && !x.Dynamic)?.Select(x => x.DeviceType.ToString())?.ToList();
                            if (actDevs.Count > 0)
                            {
                                stat.Add(new KeyValuePair<string, string>("dv", actDevs.Join(";")));
                            }
                        }
                        catch (Exception ex)
                        {
                            if (IsDebugMode)
                            {
                                ServerManager.LogAction("Stat err dv " + ex.ToString());
                            }
                        }
                        // One IntervalCounter is reused for the three stored counters: each
                        // Deserialize replaces its state and CurrentValue is read right after.
                        // Commas in the decimal text are turned into dots so the value does not
                        // depend on the culture, e.g. 12,5 becomes 12.5.
                        IntervalCounter cc = new IntervalCounter(IntervalCounter.IntervalType.Day);
                        cc.Deserialize(GetStatValue(".cc"));
                        stat.Add(new KeyValuePair<string, string>("spt", cc.CurrentValue.ToString().Replace(',', '.')));
                        cc.Deserialize(GetStatValue(".dev"));
                        stat.Add(new KeyValuePair<string, string>("sad", cc.CurrentValue.ToString().Replace(',', '.')));
                        cc.Deserialize(GetStatValue(".devcc"));
                        stat.Add(new KeyValuePair<string, string>("spd", cc.CurrentValue.ToString().Replace(',', '.')));
                        // The licence value comes from the profile store when one is set, the same
                        // store choice GetStatValue makes.
                        string lics = (ProfileStorage ?? Storage).GetVariable(StorStatLics);
                        if (lics != null)
                        {
                            stat.Add(new KeyValuePair<string, string>("lic", lics));
                        }
                        try
                        {
                            // Driver details need loaded devices; while none are loaded this part
                            // adds nothing, and the empty-list rule below lets a later read retry.
                            if (IsOutputDevicesLoaded)
                            {
                                List<string> sn = new List<string>();
                                List<string> ek = new List<string>();
                                foreach (OutputDevice dev in OutputDevices)
                                {
                                    if (!dev.ConfigDevice.Dynamic)
                                    {
                                        string d = dev.ConfigDevice.DeviceTypeStr;
                                        if (dev.OutputDriver != null)
                                        {
                                            InfoDevice info = dev.OutputDriver.GetDeviceInfo();
                                            if (!string.IsNullOrEmpty(info?.versionDll))
                                            {
                                                // Only drivers reporting a DLL version are listed,
                                                // as code=serial#version#info#connection, e.g.
                                                // p1=S1#2.0#X#USB; entries are joined with ';'.
                                                sn.Add($"{d}={info.snDevice}#{info.versionDll}#{info.deviceInfo}#{info.connectionType}");
                                            }
                                        }
                                        // Details from drivers implementing ICashEKasa are listed
                                        // as code=deviceInfo#versionPPEKK#versionChDU.
                                        if (dev.OutputDriver is ICashEKasa kasa)
                                        {
                                            InfoEKasa info = (dev.OutputDriver as ICashEKasa)?.GetInfoEKasa();
                                            if (info != null)
                                            {
                                                ek.Add($"{d}={info.deviceInfo}#{info.versionPPEKK}#{info.versionChDU}");
                                            }
                                        }
                                    }
                                }
                                if (sn.Count > 0)
                                {
                                    stat.Add(new KeyValuePair<string, string>("sn", sn.Join(";").Replace(',', '.')));
                                }
                                if (ek.Count > 0)
                                {
                                    stat.Add(new KeyValuePair<string, string>("ek", ek.Join(";").Replace(',', '.')));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (IsDebugMode)
                            {
                                ServerManager.LogAction("Stat err sn " + ex.ToString());
                            }
                        }
                    }
                    // Server types are listed only when not embedded and at least one server is
                    // running.
                    if (!Embedded && ServerManager.AnyServerIsRunning)
                    {
                        List<string> sv = ServerManager.GetServerTypes();
                        if (sv != null)
                        {
                            stat.Add(new KeyValuePair<string, string>("sv", sv.Join(";")));
                        }
                    }
                    // os, t and co are added only to a list that already has an entry, so they
                    // never form a list alone; t records the local time at which the list was
                    // built.
                    if (stat.Count > 0)
                    {
                        try
                        {
                            string os = Environment.OSVersion.Platform.ToString() + " " + Environment.OSVersion.Version.ToString();
                            stat.Add(new KeyValuePair<string, string>("os", os));
                            stat.Add(new KeyValuePair<string, string>("t", DateTime.Now.ToString("dd.MM.yy HH:mm:ss")));
                            stat.Add(new KeyValuePair<string, string>("co", Country.MatchCountry(() => "sk", () => "cz")));
                        }
                        catch (Exception)
                        { }
                    }
                    if (stat.Count > 0)
                    {
                        v = GalvirenParamsStat = stat;   // if empty is try to load it in next restart (OutputDevices are not loaded now)
                    }
                }
                return v;
            }
            // Storing null removes the entry, so the next read builds the list again.
            set
            {
                if (value != null)
                {
                    ClientStorage.SetItem("GlobalGalviren.GalvirenParamsStat", value);
                }
                else
                {
                    ClientStorage.RemoveItem("GlobalGalviren.GalvirenParamsStat");
                }
            }
        }

        /// <summary>
        /// Joins the cached pairs as key=value with '&amp;' and drops os, e.g. idb=A, os=X, t=B
        /// gives idb=A&amp;t=B. Without a stored configuration it returns an empty string and
        /// builds nothing.
        /// </summary>
        public static string GetGalvirenStat()
        {
            if (!ConfigIsNull)
            {
                return GalvirenParamsStat?.Where(x => x.Key != "os")?.Select(x => x.Key + "=" + x.Value)?.ToList()?.Join("&") ?? "";
            }
            return "";
        }

        /// <summary>
        /// Called by the Config setter, so statistics built from a previous configuration are
        /// rebuilt on the next read.
        /// </summary>
        private static void ReloadConfig()
        {
            GalvirenParamsStat = null;
        }

        public static string ProductName
        {
            get
            {
                // A ProductName entry in ClientStorage wins; otherwise the embedded-client
                // resource is used when Embedded is set or no configuration is stored, else the
                // server resource.
                return ClientStorage.GetItem("ProductName", () => (Embedded || ConfigIsNull ? Properties.Resources.ProductNameEmbeddedClient : Properties.Resources.ProductNameServer));
            }
        }

        public static ConfigDriver Config
        {
            get
            {
                // Reading Config when none is stored loads one with ConfigDriver.Load and stores
                // it through the setter, which also drops the cached statistics; use ConfigIsNull
                // to test without loading.
                ConfigDriver v = ClientStorage.GetItem<ConfigDriver>("Config", () => null);
                if (v == null)
                {
                    v = ConfigDriver.Load();
                    Config = v;
                }
                return v;
            }
            set
            {
                ClientStorage.SetItem("Config", value);
                // A null value skips ReloadConfig, so the cached statistics stay as they are.
                if (value != null)
                {
                    ReloadConfig();
                }
            }
        }
        public static string AppLicenseIdent
        {
            get
            {
                // The separate AppLicenseIdent is used only when PomServer is false and it is set;
                // otherwise AppIdent is returned.
                return Config.PomServer == false && !string.IsNullOrEmpty(Config.AppLicenseIdent) ? Config.AppLicenseIdent : Config.AppIdent;
            }
        }
        public static IStoragePersistVariablesProvider Storage
        {
            get { return StoragePersistVariables.StorageProvider; }
        }

        public static bool ConfigIsNull
        {
            get
            {
                // Tests storage only, so it never triggers the ConfigDriver.Load that reading
                // Config does.
                return !ClientStorage.IsSet("Config");
            }
        }

        public static ConfigStyle ConfigStyle
        {
            get
            {
                // Falls back to ConfigStyle.Load when nothing is stored; KelpDBGuid reads and
                // saves the style through this property.
                return ClientStorage.GetItem<ConfigStyle>("ConfigStyle", () => ConfigStyle.Load());
            }
            set
            {
                 ClientStorage.SetItem("ConfigStyle", value);
            }
        }

        public static ILicensesManager LicensesManager
        {
            get
            {
                return ClientStorage.GetItem("LicensesManager", () => new LicensesManager());
            }
            set
            {
                ClientStorage.SetItem("LicensesManager", value);
            }
        }

        public static GalvirenMsg GalvirenMsg
        {
            get
            {
                // Message boxes shown by HandleException and HandleMessage when showMsg is true.
                return ClientStorage.GetItem("GalvirenMsg", () => GalvirenMsg.GetNew());
            }
        }
        public static ServerManager ServerManager
        {
            get
            {
                // Reading ServerManager creates one when absent; the logging helpers check
                // ServerManagerLoaded first so they do not create it as a side effect.
                return ClientStorage.GetItem("ServerManager", () => new ServerManager());
            }
            set
            {
                ClientStorage.SetItem("ServerManager", value);
            }
        }

        public static bool ServerManagerLoaded {
            get { return ClientStorage.IsSet("ServerManager"); 
        }
        }

        /// <summary>
        /// The lock object lives in ClientStorage, so device lists in different storage scopes use
        /// different locks. Monitor locks are re-entrant, which lets CreateOutputDevices call
        /// DisposeOutputDevices and AddHttpServerClientDevice call AddOutputDevices while already
        /// holding it.
        /// </summary>
        static object outputDevicesLock { get { return ClientStorage.GetItem("outputDevicesLock", () => new System.Object()); } }
        /// <summary>
        /// The date-only formats write a literal T00:00:00, so the time of day is dropped, e.g. a
        /// value at 14:30 is written with 00:00:00. DateFormat and DateXmlFormat hold the same
        /// pattern, as do DateTimeFormat and DateTimeXmlFormat.
        /// </summary>
        public const string DateFormat = "yyyy-MM-ddT00:00:00";
        public const string DateXmlFormat = "yyyy-MM-ddT00:00:00";
        public const string DateShortXmlFormat = "yyyy-MM-dd";
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        public const string DateTimeXmlFormat =  "yyyy-MM-ddTHH:mm:ss";
        public const string DateTimeFormatMiliseconds = "yyyy-MM-ddTHH:mm:ss.fff";
        /// <summary>
        /// The Show formats put the day first with dots, for display, while the ones above are
        /// ISO-like for data.
        /// </summary>
        public const string ShowDateFormat = "dd.MM.yyyy";
        public const string ShowDateTimeFormat = "dd.MM.yyyy HH:mm:ss";
        public const string ShowDateTimeFormatMiliseconds = "dd.MM.yyyy HH:mm:ss.fff";
        /// <summary>
        /// Assigning a new list clears the code cache, but adding to or removing from the list in
        /// place does not, so those callers clear the cache themselves.
        /// </summary>
        static List<OutputDevice> OutputDevicesRaw {
            get { return ClientStorage.GetItem<List<OutputDevice>>("OutputDevicesRaw", () => null); }
            set { 
                ClientStorage.SetItem("OutputDevicesRaw", value);
                ClearOutputDevicesCache();
            }
        }

        /// <summary>
        /// Code-to-device cache, used only by GetServerOutputDeviceByCode when
        /// UseCacheForOutputDevcies is true; assigning null removes the entry, and the getter's
        /// factory supplies an empty dictionary after that.
        /// </summary>
        static Dictionary<string, OutputDevice> OutputDevicesDict {
            get { return ClientStorage.GetItem<Dictionary<string, OutputDevice>>("OutputDevicesDict", () => new Dictionary<string, OutputDevice>()); }
            set {
                if (value != null) {
                    ClientStorage.SetItem("OutputDevicesDict", value);
                }
                else {
                    ClientStorage.RemoveItem("OutputDevicesDict");
                }
            }
        }

        /// <summary>
        /// Returns null when caching is off or the code is not cached. A cached device that has
        /// been retired is removed and null returned, so the caller falls back to a full search.
        /// </summary>
        static OutputDevice GetCacheOutputDevice(string code) {
            if (!UseCacheForOutputDevcies) {
                return null;
            }
            OutputDevice o = null;
            lock (outputDevicesLock) {
                if (OutputDevicesDict?.TryGetValue(code, out o) ?? false) {
                    if (o != null && o.IsRetired) {
                        OutputDevicesDict.Remove(code);
                        return null;
                    }
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Called after each change to the device list, so a cached code does not point at a
        /// removed device; does nothing with caching off.
        /// </summary>
        internal static void ClearOutputDevicesCache() {
            if (!UseCacheForOutputDevcies) {
                return;
            }
            lock (outputDevicesLock) {
                OutputDevicesDict = null;
            }
        }

        /// <summary>
        /// Blank codes are not cached; an existing entry for the code is replaced by the new
        /// device.
        /// </summary>
        static void AddOutputDeviceToCahce(string code, OutputDevice device) {
            if (string.IsNullOrWhiteSpace(code) || !UseCacheForOutputDevcies) {
                return;
            }
            lock (outputDevicesLock) {
                OutputDevicesDict.AddOrUpdate(code, device, (k, v) => device);
            }
        }

        /// <summary>
        /// Returns a new list made under the lock, so callers can enumerate it while devices are
        /// added or removed; null when no list is stored. The devices in it are the same objects as
        /// in the stored list.
        /// </summary>
        public static List<OutputDevice> OutputDevices
        {
            get
            {
                lock (outputDevicesLock)
                {
                    List<OutputDevice> list = OutputDevicesRaw;
                    return list == null ? null : new List<OutputDevice>(list);
                }
            }
        }

        /// <summary>
        /// True only when a stored list has at least one device; IsSet is checked first so no
        /// default entry is read.
        /// </summary>
        public static bool IsOutputDevicesLoaded {
            get {
                List<OutputDevice> list = ClientStorage.IsSet("OutputDevicesRaw") ? OutputDevicesRaw : null;
                return (list != null && list.Count > 0);
            } 
        }

        /// <summary>
        /// Disposes each device and stores an empty list, after which IsOutputDevicesLoaded is
        /// false. OnOutputDevicesClear is raised under the lock even when nothing was loaded.
        /// </summary>
        public static void DisposeOutputDevices()
        {
            if (IsOutputDevicesLoaded) { 
                foreach (OutputDevice dev in OutputDevicesRaw)
                {
                    dev?.Dispose();
                }
                OutputDevicesRaw = new List<OutputDevice>();
            }
            lock (outputDevicesLock) { GalvirenEvents.OnOutputDevicesClear(); }
        }
        
        /// <summary>
        /// Runs the action on every driver of type T whose device has one of the listed codes,
        /// compared in lower case. Codes are split on ',' and ';', lowercased and blanks dropped,
        /// e.g. "Disp1; ,disp2" gives disp1 and disp2. A null or empty string does nothing, but a
        /// string holding only separators or spaces leaves no codes and so targets every driver of
        /// type T. Each call holds the device's lock; a throwing device is reported through its own
        /// HandleException and the others still run.
        /// </summary>
        public static void DoOnExternalDevice<T>(Action<T> action, string externalCodes)
            where T : class
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }

            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is T))
            {
                try
                {
                    lock (dev)
                    {
                        action((dev.OutputDriver as T));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
        }

        /// <summary>
        /// Same selection as the action form, but returns the result of the first matching driver
        /// that does not throw; a driver that throws is reported and the next one is tried. No code
        /// string or no match gives default(TResult).
        /// </summary>
        public static TResult DoOnExternalDevice<T, TResult>(Func<T, TResult> func, string externalCodes)
            where T : class
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return default;
            }
            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is T))
            {
                try
                {
                    lock (dev)
                    {
                        return func((dev.OutputDriver as T));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
            return default;
        }

        /// <summary>
        /// The overloads for ICustomerDisplay, ICustomerScreen, ICash and ICashDrawer repeat the
        /// selection and error handling of the generic action form for a fixed driver type.
        /// </summary>
        public static void DoOnExternalDevice(Action<ICustomerDisplay> action, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }
            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is ICustomerDisplay))
            {
                try
                {
                    lock (dev)
                    {
                        action((dev.OutputDriver as ICustomerDisplay));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
        }

        public static void DoOnExternalDevice(Action<ICustomerScreen> action, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }
            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is ICustomerScreen))
            {
                try
                {
                    lock (dev)
                    {
                        action((dev.OutputDriver as ICustomerScreen));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
        }

        public static void DoOnExternalDevice(Action<ICash> action, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }
            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is ICash))
            {
                try
                {
                    lock (dev)
                    {
                        action((dev.OutputDriver as ICash));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
        }

        public static void DoOnExternalDevice(Action<ICashDrawer> action, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }
            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is ICashDrawer))
            {
                try
                {
                    lock (dev)
                    {
                        action((dev.OutputDriver as ICashDrawer));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
        }

        /// <summary>
        /// Returns the bytes from the first matching IExtBarCodeScanner that does not throw, or
        /// null when the code string is empty or no scanner answers.
        /// </summary>
        public static byte[] DoOnExternalDevice(Func<IExtBarCodeScanner, byte[]> func, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return null;
            }
            List<string> codes = externalCodes.SplitToString(",", ";").Select(x => ToolsLocal.ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (OutputDevice dev in OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codes.Any(y => x.ConfigDevice.Codes.Select(c => ToolsLocal.ToLowerOrDefault(c)).Contains(y)) || codes.Count == 0) && x.OutputDriver is IExtBarCodeScanner))
            {
                try
                {
                    lock (dev)
                    {
                        return func((dev.OutputDriver as IExtBarCodeScanner));
                    }
                }
                catch (Exception ex)
                {
                    dev.HandleException(ex, false);
                }
            }
            return null;
        }

        //for reset whole data and object
        public static void ClearCurrentApplication()
        {
            ClientSessionManagement.ClearCurrentSession();
        }
        /// <summary>
        /// Only GalvirenServerClient entries with a POSClientConfig client key are accepted, and only
        /// once the list exists. Otherwise it returns null. An existing device with the same key
        /// (case-insensitive) is returned as is, so repeated discovery announcements do not create
        /// duplicates.
        /// </summary>
        public static OutputDevice AddOutputDevices(ConfigDevice configDevice, bool addToConfig = true)
        {
            try
            {
                string clientKey = null;
                // Only the POSClientConfig client key identifies a device here; other device types
                // have none and are rejected below.
                if (configDevice.DeviceType == DeviceType.POSServerClient && configDevice.ConfigDeviceInternal != null && configDevice.ConfigDeviceInternal is POSClientConfig)
                {
                    clientKey = (configDevice.ConfigDeviceInternal as POSClientConfig).ClientKey;
                }
                if (string.IsNullOrEmpty(clientKey) || OutputDevicesRaw == null)
                {
                    return null;
                }
                OutputDevice outputDevice;
                // The duplicate check and the add run under one lock, so two announcements for the
                // same key cannot both add a device.
                lock (outputDevicesLock)
                {
                    if (OutputDevicesRaw.Count() > 0)
                    {
                        outputDevice = GetOutputDeviceByClientKey(clientKey);
                        if (outputDevice != null) {
                            return outputDevice;
                        }
                    }
                    outputDevice = new OutputDevice(configDevice);
                    outputDevice.DeviceState.SetStateOk();
                    // Forwards state changes to GalvirenEvents; RemoveOutputDevice unsubscribes
                    // the same handler.
                    outputDevice.DeviceState.ChangeState += new DeviceState4.ChangeStateHandler(GalvirenEvents.DeviceState_ChangeState);
                    if (addToConfig)
                    {
                        GlobalGalviren.Config.ConfigDevices.Add(configDevice);
                    }
                    // Added in place, so the cache is cleared explicitly instead of through the
                    // OutputDevicesRaw setter.
                    OutputDevicesRaw.Add(outputDevice);
                    ClearOutputDevicesCache();
                    // CreateDevice runs after the device is in the list, so other threads can
                    // already find it; its result is not checked here, unlike in
                    // CreateOutputDevices.
                    outputDevice.CreateDevice();

                    GlobalGalviren.GalvirenEvents.OnInitializeDevice(null, new GalvirenGlobalEvents.InitializeDeviceArgs() { Config = outputDevice.ConfigDevice, Device = outputDevice });
                }
                return outputDevice;
            }
            catch (Exception ex)
            {
                // Any failure is reported without a message box and null is returned, as for a
                // rejected config.
                HandleException(ex, false);
            }
            return null;
        }

        /// <summary>
        /// Removes a device that has a POSClientConfig client key and retires it, so lookups that
        /// skip IsRetired devices stop returning references held elsewhere. Returns false when the
        /// device has no such key or no list is stored. With removeConfig the config entry is
        /// removed too; the discovery code calls it with the default false.
        /// </summary>
        public static bool RemoveOutputDevice(OutputDevice device, bool removeConfig = false) {
            try
            {
                string clientKey = null;
                ConfigDevice configDevice = device.ConfigDevice;
                if (!(configDevice.ConfigDeviceInternal is POSClientConfig)) {
                    return false;
                }
                if (configDevice.DeviceType == DeviceType.POSServerClient && configDevice.ConfigDeviceInternal != null && configDevice.ConfigDeviceInternal is POSClientConfig)
                {
                    clientKey = (configDevice.ConfigDeviceInternal as POSClientConfig).ClientKey;
                }
                if (string.IsNullOrEmpty(clientKey) || OutputDevicesRaw == null)
                {
                    return false;
                }
                lock (outputDevicesLock)
                {
                    if (OutputDevicesRaw.Count() > 0)
                    {
                        // A new delegate for the same static method equals the one added, so this
                        // removes the subscription made in AddOutputDevices or
                        // CreateOutputDevices.
                        device.DeviceState.ChangeState -= new DeviceState4.ChangeStateHandler(GalvirenEvents.DeviceState_ChangeState);
                        OutputDevicesRaw.Remove(device);
                        ClearOutputDevicesCache();
                        device?.Retire();
                    }
                    if (removeConfig && GlobalGalviren.Config.ConfigDevices.Count() > 0) {
                        GlobalGalviren.Config.ConfigDevices.Remove(configDevice);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the device list from the configuration under the lock: old devices are
        /// disposed, one OutputDevice is made per active ConfigDevice, the list is stored, then
        /// each driver is created. A failed CreateDevice sets an Error state naming the first code
        /// and the type, yet OnInitializeDevice is raised for every device. OnOutputDevicesReloaded
        /// is raised in the finally block, so listeners hear of the reload even when building
        /// throws.
        /// </summary>
        public static void CreateOutputDevices()
        {
            try
            {
                lock (outputDevicesLock)
                {
                    DisposeOutputDevices();
                    List<OutputDevice> outputDevices = new List<OutputDevice>();
                    if (GlobalGalviren.Config.ConfigDevices != null)
                    {
                        foreach (ConfigDevice config in GlobalGalviren.Config.ConfigDevices)
                        {
                            if (config.Active)
                            {
                                var outputDevice = new OutputDevice(config);
                                outputDevices.Add(outputDevice);
                                outputDevice.DeviceState.ChangeState += new DeviceState4.ChangeStateHandler(GalvirenEvents.DeviceState_ChangeState);
                            }
                        }
                    }
                    // The list is stored before drivers are created, so IsOutputDevicesLoaded is
                    // already true while CreateDevice runs.
                    OutputDevicesRaw = outputDevices;
                    foreach (OutputDevice outputDevice in outputDevices)
                    {
                        if (!outputDevice.CreateDevice())
                        {
                            outputDevice.DeviceState.SetState(string.Format(Properties.Resources.CreatingDeviceInstanceFailed, outputDevice.ConfigDevice.Codes.FirstOrDefault(), outputDevice.ConfigDevice.DeviceTypeStr), TraceEventType.Error, false, false);
                        }

                        GlobalGalviren.GalvirenEvents.OnInitializeDevice(null, new GalvirenGlobalEvents.InitializeDeviceArgs() { Config = outputDevice.ConfigDevice, Device = outputDevice });
                    }
                }
            }
            finally
            {
                GalvirenEvents.OnOutputDevicesReloaded();
            }
        }
        public static List<DeviceState4> GetOwnDevicesStates()
        {
            // States of locally attached devices only, copied so callers cannot change the live
            // ones; empty when no list is stored.
            return GlobalGalviren.OutputDevices?.Where(x => x.ConfigDevice?.DeviceType != DeviceType.POSServerClient)?.Select(x => x.DeviceState.Copy())?.ToList() ?? new List<DeviceState4>();
        }
        /// <summary>
        /// Removes relayed GalvirenServerClient entries from a received state. The state is rewritten
        /// only when at least one such entry exists.
        /// </summary>
        public static void RemoveServerClientStates(ServerState state)
        {
            if (state == null)
            {
                return;
            }
            var devicesStates4 = state.GetDevicesStates4();
            if (devicesStates4 == null || !devicesStates4.Any(s => s?.DeviceType == DeviceType.POSServerClient))
            {
                return;
            }
            // Null entries are dropped as well, but only when this rewrite happens.
            state.SetDevicesStates4Xml(devicesStates4.Where(s => s != null && s.DeviceType != DeviceType.POSServerClient).ToList());
        }
        //return ok or with problems
        public static ServerState TestDevicesReady()
        {
            // The snapshot of devices with a driver is taken under the lock; the tests run outside
            // it so a slow device does not hold up changes to the list.
            List<OutputDevice> devices;
            lock (outputDevicesLock) {
                devices = OutputDevices?.Where(x => x.OutputDriver != null).ToList() ?? new List<OutputDevice>();
            }
            List<DeviceState4> devicesStates = new List<DeviceState4>();
            List<OutputDevice> lanRecheck = new List<OutputDevice>();
            foreach (OutputDevice dev in devices)
            {
                try
                {
                    // POSServerClient devices are not tested in line: their current state is
                    // reported as is, so it reflects the previous test, and only the non-dynamic
                    // ones are retested on a pool thread.
                    if (dev?.ConfigDevice?.DeviceType == DeviceType.POSServerClient)
                    {
                        // odds LAN klienti bezia na vlastnom vlakne s kratshim timeoutom (viac cez update) - nebrzdia kolekciu stavu
                        if (!dev.ConfigDevice.Dynamic)
                        {
                            lanRecheck.Add(dev);
                        }
                        devicesStates.Add(dev.DeviceState);
                        continue;
                    }
                    dev.TestDeviceReady();
                    devicesStates.Add(dev.DeviceState);
                }
                catch (Exception ex)
                {
                    HandleException(ex, false);
                }
            }
            foreach (OutputDevice dev in lanRecheck)
            {
                OutputDevice d = dev;
                RunTask(() =>
                {
                    try
                    {
                        d.TestDeviceReady();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false);
                    }
                }
                );
            }
            // The ServerState carries the three-part version along with the collected device
            // states.
            ServerState state = new ServerState(GlobalGalviren.GalvirenShortVersion);
            state.SetDevicesStates4Xml(devicesStates);
            return state;
        }

        public static void TestDevicesReadyDelay(int delayMiliseconds = 1500)
        {
            // Runs TestDevicesReady after the delay on a pool thread and discards the ServerState,
            // so only device states and their events change.
            RunTaskWithDelay(() =>
            {
                TestDevicesReady();
            }, delayMiliseconds);
        }

        public static OutputDevice AddPOSServerClientDevice(string clientKey)
        {
            // Adds a client with the WCFServer client type for the key without writing it to the
            // configuration; returns the existing device when the key is known, or null for an
            // empty key.
            return AddOutputDevices(new ConfigDevice
            {
                Active = true,
                ConfigDeviceInternal = new POSClientConfig { ClientType = CommClientType.WCFServer, TryTSClientIP = false, DnsBackup = false, ClientKey = clientKey },
                DeviceType = DeviceType.POSServerClient
            }, false);
        }

        // Dynamic zariadenie: iba runtime vrstva cez discovery, config sa nevypisuje ani nepersistuje
        public static OutputDevice AddHttpServerClientDevice(string instanceId, List<string> deviceCodes, string serverIp, string urlendpoint, int serverPort, string serverPath, bool useHttps)
        {
            return AddHttpServerClientDevice(instanceId, deviceCodes, serverIp, urlendpoint, serverPort, serverPath, useHttps, null);
        }

        public static OutputDevice AddHttpServerClientDevice(string instanceId, List<string> deviceCodes, string serverIp, string urlendpoint, int serverPort, string serverPath, bool useHttps, string deviceName)
        {
            // Builds a dynamic POSServerClient config from a discovery announcement, then adds or
            // refreshes the device for instanceId under the lock. UseHttp is true for any endpoint
            // starting with "http", so an https endpoint sets it too; new Uri throws for an
            // endpoint that is not an absolute URI. OnOutputDevicesReloaded is raised on every
            // call, even when nothing changed.
            ConfigDevice configDevice = new ConfigDevice
            {
                Active = true,
                Dynamic = true,
                ConfigDeviceInternal = new POSClientConfig
                {
                    ClientType = CommClientType.HttpServer,
                    ServerIP = serverIp,
                    ServerPort = serverPort,
                    ServerPath = serverPath,
                    ServerUrl = new Uri(urlendpoint),
                    UseHttp = urlendpoint.StartsWith("http"),
                    UseHttps = useHttps,
                    TryTSClientIP = false,
                    DnsBackup = false,
                    ClientKey = instanceId,
                    DeviceName = deviceName
                },
                DeviceType = DeviceType.POSServerClient
            };
            configDevice.Codes = deviceCodes;
            lock (outputDevicesLock) {
                try {
                    // Measured before the add, because AddOutputDevices returns the existing
                    // device and so cannot tell a new device from a known one.
                    bool wasKnown = GetOutputDeviceByClientKey(instanceId) != null;
                    OutputDevice dev = AddOutputDevices(configDevice, false);
                    // aj zariadenie, ktore sa v discovery zjavi po prvykrat (presiel TestDevice)
                    if (!wasKnown && dev != null)
                    {
                        LogLanDeviceChange("mDNS: POS Manazer pridany", instanceId, serverIp, serverPort, deviceCodes, deviceName);
                    }
                    // opakovane ad-hoc vyhladavanie: zariadenie, co nedobehlo pri prvom, sa ohlasilo - znovu online
                    if (dev != null && dev.ClearUnreachable())
                    {
                        LogLanDeviceChange("mDNS: POS Manazer sa znovu ohlasil", instanceId, serverIp, serverPort, deviceCodes, deviceName);
                    }
                    // zhodny kod v dalsom POS Manazerovi = konflikt konfiguracie (uloha ide na prvy najden)
                    WarnOnLanCodeConflict(instanceId, deviceCodes);
                    // Only an existing dynamic client that has a connection object is compared
                    // with the new announcement.
                    if (dev != null && dev.POSClient != null && dev.ConfigDevice.Dynamic && dev.ConfigDevice.DeviceType == DeviceType.POSServerClient)
                    {
                        POSClientConfig cfgFromDynamic = configDevice.ConfigDeviceInternal as POSClientConfig;
                        POSClientConfig cfgFromDev = dev.ConfigDevice.ConfigDeviceInternal as POSClientConfig;
                        // zmena mena POS Managera (mDNS TXT m) sa preberie zive - jemna aktualizacia, reconnect netreba
                        if (!string.IsNullOrEmpty(cfgFromDynamic.DeviceName) && !string.Equals(cfgFromDev.DeviceName, cfgFromDynamic.DeviceName, StringComparison.Ordinal))
                        {
                            cfgFromDev.DeviceName = cfgFromDynamic.DeviceName;
                        }
                        // A changed URL or code list rebuilds the device: the old one is removed
                        // and retired and a new one added from the announced config. SequenceEqual
                        // is order-sensitive, so codes a,b announced as b,a also count as a
                        // change.
                        if (cfgFromDev.ServerUrl.Equals(cfgFromDynamic.ServerUrl) == false || configDevice.Codes.SequenceEqual(dev.ConfigDevice.Codes) == false)
                        {
                            RemoveOutputDevice(dev);
                            dev = AddOutputDevices(configDevice, false);
                            LogLanDeviceChange("mDNS: POS Manazer prestaveny", instanceId, serverIp, serverPort, deviceCodes, deviceName);
                        }
                    }
                    return dev;
                }
                finally {
                    GalvirenEvents.OnOutputDevicesReloaded();
                }
            }
        }

        public static void RemoveHttpServerClientDevice(string serviceInstaneceName)
        {
            lock (outputDevicesLock) {
                // Handles a discovery removal: the device found by key is logged, removed and
                // retired, and its recorded code conflicts are forgotten so a later return can
                // warn again. The config list is not touched; an unknown key does nothing and
                // raises no event.
                OutputDevice dev = GetOutputDeviceByClientKey(serviceInstaneceName);
                if (dev != null)
                {
                    try
                    {
                        POSClientConfig cfg = dev.ConfigDevice?.ConfigDeviceInternal as POSClientConfig;
                        LogLanDeviceChange("mDNS: POS Manazer odisiel", serviceInstaneceName, cfg?.ServerIP, cfg?.ServerPort ?? 0, dev.ConfigDevice?.Codes, cfg?.DeviceName);
                        RemoveOutputDevice(dev);
                        ForgetLanCodeConflicts(serviceInstaneceName);
                    }
                    finally {
                        GalvirenEvents.OnOutputDevicesReloaded();
                    }
                }
            }
        }

        // zmena dostupnosti v logu UI (ServerManager.GetLogData) - vyradenie/navratu POS Manazera v LAN
        static void LogLanDeviceChange(string action, string instanceId, string serverIp, int serverPort, List<string> deviceCodes) {
            LogLanDeviceChange(action, instanceId, serverIp, serverPort, deviceCodes, null);
        }

        /// <summary>
        /// Writes to the server log only when a ServerManager already exists. Example: action X,
        /// name Till, id abc, no IP, port 0, codes p1 and p2 give "X: 'Till' abc ?:0 [p1, p2]".
        /// Failures are swallowed, so logging never breaks discovery handling.
        /// </summary>
        static void LogLanDeviceChange(string action, string instanceId, string serverIp, int serverPort, List<string> deviceCodes, string deviceName) {
            try {
                if (!ServerManagerLoaded) {
                    return;
                }
                ServerManager.LogAction(string.Format("{0}: {1}{2} {3}:{4} [{5}]", action, string.IsNullOrEmpty(deviceName) ? string.Empty : "'" + deviceName + "' ", instanceId, string.IsNullOrEmpty(serverIp) ? "?" : serverIp, serverPort, ToolsLocal.Join(deviceCodes, ", ")));
            }
            catch (Exception) {
            }
        }

        // nahlasene konflikty kodov pre zariadenie (vycistia sa pri jeho uplnom zmiznuti)
        static readonly HashSet<string> reportedLanCodeConflicts = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Removes every key containing instanceId anywhere, ignoring case, which clears both sides
        /// of a conflict; an id that is part of a longer id clears that id's keys too, e.g. ab also
        /// clears keys containing abc.
        /// </summary>
        static void ForgetLanCodeConflicts(string instanceId) {
            if (string.IsNullOrEmpty(instanceId)) {
                return;
            }
            lock (reportedLanCodeConflicts) {
                reportedLanCodeConflicts.RemoveWhere(key => key.IndexOf(instanceId, StringComparison.InvariantCultureIgnoreCase) >= 0);
            }
        }

        // zhodny kod v dalsom POS Manazerovi = konflikt konfiguracie (uloha ide na prvy najden; POS by mal odmietnut)
        static void WarnOnLanCodeConflict(string instanceId, List<string> deviceCodes) {
            // Compares the announced codes with every other active, unretired POSServerClient that
            // has a client key, and warns once per code and pair. The key keeps the pair's order,
            // so when A announces code c shared with B the key is c|A|B, and a later announcement
            // from B adds c|B|A and warns again. Runs only with a ServerManager loaded; any
            // failure is swallowed.
            try {
                if (!ServerManagerLoaded || string.IsNullOrEmpty(instanceId) || deviceCodes == null || deviceCodes.Count == 0) {
                    return;
                }
                // Reads the stored list directly; AddHttpServerClientDevice calls this while
                // holding outputDevicesLock.
                foreach (OutputDevice other in OutputDevicesRaw) {
                    ConfigDevice cfg = other?.ConfigDevice;
                    if (cfg == null || !cfg.Active || cfg.DeviceType != DeviceType.POSServerClient || other.IsRetired) {
                        continue;
                    }
                    string otherKey = (cfg.ConfigDeviceInternal as POSClientConfig)?.ClientKey;
                    if (string.IsNullOrEmpty(otherKey) || otherKey.Equals(instanceId, StringComparison.InvariantCultureIgnoreCase)) {
                        continue; // vlastny zaznam (prave oznameny)
                    }
                    IReadOnlyList<string> otherCodes = cfg.Codes;
                    if (otherCodes == null || otherCodes.Count == 0) {
                        continue;
                    }
                    foreach (string code in deviceCodes) {
                        if (string.IsNullOrEmpty(code) || !otherCodes.Any(c => string.Equals(c, code, StringComparison.InvariantCultureIgnoreCase))) {
                            continue;
                        }
                        string key = code + "|" + instanceId + "|" + otherKey;
                        lock (reportedLanCodeConflicts) {
                            // HashSet.Add returns false for a key already present, which
                            // suppresses the repeat warning.
                            if (!reportedLanCodeConflicts.Add(key)) {
                                continue;
                            }
                        }
                        HandleMessage(TraceEventType.Warning, string.Format("mDNS: kod '{0}' ponuka viac POS Manazerov ({1} a {2}) — uloha ide na prvy najdeny, konfiguraciu treba zjednotit", code, instanceId, otherKey), false);
                    }
                }
            }
            catch (Exception) {
            }
        }

        // Opakovane ad-hoc vyhladavanie: ked sa POS Manager, co mdns uz pozna, nepodari osloviet, zapise sa to do logu.
        // Po navrate serveru do LAN sa ClearUnreachable vola pri kazdom z mdns oznameni TestDevice.
        public static void ReportLanDeviceUnreachable(OutputDevice outputDevice, Exception ex) {
            try {
                // Only POSServerClient devices with a client key are handled. The warning is
                // logged only when MarkUnreachable returns true, while a recheck is requested on
                // every call; exceptions are swallowed so the caller's error path goes on.
                if (outputDevice?.ConfigDevice == null) {
                    return;
                }
                POSClientConfig cfg = outputDevice.ConfigDevice.ConfigDeviceInternal as POSClientConfig;
                string instanceId = cfg?.ClientKey;
                if (outputDevice.ConfigDevice.DeviceType != DeviceType.POSServerClient || string.IsNullOrEmpty(instanceId)) {
                    return;
                }
                if (outputDevice.MarkUnreachable()) {
                    HandleMessage(TraceEventType.Warning, string.Format("POS Manazer {0}'{1}' ({2}:{3}) neodpovedal — {4}; overuje sa, ci este zije", string.IsNullOrEmpty(cfg.DeviceName) ? string.Empty : "'" + cfg.DeviceName + "' ", instanceId, string.IsNullOrEmpty(cfg.ServerIP) ? "?" : cfg.ServerIP, cfg.ServerPort, ex != null ? ex.Message : null), false);
                }
                RequestLanServiceRecheck(instanceId);
            }
            catch (Exception) {
            }
        }

        // live zoznam vsetkych aktualne viditelnych sluzieb (mDNS) - pre diagnostiku (mirovik)
        public static IReadOnlyList<LanServiceLivenessInfo> GetKnownLanServices() {
            // Returns the first non-empty list from a server implementing ILanServiceLiveness;
            // later servers are not asked once one answers. A server that throws is reported and
            // skipped, and an empty list comes back when none answers or no ServerManager exists.
            if (!ServerManagerLoaded) {
                return new List<LanServiceLivenessInfo>();
            }
            List<ICommServer> servers = ServerManager?.AllServers;
            if (servers == null) {
                return new List<LanServiceLivenessInfo>();
            }
            foreach (ILanServiceLiveness lan in servers.OfType<ILanServiceLiveness>()) {
                try {
                    IReadOnlyList<LanServiceLivenessInfo> known = lan.GetKnownLanServices();
                    if (known != null && known.Count > 0) {
                        return known;
                    }
                }
                catch (Exception ex) {
                    HandleException(ex, false, "GetKnownLanServices");
                }
            }
            return new List<LanServiceLivenessInfo>();
        }

        // obnoví mDNS oznámenia POSManazer služieb v LAN (nový Query + multicast Query, stabilný sa počúva len nepretržito nezávisle od týchto). Vracia true, ak aspoň jeden bridge refresh spustil.
        public static bool RequestLanDiscoveryRefresh() {
            if (!ServerManagerLoaded) {
                return false;
            }
            List<ICommServer> servers = ServerManager?.AllServers;
            if (servers == null) {
                return false;
            }
            bool any = false;
            foreach (ILanServiceLiveness lan in servers.OfType<ILanServiceLiveness>()) {
                try {
                    // The refresh call stands first in the || so it runs on every server; with any
                    // first, servers after the first success would be skipped.
                    any = lan.RequestDiscoveryRefresh() || any;
                }
                catch (Exception ex) {
                    HandleException(ex, false, "RequestLanDiscoveryRefresh");
                }
            }
            return any;
        }

        // Vyziada okamzite overenie dostupnosti LAN sluzby z mDNS riesenia; true, ak bol povod vyzvu prijaty (mohol zbehnut okamzite alebo na dalsom pracovnom rozvrhu).
        static bool RequestLanServiceRecheck(string instanceId) {
            // Stops at the first ILanServiceRecheck server that accepts the request; exceptions
            // from a server are not caught here and reach the caller.
            if (!ServerManagerLoaded) {
                return false;
            }
            List<ICommServer> servers = ServerManager?.AllServers;
            if (servers == null) {
                return false;
            }
            foreach (ILanServiceRecheck lan in servers.OfType<ILanServiceRecheck>()) {
                if (lan.RequestRecheck(instanceId)) {
                    return true;
                }
            }
            return false;
        }

        public static OutputDevice GetOutputDeviceByClientKey(string clientKey)
        {
            // Case-insensitive match on the POSClientConfig client key, first match wins. The
            // stored list must exist, and clientKey must be non-null when the list has entries,
            // since Equals is called on it.
            OutputDevice posClientDev = null;
            if (OutputDevicesRaw.Count() > 0)
            {
                posClientDev = OutputDevicesRaw.Where(e => e.ConfigDevice.ConfigDeviceInternal is POSClientConfig && clientKey.Equals((e.ConfigDevice.ConfigDeviceInternal as POSClientConfig)?.ClientKey, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            }
            return posClientDev;
        }

        public static void RefreshFunction(bool? deviceIsReady)
        {
        }

        //while true then server application not run in foreground => MessageBox
        public static bool Embedded
        {
            get
            {
                return ClientStorage.GetItem<bool>("GlobalGalviren.Embedded", () => false);
            }
            set
            {
                // Changing the mode also resets ServerManager.LogFileFullName; reading
                // ServerManager here creates one if none exists.
                ClientStorage.SetItem("GlobalGalviren.Embedded", value);
                ServerManager.LogFileFullName = null;
            }
        }

        public static bool AspNetBackgroundApp
        {
            get
            {
                // When true, GetOutputDeviceByCode uses the server search with its cache, and
                // IsDebugMode takes its flag from DebugModeParams instead of the debug.SAR file.
                return ClientStorage.GetItem<bool>("AspNetBackgroundApp", () => false);
            }
            set
            {
                ClientStorage.SetItem("AspNetBackgroundApp", value);
            }
        }

        public static bool Android
        {
            get
            {
                // When true, AppDataPath uses the documents folder and IsDebugMode reads
                // DebugModeParams, as in the background-app case.
                return ClientStorage.GetItem<bool>("Android", () => false);
            }
            set
            {
                ClientStorage.SetItem("Android", value);
            }
        }

        public static string ForceKelpDBGuidInConfig
        {
            get
            {
                // Set by the KelpDBGuid setter whenever it writes a new value into the
                // configuration.
                return ClientStorage.GetItem<string>("ForceKelpDBGuidInConfig", () => null);
            }
            set
            {
                ClientStorage.SetItem("ForceKelpDBGuidInConfig", value);
            }
        }

        static string kelpDBGuid {
            get { return ClientStorage.GetItem<string>("kelpDBGuid", () => null); }
            set { ClientStorage.SetItem("kelpDBGuid", value); }
        }

        public static bool UseCacheForOutputDevcies {
            // False unless set; only then do the code cache helpers store or return anything.
            get { return ClientStorage.GetItem<bool>("UseCacheForOutputDevcies", () => false); }
            set { ClientStorage.SetItem("UseCacheForOutputDevcies", value); }
        }

        public static string KelpDBGuid
        {
            get
            {
                // Outside embedded mode an empty value is filled from Config, then from
                // ConfigStyle; a value taken from the style goes through the setter so it is also
                // written into Config. Embedded mode returns only what was set.
                if (Embedded == false && string.IsNullOrEmpty(kelpDBGuid))
                {
                    kelpDBGuid = Config.KelpDBGuid;
                    if (string.IsNullOrEmpty(kelpDBGuid)) {
                        kelpDBGuid = GlobalGalviren.ConfigStyle.KelpDBGuid;
                        if (!string.IsNullOrEmpty(kelpDBGuid)) {
                            KelpDBGuid = kelpDBGuid;
                        }
                    }
                }
                return kelpDBGuid;
            }
            set
            {
                // The value is trimmed; when not embedded and it differs from Config, it is
                // written to Config and ForceKelpDBGuidInConfig and, if different, saved into
                // ConfigStyle. A failing save is reported, but the new value stays set.
                kelpDBGuid = value?.TrimOrDefault();
                if (Embedded == false && Config.KelpDBGuid != kelpDBGuid)
                {
                    Config.KelpDBGuid = kelpDBGuid;
                    //for load new style
                    ForceKelpDBGuidInConfig = kelpDBGuid;
                    try {
                        if (GlobalGalviren.ConfigStyle.KelpDBGuid != kelpDBGuid) {
                            GlobalGalviren.ConfigStyle.KelpDBGuid = kelpDBGuid;
                            GlobalGalviren.ConfigStyle.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false);
                    }
                }
            }
        }

        static string kelpDBIco {
            get { return ClientStorage.GetItem<string>("kelpDBIco", () => null); }
            set { ClientStorage.SetItem("kelpDBIco", value); }
        }

        public static string KelpIco
        {
            get
            {
                // Filled from Config outside embedded mode while empty, and written back to Config
                // by the setter after trimming; GalvirenParamsStat sends it escaped as idb.
                if (Embedded == false && string.IsNullOrEmpty(kelpDBIco))
                {
                    kelpDBIco = Config.KelpDBIco;
                }
                return kelpDBIco;
            }
            set
            {
                kelpDBIco = value?.TrimOrDefault();
                if (Embedded == false)
                {
                    Config.KelpDBIco = kelpDBIco;
                }
            }
        }

        public static void ShowProgress(int progress, string deviceCode = null, DeviceType deviceType = default)
        {
            // A throwing progress handler is reported and not passed on, so progress updates
            // cannot break the operation that raises them.
            try {
                GlobalGalviren.GalvirenEvents.OnShowProgress(null, new GalvirenGlobalEvents.ShowProgressArgs(progress, deviceCode, deviceType));
            }
            catch (Exception ex) {
                HandleException(ex, false);
            }
        }
        public static void ShowProgress(GalvirenGlobalEvents.ShowProgressArgs args)
        {
            try {
                GlobalGalviren.GalvirenEvents.OnShowProgress(null, args);
            }
            catch (Exception ex) {
                HandleException(ex, false);
            }
        }

        public static Answer AppExit()
        {
            // The host that ends the program answers the AppExit event; without one the command is not supported.
            if (GalvirenEvents.OnAppExit())
                return new Answer(string.Empty, Command.AppExit);
            return new Answer(Command.AppExit, Properties.Resources.NotSupportedCommand);
        }
        /// <summary>
        /// AppMax and AppMin always answer that the command is not supported.
        /// </summary>
        public static Answer AppMax()
        {
            return new Answer(Command.AppMax, Properties.Resources.NotSupportedCommand);
        }
        public static Answer AppMin()
        {
            return new Answer(Command.AppMin, Properties.Resources.NotSupportedCommand);
        }

        public static GalvirenGlobalEvents GalvirenEvents
        {
            get
            {
                // Created on first read and stored in ClientStorage; the setter is private, so
                // each scope keeps its first instance.
                return ClientStorage.GetItem<GalvirenGlobalEvents>("GalvirenEvents", () => new GalvirenGlobalEvents());
            }
            private set
            {
                ClientStorage.SetItem("GalvirenEvents", value);
            }
        }

        public delegate void SetCurrentSessionIdEventHandler(object sender, SetCurrentSessionIdArgs e);
        /// <summary>
        /// A handler sets IsSet to true when it has applied the session itself.
        /// </summary>
        public class SetCurrentSessionIdArgs {
            public string SessionId { get; set; }
            public bool IsSet { get; set; }
        }
        public static event SetCurrentSessionIdEventHandler SetCurrentSessionId;
        internal static void OnSetCurrentSessionId(object sender, SetCurrentSessionIdArgs e) {
            // Handler exceptions are swallowed. Afterwards, unless a handler set IsSet, the
            // session id is written to ClientIdentThread; with e null, !e?.IsSet is null and
            // compares false, so nothing is written.
            try {
                SetCurrentSessionId?.Invoke(sender, e);
            }
            catch (Exception) {
            }
            finally {
                if (!e?.IsSet == true) {
                    ClientSessionManagement.ClientIdentThread = e?.SessionId;
                }
            }
        }

        /// <summary>
        /// Set once at type initialisation from the working directory, which need not be the
        /// executable's folder; debug.SAR and the last AppDataPath fallback are looked up here.
        /// </summary>
        public static string StartupPath = System.IO.Directory.GetCurrentDirectory();

        /// <summary>
        /// Initialising this field calls RegisterUnobserverExceptions once, as part of the class's
        /// static initialisation.
        /// </summary>
        static int initializeUnobserver = DefaultUnobserverExceptionHandler.RegisterUnobserverExceptions();

        public static string ReplaceOrDefault(string val, string oldValue, string newValue)
        {
            // Null and empty input are returned unchanged instead of calling Replace.
            if(string.IsNullOrEmpty(val))
            {
                return val;
            }
            return val.Replace(oldValue, newValue);
        }
        public static List<T> CloneList<T>(List<T> list)
        {
            // The first non-null item decides whether items are cloned through ICloneable; nulls
            // keep their places. Example: null, a, b with a cloneable gives null, a clone of a, a
            // clone of b. Non-null items are expected to share the first one's cloneability; a
            // null list gives null.
            if (list == null)
            {
                return null;
            }
            List<T> newList = new List<T>();
            bool? type = null;
            foreach(T val in list)
            {
                if (val == null)
                {
                    newList.Add(val);
                }
                else
                {
                    if (!type.HasValue)
                    {
                        type = val is ICloneable;
                    }
                    if (type.Value)
                    {
                        newList.Add((T)(val as ICloneable).Clone());
                    } else
                    {
                        newList.Add(val);
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// Get Atributte from Enum value
        /// </summary>
        /// <typeparam name="T">Atribute type</typeparam>
        /// <param name="value">Enum value</param>
        /// <param name="defaultIfNull">returned if first value hasn't Atribute</param>
        /// <returns>First Atribute from an enum value</returns>
        public static T GetAtt<T>(Enum value, T defaultIfNull)
        {
            // A value that is not a single named member, e.g. (MyEnum)99 or a flag combination,
            // has no field of that name, so defaultIfNull is returned.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            object[] attributes = fi == null ? null : fi.GetCustomAttributes(typeof(T), false);
            return attributes != null && attributes.Length > 0 ? (T)attributes[0] : defaultIfNull;
        }

        /// <summary>
        /// Numbers of a list such as a command sequence ("27, 112, 0"); items that are no number are dropped.
        /// </summary>
        public static List<int> SplitToInt(string val, params string[] separators) => val.SplitToString(separators).Select(x => x.ToInt()).Where(x => x.HasValue).Select(x => x.Value).ToList();

        static readonly object handleExceptionLock = new object();

        public static void HandleException(DeviceState4 deviceState, Exception ex, bool showMsg) { HandleException(ex, showMsg, null, null, null, deviceState); }
        public static void HandleException(DeviceState4 deviceState, Exception ex, bool showMsg, string userMessage) { HandleException(ex, showMsg, userMessage, null, null, deviceState); }
        /// <summary>
        /// The OutputDevice overloads need a non-null device, since they read its DeviceState, and
        /// prefix messages with its codes.
        /// </summary>
        public static void HandleException(OutputDevice outputDevice, Exception ex, bool showMsg) { HandleException(ex, showMsg, null, null, outputDevice, outputDevice.DeviceState); }
        public static void HandleException(OutputDevice outputDevice, Exception ex, bool showMsg, string userMessage) { HandleException(ex, showMsg, userMessage, null, outputDevice, outputDevice.DeviceState); }
        public static void HandleException(Exception ex) { HandleException(ex, false); }
        /// <summary>
        /// The (string)null cast picks the userMessage overload, so customData is not taken as the
        /// message.
        /// </summary>
        public static void HandleException(Exception ex, bool showMsg, params object[] customData) { HandleException(ex, showMsg, (string)null, customData); }
        /// <summary>
        /// The client type name becomes deviceCodeOrType, which prefixes the message when no device
        /// is given.
        /// </summary>
        public static void HandleException(CommClientType commClientType, Exception ex, bool showMsg, params object[] customData) { HandleException(ex, showMsg, null, null, null, null, commClientType.ToString(), customData); }
        public static void HandleException(Exception ex, bool showMsg, string userMessage, params object[] customData) { HandleException(ex, showMsg, userMessage, null, null, null, string.Empty, customData); }
        public static void HandleException(CommClientType commClientType, Exception ex, bool showMsg, string userMessage, params object[] customData) { HandleException(ex, showMsg, userMessage, null, null, null, commClientType.ToString(), customData); }
        public static void HandleException(Exception ex, bool showMsg, string userMessage, TraceEventType? logEventType, OutputDevice sourceOutputDevice, DeviceState4 deviceStateToChange, string deviceCodeOrType = null, params object[] customData)
        {
            // Builds a user text and a log text from the exception, raises OnLogEventHandle with
            // diagnostic parts, updates deviceStateToChange, writes the server log when a
            // ServerManager exists and optionally shows an error box. DllVersion is added once per
            // exception, before the null check below.
            if (ex != null && !ex.Data.Contains("DllVersion"))
            {
                ex.Data.Add("DllVersion", GalvirenVersion);
            }
            string msgUser = userMessage;
            string msgDev = userMessage;
            if (ex == null)
            {
                return;
            }
            // Without a userMessage both texts take the exception message; for an
            // AggregateException the first inner message is used instead.
            if (string.IsNullOrEmpty(userMessage))
            {
                msgDev = ex.Message;
                msgUser = ex.Message;
                if (ex is AggregateException && ex.InnerException != null) //for parallels tasks
                {
                    msgDev = ex.InnerException.Message;
                    msgUser = ex.InnerException.Message;
                }
            }
            else
            {
                // With a userMessage the user sees it alone; for a MessageException the log text
                // later gets the exception message appended after a space.
                msgUser = userMessage;
            }

            // Device codes win over deviceCodeOrType as the prefix, e.g. codes p1 and p2 with
            // message Timeout give "p1, p2: Timeout".
            if (sourceOutputDevice != null && sourceOutputDevice.ConfigDevice.Codes.Count > 0)
            {
                msgDev = $"{sourceOutputDevice.ConfigDevice.Codes.Join(", ")}: " + msgDev;
                msgUser = $"{sourceOutputDevice.ConfigDevice.Codes.Join(", ")}: " + msgUser;
            }
            else if (!String.IsNullOrEmpty(deviceCodeOrType))
            {
                msgDev = $"{deviceCodeOrType}: " + msgDev;
                msgUser = $"{deviceCodeOrType}: " + msgUser;
            }

            string lastLogin = null;
            List<string> logData = ServerManager.GetLogData();
            // A MessageException supplies its own event type unless one is passed, and is logged
            // only when its LogEvent is set.
            if (ex is MessageException)
            {
                MessageException smsg = ex as MessageException;
                if (!logEventType.HasValue) {
                    logEventType = smsg.EventType;
                }
                if (smsg.LogEvent) {
                    // The recent server log lines, at most the first 100, are attached only for
                    // event types whose value is 2 or less, which in TraceEventType are Critical
                    // and Error.
                    GalvirenGlobalEvents.LogEventArgs args = new GalvirenGlobalEvents.LogEventArgs((TraceEventType)logEventType, msgUser, new object[] {
                    ex,
                    SarException.LogDataToString(ex).Join("\r\n"),
                    new System.Diagnostics.StackTrace().ToString(),
                    (int)logEventType <= 2 ? logData.GetRange(0, logData.Count > 100 ? 100 : logData.Count).Join("\r\n") : "",
                    $"\r\n\r\nDevice: { (sourceOutputDevice != null && sourceOutputDevice.ConfigDevice != null ? $"{sourceOutputDevice.ConfigDevice.Codes.Join(", ")}" : "unknown") }",
                    "\r\nVersion: " + GalvirenVersion,
                    "\r\nPID: " + System.Diagnostics.Process.GetCurrentProcess().Id
                    .ToString(),
                    "\r\nUser: " + (lastLogin != null ? lastLogin : "none"),
                    SarException.LogDataToString(smsg.CustomData).Join("\r\n"),
                    SarException.LogDataToString(customData).Join("\r\n") });
                    GalvirenEvents.OnLogEventHandle(null, args);
                }
                if (!string.IsNullOrEmpty(userMessage))
                {
                    if (!string.IsNullOrEmpty(msgDev))
                    {
                        msgDev += " ";
                    }
                    msgDev += smsg.Message;
                }
                // The device state is changed only for messages that are not Information and not
                // shown as a balloon.
                if (smsg.EventType != TraceEventType.Information && !smsg.ShowBallon && deviceStateToChange != null)
                {
                    deviceStateToChange.SetState(msgUser, (TraceEventType)smsg.EventType);
                }
            }
            else
            {
                // Other exceptions are always logged, at Error unless a type is given, with the
                // recent log lines attached, and set the device state to Error.
                if (!logEventType.HasValue) {
                    logEventType = TraceEventType.Error;
                }
                GalvirenGlobalEvents.LogEventArgs args = new GalvirenGlobalEvents.LogEventArgs((TraceEventType)logEventType, msgUser, new object[] {
                ex,
                SarException.LogDataToString(ex).Join("\r\n"),
                new System.Diagnostics.StackTrace().ToString(),
                logData.GetRange(0, logData.Count > 100 ? 100 : logData.Count).Join("\r\n"),
                $"\r\n\r\nDevice: { (sourceOutputDevice != null && sourceOutputDevice.ConfigDevice != null ? $"{sourceOutputDevice.ConfigDevice.Codes.Join(", ")}" : "unknown") }",
                "\r\nVersion: " + GalvirenVersion,
                "\r\nPID: " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString(),
                "\r\nUser: " + (lastLogin != null ? lastLogin : "none"),
                SarException.LogDataToString(customData).Join("\r\n") });
                GalvirenEvents.OnLogEventHandle(null, args);
                if (deviceStateToChange != null)
                {
                    deviceStateToChange.SetState(msgUser, TraceEventType.Error);
                }
            }
            if (ServerManagerLoaded) {
                ServerManager.LogAction(msgDev);
                // The full exception text is added in debug mode for ordinary exceptions, and for
                // a MessageException only with the ExceptionStack debug parameter.
                if (GlobalGalviren.IsDebugMode && (!(ex is MessageException) || GlobalGalviren.IsDebugParams("ExceptionStack"))) {
                    ServerManager.LogAction(ex.ToString());
                }
            }
            if (showMsg)
            {
                // The box shows msgDev, the log form with codes and, for a MessageException, its
                // message.
                GalvirenMsg.ShowErrorBox(msgDev);
            }
        }

        public static void HandleMessage(TraceEventType traceEventType, string message) { HandleMessage(traceEventType, message, false); }
        public static void HandleMessage(TraceEventType traceEventType, string message, bool showMsg)
        {
            HandleMessage(traceEventType, message, showMsg, false, string.Empty);
        }
        public static void HandleMessage(DeviceType deviceType, TraceEventType traceEventType, string message, bool showMsg)
        {
            HandleMessage(traceEventType, message, showMsg, false, deviceType.ToString());
        }
        public static void HandleMessage(CommClientType commClientType, TraceEventType traceEventType, string message, bool showMsg)
        {
            HandleMessage(traceEventType, message, showMsg, false, commClientType.ToString());
        }

        public static void HandleMessage(TraceEventType traceEventType, string message, bool showMsg, bool showBalon, string deviceCodeOrType, params object[] errorCustomData)
        {
            // Always writes to the server log, creating the ServerManager if needed. With showMsg
            // a box matching the type is shown; otherwise a progress notice is raised that stays
            // 8000 ms for Error and Critical, 5000 ms for Warning and 3000 ms for the rest.
            GlobalGalviren.ServerManager.LogAction(new LogDeviceArgs(message, traceEventType) { DeviceCode = deviceCodeOrType });
            int showTime = 3000;
            if (traceEventType == TraceEventType.Error || traceEventType == TraceEventType.Critical)
            {
                showTime = 8000;
            }
            else if (traceEventType == TraceEventType.Warning)
            {
                showTime = 5000;
            }
            if (showMsg)
            {
                switch (traceEventType)
                {
                    case TraceEventType.Critical:
                        GalvirenMsg.ShowErrorBox(message);
                        break;
                    case TraceEventType.Error:
                        GalvirenMsg.ShowErrorBox(message);
                        break;
                    case TraceEventType.Information:
                        GalvirenMsg.ShowInfoBox(message);
                        break;
                    case TraceEventType.Warning:
                        GalvirenMsg.ShowWarningBox(message);
                        break;
                    default:
                        GalvirenMsg.ShowInfoBox(message);
                        break;
                }
            }
            else
            {
                GlobalGalviren.GalvirenEvents.OnShowProgress(null, new GalvirenGlobalEvents.ShowProgressArgs(deviceCodeOrType, DeviceType.None, message, traceEventType, TimeSpan.FromMilliseconds(showTime), showBalon));
            }
        }

        public static string GetFilePath(string filePath)
        {
            filePath = filePath?.Trim();
            if (string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }
            if (filePath[0] == '\\' && filePath.Length > 1)
            {
                filePath = filePath.Substring(1);
            }
            else if (filePath[0] == '\\' && filePath.Length == 1)
            {
                return null;
            }
            if (filePath.IndexOf("http://") == 0 || filePath.IndexOf("https://") == 0)
            {
                return filePath;
            }
            // Path.Combine returns the second path alone when it is rooted, so an absolute path
            // such as one with a drive letter is kept.
            return System.IO.Path.Combine(AppDataPath.FullName, filePath);
        }
        static DirectoryInfo appDataPath {
            get { return ClientStorage.GetItem<DirectoryInfo>("appDataPath", () => null); }
            set { ClientStorage.SetItem("appDataPath", value); }
        }

        public static DirectoryInfo AppDataPath
        {
            get
            {
                // Computed once and cached in ClientStorage; the setter replaces it and resets the
                // log file name.
                if(appDataPath != null)
                {
                    return appDataPath;
                }
                string path = null;
                if (!GlobalGalviren.ConfigIsNull)
                {
                    // A folder from the configuration is used only when AllowChangeAppDataFolder
                    // is set; embedded mode reads it from the Embedded section.
                    if (Embedded == false && GlobalGalviren.Config.AllowChangeAppDataFolder)
                    {
                        path = GlobalGalviren.Config.AppDataFolderPath;
                    }
                    else if(Embedded && GlobalGalviren.Config.AllowChangeAppDataFolder)
                    {
                        path = GlobalGalviren.Config.Embedded.AppDataFolderPath;
                    }
                }
                // On Android the documents folder replaces any configured folder.
                if (Android) {
                    path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                }
                {
                    string busPath = "";
                    if (string.IsNullOrEmpty(path))
                    {
                        // Without a custom folder, five places are probed in order for the config
                        // file: local app data, roaming app data, common app data and documents,
                        // each with the lorviTo subfolder, then StartupPath. The first holding
                        // ConfigDriver.ConfigFileRawName wins.
                        string subPath = System.IO.Path.Combine(@"lorviTo", GlobalGalviren.ProjectOficialAjName + Galviren.Core.Country.CodeForPaths);
                        List<string> paths = new List<string>();
                        paths.Add(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), subPath));
                        paths.Add(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), subPath));
                        paths.Add(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subPath));
                        paths.Add(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), subPath));
                        paths.Add(GlobalGalviren.StartupPath);
                        for (int i = 0; i < paths.Count; i++)
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(System.IO.Path.Combine(paths[i], ConfigDriver.ConfigFileRawName));
                            if (fi.Exists)
                            {
                                busPath = paths[i];
                                // The index maps to the reported folder type: 0
                                // LocalApplicationData, 1 ApplicationData, 2
                                // CommonApplicationData, 3 Startup, 4 Personal. Personal and
                                // MyDocuments are the same SpecialFolder value, so index 4 reports
                                // the same type as a custom folder.
                                appDataPathType = i == 3 ? Environment.SpecialFolder.Startup : (i == 2 ? Environment.SpecialFolder.CommonApplicationData : (i == 1 ? Environment.SpecialFolder.ApplicationData : (i == 0 ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.Personal)));

                                break;
                            }
                        }
                        // With no config file found anywhere, the common app data folder is
                        // chosen.
                        if (string.IsNullOrEmpty(busPath))
                        {
                            busPath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subPath);
                            appDataPathType = Environment.SpecialFolder.CommonApplicationData;
                        }
                    }
                    else {
                        busPath = path;
                        appDataPathType = Environment.SpecialFolder.MyDocuments; //for custom path
                    }
                    // The folder is created when missing; if that fails, the error is reported and
                    // StartupPath is used with type Startup.
                    try
                    {
                        System.IO.DirectoryInfo r = new System.IO.DirectoryInfo(busPath);
                        if (!r.Exists)
                        {
                            r = System.IO.Directory.CreateDirectory(r.FullName);
                        }
                        appDataPath = r;
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false, string.Format(Properties.Resources.UserDataPathNotSet, busPath, GlobalGalviren.StartupPath, ex.Message));
                        appDataPath = new System.IO.DirectoryInfo(GlobalGalviren.StartupPath);
                        appDataPathType = Environment.SpecialFolder.Startup;
                    }
                }
                return appDataPath;
            }
            set
            {
                appDataPath = value;
                ServerManager.LogFileFullName = null;
            }
        }

        static Environment.SpecialFolder? appDataPathType {
            get { return ClientStorage.GetItem<Environment.SpecialFolder?>("appDataPathType", () => null); }
            set { ClientStorage.SetItem("appDataPathType", value); }
        }
        public static Environment.SpecialFolder AppDataPathType
        {
            get
            {
                // Reading AppDataPath fills appDataPathType as a side effect, so an unknown type
                // triggers that computation; Startup is the last resort.
                if (appDataPathType.HasValue)
                {
                    return appDataPathType.Value;
                }
                DirectoryInfo dummy = AppDataPath;
                if(appDataPathType.HasValue && dummy != null)
                {
                    return appDataPathType.Value;
                }
                return Environment.SpecialFolder.Startup;
            }
        }

        public static bool IsDebugMSS {
            get {
                return IsDebugParams("MSS");
            }
        }

        public static bool IsDebugPegas {
            get {
                return IsDebugParams("Pegas");
            }
        }

        static bool? isDebugMode
        {
            get {
                return ClientStorage.GetItem<bool?>("isDebugMode", () => null);
            }
            set
            {
                ClientStorage.SetItem("isDebugMode", value);
            }
        }

        public static bool IsDebugMode
        {
            // Cached in isDebugMode until SetDebugModeParams clears it or the setter assigns it.
            get
            {
                // Background and Android hosts read the IsDebugMode parameter from DebugModeParams
                // and never look for a file.
                if (AspNetBackgroundApp || Android)
                {
                    if (DebugModeParams == null)
                    {
                        DebugModeParams = new StringParameterList();
                    }
                    if (!isDebugMode.HasValue)
                    {
                        isDebugMode = DebugModeParams.GetValueBoolean("IsDebugMode", isDebugMode.GetValueOrDefault());
                    }
                    return isDebugMode.GetValueOrDefault();
                }
                if (isDebugMode.HasValue)
                {
                    return isDebugMode.Value;
                }
                // Elsewhere a debug.SAR file in StartupPath turns debug on, and its lines become
                // ';'-separated parameters. The file turns debug off only when it sets IsDebugMode
                // to false, and then its parameters are discarded. Without the file, debug follows
                // Debugger.IsAttached.
                System.IO.FileInfo fi = new FileInfo(Path.Combine(StartupPath, "debug.SAR"));
                if (fi.Exists && !AspNetBackgroundApp)
                {
                    isDebugMode = true;
                    DebugModeParams = new StringParameterList();
                    try
                    {
                        using (System.IO.StreamReader sr = new StreamReader(fi.FullName)) {
                            string str = sr.ReadToEnd();
                            if (!string.IsNullOrEmpty(str)) {
                                str = str.Replace("\r", ";").Replace("\n", ";");
                            }
                            DebugModeParams = StringParameterList.GetList(str, ";");
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false);
                    }
                    isDebugMode = !DebugModeParams.ContainsKey("IsDebugMode") || DebugModeParams.GetValueBoolean("IsDebugMode");
                    if (!isDebugMode.GetValueOrDefault())
                    {
                        DebugModeParams = new StringParameterList();
                    }
                }
                else
                {
                    isDebugMode = System.Diagnostics.Debugger.IsAttached;
                    DebugModeParams = new StringParameterList();
                }
                return isDebugMode.GetValueOrDefault();
            }
            set
            {
                isDebugMode = value;
            }
        }

        /// <summary>
        /// Per-name cache for IsDebugParams, replaced only by SetDebugModeParams.
        /// </summary>
        static ConcurrentDictionary<string, bool> debugParamsCache {
            get {
                return ClientStorage.GetItem<ConcurrentDictionary<string, bool>>("debugParamsCache", () => new ConcurrentDictionary<string, bool>());
            }
            set {
                ClientStorage.SetItem("debugParamsCache", value);
            }
        }

        public static bool IsDebugParams(string paramName) {
            // Each name is read once and then cached, so it reflects DebugModeParams as it was at
            // the first call; reading IsDebugMode is what loads the file parameters.
            return debugParamsCache.GetOrAdd(paramName, key => DebugModeParams.GetValueBoolean(key));
        }

        public static StringParameterList DebugModeParams
        {
            get
            {
                return ClientStorage.GetItem<StringParameterList>("DebugModeParams", () => new StringParameterList());
            }
            private set
            {
                ClientStorage.SetItem("DebugModeParams", value);
            }
        }

        public static void SetDebugModeParams(string debugMode)
        {
            // Line breaks become ';' so multi-line text parses like the debug.SAR file; the cached
            // flag and parameter values are cleared so they are recomputed. debugMode must be
            // non-null.
            DebugModeParams = StringParameterList.GetList(debugMode.Replace("\r", ";").Replace("\n", ";"), ";");
            isDebugMode = null;
            debugParamsCache = new ConcurrentDictionary<string, bool>();
        }

        public static void NavigateHelp(string key)
        {
            // The key is appended after a dot when given, version and UI language are added by
            // URLAppendVersionAndLang, and Process.Start opens the address.
            System.Diagnostics.Process.Start(URLAppendVersionAndLang("http://www.help-portal.example/go/?key=posmanager" + (string.IsNullOrEmpty(key) ? "" : "." + key)));
        }

        public static string URLAppendVersionAndLang(string url)
        {
            Version version = typeof(GlobalGalviren).Assembly.GetName().Version;
            return url + (url.IndexOf('?') > 0 ? "&" : "?") + "aver=" + version.ToString(3) + "&appLang=" + System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
        }
        
        //choise by display info
        public static OutputDevice GetOutputDeviceByCode(DeviceInfo deviceInfo, bool throwExIfNoExist, Bill bill = null)
        {
            // deviceInfo may be null; the lookup then runs as for an empty code.
            return GetOutputDeviceByCode(deviceInfo?.Code, throwExIfNoExist, bill);
        }

        public static OutputDevice GetOutputDeviceByCode(string deviceCode, bool throwExIfNoExist, Bill bill = null)
        {
            // The code is lowercased first; AspNetBackgroundApp selects the server search with its
            // cache, otherwise the local search runs.
            deviceCode = ToolsLocal.ToLowerOrDefault(deviceCode);
            if(GlobalGalviren.AspNetBackgroundApp)
            {
                return GetServerOutputDeviceByCode(deviceCode, throwExIfNoExist, bill);
            } else
            {
                return GetLocalOutputDeviceByCode(deviceCode, throwExIfNoExist, bill);
            }
        }

        static OutputDevice GetLocalOutputDeviceByCode(string deviceCode, bool throwExIfNoExist, Bill bill = null)
        {
            // Retired devices are dropped and unreachable ones moved to the end; OrderBy keeps the
            // original order among equals, so list order decides ties.
            List<OutputDevice> allOutputDevices = (OutputDevices ?? new List<OutputDevice>()).Where(x => !x.IsRetired).OrderBy(x => x.IsUnreachable ? 1 : 0).ToList();
            // A first pass returns a device configured with the code, or one whose server reports
            // the code for its own devices, without the TestDevice calls the loop below makes.
            if (!string.IsNullOrEmpty(deviceCode))
            {
                OutputDevice dev = allOutputDevices.FirstOrDefault(x => x.ConfigDevice.Active && x.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase))) ?? allOutputDevices.FirstOrDefault(x => x.ConfigDevice.Active && HasServerDeviceCode(x, deviceCode, false));
                if (dev != null)
                {
                    return dev;
                }
            }
            OutputDevice availableDev = null;
            foreach (OutputDevice dev in allOutputDevices.Where(x => x.ConfigDevice.Active))
            {
                try
                {
                    // With no code, the first active device of the country's default kind is
                    // taken: bill devices for Country.IsSK, printers or bill devices for
                    // Country.IsCZ.
                    if (string.IsNullOrEmpty(deviceCode))
                    {
                        if (Country.IsSK && dev.ConfigDevice.DeviceSystemType == DeviceTypeSystem.Bill || Country.IsCZ && dev.ConfigDevice.DeviceSystemType.InList(DeviceTypeSystem.Printers, DeviceTypeSystem.Bill))
                        {
                            return dev;
                        }
                    }
                    else
                    {
                        // A client that has not made its first request is tested once, so its
                        // server's device list is known before the code is checked.
                        if (dev.ConfigDevice.DeviceType == DeviceType.POSServerClient && dev.OutputDriver is POSServerDevice) {
                            POSServerDevice posDev = dev.OutputDriver as POSServerDevice;
                            if (posDev.POSClient != null && !posDev.POSClient.WasFirstRequest) {
                                posDev.TestDevice(0);
                            }
                        }
                        if (dev.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase)) || HasServerDeviceCode(dev, deviceCode, false))
                        {
                            return dev;
                        }
                        // A code found only on a relayed client entry is remembered as a fallback;
                        // a direct match later in the list still wins.
                        if (availableDev == null && HasServerDeviceCode(dev, deviceCode, true))
                        {
                            availableDev = dev;
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex, false, ex.Message);
                }
            }
            if (availableDev != null)
            {
                return availableDev;
            }
            // Still no code: an active POSServerClient is preferred, then any active device.
            if (string.IsNullOrEmpty(deviceCode))
            {
                OutputDevice dev = allOutputDevices.Where(x => x.ConfigDevice.Active && x.ConfigDevice.DeviceType == DeviceType.POSServerClient).FirstOrDefault();
                if (dev == null) {
                    dev = allOutputDevices.Where(x => x.ConfigDevice.Active).FirstOrDefault();
                }
                if (dev != null)
                {
                    return dev;
                }
            }
            // The exception lists every configured code and every code reported by servers,
            // relayed ones included, to help correct the configuration.
            if (throwExIfNoExist)
            {
                List<string> allDevCodes = allOutputDevices.SelectMany(x => x.ConfigDevice.Codes).ToList();
                allDevCodes.AddRange(allOutputDevices.Where(x => x.OutputDriver is POSServerDevice && (x.OutputDriver as POSServerDevice).ServerDevicesStates != null && (x.OutputDriver as POSServerDevice).ServerDevicesStates.Any(c => c.DeviceCodes != null && c.DeviceCodes.Count > 0)).SelectMany(x => (x.OutputDriver as POSServerDevice).ServerDevicesStates.SelectMany(y => y.DeviceCodes)));
                string devCodes = Properties.Resources.Devices + ": " + allDevCodes.Join(", ");
                if (string.IsNullOrEmpty(deviceCode))
                {
                    throw new MessageException(string.Format(Properties.Resources.ConfigIssueNoDevice), TraceEventType.Warning, true, new object[] { devCodes }) { EventTypeApp = TraceEventType.Warning };
                }
                else
                {
                    throw new MessageException(string.Format(Properties.Resources.ConfigIssueNoDeviceWithCode, deviceCode), TraceEventType.Warning, true, new object[] { devCodes }) { EventTypeApp = TraceEventType.Warning };
                }
            }
            return null;
        }

        /// <summary>
        /// With includeRelayed false, only devices attached directly to the remote server count.
        /// Relayed GalvirenServerClient entries are ignored.
        /// </summary>
        static bool HasServerDeviceCode(OutputDevice device, string deviceCode, bool includeRelayed) {
            // Null devices, drivers that are not POSServerDevice and missing state lists all count
            // as no match.
            return (device?.OutputDriver as POSServerDevice)?.ServerDevicesStates?.Any(c => c != null && (includeRelayed || c.DeviceType != DeviceType.POSServerClient) && c.DeviceCodes?.Any(e => string.Equals(e, deviceCode, StringComparison.CurrentCultureIgnoreCase)) == true) ?? false;
        }

        static OutputDevice GetServerOutputDeviceByCode(string deviceCode, bool throwExIfNoExist, Bill bill = null)
        {
            List<OutputDevice> allOutputDevices = (OutputDevices ?? new List<OutputDevice>()).Where(x => !x.IsRetired).ToList();
            if (!string.IsNullOrEmpty(deviceCode))
            {
                // The cache is tried first, then a configured code, then a server not known to be
                // disconnected that reports the code itself; IsServerConnected null counts as
                // connected. Any hit is cached under the code.
                OutputDevice dev = GetCacheOutputDevice(deviceCode) ?? allOutputDevices.FirstOrDefault(x => x.ConfigDevice.Active && x.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase))) ?? allOutputDevices.FirstOrDefault(x => x.ConfigDevice.Active && x.OutputDriver is POSServerDevice && (x.OutputDriver as POSServerDevice).POSClient?.IsServerConnected != false && HasServerDeviceCode(x, deviceCode, false));
                if (dev != null) {
                    AddOutputDeviceToCahce(deviceCode, dev);
                    return dev;
                }
            }
            OutputDevice availableDev = null;
            OutputDevice disconnectedDev = null;
            foreach (OutputDevice dev in allOutputDevices.Where(x => x.ConfigDevice.Active))
            {
                try
                {
                    if (string.IsNullOrEmpty(deviceCode))
                    {
                        if (Country.IsSK && dev.ConfigDevice.DeviceSystemType == DeviceTypeSystem.Bill || Country.IsCZ && dev.ConfigDevice.DeviceSystemType.InList(DeviceTypeSystem.Printers, DeviceTypeSystem.Bill))
                        {
                            return dev;
                        }
                    }
                    else
                    {
                        if (dev.ConfigDevice.DeviceType == DeviceType.POSServerClient && dev.OutputDriver is POSServerDevice)
                        {
                            var d = dev.OutputDriver as POSServerDevice;
                            if (d.POSClient != null && !d.POSClient.WasFirstRequest)
                            {
                                d.TestDevice(false, 0);
                            }
                        }
                        // Codes configured on the device return at once and are cached.
                        if (dev.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            AddOutputDeviceToCahce(deviceCode, dev);
                            return dev;
                        }
                        else if (HasServerDeviceCode(dev, deviceCode, true))
                        {
                            // For a server reporting the code: a disconnected one becomes the last
                            // fallback, a connected one that only relays the code the first
                            // fallback, and one reporting it directly is cached and returned.
                            // Fallbacks are never cached.
                            if ((dev.OutputDriver as POSServerDevice)?.POSClient?.IsServerConnected == false)
                            {
                                if (disconnectedDev == null)
                                {
                                    disconnectedDev = dev;
                                }
                            }
                            else if (!HasServerDeviceCode(dev, deviceCode, false))
                            {
                                if (availableDev == null)
                                {
                                    availableDev = dev;
                                }
                            }
                            else
                            {
                                AddOutputDeviceToCahce(deviceCode, dev);
                                return dev;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if(dev != null)
                        HandleException(dev, ex, false);
                    else
                        HandleException(ex, false, ex.Message);
                }
            }
            // A connected relaying server is preferred over a disconnected one.
            if (availableDev != null)
            {
                return availableDev;
            }
            else if (disconnectedDev != null)
            {
                return disconnectedDev;
            }
            if (string.IsNullOrEmpty(deviceCode))
            {
                OutputDevice dev = allOutputDevices.Where(x => x.ConfigDevice.Active && x.ConfigDevice.DeviceType == DeviceType.POSServerClient).FirstOrDefault();
                if (dev == null) {
                    dev = allOutputDevices.Where(x => x.ConfigDevice.Active).FirstOrDefault();
                }
                if (dev != null)
                {
                    return dev;
                }
            }
            if (throwExIfNoExist)
            {
                List<string> allDevCodes = allOutputDevices.SelectMany(x => x.ConfigDevice.Codes).ToList();
                allDevCodes.AddRange(allOutputDevices.Where(x => x.OutputDriver is POSServerDevice && (x.OutputDriver as POSServerDevice).ServerDevicesStates != null && (x.OutputDriver as POSServerDevice).ServerDevicesStates.Any(c => c.DeviceCodes != null && c.DeviceCodes.Count > 0)).SelectMany(x => (x.OutputDriver as POSServerDevice).ServerDevicesStates.SelectMany(y => y.DeviceCodes)));                
                string devCodes =  Properties.Resources.Devices + ": " + allDevCodes.Join(", ");
                if (string.IsNullOrEmpty(deviceCode))
                {
                    throw new MessageException(string.Format(Properties.Resources.ConfigIssueNoDevice), TraceEventType.Warning, true, new object[] { devCodes }) { EventTypeApp = TraceEventType.Warning };
                }
                else
                {
                    throw new MessageException(string.Format(Properties.Resources.ConfigIssueNoDeviceWithCode, deviceCode), TraceEventType.Warning, true, new object[] { devCodes }) { EventTypeApp = TraceEventType.Warning };
                }
            }
            return null;
        }

        public static OutputDevice SelectUIActiveDevice()
        {
            // First active device in list order; the stored list must exist.
            return OutputDevices.Where(x => x.ConfigDevice.Active).FirstOrDefault();
        }

        public static Task RunTask(Action action)
        {
            return RunTaskWithDelay(action, 0);
        }

        // v pripade vypadku (offline) sa cakalo na timeout (cca 20 sekund), preto delay len na o 1500
        public static Task RunTaskWithDelay(Action action, int delayMiliseconds)
        {
            // Culture, UI culture and client ident are captured on the calling thread and applied
            // inside the task, so pooled code formats and resolves its session like the caller.
            // The delay blocks a pool thread with Thread.Sleep. An exception from the action is
            // caught and reported in the same context instead of faulting the task, with the
            // cultures and ident passed as custom data.
            CultureInfo uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            string currentAppId = ClientSessionManagement.ClientIdentThread;
            return Task.Run(() =>
            {
                try
                {
                    if (delayMiliseconds > 0)
                    {
                        System.Threading.Thread.Sleep(delayMiliseconds);
                    }
                    WithCultureInfoClient(uiCulture, culture, currentAppId, action);
                }
                catch (Exception ex)
                {
                    WithCultureInfoClient(uiCulture, culture, currentAppId, () => { HandleException(ex, false, uiCulture, culture, currentAppId); });
                }
            });
        }
        public static Task RunTask(Action action, System.Threading.CancellationToken cancellationToken)
        {
            // The token only stops a task that has not started yet, as Task.Run does; the running
            // action does not see it.
            CultureInfo uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            string currentAppId = ClientSessionManagement.ClientIdentThread;
            return Task.Run(() =>
            {
                try
                {
                    WithCultureInfoClient(uiCulture, culture, currentAppId, action);
                }
                catch (Exception ex)
                {
                    WithCultureInfoClient(uiCulture, culture, currentAppId, () => { HandleException(ex, false); });
                }
            }, cancellationToken);
        }
        static void WithCultureInfoClient(CultureInfo uiCulture, CultureInfo culture, string ident, Action action)
        {
            // Saves the thread's cultures and ident, applies the given ones, runs the action and
            // restores them in finally, so a reused pool thread does not keep the caller's
            // settings. With no saved ident the session id is set empty; an empty ident argument
            // leaves the thread's current ident in place.
            string orgIdent = ClientSessionManagement.ClientIdentThread;
            CultureInfo tmpUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            CultureInfo tmpCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            SetCurrentThreadCultureInfo(uiCulture, culture);
            if (!string.IsNullOrEmpty(ident))
            {
                ClientSessionManagement.SetCurrentSessionId(ident);
            }
            try
            {
                action();
            }
            finally
            {
                SetCurrentThreadCultureInfo(tmpUiCulture, tmpCulture);
                if (!string.IsNullOrWhiteSpace(orgIdent))
                {
                    ClientSessionManagement.SetCurrentSessionId(orgIdent);
                }
                else
                {
                    ClientSessionManagement.SetCurrentSessionIdEmpty();
                }
            }
        }

        static bool SetCurrentThreadCultureInfo(CultureInfo uiCulture, CultureInfo culture)
        {
            // A null culture leaves that setting unchanged; the result is false only when both are
            // null.
            if ((uiCulture != null || culture != null) && System.Threading.Thread.CurrentThread != null)
            {
                if (uiCulture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
                if (culture != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
                return true;
            }
            return false;
        }
        public static bool SetCurrentThreadUICultureInfo(string cultureCode)
        {
            // Sets both UI and formatting culture; a neutral name such as de gives the specific
            // culture de-DE, and an unknown name throws CultureNotFoundException.
            var culture = CultureInfo.CreateSpecificCulture(cultureCode);
            SetCurrentThreadCultureInfo(culture, culture);
            return true;
        }

        public static void SetDebugModeParam(string keyParam, string value = "true")
        {
            // Changes one parameter in place; a value IsDebugParams has already cached for that
            // name is not refreshed.
            DebugModeParams.SetValue(keyParam, value);
        }

        /// <summary>
        /// vsetky este mozne stat kluce, kt. niekedy mohli byt pouzite (migracia)
        /// </summary>
        internal static IEnumerable<string> LegacyStorKeys(string prefix)
        {
            // The prefix is combined with each distinct non-empty old key, e.g.
            // "galviren.stat.<key>".
            return new[] { Config?.PomAccessToken, Config?.ServerClientKey }.Where(k => !string.IsNullOrEmpty(k)).Distinct().Select(k => prefix + "." + k);
        }

        public static IStoragePersistVariablesProvider ProfileStorage
        {
            // When set, statistics and the licence value use it instead of Storage; legacy keys
            // are still read from Storage.
            get { return ClientStorage.GetItemOrDefault<IStoragePersistVariablesProvider>("ProfileStorage"); }
            set { ClientStorage.SetItem("ProfileStorage", value); }
        }

        internal static string GetStatValue(string sufix)
        {
            // Returns the stored counter text for the suffix. If empty, counters stored under
            // legacy keys in Storage are merged: the latest day is kept and values from that day
            // summed, e.g. counters at day D with 10.5 and 4 and one at an earlier day with 7 give
            // D|14.5, with D written yyyy-MM-dd. The result is saved under the new key so the
            // merge happens once; errors give an empty string.
            IStoragePersistVariablesProvider store = ProfileStorage ?? Storage;
            string val = store.GetVariable(StorStatKey + sufix, string.Empty);
            if (!string.IsNullOrEmpty(val)) {
                return val;
            }
            // migracia untouchable storages
            try {
                List<IntervalCounter> ccs = LegacyStorKeys(StorStatKey).Select(k => Storage.GetVariable(k + sufix, string.Empty)).Where(v => !string.IsNullOrEmpty(v)).Select(v => { IntervalCounter c = new IntervalCounter(IntervalCounter.IntervalType.Day); c.Deserialize(v); return c; }).ToList();
                if (ccs.Count == 0) {
                    return string.Empty;
                }
                DateTime maxday = ccs.Max(c => c.CurrentInterval);
                decimal sum = ccs.Where(c => c.CurrentInterval == maxday).Sum(c => c.CurrentValue);
                val = $"{maxday:yyyy-MM-dd}|{sum.ToString().Replace(',', '.')}";
                store.SetVariable(StorStatKey + sufix, val);
                return val;
            }
            catch (Exception ex) {
                if (GlobalGalviren.IsDebugMode) {
                    GlobalGalviren.ServerManager.LogAction("Stat migracia err " + ex.ToString());
                }
                return string.Empty;
            }
        }

        internal static void SetStatValue(string sufix, string value)
        {
            (ProfileStorage ?? Storage).SetVariable(StorStatKey + sufix, value);
        }

        /// <summary>
        /// Counters are loaded on first use and then kept in static fields, so they are shared by
        /// all scopes and come from whichever store was active at that first use.
        /// </summary>
        static IntervalCounter statPay = null;
        static IntervalCounter statDevAll = null;
        static IntervalCounter statDevPay = null;
        public static void LogStat(PayData payData)
        {
            // Adds the amount of an approved payment to the day counter and saves it after each
            // call; GalvirenParamsStat reports its current value as spt.
            string sufix = ".cc";
            if (payData == null || payData.odpoved != PayResult.Approved) {
                return;
            }
            if (statPay == null)
            {
                statPay = new IntervalCounter(IntervalCounter.IntervalType.Day);
                statPay.Deserialize(GetStatValue(sufix));
            }
            statPay.Add(payData.suma);
            SetStatValue(sufix, statPay.Serialize());
        }
        
        public static void LogStat(Bill billData)
        {
            // Fiscal bills add their total, 0 when TotalInfo is missing, to the .dev counter and
            // their credit-card payments to .devcc; e.g. total 25 paid 10 by card and 15 in cash
            // adds 25 and 10. GalvirenParamsStat reports these as sad and spd.
            string sufix = ".dev";
            if (billData == null || billData.NonFiscal) {
                return;
            }
            if (statDevAll == null)
            {
                statDevAll = new IntervalCounter(IntervalCounter.IntervalType.Day);
                statDevAll.Deserialize(GetStatValue(sufix));
            }
            statDevAll.Add(billData.TotalInfo?.Total ?? 0);
            SetStatValue(sufix, statDevAll.Serialize());
            if (statDevPay == null)
            {
                statDevPay = new IntervalCounter(IntervalCounter.IntervalType.Day);
                statDevPay.Deserialize(GetStatValue(sufix + "cc"));
            }
            statDevPay.Add(billData.Payments?.Where(x => x.MediumOfPayment == MediumOfPayment.CreditCard).Sum(e => e.PaymentValue) ?? 0);
            SetStatValue(sufix + "cc", statDevPay.Serialize());
        }
    }
}
