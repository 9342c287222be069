using System.Runtime.InteropServices;
using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Rezim parameter pre komunikaciu s vahou pre predaj.
    /// </summary>
    [ComVisible(false)]
    public enum ScaleResult
    {
        /// <summary>
        /// Komunikacia prebehla v poriadku.
        /// </summary>
        [LocalizedDescription("ScaleResult_OK")]
        OK = 0,
        /// <summary>
        /// Chyba pri komunikacii.
        /// </summary>
        [LocalizedDescription("ScaleResult_Error")]
        Error = 9
    }
}
