/*
 * Plain data object, not a System.Exception, holding a task identifier, message and severity; it
 * round-trips to text through Tools.Xml.Serialization, with a Base64 layer on top.
 */
using System;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using Tools.Xml.Serialization;

namespace Galviren
{
    public class GalvirenException
    {
        public string TaskGuid { get; set; }

        public string Message { get; set; }

        public TraceEventType EventType { get; set; }

        public string Serialize()
        {
            return Serialization.SerializeToStr(this, typeof(GalvirenException));
        }

        public static GalvirenException Deserialize(string xml)
        {
            // The as cast returns null instead of throwing when the result is not a
            // GalvirenException.
            return Serialization.DeserializeFromString(xml, typeof(GalvirenException)) as GalvirenException;
        }

        public string SerializeToBase64(Encoding encoding = null)
        {
            return Convert.ToBase64String((encoding ?? Encoding.UTF8).GetBytes(Serialize()));
        }

        public static GalvirenException DeserializeFromBase64(string base64Xml, Encoding encoding = null)
        {
            // Must use the same encoding as SerializeToBase64; invalid Base64 makes
            // Convert.FromBase64String throw FormatException.
            return Deserialize((encoding ?? Encoding.UTF8).GetString(Convert.FromBase64String(base64Xml)));
        }
    }
}
