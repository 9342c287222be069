/*
 * Display name attribute that reads its text from resources on each access. An optional prefix is
 * applied only with the assembly's own resources.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace Galviren.Devices.Portos
{
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceName;
        private readonly Type _resourceType;
        private readonly string _prefix = string.Empty;

        public LocalizedDisplayNameAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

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
                // Without a type, a miss returns the bare resource name. With a type, a miss
                // returns an empty string and no prefix is applied; no constructor takes both a
                // prefix and a type.
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(
                        _resourceName, _prefix, resourceManager: null);
                else
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
}
