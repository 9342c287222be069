/*
 * Re-raises change notifications for computed properties in bindable models. The constructor maps
 * each source name from PropertySource attributes to the properties that depend on it, and a
 * PropertyChanged handler raises every dependent when a source changes. For example,
 * [PropertySource("A","B")] on C maps A and B to C.
 */
using System.Reflection;

namespace Galviren.UI;

public abstract class ComputedBindableBase : BindableBase
{
    public ComputedBindableBase()
    {            
        var properties = new Dictionary<string, HashSet<string>>();

        // DeclaredProperties sees only the concrete type's own properties, not inherited ones.
        foreach (var propertyInfo in GetType().GetTypeInfo().DeclaredProperties)
        {
            var sourceAttribute = propertyInfo.GetCustomAttribute<PropertySourceAttribute>();

            if (sourceAttribute != null)
            {
                foreach (var source in sourceAttribute.Sources)
                {
                    if (!properties.ContainsKey(source))
                    {
                        properties[source] = [];
                    }
                    properties[source].Add(propertyInfo.Name);
                }
            }
        }

        PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName != null && properties.ContainsKey(e.PropertyName))
            {
                foreach (var property in properties[e.PropertyName])
                {
                    RaisePropertyChanged(property);
                }
            }
        };
    }
}
