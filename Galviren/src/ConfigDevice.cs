/*
 * Holds one configured device (its type, code list, active flag and type-specific settings) as a
 * bindable object that can be saved to XML or JSON. The device type is stored as a string so that
 * unknown names can still be read. The type-specific settings are kept as a raw JSON token until
 * ConfigDeviceInternal is first read. At that point a global event supplies a blank config for the
 * current DeviceType, and that config deserializes the token. Because this rebuild is lazy,
 * DeviceType only needs to be set before the first read, not before the token is assigned.
 */
using System.Collections.Generic;
using Galviren.UI;
using Galviren.Models.Devices;
using System.ComponentModel;
using System;
using Tools;
using Galviren.Properties;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;

namespace Galviren
{
    public class ConfigDevice : BindableBase
    {
        // deviceTypeStr is used for deserialization from xml because of backward compatibility 
        // (enum used to be serializable)
        string deviceTypeStr;
        DeviceType deviceType;
        List<string> codes;
        bool active;
        bool dynamic;
        IConfigDevice configDevice;
        JToken configDeviceInternalSerialized;

        [XmlElement("DeviceType")]
        [JsonProperty("DeviceType")]
        [DataMember(Name = "DeviceType")]
        public string DeviceTypeStr
        {
            // After a successful parse the field is null, so the enum name is returned. An
            // unrecognized name stays in the field and is written back unchanged when saving.
            get { return deviceTypeStr ?? this.DeviceType.ToString(); }
            set
            {
                deviceTypeStr = value;
                // On failure TryParse writes the enum's default value into the field directly, so
                // no change notification is raised.
                if(!Enum.TryParse(deviceTypeStr, out deviceType))
                {
                    GlobalGalviren.HandleException(new MessageException("Unrecognized device type " + deviceTypeStr));
                    return;
                }

                // Cleared so that the getter follows any later change to DeviceType.
                deviceTypeStr = null;
            }
        }

        /// <summary>
        /// Setting the enum drops any stored raw name, so DeviceTypeStr then reports this value.
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public DeviceType DeviceType { get => deviceType; set { base.Set(ref deviceType, value); deviceTypeStr = null; } }

        /// <summary>
        /// Others is the default passed to GetAttribute and is also used when the lookup yields
        /// null.
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public DeviceTypeSystem DeviceSystemType => (this.DeviceType.GetAttribute<DeviceSystemTypeAttribute>(new DeviceSystemTypeAttribute(DeviceTypeSystem.Others))?.DeviceSystemType) ?? DeviceTypeSystem.Others;

        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public string DeviceTypeName => this.DeviceType.GetAttribute<DescriptionAttribute>(new DescriptionAttribute(Resources.UnknownDevice)).Description;

        public List<string> Codes
        {
            // Created on first read, so Codes is never null and CodesText can join it safely.
            get { return codes ?? (codes = new List<string>()); }
            // CodesText is derived from Codes, so its change is raised here too; editing the list
            // in place raises neither.
            set { Set(ref codes, value); RaisePropertyChanged("CodesText"); }
        }

        /// <summary>
        /// For example, a list of A1 and B2 gives "A1, B2".
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public string CodesText => string.Join(", ", Codes.ToArray());


        public bool Active { get { return active; } set { Set(ref active, value); } }

        /// <summary>
        /// Dynamic and ConfigDeviceId are excluded from every serializer, so they exist only at run
        /// time.
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public bool Dynamic { get { return dynamic; } set { Set(ref dynamic, value); } }

        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public int? ConfigDeviceId { get; set; }

        /// <summary>
        /// Reads any JSON value as a JToken and writes values with the normal serializer.
        /// </summary>
        internal class JObjectToJTokenConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType.IsAssignableFrom(typeof(Dictionary<string, object>));

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return JToken.Load(reader);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, value);
            }
        }

        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public IConfigDevice ConfigDeviceInternal
        {
            get
            {
                // The outer check skips the lock once the config is built; the inner check stops
                // two threads from building it twice.
                if (configDevice == null && configDeviceInternalSerialized != null)
                {
                    lock (this)
                    {
                        if (configDevice == null)
                        {
                            // Init device config:
                            var args = new GalvirenGlobalEvents.InitializeDeviceConfigArgs()
                            {
                                DeviceType = this.DeviceType
                            };
                            // Event handlers are expected to put a blank config for this
                            // DeviceType into args.ConfigDevice.
                            GlobalGalviren.GalvirenEvents.OnInitializeDeviceConfig(null, args);

                            if (args.ConfigDevice != null)
                            {
                                // The deserialized result is used only if it is an IConfigDevice;
                                // otherwise the blank config from the event is kept.
                                if (args.ConfigDevice?.Deserialize(configDeviceInternalSerialized) is IConfigDevice copyConfigDevice)
                                {
                                    configDevice = copyConfigDevice;
                                }
                            }

                            if (configDevice == null)
                            {
                                configDevice = args.ConfigDevice;
                            }

                            // Cleared so the rebuild runs only once; if no handler supplied a
                            // config, the getter keeps returning null.
                            configDeviceInternalSerialized = null;
                        }
                    }
                }

                return configDevice;
            }
            set => configDevice = value;
        }

        [XmlElement("ConfigDevice")]
        [JsonProperty("ConfigDevice")]
        [DataMember(Name = "ConfigDevice")]
        public JToken ConfigDeviceInternalSerialized
        {
            // Saving forces the lazy rebuild; with no config an empty string token is written.
            get => ConfigDeviceInternal?.Serialize() ?? ((JToken)"");
            // Drops the current object so the next read rebuilds it from the new JSON.
            set { this.configDevice = null; this.configDeviceInternalSerialized = value; }
        }

        public void LoadConfigDeviceInternal(DeviceType deviceType, string configStr)
        {
            // The type is set first so the lazy rebuild uses it; JToken.Parse throws on invalid
            // JSON.
            this.DeviceType = deviceType;
            this.ConfigDeviceInternalSerialized = JToken.Parse(configStr);
        }
    }
}
