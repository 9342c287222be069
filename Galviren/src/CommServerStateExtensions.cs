namespace Galviren
{
    /// <summary>
    /// Error handling of a server's state (moved from the former ListeningServerState, whose model now
    /// lives in Galviren.Models.Devices as CommServerState).
    /// </summary>
    public static class CommServerStateExtensions
    {
        /// <summary>
        /// Passes this state object so the central handler can associate the error with this state.
        /// </summary>
        public static void HandleException(this CommServerState state, Exception ex, bool showMsg) =>
            GlobalGalviren.HandleException((DeviceState4)state, ex, showMsg);

        public static void HandleException(this CommServerState state, Exception ex, bool showMsg, string userMessage) =>
            GlobalGalviren.HandleException((DeviceState4)state, ex, showMsg, userMessage);
    }
}
