/*
 * Immutable record of version, serial number, device info and connection type; Empty builds a
 * fresh instance with all four strings empty.
 */
using System;

namespace Galviren
{
    public record InfoDevice(string versionDll, string snDevice, string deviceInfo, string connectionType)
    {
        public static InfoDevice Empty
        {
            get => new InfoDevice(String.Empty, String.Empty, String.Empty, string.Empty);
        }
    }
}
