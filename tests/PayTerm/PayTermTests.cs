/*
 * Runs card-terminal jobs end to end. Each test gets fresh terminal stubs, a nexo service stub and
 * a printer stub on their own ports, a config whose devices point at those ports, and output
 * devices created from it. Run sends one command with its PayData to a device code and returns the
 * answer. The tests then check that answer and what each stub received or booked, per protocol.
 * They cover payment, refund, link test, day totals, receipt copy, the GP licence refusal, cancel
 * packets and two timeouts.
 */
using System.Resources;
using System.Text.RegularExpressions;
using Galviren.Devices.PayTerm;
using Galviren.ProcessingData;
using Galviren.Stubs.EscPosPrinter;
using Galviren.Stubs.PayTerm;
using Newtonsoft.Json;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.PayTerm
{
    /// <summary>
    /// The card terminals of 018, one device per protocol, created by the part's Factory as the
    /// program does and driven by jobs through ServerManager and OutputDevice against the stand-ins:
    /// legacy ECR ("ecr", CSOB), PRTC02 ("ecr2", CSOB v2), prsk05 ("tb5"), nexo ("nexo", P3Pay, read
    /// from its stored settings), GP ECR v3 ("gp", licence-checked) and a receipt printer ("tl").
    /// </summary>
    public class PayTermTests : IDisposable
    {
        const char FS = (char)0x1C;
        /// <summary>
        /// Static, so the factories are initialised once for all tests, although xUnit builds a new
        /// instance for each test.
        /// </summary>
        static bool factoryStarted;

        readonly EcrTerminalStub legacy = new EcrTerminalStub(EcrProtocol.Legacy);
        readonly EcrTerminalStub prtc = new EcrTerminalStub(EcrProtocol.Prtc);
        readonly EcrTerminalStub prsk05 = new EcrTerminalStub(EcrProtocol.Prsk05);
        /// <summary>
        /// GP ECR v3 speaks the Prtc protocol but on its own stub, so requests reaching it can be
        /// told apart from those of ecr2.
        /// </summary>
        readonly EcrTerminalStub gpTerminal = new EcrTerminalStub(EcrProtocol.Prtc);
        /// <summary>
        /// FreePort picks an open port for the nexo service; the device reads it from the JSON
        /// settings below.
        /// </summary>
        readonly NexoServiceStub nexo = new NexoServiceStub(FreePort());
        readonly EscPosPrinterStub printer = new EscPosPrinterStub();

        public PayTermTests()
        {
            if (!factoryStarted)
            {
                factoryStarted = true;
                Galviren.Devices.PayTerm.Factory.Init();
                Galviren.Devices.Printers.Factory.Init();
            }
            GlobalGalviren.Embedded = true;
            var nexoDevice = new ConfigDevice { Active = true, Codes = new List<string> { "nexo" } };
            // The nexo device is configured from a JSON string, as stored settings are read.
            // PrintCustomer "Device" with the code "tl" sends customer receipts to the printer
            // device "tl", which the copy test relies on.
            nexoDevice.LoadConfigDeviceInternal(DeviceType.PayP3Pay, JsonConvert.SerializeObject(new
            {
                CommunicationType = "TCPIP", Protocol = "HTTP", IpAddress = "127.0.0.1", TcpPort = nexo.Port, AuthUser = "pos", AuthPassword = "pos",
                TerminalID = "P3T00001", ServiceStartWait = 0, PrintMerchant = false, PrintCustomer = "Device", PrintCustomerCodes = "tl",
            }));
            // Each ECR device gets its own stub through Link; ecr2 and tb5 share a TerminalID but
            // not a port.
            GlobalGalviren.Config = new ConfigDriver
            {
                ConfigDevices = new List<ConfigDevice>
                {
                    Device("ecr", DeviceType.PayTermEcr, Link(new ConfigPayTermEcr(), legacy)),
                    Device("ecr2", DeviceType.PayTermEcrV2, Link(new ConfigPayTermEcrv2 { TerminalID = "TID00001", MaxWaitTransact = 30, PrintMerchant = false }, prtc)),
                    Device("tb5", DeviceType.PayTermEcrTB5, Link(new ConfigPayTermEcrv2 { TerminalID = "TID00001", MaxWaitTransact = 30, PrintMerchant = false }, prsk05)),
                    Device("gp", DeviceType.PayTermGPEcrV3, Link(new ConfigPayTermEcrv2 { TerminalID = "TID00001", MaxWaitTransact = 30 }, gpTerminal)),
                    nexoDevice,
                    PrinterDevice("tl", printer.Port),
                }
            };
            GlobalGalviren.CreateOutputDevices();
        }

        public void Dispose()
        {
            // Devices are disposed before the stubs they connect to.
            GlobalGalviren.DisposeOutputDevices();
            foreach (var stub in new IDisposable[] { legacy, prtc, prsk05, gpTerminal, nexo, printer })
                stub.Dispose();
        }

        /// <summary>
        /// Points any ECR config, v2 included, at one stub over TCP on loopback, and returns the
        /// same object so it can be used inline.
        /// </summary>
        static T Link<T>(T config, EcrTerminalStub terminal) where T : ConfigPayTermEcr
        {
            config.CommunicationType = PtcCommType.TCPIP;
            config.IpAddress = "127.0.0.1";
            config.TcpPort = terminal.Port;
            return config;
        }

        static Answer Run(string code, Command command, PayData payData = null) => RunCommand(code, command, c => c.PayData = payData);

        /// <summary>
        /// Defaults to a debit sale with no uid. The "2024017" value is passed through and appears
        /// after "s" in the tb5 cancel packet.
        /// </summary>
        static PayData Pay(decimal amount, PayMode mode = PayMode.Debit, string uid = "", string auth = null) =>
            new PayData(mode, 0, uid, amount, "2024017", DateTime.Now, autorizacny_kod: auth);

        /// <summary>
        /// Counts the transactions a stub booked; only ecr, ecr2, tb5 and nexo are mapped, and any
        /// other code throws.
        /// </summary>
        int Booked(string code) => code == "nexo" ? nexo.Journal.Count : new Dictionary<string, EcrTerminalStub> { ["ecr"] = legacy, ["ecr2"] = prtc, ["tb5"] = prsk05 }[code].Journal.Count;

        [Theory]
        [InlineData("ecr")]
        [InlineData("ecr2")]
        [InlineData("tb5")]
        [InlineData("nexo")]
        public void Card_payment_is_approved_and_an_amount_the_bank_refuses_is_declined(string code)
        {
            // 12.50 is approved and 10.13 is declined, so the same device sees both outcomes.
            Answer approved = Run(code, Command.PAY, Pay(12.50m));
            Answer declined = Run(code, Command.PAY, Pay(10.13m));

            Assert.False(approved.IsError, approved.Message);
            Assert.Equal(PayResult.Approved, approved.PayData.odpoved);
            Assert.False(string.IsNullOrEmpty(approved.PayData.autorizacny_kod));
            Assert.False(string.IsNullOrEmpty(approved.PayData.uid));
            Assert.Contains("1111", approved.PayData.karta_cislo);
            Assert.True(declined.IsError);
            Assert.Equal(PayResult.Decline, declined.PayData.odpoved);
            // A decline is an error answer with ErrorNo 1, and the declined attempt is booked too,
            // giving 2.
            Assert.Equal(1, declined.PayData.ErrorNo);
            Assert.Equal(2, Booked(code));
        }

        [Theory]
        [InlineData("ecr", "R")]
        [InlineData("ecr2", "0CR")]
        [InlineData("tb5", "R")]
        [InlineData("nexo", null)]
        public void Refund_is_sent_as_the_protocols_refund(string code, string wire)
        {
            // 4.20 travels as "420". ecr and tb5 send R420, and ecr2 sends its "0CR" code with the
            // amount as C420. The nexo stub records a journal entry of kind refund.
            Answer answer = Run(code, Command.PAY, Pay(4.20m, PayMode.Refund));

            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(PayResult.Approved, answer.PayData.odpoved);
            if (code == "nexo")
                Assert.Equal("refund", nexo.Journal.Single().Kind);
            else
                Assert.Contains(new[] { legacy, prtc, prsk05 }.SelectMany(t => t.Requests), r => r.StartsWith(wire + "420") || r.Contains(wire) && r.Contains("C420"));
        }

        [Theory]
        [InlineData("ecr")]
        [InlineData("ecr2")]
        [InlineData("tb5")]
        [InlineData("nexo")]
        public void Link_test_answers_true(string code)
        {
            Answer answer = Run(code, Command.PayLinkTest);

            Assert.False(answer.IsError, answer.Message);
            // The link test answers "True" as text in Data.
            Assert.Equal("True", answer.Data);
        }

        [Theory]
        [InlineData("ecr")]
        [InlineData("ecr2")]
        [InlineData("tb5")]
        [InlineData("nexo")]
        public void Day_report_gives_the_days_totals_and_closes_the_day(string code)
        {
            // Sales of 12.50 and 7.00 give an income count of 2 and 19.50 in total; the 2.00
            // refund is the only outgoing amount.
            Run(code, Command.PAY, Pay(12.50m));
            Run(code, Command.PAY, Pay(7.00m));
            Run(code, Command.PAY, Pay(2.00m, PayMode.Refund));

            Answer subtotal = Run(code, Command.PayDayReportSubTotal);
            Answer closing = Run(code, Command.PayDayReportTotal);
            // A second closing straight after the first must report zero, showing that the first
            // one reset the day's totals.
            Answer next = Run(code, Command.PayDayReportTotal);

            foreach (var answer in new[] { subtotal, closing })
            {
                Assert.False(answer.IsError, answer.Message);
                System.Xml.XmlConvert.VerifyXmlChars(answer.Message ?? ""); // the text goes into the XML answer file
                var items = JsonConvert.DeserializeObject<DayReportInfo>(answer.Data).Items;
                Assert.Equal(2, items.Where(i => i.InCome == true).Sum(i => i.Count));
                Assert.Equal(19.50m, items.Where(i => i.InCome == true).Sum(i => i.Amount));
                Assert.Equal(2.00m, items.Where(i => i.InCome == false).Sum(i => i.Amount));
            }
            // Items may be null after a closing, so a missing list also counts as 0.
            Assert.Equal(0m, JsonConvert.DeserializeObject<DayReportInfo>(next.Data).Items?.Sum(i => i.Amount) ?? 0m);
        }

        [Fact]
        public void Copy_of_the_last_receipt_is_printed_again_on_the_printer()
        {
            Run("nexo", Command.PAY, Pay(7.20m));
            // The nexo sale itself printed the customer receipt on "tl"; the copy must print the
            // same text a second time.
            Assert.Single(printer.Jobs, j => j.ToString().Contains("SALE 7.20 EUR"));

            Answer copy = Run("nexo", Command.PayPrintCopyLast);

            Assert.False(copy.IsError, copy.Message);
            Assert.Equal(2, printer.Jobs.Count(j => j.ToString().Contains("SALE 7.20 EUR")));
        }

        [Fact]
        public void GP_ECR_v3_payment_is_refused_by_the_licence_check()
        {
            // The expected text is read through a ResourceManager from the main assembly rather
            // than written out here.
            string refusal = new ResourceManager("Galviren.Properties.Resources", typeof(GlobalGalviren).Assembly).GetString("GalvirenNotEntryDeviceLicense");

            Answer answer = Run("gp", Command.PAY, Pay(12.50m));

            Assert.True(answer.IsError);
            Assert.Contains(refusal, answer.Message);
            // No request on the GP stub shows that the payment was refused before the terminal was
            // contacted.
            Assert.Empty(gpTerminal.Requests);
        }

        [Theory]
        [InlineData("ecr", "^R1250$")]
        [InlineData("ecr2", "^PRTC020CC.{32}\\d{8}\\d{4}C1250\u001cI.+\u001cF\\d+\u001c$")]
        [InlineData("tb5", "^C1250\u001ci978\u001cI\\d+\u001cs2024017\u001cA\\d+\u001cw1\u001cx0\u001cV1.00\u001czPosClient\u001c$")]
        [InlineData("nexo", null)]
        public void Cancel_of_a_payment_reaches_each_terminal_in_its_own_packet(string code, string packet)
        {
            Answer sale = Run(code, Command.PAY, Pay(12.50m));
            // The cancel names the sale by the uid and authorisation code the sale answered with;
            // the third call names a sale that never happened.
            Answer cancel = Run(code, Command.PAY, Pay(12.50m, PayMode.Cancel, sale.PayData.uid, sale.PayData.autorizacny_kod));
            Answer unknown = Run(code, Command.PAY, Pay(12.50m, PayMode.Cancel, "99999", "999999"));

            Assert.False(cancel.IsError, cancel.Message);
            Assert.Equal(PayResult.Approved, cancel.PayData.odpoved);
            if (packet != null)
                Assert.Contains(new[] { legacy, prtc, prsk05 }.SelectMany(t => t.Requests), r => Regex.IsMatch(r, packet));
            // Legacy CSOB has no cancel: it refunds; the others name the sale and refuse an unknown one.
            Assert.Equal(code == "ecr", !unknown.IsError);
        }

        [Fact]
        public void Terminal_quiet_longer_than_the_read_timeout_still_completes_the_payment()
        {
            // The stub holds back its result for 6500 ms, and the payment must still be approved.
            prsk05.ResultDelay = 6500;

            Answer answer = Run("tb5", Command.PAY, Pay(12.50m));

            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(PayResult.Approved, answer.PayData.odpoved);
        }

        [Fact]
        public void Terminal_silent_past_the_transaction_wait_answers_an_error()
        {
            ((ConfigPayTermEcrv2)GlobalGalviren.Config.ConfigDevices.Single(d => d.Codes.Contains("tb5")).ConfigDeviceInternal).MaxWaitTransact = 5;
            // With MaxWaitTransact lowered from 30 to 5 in the config and the stub silent for
            // 11000 ms, the payment must end in an error.
            prsk05.ResultDelay = 11000;

            Answer answer = Run("tb5", Command.PAY, Pay(12.50m));

            Assert.True(answer.IsError);
        }
    }
}
