using Galviren.Core;
using System;
using System.ComponentModel;

namespace Galviren
{

    // https://social.msdn.microsoft.com/Forums/vstudio/en-US/7744c123-2fb3-4e1f-9a42-06ad2e4d8e5a/internationalized-attribute-description?forum=csharpgeneral
    // C# Translate for more languages

    /// <summary>
    /// Atribut pre loklaizovaný názov komponentu
    /// </summary>
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType;

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="resourceName">Name of the resurce class</param>
        public LocalizedDisplayNameAttribute(string resourceName)
            : base(Country.GetStringOrEmpty(resourceName))
        { }

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="prefix">Before text</param>
        /// <param name="resourceName">resource class name</param>
        public LocalizedDisplayNameAttribute(string prefix, string resourceName)
              : base(prefix + Country.GetStringOrEmpty(resourceName))
        { }

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="resourceName">Name of the resource</param>
        /// <param name="resourceType">Resource type</param>
        public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
        {
        // With a resource type, the name is looked up again on every DisplayName read instead of
        // being fixed at construction.
        _resourceType = resourceType;
        _resourceName = resourceName;
        }

        /// <summary>
        /// Returns the Name for property or event.
        /// </summary>
        public override string DisplayName
        {
             get
                {
                // Check if it was not initialized for some reason.
                if (_resourceType == null)
                {
                    // This path is taken by the single-string constructors, whose text was already
                    // resolved into the base value.
                    return DisplayNameValue;
                }

                return Country.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
    /// <summary>
    /// Atribut popisu, vcetne preklady
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType;

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="resourceName">Name of the resurce class</param>
        public LocalizedDescriptionAttribute(string resourceName)
            : base(Country.GetStringOrEmpty(resourceName))
        { }

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="resourceName">Name of the resource</param>
        /// <param name="resourceType">Resource type</param>
        public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        /// <summary>
        /// Returns the description.
        /// </summary>
        public override string Description
        {
            get
            {
                // Check if it was not initialized for some reason.
                if (_resourceType == null)
                {
                    // This is the value resolved in the single-string constructor.
                    return DescriptionValue;
                }

                // Looked up on every read, so it follows the current language.
                return Country.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
    /// <summary>
    /// Atribut kategorie, vcetne preklady
    /// </summary>
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType;
        private readonly string _prefix = "";

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="resourceName">Name of the resurce class</param>
        public LocalizedCategoryAttribute(string resourceName)
            : base(Country.GetStringOrEmpty(resourceName))
        { }

        /// <summary>
        /// The prefix is prepended to the resolved text as it stands, with no separator added.
        /// </summary>
        public LocalizedCategoryAttribute(string prefix, string resourceName)
            : base(prefix + Country.GetStringOrEmpty(resourceName))
        { }

        /// <summary>
        /// The constructor is called when the attribute is set.
        /// </summary>
        /// <param name="resourceName">Name of the resource</param>
        /// <param name="resourceType">Resource type</param>
        public LocalizedCategoryAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        /// <summary>
        /// The prefix is stored and added on every read, in front of the looked-up text.
        /// </summary>
        public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
            _prefix = prefix;
        }

        /// <summary>
        /// Supplies the category text to the base class, so reads through a base reference see it too.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            if (_resourceType == null)
            {
                return base.GetLocalizedString(value);
            }

            return _prefix + Country.GetStringOrEmpty(_resourceName, _resourceType);
        }

        /// <summary>
        ///  Returns the category
        /// </summary>
        public string Category
        {
            get
            {
                // Check if it was not initialized for some reason.
                if (_resourceType == null)
                {
                    return base.Category; ;
                }

                // Resolved on each read, so the category follows the current language.
                return _prefix + Country.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
}
