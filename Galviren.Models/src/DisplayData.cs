using Galviren.Models.Properties;
using System.Xml.Serialization;
namespace Galviren
{
	/// <summary>
	/// Builds the text for a small customer display; a sale item takes precedence over a total when
	/// both are set.
	/// </summary>
	public class DisplayData
	{
		private DisplayTotal displayTotal;

		private DisplaySaleItem displaySaleItem;

		[XmlIgnore]
		public DisplayTotal DisplayTotal
		{
			get
			{
				return this.displayTotal;
			}
			set
			{
				this.displayTotal = value;
			}
		}

		[XmlIgnore]
		public DisplaySaleItem DisplaySaleItem
		{
			get
			{
				return this.displaySaleItem;
			}
			set
			{
				this.displaySaleItem = value;
			}
		}

		/// <summary>
		/// Returns "" when neither part is set, or when a total is asked for on more than two
		/// lines.
		/// </summary>
		public string GetText(int lines, int lineLength)
		{
			string formatShort = "########0.##";
			string formatMoney = "########0.00";
			string formatQuantity = "########0.###";
			string result = "";
			int width;
			if (this.DisplaySaleItem != null)
			{
				if (lines == 1)
				{
					result = $"{this.DisplaySaleItem.ItemPrice.ToString(formatShort)}";
					// If the price alone overflows the line it is right-aligned and cut; a gap of
					// four or fewer leaves the price alone, since a name would not fit usefully.
					width = lineLength - result.Length;
					if (width < 0)
					{
						return this.DisplaySaleItem.ItemPrice.ToString(formatShort).PadLeft(lineLength, ' ').Substring(0, lineLength);
					}
					if (width <= 4)
					{
						return result.PadLeft(lineLength, ' ');
					}
					// One column is kept for the space between the name and the price, e.g. width
					// 20 and price "12.5" gives a 15-character name.
					width--;
					result = $"{this.DisplaySaleItem.Name.PadRight(width, ' ').Substring(0, width)} {result}";
					return result;
				}
				string nameLine = this.DisplaySaleItem.Name + ((!string.IsNullOrEmpty(this.DisplaySaleItem.Code)) ? string.Format("({0})", this.DisplaySaleItem.Code) : "");
				// The code in brackets is dropped first when it would push the name past one line.
				if (nameLine.Length > lineLength)
				{
					nameLine = this.DisplaySaleItem.Name;
				}
				nameLine = nameLine.PadRight(lineLength, ' ').Substring(0, lineLength);
				// Unit prices of 1000 or more lose forced decimals, which saves up to three
				// columns on narrow displays.
				string format = ((this.DisplaySaleItem.UnitPrice >= 1000m) ? formatShort : formatMoney);
				result = $"{this.DisplaySaleItem.UnitPrice.ToString(format)}";
				width = lineLength - result.Length;
				if (width < 0)
				{
					result = "";
				}
				else if (width < 5)
				{
					result = result.PadLeft(lineLength, ' ');
				}
				else
				{
					width--;
					result = $"{$"{this.DisplaySaleItem.Quantity.ToString(formatQuantity)} {(string.IsNullOrEmpty(this.DisplaySaleItem.Unit) ? ModelsResources.PiecesUnitShortcut : this.DisplaySaleItem.Unit)} x ".PadRight(width, ' ').Substring(0, width)} {result}";
				}
				// When the price line is shorter than a full line, only the bare price is kept, so
				// the second line may be shorter than lineLength.
				if (result.Length < lineLength)
				{
					result = $"{this.DisplaySaleItem.UnitPrice.ToString(format)}";
				}
				return nameLine + result;
			}
			if (this.DisplayTotal != null)
			{
				if (string.IsNullOrEmpty(this.DisplayTotal.Text))
				{
					// This fills in a default caption on the shared DisplayTotal object itself,
					// not on a copy.
					this.DisplayTotal.Text = ModelsResources.BillTotal;
				}
				if (lines == 1)
				{
					result = $"{this.DisplayTotal.Total.ToString(formatMoney)}";
					int totalWidth = lineLength - result.Length;
					if (totalWidth < 0)
					{
						return this.DisplayTotal.Total.ToString(formatMoney).PadLeft(lineLength, ' ').Substring(0, lineLength);
					}
					if (totalWidth <= 4)
					{
						return result.PadLeft(lineLength, ' ');
					}
					totalWidth--;
					result = $"{this.DisplayTotal.Text.PadRight(totalWidth, ' ').Substring(0, totalWidth)} {result}";
					return result;
				}
				if (lines == 2)
				{
					return $"{this.DisplayTotal.Text.PadRight(lineLength, ' ').Substring(0, lineLength)}{$"{this.DisplayTotal.Total.ToString(formatMoney)}".PadLeft(lineLength, ' ')}";
				}
			}
			return "";
		}
	}
}
