/*
 * Gives the Efox driver the numeric ids of the printer properties, the fields of a firmware update
 * request, a log event and the device and eKasa info. The two info getters read from the device
 * only on the first call, inside a Connect/Disconnect pair, and cache the result in a field.
 * OnLogDevice is the single point that raises LogDevice.
 */
using System;
using System.Diagnostics;
using Galviren.Comm;

namespace Galviren.Devices.Efox
{
    /// <summary>
    /// Members the other pieces call and none holds: the gP property ids, the firmware update
    /// request, the device log and the device/eKasa info.
    /// </summary>
    public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog
    {
        /// <summary>
        /// Property ids of gP/sP. NumVatRates, ProtectedStorageUsage and MandatoryFirmwareUpdateDateTime
        /// are not named in any call with a number; their ids are this project's choice (the stand-in uses the same).
        /// </summary>
        private enum PropertyConst
        {
            /// <summary>
            /// LowGetProperty is given these numbers, not the names, so changing a value makes the
            /// call ask for a different property.
            /// </summary>
            PrinterState = 1,
            DayOpened = 3,
            TrainingModeActive = 4,
            ProtocolVersion = 8,
            FPFirmwareVersion = 9,
            SerialNumber = 11,
            CoverOpen = 12,
            RecEmpty = 13,
            RecNearEnd = 14,
            FontALineLength = 15,
            FontBLineLength = 16,
            FormatProfile = 22,
            HeaderBitmap = 28,
            TrailerBitmap = 29,
            PrinterVariant = 33,
            PaymentsRegistration = 35,
            NumPayments = 36,
            ChangeType = 37,
            NumVatRates = 40,
            TJFreeSpace = 48,
            DisplayColumns = 61,
            DisplayRows = 62,
            DrawerOpened = 72,
            ICMFirmwareVersion = 79,
            ProtectedStorageUsage = 80,
            ICMIPv4Address = 81,
            PortableCashRegister = 82,
            MandatoryFirmwareUpdateDateTime = 83,
        }

        private class FirmwareUpdateRequest
        {
            public bool IsUpdateAvailable { get; set; }
            public string FPVersion { get; set; }
            public string ICMVersion { get; set; }
            public bool IsFired { get; set; }
            public string Message { get; set; }
            /// <summary>
            /// With no due date set, UpdateDue stays DateTime.MaxValue, which is later than any
            /// real date it is compared with.
            /// </summary>
            public DateTime UpdateDue { get; set; } = DateTime.MaxValue;
        }

        private int testDeviceMethodCounter;

        private int PropTJFreeSpace => (int)LowGetProperty(PropertyConst.TJFreeSpace, typeof(int), 0);

        public event LogDeviceEventHandler LogDevice;

        internal void OnLogDevice(string text, TraceEventType eventType = TraceEventType.Information)
        {
            try
            {
                // Exceptions thrown by a LogDevice subscriber are swallowed, so logging never
                // fails the driver call that logged.
                LogDevice?.Invoke(new LogDeviceArgs(text, eventType));
            }
            catch
            {
            }
        }

        public InfoDevice GetDeviceInfo()
        {
            // Once set, the cached info is returned without touching the device. If a read throws,
            // the finally block still disconnects, infoDevice stays null, and the next call tries
            // again.
            if (infoDevice == null)
            {
                Connect();
                try
                {
                    infoDevice = new InfoDevice(typeof(EfoxDriver).Assembly.GetName().Version.ToString(), PropSerialNumber, ProtocolAndFirmwareVersion, Config.CommType.ToString());
                }
                finally
                {
                    Disconnect();
                }
            }
            return infoDevice;
        }

        public InfoEKasa GetInfoEKasa()
        {
            if (infoEKasa == null)
            {
                Connect();
                try
                {
                    // For a device that is not eKasa, infoEKasa is stored as null, so each later
                    // call connects again and repeats the check.
                    infoEKasa = IsEKasa ? new InfoEKasa(PropFirmwareVersion, ICMFirmwareVersion, PropSerialNumber) : null;
                }
                finally
                {
                    Disconnect();
                }
            }
            return infoEKasa;
        }
    }
}
