/*
 * Form and query-string encoder: drops entries with blank keys or null values, trims and
 * URL-encodes the rest, and joins the pairs with '&'.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Callisto.Api.Core.Support
{
    class UrlParamsDictionary : Dictionary<string, object>
    {
        public string ConvertToUrlString()
        {
            return string.Join("&", this.Where(x => !string.IsNullOrWhiteSpace(x.Key) && x.Value != null).Select(x => HttpUtility.UrlPathEncode(x.Key.Trim()) + "=" + HttpUtility.UrlEncode(x.Value.ToString().Trim())));
        }
    }
}
