/*
 * Provides a description that is looked up again on every read of Description, in the assembly's
 * Resources table or the given resource type, so it follows the current UI culture.
 */
using Galviren.Properties;
using System;
using System.ComponentModel;

namespace Galviren.Base;

internal class LocalizedDescriptionAttribute : DescriptionAttribute
{
    private readonly string _resourceName;
    private readonly Type _resourceType;

    public LocalizedDescriptionAttribute(string resourceName)
    {
        _resourceName = resourceName;
    }

    public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
    }

    public override string Description
    {
        get
        {
            if (_resourceType == null)
            {
                // A missing entry gives an empty string.
                return LocalResourceManager.GetStringOrEmpty(_resourceName);
            }
            else
            {
                return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
            }
        }
    }
}
