// A stand-in for a weight scale with the CAS ECR protocol (024 WeightScale), not the device. On the master end of a
// pty pair it answers ENQ with ACK (NAK while NotReady), DC1 with SOH [STX STA SIGN weight(6) unit(2) BCC ETX] EOT
// and DC2 with SOH [total price(8)] [weight block] [unit price(8)] EOT, each block "STX data BCC ETX", BCC the XOR of
// the data. STA is 'S' or 'U' (Stable), SIGN ' ', '-' or 'F' (Overload). The total is Weight x UnitPrice.
using System.Globalization;
using System.Text;
using System.Threading;
using Galviren.Stubs.Pty;

namespace Galviren.Stubs.Scale
{
    public class CasScaleStub : IDisposable
    {
        readonly PtyPair pty = new PtyPair();
        readonly Thread thread;
        volatile bool running = true;

        public CasScaleStub()
        {
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public string SlavePath => pty.SlavePath;
        public decimal Weight, UnitPrice;
        public string Unit = "kg";
        public bool Stable = true, Overload, NotReady;

        void Run()
        {
            bool asked = false;
            while (running)
            {
                var got = pty.Read(1, 200);
                if (got.Length == 0)
                    continue;
                if (got[0] == 0x05)
                {
                    asked = !NotReady;
                    pty.Write(new[] { (byte)(NotReady ? 0x15 : 0x06) });
                }
                else if ((got[0] == 0x11 || got[0] == 0x12) && asked)
                {
                    asked = false;
                    pty.Write(Frame(got[0] == 0x12));
                }
            }
        }

        byte[] Frame(bool withPrice)
        {
            string Amount(decimal value, string format, int width) => value.ToString(format, CultureInfo.InvariantCulture).PadLeft(width);
            string weight = (Stable ? "S" : "U") + (Overload ? "F" : Weight < 0 ? "-" : " ") + Amount(Math.Abs(Weight), "0.000", 6) + Unit;
            var frame = new List<byte> { 0x01 };
            if (withPrice)
                frame.AddRange(Block(Amount(Weight * UnitPrice, "0.00", 8)));
            frame.AddRange(Block(weight));
            if (withPrice)
                frame.AddRange(Block(Amount(UnitPrice, "0.00", 8)));
            frame.Add(0x04);
            return frame.ToArray();
        }

        static IEnumerable<byte> Block(string data)
        {
            var bytes = Encoding.ASCII.GetBytes(data);
            return new byte[] { 0x02 }.Concat(bytes).Concat(new[] { (byte)bytes.Aggregate(0, (x, b) => x ^ b), (byte)0x03 });
        }

        public void Dispose()
        {
            running = false;
            thread.Join(2000);
            pty.Dispose();
        }
    }
}
