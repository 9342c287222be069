/*
 * Serialises a gateway payment id and an amount through the shared Converter.Settings, and reads
 * them back the same way.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    public class TeyaPaymentCancelRequest
    {
        /// <summary>
        /// The id is left out of the JSON when null.
        /// </summary>
        [JsonProperty("gateway_payment_id", NullValueHandling = NullValueHandling.Ignore)]
        public string GatewayPaymentId { get; set; }

        /// <summary>
        /// Amount is a non-nullable int with no null handling, so it is always written, as 0 when
        /// never set.
        /// </summary>
        [JsonProperty("amount")]
        public int Amount { get; set; }

        public static TeyaPaymentCancelRequest FromJson(string json) => JsonConvert.DeserializeObject<TeyaPaymentCancelRequest>(json, Converter.Settings);
    }

    public static class TeyaPaymentCancelRequestSerialize
    {
        public static string ToJson(this TeyaPaymentCancelRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
