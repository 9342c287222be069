using System.Runtime.InteropServices;
using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Rezim ptarameter pre komunikaciu s vahou pre predaj.
    /// </summary>
    [ComVisible(false)]
    public enum ScaleMode
    {
        /// <summary>
        /// Komunikacia vo forme suma platby za vazenny tovar.
        /// </summary>
        [LocalizedDescription("ScaleMode_Weight")]
        Weight = 1,
        /// <summary>
        /// Komunikacia vo forme kod programu.
        /// </summary>
        [LocalizedDescription("ScaleMode_PLUProgram")]
        PLU = 70
    }
}
