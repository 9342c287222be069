// A stand-in for a bank card terminal on the ECR link over TCP (not a real terminal): the legacy
// CSOB/TB protocol, the PRTC02/ECR3 session protocol and the Tatra banka prsk05 protocol. Frames are
// STX payload ETX xor(payload+ETX) (a wrong CRC is answered NAK); ENQ is answered ACK. It keeps the day's journal: payments,
// refunds and cancels, the totals for the day report (closing resets them) and the last receipt.
// Amounts whose cents are 13 (e.g. 10.13) are declined, like a card refused by its bank.
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Galviren.Stubs.PayTerm
{
    public enum EcrProtocol { Legacy, Prtc, Prsk05 }

    public class EcrTerminalStub : IDisposable
    {
        const byte STX = 2, ETX = 3, ENQ = 5, ACK = 6, NAK = 0x15, FS = 0x1C;
        const char Fs = (char)FS;

        public class Transaction
        {
            public string Id, Kind, AuthCode;
            public int Cents;
            public bool Approved;
        }

        readonly TcpListener listener;
        readonly EcrProtocol protocol;
        readonly Encoding encoding;
        int lastId = 100;

        /// <summary>The day's journal (cleared by the closing report).</summary>
        public readonly List<Transaction> Journal = new List<Transaction>();

        /// <summary>Every request frame received, as text.</summary>
        public readonly List<string> Requests = new List<string>();

        public string TerminalId = "TID00001", LastReceipt = "";

        /// <summary>Milliseconds the terminal stays quiet after acknowledging a request (card holder at the keypad).</summary>
        public int ResultDelay;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public EcrTerminalStub(EcrProtocol protocol, int port = 0)
        {
            this.protocol = protocol;
            encoding = protocol == EcrProtocol.Prsk05 ? Encoding.UTF8 : Encoding.GetEncoding(1250);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Stop();

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b == ENQ) stream.WriteByte(ACK);
                        if (b != STX) continue;
                        var payload = new List<byte>();
                        while ((b = stream.ReadByte()) >= 0 && b != ETX) payload.Add((byte)b);
                        byte crc = ETX;
                        foreach (var p in payload) crc ^= p;
                        if (stream.ReadByte() != crc) { stream.WriteByte(NAK); continue; }
                        var text = encoding.GetString(payload.ToArray());
                        lock (Requests) Requests.Add(text);
                        stream.WriteByte(ACK);
                        Thread.Sleep(ResultDelay);
                        if (protocol == EcrProtocol.Prtc) Prtc(stream, text);
                        else Send(stream, protocol == EcrProtocol.Legacy ? Legacy(text) : Prsk05(text), false);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>One frame in one write; with awaitAck the terminal waits for the till's ACK.</summary>
        void Send(Stream stream, string payload, bool awaitAck)
        {
            if (payload == null) return;
            var data = new List<byte> { STX };
            data.AddRange(encoding.GetBytes(payload));
            data.Add(ETX);
            byte crc = 0;
            for (int i = 1; i < data.Count; i++) crc ^= data[i];
            data.Add(crc);
            stream.Write(data.ToArray(), 0, data.Count);
            if (awaitAck)
                while (stream.ReadByte() is int a && a >= 0 && a != ACK) { }
        }

        static string Field(string[] fields, char id) => fields.Where(f => f.Length > 0 && f[0] == id).Select(f => f.Substring(1)).FirstOrDefault();

        static string Cents(int cents) => cents.ToString(CultureInfo.InvariantCulture);

        /// <summary>Books a payment, refund or cancel; a cancel names its sale by id or auth code.</summary>
        Transaction Book(string kind, int cents, string original = null)
        {
            lock (Journal)
            {
                var t = new Transaction { Id = (++lastId).ToString(), Kind = kind, Cents = cents };
                if (kind == "cancel")
                {
                    var sale = Journal.FirstOrDefault(j => j.Approved && j.Kind == "sale" && (j.Id == original || j.AuthCode == original));
                    t.Approved = sale != null;
                    if (sale != null) { sale.Kind = "cancelled"; t.Cents = sale.Cents; }
                }
                else t.Approved = kind == "refund" || cents % 100 != 13;
                t.AuthCode = t.Approved ? (400000 + lastId).ToString() : "";
                Journal.Add(t);
                LastReceipt = $"{TerminalId}\\n{kind.ToUpper()} {t.Cents / 100m:0.00} EUR\\nAUTH {t.AuthCode}\\n{(t.Approved ? "APPROVED" : "DECLINED")}";
                return t;
            }
        }

        /// <summary>Counts and cents of the open day: sales, then refunds and cancels.</summary>
        int[] Totals(bool close)
        {
            lock (Journal)
            {
                var ok = Journal.Where(j => j.Approved).ToList();
                var sales = ok.Where(j => j.Kind == "sale").ToList();
                var back = ok.Where(j => j.Kind != "sale" && j.Kind != "cancelled").ToList();
                var totals = new[] { sales.Count, sales.Sum(j => j.Cents), back.Count, back.Sum(j => j.Cents) };
                if (close) Journal.Clear();
                return totals;
            }
        }

        /// <summary>Legacy: "S"/"R"/"C" + cents [FS I id], "T"/"t" totals; answer "r" FS fields.</summary>
        string Legacy(string text)
        {
            var fields = text.Split(Fs);
            char cmd = text[0];
            if (cmd == 'T' || cmd == 't')
            {
                var n = Totals(cmd == 'T');
                return $"0{Fs}n{n[0]:0000}{n[1]:000000000}{n[2]:0000}{n[3]:000000000}";
            }
            int cents = int.Parse(fields[0].Substring(1));
            var t = Book(cmd == 'S' ? "sale" : cmd == 'R' ? "refund" : "cancel", cents, Field(fields, 'I'));
            if (!t.Approved)
                return $"1{Fs}I{t.Id}{Fs}TDECLINED BY ISSUER{Fs}R05";
            return $"0{Fs}I{t.Id}{Fs}A{t.AuthCode}{Fs}C4111********1111=2612{Fs}BVISA{Fs}D{TerminalId}{Fs}PY{Fs}TAPPROVED";
        }

        /// <summary>prsk05: cmd + fields (the amount without an id) ... V1.00 zPosClient; answer "r" FS fields.</summary>
        string Prsk05(string text)
        {
            var fields = text.Substring(1).Split(Fs);
            char cmd = text[0];
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (cmd == 'H')
                return $"0{Fs}LREADY{Fs}t{now}";
            if (cmd == 'T' || cmd == 't')
            {
                var n = Totals(cmd == 'T');
                return $"0{Fs}t{now}{Fs}nVISA:{n[0]},{n[1]},{n[2]},{n[3]}{Fs}v{(cmd == 'T' ? "CLOSING" : "SUBTOTAL")}\\nSALES {n[0]} {n[1] / 100m:0.00}";
            }
            int cents = int.Parse(fields.First(f => f.Length > 0 && char.IsDigit(f[0])));
            var t = Book(cmd == 'S' ? "sale" : cmd == 'R' ? "refund" : "cancel", cents, Field(fields, 'A'));
            if (!t.Approved)
                return $"1{Fs}R{(cmd == 'C' ? 2002 : 5)}{Fs}TDECLINED{Fs}t{now}{Fs}I{Field(fields, 'I')}{Fs}D{TerminalId}";
            return $"0{Fs}R0{Fs}t{now}{Fs}A{t.AuthCode}{Fs}D{TerminalId}{Fs}I{Field(fields, 'I')}{Fs}PY{Fs}C4111********1111{Fs}BVISA{Fs}k2{Fs}u{LastReceipt}{Fs}v{LastReceipt}";
        }

        /// <summary>
        /// PRTC02/ECR3: a 53-character header (protocol, version, command, subcommand, source, target,
        /// session, packet, data length) and fields "id value" split by FS. Every reply frame waits for
        /// the till's ACK.
        /// </summary>
        void Prtc(Stream stream, string text)
        {
            string head = text.Substring(0, 4) + text.Substring(4, 2), sub = text.Substring(7, 2), source = text.Substring(9, 16), session = text.Substring(41, 4);
            var fields = text.Length > 53 ? text.Substring(53).Split(Fs) : new string[0];
            int packet = 0;
            void Reply(char cmd, string subCommand, string data) => Send(stream, head + cmd + subCommand + TerminalId.PadRight(16) + source + session + (++packet).ToString("0000") + encoding.GetByteCount(data).ToString("0000") + data, true);
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            switch (text[6])
            {
                case 'S': Reply('R', "00", ""); break;
                case 'F': Reply('C', "00", ""); break;
                case '0':
                    if (sub == "AL") { Reply('1', sub, $"r0{Fs}R0{Fs}t{now}"); break; }
                    if (sub == "AT" || sub == "AS")
                    {
                        var n = Totals(sub == "AT");
                        Reply('2', sub, $"D{(sub == "AT" ? "CLOSING" : "SUBTOTAL")}{Fs}xM{Fs}P{(sub == "AT" ? "CLOSING" : "SUBTOTAL")}\\nSALES {n[0]} {n[1] / 100m:0.00}");
                        Reply('1', sub, $"r0{Fs}R0{Fs}t{now}{Fs}nVISA:{n[0]},{n[1]},{n[2]},{n[3]}");
                        break;
                    }
                    if (sub != "CP" && sub != "CR" && sub != "CC") { Reply('1', sub, $"r9{Fs}R2999{Fs}mUNSUPPORTED"); break; }
                    var t = Book(sub == "CP" ? "sale" : sub == "CR" ? "refund" : "cancel", int.Parse(Field(fields, 'C') ?? "0"), Field(fields, 'F'));
                    if (sub == "CC" && !t.Approved) { Reply('1', sub, $"r1{Fs}R2002{Fs}t{now}"); break; }
                    Reply('2', sub, $"DINSERT CARD{Fs}xC{Fs}P{LastReceipt}");
                    Reply('2', sub, $"DPIN OK{Fs}xM{Fs}P{LastReceipt}");
                    Reply('1', sub, t.Approved
                        ? $"r0{Fs}R0{Fs}t{now}{Fs}F{t.Id}{Fs}A{t.AuthCode}{Fs}pY{Fs}sN{Fs}d4111********1111,2612{Fs}bVISA{Fs}OP{Fs}k2"
                        : $"r1{Fs}R5{Fs}t{now}{Fs}F{t.Id}{Fs}mDECLINED BY ISSUER");
                    break;
            }
        }
    }
}
