/*
 * Converts a device configuration to a Json.NET token and back, turning any conversion failure
 * into null instead of an exception.
 */
using Newtonsoft.Json.Linq;
using Galviren.Interface;

namespace Galviren.Classes
{
    /// <summary>
    /// Extensions
    /// </summary>
    public static class IConfigDeviceExtension
    {
        /// <summary>
        /// Serialize
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static JToken Serialize(this IConfigDevice device)
        {
            try
            {
                return JToken.FromObject(device);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="device"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static object Deserialize(this IConfigDevice device, JToken data)
        {
            // Returns a new object of the device's runtime type and leaves the device unchanged; a
            // token without children, such as an empty object, gives null.
            if (!data.HasValues)
                return null;
            try
            {
                data.ToObject(device.GetType());
                return data.ToObject(device.GetType());
            }
            catch { }
            return null;
        }

    }
}
