/*
 * Immutable record of three device description strings, with an all-empty default.
 */
namespace Galviren;

public record InfoEKasa(string versionPPEKK, string versionChDU, string deviceInfo)
{
    /// <summary>
    /// Built anew on each access, but record value equality makes instances compare equal.
    /// </summary>
    public static InfoEKasa Empty => new(string.Empty, string.Empty, string.Empty);
}
