using Newtonsoft.Json;

namespace Callisto.Api.Data.Response
{
    /// <summary>
    /// Answer of the token and token validation calls.
    /// </summary>
    public class ApiTokenResponse : ApiResponseBase
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Seconds until the token expires.
        /// </summary>
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
    }
}
