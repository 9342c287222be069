namespace Galviren.Comm.UsbSerialPort;

/// <summary>
/// USB-serial adapter port of the drivers' USB mode. On this desktop the adapter is a serial device file, so the
/// port runs over <see cref="GalvirenSerialPort"/>; a read that times out returns 0 bytes.
/// </summary>
public class UsbSerialPort
{
    private readonly GalvirenSerialPort port;

    public UsbSerialPort(string portName, int baudRate, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
    {
        port = new GalvirenSerialPort(portName, baudRate, (System.IO.Ports.Parity)parity, dataBits, (System.IO.Ports.StopBits)stopBits);
    }

    public void Open() => port.OpenPort();

    public void Close() => port.ClosePort(false);

    public bool IsOpen() => port.IsOpen;

    /// <summary>
    /// Waits up to timeout ms (0: no limit) for data, then returns what has come, at most buffer.Length bytes.
    /// </summary>
    public int Read(byte[] buffer, int timeout)
    {
        port.ReadTimeout = timeout > 0 ? timeout : System.IO.Ports.SerialPort.InfiniteTimeout;
        try
        {
            buffer[0] = (byte)port.ReadByte();
        }
        catch (TimeoutException)
        {
            return 0;
        }
        int count = 1;
        while (count < buffer.Length && port.BytesToRead > 0)
            buffer[count++] = (byte)port.ReadByte();
        return count;
    }

    public void Write(byte[] buffer, int timeout)
    {
        port.SerialPort.WriteTimeout = timeout > 0 ? timeout : System.IO.Ports.SerialPort.InfiniteTimeout;
        port.Write(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Drops the unread input; written data is already gone to the device.
    /// </summary>
    public void PurgeHwBuffers(bool purgeReadBuffers, bool purgeWriteBuffers)
    {
        if (purgeReadBuffers && port.IsOpen)
            port.DiscardInBuffer();
    }
}
