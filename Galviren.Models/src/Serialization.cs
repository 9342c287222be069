/*
 * Gives Answer JSON conversion in both directions through one shared Newtonsoft settings object.
 * That object also names the Bill contract resolver and the Bill-related converters. The
 * JsonProperty names on Answer decide the keys.
 */
using Galviren;
using System.Linq.Expressions;
using System.Globalization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Galviren;

#region Serialization
public partial class Answer
{
    public static Answer FromJSON(string jsonData)
    {
        return JsonConvert.DeserializeObject<Answer>(jsonData, AnswerConverter.Settings);
    }

    /// <summary>
    /// Because defaults are ignored, a false "chyba", a zero "chybaLevel" and null fields are left
    /// out of the output.
    /// </summary>
    public static string ToJson(Answer self, Newtonsoft.Json.Formatting formatting = Newtonsoft.Json.Formatting.None)
    {
        var json = JsonConvert.SerializeObject(self, formatting, AnswerConverter.Settings);
        return json;
    }
}

internal static class AnswerConverter
{
    /// <summary>
    /// DateParseHandling.None keeps raw date text until the ISO converter reads it. There,
    /// timestamps without an offset are taken as UTC.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        DefaultValueHandling = DefaultValueHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        ContractResolver = BillContractResolver.Singleton,
        Converters =
            {
                FontAttributeConverter.Singleton,
                BillDiscountConverter.Singleton,
                BillDphConverter.Singleton,
                BillBarCodeConverter.Singleton,
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
    };
}
#endregion
