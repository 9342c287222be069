using System.Net;

namespace Galviren
{
    /// <summary>
    /// A POS Manager service as it is published and found on the LAN (mDNS): where it listens and
    /// which devices it offers.
    /// </summary>
    public class ServerServiceProfile
    {
        public CommClientType ServiceType { get; set; }
        public string ServiceName { get; set; }
        public string ServiceInstaneceName { get; set; }
        public string AppIdent { get; set; }
        public IPAddress ServerIP { get; set; }
        public ushort Port { get; set; }
        public string ServerProtocol { get; set; }
        public string Path { get; set; }
        public string UrlEndPoint { get; set; }
        public List<string> CodeDevices { get; set; }
        public string Version { get; set; }
        public string DeviceName { get; set; }

        public override string ToString() => $"{ServiceInstaneceName} {ServerProtocol}://{ServerIP}:{Port}{Path}";
    }
}
