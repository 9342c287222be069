// Starts one stand-in from the command line, for trying the program by hand:
//   mono stubs/bin/Debug/net48/Galviren.Stubs.exe NAME [PORT]
// It prints where the stand-in listens (a TCP port, a URL, or for serial devices the pty that
// GALVIREN_COMn must name), then reads commands: "show" prints the stand-in's state as JSON,
// "scan CODE" (scanner), "weight KG" (scale) and "paper-end on|off" (escpos) act on a device, "text" prints
// each escpos job's text and commands, "quit" ends it. Without a
// console (started in the background) it runs until it is killed.
using System.Net;
using Newtonsoft.Json;

namespace Galviren.Stubs
{
    static class Program
    {
        static int Main(string[] args)
        {
            var name = args.Length > 0 ? args[0].ToLowerInvariant() : "";
            var port = args.Length > 1 ? int.Parse(args[1]) : 0;
            IDisposable stub;
            switch (name)
            {
                case "escpos": stub = new EscPosPrinter.EscPosPrinterStub(port); break;
                case "eet": stub = new EET.EETServiceStub(port); break;
                case "efox": stub = new Efox.ElfpPrinter(port); break;
                case "ft5000": stub = new FT5000.FT5000Printer(port); break;
                case "fiskalpro": stub = new FiskalPRO.FiskalPROPrinter(port); break;
                case "pegas": stub = new Pegas.PegasRegister(port); break;
                case "ecr-legacy": stub = new PayTerm.EcrTerminalStub(PayTerm.EcrProtocol.Legacy, port); break;
                case "ecr-prtc": stub = new PayTerm.EcrTerminalStub(PayTerm.EcrProtocol.Prtc, port); break;
                case "ecr-prsk05": stub = new PayTerm.EcrTerminalStub(PayTerm.EcrProtocol.Prsk05, port); break;
                case "nexo": stub = new PayTerm.NexoServiceStub(port); break;
                case "teya": var teya = new Teya.TeyaCloudStub(port); teya.Start(); stub = teya; break;
                case "callisto": var api = new CallistoApi.CallistoApiServer(port, new Dictionary<string, string> { ["demo"] = "demo123" }); api.Start(); stub = api; break;
                case "relay": stub = new Relay.RelayHub(port); break;
                case "signalr": stub = new SignalRHub.PomHubStub(args.Length > 2 ? args[2] : "demo-token", port); break;
                case "euro": stub = new Euro.EuroEcrStub(); break;
                case "euro-ekasa": stub = new Euro.EuroEKasaStub(); break;
                case "drawer": stub = new Drawer.CashDrawerStub(); break;
                case "scanner": stub = new Scanner.ScannerStub(); break;
                case "scale": stub = new Scale.CasScaleStub(); break;
                default:
                    Console.Error.WriteLine("usage: Galviren.Stubs.exe escpos|eet|efox|ft5000|fiskalpro|pegas|ecr-legacy|ecr-prtc|ecr-prsk05|nexo|teya|callisto|relay|signalr|euro|euro-ekasa|drawer|scanner|scale [port] [signalr token]");
                    return 1;
            }
            var at = stub.GetType().GetProperty("SlavePath")?.GetValue(stub) ?? stub.GetType().GetProperty("Url")?.GetValue(stub) ?? stub.GetType().GetProperty("ApiUrl")?.GetValue(stub)
                ?? "127.0.0.1:" + stub.GetType().GetProperty("Port")?.GetValue(stub);
            Console.WriteLine($"{name} stand-in at {at}");
            string line;
            while ((line = Console.ReadLine()) != "quit")
            {
                if (line == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite); // no console: runs until killed
                var words = line.Split(new[] { ' ' }, 2);
                if (words[0] == "scan" && stub is Scanner.ScannerStub scanner) scanner.Scan(words[1]);
                else if (words[0] == "weight" && stub is Scale.CasScaleStub scale) scale.Weight = decimal.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                else if (words[0] == "paper-end" && stub is EscPosPrinter.EscPosPrinterStub paper) paper.PaperEnd = words[1] == "on";
                else if (words[0] == "text" && stub is EscPosPrinter.EscPosPrinterStub printed)
                    printed.Jobs.ForEach(j => Console.WriteLine($"{j}[{string.Join(", ", j.Events)}]"));
                else if (words[0] == "show")
                    Console.WriteLine(JsonConvert.SerializeObject(stub, Formatting.Indented, new JsonSerializerSettings
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                        Error = (s, e) => e.ErrorContext.Handled = true
                    }));
            }
            stub.Dispose();
            return 0;
        }
    }
}
