/*
 * Holds the user-editable settings for how the client reaches the POS server, shown in a property
 * grid with localized names, categories and ordering. Which properties are visible depends on
 * ClientType and AdvancedSettings. That visibility is applied only when Refresh runs, which sets
 * Browsable through the DynamicAttributeManager and then raises AfterRefresh. Several setters
 * enforce ranges by silently keeping the old value. ClientKey creates itself on first read, and
 * ServerUrl is either set explicitly or derived from transport flags, host, port and path.
 */
using System;

using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;

using Tools;
using Tools.ComponentModel;
using Tools.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Galviren.Properties;
using Galviren.UI;
using Newtonsoft.Json;

namespace Galviren.Devices.ServerService
{
    [ComVisible(false)]
    public class POSClientConfig : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
    {
        /// <summary>
        /// Each category pairs a numbered prefix with a resource key, both passed to
        /// LocalizedCategory on the properties below.
        /// </summary>
        public const string CategoryBasicPrefix = "1. ";
        public const string CategoryBasic = "POSClientConfig_CategoryBasic";

        public const string CategoryAdvancedPrefix = "2. ";
        public const string CategoryAdvanced = "POSClientConfig_CategoryAdvanced";

        public const string CategoryTimesPrefix = "3. ";
        public const string CategoryTimes = "POSClientConfig_CategoryTimes";

        [System.ComponentModel.Browsable(false)]
        [System.Xml.Serialization.XmlIgnore]
        [LocalizedDisplayName("POSClientConfig_ServerUrl")]
        [OrderProperty(100)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_ServerUrlDesc")]
        [JsonIgnore]
        public Uri ServerUrl { get => serverUrl ?? new UriBuilder(UseHttps ? Uri.UriSchemeHttps : UseHttp ? Uri.UriSchemeHttp : Uri.UriSchemeNetTcp, ServerIP, ServerPort, ServerPath ?? "/lorviTo/POSServer").Uri; set => serverUrl = value; }
        Uri serverUrl;

        [LocalizedDisplayName("POSClientConfig_ServerPath")]
        [OrderProperty(111)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_ServerPathDesc")]
        [Browsable(false)]
        public string ServerPath { get; set; }

        /// <summary>
        /// Only affects the derived ServerUrl scheme, where UseHttps takes precedence when both
        /// flags are set.
        /// </summary>
        [Browsable(false)]
        public bool UseHttp { get; set; }

        [Browsable(false)]
        public bool UseHttps { get; set; }

        [Browsable(false)]
        public string DeviceName { get; set; }

        [LocalizedDisplayName("POSClientConfig_LanTransport")]
        [OrderProperty(112)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_LanTransportDesc")]
        [Browsable(true)]
        public POSClientLanTransport LanTransport { get; set; }

        [LocalizedDisplayName("POSClientConfig_ConfigIsDebug")]
        [OrderProperty(470)]
        [LocalizedCategory(CategoryAdvancedPrefix, CategoryAdvanced)]
        [LocalizedDescription("POSClientConfig_ConfigIsDebugDesc")]
        [Browsable(true)]
        public bool IsDebugMode { get; set; }

        /// <summary>
        /// Defaults to PomServer. Refresh bases visibility on this value, so call Refresh after
        /// changing it.
        /// </summary>
        CommClientType clientType = CommClientType.PomServer;
        [LocalizedDisplayName("POSClientConfig_ClientType")]
        [OrderProperty(100)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_ClientType")]
        [Browsable(true)]
        public CommClientType ClientType { get => clientType; set => clientType = value; }

        string mirovikServerUrl = "";

        [Browsable(true)]
        [LocalizedDisplayName("POSClientConfig_MirovikServerUrl")]
        [OrderProperty(102)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_MirovikServerUrlDesc")]
        public string MirovikServerUrl { get => mirovikServerUrl; set => mirovikServerUrl = value; }

        string mirovikDestinationGroup = "";
        [Browsable(true)] 
        [LocalizedDisplayName("POSClientConfig_MirovikDestinationGroup")]
        [OrderProperty(103)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_MirovikDestinationGroupDesc")]
        public string MirovikDestinationGroup { get => mirovikDestinationGroup; set => mirovikDestinationGroup = value; }

        string clientKey = "";
        [Browsable(true)]
        [LocalizedDisplayName("POSClientConfig_ClientKey")]
        [OrderProperty(104)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_ClientKeyDesc")]
        public string ClientKey
        {
            // An empty key is replaced by a new GUID stored through the setter, so later reads
            // return the same key. Reading therefore changes state on a fresh instance.
            get
            {
                if (string.IsNullOrEmpty(clientKey))
                {
                    ClientKey = Guid.NewGuid().ToString();
                }
                return clientKey;
            }
            set => clientKey = value;
        }

        /// <summary>
        /// Reads the field directly, so checking does not trigger key generation.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool IsClientKeyInitialized => !string.IsNullOrEmpty(clientKey);

        string serverIP = "localhost";
        [LocalizedDisplayName("POSClientConfig_ServerIP")]
        [OrderProperty(101)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_ServerIPDesc")]
        [Browsable(true)]
        public string ServerIP { get => serverIP; set => serverIP = value; }

        bool tryTSClientIP = false;
        [LocalizedDisplayName("└", "POSClientConfig_TryTSClientIP")]
        [OrderProperty(103)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_TryTSClientIPDesc")]
        [Browsable(true)]
        public bool TryTSClientIP { get => tryTSClientIP; set => tryTSClientIP = value; }

        bool dnsBackup = true;
        [LocalizedDisplayName("└", "POSClientConfig_DnsBackup")]
        [OrderProperty(104)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_DnsBackupDesc")]
        [Browsable(true)]
        public bool DnsBackup { get => dnsBackup; set => dnsBackup = value; }

        /// <summary>
        /// Defaults to 21209. Values outside 1 to 65535 are ignored, so setting 0 or 70000 leaves
        /// the previous port.
        /// </summary>
        int serverPort = 21209;
        [LocalizedDisplayName("POSClientConfig_ServerPort")]
        [OrderProperty(110)]
        [LocalizedCategory(CategoryBasicPrefix, CategoryBasic)]
        [LocalizedDescription("POSClientConfig_ServerPortDesc")]
        [Browsable(true)]
        public int ServerPort { get => serverPort; set {
                if (value < 1 || value > 65535) return;
                serverPort = value; } }

        bool advancedSettings = false;
        [LocalizedDisplayName("POSClientConfig_AdvancedSettings")]
        [OrderProperty(410)]
        [LocalizedCategory(CategoryAdvancedPrefix, CategoryAdvanced)]
        [LocalizedDescription("POSClientConfig_AdvancedSettingsDesc")]
        [Browsable(true)]
        public bool AdvancedSettings { get => advancedSettings; set => advancedSettings = value; }

        /// <summary>
        /// The four timeouts stay null until set. Refresh shows them only for WCFServer and Lan
        /// types with AdvancedSettings on.
        /// </summary>
        int? openTimeout = null;
        [LocalizedDisplayName("POSClientConfig_OpenTimeout2")]
        [OrderProperty(410)]
        [LocalizedCategory(CategoryTimesPrefix, CategoryTimes)]
        [LocalizedDescriptionAttribute("POSClientConfig_OpenTimeout2Desc")]
        [Browsable(true)]
        public int? OpenTimeout2 { get => openTimeout; set => openTimeout = value; }
        
        int? sendTimeout = null;
        [LocalizedDisplayName("POSClientConfig_SendTimeout2")]
        [OrderProperty(420)]
        [LocalizedCategory(CategoryTimesPrefix, CategoryTimes)]
        [LocalizedDescription("POSClientConfig_SendTimeout2Desc")]
        [Browsable(true)]
        public int? SendTimeout2 { get => sendTimeout; set => sendTimeout = value; }


        int? receiveTimeout = null;
        [LocalizedDisplayName("POSClientConfig_ReceiveTimeout2")]
        [OrderProperty(430)]
        [LocalizedCategory(CategoryTimesPrefix, CategoryTimes)]
        [LocalizedDescription("POSClientConfig_ReceiveTimeout2Desc")]
        [Browsable(true)]
        public int? ReceiveTimeout2 { get => receiveTimeout; set => receiveTimeout = value; }

        int? closeTimeout = null;
        [LocalizedDisplayName("POSClientConfig_CloseTimeout2")]
        [OrderProperty(440)]
        [LocalizedCategory(CategoryTimesPrefix, CategoryTimes)]
        [LocalizedDescription("POSClientConfig_CloseTimeout2Desc")]
        [Browsable(true)]
        public int? CloseTimeout2 { get => closeTimeout; set => closeTimeout = value; }

        /// <summary>
        /// Defaults to 10000 ms; the setter has no range check.
        /// </summary>
        int mirovikClientReconnectIntervalMs = 10000;
        [Browsable(true)]
        [LocalizedDisplayName("POSClientConfig_MirovikClientReconnectIntervalMs")]
        [OrderProperty(450)]
        [LocalizedCategory(CategoryTimesPrefix, CategoryTimes)]
        [LocalizedDescription("POSClientConfig_MirovikClientReconnectIntervalMsDesc")]
        public int MirovikClientReconnectIntervalMs { get => mirovikClientReconnectIntervalMs; set => mirovikClientReconnectIntervalMs = value; }

        int mirovikClientAnswerTimeoutMs = 0;
        [Browsable(true)]
        [LocalizedDisplayName("POSClientConfig_MirovikClientAnswerTimeoutMs")]
        [OrderProperty(460)]
        [LocalizedCategory(CategoryTimesPrefix, CategoryTimes)]
        [LocalizedDescription("POSClientConfig_MirovikClientAnswerTimeoutMsDesc")]
        public int MirovikClientAnswerTimeoutMs { get => mirovikClientAnswerTimeoutMs; set {   if (value == 0 || value > 30000) { mirovikClientAnswerTimeoutMs = value; } } }

        /// <summary>
        /// Shallow copy: the clone shares the same DynamicAttributeManager instance and keeps the
        /// current AfterRefresh subscribers.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public event AfterRefreshHandler AfterRefresh;

        /// <summary>
        /// Správa dynamických parametrov konfigurácie
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public DynamicAttributeManager DynamicAttributeManager { get => dynamicAttributeManager; set => dynamicAttributeManager = value; }

        DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

        /// <summary>
        /// Must be called after ClientType or AdvancedSettings changes, since their setters do not
        /// call it. WCFServer and Lan form one group and MessagingServer the other. ServerIP,
        /// DnsBackup and ServerPort are shown for the first group, LanTransport only for Lan.
        /// TryTSClientIP is not touched and keeps its static Browsable(true).
        /// </summary>
        public void Refresh()
        {
            bool isWCF = ClientType == CommClientType.WCFServer || ClientType == CommClientType.Lan;
            bool isMirovik = ClientType == CommClientType.MessagingServer;

            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(ServerIP), isWCF);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(DnsBackup), isWCF);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(ServerPort), isWCF);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(LanTransport), ClientType == CommClientType.Lan);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(OpenTimeout2), isWCF && advancedSettings);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(SendTimeout2), isWCF && advancedSettings);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(ReceiveTimeout2), isWCF && advancedSettings);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(CloseTimeout2), isWCF && advancedSettings);

            // Server URL and client key appear only for MessagingServer while the application runs
            // in debug mode. The answer timeout and reconnect interval also need AdvancedSettings.
            // The destination group is shown for every MessagingServer config.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(MirovikServerUrl), isMirovik && GlobalGalviren.IsDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(ClientKey), isMirovik && GlobalGalviren.IsDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(MirovikClientAnswerTimeoutMs), isMirovik && advancedSettings);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(MirovikClientReconnectIntervalMs), isMirovik && advancedSettings);

            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(MirovikDestinationGroup), isMirovik);


            // Raised after all attributes are set, so listeners see the updated visibility.
            AfterRefresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Permits every operation.
        /// </summary>
        public bool IsPossible(Operation operation)
        {
            return true;
        }

        public string GetVersion()
        {
            // Reports the version of the entry assembly, not of the assembly that contains this
            // class.
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public void SetConfigurationMode()
        {
            setConfigDefaults = true;
        }

        bool setConfigDefaults = false;
    }
}
