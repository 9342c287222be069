/*
 * Lists the Android terminal's scale protocols; each member is visible in property grids and has a
 * description looked up from a localized resource key.
 */
using System.ComponentModel;

namespace Galviren.Devices.ScaleWeight;

/// <summary>
/// Протокол связи терминала Android
/// </summary>
public enum ScaleCommProtocolAndroid
{

    [Browsable(true)]
    [LocalizedDescriptionAttribute(nameof(Properties.ScaleResources.CAS_DC1))]
    CAS_DC1 = 101,

    [Browsable(true)]
    [LocalizedDescriptionAttribute(nameof(Properties.ScaleResources.CAS_DC2))]
    CAS_DC2 = 102,

    /// <summary>
    /// Unlike the CAS members, this description key (ProtocolF501) differs from the member name.
    /// </summary>
    [Browsable(true)]
    [LocalizedDescriptionAttribute(nameof(Properties.ScaleResources.ProtocolF501))]
    F501 = 120,
}
