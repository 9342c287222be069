/*
 * Resolves resource keys to strings for the current UI culture, from this assembly's resources or
 * from the static ResourceManager property of a given type. The OrEmpty overloads turn a missing
 * string into empty text. The prefix overloads put the prefix in front of a found string and fall
 * back to the bare key.
 */
using System;
using System.Text;
using System.Resources;
using System.Threading;
using System.Reflection;

namespace Galviren.Devices.Drawer;

internal class LocalResourceManager
{
  private static ResourceManager localResource
  {
    get
    {
      return Properties.Resources.ResourceManager;
    }
  }

  public static string GetStringOrNull(string resourceName, Type resourceType)
  {
    // Finds a static ResourceManager property, public or not, and reads it without an instance; a
    // value of any other type becomes null.
    PropertyInfo prop = resourceType.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

    return GetStringOrNull(resourceName, prop.GetValue(null, null) as ResourceManager);
  }

  public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
  {
    if (resourceManager == null)
    {
      // With no manager, the result is a visible placeholder instead of null: "Foo" gives
      // "[[Foo]]".
      return string.Format("[[{0}]]", resourceName);
    }

    return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
  }

  public static string GetStringOrEmpty(string resourceName, Type resourceType)
  {
    return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
  }

  public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
  {
    string stringFromRes = GetStringOrNull(resourceName, resourceType);

    if (stringFromRes != null)
    {
      return prefix + stringFromRes;
    }
    else
    {
      // For a missing key this returns the key itself, without the prefix, so callers see the key
      // rather than empty text.
      return resourceName;
    }
  }

  public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null)
  {
    return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
  }

  public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
  {
    string stringFromRes = GetStringOrNull(resourceName, resourceManager ?? localResource);

    if (stringFromRes != null)
    {
      return prefix + stringFromRes;
    }
    else
    {
      return resourceName;
    }
  }
}
