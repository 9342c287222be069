using System.Reflection;

namespace Tools
{
    /// <summary>
    /// Attributes of enum members.
    /// </summary>
    public static class EnumService
    {
        /// <summary>The first attribute T of the enum value's member, else defaultIfNull.</summary>
        public static T GetAttribute<T>(this Enum value, T defaultIfNull = default)
        {
            FieldInfo fi = value?.GetType().GetField(value.ToString());
            object[] attributes = fi?.GetCustomAttributes(typeof(T), false);
            return attributes != null && attributes.Length > 0 ? (T)attributes[0] : defaultIfNull;
        }

        public static T GetAtt<T>(this Enum value, T defaultIfNull) => GetAttribute(value, defaultIfNull);
    }
}
