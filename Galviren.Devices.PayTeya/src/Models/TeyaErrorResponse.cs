/*
 * Holds an error code and description read from a JSON body and derives flags and a user-facing
 * message from them. A non-empty Code alone marks the object as an error. The flags and ToString
 * read Code and Description on each call, so they reflect the current property values.
 */
using Newtonsoft.Json;
using System;
namespace Galviren.Devices.PayTeya.Models
{
    public class TeyaErrorResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// An empty string counts like null, so Code "" means success.
        /// </summary>
        public bool IsError => !String.IsNullOrEmpty(Code);
        public bool IsSuccess => !IsError;

        /// <summary>
        /// Substring match after upper-casing, so "payment_request_not_found" is also true. A null
        /// Code makes the lifted comparison false.
        /// </summary>
        public bool IsNotFound => this.Code?.ToUpper().IndexOf("NOT_FOUND") >= 0;
        /// <summary>
        /// The ?? binds before ?:, so this is true only when Code equals BAD_REQUEST in any casing
        /// and Description contains "UUID" after its first character. For example, "Invalid UUID"
        /// gives 8 &gt; 0, which is true, while "UUID missing" gives 0, which is false.
        /// </summary>
        public bool IsBadUUID => this.Code?.ToUpper().Equals("BAD_REQUEST") ?? false ? (this.Description?.IndexOf("UUID") > 0) : false;

        public override string ToString()
        {
            // Success yields an empty message, and returning here keeps the Code.Equals calls
            // below from running on a null Code.
            if (!this.IsError)
                return String.Empty;

            // Checks run in order with case-insensitive invariant comparison, and the first exact
            // match wins. Each message appends the raw Description.
            if (Code.Equals("PAYMENT_REQUEST_NOT_FOUND", StringComparison.InvariantCultureIgnoreCase)) 
                return string.Format("Platba nebola nájdená. {0}", Description);

            if (Code.Equals("INVALID_REFUND_GATEWAY_PAYMENT_ID", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Platba nebola nájdená. Neznáme ID platby. {0}", Description);

            if (Code.Equals("INVALID_REFUND_AMOUNT", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Suma požadovaného storna nie je správna. {0}", Description);

            if (Code.Equals("BAD_REQUEST", StringComparison.InvariantCultureIgnoreCase)) 
                return string.Format("Zlý formát požiadavky, alebo nesprávny formát parametrov. {0}", Description);

            if (Code.Equals("NOT_FOUND", StringComparison.InvariantCultureIgnoreCase)) 
                return string.Format("Nenájdená transakcia. {0}", Description);

            if (Code.Equals("NOT_ACCEPTABLE", StringComparison.InvariantCultureIgnoreCase)) 
                return string.Format("Požadovanú akciu nie je možné vykonať, nebola akceptovaná {0}", Description);

            if (Code.Equals("CONFLICT", StringComparison.InvariantCultureIgnoreCase)) 
                return string.Format("Problém na strane poskytovateľa, nie je možné vykonávať platby. {0}", Description);

            if (Code.Equals("INTERNAL_SERVER_ERROR", StringComparison.InvariantCultureIgnoreCase)) 
                return string.Format("Problém na strane poskytovateľa, nie je možné vykonávať platby. Služba vracia 500. {0}", Description);

            if (Code.Equals("SETUP_MISSING_TERMINAL_ID", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Nie je nastavené ID platobného terminálu. {0}", Description);

            if (Code.Equals("TERMINAL_ID_NOT_FOUND", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Nastavené ID platobného terminálu sa nenašlo v službe. {0}", Description);

            if (Code.Equals("SETUP_MISSING_STORE_ID", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Nie je nastavené ID prevádzky. {0}", Description);

            if (Code.Equals("HTTP_ERROR_CODE", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Problém s komunikáciou Http. {0}", Description);

            if (Code.Equals("EXCEPTION_LOCAL", StringComparison.InvariantCultureIgnoreCase))
                return string.Format("Problém v rámci komunikačnej aplikácie. {0}", Description);

            // For an unrecognised code with no description, only the code is reported.
            if (String.IsNullOrEmpty(Description))
                return String.Format("Neznáma chyba, bez popisu. Kód {0}", Code); 

            // Description comes first: Code "X1" with Description "Oops" gives "Oops, X1".
            return String.Format("{1}, {0}", Code, Description);
        }

        public static TeyaErrorResponse FromJson(string json) => JsonConvert.DeserializeObject<TeyaErrorResponse>(json, Converter.Settings);
    }

    public static class TeyaErrorResponseSerialize
    {
        public static string ToJson(this TeyaErrorResponse self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
