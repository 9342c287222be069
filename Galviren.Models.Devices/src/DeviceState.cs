/*
 * Carries a device's connection and sale-readiness flags plus an event message and severity,
 * serializable to XML and JSON and usable as event arguments. The static methods copy these values
 * to and from DeviceState4, and readiness is always read through the combined getter, so a device
 * marked ready but disconnected converts as not ready.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Galviren
{
    [Serializable]
    public class DeviceState : EventArgs
    {
        private bool deviceConnected;
        private bool deviceReadyToSale;
        private string eventText = string.Empty;
        private TraceEventType eventType = TraceEventType.Information;

        public DeviceState() { }

        [XmlElement("DeviceConnected")]
        [Newtonsoft.Json.JsonProperty("deviceConnected")]
        public bool DeviceConnected
        {
            get => deviceConnected;
            set => deviceConnected = value;
        }

        [XmlElement("DeviceReadyToSale")]
        [Newtonsoft.Json.JsonProperty("deviceReadyToSale")]
        public bool DeviceReadyToSale
        {
            // Readiness is reported only while connected: with deviceReadyToSale true and
            // deviceConnected false this returns false, but the stored flag stays true and shows
            // again once DeviceConnected is set true.
            get => deviceReadyToSale && DeviceConnected;
            set => deviceReadyToSale = value;
        }

        [XmlElement("EventText")]
        [Newtonsoft.Json.JsonProperty("eventText")]
        public string EventText
        {
            get => eventText;
            set => eventText = value;
        }

        [XmlElement("EventType")]
        [Newtonsoft.Json.JsonProperty("eventType")]
        public TraceEventType EventType
        {
            get => eventType;
            set => eventType = value;
        }

        /// <summary>
        /// Copies all four values from a DeviceState4; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public static DeviceState SetDeviceState4(DeviceState4 deviceState)
        {
            return new DeviceState()
            {
                DeviceConnected = deviceState.DeviceConnected,
                DeviceReadyToSale = deviceState.DeviceReadyToSale,
                EventText = deviceState.EventText,
                EventType = deviceState.EventType,
            };
        }

        public static DeviceState4 GetDeviceState4(DeviceState deviceState)
        {
            var deviceState4 = new DeviceState4()
            {
                DeviceConnected = deviceState.DeviceConnected,
                DeviceReadyToSale = deviceState.DeviceReadyToSale,
            };
            // Text and severity are passed through SetState, not property setters.
            deviceState4.SetState(deviceState.EventText, deviceState.EventType);
            return deviceState4;
        }
    }
}
