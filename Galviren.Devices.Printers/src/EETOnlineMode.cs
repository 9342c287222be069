/*
 * Lists the online modes as one enum, where Disabled is 0 and therefore the default. The plain
 * Test and Production modes are hidden from browsable listings, so only Disabled and the four
 * mode-and-URL pairs are offered.
 */
namespace Galviren.Devices.Printers;

using System.ComponentModel;

public enum EETOnlineMode
{
    [Browsable(true)]
    [LocalizedDescriptionAttribute("EETOnlineModeDisabled")]
    Disabled = 0,
    [Browsable(false)]
    [LocalizedDescriptionAttribute("EETOnlineModeTest")]
    Test = 1,
    [Browsable(false)]
    [LocalizedDescriptionAttribute("EETOnlineModeProduction")]
    Production = 2,
    /// <summary>
    /// Values 3 to 6 each pair Test or Production with one of two URL kinds.
    /// </summary>
    [Browsable(true)]
    [LocalizedDescriptionAttribute("EETOnlineModeTestProductionURL")]
    Test_ProductionURL = 3,
    [Browsable(true)]
    [LocalizedDescriptionAttribute("EETOnlineModeProductionProductionURL")]
    Production_ProductionURL = 4,
    [Browsable(true)]
    [LocalizedDescriptionAttribute("EETOnlineModeTestPlaygroundURL")]
    Test_PlaygroundURL = 5,
    [Browsable(true)]
    [LocalizedDescriptionAttribute("EETOnlineModeProductionPlaygroundURL")]
    Production_PlaygroundURL = 6,
}
