using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Galviren.Comm;

/// <summary>
/// Serial port of the device drivers over <see cref="System.IO.Ports.SerialPort"/>. Mono's SerialPort cannot open a
/// pseudo terminal (pty: it sets DTR/RTS by ioctl), so on a pty the device file itself is read and written, with the
/// same read timeout. On Linux "COMn" is the device named by the environment variable GALVIREN_COMn, else /dev/ttyS(n-1).
/// </summary>
public class GalvirenSerialPort
{
    /// <summary>
    /// Not all the bytes asked for came within the read timeout.
    /// </summary>
    public class ReadBytesTimeoutException : TimeoutException
    {
        public ReadBytesTimeoutException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// A serial port of this machine; PortNo is the n that opens it as "COMn" (0: none).
    /// </summary>
    public class SerialPortDTO
    {
        public int PortNo { get; set; }
        public string PortName { get; set; }
        public string PortFriendlyName { get; set; }
    }

    private int pty = -1;
    private readonly Queue<byte> input = new Queue<byte>();
    private readonly byte[] chunk = new byte[4096];

    public GalvirenSerialPort() : this("COM1", 9600) { }

    public GalvirenSerialPort(string portName, int baudRate, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
    {
        SerialPort = new System.IO.Ports.SerialPort(portName, baudRate, parity, dataBits, stopBits);
        PortName = portName;
    }

    /// <summary>
    /// The framework's port, for the settings that have no member here.
    /// </summary>
    public System.IO.Ports.SerialPort SerialPort { get; }

    /// <summary>
    /// Text, log level.
    /// </summary>
    public Action<string, TraceEventType> LogAction { get; set; }

    /// <summary>
    /// ClosePort() then leaves the port open; ClosePort(false) closes it anyway.
    /// </summary>
    public bool KeepSerialPortOpen { get; set; }

    public string PortName { get; set; }
    public int BaudRate { get => SerialPort.BaudRate; set => SerialPort.BaudRate = value; }
    public int ReadTimeout { get => SerialPort.ReadTimeout; set => SerialPort.ReadTimeout = value; }
    public string NewLine { get => SerialPort.NewLine; set => SerialPort.NewLine = value; }
    public Encoding Encoding { get => SerialPort.Encoding; set => SerialPort.Encoding = value; }
    public Handshake Handshake { get => SerialPort.Handshake; set => SerialPort.Handshake = value; }
    public bool DtrEnable { get => SerialPort.DtrEnable; set => SerialPort.DtrEnable = value; }

    /// <summary>
    /// A pty has no line to hold in break: there it does nothing.
    /// </summary>
    public bool BreakState { get => pty < 0 && SerialPort.BreakState; set { if (pty < 0) SerialPort.BreakState = value; } }

    public bool IsOpen => pty >= 0 || SerialPort.IsOpen;

    /// <summary>
    /// A pty has no DSR line: there the device counts as on.
    /// </summary>
    public bool DsrHolding => pty >= 0 || SerialPort.DsrHolding;

    public int BytesToRead
    {
        get
        {
            if (pty < 0)
                return SerialPort.BytesToRead;
            Fill(0);
            return input.Count;
        }
    }

    public void OpenPort()
    {
        if (IsOpen)
            return;
        var device = DevicePath(PortName);
        if (IsPty(device))
        {
            pty = open(device, O_RDWR | O_NOCTTY | O_CLOEXEC);
            if (pty < 0)
                throw new IOException($"{PortName}: {device} cannot be opened (errno {Marshal.GetLastWin32Error()}).");
            // Raw bytes as on a serial line: no echo, no line editing (struct termios fits in the buffer).
            var termios = new byte[256];
            if (tcgetattr(pty, termios) == 0)
            {
                cfmakeraw(termios);
                tcsetattr(pty, 0, termios);
            }
        }
        else
        {
            SerialPort.PortName = device;
            SerialPort.Open();
        }
        LogAction?.Invoke($"{PortName} ({device}) opened", TraceEventType.Verbose);
    }

    public void ClosePort(bool controlKeepOpenSettings = true)
    {
        if (!IsOpen || controlKeepOpenSettings && KeepSerialPortOpen)
            return;
        if (pty >= 0)
        {
            close(pty);
            pty = -1;
            input.Clear();
        }
        else
            SerialPort.Close();
        LogAction?.Invoke($"{PortName} closed", TraceEventType.Verbose);
    }

    public void DiscardInBuffer()
    {
        if (pty < 0)
        {
            SerialPort.DiscardInBuffer();
            return;
        }
        tcflush(pty, 0);
        input.Clear();
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        if (pty < 0)
        {
            SerialPort.Write(buffer, offset, count);
            return;
        }
        var data = buffer.Skip(offset).Take(count).ToArray();
        while (data.Length > 0)
        {
            var n = (long)write(pty, data, (IntPtr)data.Length);
            if (n < 0 && Marshal.GetLastWin32Error() != EINTR)
                throw new IOException($"{PortName}: write failed (errno {Marshal.GetLastWin32Error()}).");
            data = data.Skip((int)Math.Max(n, 0)).ToArray();
        }
    }

    /// <summary>
    /// The next byte; <see cref="TimeoutException"/> when none comes within ReadTimeout.
    /// </summary>
    public int ReadByte()
    {
        if (pty < 0)
            return SerialPort.ReadByte();
        if (input.Count == 0 && !Fill(ReadTimeout))
            throw new TimeoutException();
        return input.Dequeue();
    }

    public List<int> ReadBytes(int count)
    {
        var bytes = new List<int>();
        try
        {
            while (bytes.Count < count)
                bytes.Add(ReadByte());
        }
        catch (TimeoutException ex)
        {
            throw new ReadBytesTimeoutException($"{PortName}: {bytes.Count} of {count} bytes received in time.", ex);
        }
        return bytes;
    }

    /// <summary>
    /// The bytes up to the value, which is read but not returned.
    /// </summary>
    public List<byte> ReadTo(byte value) => ReadTo(new[] { value });

    public string ReadLine()
    {
        var line = ReadTo(Encoding.GetBytes(NewLine));
        return Encoding.GetString(line.ToArray());
    }

    private List<byte> ReadTo(byte[] end)
    {
        var bytes = new List<byte>();
        while (bytes.Count < end.Length || !bytes.Skip(bytes.Count - end.Length).SequenceEqual(end))
            bytes.Add((byte)ReadByte());
        bytes.RemoveRange(bytes.Count - end.Length, end.Length);
        return bytes;
    }

    /// <summary>
    /// Waits up to timeout ms (-1: no limit) for input on the pty and queues what came.
    /// </summary>
    private bool Fill(int timeout)
    {
        var fds = new[] { new PollFd { Fd = pty, Events = 1 } };
        var watch = Stopwatch.StartNew();
        int ready;
        while ((ready = poll(fds, (IntPtr)1, timeout < 0 ? -1 : Math.Max(0, timeout - (int)watch.ElapsedMilliseconds))) < 0
            && Marshal.GetLastWin32Error() == EINTR) { }
        if (ready <= 0)
            return false;
        var n = (long)read(pty, chunk, (IntPtr)chunk.Length);
        if (n <= 0)
            throw new IOException($"{PortName}: the other end of the line is closed.");
        for (int i = 0; i < n; i++)
            input.Enqueue(chunk[i]);
        return true;
    }

    /// <summary>
    /// The serial ports of this machine. Windows answers from WMI; here they are the device files /dev/ttyS*, ttyUSB*,
    /// ttyACM* and the ports that "COMn" opens, named after their /dev/serial/by-id link (USB maker and product).
    /// </summary>
    public static List<SerialPortDTO> GetPortNamesFromWIN()
    {
        if (Environment.OSVersion.Platform != PlatformID.Unix)
            return System.IO.Ports.SerialPort.GetPortNames().Select(p => new SerialPortDTO { PortName = p, PortFriendlyName = p, PortNo = int.TryParse(p.Substring(3), out var n) ? n : 0 }).ToList();
        var coms = Enumerable.Range(1, 256).Select(n => new { n, device = RealPath(DevicePath("COM" + n)) }).Where(c => c.device != "").ToList();
        var links = Directory.Exists("/dev/serial/by-id") ? Directory.GetFiles("/dev/serial/by-id") : new string[0];
        return new[] { "ttyS*", "ttyUSB*", "ttyACM*" }.SelectMany(p => Directory.GetFiles("/dev", p)).Select(RealPath).Union(coms.Select(c => c.device))
            .Select(d => new SerialPortDTO
            {
                PortNo = coms.FirstOrDefault(c => c.device == d)?.n ?? 0,
                PortName = d,
                PortFriendlyName = Path.GetFileName(links.FirstOrDefault(l => RealPath(l) == d) ?? d)
            }).ToList();
    }

    private static string DevicePath(string portName)
    {
        var mapped = Environment.GetEnvironmentVariable("GALVIREN_" + portName?.ToUpperInvariant());
        if (!string.IsNullOrEmpty(mapped))
            return mapped;
        var com = Regex.Match(portName ?? "", "^COM([0-9]+)$", RegexOptions.IgnoreCase);
        return Environment.OSVersion.Platform == PlatformID.Unix && com.Success ? "/dev/ttyS" + (int.Parse(com.Groups[1].Value) - 1) : portName;
    }

    private static bool IsPty(string device) => RealPath(device).StartsWith("/dev/pts/");

    private static string RealPath(string path)
    {
        var resolved = new StringBuilder(4096);
        return Environment.OSVersion.Platform == PlatformID.Unix && realpath(path, resolved) != IntPtr.Zero ? resolved.ToString() : "";
    }

    private const int O_RDWR = 2, O_NOCTTY = 0x100, O_CLOEXEC = 0x80000, EINTR = 4;

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd
    {
        public int Fd;
        public short Events, Revents;
    }

    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc")] private static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc", SetLastError = true)] private static extern int poll([In, Out] PollFd[] fds, IntPtr count, int timeout);
    [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
    [DllImport("libc")] private static extern int tcflush(int fd, int queue);
    [DllImport("libc")] private static extern IntPtr realpath(string path, StringBuilder resolved);
}
