// A stand-in for a serial barcode scanner (025 Scanner), not the device: each Scan(code) sends the code's characters
// ended by CR LF on the master end of a pty pair, as a scanner in serial mode does.
using System.Text;
using Galviren.Stubs.Pty;

namespace Galviren.Stubs.Scanner
{
    public class ScannerStub : IDisposable
    {
        readonly PtyPair pty = new PtyPair();

        public string SlavePath => pty.SlavePath;

        public void Scan(string code) => pty.Write(Encoding.ASCII.GetBytes(code + "\r\n"));

        public void Dispose() => pty.Dispose();
    }
}
