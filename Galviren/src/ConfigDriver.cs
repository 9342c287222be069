/*
 * Holds the driver configuration and moves it between JSON storage and memory. Load builds an
 * instance from a file, an embedded JSON string or a JObject, and when reading fails it falls back
 * to a built-in default with LoadFailed set. Save writes the instance back, but first checks that
 * it would not replace a stored device list with an empty one. Both directions use the shared
 * static Settings, whose contract resolver and default-value rules decide which members reach the
 * JSON. GlobalGalviren.Embedded, overridden by TestModeUseFile, chooses between the file at
 * ConfigFileFullName and the in-memory EmbeddedStrConfig text. Two migration methods rewrite older
 * XML or JSON layouts into the current device shape and stamp the current version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Galviren.Core;
using Galviren.Devices.ServerService;
using Tools;
using Tools.ConvertObjects;

namespace Galviren
{
    /// <summary>
    /// Most properties pair a field initializer with an equal DefaultValue attribute. With
    /// DefaultValueHandling.Ignore, unchanged settings are left out of the saved JSON, and a
    /// missing key on load leaves the initializer value in place.
    /// </summary>
    public class ConfigDriver
    {
        /// <summary>
        /// Applies to every type serialized with Settings, not only ConfigDriver. It hides four
        /// helper members by name and keeps empty lists and empty strings out of the output.
        /// </summary>
        public class ConfigGalvirenContractResolver : DefaultContractResolver
        {

            /// <summary>
            /// Json.NET caches contracts inside a resolver instance, so one shared instance avoids
            /// rebuilding them on every Load and Save.
            /// </summary>
            public static readonly ConfigGalvirenContractResolver Singleton = new ConfigGalvirenContractResolver();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                // Starts from the default contract and changes only Ignored and ShouldSerialize,
                // so names, converters and DefaultValue attributes stay as Json.NET built them.
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Matching is on the JSON property name. A member on any type with one of these
                // four names is dropped, including a member renamed to one of them with
                // JsonProperty.
                if (property.PropertyName == "CustomProperties" || property.PropertyName == "ExpandableString" || property.PropertyName == "Expandable" || property.PropertyName == "DynamicAttributeManager")
                {
                    // Ignored stops both reading and writing of the member; the ShouldSerialize
                    // override also blocks writing.
                    property.Ignored = true;
                    property.ShouldSerialize = (instance) => false;
                }
                else if (property.PropertyType == typeof(List<string>))
                {
                    // String lists are written only when they hold at least one item. A null or
                    // empty list leaves the key out, so on load the member keeps its initial
                    // value. A Codes list of one empty string still counts as one item and is
                    // written.
                    property.ShouldSerialize = (instance) =>
                    {
                        List<string> list = (List<string>)property.ValueProvider.GetValue(instance);
                        return list != null && list.Count > 0;
                    };
                }
                else if (property.PropertyType == typeof(List<ConfigDevice>))
                {
                    // An empty device list is omitted from the output. This is why both Load
                    // overloads replace a missing or empty list with a new empty one instead of
                    // relying on the JSON.
                    property.ShouldSerialize = (instance) =>
                    {
                        List<ConfigDevice> prop = (List<ConfigDevice>)property.ValueProvider.GetValue(instance);
                        return prop != null && prop.Count > 0;
                    };
                }
                else if (property.PropertyType == typeof(string) && property.DefaultValue == null)
                {
                    // Covers strings with no DefaultValue or DefaultValue(null), such as ClientKey
                    // or Version. Empty strings are omitted as well as nulls, so an empty value
                    // loads back as null or as the field initializer.
                    property.ShouldSerialize = (instance) => !string.IsNullOrEmpty((string)property.ValueProvider.GetValue(instance));
                }
                return property;
            }
        }

        /// <summary>
        /// Used by Load(string...) and SaveCore. NullValueHandling.Ignore and
        /// DefaultValueHandling.Ignore keep nulls and default-equal values out of the output, and
        /// null values are skipped when reading. MetadataPropertyHandling.Ignore turns $-prefixed
        /// keys into ordinary data. DateParseHandling.None keeps date-looking text as strings until
        /// a DateTime member needs one; the IsoDateTimeConverter then parses it and treats text
        /// without an offset as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            ContractResolver = ConfigGalvirenContractResolver.Singleton,
            Converters = { new IsoDateTimeConverter() { DateTimeStyles = DateTimeStyles.AssumeUniversal } }
        };

        /// <summary>
        /// Holds only the file name; ConfigFileFullName turns it into a full path through
        /// GlobalGalviren.GetFilePath.
        /// </summary>
        private static string configFileRawName = "POSManagerConfigServer.json";
        /// <summary>
        /// Získa cestu ku konfiguračnému súboru
        /// </summary>
        static public string ConfigFileRawName
        {
            get
            {
                return configFileRawName;
            }
            set
            {
                configFileRawName = value;
            }
        }
        /// <summary>
        /// Získa kompletnú cestu ku konfiguračnému súboru
        /// </summary>
        static string configFileFullName = null;
        /// <summary>
        /// The full path is resolved on first read and cached. After that, changing
        /// ConfigFileRawName has no effect until this property is set to null, which makes the next
        /// read resolve the raw name again.
        /// </summary>
        static public string ConfigFileFullName
        {
            get
            {
                if (configFileFullName == null)
                {
                    configFileFullName = GlobalGalviren.GetFilePath(ConfigFileRawName);
                }
                return configFileFullName;
            }
            set
            {
                configFileFullName = value;
            }
        }

        private string embeddedStrConfig;
        /// <summary>
        /// In embedded mode this holds the whole configuration as JSON text: SaveCore writes here
        /// instead of to disk, and CountSavedDevices reads from here. The three ignore attributes
        /// keep it out of XML, JSON and data-contract output, so the serialized text never contains
        /// a copy of itself.
        /// </summary>
        [XmlIgnore]
        [JsonIgnoreAttribute]
        [IgnoreDataMember]
        public string EmbeddedStrConfig
        {
            get
            {
                return embeddedStrConfig;
            }
            set
            {
                embeddedStrConfig = value;
            }
        }

        /// <summary>
        /// Static and shared by all instances. When true, the embedded-source branches in
        /// Load(string...), CountSavedDevices and SaveCore are skipped and the file path is used,
        /// even with GlobalGalviren.Embedded set.
        /// </summary>
        static bool testModeUseFile = false;
        public static bool TestModeUseFile
        {
            get
            {
                return testModeUseFile;
            }
            set
            {
                testModeUseFile = value;
            }
        }

        /// <summary>
        /// Converts an already parsed JObject. ToObject(Type) is not given Settings, so the
        /// resolver, ignore rules and date converter above do not apply on this path. A null result
        /// becomes the default configuration. A null or empty ConfigDevices becomes a new empty
        /// list, so callers can iterate without null checks. A null JObject throws inside the try
        /// and ends in the catch.
        /// </summary>
        public static ConfigDriver Load(bool throwExIfError, JObject embeddedStrConfig)
        {
            try
            {
                ConfigDriver result = embeddedStrConfig.ToObject(typeof(ConfigDriver)) as ConfigDriver;
                if (result == null)
                {
                    result = GetDefaultDriverConfiguration();
                }
                result.LoadFailed = false;

                if (result.ConfigDevices == null || result.ConfigDevices.Count < 1)
                {
                    result.ConfigDevices = new List<ConfigDevice>();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Every failure is reported first; after that the method either throws a
                // MessageException or returns defaults.
                GlobalGalviren.HandleException(ex);
                // The method throws only in embedded mode, with a JObject supplied and
                // throwExIfError true. Any other failure returns a fresh default configuration
                // with LoadFailed set, so callers must check LoadFailed to tell a fallback from a
                // real load.
                if (GlobalGalviren.Embedded && embeddedStrConfig != null)
                {
                    if (throwExIfError == true)
                    {
                        throw new MessageException(Properties.Resources.ConfigurationCorrupted);
                    }
                }
                ConfigDriver defaultConfig = GetDefaultDriverConfiguration();
                defaultConfig.loadFailed = true;
                return defaultConfig;
            }
        }

        /// <summary>
        /// Načíta konfiguračný súbor a spraví sebe sameho inicializáciu z tohto obsahu.
        /// </summary>
        /// <param name="filePath">Cesta k súboru</param>
        /// <param name="throwExIfError">Či sa má v prípade chyby vyvolať výnimka alebo či sa má aplikácia snažiť poskytnúť defaultné hodnoty inicializácie</param>
        /// <returns>Inicializovaný objekt ConfigDriver</returns>
        static public ConfigDriver Load(string filePath, bool throwExIfError, string embeddedStrConfig)
        {
            try
            {
                // Chooses one source in this priority order: embedded mode with no string, then
                // the embedded string, then an existing file, then the given string when the file
                // is missing. If none applies, jsonDataConfig stays null.
                object jsonDataConfig = null;
                // Embedded mode without a string gives null here. The default configuration is
                // then returned with LoadFailed false, so this case does not count as a failure.
                if (TestModeUseFile == false && GlobalGalviren.Embedded && string.IsNullOrEmpty(embeddedStrConfig))
                {
                    jsonDataConfig = null;
                }
                else if (TestModeUseFile == false && GlobalGalviren.Embedded)
                {
                    // Read with Settings. The raw text is logged only while the EmbeddedConfigLoad
                    // debug parameter is on.
                    jsonDataConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigDriver>(embeddedStrConfig, Settings);
                    if (GlobalGalviren.IsDebugParams("EmbeddedConfigLoad"))
                    {
                        GlobalGalviren.ServerManager.LogAction("Initialise embedded:");
                        GlobalGalviren.ServerManager.LogAction(embeddedStrConfig);
                    }
                }
                else if (File.Exists(filePath))
                {
                    string fileData = File.ReadAllText(filePath);
                    // A file holding only whitespace throws instead of producing an empty
                    // configuration. The catch then returns defaults with LoadFailed true rather
                    // than defaults that look like a successful load.
                    if (string.IsNullOrWhiteSpace(fileData))
                    {
                        throw new InvalidDataException($"Konfiguracny subor je prazdny (pravdepodobne nedokonceny zapis): {filePath}");
                    }
                    jsonDataConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigDriver>(fileData, Settings);
                    // Writes only to debug output, with a local-time stamp.
                    System.Diagnostics.Debug.WriteLine($"{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff")}: Čítam JSON konfiguráciu z {filePath}");
                }
                else if (string.IsNullOrEmpty(embeddedStrConfig) == false)
                {
                    // Reached outside embedded mode, or in test mode, when no file exists at
                    // filePath but a string was passed.
                    jsonDataConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigDriver>(embeddedStrConfig, Settings);
                }

                // The as-cast lets a null deserialization, for example from the JSON text null,
                // fall through to the defaults below.
                ConfigDriver result = jsonDataConfig as ConfigDriver;

                if (result == null)
                {
                    result = GetDefaultDriverConfiguration();
                }
                result.LoadFailed = false;

                if (result.ConfigDevices == null || result.ConfigDevices.Count < 1)
                {
                    result.ConfigDevices = new List<ConfigDevice>();
                }
                else if (GlobalGalviren.Embedded && string.IsNullOrEmpty(result.ClientKey) == false)
                {
                    // Keeps list order and selects only POSServerClient devices whose inner config
                    // is a POSClientConfig with CommClientType.MessagingServer and
                    // IsClientKeyInitialized false. Other devices and clients that already have a
                    // key are left unchanged.
                    List<ConfigDevice> clientsInit = result.ConfigDevices.Where(x => x.DeviceType == DeviceType.POSServerClient && x.ConfigDeviceInternal is Galviren.Devices.ServerService.POSClientConfig && (x.ConfigDeviceInternal as Galviren.Devices.ServerService.POSClientConfig).ClientType == CommClientType.MessagingServer && !(x.ConfigDeviceInternal as Galviren.Devices.ServerService.POSClientConfig).IsClientKeyInitialized).ToList();
                    if (clientsInit.Count > 0)
                    {// spracuje sa iba první Server/Clien cievoje nezadané ID bude generované
                        (clientsInit[0].ConfigDeviceInternal as Galviren.Devices.ServerService.POSClientConfig).ClientKey = result.ClientKey;

                        // The first selected client takes ClientKey unchanged. Each later client
                        // takes ClientKey minus its last three characters, then a hyphen and a
                        // counter padded to two digits, starting at 02. Example: with ClientKey
                        // ABCDEFGH-01, the second and third clients get ABCDEFGH-02 and
                        // ABCDEFGH-03. A counter of 100 would print as three digits. A ClientKey
                        // shorter than three characters makes Substring throw, which ends in the
                        // catch and the defaults.
                        int x = 1;
                        foreach (Galviren.ConfigDevice item in clientsInit.Skip(1))
                        {
                            x++;
                            (item.ConfigDeviceInternal as Galviren.Devices.ServerService.POSClientConfig).ClientKey = result.ClientKey.Substring(0, result.ClientKey.Length - 3) + "-" + x.ToString().PadLeft(2, '0');
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex);
                // Same rule as the JObject overload, except that a null or empty embedded string
                // never leads to the throw.
                if (GlobalGalviren.Embedded && string.IsNullOrEmpty(embeddedStrConfig) == false)
                {
                    if (throwExIfError == true)
                    {
                        throw new MessageException(Properties.Resources.ConfigurationCorrupted);
                    }
                    embeddedStrConfig = "";
                }
                ConfigDriver defaultConfig = GetDefaultDriverConfiguration();
                defaultConfig.loadFailed = true;
                return defaultConfig;
            }
        }

        /// <summary>
        /// Converts an older XML configuration into JSON text. Json.NET's XML conversion turns a
        /// single child element into an object and only repeated elements into arrays. To give
        /// Codes, ConfigDevices and each ConfigDevice the same shape with one element or many, they
        /// are first marked with the json:Array attribute.
        /// </summary>
        static public string MigrationServerConfig(string xmlDataConfig)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws on malformed XML. Nothing here catches it, so the caller receives the
            // exception.
            xmlDoc.LoadXml(xmlDataConfig);
            // Declares the json prefix on the root, bound to the namespace Json.NET reads its
            // Array attribute from. The attributes added below are then treated as instructions
            // and not written out as data.
            XmlAttribute attrib = xmlDoc.CreateAttribute("xmlns", "json", "http://www.w3.org/2000/xmlns/");
            attrib.Value = "http://james.newtonking.com/projects/json";
            xmlDoc.DocumentElement.SetAttributeNode(attrib);

            //nastavenie polu na pole
            foreach (XmlElement node in xmlDoc.SelectNodes("//ConfigDevices/ConfigDevice/Codes"))
            {
                attrib = xmlDoc.CreateAttribute("json", "Array", "http://james.newtonking.com/projects/json");
                attrib.Value = "true";
                node.SetAttributeNode(attrib);
            }

            //pole s jednoprvkovými poľami nefunguje lebo ignoruje tag s prvým polom
            XmlNode node_ConfigDevices = xmlDoc.SelectSingleNode("//ConfigDevices");
            // ConfigDevices itself is also forced into an array. This is why the device list is
            // later read at ConfigDevices[0].ConfigDevice.
            if (node_ConfigDevices != null)
            {
                attrib = xmlDoc.CreateAttribute("json", "Array", "http://james.newtonking.com/projects/json");
                attrib.Value = "true";
                node_ConfigDevices.Attributes.Append(attrib);
            }

            // Marking each ConfigDevice keeps a one-device configuration as a one-element array,
            // so the loop below always receives a list.
            foreach (XmlElement node in xmlDoc.SelectNodes("//ConfigDevices/ConfigDevice"))
            {
                attrib = xmlDoc.CreateAttribute("json", "Array", "http://james.newtonking.com/projects/json");
                attrib.Value = "true";
                node.SetAttributeNode(attrib);
            }

            // Keeps only the content under the ConfigDriver root element. A different root name
            // leaves appConfig null, and the following indexing throws.
            JToken appConfig = JObject.Parse(JsonConvert.SerializeXmlNode(xmlDoc))["ConfigDriver"];
            // Root attributes come out as @-prefixed properties; the xsi and xsd namespace
            // declarations are removed so they do not reach the configuration.
            appConfig["@xmlns:xsi"]?.Parent?.Remove();
            appConfig["@xmlns:xsd"]?.Parent?.Remove();
            // Stamps the current layout version, so an instance read from this output reports it
            // in Version.
            appConfig["Version"] = version;

            // A missing ConfigDevices or ConfigDevice gives null here. Only the namespace cleanup
            // and version stamp then apply, and the result is returned indented.
            List<JToken> configDevices = appConfig["ConfigDevices"]?[0]?["ConfigDevice"]?.ToList();
            if (configDevices != null)
            {
                foreach (JToken device in configDevices)
                {
                    JToken config = null;
                    string deviceType = device["DeviceType"]?.ToString();
                    // Devices with no DeviceType are skipped and left exactly as converted.
                    if (deviceType == null)
                    {
                        continue;
                    }
                    // Older layouts kept each type's settings in a separately named element, and
                    // the matching element becomes the new ConfigDevice value. For the four types
                    // that already used ConfigDevice, its text is parsed again: a string holding
                    // JSON becomes structured JSON, and an object becomes a fresh copy. Unlisted
                    // types keep ConfigDevice as it is.
                    switch (deviceType)
                    {
                        case "ElcomFP":
                            config = device["ConfigFPElcom"];
                            break;
                        case "POSServerClient":
                            config = device["ConfigPOSClient"];
                            break;
                        case "CashPrinter":
                            config = device["ConfigCashPrinter"];
                            break;
                        case "Display":
                            config = device["ConfigDisplay"];
                            break;
                        case "FiskalPRO":
                            config = device["ConfigFiskalPRO2"];
                            break;
                        case "EET":
                            config = device["ConfigEETOnline"];
                            break;
                        case "PayTermEcr":
                            config = device["ConfigPayTermEcr"];
                            break;
                        case "PayTermEcrTB":
                            config = device["ConfigPayTermEcrTB"];
                            break;
                        case "PayFiskalPRO":
                            config = device["ConfigPayFiskalPRO"];
                            break;
                        case "FT5000":
                            config = device["ConfigFT5000"];
                            break;
                        case "PegasEKasa":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        case "PortosEKasa":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        case "ElcomReg":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        case "FT4000B":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        default:
                            break;
                    }
                    if (config != null)
                    {
                        // Replace acts only when a ConfigDevice key already exists. The legacy key
                        // that supplied the value is deleted by the cleanup below.
                        device["ConfigDevice"]?.Replace(config);
                    }
                    // Every legacy per-type key is removed from each device that has a DeviceType,
                    // whatever its type. This includes ConfigFMVaros and ConfigPegasFM06, which no
                    // case maps, so their content is dropped.
                    device["ConfigFPElcom"]?.Parent?.Remove();
                    device["ConfigPOSClient"]?.Parent?.Remove();
                    device["ConfigCashPrinter"]?.Parent?.Remove();
                    device["ConfigDisplay"]?.Parent?.Remove();
                    device["ConfigEETOnline"]?.Parent?.Remove();
                    device["ConfigFiskalPRO2"]?.Parent?.Remove();
                    device["ConfigPayTermEcr"]?.Parent?.Remove();
                    device["ConfigPayTermEcrTB"]?.Parent?.Remove();
                    device["ConfigPayFiskalPRO"]?.Parent?.Remove();
                    device["ConfigFT5000"]?.Parent?.Remove();
                    device["ConfigFMVaros"]?.Parent?.Remove();
                    device["ConfigPegasFM06"]?.Parent?.Remove();

                    // After conversion, Codes is an array holding one object whose string property
                    // is either a single value or an array of values. Example: one string element
                    // A gives an array with an object whose string is A, and the result is an
                    // array of A. Two elements A and B give an object whose string is the array A,
                    // B, which is used directly. An empty or missing Codes becomes an array with
                    // one empty string, like the default device.
                    JToken codes = ((device["Codes"] as JArray)?.FirstOrDefault() as JObject)?["string"];
                    if (codes == null)
                    {
                        device["Codes"] = new JArray("");
                    }
                    else if (codes is JArray)
                    {
                        device["Codes"]?.Replace(codes);
                    }
                    else
                    {
                        device["Codes"]?.Replace(new JArray(codes.ToString()));
                    }
                }
                // The old wrapper, an array holding an object with a ConfigDevice array, is
                // replaced by a flat ConfigDevices array of the rewritten devices. That flat shape
                // is what the ConfigDevices property reads.
                appConfig["ConfigDevices"]?.Parent?.Remove();
                JProperty newProp = new JProperty("ConfigDevices", configDevices);
                (appConfig as JObject).Add(newProp);
                // Elements marked xsi:nil come out as objects holding only the @xsi:nil attribute,
                // and this exact text replacement turns each one into JSON null. Only this path
                // applies the replacement and returns compact text; the no-device path returns
                // indented text.
                return appConfig.ToString(Newtonsoft.Json.Formatting.None).Replace("{\"@xsi:nil\":\"true\"}", "null");
            }
            return appConfig.ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Applies the same per-type device rewrite to JSON that already has a flat ConfigDevices
        /// array, and stamps the current version. The given JObject is edited in place and the same
        /// instance is returned. Codes are not changed on this path.
        /// </summary>
        static public JObject MigrationEmbeddedConfig(JObject jsonDataConfig)
        {
            jsonDataConfig["Version"] = version;
            // ToList takes a snapshot of the devices before the loop. The tokens are the ones
            // inside jsonDataConfig, so each edit changes the input. A missing ConfigDevices skips
            // the loop, and only the version changes.
            List<JToken> configDevices = jsonDataConfig["ConfigDevices"]?.ToList();
            if (configDevices != null)
            {
                foreach (JToken device in configDevices)
                {
                    JToken config = null;
                    string deviceType = device["DeviceType"]?.ToString();
                    if (deviceType == null)
                    {
                        continue;
                    }
                    switch (deviceType)
                    {
                        case "ElcomFP":
                            config = device["ConfigFPElcom"];
                            break;
                        case "POSServerClient":
                            config = device["ConfigPOSClient"];
                            break;
                        case "CashPrinter":
                            config = device["ConfigCashPrinter"];
                            break;
                        case "Display":
                            config = device["ConfigDisplay"];
                            break;
                        case "FiskalPRO":
                            config = device["ConfigFiskalPRO2"];
                            break;
                        case "EET":
                            config = device["ConfigEETOnline"];
                            break;
                        case "PayTermEcr":
                            config = device["ConfigPayTermEcr"];
                            break;
                        case "PayTermEcrTB":
                            config = device["ConfigPayTermEcrTB"];
                            break;
                        case "PayFiskalPRO":
                            config = device["ConfigPayFiskalPRO"];
                            break;
                        case "FT5000":
                            config = device["ConfigFT5000"];
                            break;
                        case "PegasEKasa":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        case "PortosEKasa":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        case "ElcomReg":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        case "FT4000B":
                            config = JToken.Parse(device["ConfigDevice"].ToString());
                            break;
                        default:
                            break;
                    }
                    if (config != null)
                    {
                        device["ConfigDevice"].Replace(config);
                    }
                    // Removes the legacy keys from each typed device, including the two that no
                    // case maps.
                    device["ConfigFPElcom"]?.Parent?.Remove();
                    device["ConfigPOSClient"]?.Parent?.Remove();
                    device["ConfigCashPrinter"]?.Parent?.Remove();
                    device["ConfigDisplay"]?.Parent?.Remove();
                    device["ConfigEETOnline"]?.Parent?.Remove();
                    device["ConfigFiskalPRO2"]?.Parent?.Remove();
                    device["ConfigPayTermEcr"]?.Parent?.Remove();
                    device["ConfigPayTermEcrTB"]?.Parent?.Remove();
                    device["ConfigPayFiskalPRO"]?.Parent?.Remove();
                    device["ConfigFT5000"]?.Parent?.Remove();
                    device["ConfigFMVaros"]?.Parent?.Remove();
                    device["ConfigPegasFM06"]?.Parent?.Remove();
                }
            }
            return jsonDataConfig;
        }



        /// <summary>
        /// Získa defaultnú inicializáciu pre ConfigDriver
        /// </summary>
        /// <returns>Defaultná inicializácia ConfigDriver</returns>
        static private ConfigDriver GetDefaultDriverConfiguration()
        {
            // Country.MatchCountry receives one builder per branch, and both build the same value:
            // PomServer on and a single active device of DeviceType.Unknow with one empty code.
            // Because that list has one entry, Load keeps it instead of swapping in an empty list,
            // and saving the defaults passes the empty-list check in Save.
            return Galviren.Core.Country.MatchCountry(
            () =>
            {
                return new ConfigDriver()
                {
                    PomServer = true,
                    ConfigDevices = new List<ConfigDevice>() { new ConfigDevice() { Active = true, Codes = new List<string> { "" }, DeviceType = DeviceType.Unknow } }
                };
            },
            () =>
            {
                return new ConfigDriver()
                {
                    PomServer = true,
                    ConfigDevices = new List<ConfigDevice>() { new ConfigDevice() { Active = true, Codes = new List<string> { "" }, DeviceType = DeviceType.Unknow } }
                };
            }
            );
        }

        /// <summary>
        /// Načíta konfiguračný súbor a spraví sebe sameho inicializáciu z tohto obsahu.
        /// </summary>
        /// <param name="filePath">Cesta k súboru</param>
        /// <param name="throwExIfError">Či sa má v prípade chyby vyvolať výnimka alebo či sa má aplikácia snažiť poskytnúť defaultné hodnoty inicializácie</param>
        /// <returns>Inicializovaný objekt ConfigDriver</returns>
        static public ConfigDriver Load(bool throwExIfError = false, string embeddedStrConfig = null)
        {
            // Reads from ConfigFileFullName, which resolves the path on first use even when the
            // embedded string is the source actually read.
            return Load(ConfigFileFullName, throwExIfError, embeddedStrConfig);
        }

        public void Save(string filePath)
        {
            // Passes false, so the empty-list check stays active.
            Save(filePath, false);
        }

        /// <summary>
        /// Uloží daný objekt do kofig súboru
        /// Save prebehne len pokud nie je manuálne ukladenie s prazdnymi device
        /// a zaroven pokud je config load z konfiguráku
        /// </summary>
        /// <param name="filePath">Cesta k súboru na zapísanie</param>
        public void Save(string filePath, bool allowEmptyDevices)
        {
            // Saving a null or empty device list goes ahead only when the caller allows it or
            // nothing is stored yet. CountSavedDevices returns the stored count, 0 when nothing is
            // stored, or -2 when the stored data cannot be parsed, and any non-zero result cancels
            // the save. Example: two devices on disk and an empty list in memory give 2, so an
            // error is logged and the file stays as it was.
            if (allowEmptyDevices == false && (ConfigDevices == null || ConfigDevices.Count < 1))
            {
                int savedDevicesCount = CountSavedDevices(filePath);
                if (savedDevicesCount != 0)
                {
                    try
                    {
                        // A negative count selects the wording for stored data that cannot be
                        // read; a positive count is printed in the message.
                        GlobalGalviren.HandleMessage(
                                TraceEventType.Error,
                                $"Konfiguracia sa NEULOZILA: zoznam zariadeni je prazdny, ale ulozena konfiguracia {(savedDevicesCount > 0 ? $"ma {savedDevicesCount} zariadeni" : "sa neda precitat, takze nevieme, ci je prazdna")}. Povodny subor ostal nedotknuty ({filePath}).",
                                false
                            );
                    }
                    catch (Exception)
                    {
                        // best-effort log; nezachovavat exception zo Save
                    }
                    // Returns without telling the caller, so the log entry is the only sign that
                    // nothing was written.
                    return;
                }
            }
            SaveCore(filePath);
        }

        /// <summary>
        /// Reads what a save would overwrite: EmbeddedStrConfig in embedded mode, otherwise the
        /// file. No path, a missing file or blank content count as 0 so a first save can proceed. A
        /// root whose ConfigDevices is missing or not an array also counts as 0. Any parse error,
        /// including a root that is not a JSON object, returns -2.
        /// </summary>
        private int CountSavedDevices(string filePath)
        {
            try
            {
                string raw;
                if (TestModeUseFile == false && GlobalGalviren.Embedded)
                {
                    raw = EmbeddedStrConfig;
                }
                else
                {
                    if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                        return 0;
                    raw = File.ReadAllText(filePath);
                }
                if (string.IsNullOrWhiteSpace(raw))
                    return 0;
                JObject root = JObject.Parse(raw);
                JArray devices = root["ConfigDevices"] as JArray;
                return devices == null ? 0 : devices.Count;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        private void SaveCore(string filePath)
        {
            // In embedded mode the method ends after replacing EmbeddedStrConfig with the
            // serialized text. No file is touched, and the KelpDBGuid override below is not
            // applied.
            if (TestModeUseFile == false && GlobalGalviren.Embedded)
            {
                EmbeddedStrConfig = JsonConvert.SerializeObject(this, typeof(ConfigDriver), Settings);
                return;
            }
            FileInfo info = new FileInfo(filePath);
            // Creates the target folder first so the temporary file can be created next to the
            // target.
            if (info.Directory.Exists == false)
            {
                info.Directory.Create();
            }
            // A non-empty GlobalGalviren.ForceKelpDBGuidInConfig overwrites KelpDBGuid on this
            // instance before writing, so the new value stays in memory as well as in the file.
            if (!string.IsNullOrEmpty(GlobalGalviren.ForceKelpDBGuidInConfig))
            {
                this.KelpDBGuid = GlobalGalviren.ForceKelpDBGuidInConfig;
            }

            // Atomic write: serialize into <path>.tmp, flush+fsync, archive previous content
            // to <path>.bak, then Replace, so an interrupted write cannot leave the live config empty.
            string tmpPath = filePath + ".tmp";
            string bakPath = filePath + ".bak";
            // FileMode.Create truncates a .tmp file left by an earlier interrupted save.
            // FileShare.None keeps other readers out while the file is written.
            using (FileStream fs = new FileStream(tmpPath, FileMode.Create, FileAccess.Write, FileShare.None))
            using (StreamWriter writer = new StreamWriter(fs))
            {
                JsonSerializer serializer = JsonSerializer.Create(Settings);
                serializer.Serialize(writer, this, typeof(ConfigDriver));
                // StreamWriter buffers text, so it is flushed into the FileStream first.
                // Flush(flushToDisk: true) then asks the operating system to write the file's
                // buffered data to the device before the swap.
                writer.Flush();
                fs.Flush(flushToDisk: true);
            }
            // File.Replace needs an existing destination, so the first save moves the temporary
            // file into place instead. Replace moves the previous content to the .bak path.
            if (File.Exists(filePath))
            {
                File.Replace(tmpPath, filePath, bakPath);
            }
            else
            {
                File.Move(tmpPath, filePath);
            }
        }

        /// <summary>
        /// Uloží inštanciu objektu do konfiguračného súboru
        /// </summary>
        public void Save()
        {
            // Saves to the default path with the empty-list check active.
            Save(ConfigFileFullName, false);
        }

        public void Save(bool allowEmptyDevices)
        {
            // Saves to the default path; true skips the empty-list check and writes even an empty
            // device list.
            Save(ConfigFileFullName, allowEmptyDevices);
        }

        /// <summary>
        /// Getter/setter pre vytvaranie výstupného súboru
        /// </summary>
        /// 
        [JsonProperty("CreateOutputFile"), DefaultValue(true)]
        public bool CreateOutputFile
        {
            get
            {
                return createOutputFile;
            }
            set
            {
                createOutputFile = value;
            }
        }

        /// <summary>
        /// Starts true to match DefaultValue(true): a true value is omitted on save and only false
        /// is written.
        /// </summary>
        private bool createOutputFile = true;

        /// <summary>
        /// Získa URL POS servera
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Uri POSServerUrl
        {
            get
            {
                // Built on every read from the current settings: scheme net.tcp, host POSServerIP,
                // port POSServerPort and the fixed path /lorviTo/POSServer. JsonIgnore keeps this
                // derived value out of saved files.
                return new UriBuilder(Uri.UriSchemeNetTcp, POSServerIP, POSServerPort, "/lorviTo/POSServer").Uri;
            }
        }
        /// <summary>
        /// Like the port below, the initializer repeats the DefaultValue attribute, so an unchanged
        /// host is not written.
        /// </summary>
        private string posServerIP = "localhost";
        [JsonProperty("POSServerIP"), DefaultValue("localhost")]
        public string POSServerIP
        {
            get
            {
                return posServerIP;
            }
            set
            {
                posServerIP = value;
            }
        }

        private int posServerPort = 21209;
        [JsonProperty("POSServerPort"), DefaultValue(21209)]
        public int POSServerPort
        {
            get
            {
                return posServerPort;
            }
            set
            {
                posServerPort = value;
            }
        }

        /// <summary>
        /// Source for ServerClientKey and, in embedded Load, for the keys given to messaging-server
        /// clients that have none.
        /// </summary>
        private string clientKey;
        /// <summary>
        /// ClientKey slúži na identifikáciu záznamov o predaji, ktoré patria tomuto POSServeru POSClient srveru
        /// </summary>

        [JsonProperty("ClientKey"), DefaultValue(null)]
        public string ClientKey
        {
            get
            {
                return clientKey;
            }
            set
            {
                clientKey = value;
            }
        }

        private string serverClientKey;
        [JsonProperty("ServerClientKey"), DefaultValue(null)]
        public string ServerClientKey
        {
            get
            {
                // Filled on the first read while empty, from ClientKey if it is set, otherwise
                // from a new GUID string, and stored in the field. Later reads, including the
                // serializer's during save, return the same value. Setting ClientKey afterwards
                // does not change it. Because it is never empty after the first read, every save
                // writes it, so a generated GUID is kept in the stored configuration.
                if (string.IsNullOrEmpty(serverClientKey) == true)
                {
                    if (string.IsNullOrEmpty(ClientKey) == false)
                        serverClientKey = ClientKey;
                    else
                        serverClientKey = Guid.NewGuid().ToString();//generate
                }
                return serverClientKey;
            }
            set
            {
                serverClientKey = value;
            }
        }
        private bool posServer;
        [JsonProperty("POSServer"), DefaultValue(false)]
        public bool POSServer
        {
            get
            {
                return posServer;
            }
            set
            {
                posServer = value;
            }
        }
        /// <summary>
        /// Default instances from GetDefaultDriverConfiguration set this to true, unlike the field
        /// default. True is written on save because it differs from DefaultValue(false).
        /// </summary>
        private bool pomServer;
        [JsonProperty("PomServer"), DefaultValue(false)]
        public bool PomServer
        {
            get
            {
                return pomServer;
            }
            set
            {
                pomServer = value;
            }
        }

        /// <summary>
        /// URL základnej URL POM API endpointu. Ak je null, POM klient ignoruje všetky POM cesty a inventár žije čisto lokálne.
        /// Koniec bez lomky; cesty ako /api/point-of-sale sa pripájajú klientom.
        /// </summary>
        [JsonProperty("PomServerUrl"), DefaultValue(null)]
        public string PomServerUrl { get; set; }

        /// <summary>
        /// Prístupový token pre POM API endpoint. Odosielaný ako hlavička "Authorization: Bearer &lt;token&gt;".
        /// </summary>
        [JsonProperty("PomAccessToken"), DefaultValue(null)]
        public string PomAccessToken { get; set; }

        /// <summary>
        /// Identifikátor instalácie Šarah aplikácie v Kelpe (appIdent). Obsahuje druh počítača a reálnu IP adresu.
        /// </summary>
        [JsonProperty("AppIdent"), DefaultValue(null)]
        public string AppIdent { get; set; }

        /// <summary>
        /// Identifikátor lokalizácie licencie v Kelpe (appLicenseIdent).
        /// </summary>
        [JsonProperty("AppLicenseIdent"), DefaultValue(null)]
        public string AppLicenseIdent { get; set; }

        /// <summary>
        /// Embedded, is good use timeout == 5000 but otherwise may be 1000
        /// </summary>
        [JsonProperty("PomServerTransportTimeout"), DefaultValue(5000d)]
        public double PomServerTransportTimeout { get; set; } = 5000d;

        /// <summary>
        /// Povolenie HTTPS pre POM API komunikáciu Šarah-Kelp.
        /// false -> http, true -> https.
        /// </summary>
        [JsonProperty("UseHttps"), DefaultValue(true)]
        public bool UseHttps { get; set; } = true;

        private bool httpServer;
        /// <summary>
        /// Povolenie HTTP REST API servera Šarah
        /// </summary>
        [JsonProperty("HttpServer"), DefaultValue(false)]
        public bool HttpServer
        {
            get
            {
                return httpServer;
            }
            set
            {
                httpServer = value;
            }
        }

        /// <summary>
        /// Ak je HttpServer zapnutý, určuje či sa publikujte Šarah servica Http v zálohe mDns, čo umožní sken (autodetekciu) URL adresy Šarah HttpServer v sieti alebo Lokálnej sieLan
        /// </summary>
        [JsonProperty("PublishHttpInMDns"), DefaultValue(false)]
        public bool PublishHttpInMDns { get; set; }

        private bool discoveryServer;
        [JsonProperty("DiscoveryServer"), DefaultValue(false)]
        public bool DiscoveryServer
        {
            get
            {
                return discoveryServer;
            }
            set
            {
                discoveryServer = value;
            }
        }

        private bool mirovikServer;
        /// <summary>
        /// Povolenie MIROVIK klienta
        /// </summary>
        [JsonProperty("MirovikServer"), DefaultValue(false)]
        public bool MirovikServer
        {
            get
            {
                return mirovikServer;
            }
            set
            {
                mirovikServer = value;
            }
        }

        /// <summary>
        /// URL MIROVIK IN servera. Ak nie je nastavená, použije sa per-device POS/Client/Server adresa.
        /// </summary>
        [JsonProperty("MirovikServerUrl"), DefaultValue(null)]
        public string MirovikServerUrl { get; set; }

        /// <summary>
        /// DestinationGroup pre tohto MIROVIK klienta. Prázdna hodnota znamená všetkých MIROVIK klientov.
        /// </summary>
        [JsonProperty("MirovikDestinationGroup"), DefaultValue(null)]
        public string MirovikDestinationGroup { get; set; }

        /// <summary>
        /// MIROVIK client reconnect interval. 0/null uses app default.
        /// Keep global by default; scoped values can be added by inheriting ConfigDriver.
        /// </summary>
        [JsonProperty("MirovikClientReconnectIntervalMs"), DefaultValue(0)]
        public int MirovikClientReconnectIntervalMs { get; set; } = 0;

        private bool fileServer;
        [JsonProperty("FileServer"), DefaultValue(false)]
        public bool FileServer
        {
            get
            {
                return fileServer;
            }
            set
            {
                fileServer = value;
            }
        }
        /// <summary>
        /// The initializer true matches the attribute, so only a false value reaches the file;
        /// AutoRun below follows the same rule.
        /// </summary>
        private bool fileWatcher = true;
        [JsonProperty("FileWatcher"), DefaultValue(true)]
        public bool FileWatcher
        {
            get
            {
                return fileWatcher;
            }
            set
            {
                fileWatcher = value;
            }
        }
        private bool autoRun = true;
        [JsonProperty("AutoRun"), DefaultValue(true)]
        public bool AutoRun
        {
            get
            {
                return autoRun;
            }
            set
            {
                autoRun = value;
            }
        }
        private string successfulFolderPath;
        [JsonProperty("SuccessfulFolderPath"), DefaultValue(null)]
        public string SuccessfulFolderPath
        {
            get
            {
                // Default folders are resolved lazily through GlobalGalviren.GetFilePath, and the
                // result is cached in the field, so it is also written on save.
                if (successfulFolderPath == null)
                {
                    successfulFolderPath = GlobalGalviren.GetFilePath("Successful");
                }
                // Trim applies only to the returned value; the field keeps what was set. Setting
                // null makes the next read resolve the default folder again and store it.
                return successfulFolderPath.Trim();
            }
            set
            {
                successfulFolderPath = value;
            }
        }
        /// <summary>
        /// Starts as the emptyPassword marker. Because DefaultValue names the same constant, a
        /// password still equal to the marker is left out of the saved JSON.
        /// </summary>
        private string adminPassword = emptyPassword;
        /// <summary>
        /// Compared by IsEmptyPassword, and used as both the initializer and the DefaultValue of
        /// both password properties.
        /// </summary>
        private const string emptyPassword = "2122914021714301784233128915223624866126";
        [JsonProperty("AdminPassword"), DefaultValue(emptyPassword)]
        public string AdminPassword
        {
            get
            {
                // The getter trims and the setter calls value.ToString(), so assigning null throws
                // NullReferenceException.
                return adminPassword.Trim();
            }
            set
            {
                adminPassword = value.ToString();
            }
        }
        public static bool IsEmptyPassword(string hashPassword)
        {
            // Returns false for null or empty input; otherwise an invariant-culture comparison
            // with the marker decides.
            return !string.IsNullOrEmpty(hashPassword) && hashPassword.Equals(emptyPassword, StringComparison.InvariantCulture);
        }
        /// <summary>
        /// Unlike AdminPassword, this getter and setter pass the value through unchanged.
        /// </summary>
        private string userPassword = emptyPassword;
        [JsonProperty("UserPassword"), DefaultValue(emptyPassword)]
        public string UserPassword
        {
            get
            {
                return userPassword;
            }
            set
            {
                userPassword = value;
            }
        }
        private string failedFolderPath;
        [JsonProperty("FailedFolderPath"), DefaultValue(null)]
        public string FailedFolderPath
        {
            get
            {
                // Same lazy default and trim-on-read rule as SuccessfulFolderPath, using the
                // Failed folder name.
                if (failedFolderPath == null)
                {
                    failedFolderPath = GlobalGalviren.GetFilePath("Failed");
                }
                return failedFolderPath.Trim();
            }
            set
            {
                failedFolderPath = value;
            }
        }
        private string workingFolderPath;
        [JsonProperty("WorkingFolderPath"), DefaultValue(null)]
        public string WorkingFolderPath
        {
            get
            {
                if (workingFolderPath == null)
                {
                    // Same rule again, using the Working folder name.
                    workingFolderPath = GlobalGalviren.GetFilePath("Working");
                }
                return workingFolderPath.Trim();
            }
            set
            {
                workingFolderPath = value;
            }
        }
        /// <summary>
        /// Together with RepeatNo and RepeatTimeout below, the defaults 1000, 3 and 500 match their
        /// DefaultValue attributes, so those values are omitted on save.
        /// </summary>
        private int interval = 1000;
        [JsonProperty("Interval"), DefaultValue(1000)]
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
            }
        }
        private int repeatNo = 3;
        [JsonProperty("RepeatNo"), DefaultValue(3)]
        public int RepeatNo
        {
            get
            {
                return repeatNo;
            }
            set
            {
                repeatNo = value;
            }
        }
        private int repeatTimeout = 500;
        [JsonProperty("RepeatTimeout"), DefaultValue(500)]
        public int RepeatTimeout
        {
            get
            {
                return repeatTimeout;
            }
            set
            {
                repeatTimeout = value;
            }
        }
        private bool tryIcon = true;
        /// <summary>
        /// The JSON key is TrayIcon while the property is named TryIcon; saved files use the key.
        /// </summary>
        [JsonProperty("TrayIcon"), DefaultValue(true)]
        public bool TryIcon
        {
            get
            {
                return tryIcon;
            }
            set
            {
                tryIcon = value;
            }
        }
        private bool disableCommandFile;
        [JsonProperty("DisableCommandFile"), DefaultValue(false)]
        public bool DisableCommandFile
        {
            get
            {
                return disableCommandFile;
            }
            set
            {
                disableCommandFile = value;
            }
        }
        private bool isFirstRun = true;
        /// <summary>
        /// Omitted from the file while true; once set to false, it is written and survives the next
        /// load.
        /// </summary>
        [JsonProperty("IsFirstRun"), DefaultValue(true)]
        public bool IsFirstRun
        {
            get
            {
                return isFirstRun;
            }
            set
            {
                isFirstRun = value;
            }
        }

        private string currentVerionApp = string.Empty;
        /// <summary>
        /// Current version ( to compare when updated and checking)
        /// </summary>
        [JsonProperty("CurrentVersionApp"), DefaultValue("")]
        public string CurrentVersionApp
        {
            get
            {
                // Trims on read and calls ToString on write, like AdminPassword, so null cannot be
                // assigned. The empty-string default matches DefaultValue, so an empty value is
                // not written.
                return currentVerionApp.Trim();
            }
            set
            {
                currentVerionApp = value.ToString();
            }
        }
        private bool balloonEnabled;
        /// <summary>
        /// Určuje či sa majú zobrzovať tipy v grafickom prostredí aplikácie
        /// </summary>
        [JsonProperty("BalloonEnabled"), DefaultValue(false)]
        public bool BalloonEnabled
        {
            get
            {
                return balloonEnabled;
            }
            set
            {
                balloonEnabled = value;
            }
        }

        private bool automaticPortControl = true;
        /// <summary>
        /// Či sa majú automaticky hľadať dostupné porty v prípade neúspechu pri ich inicializácií
        /// </summary>
        [JsonProperty("AutomaticPortControl"), DefaultValue(true)]
        public bool AutomaticPortControl
        {
            get
            {
                return automaticPortControl;
            }
            set
            {
                automaticPortControl = value;
            }
        }
        private bool log = true;
        [JsonProperty("Log"), DefaultValue(true)]
        public bool Log
        {
            get
            {
                return log;
            }
            set
            {
                log = value;
            }
        }

        [JsonProperty("LogBills"), DefaultValue(false)]
        public bool LogBills
        {
            get;
            set;
        }

        [JsonProperty("LogAllCommands"), DefaultValue(false)]
        public bool LogAllCommands
        {
            get;
            set;
        }

        private GalvirenBillType billType;
        /// <summary>
        /// JsonIgnore keeps BillType out of saved files, so every load starts with
        /// default(GalvirenBillType).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public GalvirenBillType BillType
        {
            get
            {
                return billType;
            }
            set
            {
                billType = value;
            }
        }
        private bool allowReports;
        [JsonProperty("AllowReports"), DefaultValue(false)]
        public bool AllowReports
        {
            get
            {
                return allowReports;
            }
            set
            {
                allowReports = value;
            }
        }

        
        private bool checkAutoUpdate = true;
        [JsonProperty("CheckAutoUpdate"), DefaultValue(true)]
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
        private bool allowUserFunctions = true;
        [JsonProperty("AllowUserFunctions"), DefaultValue(true)]
        public bool AllowUserFunctions
        {
            get
            {
                return allowUserFunctions;
            }
            set
            {
                allowUserFunctions = value;
            }
        }

        private bool printCopyLastBillAuto = false;
        /// <summary>
        /// True automaticky zovie PrintCopyLastBill po kazdom ulozeni (autocopy) — da sa obist cez Copy2Print ExParam.
        /// </summary>                                                                                                   
        [JsonProperty("PrintCopyLastBillAuto"), DefaultValue(false)]
        public bool PrintCopyLastBillAuto
        {
            get
            {
                return printCopyLastBillAuto;
            }
            set
            {
                printCopyLastBillAuto = value;
            }
        }

        private bool deleteReturnFile = true;
        /// <summary>
        /// True automaticky vymaže vstupný súbor po vyhodnotení.
        /// </summary>
        [JsonProperty("DeleteReturnFile"), DefaultValue(true)]
        public bool DeleteReturnFile
        {
            get
            {
                return deleteReturnFile;
            }
            set
            {
                deleteReturnFile = value;
            }
        }
        private bool keepSerialPortOpen = true;
        [JsonProperty("KeepSerialPortOpen"), DefaultValue(true)]
        public bool KeepSerialPortOpen
        {
            get
            {
                return keepSerialPortOpen;
            }
            set
            {
                keepSerialPortOpen = value;
            }
        }


        private bool showLogs = true;
        [JsonProperty("ShowLogs"), DefaultValue(true)]
        public bool ShowLogs
        {
            get
            {
                return showLogs;
            }
            set
            {
                showLogs = value;
            }
        }

        private bool loadFailed = false;
        /// <summary>
        /// Not saved. Load sets it false after reading normally and true when it returns the
        /// fallback configuration after an error.
        /// </summary>
        [JsonIgnore]
        public bool LoadFailed
        {
            get
            {
                return loadFailed;
            }
            set
            {
                loadFailed = value;
            }
        }

        /// <summary>
        /// The current layout's version, reported by GetVersion; the migrations stamp this value
        /// onto old layouts. Each instance keeps the version it was loaded with.
        /// </summary>
        static string version = "1.3.0.0";
        /// <summary>
        /// No DefaultValue is declared, so the resolver's string rule decides and any non-empty
        /// version is written on save.
        /// </summary>
        string storedVersion = version;

        [JsonProperty("Version")]
        public string Version
        {
            get
            {
                return storedVersion;
            }
            set
            {
                storedVersion = value;
            }
        }

        /// <summary>
        /// Returns the class-wide current version, which can differ from an instance's Version if
        /// that instance was loaded from older data.
        /// </summary>
        public static string GetVersion()
        {
            return version;
        }

        private bool allowChangeAppDataFolder = false;
        [JsonProperty("AllowChangeAppDataFolder"), DefaultValue(false)]
        public bool AllowChangeAppDataFolder
        {
            get
            {
                return false;
            }
            set
            {
                allowChangeAppDataFolder = value;
            }
        }

        [JsonProperty("AppDataFolderPath"), DefaultValue(null)]
        public string AppDataFolderPath
        {
            get;
            set;
        }

        [JsonProperty("AllowUserTestSale"), DefaultValue(false)]
        public bool AllowUserTestSale
        {
            get;
            set;
        }

        [JsonProperty("OpenDrawerBeforeSale"), DefaultValue(false)]
        public bool OpenDrawerBeforeSale
        {
            get;
            set;
        }

        /// <summary>
        /// Kelp databáza. Používať GlobalGalviren.Config.KelpDatabase
        /// </summary>
        [JsonProperty("KelpDBGuid"), DefaultValue(null)]
        public string KelpDBGuid
        {
            // In file mode, SaveCore may overwrite this from
            // GlobalGalviren.ForceKelpDBGuidInConfig just before writing.
            get;
            set;
        }

        /// <summary>
        /// The JSON key is KelpIco, not the property name.
        /// </summary>
        [JsonProperty("KelpIco"), DefaultValue(null)]
        public string KelpDBIco
        {
            get;
            set;
        }

        [JsonProperty("DeviceName"), DefaultValue(null)]
        public string DeviceName
        {
            get;
            set;
        }

        [JsonProperty("Embedded")]
        public ConfigEmbedded Embedded
        {
            get
            {
                return embedded;
            }
            set
            {
                embedded = value;
            }
        }

        /// <summary>
        /// Starts as a new ConfigEmbedded. When read through Settings, a JSON null is skipped, so
        /// the object stays non-null. With no DefaultValue, a non-null value is always written.
        /// </summary>
        private ConfigEmbedded embedded = new ConfigEmbedded();

        /// <summary>
        /// No initializer, so this is null until set. Both Load overloads replace a null or empty
        /// list with a new empty one, and the resolver omits an empty list on save.
        /// </summary>
        [JsonProperty("ConfigDevices")]
        public List<ConfigDevice> ConfigDevices
        {
            get;
            set;
        }
    }
}
