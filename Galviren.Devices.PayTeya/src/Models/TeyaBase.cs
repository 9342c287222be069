namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// Enums shared by the Teya models; the JSON strings are mapped by the converters beside them.
    /// </summary>
    public class TeyaBase
    {
        public enum Status { None = 0, New, InProgress, Cancelling, Cancelled, Failed, Successful, Unknown }

        public enum StatusReason { None = 0, CancelledByEpos, CancelledByUser, CardProcessingError, CommTimeout, ConnectionError, DeclinedOffline, DeclinedOnline, InvalidParameters, AmountMismatch, InsufficientFunds, UnknowError, Timeout, Unknown }

        public enum TransactionType { Sale = 0 }

        public enum EntryMode { UNKNOWN = 0, ECOM, EMV_PIN, CONTACT_ICC, EMV_CONTACTLESS, KEYED, MAGSTRIPE_SWIPED, ON_FILE, MAGSTRIPE_FALLBACK }

        public enum VerificationMethod { UNKNOWN = 0, ELECTRONIC_SIGNATURE, MANUAL, SIGNATURE, OFFLINE_PIN, ONLINE_PIN, OFFLINE_PIN_PLUS_SIGNATURE, SECURED_ELECTRONIC_COMMERCE, NONE, ON_DEVICE }
    }
}
