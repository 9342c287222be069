/*
 * Looks up localized strings for the current UI culture. The resource manager comes either from a
 * type's static ResourceManager property, found by reflection, or from this assembly's
 * PortosResources. The overloads differ in what they return when a key is missing.
 */
using System.Resources;
using Galviren.Devices.Portos.Properties;
using System;
using System.Reflection;

namespace Galviren.Devices.Portos
{
    internal class LocalResourceManager
    {
        private static ResourceManager localResource =>
            PortosResources.ResourceManager;

        /// <summary>
        /// Reads the static ResourceManager property, public or not. If its value is not a
        /// ResourceManager, the lookup falls through to the bracketed placeholder below.
        /// </summary>
        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            PropertyInfo property = resourceType.GetProperty("ResourceManager",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

            var propertyValue = property.GetValue(null, null);
            var resourceMgr = propertyValue as ResourceManager;

            return GetStringOrNull(resourceName, resourceMgr);
        }

        public static string GetStringOrNull(string resourceName,
            ResourceManager resourceManager)
        {
            // Despite the name, a missing manager yields a placeholder such as [[Title]]. Null
            // comes back only when the manager has no entry for the key.
            if (resourceManager == null)
                return $"[[{resourceName}]]";

            return resourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        public static string GetStringOrEmpty(string resourceName, Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
        {
            var word = GetStringOrNull(resourceName, resourceType);

            if (word != null)
                return prefix + word;

            // The fallback is the bare key, without the prefix. With prefix "1. " and key General,
            // a hit gives "1. " plus the text, and a miss gives General.
            return resourceName;
        }

        public static string GetStringOrEmpty(
            string resourceName, ResourceManager resourceManager = null)
        {
            return GetStringOrNull(resourceName, resourceManager ?? localResource)
                   ?? string.Empty;
        }

        public static string GetStringOrEmpty(
            string resourceName, string prefix, ResourceManager resourceManager = null)
        {
            var word = GetStringOrNull(resourceName, resourceManager ?? localResource);

            if (word != null)
                return prefix + word;

            return resourceName;
        }
    }
}
