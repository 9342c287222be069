/*
 * Tests for the receipt printer and the EET device. Devices are started from configs built here, a
 * Bill or command is run through the shared helpers, and the test inspects what the ESC/POS stub
 * received over TCP. The Factory is registered once per process, together with an InitDevice
 * handler that supplies a recording driver to a Display device that comes up without one.
 * PrinterConfig points every config, the EET one included, at this test's printer stub, and
 * Printed keeps only the stub connections that carried text. EscPos_encoding_rules builds a
 * CashPrinter directly and checks its byte output without the job queue.
 */
using System.IO;
using System.Resources;
using Galviren.Devices.Printers;
using Galviren.ProcessingData;
using Galviren.Stubs.EET;
using Galviren.Stubs.EscPosPrinter;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.Printers
{
    /// <summary>
    /// The receipt printer (023 CashPrinter) and EET (EETOnline), started by the Factory as the
    /// program does and driven through OutputDevice and the job queue against the ESC/POS and EET
    /// stand-ins.
    /// </summary>
    public class PrinterTests : IDisposable
    {
        /// <summary>
        /// Expected printer texts come from the printer assembly's resources, so the assertions
        /// follow the same resource names the device is expected to answer with.
        /// </summary>
        static readonly ResourceManager Texts = new ResourceManager("Galviren.Devices.Printers.Properties.Resources", typeof(CashPrinter).Assembly);
        /// <summary>
        /// The EET certificate is read from a Printers folder under the test output directory.
        /// </summary>
        static readonly string CertPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printers", "eet-test.p12");
        static bool factoryStarted;

        /// <summary>
        /// Each test instance gets its own stub on its own port; PrinterConfig copies that port
        /// into every config, and Dispose closes the stub.
        /// </summary>
        readonly EscPosPrinterStub printer = new EscPosPrinterStub();

        public PrinterTests()
        {
            if (!factoryStarted)
            {
                factoryStarted = true;
                Factory.Init();
                // Subscribing inside the once-only block keeps handlers from piling up across
                // tests. The handler leaves any driver already set on the event alone and fills in
                // only a missing display driver.
                GlobalGalviren.GalvirenEvents.InitDevice += (s, e) => { if (e.DeviceType == DeviceType.Display && e.OutputDriver == null) e.OutputDriver = new RecordingDisplay(); };
            }
            // Embedded in a till: a sale does not wait for an intake server to run.
            GlobalGalviren.Embedded = true;
        }

        public void Dispose()
        {
            GlobalGalviren.DisposeOutputDevices();
            printer.Dispose();
        }

        CashPrinterConfig PrinterConfig(CashPrinterConfig config = null)
        {
            // The config passed in may be an EETOnlineConfig. EETConfig relies on getting the same
            // object back so that it can cast it and add the EET settings on top of the printer
            // connection.
            config = config ?? new CashPrinterConfig();
            config.CashPrinterType = CashPrinterType.EpsonTM88;
            config.CommType = CashPrinterCommType.TCPIP;
            config.IpAddress = "127.0.0.1";
            config.TcpPort = printer.Port;
            config.FooterEnterCount = 1;
            return config;
        }

        /// <summary>The connections that printed text (a state check sends only DLE EOT).</summary>
        IEnumerable<EscPosPrinterStub.Job> Printed => printer.Jobs.Where(j => j.Text.ToString().Trim().Length > 0);

        /// <summary>
        /// The amounts balance: 4 × 2.50 = 10 plus 22.41 gives 32.41, and the payments 20 + 12.41
        /// also give 32.41. EETSale reports the same total.
        /// </summary>
        static Bill Sale(string code) => new Bill
        {
            DeviceInfo = new DeviceInfo { Code = code },
            BillItems =
            {
                new BillItem { Name = "Rohlík", Quantity = 4, UnitPrice = 2.50m, Price = 10m },
                new BillItem { Name = "Mléko", Price = 22.41m, DiscountItem = new Bill.Discount("Sleva", 10, 2.49m, new Dph(21m), SaleItemTask.Normal) },
            },
            Payments =
            {
                new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 20m, Text = "Hotovost" },
                new Bill.Payment { MediumOfPayment = MediumOfPayment.CreditCard, PaymentValue = 12.41m, Text = "Karta" },
            },
        };

        [Fact]
        public void Sale_bill_prints_items_discount_and_payments()
        {
            var config = PrinterConfig();
            // SendDiscountItem is switched on so that the "Sleva" discount line appears in the
            // printed text.
            config.SendDiscountItem = true;
            Start(Device("tl", DeviceType.CashPrinter, config));

            Bill bill = Run(Sale("tl"));

            Assert.DoesNotContain(bill.ReturnedAnswerCollection, a => a.IsError);
            // The whole bill is expected in a single connection that carried text; state checks
            // are filtered out by Printed.
            var job = Assert.Single(Printed);
            string text = job.ToString();
            Assert.Contains("Rohlík", text);
            Assert.Contains("Mléko", text);
            Assert.Contains("Sleva", text);
            Assert.Contains("Hotovost", text);
            // Commas are replaced with dots so that the check passes whichever decimal separator
            // the amount is printed with.
            Assert.Contains("12.41", text.Replace(',', '.'));
            // Besides text, the stub records control events such as the code page selection and
            // the paper cut.
            Assert.Contains("codepage 852", job.Events);
            Assert.Contains("cut", job.Events);
        }

        [Fact]
        public void Copies_print_the_number_asked()
        {
            Start(Device("tl", DeviceType.CashPrinter, PrinterConfig()));
            Bill bill = Sale("tl");
            bill.CountOfCopies = 2;

            Run(bill);

            string text = string.Concat(Printed.Select(j => j.ToString()));
            // Splitting on the item name and subtracting one counts its occurrences. Three
            // occurrences give four pieces, so 4 − 1 = 3: the bill plus the two copies asked for.
            Assert.Equal(3, text.Split(new[] { "Rohlík" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void Open_drawer_command_sends_the_drawer_pulse()
        {
            Start(Device("tl", DeviceType.CashPrinter, PrinterConfig()));
            var bill = new Bill { DeviceInfo = new DeviceInfo { Code = "tl" }, Commands = { new CommandDef(false, Command.OpenDrawer, 1, null, true) } };

            Run(bill);

            Assert.Contains("drawer 0 20 150", printer.Jobs.SelectMany(j => j.Events));
            // Besides the recorded event, the stub counts exactly one drawer pulse for the single
            // OpenDrawer command.
            Assert.Equal(1, printer.DrawerPulses);
        }

        [Fact]
        public void Display_commands_go_to_the_external_display()
        {
            var config = PrinterConfig();
            // ExternDisplayCodes names "disp", so display commands sent to "tl" go to that device.
            config.ExternDisplayCodes = "disp";
            // The display has no config, so its driver comes from the InitDevice handler
            // registered in the constructor, a RecordingDisplay.
            Start(Device("tl", DeviceType.CashPrinter, config), Device("disp", DeviceType.Display, null));
            var bill = new Bill { DeviceInfo = new DeviceInfo { Code = "tl" }, Commands = { new CommandDef(false, Command.DisplayShowText, 1, null, true) { DisplayText = "Celkem 32,41", DisplayPosition = 2 } } };

            Run(bill);

            var display = (RecordingDisplay)GlobalGalviren.GetOutputDeviceByCode("disp", true).OutputDriver;
            // Entries have the form "position:text", so "2:Celkem 32,41" shows that both the
            // position and the text were passed through unchanged.
            Assert.Equal(new[] { "2:Celkem 32,41" }, display.Shown);
            Assert.Empty(Printed);
        }

        [Fact]
        public void State_check_reports_paper_end_and_blocks_the_sale()
        {
            Start(Device("tl", DeviceType.CashPrinter, PrinterConfig()));
            // The paper end is switched on only after the printer has started, so that it is first
            // seen by the explicit state check.
            printer.PaperEnd = true;
            OutputDevice device = GlobalGalviren.GetOutputDeviceByCode("tl", true);

            device.TestDeviceReady(true);
            Bill bill = Run(Sale("tl"));

            Assert.Equal(Texts.GetString("CashPrinter_NoPaper"), device.DeviceState.EventText);
            // The same no-paper text reaches the sale's answers, and Printed stays empty, so the
            // sale was refused rather than printed.
            Assert.Contains(bill.ReturnedAnswerCollection, a => a.Message.Contains(Texts.GetString("CashPrinter_NoPaper")));
            Assert.Empty(Printed);
        }

        EETOnlineConfig EETConfig(EETServiceStub eet)
        {
            // CustomServiceUrl points the EET device at the service stub.
            var config = (EETOnlineConfig)PrinterConfig(new EETOnlineConfig());
            config.OnlineMode = EETOnlineMode.Production_PlaygroundURL;
            config.CustomServiceUrl = eet.Url;
            config.CertPath = CertPath;
            config.UIPassword = "eet";
            return config;
        }

        static Bill EETSale(string code, string dic)
        {
            Bill bill = Sale(code);
            // The total 32.41 matches Sale, and 26.79 + 5.62 = 32.41. The DIC argument decides
            // whether the stub accepts the sale.
            bill.EETData = new EETData(EETSaleMode.SendAndPrint, null, dic, 11, "P1", "2024/0815", DateTime.Now, 0, 32.41m, 26.79m, 5.62m,
                null, null, null, null, null, null, null, null, null, null, null, null, true, null, null, null, null, null);
            return bill;
        }

        [Fact]
        public void EET_bill_gets_its_FIK_and_prints_it()
        {
            using (var eet = new EETServiceStub(FreePort()))
            {
                Start(Device("eet", DeviceType.EET, EETConfig(eet)));

                Bill bill = Run(EETSale("eet", "CZ00000019"));

                // The stub registered exactly one sale. Its key is the FIK, which must appear on
                // the bill and on the receipt after a "FIK:" line.
                string fik = Assert.Single(eet.Registered.Keys);
                Assert.Equal(fik, bill.EETData.FIK);
                Assert.Contains("FIK:\n" + fik, Printed.Single().ToString());
                Assert.Contains(bill.ReturnedAnswerCollection, a => a.EETData?.FIK == fik && !a.IsError);
            }
        }

        [Fact]
        public void EET_bill_refused_by_the_service_answers_the_error()
        {
            using (var eet = new EETServiceStub(FreePort()))
            {
                Start(Device("eet", DeviceType.EET, EETConfig(eet)));

                Bill bill = Run(EETSale("eet", "CZ99999999"));

                // The stub refuses this DIC: nothing is registered, no FIK is set, and the error
                // message carrying "(6)" is copied into the answers.
                Assert.Empty(eet.Registered);
                Assert.Null(bill.EETData.FIK);
                Assert.Contains("(6)", bill.EETData.ErrorMessage);
                Assert.Contains(bill.ReturnedAnswerCollection, a => a.EETData?.ErrorMessage == bill.EETData.ErrorMessage);
            }
        }

        [Fact]
        public void EscPos_encoding_rules()
        {
            var config = PrinterConfig();
            // The printer is built directly from the config, outside the Factory and the queue;
            // SendText returns the bytes it would send.
            var cashPrinter = new CashPrinter((IConfigDevice)config);
            // Code page: ESC t 18 and the text in code page 852; Ascii drops the accents.
            var bytes = cashPrinter.SendText(new[] { new TextItem("Žluťoučký", null) }, new CashPrinter.PrintPaperOptions(false, false, false));
            Assert.Equal(new byte[] { 0x1B, 0x74, 18 }, bytes.Take(3));
            Assert.True(Contains(bytes, System.Text.Encoding.GetEncoding(852).GetBytes("Žluťoučký")));
            // Converting to ASCII drops the accents letter by letter, so "Žluťoučký" becomes
            // "Zlutoucky".
            Assert.Equal(System.Text.Encoding.ASCII.GetBytes("Zlutoucky"), CashPrinter.ConvertToPrintText("Žluťoučký", TextConvertType.Ascii, null));
            // Fonts: ESC ! with bit 0 alternative font, 8 bold, 16 double height, 32 double width, 128 underline.
            bytes = cashPrinter.SendText(new[] { new TextItem("B", new FontAttribute { Bold = true, DoubleWidth = true }) }, new CashPrinter.PrintPaperOptions(false, false, false));
            // Following the bit values above, Bold (8) plus DoubleWidth (32) gives 8 + 32 = 40 as
            // the ESC ! parameter.
            Assert.True(Contains(bytes, new byte[] { 0x1B, 0x21, 40 }));
            // Barcode: Code39 as GS k 4 with the data in asterisks, NUL-terminated; QR through GS ( k.
            bytes = cashPrinter.SendText(new[] { new TextItem("", null) { BarCode = new BarCode { Code = "123", CodeType = BarCodeType.Code39 } } }, new CashPrinter.PrintPaperOptions(false, false, false));
            // The data "123" is sent as "*123*" followed by a 0 byte.
            Assert.True(Contains(bytes, new byte[] { 0x1D, 0x6B, 4, (byte)'*', (byte)'1', (byte)'2', (byte)'3', (byte)'*', 0 }));
            bytes = cashPrinter.SendText(new[] { new TextItem("", null) { BarCode = new BarCode { Code = "https://x", CodeType = BarCodeType.QR } } }, new CashPrinter.PrintPaperOptions(false, false, false));
            Assert.True(Contains(bytes, new byte[] { 0x1D, 0x28, 0x6B, 12, 0, 0x31, 0x50, 0x30, (byte)'h' }));
            // ToFile: plain text without the commands, in the printer's code page.
            config.CommType = CashPrinterCommType.ToFile;
            config.FileDirectory = Path.Combine(Path.GetTempPath(), "galviren-printer-" + Guid.NewGuid().ToString("N"));
            cashPrinter.PrintFreeText("Žluťoučký");
            // The folder name contains a new Guid, so the written file must be the only one in it.
            byte[] file = File.ReadAllBytes(Directory.GetFiles(config.FileDirectory).Single());
            Assert.Equal("Žluťoučký", System.Text.Encoding.GetEncoding(852).GetString(file).Trim());
        }

        [Fact]
        public void Config_grid_shows_the_localized_category()
        {
            // The settings grid reads the category through TypeDescriptor, i.e. through CategoryAttribute.
            var property = System.ComponentModel.TypeDescriptor.GetProperties(PrinterConfig())[nameof(CashPrinterConfig.CommType)];
            // The category is the localized text with a "1. " prefix, read the way the settings
            // grid reads it.
            Assert.Equal("1. " + Texts.GetString("CashPrinter_BasicCategory"), property.Category);
        }

        /// <summary>
        /// Every start index from 0 to Count − part.Length is tried. For example, a 10-byte list
        /// and a 3-byte part are compared at indexes 0 through 7.
        /// </summary>
        static bool Contains(List<byte> bytes, byte[] part) =>
            Enumerable.Range(0, bytes.Count - part.Length + 1).Any(i => bytes.Skip(i).Take(part.Length).SequenceEqual(part));

        /// <summary>A customer display device (no display driver exists in this version): records what it is told to show.</summary>
        class RecordingDisplay : IOutputDriver, ICustomerDisplay
        {
            /// <summary>
            /// Each call on the driver appends one entry in call order, so the tests can compare
            /// the whole sequence.
            /// </summary>
            public List<string> Shown = new List<string>();
            public void DisplayText(int position, string text) => Shown.Add($"{position}:{text}");
            public void DisplayRunDemo() => Shown.Add("demo");
            public void DisplayClear() => Shown.Add("clear");
            public void DisplayData(DisplayData data) => Shown.Add("data");
            /// <summary>
            /// Reporting true lets the display device count as ready for the commands sent to it.
            /// </summary>
            public bool TestDevice(int situation = 0) => true;
            public event DeviceState4.ChangeStateHandler ChangeState;
            public event ShowProgressEventHandler ShowProgress;
            public bool CheckPortIdentity(PortChangeEventArgs e) => false;
            public void InitDriver() { }
            public InfoDevice GetDeviceInfo() => null;
            public void Dispose() { }
        }
    }
}
