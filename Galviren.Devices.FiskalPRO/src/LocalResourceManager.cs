/*
 * Looks up resource strings in the current UI culture. The resource manager comes from a resource
 * type's static ResourceManager property read by reflection, from a manager passed in, or from
 * this assembly's own resources. A missing manager gives a bracketed placeholder, and a missing
 * resource gives null, which the OrEmpty variants turn into an empty string or into the bare
 * resource name.
 */
using System.Text;
using System.Resources;
using System.Reflection;
using System.Threading;

namespace Galviren.Devices.FiskalPRO
{
    class LocalResourceManager
    {
        public static string GetStringOrNull(string resourceName, System.Type resourceType)
        {
            PropertyInfo resourceManagerProperty = resourceType.GetProperty(
                "ResourceManager",
                BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

            // The property is static, so it is read with a null target; a value that is not a
            // ResourceManager becomes null and leads to the placeholder.
            ResourceManager resourceManager = resourceManagerProperty.GetValue(null, null) as ResourceManager;

            return GetStringOrNull(resourceName, resourceManager);
        }

        public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
        {
            if (resourceManager == null)
                return $"[[{resourceName}]]";
            return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
        }

        public static string GetStringOrEmpty(string resourceName, System.Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, System.Type resourceType)
        {
            var stmp = GetStringOrNull(resourceName, resourceType);
            if (stmp != null)
                return prefix + stmp;
            // When the resource is not found, the name itself is returned without the prefix, not
            // an empty string.
            return resourceName;
        }


        static ResourceManager localResource => Galviren.Devices.FiskalPRO.Properties.Resources.ResourceManager;

        public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null)
        {
            // A null manager is replaced by this assembly's resources, so these overloads never
            // return the "[[name]]" placeholder.
            return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
        {
            var stmp = GetStringOrNull(resourceName, resourceManager ?? localResource);
            if (stmp != null)
                return prefix + stmp;
            return resourceName;
        }
    }
}
