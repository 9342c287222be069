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
	public class EETData
	{
		/// <summary>
		/// -1 is the JSON default, so a missing x-mod is not the same as any defined mode value.
		/// </summary>
		[JsonProperty("x-mod")]
		[DefaultValue(-1)]
		public readonly EETSaleMode SaleMode;

		[JsonProperty("x-font")]
		public readonly FontAttribute Font;

		[JsonProperty("dic_popl")]
		public readonly string dic_popl;

		[JsonProperty("id_provoz")]
		public readonly int id_provoz;

		[JsonProperty("id_pokl")]
		public readonly string id_pokl;

		[JsonProperty("porad_cis")]
		public readonly string porad_cis;

		[JsonProperty("dat_trzby")]
		public readonly DateTime dat_trzby;

		[JsonProperty("rezim")]
		public readonly int rezim;

		[JsonProperty("celk_trzba")]
		public readonly decimal celk_trzba;

		[JsonProperty("zakl_dan1")]
		public readonly decimal? zakl_dan1;

		[JsonProperty("dan1")]
		public readonly decimal? dan1;

		[JsonProperty("zakl_dan2")]
		public readonly decimal? zakl_dan2;

		[JsonProperty("dan2")]
		public readonly decimal? dan2;

		[JsonProperty("zakl_dan3")]
		public readonly decimal? zakl_dan3;

		[JsonProperty("dan3")]
		public readonly decimal? dan3;

		[JsonProperty("dic_poverujiciho")]
		public readonly string dic_poverujiciho;

		[JsonProperty("zakl_nepodl_dph")]
		public readonly decimal? zakl_nepodl_dph;

		[JsonProperty("cest_sluz")]
		public readonly decimal? cest_sluz;

		[JsonProperty("pouzit_zboz1")]
		public readonly decimal? pouzit_zboz1;

		[JsonProperty("pouzit_zboz2")]
		public readonly decimal? pouzit_zboz2;

		[JsonProperty("pouzit_zboz3")]
		public readonly decimal? pouzit_zboz3;

		[JsonProperty("urceno_cerp_zuct")]
		public readonly decimal? urceno_cerp_zuct;

		[JsonProperty("cerp_zuct")]
		public readonly decimal? cerp_zuct;

		[JsonProperty("prvni_zaslani")]
		public readonly bool? prvni_zaslani;

		[JsonProperty("x-fik")]
		public readonly string FIK;

		[JsonProperty("x-bkp")]
		public readonly string BKP;

		[JsonProperty("x-pkp")]
		public readonly string PKP;

		[JsonIgnore]
		public readonly string ErrorMessage;

		[JsonIgnore]
		public readonly int? ErrorType;

		/// <summary>
		/// A new instance is built on each read, so callers never share one.
		/// </summary>
		[JsonIgnore]
		public static EETData Empty
		{
			get
			{
				return new EETData(EETSaleMode.Print, (FontAttribute)0, string.Empty, 0, string.Empty, string.Empty, DateTime.MinValue, 0, decimal.Zero, null, null, null, null, null, null, string.Empty, null, null, null, null, null, null, null, false, null, null, null, null, null);
			}
		}

		public EETData(EETSaleMode saleMode, FontAttribute font,
					string dic_popl, int id_provoz, string id_pokl, string porad_cis, DateTime dat_trzby, int rezim, decimal celk_trzba, decimal? zakl_dan1, decimal? dan1, decimal? zakl_dan2, decimal? dan2, decimal? zakl_dan3, decimal? dan3, string dic_poverujiciho, decimal? zakl_nepodl_dph, decimal? cest_sluz, decimal? pouzit_zboz1, decimal? pouzit_zboz2, decimal? pouzit_zboz3, decimal? urceno_cerp_zuct, decimal? cerp_zuct, bool? prvni_zaslani,
					string fik,
					string bkp,
					string pkp,
					string errorMessage,
					int? errorType)
		{
			this.SaleMode = saleMode;
			this.Font = font;
			this.FIK = fik;
			this.BKP = bkp;
			this.PKP = pkp;
			this.dic_popl = dic_popl;
			this.id_provoz = id_provoz;
			this.id_pokl = id_pokl;
			this.porad_cis = porad_cis;
			this.dat_trzby = dat_trzby;
			this.rezim = rezim;
			this.celk_trzba = celk_trzba;
			this.zakl_dan1 = zakl_dan1;
			this.dan1 = dan1;
			this.zakl_dan2 = zakl_dan2;
			this.dan2 = dan2;
			this.zakl_dan3 = zakl_dan3;
			this.dan3 = dan3;
			this.dic_poverujiciho = dic_poverujiciho;
			this.zakl_nepodl_dph = zakl_nepodl_dph;
			this.cest_sluz = cest_sluz;
			this.pouzit_zboz1 = pouzit_zboz1;
			this.pouzit_zboz2 = pouzit_zboz2;
			this.pouzit_zboz3 = pouzit_zboz3;
			this.urceno_cerp_zuct = urceno_cerp_zuct;
			this.cerp_zuct = cerp_zuct;
			this.prvni_zaslani = prvni_zaslani;

			this.ErrorMessage = errorMessage;
			this.ErrorType = errorType;
		}


		/// <summary>
		/// Reads back the layout written by Get(EETData); x-mod must be present, or Value throws.
		/// </summary>
		public static EETData Get(XElement e)
		{
			return new EETData(
				(EETSaleMode)ToolsLocal.AttributeValueInt(e, "x-mod").Value,
				(FontAttribute)ToolsLocal.AttributeValueInt(e, "x-font").GetValueOrDefault(),
				ToolsLocal.AttributeValue(e, "dic_popl"),
				ToolsLocal.AttributeValueInt(e, "id_provoz").GetValueOrDefault(),
				ToolsLocal.AttributeValue(e, "id_pokl"),
				ToolsLocal.AttributeValue(e, "porad_cis"),
				ToolsLocal.AttributeValueDate(e, "dat_trzby") ?? DateTime.MinValue,
				ToolsLocal.AttributeValueInt(e, "rezim").GetValueOrDefault(),
				ToolsLocal.AttributeValueDecimal(e, "celk_trzba").GetValueOrDefault(),
				ToolsLocal.AttributeValueDecimal(e, "zakl_dan1"),
				ToolsLocal.AttributeValueDecimal(e, "dan1"),
				ToolsLocal.AttributeValueDecimal(e, "zakl_dan2"),
				ToolsLocal.AttributeValueDecimal(e, "dan2"),
				ToolsLocal.AttributeValueDecimal(e, "zakl_dan3"),
				ToolsLocal.AttributeValueDecimal(e, "dan3"),
				ToolsLocal.AttributeValue(e, "dic_poverujiciho"),
				ToolsLocal.AttributeValueDecimal(e, "zakl_nepodl_dph"),
				ToolsLocal.AttributeValueDecimal(e, "cest_sluz"),
				ToolsLocal.AttributeValueDecimal(e, "pouzit_zboz1"),
				ToolsLocal.AttributeValueDecimal(e, "pouzit_zboz2"),
				ToolsLocal.AttributeValueDecimal(e, "pouzit_zboz3"),
				ToolsLocal.AttributeValueDecimal(e, "urceno_cerp_zuct"),
				ToolsLocal.AttributeValueDecimal(e, "cerp_zuct"),
				ToolsLocal.AttributeValueBool(e, "prvni_zaslani"),
				ToolsLocal.AttributeValue(e, "x-fik") ?? ToolsLocal.ElementValue(e, "x-fik"),
				ToolsLocal.AttributeValue(e, "x-bkp") ?? ToolsLocal.ElementValue(e, "x-bkp"),
				"",
				"",
				0);
		}

		/// <summary>
		/// Writes every reporting field as an attribute; PKP, ErrorMessage and ErrorType are left
		/// out.
		/// </summary>
		public static XElement Get(EETData e, string elementName = null)
		{
			return new XElement(elementName ?? "EETData")
				.AddAttribute("x-mod", (int)e.SaleMode)
				.AddAttribute("x-font", (int)e.Font)
				.AddAttribute("dic_popl", e.dic_popl)
				.AddAttribute("id_provoz", e.id_provoz)
				.AddAttribute("id_pokl", e.id_pokl)
				.AddAttribute("porad_cis", e.porad_cis)
				.AddAttribute("dat_trzby", e.dat_trzby)
				.AddAttribute("rezim", e.rezim)
				.AddAttribute("celk_trzba", e.celk_trzba)
				.AddAttribute("zakl_dan1", e.zakl_dan1)
				.AddAttribute("dan1", e.dan1)
				.AddAttribute("zakl_dan2", e.zakl_dan2)
				.AddAttribute("dan2", e.dan2)
				.AddAttribute("zakl_dan3", e.zakl_dan3)
				.AddAttribute("dan3", e.dan3)
				.AddAttribute("dic_poverujiciho", e.dic_poverujiciho)
				.AddAttribute("zakl_nepodl_dph", e.zakl_nepodl_dph)
				.AddAttribute("cest_sluz", e.cest_sluz)
				.AddAttribute("pouzit_zboz1", e.pouzit_zboz1)
				.AddAttribute("pouzit_zboz2", e.pouzit_zboz2)
				.AddAttribute("pouzit_zboz3", e.pouzit_zboz3)
				.AddAttribute("urceno_cerp_zuct", e.urceno_cerp_zuct)
				.AddAttribute("cerp_zuct", e.cerp_zuct)
				.AddAttribute("prvni_zaslani", e.prvni_zaslani)

				.AddElement("x-fik", e.FIK)
				.AddElement("x-bkp", e.BKP)
				;
		}

		/// <summary>
		/// A null argument keeps the current value, so With cannot clear a field back to null.
		/// </summary>
		public EETData With(string fik = null, string bkp = null, string pkp = null, string errorMessage = null, int? errorType = null)
		{
			EETSaleMode saleMode = this.SaleMode;
			FontAttribute font = this.Font;
			string dic_popl = this.dic_popl;
			int id_provoz = this.id_provoz;
			string id_pokl = this.id_pokl;
			string porad_cis = this.porad_cis;
			DateTime dat_trzby = this.dat_trzby;
			int rezim = this.rezim;
			decimal celk_trzba = this.celk_trzba;
			decimal? zakl_dan = this.zakl_dan1;
			decimal? dan = this.dan1;
			decimal? zakl_dan2 = this.zakl_dan2;
			decimal? dan2 = this.dan2;
			decimal? zakl_dan3 = this.zakl_dan3;
			decimal? dan3 = this.dan3;
			string dic_poverujiciho = this.dic_poverujiciho;
			decimal? zakl_nepodl_dph = this.zakl_nepodl_dph;
			decimal? cest_sluz = this.cest_sluz;
			decimal? pouzit_zboz = this.pouzit_zboz1;
			decimal? pouzit_zboz2 = this.pouzit_zboz2;
			decimal? pouzit_zboz3 = this.pouzit_zboz3;
			decimal? urceno_cerp_zuct = this.urceno_cerp_zuct;
			decimal? cerp_zuct = this.cerp_zuct;
			bool? prvni_zaslani = this.prvni_zaslani;
			string fikValue = fik ?? this.FIK;
			string bkpValue = bkp ?? this.BKP;
			string pkpValue = pkp ?? this.PKP;
			string errorMessageValue = errorMessage ?? this.ErrorMessage;
			// An error type of null also keeps the previous error type.
			int? errorTypeValue = errorType;
			return new EETData(saleMode, font, dic_popl, id_provoz, id_pokl, porad_cis, dat_trzby, rezim, celk_trzba, zakl_dan, dan, zakl_dan2, dan2, zakl_dan3, dan3, dic_poverujiciho, zakl_nepodl_dph, cest_sluz, pouzit_zboz, pouzit_zboz2, pouzit_zboz3, urceno_cerp_zuct, cerp_zuct, prvni_zaslani, fikValue, bkpValue, pkpValue, errorMessageValue, errorTypeValue ?? this.ErrorType);
		}
	}
}
