/*
 * Holds one process-wide flag, Embedded, which starts false and can be set from anywhere.
 */
namespace Galviren
{
    public static class GlobalConfig
    {
        public static bool Embedded { get; set; } = false;
    }
}
