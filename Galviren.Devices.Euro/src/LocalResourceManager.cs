/*
 * Looks up localized strings for the component-model attributes, by default from this project's
 * resources, or from any type that exposes a static ResourceManager property. The OrNull overloads
 * look up the string in the calling thread's UI culture. The OrEmpty overloads turn a missing
 * entry into an empty string, or, when a prefix is given, into the bare resource name.
 */
using System.Reflection;
using System.Resources;

namespace Galviren.Devices.Euro
{
    internal class LocalResourceManager
    {
        static ResourceManager localResource
        {
            get
            {
                return Galviren.Properties.Resources.ResourceManager;
            }
        } 

        public static string GetStringOrNull(string resourceName, System.Type resourceType)
        {
            // Reads the static ResourceManager property, public or not, that resource designer
            // classes generate; if its value is not a ResourceManager, the next call receives
            // null.
            var attr = resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var resourceManager = attr.GetValue(null, null) as ResourceManager;

            return GetStringOrNull(resourceName, resourceManager);
        }

        public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
        {
            // A missing manager gives a visible [[name]] placeholder instead of null, so OrEmpty
            // callers show the placeholder rather than blank text.
            if (resourceManager == null)
            {
                return string.Format("[[{0}]]", resourceName);
            }

            return resourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        public static string GetStringOrEmpty(string resourceName, System.Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        }

        /// <summary>
        /// With prefix "A-" and found text "B" the result is "A-B"; if the entry is missing, the
        /// result is resourceName without the prefix.
        /// </summary>
        public static string GetStringOrEmpty(string resourceName, string prefix, System.Type resourceType)
        {
            string s = GetStringOrNull(resourceName, resourceType);
            if (s != null)
                return prefix + s;
            else
                return resourceName;
        }

        public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null)
        {
            return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
        {
            string s = GetStringOrNull(resourceName, resourceManager ?? localResource);
            if (s != null)
                return prefix + s;
            else
                return resourceName;
        }
    }
}
