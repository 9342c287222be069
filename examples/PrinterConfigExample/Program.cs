// Opens the receipt printer settings page after the password check. The config points at the ESC/POS
// stand-in (127.0.0.1, port from the first argument or 19100); what the stand-in printed is written to the
// console when the window closes. "--auto" presses the two buttons' actions without showing windows.
using System.Windows.Forms;
using Galviren;
using Galviren.Devices.Printers;
using Galviren.Stubs.EscPosPrinter;
using Wrap.Desktop.CashPrinter;
using Wrap.Desktop.Forms;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        bool auto = args.Contains("--auto");
        int port = args.Where(a => a != "--auto").Select(a => int.TryParse(a, out int p) ? p : 0).FirstOrDefault(p => p > 0);
        using (var printer = new EscPosPrinterStub(port > 0 ? port : 19100))
        {
            var config = new CashPrinterConfig { CommType = CashPrinterCommType.TCPIP, IpAddress = "127.0.0.1", TcpPort = printer.Port, CashPrinterType = CashPrinterType.EpsonTM88 };
            var page = new UICashPrinterConfig { Dock = DockStyle.Fill };
            page.LoadPage(config);
            if (auto)
            {
                page.PrintTestTexts();      // "Test kom." without its message box
                page.PrintTemplateTexts();  // "Print text formats"
            }
            else
            {
                // The settings are behind the password (none set: an empty password passes).
                using (var check = new frmCheckPassword(frmCheckPassword.clsPassword.EmptyPass, true))
                    if (check.ShowDialog() != DialogResult.OK)
                        return;
                var form = new Form { Text = "CashPrinter", Width = 420, Height = 520 };
                form.Controls.Add(page);
                Application.Run(form);
            }
            foreach (var job in printer.Jobs)
                Console.WriteLine($"--- job: {job.Bytes.Count} bytes, {string.Join(", ", job.Events.Distinct())}\n{job}");
        }
    }
}
