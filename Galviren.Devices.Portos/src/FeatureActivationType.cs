/*
 * Names the feature activation kinds a license can carry.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Galviren.Devices.Portos
{
    /// <summary>
    /// StringEnumConverter makes Json.NET write and read these members as their EnumMember strings
    /// rather than numbers, so v7Trial travels as "v7.trial".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FeatureActivationType
    {
        [EnumMember(Value = "v7.standard")]
        [JsonProperty("v7.standard")]
        v7Standard,
        [EnumMember(Value = "v7.trial")]
        [JsonProperty("v7.trial")]
        v7Trial,
        [EnumMember(Value = "v7.extended")]
        [JsonProperty("v7.extended")]
        v7Extended
    }
}
