using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Režim ukončení predaja. 
    /// </summary>
    [ComVisible(false)]
    public enum EKasaSaleMode
    {
        /// <summary>
        /// Odoslanie na server EET a tlač informácií o odoslaní.
        /// </summary>
        SendAndPrint = 0,
        /// <summary>
        /// Tlač informácií získaných po spracovaní v minulosti.
        /// </summary>
        Print = 1,
        /// <summary>
        /// Odoslanie na server EET bez potreby tlače informácií.
        /// </summary>
        Send = 2
    }
}
