using System;
using System.Runtime.InteropServices;
using Tools.Enums;

namespace Galviren
{
    /// <summary>
    /// Argument události změny zařízení na COM portu
    /// </summary>
    [ComVisibleAttribute(false)]
    public class PortChangeEventArgs : EventArgs
    {
        private PortChangeType changeType;
        private string portFriendlyName;
        private int comPortNo;
        private DateTime eventTime;

        /// <summary>
        /// Typ události
        /// </summary>
        public PortChangeType ChangeType
        {
            set { this.changeType = value; }
            get { return this.changeType; }
        }
        /// <summary>
        /// Jméno portu zařízení.
        /// </summary>
        public string PortFriendlyName
        {
            // An empty or null name reads as the localized unknown-device text, never null.
            get { return string.IsNullOrEmpty(this.portFriendlyName) ? Galviren.Models.Devices.Properties.ModelsDevicesResources.UnknownDevice : this.portFriendlyName; }
            set { this.portFriendlyName = value; }
        }
        /// <summary>
        /// Číslo Com portu
        /// </summary>
        public int COMPortNo
        {
            set { this.comPortNo = value; }
            get { return this.comPortNo; }
        }

        /// <summary>
        /// Get Attribute on COMPort
        /// </summary>
        public string ComName
        {
            // Port 3 gives "COM3"; an unset port gives "COM0".
            get { return string.Format("COM{0}", this.COMPortNo); }
        }

        /// <summary>
        /// Čas události
        /// </summary>

        public DateTime EventTime
        {
            set { this.eventTime = value; }
            get { return this.eventTime; }
        }

        /// <summary>
        /// Get event text
        /// </summary>
        public string EventText
        {
            get
            {
                string typeName = ChangeType.GetDescription();
                // The resource format takes the type description as {0} and the port name as {1}.
                return string.Format(Galviren.Models.Devices.Properties.ModelsDevicesResources.HWChangeOccoured, typeName, this.PortFriendlyName);
            }
        }

        /// <summary>
        /// Vrátí text události
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.EventText;
        }
    }
}
