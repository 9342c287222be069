using System.ComponentModel;
using Newtonsoft.Json;
using Tools.ComponentModel;
namespace Galviren
{
	/// <summary>
	/// A VAT rate with its display text; a null Value means no rate is set.
	/// </summary>
	public class Dph
	{
		[JsonProperty("hodnota")]
		[DefaultValue((string)null)]
		public decimal? Value;

		[JsonProperty("text")]
		[DefaultValue("")]
		public string Text;

		public Dph() : this(null)
		{
		}

		/// <summary>
		/// Text is "%" followed by the rate, e.g. 21 gives "%21", or "" when there is no rate.
		/// </summary>
		public Dph(decimal? dph) : this(dph, dph.HasValue ? ("%" + dph) : "")
		{
		}

		public Dph(decimal? dph, string text)
		{
			Value = dph;
			Text = text ?? "";
		}

		[JsonIgnore]
		public bool HasValue
		{
			get { return Value.HasValue; }
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
