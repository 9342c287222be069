/*
 * Carries a job's answer in a serializable shape. FromOdpoved copies an Answer's fields, takes
 * each of the EET, eKasa, payment and scale payloads from the answer or else from the bill, and
 * flattens them to XML strings. FromOdpovedToJson replaces those strings with JSON, and ToOdpoved
 * rebuilds an Answer, telling XML from JSON by the first character. Some getters fall back to
 * other members: BillNoStr to BillNoStr2, FullCommandText to a text derived from Command, and
 * JournalStateInfo to the one inside DayReportInfo.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Galviren
{
    /// <summary>
    /// One answer of a job as it travels between a POS Manager server and its clients
    /// (moved here from the former POSServerAnswer).
    /// </summary>
    [DataContract]
    [Serializable]
    [ComVisible(false)]
    public class CommServerAnswer
    {
        /// <summary>
        /// A new answer counts as Information until this is set.
        /// </summary>
        private TraceEventType eventType = TraceEventType.Information;

        [DataMember]
        public TraceEventType EventType
        {
            get { return this.eventType; }
            set { this.eventType = value; }
        }

        private string message;
        [DataMember]
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        private DateTime? time;
        [DataMember]
        public DateTime? Time
        {
            get { return this.time; }
            set { this.time = value; }
        }

        private string billNoStr;

        /// <summary>
        /// This property is written under the name BillNo, and when unset it reads BillNoStr2, so
        /// either wire name fills the bill number.
        /// </summary>
        [DataMember(Name = "BillNo")]
        [XmlElement(ElementName = "BillNo")]
        public string BillNoStr
        {
            get
            {
                 return billNoStr ?? BillNoStr2;
            }
            set { this.billNoStr = value; }
        }

        private string billNoStr2;

        /// <summary>
        /// Serializers that follow the ShouldSerialize pattern leave BillNoStr2 out while it is
        /// null.
        /// </summary>
        public bool ShouldSerializeBillNoStr2()
        {
            return BillNoStr2 != null;
        }

        /// <summary>
        /// The names cross over: this property travels as BillNoStr, while the BillNoStr property
        /// travels as BillNo.
        /// </summary>
        [DataMember(Name = "BillNoStr", IsRequired = false)]
        [XmlElement(ElementName = "BillNoStr", IsNullable = true)]
        public string BillNoStr2 
        {
            get
            {
                return billNoStr2;
            }
            set { this.billNoStr2 = value; }
        }

        [XmlIgnore]
        public int BillNo
        {
            // The value is 0 when ToInt gives null for the bill number text.
            get { return BillNoStr.ToInt()??0; }
        }

        private string data;

        [DataMember]
        public string Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        private string fullCommandText;
        [DataMember]
        public string FullCommandText
        {
            get {
                // Null or empty stored text falls back to the identifier text for Command, so an
                // answer that set only Command still has a command text.
                if(!string.IsNullOrEmpty(fullCommandText))
                {
                    return fullCommandText;
                }
                return Bill.GetCmdTextIdent(Command);
            }
            set { this.fullCommandText = value; }
        }

        private Command command;

        [DataMember]
        public Command Command
        {
            get { return this.command; }
            set { this.command = value; }
        }

        /// <summary>
        /// Starts as this assembly's version, and FromOdpoved overwrites it with the Answer's
        /// version.
        /// </summary>
        private string version = typeof(CommServerAnswer).Assembly.GetName().Version.ToString();

        [DataMember]
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        private bool? deviceIsReady;

        [DataMember]
        public bool? DeviceIsReady
        {
            get { return this.deviceIsReady; }
            set { this.deviceIsReady = value; }
        }

        private bool? serverIsOn;

        [DataMember]
        public bool? ServerIsOn
        {
            get { return this.serverIsOn; }
            set { this.serverIsOn = value; }
        }

        public static CommServerAnswer FromOdpoved(Answer o, Bill bill)
        {
            // A null answer becomes an error answer with a fixed resource message and no payloads,
            // and the bill is not touched.
            if (o == null)
            {
                return new CommServerAnswer()
                {
                    Message = Galviren.Models.Devices.Properties.ModelsDevicesResources.MSS_NullableAction,
                    EventType = TraceEventType.Error
                };
            }

            // Each payload comes from the answer first and then from the bill, so the bill must be
            // non-null whenever one of these four is missing on the answer.
            var eetData = o.EETData ?? bill.EETData;
            var eKasaData = o.EKasaData ?? bill.EKasaData;

            var payData = o.PayData ?? bill.PayData;
            var scaleData = o.ScaleData ?? bill.ScaleData;
            // EventType fills both EventType and EventTypeApp. Absent payloads become empty
            // strings and present ones become unindented XML.
            return new CommServerAnswer()
            {
                BillNoStr = o.BillNoStr,
                Command = o.Command,
                FullCommandText = o.FullCommandText,
                Data = o.Data,
                Message = o.Message,
                EventType = o.EventType,
                EventTypeApp = o.EventType,
                Time = o.Time,
                Version = o.Version,
                DeviceIsReady= o.DeviceIsReady,
                ServerIsOn = o.ServerIsOn,
                JournalStateInfo=o.JournalStateInfo,
                DayReportInfo = o.DayReportInfo,
                MonthReportInfo = o.MonthReportInfo,

                EETDataXml= eetData == null ?"": EETData.Get(eetData,null).ToString(SaveOptions.DisableFormatting),
                EKasaDataXml = eKasaData == null ? "" : EKasaData.Get(eKasaData, null).ToString(SaveOptions.DisableFormatting),
                PayDataXml = payData == null ? "": PayData.Get(payData,null).ToString(SaveOptions.DisableFormatting),
                ScaleDataXml = scaleData == null ? "" : ScaleData.Get(scaleData, null).ToString(SaveOptions.DisableFormatting)
            };
        }

        /// <summary>
        /// As FromOdpoved, but the EET, eKasa, payment and scale data are written as JSON.
        /// </summary>
        public static CommServerAnswer FromOdpovedToJson(Answer o, Bill bill)
        {
            // Builds the XML form first and then overwrites the four payload strings. For a null
            // answer the error answer is returned as it is.
            var answer = FromOdpoved(o, bill);
            if (o == null)
                return answer;
            answer.EETDataXml = ToJson(o.EETData ?? bill.EETData);
            answer.EKasaDataXml = ToJson(o.EKasaData ?? bill.EKasaData);
            answer.PayDataXml = ToJson(o.PayData ?? bill.PayData);
            answer.ScaleDataXml = ToJson(o.ScaleData ?? bill.ScaleData);
            return answer;
        }

        /// <summary>
        /// Null maps to an empty string, matching the XML path, so Read sees the same empty case
        /// either way. Json.NET runs here with its default settings.
        /// </summary>
        static string ToJson(object data) => data == null ? "" : JsonConvert.SerializeObject(data);

        /// <summary>The payload text of an answer, written as XML (FromOdpoved) or as JSON (FromOdpovedToJson).</summary>
        static T Read<T>(string text, Func<XElement, T> fromXml)
        {
            // Null or empty text yields default, so an absent payload comes back as no payload.
            if (string.IsNullOrEmpty(text))
                return default;
            // Leading whitespace is skipped and a '<' selects XML: "  <x/>" is parsed as an
            // element and handed to fromXml, while "{...}" goes to Json.NET.
            return text.TrimStart().StartsWith("<") ? fromXml(XElement.Parse(text)) : JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// Inverse of FromOdpoved and FromOdpovedToJson; empty payload strings map back to null and a missing Time is
        /// replaced by the current time.
        /// </summary>
        public Answer ToOdpoved()
        {
            // Copies the plain fields back. A null Time becomes the local current time, so the
            // rebuilt Answer always has a time.
            var toReturn = new Answer()
            {
                BillNoStr = this.BillNoStr,
                Command = this.Command,
                FullCommandText = this.FullCommandText,
                Data = this.Data,
                Message = this.Message,
                EventType = this.EventType,
                EventTypeApp = this.EventTypeApp,
                Time = this.Time ?? DateTime.Now,
                Version = this.Version,
                DeviceIsReady=DeviceIsReady,
                ServerIsOn = ServerIsOn,
                JournalStateInfo= this.JournalStateInfo,
                DayReportInfo = this.DayReportInfo,
                MonthReportInfo = this.MonthReportInfo,

                EETData = Read(this.EETDataXml, EETData.Get),
                EKasaData = Read(this.EKasaDataXml, EKasaData.Get),
                PayData = Read(this.PayDataXml, PayData.GetOdpoved),
                ScaleData = Read(this.ScaleDataXml, ScaleData.GetOdpoved),

            };
        

            return toReturn;
        }

        private JournalStateInfo journalStateInfo;
        [DataMember]
        public JournalStateInfo JournalStateInfo
        {
            // Falls back to DayReportInfo's JournalStateInfo only when none is stored here, so an
            // answer carrying a day report also exposes journal state.
            get {
                if(journalStateInfo == null && DayReportInfo != null)
                {
                    return this.DayReportInfo.JournalStateInfo;
                }
                return journalStateInfo;
            }
            set { this.journalStateInfo = value; }
        }

        [DataMember]
        public DayReportInfo DayReportInfo { get; set; }

        [DataMember]
        public TraceEventType? EventTypeApp { get; set; }

        [DataMember]
        public MonthReportInfo MonthReportInfo { get; set; }

        /// <summary>
        /// Despite the Xml suffix, this string and the three below hold XML, JSON or an empty
        /// string, depending on which factory made the answer.
        /// </summary>
        [DataMember]
        public string EETDataXml { get; set; }

        [DataMember]
        public string EKasaDataXml { get; set; }

        [DataMember]
        public string PayDataXml { get; set; }

        [DataMember]
        public string ScaleDataXml { get; set; }
   }

}
