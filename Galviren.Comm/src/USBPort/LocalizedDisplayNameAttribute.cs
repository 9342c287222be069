/*
 * A display-name attribute whose text is resolved from resources on every read of DisplayName. It
 * is keyed by a resource name plus either a prefix or a type that owns a ResourceManager, and
 * never both.
 */
using System.ComponentModel;

namespace Galviren.Comm.USBPort;

/// <summary>
/// 公共类Usb库通信库
/// </summary>
internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
{
    private readonly string _resourceName;
    private readonly string _prefix = string.Empty;
    private readonly Type? _resourceType;

    /// <summary>
    /// 构造函数
    /// </summary>
    public LocalizedDisplayNameAttribute(string resourceName)
    {
        _resourceName = resourceName;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public LocalizedDisplayNameAttribute(string prefix, string resourceName)
    {
        _resourceName = resourceName;
        _prefix = prefix;
    }

    /// <summary>
    /// 显示名称
    /// </summary>
    public override string DisplayName
    {
        get
        {
            // No constructor sets both prefix and type, so the type branch drops nothing. There a
            // missing resource gives an empty string, while the prefixed branch falls back to the
            // bare resource name.
            return _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix) : LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
        }
    }
}
