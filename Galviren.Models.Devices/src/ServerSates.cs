using Galviren;
using Galviren.ConvertObjects;
using System.Xml.Serialization;

namespace Galviren
{
}
