/*
 * Describes an interval report: a Detail flag plus a start and end given both as numbers and as
 * dates, with StartEndIsDate choosing between them. It goes out as a StringParameterList command
 * string, headed by the PrintIntervalReport identifier, and comes back through the static parser.
 * The parser builds a new instance first so that its current-month dates can stand in for dates
 * that cannot be read. The fields and defaults match IntervalData, with Detail added; only this
 * class's conversion methods are public.
 */
using System;
using Tools;

namespace Galviren
{
    public class IntervalReport
    {
        /// <summary>
        /// Starts false. The parser reads it first.
        /// </summary>
        private bool detail ;
        public bool Detail
        {
            get { return this.detail; }
            set { this.detail = value; }
        }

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
        /// The first day of the current month at midnight, set when the object is built.
        /// </summary>
        private DateTime startDate = new DateTime(DateTime.Now.Year,DateTime.Now.Month, 1);
        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }

        /// <summary>
        /// The last day of the current month at midnight, found through DaysInMonth; for example, a
        /// 31-day month gives day 31.
        /// </summary>
        private DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year,DateTime.Now.Month));
        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; }
        }

        /// <summary>
        /// Returns an empty string when no command identifier exists for PrintIntervalReport. Dates
        /// are written in a fixed pattern that FromGalvirenXmlCommand parses back.
        /// </summary>
        public string ToGalvirenXmlCommand()
        {
            string cmd = Bill.GetCmdTextIdent(Command.PrintIntervalReport);
            if (String.IsNullOrEmpty(cmd))
                return String.Empty;

            // The booleans are written as bool.ToString() text, "True" or "False", and the dates
            // use the same pattern string that the parser passes to ConvertToDateTime.
            return new StringParameterList {
                { "Command", cmd, false },
                { "Detail", this.Detail.ToString(), false },               
                { "StartEndIsDate", this.StartEndIsDate.ToString(), false },
                { "StartNo", this.StartNo.ToString(), false },
                { "EndNo", this.EndNo.ToString(), false },
                { "StartDate", this.StartDate.ToString("yyyy-MM-ddTHH:mm:ss") ,false},
                { "EndDate", this.EndDate.ToString("yyyy-MM-ddTHH:mm:ss") ,false}               
            }.ToString(true);
        }
        /// <summary>
        /// Reverses ToGalvirenXmlCommand. Missing numbers become 0 rather than the default 1;
        /// missing or unparsable dates keep the current-month defaults.
        /// </summary>
        public static IntervalReport FromGalvirenXmlCommand(string command)
        {            
            StringParameterList paramlist = StringParameterList.GetList(command);
           
            // Made before parsing, so its date fields already hold the current-month values that
            // are used as fallbacks below.
            IntervalReport report = new IntervalReport();
            report.Detail = paramlist.GetValueBoolean("Detail");
            report.StartEndIsDate = paramlist.GetValueBoolean("StartEndIsDate");
            // .Value unwraps the int? from GetValueInt and throws InvalidOperationException if
            // that result is null.
            report.EndNo = paramlist.GetValueInt("EndNo", 0).Value;
            report.StartNo = paramlist.GetValueInt("StartNo", 0).Value;
            // report.StartDate still holds its first-of-month default here, so that default is the
            // fallback; the next line does the same with EndDate.
            report.StartDate = ToolsLocal.ConvertToDateTime(paramlist.GetValue("StartDate"), "yyyy-MM-ddTHH:mm:ss",report.StartDate).Value;
            report.EndDate = ToolsLocal.ConvertToDateTime(paramlist.GetValue("EndDate"),"yyyy-MM-ddTHH:mm:ss", report.EndDate).Value;
            return report;
        }
    }
}
