/*
 * Turns objects into XML with XmlSerializer and back: to and from a string, into an XDocument, and
 * from a UTF-8 file. Each call builds a new serializer for the given type. The two readers give
 * null for an empty string or a missing file instead of throwing.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Tools.Xml.Serialization
{
    /// <summary>
    /// XmlSerializer round trips through strings, documents and files.
    /// </summary>
    public static class Serialization
    {
        public static string SerializeToStr(object o, Type type)
        {
            using (var sw = new StringWriter())
            {
                // A StringWriter reports UTF-16, so the declaration in the returned XML names
                // utf-16 whatever encoding the text is later saved in.
                new System.Xml.Serialization.XmlSerializer(type).Serialize(sw, o);
                return sw.ToString();
            }
        }

        public static object DeserializeFromString(string xml, Type type)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            using (var sr = new StringReader(xml))
                return new System.Xml.Serialization.XmlSerializer(type).Deserialize(sr);
        }

        public static XDocument Serialize(object o, Type type)
        {
            var doc = new XDocument();
            // The writer is disposed before the document is returned, because
            // XDocument.CreateWriter completes the document's content when the writer closes.
            using (XmlWriter w = doc.CreateWriter())
                new System.Xml.Serialization.XmlSerializer(type).Serialize(w, o);
            return doc;
        }

        /// <summary>The object stored in the file, or null when there is no file.</summary>
        public static object Deserialize(string path, Type type)
        {
            if (!File.Exists(path))
                return null;
            using (var sr = new StreamReader(path, Encoding.UTF8))
                return new System.Xml.Serialization.XmlSerializer(type).Deserialize(sr);
        }
    }
}
