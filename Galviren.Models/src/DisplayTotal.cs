using Galviren.Models.Properties;
namespace Galviren
{
	/// <summary>
	/// Bill total shown on the customer display, with an optional caption.
	/// </summary>
	public class DisplayTotal
	{
		public string Text { get; set; }
		public decimal Total { get; set; }
		public string CurrencySymbol { get; set; }
	}
}
