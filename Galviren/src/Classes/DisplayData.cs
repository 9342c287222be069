/*
 * Builds the text for a customer display from either the current sale item or the bill total,
 * fitted to a given line count and line length. GetText prefers DisplaySaleItem when it is set and
 * falls back to DisplayTotal; with neither set it returns an empty string. Multi-line output is
 * the lines concatenated with no separator.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galviren.Classes
{
    /// <summary>
    /// Data for display
    /// </summary>
    [ComVisibleAttribute(false)]
    public class DisplayData
    {
        DisplayTotal displayTotal;
        DisplaySaleItem displaySaleItem;

        /// <summary>
        /// Total data for display
        /// </summary>
        [XmlIgnore]
        public DisplayTotal DisplayTotal { get { return this.displayTotal; } set { this.displayTotal = value; } }

        /// <summary>
        /// Diplay data for sale
        /// </summary>
        [XmlIgnore]
        public DisplaySaleItem DisplaySaleItem { get { return this.displaySaleItem; } set { this.displaySaleItem = value; } }

        /// <summary>
        /// Umí vrátit aktuální text
        /// </summary>
        /// <param name="lines">Počet ádek:</param>
        /// <param name="lineLength">Délka řádku</param>
        /// <returns>Aktuální zobrazení zobrazitelného pole</returns>
        public string GetText(int lines, int lineLength)
        {
            // Prices in single-line output and large unit prices use up to two optional decimals,
            // other amounts use exactly two, and quantities use up to three optional decimals. All
            // of these use the current culture's decimal separator.
            string fBigTotal = "########0.##";
            string f = "########0.00";
            string fQuantity = "########0.###";
            string item = "";
            if (this.DisplaySaleItem != null)
            {
                // Single line: the price is right-aligned and the name fills the rest. Example:
                // with lineLength 20 and ItemPrice 12.5, the price is "12.5" and l = 16. One
                // character is kept for the space, so the name is padded or cut to 15 characters
                // and the line is 20 long.
                if (lines == 1)
                {
                    item = string.Format("{0}", this.DisplaySaleItem.ItemPrice.ToString(fBigTotal));
                    int l = lineLength - item.Length;
                    // A price wider than the line is cut to lineLength, keeping its leading
                    // characters.
                    if (l < 0){
                        return this.DisplaySaleItem.ItemPrice.ToString(fBigTotal).PadLeft(lineLength, ' ').Substring(0, lineLength);
                    }
                    // With four or fewer spare characters no name is shown, only the right-aligned
                    // price.
                    if (l <= 4){
                        return item.PadLeft(lineLength, ' ');
                    }
                    l--;
                    item = string.Format("{0} {1}", this.DisplaySaleItem.Name.PadRight(l, ' ').Substring(0, l), item);
                    return item;
                }
                // Long
                string name = this.DisplaySaleItem.Name + (!string.IsNullOrEmpty(this.DisplaySaleItem.Code) ? string.Format("({0})", this.DisplaySaleItem.Code) : "");
                // The code is appended in parentheses only while the name and code fit on one line
                // together.
                if (name.Length > lineLength)
                    name = this.DisplaySaleItem.Name;
                name = name.PadRight(lineLength, ' ').Substring(0, lineLength);
                // Unit prices of 1000 or more drop trailing zero decimals to save width.
                string fItemPrice = this.DisplaySaleItem.UnitPrice >= 1000 ? fBigTotal : f;
                item = string.Format("{0}", this.DisplaySaleItem.UnitPrice.ToString(fItemPrice));
                int len = lineLength - item.Length;
                // Second line: quantity, unit and unit price. Example: with lineLength 20,
                // Quantity 2, Unit "l" and UnitPrice 24.90, the price is "24.90" and len = 15,
                // reduced to 14. "2 l x " is padded to 14, then a space and the price follow,
                // filling 20 characters. An empty Unit uses the pieces shortcut resource.
                if (len < 0)
                {
                    item = "";
                }
                else
                if (len < 5)
                {
                    item = item.PadLeft(lineLength, ' ');
                }
                else
                {
                    len--;
                    item = string.Format("{0} {1}", string.Format("{0} {1} x ", this.DisplaySaleItem.Quantity.ToString(fQuantity), string.IsNullOrEmpty(this.DisplaySaleItem.Unit) ? Galviren.Properties.Resources.PiecesUnitShortcut : this.DisplaySaleItem.Unit).PadRight(len, ' ').Substring(0, len), item);
                }
                // Only after the len < 0 branch is item shorter than the line; it is then replaced
                // by the bare price, which is wider than the line.
                if (item.Length < lineLength)
                    item = string.Format("{0}", this.DisplaySaleItem.UnitPrice.ToString(fItemPrice));
                return name + item;
            }

            if (this.DisplayTotal != null)
            {
                // An empty label is replaced by the BillTotal resource, and that text is stored
                // back into DisplayTotal.
                if (string.IsNullOrEmpty(this.DisplayTotal.Text))
                {
                    this.DisplayTotal.Text = Galviren.Properties.Resources.BillTotal;
                }
                // Uses the same width rules as the single-line item, with the total always
                // formatted to two decimals.
                if (lines == 1)
                {
                    item = string.Format("{0}", this.DisplayTotal.Total.ToString(f), this.DisplayTotal.CurrencySymbol);
                    int i = lineLength - item.Length;
                    if (i < 0){
                        return this.DisplayTotal.Total.ToString(f).PadLeft(lineLength, ' ').Substring(0, lineLength);
                    }
                    if (i <= 4){
                        return item.PadLeft(lineLength, ' ');
                    }
                    i--;
                    item = string.Format("{0} {1}", this.DisplayTotal.Text.PadRight(i, ' ').Substring(0, i), item);
                    return item;
                }
                else
                if (lines == 2)
                {
                    // The label is padded or cut to lineLength, then the total is right-aligned on
                    // the second line.
                    return string.Format("{0}{1}", this.DisplayTotal.Text.PadRight(lineLength, ' ').Substring(0, lineLength),string.Format("{0}", this.DisplayTotal.Total.ToString(f), this.DisplayTotal.CurrencySymbol).PadLeft(lineLength, ' '));
                }
            }
            // Reached when neither object is set, or when a total is requested with a line count
            // other than 1 or 2.
            return "";
        }
    }

    /// <summary>
    /// Total info for display
    /// </summary>
    [ComVisibleAttribute(false)]
    public class DisplayTotal
    {
        /// <summary>
        /// Text for display
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Total value
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// CurrencySymbol for display
        /// </summary>
        public string CurrencySymbol { get; set; }
    }

    /// <summary>
    /// Item info for display
    /// </summary>
    [ComVisibleAttribute(false)]
    public class DisplaySaleItem
    {
        /// <summary>
        /// Name of item
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Code
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Quantity value
        /// </summary>
        public decimal Quantity { get; set; }
        /// <summary>
        /// Item unit price value
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// Item price value
        /// </summary>
        public decimal ItemPrice { get; set; }
        /// <summary>
        /// CurrencySymbol for display
        /// </summary>
        public string CurrencySymbol { get; set; }
        /// <summary>
        /// Unit of item
        /// </summary>
        public string Unit { get; set; }
    }
}
