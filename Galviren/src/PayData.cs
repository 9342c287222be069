/*
 * Carries one card payment or other payment message between the application and a payment device,
 * and converts it to and from JSON property names and XML attributes. Get(XElement) reads a
 * request, GetOdpoved reads a full device answer, and the static Get(PayData, name) writes every
 * field back out as attributes. ErrorType holds the error state, and ErrorLevel maps it to the
 * small integer carried in x-error, so JSON and XML see 0, 1 or 2 rather than the TraceEventType
 * value. ToString builds a localized one-line summary from the same fields.
 */
using Newtonsoft.Json;
using Galviren.Classes;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;



namespace Galviren
{
    /// <summary>
    /// Raw trieda správ o zaplatení platobnou kartou resp. inou formou zaplatenia
    /// </summary>
    [ComVisible(false)]
    public class PayData
    {

        #region enums
        /// <summary>
        /// Chybové hlášky
        /// </summary>
        public enum PayErrorNo
        {
            /// <summary>
            /// Numeric codes that fit ErrorNo; nothing in PayData assigns them, so a caller stores
            /// the chosen member as an int.
            /// </summary>
            SignatureRequired = 100,  // pre podpis kotroly
            UserCancel = 404,         // vyžiadal používateľ, vrátane timeout
            TransactionError = 450,   // chyba platby
            Unknow = 500,             // nastala chyba
            NotFound = 600,           // zariadenie nebolo nájdené
            NotReadyDevice = 700,     // Zariadenie nieje pripravené
        }
        #endregion

        /// <summary>
        /// Prázdny record
        /// </summary>
        public static readonly PayData Empty = new PayData(PayMode.Debit, default(FontAttribute), "", 0, "", DateTime.MinValue);

        // For Json 

        /// <summary>
        /// Spôsob platby
        /// </summary>
        [JsonProperty("pay_mod")]
        public readonly PayMode PayMode;

        [JsonProperty("uid")]
        public  string uid;
        [JsonProperty("taskid")]
        public string taskid;

        [JsonProperty("suma")]
        public decimal suma;
        [JsonProperty("tip")]
        public decimal tip;

        /// <summary>
        /// true prejde propisom na pokladnicu
        /// </summary>
        [JsonProperty("tip_zariadenie")]
        public bool? tip_zariadenie;
        [JsonProperty("mena")]
        public string mena;
        [JsonProperty("referencia")]
        public string referencia;  // ID TRZBY 
        /// <summary>
        /// Written to XML as yyyy-MM-ddTHH:mm:ss with no fraction or zone; when the attribute is
        /// missing on read it becomes DateTime.MinValue.
        /// </summary>
        [JsonProperty("dat_vykonane")]
        public DateTime dat_vykonane;
        /// <summary>
        /// Starts as DeclineLocal, so an instance built by the constructor or by Get(XElement)
        /// reports a decline until GetOdpoved or a caller sets a real result.
        /// </summary>
        [JsonProperty("odpoved")]
        public PayResult odpoved = PayResult.DeclineLocal;
        [JsonProperty("podpis_kontrola")]
        public bool? podpis_kontrola;
        [JsonProperty("karta_cislo")]
        public string karta_cislo;
        [JsonProperty("karta_exp")]
        public string karta_exp;
        [JsonProperty("karta_znacka")]
        public string karta_znacka;
        [JsonProperty("autorizacny_kod")]
        public string autorizacny_kod;
        [JsonProperty("terminal")]
        public string terminal;
        [JsonProperty("pin")]
        public bool? pin;
        [JsonProperty("text")]
        public string text;

        [JsonProperty("x-error-msg")]
        public string ErrorMessage;
        /// <summary>
        /// Nullable; ToString and the XML writer treat null and 0 alike and emit nothing for
        /// either.
        /// </summary>
        [JsonProperty("x-error-no")]
        public int? ErrorNo;
        /// <summary>
        /// Not serialized itself; JSON and XML carry it only through ErrorLevel.
        /// </summary>
        [JsonIgnore]
        public TraceEventType ErrorType { get; set; } = TraceEventType.Information;

        /// <summary>
        /// Two-way mapping between ErrorType and a small integer. The mapping loses detail:
        /// Critical is written out as 1 and comes back as Error.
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
                    // Start, Stop and the other activity values fall here and read as 0, the same
                    // as Information.
                    default: return 0;
                }
            }
            // Only 0, 1, 2 and 4 change ErrorType, with 4 treated like 0; null or any other number
            // leaves the current ErrorType untouched, which is why a missing x-error keeps the
            // Information set by the constructor.
            set
                { 
                    if(value==1 ) { ErrorType=TraceEventType.Error;}  
                 else if (value == 2) { ErrorType = TraceEventType.Warning; } 
                 else if (value == 4 || value==0  ) { ErrorType = TraceEventType.Information; } 
                     
                }
        }
        [JsonProperty("x-font")]
        public FontAttribute Font;





        #region "Constructors"
        /// <summary>
        /// Konštruktor
        /// </summary>
        public PayData(PayMode payMode, FontAttribute font, string uid, decimal suma, string referencia, DateTime dat_vykonane,
                          bool? podpis_kontrola = null, string karta_cislo = null, string karta_exp = null,
                          string autorizacny_kod = null, string terminal = null, string text = null, string errorMessage = null,
                          TraceEventType errorType = TraceEventType.Information, int? errorNo = null, string taskid = null)
        {
            // tip, tip_zariadenie, mena, karta_znacka and pin are not parameters and keep their
            // defaults until a parser or caller sets them.
            PayMode = payMode;
            this.Font = font;
            this.uid = uid;
            this.taskid = taskid;
            this.suma = suma;
            this.referencia = referencia;
            this.dat_vykonane = dat_vykonane;
            this.podpis_kontrola = podpis_kontrola;
            this.karta_cislo = karta_cislo;
            this.karta_exp = karta_exp;
            this.autorizacny_kod = autorizacny_kod;
            this.terminal = terminal;
            this.text = text;
            this.ErrorMessage = errorMessage;
            ErrorType = errorType;
            ErrorNo = errorNo;
        }

        #endregion

        /// <summary>
        /// Only clears text to an empty string; it builds nothing from the other fields.
        /// </summary>
        public void GenText()
        {
            text = "";
        }

        /// <summary>
        /// Ziskanie popisu na vystup
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            String ret = "";
            // Warning, Information and Verbose all take the summary branch, so a warning prints
            // the payment summary, and the branch below only sees Error, Critical and the activity
            // values.
            if(( ErrorType == TraceEventType.Warning || ErrorType==TraceEventType.Information || ErrorType==TraceEventType.Verbose ))
            {
                // Joins the mode description, suma and the result description with single spaces;
                // for example suma 12.5 appears as 12.5 in the current culture's decimal format.
                ret += PayMode.GetAtt(new LocalizedDescriptionAttribute("")).Description + " " +
                            suma.ToString() + " " + odpoved.GetAtt(new LocalizedDescriptionAttribute("")).Description;
            }
            else  if (ErrorType > 0)
            {
                // ret is still empty here, so (ret ?? " ") adds nothing. Example: ErrorType Error,
                // ErrorMessage "timeout" and ErrorNo 404 give the localized Error text, then ":
                // timeout", then a space, the localized No text and ": 404". A null ErrorNo fails
                // the > 0 test and adds nothing.
                ret += (ret ?? " ") + (ErrorType== TraceEventType.Error ? Galviren.Core.Country.GetStringOrEmpty("Error") : "" )
                           + (ErrorType == TraceEventType.Warning ? Core.Country.GetStringOrEmpty("Warrning")  : "") +
                           (ErrorMessage != null ? ": " +  ErrorMessage : "") + (ErrorNo > 0 ? " " + Core.Country.GetStringOrEmpty("No") + ": " + ErrorNo.ToString() : "");
            }
             
            return ret;
        }

        #region Xml helpers
        /// <summary>
        /// Vytvorenie z xml
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static PayData Get( XElement e)
        {
            // pay_mod is required: if AttributeValueInt yields null, .Value throws
            // InvalidOperationException. A missing x-font becomes 0, a missing suma 0 and a
            // missing dat_vykonane DateTime.MinValue.
            PayData payData = new PayData(
                (PayMode)e.AttributeValueInt("pay_mod").Value,
                (FontAttribute)e.AttributeValueInt("x-font").GetValueOrDefault(),
                e.AttributeValue("uid", true), e.AttributeValueDecimal("suma") ?? 0,
                e.AttributeValue("referencia", false), e.AttributeValueDate("dat_vykonane") ?? DateTime.MinValue);
            // Only these request fields are read; odpoved, card data and error fields keep their
            // defaults (DeclineLocal, null and Information).
            payData.tip =        e.AttributeValueDecimal("tip") ?? 0;
            payData.tip_zariadenie= e.AttributeValueBool("tip_zariadenie");
            payData.mena=        e.AttributeValue("mena", true);
            payData.taskid=    e.AttributeValue("taskid", true);
            return payData;
        }
        /// <summary>
        /// Ziskanie odpovedi, ktora pride do aplikacie
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static PayData GetOdpoved(XElement e)
        {
            // Same required pay_mod and defaults as Get(XElement), after which every answer field
            // is filled in.
            PayData payData = new PayData(
                (PayMode)e.AttributeValueInt("pay_mod").Value,
                (FontAttribute)e.AttributeValueInt("x-font").GetValueOrDefault(),
                e.AttributeValue("uid", true), e.AttributeValueDecimal("suma") ?? 0,
                e.AttributeValue("referencia",  false), e.AttributeValueDate("dat_vykonane") ?? DateTime.MinValue);
            // odpoved is required too; a null from AttributeValueInt makes .Value throw.
            payData.odpoved        = (PayResult)e.AttributeValueInt("odpoved").Value;
            payData.podpis_kontrola= e.AttributeValueBool("podpis_kontrola");
            payData.karta_cislo=     e.AttributeValue("karta_cislo", true);
            payData.karta_exp=       e.AttributeValue("karta_exp", true);
            payData.karta_znacka=    e.AttributeValue("karta_znacka", true);
            payData.autorizacny_kod= e.AttributeValue("autorizacny_kod", true);
            payData.terminal=        e.AttributeValue("terminal",true);
            payData.tip =            e.AttributeValueDecimal("tip") ?? 0;
            payData.tip_zariadenie = e.AttributeValueBool("tip_zariadenie");
            payData.mena           = e.AttributeValue("mena", true);
            payData.text           = e.AttributeValue("text", true);
            payData.taskid         = e.AttributeValue("taskid", true);

            // Runs after the constructor has set Information, so an absent or unrecognized x-error
            // leaves the answer as Information, 1 makes it Error and 2 makes it Warning.
            payData.ErrorLevel = e.AttributeValueInt("x-error");
            payData.ErrorNo = e.AttributeValueInt("x-error-no");
            payData.ErrorMessage = e.AttributeValue("x-error-msg", true);

            return payData;
        }

        /// <summary>
        /// Ziskanie zapisu payData
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static XElement Get(PayData e, string elementName=null)
        { 
            // elementName defaults to payData, and each step keeps the XElement that AddAttr
            // returns.
            XElement xElement=new XElement(elementName ?? "payData");
            xElement = xElement.AddAttr("pay_mod", (int)e.PayMode);
            xElement = xElement.AddAttr("x-font", (int)e.Font);
            xElement = xElement.AddAttr("uid", e.uid);
            xElement = xElement.AddAttr("suma", e.suma);
            xElement = xElement.AddAttr("tip", e.tip);
            xElement = xElement.AddAttr("tip_zariadenie", e.tip_zariadenie);
            xElement = xElement.AddAttr("mena", e.mena);
            xElement = xElement.AddAttr("referencia", e.referencia);
            // This pattern drops sub-second precision and DateTimeKind; DateTime.MinValue goes out
            // as 0001-01-01T00:00:00.
            xElement = xElement.AddAttr("dat_vykonane", e.dat_vykonane.ToString("yyyy-MM-ddTHH:mm:ss"));
            xElement = xElement.AddAttr("odpoved",(int)e.odpoved);
            xElement = xElement.AddAttr("podpis_kontrola", e.podpis_kontrola);
            xElement = xElement.AddAttr("karta_cislo", e.karta_cislo);
            xElement = xElement.AddAttr("karta_exp", e.karta_exp);
            xElement = xElement.AddAttr("karta_znacka", e.karta_znacka);
            xElement = xElement.AddAttr("autorizacny_kod", e.autorizacny_kod);
            xElement = xElement.AddAttr("terminal", e.terminal);
            xElement = xElement.AddAttr("text", e.text);
            xElement = xElement.AddAttr("taskid", e.taskid);

            // ErrorLevel never returns null, so entry depends on ErrorType being nonzero, which
            // holds for every named TraceEventType member; an Information record therefore still
            // gets x-error 0.
            if ((e.ErrorLevel!=null && e.ErrorType!=0))
            {
                xElement = xElement.AddAttr("x-error", e.ErrorLevel);
                // A zero or null code and an empty message are left out of the element.
                if (e.ErrorNo!=null && e.ErrorNo!=0) { xElement = xElement.AddAttr("x-error-no", e.ErrorNo); }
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
