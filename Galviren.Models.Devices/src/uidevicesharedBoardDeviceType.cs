using Galviren.ConvertObjects;

namespace Galviren
{
}
