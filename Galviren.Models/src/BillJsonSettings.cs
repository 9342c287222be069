/*
 * Configures Newtonsoft.Json for bills so that empty, default and valueless members are left out
 * of the output. Settings combines a custom contract resolver, which attaches a per-type
 * ShouldSerialize check to each property, with converters and ISO dates read as UTC.
 * BillDiscountConverter turns discount objects with no content into null in both directions. To
 * write a non-empty discount it uses SerializerLite, which has no converters, so writing does not
 * call back into BillDiscountConverter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Galviren
{
    /// <summary>
    /// /limited serizaliser
    /// </summary>
    internal static class BillJsonSetting
    {
        /// <summary>
        /// Builds a bare serializer that has the same null, default and metadata handling as
        /// Settings but no converters or custom resolver.
        /// </summary>
        private static JsonSerializer GetSerializerLite()
        {
            return new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateParseHandling = DateParseHandling.None
            };

        }


        /// <summary>
        /// DateParseHandling.None keeps date-like strings as strings while tokens are read, and
        /// AssumeUniversal makes the ISO converter treat timestamps without a zone as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = 
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                ContractResolver = BillContractResolver.Singleton,
                Converters =
                {
                    FontAttributeConverter.Singleton,
                    CommandConverter.Singleton,
                    BillDiscountConverter.Singleton,
                    BillDphConverter.Singleton,
                    BillBarCodeConverter.Singleton,
    
                    new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
                },
                DateParseHandling = DateParseHandling.None
            };

        /// <summary>
        /// Used by BillDiscountConverter.WriteJson; the serializer passed to that method includes
        /// this converter, so writing the discount with it would call the converter again without
        /// end.
        /// </summary>
        public static readonly JsonSerializer SerializerLite = GetSerializerLite();
    }

    /// <summary>
    /// Collapses discount objects with no content to JSON null and reads such objects back as null.
    /// </summary>
    public class BillDiscountConverter : JsonConverter
    {
        public static readonly BillDiscountConverter Singleton = new BillDiscountConverter();

        public override bool CanConvert(Type t)
        {
            return t == typeof(Bill.Discount);
        }



        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // An explicit JSON null yields null rather than an empty discount.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var obj = JToken.Load(reader);

            if (obj.Type == JTokenType.Object)
            {
                var res = new Bill.Discount();

                serializer.Populate(obj.CreateReader(), res);

                // An object with no percentage, no cash amount and no text is read as null, so {}
                // deserializes to null.
                if (!res.discount.HasValue && !res.discountCash.HasValue && string.IsNullOrEmpty(res.text))
                    return null;

                return res;

            }

            // Tokens that are not objects, such as a bare number or string, are also read as null.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if(untypedValue == null || !(untypedValue is Bill.Discount))
            {
                writer.WriteNull();
                return;
            }

            var discount = untypedValue as Bill.Discount;

            // Unlike ReadJson, text alone does not keep the object: a discount that has only text
            // is written as null.
            if(!discount.discount.HasValue && !discount.discountCash.HasValue)
            {
                writer.WriteNull();
                return;
            }

            BillJsonSetting.SerializerLite.Serialize(writer, discount);

        }


    }

    /// <summary>
    /// Adds a ShouldSerialize predicate to each property according to its declared type, so empty
    /// or valueless members are omitted from output. The checks apply only when writing, and the
    /// exact type comparison means derived types are not matched.
    /// </summary>
    public class BillContractResolver : DefaultContractResolver
    {
        public static readonly BillContractResolver Singleton = new BillContractResolver();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Font attributes are written only when FontAttDefNo is positive.
            if (property.PropertyType == typeof(FontAttribute))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (FontAttribute)(property.ValueProvider.GetValue(q));

                    return item != null && item.FontAttDefNo > 0;
                };
            }
            else if (property.PropertyType == typeof(Dph))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (Dph)(property.ValueProvider.GetValue(q));
                    
                    return item != null && item.HasValue;
                };
            }
            else if (property.PropertyType.IsEnum && property.PropertyType == typeof(Command))
            {
                // Any exception while reading the value causes the property to be skipped.
                property.ShouldSerialize = q =>
                {
                    try
                    {
                        var item = (Command)property.ValueProvider.GetValue(q);
                     
                        // Zero is treated as "no command", so only non-zero flags are written.
                        return (uint)item != 0;
                      }
                    catch (Exception)
                    {
                        //NOP
                    }
                    

                    // want to serilize only if has value
                    return false;

                };

            }
            else if (property.PropertyType == typeof(Bill.Discount))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (Bill.Discount)(property.ValueProvider.GetValue(q));

                    return item != null && (item.discount.HasValue || item.discountCash.HasValue);
                };

            }
            else if (property.PropertyType == typeof(List<Bill.Payment>))
            {
                // This check and the next three for collection types write a collection only when
                // it is non-null and has at least one element.
                property.ShouldSerialize = q =>
                {
                    var item = (List<Bill.Payment>)(property.ValueProvider.GetValue(q));

                    return item != null && item.Count > 0;
                };

            }
            else if (property.PropertyType == typeof(List<BillItem>))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (List<BillItem>)(property.ValueProvider.GetValue(q));

                    return item != null && item.Count > 0;
                };

            }
            else if (property.PropertyType == typeof(List<TextItem>))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (List<TextItem>)(property.ValueProvider.GetValue(q));

                    return item != null && item.Count > 0;
                };

            }
            else if (property.PropertyType == typeof(List<CommandDef>))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (List<CommandDef>)(property.ValueProvider.GetValue(q));

                    return item != null && item.Count > 0;
                };

            }
            else if (property.PropertyType == typeof(AnswerCollection))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (AnswerCollection)(property.ValueProvider.GetValue(q));

                    return item != null && item.Count > 0;
                };

            }
            else if (property.PropertyType == typeof(DateDesc))
            {
                // A date description is written if it either requests date printing or carries
                // text.
                property.ShouldSerialize = q =>
                {
                    var item = (DateDesc)(property.ValueProvider.GetValue(q));

                    return item != null && (item.PrintDate || !string.IsNullOrEmpty(item.Text));
                };

            }
            else if (property.PropertyType == typeof(TotalDesc))
            {
                property.ShouldSerialize = q =>
                {
                    var item = (TotalDesc)(property.ValueProvider.GetValue(q));

                    return item != null && item.Total.HasValue;
                };

            }
            else if (property.PropertyType == typeof(Bill.Payment))
            {
                // A payment is kept when its value is non-zero or it has text, so a zero payment
                // that has a label is still written.
                property.ShouldSerialize = q =>
                {
                    var item = (Bill.Payment)(property.ValueProvider.GetValue(q));

                    return item != null && (item.PaymentValue != 0 || !string.IsNullOrEmpty(item.Text));

                };
            }
            else if (property.PropertyType == typeof(string) && property.DefaultValue == null)
            {
                // Covers only strings with no declared default; empty strings are omitted as well
                // as nulls, while strings that have a default fall under DefaultValueHandling.
                property.ShouldSerialize = q =>
                {
                    var item = (string)(property.ValueProvider.GetValue(q));
                    return !string.IsNullOrEmpty(item);
                };
            }

            return property;
        }


    }





}
