// A stand-in for the EET service (SOAP, schema v3) of the Czech tax administration; not the real service.
// Loopback HttpListener: checks the WS-Security signature of the Body against the BinarySecurityToken
// certificate, the PKP over the data fields, the BKP and that the DIC is the certificate's, and answers
// Odpoved with a FIK (Potvrzeni), or with Chyba: kod 0 for a passed verification (overeni) message,
// 3 unreadable message, 4 bad signature, 5 bad BKP, 6 DIC not of the certificate, 8 bad PKP.
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;

namespace Galviren.Stubs.EET
{
    public class EETServiceStub : IDisposable
    {
        const string NsEet = "http://fs.mfcr.cz/eet/schema/v3";
        const string NsWsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        const string NsDs = "http://www.w3.org/2000/09/xmldsig#";

        readonly HttpListener listener = new HttpListener();

        /// <summary>Sales registered (FIK given), by FIK.</summary>
        public Dictionary<string, XmlElement> Registered { get; } = new Dictionary<string, XmlElement>();

        /// <summary>Delay before answering (to make the client run out of time).</summary>
        public int DelayMs { get; set; }

        public string Url { get; }

        public EETServiceStub(int port)
        {
            // The stub listens on plain HTTP on the loopback address, while the real EET service
            // is reached only over HTTPS.
            Url = $"http://127.0.0.1:{port}/eet/services/EETServiceSOAP/v3/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string request;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                request = reader.ReadToEnd();
            if (DelayMs > 0) Thread.Sleep(DelayMs);
            var answer = Encoding.UTF8.GetBytes(Answer(request));
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            try
            {
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // the client gave up waiting
        }

        /// <summary>Checks one Trzba message and makes the Odpoved envelope.</summary>
        public string Answer(string request)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("eet", NsEet);
            ns.AddNamespace("ds", NsDs);
            XmlElement hlavicka, data;
            X509Certificate2 cert;
            try
            {
                doc.LoadXml(request);
                hlavicka = (XmlElement)doc.SelectSingleNode("//eet:Trzba/eet:Hlavicka", ns);
                data = (XmlElement)doc.SelectSingleNode("//eet:Trzba/eet:Data", ns);
                cert = new X509Certificate2(Convert.FromBase64String(doc.SelectSingleNode("//*[local-name()='BinarySecurityToken']").InnerText));
                if (hlavicka == null || data == null) throw new XmlException("Trzba/Hlavicka or Trzba/Data missing");
            }
            catch (Exception ex)
            {
                return Odpoved(null, 3, $"XML zprava nevyhovela kontrole: {ex.Message}", false);
            }
            bool test = hlavicka.GetAttribute("overeni") == "true";
            var signed = new WsuSignedXml(doc);
            signed.LoadXml((XmlElement)doc.SelectSingleNode("//ds:Signature", ns));
            // Only the match between the signature and the certificate carried in the message is
            // checked. The real service also rejects certificates that were not issued by the tax
            // administration's certification authority.
            if (!signed.CheckSignature(cert.GetRSAPublicKey()) || signed.SignedInfo.References.Cast<Reference>().All(r => r.Uri != "#" + doc.SelectSingleNode("//*[local-name()='Body']").Attributes["Id", NsWsu]?.Value))
                return Odpoved(hlavicka, 4, "Neplatny podpis SOAP zpravy", test);

            string pkpText = doc.SelectSingleNode("//eet:KontrolniKody/eet:pkp", ns)?.InnerText ?? "";
            string bkp = doc.SelectSingleNode("//eet:KontrolniKody/eet:bkp", ns)?.InnerText ?? "";
            byte[] pkp;
            try { pkp = Convert.FromBase64String(pkpText); }
            catch (FormatException) { pkp = new byte[0]; }
            string fields = string.Join("|", new[] { "dic_popl", "id_provoz", "id_pokl", "porad_cis", "dat_trzby", "celk_trzba" }.Select(a => data.GetAttribute(a)));
            if (!cert.GetRSAPublicKey().VerifyData(Encoding.UTF8.GetBytes(fields), pkp, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                return Odpoved(hlavicka, 8, "Podpisovy kod poplatnika (PKP) neodpovida datum", test);
            using (var sha = SHA1.Create())
            {
                string hex = BitConverter.ToString(sha.ComputeHash(pkp)).Replace("-", "");
                if (!string.Equals(bkp.Replace("-", ""), hex, StringComparison.OrdinalIgnoreCase))
                    return Odpoved(hlavicka, 5, "Neplatny kontrolni bezpecnostni kod poplatnika (BKP)", test);
            }
            if (data.GetAttribute("dic_popl") != cert.GetNameInfo(X509NameType.SimpleName, false))
                return Odpoved(hlavicka, 6, "DIC poplatnika neodpovida certifikatu", test);
            if (test)
                return Odpoved(hlavicka, 0, "Datovou zpravu evidovane trzby v overovacim modu se podarilo zpracovat", true);

            // The FIK is made from the BKP and the receipt time: 36 characters in UUID form and a 2-digit suffix.
            string fik;
            using (var sha = SHA256.Create())
            {
                var h = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(bkp + DateTime.Now.Ticks))).Replace("-", "").ToLowerInvariant();
                fik = $"{h.Substring(0, 8)}-{h.Substring(8, 4)}-{h.Substring(12, 4)}-{h.Substring(16, 4)}-{h.Substring(20, 12)}-{h.Substring(32, 2)}";
            }
            lock (Registered) Registered[fik] = data;
            return Odpoved(hlavicka, fik, bkp);
        }

        /// <summary>
        /// Answers built here carry no WS-Security signature, unlike the real service, which signs
        /// its Odpoved.
        /// </summary>
        static string Envelope(string inner) =>
            "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" +
            $"<eet:Odpoved xmlns:eet=\"{NsEet}\">{inner}</eet:Odpoved></soapenv:Body></soapenv:Envelope>";

        static string Now => DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);

        static string Odpoved(XmlElement hlavicka, string fik, string bkp) =>
            Envelope($"<eet:Hlavicka uuid_zpravy=\"{hlavicka.GetAttribute("uuid_zpravy")}\" bkp=\"{bkp}\" dat_prij=\"{Now}\"/><eet:Potvrzeni fik=\"{fik}\"/>");

        static string Odpoved(XmlElement hlavicka, int kod, string text, bool test) =>
            Envelope($"<eet:Hlavicka uuid_zpravy=\"{hlavicka?.GetAttribute("uuid_zpravy")}\" dat_odmit=\"{Now}\"/>" +
                     $"<eet:Chyba kod=\"{kod}\"{(test ? " test=\"true\"" : "")}>{SecurityElement(text)}</eet:Chyba>");

        static string SecurityElement(string s) => System.Security.SecurityElement.Escape(s);

        /// <summary>SignedXml that also finds elements by wsu:Id.</summary>
        class WsuSignedXml : SignedXml
        {
            public WsuSignedXml(XmlDocument doc) : base(doc) { }
            public override XmlElement GetIdElement(XmlDocument document, string idValue) =>
                base.GetIdElement(document, idValue) ?? document.SelectSingleNode($"//*[@*[local-name()='Id' and namespace-uri()='{NsWsu}']='{idValue}']") as XmlElement;
        }

        public void Dispose() => listener.Close();
    }
}
