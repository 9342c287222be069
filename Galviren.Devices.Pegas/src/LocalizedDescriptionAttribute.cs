/*
 * Description attribute that looks up its text by resource name, in this assembly's resources or
 * those of a given type, each time Description is read.
 */
using System;
using System.ComponentModel;

namespace Galviren.Devices.Pegas
{
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        readonly string _resourceName;
        readonly Type _resourceType;

        public LocalizedDescriptionAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

        public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
        {
            _resourceType = resourceType;
            _resourceName = resourceName;
        }

        /// <summary>
        /// Either path yields an empty description when the resource is missing.
        /// </summary>
        public override string Description
        {
            get
            {
                if (_resourceType == null)
                    return LocalResourceManager.GetStringOrEmpty(_resourceName);

                return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
}
