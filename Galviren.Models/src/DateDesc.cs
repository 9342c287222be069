/*
 * Holds small report-related types. DateDesc is a fixed date text with a print flag and font.
 * DayReportInfo describes a day report: its number, times, print state, journal state, a message
 * with its severity and its lines. DayReportItem is one such line, with a count, amount and
 * payment medium. All three map to JSON, and the two report types also map to data contracts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Galviren.Models;

namespace Galviren
{
    public class DateDesc
    {
		/// <summary>
		/// A null font is replaced with a default FontAttribute, so Font is never null. The fields
		/// are readonly and cannot be reassigned outside the constructor.
		/// </summary>
		public DateDesc(bool printDate, string text, FontAttribute font)
        {
            this.Text = text;
            this.PrintDate = printDate;
            Font = font ?? new FontAttribute();
        }

        [JsonProperty("text")]
        public readonly string Text;

        [JsonProperty("tlac")]
        public readonly bool PrintDate;

        [JsonProperty("fontAtt")]
        public readonly FontAttribute Font;
    }

	/// <summary>
    /// Informácie o Z, P správe
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public class DayReportInfo
    {
        [JsonProperty("cislo"), System.Runtime.Serialization.DataMember, DefaultValue(0)]
        public int? ReportNo { get; set; }

        [JsonProperty("vykonane"), System.Runtime.Serialization.DataMember]
        public DateTime? PrintDateTime { get; set; }

        [JsonProperty("datum"), System.Runtime.Serialization.DataMember]
        public DateTime? ClosedDay { get; set; }

        [JsonProperty("tlacene"), System.Runtime.Serialization.DataMember, DefaultValue(false)]
        public bool ReportPrinted { get; set; }

        [JsonProperty("zurnal"), System.Runtime.Serialization.DataMember]
        public JournalStateInfo JournalStateInfo{ get; set; }
        
        [JsonProperty("error_typ"), System.Runtime.Serialization.DataMember, DefaultValue(System.Diagnostics.TraceEventType.Information)]
        public System.Diagnostics.TraceEventType ReportInfoType { get { return reportInfoType; } set { reportInfoType = value; } }
        /// <summary>
        /// The backing field starts at Information, the same value its DefaultValue attribute
        /// names.
        /// </summary>
        private System.Diagnostics.TraceEventType reportInfoType = System.Diagnostics.TraceEventType.Information;

        [JsonProperty("text"), System.Runtime.Serialization.DataMember, DefaultValue("")]
        public string RerortInfoText { get; set; }

        /// <summary>
        /// Items stays null until assigned, because nothing here creates an empty list.
        /// </summary>
        [JsonProperty("polozky"), System.Runtime.Serialization.DataMember]
        public List<DayReportItem> Items { get; set; }        
    }

	[Serializable, System.Runtime.Serialization.DataContract]
    public class DayReportItem
    {
        [JsonProperty("id"), System.Runtime.Serialization.DataMember, DefaultValue(0)]
        public string RecordID;

        [JsonProperty("nazov"), System.Runtime.Serialization.DataMember, DefaultValue("")]
        public string Name;

        [JsonProperty("prijem"), System.Runtime.Serialization.DataMember, DefaultValue(true)]
        public bool? InCome;

        [JsonProperty("pocet"), System.Runtime.Serialization.DataMember, DefaultValue(0)]
        public int? Count;

        [JsonProperty("hodnota"), System.Runtime.Serialization.DataMember, DefaultValue(0)]
        public decimal? Amount;

        /// <summary>
        /// Medium is nullable, so a line can carry no payment medium at all, which differs from
        /// MediumOfPayment.None.
        /// </summary>
        [JsonProperty("typ"), System.Runtime.Serialization.DataMember, DefaultValue(MediumOfPayment.None)]
        public MediumOfPayment? Medium { get; set; }
    }
}
