/*
 * Carries the answer to one command, built mostly through its constructors and sent or read as
 * JSON by FromJSON and ToJson with the AnswerConverter settings. Error state lives in EventType.
 * IsError and ErrorLevel are computed from it, and ErrorLevel also uses the optional EventTypeApp.
 * Several getters supply a value when none was set: the command text comes from ServerManager, the
 * server flag from GlobalGalviren, the device flag defaults to true, and the journal state falls
 * back to the day report. Members marked JsonIgnore, such as Command, Data and EventType, are
 * written only indirectly through computed properties and are not restored on reading.
 */
#region

using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Tools;
using Newtonsoft.Json;
using Tools.ConvertObjects;

#endregion

namespace Galviren.Classes.ProcessingData
{
    [Serializable]
    [XmlRoot("odpoved")]
    [ComVisible(false)]
    public class odpoved
    {
        #region atributy

        private string fullCommandText;
        private bool? serverIsOn;
        private bool? deviceIsReady;
        private JournalStateInfo journalStateInfo;

        #endregion

        #region OPTIONAL

        [XmlIgnore]
        public EETData EETData { get; set; }

        /// <summary>
        /// Exposes a single EETData field in JSON. It is null whenever EETData is null, and the
        /// same pattern applies to the other derived fields.
        /// </summary>
        [JsonProperty("x-fik")]
        public string EETDataFIK
        {
            get
            {
                return EETData?.FIK;
            }
        }

        [JsonProperty("x-bkp")]
        public string EETDataBKP
        {
            get
            {
                return EETData?.BKP;
            }
        }

        [JsonProperty("payData")]
        public PayData PayData { get; set; }

        [JsonProperty("scaleData")]
        public ScaleData ScaleData { get; set; }

        /// <summary>
        /// V elektronickej kase je uložené podpísané EKO najskôr v podobe spracovateľného XML a následne prevedené na text. Klientská aplikácia vyzbiera tieto údaje
        /// v rovnakom poradí ako EKO a prevedie to na vyžadovaný pdf417 kód (typ pdf417, malá korekcia chýb, vstup a výstup v UTF8), ktorý uloží ako obrázok.
        /// </summary>
        [XmlIgnore]
        public EKasaData EKasaData { get; set; }

        [JsonProperty("x-uid")]
        public string EKasaDataUID
        {
            get
            {
                return EKasaData?.UID;
            }
        }

        [JsonProperty("x-okp")]
        public string EKasaDataOKP
        {
            get
            {
                return EKasaData?.OKP;
            }
        }

        /// <summary>
        /// The Information default means a new answer is not an error until a constructor or
        /// IsError changes it.
        /// </summary>
        [JsonIgnore] public TraceEventType EventType { get; set; } = TraceEventType.Information;

        [JsonProperty("cas")]
        public DateTime Time { get; set; } = DateTime.Now;

        [JsonProperty("verzia")]
        public string Version { get; set; } = GlobalGalviren.GalvirenVersion;
        #endregion

        #region konstruktor

        public odpoved()
        {
        }

        /// <summary>
        /// Setting IsError to true switches EventType to Error, so this answer reports an error
        /// with the given text.
        /// </summary>
        public odpoved(Command command, DateTime time, string errorText)
        {
            Command = command;
            Time = time;
            IsError = true;
            Message = errorText;
        }


        public odpoved(Command command, DateTime time, int billNo)
        {
            Command = command;
            Time = time;
            BillNo = billNo;
        }

        public odpoved(Command command, string errorText)
        {
            Command = command;
            IsError = true;
            Message = errorText;
        }

        /// <summary>
        /// The type is stored as given. A Warning here still makes IsError return true.
        /// </summary>
        public odpoved(Command command, string message, TraceEventType type)
        {
            Command = command;
            EventType = type;
            Message = message;
        }

        public odpoved(string data, Command command)
        {
            Command = command;
            Data = data;
        }

        public odpoved(string data, Command command, System.Diagnostics.TraceEventType type, string message)
        {
            Command = command;
            Data = data;
            EventType = type;
            Message = message;
        }

        #endregion

        #region retazec

        [JsonProperty("chyba")]
        public bool IsError
        {
            get
            {
                // Warning counts as an error as well as Error. The setter only moves between Error
                // and Information. For example, with EventType at Warning, setting IsError to
                // false keeps Warning, so IsError still reads true. When reading JSON, "chyba":
                // true sets EventType to Error.
                return EventType == TraceEventType.Error || EventType == TraceEventType.Warning;
            }
            set
            {
                EventType = (value ? TraceEventType.Error : EventType);
                if (EventType == TraceEventType.Error && !value)
                {
                    EventType = TraceEventType.Information;
                }
            }
        }

        [JsonProperty("chybaLevel")]
        public int ErrorLevel
        {
            get
            {
                // EventTypeApp, when set, replaces EventType as the source. The only difference
                // between the two mappings is Warning, which gives 1 from EventType but 2 from
                // EventTypeApp. Any other type, such as Start, gives 0. The setter is empty, so a
                // value read from JSON is discarded and the level is always recomputed.
                if (EventTypeApp == null)
                {
                    switch (EventType)
                    {
                        case TraceEventType.Critical:
                            return 1;
                        case TraceEventType.Error:
                            return 1;
                        case TraceEventType.Information:
                            return 0;
                        case TraceEventType.Verbose:
                            return 0;
                        case TraceEventType.Warning:
                            return 1;
                        default:
                            return 0;
                    }
                }
                else
                {
                    switch (EventTypeApp.Value)
                    {
                        case TraceEventType.Critical:
                            return 1;
                        case TraceEventType.Error:
                            return 1;
                        case TraceEventType.Information:
                            return 0;
                        case TraceEventType.Verbose:
                            return 0;
                        case TraceEventType.Warning:
                            return 2;
                        default:
                            return 0;
                    }
                }
            }
            set
            {
            }
        }

        [JsonIgnore]
        public TraceEventType? EventTypeApp { get; set; }

        [JsonProperty("popis")]
        public string Message { get; set; }

        [JsonIgnore]
        public int BillNo
        {
            get
            {
                // Parses BillNoStr through GlobalGalviren.ToInt with a default of 0.
                return GlobalGalviren.ToInt(BillNoStr, 0).Value;
            }
            set
            {
                // A nonzero number is stored as its decimal text. Zero clears BillNoStr to "" only
                // when ToInt can read the current text as a number. Otherwise the existing text is
                // kept. Example: "12" with BillNo = 0 becomes "", while text that ToInt returns
                // null for stays as it was.
                BillNoStr = value == 0 ? (GlobalGalviren.ToInt(BillNoStr, null) == null ? BillNoStr : "") : value.ToString();
            }
        }

        [JsonProperty("cisloUctenky")]
        public string BillNoStr { get; set; }

        [JsonIgnore]
        public string Data { get; set; }

        [JsonProperty("prikaz")]
        public string FullCommandText
        {
            get
            {
                // An explicitly set text wins. Otherwise the text is looked up from Command on
                // each read, so "prikaz" is filled even when never assigned.
                if (!string.IsNullOrEmpty(fullCommandText))
                {
                    return fullCommandText;
                }

                return ServerManager.GetCmdTextS(Command);
            }
            set
            {
                fullCommandText = value;
            }
        }

        [JsonIgnore]
        public Command Command { get; set; }

        /// <summary>
        /// server na porte ServerPort spusteny
        /// </summary>
        [JsonProperty("server")]
        public bool? ServerIsOn
        {
            get
            {
                // While unset, the value is computed from GlobalGalviren at each read: true in
                // embedded mode or when any server is running.
                return serverIsOn ?? (GlobalGalviren.Embedded || GlobalGalviren.AnyServerIsRunning);
            }
            set
            {
                serverIsOn = value;
            }
        }

        /// <summary>
        /// ok, ak sa nepodari pripojit, nieco je zle
        /// </summary>
        [JsonProperty("zariadenie")]
        public bool? DeviceIsReady
        {
            get
            {
                // Unset reads as true. Only an explicit false marks the device as not ready.
                return deviceIsReady ?? true;
            }
            set
            {
                deviceIsReady = value;
            }
        }

        #endregion

        #region EET informacie

        [JsonIgnore]
        public MonthReportInfo MonthReportInfo { get; set; }

        [JsonIgnore]
        public DayReportInfo DayReportInfo { get; set; }

        [JsonIgnore]
        public JournalStateInfo JournalStateInfo
        {
            get
            {
                // A directly set value takes priority. Otherwise the journal state is taken from
                // DayReportInfo when one is present.
                return journalStateInfo == null && DayReportInfo != null ? DayReportInfo.JournalStateInfo : journalStateInfo;
            }
            set
            {
                journalStateInfo = value;
            }
        }
        #endregion

        #region Json metody

        /// <summary>
        /// Command, Data and EventType are not read from JSON. After reading, Command keeps its
        /// default, and EventType comes only from the IsError setter.
        /// </summary>
        public static odpoved FromJSON(string jsonData)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<odpoved>(jsonData, AnswerConverter.Settings);
        }

        /// <summary>
        /// Uses the same settings as FromJSON, so date handling matches in both directions.
        /// </summary>
        public static string ToJson(odpoved self)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(self, AnswerConverter.Settings);
        }

        #endregion
    }

    /// <summary>
    /// Holds the same settings as the job converter: metadata treated as data, no automatic date
    /// parsing, and dates without an offset read as UTC.
    /// </summary>
    internal static class AnswerConverter
    {
        public static readonly Newtonsoft.Json.JsonSerializerSettings Settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            MetadataPropertyHandling = Newtonsoft.Json.MetadataPropertyHandling.Ignore,
            DateParseHandling = Newtonsoft.Json.DateParseHandling.None,
            Converters =
                {
                    new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
                },
        };
    }
}
