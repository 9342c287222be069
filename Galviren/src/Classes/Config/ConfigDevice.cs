/*
 * Holds one configured device: its type, code list, active flag and a device-specific settings
 * object kept as raw JSON. The type is serialized as text and parsed into the DeviceType enum. The
 * settings arrive as a JToken and become an IConfigDevice only on the first read of
 * ConfigDeviceInternal, which raises a global initialize event so a handler supplies a settings
 * object for the current type. Writing the settings back out goes through that same property, so
 * pending JSON is built into an object first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Tools;

namespace Galviren.Classes.Config
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ConfigDevice : BindableBase
	{
		#region device type

		/// <summary>
		/// Holds the raw type text only while it fails to parse; after a successful parse or a
		/// DeviceType assignment it is null, and the getter falls back to the enum name.
		/// </summary>
		private string deviceTypeStr;
		[XmlElement("DeviceType")]
		[JsonProperty("DeviceType")]
		[DataMember(Name = "DeviceType")]
		public string DeviceTypeStr
		{
			get
			{
				return this.deviceTypeStr ?? this.DeviceType.ToString();
			}
			set
			{
				this.deviceTypeStr = value;
				// Numeric text such as "6" also parses. On failure TryParse leaves deviceType at
				// None and the text is kept, so "Foo" is reported and written back as "Foo". The
				// field is written directly, bypassing the DeviceType setter.
				if (!System.Enum.TryParse(this.deviceTypeStr, out deviceType))
				{
					GlobalGalviren.HandleException(new MessageException("Unrecognized device type " + this.deviceTypeStr));
				}
				else
				{
					this.deviceTypeStr = null;
				}
			}
		}

		private DeviceType deviceType;
		[XmlIgnore]
		[JsonIgnore]
		[IgnoreDataMember]
		public DeviceType DeviceType
		{
			get { return this.deviceType; }
			set
			{
				this.Set(ref this.deviceType, value);
				this.deviceTypeStr = null;
			}
		}

		[XmlIgnore]
		[JsonIgnore]
		[IgnoreDataMember]
		public DeviceTypeSystem DeviceSystemType
		{
			// A null attribute result falls back to Others through the ?? operator.
			get { return EnumService.GetAttribute(this.DeviceType, new DeviceSystemTypeAttribute(DeviceTypeSystem.Others))?.DeviceSystemType ?? DeviceTypeSystem.Others; }
		}

		[XmlIgnore]
		[JsonIgnore]
		[IgnoreDataMember]
		public string DeviceTypeName
		{
			get { return EnumService.GetAttribute(this.DeviceType, new DescriptionAttribute(Resources.UnknownDevice)).Description; }
		}

		#endregion device type

		private List<string> codes;
		public List<string> Codes
		{
			get
			{
				// Created on demand, so Codes and CodesText never see null, even after null is
				// assigned.
				if (codes == null)
				{
					codes = new List<string>();
				}
				return codes;
			}
			set
			{
				// The CodesText notification is raised after the list is replaced, so listeners read the new codes.
				this.Set(ref this.codes, value);
				this.RaisePropertyChanged(nameof(this.CodesText));
			}
		}

		[XmlIgnore]
		[JsonIgnore]
		[IgnoreDataMember]
		public string CodesText
		{
			// Codes "A" and "B" give "A, B"; an empty list gives an empty string.
			get { return string.Join(", ", this.Codes.ToArray()); }
		}

		private bool active;
		public bool Active
		{
			get { return this.active; }
			set { this.Set(ref this.active, value); }
		}

		[XmlIgnore]
		[JsonIgnore]
		[IgnoreDataMember]
		public int? ConfigDeviceId { get; set; }

		private IConfigDevice configDevice;
		private JToken configDeviceInternalSerialized;

		[XmlIgnore]
		[JsonIgnore]
		[IgnoreDataMember]
		public IConfigDevice ConfigDeviceInternal
		{
			get
			{
				// The outer check skips the lock once the object is built; the check is repeated
				// inside the lock so only one thread raises the event and deserializes.
				if (this.configDevice == null && this.configDeviceInternalSerialized != null)
				{
					lock (this)
					{
						if (this.configDevice == null)
						{
							var args = new GalvirenGlobalEvents.InitializeDeviceConfigArgs { DeviceType = this.DeviceType };

							// Handlers put a settings object for args.DeviceType into
							// args.ConfigDevice; its Deserialize is then given the stored JSON.
							GlobalGalviren.GalvirenEvents.OnInitializeDeviceConfig(null, args);
							if (args.ConfigDevice != null)
							{
								var conf = args.ConfigDevice?.Deserialize(this.configDeviceInternalSerialized);
								if (conf is IConfigDevice)
								{
									this.configDevice = conf as IConfigDevice;
								}
							}

							// pre kompatibilitu so starymi configmi, prechadzame na IConfigDevice
							if (this.configDevice == null)
							{
								this.configDevice = args.ConfigDevice;
							}

							// Clearing the JSON means the event is raised once per loaded value.
							// If no handler supplied an object, configDevice stays null and later
							// reads return null without retrying.
							this.configDeviceInternalSerialized = null;
						}
					}
				}
				return this.configDevice;
			}
			set
			{
				this.configDevice = value;
			}
		}

		[XmlElement("ConfigDevice")]
		[JsonProperty("ConfigDevice")]
		[JsonConverter(typeof(JObjectToJTokenConverter))]
		[DataMember(Name = "ConfigDevice")]
		public JToken ConfigDeviceInternalSerialized
		{
			// With no settings object, the value is an empty string.
			get { return this.ConfigDeviceInternal?.Serialize() ?? ""; }
			// Dropping the live object makes the next read rebuild it from this JSON.
			set { this.configDevice = null; this.configDeviceInternalSerialized = value; }
		}

		public void LoadConfigDeviceInternal(DeviceType deviceType, string configStr)
		{
			// The type is set first because the lazy build reads DeviceType to pick the settings
			// object.
			this.DeviceType = deviceType;
			this.ConfigDeviceInternalSerialized = JToken.Parse(configStr);
		}

		#region Decimals

		public int GetDecimalsPrice()
		{
			// Price decimals are 3 for POSServerClient and 2 for every other type.
			return this.DeviceType switch
			{
				Galviren.DeviceType.ElcomFP => 2,
				Galviren.DeviceType.FM4000 => 2,
				Galviren.DeviceType.POSServerClient => 3,
				Galviren.DeviceType.PegasFM06 => 2,
				Galviren.DeviceType.FiskalPRO => 2,
				_ => 2,
			};
		}

		public int GetDecimalsQuantity()
		{
			// Quantity decimals are 3 for every type.
			return this.DeviceType switch
			{
				Galviren.DeviceType.ElcomFP => 3,
				Galviren.DeviceType.FM4000 => 3,
				Galviren.DeviceType.PegasFM06 => 3,
				Galviren.DeviceType.FiskalPRO => 3,
				_ => 3,
			};
		}

		#endregion Decimals

		/// <summary>
		/// Reads the ConfigDevice JSON as an untyped token and writes it back through the
		/// serializer.
		/// </summary>
		internal class JObjectToJTokenConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType.IsAssignableFrom(typeof(Dictionary<string, object>));
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return JToken.Load(reader);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				serializer.Serialize(writer, value);
			}
		}
	}
}
