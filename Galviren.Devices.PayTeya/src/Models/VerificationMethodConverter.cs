/*
 * Converts VerificationMethod between wire strings and enum members. Reading matches exact,
 * case-sensitive text and sends anything else to UNKNOWN. Writing upper-cases the member name,
 * which equals the listed wire strings, so each listed member round-trips.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    internal class VerificationMethodConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(TeyaBase.VerificationMethod) || t == typeof(TeyaBase.VerificationMethod?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null returns null, so a nullable VerificationMethod remains unset.
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            switch (value)
            {
                case "ELECTRONIC_SIGNATURE":
                    return TeyaBase.VerificationMethod.ELECTRONIC_SIGNATURE;
                case "MANUAL":
                    return TeyaBase.VerificationMethod.MANUAL;
                case "SIGNATURE":
                    return TeyaBase.VerificationMethod.SIGNATURE;
                case "OFFLINE_PIN":
                    return TeyaBase.VerificationMethod.OFFLINE_PIN;
                case "ONLINE_PIN":
                    return TeyaBase.VerificationMethod.ONLINE_PIN;
                case "OFFLINE_PIN_PLUS_SIGNATURE":
                    return TeyaBase.VerificationMethod.OFFLINE_PIN_PLUS_SIGNATURE;
                case "SECURED_ELECTRONIC_COMMERCE":
                    return TeyaBase.VerificationMethod.SECURED_ELECTRONIC_COMMERCE;
                case "NONE":
                    return TeyaBase.VerificationMethod.NONE;

            }
            // Unlisted text, such as a new method name or lower-case "none", becomes UNKNOWN.
            return TeyaBase.VerificationMethod.UNKNOWN;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null) 
            {
                serializer.Serialize(writer, null);
                return;
            }

            var value = (TeyaBase.VerificationMethod)untypedValue;

            // UNKNOWN is written as "UNKNOWN". It has no case above, so it reads back through the
            // fallback as UNKNOWN.
            serializer.Serialize(writer, value.ToString().ToUpper());
        }

        public static readonly VerificationMethodConverter Singleton = new VerificationMethodConverter();
    }
}
