// A stand-in for the BOWA Pegas eKasa register behind its service; not the real device.
// It speaks the framed link over TCP on 127.0.0.1: in 1C DN cmd (arg 00)* 04 XOR, out ACK (06), NAK (15) + error code,
// or 3A n data(n+1) 04 XOR with ';' fields in CP852, which the PC confirms with ETX (03) or asks again with NAK.
// The command codes are the project's own set, shared with PegasEKasa.PegasCommand (the register's are not known).
// It keeps the register's state: open receipt, documents with UID/OKP, day totals and closings, cash in/out, drawer,
// display, clock, paper, training mode and documents not yet sent to eKasa.
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Galviren.Stubs.Pegas
{
    public class PegasRegister : IDisposable
    {
        public class Document
        {
            public int No;
            /// <summary>1 receipt, 2 text document, 3 cash in, 4 cash out.</summary>
            public int Kind;
            public DateTime Date;
            public string UID = "", OKP = "";
            public List<string> Lines = new List<string>();
            public Dictionary<decimal, decimal> VatTotals = new Dictionary<decimal, decimal>();
            public Dictionary<int, decimal> Payments = new Dictionary<int, decimal>();
            public decimal Total => VatTotals.Values.Sum();
            public decimal Paid => Payments.Values.Sum();
        }

        const byte ACK = 0x06, NAK = 0x15, EOT = 0x04, FS = 0x1C, DATA = 0x3A;
        const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        static readonly Encoding Enc = Encoding.GetEncoding(852);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly decimal[] VatRates = { 23m, 19m, 5m, 0m };

        readonly object _lock = new object();
        readonly TcpListener _listener;
        readonly List<Thread> _threads = new List<Thread>();
        readonly Dictionary<int, int> _failNext = new Dictionary<int, int>();
        volatile bool _stopped;
        TimeSpan _clockOffset;
        DateTime? _lastDayReport;

        public int Port { get; }
        public int DeviceNo { get; set; } = 1;
        public string CashRegisterCode { get; set; } = "88812345678900001";
        public bool PaperOut, DrawerOpen, Training, Offline;
        public Document Open { get; private set; }
        public Document Last => Documents.LastOrDefault();
        public List<Document> Documents { get; } = new List<Document>();
        public Dictionary<decimal, decimal> DayVatTotals { get; } = new Dictionary<decimal, decimal>();
        public decimal DayCashIn, DayCashOut;
        public int DayReportNo, XReportCount, MonthReportCount, CopyCount, DrawerOpenCount, Unsent;
        public string[] Display { get; } = { "", "" };
        /// <summary>Data replies to send with a wrong checksum (the PC must ask again), and frames refused for theirs.</summary>
        public int CorruptReplies, FramesRejected;

        public PegasRegister(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Spawn(AcceptLoop);
        }

        public DateTime Clock => DateTime.Now + _clockOffset;

        /// <summary>The next time the command code comes, it is refused with this error code (a test's own call).</summary>
        public void FailNext(int command, int code) { lock (_lock) _failNext[command] = code; }

        void Spawn(ThreadStart start)
        {
            var t = new Thread(start) { IsBackground = true };
            lock (_threads) _threads.Add(t);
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
                try
                {
                    byte[] lastData = null;
                    Func<int> next = () => stream.ReadByte() is int b && b >= 0 ? b : throw new IOException("closed");
                    while (!_stopped)
                    {
                        int first = next();
                        if (first == NAK && lastData != null)
                        {
                            stream.Write(lastData, 0, lastData.Length);
                            continue;
                        }
                        if (first != FS)
                            continue; // ETX after a data reply, or noise
                        var frame = new List<byte> { FS };
                        int b;
                        while ((b = next()) != EOT)
                            frame.Add((byte)b);
                        frame.Add(EOT);
                        int sum = next();
                        byte[] reply;
                        lock (_lock)
                        {
                            if (frame[1] != DeviceNo)
                                continue;
                            if (Xor(frame) != sum)
                            {
                                FramesRejected++;
                                reply = new byte[] { NAK, 0x41 };
                            }
                            else
                                reply = Execute(frame[2], Args(frame.Skip(3).Take(frame.Count - 4).ToArray()));
                        }
                        lastData = reply[0] == DATA ? reply : null;
                        if (lastData != null && CorruptReplies > 0)
                        {
                            CorruptReplies--;
                            reply = reply.ToArray();
                            reply[reply.Length - 1] ^= 0xFF;
                        }
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        static int Xor(IEnumerable<byte> data) => data.Aggregate(0, (a, b) => a ^ b);

        static string[] Args(byte[] data)
        {
            var args = new List<string>();
            int start = 0;
            for (int i = 0; i < data.Length; i++)
                if (data[i] == 0)
                {
                    args.Add(Enc.GetString(data, start, i - start));
                    start = i + 1;
                }
            return args.ToArray();
        }

        class RegisterError : Exception
        {
            public readonly int Code;
            public RegisterError(int code) { Code = code; }
        }

        /// <summary>Executes one command: ACK, NAK + code, or a data frame.</summary>
        byte[] Execute(int cmd, string[] a)
        {
            try
            {
                if (_failNext.TryGetValue(cmd, out var forced))
                {
                    _failNext.Remove(cmd);
                    throw new RegisterError(forced);
                }
                var fields = Run(cmd, a);
                if (fields == null)
                    return new[] { ACK };
                var payload = Enc.GetBytes(string.Join(";", new[] { cmd.ToString(), Clock.ToString(DateFormat, Inv), Unsent.ToString() }.Concat(fields)));
                var frame = new List<byte> { DATA, (byte)(payload.Length - 1) };
                frame.AddRange(payload);
                frame.Add(EOT);
                frame.Add((byte)Xor(frame));
                return frame.ToArray();
            }
            catch (RegisterError e)
            {
                return new[] { NAK, (byte)e.Code };
            }
        }

        static void Require(bool condition, int code) { if (!condition) throw new RegisterError(code); }
        static string Arg(string[] a, int i) { Require(i < a.Length, 0x20); return a[i]; }
        static int Int(string[] a, int i) => int.TryParse(Arg(a, i), out var v) ? v : throw new RegisterError(0x60);
        static decimal Dec(string[] a, int i) => decimal.TryParse(Arg(a, i), NumberStyles.Number, Inv, out var v) ? v : throw new RegisterError(0x60);
        static string Money(decimal d) => d.ToString("0.00", Inv);

        string[] Run(int cmd, string[] a)
        {
            switch (cmd)
            {
                case 0x20: // status
                    return new[] { PaperOut ? "0" : "1", DrawerOpen ? "1" : "0", Training ? "1" : "0", Open != null ? "1" : "0",
                        (Last?.No ?? 0).ToString(), (Last?.Date ?? Clock).ToString(DateFormat, Inv), CashRegisterCode, "2.05" };
                case 0x21: // set clock
                    Require(DateTime.TryParseExact(Arg(a, 0), DateFormat, Inv, DateTimeStyles.None, out var set), 0x42);
                    _clockOffset = set - DateTime.Now;
                    return null;
                case 0x30: // begin receipt
                    Require(Open == null, 0x34);
                    Require(Int(a, 0) == 1 || Int(a, 0) == 2, 0x60);
                    Open = new Document { Kind = Int(a, 0) };
                    return null;
                case 0x31: // item
                {
                    Require(Open?.Kind == 1 && Open.Payments.Count == 0, 0x34);
                    decimal quantity = Dec(a, 1), unitPrice = Dec(a, 2), vat = Dec(a, 3);
                    int kind = Int(a, 4);
                    Require(VatRates.Contains(vat) && quantity > 0 && unitPrice >= 0 && kind >= 0 && kind <= 2, 0x60);
                    Require(Arg(a, 0).Length > 0 && Arg(a, 0).All(c => !char.IsControl(c)), 0x28);
                    decimal line = Math.Round(quantity * unitPrice, 2, MidpointRounding.AwayFromZero) * (kind == 0 ? 1 : -1);
                    Open.VatTotals[vat] = Open.VatTotals.TryGetValue(vat, out var t) ? t + line : line;
                    Open.Lines.Add($"{Arg(a, 0)} {quantity.ToString("0.###", Inv)} x {Money(unitPrice)} = {Money(line)} ({vat.ToString("0", Inv)}%)");
                    return null;
                }
                case 0x32: // text
                    Require(Open != null, 0x34);
                    Open.Lines.Add(Arg(a, 0));
                    return null;
                case 0x33: // payment
                {
                    Require(Open?.Kind == 1, 0x34);
                    int medium = Int(a, 0);
                    decimal amount = Dec(a, 1);
                    Require(medium >= 1 && medium <= 5, 0x22);
                    Require(amount > 0, 0x26);
                    // Only cash gives change back.
                    Require(medium == 1 || Open.Paid + amount <= Open.Total, 0x2A);
                    Open.Payments[medium] = Open.Payments.TryGetValue(medium, out var p) ? p + amount : amount;
                    return null;
                }
                case 0x34: // close receipt
                    Require(Open != null, 0x34);
                    Require(Open.Kind == 2 || Open.Total > 0 && Open.Paid >= Open.Total, 0x23);
                    var doc = Open;
                    Open = null;
                    if (doc.Kind == 1)
                        foreach (var v in doc.VatTotals)
                            DayVatTotals[v.Key] = (DayVatTotals.TryGetValue(v.Key, out var d) ? d : 0) + v.Value;
                    return Register(doc);
                case 0x35: // cancel receipt
                    Open = null;
                    return null;
                case 0x40:
                    Require(Open == null, 0x34);
                    XReportCount++;
                    return null;
                case 0x41: // day report
                {
                    Require(Open == null, 0x34);
                    Require(Int(a, 0) >= 1 && Int(a, 0) <= 4, 0x60);
                    Require(_lastDayReport != Clock.Date, 0x65);
                    _lastDayReport = Clock.Date;
                    var total = DayVatTotals.Values.Sum();
                    DayVatTotals.Clear();
                    DayCashIn = DayCashOut = 0;
                    return new[] { (++DayReportNo).ToString(), Money(total) };
                }
                case 0x42:
                    Require(Open == null, 0x34);
                    Require(DateTime.TryParseExact(Arg(a, 0), "MM.yyyy", Inv, DateTimeStyles.None, out _), 0x42);
                    MonthReportCount++;
                    return null;
                case 0x50: // cash in
                case 0x51: // cash out
                {
                    Require(Open == null, 0x34);
                    decimal amount = Dec(a, 0);
                    Require(amount > 0, 0x26);
                    if (cmd == 0x50) DayCashIn += amount; else DayCashOut += amount;
                    var cash = new Document { Kind = cmd == 0x50 ? 3 : 4 };
                    cash.Lines.Add($"{Arg(a, 1)} {Money(amount)}");
                    cash.Payments[1] = cmd == 0x50 ? amount : -amount;
                    return Register(cash);
                }
                case 0x60:
                    DrawerOpen = true;
                    DrawerOpenCount++;
                    return null;
                case 0x61:
                    Require(Int(a, 0) == 1 || Int(a, 0) == 2, 0x60);
                    Require(Arg(a, 1).Length <= 20, 0x21);
                    Display[Int(a, 0) - 1] = Arg(a, 1);
                    return null;
                case 0x62:
                    Display[0] = Display[1] = "";
                    return null;
                case 0x70:
                    Require(Open == null && Last != null, 0x34);
                    CopyCount++;
                    return null;
                case 0x71: // send stored documents
                    Require(!Offline, 0x40);
                    foreach (var stored in Documents.Where(x => x.Kind != 2 && x.UID == ""))
                        stored.UID = NewUid();
                    Unsent = 0;
                    return null;
                default:
                    throw new RegisterError(0x34);
            }
        }

        /// <summary>Numbers and stores the document; a fiscal one gets its OKP, and a UID when eKasa answers (online).</summary>
        string[] Register(Document doc)
        {
            doc.No = (Last?.No ?? 0) + 1;
            doc.Date = Clock;
            if (doc.Kind != 2)
            {
                using (var sha = SHA256.Create())
                {
                    // The OKP here is the first 20 bytes of a SHA-256 over the register code,
                    // document number, time and total, written as five groups of 8 hex digits.
                    // eKasa instead derives the OKP by signing the document data with the
                    // register's private key and hashing that signature with SHA-1. This stub
                    // signs nothing, so its OKP values match eKasa's only in form.
                    var hex = string.Concat(sha.ComputeHash(Enc.GetBytes($"{CashRegisterCode};{doc.No};{doc.Date:yyyyMMddHHmmss};{Money(doc.Total)}")).Take(20).Select(x => x.ToString("x2")));
                    doc.OKP = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
                }
                if (Offline) Unsent++; else doc.UID = NewUid();
            }
            Documents.Add(doc);
            return new[] { doc.No.ToString(), doc.Date.ToString(DateFormat, Inv), doc.UID, doc.OKP };
        }

        static string NewUid() => "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant();

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
        }
    }
}
