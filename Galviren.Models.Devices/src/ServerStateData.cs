using Tools.ConvertObjects;

namespace Galviren
{
    // NOTE: It cannot be renamed to ServerState, because it is already defined in GalvirenJob.cs (but ServerState has LOT OF issues, nevis jut not XML-friendly like DataTypes now!)
    public class ServerStateData
    {
        /// <summary>
        /// Key that marks data as coming from the server.
        /// </summary>
        public const string ServerSourceKey = "server";

        public string ServerName { get; set; }
        public string ServerVersion { get; set; }
        public string ServerState { get; set; }
    }
}
