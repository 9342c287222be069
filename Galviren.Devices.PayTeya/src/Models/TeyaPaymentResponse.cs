using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// A payment response also carries the error fields, so a single body can be read either as an
    /// error or as a payment.
    /// </summary>
    public class TeyaPaymentResponse :TeyaErrorResponse
    {
        /// <summary>
        /// Defaults to New when status is absent from the JSON.
        /// </summary>
        [JsonProperty("status")]
        public TeyaBase.Status Status { get; set; } = TeyaBase.Status.New;

        /// <summary>
        /// The date and time when the transaction has been created. This is an ISO 8601 date-time without the time zone - ALWAYS UTC
        /// </summary>
        [JsonProperty("created_at")]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// The device ID
        /// </summary>
        [JsonProperty("epos_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string EposInstanceId { get; set; }

        /// <summary>
        /// The unique identifier for the payment - the disambiguation identifier
        /// </summary>
        [JsonProperty("gateway_payment_id", NullValueHandling = NullValueHandling.Ignore)]
        public string GatewayPaymentId { get; set; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public TransactionMetadata Metadata { get; set; }

        /// <summary>
        /// Unique identifier for the transaction
        /// </summary>
        [JsonProperty("payment_request_id")]
        public string PaymentRequestId { get; set; }

        /// <summary>
        /// Total amount to be collected from the payer
        /// </summary>
        [JsonProperty("requested_amount")]
        public RequestedAmount RequestedAmount { get; set; }

        /// <summary>
        /// The reference ID by external applicatio
        /// </summary>
        [JsonProperty("source_reference_id")]
        public string SourceReferenceId { get; set; }

        [JsonProperty("status_reason", NullValueHandling = NullValueHandling.Ignore)]
        public TeyaBase.StatusReason? StatusReason { get; set; }

        /// <summary>
        /// Typed as Guid here but as string in the request, so a non-GUID store_id in a response
        /// fails deserialization.
        /// </summary>
        [JsonProperty("store_id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? StoreId { get; set; }

        /// <summary>
        /// Id of Payment Terminal
        /// </summary>
        [JsonProperty("terminal_id", NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalId { get; set; }

        /// <summary>
        /// This endpoint shouldn't be used since is not well supported by the overall API
        /// </summary>
        [JsonProperty("transaction_id", NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete("Pouzi GatewayPaymentId. Pozor prestava sa podporovat cez API", true)]
        public string TransactionId { get; set; }

        [JsonProperty("transaction_type")]
        public TeyaBase.TransactionType TransactionType { get; set; }

        /// <summary>
        /// The date and time when the transaction has been updated. This is an ISO 8601 date-time without the time zone - ALWAYS UTC
        /// </summary>
        [JsonProperty("updated_at")]
        public DateTimeOffset UpdatedAt { get; set; }

        /// <summary>
        /// An error takes priority over status; a successful payment returns an empty string, and
        /// anything else gives "&lt;reason text&gt; Stav: &lt;status text&gt;".
        /// </summary>
        public override string ToString()
        {
            if (IsError)
            {
                return base.ToString();
            }
            if (Status == TeyaBase.Status.Successful)
            {
                return String.Empty;
            }

            string c = String.Empty;

            // The reason text is added only when status_reason was present in the JSON.
            if (StatusReason.HasValue)
                c += GetStatusReasonText() + " ";

            c += $"Stav: {GetStatusText()}";

            return c;
        }

        /// <summary>
        /// Resource key is "PayTeyaStatus" plus the member name, e.g. "PayTeyaStatusFailed", with a
        /// fallback to the unknown text.
        /// </summary>
        public string GetStatusText()
        {
            return Galviren.Core.Country.GetStringOrNull($"PayTeyaStatus{Status.ToString()}", typeof(Properties.PayTeyaResources)) ?? Properties.PayTeyaResources.PayTeyaStatusUnKnown;
        }

        /// <summary>
        /// With no reason the key becomes "PayTeyaStatusReason"; if no resource has that name, the
        /// UnknowError text is returned.
        /// </summary>
        public string GetStatusReasonText()
        {
            return Galviren.Core.Country.GetStringOrNull($"PayTeyaStatusReason{StatusReason?.ToString()}", typeof(Properties.PayTeyaResources)) ?? Properties.PayTeyaResources.PayTeyaStatusReasonUnknowError;
        }

        public static TeyaPaymentResponse FromJson(string json) => JsonConvert.DeserializeObject<TeyaPaymentResponse>(json, Converter.Settings);
    }

    public class TransactionMetadata
    {
        [JsonProperty("payment_method_details", NullValueHandling = NullValueHandling.Ignore)]
        public TeyaPaymentMethodDetails PaymentMethodDetails { get; set; }
    }
    public static class TeyaPaymentResponseSerialize
    {
        public static string ToJson(this TeyaPaymentResponse self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }


    /// <summary>
    /// Amount is an int in the currency's minor units as sent to the service; Tip is already
    /// included in Amount, not added to it.
    /// </summary>
    public class RequestedAmount
    {
        [JsonProperty("amount")]
        public int Amount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// Tip amount, that has already been included in the amount property
        /// </summary>
        [JsonProperty("tip", NullValueHandling = NullValueHandling.Ignore)]
        public int? Tip { get; set; }
    }


}
