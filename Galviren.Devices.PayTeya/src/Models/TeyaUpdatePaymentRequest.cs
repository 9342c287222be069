using Newtonsoft.Json;

namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// Body of the status change of a payment request; the driver sends only CANCELLING.
    /// </summary>
    public class TeyaUpdatePaymentRequest
    {
        [JsonProperty("status")]
        public TeyaBase.Status Status { get; set; }
    }

    /// <summary>
    /// Answer to the status change: the status the request now has, or an error.
    /// </summary>
    public class TeyaUpdatePaymentResponse : TeyaErrorResponse
    {
        [JsonProperty("status")]
        public TeyaBase.Status Status { get; set; }

        public bool Success => IsSuccess;
    }
}
