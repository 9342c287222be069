// A stand-in for the FiskalPRO fiscal printer (eKasa, with its card terminal for the PT mode); not the real device.
// It speaks the framed native protocol over TCP on 127.0.0.1, and over a pty for the serial mode (AttachSerial):
// a request 01 01 lenHi lenLo data XOR(data), a reply lenHi lenLo data XOR(data), CP1250. The command set is this
// project's own, the one documented in FiskalPRODriver; a reply is OK (0x06), one status byte of the driver's
// status table, or TAB-separated fields. A frame whose checksum does not match is answered 0x04 (communication error).
// It keeps the device's state: open document, VAT table, day totals, documents with UID/OKP, Z report number,
// clock, drawer, display, location, and the card terminal's balance and batch.
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Galviren.Stubs.Pty;
using Newtonsoft.Json.Linq;

namespace Galviren.Stubs.FiskalPRO
{
    /// <summary>
    /// Emulates a framed fiscal printer on loopback TCP, with one thread per connection, and on a
    /// pty through AttachSerial; all links share one device state under _lock. Serve reads a frame
    /// and may flip one bit to imitate line noise. It then checks the XOR checksum and passes the
    /// TAB-split text to Execute. Execute first answers any FailNext code and otherwise dispatches
    /// in Run. A sale goes FTOPEN, then FTITEM, FTDISC, FTTEXT or FTPAY, then FTCLOSE. Close checks
    /// items and payment, adds to the day totals, numbers the document and, with EKasa set, stamps
    /// UID and OKP. FTZREP clears those day totals.
    /// </summary>
    public class FiskalPROPrinter : IDisposable
    {
        public class Document
        {
            public int Type, No;
            public DateTime Date;
            public string UID, OKP;
            public List<string> Lines = new List<string>();
            public Dictionary<decimal, decimal> VatTotals = new Dictionary<decimal, decimal>();
            public Dictionary<int, decimal> Payments = new Dictionary<int, decimal>();
            public decimal Total => VatTotals.Values.Sum();
        }

        public const byte Ok = 0x06, CommError = 0x04, NotAllowed = 0x0C, ZReportDone = 0x0E, PaymentError = 0x0F,
            BadVat = 0x1B, NoDocument = 0xB5, NoItems = 0xB9;
        static readonly Encoding Enc = Encoding.GetEncoding(1250);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const string DateFormat = "ddMMyyyyHHmmss";

        readonly object _lock = new object();
        readonly TcpListener _listener;
        readonly List<Thread> _threads = new List<Thread>();
        volatile bool _stopped;
        TimeSpan _clockOffset;
        int _lastNo, _seq;
        string _damageRequest, _damageReply;
        readonly Dictionary<string, byte> _failNext = new Dictionary<string, byte>();

        public int Port { get; }
        /// <summary>1 ECR, 2 FP, 3 PT.</summary>
        public int Mode = 2;
        public bool EKasa = true, TestMode, PaperOut, DrawerOpen;
        public string SerialNo = "FP0012345", Firmware = "3.12", Protocol = "2.1";
        public List<decimal> VatRates { get; } = new List<decimal> { 23m, 19m, 5m, 0m };
        public Document Open { get; private set; }
        public Document Last { get; private set; }
        public List<Document> Documents { get; } = new List<Document>();
        public List<string> Journal { get; } = new List<string>();
        public Dictionary<decimal, decimal> DayVatTotals { get; } = new Dictionary<decimal, decimal>();
        public decimal DayCashIn, DayCashOut;
        public int ZReportNo, XReportCount, CopyCount, DrawerOpenCount, Unsent, FramesRejected;
        public string[] Display { get; } = { "", "" };
        public string[] Location { get; private set; }
        /// <summary>What the card still covers; a payment above it is declined.</summary>
        public decimal CardBalance = 100m;
        public List<decimal> CardBatch { get; } = new List<decimal>();

        public FiskalPROPrinter(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Spawn(AcceptLoop);
        }

        public DateTime Clock => DateTime.Now + _clockOffset;

        /// <summary>The next time cmd comes, it is answered with this status code (a test's own call).</summary>
        public void FailNext(string cmd, byte code) { lock (_lock) _failNext[cmd] = code; }

        /// <summary>Line noise: one bit of the next cmd request's data, or of the checksum of the reply to it, is flipped.</summary>
        public void DamageNextRequest(string cmd) { lock (_lock) _damageRequest = cmd; }
        public void DamageNextReply(string cmd) { lock (_lock) _damageReply = cmd; }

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
                Spawn(() =>
                {
                    using (client)
                    using (var stream = client.GetStream())
                        try { Serve(n => ReadExactly(stream, n), data => stream.Write(data, 0, data.Length), () => _stopped); }
                        catch (IOException) { }
                });
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            for (int got = 0, n; got < count; got += n)
                if ((n = stream.Read(data, got, count - got)) <= 0)
                    return null;
            return data;
        }

        /// <summary>Serves the frames of one link until it ends.</summary>
        void Serve(Func<int, byte[]> read, Action<byte[]> write, Func<bool> stopped)
        {
            while (!stopped())
            {
                var start = read(1);
                if (start == null)
                    return;
                if (start[0] != 0x01)
                    continue;
                var header = read(3);
                if (header == null)
                    return;
                if (header[0] != 0x01)
                    continue;
                var data = read(header[1] * 256 + header[2]);
                var crc = read(1);
                if (data == null || crc == null)
                    return;
                var frame = new List<byte>();
                lock (_lock)
                {
                    var text = Enc.GetString(data);
                    bool damageReply = _damageReply != null && text.StartsWith(_damageReply);
                    if (_damageRequest != null && text.StartsWith(_damageRequest))
                    {
                        data[0] ^= 0x20;
                        _damageRequest = null;
                    }
                    byte[] reply;
                    if (Xor(data) != crc[0])
                    {
                        FramesRejected++;
                        reply = new[] { CommError };
                    }
                    else
                        reply = Execute(text);
                    frame.Add((byte)(reply.Length / 256));
                    frame.Add((byte)(reply.Length % 256));
                    frame.AddRange(reply);
                    frame.Add((byte)(Xor(reply) ^ (damageReply ? 0xFF : 0)));
                    if (damageReply)
                        _damageReply = null;
                }
                write(frame.ToArray());
            }
        }

        static byte Xor(byte[] data) => data.Aggregate((byte)0, (a, b) => (byte)(a ^ b));

        byte[] Fields(params object[] fields) => Enc.GetBytes(string.Join("\t", fields.Select(f => f is decimal d ? d.ToString(Inv) : f is DateTime t ? t.ToString(DateFormat, Inv) : f)));

        static decimal Dec(string value) => decimal.Parse(value, NumberStyles.Number, Inv);

        byte[] Execute(string request)
        {
            var p = request.Split('\t');
            var cmd = p[0].StartsWith("FRLOC") ? "FRLOC" : p[0];
            if (_failNext.TryGetValue(cmd, out var failure))
            {
                _failNext.Remove(cmd);
                return new[] { failure };
            }
            byte code = Run(cmd, p, out var fields);
            return fields != null ? Fields(fields) : new[] { code };
        }

        byte Run(string cmd, string[] p, out object[] fields)
        {
            fields = null;
            switch (cmd)
            {
                case "FRLOC":
                    var value = Read(int.Parse(p[0].Substring(5), Inv));
                    if (value == null)
                        return NotAllowed;
                    fields = new object[] { $"Loc:'{value}'" };
                    return Ok;
                case "FTOPEN":
                    if (Open != null)
                        return NotAllowed;
                    Open = new Document { Type = int.Parse(p[1], Inv) };
                    return Ok;
                case "FTITEM":
                case "FTDISC":
                    if (Open == null || Open.Type == 1)
                        return NotAllowed;
                    var vat = cmd == "FTITEM" ? p[4] : p[3];
                    if (vat.Length == 0 || !VatRates.Contains(Dec(vat)))
                        return BadVat;
                    var amount = cmd == "FTITEM" ? Math.Round(Dec(p[2]) * Dec(p[3]), 2) : -Dec(p[2]);
                    Open.VatTotals[Dec(vat)] = Open.VatTotals.TryGetValue(Dec(vat), out var sum) ? sum + amount : amount;
                    Open.Lines.Add($"{p[1]} {amount.ToString(Inv)} {Dec(vat).ToString(Inv)}%");
                    return Ok;
                case "FTTEXT":
                    if (Open == null)
                        return NotAllowed;
                    Open.Lines.Add(p[1]);
                    return Ok;
                case "FTPAY":
                    if (Open == null || Open.Type == 1)
                        return NotAllowed;
                    int medium = int.Parse(p[1], Inv);
                    Open.Payments[medium] = (Open.Payments.TryGetValue(medium, out var paid) ? paid : 0) + Dec(p[2]);
                    Open.Lines.Add($"Platba {medium} {Dec(p[2]).ToString(Inv)}");
                    return Ok;
                case "FTCANCEL":
                    Open = null;
                    return Ok;
                case "FTCLOSE":
                    return Close(out fields);
                case "FTCASH":
                    if (Open != null)
                        return NotAllowed;
                    Open = new Document { Type = p[1] == "1" ? 3 : 4, Lines = { p[3] } };
                    Open.Payments[0] = Dec(p[2]);
                    return Close(out fields);
                case "FTGETPRN":
                    int no = int.Parse(p[1], Inv);
                    var copy = no == 0 ? Last : Documents.FirstOrDefault(d => d.No == no);
                    if (copy == null)
                        return NoDocument;
                    CopyCount++;
                    Journal.Add($"Kópia dokladu {copy.No}");
                    return Ok;
                case "FTXREP":
                    if (Open != null)
                        return NotAllowed;
                    XReportCount++;
                    Journal.Add($"X report {DayVatTotals.Values.Sum().ToString(Inv)}");
                    return Ok;
                case "FTZREP":
                    if (Open != null)
                        return NotAllowed;
                    if (DayVatTotals.Count == 0 && DayCashIn == 0 && DayCashOut == 0)
                        return ZReportDone;
                    ZReportNo++;
                    Journal.Add($"Z report {ZReportNo} typ {p[1]} {DayVatTotals.Values.Sum().ToString(Inv)}");
                    DayVatTotals.Clear();
                    DayCashIn = DayCashOut = 0;
                    fields = new object[] { ZReportNo, Clock };
                    return Ok;
                case "FTTIME":
                    if (Open != null)
                        return NotAllowed;
                    _clockOffset = DateTime.ParseExact(p[1], DateFormat, Inv) - DateTime.Now;
                    return Ok;
                case "FTDRAWER":
                    DrawerOpen = true;
                    DrawerOpenCount++;
                    return Ok;
                case "FTDISP":
                    int line = int.Parse(p[1], Inv);
                    if (line < 0 || line > 2)
                        return NotAllowed;
                    if (line == 0)
                        Display[0] = Display[1] = "";
                    else
                        Display[line - 1] = p[2];
                    return Ok;
                case "FTDISPJ":
                    var payload = JObject.Parse(p[1])["payload"];
                    var item = payload["items"].LastOrDefault();
                    Display[0] = item == null ? "" : $"{item["n"]} {item["p"]}";
                    Display[1] = (string)payload["total"];
                    return Ok;
                case "FTLOC":
                    if (!EKasa)
                        return NotAllowed;
                    Location = p.Skip(1).ToArray();
                    return Ok;
                case "FTSEND":
                    Unsent = 0;
                    return Ok;
                case "FTPAYCARD":
                    return Pay(int.Parse(p[1], Inv), Dec(p[2]), out fields);
                case "FTPAYREP":
                    fields = new object[] { CardBatch.Count, CardBatch.Sum() };
                    if (p[1] == "0")
                        CardBatch.Clear();
                    return Ok;
                case "FTPAYTEST":
                    return Ok;
                default:
                    return NotAllowed;
            }
        }

        string Read(int location)
        {
            switch (location)
            {
                case 1: return SerialNo;
                case 2: return Protocol;
                case 3: return Mode.ToString(Inv);
                case 4: return EKasa ? "1" : "0";
                case 5: return _lastNo.ToString(Inv);
                case 6: return (Last?.Date ?? DateTime.MinValue).ToString(DateFormat, Inv);
                case 7: return DrawerOpen ? "1" : "0";
                case 8: return TestMode ? "1" : "0";
                case 9: return Unsent.ToString(Inv);
                case 10: return Clock.ToString(DateFormat, Inv);
                case 11: return Firmware;
                case 12: return PaperOut ? "1" : "0";
                default: return null;
            }
        }

        /// <summary>Ends the open document: checks it is paid, numbers it and, on an eKasa device, registers it (UID, OKP).</summary>
        byte Close(out object[] fields)
        {
            fields = null;
            var doc = Open;
            if (doc == null)
                return NotAllowed;
            if (doc.Type == 1)
            {
                Journal.AddRange(doc.Lines);
                Open = null;
                fields = new object[] { 0, Clock, "", "" };
                return Ok;
            }
            if (doc.Type != 3 && doc.Type != 4)
            {
                if (doc.VatTotals.Count == 0)
                    return NoItems;
                if (doc.Payments.Count == 0)
                    doc.Payments[0] = doc.Total;
                if (doc.Payments.Values.Sum() < doc.Total)
                    return PaymentError;
                foreach (var vat in doc.VatTotals)
                    DayVatTotals[vat.Key] = (DayVatTotals.TryGetValue(vat.Key, out var sum) ? sum : 0) + vat.Value;
            }
            else if (doc.Type == 3)
                DayCashIn += doc.Payments[0];
            else
                DayCashOut += doc.Payments[0];
            doc.No = ++_lastNo;
            doc.Date = Clock;
            if (EKasa)
            {
                // The OKP here is a plain SHA-1 of serial number, document number, time and paid
                // sum; under eKasa the OKP is a hash of a signature made with the cash register's
                // private key, so these values only look like real ones.
                using (var sha = SHA1.Create())
                {
                    var hash = sha.ComputeHash(Enc.GetBytes($"{SerialNo};{doc.No};{doc.Date.ToString(DateFormat, Inv)};{doc.Payments.Values.Sum().ToString(Inv)}"));
                    var hex = string.Concat(hash.Take(20).Select(b => b.ToString("X2")));
                    doc.OKP = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
                }
                // The UID is made up locally from a new GUID on every close, even with no network;
                // under eKasa it is issued by the financial administration's server on
                // registration, and a document kept offline has none.
                doc.UID = "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            }
            Journal.AddRange(doc.Lines);
            Journal.Add($"Doklad {doc.No} {doc.UID}");
            Documents.Add(doc);
            Last = doc;
            Open = null;
            fields = new object[] { doc.No, doc.Date, doc.UID ?? "", doc.OKP ?? "" };
            return Ok;
        }

        /// <summary>The card terminal: a payment the balance covers is approved, another declined; a refund or cancel gives back.</summary>
        byte Pay(int mode, decimal amount, out object[] fields)
        {
            bool approved = mode != 1 || amount <= CardBalance;
            int seq = ++_seq;
            if (approved)
            {
                decimal signed = mode == 1 ? amount : -amount;
                CardBalance -= signed;
                CardBatch.Add(signed);
            }
            // The card number mask, the brand and the terminal id are fixed in this stub, whereas
            // a real terminal reports those of the card presented and of itself.
            fields = new object[] { approved ? 0 : 1, approved ? (100000 + seq * 7919 % 900000).ToString(Inv) : "", "************4242", "VISA", seq, "FPT00001" };
            return Ok;
        }

        /// <summary>The same frames over a serial line (the pty's master end); disposing it ends the link before the pty is closed.</summary>
        public IDisposable AttachSerial(PtyPair pty)
        {
            var link = new SerialLink();
            link.Thread = new Thread(() =>
            {
                try { Serve(n => ReadPty(pty, n, link), pty.Write, () => link.Stopped); }
                catch (IOException) { }
            }) { IsBackground = true };
            link.Thread.Start();
            return link;
        }

        static byte[] ReadPty(PtyPair pty, int count, SerialLink link)
        {
            var data = new List<byte>();
            while (data.Count < count)
            {
                if (link.Stopped)
                    return null;
                data.AddRange(pty.Read(count - data.Count, 100));
            }
            return data.ToArray();
        }

        class SerialLink : IDisposable
        {
            public volatile bool Stopped;
            public Thread Thread;
            public void Dispose() { Stopped = true; Thread.Join(2000); }
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
        }
    }
}
