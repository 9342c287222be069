/*
 * Posts one signed sale to the EET service and turns the reply into an EETResponse. SendDataToEET
 * takes the envelope from EETTrzba.ToSoap, sends it over HTTP within the configured wait time and
 * keeps both texts; ReadAnswer then looks in the reply for a FIK, a Chyba code or a SOAP fault.
 * TestEET builds a verification sale and goes the same path.
 */
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Tools.EET.Response;

namespace Tools.EET
{
    /// <summary>
    /// Client of the EET service: posts the signed Trzba message (SOAP 1.1) to the service URL and
    /// reads its Odpoved (Potvrzeni with FIK, or Chyba with code and text). No answer within the
    /// wait time gives IsTimeout.
    /// </summary>
    public class EETEmbedded
    {
        readonly string url;
        readonly string action;
        readonly int maxWaitMs;

        public class EETTestArgs
        {
            public X509Certificate2 Certificate { get; set; }
        }

        /// <summary>
        /// action is appended to the service namespace to form the SOAPAction header; maxWaitMs
        /// bounds both the request and the stream reads.
        /// </summary>
        public EETEmbedded(string url, string action, int maxWaitMs)
        {
            this.url = url;
            this.action = action;
            this.maxWaitMs = maxWaitMs;
        }

        public EETResponse SendDataToEET(EETTrzba trzba)
        {
            // ToSoap runs once here, so the text kept for debugging is exactly the text sent.
            var response = new EETResponse { PKP = trzba.PKP, BKP = trzba.BKP, DebugRequestData = trzba.ToSoap() };
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Headers["SOAPAction"] = $"http://fs.mfcr.cz/eet/{action}";
                request.Timeout = request.ReadWriteTimeout = maxWaitMs;
                // UTF-8 bytes, matching the charset named in the content type.
                var body = Encoding.UTF8.GetBytes(response.DebugRequestData);
                using (var s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
                using (var http = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(http.GetResponseStream(), Encoding.UTF8))
                    response.DebugResponseData = reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // A SOAP fault comes with HTTP 500 and still carries an envelope.
                using (var reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                    response.DebugResponseData = reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.Timeout || ex.Status == WebExceptionStatus.ConnectFailure)
            {
                // A timeout or refused connection is reported as IsTimeout with no Error; any
                // other exception propagates to the caller.
                response.IsTimeout = true;
                return response;
            }
            // Reached after a normal reply or an HTTP error that still carried a body.
            ReadAnswer(response);
            return response;
        }

        /// <summary>Sends a verification (overeni) message made from the certificate's own DIC.</summary>
        public EETResponse TestEET(EETTestArgs args)
        {
            // The DIC comes from the certificate's simple name; TestMode sets overeni to true, and
            // the unset total goes out as 0.00.
            return SendDataToEET(new EETTrzba(new EETTrzba.EETTrzbaArgs
            {
                Certificate = args.Certificate,
                Dic = args.Certificate.GetNameInfo(X509NameType.SimpleName, false),
                OfficeId = 1,
                CashDeskId = "TEST",
                PaperNo = "TEST",
                PaperSuppliedDate = DateTime.Now,
                FirstSent = true,
                TestMode = true
            }));
        }

        static void ReadAnswer(EETResponse response)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(response.DebugResponseData);
            }
            catch (XmlException ex)
            {
                // A body that is not XML becomes a CommunicationError with code -1 and the
                // parser's message.
                response.Error = new EEOdpovedChyba { Code = -1, Text = ex.Message, ErrorType = EEOdpovedChyba.EETErrorType.CommunicationError };
                return;
            }
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("eet", EETTrzba.NsEet);
            ns.AddNamespace("soap", EETTrzba.NsSoap);
            // The descendant search finds Odpoved at any depth inside the envelope.
            var potvrzeni = doc.SelectSingleNode("//eet:Odpoved/eet:Potvrzeni", ns) as XmlElement;
            var chyba = doc.SelectSingleNode("//eet:Odpoved/eet:Chyba", ns) as XmlElement;
            // Potvrzeni wins when both elements are present.
            if (potvrzeni != null)
            {
                response.FIK = potvrzeni.GetAttribute("fik");
            }
            else if (chyba != null)
            {
                // A missing or non-numeric kod leaves code 0, which is then read as NoError.
                int.TryParse(chyba.GetAttribute("kod"), out int code);
                // Code 0 answers a verification message that passed.
                response.Error = new EEOdpovedChyba { Code = code, Text = chyba.InnerText, ErrorType = code == 0 ? EEOdpovedChyba.EETErrorType.NoError : EEOdpovedChyba.EETErrorType.ServerError };
            }
            else
            {
                // faultstring is unqualified in a SOAP 1.1 fault, hence no prefix; with no fault
                // either, the text is Unknown answer with code -1.
                var fault = doc.SelectSingleNode("//soap:Fault/faultstring", ns)?.InnerText;
                response.Error = new EEOdpovedChyba { Code = -1, Text = fault ?? "Unknown answer", ErrorType = EEOdpovedChyba.EETErrorType.CommunicationError };
            }
        }
    }
}
