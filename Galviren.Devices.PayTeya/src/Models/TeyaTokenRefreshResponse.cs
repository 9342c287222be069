using Newtonsoft.Json;

namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// OAuth token answer of the device-code and refresh grants; error is set while the pairing
    /// is still pending or when a grant is refused.
    /// </summary>
    public class TeyaTokenRefreshResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
        public string Error { get; set; }
    }
}
