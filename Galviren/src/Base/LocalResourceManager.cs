/*
 * Looks up localized strings for the current UI culture and maps enum values to texts from their
 * LocalizedDescriptionAttribute. Strings come either from the assembly's own Resources table or
 * from the static ResourceManager property of a given resource type. The OrNull overloads feed the
 * OrEmpty ones, which turn a missing entry into an empty string or, when a prefix is given, into
 * the bare resource name.
 */
using Galviren.Properties;
using System;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Galviren.Base
{
    internal class LocalResourceManager
    {
        private static ResourceManager localResource => Resources.ResourceManager;

        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            // Reads the static ResourceManager property by reflection, public or not; a value that
            // is not a ResourceManager becomes null and yields the placeholder.
            var resourceManager = resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null) as ResourceManager;
            return GetStringOrNull(resourceName, resourceManager);
        }

        public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
        {
            if (resourceManager == null)
            {
                // With no manager the result is a visible placeholder, not null: "Save" becomes
                // "[[Save]]".
                return string.Format("[[{0}]]", resourceName);
            }

            return resourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        public static string GetStringOrEmpty(string resourceName, Type resourceType)
        {
            return (GetStringOrNull(resourceName, resourceType) ?? string.Empty);
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
        {
            string value = GetStringOrNull(resourceName, resourceType);

            if (value != null)
            {
                return prefix + value;
            }

            // With prefix "- " and key "Save", a found "Store" gives "- Store", but a missing
            // entry gives "Save" without the prefix.
            return resourceName;
        }

        public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null)
        {
            return (GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty);
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
        {
            string value = GetStringOrNull(resourceName, resourceManager ?? localResource);

            if (value != null)
            {
                return prefix + value;
            }

            return resourceName;
        }

        public static string GetEnumDescription(Enum value)
        {
            Type type = value.GetType();

            string name = Enum.GetName(type, value);
            if (name == null)
            {
                return value.ToString();
            }

            FieldInfo field = type.GetField(name);
            LocalizedDescriptionAttribute attr = field == null ? null : field.GetCustomAttributes(false).OfType<LocalizedDescriptionAttribute>().SingleOrDefault();

            // A missing resource gives an empty description, not the enum name, because
            // Description goes through GetStringOrEmpty.
            return attr?.Description ?? name;
        }
    }
}
