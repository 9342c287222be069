/*
 * Holds application-wide state and helpers as static members, many of which read and write named
 * items in ClientStorage rather than static fields, so the Config, ServerManager, output device
 * list, debug settings and data folder are looked up by key on each access. Output devices are
 * built from the active entries of Config.ConfigDevices and created lazily on the first read of
 * OutputDevices. They are reached by code through the DoOnExternalDevice overloads and
 * GetOutputDeviceByCode, which share outputDevicesLock and an optional code-to-device cache.
 * Errors from these paths go through HandleException, which builds log event data, raises it
 * through GalvirenEvents, updates device state and may show a message box. The remaining members
 * are null-tolerant conversion, string, XML and date helpers, plus RunTask helpers that carry the
 * caller's cultures and session id onto pool threads.
 */
using lorviTo.Api;
using Galviren.Classes.Device.ServerService;
using Galviren.Classes.ProcessingData;
using Galviren.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Tools;

namespace Galviren.Classes
{
    /// <summary>
    /// Internal application global values
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GlobalGalviren
    {
        /// <summary>
        /// Assigning the call's result to a static field makes
        /// DefaultUnobserverExceptionHandler.RegisterUnobserverExceptions run during type
        /// initialization, before any other member of this class is used. The stored int is not
        /// read anywhere in this class.
        /// </summary>
        private static int initializeUnobserver = DefaultUnobserverExceptionHandler.RegisterUnobserverExceptions();

        /// <summary>
        /// Captured once at type initialization from the process's current directory, which need
        /// not be the folder holding the assembly. AppDataPath probes it last and falls back to it
        /// when the data folder cannot be created, and IsDebugMode looks here for its debug file.
        /// </summary>
        public static string StartupPath = Directory.GetCurrentDirectory();

        /// <summary>
        /// Read once from the CurrencyCode resource when the type initializes, so later culture
        /// changes do not alter it.
        /// </summary>
        public static readonly string PrimaryCurrencySymbol = Galviren.Properties.Resources.CurrencyCode;

        private static object handleExceptionLock = new object();

        /// <summary>
        /// Membership tests over a params array, so calls read InList(x, "a", "b"). String equality
        /// here is ordinal and case-sensitive, so InList("A", "a") is false, and an empty set
        /// always gives false.
        /// </summary>
        public static bool InList(string me, params string[] set)
        {
            return set.Contains(me);
        }

        public static bool InList(int me, params int[] set)
        {
            return set.Contains(me);
        }

        /// <summary>
        /// Folder name stem for the default data folder: AppDataPath appends Country.CodeForPaths
        /// to it under a lorviTo subfolder.
        /// </summary>
        public const string ProjectOficialAjName = "POSManager";

        /// <summary>
        /// In these custom patterns T is a literal character and so are the zeros, so DateFormat
        /// and DateXmlFormat always write midnight whatever the time part of the value. The Show*
        /// patterns give day.month.year text. The same constants are reused as parse patterns in
        /// ConvertToDateTime.
        /// </summary>
        public const string DateFormat = "yyyy-MM-ddT00:00:00";
        public const string DateXmlFormat = "yyyy-MM-ddT00:00:00";
        public const string DateShortXmlFormat = "yyyy-MM-dd";
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        public const string DateTimeXmlFormat = "yyyy-MM-ddTHH:mm:ss";
        public const string DateTimeFormatMiliseconds = "yyyy-MM-ddTHH:mm:ss.fff";
        public const string ShowDateFormat = "dd.MM.yyyy";
        public const string ShowDateTimeFormat = "dd.MM.yyyy HH:mm:ss";
        public const string ShowDateTimeFormatMiliseconds = "dd.MM.yyyy HH:mm:ss.fff";

        /// <summary>
        /// Aktualna verzia GALVIREN kniznice
        /// </summary>
        private static string galvirenVersion = null;

        /// <summary>
        /// Aktualna verzia GALVIREN kniznice
        /// </summary>
        public static string GalvirenVersion {
            // Read from the assembly version once and cached; an empty cached string counts as
            // unset and triggers a reread. HandleException stamps this value into each exception's
            // Data and into its log text.
            get
            {
                if (galvirenVersion == null || galvirenVersion == string.Empty)
                    galvirenVersion = typeof(GlobalGalviren).Assembly.GetName().Version.ToString();
                return galvirenVersion;
            }
        }

        /// <summary>
        /// Aktualna verzia GALVIREN kniznice
        /// </summary>
        private static string galvirenShortVersion = null;

        /// <summary>
        /// Aktualna verzia GALVIREN kniznice - prve tri hodnoty
        /// </summary>
        public static string GalvirenShortVersion {
            // Version.ToString(3) keeps major, minor and build and drops the revision part.
            get
            {
                if (string.IsNullOrEmpty(galvirenShortVersion))
                    galvirenShortVersion = typeof(GlobalGalviren).Assembly.GetName().Version.ToString(3);
                return galvirenShortVersion;
            }
        }

        /// <summary>
        /// Aktualna verzia GALVIREN kniznice
        /// </summary>
        private static Version galvirenVersionObj = null;

        /// <summary>
        /// Aktualna verzia GALVIREN kniznice
        /// </summary>
        public static Version GalvirenVersionObj {
            // Same assembly lookup as GalvirenVersion, but kept as a Version object so callers can
            // compare versions instead of strings.
            get
            {
                if (galvirenVersionObj == null)
                    galvirenVersionObj = typeof(GlobalGalviren).Assembly.GetName().Version;
                return galvirenVersionObj;
            }
        }

        public static String GalvirenGuidClient {
            get
            {
                // With PomServer off the value comes from Config.MirovikDestinationGroup, otherwise
                // from Config.PomServerUrl. GalvirenGuidDB switches the same way.
                if (!Config.PomServer)
                {
                    // Pydame o friendly z Fregaty
                    return Config.MirovikDestinationGroup;
                }
                else
                {
                    return Config.PomServerUrl;
                }
            }
        }

        public static String GalvirenGuidDB {
            get
            {
                if (!Config.PomServer)
                {
                    return Config.ServerClientKey;
                }
                else
                {
                    return Config.PomAccessToken;
                }
            }
        }

        public static List<KeyValuePair<string, string>> GalvirenParamsStat {
            get
            {
                // The list is cached in ClientStorage under a fixed key. A null there means it has
                // never been built, or was cleared by ReloadConfig, which every non-null
                // assignment to Config triggers.
                var galvirenParamsStat = ClientStorage.GetItemOrDefault<List<KeyValuePair<string, string>>>("GlobalGalviren.GalvirenParamsStat");

                if (galvirenParamsStat == null)
                {
                    List<KeyValuePair<string, string>> fn = new List<KeyValuePair<string, string>>();
                    // ConfigIsNull is checked before touching Config, because reading Config would
                    // load the configuration as a side effect. The device types of active config
                    // entries are collected, and a dv entry is added only if at least one entry is
                    // active.
                    if (ConfigIsNull == false)
                    {
                        var configDevicesFn = new List<string>();
                        configDevicesFn.AddRange(Config?.ConfigDevices?.Where(x => x.Active)?.Select(x => x.DeviceType.ToString()) ?? Enumerable.Empty<string>());

                        if (configDevicesFn.Count > 0)
                        {
                            fn.Add(new KeyValuePair<string, string>("dv", configDevicesFn.Join(";")));
                        }
                    }

                    // sv names the ServerManager's server type. It is added only in non-embedded
                    // mode while at least one active server is listening.
                    if (!Embedded && GlobalGalviren.AnyServerIsRunning)
                    {
                        string sr = GlobalGalviren.ServerManager.ServerType.ToString();
                        fn.Add(new KeyValuePair<string, string>("sv", sr));
                    }

                    // The operating system entry is added only when dv or sv was produced, so a
                    // list holding only os is never built. Any failure reading the OS version is
                    // ignored.
                    if (fn.Count > 0)
                    {
                        {
                            try
                            {
                                string os = System.Environment.OSVersion.Platform.ToString() + " " + System.Environment.OSVersion.Version.ToString();
                                fn.Add(new KeyValuePair<string, string>("os", os));
                            }
                            catch (Exception) { }
                        }
                    }

                    // Only a non-empty list is stored. An empty result is not cached, so every
                    // read with nothing to report rebuilds and returns null, and the first read
                    // after a device or server becomes active picks it up.
                    if (fn.Count > 0)
                    {
                        GalvirenParamsStat = galvirenParamsStat = fn;
                    }
                }

                return galvirenParamsStat;
            }

            set
            {
                // Null removes the storage entry so the next read rebuilds the list; any other
                // value replaces the cached list as is.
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
        /// Vrati zoznam statistickych udajov oddelenych  &
        /// dv=FileIO;Refresh;SerialMonitor;TcpIpMonitor;TcpIpClient
        /// </summary>
        /// <returns></returns>
        public static String GetGalvirenStat()
        {
            // Formats the cached pairs as key=value joined by &, leaving out the os pair. With
            // active FileIO and Refresh devices and no running server, the result is
            // dv=FileIO;Refresh. Without a loaded config it returns an empty string and does not
            // force a load.
            if (ConfigIsNull == false)
            {
                return (GalvirenParamsStat?.Where(x => x.Key != "os")?.Select(x => x.Key + "=" + x.Value)?.ToList()?.Join("&")) ?? "";
            }
            return "";
        }

        /// <summary>
        /// Resets the cached GalvirenParamsStat data
        /// </summary>
        private static void ReloadConfig()
        {
            // Clearing the cached statistics keeps the dv entry in step with the device list of a
            // newly assigned config.
            GalvirenParamsStat = null;
        }

        public static string ProductName {
            get
            {
                // The factory picks the embedded client resource name when running embedded or
                // when no config is loaded. Checking ConfigIsNull avoids loading the config just
                // to choose a name.
                return ClientStorage.GetItem(nameof(ProductName), () =>
                {
                    return (Embedded || ConfigIsNull) ? Galviren.Properties.Resources.ProductNameEmbeddedClient : Galviren.Properties.Resources.ProductNameServer;
                });
            }
        }

        public static Galviren.Classes.Config.ConfigDriver Config {
            get
            {
                // The storage factory yields null, so an unset entry falls through to
                // ConfigDriver.Load. The loaded result goes through the setter, which stores it
                // and resets GalvirenParamsStat, so later reads find it in storage instead of
                // loading again; if Load returns null, each read tries again.
                var config = ClientStorage.GetItem<Galviren.Classes.Config.ConfigDriver>(nameof(Config), () => null);

                if (config == null)
                {
                    Config = config = Galviren.Classes.Config.ConfigDriver.Load();
                }

                return config;
            }

            set
            {
                ClientStorage.SetItem(nameof(Config), value);
                if (value != null)
                    ReloadConfig();
            }
        }

        public static IStoragePersistVariablesProvider Storage {
            get
            {
                return StoragePersistVariables.StorageProvider;
            }
        }

        public static Boolean ConfigIsNull {
            get
            {
                // True while no Config item is stored. Several members check it first so they can
                // run without triggering ConfigDriver.Load through the Config getter.
                return !ClientStorage.IsSet(nameof(Config));
            }
        }

        public static Galviren.Classes.Config.ConfigStyle ConfigStyle {
            get
            {
                // Loaded through ConfigStyle.Load when storage has no entry. KelpDBGuid reads from
                // it and saves changes back to it.
                return ClientStorage.GetItem(nameof(ConfigStyle), () => Galviren.Classes.Config.ConfigStyle.Load());
            }
            set
            {
                ClientStorage.SetItem(nameof(ConfigStyle), value);
            }
        }

        public static GalvirenMsg GalvirenMsg {
            get
            {
                return ClientStorage.GetItem(nameof(GalvirenMsg), () => { return GalvirenMsg.GetNew(); });
            }
        }

        public static Galviren.Classes.ProcessingData.ServerManager ServerManager {
            get
            {
                // The factory creates a ServerManager when none is stored, so reading this
                // property creates an instance. Use ServerManagerLoaded to test for one without
                // that side effect.
                return ClientStorage.GetItem(nameof(ServerManager), () => { return new ServerManager(); });
            }

            set
            {
                ClientStorage.SetItem(nameof(ServerManager), value);
            }
        }

        /// <summary>
        /// Jeazda je objekat serverManager nacitany.
        /// </summary>
        public static bool ServerManagerLoaded {
            get
            {
                // Checks the storage key only, without going through the ServerManager getter and
                // its factory. HandleException uses it to decide whether to write the message into
                // the server log.
                return ClientStorage.IsSet(nameof(ServerManager));
            }
        }

        private static object outputDevicesLock {
            get
            {
                // Lock object for replacing the device list, creating devices and touching the
                // code cache. It comes from ClientStorage under its own key with a new object as
                // the factory.
                return ClientStorage.GetItem(nameof(outputDevicesLock), () => { return new object(); });
            }
        }

        private static List<OutputDevice> OutputDevicesRaw {
            get
            {
                // Null until the first load. DisposeOutputDevices replaces it with an empty list,
                // which is not null, so OutputDevices does not start a reload after a dispose.
                return ClientStorage.GetItem<List<OutputDevice>>(nameof(OutputDevicesRaw), () => { return null; });
            }

            set
            {
                // Each replacement of the list also drops the code-to-device cache, because cached
                // entries could point at devices no longer in the list. AddOutputDevices adds to
                // the existing list in place, so it does not clear the cache.
                ClientStorage.SetItem(nameof(OutputDevicesRaw), value);
                ClearOutputDevicesCache();
            }
        }

        private static Dictionary<string, OutputDevice> OutputDevicesDict {
            get
            {
                // Maps a lowercased device code to the device GetServerOutputDeviceByCode last
                // resolved for it. After the entry is removed, the factory supplies a new empty
                // dictionary.
                return ClientStorage.GetItem(nameof(OutputDevicesDict), () => { return new Dictionary<string, OutputDevice>(); });
            }

            set
            {
                if (value != null)
                {
                    ClientStorage.SetItem(nameof(OutputDevicesDict), value);
                }
                else
                {
                    ClientStorage.RemoveItem(nameof(OutputDevicesDict));
                }
            }
        }

        private static OutputDevice GetCacheOutputDevice(string code)
        {
            // Returns the cached device for an exact key, or null when caching is off or the code
            // has no entry.
            if (UseCacheForOutputDevcies == false)
                return null;

            lock (outputDevicesLock)
            {
                if (OutputDevicesDict?.TryGetValue(code, out OutputDevice outputDevice) ?? false)
                {
                    return outputDevice;
                }
            }

            return null;
        }

        internal static void ClearOutputDevicesCache()
        {
            lock (outputDevicesLock)
            {
                // Assigning null removes the storage entry, so the next read of OutputDevicesDict
                // gets a fresh empty dictionary.
                OutputDevicesDict = null;
            }
        }

        private static void AddOutputDeviceToCahce(string code, OutputDevice device)
        {
            // Blank codes are never cached. This matters because an empty code selects a
            // country-dependent default device rather than a named one.
            if (string.IsNullOrWhiteSpace(code) || UseCacheForOutputDevcies == false)
                return;
          
            lock (outputDevicesLock)
            {
                // An existing entry for the code is overwritten, so the cache holds the most
                // recent resolution for each code.
                OutputDevicesDict.AddOrUpdate(code, device, (k, v) =>
                {
                    return device;
                });
            }           
        }

        public static List<OutputDevice> GetOutputDevicesUI()
        {
            // Returns the stored list as it is, without the lazy load done by OutputDevices. It
            // can therefore be null before the first load, and a UI can show the list without
            // creating devices.
            return OutputDevicesRaw;
        }

        public static List<OutputDevice> OutputDevices {
            get
            {
                // Double-checked loading. The first read happens without the lock. Only when it
                // finds null does the getter take outputDevicesLock, read again and build the
                // devices with ReloadOutputDevices(false). The second read stops a thread that
                // waited on the lock from rebuilding a list another thread has just built.
                List<OutputDevice> devices = OutputDevicesRaw;

                if (devices == null)
                {
                    lock (outputDevicesLock)
                    {
                        devices = OutputDevicesRaw;
                        if (devices == null)
                        {
                            ReloadOutputDevices(false);
                            devices = OutputDevicesRaw;
                        }
                    }
                }

                return devices;
            }
        }

        public static bool IsOutputDevicesLoaded {
            get
            {
                // Looks at the storage key first so the check never starts a load. Only a
                // non-empty list counts as loaded, so after DisposeOutputDevices this returns
                // false.
                var outputDevices = ClientStorage.IsSet(nameof(OutputDevicesRaw)) ? OutputDevicesRaw : null;
                return outputDevices != null && outputDevices.Count > 0;
            }
        }

        public static void DisposeOutputDevices()
        {
            lock (outputDevicesLock)
            {
                // The list is swapped for an empty one before any device is disposed. Code reading
                // OutputDevices during disposal then gets an empty list rather than disposed
                // devices, and does not trigger a reload. The setter also clears the code cache.
                if (IsOutputDevicesLoaded)
                {
                    var outputDevicesRaw = OutputDevicesRaw;
                    OutputDevicesRaw = new List<OutputDevice>();

                    foreach (var outputDevice in outputDevicesRaw)
                    {
                        outputDevice.Dispose();
                    }
                }
            }

            // Raised after the lock is released, and raised even when nothing was loaded.
            OutputDevicesClear?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Vykona danu akciu na externom zariadeni podla kodu - zobrazovac 
        /// </summary>
        public static void DoOnExternalDevice(Action<ICustomerDisplay> action, string externalCodes)
        {
            // A null or empty code string does nothing. Codes are split on commas and semicolons,
            // trimmed and lowercased, then compared with the lowercased codes in each device's
            // config.
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }

            // A device is used when its driver implements ICustomerDisplay and any requested code
            // is among its config codes. A string made only of separators and spaces, such as ";,
            // ", gives an empty code list, and then every customer display is used.
            var oddCodes = SplitToString(externalCodes, ",", ";").Select(x => ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (var od in GlobalGalviren.OutputDevices.Where(x => x.OutputDriver != null).Where(x => (oddCodes.Any(y => x.ConfigDevice.Codes.Select(c => ToLowerOrDefault(c)).Contains(y)) || oddCodes.Count == 0) && x.OutputDriver is ICustomerDisplay))
            {
                try
                {
                    // Locking on the OutputDevice serializes this action with other callers that
                    // lock the same device. A failure is recorded on that device without a message
                    // box, and the loop goes on to the next matching device.
                    lock (od)
                    {
                        action(od.OutputDriver as ICustomerDisplay);
                    }
                }
                catch (Exception ex)
                {
                    od.HandleException(ex, false);
                }
            }
        }

        /// <summary>
        /// Vykona danu akciu na externom zariadeni podla kodu - pokladnica
        /// </summary>
        public static void DoOnExternalDevice(Action<ICash> action, string externalCodes)
        {
            // Same code selection, per-device locking and error handling as the customer display
            // overload, applied to drivers implementing ICash.
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }

            var oddCodes = SplitToString(externalCodes, ",", ";").Select(x => ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (var od in GlobalGalviren.OutputDevices.Where(x => x.OutputDriver != null).Where(x => (oddCodes.Any(y => x.ConfigDevice.Codes.Select(c => ToLowerOrDefault(c)).Contains(y)) || oddCodes.Count == 0) && x.OutputDriver is ICash))
            {
                try
                {
                    lock (od)
                    {
                        action.Invoke(od.OutputDriver as ICash);
                    }
                }
                catch (Exception ex)
                {
                    od.HandleException(ex, false);
                }
            }
        }
        /// <summary>
        /// Same code selection, per-device locking and error handling as the customer display
        /// overload, applied to drivers implementing ICashDrawer.
        /// </summary>
        public static void DoOnExternalDevice(Action<ICashDrawer> action, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes))
            {
                return;
            }
            var codesList = SplitToString(externalCodes, ",", ";").Select(x => ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (var outputDevice in GlobalGalviren.OutputDevices.Where(x => x.OutputDriver != null).Where(x => (codesList.Any(y => x.ConfigDevice.Codes.Select(c => ToLowerOrDefault(c)).Contains(y)) || codesList.Count == 0) && x.OutputDriver is ICashDrawer))
            {
                try
                {
                    lock (outputDevice)
                    {
                        action(outputDevice.OutputDriver as ICashDrawer);
                    }
                }
                catch (Exception ex)
                {
                    outputDevice.HandleException(ex, false);
                }
            }
        }

        /// <summary>
        /// Null or empty input returns null at once. The function runs on matching
        /// IExtBarCodeScanner drivers in list order, and the first call that returns without
        /// throwing supplies the result, even if that result is null. A throwing device is recorded
        /// and the next one is tried, and null comes back when no device is left.
        /// </summary>
        public static byte[] DoOnExternalDevice(Func<IExtBarCodeScanner, byte[]> func, string externalCodes)
        {
            if (string.IsNullOrEmpty(externalCodes)) return null;

            List<string> oddCodes = SplitToString(externalCodes, ",", ";").Select(x => ToLowerOrDefault(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            foreach (var od in GlobalGalviren.OutputDevices.Where(x => x.OutputDriver != null).Where(x => (oddCodes.Any(y => x.ConfigDevice.Codes.Select(c => ToLowerOrDefault(c)).Contains(y)) || oddCodes.Count == 0) && x.OutputDriver is IExtBarCodeScanner))
            {
                try
                {
                    lock (od)
                    {
                        return func(od.OutputDriver as IExtBarCodeScanner);
                    }
                }
                catch (Exception ex)
                {
                    od.HandleException(ex, false);
                }
            }
            return null;
        }

        public static void ClearCurrentApplication()
        {
            ClientSessionManagement.ClearCurrentSession();
        }

        /// <summary>
        /// Adds a new output device to the 'OutputDevices' list in 'ClientStorage'
        /// </summary>
        /// <param name="configDevice"></param>
        /// <returns></returns>
        public static OutputDevice AddOutputDevices(Classes.Config.ConfigDevice configDevice, bool addToConfig = true)
        {
            try
            {
                string clientKey = null;
                OutputDevice outputDevice = null;

                // Tries to find an output device with the same ClientKey if the device type is POSServerClient
                if (configDevice.DeviceType == DeviceType.POSServerClient && configDevice.ConfigDeviceInternal != null && configDevice.ConfigDeviceInternal is POSClientConfig)
                {
                    clientKey = (configDevice.ConfigDeviceInternal as POSClientConfig).ClientKey;
                }
                else
                {
                    // Anything other than a POSServerClient with a POSClientConfig is rejected
                    // with null, so this method never creates other device types.
                    return null;
                }

                // Lock
                if (string.IsNullOrEmpty(clientKey) == false && OutputDevicesRaw != null)
                {
                    // This block runs only when the client key is non-empty and the device list is
                    // already loaded. Otherwise the method returns null, and the list is not
                    // loaded here.
                    lock (outputDevicesLock)
                    {
                        if (OutputDevicesRaw.Count() > 0)
                        {
                            // An existing device whose POSClientConfig has the same ClientKey,
                            // compared ignoring case, is returned instead of creating a second
                            // client for that key.
                            outputDevice = OutputDevicesRaw.Where(e => e.ConfigDevice.ConfigDeviceInternal is POSClientConfig && clientKey.Equals((e.ConfigDevice.ConfigDeviceInternal as POSClientConfig)?.ClientKey, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            if (outputDevice != null)
                                return outputDevice;
                        }

                        // The new device is subscribed to state changes, added to the live list,
                        // then created and announced through OnInitializeDevice. All of this
                        // happens under the lock, so a reload cannot replace the list midway.
                        outputDevice = new OutputDevice(configDevice);
                        outputDevice.DeviceState.ChangeState += DeviceState_ChangeState;
                        // When addToConfig is set, the config is appended to the in-memory Config.ConfigDevices list.
                        if (addToConfig)
                            Config.ConfigDevices.Add(configDevice);
                        OutputDevicesRaw.Add(outputDevice);
                        outputDevice.CreateDevice();
                        GalvirenEvents.OnInitializeDevice(null, new GalvirenGlobalEvents.InitializeDeviceArgs() { Config = outputDevice.ConfigDevice, Device = outputDevice });
                    }
                }

                return outputDevice;
            }
            catch (Exception ex)
            {
                // Exceptions are logged without a message box, and the caller gets null.
                HandleException(ex, false);
            }
            return null;
        }

        public static List<OutputDevice> ReloadOutputDevices(bool testDeviceImmediately)
        {
            try
            {
                lock (outputDevicesLock)
                {
                    // DisposeOutputDevices locks outputDevicesLock again on this thread. C# lock
                    // statements are re-entrant for the same object on the same thread, so this
                    // does not block.
                    DisposeOutputDevices();

                    List<OutputDevice> ret = new List<OutputDevice>();

                    if (Config.ConfigDevices != null)
                    {
                        foreach (var outputDeviceConfig in Config.ConfigDevices)
                        {
                            // Only active config entries become devices. Inactive ones are skipped
                            // entirely and cannot be found by code afterwards.
                            if (outputDeviceConfig.Active)
                            {
                                Classes.ProcessingData.OutputDevice outputDevice = new Classes.ProcessingData.OutputDevice(outputDeviceConfig);
                                ret.Add(outputDevice);
                                outputDevice.DeviceState.ChangeState += DeviceState_ChangeState;
                            }
                        }
                    }

                    // The new list is stored before any device is created. Event handlers or
                    // device code that read OutputDevices during creation therefore see this list,
                    // not a null that would start another reload.
                    OutputDevicesRaw = ret;

                    foreach (var outputDevice in ret)
                    {
                        outputDevice.CreateDevice();
                        GalvirenEvents.OnInitializeDevice(null, new GalvirenGlobalEvents.InitializeDeviceArgs() { Config = outputDevice.ConfigDevice, Device = outputDevice });
                    }

                    // The readiness test is queued on a pool thread after a 1500 ms delay instead
                    // of blocking the reload.
                    if (testDeviceImmediately)
                    {
                        TestDevicesReadyDelay(1500);
                    }
                    return ret;
                }
            }
            finally
            {
                // Raised in finally, so listeners hear about a reload even when building the list
                // threw.
                OutputDevicesReloaded?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Vykona TestReady na vsetkych zariadeniach
        /// </summary>
        public static ServerState TestDevicesReady()
        {
            // Each device with a driver is tested in turn under the device-list lock. A device
            // whose test throws is logged and left out of the returned states.
            lock (outputDevicesLock)
            {
                List<DeviceState4> states = new List<DeviceState4>();

                foreach (var outputDevice in GlobalGalviren.OutputDevices.Where(x => x.OutputDriver != null))
                {
                    try
                    {
                        outputDevice.TestDeviceReady(false);
                        states.Add(outputDevice.DeviceState);
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false);
                    }
                }

                ServerState serverState = new ServerState();
                serverState.SetDevicesStates4Xml(states);

                return serverState;
            }
        }

        /// <summary>
        /// Vykona TestReady na vsetkych zariadeniach oneskorene asynchorne
        /// </summary>
        public static void TestDevicesReadyDelay(int delayMiliseconds = 1500)
        {
            // The test runs through RunTaskWithDelay. It sleeps on a pool thread and then runs
            // with the caller's cultures and session id, and any exception is handled there rather
            // than returned to the caller.
            Galviren.Classes.GlobalGalviren.RunTaskWithDelay(
                  () =>
                  {
                      Galviren.Classes.GlobalGalviren.TestDevicesReady();
                  }, delayMiliseconds);
        }

        public static OutputDevice AddPOSServerClientDevice(string clientKey)
        {
            // addToConfig is false, so the device joins the live list but not
            // Config.ConfigDevices. ReloadOutputDevices builds only from the config and will not
            // recreate it.
            return AddOutputDevices(new Classes.Config.ConfigDevice()
            {
                Active = true,
                ConfigDeviceInternal = new POSClientConfig()
                {
                    ClientType = POSClientType.PomServer,
                    TryTSClientIP = false,
                    DnsBackup = false,
                    ClientKey = clientKey
                },
                DeviceType = DeviceType.POSServerClient
            }, false);
        }

        /// <summary>
        /// ServerStateChanged is raised only through ServerStateChange. OutputDeviceChangeState
        /// relays the DeviceState changes of every device created here. The other two events report
        /// disposal and reload of the device list.
        /// </summary>
        public static event DeviceState4.ChangeStateHandler ServerStateChanged;
        public static event DeviceState4.ChangeStateHandler OutputDeviceChangeState;
        public static event EventHandler OutputDevicesClear;
        public static event EventHandler OutputDevicesReloaded;

        public static bool AnyServerIsRunning {
            get
            {
                // Reading ServerManager here creates one if none is stored.
                return ServerManager.AllActiveServers.Any(x => x.IsLisening);
            }
        }

        public static bool AllServersAreRunning {
            get
            {
                // True when no active server is in a non-listening state, which includes the case
                // of no active servers at all.
                return !ServerManager.AllActiveServers.Any(x => x.IsLisening == false);
            }
        }

        public static string AnyErrorServerMessage {
            get
            {
                // TraceEventType values below Information are Critical, Error and Warning. This
                // returns the text of the first non-listening server whose state has one of those
                // severities, or null.
                return ServerManager.AllActiveServers.Where(x => x.IsLisening == false && x.ServerState.EventType < TraceEventType.Information).Select(x => x.ServerState.EventText).FirstOrDefault();
            }
        }

        public static void ServerStateChange(OutputDevice sender, DeviceState4 state)
        {
            ServerStateChanged?.Invoke(sender, state);
        }
        private static void DeviceState_ChangeState(Classes.ProcessingData.OutputDevice sender, DeviceState4 state)
        {
            // Subscribed to each device's DeviceState.ChangeState when the device is created, so
            // listeners need only this one event instead of tracking individual devices.
            OutputDeviceChangeState?.Invoke(sender, state);
        }

        public static void RefreshFunction(bool? deviceIsReady)
        {
        }

        public static bool Embedded {
            get
            {
                // Defaults to false. Embedded mode blocks the KelpDBGuid config lookups, selects
                // the embedded product name and the embedded data folder setting, and suppresses
                // the sv statistics entry.
                return ClientStorage.GetItem("GlobalGalviren.Embedded", () => false);
            }
            set
            {
                ClientStorage.SetItem("GlobalGalviren.Embedded", value);
                // Each assignment also nulls ServerManager.LogFileFullName, as the AppDataPath
                // setter does.
                ServerManager.LogFileFullName = null;
            }
        }

        public static bool AspNetBackgroundApp {
            get
            {
                // When true, device lookup by code uses the cached, connection-aware server path.
                // IsDebugMode then reads its flag from DebugModeParams instead of the debug file.
                return ClientStorage.GetItem(nameof(AspNetBackgroundApp), () => false);
            }
            set
            {
                ClientStorage.SetItem(nameof(AspNetBackgroundApp), value);
            }
        }

        public static bool Android {
            get
            {
                // When true, AppDataPath uses the Personal folder whatever the config says, and
                // IsDebugMode behaves as it does for AspNetBackgroundApp.
                return ClientStorage.GetItem(nameof(Android), () => false);
            }
            set
            {
                ClientStorage.SetItem(nameof(Android), value);
            }
        }

        public static string ForceKelpDBGuidInConfig {
            get
            {
                // Written by the KelpDBGuid setter whenever it pushes a new value into Config;
                // nothing in this class reads it back.
                return ClientStorage.GetItem<string>(nameof(ForceKelpDBGuidInConfig), () => null);
            }
            set
            {
                ClientStorage.SetItem(nameof(ForceKelpDBGuidInConfig), value);
            }
        }

        private static string kelpDBGuid {
            get
            {
                return ClientStorage.GetItem<string>(nameof(kelpDBGuid), () => null);
            }
            set
            {
                ClientStorage.SetItem(nameof(kelpDBGuid), value);
            }
        }

        public static bool UseCacheForOutputDevcies {
            get
            {
                // Off by default. While off, GetCacheOutputDevice always misses and
                // AddOutputDeviceToCahce stores nothing.
                return ClientStorage.GetItem(nameof(UseCacheForOutputDevcies), () => false);
            }
            set
            {
                ClientStorage.SetItem(nameof(UseCacheForOutputDevcies), value);
            }
        }

        public static string KelpDBGuid {
            get
            {
                // Outside embedded mode, an empty cached value is filled from Config first and
                // then from ConfigStyle. A value found only in ConfigStyle goes through the
                // setter, so Config and ForceKelpDBGuidInConfig receive it too; ConfigStyle
                // already holds it, so nothing is saved. In embedded mode only an assigned value
                // is returned.
                if (!Embedded && string.IsNullOrEmpty(kelpDBGuid))
                {
                    kelpDBGuid = Config.KelpDBGuid;
                    if (string.IsNullOrEmpty(kelpDBGuid))
                    {
                        kelpDBGuid = ConfigStyle.KelpDBGuid;
                        if (!string.IsNullOrEmpty(kelpDBGuid))
                        {
                            KelpDBGuid = kelpDBGuid;
                        }
                    }
                }
                return kelpDBGuid;
            }
            set
            {
                // Values are trimmed, and null stays null. Outside embedded mode a changed value
                // is copied into Config and ForceKelpDBGuidInConfig and into ConfigStyle, which is
                // saved only when its value differs. A save failure is logged without undoing the
                // assignment.
                kelpDBGuid = TrimOrDefault(value);
                if (!Embedded && Config.KelpDBGuid != kelpDBGuid)
                {
                    Config.KelpDBGuid = kelpDBGuid;
                    ForceKelpDBGuidInConfig = kelpDBGuid;
                    try
                    {
                        if (ConfigStyle.KelpDBGuid != kelpDBGuid)
                        {
                            ConfigStyle.KelpDBGuid = kelpDBGuid;
                            ConfigStyle.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false);
                    }
                }
            }
        }

        public static void ShowProgress(int progress)
        {
            try
            {
                if (AspNetBackgroundApp || Embedded)
                    return;
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
            }
        }

        public static void EndFormProgress()
        {
            try
            {
                if (Embedded)
                    return;
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
            }
        }

        public static odpoved AppExit()
        {
            // Window commands are answered with a not-supported response built from the command
            // and a resource text; AppMax and AppMin do the same.
            return new odpoved(Command.AppExit, Galviren.Properties.Resources.NotSupportedCommand);
        }

        public static odpoved AppMax()
        {
            return new odpoved(Command.AppMax, Galviren.Properties.Resources.NotSupportedCommand);
        }

        public static odpoved AppMin()
        {
            return new odpoved(Command.AppMin, Galviren.Properties.Resources.NotSupportedCommand);
        }

        public static event EventHandler ParentFormFocus;

        public static void OnParentFormFocus()
        {
            // Fires only in embedded mode and only when a handler is attached. Handler exceptions
            // are logged without a message box.
            if (ParentFormFocus != null && Embedded)
            {
                try
                {
                    ParentFormFocus(null, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    HandleException(ex, false);
                }
            }
        }

        public static GalvirenGlobalEvents GalvirenEvents {
            get
            {
                // Created on demand. HandleException and device creation raise their log and
                // initialization events through it.
                return ClientStorage.GetItem(nameof(GalvirenEvents), () => new GalvirenGlobalEvents());
            }
            private set
            {
                ClientStorage.SetItem(nameof(GalvirenEvents), value);
            }
        }

        public static event SetCurrentSessionIdEventHandler SetCurrentSessionId;

        internal static void OnSetCurrentSessionId(object sender, SetCurrentSessionIdArgs e)
        {
            try
            {
                // Handler exceptions are swallowed so the finally block still runs. If no handler
                // set IsSet, the id from the arguments is applied directly to
                // ClientSessionManagement.ClientIdentThread; a handler that sets IsSet takes over
                // that job.
                SetCurrentSessionId?.Invoke(sender, e);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (e != null && !e.IsSet)
                {
                    ClientSessionManagement.ClientIdentThread = e.SessionId;
                }
            }
        }

        public static object ConvertType(object obj, Type type)
        {
            return ConvertType(obj, type, null);
        }

        public static object ConvertType(object obj, Type type, object defaultValue)
        {
            // Null input gives the default. Decimals are parsed by hand: commas become dots and
            // the text is read with a dot separator. So "1,5" and "1.5" both give 1.5, while
            // "1.234,5" becomes "1.234.5" and falls back to the default.
            if (obj == null)
                return defaultValue;

            if (type == typeof(decimal))
            {
                try
                {
                    string text = obj.ToString();
                    if (string.IsNullOrEmpty(text))
                        return defaultValue;

                    if (decimal.TryParse(text.Replace(',', '.'), NumberStyles.Any, new NumberFormatInfo() { NumberDecimalSeparator = "." }, out decimal result))
                        return result;

                    return defaultValue;
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }

            try
            {
                // Other types go through Convert.ChangeType using the current culture. For bool, a
                // failure is retried as int: "1" or "5" give true, "0" or "-3" give false, and
                // "yes" falls to the default.
                object converted = Convert.ChangeType(obj, type);
                return converted ?? defaultValue;
            }
            catch (Exception)
            {
                if (type == typeof(bool))
                {
                    try
                    {
                        return (int)Convert.ChangeType(obj, typeof(int)) > 0;
                    }
                    catch (Exception)
                    {
                        return defaultValue;
                    }
                }
                return defaultValue;
            }
        }

        public static DateTime? ConvertToDateTime(object obj, string format, DateTime? defaultValue)
        {
            if (obj == null)
                return defaultValue;

            DateTime dateTime;
            string text = null;
            try
            {
                // A DateTime is returned unchanged; any other value is parsed from its trimmed
                // ToString text.
                text = obj.ToString().Trim();
                if (obj is DateTime dateTimeValue)
                    return dateTimeValue;
            }
            catch (Exception)
            {
            }

            if (string.IsNullOrEmpty(text))
                return defaultValue;

            // Exact patterns are matched with the sk-SK culture, while the plain TryParse
            // fallbacks use the thread's current culture.
            IFormatProvider formatProvider = new CultureInfo("sk-SK");

            if (string.IsNullOrEmpty(format))
            {
                // With no format, the text length chooses the attempt. Text longer than the 23
                // characters of DateTimeFormatMiliseconds goes straight to DateTime.TryParse. Text
                // of 11 to 23 characters tries the date-time patterns, with and without
                // milliseconds, first. Text of 10 characters or fewer tries the date-only
                // patterns, including single-digit days and months and two-digit years.
                if (text.Length > DateTimeFormatMiliseconds.Length)
                {
                    if (DateTime.TryParse(text, out dateTime))
                        return dateTime;
                }
                else if (text.Length > 10)
                {
                    if (DateTime.TryParseExact(text, new string[] { DateTimeFormatMiliseconds, DateTimeFormat, ShowDateTimeFormatMiliseconds, ShowDateTimeFormat }, formatProvider, DateTimeStyles.None, out dateTime))
                        return dateTime;
                    if (DateTime.TryParse(text, out dateTime))
                        return dateTime;
                }
                else
                {
                    if (DateTime.TryParseExact(text, new string[] { ShowDateFormat, DateFormat, DateShortXmlFormat, DateShortXmlFormat, "yyyy-M-dd", "yyyy-MM-d", "yyyy-M-d", "yy-MM-dd", "yy-M-dd", "yy-MM-d", "yy-M-d", ShowDateFormat, "d.MM.yyyy", "dd.M.yyyy", "d.M.yyyy", "dd.MM.yy", "d.MM.yy", "dd.M.yy", "d.M.yy" }, formatProvider, DateTimeStyles.None, out dateTime))
                        return dateTime;
                    if (DateTime.TryParse(text, out dateTime))
                        return dateTime;
                }
            }
            else if (DateTime.TryParseExact(text, format, formatProvider, DateTimeStyles.None, out dateTime))
            {
                // With an explicit format, only that exact pattern is tried, with no general parse
                // fallback; a mismatch gives the default.
                return dateTime;
            }

            return defaultValue;
        }

        public static int? ToInt(string val)
        {
            // The int and bool helpers all route through ConvertType, so unparsable text gives the
            // default instead of throwing. The non-nullable bool overloads rely on the default
            // being a bool.
            return (int?)ConvertType(val, typeof(int), null);
        }

        public static int? ToInt(string val, int? defaultValue)
        {
            return (int?)ConvertType(val, typeof(int), defaultValue);
        }

        public static int? ToInt(object val)
        {
            return (int?)ConvertType(val, typeof(int), null);
        }

        public static int? ToInt(object val, int? defaultValue)
        {
            return (int?)ConvertType(val, typeof(int), defaultValue);
        }

        public static bool? ToBool(string val)
        {
            return (bool?)ConvertType(val, typeof(bool), null);
        }

        public static bool ToBool(string val, bool defaultValue)
        {
            return (bool)ConvertType(val, typeof(bool), defaultValue);
        }

        public static bool? ToBool(object val)
        {
            return (bool?)ConvertType(val, typeof(bool), null);
        }

        public static bool ToBool(object val, bool defaultValue)
        {
            return (bool)ConvertType(val, typeof(bool), defaultValue);
        }

        public static decimal? ToDecimal(string val)
        {
            // Uses the comma-or-dot decimal parsing in ConvertType, so both separators are
            // accepted.
            return (decimal?)ConvertType(val, typeof(decimal), null);
        }

        public static decimal? ToDecimal(string val, decimal? defaultValue)
        {
            return (decimal?)ConvertType(val, typeof(decimal), defaultValue);
        }

        public static string TrimOrEmpty(string val)
        {
            return Trim(val, false);
        }

        public static string TrimOrDefault(string val)
        {
            return Trim(val, true);
        }

        public static string Trim(string val)
        {
            return Trim(val, true);
        }

        public static string Trim(string val, bool retNullIfNull)
        {
            // retNullIfNull decides what null becomes: TrimOrDefault and Trim keep null, and
            // TrimOrEmpty turns it into an empty string.
            if (val == null)
                return retNullIfNull ? null : "";

            return val.Trim();
        }

        public static string ToLowerOrDefault(string val)
        {
            // Null and empty strings pass through unchanged; otherwise lowercasing uses the
            // current culture.
            if (string.IsNullOrEmpty(val))
                return val;
            return val.ToLower();
        }

        public static string ToLowerOrEmpty(string val)
        {
            if (string.IsNullOrEmpty(val))
                return "";
            return val.ToLower();
        }

        public static string ToUpperOrDefault(string val)
        {
            if (string.IsNullOrEmpty(val))
                return val;
            return val.ToUpper();
        }

        public static string ToStringOrEmpty(object obj)
        {
            return ToStringOrDefault(obj, "", false);
        }

        public static string ToStringOrDefault(object obj)
        {
            return ToStringOrDefault(obj, null, false);
        }

        public static string ToStringOrDefault(object obj, string defaultValue)
        {
            return ToStringOrDefault(obj, defaultValue, false);
        }

        /// <summary>
        /// A ToString that throws yields the default, unless throwExIfToStringFailed is set, in
        /// which case the exception is thrown again from here.
        /// </summary>
        public static string ToStringOrDefault(object obj, string defaultValue, bool throwExIfToStringFailed)
        {
            if (obj == null)
                return defaultValue;

            try
            {
                return obj.ToString();
            }
            catch (Exception ex)
            {
                if (throwExIfToStringFailed)
                    throw ex;
                return defaultValue;
            }
        }

        public static string SubString(string source, int length)
        {
            // Truncates to at most length characters, so ("abcdef", 3) gives "abc". Shorter
            // strings and null come back as they are.
            if (source != null && source.Length > length)
                return source.Substring(0, length);
            return source;
        }

        public static string SubString(string source, int begin, int length)
        {
            // Clamps the length to what remains after begin, so ("abcdef", 4, 5) gives "ef". A
            // begin at or past the end, or a null source, gives an empty string.
            if (source != null && source.Length > begin)
            {
                int remaining = source.Length - begin;
                return source.Substring(begin, Math.Min(length, remaining));
            }
            return "";
        }

        public static string ReplaceOrDefault(string val, string oldValue, string newValue)
        {
            // Null and empty strings pass through, so callers need not check before replacing.
            if (string.IsNullOrEmpty(val))
                return val;
            return val.Replace(oldValue, newValue);
        }

        public static string PadLeft(string val, int totalLength, string paddingString)
        {
            if (string.IsNullOrEmpty(val))
                val = "";

            if (string.IsNullOrEmpty(paddingString))
                return val;

            // The padding string is prepended whole until the target is reached, then the surplus
            // is cut from the left. ("7", 4, "ab") goes "ab7", then "abab7", then "bab7". Values
            // already at or over totalLength are returned unchanged, never shortened.
            if (val.Length < totalLength)
            {
                while (val.Length < totalLength)
                    val = paddingString + val;

                if (val.Length > totalLength)
                    val = val.Substring(val.Length - totalLength, totalLength);
            }
            return val;
        }

        public static string PadRight(string val, int totalLength, string paddingString)
        {
            if (string.IsNullOrEmpty(val))
                val = "";

            if (string.IsNullOrEmpty(paddingString))
                return val;

            // Mirror of PadLeft with the surplus cut from the right: ("7", 4, "ab") goes "7ab",
            // then "7abab", then "7aba".
            if (val.Length < totalLength)
            {
                while (val.Length < totalLength)
                    val += paddingString;

                if (val.Length > totalLength)
                    val = val.Substring(0, totalLength);
            }
            return val;
        }

        public static string Substring(string text, string from, string to)
        {
            return Substring(text, from, to, 1);
        }

        public static string Substring(string text, string from, string to, int orderNo)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
                return null;

            int position = 0;
            // Returns the text between the orderNo-th occurrence of from and the next to after it,
            // and each loop pass skips one complete from...to pair. For "[a][b][c]" with from "[",
            // to "]" and orderNo 2, one pass moves position to 3. The search then finds "[" at 3
            // and "]" at 5 and returns "b". An orderNo of 1 or less takes the first pair, and any
            // missing delimiter gives null.
            while (orderNo > 1)
            {
                if (position >= text.Length)
                    return null;

                orderNo--;

                int fromIndex = text.IndexOf(from, position);
                if (fromIndex < 0)
                    return null;

                int toIndex = text.IndexOf(to, fromIndex + from.Length);
                if (toIndex < 0)
                    return null;

                position = toIndex + to.Length;
            }

            if (position >= text.Length)
                return null;

            int startIndex = text.IndexOf(from, position);
            if (startIndex < 0)
                return null;

            int endIndex = text.IndexOf(to, startIndex + from.Length);
            if (endIndex < 0)
                return null;

            return text.Substring(startIndex + from.Length, endIndex - startIndex - from.Length);
        }

        public static int DecimalsCount(decimal? number, int defaultDecimalsCount)
        {
            if (!number.HasValue)
                return defaultDecimalsCount;
            return DecimalsCount(number.Value);
        }

        public static int DecimalsCount(decimal number)
        {
            // Counts digits after the decimal point from the text of the fractional part. For
            // 12.345, the fraction is 0.345, whose text "0.345" has five characters; subtracting
            // two for "0." gives 3. The sign is removed first, so negative numbers count the same.
            decimal fraction = Math.Abs(number % 1);
            if (fraction == 0)
                return 0;
            return fraction.ToString().Length - 2;
        }

        public static List<T> CloneList<T>(List<T> list)
        {
            if (list == null)
                return null;

            List<T> result = new List<T>();
            // Whether to clone is decided from the first non-null item, and that answer is used
            // for the rest; nulls are copied as nulls. Non-cloneable items are shared with the
            // source, so only the list itself is new.
            bool? isCloneable = null;
            foreach (T item in list)
            {
                if (item == null)
                {
                    result.Add(item);
                    continue;
                }

                if (!isCloneable.HasValue)
                    isCloneable = item is ICloneable;

                if (isCloneable.Value)
                    result.Add((T)(item as ICloneable).Clone());
                else
                    result.Add(item);
            }
            return result;
        }

        public static string Join(int[] list, string separator)
        {
            if (list == null)
                return "";
            return Join(list.ToList(), separator);
        }

        public static string Join(List<int?> list, string separator)
        {
            if (list == null)
                return "";
            // Null entries are dropped before joining.
            return Join(list.Where(x => x.HasValue).Select(x => x.Value).ToList(), separator);
        }

        public static string Join(List<int> list, string separator)
        {
            if (list == null)
                return "";
            return Join(list.Select(x => x.ToString()).ToList(), separator);
        }

        public static string Join(string[] list, string separator)
        {
            if (list == null)
                return "";
            return Join(list.ToList(), separator);
        }

        public static string Join(List<string> list, string separator)
        {
            return Join(list, true, separator);
        }

        public static string Join(List<string> list, bool trim, string separator)
        {
            if (list == null)
                return "";

            // With trim on, each item is trimmed and null or empty items are dropped, so [" a",
            // null, "b "] joined with ", " gives "a, b". With trim off, items are kept as they
            // are. A null list, or one that is empty after filtering, gives an empty string.
            list = list.Select(x => trim ? TrimOrDefault(x) : x).Where(x => !trim || !string.IsNullOrEmpty(x)).ToList();
            if (list.Count == 0)
                return "";

            return string.Join(separator, list.ToArray());
        }

        public static List<int> SplitToInt(string val)
        {
            return SplitToInt(val, ";");
        }

        public static List<int> SplitToInt(string val, params string[] separators)
        {
            // Items that do not convert to int are dropped silently, so "1; 2;x" gives [1, 2]. The
            // one-argument overload splits on semicolons only.
            return SplitToString(val, separators).Select(x => ToInt(x)).Where(x => x.HasValue).Select(x => x.Value).ToList();
        }

        public static List<string> SplitToString(string val)
        {
            return SplitToString(val, ",", ";");
        }

        public static List<string> SplitToString(string val, params string[] separators)
        {
            // With no separators given, commas and semicolons are used. Items are trimmed and
            // empty ones dropped, so "a, ,b;" gives ["a", "b"]. Null or empty input gives an empty
            // list.
            if (separators == null || separators.Length == 0)
                separators = new string[] { ",", ";" };

            if (string.IsNullOrEmpty(val))
                return new List<string>();

            return val.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(x => TrimOrDefault(x)).Where(x => !string.IsNullOrEmpty(x)).ToList();
        }

        public static T GetAtt<T>(Enum value, T defaultIfNull)
        {
            // Looks up the enum member's field by name and returns its first attribute of type T.
            // A value that is not a single named member, such as a combination of flags whose
            // ToString lists several names, finds no field and gets defaultIfNull.
            var field = value.GetType().GetField(value.ToString());
            object[] attributes = field?.GetCustomAttributes(typeof(T), false);
            if (attributes != null && attributes.Length != 0)
                return (T)attributes[0];
            return defaultIfNull;
        }

        public static void HandleException(DeviceState4 deviceState, Exception ex, bool showMsg)
        {
            HandleException(ex, showMsg, userMessage: null, logEventType: null, sourceOutputDevice: null, deviceStateToChange: deviceState);
        }

        public static void HandleException(DeviceState4 deviceState, Exception ex, bool showMsg, string userMessage)
        {
            HandleException(ex, showMsg, userMessage: userMessage, logEventType: null, sourceOutputDevice: null, deviceStateToChange: deviceState);
        }

        public static void HandleException(OutputDevice outputDevice, Exception ex, bool showMsg)
        {
            HandleException(ex, showMsg, userMessage: null, logEventType: null, sourceOutputDevice: outputDevice, deviceStateToChange: outputDevice.DeviceState);
        }

        public static void HandleException(OutputDevice outputDevice, Exception ex, bool showMsg, string userMessage)
        {
            HandleException(ex, showMsg, userMessage: userMessage, logEventType: null, sourceOutputDevice: outputDevice, deviceStateToChange: outputDevice.DeviceState);
        }

        public static void HandleException(Exception ex, bool showMsg, params object[] customData)
        {
            HandleException(ex, showMsg, userMessage: null, customData: customData);
        }

        public static void HandleException(Exception ex, bool showMsg, string userMessage, params object[] customData)
        {
            HandleException(ex, showMsg, userMessage: userMessage, logEventType: null, sourceOutputDevice: null, deviceStateToChange: null, customData: customData);
        }

        public static void HandleException(Exception ex, bool showMsg, string userMessage, TraceEventType? logEventType, OutputDevice sourceOutputDevice, DeviceState4 deviceStateToChange, params object[] customData)
        {
            if (ex == null)
                return;

            // The version is added only once, so an exception handled more than once keeps its
            // first entry.
            if (!ex.Data.Contains("DllVersion"))
                ex.Data.Add("DllVersion", GalvirenVersion);

            string logMessage = userMessage;
            string displayMessage = userMessage;

            // Without a userMessage, the exception's own message is used; for an
            // AggregateException with an inner exception, the inner exception's message is used
            // instead.
            if (string.IsNullOrEmpty(userMessage))
            {
                displayMessage = ex.Message;
                logMessage = ex.Message;
                if (ex is AggregateException && ex.InnerException != null)
                {
                    displayMessage = ex.InnerException.Message;
                    logMessage = ex.InnerException.Message;
                }
            }

            // A device with codes prefixes both messages with its codes, for example "CODE1,
            // CODE2: " followed by the text.
            if (sourceOutputDevice != null && sourceOutputDevice.ConfigDevice.Codes.Count > 0)
            {
                string devicePrefix = string.Format("{0}: ", Join(sourceOutputDevice.ConfigDevice.Codes, ", "));
                displayMessage = devicePrefix + displayMessage;
                logMessage = devicePrefix + logMessage;
            }

            string userName = null;
            // The server log lines are fetched up front, and at most the first 100 are attached to
            // a log event.
            List<string> logData = ServerManager.GetLogData();
            string deviceInfo = "\r\n\r\nDevice: " + (sourceOutputDevice != null && sourceOutputDevice.ConfigDevice != null ? string.Format("{0}", Join(sourceOutputDevice.ConfigDevice.Codes, ", ")) : "unknown");

            // A MessageException carries its own severity and flags. Its EventType is used when
            // the caller passed none, it is logged only when LogEvent is set, and server log lines
            // are attached only at Error or Critical severity.
            if (ex is MessageException messageException)
            {
                if (!logEventType.HasValue)
                    logEventType = messageException.EventType;

                if (messageException.LogEvent)
                {
                    var logEventArgs = new GalvirenGlobalEvents.LogEventArgs(logEventType.Value, logMessage, new object[]
                    {
                        ex,
                        Join(SarException.LogDataToString(new object[] { ex }), "\r\n"),
                        new StackTrace().ToString(),
                        logEventType.Value <= TraceEventType.Error ? Join(logData.GetRange(0, logData.Count > 100 ? 100 : logData.Count), "\r\n") : "",
                        deviceInfo,
                        "\r\nVersion: " + GalvirenVersion,
                        "\r\nPID: " + Process.GetCurrentProcess().Id.ToString(),
                        "\r\nUser: " + (userName ?? "none"),
                        Join(SarException.LogDataToString((List<object>)messageException.CustomData), "\r\n"),
                        Join(SarException.LogDataToString(customData), "\r\n")
                    });
                    GalvirenEvents.OnLogEventHandle(null, logEventArgs);
                }

                // When the caller gave a userMessage, the exception's message is appended after it
                // for display, so both appear.
                if (!string.IsNullOrEmpty(userMessage))
                {
                    if (!string.IsNullOrEmpty(displayMessage))
                        displayMessage += " ";
                    displayMessage += ex.Message;
                }

                // The device state changes only for non-Information messages not marked
                // ShowBallon; the log message, including any device prefix, becomes the state
                // text.
                if (messageException.EventType != TraceEventType.Information && !messageException.ShowBallon && deviceStateToChange != null)
                    deviceStateToChange.SetState(logMessage, messageException.EventType);
            }
            else
            {
                // Any other exception is always logged, at Error unless the caller chose a level,
                // and always puts the given device state into Error.
                if (!logEventType.HasValue)
                    logEventType = TraceEventType.Error;

                var logEventArgs = new GalvirenGlobalEvents.LogEventArgs(logEventType.Value, logMessage, new object[]
                {
                    ex,
                    Join(SarException.LogDataToString(new object[] { ex }), "\r\n"),
                    new StackTrace().ToString(),
                    Join(logData.GetRange(0, logData.Count > 100 ? 100 : logData.Count), "\r\n"),
                    deviceInfo,
                    "\r\nVersion: " + GalvirenVersion,
                    "\r\nPID: " + Process.GetCurrentProcess().Id.ToString(),
                    "\r\nUser: " + (userName ?? "none"),
                    Join(SarException.LogDataToString(customData), "\r\n")
                });
                GalvirenEvents.OnLogEventHandle(null, logEventArgs);

                if (deviceStateToChange != null)
                    deviceStateToChange.SetState(logMessage, TraceEventType.Error);
            }

            // The message goes to the server log only when a ServerManager already exists. In
            // debug mode, the full exception text with its stack trace follows it.
            if (ServerManagerLoaded)
            {
                ServerManager.LogAction(displayMessage);
                if (IsDebugMode)
                    ServerManager.LogAction(ex.ToString());
            }

            // The box shows the display text. For a MessageException with a userMessage, this text
            // differs from the logged text.
            if (showMsg)
                GalvirenMsg.ShowErrorBox(displayMessage);
        }

        public static void HandleMessage(TraceEventType traceEventType, string message, bool showMsg)
        {
            // This overload passes showBalon false, so it never shows a message box, even when
            // showMsg is true.
            HandleMessage(traceEventType, message, showMsg, false);
        }

        public static void HandleMessage(TraceEventType traceEventType, string message, bool showMsg, bool showBalon, params object[] errorCustomData)
        {
            // Every message is written to the server log, and reading ServerManager here creates
            // one if needed. Error messages are also routed through HandleException as a
            // MessageException, with no box.
            ServerManager.LogAction(message);

            if (traceEventType == TraceEventType.Error)
                HandleException(new MessageException(message), false, errorCustomData);

            // A box appears only when both showBalon and showMsg are set. Critical and Error use
            // the error box, Warning the warning box, and anything else the info box.
            if (showBalon && showMsg)
            {
                switch (traceEventType)
                {
                    case TraceEventType.Critical:
                    case TraceEventType.Error:
                        GalvirenMsg.ShowErrorBox(message);
                        break;
                    case TraceEventType.Warning:
                        GalvirenMsg.ShowWarningBox(message);
                        break;
                    default:
                        GalvirenMsg.ShowInfoBox(message);
                        break;
                }
            }
        }

        public static string GetFilePath(string filePath)
        {
            if (filePath != null)
                filePath = filePath.Trim();

            if (string.IsNullOrEmpty(filePath))
                return filePath;

            // A single leading backslash is stripped so the rest is combined under AppDataPath
            // instead of being taken as rooted; a lone backslash gives null. Path.Combine returns
            // a fully rooted second argument unchanged, so absolute paths stay as given.
            if (filePath[0] == '\\')
            {
                if (filePath.Length > 1)
                    filePath = filePath.Substring(1);
                else
                    return null;
            }

            return Path.Combine(AppDataPath.FullName, filePath);
        }

        private static DirectoryInfo appDataPath {
            get
            {
                return ClientStorage.GetItem<DirectoryInfo>(nameof(appDataPath), () => null);
            }
            set
            {
                ClientStorage.SetItem(nameof(appDataPath), value);
            }
        }

        public static DirectoryInfo AppDataPath {
            get
            {
                // The resolved folder is cached in storage; the first read works it out and
                // creates it.
                if (appDataPath != null)
                    return appDataPath;

                string configuredPath = null;
                // A configured folder is used only when the config allows changing it, and in
                // embedded mode it is taken from the embedded section. On Android, the Personal
                // folder overrides any configured choice.
                if (!ConfigIsNull)
                {
                    if (!Embedded && Config.AllowChangeAppDataFolder)
                        configuredPath = Config.AppDataFolderPath;
                    else if (Embedded && Config.AllowChangeAppDataFolder)
                        configuredPath = Config.Embedded.AppDataFolderPath;
                }

                if (Android)
                    configuredPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                string path = "";
                if (string.IsNullOrEmpty(configuredPath))
                {
                    // Without a configured folder, the candidate locations are probed in a fixed
                    // order for an existing config file, and the first one that holds it wins. The
                    // candidate's index also records, in appDataPathType, which kind of location
                    // was chosen.
                    string subPath = Path.Combine("lorviTo", ProjectOficialAjName + Country.CodeForPaths);
                    List<string> candidates = new List<string>();
                    candidates.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), subPath));
                    candidates.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), subPath));
                    candidates.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subPath));
                    candidates.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), subPath));
                    candidates.Add(StartupPath);

                    for (int i = 0; i < candidates.Count; i++)
                    {
                        if (new FileInfo(Path.Combine(candidates[i], Galviren.Classes.Config.ConfigDriver.ConfigFileRawName)).Exists)
                        {
                            path = candidates[i];
                            switch (i)
                            {
                                case 0:
                                    appDataPathType = Environment.SpecialFolder.LocalApplicationData;
                                    break;
                                case 1:
                                    appDataPathType = Environment.SpecialFolder.ApplicationData;
                                    break;
                                case 2:
                                    appDataPathType = Environment.SpecialFolder.CommonApplicationData;
                                    break;
                                case 3:
                                    appDataPathType = Environment.SpecialFolder.Startup;
                                    break;
                                default:
                                    appDataPathType = Environment.SpecialFolder.Personal;
                                    break;
                            }
                            break;
                        }
                    }

                    // When no candidate has a config file, the common application data location is
                    // used; it is created below.
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subPath);
                        appDataPathType = Environment.SpecialFolder.CommonApplicationData;
                    }
                }
                else
                {
                    path = configuredPath;
                    // A configured or Android path is recorded as Personal.
                    appDataPathType = Environment.SpecialFolder.Personal;
                }

                try
                {
                    // A missing folder is created. If that fails, the error is logged and
                    // StartupPath is used instead, recorded as Startup, so this getter still
                    // returns a folder.
                    DirectoryInfo directory = new DirectoryInfo(path);
                    if (!directory.Exists)
                        directory = Directory.CreateDirectory(directory.FullName);
                    appDataPath = directory;
                }
                catch (Exception ex)
                {
                    HandleException(ex, false, string.Format(Galviren.Properties.Resources.UserDataPathNotSet, path, StartupPath, ex.Message));
                    appDataPath = new DirectoryInfo(StartupPath);
                    appDataPathType = Environment.SpecialFolder.Startup;
                }

                return appDataPath;
            }
            set
            {
                // Assigning a folder makes later reads skip all probing, and also nulls
                // ServerManager.LogFileFullName.
                appDataPath = value;
                ServerManager.LogFileFullName = null;
            }
        }

        private static Environment.SpecialFolder? appDataPathType {
            get
            {
                return ClientStorage.GetItem<Environment.SpecialFolder?>(nameof(appDataPathType), () => null);
            }
            set
            {
                ClientStorage.SetItem(nameof(appDataPathType), value);
            }
        }

        public static Environment.SpecialFolder AppDataPathType {
            get
            {
                // When no type is stored yet, reading AppDataPath resolves the folder and sets the
                // type. Startup is returned only if the type is still unset after that.
                if (appDataPathType.HasValue)
                    return appDataPathType.Value;

                DirectoryInfo path = AppDataPath;
                if (appDataPathType.HasValue && path != null)
                    return appDataPathType.Value;

                return Environment.SpecialFolder.Startup;
            }
        }

        public static bool IsDebugMSS {
            get
            {
                // Named debug switches read from DebugModeParams through the per-name cache in
                // IsDebugParams.
                return IsDebugParams("MSS");
            }
        }

        public static bool IsDebugPegas {
            get
            {
                return IsDebugParams("Pegas");
            }
        }

        private static bool? isDebugMode {
            get
            {
                return ClientStorage.GetItem<bool?>(nameof(isDebugMode), () => null);
            }
            set
            {
                ClientStorage.SetItem(nameof(isDebugMode), value);
            }
        }

        public static bool IsDebugMode {
            get
            {
                // For ASP.NET background and Android runs, the flag comes from the IsDebugMode
                // entry of DebugModeParams, false when absent, and is cached once read.
                if (AspNetBackgroundApp || Android)
                {
                    if (DebugModeParams == null)
                        DebugModeParams = new StringParameterList();

                    if (!isDebugMode.HasValue)
                        isDebugMode = DebugModeParams.GetValueBoolean("IsDebugMode", isDebugMode.GetValueOrDefault());

                    return isDebugMode.GetValueOrDefault();
                }

                // In all other runs the cached answer is reused until SetDebugModeParams clears
                // it.
                if (isDebugMode.HasValue)
                    return isDebugMode.Value;

                // A debug.SAR file in StartupPath turns debug mode on, and its lines become
                // ;-separated parameters. The file can switch debug off with IsDebugMode set to
                // false, in which case the parameters are discarded; an empty file leaves debug
                // on. Without the file, debug mode follows whether a debugger is attached.
                FileInfo debugFile = new FileInfo(Path.Combine(StartupPath, "debug.SAR"));
                if (debugFile.Exists && !AspNetBackgroundApp)
                {
                    isDebugMode = true;
                    DebugModeParams = new StringParameterList();
                    try
                    {
                        using (StreamReader reader = new StreamReader(debugFile.FullName))
                        {
                            string content = reader.ReadToEnd();
                            if (!string.IsNullOrEmpty(content))
                                content = content.Replace("\r", ";").Replace("\n", ";");
                            DebugModeParams = StringParameterList.GetList(content, ";");
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, false);
                    }

                    isDebugMode = !DebugModeParams.ContainsKey("IsDebugMode") || DebugModeParams.GetValueBoolean("IsDebugMode");
                    if (!isDebugMode.GetValueOrDefault())
                        DebugModeParams = new StringParameterList();
                }
                else
                {
                    isDebugMode = Debugger.IsAttached;
                    DebugModeParams = new StringParameterList();
                }

                return isDebugMode.GetValueOrDefault();
            }
            set
            {
                isDebugMode = value;
            }
        }

        private static Dictionary<string, bool> debugParamsCache {
            get
            {
                return ClientStorage.GetItem(nameof(debugParamsCache), () => new Dictionary<string, bool>());
            }
            set
            {
                ClientStorage.SetItem(nameof(debugParamsCache), value);
            }
        }

        public static bool IsDebugParams(string paramName)
        {
            // Each switch is looked up once and remembered. SetDebugModeParams empties this cache
            // so new parameters take effect.
            if (!debugParamsCache.TryGetValue(paramName, out bool value))
            {
                value = DebugModeParams.GetValueBoolean(paramName);
                debugParamsCache[paramName] = value;
            }
            return value;
        }

        public static StringParameterList DebugModeParams {
            get
            {
                return ClientStorage.GetItem(nameof(DebugModeParams), () => new StringParameterList());
            }
            private set
            {
                ClientStorage.SetItem(nameof(DebugModeParams), value);
            }
        }

        public static void SetDebugModeParams(string debugMode)
        {
            // Line breaks are turned into semicolons before parsing, so the text may list one
            // parameter per line. Clearing isDebugMode makes IsDebugMode re-evaluate on its next
            // read.
            DebugModeParams = StringParameterList.GetList(debugMode.Replace("\r", ";").Replace("\n", ";"), ";");
            isDebugMode = null;
            debugParamsCache = new Dictionary<string, bool>();
        }

        public static void NavigateHelp(string key)
        {
            // Opens the help address with the key appended after a dot, followed by the version
            // and UI language that URLAppendVersionAndLang adds.
            Process.Start(URLAppendVersionAndLang("http://www.lorvito.example/go/?key=posmanager" + (string.IsNullOrEmpty(key) ? "" : "." + key)));
        }

        public static string URLAppendVersionAndLang(string url)
        {
            Version version = typeof(GlobalGalviren).Assembly.GetName().Version;
            // Adds & when the URL contains ? after its first character, otherwise ?. It then
            // appends aver set to the first three version parts and appLang set to the current UI
            // culture name, such as sk-SK.
            return url + (url.IndexOf('?') > 0 ? "&" : "?") + "aver=" + version.ToString(3) + "&appLang=" + Thread.CurrentThread.CurrentUICulture.Name;
        }

        public static XElement AddAttr<T>(XElement e, string node, T val)
        {
            // Null values add nothing, so optional values can be chained without checks; value
            // types are never null and are always written. The element is returned for chaining.
            if (val != null)
                e.Add(new XAttribute(node, val));
            return e;
        }

        public static XElement AddElement<T>(XElement e, string node, T val)
        {
            if (val != null)
                e.Add(new XElement(node, val));
            return e;
        }

        public static bool AttributeValueBool(XElement element, string name)
        {
            // A missing attribute gives the default, and a present one goes through ConvertType.
            // So "1" and "true" both read as true, and unreadable text gives the default.
            return (bool)AttributeValue(element, name, typeof(bool), false);
        }

        public static bool AttributeValueBool(XElement element, string name, bool defaultValue)
        {
            return (bool)AttributeValue(element, name, typeof(bool), defaultValue);
        }

        public static bool? AttributeValueBool(XElement element, string name, bool? defaultValue)
        {
            return (bool?)AttributeValue(element, name, typeof(bool), defaultValue);
        }

        public static int? AttributeValueInt(XElement element, string name)
        {
            return (int?)AttributeValue(element, name, typeof(int), null);
        }

        public static decimal? AttributeValueDecimal(XElement element, string name)
        {
            return (decimal?)AttributeValue(element, name, typeof(decimal), null);
        }

        public static DateTime? AttributeValueDate(XElement element, string name, string format)
        {
            // The attribute is read as a string and parsed by ConvertToDateTime, either with the
            // given exact format or, when no format is passed, with the length-based pattern
            // search.
            return ConvertToDateTime((string)AttributeValue(element, name, typeof(string), null), format, null);
        }

        public static DateTime? AttributeValueDate(XElement element, string name)
        {
            return ConvertToDateTime((string)AttributeValue(element, name, typeof(string), null), null, null);
        }

        public static string AttributeValue(XElement element, string name, bool trimValue)
        {
            string value = (string)AttributeValue(element, name, typeof(string), null);
            if (trimValue)
                value = Trim(value);
            return value;
        }

        public static object AttributeValue(XElement element, string name, Type type, object defaultValue)
        {
            XAttribute attribute = element?.Attribute(name);
            // A missing element or attribute gives defaultValue. Otherwise the text is converted
            // by ConvertType, which also falls back to defaultValue on failure.
            if (attribute == null || attribute.Value == null)
                return defaultValue;

            return ConvertType(attribute.Value, type, defaultValue);
        }

        public static bool ElementValueBool(XElement element, string name, bool defaultValue)
        {
            return (bool)ElementValue(element, name, typeof(bool), defaultValue);
        }

        public static bool? ElementValueBool(XElement element, string name)
        {
            return (bool?)ElementValue(element, name, typeof(bool), null);
        }

        public static int? ElementValueInt(XElement element, string name)
        {
            return (int?)ElementValue(element, name, typeof(int), null);
        }

        public static decimal? ElementValueDecimal(XElement element, string name)
        {
            return (decimal?)ElementValue(element, name, typeof(decimal), null);
        }

        public static string ElementValue(XElement element, string name, bool trimValue)
        {
            string value = (string)ElementValue(element, name, typeof(string), null);
            if (trimValue)
                value = Trim(value);
            return value;
        }

        public static List<string> ElementsValue(XElement element, string name, bool trimValue)
        {
            return ElementsValue(element, name, null, trimValue);
        }

        public static List<string> ElementsValue(XElement element, string name, string orderAtributeName, bool trimValue)
        {
            if (element == null)
                return new List<string>();

            // Child elements with empty text are skipped. Ordering by an attribute compares the
            // values as strings, so orders 10 and 2 sort with "10" before "2".
            IEnumerable<XElement> elements = element.Elements(name).Where(x => x != null && !string.IsNullOrEmpty(x.Value));
            if (!string.IsNullOrEmpty(orderAtributeName))
                elements = elements.OrderBy(x => AttributeValue(x, orderAtributeName, false));

            List<string> values = elements.Select(x => x.Value).ToList();
            if (trimValue)
                values = values.Select(x => Trim(x)).ToList();

            return values;
        }

        public static DateTime? ElementValueDate(XElement element, string name)
        {
            return ConvertToDateTime((string)ElementValue(element, name, typeof(string), null), null, null);
        }

        public static DateTime? ElementValueDate(XElement element, string name, string format)
        {
            return ConvertToDateTime((string)ElementValue(element, name, typeof(string), null), format, null);
        }

        public static string ElementAttributeValue(XElement element, string elementName, string attributeName, bool trimValue)
        {
            // A missing child element gives null here, false or the given default in the bool
            // overloads, and null in the int and decimal ones.
            if (element == null || element.Element(elementName) == null)
                return null;
            return AttributeValue(element.Element(elementName), attributeName, trimValue);
        }

        public static bool ElementAttributeValueBool(XElement element, string elementName, string attributeName)
        {
            if (element == null || element.Element(elementName) == null)
                return false;
            return AttributeValueBool(element.Element(elementName), attributeName);
        }

        public static int? ElementAttributeValueInt(XElement element, string elementName, string attributeName)
        {
            if (element == null || element.Element(elementName) == null)
                return null;
            return AttributeValueInt(element.Element(elementName), attributeName);
        }

        public static decimal? ElementAttributeValueDecimal(XElement element, string elementName, string attributeName)
        {
            if (element == null || element.Element(elementName) == null)
                return null;
            return AttributeValueDecimal(element.Element(elementName), attributeName);
        }

        public static bool ElementAttributeValueBool(XElement element, string elementName, string attributeName, bool defaultValue)
        {
            if (element == null || element.Element(elementName) == null)
                return defaultValue;
            return AttributeValueBool(element.Element(elementName), attributeName, defaultValue);
        }

        public static object ElementValue(XElement element, string name, Type type, object defaultValue)
        {
            // Same missing-value and conversion rules as AttributeValue, applied to the text of
            // the first child element with that name.
            XElement child = element?.Element(name);
            if (child == null || child.Value == null)
                return defaultValue;

            return ConvertType(child.Value, type, defaultValue);
        }

        public static IEnumerable<XElement> ElementDescendants(XElement element, string elementName)
        {
            // A missing parent or child element gives an empty list instead of null, so callers
            // can enumerate the result directly.
            if (element == null || element.Element(elementName) == null)
                return new List<XElement>();
            return element.Element(elementName).Descendants();
        }

        public static IEnumerable<XElement> ElementDescendants(XElement element, string elementName, string descendantsElementName)
        {
            if (element == null || element.Element(elementName) == null)
                return new List<XElement>();
            return element.Element(elementName).Descendants(descendantsElementName);
        }

        public static IEnumerable<XElement> ElementElements(XElement element, string elementName)
        {
            if (element == null || element.Element(elementName) == null)
                return new List<XElement>();
            return element.Element(elementName).Elements();
        }

        public static IEnumerable<XElement> ElementElements(XElement element, string elementName, string childElementsName)
        {
            if (element == null || element.Element(elementName) == null)
                return new List<XElement>();
            return element.Element(elementName).Elements(childElementsName);
        }

        public static OutputDevice GetOutputDeviceByCode(DeviceInfo deviceInfo, bool throwExIfNoExist, Bill bill = null)
        {
            return GetOutputDeviceByCode(deviceInfo != null ? deviceInfo.Code : null, throwExIfNoExist, bill);
        }

        public static OutputDevice GetOutputDeviceByCode(string deviceCode, bool throwExIfNoExist, Bill bill = null)
        {
            // Codes are lowercased once here. ASP.NET background apps use the lookup that honors
            // the code cache and server connection state, and all others use the local lookup.
            deviceCode = ToLowerOrDefault(deviceCode);
            if (AspNetBackgroundApp)
                return GetServerOutputDeviceByCode(deviceCode, throwExIfNoExist, bill);
            return GetLocalOutputDeviceByCode(deviceCode, throwExIfNoExist, bill);
        }

        private static OutputDevice GetLocalOutputDeviceByCode(string deviceCode, bool throwExIfNoExist, Bill bill = null)
        {
            if (!string.IsNullOrEmpty(deviceCode))
            {
                // First pass: an active device whose own codes match, or a POS server device whose
                // reported device states list the code, compared ignoring case.
                OutputDevice foundDevice = OutputDevices.Where(x => x.ConfigDevice.Active
                    && (x.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase))
                        || (x.OutputDriver is POSServerDevice serverDevice
                            && serverDevice.ServerDevicesStates != null
                            && serverDevice.ServerDevicesStates.Any(s => s.DeviceCodes != null && s.DeviceCodes.Any(e => string.Equals(e, deviceCode, StringComparison.CurrentCultureIgnoreCase)))))).FirstOrDefault();
                if (foundDevice != null)
                    return foundDevice;
            }

            // Second pass, device by device. An empty code picks a country default: a Bill device
            // in SK, or a printer or Bill device in CZ. For a given code, a POS server client that
            // has never made a request is tested first, so that its reported device codes exist
            // before the match is checked again.
            foreach (var device in OutputDevices.Where(x => x.ConfigDevice.Active))
            {
                try
                {
                    if (string.IsNullOrEmpty(deviceCode))
                    {
                        if ((Country.IsSK && device.ConfigDevice.DeviceSystemType == DeviceTypeSystem.Bill)
                            || (Country.IsCZ && device.ConfigDevice.DeviceSystemType.InList(new[] { DeviceTypeSystem.Printers, DeviceTypeSystem.Bill })))
                            return device;
                    }
                    else
                    {
                        if (device.ConfigDevice.DeviceType == DeviceType.POSServerClient && device.OutputDriver is POSServerDevice posServerDevice)
                        {
                            if (posServerDevice.POSClient != null && !posServerDevice.POSClient.WasFirstRequest)
                                posServerDevice.TestDevice(0);
                        }

                        if (device.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase))
                            || (device.OutputDriver is POSServerDevice serverDevice
                                && serverDevice.ServerDevicesStates != null
                                && serverDevice.ServerDevicesStates.Any(s => s.DeviceCodes != null && s.DeviceCodes.Any(e => string.Equals(e, deviceCode, StringComparison.CurrentCultureIgnoreCase)))))
                            return device;
                    }
                }
                catch (Exception ex)
                {
                    // A failing device is logged and skipped, so one broken device does not stop
                    // the search.
                    HandleException(ex, false, ex.Message);
                }
            }

            // An empty code with no country default falls back to the first active POS server
            // client, then to the first active device of any type.
            if (string.IsNullOrEmpty(deviceCode))
            {
                OutputDevice defaultDevice = OutputDevices.Where(x => x.ConfigDevice.Active && x.ConfigDevice.DeviceType == DeviceType.POSServerClient).FirstOrDefault();
                if (defaultDevice == null)
                    defaultDevice = OutputDevices.Where(x => x.ConfigDevice.Active).FirstOrDefault();
                if (defaultDevice != null)
                    return defaultDevice;
            }

            // When required, the exception lists every configured code plus every code reported by
            // POS servers, so the message shows which codes could have matched.
            if (throwExIfNoExist)
            {
                List<string> codes = OutputDevices.SelectMany(x => x.ConfigDevice.Codes).ToList();
                codes.AddRange(OutputDevices
                    .Where(x => x.OutputDriver is POSServerDevice serverDevice && serverDevice.ServerDevicesStates != null && serverDevice.ServerDevicesStates.Any(s => s.DeviceCodes != null && s.DeviceCodes.Count > 0))
                    .SelectMany(x => (x.OutputDriver as POSServerDevice).ServerDevicesStates.SelectMany(y => y.DeviceCodes)));

                string devicesInfo = Galviren.Properties.Resources.Devices + ": " + Join(codes, ", ");
                if (string.IsNullOrEmpty(deviceCode))
                    throw new MessageException(string.Format(Galviren.Properties.Resources.ConfigIssueNoDevice), TraceEventType.Warning, true, new object[] { devicesInfo }) { EventTypeApp = TraceEventType.Warning };

                throw new MessageException(string.Format(Galviren.Properties.Resources.ConfigIssueNoDeviceWithCode, deviceCode), TraceEventType.Warning, true, new object[] { devicesInfo }) { EventTypeApp = TraceEventType.Warning };
            }

            return null;
        }

        private static OutputDevice GetServerOutputDeviceByCode(string deviceCode, bool throwExIfNoExist, Bill bill = null)
        {
            if (!string.IsNullOrEmpty(deviceCode))
            {
                // The cache is tried first. Otherwise a server-reported code matches only while
                // that server's client is connected, and a device without a client counts as
                // connected. Hits are stored in the cache under the lowercased code.
                OutputDevice cachedDevice = GetCacheOutputDevice(deviceCode) ?? OutputDevices.Where(x => x.ConfigDevice.Active
                    && (x.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase))
                        || (x.OutputDriver is POSServerDevice serverDevice
                            && serverDevice.ServerDevicesStates.HasAny(s => s?.DeviceCodes?.HasAny(e => string.Equals(e, deviceCode, StringComparison.CurrentCultureIgnoreCase)) ?? false)
                            && (serverDevice.POSClient?.IsServerConnected ?? true)))).FirstOrDefault();
                if (cachedDevice != null)
                {
                    AddOutputDeviceToCahce(deviceCode, cachedDevice);
                    return cachedDevice;
                }
            }

            // Remembers the first matching device whose server is disconnected. It is returned
            // only if the loop finds no connected match, so a connected server is preferred but a
            // disconnected one still beats nothing.
            OutputDevice disconnectedDevice = null;
            foreach (var device in OutputDevices.Where(x => x.ConfigDevice.Active))
            {
                try
                {
                    if (string.IsNullOrEmpty(deviceCode))
                    {
                        if ((Country.IsSK && device.ConfigDevice.DeviceSystemType == DeviceTypeSystem.Bill)
                            || (Country.IsCZ && device.ConfigDevice.DeviceSystemType.InList(new[] { DeviceTypeSystem.Printers, DeviceTypeSystem.Bill })))
                            return device;
                    }
                    else
                    {
                        if (device.ConfigDevice.DeviceType == DeviceType.POSServerClient && device.OutputDriver is POSServerDevice posServerDevice)
                        {
                            // Same first-request probe as the local lookup, through the overload
                            // that also takes a bool.
                            if (posServerDevice.POSClient != null && !posServerDevice.POSClient.WasFirstRequest)
                                posServerDevice.TestDevice(false, 0);
                        }

                        // A match on the device's own codes wins regardless of connection state
                        // and is cached.
                        if (device.ConfigDevice.Codes.Any(c => string.Equals(c, deviceCode, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            AddOutputDeviceToCahce(deviceCode, device);
                            return device;
                        }

                        POSServerDevice serverDevice = device.OutputDriver as POSServerDevice;
                        if (serverDevice != null && serverDevice.ServerDevicesStates.HasAny(s => s?.DeviceCodes?.HasAny(e => string.Equals(e, deviceCode, StringComparison.CurrentCultureIgnoreCase)) ?? false))
                        {
                            if (!(serverDevice.POSClient?.IsServerConnected ?? true))
                            {
                                if (disconnectedDevice == null)
                                    disconnectedDevice = device;
                            }
                            else
                            {
                                AddOutputDeviceToCahce(deviceCode, device);
                                return device;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are recorded against the device, which prefixes its codes to the
                    // message and sets its state to Error; the search then moves on.
                    if (device != null)
                        HandleException(device, ex, false);
                    else
                        HandleException(ex, false, ex.Message);
                }
            }

            if (disconnectedDevice != null)
                return disconnectedDevice;

            if (string.IsNullOrEmpty(deviceCode))
            {
                OutputDevice defaultDevice = OutputDevices.Where(x => x.ConfigDevice.Active && x.ConfigDevice.DeviceType == DeviceType.POSServerClient).FirstOrDefault();
                if (defaultDevice == null)
                    defaultDevice = OutputDevices.Where(x => x.ConfigDevice.Active).FirstOrDefault();
                if (defaultDevice != null)
                    return defaultDevice;
            }

            if (throwExIfNoExist)
            {
                List<string> codes = OutputDevices.SelectMany(x => x.ConfigDevice.Codes).ToList();
                codes.AddRange(OutputDevices
                    .Where(x => x.OutputDriver is POSServerDevice serverDevice && serverDevice.ServerDevicesStates != null && serverDevice.ServerDevicesStates.Any(s => s.DeviceCodes != null && s.DeviceCodes.Count > 0))
                    .SelectMany(x => (x.OutputDriver as POSServerDevice).ServerDevicesStates.SelectMany(y => y.DeviceCodes)));

                string devicesInfo = Galviren.Properties.Resources.Devices + ": " + Join(codes, ", ");
                if (string.IsNullOrEmpty(deviceCode))
                    throw new MessageException(string.Format(Galviren.Properties.Resources.ConfigIssueNoDevice), TraceEventType.Warning, true, new object[] { devicesInfo }) { EventTypeApp = TraceEventType.Warning };

                throw new MessageException(string.Format(Galviren.Properties.Resources.ConfigIssueNoDeviceWithCode, deviceCode), TraceEventType.Warning, true, new object[] { devicesInfo }) { EventTypeApp = TraceEventType.Warning };
            }

            return null;
        }

        public static OutputDevice SelectUIActiveDevice()
        {
            // The first active device in list order, for UI selection; null when no device is
            // active.
            return OutputDevices.Where(x => x.ConfigDevice.Active).FirstOrDefault();
        }

        public static Task RunTask(Action action)
        {
            return RunTaskWithDelay(action, 0);
        }

        public static Task RunTaskWithDelay(Action action, int delay)
        {
            // The caller's cultures and session id are captured on the calling thread, because the
            // pool thread would otherwise run with its own values.
            CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            string currentAppId = ClientSessionManagement.ClientIdentThread;

            return Task.Run(() =>
            {
                try
                {
                    // The delay is a Thread.Sleep inside the task, so it holds a pool thread for
                    // its whole duration.
                    if (delay > 0)
                        Thread.Sleep(delay);

                    WithCultureInfoClient(currentUICulture, currentCulture, currentAppId, action);
                }
                catch (Exception ex)
                {
                    // Exceptions are handled inside the task with the caller's context applied, so
                    // the returned task completes normally instead of faulting. The captured
                    // cultures and id are attached as log data.
                    WithCultureInfoClient(currentUICulture, currentCulture, currentAppId, () =>
                    {
                        HandleException(ex, false, new object[] { currentUICulture, currentCulture, currentAppId });
                    });
                }
            });
        }

        public static Task RunTask(Action action, CancellationToken cancellationToken)
        {
            CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            string currentAppId = ClientSessionManagement.ClientIdentThread;

            // The token is passed only to Task.Run, so it can prevent the action from starting but
            // does not interrupt it once it runs.
            return Task.Run(() =>
            {
                try
                {
                    WithCultureInfoClient(currentUICulture, currentCulture, currentAppId, action);
                }
                catch (Exception ex)
                {
                    WithCultureInfoClient(currentUICulture, currentCulture, currentAppId, () =>
                    {
                        HandleException(ex, false);
                    });
                }
            }, cancellationToken);
        }

        private static void WithCultureInfoClient(CultureInfo uiCulture, CultureInfo culture, string ident, Action action)
        {
            // The thread's current cultures and session id are saved and restored in finally,
            // because pool threads are reused and would otherwise carry this client's context into
            // unrelated work. An empty ident leaves the session id unchanged while the action
            // runs.
            string previousIdent = ClientSessionManagement.ClientIdentThread;
            CultureInfo previousUICulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;

            SetCurrentThreadCultureInfo(uiCulture, culture);
            if (!string.IsNullOrEmpty(ident))
                ClientSessionManagement.SetCurrentSessionId(ident);

            try
            {
                action();
            }
            finally
            {
                SetCurrentThreadCultureInfo(previousUICulture, previousCulture);
                // A blank previous id is restored as an explicitly empty session, rather than
                // leaving the client's id on the thread.
                if (!string.IsNullOrWhiteSpace(previousIdent))
                    ClientSessionManagement.SetCurrentSessionId(previousIdent);
                else
                    ClientSessionManagement.SetCurrentSessionIdEmpty();
            }
        }

        private static bool SetCurrentThreadCultureInfo(CultureInfo uiCulture, CultureInfo culture)
        {
            // Returns true when at least one culture was applied; a null culture leaves that
            // setting as it is.
            if ((uiCulture != null || culture != null) && Thread.CurrentThread != null)
            {
                if (uiCulture != null)
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                if (culture != null)
                    Thread.CurrentThread.CurrentCulture = culture;
                return true;
            }
            return false;
        }

        public static bool SetCurrentThreadUICultureInfo(string cultureCode)
        {
            // CreateSpecificCulture turns a neutral code such as sk into a specific culture, and
            // the result sets both the UI and formatting cultures. An unknown code throws.
            CultureInfo culture = CultureInfo.CreateSpecificCulture(cultureCode);
            SetCurrentThreadCultureInfo(culture, culture);
            return true;
        }

        /// <summary>
        /// Arguments for SetCurrentSessionId. A handler that applies SessionId itself sets IsSet,
        /// which stops OnSetCurrentSessionId from assigning the id.
        /// </summary>
        public class SetCurrentSessionIdArgs
        {
            public string SessionId { get; set; }

            public bool IsSet { get; set; }
        }

        public delegate void SetCurrentSessionIdEventHandler(object sender, SetCurrentSessionIdArgs e);
    }
}
