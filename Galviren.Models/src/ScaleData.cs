/*
 * Holds one scale reading or scale error and moves it between JSON (by the JsonProperty names),
 * XML attributes and display text. Callers build an instance with the constructor or Empty, then
 * fill it by chaining Weight or Error, which set fields and return the same object. ErrorType is
 * the stored error state. ErrorLevel is a numeric view of it, used for both the x-error JSON value
 * and the XML attribute. GetOdpoved and Get(ScaleData) read and write the full attribute set,
 * while Get(XElement) reads only a few attributes.
 */
using Galviren.Models;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Tools;
using Tools.Xml;

namespace Galviren
{
	[ComVisible(false)]
	public class ScaleData
	{
		[JsonProperty("scale_mod")]
		public readonly ScaleMode ScaleMode;

		[JsonProperty("taskid")]
		public string? taskid;

		[JsonProperty("hmotnost")]
		public decimal hmotnost;

		[JsonProperty("suma")]
		public decimal suma;

		[JsonProperty("obalVaha")]
		public decimal obalVaha;

		[JsonProperty("mj")]
		public string? mj;

		[JsonProperty("dat_vykonane")]
		public DateTime dat_vykonane;

		[JsonProperty("plu")]
		public string? plu;

		[JsonProperty("text")]
		public string? text;

		[JsonProperty("x-error-msg")]
		public string? ErrorMessage;

		[JsonProperty("x-error-no")]
		public int? ErrorNo;

		/// <summary>
		/// Starts as ScaleResult.Error, so an instance counts as failed until Weight or Error sets
		/// a result.
		/// </summary>
		[JsonProperty("odpoved")]
		public ScaleResult odpoved = ScaleResult.Error;

		[JsonIgnore]
		public TraceEventType ErrorType { get; set; } = TraceEventType.Information;

		/// <summary>
		/// Builds a new instance on each read, so a change to one Empty value does not reach
		/// another.
		/// </summary>
		public static ScaleData Empty
		{
			get { return new ScaleData(ScaleMode.Weight, string.Empty, null, null, null, TraceEventType.Information, null); }
		}

		[JsonProperty("x-error")]
		public int? ErrorLevel
		{
			// Critical and Error give 1, Warning gives 2 and every other type gives 0. So Critical
			// read back through the setter becomes Error.
			get
			{
				switch (ErrorType)
				{
					case TraceEventType.Critical:
						return 1;
					case TraceEventType.Error:
						return 1;
					case TraceEventType.Information:
						return 0;
					case TraceEventType.Verbose:
						return 0;
					case TraceEventType.Warning:
						return 2;
					default:
						return 0;
				}
			}
			set
			{
				// 1 maps to Error, 2 to Warning, and 0 or 4 to Information; null and any other
				// number leave ErrorType unchanged.
				if (value == 1)
					ErrorType = TraceEventType.Error;
				else if (value == 2)
					ErrorType = TraceEventType.Warning;
				else if (value == 4 || value == 0)
					ErrorType = TraceEventType.Information;
			}
		}

		public ScaleData(ScaleMode scaleMode, string? taskId, string? plu = null, string? text = null, string? errorMessage = null, TraceEventType errorType = TraceEventType.Information, int? errorNo = null)
		{
			ScaleMode = scaleMode;
			taskid = taskId;
			this.plu = plu;
			this.text = text;
			ErrorMessage = errorMessage;
			ErrorType = errorType;
			ErrorNo = errorNo;
		}

		public ScaleData Error(string message, ScaleErrorNo scaleErrorNo = ScaleErrorNo.Unknow, ScaleResult scaleResult = ScaleResult.Error, TraceEventType eventType = TraceEventType.Error)
		{
			ErrorMessage = message;
			ErrorNo = (int)scaleErrorNo;
			ErrorType = eventType;
			odpoved = scaleResult;
			return this;
		}

		public ScaleData Weight(decimal weight, ScaleResult scaleResult = ScaleResult.OK, string mj = "kg", DateTime? dateCreate = null)
		{
			hmotnost = weight;
			this.mj = mj;
			odpoved = scaleResult;
			// With no date given, the reading is stamped with the local current time.
			dat_vykonane = dateCreate ?? DateTime.Now;
			return this;
		}

		public override string ToString()
		{
			string s = "";
			// Non-error types show mode, weight and result. For example, a weight of 1.5 prints as
			// 1.500 with a dot, whatever the culture.
			if (ErrorType == TraceEventType.Warning || ErrorType == TraceEventType.Information || ErrorType == TraceEventType.Verbose)
			{
				s = s + EnumService.GetAttribute<LocalizedDescriptionAttribute>(ScaleMode, new LocalizedDescriptionAttribute("")).Description
					+ " " + hmotnost.ToString("0.000", CultureInfo.InvariantCulture)
					+ " " + EnumService.GetAttribute<LocalizedDescriptionAttribute>(odpoved, new LocalizedDescriptionAttribute("")).Description;
			}
			else if (ErrorType > 0)
			{
				// Reached for Critical, Error and the remaining trace types. It builds the
				// localized Error word for Error, then ": " and the message when there is one,
				// then the error number when it is above zero.
				s = s + (s ?? " ")
					+ (ErrorType == TraceEventType.Error ? LocalResourceManager.GetStringOrEmpty("Error") : "")
					+ (ErrorType == TraceEventType.Warning ? LocalResourceManager.GetStringOrEmpty("Warrning") : "")
					+ (!string.IsNullOrEmpty(ErrorMessage) ? ": " + ErrorMessage : string.Empty)
					+ (ErrorNo.HasValue && ErrorNo > 0 ? " " + LocalResourceManager.GetStringOrEmpty("No") + ": " + ErrorNo.ToString() : "");
			}
			return s;
		}

		/// <summary>
		/// Reads scale_mod="int", taskid, plu, text and x-error-msg
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public static ScaleData Get(XElement e)
		{
			// If AttributeValueInt returns null for scale_mod, .Value throws
			// InvalidOperationException.
			var retsda = new ScaleData((Galviren.ScaleMode)ToolsLocal.AttributeValueInt(e, "scale_mod").Value,
						ToolsLocal.AttributeValue(e, "taskid", true),
						ToolsLocal.AttributeValue(e, "plu", false),
						ToolsLocal.AttributeValue(e, "text", false),
						ToolsLocal.AttributeValue(e, "x-error-msg", true),
						TraceEventType.Information);
			return retsda;
		}

		public static ScaleData GetOdpoved(XElement e)
		{
			ScaleData retsda = new ScaleData((Galviren.ScaleMode)ToolsLocal.AttributeValueInt(e, "scale_mod").Value,
						ToolsLocal.AttributeValue(e, "taskid", true),
						ToolsLocal.AttributeValue(e, "plu", false),
						ToolsLocal.AttributeValue(e, "text", false));
			// odpoved is read the same way, so a null result throws here too. Missing decimal
			// attributes become 0, and a missing date becomes DateTime.MinValue.
			retsda.odpoved = (ScaleResult)ToolsLocal.AttributeValueInt(e, "odpoved").Value;
			retsda.hmotnost = ToolsLocal.AttributeValueDecimal(e, "hmotnost") ?? 0;
			retsda.suma = ToolsLocal.AttributeValueDecimal(e, "suma") ?? 0;
			retsda.mj = ToolsLocal.AttributeValue(e, "mj", true);
			retsda.obalVaha = ToolsLocal.AttributeValueDecimal(e, "obalVaha") ?? 0;
			// plu and text are read again with the flag set to true, replacing the values given to
			// the constructor.
			retsda.plu = ToolsLocal.AttributeValue(e, "plu", true);
			retsda.text = ToolsLocal.AttributeValue(e, "text", true);
			retsda.dat_vykonane = ToolsLocal.AttributeValueDate(e, "dat_vykonane") ?? DateTime.MinValue;
			// Set after the constructor left ErrorType at Information, so a missing x-error keeps
			// Information and x-error 2 gives Warning.
			retsda.ErrorLevel = ToolsLocal.AttributeValueInt(e, "x-error");
			retsda.ErrorNo = ToolsLocal.AttributeValueInt(e, "x-error-no");
			retsda.ErrorMessage = ToolsLocal.AttributeValue(e, "x-error-msg", true);
			return retsda;
		}

		public static XElement Get(ScaleData e, string? elementName = null)
		{
			// The element name defaults to scaleData. Every attribute except the error ones is
			// always written.
			XElement xe = new XElement(elementName ?? "scaleData");
			xe = ToolsLocal.AddAttribute<int>(xe, "scale_mod", (int)e.ScaleMode);
			xe = ToolsLocal.AddAttribute<string?>(xe, "taskid", e.taskid);
			xe = ToolsLocal.AddAttribute<decimal>(xe, "hmotnost", e.hmotnost);
			xe = ToolsLocal.AddAttribute<decimal>(xe, "suma", e.suma);
			xe = ToolsLocal.AddAttribute<string?>(xe, "mj", e.mj);
			xe = ToolsLocal.AddAttribute<decimal>(xe, "obalVaha", e.obalVaha);
			xe = ToolsLocal.AddAttribute<string?>(xe, "plu", e.plu);
			xe = ToolsLocal.AddAttribute<string?>(xe, "text", e.text);
			xe = ToolsLocal.AddAttribute<string>(xe, "dat_vykonane", e.dat_vykonane.ToString("yyyy-MM-ddTHH:mm:ss"));
			xe = ToolsLocal.AddAttribute<int>(xe, "odpoved", (int)e.odpoved);
			// ErrorLevel's getter never returns null, so this gate depends on ErrorType being
			// non-zero. x-error is then written even when it is 0, while a zero error number and
			// an empty message are left out.
			if (e.ErrorLevel != null && e.ErrorType != 0)
			{
				xe = ToolsLocal.AddAttribute<int?>(xe, "x-error", e.ErrorLevel);
				if (e.ErrorNo != null && e.ErrorNo != 0)
					xe = ToolsLocal.AddAttribute<int?>(xe, "x-error-no", e.ErrorNo);
				if (!string.IsNullOrEmpty(e.ErrorMessage))
					xe = ToolsLocal.AddAttribute<string?>(xe, "x-error-msg", e.ErrorMessage);
			}
			return xe;
		}

		/// <summary>
		/// Codes stored as ErrorNo by Error; for example, WeightError becomes 450.
		/// </summary>
		public enum ScaleErrorNo : int
		{
			UserCancel = 404,
			WeightError = 450,
			Unknow = 500,
			Communication = 600,
			NotReadyDevice = 700,
		}
	}
}
