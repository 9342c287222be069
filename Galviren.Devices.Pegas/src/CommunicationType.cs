/*
 * Enumerates the two connection types for the device, each with a localized description key; TCPIP
 * is declared the default.
 */
using System.ComponentModel;

namespace Galviren.Devices.Pegas
{
  [DefaultValue( CommunicationType.TCPIP )]
  public enum CommunicationType
  {
    [Browsable( true )]
    [LocalizedDescription( "FPro_CommTypeUSB" )]
    RS232,
    [Browsable( true )]
    [LocalizedDescription( "FPro_CommTypeTCP" )]
    TCPIP,
  }
}
