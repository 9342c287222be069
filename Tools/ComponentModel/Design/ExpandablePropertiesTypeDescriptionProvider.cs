using System.ComponentModel;

namespace Tools.ComponentModel.Design
{
    /// <summary>
    /// Type description provider that shows the properties of a type whose values are objects
    /// (not strings, enums or simple values) as expandable nodes in a property grid.
    /// </summary>
    public class ExpandablePropertiesTypeDescriptionProvider : TypeDescriptionProvider
    {
        public ExpandablePropertiesTypeDescriptionProvider(Type type) : base(TypeDescriptor.GetProvider(type)) { }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) => new Descriptor(base.GetTypeDescriptor(objectType, instance));

        class Descriptor : CustomTypeDescriptor
        {
            public Descriptor(ICustomTypeDescriptor parent) : base(parent) { }
            public override PropertyDescriptorCollection GetProperties() => Expand(base.GetProperties());
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => Expand(base.GetProperties(attributes));

            static PropertyDescriptorCollection Expand(PropertyDescriptorCollection properties)
            {
                return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Select(p =>
                    p.PropertyType.IsClass && p.PropertyType != typeof(string) && !p.Converter.GetPropertiesSupported()
                        ? TypeDescriptor.CreateProperty(p.ComponentType, p, new TypeConverterAttribute(typeof(ExpandableObjectConverter)))
                        : p).ToArray());
            }
        }
    }
}
