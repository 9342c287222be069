using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Typ ziskaneho citlivejsieho udaju. 
    /// </summary>
    [ComVisible(false)]
    public enum CustomerIDType
    {
        /// <summary>
        /// Neurceny.
        /// </summary>
        None = 0,
        /// <summary>
        /// Kinds of customer identifier. None (0) means no identifier was given.
        /// </summary>
        ICO = 1,
        DIC = 2,
        ICDPH = 3,
        Others = 4
    }
}
