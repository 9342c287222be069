/*
 * One payment record, carrying the mode, amount, tip, currency and reference, the result, card and
 * code details, and an error state. Get(PayData) writes every field as an XML attribute.
 * Get(XElement) reads back the mode, amount, tip, currency, reference, date, task and medium,
 * while GetOdpoved also reads the result, card, text and error attributes. JSON uses the
 * JsonProperty names. ErrorType holds the error state; the x-error value in both JSON and XML is
 * derived from it through ErrorLevel, and setting ErrorLevel writes back into it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Xml.Serialization;
using Tools;
using Galviren.Models;

namespace Galviren
{
	[ComVisible(false)]
	public class PayData
	{
		[JsonProperty("pay_mod")]
		public readonly PayMode PayMode;
		[JsonProperty("uid")]
		public string uid;
		[JsonProperty("taskid")]
		public string taskid;
		[JsonProperty("platidlo")]
		public MediumOfPayment? platidlo;

		[JsonProperty("suma")]
		public decimal suma;
		[JsonProperty("tip")]
		public decimal tip;
		[JsonProperty("tip_zariadenie")]
		public bool? tip_zariadenie;
		[JsonProperty("mena")]
		public string mena;
		[JsonProperty("referencia")]
		public string referencia;
		[JsonProperty("dat_vykonane")]
		public DateTime dat_vykonane;

		[JsonIgnore]
		[XmlIgnore]
		public bool je_odpoved;

		[JsonProperty("odpoved")]
		[System.ComponentModel.DefaultValue(999)]
		public PayResult odpoved = PayResult.DeclineLocal;

		[JsonProperty("podpis_kontrola")]
		public bool? podpis_kontrola;

		[JsonProperty("karta_cislo")]
		public string karta_cislo;
		[JsonProperty("karta_exp")]
		public string karta_exp;
		[JsonProperty("karta_znacka")]
		public string karta_znacka;

		[JsonProperty("autorizacny_kod")]
		public string autorizacny_kod;
		[JsonProperty("sekvencny_kod")]
		public string sekvencny_kod;

		[JsonProperty("terminal")]
		public string terminal;

		[JsonProperty("pin")]
		public bool? pin;

		[JsonProperty("text")]
		public string text;

		[JsonIgnore]
		public static PayData Empty { get { return new PayData(PayMode.Debit, 0, "", decimal.Zero, "", DateTime.MinValue); } }

		public enum PayErrorNo
		{
			LicenseWarning = 60,
			SignatureRequired = 100,
			UserCancel = 404,
			TransactionError = 450,
			Unknow = 500,
			NotFound = 600,
			NotReadyDevice = 700,
		}

		[JsonProperty("x-error")]
		public int? ErrorLevel
		{
			get
			{
				switch (this.ErrorType)
				{
					case TraceEventType.Critical: return 1;
					case TraceEventType.Error: return 1;
					case TraceEventType.Information: return 0;
					case TraceEventType.Verbose: return 0;
					case TraceEventType.Warning: return 2;
					default: return 0;
				}
			}
			set
			{
				// Only 0, 1, 2 and 4 change ErrorType; null or any other value leaves it
				// unchanged. Critical does not survive a round trip, because it reads as 1 and
				// writes back as Error.
				if (value == 1)
					this.ErrorType = TraceEventType.Error;
				else if (value == 2)
					this.ErrorType = TraceEventType.Warning;
				else if (value == 0 || value == 4)
					this.ErrorType = TraceEventType.Information;
			}
		}

		[JsonProperty("x-error-msg")]
		public string ErrorMessage;
		[JsonProperty("x-error-no")]
		public int? ErrorNo;

		[JsonProperty("x-font")]
		public FontAttribute Font;

		[JsonIgnore]
		public TraceEventType ErrorType { get; set; } = TraceEventType.Information;

		public override string ToString()
		{
			var sb = "";

			// Information is the default ErrorType, so a fresh instance takes this branch: mode
			// description, amount, then result description. Each description falls back to an
			// empty attribute when the enum value has none.
			if (this.ErrorType == TraceEventType.Warning || this.ErrorType == TraceEventType.Information || this.ErrorType == TraceEventType.Verbose)
				sb += this.PayMode.GetAttribute<LocalizedDescriptionAttribute>(new LocalizedDescriptionAttribute("")).Description
					+ " " +
					this.suma.ToString()
					+ " " +
					this.odpoved.GetAttribute<LocalizedDescriptionAttribute>(new LocalizedDescriptionAttribute("")).Description;
			else if ((int)this.ErrorType > 0)
				sb += (sb ?? " ")
					+ (this.ErrorType == TraceEventType.Error ? LocalResourceManager.GetStringOrEmpty("Error") : "")
					+ (this.ErrorType == TraceEventType.Warning ? LocalResourceManager.GetStringOrEmpty("Warrning") : "")
					+ (ErrorMessage != null ? ": " + this.ErrorMessage : "") + (this.ErrorNo > 0 ? " " + LocalResourceManager.GetStringOrEmpty("No") + ": " + this.ErrorNo : "");

			return sb;
		}

		/// <summary>
		/// tip, mena, karta_znacka, sekvencny_kod and pin are not parameters, so they keep their
		/// zero or null defaults, and odpoved stays DeclineLocal. platidlo always ends up non-null
		/// here, and it is CreditCard unless the caller passes another medium.
		/// </summary>
		public PayData(PayMode payMode, FontAttribute font, string uid, decimal suma, string referencia, DateTime dat_vykonane,
			bool? podpis_kontrola = null, string karta_cislo = null, string karta_exp = null, string autorizacny_kod = null,
			string terminal = null, string text = null, string errorMessage = null,
			TraceEventType errorType = TraceEventType.Information, int? errorNo = null, string taskid = null, MediumOfPayment mediumOfPayment = MediumOfPayment.CreditCard)
		{
			this.PayMode = payMode;
			this.Font = font;
			this.uid = uid;
			this.taskid = taskid;
			this.platidlo = mediumOfPayment;
			this.suma = suma;
			this.referencia = referencia;
			this.dat_vykonane = dat_vykonane;
			this.podpis_kontrola = podpis_kontrola;
			this.karta_cislo = karta_cislo;
			this.karta_exp = karta_exp;
			this.autorizacny_kod = autorizacny_kod;
			this.terminal = terminal;
			this.text = text;
			this.ErrorMessage = errorMessage;
			this.ErrorType = errorType;
			this.ErrorNo = errorNo;
		}

		public static PayData Get(XElement e)
		{
			// pay_mod is required: .Value throws InvalidOperationException when the helper returns
			// null. A missing x-font becomes 0, and a missing date becomes DateTime.MinValue.
			var paymode = (PayMode)ToolsLocal.AttributeValueInt(e, "pay_mod").Value;
			var font = (FontAttribute)ToolsLocal.AttributeValueInt(e, "x-font").GetValueOrDefault();
			var uid = ToolsLocal.AttributeValue(e, "uid", true);
			var suma = ToolsLocal.AttributeValueDecimal(e, "suma").GetValueOrDefault();
			var referencia = ToolsLocal.AttributeValue(e, "referencia", false);
			var dat_vykonane = ToolsLocal.AttributeValueDate(e, "dat_vykonane") ?? DateTime.MinValue;
			// The constructor's signature-check slot gets null, and this method never reads that
			// attribute.
			var podpis_kontrola = (bool?)null;
			var payData = new PayData(paymode, font, uid, suma, referencia, dat_vykonane, podpis_kontrola);
			payData.tip = ToolsLocal.AttributeValueDecimal(e, "tip").GetValueOrDefault();
			payData.tip_zariadenie = ToolsLocal.AttributeValueBool(e, "tip_zariadenie");
			payData.mena = ToolsLocal.AttributeValue(e, "mena", true);
			payData.taskid = ToolsLocal.AttributeValue(e, "taskid", true);
			// Whatever int? the helper returns, null included, replaces the CreditCard value the
			// constructor set.
			payData.platidlo = (MediumOfPayment?)ToolsLocal.AttributeValueInt(e, "platidlo");
			return payData;
		}

		public static PayData GetOdpoved(XElement e)
		{
			// Starts the same way as Get(XElement), then also reads the result, card, code, text
			// and error attributes.
			var paymode = (PayMode)ToolsLocal.AttributeValueInt(e, "pay_mod").Value;
			var font = (FontAttribute)ToolsLocal.AttributeValueInt(e, "x-font").GetValueOrDefault();
			var uid = ToolsLocal.AttributeValue(e, "uid", true);
			var suma = ToolsLocal.AttributeValueDecimal(e, "suma").GetValueOrDefault();
			var referencia = ToolsLocal.AttributeValue(e, "referencia", false);
			var dat_vykonane = ToolsLocal.AttributeValueDate(e, "dat_vykonane") ?? DateTime.MinValue;
			var podpis_kontrola = (bool?)null;
			PayData payData = new PayData(paymode, font, uid, suma, referencia, dat_vykonane, podpis_kontrola);

			// odpoved is required in the same way as pay_mod: .Value throws if the helper returns
			// null.
			payData.odpoved = (PayResult)ToolsLocal.AttributeValueInt(e, "odpoved").Value;
			payData.platidlo = (MediumOfPayment?)ToolsLocal.AttributeValueInt(e, "platidlo");
			payData.podpis_kontrola = ToolsLocal.AttributeValueBool(e, "podpis_kontrola");

			payData.karta_cislo = ToolsLocal.AttributeValue(e, "karta_cislo", true);
			payData.karta_exp = ToolsLocal.AttributeValue(e, "karta_exp", true);
			payData.karta_znacka = ToolsLocal.AttributeValue(e, "karta_znacka", true);
			payData.autorizacny_kod = ToolsLocal.AttributeValue(e, "autorizacny_kod", true);
			payData.sekvencny_kod = ToolsLocal.AttributeValue(e, "sekvencny_kod", true);
			payData.terminal = ToolsLocal.AttributeValue(e, "terminal", true);

			payData.tip = ToolsLocal.AttributeValueDecimal(e, "tip").GetValueOrDefault();
			payData.tip_zariadenie = ToolsLocal.AttributeValueBool(e, "tip_zariadenie");
			payData.mena = ToolsLocal.AttributeValue(e, "mena", true);
			
			payData.text = ToolsLocal.AttributeValue(e, "text", true);
			payData.taskid = ToolsLocal.AttributeValue(e, "taskid", true);

			// Goes through the ErrorLevel setter, so 1 gives Error and 2 gives Warning. When there
			// is no usable value, ErrorType stays Information from the constructor. Get(XElement)
			// skips all three error attributes, so they are lost when a record is read through it.
			payData.ErrorLevel = ToolsLocal.AttributeValueInt(e, "x-error");
			payData.ErrorNo = ToolsLocal.AttributeValueInt(e, "x-error-no");
			payData.ErrorMessage = ToolsLocal.AttributeValue(e, "x-error-msg", true);

			return payData;
		}

		public static XElement Get(PayData e, string elementName= null)
		{
			// The element name defaults to "payData". Each AddAttribute result is kept as the
			// working element for the next call.
			var payData = new XElement(elementName ?? "payData");

			payData = ToolsLocal.AddAttribute(payData, "pay_mod", (int)e.PayMode);
			payData = ToolsLocal.AddAttribute(payData, "x-font", (int)e.Font);
			payData = ToolsLocal.AddAttribute(payData, "uid", e.uid);
			payData = ToolsLocal.AddAttribute(payData, "suma", e.suma);
			payData = ToolsLocal.AddAttribute(payData, "tip", e.tip);
			payData = ToolsLocal.AddAttribute(payData, "tip_zariadenie", e.tip_zariadenie);
			payData = ToolsLocal.AddAttribute(payData, "mena", e.mena);
			payData = ToolsLocal.AddAttribute(payData, "referencia", e.referencia);
			// Uses the fixed pattern with T as a literal separator between date and time.
			payData = ToolsLocal.AddAttribute(payData, "dat_vykonane", e.dat_vykonane.ToString("yyyy-MM-ddTHH:mm:ss"));

			payData = ToolsLocal.AddAttribute(payData, "odpoved", (int)e.odpoved);
			payData = ToolsLocal.AddAttribute(payData, "platidlo", (int?)e.platidlo);
			payData = ToolsLocal.AddAttribute(payData, "podpis_kontrola", e.podpis_kontrola);

			payData = ToolsLocal.AddAttribute(payData, "karta_cislo", e.karta_cislo);
			payData = ToolsLocal.AddAttribute(payData, "karta_exp", e.karta_exp);
			payData = ToolsLocal.AddAttribute(payData, "karta_znacka", e.karta_znacka);
			payData = ToolsLocal.AddAttribute(payData, "autorizacny_kod", e.autorizacny_kod);
			payData = ToolsLocal.AddAttribute(payData, "sekvencny_kod", e.sekvencny_kod);
			payData = ToolsLocal.AddAttribute(payData, "terminal", e.terminal);

			payData = ToolsLocal.AddAttribute(payData, "text", e.text);
			payData = ToolsLocal.AddAttribute(payData, "taskid", e.taskid);
			
			// The ErrorLevel getter never returns null, so the test comes down to ErrorType > 0,
			// which holds for every named TraceEventType. A default Information record therefore
			// still writes x-error as 0. x-error-no is skipped when it is null or 0, and
			// x-error-msg when it is null or empty.
			if ((int?)e.ErrorLevel != null && (int)e.ErrorType > 0)
			{
				payData = ToolsLocal.AddAttribute(payData, "x-error", e.ErrorLevel);
				if(e.ErrorNo.HasValue && e.ErrorNo != 0)
					payData = ToolsLocal.AddAttribute(payData, "x-error-no", e.ErrorNo);
				if (!String.IsNullOrEmpty(e.ErrorMessage))
					payData = ToolsLocal.AddAttribute(payData, "x-error-msg", e.ErrorMessage);
			}

			return payData;
		}
	}
}
