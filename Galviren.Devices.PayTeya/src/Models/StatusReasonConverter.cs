/*
 * Converts StatusReason values between wire strings and enum members. ReadJson starts from
 * UnknowError and overwrites it from an exact, case-sensitive table, while WriteJson uses a second
 * table. The two tables do not mirror each other: UnknowError is written as "UNKNOWN", which reads
 * back as Unknown. A new member needs entries in both switches.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    internal class StatusReasonConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(TeyaBase.StatusReason) || t == typeof(TeyaBase.StatusReason?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null returns null before any string is read, so a nullable StatusReason stays
            // unset.
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);

            // Starting value. The default branch below assigns the same member, so it is also the
            // result for unlisted text.
            var r = TeyaBase.StatusReason.UnknowError;

            switch (value)
            {
                case "CANCELLED_BY_EPOS":
                    r = TeyaBase.StatusReason.CancelledByEpos;
                    break;

                case "CANCELLED_BY_USER":
                    r = TeyaBase.StatusReason.CancelledByUser;
                    break;

                case "CARD_PROCESSING_ERROR":
                    r = TeyaBase.StatusReason.CardProcessingError;
                    break;

                case "COMM_TIMEOUT":
                    r = TeyaBase.StatusReason.CommTimeout;
                    break;

                case "CONNECTION_ERROR":
                    r = TeyaBase.StatusReason.ConnectionError;
                    break;

                case "DECLINED_OFFLINE":
                    r = TeyaBase.StatusReason.DeclinedOffline;
                    break;

                case "DECLINED_ONLINE":
                    r = TeyaBase.StatusReason.DeclinedOnline;
                    break;

                case "INVALID_PARAMETERS":
                    r = TeyaBase.StatusReason.InvalidParameters;
                    break;

                case "AMOUNT_MISMATCH":
                    r = TeyaBase.StatusReason.AmountMismatch;
                    break;

                case "INSUFFICIENT_FUNDS":
                    r = TeyaBase.StatusReason.InsufficientFunds;
                    break;

                // The wire spelling "UNKNOW_ERROR" is matched literally. "UNKNOWN_ERROR" would not
                // match here, but it lands in the default, which gives the same UnknowError.
                case "UNKNOW_ERROR":
                    r = TeyaBase.StatusReason.UnknowError;
                    break;

                case "TIMEOUT":
                    r = TeyaBase.StatusReason.Timeout;
                    break;

                case "UNKNOWN":
                    r = TeyaBase.StatusReason.Unknown;
                    break;

                // Unmatched or differently cased text becomes UnknowError: "timeout" gives
                // UnknowError rather than Timeout.
                default:
                    r = TeyaBase.StatusReason.UnknowError;
                    break;
            }

            return r;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null) 
            {
                serializer.Serialize(writer, null);
                return;
            }

            // Only reached with a non-null boxed StatusReason, because null returned above.
            var value = (TeyaBase.StatusReason)untypedValue;

            switch (value)
            {
                case TeyaBase.StatusReason.CancelledByEpos:
                    serializer.Serialize(writer, "CANCELLED_BY_EPOS");
                    return;

                case TeyaBase.StatusReason.CancelledByUser:
                    serializer.Serialize(writer, "CANCELLED_BY_USER");
                    return;

                case TeyaBase.StatusReason.CardProcessingError:
                    serializer.Serialize(writer, "CARD_PROCESSING_ERROR");
                    return;

                case TeyaBase.StatusReason.CommTimeout:
                    serializer.Serialize(writer, "COMM_TIMEOUT");
                    return;

                case TeyaBase.StatusReason.ConnectionError:
                    serializer.Serialize(writer, "CONNECTION_ERROR");
                    return;

                case TeyaBase.StatusReason.DeclinedOffline:
                    serializer.Serialize(writer, "DECLINED_OFFLINE");
                    return;

                case TeyaBase.StatusReason.DeclinedOnline:
                    serializer.Serialize(writer, "DECLINED_ONLINE");
                    return;

                case TeyaBase.StatusReason.Timeout:
                    serializer.Serialize(writer, "TIMEOUT");
                    return;

                case TeyaBase.StatusReason.Unknown:
                    serializer.Serialize(writer, "UNKNOWN");
                    return;

                case TeyaBase.StatusReason.InvalidParameters:
                    serializer.Serialize(writer, "INVALID_PARAMETERS");
                    return;

                case TeyaBase.StatusReason.AmountMismatch:
                    serializer.Serialize(writer, "AMOUNT_MISMATCH");
                    return;

                case TeyaBase.StatusReason.InsufficientFunds:
                    serializer.Serialize(writer, "INSUFFICIENT_FUNDS");
                    return;

                // UnknowError shares the "UNKNOWN" string with Unknown, so after serialising and
                // reading back the value is Unknown.
                case TeyaBase.StatusReason.UnknowError:
                    serializer.Serialize(writer, "UNKNOWN");
                    return;

                // Values outside the named members, such as an integer cast to the enum, are also
                // written as "UNKNOWN".
                default:
                    serializer.Serialize(writer, "UNKNOWN");
                    return;
            }
        }

        public static readonly StatusReasonConverter Singleton = new StatusReasonConverter();
    }
}
