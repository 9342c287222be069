/*
 * Property-only attribute holding the source property names that ComputedBindableBase maps to
 * dependents.
 */
namespace Galviren.UI;

[AttributeUsage(AttributeTargets.Property)]
public class PropertySourceAttribute : Attribute
{
    public IEnumerable<string> Sources { get; }
    
    public PropertySourceAttribute(params string[] sources)
    {
        Sources = sources;
    }
} 
