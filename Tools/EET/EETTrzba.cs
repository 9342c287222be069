/*
 * Builds one EET sale message with its control codes. The constructor signs the pipe-joined key
 * fields with the certificate's RSA key to get PKP and hashes those signature bytes into BKP.
 * ToSoap later writes the same fields, both codes and a WS-Security header into a SOAP envelope
 * and signs its Body. Date and Amount format values for the signed text and the attributes alike,
 * so the two agree, and WsuSignedXml lets the signature find the Body by its wsu:Id.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Tools.EET.Data;

namespace Tools.EET
{
    /// <summary>
    /// One sale for the EET interface (schema v3): the Trzba message with its control codes, PKP
    /// (RSA-SHA256 signature of the data fields, base64) and BKP (SHA-1 of PKP, hex in 5 groups),
    /// in a SOAP envelope signed by WS-Security with the taxpayer's certificate.
    /// </summary>
    public class EETTrzba
    {
        internal const string NsEet = "http://fs.mfcr.cz/eet/schema/v3";
        internal const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        internal const string NsWsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        internal const string NsWsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        /// <summary>
        /// Values of one sale; each maps to one Data attribute in ToSoap, and null amounts are left
        /// out of the message.
        /// </summary>
        public class EETTrzbaArgs
        {
            public string Dic { get; set; }
            public string DicOfDelegation { get; set; }
            public int OfficeId { get; set; }
            public string CashDeskId { get; set; }
            public string PaperNo { get; set; }
            public DateTime PaperSuppliedDate { get; set; }
            public decimal PaperTotalPriceDph { get; set; }
            public decimal? PaperBaseTaxWithTaxExemtion { get; set; }
            public decimal? PaperBaseTax1 { get; set; }
            public decimal? PaperTax1 { get; set; }
            public decimal? PaperBaseTax2 { get; set; }
            public decimal? PaperTax2 { get; set; }
            public decimal? PaperBaseTax3 { get; set; }
            public decimal? PaperTax3 { get; set; }
            public decimal? TotalPriceInTravelAgencyDphMode { get; set; }
            public decimal? PaperUsedGoodsTotalPriceTax1 { get; set; }
            public decimal? PaperUsedGoodsTotalPriceTax2 { get; set; }
            public decimal? PaperUsedGoodsTotalPriceTax3 { get; set; }
            public decimal? PaperTotalPriceForNextSettlement { get; set; }
            public decimal? PaperTotalPriceIsSettlement { get; set; }
            public EETMod PaymentMode { get; set; }
            public bool FirstSent { get; set; }
            public bool TestMode { get; set; }
            public X509Certificate2 Certificate { get; set; }
        }

        public EETTrzba(EETTrzbaArgs args)
        {
            // Null args throw before any signing is attempted.
            Args = args ?? throw new ArgumentNullException(nameof(args));
            // Example: DIC CZ1, office 1, desk A, paper 7 and total 1234.5 give
            // "CZ1|1|A|7|<date>|1234.50"; a null field becomes an empty part.
            var pkp = Sign(args.Certificate, $"{args.Dic}|{args.OfficeId}|{args.CashDeskId}|{args.PaperNo}|{Date(args.PaperSuppliedDate)}|{Amount(args.PaperTotalPriceDph)}");
            PKP = Convert.ToBase64String(pkp);
            // BKP is hashed from the raw signature bytes, not from the base64 text.
            BKP = Bkp(pkp);
        }

        public EETTrzbaArgs Args { get; }

        /// <summary>Podpisový kód poplatníka (base64).</summary>
        public string PKP { get; }

        /// <summary>Bezpečnostní kód poplatníka (SHA-1 of the PKP bytes, 5 groups of 8 hex digits).</summary>
        public string BKP { get; }

        /// <summary>
        /// Seconds precision with the offset appended by zzz, such as +01:00; the invariant culture
        /// keeps the separators fixed.
        /// </summary>
        internal static string Date(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + d.ToString("zzz", CultureInfo.InvariantCulture);

        /// <summary>
        /// Two decimals with a dot in any culture: 1234.5 gives 1234.50 and 7 gives 7.00.
        /// </summary>
        internal static string Amount(decimal d) => d.ToString("0.00", CultureInfo.InvariantCulture);

        static byte[] Sign(X509Certificate2 cert, string text)
        {
            // A null certificate, or one without an RSA private key, stops here with a
            // MessageException.
            var key = cert?.GetRSAPrivateKey() ?? throw new MessageException("EET: the certificate has no private key.");
            // PKCS#1 v1.5 over the SHA-256 of the UTF-8 text; a 2048-bit key yields 256 bytes,
            // matching the RSA2048 attribute written later.
            return key.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        static string Bkp(byte[] pkp)
        {
            using (var sha = SHA1.Create())
            {
                // SHA-1 gives 20 bytes, which BitConverter prints as 40 upper-case hex digits
                // separated by dashes; those dashes are removed first.
                var hex = BitConverter.ToString(sha.ComputeHash(pkp)).Replace("-", "");
                // Groups start at 0, 8, 16, 24 and 32, giving five 8-digit groups joined by
                // dashes.
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
            }
        }

        /// <summary>The signed SOAP envelope of this sale, as sent to the service.</summary>
        internal string ToSoap()
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var env = (XmlElement)doc.AppendChild(doc.CreateElement("soap", "Envelope", NsSoap));
            var header = (XmlElement)env.AppendChild(doc.CreateElement("soap", "Header", NsSoap));
            var body = (XmlElement)env.AppendChild(doc.CreateElement("soap", "Body", NsSoap));
            // Declared on the Envelope so the wsu prefix is in scope for both the Body and the
            // token.
            env.SetAttribute("xmlns:wsu", NsWsu);
            // The signature's Reference #id-body points at this id.
            body.SetAttributeNode(doc.CreateAttribute("wsu", "Id", NsWsu)).Value = "id-body";
            var trzba = (XmlElement)body.AppendChild(doc.CreateElement("Trzba", NsEet));

            var hlavicka = (XmlElement)trzba.AppendChild(doc.CreateElement("Hlavicka", NsEet));
            // Each call makes a new message id and send time, so two calls give two different
            // envelopes.
            hlavicka.SetAttribute("uuid_zpravy", Guid.NewGuid().ToString());
            hlavicka.SetAttribute("dat_odesl", Date(DateTime.Now));
            // Lower-case literals as XML booleans need; bool.ToString would give True.
            hlavicka.SetAttribute("prvni_zaslani", Args.FirstSent ? "true" : "false");
            hlavicka.SetAttribute("overeni", Args.TestMode ? "true" : "false");

            var data = (XmlElement)trzba.AppendChild(doc.CreateElement("Data", NsEet));
            // Decimals go through Amount; null or empty values leave the attribute out, so
            // optional amounts appear only when set.
            void Set(string name, object value)
            {
                if (value is decimal d) value = Amount(d);
                if (value != null && value.ToString() != "") data.SetAttribute(name, value.ToString());
            }
            Set("dic_popl", Args.Dic);
            Set("dic_poverujiciho", Args.DicOfDelegation);
            // An int is never empty, so the office id is always written, even 0.
            Set("id_provoz", Args.OfficeId);
            Set("id_pokl", Args.CashDeskId);
            Set("porad_cis", Args.PaperNo);
            Set("dat_trzby", Date(Args.PaperSuppliedDate));
            // Not nullable, so celk_trzba is always written, as 0.00 when unset.
            Set("celk_trzba", Args.PaperTotalPriceDph);
            Set("zakl_nepodl_dph", Args.PaperBaseTaxWithTaxExemtion);
            Set("zakl_dan1", Args.PaperBaseTax1);
            Set("dan1", Args.PaperTax1);
            Set("zakl_dan2", Args.PaperBaseTax2);
            Set("dan2", Args.PaperTax2);
            Set("zakl_dan3", Args.PaperBaseTax3);
            Set("dan3", Args.PaperTax3);
            Set("cest_sluz", Args.TotalPriceInTravelAgencyDphMode);
            Set("pouzit_zboz1", Args.PaperUsedGoodsTotalPriceTax1);
            Set("pouzit_zboz2", Args.PaperUsedGoodsTotalPriceTax2);
            Set("pouzit_zboz3", Args.PaperUsedGoodsTotalPriceTax3);
            Set("urceno_cerp_zuct", Args.PaperTotalPriceForNextSettlement);
            Set("cerp_zuct", Args.PaperTotalPriceIsSettlement);
            // rezim carries the number of the EETMod value, 0 or 1.
            Set("rezim", (int)Args.PaymentMode);

            var kody = (XmlElement)trzba.AppendChild(doc.CreateElement("KontrolniKody", NsEet));
            var pkp = (XmlElement)kody.AppendChild(doc.CreateElement("pkp", NsEet));
            pkp.SetAttribute("digest", "SHA256");
            pkp.SetAttribute("cipher", "RSA2048");
            pkp.SetAttribute("encoding", "base64");
            pkp.InnerText = PKP;
            var bkp = (XmlElement)kody.AppendChild(doc.CreateElement("bkp", NsEet));
            bkp.SetAttribute("digest", "SHA1");
            bkp.SetAttribute("encoding", "base16");
            bkp.InnerText = BKP;

            // WS-Security: the certificate as BinarySecurityToken and an XML signature of the Body.
            var security = (XmlElement)header.AppendChild(doc.CreateElement("wsse", "Security", NsWsse));
            security.SetAttributeNode(doc.CreateAttribute("soap", "mustUnderstand", NsSoap)).Value = "1";
            var token = (XmlElement)security.AppendChild(doc.CreateElement("wsse", "BinarySecurityToken", NsWsse));
            token.SetAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
            token.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
            token.SetAttributeNode(doc.CreateAttribute("wsu", "Id", NsWsu)).Value = "X509-token";
            // The certificate's raw bytes in base64; its wsu:Id is what the SecurityTokenReference
            // names.
            token.InnerText = Convert.ToBase64String(Args.Certificate.RawData);

            var signed = new WsuSignedXml(doc) { SigningKey = Args.Certificate.GetRSAPrivateKey() };
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signed.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            // The Body is digested with SHA-256 after exclusive canonicalization, the same method
            // used for SignedInfo.
            var reference = new Reference("#id-body") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signed.AddReference(reference);
            // KeyInfo points at the BinarySecurityToken instead of holding the certificate a
            // second time.
            var str = doc.CreateElement("wsse", "SecurityTokenReference", NsWsse);
            var strRef = (XmlElement)str.AppendChild(doc.CreateElement("wsse", "Reference", NsWsse));
            strRef.SetAttribute("URI", "#X509-token");
            strRef.SetAttribute("ValueType", token.GetAttribute("ValueType"));
            signed.KeyInfo.AddClause(new KeyInfoNode(str));
            // Must come after every reference and KeyInfo clause is set; the Body is found through
            // WsuSignedXml.GetIdElement.
            signed.ComputeSignature();
            // The Signature goes into the header, outside the digested Body, so adding it after
            // signing leaves the digest valid; ImportNode makes its XML belong to this document.
            security.AppendChild(doc.ImportNode(signed.GetXml(), true));
            return doc.OuterXml;
        }

        /// <summary>SignedXml that finds the elements named by their wsu:Id (the Body).</summary>
        internal class WsuSignedXml : SignedXml
        {
            public WsuSignedXml(XmlDocument doc) : base(doc) { }

            /// <summary>
            /// When the base lookup finds nothing, the XPath matches an element whose Id attribute
            /// is in the wsu namespace, as the Body's is.
            /// </summary>
            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return base.GetIdElement(document, idValue)
                    ?? document.SelectSingleNode($"//*[@*[local-name()='Id' and namespace-uri()='{NsWsu}']='{idValue}']") as XmlElement;
            }
        }
    }
}
