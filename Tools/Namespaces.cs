// Namespaces of the Tools library that the parts import (using) without taking a type from them;
// C# has a namespace only with a type in it, so each gets one empty marker.
namespace Tools.ConvertObjects { public static class ValueConverter { } }
namespace Tools.Exception { internal static class NamespaceMarker { } }
