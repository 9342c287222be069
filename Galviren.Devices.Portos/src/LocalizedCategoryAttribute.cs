/*
 * Category attribute whose text comes from resources through LocalResourceManager, optionally
 * prefixed. The text is read either from a given resource type or from the assembly's own
 * resources.
 */
using System;
using System.ComponentModel;

namespace Galviren.Devices.Portos
{
    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType;
        private readonly string _prefix = string.Empty;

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

        /// <summary>
        /// Hides the base property, so reads through this type resolve the resource on every
        /// access. When the key is missing, it returns the bare resource name rather than an empty
        /// string.
        /// </summary>
        public new String Category
        {
            get
            {
                if (_resourceType == null)
                {
                    return LocalResourceManager.GetStringOrEmpty(
                        _resourceName, _prefix, resourceManager: null);
                }
                else
                {
                    return LocalResourceManager.GetStringOrEmpty(
                        _resourceName, _prefix, _resourceType);
                }
            }
        }

        /// <summary>
        /// The base Category getter calls this to localize, so reads through a CategoryAttribute
        /// reference get the same text as the hiding property.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Category;
        }
    }
}
