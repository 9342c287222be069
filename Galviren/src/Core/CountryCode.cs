using System.ComponentModel;
using Galviren.Storage;

namespace Galviren.Core;

/// <summary>
/// Enumeration reprezentujúca kódy krajín podporované systémom.
/// </summary>
public enum CountryCode
{
    /// <summary>
    /// Slovenská republika. Kód: SK.
    /// </summary>
    [Description("SK")]
    [Culture("sk-sk")]
    SK,
    
    /// <summary>
    /// Česká republika. Kód: CZ.
    /// </summary>
    [Description("CZ")]
    [Culture("cs-cz")]
    CZ
}
