/*
 * Category attribute whose text is looked up in resources rather than taken literally. The
 * resource key, optional prefix and optional resource type chosen by the constructor decide where
 * the lookup goes.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace Galviren.Devices.Drawer;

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

  /// <summary>
  /// The incoming value is ignored; the text depends only on the fields set by the constructor.
  /// </summary>
  protected override string GetLocalizedString(string value)
  {
    return Category;
  }

  /// <summary>
  /// This hides the base Category with new; code that reads the property through
  /// CategoryAttribute gets the same localized value via GetLocalizedString.
  /// </summary>
  public new string Category
  {
    get
    {
      // Both branches use the prefix overloads, so a missing key shows as the key itself, e.g.
      // "Display_BasicCategory", not as empty text.
      if (_resourceType == null)
        return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
      else
        return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
    }
  }
}
