using Galviren.Devices.Pegas;
using Galviren.ProcessingData;
using Galviren.Stubs.Pegas;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.Pegas
{
    /// <summary>
    /// The Pegas eKasa jobs through OutputDevice and PegasEKasa (made by the part's Factory, as the program makes it),
    /// against the register stand-in.
    /// </summary>
    public class PegasTests : IDisposable
    {
        static PegasTests()
        {
            Factory.Init();
            // Embedded in a till: a sale does not wait for an intake server to run.
            GlobalGalviren.Embedded = true;
        }

        readonly PegasRegister register = new PegasRegister();
        readonly List<OutputDevice> devices = new List<OutputDevice>();

        OutputDevice Device(string settings = "") =>
            CreateDevice<PegasEKasa>(DeviceType.PegasEKasa, "pegas", $"{{\"CommunicationType\":1,\"IpAddress\":\"127.0.0.1\",\"TcpPort\":{register.Port},\"ReadTimeout\":400{settings}}}", devices);

        static Bill SaleBill(decimal card = 0.30m, MediumOfPayment second = MediumOfPayment.CreditCard) => EKasaSale(0.25m, card, 19m, second);

        [Fact]
        public void SaleBillIsRegisteredAndAnswersBillNumberAndEKasaData()
        {
            var bill = SaleBill();
            Sell(Device(), bill);

            var receipt = register.Last;
            Assert.Equal(1, receipt.Kind);
            Assert.Equal(0.30m, receipt.VatTotals[23m]);
            Assert.Equal(1.00m, receipt.VatTotals[19m]); // 1.25 sold, 0.25 discount
            Assert.Equal(0.30m, receipt.Payments[2]);
            Assert.Contains("Mlieko 1 x 1.25 = 1.25 (19%)", receipt.Lines);
            Assert.Equal(receipt.No, bill.NewBillNo);
            Assert.StartsWith("O-", bill.EKasaData.UID);
            Assert.Equal(receipt.UID, bill.EKasaData.UID);
            Assert.Equal(receipt.OKP, bill.EKasaData.OKP);
            var answer = Assert.Single(bill.ReturnedAnswerCollection);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(receipt.No, answer.BillNo);
        }

        [Fact]
        public void BillTheRegisterRefusesAnswersTheErrorTableText()
        {
            var device = Device();
            var bill = SaleBill(second: MediumOfPayment.Credit); // a medium the register has not
            device.SendBill(bill, out var ok, CommServerType.FileServer);

            Assert.False(ok);
            var answer = Assert.Single(bill.ReturnedAnswerCollection);
            Assert.True(answer.IsError);
            Assert.Contains("neznáme platidlo", answer.Message);
            Assert.Empty(register.Documents);
            Assert.Null(register.Open);
            // The refused receipt was dropped, so the next bill goes through.
            Sell(device, SaleBill());
            Assert.Equal(1, register.Last.No);
        }

        [Fact]
        public void XReportIsPrinted()
        {
            var answer = Run(Device(), Command.XReport);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, register.XReportCount);
        }

        [Fact]
        public void DayReportClosesTheDayAndAnswersItsNumber()
        {
            var device = Device();
            Sell(device, SaleBill());
            var answer = Run(device, Command.DayReport);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, answer.BillNo);
            Assert.Empty(register.DayVatTotals);
            // A second closing the same day is refused with the table's text.
            var second = Run(device, Command.DayReport);
            Assert.True(second.IsError);
            Assert.Contains("Jedna už bola vykonaná", second.Message);
            Assert.Equal(1, register.DayReportNo);
        }

        [Fact]
        public void MonthReportIsPrinted()
        {
            var answer = Run(Device(), Command.MonthReport);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, register.MonthReportCount);
        }

        [Fact]
        public void CashInIsRegistered()
        {
            var answer = Run(Device(), Command.CashIn, c => { c.DecValue = 50m; c.DisplayText = "Vklad do pokladne"; c.MediumOfPayment = MediumOfPayment.Cash; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(50m, register.DayCashIn);
            Assert.Equal(3, register.Last.Kind);
            Assert.Equal(register.Last.No, answer.BillNo);
            Assert.Equal(register.Last.UID, answer.EKasaData.UID);
        }

        [Fact]
        public void CashOutIsRegistered()
        {
            var answer = Run(Device(), Command.CashOut, c => { c.DecValue = 20m; c.DisplayText = "Výber"; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(20m, register.DayCashOut);
            Assert.Equal(4, register.Last.Kind);
        }

        [Fact]
        public void DrawerOpensAndReportsOpen()
        {
            var device = Device();
            var answer = Run(device, Command.OpenDrawer);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, register.DrawerOpenCount);
            Assert.True(((ICash)device.OutputDriver).IsDrawerOpened());
        }

        [Fact]
        public void TextIsShownOnTheDisplay()
        {
            var answer = Run(Device(), Command.DisplayShowText, c => { c.DisplayPosition = 2; c.DisplayText = "Spolu 1,30 EUR"; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal("Spolu 1,30 EUR", register.Display[1]);
        }

        /// <summary>
        /// The link: replies with a wrong checksum are asked for again, text goes both ways in CP852 within 0x1C frames
        /// whose checksum the register checks, and a register that does not answer ends in the link's timeout text.
        /// </summary>
        [Fact]
        public void LinkAsksAgainForCorruptRepliesAndCarriesCp852()
        {
            var device = Device();
            register.CorruptReplies = 2;
            var answer = Run(device, Command.CashIn, c => { c.DecValue = 10m; c.DisplayText = "Žltá ľalia"; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(0, register.CorruptReplies);
            Assert.Equal("Žltá ľalia 10.00", register.Last.Lines.Single());
            Assert.Equal(register.Last.No, answer.BillNo);
            Assert.Equal(0, register.FramesRejected);

            register.DeviceNo = 2; // frames for device 1 go unanswered
            Assert.False(device.TestDeviceReady(false, false));
            Assert.Contains("neodpovedá", device.DeviceState.EventText);
        }

        /// <summary>
        /// The register's error codes become the table's texts, an unknown code the general one; the sale rules:
        /// payments that differ from the total are refused before the register is asked, and in the non-fiscal sale
        /// mode a bill is printed as text marked invalid on every third line.
        /// </summary>
        [Fact]
        public void ErrorCodesAndSaleRules()
        {
            var device = Device();
            register.FailNext(0x40, 0x30);
            Assert.Contains("odpojená tlačiareň", Run(device, Command.XReport).Message);
            register.FailNext(0x60, 0x99);
            Assert.Contains("Neznáma chyba.", Run(device, Command.OpenDrawer).Message);
            Assert.Equal(0, register.XReportCount + register.DrawerOpenCount);

            var bill = SaleBill(card: 0.50m);
            device.SendBill(bill, out var ok, CommServerType.FileServer);
            Assert.False(ok);
            Assert.Contains("nezhodujú", bill.ReturnedAnswerCollection.Single().Message);
            Assert.Empty(register.Documents);

            Sell(Device(",\"SaleMode\":2"), SaleBill());
            Assert.Equal(2, register.Last.Kind);
            Assert.Equal("", register.Last.UID);
            Assert.Equal(ConfigPegasEKasa.NotValidPaperText, register.Last.Lines[2]);
            Assert.Contains(register.Last.Lines, l => l.StartsWith("Mlieko") && l.EndsWith("1.25"));
        }

        public void Dispose() => DisposeDevices(devices, register);
    }
}
