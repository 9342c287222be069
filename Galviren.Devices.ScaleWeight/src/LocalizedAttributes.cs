using System.ComponentModel;
using Galviren.Devices.ScaleWeight.Properties;

namespace Galviren.Devices.ScaleWeight;

/// <summary>
/// Description read from this part's ScaleResources (the core attribute of the same name reads the core resources).
/// </summary>
internal class LocalizedDescriptionAttribute(string resourceName) : DescriptionAttribute
{
    public override string Description => ScaleResources.ResourceManager.GetString(resourceName, ScaleResources.Culture) ?? string.Empty;
}

/// <summary>
/// Display name read from this part's ScaleResources.
/// </summary>
internal class LocalizedDisplayNameAttribute(string resourceName) : DisplayNameAttribute
{
    public override string DisplayName => ScaleResources.ResourceManager.GetString(resourceName, ScaleResources.Culture) ?? resourceName;
}
