/*
 * Maps the EntryMode enum, nullable or not, to and from JSON strings for Newtonsoft.Json. ReadJson
 * matches the wire text exactly and case-sensitively, and turns anything unlisted into UNKNOWN.
 * WriteJson emits the member name upper-cased, so each listed member round-trips unchanged.
 */
using Newtonsoft.Json;
using System;

namespace Galviren.Devices.PayTeya.Models
{
    internal class EntryModeConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(TeyaBase.EntryMode) || t == typeof(TeyaBase.EntryMode?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null returns null before any string is read, so a nullable EntryMode stays
            // null.
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            switch (value)
            {
                case "ECOM":
                    return TeyaBase.EntryMode.ECOM;
                case "EMV_PIN":
                    return TeyaBase.EntryMode.EMV_PIN;
                case "CONTACT_ICC":
                    return TeyaBase.EntryMode.CONTACT_ICC;
                case "EMV_CONTACTLESS":
                    return TeyaBase.EntryMode.EMV_CONTACTLESS;
                case "KEYED":
                    return TeyaBase.EntryMode.KEYED;
                case "MAGSTRIPE_SWIPED":
                    return TeyaBase.EntryMode.MAGSTRIPE_SWIPED;
                case "ON_FILE":
                    return TeyaBase.EntryMode.ON_FILE;
                case "MAGSTRIPE_FALLBACK":
                    return TeyaBase.EntryMode.MAGSTRIPE_FALLBACK;
            }
            // Reached for any unmatched text, including different casing: "ecom" gives UNKNOWN,
            // not ECOM.
            return TeyaBase.EntryMode.UNKNOWN;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null) 
            {
                serializer.Serialize(writer, null);
                return;
            }

            var value = (TeyaBase.EntryMode)untypedValue;

            // Upper-casing the name writes UNKNOWN as "UNKNOWN". That text has no case above, so
            // it reads back through the fallback as UNKNOWN again.
            serializer.Serialize(writer, value.ToString().ToUpper());
        }

        public static readonly EntryModeConverter Singleton = new EntryModeConverter();
    }
}
