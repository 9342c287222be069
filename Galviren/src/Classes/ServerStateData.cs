/*
 * Carries the name, version and state text a server reports, all as strings.
 */
namespace Galviren.Classes
{
    public class ServerStateData
    {
        public const string ServerSourceKey = "server";

        public string ServerName { get; set; }
        public string ServerVersion { get; set; }
        public string ServerState { get; set; }
    }
}
