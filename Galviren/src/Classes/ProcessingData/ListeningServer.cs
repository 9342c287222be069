/*
 * ISendGalvirenJob passes on a GalvirenJob with a command key and an optional name, and
 * IListeningServer starts and stops listening and reports its listening, active and server state.
 */
using Galviren.Classes.Device.ServerService;

namespace Galviren.Classes.ProcessingData
{
    public interface ISendGalvirenJob
    {
        void SendGalvirenJob(GalvirenJob job, string commandKey, string commandName = null);
    }

    public interface IListeningServer
    {
        void StartLisening();
        void StopLisening();

        bool IsLisening { get; }
        bool IsActive { get; }

        /// <summary>
        /// Not IDisposable, so Dispose is called directly rather than through using.
        /// </summary>
        void Dispose();
        ListeningServerState ServerState { get; }
    }
}
