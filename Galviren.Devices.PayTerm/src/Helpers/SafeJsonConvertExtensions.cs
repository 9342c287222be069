/*
 * Converts a JSON token to a target type even when a single value and an array are mixed up. For
 * collection targets, a lone value is wrapped into an array. For non-collection targets, an empty
 * or one-element array is accepted. All overloads funnel into the overload that takes an explicit
 * serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galviren.Devices.PayTerm.Helpers;

public static class SafeJsonConvertExtensions
{
    public static object? ToObjectCollectionSafe(this JToken jToken, Type objectType)
    {
        return jToken.ToObjectCollectionSafe(objectType, JsonSerializer.CreateDefault());
    }

    public static object? ToObjectCollectionSafe(this JToken jToken, Type objectType, JsonSerializer jsonSerializer)
    {
        // Any type implementing IEnumerable, other than string or a dictionary, counts as a collection,
        // and a lone value gets wrapped in an array for it.
        var isCollection = typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType)
            && objectType != typeof(string)
            && !typeof(System.Collections.IDictionary).IsAssignableFrom(objectType);

        if (jToken is JArray jArray)
        {
            if (!isCollection)
            {
                // For a non-collection target, an empty array is read as a JSON null.
                if (jArray.Count == 0)
                {
                    return JValue.CreateNull().ToObject(objectType, jsonSerializer);
                }

                if (jArray.Count == 1)
                {
                    return jArray.First!.ToObject(objectType, jsonSerializer);
                }
            }
        }
        else if (isCollection)
        {
            // For example, a lone 5 read as List<int> is first wrapped as [5].
            return (new JArray(jToken)).ToObject(objectType, jsonSerializer);
        }

        // An array of two or more items meant for a non-collection target reaches this line and is
        // converted unchanged.
        return jToken.ToObject(objectType, jsonSerializer);
    }

    public static T? ToObjectCollectionSafe<T>(this JToken jToken)
    {
        return (T?)jToken.ToObjectCollectionSafe(typeof(T));
    }

    public static T? ToObjectCollectionSafe<T>(this JToken jToken, JsonSerializer jsonSerializer)
    {
        return (T?)jToken.ToObjectCollectionSafe(typeof(T), jsonSerializer);
    }
}
