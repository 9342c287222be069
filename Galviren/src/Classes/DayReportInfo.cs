using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galviren.Classes
{
    /// <summary>
    /// Data z denní závěrky
    /// </summary>
    [DataContract()]
    [ComVisibleAttribute(false)]
    [Serializable]
    public class DayReportInfo
    {
        /// <summary>
        /// Defaults to Information so a report never set explicitly reads as an informational
        /// result rather than 0.
        /// </summary>
        TraceEventType reportInfoType = TraceEventType.Information;
        /// <summary>
        /// Číslo reportu
        /// </summary>
        [DataMember()]
        public int? ReportNo { set; get; }
        /// <summary>
        /// Čas volání tisku
        /// </summary>
        [DataMember()]
        public DateTime? PrintDateTime { set; get; }
        /// <summary>
        /// Poslední denní závěrka pro kterou je vedena výstavena
        /// </summary>
        [DataMember()]
        public DateTime? ClosedDay { set; get; }
        /// <summary>
        /// Report je vystaven
        /// </summary>
        [DataMember()]
        public bool ReportPrinted { set; get; }
        /// <summary>
        /// Informace o stavu journalu
        /// </summary>
        [DataMember()]
        public JournalStateInfo JournalStateInfo { set; get; }
        /// <summary>
        /// Informace včetně upozornění.
        /// </summary>
        [DataMember()]
        public TraceEventType ReportInfoType { set { reportInfoType = value; } get { return reportInfoType; } }
        /// <summary>
        /// Informace o Chrybě
        /// </summary>
        [DataMember()]
        public string RerortInfoText { set; get; }
        /// <summary>
        /// Položky reportu
        /// </summary>
        [DataMember()]
        public List<DayReportItem> Items { get; set; }
    }
    /// <summary>
    /// Položka reportu
    /// </summary>
    [DataContract()]
    [ComVisibleAttribute(false)]
    [Serializable()]
    public class DayReportItem
    {
        /// <summary>
        /// Identifikátor záznamu
        /// </summary>
        [DataMember()]
        public string RecordID;
        /// <summary>
        /// Jméno položky
        /// </summary>
        [DataMember()]
        public string Name;
        /// <summary>
        /// Trzbný
        /// </summary>
        [DataMember()]
        public bool? InCome;
        /// <summary>
        /// Počet transakcí
        /// </summary>
        [DataMember()]
        public int? Count;
        /// <summary>
        /// Celková částka
        /// </summary>
        [DataMember()]
        public decimal? Amount;
    }
}
