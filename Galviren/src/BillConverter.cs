/*
 * Shared Json.NET settings that read $-prefixed metadata properties as ordinary data, leave
 * untyped date strings as strings, and read zone-less ISO dates as UTC.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Galviren
{
  internal static class BillConverter
  {
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
      MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
      DateParseHandling = DateParseHandling.None,
      Converters =
      {
        new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
      }
    };
  }
}
