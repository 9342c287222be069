/*
 * Hides properties and adds read-only or description attributes per instance, as TypeDescriptor
 * users see them. SetAttribute records a value under a property name and kind, and the first time
 * it meets a component it puts a Provider in front of that instance's description. Each later
 * property request goes Provider, then Descriptor, then Apply, which filters the parent's list
 * under the same lock. Values are keyed only by property name, so one setting reaches that
 * property on every component registered with this manager.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Tools.ComponentModel.Design
{
    /// <summary>What SetAttribute changes on a property: shown (the Browsable ... VisibleProperty kinds), read-only, description.</summary>
    public enum DynamicAttributeType { Browsable, BrowsableSwitch, Browse, Visible, VisibleProperty, ReadOnly, ReadOnlyProperty, Description }

    public delegate void AfterRefreshHandler(object sender, EventArgs e);

    /// <summary>An object whose properties are shown, hidden or locked at run time.</summary>
    public interface IDynamicAttributeManager
    {
        DynamicAttributeManager DynamicAttributeManager { get; }
        /// <summary>Sets the attributes from the current values, then raises AfterRefresh.</summary>
        void Refresh();
        event AfterRefreshHandler AfterRefresh;
    }

    /// <summary>
    /// Per-instance property attributes: the component gets a type description provider that hides the
    /// properties set invisible and marks the read-only ones, as TypeDescriptor users (PropertyGrid) read them.
    /// </summary>
    public class DynamicAttributeManager
    {
        /// <summary>
        /// Property name, then kind, then the last value set for it.
        /// </summary>
        readonly Dictionary<string, Dictionary<DynamicAttributeType, object>> values = new Dictionary<string, Dictionary<DynamicAttributeType, object>>();
        /// <summary>
        /// Components that already have a Provider, held weakly so the manager does not keep them
        /// alive; the null value is only a marker.
        /// </summary>
        readonly ConditionalWeakTable<object, object> components = new ConditionalWeakTable<object, object>();

        public void SetAttribute(DynamicAttributeType type, object component, string propertyName, object value)
        {
            lock (values)
            {
                if (!values.TryGetValue(propertyName, out var set))
                    values[propertyName] = set = new Dictionary<DynamicAttributeType, object>();
                // Setting the same kind again replaces the earlier value.
                set[type] = value;
            }
            // A component gets one Provider however many attributes are set on it; a null
            // component only records the value.
            if (component != null && !components.TryGetValue(component, out _))
            {
                components.Add(component, null);
                // The current provider becomes the parent, so everything Apply leaves alone still
                // comes from the normal description.
                TypeDescriptor.AddProvider(new Provider(this, TypeDescriptor.GetProvider(component)), component);
            }
        }

        PropertyDescriptorCollection Apply(PropertyDescriptorCollection properties)
        {
            var list = new List<PropertyDescriptor>();
            lock (values)
                foreach (PropertyDescriptor p in properties)
                {
                    if (!values.TryGetValue(p.Name, out var set))
                    {
                        list.Add(p);
                        continue;
                    }
                    // Relies on enum order: each kind before ReadOnly is a visibility switch, and
                    // any of them whose value converts to false drops the property;
                    // Convert.ToBoolean(null) is false, so null hides it too.
                    if (set.Any(x => x.Key < DynamicAttributeType.ReadOnly && !Convert.ToBoolean(x.Value)))
                        continue;
                    var attributes = new List<Attribute>();
                    foreach (var x in set.Where(x => x.Key >= DynamicAttributeType.ReadOnly))
                        attributes.Add(x.Key == DynamicAttributeType.Description ? new DescriptionAttribute(x.Value?.ToString()) : new ReadOnlyAttribute(Convert.ToBoolean(x.Value)));
                    // With only visibility entries the original descriptor is kept; otherwise a
                    // copy carries the new attributes over the inherited ones.
                    list.Add(attributes.Count == 0 ? p : TypeDescriptor.CreateProperty(p.ComponentType, p, attributes.ToArray()));
                }
            return new PropertyDescriptorCollection(list.ToArray());
        }

        class Provider : TypeDescriptionProvider
        {
            readonly DynamicAttributeManager manager;
            public Provider(DynamicAttributeManager manager, TypeDescriptionProvider parent) : base(parent) { this.manager = manager; }
            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) => new Descriptor(manager, base.GetTypeDescriptor(objectType, instance));
        }

        class Descriptor : CustomTypeDescriptor
        {
            readonly DynamicAttributeManager manager;
            public Descriptor(DynamicAttributeManager manager, ICustomTypeDescriptor parent) : base(parent) { this.manager = manager; }
            public override PropertyDescriptorCollection GetProperties() => manager.Apply(base.GetProperties());
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => manager.Apply(base.GetProperties(attributes));
        }
    }
}
