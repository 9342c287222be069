/*
 * Holds a customer identifier and the kind of identifier it is. It converts to and from JSON and
 * to and from an XML element whose typKod and kod attributes carry the same two values.
 */
using Galviren.Models;
using Tools;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.ComponentModel;

namespace Galviren
{
   	/// <summary>
    /// Predstavuje údaje o zákazníkovi (obsahuje kod zákazníka a typ kódu, ktorý používa --> rc, <see cref="CustomerIDType"/>
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CustomerData
    {
        [JsonProperty("kod")]
        public string kod;

        [JsonProperty("typKod"), DefaultValue(-1)]
        public CustomerIDType typKod;
        
        public CustomerData(CustomerIDType typ_kod, string kod)
        {
            this.typKod = typ_kod;
            this.kod = kod;
        }

        public static CustomerData Get(XElement e)
        {
            return new CustomerData((CustomerIDType)ToolsLocal.AttributeValueInt(e, "typKod"), ToolsLocal.AttributeValue(e, "kod", false));
        }

        /// <summary>
        /// The element is named odberatel unless a name is given. The type is written as its
        /// integer value, which Get(XElement) casts back to the enum.
        /// </summary>
        public static XElement Get(CustomerData e, string elementName = null)
        {
            return new XElement(elementName ?? "odberatel").AddAttribute("typKod", (int) e.typKod)
                .AddAttribute("kod", e.kod);
        }
	}
}
