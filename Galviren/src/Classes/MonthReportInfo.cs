using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galviren.Classes
{

    /// <summary>
    /// Výsledek tisku měsíční závěrky
    /// </summary>
    [DataContract()]
    [ComVisibleAttribute(false)]
    [Serializable()]
    public class MonthReportInfo
    {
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
        public TraceEventType ReportInfoType { set; get; }
        /// <summary>
        /// Informace o Chrybě
        /// </summary>
        [DataMember()]
        public string RerortInfoText { set; get; }
    }
}
