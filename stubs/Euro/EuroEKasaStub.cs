// A stand-in for an Elcom Euro eKasa cash register (Euro 50/150/80, the text protocol of EuroEKasa in
// Galviren.Devices.Euro), not the device. It answers on the master end of a pty pair: requests
// "CMD\tREQ\targ...\n", answers "CMD\tRES\tcode\tvalue...\n" (code 0 = done) in code page 1250. It keeps the
// register's tables (PLU, DPT, TAXGROUP, MEASUREUNIT, DATETIME ... with the column headers SETHEAD chose), the open
// receipt, day totals, document and report counters, the journal and the eKasa registration of each document
// (UID and OKP computed here, no authority is asked).
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Galviren.Stubs.Pty;

namespace Galviren.Stubs.Euro
{
    public class EuroEKasaStub : IDisposable
    {
        /// <summary>Error codes the stand-in answers (codes of EuroEKasa.ThrowEx).</summary>
        public const string BadParameters = "-2147024891", NotInThisState = "-2130640689";

        static readonly Dictionary<string, string[]> Headers = new Dictionary<string, string[]>
        {
            ["PLU"] = new[] { "PLU_NAME", "PLU_PRICE", "PLU_BARCODE", "PLU_TAXRATE", "PLU_SPEC_REG", "PLU_DPT", "PLU_UNIT", "PLU_LINK", "PLU_OTHERPRICE", "PLU_DESCRIPTOR", "PLU_CONTAINER", "PLU_STOCK", "PLU_QUANTITY", "PLU_AMOUNT" },
            ["DPT"] = new[] { "DPT_NAME", "DPT_DQUANTITY", "DPT_DAMOUNT", "DPT_MQUANTITY", "DPT_MAMOUNT" },
            ["TAXGROUP"] = new[] { "TAXGROUP_RATE", "TAXGROUP_TYPE" },
            ["MEASUREUNIT"] = new[] { "MEASUREUNIT_NAME" },
            ["DATETIME"] = new[] { "DATE", "TIME" },
            ["PRICECONFIG"] = new[] { "UNITPRICE_SCALE", "PRICE_ROUNDTYPE", "PRICE_ROUNDPLACE" },
        };
        static readonly Dictionary<string, int> Counts = new Dictionary<string, int> { ["PLU"] = 1000, ["DPT"] = 20, ["TAXGROUP"] = 5, ["MEASUREUNIT"] = 8, ["DATETIME"] = 1, ["PRICECONFIG"] = 1 };
        static readonly Encoding Cp1250 = Encoding.GetEncoding(1250);

        readonly PtyPair pty = new PtyPair();
        readonly Thread thread;
        volatile bool running = true;
        readonly Dictionary<string, List<string>> activeHeader = new Dictionary<string, List<string>>();
        decimal receiptTotal, receiptPaid;

        public EuroEKasaStub(string deviceType = "E150TE")
        {
            DeviceType = deviceType;
            Tables["TAXGROUP"] = new Dictionary<int, Dictionary<string, string>>
            {
                [1] = Row("TAXGROUP", "20.00", "1"), [2] = Row("TAXGROUP", "10.00", "1"), [3] = Row("TAXGROUP", "5.00", "1"),
                [4] = Row("TAXGROUP", "0.00", "0"), [5] = Row("TAXGROUP", "0.00", "3")
            };
            Tables["PRICECONFIG"] = new Dictionary<int, Dictionary<string, string>> { [1] = Row("PRICECONFIG", "3", "0", "2") };
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public string SlavePath => pty.SlavePath;
        public string DeviceType, Firmware = "2.05", Protocol = "2.0.0", SerialNumber = "E1500001";
        public Dictionary<string, Dictionary<int, Dictionary<string, string>>> Tables = new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();
        /// <summary>The register's clock runs this far from the computer's (SETREC DATETIME sets it).</summary>
        public TimeSpan ClockOffset;
        public bool Connected, ReceiptOpen;
        public int LastDocNo, LastReportNo, DrawerOpened, Copies;
        public decimal DayTotal, CashInDrawer;
        public string LastUID, LastOKP;
        public List<string> Journal = new List<string>();

        void Run()
        {
            var line = new List<byte>();
            while (running)
                foreach (var b in pty.Read(4096, 100))
                    if (b != '\n')
                        line.Add(b);
                    else
                    {
                        var request = Cp1250.GetString(line.ToArray()).Split('\t');
                        line.Clear();
                        string[] answer;
                        lock (this)
                            try { answer = Execute(request[0], request.Skip(2).ToArray()); }
                            catch (FormatException) { answer = new[] { BadParameters }; }
                            catch (IndexOutOfRangeException) { answer = new[] { BadParameters }; }
                        if (answer.Length == 0)
                            answer = new[] { "0" };
                        pty.Write(Cp1250.GetBytes(string.Join("\t", new[] { request[0], "RES" }.Concat(answer)) + "\n"));
                    }
        }

        /// <summary>Code followed by the values; an empty array means done.</summary>
        string[] Execute(string cmd, string[] a)
        {
            var none = new string[0];
            switch (cmd)
            {
                case "CONNECT": Connected = true; return none;
                case "DISCONNECT": Connected = false; return none;
                case "GETDEVSTATE": return new[] { "0", ReceiptOpen ? "1" : "0" };
                case "GETDEVINFO": return new[] { "0", DeviceType, "SK", Firmware, Protocol, "F", SerialNumber };
                case "GETCOUNT": return new[] { "0", Counts[a[0]].ToString() };
                case "GETHEAD": return new[] { "0" }.Concat(Headers[a[0]]).ToArray();
                case "SETHEAD":
                    if (a.Skip(1).Any(c => !Headers[a[0]].Contains(c)))
                        return new[] { BadParameters };
                    activeHeader[a[0]] = a.Skip(1).ToList();
                    return none;
                case "SETREC":
                    var columns = activeHeader[a[0]];
                    if (a[0] == "DATETIME")
                        ClockOffset = DateTime.ParseExact(a[2].Insert(4, "20") + a[3], "ddMMyyyyHHmm", null) - DateTime.Now;
                    else
                    {
                        var row = Record(a[0], int.Parse(a[1]));
                        for (int i = 0; i < columns.Count; i++)
                            row[columns[i]] = a[2 + i];
                    }
                    return none;
                case "GETREC":
                    var record = a[0] == "DATETIME" ? Row("DATETIME", Now.ToString("ddMMyy"), Now.ToString("HHmm")) : Record(a[0], int.Parse(a[1]));
                    return new[] { "0" }.Concat(activeHeader[a[0]].Select(c => record.TryGetValue(c, out var v) ? v : "")).ToArray();
                case "RESETREC":
                    for (int i = 0; i < int.Parse(a[2]); i++)
                        Record(a[0], int.Parse(a[1]) + i).Clear();
                    return none;
                case "CLEAR": Tables.Remove(a[0]); return none;
                case "BEGINRECEIPT":
                    if (ReceiptOpen)
                        return new[] { NotInThisState };
                    ReceiptOpen = true;
                    receiptTotal = receiptPaid = 0;
                    return none;
                case "SETPARAGON": case "SETCSTMEMAIL": case "SETCUSTOMER": case "SETREFNUM":
                    return ReceiptOpen ? none : new[] { NotInThisState };
                case "SALEITEM": case "RETURNITEM":
                    // name, price, VAT id, special regulation, kind, quantity, -, -, unit
                    if (!ReceiptOpen)
                        return new[] { NotInThisState };
                    var vat = Record("TAXGROUP", int.Parse(a[2]));
                    if (!vat.ContainsKey("TAXGROUP_RATE"))
                        return new[] { BadParameters };
                    var amount = Math.Round(Dec(a[1]) * Dec(a[5]), 2, MidpointRounding.AwayFromZero) * (cmd == "SALEITEM" ? 1 : -1);
                    receiptTotal += amount;
                    Journal.Add($"{a[0]} {a[5]} x {a[1]} = {amount:0.00} ({vat["TAXGROUP_RATE"]} %)");
                    return none;
                case "PRICEADJUST": // D/S, V/P, value
                    receiptTotal += (a[0] == "D" ? -1 : 1) * Dec(a[2]);
                    return none;
                case "REGISTERINVOICE": case "RETURNINVOICE":
                    ReceiptOpen = true;
                    receiptTotal = (cmd == "REGISTERINVOICE" ? 1 : -1) * Dec(a[1]);
                    receiptPaid = 0;
                    Journal.Add($"INVOICE {a[0]} {receiptTotal:0.00}");
                    return none;
                case "PAYMENT": // amount (empty: the rest), C/R/E, N/F, card
                    if (!ReceiptOpen)
                        return new[] { NotInThisState };
                    var paid = a[0] == "" ? receiptTotal - receiptPaid : Dec(a[0]);
                    receiptPaid += paid;
                    if (a[1] == "C")
                        CashInDrawer += paid;
                    if (receiptPaid >= receiptTotal)
                    {
                        DayTotal += receiptTotal;
                        Register($"BILL {receiptTotal:0.00}");
                        ReceiptOpen = false;
                    }
                    return none;
                case "VOIDRECEIPT": ReceiptOpen = false; return none;
                case "GETFISCALINFO": return new[] { "0", LastDocNo == 0 ? "N" : "R", LastDocNo.ToString(), LastUID ?? "", LastOKP ?? "" };
                case "DUPLICATE":
                    if (LastDocNo == 0)
                        return new[] { NotInThisState };
                    Copies++;
                    Journal.Add($"COPY {LastDocNo}");
                    return none;
                case "OPENDRAWER": DrawerOpened++; return none;
                case "MEDIUMIN": // amount, cashier, text
                    CashInDrawer += Dec(a[0]);
                    Register($"IN {a[0]} {a[2]}");
                    return none;
                case "MEDIUMOUT": // C/E, N, amount, cashier, text
                    if (a[0] == "C" && Dec(a[2]) > CashInDrawer)
                        return new[] { NotInThisState };
                    CashInDrawer -= a[0] == "C" ? Dec(a[2]) : 0;
                    Register($"OUT {a[2]} {a[4]}");
                    return none;
                case "MAKEREPORT": // type, DAILY
                    if (a[0] == "FISCAL_Z")
                    {
                        LastReportNo++;
                        Journal.Add($"Z {LastReportNo} {DayTotal:0.00}");
                        DayTotal = 0;
                    }
                    else
                        Journal.Add(a[0]);
                    return none;
                default:
                    return new[] { BadParameters };
            }
        }

        DateTime Now => DateTime.Now + ClockOffset;

        /// <summary>A new fiscal document, registered in eKasa: its number, OKP (code of the content) and UID.</summary>
        void Register(string text)
        {
            LastDocNo++;
            // This OKP is five two-digit hex groups taken from a SHA-1 of the document's text. A
            // real eKasa OKP is the SHA-1 of the signed PKP, written as five groups of eight hex
            // digits.
            using (var sha = SHA1.Create())
                LastOKP = string.Join("-", sha.ComputeHash(Encoding.UTF8.GetBytes($"{SerialNumber}|{LastDocNo}|{Now:o}|{text}")).Take(5).Select(b => b.ToString("X2")));
            LastUID = "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            Journal.Add($"{text} #{LastDocNo} {LastUID}");
        }

        Dictionary<string, string> Record(string table, int id)
        {
            if (!Tables.TryGetValue(table, out var rows))
                Tables[table] = rows = new Dictionary<int, Dictionary<string, string>>();
            if (!rows.TryGetValue(id, out var row))
                rows[id] = row = new Dictionary<string, string>();
            return row;
        }

        static Dictionary<string, string> Row(string table, params string[] values) =>
            Headers[table].Zip(values, (c, v) => new { c, v }).ToDictionary(x => x.c, x => x.v);

        static decimal Dec(string value) => decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

        public void Dispose()
        {
            running = false;
            thread.Join(2000);
            pty.Dispose();
        }
    }
}
