using Galviren.Models.Properties;
namespace Galviren
{
	/// <summary>
	/// Item values shown on the customer display; CurrencySymbol is not used by the display text.
	/// </summary>
	public class DisplaySaleItem
	{
		public string Name { get; set; }
		public string Code { get; set; }
		public decimal Quantity { get; set; }
		public decimal UnitPrice { get; set; }
		public decimal ItemPrice { get; set; }
		public string CurrencySymbol { get; set; }
		public string Unit { get; set; }
	}
}
