// A stand-in for the FT5000 eKasa fiscal module (its ESC protocol over TCP); not the real device.
// It reads the byte stream the driver writes: ESC commands ended by ESC e, sale tokens ^D name ^k, ^Q quantity ^k,
// ^M unit ^k, ^J unit price ^k, ^R reference ^k, ^V voucher ^k, item lines "ESC <VAT row><kind>NN price CRLF",
// ESC k total, ESC P payment, text lines in CP1250. Queries are answered as the driver reads them: ESC I with the
// information block (CRLF fields ended by ETX), ESC ! d / ESC ! T with ACK, 2-byte length and data, ESC i with
// 8 bytes, ESC C with ACK or NAK. It keeps the module's state: VAT table, test mode, documents with UID/OKP,
// day totals, reports, cash in the drawer, drawer, display and clock. A refused bill leaves its eKasa
// state code (e.g. -117, -500) in the information block, as the module does.
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Galviren.Stubs.FT5000
{
    public class FT5000Printer : IDisposable
    {
        public class Item
        {
            public string Name, Unit, Ref, Voucher;
            public decimal Quantity, UnitPrice, Price;
            public int VatRow;
            public char Kind;
        }

        public class Document
        {
            public char Type; // b bill, B invoice payment, n text, V cash in, v cash out
            public int No, State;
            public string UID = "NONE", OKP = "NONE";
            public DateTime Date;
            public List<Item> Items = new List<Item>();
            public decimal? Total;
            public decimal Paid;
            public List<string> Lines = new List<string>();
        }

        const byte ESC = 27, ETX = 3, ACK = 6, NAK = 21;
        static readonly Encoding Enc = Encoding.GetEncoding(1250);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly object _lock = new object();
        readonly TcpListener _listener;
        volatile bool _stopped;
        TimeSpan _clockOffset;

        public int Port { get; }
        /// <summary>The rates ESC ! d reports: rows 1, 2, 3 (and their refund rows 4, 5, 6), 7/8 containers, 0/9 invoice payments.</summary>
        public int[] VatRates { get; } = { 23, 19, 5, 0, 0 };
        public bool TestMode { get; private set; }
        public Document Last { get; private set; }
        public List<Document> Documents { get; } = new List<Document>();
        public List<string> Paper { get; } = new List<string>();
        public List<Tuple<DateTime, int, decimal>> DayReports { get; } = new List<Tuple<DateTime, int, decimal>>();
        public decimal DayTotal, CashInDrawer;
        public int LastDocNo, XReportCount, MonthReportCount, Copies, DrawerOpened;
        public string Display = "";

        public FT5000Printer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public DateTime Clock => DateTime.Now + _clockOffset;

        void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); } catch { return; }
                Serve(client); // one connection at a time, in the order the driver makes them
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                Func<int> next = () => { int b = stream.ReadByte(); if (b < 0) throw new EndOfStreamException(); return b; };
                Document doc = null;
                var pending = new Dictionary<char, string>();
                var line = new List<byte>();
                try
                {
                    while (!_stopped)
                    {
                        int b = next();
                        lock (_lock)
                        {
                            if (b == ESC)
                                doc = Command((char)next(), next, stream, doc, pending);
                            else if (b == '^')
                                Token((char)next(), next, doc, pending, line);
                            else if (b == '\n')
                                EndLine(doc, line);
                            else if (b != '\r')
                                line.Add((byte)b);
                        }
                    }
                }
                catch (IOException) { } // includes the end of the stream
            }
        }

        static string ReadTo(Func<int> next, params int[] end)
        {
            var data = new List<byte>();
            for (int b = next(); Array.IndexOf(end, b) < 0; b = next())
                data.Add((byte)b);
            return Enc.GetString(data.ToArray());
        }

        static string ReadValue(Func<int> next)
        {
            var data = new List<byte>();
            while (data.Count < 2 || data[data.Count - 2] != '^' || data[data.Count - 1] != 'k')
                data.Add((byte)next());
            return Enc.GetString(data.ToArray(), 0, data.Count - 2);
        }

        static decimal Num(string text) => decimal.Parse(text.Trim(), NumberStyles.Number, Inv);

        void Token(char t, Func<int> next, Document doc, Dictionary<char, string> pending, List<byte> line)
        {
            if ("DQMJRSVePcI".IndexOf(t) >= 0)
                pending[t] = ReadValue(next);
            else if (t == 'E')
                ReadTo(next, ETX); // font attributes
            else if (t == 'L')
                EndLine(doc, line);
        }

        void EndLine(Document doc, List<byte> line)
        {
            if (line.Count > 0)
                (doc?.Lines ?? Paper).Add(Enc.GetString(line.ToArray()));
            line.Clear();
        }

        Document Command(char c, Func<int> next, Stream stream, Document doc, Dictionary<char, string> pending)
        {
            switch (c)
            {
                case 'b': case 'B': case 'n': case 'V': case 'v':
                    pending.Clear();
                    return new Document { Type = c };
                case 'e':
                    if (doc != null)
                        Close(doc, pending);
                    return null;
                case 'k':
                    doc.Total = Num(ReadTo(next, '\n'));
                    return doc;
                case 'P':
                    next(); // payment id
                    doc.Paid += Num(ReadTo(next, '\n'));
                    return doc;
                case 'I':
                    Reply(stream, Enc.GetBytes(InfoBlock()).Concat(new[] { ETX }).ToArray());
                    return doc;
                case 'i':
                    Reply(stream, Enc.GetBytes("FT500012"));
                    return doc;
                case '!':
                    char q = (char)next();
                    string data = q == 'd' ? string.Concat(VatRates.Select(r => r + "\r\n")) : q == 'T' ? (TestMode ? "1" : "0") : null;
                    if (data != null)
                        Reply(stream, new byte[] { ACK, (byte)(data.Length >> 8), (byte)data.Length }.Concat(Enc.GetBytes(data)).ToArray());
                    return doc;
                case '+':
                    if (next() == 'T')
                        TestMode = next() == '1';
                    return doc;
                case 't':
                    SetClock(ReadTo(next, '\r'));
                    return doc;
                case 'x':
                    Paper.Add($"X {XReportCount + 1} {DayTotal.ToString("0.00", Inv)}");
                    XReportCount++; // the counters and lists a test waits on change last
                    return doc;
                case 'd':
                    Paper.Add($"Z {DayReports.Count + 1} {DayTotal.ToString("0.00", Inv)}");
                    var report = Tuple.Create(Clock, DayReports.Count + 1, DayTotal);
                    DayTotal = 0;
                    DayReports.Add(report);
                    return doc;
                case 'D':
                    Copies++;
                    Paper.Add(DayReports.Count > 0 ? $"KOPIA Z {DayReports.Last().Item2}" : "KOPIA Z -");
                    return doc;
                case 'm':
                    Paper.Add($"MESIAC {Clock:MM.yyyy} {DayReports.Where(z => z.Item1.Month == Clock.Month && z.Item1.Year == Clock.Year).Sum(z => z.Item3).ToString("0.00", Inv)}");
                    MonthReportCount++;
                    return doc;
                case 'c':
                    Copies++;
                    Paper.Add("KOPIA " + (Last?.No.ToString() ?? "-"));
                    return doc;
                case 'C':
                    Reply(stream, new[] { CopyDocument(ReadTo(next, '\r')) ? ACK : NAK });
                    return doc;
                case 'o':
                    DrawerOpened++;
                    return doc;
                case 'F':
                    if (ReadTo(next, ETX).StartsWith("\x1bp", StringComparison.Ordinal))
                        DrawerOpened++;
                    return doc;
                case '>':
                    string text = ReadTo(next, ETX);
                    Display = text.Contains('\f') ? "" : text;
                    return doc;
                default:
                    if (c >= '0' && c <= '9')
                        AddItem(doc, c - '0', ReadTo(next, '\n').TrimEnd('\r'), pending);
                    return doc;
            }
        }

        static void Reply(Stream stream, byte[] data) => stream.Write(data, 0, data.Length);

        void AddItem(Document doc, int row, string rest, Dictionary<char, string> pending)
        {
            string v;
            doc.Items.Add(new Item
            {
                VatRow = row,
                Kind = rest[0],
                Price = Num(rest.Substring(rest.IndexOf(' ') + 1)),
                Name = pending.TryGetValue('D', out v) ? v : "",
                Quantity = pending.TryGetValue('Q', out v) && v != "" ? Num(v) : 1,
                Unit = pending.TryGetValue('M', out v) ? v : "",
                UnitPrice = pending.TryGetValue('J', out v) && v != "" ? Num(v) : 0,
                Ref = pending.TryGetValue('R', out v) ? v : null,
                Voucher = pending.TryGetValue('V', out v) ? v : null,
            });
            pending.Clear();
        }

        /// <summary>The eKasa state code of a document: 1 registered, a negative code refused.</summary>
        static int Check(Document doc)
        {
            if (doc.Type == 'b' && doc.Items.Count == 0) return -116;
            foreach (var i in doc.Items)
            {
                if (i.Kind == 'N' && i.Price < 0) return -127;
                if (i.Kind != 'N' && i.Price > 0) return -128;
                if (i.Kind == 'A' && string.IsNullOrEmpty(i.Ref)) return -117;
                if (i.Kind == 'D' && string.IsNullOrEmpty(i.Voucher)) return -512;
            }
            if (doc.Type != 'n' && (doc.Total == null || doc.Items.Count > 0 && doc.Items.Sum(i => i.Price) != doc.Total)) return doc.Total == null ? -550 : -500;
            return 1;
        }

        void Close(Document doc, Dictionary<char, string> pending)
        {
            pending.Clear();
            if (doc.Type == 'n')
            {
                Paper.AddRange(doc.Lines);
                return;
            }
            doc.State = Check(doc);
            Last = doc;
            if (doc.State != 1)
            {
                Paper.Add("ODMIETNUTY " + doc.State);
                return;
            }
            doc.No = ++LastDocNo;
            doc.Date = Clock;
            doc.UID = "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            using (var sha = SHA1.Create())
            {
                string hex = string.Concat(sha.ComputeHash(Enc.GetBytes($"{doc.No}|{doc.Date:s}|{doc.Total}|{doc.UID}")).Select(x => x.ToString("X2")));
                doc.OKP = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
            }
            decimal total = doc.Total ?? 0;
            if (doc.Type == 'V') CashInDrawer += total;
            else if (doc.Type == 'v') CashInDrawer -= total;
            else
            {
                DayTotal += total;
                CashInDrawer += total;
            }
            Paper.AddRange(doc.Lines);
            Paper.AddRange(doc.Items.Select(i => $"{i.Name} {i.Quantity.ToString(Inv)} x {i.UnitPrice.ToString(Inv)} {i.Price.ToString("0.00", Inv)}"));
            Paper.Add($"DOKLAD {doc.No} {total.ToString("0.00", Inv)} {doc.UID}");
            Documents.Add(doc);
        }

        decimal RowTotal(params int[] rows) => Last.Items.Where(i => rows.Contains(i.VatRow)).Sum(i => i.Price);

        decimal RowVat(int rate, params int[] rows) => Math.Round(RowTotal(rows) * rate / (100 + rate), 2, MidpointRounding.AwayFromZero);

        /// <summary>ESC I: state, UID, OKP, document id, number, totals of VAT rows 1-3, containers and invoice
        /// payments, VAT of rows 1 and 2, rounding + and -, date d.M.yyyy and time H:mm of the last document.</summary>
        string InfoBlock()
        {
            if (Last == null || Last.State != 1)
                return (Last?.State ?? 0) + "\r\n";
            var fields = new object[]
            {
                1, Last.UID, Last.OKP, $"{Last.Date:yyyyMMdd}{Last.No:00000}", Last.No,
                RowTotal(1, 4), RowTotal(2, 5), RowTotal(3, 6), RowTotal(7, 8), RowTotal(0, 9),
                RowVat(VatRates[0], 1, 4), RowVat(VatRates[1], 2, 5), 0m, 0m,
                Last.Date.ToString("dd.MM.yyyy", Inv), Last.Date.ToString("HH:mm", Inv),
            };
            return string.Concat(fields.Select(f => Convert.ToString(f, Inv) + "\r\n"));
        }

        /// <summary>ESC t "11111" then pairs of register and digit: 2/3 minutes, 4/5 hours, 6/7 day, 8/9 month, :/; year (units, tens).</summary>
        void SetClock(string args)
        {
            var reg = new Dictionary<char, int>();
            for (int i = 5; i + 1 < args.Length; i += 2)
                reg[args[i]] = args[i + 1] - '0';
            var set = new DateTime(2000 + reg[';'] * 10 + reg[':'], reg['9'] * 10 + reg['8'], reg['7'] * 10 + reg['6'], reg['5'] * 10 + reg['4'], reg['3'] * 10 + reg['2'], 0);
            _clockOffset = set - DateTime.Now;
        }

        /// <summary>ESC C [D] yyyyMMdd [number]: a copy of a bill, or with D of a day report, if the module holds it.</summary>
        bool CopyDocument(string args)
        {
            bool day = args.StartsWith("D", StringComparison.Ordinal);
            string a = day ? args.Substring(1) : args;
            var date = DateTime.ParseExact(a.Substring(0, 8), "yyyyMMdd", Inv);
            bool found = day ? DayReports.Any(z => z.Item1.Date == date)
                : Documents.Any(d => d.Date.Date == date && d.No == int.Parse(a.Substring(8), Inv) && (d.Type == 'b' || d.Type == 'B'));
            if (found)
            {
                Copies++;
                Paper.Add("KOPIA " + args);
            }
            return found;
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
        }
    }
}
