using System;
using System.Diagnostics;

namespace Galviren
{
    /// <summary>
    /// Progress is stored as given, and nothing here limits it to 0 to 100. A null Timeout means no
    /// timeout was given.
    /// </summary>
    public class ShowProgressExtArgs
    {
        public TraceEventType ProgressType { get; set; } = TraceEventType.Information;

        public ShowProgressExtArgs(int progress, string text = null, TraceEventType progressType = TraceEventType.Information, TimeSpan? timeout = null)
        {
            this.Progress = progress;
            this.Text = text;
            this.ProgressType = progressType;
            this.Timeout = timeout;
        }

        /// <summary>
        /// Procentuální hodnota indikátoru (0 až 100).
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Textová hodnota indikátoru.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Doba, po kterou se bude zobrazovat indikátor (použijte, pokud je větší než 0 a nenastavujete progress hodnotou 100).
        /// </summary>
        public TimeSpan? Timeout { get; set; }
    }
}
