/*
 * Display-name attribute that looks up its text by resource name. It reads either this assembly's
 * resources, with an optional prefix, or a given type's resources, without a prefix.
 */
using System;
using System.ComponentModel;

namespace Galviren.Devices.Pegas
{
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        readonly string _resourceName;
        readonly Type _resourceType;

        readonly string _prefix = string.Empty;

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
                // On a miss this path shows the resource name itself, while the typed path below
                // shows an empty string.
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);

                return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
}
