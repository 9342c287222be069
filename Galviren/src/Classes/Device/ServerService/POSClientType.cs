/*
 * Lists the server connection kinds a POS client can use. Browsable flags keep None, WCFServer and
 * MessagingServer visible and hide the rest, and LocalizedDescription keys name their display
 * text.
 */
using System.ComponentModel;

namespace Galviren.Classes.Device.ServerService
{
    public enum POSClientType
    {
        [Browsable(true)]
        [LocalizedDescription("POSClientType_None")]
        None = 0,

        [Browsable(true)]
        [LocalizedDescription("POSClientType_WCFServer")]
        WCFServer = 1,

        [Browsable(true)]
        [LocalizedDescription("POSClientType_MSS")]
        MessagingServer = 2,

        [Browsable(false)]
        [LocalizedDescription("POMClientType_SignalR")]
        PomServer = 3,

        [Browsable(false)]
        [LocalizedDescription("POSClientType_FileServer")]
        FileServer = 4,

        /// <summary>
        /// MirovikServer is an alias with MessagingServer's value 2, so a value of 2 equals both
        /// names and ToString cannot tell them apart.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("POSClientType_Cloud")]
        MirovikServer = MessagingServer,
    }
}
