/*
 * Translates the Status enum, nullable or not, between upper-snake-case wire strings and
 * PascalCase members. Reading and writing use two separately kept switch tables, so a new member
 * needs a case in both to survive a round trip.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    internal class StatusConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(TeyaBase.Status) || t == typeof(TeyaBase.Status?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null short-circuits to a null result, leaving a nullable Status empty.
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            switch (value)
            {
                case "CANCELLED":
                    return TeyaBase.Status.Cancelled;

                case "CANCELLING":
                    return TeyaBase.Status.Cancelling;

                case "FAILED":
                    return TeyaBase.Status.Failed;

                case "IN_PROGRESS":
                    return TeyaBase.Status.InProgress;

                case "NEW":
                    return TeyaBase.Status.New;

                case "SUCCESSFUL":
                    return TeyaBase.Status.Successful;

                // Any unlisted or differently cased text, such as "in_progress", becomes Unknown.
                default:
                    return TeyaBase.Status.Unknown;
            }
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null) 
            {
                serializer.Serialize(writer, null);
                return;
            }

            // The unboxing cast needs the boxed value to be a Status; null was handled above.
            var value = (TeyaBase.Status)untypedValue;

            switch (value)
            {
                case TeyaBase.Status.Cancelled:
                    serializer.Serialize(writer, "CANCELLED");
                    return;

                case TeyaBase.Status.Cancelling:
                    serializer.Serialize(writer, "CANCELLING");
                    return;

                case TeyaBase.Status.Failed:
                    serializer.Serialize(writer, "FAILED");
                    return;

                case TeyaBase.Status.InProgress:
                    serializer.Serialize(writer, "IN_PROGRESS");
                    return;

                case TeyaBase.Status.New:
                    serializer.Serialize(writer, "NEW");
                    return;

                case TeyaBase.Status.Successful:
                    serializer.Serialize(writer, "SUCCESSFUL");
                    return;

                // Members without a case here, Unknown among them, are written as "NEW". An
                // Unknown status that is serialised and read back therefore becomes New.
                default:
                    serializer.Serialize(writer, "NEW");
                    return;
            }
        }

        public static readonly StatusConverter Singleton = new StatusConverter();
    }
}
