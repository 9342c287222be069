/*
 * Immutable description of a printed date: print flag, text and font, serialized as text, tlac and
 * fontAtt. A null font becomes a default FontAttribute.
 */
using Newtonsoft.Json;

namespace Galviren
{
  public class DateDesc
  {
    [JsonProperty("text")]
    public readonly string Text;
    [JsonProperty("tlac")]
    public readonly bool PrintDate;
    [JsonProperty("fontAtt")]
    public readonly FontAttribute Font;
    public DateDesc(bool printDate,
      string text, FontAttribute font)
    {
      this.Text = text;
      this.PrintDate = printDate;
      this.Font = font ?? new FontAttribute();
    }
  }
}
