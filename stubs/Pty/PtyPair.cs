// A stand-in for a serial cable: a pseudo terminal pair (Linux). The program opens SlavePath as its serial port
// (the environment variable GALVIREN_COMn points its "COMn" there); a device stand-in talks through the master end.
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Galviren.Stubs.Pty
{
    public sealed class PtyPair : IDisposable
    {
        private readonly int master;

        public PtyPair()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY | O_CLOEXEC);
            var name = new StringBuilder(256);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0 || ptsname_r(master, name, (IntPtr)name.Capacity) != 0)
                throw new IOException("No pseudo terminal: errno " + Marshal.GetLastWin32Error());
            var termios = new byte[256];
            tcgetattr(master, termios);
            cfmakeraw(termios);
            tcsetattr(master, 0, termios);
            SlavePath = name.ToString();
        }

        /// <summary>The device file the program opens, /dev/pts/N.</summary>
        public string SlavePath { get; }

        public void Write(byte[] data)
        {
            if ((long)write(master, data, (IntPtr)data.Length) != data.Length)
                throw new IOException("pty write failed: errno " + Marshal.GetLastWin32Error());
        }

        /// <summary>Reads until count bytes have come or timeout ms have passed; returns what came.</summary>
        public byte[] Read(int count, int timeout)
        {
            var got = new List<byte>();
            var buffer = new byte[4096];
            var watch = Stopwatch.StartNew();
            while (got.Count < count && watch.ElapsedMilliseconds < timeout)
            {
                var fds = new[] { new PollFd { Fd = master, Events = 1 } };
                if (poll(fds, (IntPtr)1, (int)Math.Max(0, timeout - watch.ElapsedMilliseconds)) <= 0)
                    continue;
                if ((fds[0].Revents & 1) == 0)
                    Thread.Sleep(10); // hung up: the program has not opened its end (yet)
                else
                    got.AddRange(buffer.Take((int)Math.Max(0, (long)read(master, buffer, (IntPtr)Math.Min(buffer.Length, count - got.Count)))));
            }
            return got.ToArray();
        }

        public void Dispose() => close(master);

        private const int O_RDWR = 2, O_NOCTTY = 0x100, O_CLOEXEC = 0x80000;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int Fd;
            public short Events, Revents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int ptsname_r(int fd, StringBuilder name, IntPtr length);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int poll([In, Out] PollFd[] fds, IntPtr count, int timeout);
        [DllImport("libc")] private static extern int close(int fd);
    }
}
