/*
 * Tests GalvirenSerialPort on a pseudo-terminal pair. The port opens the pty's slave path, and the
 * test reads and writes at the other end as the device would. The tests cover a frame written and
 * a binary-plus-text reply read back, reads that time out, and when ClosePort really closes the
 * port. Each test that opens the port closes it with ClosePort(false) in a finally block, so a
 * failed assertion does not leave the pty held open.
 */
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using Galviren.Comm;
using Galviren.Stubs.Pty;
using Xunit;

namespace Galviren.Tests.Comm
{
    /// <summary>
    /// GalvirenSerialPort, the drivers' serial port, on one end of a pty pair; the test plays the device at the other.
    /// </summary>
    public class GalvirenSerialPortTests
    {
        [Fact]
        public void ConfiguredComPortOnPtyWritesFrameAndReadsReply()
        {
            using var pty = new PtyPair();
            // The port is created as "COM41", and its bytes are then expected on the pty, so the
            // port must take the device path from this variable.
            Environment.SetEnvironmentVariable("GALVIREN_COM41", pty.SlavePath);
            // Made as the drivers make it: "COM" + the configured port number.
            var port = new GalvirenSerialPort("COM41", 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 2000, NewLine = "\n" };
            port.OpenPort();
            try
            {
                var frame = new byte[] { 0xAA, 0x01, 0x0A, 0x93, 0x03 };
                port.Write(frame, 0, frame.Length);
                Assert.Equal(frame, pty.Read(frame.Length, 2000));

                // ReadByte takes the 0x06, ReadBytes(3) returns the next three bytes as ints, and
                // ReadLine reads up to the "\n" set as NewLine and drops it.
                pty.Write(new byte[] { 0x06, 0xFE, 0x00, 0x03 }.Concat(Encoding.ASCII.GetBytes("OK\t12\n")).ToArray());
                Assert.Equal(0x06, port.ReadByte());
                Assert.Equal(new List<int> { 0xFE, 0x00, 0x03 }, port.ReadBytes(3));
                Assert.Equal("OK\t12", port.ReadLine());
            }
            finally
            {
                port.ClosePort(false);
            }
        }

        [Fact]
        public void ReadWithoutReplyTimesOut()
        {
            using var pty = new PtyPair();
            var port = new GalvirenSerialPort(pty.SlavePath, 9600) { ReadTimeout = 300 };
            port.OpenPort();
            try
            {
                var watch = Stopwatch.StartNew();
                Assert.Throws<TimeoutException>(() => port.ReadByte());
                // The window around the 300 ms ReadTimeout allows for scheduling delay, but it
                // fails if the read returns at once or hangs.
                Assert.InRange(watch.ElapsedMilliseconds, 250, 2000);

                // Two bytes asked, one came: the ReadBytesTimeoutException the drivers catch, a TimeoutException.
                pty.Write(new byte[] { 0x01 });
                TimeoutException ex = Assert.Throws<GalvirenSerialPort.ReadBytesTimeoutException>(() => port.ReadBytes(2));
            }
            finally
            {
                port.ClosePort(false);
            }
        }

        [Fact]
        public void ClosePortKeepsThePortOpenOnlyWhenAskedTo()
        {
            using var pty = new PtyPair();
            var port = new GalvirenSerialPort(pty.SlavePath, 9600) { KeepSerialPortOpen = true };
            port.OpenPort();
            // With KeepSerialPortOpen set, a plain ClosePort leaves the port open. Passing false
            // closes it regardless.
            port.ClosePort();
            Assert.True(port.IsOpen);
            port.ClosePort(false);
            Assert.False(port.IsOpen);
        }
    }
}
