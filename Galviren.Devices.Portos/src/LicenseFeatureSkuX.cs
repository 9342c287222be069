/*
 * Names the license feature SKUs; StringEnumConverter serializes each member as its EnumMember
 * string, such as MacOS as "macos".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Galviren.Devices.Portos
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LicenseFeatureSkuX
    {
        [EnumMember(Value = "ekasa")]
        [JsonProperty("ekasa")]
        EKasa,
        [EnumMember(Value = "macos")]
        [JsonProperty("macos")]
        MacOS,
        /// <summary>
        /// Reading JSON needs the hyphenated wire name "portos-ekasa-pohoda", not the identifier.
        /// </summary>
        [EnumMember(Value = "portos-ekasa-pohoda")]
        [JsonProperty("portos-ekasa-pohoda")]
        PortosEkasaPohoda
    }
}
