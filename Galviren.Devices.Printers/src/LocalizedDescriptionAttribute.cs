/*
 * Supplies a property description that is resolved from resources on every read, from this
 * assembly unless a resource type was given. An unknown key gives an empty description.
 */
namespace Galviren.Devices.Printers
{
    using System;

    internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        // Properties
        private readonly string _resourceName = null;
        private readonly Type _resourceType = null;

        // Constructors and destructors
        public LocalizedDescriptionAttribute(string resourceName) { _resourceName = resourceName; }
        public LocalizedDescriptionAttribute(string resourceName, Type resourceType) { this._resourceType = resourceType; this._resourceName = resourceName; }

        // Overrides
        public override string Description => _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName) : LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
    }
}
