using Newtonsoft.Json;

namespace Galviren.Devices.FiskalPRO.Models
{
    /// <summary>
    /// Root object of the customer display message; the JsonProperty names, not the C# property
    /// names, form the wire format.
    /// </summary>
    public class FJsonDisp
    {
        /// <summary>
        /// Creates a new empty json display object
        /// </summary>
        public static FJsonDisp CreateNewEmpty()
        {
            // Items and Payments start as empty lists rather than null so callers can add to them
            // directly and the JSON carries empty arrays.
            FJsonDisp fJsonDisp = new FJsonDisp
            {
                JsonType = "Display",
                Version = "1",
                Payload = new FJsonDispPayload
                {
                    Items = new System.Collections.Generic.List<FJsonDispItem>(),
                    Payments = new System.Collections.Generic.List<FJsonDispPayment>(),
                    Total = "0,00 €",
                    TotalPayments = null,
                    TotalUcovered = null
                }
            };

            // TotalPayments and TotalUcovered stay null, so the default serializer settings write
            // receivedAmount and payExtra as JSON null until a Return payment sets them.
            return fJsonDisp;
        }

        /// <summary>
        /// jsonType: “Display”
        /// </summary>
        [JsonProperty("jsonType")]
        public string JsonType { get; set; }

        /// <summary>
        /// version: "1"
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Container for all data. Transactions and Display have their own types.
        /// </summary>
        [JsonProperty("payload")]
        public FJsonDispPayload Payload { get; set; }
    }

    /// <summary>
    /// Money totals here are preformatted display strings with a decimal comma and currency sign,
    /// unlike the dotted one-decimal amounts on items and payments.
    /// </summary>
    public class FJsonDispPayload
    {
        /// <summary>
        /// 	An array of items listed on invoice 
        /// </summary>
        [JsonProperty("items")]
        public System.Collections.Generic.List<FJsonDispItem> Items { get; set; }

        /// <summary>
        /// Payment received or expected from the customer. Container for payments available.
        /// </summary>
        [JsonProperty("payments")]
        public System.Collections.Generic.List<FJsonDispPayment> Payments { get; set; }

        /// <summary>
        /// total is the total due amount for the transaction. This is the total of invoice listed in items.
        /// It is a formatted string: 10,00 €
        /// </summary>
        [JsonProperty("total")]
        public string Total { get; set; }

        /// <summary>
        /// Total amount received from customer. This amount is used to calculate the “to pay” and “Return” amount. Only valid with Return payment method.
        /// It is a formatted string: 10,00 €
        /// </summary>
        [JsonProperty("receivedAmount")]
        public string TotalPayments { get; set; }

        /// <summary>
        /// Total payment excess. Credit to be returned to customer from all payments. Only valid with Return payment method.
        /// It is a formatted string: 10,00 €
        /// </summary>
        [JsonProperty("payExtra")]
        public string TotalUcovered { get; set; }
    }

    /// <summary>
    /// One line on the display; an item is either a priced line or a discount line, with Price left
    /// unset for a discount.
    /// </summary>
    public class FJsonDispItem
    {
        /// <summary>
        /// Kept out of the JSON, so it only serves ordering on this side and never reaches the
        /// display.
        /// </summary>
        [JsonIgnore]
        public int OrderNo { get; set; }

        /// <summary>
        /// Unique identifier or item code
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Description of item. Max 42 char. Additional description is not allowed.
        /// </summary>
        [JsonProperty("n")]
        public string Name { get; set; }

        /// <summary>
        /// Total price including possible quantity. Format: x.x.  
        /// 1 decimal only. For instance: 1.4 or 4.3 or 2.0. 
        /// Value can be negative if it is a -canceling- item.
        /// This field is not populated if DISCOUNT type is to be sent.
        /// </summary>
        [JsonProperty("p")]
        public string Price { get; set; }

        /// <summary>
        /// Quantity. Format: x.xxx (max 3 decimals are allowed). 
        /// Value can be negative if it is a -canceling- item.
        /// </summary>
        [JsonProperty("q")]
        public string Quantity { get; set; }

        /// <summary>
        /// Unit price. Optional if price and quantity are provided. Format: x.x 
        /// 1 decimal only. For instance: 1.4 or 4.3 or 2.0 
        /// Value can be negative if it is a -canceling- item.
        /// This field will be displayed only if “print/display quantities and unit price” option is enabled.
        /// </summary>
        [JsonProperty("up")]
        public string UnitPrice { get; set; }

        /// <summary>
        /// Name of the discount. Max 42 char.
        /// Special reserved words are “Articles with discount” or "Articles with premium"
        /// </summary>
        [JsonProperty("d")]
        public string Discount { get; set; }

        /// <summary>
        /// Serial number of Item. Max 42 char.
        /// </summary>
        [JsonProperty("sn")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Nullable so a top-level item can carry no parent id; when set it refers to another
        /// item's Id.
        /// </summary>
        [JsonProperty("pid")]
        public int? ParentId { get; set; }
    }

    /// <summary>
    /// One payment line; Value uses a dot with one decimal, such as 4.3, not the comma format of
    /// the totals.
    /// </summary>
    public class FJsonDispPayment
    {
        /// <summary>
        /// Payment value. Format: x.x. 
        /// 1 decimal only. For instance: 1.4 or 4.3 or 2.0.         
        /// </summary>
        [JsonProperty("v")]
        public string Value { get; set; }

        /// <summary>
        /// Name of the payment method. Max 42 char. 
        /// If the payment received doesn't matches one configured in Tremol,
        /// printer will use the description sent on the receipt. 
        /// Special reserved words are "Payment received" or "Payment Returned".
        /// </summary>
        [JsonProperty("t")]
        public string Name { get; set; }
    }
}
