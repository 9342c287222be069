/*
 * EET online modes. Disabled is zero and thus the default. Modes 3 to 6 pair test or production
 * with a production or playground URL, and all four are browsable.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.EET {
    [ComVisible(false)]
    public enum EETOnlineMode {
        [Browsable(true)]
        [LocalizedDescription("EETOnlineModeDisabled")]
        Disabled = 0,

        /// <summary>
        /// Test and Production stay defined, so stored values 1 and 2 remain valid members, but
        /// both are marked not browsable.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("EETOnlineModeTest")]
        Test = 1,

        [Browsable(false)]
        [LocalizedDescription("EETOnlineModeProduction")]
        Production = 2,

        [Browsable(true)]
        [LocalizedDescription("EETOnlineModeTestProductionURL")]
        Test_ProductionURL = 3,

        [Browsable(true)]
        [LocalizedDescription("EETOnlineModeProductionProductionURL")]
        Production_ProductionURL = 4,

        [Browsable(true)]
        [LocalizedDescription("EETOnlineModeTestPlaygroundURL")]
        Test_PlaygroundURL = 5,

        [Browsable(true)]
        [LocalizedDescription("EETOnlineModeProductionPlaygroundURL")]
        Production_PlaygroundURL = 6,
    }
}
