/*
 * Integration tests that start the PayTeya driver and an ESC/POS printer device through their
 * factories, point them at a local TeyaCloudStub and EscPosPrinterStub, and run commands through
 * RunCommand. Each test instance starts its own stub and printer, builds one ConfigPayTeya and
 * registers both devices. Dispose shuts them down again. Most tests first call Pair, which runs
 * the device-code registration and then fills in the store and terminal. Tests then change that
 * same config object, for example to shorten the wait or to switch the terminal, and expect the
 * driver to act on those changes in later commands. Answers are checked against the stub's
 * recorded payments, the printer's jobs and the driver's own resource texts.
 */
using PtcPrintCustomer = Galviren.Devices.PayTerm.PtcPrintCustomer;
using System.Net;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Galviren.Devices.PayTeya;
using Galviren.Devices.PayTeya.Models;
using Galviren.ProcessingData;
using Galviren.Stubs.EscPosPrinter;
using Galviren.Stubs.Teya;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.PayTeya
{
    /// <summary>
    /// The Teya cloud card terminal (019): the driver started by its Factory as the program does, jobs
    /// through ServerManager and OutputDevice, against the Teya cloud stand-in.
    /// </summary>
    public class PayTeyaTests : IDisposable
    {
        /// <summary>
        /// Reads the driver's own localized strings, so message assertions match whatever text the
        /// driver produces rather than a copy of it.
        /// </summary>
        static readonly ResourceManager Texts = new ResourceManager("Galviren.Devices.PayTeya.Properties.PayTeyaResources", typeof(PayTeyaDriver).Assembly);
        /// <summary>
        /// Static, so it is shared by every instance: xUnit builds a new instance per test, and the
        /// flag keeps both Factory.Init calls to the first one.
        /// </summary>
        static bool factoryStarted;

        /// <summary>
        /// Each test gets its own cloud on a port from FreePort, so payments and tokens never carry
        /// over between tests.
        /// </summary>
        readonly TeyaCloudStub cloud = new TeyaCloudStub(FreePort());
        readonly EscPosPrinterStub printer = new EscPosPrinterStub();
        readonly ConfigPayTeya config;

        public PayTeyaTests()
        {
            if (!factoryStarted)
            {
                factoryStarted = true;
                Galviren.Devices.PayTeya.Factory.Init();
                Galviren.Devices.Printers.Factory.Init();
            }
            GlobalGalviren.Embedded = true;
            cloud.Start();
            // PrintMerchant is off so only customer receipts can reach the printer; the receipt
            // test turns customer printing on explicitly.
            config = new ConfigPayTeya { APIUrl = cloud.ApiUrl, AuthUrl = cloud.AuthUrl, MaxWaitTransact = 30, PrintMerchant = false };
            // The printer is registered under code "tl", the code the receipt test later puts in
            // PrintCustomerCodes.
            Start(Device("teya", DeviceType.PayTeya, config), PrinterDevice("tl", printer.Port));
        }

        public void Dispose()
        {
            // Output devices are disposed first, before the cloud and printer endpoints they talk
            // to are closed.
            GlobalGalviren.DisposeOutputDevices();
            cloud.Dispose();
            printer.Dispose();
        }

        /// <summary>
        /// Looked up on each use rather than cached, from the device registered as "teya".
        /// </summary>
        static PayTeyaDriver Driver => (PayTeyaDriver)GlobalGalviren.GetOutputDeviceByCode("teya", true).OutputDriver;

        /// <summary>The pairing as a settings screen would run it; the merchant confirms at the verification address.</summary>
        TeyaDeviceVerificationResponse Pair(bool selectTerminal = true)
        {
            var start = Driver.RegisterDeviceStart(config);
            // Fetching the verification URL plays the merchant's confirmation, which lets the
            // finish step below succeed within its 20-second limit.
            new WebClient().DownloadString(start.VerificationUrlComplete);
            Assert.True(Driver.RegisterDeviceFinish(start.DeviceCode, TimeSpan.FromSeconds(20), CancellationToken.None, config));
            if (selectTerminal)
            {
                // Store and terminal are kept as "name@id"; the link test later sets a bare
                // terminal id instead.
                config.StoreID = "Predajňa Centrum@" + cloud.Stores[0].Id;
                config.TerminalID = "Pokladňa 1@T0000001";
            }
            return start;
        }

        /// <summary>
        /// The callback sets PayData and TaskId on the command before RunCommand sends it to the
        /// "teya" device.
        /// </summary>
        static Answer Run(Command command, PayData payData = null, string taskId = null) =>
            RunCommand("teya", command, c => { c.PayData = payData; c.TaskId = taskId; });

        static PayData Pay(decimal amount, PayMode mode = PayMode.Debit, string uid = "") => new PayData(mode, 0, uid, amount, "F-2024-17", DateTime.Now);

        [Fact]
        public void Pairing_gets_a_token_kept_under_the_device_code()
        {
            var start = Pair(false);

            Assert.Equal(start.DeviceCode, config.DeviceCode);
            Assert.False(string.IsNullOrEmpty(config.AccessToken));
            Assert.False(string.IsNullOrEmpty(config.RefreshToken));
            // The token must stay valid for more than 50 minutes from now.
            Assert.True(config.TokenExpiration > DateTime.Now.AddMinutes(50));
            // Besides the config, the access token is written to storage under a key built from
            // the device code.
            Assert.Equal(config.AccessToken, GlobalGalviren.Storage.GetVariable("device.payteya." + start.DeviceCode + ".AccessToken"));
        }

        [Fact]
        public void Store_and_terminal_lists_come_back()
        {
            Pair(false);

            var store = Assert.Single(Driver.GetStoreList());
            Assert.Equal("Predajňa Centrum", store.Name);
            Assert.Equal("Bratislava", store.Address.City);
            Assert.Equal(new[] { "T0000001", "T0000002" }, Driver.GetTerminalList(store.Id).Select(t => t.TerminalId));
        }

        [Fact]
        public void Card_payment_is_created_polled_and_approved()
        {
            Pair();

            Answer answer = Run(Command.PAY, Pay(12.50m));

            var payment = Assert.Single(cloud.Payments.Values);
            Assert.Equal("SUCCESSFUL", payment.Status);
            // The cloud keeps amounts in cents: 12.50 is sent as 1250.
            Assert.Equal(1250, payment.Amount);
            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(PayResult.Approved, answer.PayData.odpoved);
            Assert.Equal(payment.GatewayId, answer.PayData.uid);
            Assert.Equal(payment.AuthCode, answer.PayData.autorizacny_kod);
            // The card number comes back masked with spaces; the printed receipt in the copy test
            // shows it without spaces.
            Assert.Equal("476173 **** 0010", answer.PayData.karta_cislo);
            Assert.Equal(12.50m, answer.PayData.suma);
            // Store details were read into the settings for the receipt.
            Assert.Equal("Predajňa Centrum", config.StoreName);
        }

        [Fact]
        public void Declined_payment_answers_the_host_reason()
        {
            Pair();

            // The stub declines this amount, as the FAILED status asserted below shows.
            Answer answer = Run(Command.PAY, Pay(12.13m));

            Assert.Equal("FAILED", cloud.Payments.Values.Single().Status);
            Assert.True(answer.IsError);
            Assert.Equal(PayResult.Decline, answer.PayData.odpoved);
            Assert.Contains(Texts.GetString("PayTeyaStatusReasonDeclineOnline"), answer.PayData.ErrorMessage);
        }

        [Fact]
        public void Payment_is_cancelled_by_refunding_its_gateway_id()
        {
            Pair();
            // A finished 20.00 sale (2000 cents) is seeded directly into the cloud, so only the
            // refund path is exercised.
            var sale = new TeyaCloudStub.Payment { Id = Guid.NewGuid().ToString(), GatewayId = Guid.NewGuid().ToString(), StoreId = cloud.Stores[0].Id, TerminalId = "T0000001", Amount = 2000, Currency = "EUR", Status = "SUCCESSFUL", AuthCode = "123456" };
            cloud.Payments[sale.Id] = sale;

            Answer answer = Run(Command.PAY, Pay(-5m, PayMode.Cancel, sale.GatewayId));
            // After the 5.00 refund, 15.00 remains, so refunding 16.00 exceeds the rest and is
            // declined.
            Answer tooMuch = Run(Command.PAY, Pay(-16m, PayMode.Cancel, sale.GatewayId));

            Assert.False(answer.IsError, answer.Message);
            Assert.Equal(PayResult.Approved, answer.PayData.odpoved);
            Assert.Equal(5m, answer.PayData.suma);
            Assert.Equal(500, sale.Refunded);
            Assert.Equal(PayResult.Decline, tooMuch.PayData.odpoved);
            Assert.StartsWith("Suma požadovaného storna nie je správna.", tooMuch.PayData.ErrorMessage);
        }

        [Fact]
        public void Running_payment_is_cancelled_by_the_job_cancel_command()
        {
            Pair();
            // With no card presented, the payment stays IN_PROGRESS until it is cancelled or times
            // out.
            cloud.CardPresented = false;
            var payData = Pay(30m);
            payData.taskid = "till-7-job-1";

            var paying = Task.Run(() => Run(Command.PAY, payData));
            // Waits until the cloud has a running payment, so the cancel hits a live transaction
            // rather than arriving before it exists.
            while (!cloud.Payments.Values.Any(p => p.Status == "IN_PROGRESS"))
                Thread.Sleep(100);
            // The cancel command carries the same TaskId as the running payment ("till-7-job-1"),
            // which is how the job to cancel is matched.
            var bill = new Bill { DeviceInfo = new DeviceInfo { Code = "teya" }, Commands = { new CommandDef(false, Command.JobCancel, 1, null, true) { TaskId = "till-7-job-1" } } };
            bool cancelled = GlobalGalviren.ServerManager.JobCancel(new GalvirenJobData { Bill = bill }, true);
            // Result blocks until the PAY command has returned after the cancel.
            Answer answer = paying.Result;

            Assert.True(cancelled);
            Assert.Equal("CANCELLED", cloud.Payments.Values.Single().Status);
            Assert.Equal(PayResult.Decline, answer.PayData.odpoved);
            Assert.Contains(Texts.GetString("PayTeyaStatusReasonCancelledByEpos"), answer.PayData.ErrorMessage);
        }

        [Fact]
        public void Payment_still_running_at_the_deadline_answers_a_communication_error()
        {
            Pair();
            cloud.CardPresented = false;
            // Lowers the wait limit on the same config object, so the running payment outlasts it
            // and the driver gives up with error 450 while the cloud still shows IN_PROGRESS.
            config.MaxWaitTransact = 5;

            Answer answer = Run(Command.PAY, Pay(30m));

            Assert.Equal("IN_PROGRESS", cloud.Payments.Values.Single().Status);
            Assert.Equal(PayResult.DeclineLocal, answer.PayData.odpoved);
            Assert.Equal(450, answer.PayData.ErrorNo);
        }

        [Fact]
        public void Link_test_checks_the_store_and_terminal_in_the_cloud()
        {
            Pair();

            // An id the stub does not list, so the link test must report a bad terminal.
            config.TerminalID = "T0000009";
            Answer unknownTerminal = Run(Command.PayLinkTest);
            config.TerminalID = "T0000001";
            Answer ok = Run(Command.PayLinkTest);

            Assert.False(ok.IsError, ok.Message);
            Assert.Equal("True", ok.Data);
            Assert.True(unknownTerminal.IsError);
            Assert.Contains(Texts.GetString("PayTeyaDeviceSetupTerminalIdBad"), unknownTerminal.Message);
        }

        [Fact]
        public void Copy_of_the_last_receipt_prints_it_again()
        {
            Pair();
            config.PrintCustomer = PtcPrintCustomer.Device;
            config.PrintCustomerCodes = "tl";
            Run(Command.PAY, Pay(7.20m));
            // Exactly one printed job contains the card's last digits after the payment; the
            // message lists all jobs if this fails.
            Assert.True(printer.Jobs.Count(j => j.ToString().Contains("0010")) == 1, string.Join("|", printer.Jobs.Select(j => j.ToString())));

            Answer copy = Run(Command.PayPrintCopyLast);

            Assert.False(copy.IsError, copy.Message);
            var printed = printer.Jobs.Select(j => j.ToString()).Where(t => t.Contains("0010")).ToList();
            Assert.Equal(2, printed.Count);
            Assert.Contains("Card: 476173****0010", printed[1]);
            Assert.Contains("TID: T0000001", printed[1]);
            // Commas are replaced so the amount matches whichever decimal separator the receipt
            // uses.
            Assert.Contains("7.20", printed[1].Replace(',', '.'));
        }

        [Fact]
        public void Expired_token_is_refreshed()
        {
            Pair();
            string first = config.AccessToken;
            // The stub stops accepting the tokens it has issued, so the link test only passes if
            // the driver refreshes and stores a new access token.
            cloud.ExpireAccessTokens();

            Answer answer = Run(Command.PayLinkTest);

            Assert.False(answer.IsError, answer.Message);
            Assert.NotEqual(first, config.AccessToken);
        }

        [Fact]
        public void Request_without_pairing_answers_its_error()
        {
            // No pairing was done, so there are no tokens: the payment must fail locally with
            // error 700 and never reach the cloud.
            config.StoreID = cloud.Stores[0].Id;
            config.TerminalID = "T0000001";

            Answer pay = Run(Command.PAY, Pay(10m));
            Answer linkTest = Run(Command.PayLinkTest);

            Assert.Empty(cloud.Payments);
            Assert.Equal(PayResult.DeclineLocal, pay.PayData.odpoved);
            Assert.Equal(700, pay.PayData.ErrorNo);
            Assert.Contains(Texts.GetString("PayTeyaNoAccessToComunication"), pay.PayData.ErrorMessage);
            Assert.Contains(Texts.GetString("PayTeyaDeviceNoConnectedSetup"), linkTest.Message);
        }

        [Fact]
        public void Status_and_reason_strings_convert_both_ways()
        {
            // Builds a minimal payment response holding only status, reason and a SALE type.
            TeyaPaymentResponse Read(string status, string reason) =>
                TeyaPaymentResponse.FromJson($"{{\"status\":\"{status}\",\"status_reason\":\"{reason}\",\"transaction_type\":\"SALE\"}}");

            Assert.Equal(TeyaBase.Status.InProgress, Read("IN_PROGRESS", "TIMEOUT").Status);
            Assert.Equal(TeyaBase.Status.Cancelled, Read("CANCELLED", "CANCELLED_BY_EPOS").Status);
            // A status the model does not know, such as PAUSED, reads as Unknown rather than
            // failing.
            Assert.Equal(TeyaBase.Status.Unknown, Read("PAUSED", "TIMEOUT").Status);
            Assert.Equal(TeyaBase.StatusReason.CancelledByEpos, Read("CANCELLED", "CANCELLED_BY_EPOS").StatusReason);
            Assert.Equal(TeyaBase.StatusReason.DeclinedOnline, Read("FAILED", "DECLINED_ONLINE").StatusReason);
            Assert.Equal(TeyaBase.StatusReason.UnknowError, Read("FAILED", "UNKNOW_ERROR").StatusReason);
            // Unknown reasons fall back to UnknowError, the same value "UNKNOW_ERROR" reads as.
            Assert.Equal(TeyaBase.StatusReason.UnknowError, Read("FAILED", "SOMETHING_NEW").StatusReason);

            // Writing is not the reverse of reading: Unknown is written as "NEW" and UnknowError
            // as "UNKNOWN", not "UNKNOW_ERROR".
            string written = new TeyaPaymentResponse { Status = TeyaBase.Status.Unknown, StatusReason = TeyaBase.StatusReason.UnknowError }.ToJson();
            Assert.Contains("\"status\":\"NEW\"", written);
            Assert.Contains("\"status_reason\":\"UNKNOWN\"", written);
            Assert.Contains("\"status_reason\":\"DECLINED_ONLINE\"", new TeyaPaymentResponse { StatusReason = TeyaBase.StatusReason.DeclinedOnline }.ToJson());
        }
    }
}
