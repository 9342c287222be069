using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Newtonsoft.Json;
using Tools;
using Tools.Enums;
using Tools.Xml;
namespace Galviren
{
	[ComVisible(false)]
	public class EKasaData
	{
		[JsonProperty("x-mod")]
		[DefaultValue(-1)]
		public readonly EKasaSaleMode SaleMode;

		[JsonProperty("x-font")]
		public readonly FontAttribute Font;

		[JsonProperty("cisloParagon")]
		public readonly string cisloParagon;

		[JsonProperty("datumParagon")]
		public readonly DateTime? datumParagon;

		[JsonProperty("email")]
		public readonly string email;

		[JsonProperty("x-okp")]
		public readonly string OKP;

		[JsonProperty("x-uid")]
		public readonly string UID;

		[JsonIgnore]
		public readonly string ErrorMessage;

		[JsonIgnore]
		public readonly int? ErrorType;

		[JsonIgnore]
		public static EKasaData Empty
		{
			get
			{
				return new EKasaData(EKasaSaleMode.Print, (FontAttribute)0, string.Empty, string.Empty, string.Empty, DateTime.MinValue, string.Empty, null, null);
			}
		}

		public EKasaData(EKasaSaleMode saleMode, FontAttribute font,
					string uid,
					string okp,
					string cislo_paragon,
					DateTime? datum_paragon,
					string email,
					string errorMessage,
					int? errorType)
		{
			this.SaleMode = saleMode;
			this.Font = font;
			this.UID = uid;
			this.OKP = okp;
			this.cisloParagon = cislo_paragon;
			this.datumParagon = datum_paragon;
			this.email = email;
			this.ErrorMessage = errorMessage;
			this.ErrorType = errorType;
		}


		/// <summary>
		/// x-mod must be present, or Value throws; error fields are not stored and come back as ""
		/// and 0.
		/// </summary>
		public static EKasaData Get(XElement e)
		{
			return new EKasaData(
				(EKasaSaleMode)ToolsLocal.AttributeValueInt(e, "x-mod").Value,
				(FontAttribute)ToolsLocal.AttributeValueInt(e, "x-font").GetValueOrDefault(),
				ToolsLocal.AttributeValue(e, "x-uid") ?? ToolsLocal.ElementValue(e, "x-uid"),
				ToolsLocal.AttributeValue(e, "x-okp") ?? ToolsLocal.ElementValue(e, "x-okp"),
				ToolsLocal.AttributeValue(e, "cisloParagon"),
				ToolsLocal.AttributeValueDate(e, "datumParagon"),
				ToolsLocal.AttributeValue(e, "email"),
				"",
				0);
		}

		/// <summary>
		/// UID and OKP are written as child elements; the error fields are not written.
		/// </summary>
		public static XElement Get(EKasaData e, string elementName = null)
		{
			return new XElement(elementName ?? "EKasaData")
				.AddAttribute("x-mod", (int)e.SaleMode)
				.AddAttribute("x-font", (int)e.Font)
				.AddAttribute("cisloParagon", e.cisloParagon)
				.AddAttribute("datumParagon", e.datumParagon)
				.AddAttribute("email", e.email)
				.AddElement("x-uid", e.UID)
				.AddElement("x-okp", e.OKP)
				;
		}

		/// <summary>
		/// A null argument keeps the current value, so fields cannot be cleared through With.
		/// </summary>
		public EKasaData With(string uid = null, string okp = null, string errorMessage = null, int? errorType = null)
		{
			EKasaSaleMode saleMode = this.SaleMode;
			FontAttribute font = this.Font;
			string uidValue = uid ?? this.UID;
			string okpValue = okp ?? this.OKP;
			string cislo_paragon = this.cisloParagon;
			DateTime? datum_paragon = this.datumParagon;
			string email = this.email;
			string errorMessageValue = errorMessage ?? this.ErrorMessage;
			int? errorTypeValue = errorType;
			return new EKasaData(saleMode, font, uidValue, okpValue, cislo_paragon, datum_paragon, email, errorMessageValue, errorTypeValue ?? this.ErrorType);
		}
	}
}
