using System.Diagnostics;

namespace Galviren
{
    /// <summary>
    /// Argumenty události <see cref="IOutputDevice.LogDevice"/>
    /// </summary> 
    public class LogDeviceArgs
    {
        /// <summary>
        /// Vykonávaná operace.
        /// </summary>
        public TraceEventType EventType { get; set; } = TraceEventType.Information;

        /// <summary>
        /// The constructor leaves DeviceCode null. The caller has to assign it when the message
        /// belongs to a particular device.
        /// </summary>
        public LogDeviceArgs(string text, TraceEventType eventType = TraceEventType.Information)
        {
            this.Text = text;
            this.EventType = eventType;
        }

        /// <summary>
        /// Text zprávy.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Kód zařízení
        /// </summary>
        public string DeviceCode { get; set; }
    }
}
