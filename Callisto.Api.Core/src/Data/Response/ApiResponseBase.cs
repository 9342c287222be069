using System;
using Newtonsoft.Json;

namespace Callisto.Api.Data.Response
{
    /// <summary>
    /// Fields every answer of the service may carry: an OAuth-style error and the server time.
    /// </summary>
    public class ApiResponseBase
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Server time as Unix seconds.
        /// </summary>
        [JsonProperty("time")]
        public long? Time { get; set; }

        /// <summary>
        /// Unix seconds; a local or unspecified time is taken as local and converted to UTC.
        /// </summary>
        public static long ToUnixTimestamp(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }
    }
}
