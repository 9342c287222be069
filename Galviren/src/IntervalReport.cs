using Galviren.Classes;
using System;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Interval report request; it matches IntervalData plus the Detail flag and uses the same
    /// command identifier.
    /// </summary>
    [ComVisible(false)]
    public class IntervalReport
    {
        bool detail;
        /// <summary>
        /// Date mode by default; the document numbers are still sent in both modes.
        /// </summary>
        bool startEndIsDate = true;
        int startNo = 1;
        int endNo = 1;
        /// <summary>
        /// Default range is the current month, taken when the object is created.
        /// </summary>
        DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        /// <summary>
        /// The end date has time 00:00, so entries later on the last day may fall outside a strict
        /// upper bound.
        /// </summary>
        DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));

        /// <summary>
        /// true pre detailnu správu, false pre zkrátene
        /// </summary>
        public bool Detail
        {
            get { return detail; }
            set { detail = value; }
        }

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
            // Both interval classes use PrintIntervalReport, so the receiver tells them apart only
            // by the Detail key.
            CommandAttribute att = GlobalGalviren.GetAtt<CommandAttribute>(Command.PrintIntervalReport);

            if (att == null)
            {
                // An empty string means no command attribute was found; callers should not send
                // it.
                return "";
            }

            StringParameterList lstInParameters = new StringParameterList();

            lstInParameters.Add("Command", att.Ident);

            lstInParameters.Add("Detail", Detail.ToString());
            lstInParameters.Add("StartEndIsDate", StartEndIsDate.ToString());
            lstInParameters.Add("StartNo", StartNo.ToString());
            lstInParameters.Add("EndNo", EndNo.ToString());
            // Date format must match the one in FromGalvirenXmlCommand, or parsing falls back to the
            // defaults.
            lstInParameters.Add("StartDate", StartDate.ToString("yyyy-MM-ddTHH:mm:ss"));
            lstInParameters.Add("EndDate", EndDate.ToString("yyyy-MM-ddTHH:mm:ss"));

            return lstInParameters.ToString(true);
        }

        public static IntervalReport FromGalvirenXmlCommand(string command)
        {
            StringParameterList lstInParameters = StringParameterList.GetList(command);

            IntervalReport intDataItem = new IntervalReport();

            intDataItem.Detail = lstInParameters.GetValueBoolean("Detail");
            intDataItem.StartEndIsDate = lstInParameters.GetValueBoolean("StartEndIsDate");
            // Missing numbers become 0, not 1 as in the field initializers.
            intDataItem.EndNo = lstInParameters.GetValueInt("EndNo", 0).Value;
            intDataItem.StartNo = lstInParameters.GetValueInt("StartNo", 0).Value;
            // If a date is missing or invalid, the current-month default of the new instance is
            // kept.
            intDataItem.StartDate = GlobalGalviren.ConvertToDateTime(lstInParameters.GetValue("StartDate"), "yyyy-MM-ddTHH:mm:ss", intDataItem.StartDate).Value;
            intDataItem.EndDate = GlobalGalviren.ConvertToDateTime(lstInParameters.GetValue("EndDate"), "yyyy-MM-ddTHH:mm:ss", intDataItem.EndDate).Value;

            return intDataItem;
        }
    }
}
