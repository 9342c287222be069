/*
 * Looks up localized strings, either in this assembly's PayTeya resources or in the static
 * ResourceManager of a given resource type found by reflection, and feeds them to three
 * component-model attributes for display name, description and category. Each lookup reads the
 * current thread's UI culture when the property is read, so the text follows culture changes. A
 * null manager yields the resource name in double brackets. A string the manager lacks yields
 * empty text, or with a prefix the bare resource name.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Threading;

using Galviren.Devices.PayTeya.Properties;

namespace Galviren.Devices.PayTeya
{
    internal class LocalResourceManager
    {
        private static ResourceManager localResource
        {
            get
            {
                return PayTeyaResources.ResourceManager;
            }
        }

        public static string GetStringOrNull(string resourceName, Type resourceType)
        {
            // The property is read statically, public or not; if its value is not a
            // ResourceManager the cast gives null and the bracketed placeholder comes back.
            var resource = resourceType.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null, null) as ResourceManager;

            return GetStringOrNull(resourceName, resource);
        }

        public static string GetStringOrNull(string resourceName, ResourceManager? resourceManager)
        {
            if (resourceManager == null)
            {
                // Example: name PayTeyaTitle gives "[[PayTeyaTitle]]", so an absent manager shows
                // visible text rather than a blank.
                return string.Format("[[{0}]]", resourceName);
            }
            else
            {
                // GetString returns null for a name the resource set lacks, which the callers
                // below turn into empty text or the resource name.
                return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string GetStringOrEmpty(string resourceName, Type resourceType)
        {
            return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
        {
            var tmp = GetStringOrNull(resourceName, resourceType);

            // Example: prefix "1. " and found text "General" give "1. General"; if the string is
            // missing, the resource name comes back without the prefix.
            if (tmp is string s)
                return prefix + s;
            else
                return resourceName;
        }

        public static string GetStringOrEmpty(string resourceName, ResourceManager? resourceManager = null)
        {
            // With no manager given, this assembly's own resources are searched.
            return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
        }

        public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager? resourceManager = null)
        {
            var tmp = GetStringOrNull(resourceName, resourceManager ?? localResource);

            if (tmp is string s)
                return prefix + s;
            else
                return resourceName;
        }
    }

    /// <summary>
    /// With a resource type, that type's resources are searched and no prefix is used; otherwise
    /// the local resources are searched with the prefix, which is empty unless the prefix
    /// constructor set it.
    /// </summary>
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _prefix = string.Empty;
        private readonly string _resourceName;
        private readonly Type? _resourceType;

        public LocalizedDisplayNameAttribute(string resourceName) { _resourceName = resourceName; }
        public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        public LocalizedDisplayNameAttribute(string prefix, string resourceName)
        {
            _resourceName = resourceName;
            _prefix = prefix;
        }

        public override string DisplayName
        {
            get
            {
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
                else
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }

    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceName;
        private readonly Type? _resourceType;

        public LocalizedDescriptionAttribute(string resourceName) { _resourceName = resourceName; }
        public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        /// <summary>
        /// Unlike the other two attributes, the description takes no prefix.
        /// </summary>
        public override string Description
        {
            get
            {
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName);
                else
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }

    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string _prefix = string.Empty;
        private readonly string _resourceName;
        private readonly Type? _resourceType;

        public LocalizedCategoryAttribute(string resourceName) { _resourceName = resourceName; }
        public LocalizedCategoryAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName)
        {
            _resourceType = null;
            _resourceName = resourceName;
            _prefix = prefix;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
            _prefix = prefix;
        }

        public string Category
        {
            get
            {
                // Both branches use the prefix overloads, so a missing category string shows the
                // resource name instead of empty text.
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
                else
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
            }
        }

        /// <summary>
        /// The base attribute obtains its category text through this method, so routing it to the
        /// resource-based Category makes that lookup apply there too; the passed value is ignored.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Category;
        }
    }
}
