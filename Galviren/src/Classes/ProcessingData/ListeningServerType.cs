/*
 * Listening server kinds numbered None 0, FileServer 1, WcfServer 2, MirovikServer 3, PomServer 4,
 * unlike POSClientType, so a numeric cast between the two mismatches names.
 */
namespace Galviren.Classes.ProcessingData
{
    public enum ListeningServerType
    {
        None = 0,
        FileServer,
        WcfServer,
        MirovikServer,
        PomServer
    }
}
