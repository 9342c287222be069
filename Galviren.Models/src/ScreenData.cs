/*
 * Carries what a screen should show as the JSON fields zobrazit, zobrazDoklad and zobrazHtml. Each
 * property is marked XmlIgnore, so XML serialization writes none of them.
 */
using System.Linq;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galviren
{
	public class ScreenData
	{
		private Bill? displayBill;

		[XmlIgnore]
		[JsonProperty("zobrazit")]
		[DefaultValue(DisplayOperation.All)]
		public DisplayOperation? Operation { get; set; }

		[XmlIgnore]
		[JsonProperty("zobrazDoklad")]
		[DefaultValue(null)]
		public Bill DisplayBill
		{
			get { return displayBill; }
			set { displayBill = value; }
		}

		[XmlIgnore]
		[JsonProperty("zobrazHtml")]
		[DefaultValue(null)]
		public string DisplayHtml { get; set; }

	}
}
