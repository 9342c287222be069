/*
 * Holds the application's driver configuration and moves it between its stored forms: a JSON file,
 * an embedded JSON or XML string, or a parsed JObject. The Load overloads pick a source and
 * deserialize it. When nothing is found or deserialization throws, they fall back to a default
 * configuration. They also normalise the device list and, in embedded mode, hand ClientKey on to
 * messaging-server clients. The two Migration methods rewrite the XML layout and per-type device
 * properties into the flat JSON shape and stamp the current version. Save writes back to the same
 * places Load reads, so TestModeUseFile and GlobalGalviren.Embedded decide both directions alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galviren.Classes.Device;
using Galviren.Classes.Device.ServerService;
using Galviren.Core;
using Galviren.Properties;
using Tools;
using Tools.Xml.Serialization;

namespace Galviren.Classes.Config
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigDriver
    {
        /// <summary>
        /// Field initialisers are the defaults: Json.NET builds the object with the parameterless
        /// constructor and sets only the properties present in the text, so any key missing from a
        /// stored configuration keeps the value given here.
        /// </summary>
        private bool createOutputFile = true;
        private string posServerIP = "localhost";
        private int posServerPort = 21209;

        #region POMServerProperties

        /// <summary>
        /// <para>POM server transport timeout in milliseconds</para>
        /// </summary>
        public double PomServerTransportTimeout { get; set; } = 5000;

        #endregion
        
        private bool fileWatcher = true;
        private bool autoRun = true;

        /// <summary>
        /// Both passwords start as the EmptyPassword constant; AdminPassword is trimmed on read
        /// while UserPassword returns the stored text unchanged.
        /// </summary>
        private string adminPassword = EmptyPassword;
        private string userPassword = EmptyPassword;

        public const string PosManPassword = "149192135220761820301422474923449441130";
        public const string EmptyPassword = "2122914021714301784233128915223624866126";

        private int fileCodePage = 1250;
        private int interval = 1000;
        private int repeatNo = 3;
        private int repeatTimeout = 500;

        /// <summary>
        /// Only the file name; ConfigFileFullName turns it into a full path on first use.
        /// </summary>
        private static string configFileRawName = "POSManagerConfigServer.json";
        private static string configFileFullName;

        private bool tryIcon = true;
        private bool isFirstRun = true;
        private string currentVerionApp = "";
        private string embeddedStrConfig;
        private bool automaticPortControl = true;
        private bool log = true;
        private bool balloonEnabled = false;
        private bool checkAutoUpdate = true;
        private bool allowUserFunctions = true;
        private bool deleteReturnFile = true;
        private bool keepSerialPortOpen = true;
        private bool showLogs = true;
        private GalvirenBillType billType;
        private string clientKey;
        private string serverClientKey = null;
        private bool posServer = false;
        private bool pomServer = false;

        private bool mirovikServer = false;
        private bool fileServer = false;
        private string successfulFolderPath;
        private string failedFolderPath;
        private string workingFolderPath;
        private bool allowReports = false;
        private bool disableCommandFile = false;
        private bool printCopyLastBillAuto = false;
        private ConfigEmbedded embedded;
        private bool loadFailed = false;
        private bool allowChangeAppDataFolder = true;

        /// <summary>
        /// Ignored by the XML, JSON and data-contract serializers, so the JSON text that Save
        /// stores here in embedded mode is never nested inside the next serialization of the same
        /// object.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, Newtonsoft.Json.JsonIgnore, System.Runtime.Serialization.IgnoreDataMember]
        public string EmbeddedStrConfig {
            get => embeddedStrConfig;
            set => embeddedStrConfig = value;
        }

        /// <summary>
        /// Builds the configuration from an already parsed JObject through Json.NET's ToObject. A
        /// null result becomes the default configuration, and a missing or empty device list
        /// becomes an empty list, so callers can iterate ConfigDevices without a null check. Any
        /// exception, including one from a null argument, goes to HandleException. It is rethrown
        /// as MessageException only when running embedded, the argument is non-null and
        /// throwExIfError is set; otherwise a default configuration flagged LoadFailed is returned.
        /// </summary>
        public static ConfigDriver Load(bool throwExIfError, JObject embeddedStrConfig)
        {
            try {
                ConfigDriver ret = (embeddedStrConfig.ToObject(typeof(ConfigDriver)) as ConfigDriver);

                if (ret == null)
                    ret = GetDefaultDriverConfiguration();
                // LoadFailed is a public property and so is written by Save; clearing it stops a
                // stored true from marking a good load as failed.
                ret.LoadFailed = false;
                
                if (ret.ConfigDevices == null || ret.ConfigDevices.Count < 1)
                    ret.ConfigDevices = new List<ConfigDevice>();

                return ret;
            } catch (Exception ex) {
                GlobalGalviren.HandleException(ex);
                if (GlobalGalviren.Embedded && embeddedStrConfig != null) {
                    if(throwExIfError)
                        throw new MessageException(Resources.ConfigurationCorrupted);
                }

                ConfigDriver driver = GetDefaultDriverConfiguration();
                driver.loadFailed = true;
                return driver;
            }
        }

        public static string ConfigFileRawName { get { return configFileRawName; } set { configFileRawName = value; } }

        public static string ConfigFileFullName
        {
            get
            {
                // Resolved through GlobalGalviren.GetFilePath on first read and then cached, so
                // changing ConfigFileRawName afterwards has no effect until this property is set
                // again; setting it to null forces a fresh lookup.
                if (configFileFullName == null)
                {
                    configFileFullName = GlobalGalviren.GetFilePath(ConfigFileRawName);
                }
                return configFileFullName;
            }
            set { configFileFullName = value; }
        }

        /// <summary>
        /// When true, Load and Save use the file even if GlobalGalviren.Embedded is set, skipping
        /// the embedded-string branches.
        /// </summary>
        private static bool testModeUseFile = false;
        public static bool TestModeUseFile { get => testModeUseFile; set => testModeUseFile = value; }

        /// <summary>
        /// Reads current configuration from given source.
        /// </summary>
        /// <param name="filePath">Where the configuration file is.</param>
        /// <param name="throwExIfError"></param>
        /// <param name="embeddedStrConfig"></param>
        /// <returns>New or recent saved configuration.</returns>
        public static ConfigDriver Load(string filePath, bool throwExIfError, string embeddedStrConfig)
        {
            try {

                object objDraft = null;

                // Source order: embedded with no string gives no draft and so the default
                // configuration; embedded with a string parses that string; otherwise the file at
                // filePath if it exists; otherwise the string as JSON. TestModeUseFile skips both
                // embedded branches.
                if (TestModeUseFile == false && GlobalGalviren.Embedded && string.IsNullOrEmpty(embeddedStrConfig)) {
                    objDraft = null;
                } else if (TestModeUseFile == false && GlobalGalviren.Embedded) {
                    // The first character picks the format: '{' means JSON and anything else goes
                    // to the XML deserializer, so JSON text with leading whitespace takes the XML
                    // path.
                    char firstFileChar = embeddedStrConfig?.FirstOrDefault() ?? ' ';
                    if (firstFileChar == '{') {
                        //json
                        objDraft = JsonConvert.DeserializeObject(embeddedStrConfig, typeof(ConfigDriver));
                    }
                    else {
                        //xml
                        objDraft = Serialization.DeserializeFromString(embeddedStrConfig, typeof(ConfigDriver));
                    }

                    // Logs the whole raw configuration text when the EmbeddedConfigLoad debug
                    // parameter is on.
                    if(GlobalGalviren.IsDebugParams("EmbeddedConfigLoad"))
                        GlobalGalviren.ServerManager.LogAction($"Initialise embedded: {embeddedStrConfig}");

                } else if (File.Exists(filePath)) {
                    objDraft = JsonConvert.DeserializeObject<ConfigDriver>(File.ReadAllText(filePath));
                }
                else if (string.IsNullOrEmpty(embeddedStrConfig) == false) {
                    // Without a file, a non-empty string is read as JSON only; the XML route
                    // exists only in the embedded branch.
                    objDraft = JsonConvert.DeserializeObject<ConfigDriver>(embeddedStrConfig);
                }
                
                ConfigDriver cd = objDraft as ConfigDriver;
                if (cd == null)
                    cd = GetDefaultDriverConfiguration();
                // Cleared for the same reason as in the JObject overload, since a stored true
                // would otherwise survive the load.
                cd.LoadFailed = false;
                
                // An empty list is also replaced, so the client-key step below runs only when at
                // least one device exists.
                if (cd.ConfigDevices == null || cd.ConfigDevices.Count < 1)
                    cd.ConfigDevices = new List<ConfigDevice>();
                else if (GlobalGalviren.Embedded && !string.IsNullOrEmpty(cd.ClientKey)) {
                    // Picks, in list order, the messaging-server POS clients whose own key has not
                    // been initialised.
                    List<ConfigDevice> configDevices = cd.ConfigDevices.Where(x =>
                            x.DeviceType == DeviceType.POSServerClient
                            && x.ConfigDeviceInternal is POSClientConfig
                            && ((POSClientConfig)x.ConfigDeviceInternal).ClientType == POSClientType.MessagingServer
                            && ((POSClientConfig)x.ConfigDeviceInternal).IsClientKeyInitialized == false)
                        .ToList();
                    // The first picked device gets ClientKey unchanged. Each later one gets
                    // ClientKey without its last three characters, plus '-' and a two-digit
                    // counter starting at 02. For example ClientKey "ABCD-01" with three such
                    // devices yields "ABCD-01", "ABCD-02" and "ABCD-03". A ClientKey shorter than
                    // three characters makes Substring throw, which lands in the catch below.
                    if (configDevices.Count > 0) {
                        ((POSClientConfig)configDevices[0].ConfigDeviceInternal).ClientKey = cd.ClientKey;
                        int i = 1;
                        foreach (var configDevice in configDevices.Skip(1)) {
                            i++;
                            ((POSClientConfig)configDevice.ConfigDeviceInternal).ClientKey = cd.ClientKey.Substring(0, cd.ClientKey.Length -3) + "-" + i.ToString().PadLeft(2, '0');
                        }
                    }
                }

                return cd;
            } catch (Exception ex) {
                GlobalGalviren.HandleException(ex);
                // Rethrows as MessageException only in embedded mode with a non-empty string and
                // throwExIfError set; every other failure returns a default configuration with
                // LoadFailed set, so callers can tell it from a real load.
                if (GlobalGalviren.Embedded && string.IsNullOrEmpty(embeddedStrConfig) == false) {
                    if (throwExIfError) {
                        throw new MessageException(Resources.ConfigurationCorrupted);
                    }
                    embeddedStrConfig = "";
                }

                ConfigDriver driver = GetDefaultDriverConfiguration();
                driver.loadFailed = true;
                return driver;
            }
        }

        /// <summary>
        /// Turns XML configuration text into the JSON layout. Json.NET's SerializeXmlNode writes a
        /// lone element as an object. Declaring its json namespace and marking Codes, ConfigDevices
        /// and every ConfigDevice with json:Array="true" makes them arrays even with a single
        /// entry, and the token paths below rely on that. The method has no catch, so malformed XML
        /// or an unexpected shape throws to the caller.
        /// </summary>
        public static string MigrationServerConfig(string xmlDataConfig)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlDataConfig);
            XmlAttribute nmsAttr = doc.CreateAttribute("xmlns", "json", "http://www.w3.org/2000/xmlns/");
            nmsAttr.Value = "http://james.newtonking.com/projects/json";
            doc.DocumentElement.SetAttributeNode(nmsAttr);

            foreach (XmlElement elem in doc.SelectNodes("//ConfigDevices/ConfigDevice/Codes")) {
                XmlAttribute typeAttr = doc.CreateAttribute("json", "Array", "http://james.newtonking.com/projects/json");
                typeAttr.Value = "true";
                elem.SetAttributeNode(typeAttr);
            }

            var configDevicesNode = doc.SelectSingleNode("//ConfigDevices");
            if(configDevicesNode!=null) {
                XmlAttribute cdArrAttr = doc.CreateAttribute("json", "Array", "http://james.newtonking.com/projects/json");
                cdArrAttr.Value = "true";
                configDevicesNode.Attributes.Append(cdArrAttr);
            }

            var cdDevice = doc.SelectNodes("//ConfigDevices/ConfigDevice");
            foreach (XmlElement cdDeviceElem in cdDevice) {
                XmlAttribute cdAttr = doc.CreateAttribute("json", "Array", "http://james.newtonking.com/projects/json");
                cdAttr.Value = "true";
                cdDeviceElem.SetAttributeNode(cdAttr);
            }


            // The XML root becomes a ConfigDriver property; its xsi and xsd namespace declarations
            // come through as @-prefixed properties and are removed, and Version is set to the
            // current layout version.
            var json = JObject.Parse(JsonConvert.SerializeXmlNode((XmlNode)doc));
            var jObject = (JObject)json["ConfigDriver"];
            jObject["@xmlns:xsi"]?.Parent?.Remove();
            jObject["@xmlns:xsd"]?.Parent?.Remove();
            jObject["Version"] = version;

            // Because ConfigDevices and each ConfigDevice were forced to arrays, the device
            // elements sit at ConfigDevices[0].ConfigDevice; with no devices the JSON is returned
            // indented without further changes.
            var list = jObject["ConfigDevices"]?[0]?["ConfigDevice"]?.ToList();
            if (list == null)
                return jObject.ToString(Newtonsoft.Json.Formatting.Indented);

            foreach (var jToken in list) {
                JToken jTokenDevice = null;
                string deviceType = jToken["DeviceType"]?.ToString();
                if (deviceType == null)
                    continue;
                // Each device type names the property that holds its settings, and that property's
                // value replaces ConfigDevice. For the last four types the text of ConfigDevice
                // itself is parsed into a token instead, and an unmapped type leaves ConfigDevice
                // as it is.
                switch (deviceType) {
                    case "ElcomFP": jTokenDevice = jToken["ConfigFPElcom"]; break;
                    case "POSServerClient": jTokenDevice = jToken["ConfigPOSClient"]; break;
                    case "CashPrinter": jTokenDevice = jToken["ConfigCashPrinter"]; break;
                    case "Display": jTokenDevice = jToken["ConfigDisplay"]; break;
                    case "FiskalPRO": jTokenDevice = jToken["ConfigFiskalPRO2"]; break;
                    case "EET": jTokenDevice = jToken["ConfigEETOnline"]; break;
                    case "PayTermEcr": jTokenDevice = jToken["ConfigPayTermEcr"]; break;
                    case "PayTermEcrTB": jTokenDevice = jToken["ConfigPayTermEcrTB"]; break;
                    case "PayFiskalPRO": jTokenDevice = jToken["ConfigPayFiskalPRO"]; break;
                    case "FT5000": jTokenDevice = jToken["ConfigFT5000"]; break;
                    case "PegasEKasa": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                    case "PortosEKasa": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                    case "ElcomReg": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                    case "FT4000B": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                }

                if (jTokenDevice != null) jToken["ConfigDevice"]?.Replace(jTokenDevice);
                // All type-specific properties are then dropped, including ConfigFMVaros and
                // ConfigPegasFM06, which no case copies, so their content does not survive.
                jToken["ConfigFPElcom"]?.Parent?.Remove();
                jToken["ConfigPOSClient"]?.Parent?.Remove();
                jToken["ConfigCashPrinter"]?.Parent?.Remove();
                jToken["ConfigDisplay"]?.Parent?.Remove();
                jToken["ConfigEETOnline"]?.Parent?.Remove();
                jToken["ConfigFiskalPRO2"]?.Parent?.Remove();
                jToken["ConfigPayTermEcr"]?.Parent?.Remove();
                jToken["ConfigPayTermEcrTB"]?.Parent?.Remove();
                jToken["ConfigPayFiskalPRO"]?.Parent?.Remove();
                jToken["ConfigFT5000"]?.Parent?.Remove();
                jToken["ConfigFMVaros"]?.Parent?.Remove();
                jToken["ConfigPegasFM06"]?.Parent?.Remove();

                // XML Codes arrive as an array whose first item wraps one or more string children:
                // no child gives [""], several give their array, and one gives a one-element array
                // holding its text.
                var itmp = jToken["Codes"]?[0]?["string"];
                if (itmp == null) {
                    jToken["Codes"]?.Replace(new JArray(""));
                } else if(itmp is JArray) {
                    jToken["Codes"]?.Replace(itmp);
                }
                else {
                    jToken["Codes"]?.Replace(new JArray(itmp.ToString()));
                }
            }

            // The nested ConfigDevices property is replaced by a flat array of the rewritten
            // devices, added at the end of the object.
            jObject["ConfigDevices"]?.Parent?.Remove();
            JProperty jPropertyConfigDevices = new JProperty("ConfigDevices", list);
            (jObject as JObject).Add(jPropertyConfigDevices);

            // Elements marked xsi:nil="true" serialize as {"@xsi:nil":"true"}; the text
            // replacement turns each into JSON null.
            return jObject.ToString(Newtonsoft.Json.Formatting.None).Replace("{\"@xsi:nil\":\"true\"}", "null");
        }

        /// <summary>
        /// Applies the same per-type rewrite to an embedded configuration that is already JSON,
        /// where ConfigDevices is a flat array. It changes the given JObject in place and returns
        /// it, and leaves Codes untouched. Each device whose type is mapped must have a
        /// ConfigDevice property, since that property is replaced directly.
        /// </summary>
        public static JObject MigrationEmbeddedConfig(JObject jsonDataConfig)
        {

            jsonDataConfig["Version"] = version;

            var list = jsonDataConfig["ConfigDevices"]?.ToList();
            if (list != null)
                foreach (var jToken in list) {
                    JToken jTokenDevice = null;
                    string deviceType = jToken["DeviceType"]?.ToString();
                    if (deviceType == null)
                        continue;
                    switch (deviceType) {
                        case "ElcomFP": jTokenDevice = jToken["ConfigFPElcom"]; break;
                        case "POSServerClient": jTokenDevice = jToken["ConfigPOSClient"]; break;
                        case "CashPrinter": jTokenDevice = jToken["ConfigCashPrinter"]; break;
                        case "Display": jTokenDevice = jToken["ConfigDisplay"]; break;
                        case "FiskalPRO": jTokenDevice = jToken["ConfigFiskalPRO2"]; break;
                        case "EET": jTokenDevice = jToken["ConfigEETOnline"]; break;
                        case "PayTermEcr": jTokenDevice = jToken["ConfigPayTermEcr"]; break;
                        case "PayTermEcrTB": jTokenDevice = jToken["ConfigPayTermEcrTB"]; break;
                        case "PayFiskalPRO": jTokenDevice = jToken["ConfigPayFiskalPRO"]; break;
                        case "FT5000": jTokenDevice = jToken["ConfigFT5000"]; break;
                        case "PegasEKasa": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                        case "PortosEKasa": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                        case "ElcomReg": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                        case "FT4000B": jTokenDevice = JToken.Parse(jToken["ConfigDevice"].ToString()); break;
                    }

                    if (jTokenDevice != null) jToken["ConfigDevice"].Replace(jTokenDevice);
                    jToken["ConfigFPElcom"]?.Parent?.Remove();
                    jToken["ConfigPOSClient"]?.Parent?.Remove();
                    jToken["ConfigCashPrinter"]?.Parent?.Remove();
                    jToken["ConfigDisplay"]?.Parent?.Remove();
                    jToken["ConfigEETOnline"]?.Parent?.Remove();
                    jToken["ConfigFiskalPRO2"]?.Parent?.Remove();
                    jToken["ConfigPayTermEcr"]?.Parent?.Remove();
                    jToken["ConfigPayTermEcrTB"]?.Parent?.Remove();
                    jToken["ConfigPayFiskalPRO"]?.Parent?.Remove();
                    jToken["ConfigFT5000"]?.Parent?.Remove();
                    jToken["ConfigFMVaros"]?.Parent?.Remove();
                    jToken["ConfigPegasFM06"]?.Parent?.Remove();
                }

            return jsonDataConfig;
        }

        /// <summary>
        /// Fallback when nothing could be loaded: the czRs and si factories passed to
        /// Country.MatchCountry build identical configurations, with PomServer on and one active
        /// device of type None holding a single empty code.
        /// </summary>
        private static ConfigDriver GetDefaultDriverConfiguration()
        {
            return Core.Country.MatchCountry<ConfigDriver>(
                czRs: () => new ConfigDriver() {
                    PomServer = true,
                    ConfigDevices = new List<ConfigDevice>() {new ConfigDevice() {
                            Active = true,
                            Codes = new List<string> { "" },
                            DeviceType = DeviceType.None
                        }
                    }
                },
                si: () => new ConfigDriver() {
                    PomServer = true,
                    ConfigDevices = new List<ConfigDevice>() {new ConfigDevice() {
                            Active = true,
                            Codes = new List<string> { "" },
                            DeviceType = DeviceType.None
                        }
                    }
                }
            );
        }

        /// <summary>
        /// The current layout's version, stamped by the migrations and reported by GetVersion.
        /// Each instance keeps the version it was loaded with.
        /// </summary>
        private static string version = "1.3.0.0";
        /// <summary>
        /// Json.NET sets Version from the stored text when present, so this initialiser only
        /// decides the value for a configuration without a Version key or one built in code.
        /// </summary>
        private string storedVersion = version;

        public static ConfigDriver Load(bool throwExIfError, string embeddedStrConfig)
        {
            // Reads from ConfigFileFullName, which is resolved even in embedded mode although the
            // embedded branches ignore the path.
            return Load(ConfigFileFullName, throwExIfError, embeddedStrConfig);
        }

        public void Save(string filePath)
        {
            // Mirrors Load: in embedded mode, unless TestModeUseFile is set, the JSON goes into
            // EmbeddedStrConfig and nothing is written to disk.
            if (TestModeUseFile == false && GlobalGalviren.Embedded) {
                EmbeddedStrConfig = JsonConvert.SerializeObject(this);
                return;
            }

            FileInfo fi = new FileInfo(filePath);

            if (!fi.Directory.Exists) {
                fi.Directory.Create();
            }

            // A forced KelpDBGuid from GlobalGalviren replaces the stored one before writing; this
            // happens only on the file path, because the embedded branch has already returned.
            if (!string.IsNullOrEmpty(GlobalGalviren.ForceKelpDBGuidInConfig)) {
                KelpDBGuid = GlobalGalviren.ForceKelpDBGuidInConfig;
            }
            //Serialize
            using (StreamWriter file = File.CreateText(filePath)) {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, this);
            }
        }

        public void Save()
        {
            Save(ConfigFileFullName);
        }

        #region Properties

        public bool CreateOutputFile
        {
            get { return createOutputFile; }
            set { createOutputFile = value; }
        }

        public Uri POSServerUrl {
            get {
                UriBuilder u = new UriBuilder(Uri.UriSchemeNetTcp, POSServerIP, POSServerPort, "/lorviTo/POSServer");
                return u.Uri;
            }
        }

        public string POSServerIP
        {
            get { return posServerIP; }
            set { posServerIP = value; }
        }

        public int POSServerPort
        {
            get { return posServerPort; }
            set { posServerPort = value; }
        }

        public string ClientKey
        {
            get { return clientKey; }
            set { clientKey = value; }
        }

        /// <summary>
        /// Fixed on first read: an explicit value wins, else ClientKey, else a new GUID. The result
        /// is cached, so later ClientKey changes do not reach it. Serialization reads this
        /// property, so Save stores a generated GUID and it stays the same across reloads.
        /// </summary>
        public string ServerClientKey {
            get {
                if (string.IsNullOrEmpty(serverClientKey)) {
                    if (string.IsNullOrEmpty(ClientKey) == false) {
                        serverClientKey = ClientKey;
                    } else {
                        serverClientKey = Guid.NewGuid().ToString();
                    }
                }
                return serverClientKey;
            }
            set {
                serverClientKey = value;
            }
        }

        public bool POSServer
        {
            get { return posServer; }
            set { posServer = value; }
        }

        public bool PomServer {
            get {
                return pomServer;
            }
            set {
                pomServer = value;
            }
        }

        public string PomServerUrl { get; set; }

        public string PomAccessToken { get; set; }


        public bool MirovikServer
        {
            get { return mirovikServer; }
            set { mirovikServer = value; }
        }

        public string MirovikServerUrl { get; set; }
        public string MirovikDestinationGroup { get; set; }
        public int MirovikClientReconnectIntervalMs { get; set; }

        public bool FileServer
        {
            get { return fileServer; }
            set { fileServer = value; }
        }

        public bool FileWatcher
        {
            get { return fileWatcher; }
            set { fileWatcher = value; }
        }

        public bool AutoRun
        {
            get
            {
                return autoRun;
            }
            set { autoRun = value; }
        }

        /// <summary>
        /// Defaults to GetFilePath("Successful") when never set and is trimmed on every read; the
        /// setter calls ToString, so it needs a non-null value. The Failed and Working folders
        /// below follow the same pattern.
        /// </summary>
        public string SuccessfulFolderPath
        {
            get
            {
                if (successfulFolderPath == null) {
                    successfulFolderPath = GlobalGalviren.GetFilePath("Successful");
                }
                return successfulFolderPath.Trim();
            }
            set { successfulFolderPath = value.ToString(); }
        }

        public string AdminPassword
        {
            get
            {
                return adminPassword.Trim();
            }
            set { adminPassword = value.ToString(); }
        }

        public string UserPassword
        {
            get
            {
                return userPassword;
            }
            set { userPassword = value; }

        }

        public string FailedFolderPath
        {
            get
            {
                if (failedFolderPath == null) {
                    failedFolderPath = GlobalGalviren.GetFilePath("Failed");
                }
                return failedFolderPath.Trim();
            }
            set { failedFolderPath = value.ToString(); }

        }

        public string WorkingFolderPath
        {
            get
            {
                if (workingFolderPath == null) {
                    workingFolderPath = GlobalGalviren.GetFilePath("Working");
                }
                    
                return workingFolderPath.Trim();
            }
            set { workingFolderPath = value.ToString(); }

        }

        public int FileCodePage
        {
            get { return fileCodePage; }
            set { fileCodePage = value; }
        }

        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        public int RepeatNo
        {
            get { return repeatNo; }
            set { repeatNo = value; }
        }

        public int RepeatTimeout
        {
            get { return repeatTimeout; }
            set { repeatTimeout = value; }

        }

        public bool TryIcon
        {
            get { return tryIcon; }
            set { tryIcon = value; }
        }

        public bool DisableCommandFile
        {
            get { return disableCommandFile; }
            set { disableCommandFile = value; }
        }

        public bool IsFirstRun
        {
            get { return isFirstRun; }
            set { isFirstRun = value; }
        }

        /// <summary>
        /// Trimmed on read; the setter calls ToString and so needs a non-null value.
        /// </summary>
        public string CurrentVersionApp
        {
            get
            {
                return currentVerionApp.Trim();
            }
            set { currentVerionApp = value.ToString(); }
        }
        
        public bool BalloonEnabled
        {
            get
            {
                return balloonEnabled;
            }
            set { balloonEnabled = value; }
        }

        public bool AutomaticPortControl
        {
            get { return automaticPortControl; }
            set { automaticPortControl = value; }
        }

        public bool Log
        {
            get
            {
                return log;
            }
            set { log = value; }
        }

        public bool LogBills { get; set; }
        public bool LogAllCommands { get; set; }

        public GalvirenBillType BillType
        {
            get
            {
                return billType;
            }
            set { billType = value; }
        }

        public bool AllowReports {
            get {
                return allowReports;
            }
            set {
                allowReports = value;
            }
        }

        public bool CheckAutoUpdate
        {
            get
            {
                return checkAutoUpdate;
            }
            set
            {
                checkAutoUpdate = value;
            }
        }

        public bool AllowUserFunctions
        {
            get { return allowUserFunctions; }
            set { allowUserFunctions = value; }
        }

        public bool PrintCopyLastBillAuto
        {
            get {
                return printCopyLastBillAuto;
            }
            set {
                printCopyLastBillAuto = value;
            }
        }

        public bool DeleteReturnFile
        {
            get { return deleteReturnFile; }
            set { deleteReturnFile = value; }
        }

        public bool KeepSerialPortOpen
        {
            get { return keepSerialPortOpen; }
            set { keepSerialPortOpen = value; }
        }

        /// <summary>
        /// Created on first read, so neither callers nor the serializer ever see null here.
        /// </summary>
        public ConfigEmbedded Embedded
        {
            get
            {
                if (embedded == null) {
                    embedded = new ConfigEmbedded();
                }
                return embedded;
            }
            set
            {
                embedded = value;
            }
        }

        public bool ShowLogs
        {
            get { return showLogs; }
            set { showLogs = value; }
        }

        public bool LoadFailed {
            get {
                return loadFailed;
            }
            set {
                loadFailed = value;
            }
        }

        public string Version {
            get {
                return storedVersion;
            }
            set {
                storedVersion = value;
            }
        }

        /// <summary>
        /// Returns the static layout version, which can differ from Version of a configuration
        /// loaded from text stamped with another version.
        /// </summary>
        public static string GetVersion()
        {
            return version;
        }

        public bool AllowChangeAppDataFolder {
            get {
                return false;
            }
            set {
                allowChangeAppDataFolder = value;
            }
        }

        public string AppDataFolderPath { get; set; }
        public bool AllowUserTestSale { get; set; }
        public List<ConfigDevice> ConfigDevices { get; set; }
        public bool OpenDrawerBeforeSale { get; set; }
        public string KelpDBGuid { get; set; }

        #endregion

    }
}
