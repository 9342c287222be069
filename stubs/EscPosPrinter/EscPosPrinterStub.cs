// A stand-in for an ESC/POS receipt printer on raw TCP (port 9100 style); not a real printer.
// Records each connection's job (bytes, decoded text in the selected code page, commands) and
// answers the real-time status requests DLE EOT 1..4 from its state (paper, cover, cutter, drawer).
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Galviren.Stubs.EscPosPrinter
{
    public class EscPosPrinterStub : IDisposable
    {
        /// <summary>What one connection sent: raw bytes, the printed text and the commands met.</summary>
        public class Job
        {
            public List<byte> Bytes = new List<byte>();
            public StringBuilder Text = new StringBuilder();
            public List<string> Events = new List<string>();
            public override string ToString() => Text.ToString();
        }

        readonly TcpListener listener;
        readonly List<Job> jobs = new List<Job>();

        /// <summary>
        /// These flags only shape the answers of Status. With PaperEnd or CoverOpen set, the stub
        /// still takes in, records and cuts every job, whereas a real ESC/POS printer stops
        /// printing until the cause is cleared.
        /// </summary>
        public bool PaperEnd, PaperNearEnd, CoverOpen, CutterError, DrawerOpen;

        /// <summary>Number of drawer pulses (ESC p) received.</summary>
        public int DrawerPulses;

        public EscPosPrinterStub(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        int open;

        /// <summary>The jobs with any bytes received (a status-only connection counts too), once the open connections end.</summary>
        public List<Job> Jobs
        {
            get
            {
                SpinWait.SpinUntil(() => Volatile.Read(ref open) == 0 && !listener.Pending(), 3000);
                lock (jobs) return jobs.Where(j => j.Bytes.Count > 0).ToList();
            }
        }

        public void Clear() { lock (jobs) jobs.Clear(); DrawerPulses = 0; }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    Interlocked.Increment(ref open);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            var job = new Job();
            lock (jobs) jobs.Add(job);
            using (client)
            {
                var stream = client.GetStream();
                var parser = new Parser(job, this, b => stream.Write(new[] { b }, 0, 1));
                var buffer = new byte[4096];
                try
                {
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        lock (job)
                            for (int i = 0; i < n; i++)
                                parser.Feed(buffer[i]);
                }
                catch (IOException) { }
                finally { Interlocked.Decrement(ref open); }
            }
        }

        /// <summary>Status byte n of DLE EOT n (fixed bits 1 and 4 set).</summary>
        public byte Status(int n)
        {
            int b = 0x12;
            switch (n)
            {
                case 1: b |= DrawerOpen ? 0x04 : 0; b |= PaperEnd || CoverOpen || CutterError ? 0x08 : 0; break;
                case 2: b |= CoverOpen ? 0x04 : 0; b |= PaperEnd ? 0x20 : 0; b |= CutterError ? 0x40 : 0; break;
                case 3: b |= CutterError ? 0x08 : 0; break;
                case 4: b |= PaperNearEnd ? 0x0C : 0; b |= PaperEnd ? 0x60 : 0; break;
            }
            return (byte)b;
        }

        /// <summary>Printer code tables of ESC t n and their Windows code pages.</summary>
        static readonly Dictionary<int, int> CodeTables = new Dictionary<int, int>
        {
            { 0, 437 }, { 5, 865 }, { 16, 1252 }, { 17, 866 }, { 18, 852 }, { 19, 858 }, { 34, 855 }, { 45, 1250 }, { 46, 1251 }
        };

        /// <summary>A byte-by-byte ESC/POS reader: collects what a command needs, then acts on it.</summary>
        class Parser
        {
            readonly Job job;
            readonly EscPosPrinterStub printer;
            readonly Action<byte> answer;
            readonly List<byte> cmd = new List<byte>();
            readonly List<byte> text = new List<byte>();
            Encoding encoding = Encoding.GetEncoding(437);

            public Parser(Job job, EscPosPrinterStub printer, Action<byte> answer)
            {
                this.job = job;
                this.printer = printer;
                this.answer = answer;
            }

            public void Feed(byte b)
            {
                job.Bytes.Add(b);
                // Control bytes below 0x20 other than LF, ESC, GS and DLE are dropped here without
                // any effect. A real printer acts on some of them, for example moving to the next
                // tab stop on HT.
                if (cmd.Count == 0 && b != 0x1B && b != 0x1D && b != 0x10)
                {
                    if (b == 0x0A) { FlushText(); job.Text.Append('\n'); }
                    else if (b >= 0x20) text.Add(b);
                    return;
                }
                cmd.Add(b);
                if (Complete())
                {
                    Execute();
                    cmd.Clear();
                }
            }

            void FlushText()
            {
                job.Text.Append(encoding.GetString(text.ToArray()).TrimEnd());
                text.Clear();
            }

            int Arg(int i) => cmd.Count > i ? cmd[i] : -1;

            /// <summary>Whether the bytes in cmd form a whole command.</summary>
            bool Complete()
            {
                int n = cmd.Count;
                if (n < 2) return false;
                switch (cmd[0])
                {
                    // Any byte after DLE is taken as a three-byte DLE EOT n and answered with a
                    // status byte. A real printer also has DLE DC4, which is five bytes long, so
                    // this stub misreads it and the bytes after it.
                    case 0x10: return n == 3; // DLE EOT n
                    case 0x1B:
                        switch (cmd[1])
                        {
                            case (byte)'@': case (byte)'E': case (byte)'F': case (byte)'i': case (byte)'m': case 0: case 1: return true;
                            case (byte)'p': return n == 5;
                            case 30: return n == 4;
                            default: return n == 3;
                        }
                    case 0x1D:
                        switch (cmd[1])
                        {
                            case (byte)'(': return n >= 5 && n == 5 + cmd[3] + cmd[4] * 256;
                            // Only the NUL-terminated form of GS k (m 0 to 6) is recognised. In
                            // the form with m 65 to 73, a length byte gives the data size and no
                            // NUL follows, so a real printer reads exactly that many bytes. This
                            // check instead keeps waiting for a zero byte and swallows the
                            // following bytes as barcode data.
                            case (byte)'k': return n >= 4 && cmd[n - 1] == 0;
                            case (byte)'V': return n >= 3 && (cmd[2] == 65 || cmd[2] == 66 ? n == 4 : n == 3);
                            default: return n == 3;
                        }
                }
                return true;
            }

            void Execute()
            {
                if (cmd[0] == 0x10)
                {
                    job.Events.Add($"status {cmd[2]}");
                    answer(printer.Status(cmd[2]));
                    return;
                }
                FlushText();
                char c = (char)cmd[1];
                if (cmd[0] == 0x1B)
                {
                    switch (c)
                    {
                        case '@': job.Events.Add("init"); break;
                        case 't':
                            int cp = CodeTables.TryGetValue(Arg(2), out var page) ? page : 437;
                            encoding = Encoding.GetEncoding(cp);
                            job.Events.Add($"codepage {cp}");
                            break;
                        case '!': job.Events.Add($"mode {Arg(2)}"); break;
                        case 'a': job.Events.Add($"align {Arg(2)}"); break;
                        case 'p':
                            printer.DrawerPulses++;
                            job.Events.Add($"drawer {Arg(2)} {Arg(3)} {Arg(4)}");
                            break;
                        case 'i': case 'm': job.Events.Add("cut"); break;
                        default: job.Events.Add($"esc {(int)c} {Arg(2)}"); break;
                    }
                }
                else
                {
                    switch (c)
                    {
                        case 'V': job.Events.Add("cut"); break;
                        case 'k':
                            job.Events.Add($"barcode {Arg(2)} {Encoding.ASCII.GetString(cmd.Skip(3).Take(cmd.Count - 4).ToArray())}");
                            break;
                        case '(':
                            // GS ( k: QR functions (store data is fn 80, print 81); GS ( L: graphics (logo).
                            if (Arg(2) == 'k' && Arg(6) == 80)
                                job.Events.Add($"qr {Encoding.ASCII.GetString(cmd.Skip(8).ToArray())}");
                            else if (Arg(2) == 'k' && Arg(6) == 81)
                                job.Events.Add("qr print");
                            else if (Arg(2) == 'L')
                                job.Events.Add("logo");
                            break;
                        default: job.Events.Add($"gs {(int)c} {Arg(2)}"); break;
                    }
                }
            }
        }

        public void Dispose() => listener.Stop();
    }
}
