using Newtonsoft.Json;

namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// Payment request body. store_id and transaction_type are always written, and the other ids
    /// are dropped when they are null.
    /// </summary>
    public class TeyaPaymentRequest
    {
        /// <summary>
        /// The device ID
        /// </summary>
        [JsonProperty("epos_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string EposInstanceId { get; set; }

        /// <summary>
        /// Backing field created lazily, so RequestedAmount is never null when read and is always
        /// serialized as an object.
        /// </summary>
        internal RequestedAmount requestedAmount;

        [JsonProperty("requested_amount")]
        public RequestedAmount RequestedAmount { get => requestedAmount ??= new RequestedAmount(); set => requestedAmount = value; }

        /// <summary>
        /// Reference ID by external application
        /// </summary>
        [JsonProperty("source_reference_id", NullValueHandling = NullValueHandling.Ignore)]
        public string SourceReferenceId { get; set; }

        /// <summary>
        /// Store identifier - assigned by payment provider
        /// </summary>
        [JsonProperty("store_id")]
        public string StoreId { get; set; }

        /// <summary>
        /// The identifier for the device used to execute the transaction
        /// </summary>
        [JsonProperty("terminal_id", NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalId { get; set; }

        /// <summary>
        /// Serialized through TransactionTypeConverter, which accepts only Sale.
        /// </summary>
        [JsonProperty("transaction_type")]
        public TeyaBase.TransactionType TransactionType { get; set; }

        public static TeyaPaymentRequest FromJson(string json) => JsonConvert.DeserializeObject<TeyaPaymentRequest>(json, Converter.Settings);
    }

    public static class TeyaPaymentRequestSerialize
    {
        public static string ToJson(this TeyaPaymentRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

}
