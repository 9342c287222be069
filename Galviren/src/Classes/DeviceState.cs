using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    /// <summary>
    /// Stav zařízení
    /// </summary>
    [Serializable()]
    [ComVisibleAttribute(false)]
    public class DeviceState
    {
        private bool deviceConnected = false;
        private bool deviceReadyToSale = false;
        private string eventText = "";
        private TraceEventType eventType = TraceEventType.Information;
        /// <summary>
        /// Constructor
        /// </summary>

        public DeviceState()
        {

        }
        /// <summary>
        /// Zařízení je připojeno
        /// </summary>
        public bool DeviceConnected { set { this.deviceConnected = value; } get { return this.deviceConnected; } }
        /// <summary>
        /// Zařízení je připraveno k prodeji
        /// </summary>
        public bool DeviceReadyToSale { set { this.deviceReadyToSale = value; } get { return this.deviceReadyToSale && this.DeviceConnected; } }
        /// <summary>
        /// Informace o stavu zařízení
        /// </summary>
        public string EventText { set { this.eventText = value; } get { return this.eventText; } }
        /// <summary>
        /// TypInfomrace o stavu zařízení
        /// </summary>
        public TraceEventType EventType { set { this.eventType = value; } get { return this.eventType; } }
    }
}
