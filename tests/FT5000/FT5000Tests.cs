/*
 * Runs the TCP eKasa module driver end to end. The constructor loads the device config from JSON,
 * the way the program reads it, and the tests send bills and commands to device code "ft" through
 * the job queue. The assertions then read the stub module's counters, paper lines and last
 * document. Some commands get no answer from the module and return before it has acted, so those
 * tests wait with Until before checking. Every bill is built by Sale, which pays the exact total
 * of its items in cash.
 */
using Galviren.Devices.FT5000;
using Galviren.Stubs.FT5000;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.FT5000
{
    /// <summary>
    /// The FT5000 eKasa module (017), started by the Factory as the program does and driven through OutputDevice
    /// and the job queue against the module stand-in over TCP.
    /// </summary>
    public class FT5000Tests : IDisposable
    {
        /// <summary>
        /// This flag is static, so Factory.Init runs once per process, not once per test instance.
        /// </summary>
        static bool factoryStarted;
        readonly FT5000Printer printer = new FT5000Printer();

        public FT5000Tests()
        {
            if (!factoryStarted)
            {
                factoryStarted = true;
                Factory.Init();
            }
            // Embedded in a till: a sale does not wait for an intake server to run.
            GlobalGalviren.Embedded = true;
            // The device config as the program reads it from its config file.
            var device = new ConfigDevice { Active = true, Codes = new List<string> { "ft" } };
            // CommType 3 with an address and port selects the TCP link to the stub's listening
            // port. The key names are spelled as the driver reads them.
            device.LoadConfigDeviceInternal(DeviceType.FT5000, $"{{\"CommType\":3,\"IpAddress\":\"127.0.0.1\",\"TcpPort\":{printer.Port},\"ExternalDislay\":false}}");
            GlobalGalviren.Config = new ConfigDriver { ConfigDevices = new List<ConfigDevice> { device } };
            GlobalGalviren.CreateOutputDevices();
        }

        public void Dispose()
        {
            GlobalGalviren.DisposeOutputDevices();
            printer.Dispose();
        }

        static Answer Command(Command command, Action<CommandDef> set = null) => RunCommand("ft", command, set);

        static Bill Sale(params BillItem[] more)
        {
            var bill = new Bill
            {
                DeviceInfo = new DeviceInfo { Code = "ft" },
                EKasaData = EKasaData.Empty,
                BillItems =
                {
                    new BillItem { Name = "Rožok", Quantity = 2, UnitPrice = 0.15m, Price = 0.30m, Dph = new Dph(23m), UnitText = "ks" },
                    new BillItem { Name = "Mlieko", Quantity = 1, UnitPrice = 1.00m, Price = 1.00m, Dph = new Dph(19m), UnitText = "ks" },
                },
            };
            bill.BillItems.AddRange(more);
            // Items without a price count as 0, so the two default items give 0.30 + 1.00 = 1.30.
            bill.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = bill.BillItems.Sum(i => i.Price ?? 0) });
            return bill;
        }

        /// <summary>Commands that get no answer from the module are done when the stand-in has read them.</summary>
        static void Until(Func<bool> done) => System.Threading.SpinWait.SpinUntil(done, 5000);

        [Fact]
        public void Sale_bill_registers_and_answers_its_number_UID_and_OKP()
        {
            Bill bill = Run(Sale());

            Assert.True(printer.LastDocNo == 1, Errors(bill));
            Assert.Equal(1, bill.NewBillNo);
            Assert.Equal(printer.Last.UID, bill.EKasaData.UID);
            Assert.Equal(printer.Last.OKP, bill.EKasaData.OKP);
            // the information block's date and time (d.M.yyyy H:mm) come back as the sale date
            Assert.Equal(printer.Last.Date.ToString("yyyy-MM-dd HH:mm"), bill.NewBillSaleDate.ToString("yyyy-MM-dd HH:mm"));
            // names go in the module's code page
            Assert.Contains("Rožok 2 x 0.15 0.30", printer.Paper);
            // The two items total 1.30, which the module adds to its day total.
            Assert.Equal(1.30m, printer.DayTotal);
        }

        [Fact]
        public void Bill_the_module_refuses_answers_its_error()
        {
            // A storno item with a negative price makes the module refuse the bill with state
            // -117, so no document number is used.
            Bill bill = Run(Sale(new BillItem { Name = "Fľaša", Quantity = 1, UnitPrice = 0.10m, Price = -0.10m, Dph = new Dph(23m), SpecificationSale = SaleItemTask.Storno }));

            Assert.Equal(0, printer.LastDocNo);
            Assert.Equal(-117, printer.Last.State);
            Assert.Contains(bill.ReturnedAnswerCollection, a => a.IsError && a.Message.Contains("Referenčné číslo dokladu"));

            // a bill the driver refuses (a VAT rate the module lacks) leaves the drawer opening and the next good bill to the module
            Run(Sale(new BillItem { Name = "Káva", Quantity = 1, UnitPrice = 1.00m, Price = 1.00m, Dph = new Dph(15m) }));
            // This bill at rate 15 is refused by the driver itself, yet the drawer command must
            // still reach the module.
            Command(Galviren.Command.OpenDrawer);
            // Until returns false after 5000 ms instead of throwing, so the following assertion is
            // what fails if the module never acts.
            Until(() => printer.DrawerOpened > 0);
            Assert.Equal(1, printer.DrawerOpened);
            // Neither refused bill used a number, so the next good sale is document 1.
            Assert.Equal(1, Run(Sale()).NewBillNo);
        }

        [Fact]
        public void Day_report_closes_the_day()
        {
            Run(Sale());

            Answer answer = Command(Galviren.Command.DayReport);

            Assert.False(answer.IsError, answer.Message);
            Until(() => printer.DayReports.Count == 1);
            // The day closing sets the day total back to 0 and prints Z with its number 1 and the
            // closed total 1.30.
            Assert.Equal(0, printer.DayTotal);
            Assert.Equal("Z 1 1.30", printer.Paper.Last());
        }

        [Fact]
        public void X_and_month_reports_print_the_totals()
        {
            Run(Sale());
            Command(Galviren.Command.DayReport);

            Answer x = Command(Galviren.Command.XReport);
            Assert.False(x.IsError, x.Message);
            Until(() => printer.XReportCount == 1);
            // After the day closing the X report has no sales left, so it prints 0.00. The month
            // report below still carries the day's 1.30 under the month and year of the module's
            // clock.
            Assert.Equal("X 1 0.00", printer.Paper.Last());
            Answer month = Command(Galviren.Command.MonthReport);
            Assert.False(month.IsError, month.Message);
            Until(() => printer.MonthReportCount == 1);
            Assert.Equal($"MESIAC {printer.Clock:MM.yyyy} 1.30", printer.Paper.Last());
        }

        [Fact]
        public void Cash_in_and_out_are_registered_documents()
        {
            Assert.False(Command(Galviren.Command.CashIn, c => { c.DecValue = 100m; c.DisplayText = "Vklad"; }).IsError);
            Assert.False(Command(Galviren.Command.CashOut, c => { c.DecValue = 30.50m; c.DisplayText = "Výber"; }).IsError);
            Until(() => printer.Documents.Count == 2);

            Assert.Equal(69.50m, printer.CashInDrawer);
            // Cash in registers as type 'V' and cash out as 'v', in that order, and 100 - 30.50
            // leaves 69.50.
            Assert.Equal(new[] { 'V', 'v' }, printer.Documents.Select(d => d.Type));
            Assert.Contains("Výber", printer.Paper);
        }

        [Fact]
        public void Drawer_opens_through_the_printer_sequence()
        {
            Assert.False(Command(Galviren.Command.OpenDrawer).IsError);
            Until(() => printer.DrawerOpened > 0);

            Assert.Equal(1, printer.DrawerOpened);
        }

        [Fact]
        public void Display_shows_the_text()
        {
            Assert.False(Command(Galviren.Command.DisplayShowText, c => c.DisplayText = "Spolu 1.30").IsError);
            Until(() => printer.Display != "");

            // The text is trimmed because the module's display line may hold padding around it.
            Assert.Equal("Spolu 1.30", printer.Display.Trim());
        }

        [Fact]
        public void Clock_is_set()
        {
            Assert.False(Command(Galviren.Command.SetDateTime, c => c.CommandText = "cas;2031-05-06T07:08:00").IsError);
            Until(() => printer.Clock.Year == 2031);

            // A one-minute window allows for the module clock running on after it is set.
            Assert.InRange(printer.Clock, new DateTime(2031, 5, 6, 7, 8, 0), new DateTime(2031, 5, 6, 7, 9, 0));
        }

        [Fact]
        public void Copy_of_a_document_is_printed_and_an_unknown_one_refused()
        {
            Run(Sale());
            string date = printer.Last.Date.ToString("yyyy-MM-dd");

            // The last field is the document number: 1 is the sale just made, and 7 does not exist
            // on that date.
            Answer copy = Command(Galviren.Command.PrintCopyDocument, c => c.CommandText = $"kopia_doklad_1_{date}_1");
            Answer unknown = Command(Galviren.Command.PrintCopyDocument, c => c.CommandText = $"kopia_doklad_1_{date}_7");

            Assert.False(copy.IsError, copy.Message);
            Assert.Equal(1, printer.Copies);
            Assert.True(unknown.IsError);
            Assert.Contains("Doklad sa podľa zadaných hodnôt nenašiel.", unknown.Message);
        }
    }
}
