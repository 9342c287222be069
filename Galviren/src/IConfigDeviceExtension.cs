/*
 * Converts configuration devices to and from JSON with Newtonsoft.Json, using one shared settings
 * object whose contract resolver drops a few named members and omits empty lists, empty strings
 * and zero integers. Serialize builds a JToken from a device; Deserialize fills an existing device
 * from a token. Both return null on failure and write the error to the server log only in debug
 * mode, so outside debug mode failures pass silently.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Galviren
{
   public static class IConfigDeviceExtension
    {
        #region Deserialize JSON
        #region Serialize JSON
        /// <summary>
        /// Serializes the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        public static JToken? Serialize(this IConfigDevice device)
        {
            try
            {
                // A new serializer is built from the shared Settings on each call, while the
                // settings object and its resolver are reused.
                var _serializer = JsonSerializer.Create(Settings);
                return JToken.FromObject(device, _serializer);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction("Error JSON serialize ConfigDevice: "+ex.ToString());
                }
            }

            // Reached only after a caught exception.
            return null;
        }

        /// <summary>
        /// Deserializes the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static
        object? Deserialize(this IConfigDevice device, JToken data)
        {
            // A token without child values, such as an empty object or a plain value, yields null
            // without touching the device.
            if (!data.HasValues)
            {
                return null;
            }

            try
            {
                var _serializer = JsonSerializer.Create(Settings);
                // The stored values are read into the supplied device, so what its handler set
                // (a mode for its device type) stays where the data leaves it unset.
                _serializer.Populate(data.CreateReader(), device);
                // The result is the same instance that was passed in, not a new object.
                return device;
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction("Error JSON deserialize ConfigDevice: " + ex.ToString());
                }
            }
            return null;
        }
        #endregion
        #endregion

        #region JSON SETTINGS
        /// <summary>
        /// The settings
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            ContractResolver = ConfigDeviceContractResolver.Singleton,
            Converters =
            {
                new Newtonsoft.Json.Converters.IsoDateTimeConverter
                {
                    // serialize UTC
                    DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal
                }
            }
        };


        /// <summary>
        /// Class ConfigDeviceContractResolver.
        /// </summary>
        public class ConfigDeviceContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Gets the singleton.
            /// </summary>
            /// <value>The singleton.</value>
            public static readonly IConfigDeviceExtension.ConfigDeviceContractResolver Singleton = new();
            /// <summary>
            /// Adjusts each member's contract by its JSON name and declared type; the checks run in
            /// order, so a member matched by name is never tested by type.
            /// </summary>
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                // These four members are left out of both writing and reading.
                if (property.PropertyName == "CustomProperties"
                    || property.PropertyName == "ExpandableString"
                    || property.PropertyName == "Expandable"
                    || property.PropertyName =="DynamicAttributeManager")
                {
                    property.Ignored = true;
                    property.ShouldSerialize = instance => {  return false; };
                }
                else if (property.PropertyType == typeof(List<String>)) property.ShouldSerialize = delegate (object inst)
                {
                    // The value is read per instance when writing: a null or empty list is
                    // skipped, while a list such as ["a"] is written.
                    var list = (List<String>)property.ValueProvider.GetValue(inst);
                    return (list != null && list.Count > 0);
                };
                else if (property.PropertyType == typeof(String))
                {
                    // Applies only to strings without a declared default value: null and "" are
                    // skipped, but " " is still written.
                    if (property.DefaultValue == null) property.ShouldSerialize = delegate (object inst)
                    {
                        var value = (String)property.ValueProvider.GetValue(inst);
                        return (!string.IsNullOrEmpty(value));
                    };
                }
                else if (property.PropertyType == typeof(Boolean))
                {
                    // Written and read both ways, so that false is kept even where the member
                    // starts as true.
                    if (property.DefaultValue == null) property.DefaultValueHandling = DefaultValueHandling.Include;
                }
                else if (property.PropertyType == typeof(Int32))
                {
                    // Without a declared default value an int is written only when nonzero: 0 is
                    // skipped, while -1 or 5 are written.
                    if (property.DefaultValue == null) property.ShouldSerialize = delegate (object inst)
                    {
                        var value = (int)property.ValueProvider.GetValue(inst);
                        return value != 0;
                    };
                };
                // Members of any other type keep the base resolver's contract and the global
                // DefaultValueHandling.Ignore.
                return property;
            }
        }
        #endregion

      

       
    }
}
