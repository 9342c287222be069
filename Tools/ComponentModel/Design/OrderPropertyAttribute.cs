namespace Tools.ComponentModel.Design
{
    /// <summary>Position of a property in a settings view.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OrderPropertyAttribute : Attribute
    {
        public OrderPropertyAttribute(int order) { Order = order; }
        public int Order { get; }
    }

    /// <summary>The values a settings view offers for a property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ListPropertyAttribute : Attribute
    {
        public ListPropertyAttribute(params object[] values) { Values = values; }
        public object[] Values { get; }
    }
}
