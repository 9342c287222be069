/*
 * Supplies a property display name that is resolved from resources on every read, with an optional
 * prefix placed before it.
 */
using System;


namespace Galviren.Devices.Printers
{
    internal class LocalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        // Properties
        private readonly string _resourceName = null;
        private readonly Type _resourceType = null;
        private readonly string _prefix = string.Empty;

        // Constructors and destructors
        public LocalizedDisplayNameAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }
        public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
        {
            this._resourceType = resourceType;
            this._resourceName = resourceName;
        }
        /// <summary>
        /// Note the argument order: the prefix comes first here, while the Type overload takes the
        /// resource name first.
        /// </summary>
        public LocalizedDisplayNameAttribute(string prefix, string resourceName)
        {
            this._resourceName = resourceName; this._prefix = prefix;
        }

        // Overrides
        public override string DisplayName { get {
                // Without a resource type, the prefix overload is used, so an unknown key shows
                // the key itself. With a type, the prefix is ignored and an unknown key shows an
                // empty name.
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);

                return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            } }
    }
}
