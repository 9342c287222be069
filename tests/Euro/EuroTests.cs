/*
 * Drives two register drivers from outside, one with a binary framed protocol and one with a text
 * protocol. Each test sets the global config with one device per driver, creates the output
 * devices, sends bills or commands by device code, and then checks the state the matching stub
 * register keeps: bill and document numbers, day totals, drawer cash, journal lines and PLU
 * tables. Each stub listens on a pty, and an environment variable per port number tells the driver
 * which pty to open. The last tests skip the job queue: they use the Cash PLU interface on a port
 * of its own and call the packet and flag codecs directly.
 */
using Galviren.Devices.Euro;
using Galviren.Stubs.Euro;
using Galviren.Stubs.Pty;
using Tools;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.Euro
{
    /// <summary>
    /// The Elcom Euro registers (015): EuroCash (binary protocol, Euro 500 FP) and EuroEKasa (text protocol,
    /// Euro 150 Flexy eKasa), started by the Factory as the program does and driven through OutputDevice and the
    /// job queue against the register stand-ins on pty pairs.
    /// </summary>
    public class EuroTests : IDisposable
    {
        /// <summary>
        /// This flag is static, so Factory.Init runs once per test process even though xUnit builds
        /// a new instance of the class for every test.
        /// </summary>
        static bool factoryStarted;
        readonly EuroEcrStub ecr = new EuroEcrStub();
        readonly EuroEKasaStub ekasa = new EuroEKasaStub();

        public EuroTests()
        {
            if (!factoryStarted)
            {
                factoryStarted = true;
                Galviren.Devices.Euro.Factory.Init();
            }
            GlobalGalviren.Embedded = true;
            // Ports 61 and 62 in the device config below resolve through these variables to the
            // two stubs' pty slave paths.
            Environment.SetEnvironmentVariable("GALVIREN_COM61", ecr.SlavePath);
            Environment.SetEnvironmentVariable("GALVIREN_COM62", ekasa.SlavePath);
            // Sale and Command put the codes "ecr" and "ekasa" into a bill or command to reach
            // each device. CreateOutputDevices must run after Config is set.
            GlobalGalviren.Config = new ConfigDriver
            {
                ConfigDevices = new List<ConfigDevice>
                {
                    Device("ecr", DeviceType.ElcomReg, new ConfigRegElcom { CashType = CashType.EuroF500FP, Port = 61, CashNo = 1, ControlFreeJournal = false }),
                    Device("ekasa", DeviceType.ElcomReg, new ConfigRegElcom { CashType = CashType.EuroF150FlexyE, Port = 62 }),
                }
            };
            GlobalGalviren.CreateOutputDevices();
        }

        public void Dispose()
        {
            // Devices are released before the stubs, so no driver still holds a pty while it is
            // being closed.
            GlobalGalviren.DisposeOutputDevices();
            ecr.Dispose();
            ekasa.Dispose();
        }

        /// <summary>
        /// Only the command's amount and text are filled; every other field keeps its default.
        /// </summary>
        static Answer Command(string code, Command command, decimal value = 0, string text = null) =>
            RunCommand(code, command, c => { c.DecValue = value; c.DisplayText = text; });

        /// <summary>
        /// Two items make 2 x 1.25 = 2.50 plus 0.99 = 3.49, paid in full in cash, at rates 20 and
        /// 10 on departments 1 and 2.
        /// </summary>
        static Bill Sale(string code) => new Bill
        {
            DeviceInfo = new DeviceInfo { Code = code },
            BillItems =
            {
                new BillItem { Name = "Chlieb", Quantity = 2, UnitPrice = 1.25m, Price = 2.50m, Dph = new Dph(20m), UnitText = "ks", Dpt = 1 },
                new BillItem { Name = "Mlieko", Quantity = 1, UnitPrice = 0.99m, Price = 0.99m, Dph = new Dph(10m), UnitText = "ks", Dpt = 2 },
            },
            Payments = { new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 3.49m, CurrencySymbol = GlobalGalviren.PrimaryCurrencySymbol } },
        };

        [Fact]
        public void Ecr_sale_bill_registers_and_answers_its_number()
        {
            Bill bill = Run(Sale("ecr"));

            // Errors(bill) becomes the assertion message, so a refused bill shows the driver's
            // answers.
            Assert.True(ecr.LastBillNo == 1, Errors(bill));
            Assert.Equal(3.49m, ecr.DayTotal);
            // The journal may write amounts with a decimal comma, and replacing it lets one
            // expected text fit either form. The last line carries the bill number and the total
            // 3.49.
            Assert.Equal(new[] { "Chlieb 2.50", "Mlieko 0.99", "BILL 1 3.49" }, ecr.Journal.Select(l => l.Replace(',', '.')));
            // Vat[0] holds the 20 rate, which carries only the first item's 2.50.
            Assert.Equal(2.50m, ecr.Vat[0].DaySale);
            Assert.Equal(1, bill.NewBillNo);
        }

        [Fact]
        public void Ecr_sale_job_file_with_department_1_registers()
        {
            // This is the same kind of sale parsed from an XML job file, with only the first item
            // and a cash payment of 2.50.
            Bill bill = Run(Bill.BillFromXml("<uctenka><zariadenie><kod>ecr</kod></zariadenie><polozky><nazov>Chlieb</nazov><polCena>2.50</polCena><mnozstvo>2</mnozstvo>"
                + "<jednCena>1.25</jednCena><dpt>1</dpt><dph><hodnota>20</hodnota></dph></polozky><platidla><hotovost mena=\"EUR\">2.50</hotovost></platidla></uctenka>"));

            Assert.True(ecr.LastBillNo == 1, Errors(bill));
        }

        [Fact]
        public void Ecr_bill_the_register_refuses_answers_the_AckCode_message()
        {
            // A day opened yesterday makes the stub refuse the bill, and the driver must pass on
            // both the register's text and its code 26.
            ecr.DayOpened = DateTime.Today.AddDays(-1);

            Bill bill = Run(Sale("ecr"));

            Assert.Equal(0, ecr.LastBillNo);
            Assert.Contains(bill.ReturnedAnswerCollection, a => a.Message.Contains("Je potrebné vykonať dennú uzávierku.") && a.Message.Contains("kód 26"));
        }

        [Fact]
        public void Ecr_day_report_closes_the_day()
        {
            Run(Sale("ecr"));

            Answer answer = Command("ecr", Galviren.Command.DayReport);

            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, ecr.LastDayReportNo);
            // The day report resets the day total to 0 and journals its number with the closed
            // total 3.49.
            Assert.Equal(0, ecr.DayTotal);
            Assert.Equal("Z 1 3.49", ecr.Journal.Last().Replace(',', '.'));
        }

        [Fact]
        public void Ecr_cash_in_and_out_move_the_drawer_cash()
        {
            Assert.False(Command("ecr", Galviren.Command.CashIn, 100m, "Vklad").IsError);
            Assert.False(Command("ecr", Galviren.Command.CashOut, 30.50m, "Vyber").IsError);

            // 100 paid in minus 30.50 paid out leaves 69.50.
            Assert.Equal(69.50m, ecr.CashInDrawer);
            Assert.Equal("OUT 30.50 Vyber", ecr.Journal.Last().Replace(',', '.'));
        }

        [Fact]
        public void Ecr_drawer_opens_and_last_bill_number_is_read()
        {
            Run(Sale("ecr"));

            Assert.False(Command("ecr", Galviren.Command.OpenDrawer).IsError);
            Answer last = Command("ecr", Galviren.Command.GetLastBillNo);

            Assert.Equal(1, ecr.DrawerOpened);
            // The last bill number read back is the one the sale just made.
            Assert.Equal(1, last.BillNo);
        }

        [Fact]
        public void Ecr_copy_is_refused_as_not_possible()
        {
            Answer copy = Command("ecr", Galviren.Command.PrintCopyBill);

            // This register cannot print a copy, so the command answers an error and no COPY line
            // reaches the journal.
            Assert.True(copy.IsError);
            Assert.DoesNotContain(ecr.Journal, l => l.StartsWith("COPY"));
        }

        [Fact]
        public void EKasa_sale_bill_is_registered_and_answers_UID_and_number()
        {
            Bill bill = Run(Sale("ekasa"));

            Assert.True(ekasa.LastDocNo == 1, Errors(bill));
            Assert.Equal(3.49m, ekasa.DayTotal);
            // The UID the stub generated for the document must come back unchanged in the bill's
            // eKasa data.
            Assert.Equal(ekasa.LastUID, bill.EKasaData.UID);
            Assert.Equal(1, bill.NewBillNo);
            Assert.Contains(ekasa.Journal, l => l.StartsWith("Chlieb 2 x 1.25 = 2.50"));
        }

        [Fact]
        public void EKasa_day_report_closes_the_day()
        {
            Run(Sale("ekasa"));

            Answer answer = Command("ekasa", Galviren.Command.DayReport);

            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, ekasa.LastReportNo);
            Assert.Equal(0, ekasa.DayTotal);
            // The day closing appears in the journal as a DRAWER_Z line.
            Assert.Contains("DRAWER_Z", ekasa.Journal);
        }

        [Fact]
        public void EKasa_cash_in_and_out_are_registered_documents()
        {
            Assert.False(Command("ekasa", Galviren.Command.CashIn, 50m, "Vklad").IsError);
            // Paying out 80 exceeds the 50 in the drawer, so it is refused. Then 50 - 20 leaves
            // 30, and only the two accepted movements count as documents.
            Answer refused = Command("ekasa", Galviren.Command.CashOut, 80m, "Vyber");
            Assert.False(Command("ekasa", Galviren.Command.CashOut, 20m, "Vyber").IsError);

            Assert.True(refused.IsError);
            Assert.Equal(30m, ekasa.CashInDrawer);
            Assert.Equal(2, ekasa.LastDocNo);
        }

        [Fact]
        public void EKasa_drawer_copy_clock_and_last_bill_number()
        {
            Run(Sale("ekasa"));
            // Setting the stub's clock three hours behind gives SetDateTime something to correct.
            ekasa.ClockOffset = TimeSpan.FromHours(-3);

            Assert.False(Command("ekasa", Galviren.Command.OpenDrawer).IsError);
            Assert.False(Command("ekasa", Galviren.Command.PrintCopyBill).IsError);
            Answer last = Command("ekasa", Galviren.Command.GetLastBillNo);
            Assert.False(Command("ekasa", Galviren.Command.SetDateTime).IsError);

            Assert.Equal(1, ekasa.DrawerOpened);
            Assert.Equal(1, ekasa.Copies);
            Assert.Equal(1, last.BillNo);
            // the register keeps minutes only
            Assert.InRange(ekasa.ClockOffset.TotalMinutes, -1.1, 0.1);
            // When the command text carries an explicit time, the register is set to that time
            // instead of the current one.
            RunCommand("ekasa", Galviren.Command.SetDateTime, c => c.CommandText = "NASTAV_CAS;01.06.2031 10:20:30");
            Assert.Equal(2031, (DateTime.Now + ekasa.ClockOffset).Year);
        }

        [Fact]
        public void PLU_programming_through_Cash_writes_the_register_table()
        {
            // Port 63 also leads to the binary stub, so the Cash object reaches it directly,
            // without the job queue.
            Environment.SetEnvironmentVariable("GALVIREN_COM63", ecr.SlavePath);
            var cash = new Cash();
            // The arguments are the register type, port 63, a baud rate of 38400 and cash number
            // 1.
            cash.Initialize((int)CashType.EuroF500FP, 63, 38400, 1);
            cash.ClearPLUs();
            PLU plu = cash.CreatePLU();
            plu.PluNumber = 5;
            plu.Name = "Rožok";
            plu.Price = 0.12m;
            plu.DPH = 20m;
            plu.BarCode = "8580000000017";
            plu.Quantity = 100;
            plu.Flag.SaleKind = 2;
            cash.AddPLU(plu);

            cash.SendPLUs();

            // The stub keys its PLU table by PLU number, so entry 5 is the one just sent.
            EuroEcrStub.Plu held = ecr.Plus[5];
            Assert.Equal("Rožok", held.Name);
            Assert.Equal(0.12m, held.Price);
            // The 20 rate arrives at the stub as VAT index 1.
            Assert.Equal(1, held.VatIndex);
            Assert.Equal("8580000000017", held.BarCode);
            Assert.Equal(100m, held.Stock);
        }

        [Fact]
        public void EKasa_PLU_read_and_written_back_through_Cash_keeps_unit_8_and_its_department()
        {
            Environment.SetEnvironmentVariable("GALVIREN_COM65", ekasa.SlavePath);
            // Row 3 is prepared with unit 8 and department 4, values the PLU object created below
            // never sets.
            ekasa.Tables["PLU"] = new Dictionary<int, Dictionary<string, string>>
            {
                [3] = new Dictionary<string, string> { ["PLU_NAME"] = "Syr", ["PLU_PRICE"] = "1.50", ["PLU_TAXRATE"] = "1", ["PLU_DPT"] = "4", ["PLU_UNIT"] = "8",
                    ["PLU_STOCK"] = "10", ["PLU_QUANTITY"] = "0", ["PLU_AMOUNT"] = "0" }
            };
            var cash = new Cash();
            cash.Initialize((int)CashType.EuroF150FlexyE, 65, 115200, 1);
            cash.ClearPLUs();
            PLU plu = cash.CreatePLU();
            plu.PluNumber = 3;
            // Only the number is set, so any values written back must come from the read.
            cash.AddPLU(plu);

            // The read fills the added PLU from the register, and the send writes it back, so unit
            // 8 and department 4 must survive the round trip.
            cash.ReadPLUs(false);
            cash.SendPLUs();

            Assert.Equal("8", ekasa.Tables["PLU"][3]["PLU_UNIT"]);
            Assert.Equal("4", ekasa.Tables["PLU"][3]["PLU_DPT"]);
        }

        [Fact]
        public void Packet_checksum_and_flag_codecs()
        {
            // Regnum frame: FE, type 0, length 1, the cash number, the sum of the data; an Ack whose checksum
            // does not add up is not taken as an answer.
            using (var pty = new PtyPair())
            {
                Environment.SetEnvironmentVariable("GALVIREN_COM64", pty.SlavePath);
                // The driver uses cash number 7 and a 1000 ms timeout. It is called on a worker
                // task because it blocks waiting for the pty side, which this test plays.
                var driver = new EuroCash(new ConfigRegElcom { CashType = CashType.EuroF500FP, Port = 64, CashNo = 7, Timeout = 1000 });
                var call = System.Threading.Tasks.Task.Run(() => driver.GetLastBillNo());
                // The request carries cash number 7 as its one data byte, followed by a two-byte
                // checksum of 7.
                Assert.Equal(new byte[] { 0xFE, 0, 1, 0, 7, 7, 0 }, pty.Read(7, 3000));
                // This type 3 reply carries data 0 but checksum 1. The sum does not match, so the
                // reply is not taken as the Ack and the call fails.
                pty.Write(new byte[] { 0xFE, 3, 1, 0, 0, 1, 0 });
                // Wait rethrows the driver's exception wrapped in an AggregateException.
                var ex = Assert.Throws<AggregateException>(() => call.Wait(10000));
                Assert.Contains("regnum", ex.InnerException.Message);

                // A data block whose checksum does not add up is refused, not acknowledged and used.
                call = System.Threading.Tasks.Task.Run(() => driver.GetLastBillNo());
                pty.Read(7, 3000);
                // This time a valid Ack, data 0 with checksum 0, lets the driver go on to a
                // 12-byte frame. That frame is acknowledged the same way, and the driver then
                // sends a 7-byte one.
                pty.Write(new byte[] { 0xFE, 3, 1, 0, 0, 0, 0 });
                pty.Read(12, 3000);
                pty.Write(new byte[] { 0xFE, 3, 1, 0, 0, 0, 0 });
                pty.Read(7, 3000);
                // This type 2 block of length 3 holds 1, 2, 3, whose sum is 6, but it carries
                // checksum 0, so the driver refuses it with a CheckSum error.
                pty.Write(new byte[] { 0xFE, 2, 3, 0, 1, 2, 3, 0, 0 });
                ex = Assert.Throws<AggregateException>(() => call.Wait(10000));
                Assert.Contains("CheckSum", ex.InnerException.Message);

                // System flag: last bill number in bytes 4-5, saving mode split over bytes 12 and 13, clock as text.
                var flag = new SystemFlag(driver.EuroComm) { LastBillNo = 1234, SafeMode = 3 };
                // 1234 is 0x04D2, stored low byte first as D2, 04.
                Assert.Equal(new[] { 0xD2, 0x04 }, flag.Data.Skip(4).Take(2));
                // Saving mode 3 has both bits set: one lands in bit 7 of byte 12, the other in bit
                // 0 of byte 13.
                Assert.Equal(new[] { 0x80, 0x01 }, new[] { flag.Data[12] & 0x80, flag.Data[13] & 3 });
                Assert.Equal(new DateTime(2009, 4, 30, 17, 53, 36), flag.Date);
                // Setting the price decimals to 4 throws a MessageException.
                Assert.Throws<MessageException>(() => flag.DecimalsShowPrice = 4);
            }

            // PLU flag of the 200/500/2000 family: DPT byte 0, unit bits 4-6 and VAT low bit 7 of byte 1,
            // VAT high bits 0-2 and sale kind bits 3-4 of byte 2, linked PLU in bytes 3-4.
            PLUFlag plu = CashOptions.CreatePLUFlag(CashType.EuroF500FP);
            plu.DPT = 3;
            plu.UnitItem = 2;
            plu.DPH = 5;
            plu.SaleKind = 2;
            plu.JoinPLU = 300;
            // DPT 3 is byte 0. VAT 5 is 101 in binary: its low bit sets bit 7 of byte 1, and its
            // high bits give 2 in byte 2. Adding sale kind 2 shifted into bits 3-4 (16) makes byte
            // 2 equal 18. Linked PLU 300 is 0x012C, stored as 44, 1.
            Assert.Equal(new[] { 3, 168, 18, 44, 1 }, plu.Data);
            Assert.Equal(5, plu.DPH);
            // A VAT index of 8 is refused with a MessageException.
            Assert.Throws<MessageException>(() => plu.DPH = 8);
        }
    }
}
