/*
 * Stores key/value text pairs as an ordered list that can be written to and parsed from key=value
 * text joined by a configurable separator. A key may appear more than once: the readers take the
 * first match, and SetValue removes every entry with that key before appending. Typed getters pass
 * the stored text through ToolsLocal.ConvertType. Object values are serialised and then
 * Base64-encoded so they survive being stored as text.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using Tools.Xml.Serialization;

namespace Galviren
{
    [Serializable]
    public class StringParameterList : List<StringParameter>
    {
        /// <summary>
        /// Not serialised, so a list read back from JSON or XML uses the default ";" separator.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Separator
        {
            get => separator;
            set => separator = value;
        }
        private string separator = StringParameterList.DefaultSeparator;

        private const string DefaultSeparator = ";";

        public override bool Equals(object obj)
        {
            // Lists compare by their key-sorted text, so [b=2, a=1] equals [a=1, b=2] because both
            // give "a=1;b=2;", but lists with different separators never match.
            if (obj is StringParameterList p && p != null)
            {
                return (obj as StringParameterList).ToString(true) == ToString(true);
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Each non-null entry is written as key=value followed by the separator, so a non-empty
        /// result always ends with it, for example "a=1;b=2;".
        /// </summary>
        public string ToString(bool sort = true)
        {
            string ret = "";

            if (sort)
            {
                // OrderBy is stable, so entries that share a key keep their insertion order.
                foreach (StringParameter o in this.OrderBy(x => x.Key))
                {
                    if (o != null)
                    {
                        ret += string.Format("{0}={1}{2}", o.Key, o.Value, Separator);
                    }
                }
            }
            else
            {
                foreach (StringParameter o in this)
                {
                    if (o != null)
                    {
                        ret += string.Format("{0}={1}{2}", o.Key, o.Value, Separator);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// With removePrevious false the key can end up in the list twice, and GetValue then
        /// returns only the earlier entry.
        /// </summary>
        public void Add(string key, string value, bool removePrevious)
        {
            if (removePrevious)
            {
                RemoveKey(key);
            }
            Add(new StringParameter(key, value));
        }

        public bool Contains(string key, string value)
        {
            return this.Any(x => x.Key == key && x.Value == value);
        }

        public bool ContainsValue(string value)
        {
            return this.Any(x => x.Value == value);
        }

        /// <summary>
        /// No i'exist i es buit retorna False (exist una clau , però es buida)
        /// </summary>
        public bool ContainsKey(string key)
        {
            return this.Any(x => x.Key == key && !string.IsNullOrEmpty(x.Value));
        }

        /// <param name="trueIfExistEmpty">Si és cert, retorna true si la clau existeix encara que sigui buida; si no, només si té valor</param>
        public bool ContainsKey(string key, bool trueIfExistEmpty)
        {
            if (trueIfExistEmpty)
            {
                return this.Any(x => x.Key == key);
            }
            else
            {
                return this.Any(x => x.Key == key && !string.IsNullOrEmpty(x.Value));
            }
        }

        public List<string> GetValues(string key)
        {
            return this.Where(x => x.Key == key).Select(y => y.Value).ToList();
        }

        public object GetValue(string key, Type type, object defaultValue)
        {
            // A missing key, or one whose entries are all empty, reaches ConvertType as null
            // together with the default.
            var val = GetValue(key);
            object value = ToolsLocal.ConvertType(val, type, defaultValue);
            return value;
        }

        public bool GetValueBoolean(string key)
        {
            return GetValueBoolean(key, false);
        }

        public bool GetValueBoolean(string key, bool defaultValue)
        {
            var val = GetValue(key);
            return (bool)ToolsLocal.ConvertType(val, typeof(bool), defaultValue);
        }

        public int? GetValueInt(string key)
        {
            return GetValueInt(key, null);
        }

        public int? GetValueInt(string key, int? defaultValue)
        {
            var val = GetValue(key);
            return (int?)ToolsLocal.ConvertType(val, typeof(int), defaultValue);
        }

        public string GetValue(string key)
        {
            // Returns null when the key is absent or all of its entries are empty. Otherwise it
            // returns the first entry's value, which can still be empty: for [a=, a=5] the result
            // is "".
            if (ContainsKey(key) == false)
            {
                return null;
            }
            return this.Where(x => x.Key == key).FirstOrDefault().Value;
        }

        public int RemoveKey(string key)
        {
            // Returns how many entries were removed, and 0 when the key was not present.
            int count = RemoveAll(x => x.Key == key);
            return count;
        }

        public void SetValue(string key, string value)
        {
            Add(key, value, true);
        }

        public static StringParameterList GetList(string text)
        {
            return GetList(text, StringParameterList.DefaultSeparator);
        }
        public static StringParameterList GetList(string text, string separator)
        {
            StringParameterList l = new StringParameterList();
            l.Separator = separator;
            // Null or empty text gives an empty list that still carries the requested separator.
            if (string.IsNullOrEmpty(text))
            {
                return l;
            }
            // Empty pieces from doubled or trailing separators are dropped, so the trailing
            // separator that ToString writes parses without error.
            string[] te = text.Split(new string[] { l.Separator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string o in te)
            {
                if (!string.IsNullOrEmpty(o))
                {
                    // Entries with no '=' are dropped; the value is everything after the first '=',
                    // so values containing the separator cannot round-trip.
                    string[] q = o.Split(new char[] { '=' }, 2);
                    if (q.Length == 2)
                    {
                        // Earlier entries are not removed here, so "a=1;a=2" produces two entries
                        // for a.
                        l.Add(q[0], q[1], false);
                    }
                    else
                    {
                        Debug.WriteLine("Unable to add " + o);
                    }
                }
            }
            return l;
        }

        public void SetValueObject(string key, object o, Type type)
        {
            string value = "";
            if (o != null)
            {
                // Serialised object is Base64-encoded so its text cannot contain the separator; its
                // '=' padding is kept by GetList. Null is stored as an empty value.
                value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Serialization.SerializeToStr(o, type)));
            }

            // Replaces every existing entry for the key with this single one.
            SetValue(key, value);
        }

        public object GetValueObject(string key, Type type, object defaultValue)
        {
            var val = GetValue(key);
            // Missing and empty values both return the default, which matches the empty value
            // SetValueObject stores for null.
            if (string.IsNullOrEmpty(val))
            {
                return defaultValue;
            }
            val = Encoding.UTF8.GetString(Convert.FromBase64String(val));
            var o = Serialization.DeserializeFromString(val, type);

            return o;
        }

    }

    /// <summary>
    /// A single key/value pair, written as XML attributes and as the JSON properties "key" and
    /// "value".
    /// </summary>
    [Serializable]
    public class StringParameter
    {
        private string key;
        private string val;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the pair.
        /// </summary>
        public StringParameter() { }
        public StringParameter(string key, string val)
        {
            this.key = key;
            this.val = val;
        }

        [XmlAttribute]
        [JsonProperty("key")]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        [XmlAttribute]
        [JsonProperty("value")]
        public string Value
        {
            get { return val; }
            set { val = value; }
        }

        /// <summary>
        /// Gives text like a: '1', a different format from the key=value text the list writes and
        /// parses.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: '{1}'", Key, Value);
        }
    }
}
