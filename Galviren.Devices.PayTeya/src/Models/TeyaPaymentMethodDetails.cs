/*
 * Describes how a payment was carried out: card data, entry mode, verification method and acquirer
 * codes, each omitted from JSON when null. The two text helpers turn the enum values into
 * localised resource strings, and fall back to a fixed UNKNOWN text when no string is found.
 */
using Newtonsoft.Json;

namespace Galviren.Devices.PayTeya.Models
{
    public class TeyaPaymentMethodDetails
    {
        [JsonProperty("application_id", NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationId { get; set; }

        /// <summary>
        /// Authorisation code
        /// </summary>
        [JsonProperty("authorisation_code", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisationCode { get; set; }

        /// <summary>
        /// Card information
        /// </summary>
        [JsonProperty("card", NullValueHandling = NullValueHandling.Ignore)]
        public Card Card { get; set; }

        /// <summary>
        /// EntryMode is not nullable, so the ignore setting only matters when reading: a JSON null
        /// is skipped and the property keeps its default.
        /// </summary>
        [JsonProperty("entry_mode", NullValueHandling = NullValueHandling.Ignore)]
        public TeyaBase.EntryMode EntryMode { get; set; }

        /// <summary>
        /// Transaction acquirer response code char(2)
        /// </summary>
        [JsonProperty("response_code", NullValueHandling = NullValueHandling.Ignore)]
        public string ResponseCode { get; set; }

        /// <summary>
        /// Same as EntryMode: a JSON null leaves the non-nullable enum at its default.
        /// </summary>
        [JsonProperty("verification_method", NullValueHandling = NullValueHandling.Ignore)]
        public TeyaBase.VerificationMethod VerificationMethod { get; set; }


        [JsonProperty("apn", NullValueHandling = NullValueHandling.Ignore)]
        public string Apn { get; set; }


        public string GetVerificationMethodText()
        {
            // The resource key is the prefix plus the enum member name, so ONLINE_PIN looks up
            // "PayTeyaVerificationMethodONLINE_PIN". When the lookup gives null, the UNKNOWN
            // resource text is used.
            return Galviren.Core.Country.GetStringOrNull($"PayTeyaVerificationMethod{VerificationMethod.ToString()}", typeof(Properties.PayTeyaResources)) ?? Properties.PayTeyaResources.PayTeyaVerificationMethodUNKNOWN;
        }

        public string GetEntryModeText()
        {
            // Uses the same key scheme for entry mode: EMV_CONTACTLESS looks up
            // "PayTeyaEntryModeEMV_CONTACTLESS", with the UNKNOWN entry-mode text as fallback.
            return Galviren.Core.Country.GetStringOrNull($"PayTeyaEntryMode{EntryMode.ToString()}", typeof(Properties.PayTeyaResources)) ?? Properties.PayTeyaResources.PayTeyaEntryModeUNKNOWN;
        }
    }


    /// <summary>
    /// Card fields are plain strings taken as sent; none of them is parsed or checked here.
    /// </summary>
    public class Card
    {
        /// <summary>
        /// Card Brand
        /// </summary>
        [JsonProperty("brand", NullValueHandling = NullValueHandling.Ignore)]
        public string Brand { get; set; }

        /// <summary>
        /// Issue Country
        /// </summary>
        [JsonProperty("issuing_country", NullValueHandling = NullValueHandling.Ignore)]
        public string IssuingCountry { get; set; }

        /// <summary>
        /// The last 4 digit of the PAN
        /// </summary>
        [JsonProperty("last4", NullValueHandling = NullValueHandling.Ignore)]
        public string Last4 { get; set; }

        /// <summary>
        /// Type of card: CREDIT, DEBIT, CHARGEBACK card.
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// First 6 digits of card PAN
        /// </summary>
        [JsonProperty("bin", NullValueHandling = NullValueHandling.Ignore)]
        public string Bin { get; set; }
    }


}
