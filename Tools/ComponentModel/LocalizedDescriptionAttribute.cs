using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Tools.ComponentModel
{
    /// <summary>
    /// A description read on every access from the ResourceManager of the given resource class,
    /// so it follows the current UI culture; a missing key gives empty text.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceName;
        private readonly Type resourceType;

        public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
        {
            this.resourceName = resourceName;
            this.resourceType = resourceType;
        }

        public override string Description =>
            (resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) as ResourceManager)?.GetString(resourceName) ?? "";
    }
}
