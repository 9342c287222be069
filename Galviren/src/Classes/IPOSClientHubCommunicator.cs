/*
 * Exposes only a read-only flag saying whether the hub's server is connected.
 */
namespace Galviren.Classes
{
    public interface IPOSClientHubCommunicator
    {
        bool IsServerConnected { get; }
    }
}
