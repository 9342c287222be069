/*
 * Kinds of location, numbered implicitly, so GPS is 0 and also the default.
 */
namespace Galviren.Classes
{
    public enum EKasaLocationType
    {
        GPS,
        Adress,
        Other
    }
}
