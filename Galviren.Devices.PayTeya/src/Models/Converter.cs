/*
 * Provides one shared set of Newtonsoft.Json settings that map status, reason, transaction type,
 * verification method and entry mode values through custom converters.
 */
namespace Galviren.Devices.PayTeya.Models;

using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
/// <summary>
/// Parse answer body to vlues
/// </summary>
internal static class Converter
{
    /// <summary>
    /// DateParseHandling.None leaves date text for the ISO converter, which reads times without an
    /// offset as UTC; metadata properties like $id get no special handling.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new()
    {
        MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        Converters =
        {
            StatusConverter.Singleton,
            StatusReasonConverter.Singleton,
            TransactionTypeConverter.Singleton,
            VerificationMethodConverter.Singleton,
            EntryModeConverter.Singleton,
            new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
        }
    };
}
