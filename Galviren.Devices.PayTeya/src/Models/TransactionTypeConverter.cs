/*
 * Maps TransactionType to and from JSON. Only the string "SALE" and the member Sale are
 * recognised, and anything else throws in either direction.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    internal class TransactionTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(TeyaBase.TransactionType) || t == typeof(TeyaBase.TransactionType?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            // Matching is exact and case-sensitive, so "sale" also throws.
            if (value == "SALE")
            {
                return TeyaBase.TransactionType.Sale;
            }
            // Unlike the other enum converters, this one has no fallback member, so any other text
            // raises this exception.
            throw new Exception("Cannot unmarshal type TransactionType");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null) 
            {
                serializer.Serialize(writer, null);
                return;
            }

            var value = (TeyaBase.TransactionType)untypedValue;

            if (value == TeyaBase.TransactionType.Sale)
            {
                serializer.Serialize(writer, "SALE");
                return;
            }
            // Any member other than Sale cannot be written and raises this exception.
            throw new Exception("Cannot marshal type TransactionType");
        }

        public static readonly TransactionTypeConverter Singleton = new TransactionTypeConverter();
    }
}
