// The namespace Galviren.ConvertObjects is imported (using) by files of this part that take no type
// from it; C# has a namespace only with a type in it, so it gets one empty marker.
namespace Galviren.ConvertObjects { internal static class NamespaceMarker { } }
