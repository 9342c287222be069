using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Galviren.Devices.Printers;
using Galviren.ProcessingData;
using Xunit;

namespace Galviren.Tests
{
    /// <summary>What the device parts' tests share: devices and jobs as the program makes and runs them, a sale, ports, waits.</summary>
    internal static class DeviceTestHelpers
    {
        /// <summary>A device from its config text as the program loads it, with the driver its part's Factory gives; added to made.</summary>
        internal static OutputDevice CreateDevice<TDriver>(DeviceType type, string code, string config, List<OutputDevice> made)
        {
            var configDevice = new ConfigDevice { DeviceType = type, Active = true, Codes = new List<string> { code } };
            configDevice.LoadConfigDeviceInternal(type, config);
            var device = new OutputDevice(configDevice);
            Assert.True(device.CreateDevice());
            Assert.IsType<TDriver>(device.OutputDriver);
            made.Add(device);
            return device;
        }

        internal static void DisposeDevices(List<OutputDevice> devices, IDisposable stub)
        {
            foreach (var device in devices)
                device.OutputDriver?.Dispose();
            stub.Dispose();
        }

        internal static Answer Run(OutputDevice device, Command command, Action<CommandDef> set = null)
        {
            var cmd = new CommandDef { Command = command };
            set?.Invoke(cmd);
            var answer = device.ExecuteCommand(cmd, CommServerType.FileServer);
            Assert.NotNull(answer);
            return answer;
        }

        internal static void Sell(OutputDevice device, Bill bill)
        {
            device.SendBill(bill, out var ok, CommServerType.FileServer);
            Assert.True(ok, string.Join("; ", bill.ReturnedAnswerCollection.Select(a => a.Message)));
        }

        /// <summary>An eKasa sale: rolls at 23 %, milk at vat2 less a discount, 1.00 in cash and card by the second medium.</summary>
        internal static Bill EKasaSale(decimal discount, decimal card, decimal vat2 = 19m, MediumOfPayment second = MediumOfPayment.CreditCard)
        {
            var bill = new Bill { Guid = Guid.NewGuid().ToString(), EKasaData = EKasaData.Empty };
            bill.BillItems.Add(new BillItem { Name = "Rožok", Quantity = 2, UnitPrice = 0.15m, Price = 0.30m, Dph = new Dph(23m) });
            bill.BillItems.Add(new BillItem
            {
                Name = "Mlieko", Quantity = 1, UnitPrice = 1.00m, Price = 1.00m, Dph = new Dph(vat2),
                DiscountItem = new Bill.Discount("Zľava", 20m, discount, new Dph(vat2), SaleItemTask.Discount)
            });
            bill.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 1.00m });
            bill.Payments.Add(new Bill.Payment { MediumOfPayment = second, PaymentValue = card });
            return bill;
        }

        internal static ConfigDevice Device(string code, DeviceType type, IConfigDevice config) =>
            new ConfigDevice { Active = true, DeviceType = type, Codes = new List<string> { code }, ConfigDeviceInternal = config };

        /// <summary>A receipt printer on the ESC/POS stand-in's port.</summary>
        internal static ConfigDevice PrinterDevice(string code, int port) =>
            Device(code, DeviceType.CashPrinter, new CashPrinterConfig { CashPrinterType = CashPrinterType.EpsonTM88, CommType = CashPrinterCommType.TCPIP, IpAddress = "127.0.0.1", TcpPort = port });

        internal static void Start(params ConfigDevice[] devices)
        {
            GlobalGalviren.Config = new ConfigDriver { ConfigDevices = devices.ToList() };
            GlobalGalviren.CreateOutputDevices();
        }

        internal static Bill Run(Bill bill) => GlobalGalviren.ServerManager.JobExecute(new GalvirenJobData { Bill = bill }, true);

        /// <summary>A job of one command for the device code, through ServerManager; its answer.</summary>
        internal static Answer RunCommand(string code, Command command, Action<CommandDef> set = null)
        {
            var cmd = new CommandDef(false, command, 1, null, true);
            set?.Invoke(cmd);
            return Run(new Bill { DeviceInfo = new DeviceInfo { Code = code }, Commands = { cmd } }).ReturnedAnswerCollection.Single();
        }

        internal static string Errors(Bill bill) => string.Join(" | ", bill.ReturnedAnswerCollection.Where(a => a.IsError).Select(a => a.Message));

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The root of an XML answer file once written (waits up to tries x 100 ms).</summary>
        internal static XElement WaitForXml(string path, int tries = 100)
        {
            for (int i = 0; i < tries && !File.Exists(path); i++)
                Thread.Sleep(100);
            Thread.Sleep(200);
            return XDocument.Parse(File.ReadAllText(path, Encoding.GetEncoding(1250))).Root;
        }
    }
}
