using System;

namespace Galviren
{
    /// <summary>
    /// Argument pro událost o změně stavu sítě.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Indikuje, zda je dostupné připojení k internetu.
        /// </summary>
        public bool IsInternet { get; set; }

        /// <summary>
        /// Indikuje, zda je dostupné připojení k lokální síti.
        /// </summary>
        public bool IsLocalNetwork { get; set; }
    }
}
