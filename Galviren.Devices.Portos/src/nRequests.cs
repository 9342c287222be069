/*
 * Data shapes for license-related JSON, mapped by Newtonsoft attributes. Responses inherit
 * optional error fields from ErrorResponse, while the license classes nest storage, model,
 * feature, release and validity data.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Galviren.Devices.Portos
{
    /// <summary>
    /// Base for response bodies. It adds an id and timestamps to the error fields, so one
    /// deserialized object can hold either a result or an error.
    /// </summary>
    public class BaseResponse : ErrorResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Nullable, so a missing time stays null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("time")]
        public DateTime? Time { get; set; }

        [JsonProperty("processTime")]
        public DateTime? ProcessTime { get; set; }
    }

    public class ErrorResponse
    {
        [JsonProperty("title")]
        public string ErrorTitle { get; set; }

        [JsonProperty("status")]
        public int? ErrorStatus { get; set; }

        [JsonProperty("detail")]
        public string ErrorMessage { get; set; }

        [JsonProperty("type")]
        public string ErrorType { get; set; }

        /// <summary>
        /// Only a positive status counts as an error: 404 gives true, while 0 or an absent status
        /// gives false.
        /// </summary>
        public bool IsError
        {
            get
            {
                if (ErrorStatus.HasValue)
                {
                    return ErrorStatus.Value > 0;
                }
                return false;
            }
        }

        public string GetErrorMsg()
        {
            if (!IsError)
            {
                return string.Empty;
            }
            // A status of 404 with title Not Found and detail Missing gives "Not Found, Detail:
            // Missing, Status: 404". A null title or detail prints as empty text.
            return string.Format("{0}, Detail: {1}, Status: {2}",
                ErrorTitle, ErrorMessage, ErrorStatus);
        }
    }

    #region Get Licenses

    /// <summary>
    /// Because it is a list, it serializes as a JSON array of LicenseInfo objects rather than as a
    /// wrapping object.
    /// </summary>
    public class LicenseRequest : List<LicenseInfo>
    {
    }

    public class LicenseInfo
    {
        [JsonProperty("license")]
        public License License { get; set; }

        [JsonProperty("licenseOwnershipOrganizationId")]
        public string LicenseOwnershipOrganizationId { get; set; }

        [JsonProperty("featureSku")]
        public LicenseFeatureSkuX FeatureSku { get; set; }

        [JsonProperty("featureActivationSku")]
        public FeatureActivationType FeatureActivationSku { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }
    }

    public class License
    {
        [JsonProperty("storageSerialNumber")]
        public string StorageSerialNumber { get; set; }

        [JsonProperty("storageModelName")]
        public string StorageModelName { get; set; }
    }

    public class LicensesResponse : BaseResponse
    {
        [JsonProperty("storage")]
        public Storage Storage { get; set; }

        [JsonProperty("features")]
        public List<Feature> Features { get; set; }
    }

    public class Storage
    {
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("model")]
        public Model Model { get; set; }

        /// <summary>
        /// Nullable, so an absent or null value stays null instead of false.
        /// </summary>
        [JsonProperty("isInCustomerWarranty")]
        public bool? IsInCustomerWarranty { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft keeps whatever JSON appears here as a JToken, such as a
        /// JObject, rather than mapping it to a class.
        /// </summary>
        [JsonProperty("customerWarranty")]
        public Object CustomerWarranty { get; set; }
    }

    public class Model
    {
        [JsonProperty("vendorName")]
        public string VendorName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("variant")]
        public string Variant { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("shopSkus")]
        public List<string> ShopSkus { get; set; }
    }

    public class Feature
    {
        [JsonProperty("sku")]
        public string Sku { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("lastVerifiedVersion")]
        public string LastVerifiedVersion { get; set; }

        [JsonProperty("releases")]
        public List<Release> Releases { get; set; }
    }

    public class Release
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Dates here stay as raw strings, unlike Validity, which parses start and end into
        /// DateTime values.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("endOfLifeDate")]
        public string EndOfLifeDate { get; set; }

        /// <summary>
        /// Non-nullable, so a missing isValid reads as false.
        /// </summary>
        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("validity")]
        public Validity Validity { get; set; }
    }

    public class Validity
    {
        /// <summary>
        /// Both ends are nullable, so an open range keeps null where a bound is absent.
        /// </summary>
        [JsonProperty("start")]
        public DateTime? Start { get; set; }
        [JsonProperty("end")]
        public DateTime? End { get; set; }
    }
    #endregion //Get Licences
}
