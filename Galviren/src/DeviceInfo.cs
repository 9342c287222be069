/*
 * Device descriptor with a single code, serialized to JSON as kod.
 */
using Newtonsoft.Json;

namespace Galviren
{
  public class DeviceInfo
  {
    [JsonProperty("kod")]
    public string Code { get; set; }
  }
}
