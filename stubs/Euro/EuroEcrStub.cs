// A stand-in for an Elcom Euro cash register of the older models (the binary protocol of EuroCash/clsComm in
// Galviren.Devices.Euro), not the device. It answers on the master end of a pty pair and keeps the register's
// state: PLU, DPT and VAT tables, unit names, the open receipt, day totals, counters, journal, drawer cash.
// Frames: FE type lenL lenH data sumL sumH (type 0 Regnum, 1 Init, 2 DataBlock, 3 Ack, 4 Eoc; sum = sum of the
// data bytes). Ack codes are the numbers of Galviren.Devices.Euro.AckCode; the ReadInfo and ReadFiscalInfo
// records have the layout that CashInfo and CashFiscalInfo read.
using System.Threading;
using Galviren.Stubs.Pty;

namespace Galviren.Stubs.Euro
{
    public class EuroEcrStub : IDisposable
    {
        /// <summary>Ack codes the stand-in answers (same numbers as AckCode).</summary>
        public const int OK = 0, BadPacket = 1, VatOutOfRange = 4, SaleNotStarted = 16, DayReportDue = 26,
            WrongCashType = 45, NotSupported = 66, NothingToClose = 68, WrongCashNo = 117;

        public class Plu
        {
            public int Number, VatIndex, Dpt;
            public string Name, BarCode;
            public decimal Price, Stock;
        }

        /// <summary>A VAT level; rate 100 is a level that is switched off.</summary>
        public class VatLevel
        {
            public string Name;
            public decimal Rate, DaySale;
        }

        // Register's own characters above 122 (the driver's GetCashInt table).
        const string National = "áÁäÄčČďĎéÉíÍĺĹľĽňŇóÓôÔŕŔšŠťŤúÚýÝžŽ";
        readonly PtyPair pty = new PtyPair();
        readonly Thread thread;
        volatile bool running = true;
        int pendingCmd = -1, receiptsSinceZ;
        decimal receiptTotal, receiptPaid;
        bool receiptOpen;

        public EuroEcrStub(int cashType = 80, int cashNo = 1)
        {
            CashType = cashType;
            CashNo = cashNo;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public string SlavePath => pty.SlavePath;
        public int CashType, CashNo, NameLength = 24, BarCodeLength = 7, PluCount = 2000, DptCount = 30, ProtocolVersion = 410;
        public int LastBillNo, LastDayReportNo, DrawerOpened;
        public decimal DayTotal, CashInDrawer;
        /// <summary>A day opened before today must be closed (Z report) before the next sale.</summary>
        public DateTime DayOpened = DateTime.Today;
        public Dictionary<int, Plu> Plus = new Dictionary<int, Plu>();
        public List<string> Dpts = new List<string>();
        public string[] Units = { "ks", "kg", "l", "m", "bal", "", "", "" };
        public List<VatLevel> Vat = new List<VatLevel>
        {
            new VatLevel { Name = "DPH A", Rate = 20 }, new VatLevel { Name = "DPH B", Rate = 10 }, new VatLevel { Name = "DPH C", Rate = 0 },
            new VatLevel { Name = "DPH D", Rate = 100 }, new VatLevel { Name = "DPH E", Rate = 100 }, new VatLevel { Name = "DPH F", Rate = 100 }
        };
        public List<string> Journal = new List<string>();

        void Run()
        {
            while (running)
            {
                var frame = ReadFrame();
                if (frame == null)
                    continue;
                lock (this)
                    Handle(frame.Item1, frame.Item2);
            }
        }

        void Handle(int type, List<int> data)
        {
            switch (type)
            {
                case 0: // Regnum: opens a session, or after Init of a read command asks for the data
                    if (pendingCmd >= 0 && Answer(pendingCmd) is List<List<int>> blocks)
                    {
                        foreach (var block in blocks)
                        {
                            Send(2, block);
                            ReadFrame(); // the PC's Ack
                        }
                        Send(4, new List<int> { 0 });
                        ReadFrame(); // the PC's Eoc
                        pendingCmd = -1;
                    }
                    else
                    {
                        // read commands are the codes from 129 up
                        SendAck(pendingCmd >= 129 ? NotSupported : data[0] == CashNo ? OK : WrongCashNo);
                        pendingCmd = -1;
                    }
                    break;
                case 1: // Init: cash type, command, start, length
                    pendingCmd = data[0] == CashType ? data[1] : -1;
                    SendAck(data[0] == CashType ? OK : WrongCashType);
                    break;
                case 2:
                    SendAck(Execute(pendingCmd, data));
                    break;
                case 4:
                    pendingCmd = -1;
                    Send(4, new List<int> { 0 });
                    break;
            }
        }

        /// <summary>The data blocks of a read command, null for a command this register does not read.</summary>
        List<List<int>> Answer(int cmd)
        {
            var d = new List<int>();
            switch (cmd)
            {
                case 255: // ReadInfo
                    d.AddRange(Word(PluCount, 2));
                    d.AddRange(new[] { DptCount, NameLength, BarCodeLength, 1 });
                    d.AddRange(Word(64000, 4));
                    d.AddRange(Word(64000 - 20 * Journal.Count, 4));
                    d.AddRange(Word(ProtocolVersion, 2));
                    break;
                case 155: // ReadFiscalInfo
                    d.AddRange(Word(LastBillNo, 4));
                    d.AddRange(Word(LastDayReportNo, 4));
                    break;
                case 129: // ReadSystemFlag: decimals 2/2/3, last bill, cash no, no saving mode, clock
                    var longLayout = new[] { 67, 70, 71, 72 }.Contains(CashType);
                    d.AddRange(new int[longLayout ? 28 : 22]);
                    d[0] = d[1] = 2 + (2 << 3);
                    d[2] = 3;
                    d[3] = 2 << (longLayout ? 5 : 4);
                    d[4] = LastBillNo % 256;
                    d[5] = LastBillNo / 256;
                    d[6] = CashNo;
                    d.AddRange(DateTime.Now.ToString("HHmmssddMMyy").Select(c => (int)c));
                    break;
                case 133: // ReadDPH: 68 bytes a level
                    foreach (var v in Vat)
                    {
                        d.AddRange(Text(v.Name, 10));
                        d.AddRange(Word((int)(v.Rate * 100), 2));
                        d.AddRange(BitConverter.GetBytes((double)(v.DaySale * 100)).Select(b => (int)b));
                        d.AddRange(new int[48]);
                    }
                    break;
                case 144: // ReadUnitItems
                    foreach (var u in Units)
                        d.AddRange(Text(u, 3));
                    break;
                default:
                    return null;
            }
            return new List<List<int>> { d };
        }

        int Execute(int cmd, List<int> d)
        {
            switch (cmd)
            {
                case 18: // OnLine: the last byte tells the kind
                    return OnLine(d[d.Count - 1], d);
                case 13: // DayReport: 1 = Z, 0 = X
                case 14: // MonthReport
                    if (cmd == 13 && d[0] == 1)
                    {
                        if (receiptsSinceZ == 0 && DayOpened == DateTime.Today)
                            return NothingToClose;
                        LastDayReportNo++;
                        Journal.Add($"Z {LastDayReportNo} {DayTotal:0.00}");
                        DayTotal = 0;
                        receiptsSinceZ = 0;
                        Vat.ForEach(v => v.DaySale = 0);
                        DayOpened = DateTime.Today;
                    }
                    else
                        Journal.Add($"{(cmd == 13 ? "X" : "M")} {DayTotal:0.00}");
                    return OK;
                case 65: // OpenCashDrawer
                    DrawerOpened++;
                    return OK;
                case 67: // CashInOut: direction, user + text (48), currency, kind, amount
                    var amount = Number(d, 51, 4) / 100m;
                    CashInDrawer += d[0] == 0 ? amount : -amount;
                    Journal.Add($"{(d[0] == 0 ? "IN" : "OUT")} {amount:0.00} {Name(d, 25, 24)}");
                    return OK;
                case 29: // SetPLUWithoutQuantity
                case 30: // SetPLUWithQuantity: index (2), PLU no (2), BCD barcode, name, flag (5), price (4), stock (4)
                    int at = 4 + BarCodeLength + NameLength, number = (int)Number(d, 2, 2);
                    if ((d[at + 2] >> 3 & 3) == 0)
                        Plus.Remove(number);
                    else
                        Plus[number] = new Plu
                        {
                            Number = number,
                            BarCode = string.Concat(d.Skip(4).Take(BarCodeLength).Select(b => b.ToString("X2"))).TrimStart('0'),
                            Name = Name(d, 4 + BarCodeLength, NameLength),
                            Dpt = d[at],
                            VatIndex = (d[at + 1] >> 7) + (d[at + 2] & 7) * 2,
                            Price = Number(d, at + 5, 4) / 100m,
                            Stock = cmd == 30 ? Number(d, at + 9, 4) / 1000m : 0
                        };
                    return OK;
                case 4: // SendDPT: name, flag (2), price (4) a group
                    Dpts = Enumerable.Range(0, d.Count / (NameLength + 6)).Select(i => Name(d, i * (NameLength + 6), NameLength)).ToList();
                    return OK;
                case 16: // SendUnitItem
                    Units = Enumerable.Range(0, 8).Select(i => Name(d, i * 3, 3)).ToArray();
                    return OK;
                default:
                    return NotSupported;
            }
        }

        int OnLine(int kind, List<int> d)
        {
            switch (kind)
            {
                case 1: // SalePLU
                case 2: // RefundPLU: name, unit, DPT, VAT index, price (4), quantity (4), PLU (2), kind
                case 14: // SaleInvoice: negative, price (4), name, ..., kind
                    if (DayOpened < DateTime.Today)
                        return DayReportDue;
                    int n = NameLength, vat = kind == 14 ? 1 : d[n + 2];
                    if (vat < 1 || vat > Vat.Count || Vat[vat - 1].Rate == 100)
                        return VatOutOfRange;
                    var amount = kind == 14 ? Number(d, 1, 4) / 100m * (d[0] == 1 ? -1 : 1)
                        : Math.Round(Number(d, n + 3, 4) / 100m * Number(d, n + 7, 4) / 1000m, 2, MidpointRounding.AwayFromZero) * (kind == 2 ? -1 : 1);
                    receiptOpen = true;
                    receiptTotal += amount;
                    Vat[vat - 1].DaySale += amount;
                    Journal.Add($"{(kind == 14 ? Name(d, 5, n) : Name(d, 0, n))} {amount:0.00}");
                    return OK;
                case 5: // Paid: amount (4), mode, currency, card no
                    if (!receiptOpen)
                        return SaleNotStarted;
                    receiptPaid += Number(d, 0, 4) / 100m;
                    if (d[4] == 0)
                        CashInDrawer += Number(d, 0, 4) / 100m;
                    if (receiptPaid >= receiptTotal)
                        CloseReceipt();
                    return OK;
                case 3: // EndSale: the rest is paid in cash
                    if (receiptOpen)
                    {
                        CashInDrawer += receiptTotal - receiptPaid;
                        CloseReceipt();
                    }
                    return OK;
                case 4: // EndOnLineComm
                    return OK;
                default:
                    return BadPacket;
            }
        }

        void CloseReceipt()
        {
            LastBillNo++;
            receiptsSinceZ++;
            DayTotal += receiptTotal;
            Journal.Add($"BILL {LastBillNo} {receiptTotal:0.00}");
            receiptOpen = false;
            receiptTotal = receiptPaid = 0;
        }

        static decimal Number(List<int> d, int start, int length) => Enumerable.Range(0, length).Sum(i => (decimal)d[start + i] * (decimal)Math.Pow(256, i));

        static IEnumerable<int> Word(int value, int length) => Enumerable.Range(0, length).Select(i => (value >> (8 * i)) & 255);

        static IEnumerable<int> Text(string text, int length) =>
            Enumerable.Range(0, length).Select(i => i >= text.Length ? 0 : National.IndexOf(text[i]) >= 0 ? 123 + National.IndexOf(text[i]) : text[i]);

        static string Name(List<int> d, int start, int length) =>
            string.Concat(d.Skip(start).Take(length).Where(b => b != 0).Select(b => b >= 123 && b < 123 + National.Length ? National[b - 123] : (char)b)).Trim();

        void SendAck(int code) => Send(3, new List<int> { code });

        void Send(int type, List<int> data)
        {
            var sum = data.Sum();
            pty.Write(new[] { 0xFE, type, data.Count & 255, data.Count >> 8 }.Concat(data).Concat(new[] { sum & 255, (sum >> 8) & 255 }).Select(b => (byte)b).ToArray());
        }

        /// <summary>The next frame (type, data); a frame with a wrong checksum is answered with BadPacket.</summary>
        Tuple<int, List<int>> ReadFrame()
        {
            var lead = pty.Read(1, 200);
            if (lead.Length == 0 || lead[0] != 0xFE)
                return null;
            var head = ReadExact(3);
            var rest = head == null ? null : ReadExact(head[1] + head[2] * 256 + 2);
            if (rest == null)
                return null;
            var data = rest.Take(rest.Count - 2).ToList();
            if ((data.Sum() & 0xFFFF) != rest[rest.Count - 2] + rest[rest.Count - 1] * 256)
            {
                SendAck(BadPacket);
                return null;
            }
            return Tuple.Create(head[0], data);
        }

        List<int> ReadExact(int count)
        {
            var got = new List<int>();
            while (got.Count < count && running)
                got.AddRange(pty.Read(count - got.Count, 200).Select(b => (int)b));
            return got.Count == count ? got : null;
        }

        public void Dispose()
        {
            running = false;
            thread.Join(2000);
            pty.Dispose();
        }
    }
}
