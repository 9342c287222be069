/*
 * A data-contract record for one month report: its number, print and closed-day times, a printed
 * flag, the journal memory state and a status type with text.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Galviren
{
    [Serializable]
    [DataContract]
    public class MonthReportInfo
    {
        [DataMember]
        public int? ReportNo { get; set; }

        [DataMember]
        public DateTime? PrintDateTime { get; set; }

        [DataMember]
        public DateTime? ClosedDay { get; set; }

        [DataMember]
        public bool ReportPrinted { get; set; }

        [DataMember]
        public JournalStateInfo JournalStateInfo { get; set; }

        /// <summary>
        /// Starts at 0, which is not a named TraceEventType member.
        /// </summary>
        [DataMember]
        public TraceEventType ReportInfoType { get; set; }

        [DataMember]
        public string RerortInfoText { get; set; }
    }

}
