/*
 * Carries one scale reading or scale error between the application and a weighing device, with
 * JSON property names and XML attribute converters. A caller builds an instance with the
 * constructor and then fills it through Weight or Error, each of which changes this instance and
 * returns it for chaining. Get(XElement) reads a request, GetOdpoved reads a full answer, and the
 * static Get(ScaleData, name) writes the fields as attributes. ErrorType holds the error state,
 * and ErrorLevel maps it to the 0, 1 or 2 carried in x-error.
 */
using Galviren.Classes;
using System.Diagnostics;
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Galviren.Core;

namespace Galviren
{
    /// <summary>
    /// message of scales
    /// </summary>
    [ComVisible(false)]
    public class ScaleData
    {
        #region enums
        /// <summary>
        /// Chybové hlášky
        /// </summary>
        public enum ScaleErrorNo
        {
            /// <summary>
            /// Codes passed to Error, which stores them in ErrorNo as int; for example UserCancel
            /// becomes 404.
            /// </summary>
            UserCancel = 404,         // vyžiadal používateľ, vrátane timeout
            WeightError = 450,        // chyba váhy
            Unknow = 500,             // nastala chyba
            Communication = 600,      // chyba komunikácie
            NotReadyDevice = 700,     // Zariadenie nieje pripravené
        }
        #endregion



        /// <summary>
        /// Prázdny record
        /// </summary>
        public static readonly ScaleData Empty = new ScaleData(ScaleMode.Weight, String.Empty);

        // For Json 

        /// <summary>
        /// scale mode
        /// </summary>
        [JsonProperty("scale_mod")]
        public readonly ScaleMode ScaleMode;

        [JsonProperty("taskid")]
        public string taskid;  //task id 
        /// <summary>
        /// Set by Weight or GetOdpoved; the constructor leaves it at 0.
        /// </summary>
        [JsonProperty("hmotnost")]
        public decimal hmotnost;  // weight
        /// <summary>
        /// Only GetOdpoved sets it, and ToString prints this value rather than hmotnost.
        /// </summary>
        [JsonProperty("suma")]
        public decimal suma;  // suma
        [JsonProperty("obalVaha")]
        public decimal obalVaha;    // weight pacing 
        [JsonProperty("mj")]
        public string mj;   // measure 
        /// <summary>
        /// Starts as Error, so a fresh instance reports an error result until Weight, Error or
        /// GetOdpoved sets one.
        /// </summary>
        [JsonProperty("odpoved")]
        public ScaleResult odpoved = ScaleResult.Error;  // answer
        [JsonProperty("dat_vykonane")]
        public DateTime dat_vykonane; // date 
        [JsonProperty("plu")]
        public string plu;  // item plu
        [JsonProperty("text")]
        public string text;  // message of text 

        // Errors
        [JsonProperty("x-error-msg")]
        public string ErrorMessage;
        /// <summary>
        /// Nullable; null and 0 are both left out of the XML and out of ToString.
        /// </summary>
        [JsonProperty("x-error-no")]
        public int? ErrorNo;
        [JsonIgnore]
        public TraceEventType ErrorType { get; set; } = TraceEventType.Information;
        /// <summary>
        /// Same mapping as in PayData: Critical and Error read as 1, Warning as 2, all else as 0.
        /// The setter changes ErrorType only for 0, 1, 2 or 4 and leaves it as it is for null or
        /// any other number.
        /// </summary>
        [JsonProperty("x-error")]
        public int? ErrorLevel
        {
            get
            {
                switch (ErrorType)
                {
                    case TraceEventType.Critical: return 1;
                    case TraceEventType.Error: return 1;
                    case TraceEventType.Information: return 0;
                    case TraceEventType.Verbose: return 0;
                    case TraceEventType.Warning: return 2;
                    default: return 0;
                }
            }
            set
            {
                if (value == 1) { ErrorType = TraceEventType.Error; }
                else if (value == 2) { ErrorType = TraceEventType.Warning; }
                else if (value == 4 || value == 0) { ErrorType = TraceEventType.Information; }

            }
        }

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ScaleData(ScaleMode scaleMode, string taskId,
                          string plu=null, string text=null, string errorMessage = null,
                          TraceEventType errorType = TraceEventType.Information, int? errorNo = null)
        {
            // Sets only the identity, text and error fields; weight, suma, tare, unit and date
            // stay at their defaults until Weight or GetOdpoved fills them.
            ScaleMode = scaleMode;
            this.taskid = taskId;
            this.plu = plu;
            this.text = text;  // napr \r\n
            this.ErrorMessage = errorMessage;
            ErrorType = errorType;
            ErrorNo = errorNo;
        }
        /// <summary>
        /// Get message of an error
        /// </summary>
        /// <param name="message"></param>
        /// <param name="scaleErrorNo"></param>
        /// <param name="scaleResult"></param>
        /// <param name="eventType"></param>
        /// <returns></returns>
        public ScaleData Error(string message, ScaleErrorNo scaleErrorNo= ScaleErrorNo.Unknow,
            ScaleResult scaleResult = ScaleResult.Error, TraceEventType eventType = TraceEventType.Error)
        {
            // Example: Error("timeout", ScaleErrorNo.UserCancel) stores ErrorNo 404, ErrorType
            // Error (so ErrorLevel reads 1) and odpoved ScaleResult.Error; the weight fields are
            // left as they were.
            ErrorMessage = message;
            ErrorNo = (int?)scaleErrorNo;
            ErrorType = eventType;
            // Odpoved
            odpoved = scaleResult;
            // Returning this lets a new instance be built and marked in one expression.
            return this;
        }
        /// <summary>
        /// Messag eof weight
        /// </summary>
        /// <param name="weight"></param>
        /// <param name="scaleResult"></param>
        /// <param name="mj"></param>
        /// <param name="dateCreate"></param>
        /// <returns></returns>
        public ScaleData Weight(decimal weight, ScaleResult scaleResult=ScaleResult.OK, string mj="kg", DateTime? dateCreate=null)
        {
            // Error fields are not cleared, so calling Weight after Error keeps the error type,
            // number and message alongside the weight.
            hmotnost = weight;
            this.mj = mj;
            // Odpoved
            odpoved = scaleResult;
            // A missing dateCreate takes the local DateTime.Now at the moment of the call.
            this.dat_vykonane = dateCreate ?? DateTime.Now;
            return this;
        }
        #endregion


        public override string ToString()
        {
            String ret = "";
            // Warning, Information and Verbose print the scale mode, suma and result; Error,
            // Critical and the activity types fall through to the error text below.
            if ((ErrorType == TraceEventType.Warning || ErrorType == TraceEventType.Information || ErrorType == TraceEventType.Verbose))
            {
                ret += ScaleMode.GetAtt(new LocalizedDescriptionAttribute("")).Description + " " +
                            suma.ToString() + " " + odpoved.GetAtt(new LocalizedDescriptionAttribute("")).Description;
            }
            else if (ErrorType > 0)
            {
                // Example: after Error("not ready", ScaleErrorNo.NotReadyDevice) this yields the
                // localized Error text, ": not ready", then a space, the localized No text and ":
                // 700".
                ret += (ret ?? " ") + (ErrorType == TraceEventType.Error ? Country.GetStringOrEmpty("Error") : "")
                           + (ErrorType == TraceEventType.Warning ? Country.GetStringOrEmpty("Warrning") : "") +
                           (ErrorMessage != null ? ": " + ErrorMessage : "") + (ErrorNo > 0 ? " " + Country.GetStringOrEmpty("No") + ": " + ErrorNo.ToString() : "");
            }

            return ret;
        }

        #region Xml helpers
        /// <summary>
        /// Parsing error from XML
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static ScaleData Get(XElement e)
        {
            // scale_mod is required, and .Value throws InvalidOperationException if
            // AttributeValueInt yields null. Weight, result and error level are not read, so
            // odpoved stays Error and ErrorType stays Information.
            ScaleData scaleData = new ScaleData(
                    (ScaleMode)e.AttributeValueInt("scale_mod").Value,
                    e.AttributeValue("taskid", true),
                    e.AttributeValue("plu", false),
                    e.AttributeValue("text", false),
                    e.AttributeValue("x-error-msg", true));
            return scaleData;
        }

        /// <summary>
        /// Parsing xml reorgh
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static ScaleData GetOdpoved(XElement e)
        {
            ScaleData scaleData = new ScaleData(
                (ScaleMode)e.AttributeValueInt("scale_mod").Value,
                e.AttributeValue("taskid", true),
                e.AttributeValue("plu", false),
                e.AttributeValue("text", false));

            // odpoved is required; a null from AttributeValueInt makes .Value throw.
            scaleData.odpoved = (ScaleResult)e.AttributeValueInt("odpoved").Value;
            scaleData.hmotnost = e.AttributeValueDecimal("hmotnost") ?? 0;
            scaleData.suma = e.AttributeValueDecimal("suma") ?? 0;
            scaleData.mj = e.AttributeValue("mj", true);
            scaleData.obalVaha = e.AttributeValueDecimal("obalVaha") ?? 0;
            // plu and text are read again with the flag true after the constructor received them
            // with false, and these later values replace the earlier ones.
            scaleData.plu = e.AttributeValue("plu", true);
            scaleData.text = e.AttributeValue("text", true);
            scaleData.dat_vykonane = e.AttributeValueDate("dat_vykonane") ?? DateTime.MinValue;

            // Applied after the constructor's Information, so a missing or unrecognized x-error
            // keeps Information.
            scaleData.ErrorLevel = e.AttributeValueInt("x-error");
            scaleData.ErrorNo = e.AttributeValueInt("x-error-no");
            scaleData.ErrorMessage = e.AttributeValue("x-error-msg", true);
            
            return scaleData;
        }

        /// <summary>
        /// Parsing Error to XMl
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static XElement Get(ScaleData e, string elementName=null)
        {
            // elementName defaults to scaleData; every numeric and text field is written before
            // the optional error block.
            XElement xElement=new XElement(elementName ?? "scaleData");
            xElement= xElement.AddAttr("scale_mod", (int)e.ScaleMode);
            xElement = xElement.AddAttr("taskid", e.taskid);
            xElement = xElement.AddAttr("hmotnost", e.hmotnost);
            xElement = xElement.AddAttr("suma", e.suma);
            xElement = xElement.AddAttr("mj", e.mj);
            xElement = xElement.AddAttr("obalVaha", e.obalVaha);
            xElement = xElement.AddAttr("plu", e.plu);
            xElement = xElement.AddAttr("text", e.text);
            // Same fixed pattern as PayData, with no fractional seconds or zone; an unset date
            // goes out as 0001-01-01T00:00:00.
            xElement = xElement.AddAttr("dat_vykonane", e.dat_vykonane.ToString("yyyy-MM-ddTHH:mm:ss"));
            xElement = xElement.AddAttr("odpoved", (int)e.odpoved);

            // ErrorLevel is never null, so this block runs for any named ErrorType and writes
            // x-error 0 for Information; the number and message follow only when they are nonzero
            // or nonempty.
            if((e.ErrorLevel!=null && e.ErrorType!=0))
            {
                xElement = xElement.AddAttr("x-error", e.ErrorLevel);
                if (e.ErrorNo!=null && e.ErrorNo !=0) { xElement = xElement.AddAttr("x-error-no", e.ErrorNo); }
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                {
                    xElement = xElement.AddAttr("x-error-msg", e.ErrorMessage);
                }
            }
            return xElement;
        }
        #endregion
    }
}
