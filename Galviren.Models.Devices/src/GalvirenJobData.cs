/*
 * Keeps one job's bill in three interchangeable forms: XML text, JSON text and a parsed Bill
 * object. Setting any one form clears the other two. On the next read, the missing forms are
 * rebuilt from whichever form remains and then cached. Bill parses JSON before XML. XmlData and
 * JSONData serialize from the bill. Command is derived from the bill when it was never set. Guid
 * is generated on first read. FromJSON fills the job through these same setters, using the nested
 * converter's settings.
 */
#region

using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Tools;

#endregion

namespace Galviren
{
    [DataContract]
    [ComVisible(false)]
    public class GalvirenJobData
    {
        /// <summary>
        /// The xml, jsondata and bill fields act as one cache. After any setter runs, only the
        /// assigned form is filled, and the getters fill the rest on demand.
        /// </summary>
        private string xml;
        private string jsondata;
        private bool showProgress;
        private bool isAsync;
        private string guid;
        private Bill bill;
        private Command? command;

        [DataMember]
        [JsonIgnore]
        public string XmlData
        {
            get
            {
                // Null or empty text with a bill present is serialized once and cached. The cache
                // is not refreshed when the bill object is changed in place. Assigning Bill again
                // clears it.
                if (string.IsNullOrEmpty(xml) && bill != null)
                {
                    xml = bill.BillToXml();
                }

                return xml;
            }
            set
            {
                xml = value;
                // Clearing the bill and the JSON makes the next Bill read parse this new text
                // instead of returning a bill built from the old one.
                bill = null;
                jsondata = null;
            }
        }

        [XmlIgnore]
        [JsonProperty("task")]
        public string JSONData
        {
            get
            {
                if (string.IsNullOrEmpty(jsondata) && bill != null)
                {
                    // Built the same way as XmlData: serialized from the bill only while no JSON
                    // text is cached.
                    jsondata = Galviren.Bill.BillToJson(bill);
                }

                return jsondata;
            }
            set
            {
                // Clears the bill and the XML, as the XmlData setter does. The next Bill read then
                // parses this JSON.
                jsondata = value;
                bill = null;
                xml = null;
            }
        }

        [DataMember]
        [JsonProperty("progress")]
        public bool ShowProgress
        {
            get
            {
                return showProgress;
            }
            set
            {
                showProgress = value;
            }
        }

        [DataMember]
        [JsonProperty("async")]
        public bool IsAsync
        {
            get
            {
                return isAsync;
            }
            set
            {
                isAsync = value;
            }
        }

        [JsonProperty("guid")]
        public string Guid
        {
            get
            {
                // Null and empty both count as unset. The first read creates a new GUID and stores
                // it, so later reads return the same value. Setting it back to empty makes the
                // next read generate a different one.
                if (string.IsNullOrEmpty(guid))
                {
                    guid = System.Guid.NewGuid().ToString();
                }

                return guid;
            }
            set
            {
                guid = value;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public Bill Bill
        {
            get
            {
                // JSON takes precedence over XML. Because every setter clears the other texts, at
                // most one text is normally present here. With no bill and both texts empty, the
                // result is null.
                if (bill == null && !string.IsNullOrEmpty(jsondata))
                {
                    bill = Galviren.Bill.BillFromJSON(jsondata);
                }

                if (bill == null && !string.IsNullOrEmpty(xml))
                {
                    bill = Galviren.Bill.BillFromXml(xml, null);
                }

               return bill;
            }
            set
            {
                bill = value;
                // Both texts are cleared here, so XML and JSONData are rebuilt from the new bill.
                xml = null;
                jsondata = null;
            }
        }

        [JsonProperty("command")]
        public Command? Command
        {
            get
            {
                // Reading Bill here may parse the stored text. Example: a bill with 2 items gives
                // Sale, even if it also has commands. A bill with no items but with commands gives
                // the first command's value. A bill with neither gives None. The result is cached
                // and the Bill setter does not clear it, so a later bill does not change an
                // already derived command.
                if (!command.HasValue && Bill != null)
                {
                    if (Bill.BillItems != null && Bill.BillItems.Count > 0)
                    {
                        command = Galviren.Command.Sale;
                    }
                    else if (Bill.Commands != null && Bill.Commands.Count > 0)
                    {
                        command = Bill.Commands[0].Command;
                    }
                    else
                    {
                        command = Galviren.Command.None;
                    }
                }
                return command;
            }
            set
            {
                command = value;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public CommServerType SourceServerType { get; set; }

        /// <summary>
        /// Each JSON property goes through the property setters. For example, "task" lands in
        /// JSONData, which clears any bill and XML.
        /// </summary>
        public static GalvirenJobData FromJSON(string json) => JsonConvert.DeserializeObject<GalvirenJobData>(json, GalvirenJobConverter.Settings);

        /// <summary>
        /// JSON settings of the jobs and their answers (GalvirenJob).
        /// </summary>
        public static class GalvirenJobConverter
        {
            /// <summary>
            /// The "$" metadata properties are read as ordinary data. Date strings are not turned
            /// into DateTime values automatically. The ISO converter handles DateTime members, and
            /// values without an offset are read as UTC.
            /// </summary>
            public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
            {
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                DateParseHandling = DateParseHandling.None,
                Converters = { new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal } }
            };
        }
    }
}
