/*
 * Holds the fixed connection settings for a Bluetooth LE device. It extends the address and name
 * setup with a device identifier, a service UUID, optional write, notify and read characteristic
 * UUIDs, and connection flags. Every value is set once in the constructor and cannot change
 * afterwards.
 */
namespace Galviren
{
    public class DeviceBLESetup : DeviceBtSetup
    {
        public readonly string Guid;
        public readonly string ServiceUUID;
        public readonly string CharactWriteUUID;
        public readonly bool WriteWaitResponse;
        public readonly string CharactReadUUID;
        public readonly string CharactNotifyUUID;

        /// <summary>
        /// The characteristic UUIDs default to null. AutoConnect and ForceBleTransport default to
        /// true, and WriteWaitResponse defaults to false.
        /// </summary>
        public DeviceBLESetup(string address, string name, string deviceGuid, string serviceUUID, string charactWriteUUID = null, string charactNotifyUUID = null, string charactReadUUID = null, bool autoConnect = true, bool forceBleTransport = true, bool writeWaitResponse = false) : base(address, name)
        {
            Guid = deviceGuid;
            ServiceUUID = serviceUUID;
            CharactWriteUUID = charactWriteUUID;
            CharactNotifyUUID = charactNotifyUUID;
            CharactReadUUID = charactReadUUID;
            AutoConnect = autoConnect;
            ForceBleTransport = forceBleTransport;
            WriteWaitResponse = writeWaitResponse;
        }

        public bool AutoConnect { get; }

        public bool ForceBleTransport { get; }
    }
}
