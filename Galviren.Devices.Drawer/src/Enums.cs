/*
 * Defines the enumerations that select a cash drawer model, how it is reached (serial port,
 * Android USB or an Android service), which Android service variant is used, and which cable
 * connector it has. Each member carries a description resource key and a flag that shows it in or
 * hides it from property editors.
 */
namespace Galviren.Devices.Drawer
{
    using System.Runtime.InteropServices;
    using System.ComponentModel;

    [ComVisible(false)]
    public enum DrawerType
    {
        [Browsable(true)]
        [LocalizedDescription("DrawerTypeBT100U")]
        BT100U = 1,
        /// <summary>
        /// Only BT100U is shown in property editors; the Android-based models stay hidden.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("DrawerTypeiMin")]
        iMin = 1000,
        [Browsable(false)]
        [LocalizedDescription("DrawerTypeSunmi")]
        Sunmi = 2000
    }

    [ComVisible(false)]
    public enum DrawerCommType
    {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeRS232")]
        RS232 = 1,
        /// <summary>
        /// These values equal those in DrawerCommTypeAndroid, so an integer cast between the two
        /// enums lands on the same-named member.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,
        [Browsable(false)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5
    }

    /// <summary>
    /// The default is stored as an int, which is 1 here because the members are numbered implicitly
    /// from 0 (Sunmi 0, iMin 1, iMin2 2).
    /// </summary>
    [ComVisible(false)]
    [DefaultValue((int)DrawerCommServiceAndroid.iMin)]
    public enum DrawerCommServiceAndroid
    {
        /// <summary>
        /// Inserting a member above this one renumbers those after it and shifts the default.
        /// </summary>
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidSunmi")]
        Sunmi,
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidiMin")]
        iMin,
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommServiceAndroidiMin2")]
        iMin2,
    }

    [ComVisible(false)]
    public enum DrawerCommTypeAndroid
    {
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidUSB")]
        AndroidUSB = 4,
        [Browsable(true)]
        [LocalizedDescription("CashPrinterCommTypeAndroidService")]
        AndroidService = 5
    }

    /// <summary>
    /// Connector of the drawer cable; the sequence the config fills in follows it (RJ11: ESC p 0, 25-pin: ESC p 1).
    /// </summary>
    [ComVisible(false)]
    public enum DrawerConnectorType
    {
        [Browsable(true)]
        [LocalizedDescription("DrawerConnectorTypePin42")]
        RJ11 = 1,
        [Browsable(true)]
        [LocalizedDescription("DrawerConnectorTypePin45")]
        In25pOC = 2,
        [Browsable(true)]
        [LocalizedDescription("DrawerConnectorTypePin47")]
        In9pCV = 3
    }
}
