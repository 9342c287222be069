// A stand-in for a serial cash drawer (013 CashDrawer), not the device. On the master end of a pty pair it takes
// the drawer pulse ESC p m t1 t2, which opens the drawer, and answers the state query DLE EOT 1 with one status
// byte: 0x12, with bit 2 (0x04) set while the drawer is open. Shut() plays the cashier closing it.
using System.Threading;
using Galviren.Stubs.Pty;

namespace Galviren.Stubs.Drawer
{
    public class CashDrawerStub : IDisposable
    {
        readonly PtyPair pty = new PtyPair();
        readonly Thread thread;
        volatile bool running = true;

        public CashDrawerStub()
        {
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public string SlavePath => pty.SlavePath;
        public volatile bool IsOpen;
        /// <summary>Drawer pulses received.</summary>
        public int Pulses;

        public void Shut() => IsOpen = false;

        void Run()
        {
            while (running)
            {
                int b = Next();
                if (b == 0x1B && Next() == 'p')
                {
                    Next(); Next(); Next(); // pin, on time, off time
                    Interlocked.Increment(ref Pulses);
                    IsOpen = true;
                }
                else if (b == 0x10 && Next() == 0x04 && Next() == 0x01)
                    pty.Write(new[] { (byte)(0x12 | (IsOpen ? 0x04 : 0)) });
            }
        }

        /// <summary>The next byte from the program, -1 once stopped.</summary>
        int Next()
        {
            while (running)
            {
                var got = pty.Read(1, 200);
                if (got.Length == 1)
                    return got[0];
            }
            return -1;
        }

        public void Dispose()
        {
            running = false;
            thread.Join(2000);
            pty.Dispose();
        }
    }
}
