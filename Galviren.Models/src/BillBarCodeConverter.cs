/*
 * Reads and writes BarCode values for Json.NET, and treats a bar code whose Code is null or empty
 * as JSON null in both directions. ReadJson loads the token, fills a new BarCode through the
 * caller's serializer, and keeps it only when Code has text. WriteJson writes null for anything
 * else and otherwise passes the object to BillJsonSetting.SerializerLite.
 */
using Newtonsoft.Json;
using System;

namespace Galviren {
    /// <summary>Galviren Bill.BarCode JSON converter, empty code serializes to null</summary>
    public class BillBarCodeConverter : Newtonsoft.Json.JsonConverter {
        public static readonly BillBarCodeConverter Singleton = new BillBarCodeConverter();

        public override bool CanConvert(Type t) {
            return t == typeof(BarCode);
        }

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer) {
            // This check runs before the token is loaded, so a literal null returns null without
            // building a JToken.
            if (reader.TokenType == JsonToken.Null) return null;
            var jObject = Newtonsoft.Json.Linq.JToken.Load(reader);
            if (jObject.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
                BarCode barCode = new BarCode();
                serializer.Populate(jObject.CreateReader(), barCode);
                if (string.IsNullOrEmpty(barCode.Code)) {
                    return null;
                } else {
                    return barCode;
                }
            }
            // Any token that is not an object, such as a string or a number, also reads as null.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer) {
            if (untypedValue == null || untypedValue is not BarCode) {
                writer.WriteNull();
                return;
            } else {
                BarCode output = (BarCode)untypedValue;
                if (string.IsNullOrEmpty(output.Code)) {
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
