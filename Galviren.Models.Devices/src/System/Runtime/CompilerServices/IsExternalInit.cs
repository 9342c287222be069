/*
 * Supplies the type C# needs for records and init accessors where the framework lacks it;
 * EditorBrowsable hides it from editor completion.
 */
using System.ComponentModel;

namespace System.Runtime.CompilerServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class IsExternalInit();
}
