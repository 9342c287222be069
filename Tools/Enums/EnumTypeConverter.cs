using System.ComponentModel;

namespace Tools.Enums
{
    /// <summary>
    /// Texts of enum members: the Description attribute (localized ones derive from it), else the member name.
    /// </summary>
    public static class EnumTypeConverter
    {
        public static string GetDescription(this Enum value) => value.GetAttribute<DescriptionAttribute>()?.Description ?? value?.ToString();
    }
}
