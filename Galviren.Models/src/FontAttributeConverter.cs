/*
 * Maps a FontAttribute to and from a bare JSON integer, its FontAttDefNo. Reading accepts only an
 * integer token, which it turns into a new FontAttribute through the Tools ToInt extension; every
 * other token type reads as null. Writing emits the number only when it is positive. A
 * FontAttribute whose number is 0, for example, is written as null and so reads back as null
 * rather than as an attribute.
 */
using Newtonsoft.Json;
using System;
using Tools;

namespace Galviren {
    ///<summary>converter funkce dle: https://stackoverflow.com/questions/11361153/writing-json-de-serializer-using-json-net
    ///</summary>
    /// <remarks>Created 2023-07-02</remarks>
    public class FontAttributeConverter : Newtonsoft.Json.JsonConverter {
        public static readonly FontAttributeConverter Singleton = new FontAttributeConverter();

        public override bool CanConvert(Type t) {
            return t == typeof(FontAttribute);
        }

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) return null;
            var jObject = Newtonsoft.Json.Linq.JToken.Load(reader);

            if (jObject.Type == Newtonsoft.Json.Linq.JTokenType.Integer) {
                return new FontAttribute(((object)jObject).ToInt(0));
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer) {
            if (untypedValue == null || untypedValue is not FontAttribute) {
                writer.WriteNull();
                return;
            } else {
                FontAttribute fatt = (FontAttribute)untypedValue;
                // For example, FontAttDefNo 3 is written as 3, while 0 or -2 is written as null.
                if (fatt.FontAttDefNo <= 0) {
                    writer.WriteNull();
                } else {
                    writer.WriteValue(fatt.FontAttDefNo);
                }
                return;
            }
        }

        public override bool CanWrite => base.CanWrite;
    }
}
