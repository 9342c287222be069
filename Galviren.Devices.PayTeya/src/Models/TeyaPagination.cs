/*
 * Holds limit, offset and total count for paged results. Each field is nullable and omitted from
 * the JSON when null, so only values that are set get written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http;

namespace Galviren.Devices.PayTeya.Models
{
    public class TeyaPagination
    {
        [JsonProperty("limit", NullValueHandling = NullValueHandling.Ignore)]
        public int? Limit { get; set; }

        [JsonProperty("offset", NullValueHandling = NullValueHandling.Ignore)]
        public int? Offset { get; set; }

        [JsonProperty("total_count", NullValueHandling = NullValueHandling.Ignore)]
        public int? TotalCount { get; set; }
    }

}
