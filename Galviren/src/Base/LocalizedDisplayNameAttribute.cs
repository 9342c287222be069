/*
 * Resolves a display name from resources on each read of DisplayName, from the assembly's
 * Resources table or from the given resource type.
 */
using Galviren.Properties;
using System;
using System.ComponentModel;
using System.Resources;

namespace Galviren.Base;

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
            // The prefix is used only without a resource type; a missing entry gives the bare
            // resource name here but an empty string in the typed branch.
            if (_resourceType == null)
            {
                return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
            }
            else
            {
                return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
}
