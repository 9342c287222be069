/*
 * SendBytesToPrinter copies the byte list into one array and picks a path by platform. On Windows
 * NT it opens the named printer, starts a level-1 document with data type RAW, writes the whole
 * array inside one page, and closes the document and then the handle in nested finally blocks. On
 * any other platform SendBytesToCups pipes the array into lp. A failing spooler call throws a
 * Win32Exception carrying the last Win32 error, and a nonzero lp exit throws a MessageException
 * carrying lp's error text.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Printers
{
    /// <summary>
    /// Hands raw printer bytes (ESC/POS) to an installed printer: the Windows spooler as a RAW
    /// document, or CUPS (`lp -o raw`) where the OS is not Windows.
    /// </summary>
    internal static class RawPrinterHelper
    {
        /// <summary>
        /// StartDocPrinter reads this object at level 1 in field order, because the layout is
        /// sequential, so the fields must keep their order. pOutputFile is never set here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr hPrinter, IntPtr pd);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO di);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] bytes, int count, out int written);

        public static void SendBytesToPrinter(string printerName, List<byte> bytes)
        {
            var data = bytes.ToArray();
            // Every platform other than Win32NT goes to CUPS, and none of the spooler calls below
            // run there.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                SendBytesToCups(printerName, data);
                return;
            }
            if (!OpenPrinter(printerName, out IntPtr hPrinter, IntPtr.Zero))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                if (!StartDocPrinter(hPrinter, 1, new DOCINFO { pDocName = GlobalGalviren.ProductName, pDataType = "RAW" }))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                try
                {
                    // The page calls wrap the single write. The check after EndPagePrinter
                    // compares the written count with the full length, so a short write, say 90 of
                    // 100 bytes, also throws.
                    StartPagePrinter(hPrinter);
                    bool ok = WritePrinter(hPrinter, data, data.Length, out int written);
                    EndPagePrinter(hPrinter);
                    if (!ok || written != data.Length)
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
                finally
                {
                    EndDocPrinter(hPrinter);
                }
            }
            finally
            {
                ClosePrinter(hPrinter);
            }
        }

        private static void SendBytesToCups(string printerName, byte[] data)
        {
            // The printer name is wrapped in quotes inside the argument string so that a name with
            // spaces stays one argument.
            var psi = new ProcessStartInfo("lp", $"-d \"{printerName}\" -o raw")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (var lp = Process.Start(psi))
            {
                // Closing stdin tells lp the data has ended. Stderr is then read to its end before
                // waiting, so lp's messages are collected before the exit code is checked.
                lp.StandardInput.BaseStream.Write(data, 0, data.Length);
                lp.StandardInput.Close();
                string error = lp.StandardError.ReadToEnd();
                lp.WaitForExit();
                if (lp.ExitCode != 0)
                    throw new Tools.MessageException($"lp: {error.Trim()}", TraceEventType.Error);
            }
        }
    }
}
