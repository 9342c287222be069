/*
 * Declares the IsExternalInit marker type, which C# needs to compile init accessors, and hides it
 * from editor completion.
 */
using System.ComponentModel;

namespace System.Runtime.CompilerServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IsExternalInit
    {
    }
}
