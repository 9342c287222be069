namespace Galviren.Comm.HttpServer.Models
{
    /// <summary>
    /// Answer of the ping and version routes: {"message":..,"timestamp":"yyyyMMddHHmmssffff"}.
    /// </summary>
    public class PingResponse
    {
        public string message { get; set; }
        public string timestamp { get; set; }
    }
}
