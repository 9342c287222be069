/*
 * Category attribute whose text comes from resources, with an optional prefix. An optional
 * resource type supplies its own ResourceManager in place of this assembly's default. The lookup
 * runs when the category is read, not when the attribute is built.
 */
using System;
using System.ComponentModel;

namespace Galviren.Devices.Pegas
{
    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        readonly string _resourceName;
        readonly Type _resourceType;

        readonly string _prefix = string.Empty;

        public LocalizedCategoryAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName)
        {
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
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);

                return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
            }
        }

        /// <summary>
        /// CategoryAttribute calls this on the first read of its Category, passing its own default
        /// value, and keeps the result. The argument is ignored here, so the resource text replaces
        /// that default.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Category;
        }
    }
}
