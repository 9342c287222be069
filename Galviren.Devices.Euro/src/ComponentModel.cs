/*
 * Attributes that fetch component-model display names, descriptions and categories from resource
 * strings each time they are read, instead of holding fixed text. Each attribute stores a resource
 * name and, optionally, a resource type or a prefix, and its overridden getter passes them to
 * LocalResourceManager. Without a resource type the lookup uses the project's own resources; with
 * one, it uses that type's static ResourceManager property.
 */
using System.ComponentModel;

namespace Galviren.Devices.Euro
{
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        readonly string _resourceName;
        readonly System.Type _resourceType;
        /// <summary>
        /// Starts empty so the constructors that take no prefix still pass a non-null prefix, and a
        /// found entry is returned as is.
        /// </summary>
        readonly string _prefix = string.Empty;

        public LocalizedDisplayNameAttribute(string resourceName)
        {
            this._resourceName = resourceName;
        }

        public LocalizedDisplayNameAttribute(string resourceName, System.Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }

        /// <summary>
        /// The prefix comes first. The one-string constructor takes only the resource name, so
        /// swapping the two arguments here would look up the prefix text as the resource.
        /// </summary>
        public LocalizedDisplayNameAttribute(string prefix, string resourceName)
        {
            this._resourceName = resourceName;
            _prefix = prefix;
        }

        /// <summary>
        /// With no resource type, a missing entry yields the bare resource name and the prefix is
        /// dropped. With a resource type, a missing entry yields an empty string and the prefix is
        /// never used.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (_resourceType == null)
                {
                    return LocalResourceManager.GetStringOrEmpty
                    (_resourceName, _prefix);
                }
                else
                {
                    return LocalResourceManager.GetStringOrEmpty
                    (_resourceName, _resourceType);
                }
            }
        }
    }

    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        readonly string _resourceName;
        readonly System.Type _resourceType;

        public LocalizedDescriptionAttribute(string resourceName)
        {
            this._resourceName = resourceName;
        }

        public LocalizedDescriptionAttribute(string resourceName, System.Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }

        /// <summary>
        /// A missing entry yields an empty description in both branches, unlike
        /// LocalizedDisplayNameAttribute, which falls back to the resource name when no type is
        /// given.
        /// </summary>
        public override string Description
        {
            get
            {
                if (_resourceType == null)
                {
                    return LocalResourceManager.GetStringOrEmpty
                    (_resourceName);
                }
                else
                {
                    return LocalResourceManager.GetStringOrEmpty
                    (_resourceName, _resourceType);
                }
            }
        }
    }

    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        readonly string _resourceName;
        readonly System.Type _resourceType;
        readonly string _prefix = string.Empty;

        public LocalizedCategoryAttribute(string resourceName)
        {
            this._resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string resourceName, System.Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }

        public LocalizedCategoryAttribute(string prefix, string resourceName)
        {
            this._resourceName = resourceName;
            _prefix = prefix;
        }

        /// <summary>
        /// Of the three attributes, only this one combines a prefix with a resource type; a missing
        /// entry then falls back to the bare resource name.
        /// </summary>
        public LocalizedCategoryAttribute(string prefix, string resourceName, System.Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
            _prefix = prefix;
        }

        /// <summary>
        /// Hides CategoryAttribute.Category with new; code reading it through the base type gets
        /// the same lookup through GetLocalizedString.
        /// </summary>
        public new string Category
        {
            get
            {
                if (_resourceType == null)
                {
                    return LocalResourceManager.GetStringOrEmpty
                    (_resourceName, _prefix);
                }
                else
                {
                    return LocalResourceManager.GetStringOrEmpty
                    (_resourceName, _prefix, _resourceType);
                }
            }
        }

        /// <summary>
        /// The value the base class passes in is ignored; the text is recomputed from the stored
        /// name, prefix and type.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return this.Category;
        }
    }
}
