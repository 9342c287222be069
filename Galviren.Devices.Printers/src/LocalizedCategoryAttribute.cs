/*
 * Supplies a property-grid category name that is looked up through LocalResourceManager at read
 * time rather than fixed at construction. Each constructor stores a resource name, an optional
 * prefix and an optional resource type, and the Category getter passes them to the lookup.
 */
using System;
using System.ComponentModel;

namespace Galviren.Devices.Printers
{
    class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType;
        /// <summary>
        /// Starts empty so the constructors without a prefix pass an empty string, not null, to the
        /// lookup.
        /// </summary>
        private readonly string _prefix = string.Empty;

        public LocalizedCategoryAttribute(string resourceName) : base()
        {
            _resourceName = resourceName;
        }
        public LocalizedCategoryAttribute(string resourceName, Type resourceType) : base()
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName) : base()
        {
            _resourceName = resourceName;
            _prefix = prefix;
        }
        public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType) : base()
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
            _prefix = prefix;
        }

        /// <summary>
        /// Sends the base class's localization hook to the same lookup, so callers reading it as a
        /// plain CategoryAttribute get the resolved text.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Category;
        }

        public new string Category
        {
            get
            {
                // With no resource type given, the lookup overload that takes no type is used.
                if (_resourceType == null)
                {
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
                }
                else
                {
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
                }
            }
        }
    }
}
