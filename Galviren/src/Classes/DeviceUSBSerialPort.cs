/*
 * Defines the USB serial settings a device type must supply, and the Bluetooth and BLE setup
 * records and BLE data payload used alongside it. DeviceUSBSerialPort gives subclasses a guarded
 * port property and empty attach and detach hooks. EventArgsBLEComm keeps received bytes and
 * renders them as text. DeviceBLESetup extends DeviceBtSetup's address and name with a device
 * GUID, a service UUID, characteristic UUIDs and connection flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galviren.Properties;
using Tools;
using Tools.Errors;
 
namespace Galviren.Classes
{
    public abstract class DeviceUSBSerialPort
    {
        /// <summary>
        /// Backing field for UsbSerialPort. It stays null until a caller or subclass assigns the
        /// property, and the getter will not return it while it is null.
        /// </summary>
        protected UsbSerialPort usbSerialPort;
        public abstract int UsbVID { get; }
        public abstract int UsbPID { get; }
        public abstract int UsbPort { get; }
        public abstract bool UsbSNValid { get; }
        public abstract string UsbSN { get; }
        public abstract UsbDriverType UsbDriverType { get; }
        public abstract bool IsUseUsb { get; }


        public virtual UsbSerialPort UsbSerialPort
        {
            get
            {
                // Reading the port before it is assigned throws a MessageException at Error level
                // with error code 991 instead of returning null, so UsbSerialPort must be set
                // before any USB communication.
                if (this.usbSerialPort == null)
                {
                    throw new MessageException(Resources.UsbCommunicationNotInitialized,
                        System.Diagnostics.TraceEventType.Error)
                    {
                        ErrorCode = 991
                    };
                }

                return this.usbSerialPort;
            }

            set
            {
                this.usbSerialPort = value;
            }
        }


        /// <summary>
        /// Empty hooks that subclasses can override to react when a USB device is attached or
        /// detached; the base class does nothing.
        /// </summary>
        public virtual void UsbAttached(DeviceUSBSerialPort device) { }
        public virtual void UsbDettached(DeviceUSBSerialPort device) { }
    }

    public sealed class EventArgsBLEComm
    {
        public readonly System.Collections.Generic.List<byte> RawData;

        public string Data
        {
            get
            {
                // Every byte of 32 or less (control codes and space) becomes an empty string, and
                // every other byte becomes the char with the same code. For example, bytes 65, 32,
                // 66, 13 give the list "A", "", "B", "", which is passed to GlobalGalviren.Join
                // with an empty separator.
                return GlobalGalviren.Join(this.RawData.Select(x =>
                    {
                        if (x <= 32)
                        {
                            return string.Empty;
                        }

                        return Convert.ToChar(x).ToString();
                    }).ToList(),
                    string.Empty);
            }
        }

        public EventArgsBLEComm(System.Collections.Generic.List<byte> rawData)
        {
            this.RawData = rawData;
        }
    }

    public class DeviceBtSetup
    {
        public readonly string Address;
        public readonly string Name;

        public DeviceBtSetup(string address, string name)
        {
            this.Address = address;
            this.Name = name;
        }
    }

    public class DeviceBLESetup : DeviceBtSetup
    {
        public bool AutoConnect { get; }
        public bool ForceBleTransport { get; }
        public readonly string Guid;
        public readonly string ServiceUUID;
        public readonly string CharactWriteUUID;
        public readonly bool WriteWaitResponse;
        public readonly string CharactReadUUID;
        public readonly string CharactNotifyUUID;

        /// <summary>
        /// Only address, name, device GUID and service UUID are required. The characteristic UUIDs
        /// default to null, auto-connect and forced BLE transport default to true, and waiting for
        /// a write response defaults to false.
        /// </summary>
        public DeviceBLESetup(string address,
            string name,
            string deviceGuid,
            string serviceUUID,
            string charactWriteUUID = null,
            string charactNotifyUUID = null,
            string charactReadUUID = null,
            bool autoConnect = true,
            bool forceBleTransport = true,
            bool writeWaitResponse = false) : base(address, name)
        {
            this.Guid = deviceGuid;
            this.AutoConnect = autoConnect;
            this.ForceBleTransport = forceBleTransport;
            this.ServiceUUID = serviceUUID;
            this.CharactWriteUUID = charactWriteUUID;
            this.CharactNotifyUUID = charactNotifyUUID;
            this.CharactReadUUID = charactReadUUID;
            this.WriteWaitResponse = writeWaitResponse;
        }
    }
}
