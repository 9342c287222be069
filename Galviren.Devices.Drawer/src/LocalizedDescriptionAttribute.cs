/*
 * Description attribute that reads its text from resources on each read of Description, using this
 * assembly's resources unless a resource type is given.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace Galviren.Devices.Drawer;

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
      // There is no prefix here, so a missing key gives empty text.
      if (_resourceType == null)
        return LocalResourceManager.GetStringOrEmpty(_resourceName);
      else
        return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
    }
  }
}
