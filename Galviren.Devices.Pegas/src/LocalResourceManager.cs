/*
 * Looks up localized strings for the current thread's UI culture. The source is either this
 * assembly's Resources class or a ResourceManager read by reflection off a given type. The
 * overloads differ in what a miss yields: null, an empty string, or, for the prefixed forms, the
 * bare resource name. When no manager is found at all, the result is a "[[name]]" marker.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Threading;
using Galviren.Properties;

namespace Galviren.Devices.Pegas
{
    internal class LocalResourceManager
    {
        static ResourceManager localResource => Resources.ResourceManager;

        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            // The type must expose a static ResourceManager property, as resx-generated classes
            // do. If that property's value is not a ResourceManager, the lookup returns the
            // "[[name]]" marker.
            var resourceManager = resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null) as ResourceManager;
            return GetStringOrNull(resourceName, resourceManager);
        }

        public static string GetStringOrNull(string resourceName,
                                             ResourceManager resourceManager)
        {
            if (resourceManager == null)
                return $"[[{resourceName}]]";

            return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
        }

        public static string GetStringOrEmpty(string resourceName, Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
        {
            var ret = GetStringOrNull(resourceName, resourceType);
            // A hit gets the prefix and a miss returns the name without it. For example, prefix
            // "2. " with resource "NetTitle" holding "Network" gives "2. Network", while a missing
            // "NetTitle" gives "NetTitle".
            return ret != null ? prefix + ret : resourceName;
        }

        public static string GetStringOrEmpty(string resourceName,
                                              ResourceManager resourceManager = null)
        {
            return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName,
                                              string prefix,
                                              ResourceManager resourceManager = null)
        {
            var ret = GetStringOrNull(resourceName, resourceManager ?? localResource);
            return ret != null ? prefix + ret : resourceName;
        }
    }
}
