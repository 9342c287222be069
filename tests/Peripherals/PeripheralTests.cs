/*
 * Tests for the cash drawer, scanner and weight scale. Each test builds a stub device on a
 * pseudo-terminal pair and publishes the stub's slave path in a GALVIREN_COM<port> environment
 * variable. It then starts the configured device through the shared helpers and sends it commands
 * the same way a job would. Stubs live in a per-test list and are closed in Dispose, after the
 * global output devices are disposed. Results are checked against the stub's recorded counters and
 * against error texts read from the device assemblies' own resources.
 */
using System.Resources;
using System.Threading;
using Galviren.Devices.Drawer;
using Galviren.Devices.Printers;
using Galviren.Devices.Scanner;
using Galviren.Devices.ScaleWeight;
using Galviren.Stubs.Drawer;
using Galviren.Stubs.EscPosPrinter;
using Galviren.Stubs.Pty;
using Galviren.Stubs.Scale;
using Galviren.Stubs.Scanner;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.Peripherals
{
    /// <summary>
    /// Cash drawer (013), scanner (025) and weight scale (024), started by their Factories as the program does and
    /// driven through OutputDevice and the job queue against the stand-ins on pty pairs.
    /// </summary>
    public class PeripheralTests : IDisposable
    {
        /// <summary>
        /// Expected scale error texts come from the scale assembly's resources, keyed by the
        /// resource names in the theory data, so the test holds no wording of its own.
        /// </summary>
        static readonly ResourceManager ScaleTexts = new ResourceManager("Galviren.Devices.ScaleWeight.Properties.ScaleResources", typeof(WeightScale).Assembly);
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so this static flag lets the
        /// four Factory Init calls run only once per process.
        /// </summary>
        static bool factoriesStarted;
        /// <summary>
        /// Every stub registered through OnPort, plus the printer stub, ends up here so that
        /// Dispose can close all of them whatever the test created.
        /// </summary>
        readonly List<IDisposable> stubs = new List<IDisposable>();

        public PeripheralTests()
        {
            if (!factoriesStarted)
            {
                factoriesStarted = true;
                Galviren.Devices.Drawer.Factory.Init();
                Galviren.Devices.Scanner.Factory.Init();
                Galviren.Devices.ScaleWeight.Factory.Init();
                Galviren.Devices.Printers.Factory.Init();
            }
            // Other test classes set this global to false, so each test sets it again rather than
            // relying on the value left by an earlier test.
            GlobalGalviren.Embedded = true;
        }

        public void Dispose()
        {
            // Devices are disposed first so that they release their ports before the stubs on the
            // other side are closed.
            GlobalGalviren.DisposeOutputDevices();
            stubs.ForEach(s => s.Dispose());
        }

        /// <summary>A stand-in on the serial port "COM" + port.</summary>
        T OnPort<T>(T stub, int port, string slavePath) where T : IDisposable
        {
            stubs.Add(stub);
            // The drawer and scale tests reuse ports 71 and 73, so each call overwrites the
            // variable with the new stub's path. OnPort must therefore run before Start.
            Environment.SetEnvironmentVariable("GALVIREN_COM" + port, slavePath);
            return stub;
        }

        static ConfigCashDrawer DrawerConfig(int port) => new ConfigCashDrawer { CommType = DrawerCommType.RS232, Port = port, ReadTimeout = 500 };

        /// <summary>
        /// The port is always 73, which matches the OnPort call in every scale test.
        /// </summary>
        static ConfigScale ScaleConfig(ScaleCommProtocolAndroid protocol) => new ConfigScale { Port = 73, CommProtocol = protocol, ReadTimeout = 500 };

        [Fact]
        public void Open_drawer_command_opens_the_drawer_and_state_command_reads_it()
        {
            var drawer = new CashDrawerStub();
            OnPort(drawer, 71, drawer.SlavePath);
            Start(Device("drw", DeviceType.CashDrawer, DrawerConfig(71)));

            // Checking for the closed state first shows that the later "True" comes from the
            // OpenDrawer command and not from the stub's initial state.
            Assert.Equal("False", RunCommand("drw", Galviren.Command.IsDrawerOpened).Data);
            Answer opened = RunCommand("drw", Galviren.Command.OpenDrawer);

            Assert.False(opened.IsError, opened.Message);
            Assert.Equal("True", RunCommand("drw", Galviren.Command.IsDrawerOpened).Data);
            // The stub counts exactly one pulse, so OpenDrawer sent one opening and the two state
            // reads sent none.
            Assert.Equal(1, drawer.Pulses);
        }

        [Fact]
        public void Drawer_that_does_not_answer_gives_its_error()
        {
            // A bare pair has nothing answering on the far side, so the drawer's state request
            // gets no reply within the read timeout.
            var line = new PtyPair();
            OnPort(line, 72, line.SlavePath);
            Start(Device("drw", DeviceType.CashDrawer, DrawerConfig(72)));

            Answer answer = RunCommand("drw", Galviren.Command.IsDrawerOpened);

            Assert.True(answer.IsError);
            Assert.Equal(new ResourceManager("Galviren.Devices.Drawer.Properties.Resources", typeof(CashDrawer).Assembly).GetString("DrawerCommNotAnswer"), answer.Message);
        }

        [Fact]
        public void Printer_naming_the_drawer_opens_it_after_a_bill()
        {
            var drawer = new CashDrawerStub();
            OnPort(drawer, 71, drawer.SlavePath);
            var printer = new EscPosPrinterStub();
            // The printer stub is reached over TCP on its own port, so it needs no COM variable
            // and is added to the list directly.
            stubs.Add(printer);
            // Because of ExternDevice, ExternalDrawerCodes "drw" and an empty OpenDrawerSequence,
            // the opening after printing goes to the device coded "drw" instead of as a pulse
            // through the printer. The last assertion checks this.
            var printerConfig = new CashPrinterConfig
            {
                CashPrinterType = CashPrinterType.EpsonTM88, CommType = CashPrinterCommType.TCPIP, IpAddress = "127.0.0.1", TcpPort = printer.Port,
                OpenDrawerAfterPrint = true, DrawerConnectorType = DrawerConnectorType.ExternDevice, OpenDrawerSequence = "", ExternalDrawerCodes = "drw",
            };
            Start(Device("tl", DeviceType.CashPrinter, printerConfig), Device("drw", DeviceType.CashDrawer, DrawerConfig(71)));
            var bill = new Bill
            {
                DeviceInfo = new DeviceInfo { Code = "tl" }, AutoOpenDrawer = true,
                BillItems = { new BillItem { Name = "Rohlík", Quantity = 1, UnitPrice = 2.50m, Price = 2.50m } },
                Payments = { new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 2.50m, Text = "Hotovost" } },
            };

            Run(bill);

            Assert.Contains("Rohlík", string.Concat(printer.Jobs.Select(j => j.ToString())));
            // The pulse is polled for up to 2000 ms rather than asserted at once, because the test
            // does not expect it to have arrived when Run returns.
            Assert.True(SpinWait.SpinUntil(() => drawer.Pulses == 1, 2000));
            Assert.Equal(0, printer.DrawerPulses);
        }

        [Fact]
        public void Scanned_code_arrives_through_ExtScannerRead()
        {
            // Two scanner devices are set up: "scan" reads port 74, and "pos" is an ExtDevice
            // scanner naming "scan" in ExternScannerCodes. The ScennerData command is sent to
            // "pos" but the code is read by "scan".
            var scanner = new ScannerStub();
            OnPort(scanner, 74, scanner.SlavePath);
            Start(Device("scan", DeviceType.Scanner, new ConfigScanner { Port = 74, ReadTimeout = 300 }),
                Device("pos", DeviceType.Scanner, new ConfigScanner { CommType = ScannerCommType.ExtDevice, ExternScannerCodes = "scan" }));
            var events = new List<string>();
            ((IBarCodeScanner)GlobalGalviren.GetOutputDeviceByCode("scan", true).OutputDriver).ScannerData += (s, e) => events.Add(e.Data);

            // The code is written from the stub side, before the command is run.
            scanner.Scan("8594001234567");
            Answer answer = RunCommand("pos", Galviren.Command.ScennerData);

            Assert.Equal("8594001234567", answer.Data);
            // The event on "scan"'s driver fired exactly once with the same code that "pos"
            // returned.
            Assert.Equal(new[] { "8594001234567" }, events);
            // Nothing more scanned: the read ends in the scanner's error.
            Assert.True(RunCommand("pos", Galviren.Command.ScennerData).IsError);
        }

        [Fact]
        public void Scale_command_returns_the_weight_on_the_scale()
        {
            var scale = new CasScaleStub { Weight = 1.234m };
            OnPort(scale, 73, scale.SlavePath);
            Start(Device("vaha", DeviceType.WeightScale, ScaleConfig(ScaleCommProtocolAndroid.CAS_DC1)));

            Answer answer = RunCommand("vaha", Galviren.Command.ScaleData, c => c.ScaleData = new ScaleData(ScaleMode.Weight, "t1"));

            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1.234m, answer.ScaleData.hmotnost);
            Assert.Equal("kg", answer.ScaleData.mj);
            Assert.Equal(ScaleResult.OK, answer.ScaleData.odpoved);
        }

        [Fact]
        public void Scale_with_price_protocol_returns_weight_and_total()
        {
            // With Weight 0.5 and UnitPrice 3.98 the stub's price protocol gives 0.5 × 3.98 =
            // 1.99, which is the expected suma.
            var scale = new CasScaleStub { Weight = 0.5m, UnitPrice = 3.98m };
            OnPort(scale, 73, scale.SlavePath);
            Start(Device("vaha", DeviceType.WeightScale, ScaleConfig(ScaleCommProtocolAndroid.CAS_DC2)));

            Answer answer = RunCommand("vaha", Galviren.Command.ScaleData, c => c.ScaleData = new ScaleData(ScaleMode.Weight, "t2"));

            Assert.Equal(0.5m, answer.ScaleData.hmotnost);
            Assert.Equal(1.99m, answer.ScaleData.suma);
        }

        [Theory]
        [InlineData("unstable", "ScaleDeviceUnstable")]
        [InlineData("overload", "ScaleDeviceOverweight")]
        [InlineData("notready", "ScaleDeviceNotReady")]
        [InlineData("empty", "ScaleDeviceZeroWeight")]
        [InlineData("protocol", "ScaleDeviceUnknowProtocol")]
        public void Scale_reading_that_cannot_be_used_returns_its_error(string state, string text)
        {
            // Each case switches on one fault. "unstable" clears Stable, "overload" and "notready"
            // set their flags, and "empty" keeps the flags clear but sets Weight to 0. "protocol"
            // keeps a good reading but configures F501 against the CAS stub.
            var scale = new CasScaleStub { Weight = 2m, Stable = state != "unstable", Overload = state == "overload", NotReady = state == "notready" };
            if (state == "empty")
                scale.Weight = 0;
            OnPort(scale, 73, scale.SlavePath);
            Start(Device("vaha", DeviceType.WeightScale, ScaleConfig(state == "protocol" ? ScaleCommProtocolAndroid.F501 : ScaleCommProtocolAndroid.CAS_DC1)));

            Answer answer = RunCommand("vaha", Galviren.Command.ScaleData, c => c.ScaleData = new ScaleData(ScaleMode.Weight, "t3"));

            Assert.True(answer.IsError);
            Assert.Equal(ScaleTexts.GetString(text), answer.Message);
            // Besides the message, the scale data in the answer is marked Error, so callers
            // reading only odpoved also see the failure.
            Assert.Equal(ScaleResult.Error, answer.ScaleData.odpoved);
        }
    }
}
