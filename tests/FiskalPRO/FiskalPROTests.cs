/*
 * Tests the FiskalPRODriver through OutputDevice against a stub printer that speaks its framed
 * protocol over TCP, or over a pty in serial mode. Each test makes devices with Device, which
 * records them in a list so Dispose can close them together with the printer. The test then sends
 * a bill with Sell or a command with Run and compares the answer with the stub's documents, totals
 * and counters. Expected error texts come from the driver's own resources. Some tests make the
 * stub damage a frame or fail a command, then check that the next request still works.
 */
using Galviren.Devices.FiskalPRO;
using Galviren.ProcessingData;
using Galviren.Stubs.FiskalPRO;
using Galviren.Stubs.Pty;
using System.Diagnostics;
using System.Resources;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.FiskalPRO
{
    /// <summary>
    /// The FiskalPRO jobs through OutputDevice and FiskalPRODriver (made by the part's Factory, as the program makes it),
    /// against the FiskalPRO printer stand-in.
    /// </summary>
    public class FiskalPROTests : IDisposable
    {
        /// <summary>
        /// A static constructor runs once for the class, so Factory.Init and the Embedded flag are
        /// set before the first test instance exists.
        /// </summary>
        static FiskalPROTests()
        {
            Galviren.Devices.FiskalPRO.Factory.Init();
            // Embedded in a till: a sale does not wait for an intake server to run.
            GlobalGalviren.Embedded = true;
        }

        /// <summary>
        /// Loads the driver assembly's resource table, so the expected texts are the same strings
        /// the driver puts in its answers.
        /// </summary>
        static readonly ResourceManager Texts = new ResourceManager("Galviren.Devices.FiskalPRO.Properties.Resources", typeof(FiskalPRODriver).Assembly);
        static string Text(string key) => Texts.GetString(key);

        readonly FiskalPROPrinter printer = new FiskalPROPrinter();
        readonly List<OutputDevice> devices = new List<OutputDevice>();

        /// <summary>
        /// By default the device uses the TCP link (CommunicationType 1) on the stub's port. Each
        /// device is added to devices so Dispose can close it.
        /// </summary>
        OutputDevice Device(DeviceType deviceType = DeviceType.FiskalPRO, string config = null) =>
            CreateDevice<FiskalPRODriver>(deviceType, "fpro", config ?? $"{{\"CommunicationType\":1,\"IpAddress\":\"127.0.0.1\",\"TcpPort\":{printer.Port}}}", devices);

        /// <summary>
        /// Only the second item's VAT rate varies. With the defaults, the sale test expects 0.30 at
        /// rate 23, 0.80 at rate 19 (the 1.00 item less a 0.20 discount) and a 0.10 payment line.
        /// </summary>
        static Bill SaleBill(decimal vat2 = 19m) => EKasaSale(0.20m, 0.10m, vat2);

        [Fact]
        public void SaleBillIsRegisteredAndAnswersBillNumberAndEKasaData()
        {
            var bill = SaleBill();
            Sell(Device(), bill);

            var doc = printer.Last;
            Assert.Equal(0.30m, doc.VatTotals[23m]);
            Assert.Equal(0.80m, doc.VatTotals[19m]); // 1.00 sold, 0.20 discount
            Assert.Contains("Platba 2 0.10", doc.Lines);
            Assert.Equal(doc.No, bill.NewBillNo);
            // The stub's UIDs start with "O-", and the driver must return that same UID.
            Assert.StartsWith("O-", bill.EKasaData.UID);
            Assert.Equal(doc.UID, bill.EKasaData.UID);
            Assert.Equal(doc.OKP, bill.EKasaData.OKP);
            // The bill gets a single answer, holding the number of the registered document.
            Assert.Equal(doc.No, Assert.Single(bill.ReturnedAnswerCollection).BillNo);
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
            Assert.Equal(1, answer.BillNo);
            // The closing clears the per-rate day totals and answers Z report number 1.
            Assert.Empty(printer.DayVatTotals);
            // A second closing without sales is refused by the device.
            Assert.Contains(Text("FPro_CommZReportOne"), Run(device, Command.DayReport).Message);
            // The refused second closing leaves the Z number at 1.
            Assert.Equal(1, printer.ZReportNo);
        }

        [Fact]
        public void CashInIsRegistered()
        {
            var answer = Run(Device(), Command.CashIn, c => { c.DecValue = 50m; c.DisplayText = "Vklad do pokladne"; c.MediumOfPayment = MediumOfPayment.Cash; });
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(50m, printer.DayCashIn);
            // Cash in registers as document type 3; cash out, in the next test, registers as type
            // 4.
            Assert.Equal(3, printer.Last.Type);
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
        public void DrawerOpensAndReportsOpen()
        {
            var device = Device();
            var answer = Run(device, Command.OpenDrawer);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(1, printer.DrawerOpenCount);
            // IsDrawerOpened is asked of the driver through ICash, separately from the stub's
            // counter.
            Assert.True(((ICash)device.OutputDriver).IsDrawerOpened());
        }

        [Fact]
        public void TextIsShownOnTheDisplay()
        {
            var answer = Run(Device(), Command.DisplayShowText, c => { c.DisplayPosition = 2; c.DisplayText = "Spolu 1,30 EUR"; });
            Assert.False(answer.IsError, answer.Message);
            // Display position 2 lands at index 1 of the stub's zero-based display lines.
            Assert.Equal("Spolu 1,30 EUR", printer.Display[1]);
        }

        [Fact]
        public void LocationIsRegistered()
        {
            var answer = Device().SetLocation(new EKasaLocation { Type = EKasaLocationType.Adress, StreetName = "Hlavná", BuildingNumber = "12", Municipality = "Košice", PostalCode = "04001" });
            Assert.False(answer.IsError, answer.Message);
            // The stub records nine fields in the order it received them, and the fields left
            // unset arrive empty.
            Assert.Equal(new[] { "1", "0", "0", "Hlavná", "12", "", "Košice", "04001", "" }, printer.Location);
        }

        [Fact]
        public void CardPaymentInPTModeIsApprovedOrDeclined()
        {
            // A card balance of 100 approves the first payment of 60 and declines the second,
            // since only 40 is left.
            printer.CardBalance = 100m;
            // The device type gives the PT mode where the config leaves it unset.
            var device = Device(DeviceType.PayFiskalPRO);
            Answer Pay(decimal sum) => Run(device, Command.PAY, c => c.PayData = new PayData(PayMode.Debit, 0, "", sum, "R1", DateTime.MinValue));

            var approved = Pay(60m);
            Assert.False(approved.IsError, approved.Message);
            Assert.Equal(PayResult.Approved, approved.PayData.odpoved);
            Assert.NotEmpty(approved.PayData.autorizacny_kod);

            var declined = Pay(60m); // 40 left on the card
            Assert.Equal(PayResult.Decline, declined.PayData.odpoved);
            Assert.Contains(Text("FPro_PayDecline"), declined.Message);
            // Only the approved payment joins the card batch.
            Assert.Equal(new[] { 60m }, printer.CardBatch);
            // A PT device sells nothing.
            Assert.True(Run(device, Command.XReport).EventType != TraceEventType.Information);
            // AppMode 2 in the config overrides the device type's default, giving FP mode.
            Assert.Equal(FiskalPROMode.FP, ((ConfigFiskalPRO)Device(DeviceType.PayFiskalPRO, $"{{\"CommunicationType\":1,\"IpAddress\":\"127.0.0.1\",\"TcpPort\":{printer.Port},\"AppMode\":2}}").ConfigDevice.ConfigDeviceInternal).AppMode);
        }

        /// <summary>
        /// Framing: a request the device gets damaged is answered with the table's communication error, and a damaged
        /// reply fails the driver's checksum; the link stays usable.
        /// </summary>
        [Fact]
        public void DamagedFramesAnswerErrors()
        {
            var device = Device();
            printer.DamageNextRequest("FTXREP");
            // The device rejects the damaged request with a communication error and prints no
            // report.
            Assert.Contains(Text("FPro_CommError"), Run(device, Command.XReport).Message);
            Assert.Equal(1, printer.FramesRejected);
            Assert.Equal(0, printer.XReportCount);

            printer.DamageNextReply("FTXREP");
            // The reply is damaged after the device has printed, so the count reaches 1 even
            // though the driver reports a CRC error.
            Assert.Contains(Text("FPro_CommCRCBad"), Run(device, Command.XReport).Message);
            Assert.Equal(1, printer.XReportCount);

            // The next clean request succeeds over the same link.
            Assert.False(Run(device, Command.XReport).IsError);
        }

        /// <summary>The serial mode (RS232, here over a pty) carries the same frames.</summary>
        [Fact]
        public void SerialLinkCarriesTheFrames()
        {
            using var pty = new PtyPair();
            // Port 44 in the serial config below resolves through this variable to the pty slave.
            Environment.SetEnvironmentVariable("GALVIREN_COM44", pty.SlavePath);
            using (printer.AttachSerial(pty))
            {
                var device = Device(config: "{\"CommunicationType\":0,\"Port\":44}");
                var bill = SaleBill();
                Sell(device, bill);
                Assert.Equal(printer.Last.No, bill.NewBillNo);
                // The driver is disposed inside the using block, so its port closes before the
                // stub detaches from the pty.
                device.OutputDriver.Dispose();
            }
        }

        /// <summary>
        /// Status table: a refused bill (a VAT rate the device lacks, no items) answers the table's text and leaves
        /// no document open; a code from the table and an unknown code answer their texts.
        /// </summary>
        [Fact]
        public void StatusCodesAnswerTheirTexts()
        {
            var device = Device();
            var bill = SaleBill(vat2: 15m);
            device.SendBill(bill, out var ok, CommServerType.FileServer);
            // ok is false because the device refused the bill, and the bill's only answer carries
            // the status text.
            Assert.False(ok);
            Assert.Contains("Neplatný index DPH", Assert.Single(bill.ReturnedAnswerCollection).Message);
            // No document stays open after the refusal.
            Assert.Null(printer.Open);

            // This bill has only a Guid and no items.
            var empty = new Bill { Guid = Guid.NewGuid().ToString() };
            device.SendBill(empty, out ok, CommServerType.FileServer);
            Assert.False(ok);
            Assert.Contains("Nie je možné ukončiť doklad bez položiek.", empty.ReturnedAnswerCollection.Single().Message);
            Assert.Empty(printer.Documents);

            // Status 0x01 maps to the paper-out text; 0x99, which the table lacks, maps to the
            // unknown-error text.
            printer.FailNext("FTXREP", 0x01);
            Assert.Contains(Text("FPro_CommPaperOut"), Run(device, Command.XReport).Message);
            printer.FailNext("FTDRAWER", 0x99);
            Assert.Contains(Text("FPro_CommUnknowError"), Run(device, Command.OpenDrawer).Message);

            Sell(device, SaleBill());
            // The refused bills used no number, so this sale becomes document 1.
            Assert.Equal(1, printer.Last.No);
        }

        /// <summary>
        /// Disposes every device made by Device, then the printer.
        /// </summary>
        public void Dispose() => DisposeDevices(devices, printer);
    }
}
