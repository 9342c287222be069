/*
 * Holds a client-defined device code for JSON, and an attribute that tags a target with a
 * DeviceTypeSystem value.
 */
using System;
using Tools;
using Galviren;
using Newtonsoft.Json;

namespace Galviren
{
	public class DeviceInfo
    {
        /// <summary>
        /// kód zariadenia, definuje ho klient
        /// </summary>
        [JsonProperty("kod")]
        public string Code { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class DeviceSystemTypeAttribute : Attribute
    {
        public DeviceSystemTypeAttribute(DeviceTypeSystem deviceTypeSystem)
        {
            this.DeviceSystemType = deviceTypeSystem;
        }
        /// <summary>
        /// The constructor always replaces the Others initializer with its argument.
        /// </summary>
        public DeviceTypeSystem DeviceSystemType { get; set; } = DeviceTypeSystem.Others;
    }
}
