/*
 * Reads and writes Dph values for Json.NET, using the Dph's own HasValue flag to decide whether a
 * value exists. A JSON object is populated into a new Dph and returned only when HasValue is true.
 * On write, a missing value, a value of another type, or a Dph without a value becomes null. A Dph
 * that has a value is written by BillJsonSetting.SerializerLite.
 */
using Newtonsoft.Json;
using System;

namespace Galviren {
    /// <summary>Galviren Bill.Dph JSON converter, empty value serializes to null</summary>
    public class BillDphConverter : Newtonsoft.Json.JsonConverter {
        public static readonly BillDphConverter Singleton = new BillDphConverter();

        public override bool CanConvert(Type t) {
            return t == typeof(Dph);
        }

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) return null;
            var jObject = Newtonsoft.Json.Linq.JToken.Load(reader);
            if (jObject.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
                Dph dph = new Dph();
                // Populate uses the caller's serializer, so that serializer's settings decide how
                // the object's properties map onto the Dph.
                serializer.Populate(jObject.CreateReader(), dph);
                if (!dph.HasValue) {
                    return null;
                } else {
                    return dph;
                }
            }
            // Tokens that are not objects read as null, the same as a Dph without a value.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer) {
            if (untypedValue == null || untypedValue is not Dph) {
                writer.WriteNull();
                return;
            } else {
                Dph output = (Dph)untypedValue;
                if (!output.HasValue) {
                    writer.WriteNull();
                    return;
                } else {
                    BillJsonSetting.SerializerLite.Serialize(writer, output);
                    return;
                }
            }
        }
    }
}
