using Newtonsoft.Json;

namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// Pairing response holding the codes the merchant uses to authorise this device.
    /// </summary>
    public class TeyaDeviceVerificationResponse
    {
        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        [JsonProperty("verification_url")]
        public string VerificationUrl { get; set; }

        [JsonProperty("verification_url_complete")]
        public string VerificationUrlComplete { get; set; }

        /// <summary>
        /// EPOS will need to include this identifier in the future requests to the authorisation endpoint
        /// </summary>
        [JsonProperty("device_code")]
        public string DeviceCode { get; set; }
        /// <summary>
        /// Un- authorisation QR code that should be displayed to the merchant so they can scan with their mobile device/s
        /// </summary>
        [JsonProperty("qr_code")]
        public string QrCode { get; set; }

        /// <summary>
        /// Interval between requests in seconds
        /// </summary>
        [JsonProperty("interval")]
        public int Interval { get; set; }

        /// <summary>
        /// Expiry time in seconds for the registration and user code will be valid until this time
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        public static TeyaDeviceVerificationResponse FromJson(string json) => JsonConvert.DeserializeObject<TeyaDeviceVerificationResponse>(json, Converter.Settings);
    }

    public static class TeyaDeviceVerificationResponseSerialize
    {
        public static string ToJson(this TeyaDeviceVerificationResponse self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
