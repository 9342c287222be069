using System;
using System.Diagnostics;

namespace Galviren
{
    /// <summary>
    /// Odpoved' na prikaz.
    /// </summary>
    public interface IAnswerBase
    {
        /// <summary>
        /// Urcuje typ aktivity. Pri hodnote Information a Warning sa neudaje zaznamenavaju do logu.
        /// </summary>
        TraceEventType EventType { get; set; }

        /// <summary>
        /// Obsahuje priznak, ze dana operacia skoncila chybov.
        /// </summary>
        bool IsError { get; set; }

        /// <summary>
        /// Obsahuje poziacu spravu. Zvycajne pri chybe obsahuje ich del'ku.
        /// </summary>
        String Message { get; set; }

        /// <summary>
        /// Aktualny cas.
        /// </summary>
        DateTime? Time { get; set; }

        /// <summary>
        /// Info o vystupnom cisle dokladu v tvare ciselna rada : cislo.
        /// </summary>
        String BillNoStr { get; set; }

        /// <summary>
        /// Posielany prikaz.
        /// </summary>
        Command Command { get; set; }

        /// <summary>
        /// Data z prikazu.
        /// </summary>
        String Data { get; set; }

        /// <summary>
        /// Cely prikaz posielany odostane serveru.
        /// </summary>
        string FullCommandText { get; set; }

        /// <summary>
        /// Vrati informaciu, ci je zariadenie pripraven. Ci je napojene a zapnute.
        /// </summary>
        bool? DeviceIsReady { get; set; }

        /// <summary>
        /// Uril, ci je server POS spusteny alebo zastaveny.
        /// </summary>
        bool? ServerIsOn { get; set; }

        /// <summary>
        /// Obsahuje informaciu o verzii POS servera.
        /// </summary>
        String Version { get; set; }

        /// <summary>
        /// Informacie o odpovedi z EET.
        /// </summary>
        EETData EETData { get; set; }

        /// <summary>
        /// Informacie o odpovedi z terminalu.
        /// </summary>
        PayData PayData { get; set; }

        /// <summary>
        /// Hodnota z vahy.
        /// </summary>
        ScaleData ScaleData { get; set; }

        /// <summary>
        /// Informacie o odpovedi eKasa.
        /// </summary>
        EKasaData EKasaData { get; set; }
        /// <summary>
        /// Filled only when the answer reports the journal memory state.
        /// </summary>
        JournalStateInfo JournalStateInfo { get; set; }
        /// <summary>
        /// Filled only when the answer carries day report details.
        /// </summary>
        DayReportInfo DayReportInfo { get; set; }
        /// <summary>
        /// Filled only when the answer carries month report details.
        /// </summary>
        MonthReportInfo MonthReportInfo { get; set; }
    }
}
