// A stand-in for the Efox (ELFP) fiscal printer with its eKasa module; not the real device.
// It speaks the ELFP text lines ("cmd\tREQ\targ...\n" in, "cmd\tRES\tcode\tpar...\n" out, CP1250) over TCP on
// 127.0.0.1, and the same lines inside the RS232 link frames over a pty (AttachSerial). It keeps the printer's state:
// open receipt, VAT table, totals, journal, last receipt with UID/OKP/PKP, clock, drawer, display, location.
// The property ids 40 (NumVatRates), 80 (ProtectedStorageUsage) and 83 (MandatoryFirmwareUpdateDateTime) are the
// project's choice, shared with EfoxDriver's PropertyConst.
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Galviren.Stubs.Pty;

namespace Galviren.Stubs.Efox
{
    public class ElfpPrinter : IDisposable
    {
        public class Receipt
        {
            public int Type, No;
            public string TransId, Customer, Email, Paragon, UID, OKP, PKP;
            public DateTime Date;
            public List<string> Lines = new List<string>();
            public Dictionary<int, decimal> VatTotals = new Dictionary<int, decimal>();
            public decimal Total => VatTotals.Values.Sum() + Cash;
            public decimal Cash, Paid;
            public bool TotalDone;
        }

        static readonly Encoding Enc = Encoding.GetEncoding(1250);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const string DateFormat = "ddMMyyyyHHmmss";

        readonly object _lock = new object();
        readonly TcpListener _listener;
        readonly List<Thread> _threads = new List<Thread>();
        volatile bool _stopped;
        TimeSpan _clockOffset;
        int _printerState = 1; // MONITOR
        bool _training, _nonFiscal;
        readonly Dictionary<string, string> _failNext = new Dictionary<string, string>();

        public int Port { get; }
        /// <summary>VAT id -> (type, rate); type 1 normal, 2 non-taxable, 3 container, 4 unused, 5 simplified invoice.</summary>
        public Dictionary<int, Tuple<int, decimal?>> VatTable { get; } = new Dictionary<int, Tuple<int, decimal?>>
        {
            [1] = Tuple.Create(1, (decimal?)23m), [2] = Tuple.Create(1, (decimal?)19m), [3] = Tuple.Create(1, (decimal?)5m),
            [4] = Tuple.Create(2, (decimal?)0m), [5] = Tuple.Create(5, (decimal?)0m), [6] = Tuple.Create(3, (decimal?)0m), [7] = Tuple.Create(4, (decimal?)null),
        };
        public Dictionary<int, string> Properties { get; } = new Dictionary<int, string>
        {
            [1] = "1", [3] = "0", [4] = "0", [8] = "3.078", [9] = "2.140", [11] = "EFX0001234", [12] = "0", [13] = "0", [14] = "0",
            [15] = "42", [16] = "56", [22] = "3", [28] = "0", [29] = "0", [33] = "1", [35] = "1", [36] = "5", [37] = "0", [40] = "7",
            [48] = "100", [61] = "20", [62] = "2", [72] = "0", [79] = "1.07", [80] = "0", [81] = "127.0.0.1", [82] = "1", [83] = "00000000000000",
        };
        public Receipt Open { get; private set; }
        public Receipt Last { get; private set; }
        public List<Receipt> Receipts { get; } = new List<Receipt>();
        public List<string> Journal { get; } = new List<string>();
        public Dictionary<int, decimal> DayVatTotals { get; } = new Dictionary<int, decimal>();
        public decimal DayCashIn, DayCashOut;
        public int ZReportNo, XReportCount, CopyCount, DrawerOpenCount;
        public DateTime? DayStart;
        public string[] Display { get; } = { "", "" };
        public string[] Location { get; private set; }
        public List<string> Commands { get; } = new List<string>();

        public ElfpPrinter(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Spawn(AcceptLoop);
        }

        public DateTime Clock => DateTime.Now + _clockOffset;

        /// <summary>The next time cmd comes, it is answered with this error code (a test's own call).</summary>
        public void FailNext(string cmd, string code) { lock (_lock) _failNext[cmd] = code; }

        void Spawn(ThreadStart start)
        {
            var t = new Thread(start) { IsBackground = true };
            _threads.Add(t);
            t.Start();
        }

        void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); } catch { return; }
                Spawn(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var line = new List<byte>();
                var buffer = new byte[1024];
                try
                {
                    int n;
                    while (!_stopped && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        for (int i = 0; i < n; i++)
                        {
                            if (buffer[i] != '\n') { line.Add(buffer[i]); continue; }
                            var reply = Enc.GetBytes(Execute(Enc.GetString(line.ToArray())) + "\n");
                            line.Clear();
                            stream.Write(reply, 0, reply.Length);
                        }
                }
                catch (IOException) { }
            }
        }

        /// <summary>Executes one request line and gives the reply line (without its newline).</summary>
        public string Execute(string request)
        {
            var f = request.Split('\t');
            var cmd = f[0];
            var a = f.Skip(2).ToArray();
            lock (_lock)
            {
                Commands.Add(request);
                try
                {
                    if (_failNext.TryGetValue(cmd, out var forced))
                    {
                        _failNext.Remove(cmd);
                        throw new ElfpError(forced);
                    }
                    return string.Join("\t", new[] { cmd, "RES", "0" }.Concat(Run(cmd, a)));
                }
                catch (ElfpError e)
                {
                    return cmd + "\tRES\t" + e.Code;
                }
            }
        }

        class ElfpError : Exception
        {
            public readonly string Code;
            public ElfpError(string code) { Code = code; }
        }

        static string Arg(string[] a, int i) => i < a.Length ? a[i] : "";
        static int Int(string[] a, int i) => int.TryParse(Arg(a, i), out var v) ? v : throw new ElfpError("401");
        static decimal Dec(string[] a, int i) => decimal.TryParse(Arg(a, i), NumberStyles.Number, Inv, out var v) ? v : throw new ElfpError("214");
        static string Money(decimal d) => d.ToString("0.00", Inv);

        void Require(bool condition, string code) { if (!condition) throw new ElfpError(code); }

        IEnumerable<string> Run(string cmd, string[] a)
        {
            switch (cmd)
            {
                case "CONNECT": case "DISCONNECT": case "cP": case "pBC": case "pQRC": case "sFA": case "sPT":
                    return new string[0];
                case "gP":
                    Require(Properties.ContainsKey(Int(a, 0)), "109");
                    return new[] { a[0], Int(a, 0) == 1 ? _printerState.ToString() : Int(a, 0) == 4 ? (_training ? "1" : "0") : Properties[Int(a, 0)] };
                case "sP":
                    Require(Properties.ContainsKey(Int(a, 0)), "109");
                    Properties[Int(a, 0)] = Arg(a, 1);
                    return new string[0];
                case "gVE":
                    Require(VatTable.ContainsKey(Int(a, 0)), "217");
                    var vat = VatTable[Int(a, 0)];
                    return new[] { a[0], vat.Item1.ToString(), vat.Item2?.ToString("0.00", Inv) ?? "" };
                case "gDT":
                    switch (Int(a, 0))
                    {
                        case 4: return new[] { a[0], Clock.ToString(DateFormat) };
                        case 6: return new[] { a[0], DayStart?.ToString(DateFormat) ?? "00000000000000" };
                        case 10: return new[] { a[0], (Last?.Date ?? DateTime.MinValue).ToString(DateFormat) };
                        default: return new[] { a[0], "00000000000000" };
                    }
                case "sD":
                    Require(DateTime.TryParseExact(Arg(a, 0), DateFormat, Inv, DateTimeStyles.None, out var set), "219");
                    Require(Last == null || set >= Last.Date, "219");
                    _clockOffset = set - DateTime.Now;
                    return new string[0];
                case "gD":
                    switch (Int(a, 0))
                    {
                        case 46: return new[] { (Last?.No ?? 0).ToString() };
                        case 65: case 75: return new[] { ZReportNo.ToString() };
                        default: throw new ElfpError("109");
                    }
                case "gIR": return new[] { a[0], "", "", "", "", "0" };
                case "aIR": throw new ElfpError("109");
                case "gTS":
                    var done = Receipts.Any(r => r.TransId == Arg(a, 0) && Arg(a, 0) != "");
                    return new[] { Arg(a, 0), done ? "2" : "1" };
                case "gLRRI":
                    Require(Last != null, "109");
                    return new[] { Last.Date.ToString(DateFormat), Last.No.ToString(), "1", Last.UID, Last.OKP, Last.PKP, "0", "" };
                case "rP":
                    Open = null; _nonFiscal = false; _printerState = 1;
                    return new string[0];
                case "bT": _training = true; return new string[0];
                case "eT": _training = false; return new string[0];
                case "bNF":
                    Require(_printerState == 1, "207");
                    _nonFiscal = true; _printerState = 5;
                    return new string[0];
                case "pN":
                    Require(_nonFiscal, "207");
                    Journal.Add(Arg(a, 0));
                    return new string[0];
                case "eNF":
                    Require(_nonFiscal, "207");
                    _nonFiscal = false; _printerState = 1;
                    return new string[0];
                case "bFR":
                    Require(_printerState == 1, "207");
                    Require(Properties[13] == "0", "203");
                    Require(Properties[12] == "0", "201");
                    Open = new Receipt { Type = Int(a, 0), TransId = a.Length > 2 ? Arg(a, 2) : Arg(a, 1) };
                    _printerState = 2;
                    return new string[0];
                case "sC": OpenReceipt().Customer = Arg(a, 0) + ":" + Arg(a, 1); return new string[0];
                case "sCEA": OpenReceipt().Email = Arg(a, 0); return new string[0];
                case "sPA": OpenReceipt().Paragon = Arg(a, 0) + "/" + Arg(a, 1); return new string[0];
                case "pRM":
                    OpenReceipt().Lines.Add(Arg(a, 1));
                    return new string[0];
                case "pRI": case "pRIR":
                    {
                        var r = OpenReceipt();
                        Require(!r.TotalDone, "207");
                        var vatId = Int(a, 3);
                        Require(VatTable.ContainsKey(vatId) && VatTable[vatId].Item2 != null, "217");
                        var price = Dec(a, 1) * (cmd == "pRIR" ? -1 : 1);
                        Require(Dec(a, 2) > 0, "213");
                        r.VatTotals[vatId] = (r.VatTotals.TryGetValue(vatId, out var t) ? t : 0) + price;
                        r.Lines.Add($"{Arg(a, 0)} {Arg(a, 2)} x {Money(price)} {vatId}");
                        return new string[0];
                    }
                case "pRISPV":
                    {
                        var r = OpenReceipt();
                        var vatId = Int(a, 1);
                        Require(VatTable.ContainsKey(vatId), "217");
                        r.VatTotals[vatId] = (r.VatTotals.TryGetValue(vatId, out var t) ? t : 0) + Dec(a, 0);
                        r.Lines.Add($"Voucher {Arg(a, 2)} {Arg(a, 0)}");
                        return new string[0];
                    }
                case "pRIA":
                    {
                        var r = OpenReceipt();
                        var vatId = Int(a, 3);
                        Require(r.VatTotals.ContainsKey(vatId), "217");
                        var amount = Dec(a, 2) * (Int(a, 0) == 1 ? -1 : 1);
                        Require(r.VatTotals[vatId] + amount >= 0, "270");
                        r.VatTotals[vatId] += amount;
                        r.Lines.Add($"{(amount < 0 ? "Zlava" : "Prirazka")}{Arg(a, 1)} {Money(amount)}");
                        return new string[0];
                    }
                case "pRC":
                    {
                        var r = OpenReceipt();
                        Require(r.Type == 3 || r.Type == 4, "207");
                        r.Cash += Dec(a, 0);
                        r.Lines.Add((r.Type == 3 ? "Vklad " : "Vyber ") + Money(Dec(a, 0)));
                        return new string[0];
                    }
                case "pRT":
                    {
                        var r = OpenReceipt();
                        Require(Math.Abs(Dec(a, 0)) == Math.Abs(r.Total), "214");
                        if (Arg(a, 1) != "")
                        {
                            Require(Int(a, 2) >= 1 && Int(a, 2) <= int.Parse(Properties[36]), "229");
                            r.Paid += Dec(a, 1);
                            r.Lines.Add($"Platba {Arg(a, 2)} {Money(Dec(a, 1))}");
                        }
                        r.TotalDone = Arg(a, 1) == "" || r.Paid >= Math.Abs(r.Total);
                        return new string[0];
                    }
                case "eFR":
                    {
                        var r = OpenReceipt();
                        Require(r.TotalDone || r.Type == 3 || r.Type == 4, "207");
                        r.No = (Last?.No ?? 0) + 1;
                        r.Date = Clock;
                        // The eKasa module's answer: the document's UID and the codes computed from its content.
                        using (var sha = SHA256.Create())
                        {
                            // In eKasa, the PKP is an RSA signature made with the cash register's
                            // private key, the OKP is formed from the SHA-1 hash of that PKP, and
                            // the UID is issued by the financial administration's server when the
                            // document is sent. Here all three come from one local SHA-256 hash of
                            // the document's content, and nothing is sent anywhere.
                            var hash = sha.ComputeHash(Enc.GetBytes($"{Properties[11]}|{r.No}|{r.Date:O}|{Money(r.Total)}|{string.Join("|", r.Lines)}"));
                            var hex = string.Concat(hash.Select(b => b.ToString("x2")));
                            r.PKP = Convert.ToBase64String(hash);
                            r.OKP = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
                            r.UID = _training ? "" : "O-" + hex.Substring(40, 24).ToUpperInvariant();
                        }
                        foreach (var v in r.VatTotals)
                            DayVatTotals[v.Key] = (DayVatTotals.TryGetValue(v.Key, out var t) ? t : 0) + v.Value;
                        if (r.Type == 3) DayCashIn += r.Cash;
                        if (r.Type == 4) DayCashOut += r.Cash;
                        Journal.Add($"Doklad {r.No} {r.Date:dd.MM.yyyy HH:mm} typ {r.Type}");
                        Journal.AddRange(r.Lines);
                        Journal.Add($"Spolu {Money(r.Total)} OKP {r.OKP}");
                        Receipts.Add(r);
                        Last = r;
                        Open = null;
                        DayStart = DayStart ?? r.Date;
                        Properties[3] = "1";
                        _printerState = 1;
                        return new string[0];
                    }
                case "pRV":
                    Require(Open != null, "207");
                    Open = null; _printerState = 1;
                    return new string[0];
                case "pXR":
                    Require(_printerState == 1, "207");
                    XReportCount++;
                    Journal.Add($"X report {Money(DayVatTotals.Values.Sum())}");
                    return new string[0];
                case "pZR":
                    Require(_printerState == 1, "207");
                    ZReportNo++;
                    Journal.Add($"Z report {ZReportNo} {Money(DayVatTotals.Values.Sum())} vklad {Money(DayCashIn)} vyber {Money(DayCashOut)}");
                    DayVatTotals.Clear(); DayCashIn = DayCashOut = 0; DayStart = null;
                    Properties[3] = "0";
                    return new string[0];
                case "pDR":
                    Require(Last != null, "109");
                    Require(_printerState == 1, "207");
                    CopyCount++;
                    Journal.Add($"Kopia dokladu {Last.No}");
                    return new string[0];
                case "pR":
                    Require(_printerState == 1, "207");
                    Journal.Add($"Report {Arg(a, 0)} {Arg(a, 2)}-{Arg(a, 3)}");
                    return new string[0];
                case "oD":
                    DrawerOpenCount++;
                    Properties[72] = "1";
                    return new string[0];
                case "cD":
                    Require(Int(a, 0) >= 1 && Int(a, 0) <= 2, "106");
                    Display[Int(a, 0) - 1] = "";
                    return new string[0];
                case "dTA":
                    {
                        int row = Int(a, 0), col = Int(a, 1);
                        if (row == 0) { Display[0] = Clock.ToString("dd.MM.yyyy"); Display[1] = Clock.ToString("HH:mm"); return new string[0]; }
                        Require(row <= 2 && col >= 1 && col <= 20, "106");
                        var text = Display[row - 1].PadRight(col - 1).Substring(0, col - 1) + Arg(a, 2);
                        Display[row - 1] = text.Length > 20 ? text.Substring(0, 20) : text;
                        return new string[0];
                    }
                case "rL":
                    Require(Properties[82] == "1", "301");
                    Require(Int(a, 0) == 1 ? Arg(a, 1) != "" && Arg(a, 4) != "" : Arg(a, 6) != "", "405");
                    Location = a;
                    return new string[0];
                default:
                    throw new ElfpError("406");
            }
        }

        Receipt OpenReceipt()
        {
            Require(Open != null, "207");
            return Open;
        }

        #region RS232 link over a pty

        /// <summary>
        /// Serves the same lines over the RS232 link on the master end of the pty: frames AA DST SRC CTRL [LEN DATA] CRC,
        /// 0xAA doubled in the header, data and CRC, CRC-16 (0x1021, init 0) low byte first. This device is address linkedNo
        /// and answers to 1. corruptReplies: the first n I frames it sends are damaged on the line (their CRC no longer fits).
        /// </summary>
        public IDisposable AttachSerial(PtyPair pty, int linkedNo = 2, int corruptReplies = 0)
        {
            var link = new SerialLink();
            link.Thread = new Thread(() => SerialLoop(pty, linkedNo, corruptReplies, link)) { IsBackground = true };
            link.Thread.Start();
            return link;
        }

        /// <summary>Disposing it ends the link before the pty is closed (its descriptor may be reused at once).</summary>
        class SerialLink : IDisposable
        {
            public volatile bool Stopped;
            public Thread Thread;
            public void Dispose() { Stopped = true; Thread.Join(2000); }
        }

        public int FramesRejected;

        void SerialLoop(PtyPair pty, int linkedNo, int corrupt, SerialLink link)
        {
            int vs = 0, vr = 0;
            var input = new List<byte>();
            var output = new List<byte>();
            Func<int> next = () =>
            {
                while (!_stopped && !link.Stopped)
                {
                    var b = pty.Read(1, 200);
                    if (b.Length == 1) return b[0];
                }
                throw new ObjectDisposedException("pty");
            };
            try
            {
                while (true)
                {
                    if (next() != 0xAA) continue;
                    var raw = new List<byte>();
                    Func<int> escaped = () => { var x = next(); raw.Add((byte)x); if (x == 0xAA) raw.Add((byte)next()); return x; };
                    int dst = escaped(), src = escaped(), ctrl = escaped();
                    var data = new List<byte>();
                    if ((ctrl & 0x11) == 0x10 && (ctrl & 0x01) == 0)
                    {
                        int len = escaped();
                        while (data.Count < len - 1) data.Add((byte)escaped());
                    }
                    Func<int> unescaped = () => { var x = next(); if (x == 0xAA) next(); return x; };
                    var fcs = new[] { (byte)unescaped(), (byte)unescaped() };
                    if (dst != linkedNo || !Crc(raw).SequenceEqual(fcs)) { FramesRejected++; continue; }
                    if (ctrl == 0x93 || ctrl == 0x53) // SNRM, DISC: UA, link reset
                    {
                        vs = vr = 0; input.Clear(); output.Clear();
                        pty.Write(Frame(0x73, null));
                        continue;
                    }
                    if ((ctrl & 0x01) == 0) // I frame
                    {
                        if (((ctrl >> 1) & 7) == vr)
                        {
                            vr = (vr + 1) % 8;
                            input.AddRange(data);
                            int lf;
                            while ((lf = input.IndexOf((byte)'\n')) >= 0)
                            {
                                output.AddRange(Enc.GetBytes(Execute(Enc.GetString(input.Take(lf).ToArray())) + "\n"));
                                input.RemoveRange(0, lf + 1);
                            }
                        }
                    }
                    // The peer's N(R) acknowledges what this side sent; unacknowledged data is sent again.
                    if (output.Count > 0)
                    {
                        var chunk = output.Take(251).ToList();
                        var frame = Frame(0x10 | vr << 5 | vs << 1, chunk);
                        if (corrupt > 0) // the result code's first digit changed on the line, the CRC left as it was
                        {
                            corrupt--;
                            frame[5 + chunk.IndexOf((byte)'\t', chunk.IndexOf((byte)'\t') + 1) + 1] ^= 1;
                        }
                        else { output.RemoveRange(0, chunk.Count); vs = (vs + 1) % 8; }
                        pty.Write(frame);
                    }
                    else
                        pty.Write(Frame(0x11 | vr << 5, null));
                }
            }
            catch (ObjectDisposedException) { }
            catch (IOException) { }
        }

        static List<byte> Escape(IEnumerable<byte> bytes) => bytes.SelectMany(b => b == 0xAA ? new byte[] { 0xAA, 0xAA } : new[] { b }).ToList();

        /// <summary>A frame to the PC (address 1): LEN counts the data before escaping, the CRC is over the escaped frame.</summary>
        static byte[] Frame(int ctrl, List<byte> data)
        {
            var head = new List<byte> { 1, 2, (byte)ctrl };
            var crcInput = Escape(head.Concat(data == null ? new byte[0] : new[] { (byte)(data.Count + 1) }.Concat(data)));
            var wire = new List<byte> { 0xAA };
            wire.AddRange(Escape(head));
            if (data != null)
            {
                wire.AddRange(Escape(new[] { (byte)(data.Count + 1) }));
                wire.AddRange(Escape(data));
            }
            wire.AddRange(Escape(Crc(crcInput)));
            return wire.ToArray();
        }

        /// <summary>CRC-16, polynomial 0x1021, initial 0, no final XOR, low byte first.</summary>
        public static byte[] Crc(IEnumerable<byte> bytes)
        {
            ushort crc = 0;
            foreach (var b in bytes)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)(crc << 1 ^ 0x1021) : (ushort)(crc << 1);
            }
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        #endregion

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
        }
    }
}
