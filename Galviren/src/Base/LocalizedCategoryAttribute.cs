/*
 * Supplies a property-grid category text looked up by resource name, optionally from another
 * resource type and with a prefix; the base class calls GetLocalizedString, which ignores its
 * argument and returns Category.
 */
using Galviren.Properties;
using System;
using System.ComponentModel;

namespace Galviren.Base;

internal class LocalizedCategoryAttribute : CategoryAttribute
{
    private readonly string _resourceName;
    private readonly Type _resourceType;
    private readonly string _prefix = string.Empty;

    public LocalizedCategoryAttribute(string resourceName)
    {
        _resourceName = resourceName;
    }

    public LocalizedCategoryAttribute(string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
    }

    public LocalizedCategoryAttribute(string prefix, string resourceName)
    {
        _resourceName = resourceName;
        _prefix = prefix;
    }

    public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
        _prefix = prefix;
    }

    public string Category
    {
        get
        {
            // Without a type the assembly's own Resources table is used; in both branches a
            // missing entry yields the bare resource name rather than prefix plus text.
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

    protected override string GetLocalizedString(string value)
    {
        return Category;
    }
}
