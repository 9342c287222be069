/*
 * Immutable description of a printed total: print flag, amount, text, currency and font,
 * serialized to JSON as text, mena, celkom, tlac and fontAtt.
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
    public TotalDesc(bool printTotal, 
      decimal? total, string text, string currency, FontAttribute font) 
    {
      this.Text = text;
      this.Total = total;
      this.Currency = currency;
      this.PrintTotal = printTotal;
      this.Font = font ?? new FontAttribute();
    }

    /// <summary>
    /// Built with nulls and false: Total stays null, but Font becomes a default FontAttribute
    /// because the constructor replaces a null font.
    /// </summary>
    [JsonIgnore]
    public static readonly TotalDesc Empty = new TotalDesc(false, null, null, null, null);
  }
}
