/*
 * Attribute classes whose display name, description and category text come from resource lookups
 * through LocalResourceManager each time the property is read, so the text follows the current UI
 * culture. Without a resource type they search the project's default resource manager; with one,
 * that type must expose a static ResourceManager property. The prefix is only added to text that
 * is found.
 */
using System;
using System.ComponentModel;
using Galviren.Models.Devices;
using System.Resources;

namespace Galviren.Models.Devices
{
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceName;
        readonly string _prefix = String.Empty;
        private readonly Type _resourceType = null;

        public LocalizedDisplayNameAttribute(string resourceName)
        {
            this._resourceName = resourceName;
        }

        public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }

        public LocalizedDisplayNameAttribute(string prefix, string resourceName)
        {
            this._resourceName = resourceName;
            this._prefix = prefix;
        }

        public override string DisplayName
        {
            get
            {
                // A prefix is used only when no resource type is given. A missing key returns the
                // bare resourceName. A found one returns prefix plus the text, so prefix "1. " and
                // text "Network" give "1. Network".
                return _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix) : LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }

    internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType = null;

        public LocalizedDescriptionAttribute(string resourceName)
        {
            this._resourceName = resourceName;
        }

        public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }

        public override string Description
        {
            get
            {
                // No prefix here. A missing key yields an empty string rather than the key itself.
                return _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName) : LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }

    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string _resourceName;
        readonly string _prefix = String.Empty;
        private readonly Type _resourceType = null;

        public LocalizedCategoryAttribute(string resourceName)
        {
            this._resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string resourceName, Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName)
        {
            this._resourceName = resourceName;
            this._prefix = prefix;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
            this._prefix = prefix;
        }

        /// <summary>
        /// The base CategoryAttribute.Category getter calls this to get its text. Returning the
        /// hidden Category below means a caller holding a CategoryAttribute reference still gets
        /// the resource text, not the base value.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Category;
        }

        public new string Category
        {
            get
            {
                // With a resource type, prefix and fallback follow the same rule: a missing key
                // gives resourceName, and a found one gives prefix plus text.
                return _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix) : LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
            }
        }

    }
}
