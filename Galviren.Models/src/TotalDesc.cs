/*
 * Describes a total line: text, currency, amounts, a print flag and a font. All are set once in
 * the constructor and exposed as readonly JSON fields.
 */
using Newtonsoft.Json;

namespace Galviren
{
	public class TotalDesc
	{
		[JsonProperty("text")]
		public readonly string Text;

		[JsonProperty("mena")]
		public readonly string Currency;

		[JsonProperty("celkom")]
		public readonly decimal? Total;

		[JsonProperty("tlac")]
		public readonly bool PrintTotal;

		[JsonProperty("fontAtt")]
		public readonly FontAttribute Font;

		[JsonProperty("celkomPlatidla")]
		public readonly decimal? TotalPayments;

		[JsonProperty("celkomPreplatok")]
		public readonly decimal? TotalOverpaid;

		[JsonIgnore]
		public static TotalDesc Empty
		{
			// Returns a new all-empty instance on each read, with PrintTotal false.
			get { return new TotalDesc(false, null, null, null, null); }
		}

		public TotalDesc() : this(false, null, null, null, null) { }

		public TotalDesc(bool printTotal, decimal? total, string? text, string? currency, FontAttribute? font, decimal? totalPayments = null, decimal? totalOverpaid = null)
		{
			Text = text;
			Total = total;
			Currency = currency;
			PrintTotal = printTotal;
			// Font is never left null; a missing font becomes a default FontAttribute.
			Font = font ?? new FontAttribute();
			TotalPayments = totalPayments;
			TotalOverpaid = totalOverpaid;
		}
	}
}
