/*
 * Device setup contract in which IsPossible answers for one Operation value, imported by the using
 * inside the namespace.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    using Galviren.Classes.ProcessingData;

    [ComVisible(false)]
    public interface IConfigDevice
    {
        bool IsPossible(Operation operation);

        string GetVersion();

        void SetConfigurationMode();
    }
}
