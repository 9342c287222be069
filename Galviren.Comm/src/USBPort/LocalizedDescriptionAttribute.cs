/*
 * A description attribute whose text is looked up by resource name on every read of Description.
 * It uses the ResourceManager of the given type or, without a type, this library's resources.
 */
using System.ComponentModel;

namespace Galviren.Comm.USBPort;

/// <summary>
/// 本地化的描述属性
/// </summary>
internal class LocalizedDescriptionAttribute : DescriptionAttribute
{
    /// <summary>
    /// 资源名称
    /// </summary>
    private readonly string _resourceName;

    /// <summary>
    /// 资源类型
    /// </summary>
    private readonly Type? _resourceType;

    /// <summary>
    /// 构造函数
    /// </summary>
    public LocalizedDescriptionAttribute(string resourceName)
    {
        _resourceName = resourceName;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
    {
        _resourceType = resourceType;
        _resourceName = resourceName;
    }

    /// <summary>
    /// 描述
    /// </summary>
    public override string Description
    {
        get
        {
            // Neither branch adds a prefix, so a missing resource yields an empty string rather
            // than its name.
            return _resourceType == null ? LocalResourceManager.GetStringOrEmpty(_resourceName) : LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
        }
    }
}
