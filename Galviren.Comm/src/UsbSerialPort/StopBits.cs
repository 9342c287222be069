namespace Galviren.Comm.UsbSerialPort;

/// <summary>
/// Stop bits of a USB-serial port; the numbers are those of System.IO.Ports.StopBits, which the drivers cast to.
/// </summary>
public enum StopBits
{
    One = 1,
    Two = 2,
    OnePointFive = 3
}
