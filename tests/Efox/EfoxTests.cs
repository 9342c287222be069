using Galviren.Devices.Efox;
using Galviren.ProcessingData;
using Galviren.Stubs.Efox;
using Galviren.Stubs.Pty;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.Efox
{
    /// <summary>
    /// The Efox jobs through OutputDevice and EfoxDriver (made by the part's Factory, as the program makes it),
    /// against the ELFP printer stand-in.
    /// </summary>
    public class EfoxTests : IDisposable
    {
        /// <summary>
        /// A static constructor runs once for the class, and its global settings stay in force for
        /// every test that follows.
        /// </summary>
        static EfoxTests()
        {
            Factory.Init();
            // Embedded in a till: a sale does not wait for an intake server to run.
            GlobalGalviren.Embedded = true;
        }

        readonly ElfpPrinter printer = new ElfpPrinter();
        readonly List<OutputDevice> devices = new List<OutputDevice>();

        /// <summary>
        /// A config passed in replaces the whole default JSON, including the connection type and
        /// address.
        /// </summary>
        OutputDevice Device(string config = null) =>
            CreateDevice<EfoxDriver>(DeviceType.ElcomFP, "efox", config ?? $"{{\"CommType\":3,\"IpAddress\":\"127.0.0.1\",\"TcpPort\":{printer.Port},\"EkasaProtocol\":true}}", devices);

        /// <summary>
        /// Payments are 1.00 in cash plus 0.30 by card, 1.30 in all, which is the total the
        /// receipt's Paid is checked against.
        /// </summary>
        static Bill SaleBill(decimal vat2 = 19m) => EKasaSale(0.25m, 0.30m, vat2);

        [Fact]
        public void SaleBillIsRegisteredAndAnswersBillNumberAndEKasaData()
        {
            var bill = SaleBill();
            Sell(Device(), bill);

            var receipt = printer.Last;
            // The rolls, 2 × 0.15 = 0.30 at 23 %, land in the printer's first VAT total.
            Assert.Equal(0.30m, receipt.VatTotals[1]);
            Assert.Equal(1.00m, receipt.VatTotals[2]); // 1.25 sold, 0.25 discount
            Assert.Equal(1.30m, receipt.Paid);
            Assert.Contains("Platba 2 0.30", receipt.Lines);
            // The receipt number, UID and OKP the printer produced are copied back into the bill
            // and its single answer.
            Assert.Equal(receipt.No, bill.NewBillNo);
            Assert.StartsWith("O-", bill.EKasaData.UID);
            Assert.Equal(receipt.UID, bill.EKasaData.UID);
            Assert.Equal(receipt.OKP, bill.EKasaData.OKP);
            var answer = Assert.Single(bill.ReturnedAnswerCollection);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(receipt.No, answer.BillNo);
        }

        [Fact]
        public void BillWithVatRateThePrinterLacksAnswersTheError()
        {
            var device = Device();
            var bill = SaleBill(vat2: 15m);
            device.SendBill(bill, out var ok, CommServerType.FileServer);

            Assert.False(ok);
            var answer = Assert.Single(bill.ReturnedAnswerCollection);
            Assert.True(answer.IsError);
            Assert.Contains("15%", answer.Message);
            Assert.Empty(printer.Receipts);
            // The receipt left open on the printer is reset by the next check, and the next bill goes through.
            Sell(device, SaleBill());
            // Number 1 shows that the refused bill used up no receipt number.
            Assert.Equal(1, printer.Last.No);
        }

        [Fact]
        public void XReportIsPrinted()
        {
            var answer = Run(Device(), Command.XReport);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, printer.XReportCount);
        }

        [Fact]
        public void DayReportClosesTheDayAndAnswersItsNumber()
        {
            var device = Device();
            Sell(device, SaleBill());
            var answer = Run(device, Command.DayReport);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, printer.ZReportNo);
            // The day closing empties the day's VAT totals.
            Assert.Empty(printer.DayVatTotals);
            // A second closing without sales is refused with the driver's warning.
            Assert.True(Run(device, Command.DayReport).IsError);
            Assert.Equal(1, printer.ZReportNo);
        }

        [Fact]
        public void CashInIsRegistered()
        {
            var answer = Run(Device(), Command.CashIn, c => { c.DecValue = 50m; c.DisplayText = "Vklad do pokladne"; c.MediumOfPayment = MediumOfPayment.Cash; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(50m, printer.DayCashIn);
            Assert.Equal(3, printer.Last.Type);
            // The last document is the cash-in itself, and its number and UID come back in the
            // answer.
            Assert.Equal(printer.Last.No, answer.BillNo);
            Assert.Equal(printer.Last.UID, answer.EKasaData.UID);
        }

        [Fact]
        public void CashOutIsRegistered()
        {
            var answer = Run(Device(), Command.CashOut, c => { c.DecValue = 20m; c.DisplayText = "Výber"; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(20m, printer.DayCashOut);
            Assert.Equal(4, printer.Last.Type);
        }

        [Fact]
        public void CopyOfLastBillIsPrinted()
        {
            var device = Device();
            Sell(device, SaleBill());
            var answer = Run(device, Command.PrintCopyBill);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, printer.CopyCount);
            Assert.Contains("Kopia dokladu 1", printer.Journal);
        }

        /// <summary>The automatic copy after a printed bill fails: the bill still answers as printed.</summary>
        [Fact]
        public void FailedAutomaticCopyLeavesTheSaleAnsweredAsPrinted()
        {
            var device = Device();
            // GlobalGalviren.Config is shared by every test, so the flag is reset in finally even
            // if an assertion fails.
            GlobalGalviren.Config.Embedded.PrintCopyLastBillAuto = true;
            try
            {
                // The next pDR command, the copy printed automatically after the sale, fails with
                // code 203.
                printer.FailNext("pDR", "203");
                var bill = SaleBill();
                Sell(device, bill);
                // No error answers at all: the failed copy is not reported against the sale.
                Assert.Equal("", Errors(bill));
                Assert.Equal(1, printer.Last.No);
            }
            finally
            {
                GlobalGalviren.Config.Embedded.PrintCopyLastBillAuto = false;
            }
        }

        [Fact]
        public void DrawerOpensAndReportsOpen()
        {
            var device = Device();
            var answer = Run(device, Command.OpenDrawer);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, printer.DrawerOpenCount);
            // Drawer state is queried through the driver's ICash interface.
            Assert.True(((ICash)device.OutputDriver).IsDrawerOpened());
        }

        [Fact]
        public void TextIsShownOnTheDisplay()
        {
            var answer = Run(Device(), Command.DisplayShowText, c => { c.DisplayPosition = 1; c.DisplayText = "Spolu 1,30 EUR"; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal("Spolu 1,30 EUR", printer.Display[0]);
        }

        [Fact]
        public void ClockIsSet()
        {
            var answer = Run(Device(), Command.SetDateTime, c => c.CommandText = "NASTAV_CAS;01.06.2031 10:20:30");
            Assert.False(answer.IsError, answer.Message);
            Assert.InRange(printer.Clock, new DateTime(2031, 6, 1, 10, 20, 30), new DateTime(2031, 6, 1, 10, 21, 30));
        }

        [Fact]
        public void LocationIsRegistered()
        {
            var answer = Device().SetLocation(new EKasaLocation { Type = EKasaLocationType.Adress, StreetName = "Hlavná", BuildingNumber = "12", Municipality = "Košice", PostalCode = "04001" });
            Assert.False(answer.IsError, answer.Message);
            // The seven location fields arrive in the printer's order, and parts not set on the
            // location go as empty strings.
            Assert.Equal(new[] { "1", "Hlavná", "12", "", "Košice", "04001", "" }, printer.Location);
        }

        [Fact]
        public void DeviceTestPassesAndReportsTheCoverOpen()
        {
            var device = Device();
            Assert.True(device.TestDeviceReady(false, true, true));
            printer.Properties[12] = "1";
            Assert.False(device.TestDeviceReady(false, true, true));
            Assert.Contains("otvorený kryt", device.DeviceState.EventText);
        }

        /// <summary>The printer's error codes become the driver's texts: the common table, a command's own wording, an unknown code.</summary>
        [Fact]
        public void PrinterErrorCodesAnswerTheirTexts()
        {
            var device = Device();
            // Code 203 on pXR gives the text from the shared error table.
            printer.FailNext("pXR", "203");
            Assert.Contains("V tlačiarni chýba papier", Run(device, Command.XReport).Message);

            // A sale comes first so that the closing reaches the printer; a closing with no sales
            // is refused by the driver itself.
            Sell(device, SaleBill());
            printer.FailNext("pZR", "301");
            var closing = Run(device, Command.DayReport);
            Assert.True(closing.IsError);
            // Code 301 on pZR gives the closing command's own wording.
            Assert.Contains("V tento deň už bola vykonaná jedna uzávierka", closing.Message);

            printer.FailNext("pDR", "999");
            // An unknown code 999 comes back only as the code.
            Assert.Contains("kód: 999", Run(device, Command.PrintCopyBill).Message);
            // The failed copy is not counted.
            Assert.Equal(0, printer.CopyCount);
        }

        /// <summary>
        /// RS232 mode over a pty: the driver's frames carry 0xAA (CP1250 'Ş') escaped both ways with a CRC the
        /// printer checks, and a reply with a bad CRC is asked for again.
        /// </summary>
        [Fact]
        public void Rs232LinkEscapesAndChecksFrames()
        {
            using var pty = new PtyPair();
            // The config's Port 43 with PortAuto off becomes "COM43", which this variable maps to
            // the pty.
            Environment.SetEnvironmentVariable("GALVIREN_COM43", pty.SlavePath);
            // The serial number starts with 'Ş', so the serial number check must carry an escaped
            // 0xAA from printer to driver.
            printer.Properties[11] = "ŞN-01";
            using var link = printer.AttachSerial(pty, linkedNo: 3, corruptReplies: 2);
            var device = Device("{\"CommType\":2,\"Port\":43,\"PortAuto\":false,\"LinkedNo\":3,\"EkasaProtocol\":true,\"SerialNumberCheck\":true,\"SerialNumber\":\"ŞN-01\"}");

            Assert.True(device.TestDeviceReady(false, true, true), device.DeviceState.EventText);
            var answer = Run(device, Command.DisplayShowText, c => { c.DisplayPosition = 1; c.DisplayText = "Şťastný deň"; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal("Şťastný deň", printer.Display[0]);
            // No driver frame failed the printer's escape or CRC checks.
            Assert.Equal(0, printer.FramesRejected);
        }

        /// <summary>At link address 18 the checksum of the driver's RR frame with N(R) 4 starts with 0xAA, which goes out doubled.</summary>
        [Fact]
        public void Rs232LinkEscapesAnAaInTheChecksum()
        {
            using var pty = new PtyPair();
            Environment.SetEnvironmentVariable("GALVIREN_COM44", pty.SlavePath);
            using var link = printer.AttachSerial(pty, linkedNo: 18);
            var answer = Run(Device("{\"CommType\":2,\"Port\":44,\"PortAuto\":false,\"LinkedNo\":18,\"EkasaProtocol\":true}"), Command.XReport);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, printer.XReportCount);
            Assert.Equal(0, printer.FramesRejected);
        }

        public void Dispose() => DisposeDevices(devices, printer);
    }
}
