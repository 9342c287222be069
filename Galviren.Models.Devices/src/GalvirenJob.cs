using System;
using Tools.ConvertObjects;
using Tools.Enums;
using Tools.Xml.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
// ReSharper disable InheritdocConsiderUsage
// ReSharper disable ArrangeThisQualifier

#pragma warning disable 1591

namespace Galviren
{
    /// <summary>
    /// Odosilane data z WO (POS) program k modulu Galviren.Server, 
    /// pre zjednodusenie XML, nevyuzivam ancestor abstract CommTask 
    /// a v xml je datovy typ POSCommTask vyplneny vyctom odpovedajucim nazvu komando popisujuceho task
    /// 
    /// použité v programe GalvirenServer a v Galviren.GalvirenClient (GalvirenServerController)
    /// 
    /// Príklad serializovaného objektu:
    /// 
    /// <?xml version="1.0" encoding="utf-16"?>
    /// <POSCommTask xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
    /// ///<TaskGuid xmlns="">cf41b50e-2171-4336-801b-49e050f2a941</TaskGuid>
    /// ///<LastUse xmlns="">2015-08-31T21:11:28.9125331+02:00</LastUse>
    /// ///<FiscalPrinter2 xmlns="">PRINT_X_REPORT</FiscalPrinter2>
    /// </POSCommTask>
    /// </summary>
    public class GalvirenJob
    {
        /// <summary>
        /// Backing value for TaskGuid. It is null until set, or until the getter has to generate
        /// one.
        /// </summary>
        private string jobTaskGuid;

        [XmlElement("XmlTask")]
        [JsonProperty("task")]
        public GalvirenJobData JobData { get; set; }

        [XmlElement("TaskGuid")]
        [JsonProperty("tag")]
        public string TaskGuid
        {
            // Lookup order is the explicit value, then JobData.Guid, then a new GUID. Only the
            // generated GUID is cached, so a job without JobData keeps one stable id across reads.
            get
            {
                if (!String.IsNullOrEmpty(jobTaskGuid))
                {
                    return jobTaskGuid;
                }
                if (JobData != null)
                {
                    // This value is not cached, so later changes to JobData.Guid show through
                    // here.
                    return JobData.Guid;
                }
                jobTaskGuid = System.Guid.NewGuid().ToString();
                return jobTaskGuid;
            }
            set
            {
                // The value is written to both places so the job and its data agree. If JobData is
                // still null, the value lives only in this field.
                jobTaskGuid = value;
                if (JobData != null)
                {
                    JobData.Guid = value;
                }
            }
        }

        [XmlArray("ServerAnswer")]
        [XmlArrayItem("POSServerAnswer")]
        [JsonProperty("odpoved")]
        public CommServerAnswer[] ServerAnswer { get; set; }

        [XmlElement("ServerState")]
        [JsonProperty("state")]
        public ServerState ServerState { get; set; }

        [XmlElement("CommandName")]
        [JsonProperty("taskName")]
        public string CommandName { get; set; }

        /// <summary>
        /// The output is XML text. It is the form that Deserialize and the Base64 helpers expect.
        /// </summary>
        public string Serialize()
        {
            return Serialization.SerializeToStr(this, typeof(GalvirenJob));
        }
        /// <summary>
        ///   Deserializuje XML retazec na objekt GalvirenJob.
        /// </summary>
        /// <param name="xml">Retazec reprezentujuci serializovany objekt.</param>
        /// <returns>Vrati deserializovany objekt</returns>
        public static GalvirenJob Deserialize(string xml)
        {
            return (Serialization.DeserializeFromString(xml, typeof(GalvirenJob)) as GalvirenJob);
        }

        /// <summary>
        /// Both sides must use the same encoding, because the Base64 wraps the bytes of the XML
        /// text and not the text itself. The default is UTF-8.
        /// </summary>
        public string SerializeToBase64(System.Text.Encoding encoding = null)
        {
            encoding = encoding ?? System.Text.Encoding.UTF8;
            return Convert.ToBase64String(encoding.GetBytes(Serialize()));
        }

        public static GalvirenJob DeserializeFromBase64(string base64Xml, System.Text.Encoding encoding = null)
        {
            encoding = encoding ?? System.Text.Encoding.UTF8;
            // Invalid Base64 throws a FormatException here, before any XML is parsed.
            var bytes = Convert.FromBase64String(base64Xml);
            return Deserialize(encoding.GetString(bytes));
        }

        /// <summary>
        /// All three JSON helpers share GalvirenJobConverter.Settings, so JSON written by ToJSON reads
        /// back with the same rules.
        /// </summary>
        public static string ToJSON(GalvirenJob self, Formatting formatting = Formatting.None) => JsonConvert.SerializeObject(self, formatting, GalvirenJobData.GalvirenJobConverter.Settings);
        public static GalvirenJob FromJSON(string jsonData) => JsonConvert.DeserializeObject<GalvirenJob>(jsonData, GalvirenJobData.GalvirenJobConverter.Settings);
        public static T FromJSON<T>(string jsonData) => JsonConvert.DeserializeObject<T>(jsonData, GalvirenJobData.GalvirenJobConverter.Settings);
    }

    /// <summary>
    /// Serializačna metoda závisí na nastavení v ServerState.DeviceType!
    /// </summary>
    [DataContract]
    public class ServerState
    {
        /// <summary>
        /// Holds a device type name that did not parse to the enum. It stays null whenever
        /// deviceType is authoritative.
        /// </summary>
        private string deviceTypeStr = null;
        private DeviceType deviceType;

        /// <summary>
        /// This default applies only to the obsolete parameterless constructor, which is the one
        /// serializers use.
        /// </summary>
        private string serverVersion = "2.0.0";
        private DeviceState deviceState = new DeviceState();
        /// <summary>
        /// IMPORTANT! do not use in JSON
        /// </summary>
        private string deviceState4Xml = null;
        /// <summary>
        /// IMPORTANT! do not use in JSON
        /// </summary>
        private string devicesStates4Xml = null;
        private List<DeviceState4> devicesStates4 = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        [Obsolete]
        public ServerState()
        {}

        /// <summary>
        /// Preferred constructor. It sets the version reported in ServerVersion.
        /// </summary>
        public ServerState(string serverVersion)
        {
            this.serverVersion = serverVersion;
        }

        [DataMember(Name = "DeviceType")]
        [XmlElement("DeviceType")]
        [JsonIgnore]
        public string DeviceTypeStr
        {
            // An unparsed name is returned unchanged. Otherwise the enum name is returned. For
            // example, "Foo" reads back as "Foo" while DeviceType is Undefined.
            get => deviceTypeStr ?? DeviceType.ToString();
            set
            {
                deviceTypeStr = value;
                
                // An unknown name is kept in deviceTypeStr, so the XML round trip does not lose
                // it. deviceType falls back to Unknow.
                if (!Enum.TryParse(deviceTypeStr, out deviceType))
                {
                    deviceType = DeviceType.Unknow;
                }
                else
                {
                    // Cleared after a successful parse so the getter reports the enum value.
                    deviceTypeStr = null;
                }
            }
        }

        /// <summary>
        /// Only JSON uses the enum. XML and DataContract carry the string form through
        /// DeviceTypeStr.
        /// </summary>
        [JsonProperty("deviceType")]
        [XmlIgnore] // NOTE: keep XmlElement DeviceTypeStr, preto aj IgnoreDataMember
        [IgnoreDataMember] // in DataContractSerializer, used too in Galviren v2 (APIOpenWebSocket uses DataContractSerializer)
        public DeviceType DeviceType
        {
            get => deviceType;
            set
            {
                // Setting the enum discards any unparsed name, so the two never disagree.
                deviceType = value;
                deviceTypeStr = null;
            }
        }

        [DataMember]
        [XmlElement("ServerVersion")]
        [JsonProperty("serverVersion")]
        public string ServerVersion
        {
            get { return serverVersion; }
            set { serverVersion = value; }
        }
        [DataMember]
        [XmlElement("DeviceState")]
        [JsonProperty("deviceState")]
        public DeviceState DeviceState
        {
            get { return deviceState; }
            set { deviceState = value; }
        }

        /// <summary>
        /// Toto je prilepek, pretoze XMLSerializer nevie serializovat interface,
        /// takze deviceState444 je ignorovana pri serializacii
        /// a uklada sa do tohot tagu, kde sa serializuje retazec xml,
        /// ktory predstavuje serializovany deviceState444.
        /// </summary>
        /// <see cref="DeviceState4"/>
        [DataMember]
        [XmlElement("DeviceState4Xml")]
        [JsonIgnore]
        public string DeviceState4Xml
        {
            get => deviceState4Xml;
            set => deviceState4Xml = value;
        }

        /// <summary>
        /// The device list is carried as one XML string. This is the only form XML and DataContract
        /// store.
        /// </summary>
        [XmlElement("DevicesStates4Xml")]
        [JsonIgnore]
        [DataMember]
        public string DevicesStates4Xml
        {
            get => devicesStates4Xml;
            set => devicesStates4Xml = value;
        }

        /// <summary>
        /// Private, but Newtonsoft still serializes it through JsonProperty. XML and DataContract
        /// never see it.
        /// </summary>
        [JsonProperty("devicesStates")]
        [IgnoreDataMember]
        private List<DeviceState4> DevicesStates4
        {
            get => devicesStates4;
            set => devicesStates4 = value;
        }

        /// <summary>
        /// A null argument is ignored and leaves both the XML and the list unchanged. Otherwise the
        /// XML string and the in-memory list are both replaced.
        /// </summary>
        public void SetDevicesStates4Xml(List<DeviceState4> devicesStates)
        {
            if (devicesStates == null) return;
            DevicesStates4Xml = DeviceState4.ToXml(devicesStates);
            // Stores the result of Copy() for each element rather than the caller's list.
            devicesStates4 = devicesStates.Select(e => e.Copy()).ToList();
        }

        /// <summary>
        /// Prefers the in-memory list, set by SetDevicesStates4Xml or by JSON. After XML or
        /// DataContract input only the XML string is present, so it is parsed instead.
        /// </summary>
        public List<DeviceState4> GetDevicesStates4()
        {
            if (devicesStates4 != null) return DevicesStates4;
            return DeviceState4.ToDeviceStates4(DevicesStates4Xml);
        }

        /// <summary>
        /// A null argument clears both DeviceState4Xml and the legacy DeviceState.
        /// </summary>
        public void SetDeviceState4Xml(DeviceState4 deviceState)
        {
            DeviceState4Xml = deviceState?.ToXml();

            // Just for backward compatibility
            if (deviceState == null) this.DeviceState = null;
            else this.DeviceState = DeviceState.SetDeviceState4(deviceState);
        }

        /// <summary>
        /// The legacy DeviceState is used whenever it is non-null, even if DeviceState4Xml also
        /// holds a value.
        /// </summary>
        public DeviceState4 GetDeviceState4()
        {
            // Retrieve from backward compatible object first (NOT from XML -> some voodoo values could be missing)
            if (deviceState != null) return DeviceState.GetDeviceState4(deviceState); 
            return DeviceState4.ToDeviceState4(DeviceState4Xml);
        }
    }
}
