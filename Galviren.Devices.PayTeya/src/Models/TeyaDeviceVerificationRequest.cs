/*
 * Carries a client id and secret as snake_case JSON. FromJson and the ToJson extension both go
 * through the shared Converter.Settings, so this type is read and written under one configuration.
 */
using Newtonsoft.Json;

namespace Galviren.Devices.PayTeya.Models
{
    public class TeyaDeviceVerificationRequest
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }

        public static TeyaDeviceVerificationRequest FromJson(string json) => JsonConvert.DeserializeObject<TeyaDeviceVerificationRequest>(json, Converter.Settings);
    }

    public static class TeyaDeviceVerificationRequestSerialize
    {
        public static string ToJson(this TeyaDeviceVerificationRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
