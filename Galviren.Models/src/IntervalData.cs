/*
 * Holds a start and end as both numbers and dates, with a StartEndIsDate flag, and turns them into
 * and back from a StringParameterList command string. ToGalvirenXmlCommand looks up the identifier
 * for Command.PrintIntervalReport and stops early if there is none. FromGalvirenXmlCommand fills a
 * fresh instance field by field from the parsed list, falling back to that instance's own defaults
 * where the dates cannot be read.
 */
using System;
using Tools;

namespace Galviren
{
    public class IntervalData
    {
        private bool startEndIsDate=true;
        public bool StartEndIsDate
        {
            get { return this.startEndIsDate; }
            set { this.startEndIsDate = value; }
        }

        private int startNo = 1;
        public int StartNo
        {
            get { return this.startNo; }
            set { this.startNo = value; }
        }

        private int endNo = 1;
        public int EndNo
        {
            get { return this.endNo; }
            set { this.endNo = value; }
        }

        /// <summary>
        /// Set when the object is built: the first day of the current month at midnight.
        /// </summary>
        private DateTime startDate = new DateTime(DateTime.Now.Year,DateTime.Now.Month, 1);
        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }

        /// <summary>
        /// DaysInMonth gives the last day of the current month, for example day 30 for a 30-day
        /// month or 29 for a leap-year February; the time part is midnight, not the end of that
        /// day.
        /// </summary>
        private DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year,DateTime.Now.Month));
        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; }
        }

        internal string ToGalvirenXmlCommand()
        {
            // With no identifier a command cannot be formed, so the caller gets an empty string
            // instead of a list without its Command entry.
            string cmd = Bill.GetCmdTextIdent(Command.PrintIntervalReport);
            if (String.IsNullOrEmpty(cmd))
                return String.Empty;

            return new StringParameterList {
                { "Command", cmd, false },               
                { "StartEndIsDate", this.StartEndIsDate.ToString(), false },
                { "StartNo", this.StartNo.ToString(), false },
                { "EndNo", this.EndNo.ToString(), false },
                { "StartDate", this.StartDate.ToString("yyyy-MM-ddTHH:mm:ss") ,false},
                { "EndDate", this.EndDate.ToString("yyyy-MM-ddTHH:mm:ss") ,false}               
            }.ToString(true);
        }
        public static IntervalData FromGalvirenXmlCommand(string command)
        {            
            StringParameterList paramlist = StringParameterList.GetList(command);
           
            // Made before anything is parsed so that its current-month dates already exist and can
            // be handed to ConvertToDateTime as fallbacks below.
            IntervalData report = new IntervalData();
            
            report.StartEndIsDate = paramlist.GetValueBoolean("StartEndIsDate");
            // GetValueInt returns an int?, and .Value throws InvalidOperationException when that
            // result is null.
            report.EndNo = paramlist.GetValueInt("EndNo", 0).Value;
            report.StartNo = paramlist.GetValueInt("StartNo", 0).Value;
            report.StartDate = ToolsLocal.ConvertToDateTime(paramlist.GetValue("StartDate"), "yyyy-MM-ddTHH:mm:ss",report.StartDate).Value;
            report.EndDate = ToolsLocal.ConvertToDateTime(paramlist.GetValue("EndDate"),"yyyy-MM-ddTHH:mm:ss", report.EndDate).Value;
            return report;
        }
    }
}
