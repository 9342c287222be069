/*
 * A category attribute whose text comes from resources. The constructors record a resource name,
 * an optional prefix and an optional type that owns a ResourceManager. Category repeats the lookup
 * through LocalResourceManager on every read, and uses this library's resources when no type is
 * given. The base class gets its localized text from GetLocalizedString, which here ignores its
 * argument and returns that same lookup.
 */
using System.ComponentModel;

namespace Galviren.Comm.USBPort;

/// <summary>
/// 类别属性，用于为组件中的属性分配类别。
/// </summary>
internal class LocalizedCategoryAttribute : CategoryAttribute
{
    private readonly string _resourceName;
    private readonly string _prefix = string.Empty;
    private readonly Type? _resourceType;

    /// <summary>
    /// 类别属性，用于为组件中的属性分配类别。
    /// </summary>
    public LocalizedCategoryAttribute(string resourceName)
    {
        _resourceName = resourceName;
    }

    /// <summary>
    /// 类别属性，用于为组件中的属性分配类别。
    /// </summary>
    public LocalizedCategoryAttribute(string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
    }

    /// <summary>
    /// 类别属性，用于为组件中的属性分配类别。
    /// </summary>
    public LocalizedCategoryAttribute(string prefix, string resourceName)
    {
        _resourceName = resourceName;
        _prefix = prefix;
    }

    /// <summary>
    /// 类别属性，用于为组件中的属性分配类别。
    /// </summary>
    public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
        _prefix = prefix;
    }

    /// <summary>
    /// 类别
    /// </summary>
    public new string? Category
    {
        get
        {
            // Both branches use the prefixed lookups, so a missing resource yields the bare
            // resource name even when the prefix is empty. Since "new" hides rather than
            // overrides, code reading through a CategoryAttribute reference sees this text only
            // via GetLocalizedString.
            return _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix) : LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
        }
    }

    /// <summary>
    /// 获取本地化的类别名称
    /// </summary>
    protected override string GetLocalizedString(string value)
    {
        return Category;
    }
}
