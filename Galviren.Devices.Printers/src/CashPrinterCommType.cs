/*
 * Defines the printer connection choices as three integer-backed enums. The Browsable flags decide
 * which members a System.ComponentModel-aware picker lists, and each member passes a description
 * string to LocalizedDescriptionAttribute. CashPrinterCommTypeAndroid repeats the numeric values
 * of the same-named members in CashPrinterCommType, so casting its value to CashPrinterCommType
 * yields the member with the same name.
 */
namespace Galviren.Devices.Printers;
using System.ComponentModel;

public enum CashPrinterCommType
{
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeRS232")]
	RS232 = 1,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeWindowsPrinter")]
	WindowsPrinter = 2,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeTCPIP")]
	TCPIP = 3,
	/// <summary>
	/// The Android members stay defined here but are hidden from browsable listings;
	/// CashPrinterCommTypeAndroid lists AndroidUSB, AndroidBT and AndroidBLE instead.
	/// </summary>
	[Browsable(false)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidUSB")]
	AndroidUSB = 4,
	[Browsable(false)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidService")]
	AndroidService = 5,
	[Browsable(false)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidBT")]
	AndroidBT = 6,
	[Browsable(false)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidBLE")]
	AndroidBLE = 7,
	/// <summary>
	/// 99 sits outside the 1 to 7 range, so it cannot collide with the numbering shared with
	/// CashPrinterCommTypeAndroid.
	/// </summary>
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeToFile")]
	ToFile = 99,
}

public enum CashPrinterCommTypeAndroid
{
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeTCPIP")]
	TCPIP = 3,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidUSB")]
	AndroidUSB = 4,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidBT")]
	AndroidBT = 6,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidBLE")]
	AndroidBLE = 7,
	/// <summary>
	/// AndroidService is hidden in both enums. Although it is declared last, Enum.GetValues orders
	/// members by value, so it comes between AndroidUSB and AndroidBT.
	/// </summary>
	[Browsable(false)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidService")]
	AndroidService = 5,
}

public enum CashPrinterCommTypeAndroidServices
{
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidServicesSunmiPrinter")]
	SUNMIWoyouPrinter = 1,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidServicesSunmiPrinterDisplay")]
	SUNMIWoyouPrinterDisplay = 2,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidServicesIMINPrinter")]
	IMINPrinter = 13,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidServicesIMINPrinter2")]
	IMINPrinterA13 = 15,
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidServicesNeptune")]
	Neptune = 24,
	/// <summary>
	/// None is 0, so it is the default of this enum (an unassigned field holds it) even though it
	/// is declared last.
	/// </summary>
	[Browsable(true)]
	[LocalizedDescriptionAttribute("CashPrinterCommTypeAndroidServicesNone")]
	None = 0,
}
