/*
 * Turns loosely typed input, such as XML attribute and element text or plain strings, into typed
 * values, and returns a caller's default rather than throwing when a value is missing or does not
 * convert. ConvertType is the core: the XML readers AttributeValue and ElementValue and the ToInt
 * and ToDecimal wrappers all pass their raw text through it. ConvertToDateTime does the same for
 * dates, using the sk-SK culture and a set of exact patterns chosen by the text's length. The
 * remaining helpers trim, lower-case, join and split strings, and add XML nodes only for non-null
 * values.
 */
using System.Globalization;
using System.Xml.Linq;

namespace Galviren
{
    /// <summary>
    /// Conversions, text and XML helpers of the models (the helpers of the former GlobalGalviren),
    /// called as ToolsLocal.X(...) and as extension methods.
    /// </summary>
    public static class ToolsLocal
    {
        /// <summary>
        /// Compares with the default equality of T, so an empty set gives false.
        /// </summary>
        public static bool InList<T>(this T me, params T[] set)
        {
            return set.Contains(me);
        }

        public static object ConvertType(this object obj, Type type)
        {
            return ConvertType(obj, type, null);
        }

        /// <summary>
        /// A null input returns defaultValue. For decimal, commas become dots and dot is the
        /// decimal separator, so "12,5" and "12.5" both give 12.5m. Blank or unparseable text
        /// returns defaultValue.
        /// </summary>
        public static object ConvertType(this object obj, Type type, object defaultValue)
        {
            if (obj == null)
                return defaultValue;

            if (type == typeof(decimal))
            {
                try
                {
                    string text = obj.ToString();
                    if (string.IsNullOrEmpty(text))
                        return defaultValue;

                    if (decimal.TryParse(text.Replace(',', '.'), NumberStyles.Any, new NumberFormatInfo() { NumberDecimalSeparator = "." }, out decimal result))
                        return result;

                    return defaultValue;
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }

            try
            {
                // Every other target type goes through Convert.ChangeType. Any failure returns
                // defaultValue.
                object converted = Convert.ChangeType(obj, type);
                return converted ?? defaultValue;
            }
            catch (Exception)
            {
                // Convert.ChangeType rejects "1" as a bool, so the value is read as an int
                // instead. "1" gives true, "0" gives false, and "yes" gives defaultValue.
                if (type == typeof(bool))
                {
                    try
                    {
                        return (int)Convert.ChangeType(obj, typeof(int)) > 0;
                    }
                    catch (Exception)
                    {
                        return defaultValue;
                    }
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// A DateTime input is returned unchanged. Null input, or text that is blank after
        /// trimming, gives defaultValue.
        /// </summary>
        public static DateTime? ConvertToDateTime(object obj, string format, DateTime? defaultValue = null)
        {
            if (obj == null)
                return defaultValue;

            DateTime dateTime;
            string text = null;
            try
            {
                text = obj.ToString().Trim();
                if (obj is DateTime dateTimeValue)
                    return dateTimeValue;
            }
            catch (Exception)
            {
            }

            if (string.IsNullOrEmpty(text))
                return defaultValue;

            // The exact patterns are read with the sk-SK culture, while the plain TryParse
            // fallbacks use the current culture.
            IFormatProvider formatProvider = new CultureInfo("sk-SK");

            if (string.IsNullOrEmpty(format))
            {
                // With no format the parser is chosen by length; "yyyy-MM-ddTHH:mm:ss.fff" is 23
                // characters. Longer text goes straight to TryParse. Text of 11 to 23 characters
                // tries the exact date-time patterns first, e.g. "yyyy-MM-ddTHH:mm:ss" at 19. Text
                // of 10 or fewer characters tries the date-only patterns, e.g. "d.M.yyyy".
                if (text.Length > "yyyy-MM-ddTHH:mm:ss.fff".Length)
                {
                    if (DateTime.TryParse(text, out dateTime))
                        return dateTime;
                }
                else if (text.Length > 10)
                {
                    if (DateTime.TryParseExact(text, new string[] { "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss", "dd.MM.yyyy HH:mm:ss.fff", "dd.MM.yyyy HH:mm:ss" }, formatProvider, DateTimeStyles.None, out dateTime))
                        return dateTime;
                    if (DateTime.TryParse(text, out dateTime))
                        return dateTime;
                }
                else
                {
                    if (DateTime.TryParseExact(text, new string[] { "dd.MM.yyyy", "yyyy-MM-ddT00:00:00", "yyyy-MM-dd", "yyyy-MM-dd", "yyyy-M-dd", "yyyy-MM-d", "yyyy-M-d", "yy-MM-dd", "yy-M-dd", "yy-MM-d", "yy-M-d", "dd.MM.yyyy", "d.MM.yyyy", "dd.M.yyyy", "d.M.yyyy", "dd.MM.yy", "d.MM.yy", "dd.M.yy", "d.M.yy" }, formatProvider, DateTimeStyles.None, out dateTime))
                        return dateTime;
                    if (DateTime.TryParse(text, out dateTime))
                        return dateTime;
                }
            }
            else if (DateTime.TryParseExact(text, format, formatProvider, DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }

            // Reached when nothing matched. A given format has no TryParse fallback, so text in
            // any other shape ends here.
            return defaultValue;
        }

        /// <summary>
        /// Goes through ConvertType, so "12" gives 12 and "x" gives defaultValue.
        /// </summary>
        public static int? ToInt(this object val, int? defaultValue = null)
        {
            return (int?)ConvertType(val, typeof(int), defaultValue);
        }

        /// <summary>
        /// Accepts a comma or a dot as the decimal separator, e.g. "1,5" gives 1.5m.
        /// </summary>
        public static decimal? ToDecimal(this string val, decimal? defaultValue = null)
        {
            return (decimal?)ConvertType(val, typeof(decimal), defaultValue);
        }

        public static string TrimOrEmpty(this string val)
        {
            return val == null ? "" : val.Trim();
        }

        public static string TrimOrDefault(this string val)
        {
            return val?.Trim();
        }

        public static string ToLowerOrDefault(this string val)
        {
            // Null and "" are returned as they are, unlike ToLowerOrEmpty, which returns "" for
            // both.
            if (string.IsNullOrEmpty(val))
                return val;
            return val.ToLower();
        }

        public static string ToLowerOrEmpty(this string val)
        {
            if (string.IsNullOrEmpty(val))
                return "";
            return val.ToLower();
        }

        /// <summary>
        /// A ToString that throws gives defaultValue instead of the exception.
        /// </summary>
        public static string ToStringOrDefault(this object obj, string defaultValue = null)
        {
            if (obj == null)
                return defaultValue;

            try
            {
                return obj.ToString();
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string Join(this IEnumerable<string> list, string separator)
        {
            return Join(list, true, separator);
        }

        /// <summary>
        /// Without trim, items are kept as they are, including nulls and blanks. An empty or null
        /// list gives "".
        /// </summary>
        public static string Join(this IEnumerable<string> list, bool trim, string separator)
        {
            if (list == null)
                return "";

            // With trim on, items are trimmed and null or blank ones dropped: [" a ", null, " "]
            // joined with "," gives "a". The overload without the flag always trims.
            var items = list.Select(x => trim ? TrimOrDefault(x) : x).Where(x => !trim || !string.IsNullOrEmpty(x)).ToList();
            if (items.Count == 0)
                return "";

            return string.Join(separator, items.ToArray());
        }

        /// <summary>
        /// When no separators are passed, comma and semicolon are used. A null or empty input gives
        /// an empty list, never null.
        /// </summary>
        public static List<string> SplitToString(this string val, params string[] separators)
        {
            if (separators == null || separators.Length == 0)
                separators = new string[] { ",", ";" };

            if (string.IsNullOrEmpty(val))
                return new List<string>();

            // Items are trimmed and empty ones dropped: "a, ;b" gives ["a", "b"].
            return val.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(x => TrimOrDefault(x)).Where(x => !string.IsNullOrEmpty(x)).ToList();
        }

        /// <summary>
        /// A null val adds nothing, so optional data leaves no empty attribute. The same element is
        /// returned so calls can be chained.
        /// </summary>
        public static XElement AddAttribute<T>(this XElement e, string node, T val)
        {
            if (val != null)
                e.Add(new XAttribute(node, val));
            return e;
        }

        /// <summary>
        /// Same null rule as AddAttribute, but adds a child element holding val.
        /// </summary>
        public static XElement AddElement<T>(this XElement e, string node, T val)
        {
            if (val != null)
                e.Add(new XElement(node, val));
            return e;
        }

        /// <summary>
        /// A missing attribute gives false. "1" gives true through ConvertType's int fallback.
        /// </summary>
        public static bool AttributeValueBool(this XElement element, string name)
        {
            return (bool)AttributeValue(element, name, typeof(bool), false);
        }

        public static int? AttributeValueInt(this XElement element, string name)
        {
            return (int?)AttributeValue(element, name, typeof(int), null);
        }

        public static decimal? AttributeValueDecimal(this XElement element, string name)
        {
            return (decimal?)AttributeValue(element, name, typeof(decimal), null);
        }

        /// <summary>
        /// The attribute is read as a string and parsed with no format, so the length rules of
        /// ConvertToDateTime pick the patterns.
        /// </summary>
        public static DateTime? AttributeValueDate(this XElement element, string name)
        {
            return ConvertToDateTime((string)AttributeValue(element, name, typeof(string), null), null, null);
        }

        /// <summary>
        /// With trimValue, surrounding whitespace is removed and a missing attribute stays null.
        /// </summary>
        public static string AttributeValue(this XElement element, string name, bool trimValue = false)
        {
            string value = (string)AttributeValue(element, name, typeof(string), null);
            if (trimValue)
                value = TrimOrDefault(value);
            return value;
        }

        /// <summary>
        /// A null element or a missing attribute returns defaultValue before any conversion is
        /// tried.
        /// </summary>
        public static object AttributeValue(this XElement element, string name, Type type, object defaultValue)
        {
            XAttribute attribute = element?.Attribute(name);
            if (attribute == null || attribute.Value == null)
                return defaultValue;

            return ConvertType(attribute.Value, type, defaultValue);
        }

        public static string ElementValue(this XElement element, string name, bool trimValue = false)
        {
            string value = (string)ElementValue(element, name, typeof(string), null);
            if (trimValue)
                value = TrimOrDefault(value);
            return value;
        }

        /// <summary>
        /// The caller picks the default for a missing child. A child that fails to convert also
        /// gives that default.
        /// </summary>
        public static bool ElementValueBool(this XElement element, string name, bool defaultValue)
        {
            return (bool)ElementValue(element, name, typeof(bool), defaultValue);
        }

        public static int? ElementValueInt(this XElement element, string name)
        {
            return (int?)ElementValue(element, name, typeof(int), null);
        }

        /// <summary>
        /// Returns the children of the named child. When the element or that child is missing, it
        /// returns an empty list, so callers can enumerate without a null check.
        /// </summary>
        public static IEnumerable<XElement> ElementElements(this XElement element, string elementName)
        {
            if (element == null || element.Element(elementName) == null)
                return new List<XElement>();
            return element.Element(elementName).Elements();
        }

        /// <summary>
        /// XElement.Value joins the text of all descendants, so a child with nested elements
        /// converts their combined text.
        /// </summary>
        public static object ElementValue(this XElement element, string name, Type type, object defaultValue)
        {
            XElement child = element?.Element(name);
            if (child == null || child.Value == null)
                return defaultValue;

            return ConvertType(child.Value, type, defaultValue);
        }
    }
}
