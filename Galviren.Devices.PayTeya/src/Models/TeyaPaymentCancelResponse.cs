/*
 * Extends the payment response with an id and an amounts object. Error, status and payment fields
 * are read from the same JSON body.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{

    public class TeyaPaymentCancelResponse : TeyaPaymentResponse
    {
        /// <summary>
        /// The disambiguation identifier
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The JSON key total_amount fills Amount; Currency is taken as sent.
        /// </summary>
        [JsonProperty("amounts")]
        public Amounts Amounts { get; set; }

        /// <summary>
        /// Returns this derived type. The ToJson extension below writes it through the same shared
        /// settings.
        /// </summary>
        public static TeyaPaymentCancelResponse FromJson(string json) => JsonConvert.DeserializeObject<TeyaPaymentCancelResponse>(json, Converter.Settings);
    }

    public class Amounts
    {
        [JsonProperty("total_amount")]
        public int Amount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

    }

    public static class TeyaPaymentCancelResponseSerialize
    {
        public static string ToJson(this TeyaPaymentCancelResponse self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }


}
