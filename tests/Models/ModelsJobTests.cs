/*
 * Checks the job and answer models across their wire forms. A GalvirenJobData read from XML,
 * serialised to JSON and read back, then written to XML again must hold the same sale each time.
 * Legacy command texts are parsed into commands with their values. An Answer round-trips through
 * JSON directly and inside CommServerAnswer. The licence manager and License refuse bad codes and
 * report expiry.
 */
using System.Linq;
using Galviren.Core;
using Newtonsoft.Json;
using Tools;
using Xunit;

namespace Galviren.Tests.Models
{
    /// <summary>
    /// The models as the servers use them: a job (GalvirenJobData) in XML and JSON, legacy command texts,
    /// answers sent back as JSON, the licence check.
    /// </summary>
    public class ModelsJobTests
    {
        const string SaleXml = @"<uctenka><guid>g-7</guid><zariadenie><kod>FP1</kod></zariadenie>
  <polozky><kod>A1</kod><nazov>Rozok</nazov><polCena>0.30</polCena><mnozstvo>3</mnozstvo><jednCena>0.10</jednCena><dph><hodnota>20</hodnota></dph></polozky>
  <platidla><hotovost>0.30</hotovost></platidla></uctenka>";

        /// <summary>
        /// Checks the device code, the single item's name, price and quantity, and the cash
        /// payment; every form of the job must pass it.
        /// </summary>
        static void AssertSale(Bill bill)
        {
            Assert.Equal("FP1", bill.DeviceInfo.Code);
            Assert.Equal(("Rozok", 0.30m, 3m), (bill.BillItems.Single().Name, bill.BillItems.Single().Price.Value, bill.BillItems.Single().Quantity.Value));
            Assert.Equal(0.30m, bill.Payments.Single(x => x.MediumOfPayment == MediumOfPayment.Cash).PaymentValue);
        }

        [Fact]
        public void Job_bill_read_from_xml_and_json_and_written_back()
        {
            // Setting XmlData alone yields both the Bill and the Command; for this sale XML the
            // Command is Sale.
            var xmlJob = new GalvirenJobData { XmlData = SaleXml };
            AssertSale(xmlJob.Bill);
            Assert.Equal(Command.Sale, xmlJob.Command);

            // The JSON job carries the bill in "task", as the HTTP API receives it.
            var json = JsonConvert.SerializeObject(new GalvirenJobData { Bill = xmlJob.Bill, Guid = "g-7", IsAsync = true }, GalvirenJobData.GalvirenJobConverter.Settings);
            var jsonJob = GalvirenJobData.FromJSON(json);
            Assert.Equal(("g-7", true), (jsonJob.Guid, jsonJob.IsAsync));
            AssertSale(jsonJob.Bill);

            // Third hop: the bill read from JSON is written to XML and read again, so all three
            // forms carry the same sale.
            AssertSale(new GalvirenJobData { XmlData = jsonJob.Bill.BillToXml() }.Bill);

            // An eKasa bill with no paragon date keeps none when it is written back and read again.
            var eKasaBill = Bill.BillFromXml(SaleXml.Replace("</uctenka>", "<EKasaData x-mod=\"1\" /></uctenka>"));
            // The empty EKasaData element has no datumParagon, and the round trip must not fill
            // one in.
            Assert.Null(Bill.BillFromXml(eKasaBill.BillToXml()).EKasaData.datumParagon);
        }

        [Fact]
        public void Legacy_command_texts_give_their_values()
        {
            var bill = Bill.BillFromXml(@"<uctenka><povely>
  <povel><prikaz>DISPLAY_TEXT /*2*/ /*Dobry den*/</prikaz></povel>
  <povel><prikaz>VKLAD_HOTOVOSTI;12,5;vklad;kredit</prikaz></povel>
  <povel><prikaz>VKLAD_HOTOVOSTI;x</prikaz></povel></povely></uctenka>");
            var display = bill.Commands[0];
            Assert.Equal((Command.DisplayShowText, 2, "Dobry den"), (display.Command, display.DisplayPosition, display.DisplayText));
            var cashIn = bill.Commands[1];
            // Fields are split on semicolons: "12,5" with a decimal comma reads as 12.5, "vklad"
            // becomes the text and "kredit" the CreditCard medium.
            Assert.Equal((Command.CashIn, 12.5m, "vklad", (MediumOfPayment?)MediumOfPayment.CreditCard), (cashIn.Command, cashIn.DecValue, cashIn.DisplayText, cashIn.MediumOfPayment));
            // An amount that is no number leaves the value unset.
            Assert.Equal(0m, bill.Commands[2].DecValue);
        }

        [Fact]
        public void Answer_goes_to_json_and_back()
        {
            var pay = PayData.Empty;
            pay.suma = 12.5m;
            pay.autorizacny_kod = "A1";
            pay.odpoved = PayResult.Approved;
            var answer = new Answer(Command.PAY, "ok", System.Diagnostics.TraceEventType.Information) { BillNoStr = "42", PayData = pay };

            // BillNoStr "42" also comes back as the numeric BillNo 42.
            var back = Answer.FromJSON(Answer.ToJson(answer));
            Assert.Equal(("ok", 42, 12.5m, "A1", PayResult.Approved), (back.Message, back.BillNo, back.PayData.suma, back.PayData.autorizacny_kod, back.PayData.odpoved));

            // Between servers the answer travels as CommServerAnswer, its data as JSON or as XML.
            foreach (var sent in new[] { CommServerAnswer.FromOdpovedToJson(answer, new Bill()), CommServerAnswer.FromOdpoved(answer, new Bill()) })
            {
                // Each CommServerAnswer is itself sent through JSON, as between servers, before
                // ToOdpoved turns it back into an Answer; the JSON-data and XML-data forms must
                // give the same fields.
                var received = JsonConvert.DeserializeObject<CommServerAnswer>(JsonConvert.SerializeObject(sent)).ToOdpoved();
                Assert.Equal((Command.PAY, "ok", "42", 12.5m, "A1"), (received.Command, received.Message, received.BillNoStr, received.PayData.suma, received.PayData.autorizacny_kod));
            }
        }

        [Fact]
        public void Licence_codes_that_are_malformed_or_for_another_hash_are_refused()
        {
            // The manager is global, so licences are cleared at the start and the end to keep them
            // from other tests.
            ILicensesManager manager = GlobalGalviren.LicensesManager;
            manager.ClearLicenses();

            manager.AddLicense("Ar7", "till-1");
            // The first code is refused as malformed, with the GalvirenNotEntryDeviceLicense text.
            var malformed = Assert.Throws<MessageException>(() => manager.ValidLicenses(1, "till-1"));
            Assert.Equal(Galviren.Properties.Resources.GalvirenNotEntryDeviceLicense, malformed.Message);

            // A well-formed code read for its own type, checked against another till.
            manager.ClearLicenses();
            manager.AddLicense("Arc7Zm8YE6Uv", "till-1");
            // The device type the code belongs to is not given here, so all 256 byte values are
            // tried and the first one with a stored licence is used; First throws if none has one.
            byte type = (byte)Enumerable.Range(0, 256).First(t => manager.GetLicense((byte)t).Count > 0);
            var foreign = Assert.Throws<MessageException>(() => manager.ValidLicenses(type, "till-1"));
            // A code that is well formed but checked against another till gets the not-valid text
            // instead of the malformed one.
            Assert.Equal(Galviren.Properties.Resources.GalvirenNotValidDeviceLicense, foreign.Message);
            manager.ClearLicenses();
        }

        [Fact]
        public void Licence_state_follows_hash_and_expiry()
        {
            // Every licence here carries hash 7 and expires daysLeft days from today; ValidLicense
            // gets the hash to compare and 45.
            License Check(int daysLeft, byte hash) => new License("code", System.DateTime.Today.AddDays(daysLeft), 7, 1, LicenseState.None, 0).ValidLicense(hash, 45);

            // Hash 8 does not match 7, so the licence is invalid whatever its date.
            Assert.False(Check(100, 8).IsValid);
            var ok = Check(100, 7);
            Assert.Equal((true, false, false), (ok.IsValid, ok.IsExspired, ok.IsExspiring));
            // With 10 days left the licence is valid but expiring and reports 10 days; with 100
            // days it is not expiring, so the expiring range ends somewhere in between.
            var expiring = Check(10, 7);
            Assert.Equal((true, true, 10), (expiring.IsValid, expiring.IsExspiring, expiring.ExspInDays));
            var expired = Check(-1, 7);
            // Once past its date it is expired and no longer counted as expiring.
            Assert.Equal((true, false), (expired.IsExspired, expired.IsExspiring));
            // An empty code gives an error state even with a matching hash.
            Assert.True(new License("", System.DateTime.Today, 7, 1, LicenseState.None, 0).ValidLicense(7, 45).IsError);
        }
    }
}
