using Newtonsoft.Json;

namespace Galviren
{
  /// <summary>
  /// Default su dodane DPH, ktore sa pouzivaju pri platbe tovaru. Dph moze zmenit pracovnik
  /// </summary>
  public class Dph
  {

    /// <summary>
    /// Null means no rate was given; Text is then "".
    /// </summary>
    public readonly decimal? Value;

    [JsonProperty("text")]
    public readonly string Text;
    /// <summary>
    /// For example, a rate of 20 gives the text "%20". The % sign comes first.
    /// </summary>
    public Dph(decimal? dph) : this(dph, 
          dph.HasValue ? "%"+dph : "")
    {
    }

    public Dph(decimal? dph, string text)
    {
      this.Value = dph;
      // Text is never null.
      this.Text = text == null ? "" : text;
    }

    public bool HasValue => Value.HasValue;

    public override string ToString()
    { 
      return Text;
    }
  }
}
