/*
 * Looks up localized strings for the attributes in the current UI culture. The source is either
 * this assembly's Resources or a ResourceManager read by reflection from a given type. The Null
 * variants return null for an unknown key, the Empty variants turn that into an empty string, and
 * the prefix variants return the bare key instead.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Galviren.Devices.Printers
{
    class LocalResourceManager
    {
        // Class varibales
        private static ResourceManager localResource { get => Galviren.Devices.Printers.Properties.Resources.ResourceManager; }

        // Static methods
        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            // Reads a static property named ResourceManager, public or non-public; if it holds
            // some other type, the cast gives null.
            var resourceManager = resourceType.GetProperty("ResourceManager", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).GetValue(null) as ResourceManager;
            return GetStringOrNull(resourceName, resourceManager);
        }
        public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
        {
            // A missing manager yields the key in double brackets, such as "[[Name]]", instead of
            // null.
            if (resourceManager == null)
                return string.Format("[[{0}]]", resourceName);

            return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
        }

        public static string GetStringOrEmpty(string resourceName, Type resourceType) => GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
        {
            var result = GetStringOrNull(resourceName, resourceType);
            // With prefix " └" and resource text "Logo" this gives " └Logo"; an unknown key gives
            // only the key, without the prefix.
            return result != null ? prefix + result : resourceName;
        }

        public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null) => GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
        public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
        {
            var result = GetStringOrNull(resourceName, resourceManager ?? localResource);
            return result != null ? prefix + result : resourceName;
        }
    }
}
