namespace Galviren.Comm.UsbSerialPort;

/// <summary>
/// Parity of a USB-serial port; the numbers are those of System.IO.Ports.Parity, which the drivers cast to.
/// </summary>
public enum Parity
{
    None = 0,
    Odd = 1,
    Even = 2,
    Mark = 3,
    Space = 4
}
