using Galviren.Classes;
using System;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Klasa pre prvotnu identifikaciu obdobia z prikazu PrintIntervalReport
    /// Vstupny parameter pre funkciu FSA
    /// </summary>
    [ComVisible(false)]
    public class IntervalData
    {
        /// <summary>
        /// Date mode is the default; StartNo/EndNo are sent too but describe the range only when
        /// this is false.
        /// </summary>
        bool startEndIsDate = true;
        int startNo = 1;
        int endNo = 1;
        /// <summary>
        /// Defaults to the current month, read at construction: from day 1 at 00:00.
        /// </summary>
        DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        /// <summary>
        /// Ends at 00:00 of the last day, e.g. day 30 in a 30-day month, so the time part is
        /// midnight, not end of day.
        /// </summary>
        DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));

        /// <summary>
        /// true ak začiatok/koniec je zadany dátumom, false ak číselne odkazy dokladov
        /// </summary>
        public bool StartEndIsDate
        {
            get { return startEndIsDate; }
            set { startEndIsDate = value; }
        }

        /// <summary>
        /// Začiatočné číslo dokladu z ktorého je predávaná požiadavka
        /// </summary>
        public int StartNo
        {
            get { return startNo; }
            set { startNo = value; }
        }

        /// <summary>
        /// Koncové číslo dokladu z ktorého je predávaná požiadavka (buď cislo dokladu, zadny doklad, exe alebo session)
        /// </summary>
        public int EndNo
        {
            get { return endNo; }
            set { endNo = value; }
        }

        /// <summary>
        /// Začiatočný dátum
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        /// <summary>
        /// Koncový dátum
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        internal string ToGalvirenXmlCommand()
        {
            // Without a PrintIntervalReport command attribute the request is an empty string, not
            // an exception.
            CommandAttribute att = GlobalGalviren.GetAtt<CommandAttribute>(Command.PrintIntervalReport);

            if (att == null)
            {
                return "";
            }

            StringParameterList lstInParameters = new StringParameterList();

            lstInParameters.Add("Command", att.Ident);

            lstInParameters.Add("StartEndIsDate", StartEndIsDate.ToString());
            lstInParameters.Add("StartNo", StartNo.ToString());
            lstInParameters.Add("EndNo", EndNo.ToString());
            // Colons in a custom format are the culture time separator, so the text depends on the
            // current culture; the parser must use the same format.
            lstInParameters.Add("StartDate", StartDate.ToString("yyyy-MM-ddTHH:mm:ss"));
            lstInParameters.Add("EndDate", EndDate.ToString("yyyy-MM-ddTHH:mm:ss"));

            return lstInParameters.ToString(true);
        }

        public static IntervalData FromGalvirenXmlCommand(string command)
        {
            StringParameterList lstInParameters = StringParameterList.GetList(command);

            IntervalData intDataItem = new IntervalData();

            intDataItem.StartEndIsDate = lstInParameters.GetValueBoolean("StartEndIsDate");
            // A missing number falls back to 0, not to the constructor default of 1.
            intDataItem.EndNo = lstInParameters.GetValueInt("EndNo", 0).Value;
            intDataItem.StartNo = lstInParameters.GetValueInt("StartNo", 0).Value;
            // An unparsable or missing date keeps the current-month default from the new instance.
            intDataItem.StartDate = GlobalGalviren.ConvertToDateTime(lstInParameters.GetValue("StartDate"), "yyyy-MM-ddTHH:mm:ss", intDataItem.StartDate).Value;
            intDataItem.EndDate = GlobalGalviren.ConvertToDateTime(lstInParameters.GetValue("EndDate"), "yyyy-MM-ddTHH:mm:ss", intDataItem.EndDate).Value;

            return intDataItem;
        }
    }
}
