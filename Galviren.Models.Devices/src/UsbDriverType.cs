/*
 * Defines the USB driver kinds as an enum, each visible to property browsers and tagged with a
 * resource key for its localized display name.
 */
using System.ComponentModel;
using Galviren.Models.Devices;

namespace Galviren;

public enum UsbDriverType
{
	/// <summary>
	/// None is zero, so an unset value defaults to it, and it uses the plain serial description
	/// key.
	/// </summary>
	[Browsable(true), LocalizedDescription("UsbDriverTypeSerial")]
	None = 0,
	[Browsable(true), LocalizedDescription("UsbDriverTypeCp21xx")]
	Cp21xx = 1,
	[Browsable(true), LocalizedDescription("UsbDriverTypeFtdi")]
	Ftdi = 2,
	[Browsable(true), LocalizedDescription("UsbDriverTypeProlific")]
	Prolific = 3,
	[Browsable(true), LocalizedDescription("UsbDriverTypeCh34x")]
	Ch34x = 4,
	[Browsable(true), LocalizedDescription("UsbDriverTypeSTM32")]
	STM32 = 5,
}
