/*
 * Looks up localized strings by resource name for the current thread's UI culture. The text comes
 * from a given ResourceManager, from the static ResourceManager property found by reflection on a
 * given type, or from this library's own resources when neither is given. The OrNull forms yield
 * "[[name]]" when no manager is available, and otherwise whatever GetString returns. The OrEmpty
 * forms turn a null result into an empty string; the prefixed forms turn it into the bare resource
 * name and add the prefix only to text that was found.
 */
using System.Resources;
using System.Threading;

namespace Galviren.Comm.USBPort;

/// <summary>
/// 公共类Usb库通信库
/// </summary>
internal class LocalResourceManager
{
    private static ResourceManager localResource => Galviren.Comm.USBPort.Properties.Resources.ResourceManager;

    /// <summary>
    /// 获取资源
    /// </summary>
    public static string? GetStringOrNull(string resourceName, Type resourceType)
    {
        // The type must declare a static ResourceManager property, public or not. Because of the
        // null-forgiving operator, a type without one fails at the GetValue call below.
        var staticProps = resourceType.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static |
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)!;

        // If the property's value is not a ResourceManager, the cast gives null and the lookup
        // returns "[[name]]".
        var resource = staticProps.GetValue(null, null) as ResourceManager;

        return GetStringOrNull(resourceName, resource);
    }

    /// <summary>
    /// 获取资源
    /// </summary>
    public static string? GetStringOrNull(string resourceName, ResourceManager? resourceManager)
    {
        return resourceManager == null
            ? $"[[{resourceName}]]"
            : resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
    }

    /// <summary>
    /// 获取资源
    /// </summary>
    public static string GetStringOrEmpty(string resourceName, Type resourceType)
    {
        return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
    }

    /// <summary>
    /// 获取资源
    /// </summary>
    public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
    {
        var retVal = GetStringOrNull(resourceName, resourceType);
        // With prefix "1 " and "Pos" found as "Position", the result is "1 Position"; a missing
        // "Pos" gives "Pos" with no prefix.
        return retVal is null ? resourceName : prefix + retVal;
    }

    /// <summary>
    /// 获取资源
    /// </summary>
    public static string GetStringOrEmpty(string resourceName, ResourceManager? resourceManager = null)
    {
        return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
    }

    /// <summary>
    /// 获取资源
    /// </summary>
    public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager? resourceManager = null)
    {
        var retVal = GetStringOrNull(resourceName, resourceManager ?? localResource);
        return retVal is null ? resourceName : prefix + retVal;
    }
}
