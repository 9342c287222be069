/*
 * Drives a receipt printer that takes ESC/POS-style byte commands over a serial port, a TCP
 * socket, Android USB or a printer service, through a Windows printer queue, or by writing to a
 * file. SendText first turns text items into one byte list: it wraps lines, adds font commands and
 * barcodes, and appends the logo, feed, cut and drawer sequences from the configuration.
 * SendToDevice then routes that list by Config.CommType to SendPacket, RawPrinterHelper or
 * SendToFile. The TcpClient, Stream and SerialPort properties create connections on demand, and
 * the print and drawer methods close them through Disconnect when they finish. TestDevice reads
 * four status bytes and turns set bits into exceptions, and the public events let callers rewrite
 * the line list or each chunk of bytes before it is added.
 */
using Galviren.Comm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Tools;
using Tools.Enums;
using Tools.Text;
using Parity = System.IO.Ports.Parity;
using StopBits = System.IO.Ports.StopBits;

namespace Galviren.Devices.Printers
{
    /// <summary>
    /// Implements the output-driver, cash and customer-display interfaces for a non-fiscal printer.
    /// Report and journal members return fixed values or throw, and display calls go to external
    /// devices named in the configuration. Nearly every member reads Config, so it must be set
    /// before anything else is used.
    /// </summary>
    [ComVisible(false)]
    public class CashPrinter : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay
    {
        /// <summary>
        /// Socket and stream for the TCPIP mode. Both are normally reached through the TcpClient
        /// and Stream properties, which create them on demand; creating or replacing the client
        /// discards the old stream.
        /// </summary>
        private TcpClient tcpClient;
        /// <summary>
        /// Assigned from outside for the AndroidService mode. The PrinterService property throws
        /// error 991 while this is null, and Dispose clears it.
        /// </summary>
        private IDevicePrinterService printerService;
        private NetworkStream stream;
        /// <summary>
        /// Built once, on the first read of the SerialPort property, from the port number and line
        /// settings in Config. Later changes to Config do not reach a port that already exists.
        /// </summary>
        private GalvirenSerialPort serialPort;
        /// <summary>
        /// DLE EOT n is the status query that TestDevice sends. ESC and GS start the command
        /// sequences that EscPosToText skips when a job is written as text.
        /// </summary>
        private const byte DLE = 0x10; //16
        private const byte EOT = 0x04; //4
        private const byte ESC = 0x1B; //27
        private const byte GS = 0x1D;  //29

        /// <summary>
        /// realizovat namiesto celeho testu iba precitanie statusu (pri ESC-POS, FM4000 atp).
        /// ak je parameter situacia 1, tak vynutene realizovat cely test a nastavit na false
        /// </summary>
        private bool fullTests = true;

        /// <summary>
        /// A null config is replaced by a default CashPrinterConfig, so Config is not null after
        /// this constructor and the properties that read it see default settings.
        /// </summary>
        public CashPrinter(CashPrinterConfig config)
        {
            if (config == null)
            {
                config = new CashPrinterConfig();
            }
            Config = config;
        }

        /// <summary>
        /// The as cast yields null for any config that is not a CashPrinterConfig, and the chained
        /// constructor replaces that null with defaults. A config of the wrong type therefore gives
        /// default settings, not an exception.
        /// </summary>
        public CashPrinter(IConfigDevice config) : this(config as CashPrinterConfig) { }

        /// <summary>
        /// Takes a client and stream that already exist, which the lazy TcpClient and Stream
        /// properties then return unchanged. Unlike the first constructor, config is stored without
        /// the null replacement.
        /// </summary>
        public CashPrinter(CashPrinterConfig config, TcpClient tcpClient, NetworkStream stream)
        {
            Config = config;
            this.tcpClient = tcpClient;
            this.stream = stream;
        }

        /// <summary>
        /// Creates an unconnected client on first access; only OpenTCP connects it. The receive
        /// timeout is read from Config.ReadTimeout when the client is created, so a changed timeout
        /// applies only after CloseTCP drops this client.
        /// </summary>
        private TcpClient TcpClient
        {
            get
            {
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient();
                    tcpClient.SendTimeout = 5000; // 5 sekund
                    tcpClient.ReceiveTimeout = Config.ReadTimeout;
                    // Goes through the Stream setter, which closes any stream left from an earlier
                    // client, so the next Stream read gets a stream from this new client.
                    Stream = null;
                }
                return tcpClient;
            }
            set
            {
                tcpClient = value;
                // Assigning null here, as CloseTCP does, also closes the stream, and the next read
                // of TcpClient builds a fresh client.
                Stream = null;
            }
        }

        public IDevicePrinterService PrinterService
        {
            get
            {
                if (printerService == null)
                {
                    // Error 991 marks an AndroidService operation tried before a service object is
                    // assigned. Open, IsOpen, TestDevice and SendPacket all reach this getter in
                    // that mode.
                    throw new Tools.MessageException(Properties.Resources.ServiceCommunicationNotInitialized, TraceEventType.Error) { ErrorCode = 991 };
                }
                return printerService;
            }
            set { printerService = value; }
        }

        private NetworkStream Stream
        {
            get
            {
                if (stream == null)
                {
                    // GetStream works only on a connected client, so on a fresh client this
                    // throws. SendPacket catches that, connects through OpenTCP and writes again.
                    // ReceiveByte and ReceiveDataLine read from the same stream.
                    stream = TcpClient.GetStream();
                }
                return stream;
            }
            set
            {
                if (stream != null)
                {
                    // Closing here means every replacement of the stream, including setting it to
                    // null, releases the old stream first.
                    stream.Close();
                }
                stream = value;
            }
        }

        public GalvirenSerialPort SerialPort
        {
            get
            {
                if (serialPort == null)
                {
                    // The port name is COM plus the configured number, text uses code page 1250,
                    // and ReadLine stops at a line feed, which ReceiveDataLine relies on for
                    // serial answers.
                    serialPort = new GalvirenSerialPort(
                        "COM" + Config.Port.ToString(),
                        Config.Speed,
                        (Parity)Config.Parity,
                        Config.DataBits,
                        (StopBits)Config.StopBits)
                    {
                        ReadTimeout = Config.ReadTimeout,
                        NewLine = "\n",
                        Encoding = Encoding.GetEncoding(1250),
                        DtrEnable = true
                    };
                    // The field is already assigned above, so the SerialPort reads inside
                    // ComClearButffer return this port instead of building another one. A failed
                    // clear is reported without being rethrown, and the finally leaves the port
                    // closed in every case.
                    try { ComClearButffer(); }
                    catch (Exception ex) { GlobalGalviren.HandleException(ex, false); }
                    finally { serialPort.ClosePort(false); }
                }
                return serialPort;
            }
            set
            {
                serialPort = value;
            }
        }

        /// <summary>
        /// Empties the receive buffer so that old bytes are not read as the answer to the next
        /// query. RS232 opens the serial port, discards its input and closes it; AndroidUSB purges
        /// both hardware buffers; other modes do nothing.
        /// </summary>
        private void ComClearButffer()
        {
            if (commType == CashPrinterCommType.RS232)
            {
                SerialPort.OpenPort();
                SerialPort.DiscardInBuffer();
                SerialPort.ClosePort();
            }
            else if (commType == CashPrinterCommType.AndroidUSB)
            {
                UsbSerialPort.PurgeHwBuffers(true, true);
            }
        }

        /// <summary>
        /// Read again on every call, so a change of Config.CommType switches the transport at once,
        /// while port and socket objects that already exist stay as they are.
        /// </summary>
        private CashPrinterCommType commType
        {
            get
            {
                return Config.CommType;
            }
        }

        public void InitDriver() { }

        public InfoDevice GetDeviceInfo() => null;

        /// <summary>
        /// Writes one print job into FileDirectory: the raw ESC/POS bytes (FileEscOutput) or the
        /// printable text only, in the configured code page.
        /// </summary>
        private void SendToFile(List<byte> sbytes)
        {
            // FileDirectory is required; a missing value throws before anything is written.
            // CreateDirectory does nothing when the folder already exists.
            if (string.IsNullOrEmpty(Config.FileDirectory))
            {
                throw new Tools.MessageException(Properties.Resources.CashPrinter_FileDirectoryDesc, TraceEventType.Error);
            }
            System.IO.Directory.CreateDirectory(Config.FileDirectory);
            // The name is the local time to the millisecond plus six hex digits of a new GUID, so
            // two jobs written in the same millisecond still get separate files. A .bin file holds
            // the raw job and a .txt file the filtered text.
            var path = System.IO.Path.Combine(Config.FileDirectory, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid().ToString("N").Substring(0, 6)}{(Config.FileEscOutput ? ".bin" : ".txt")}");
            // EscPosToText runs only for text output, so the .txt file keeps the printable bytes
            // in the printer code page and drops font, barcode and cut commands. Each call writes
            // its own file, so every copy of a bill becomes a separate file.
            System.IO.File.WriteAllBytes(path, (Config.FileEscOutput ? sbytes : EscPosToText(sbytes)).ToArray());
        }

        /// <summary>
        /// Drops the ESC/POS commands (with their arguments) from a job and keeps the text bytes.
        /// </summary>
        internal static List<byte> EscPosToText(List<byte> data)
        {
            var text = new List<byte>();
            // The loop's own increment moves past the last byte a command uses, so each skip below
            // adds the number of bytes after the current one. For example, ESC E adds 1, and the
            // next pass starts on the byte after E.
            for (int i = 0; i < data.Count; i++)
            {
                byte b = data[i];
                // A trailing ESC with no byte after it reads c as 0 and is skipped as a one-byte
                // command. The default skip of 2 covers commands with one argument byte, such as
                // the print-mode, code-table and alignment commands this class builds.
                if (b == ESC)
                {
                    byte c = i + 1 < data.Count ? data[i + 1] : (byte)0;
                    // ESC @, E/F (bold on/off), 0/1 (font) and i/m (cut) carry no argument; ESC 30 C n and ESC p m t1 t2 more than one.
                    i += c <= 1 || c == 64 || c == 69 || c == 70 || c == 105 || c == 109 ? 1 : c == 30 ? 3 : c == 112 ? 4 : 2;
                }
                else if (b == GS)
                {
                    byte c = i + 1 < data.Count ? data[i + 1] : (byte)0;
                    // For GS ( the bytes at i+3 and i+4 give the low and high parameter length, so
                    // the skip lands on the last parameter byte. For 1D 28 6B 03 00 31 43 09 the
                    // length is 3, so i moves by 7 onto the 09. With fewer than five bytes left,
                    // the branch falls through to the two-byte default.
                    if (c == 0x28 && i + 4 < data.Count) i += 4 + data[i + 3] + data[i + 4] * 256; // GS ( k/L pL pH ...
                    else if (c == 0x6B) { i += 2; while (i + 1 < data.Count && data[i + 1] != 0) i++; i++; } // GS k m ... NUL
                    else if (c == 0x56) i += data.Count > i + 2 && (data[i + 2] == 65 || data[i + 2] == 66) ? 3 : 2; // GS V m [n]
                    else i += 2;
                }
                else if (b == DLE)
                {
                    // DLE commands are treated as three bytes long, as in the DLE EOT n status
                    // query.
                    i += 2;
                }
                else if (b == 0x0A || b == 0x0D || b >= 0x20)
                {
                    text.Add(b);
                }
            }
            return text;
        }

        public CashPrinterConfig Config { get; set; }

        public override int UsbPID { get { return Config.UsbPID; } }

        public override int UsbVID { get { return Config.UsbVID; } }

        public override int UsbPort { get { return Config.UsbPort; } }

        public override string UsbSN { get { return Config.UsbSN; } }

        public override bool UsbSNValid { get { return Config.UsbSNValid; } }

        public override bool IsUseUsb
        {
            get
            {
                // maju VID aj PID, je pouzity ako UsbHostDevice (Android)
                bool vidpid = UsbVID > 0 && UsbPID > 0;
                // True only when both USB ids are positive and the mode is AndroidUSB, so other
                // modes never take the USB host path even when ids are set.
                bool use = vidpid && Config.CommType == CashPrinterCommType.AndroidUSB;
                return use;
            }
        }

        public override UsbDriverType UsbDriverType { get { return Config.UsbDriverType; } }

        public int NormalFontLineLength
        {
            get
            {
                // With formatting on, font A is the normal font. With formatting off, no font
                // commands are sent, so the width used is that of the font DefaultFontIsA judges
                // to be the printer default; widths 42 and 56 give 42.
                if (!Config.DisableFormating)
                {
                    return Config.FontALineLength;
                }
                else if (!DefaultFontIsA)
                {
                    return Config.FontBLineLength;
                }
                else
                {
                    return Config.FontALineLength;
                }
            }
        }

        public int AlternativeFontLineLength
        {
            get
            {
                // With formatting on, font B is the alternative font. With it off, both widths
                // equal NormalFontLineLength, because every line prints in the one default font.
                if (!Config.DisableFormating)
                {
                    return Config.FontBLineLength;
                }
                else
                {
                    return NormalFontLineLength;
                }
            }
        }

        /// <summary>
        /// Alternativny font je skutocny, navrchu je plain font
        /// </summary>
        internal bool DefaultFontIsA
        {
            get
            {
                // Picks the font whose line width is closer to 40 characters, and font A on a tie.
                // For example, widths 48 and 32 are both 8 away, so font A wins.
                return Math.Abs(40 - Config.FontALineLength) <= Math.Abs(40 - Config.FontBLineLength);
            }
        }

        /// <summary>
        /// Vráti formát s predvolenými ustanoveniami.
        /// </summary>
        /// <returns></returns>
        private Bill.IBillFormatSettings DefaultFormatSettings(TotalDesc totalInfo)
        {
            // Copies layout options from Config into the settings used by Bill.ToStringList. The
            // line widths come from the two font-width properties, so the bill's wrapping matches
            // the widths SendText applies later.
            return new Bill.DefaultBillFormatSettings(totalInfo)
            {

                AdditionalNonFiscalBanner = Config.DocumentBanner,
                AdditionalNonFiscalFooter = Config.DocumentFoot,
                AltLineLength = AlternativeFontLineLength,
                DisableFormating = Config.DisableFormating,
                DiscountItemText = Config.DiscountText,
                DiscountShowPercentage = Config.DiscountShowPercentage,
                NormalLineLength = NormalFontLineLength,
                PrintCode = Config.PrintCodeGoods,
                PrintCodeAlone = Config.PrintCodeAlone,
                SendDiscount = Config.SendDiscountItem,
                SendDiscountAsText = Config.SendDiscountItemAsText,
            };
        }

        /// <summary>
        /// Vrati cislo atributu pisma na tlaciarni
        /// </summary>
        /// <param name="fa"></param>
        /// <returns></returns>
        public static int GetPrintModeNo(FontAttribute fa)
        {
            // A null attribute is treated as a default FontAttribute.
            if (fa == null)
            {
                fa = new FontAttribute();
            }
            // Starts from the value FontAttribute.SetBit gives for the alternative-font flag, then
            // adds 8 for bold, 16 for double height, 32 for double width and 128 for underline;
            // from a base of 0, bold with double height gives 24. SendText compares this number
            // between lines and casts it back to FontAttribute for SetFontAtt.
            int total = FontAttribute.SetBit(0, 0, fa.AlternativeFontType);

            if (fa.Bold) { total = total + 8; }
            if (fa.DoubleHeight) { total = total + 16; };
            if (fa.DoubleWidth) { total = total + 32; };
            if (fa.Underline) { total = total + 128; };
            return total;
        }

        public List<byte> ConvertToPrintText(string val)
        {
            // Uses the conversion type and code page from Config. SendText and the barcode code
            // pass all their text through here.
            return ConvertToPrintText(val, Config.TextConvertType, Config.TextConvertCodePage);
        }

        /// <summary>
        /// Konvertuje text na pole byte pre odoslanie do tlaciarne.
        /// </summary>
        /// <param name="val">Text.</param>
        /// <param name="textConvertType">Typ konvertovania.</param>
        /// <param name="textConvertCodePage">Kodova stranka.</param>
        public static List<byte> ConvertToPrintText(string val, TextConvertType textConvertType, int? textConvertCodePage)
        {
            List<byte> result;
            // Null or empty text yields an empty list, not null, so callers can append the result
            // directly.
            if (string.IsNullOrEmpty(val))
            {
                result = new List<byte>();
            }
            else
            {

                if (textConvertType == TextConvertType.Ascii)
                {
                    // National letters are first replaced by basic letters, so the bytes stay
                    // plain even though code page 1250 does the encoding.
                    result = Encoding.GetEncoding(1250).GetBytes(Tools.Text.Text.ConvertNationalToBasic(val)).ToList();
                }
                else if (textConvertType == TextConvertType.Custom)
                {
                    // Custom falls back to code page 1250 when no code page is configured.
                    result = Encoding.GetEncoding(textConvertCodePage ?? 1250).GetBytes(val).ToList();
                }
                else if (textConvertType == TextConvertType.None)
                {
                    result = Encoding.UTF8.GetBytes(val).ToList();
                }
                else
                {
                    // Any other enum value is used directly as the code page number. When the
                    // platform lacks that page, the code switches to page 865 and reports the
                    // error without stopping the print.
                    int codePage = (int)textConvertType;
                    Encoding enc = System.Text.Encoding.UTF8;
                    try
                    {
                        enc = Encoding.GetEncoding(codePage);
                    }
                    catch (Exception ex)
                    {
                        enc = Encoding.GetEncoding(865);
                        GlobalGalviren.HandleException(ex, false, string.Format(Properties.Resources.CodePageNotSupported, codePage));
                    }
                    result = enc.GetBytes(val).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Odoslanie textu do tlačiarne.
        /// </summary>
        /// <param name="itemsToPrint">Text.</param>
        /// <param name="printOptions">Moznosti tlačenia - NewLine (posunut o riadok)..</param>
        public List<byte> SendText(IEnumerable<TextItem> itemsToPrint, PrintPaperOptions printOptions)
        {
            // Missing options become a default object whose flags are all null. The steps below
            // treat null as yes, so feed, cut and drawer opening all happen where configured.
            if (printOptions == null)
            {
                printOptions = new CashPrinter.PrintPaperOptions();
            }
            // ToList copies the caller's sequence, so adding a blank line below leaves the
            // caller's collection unchanged; a null sequence throws here.
            List<TextItem> lines = itemsToPrint.ToList();
            if (lines == null)
            {
                return null;
            }
            // An empty job still gets one blank item, so the logo, feed, cut and drawer steps
            // still produce output.
            if (lines.Count < 1)
            {
                lines.Add(new TextItem("", null));
            }

            List<TextItem> linesToPrint = new List<TextItem>();
            foreach (var item in lines)
            {
                if (item != null)
                {
                    // Barcode items pass through unsplit, keeping their text and barcode together.
                    if (item.BarCode != null)
                    {
                        //contains barcode, add directly
                        linesToPrint.Add(item);
                    }
                    else if (item.Text != null)
                    {
                        if (item.SuppressStringSplit)
                        {
                            // Only the text and font are copied, so a text longer than the line
                            // goes out as one item; the padding further down still extends shorter
                            // text to the line width.
                            linesToPrint.Add(new TextItem(item.Text, item.TextFontAtt));
                        }
                        else
                        {
                            // FontAttribute.GetLineLength picks the width for this item's font
                            // from the two font widths, so items in different fonts wrap at
                            // different lengths.
                            int lineLenght = FontAttribute.GetLineLength(item.TextFontAtt, NormalFontLineLength, AlternativeFontLineLength, Config.DisableFormating);

                            // CR LF comes before CR and LF in the list, so a Windows line break
                            // splits once and does not leave an empty line between two lines.
                            foreach (var s in item.Text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                            {
                                string temp = s;
                                // Cuts the line into pieces of the line width: with width 32, a
                                // 70-character line gives items of 32, 32 and 6 characters. A
                                // blank or whitespace-only remainder becomes an empty item, so
                                // blank input lines still feed paper.
                                while (true)
                                {
                                    if (string.IsNullOrEmpty(temp.Trim())) { linesToPrint.Add(new TextItem("", item.TextFontAtt)); break; }
                                    else if (temp.Length > lineLenght)
                                    {
                                        linesToPrint.Add(new TextItem(temp.Substring(0, lineLenght), item.TextFontAtt));
                                        temp = temp.Substring(lineLenght);
                                        continue;
                                    }
                                    if (item.TextFontAtt != null && item.TextFontAtt.Underline)
                                    {
                                        temp = temp.PadRight(lineLenght, ' ');
                                    }
                                    linesToPrint.Add(new TextItem(temp, item.TextFontAtt));
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // A PrepareLinesToPrint handler gets the split lines and the options and may replace
            // the list. Whatever LinesToPrint holds afterwards is what gets printed.
            if (PrepareLinesToPrint != null)
            {
                var evArgs = new PrepareLinesToPrintEventArgs(linesToPrint, printOptions);
                PrepareLinesToPrint(this, evArgs);
                lines = evArgs.LinesToPrint;
            }
            else
            {
                lines = linesToPrint;
            }

            var dataToSend = new List<byte>();
            int currentFormatNo = 0;

            // The code-table command comes from GetCharTablePacket, which returns an empty list
            // for non-Epson protocols and unmapped types. UTF-8 output and the FM4000 variant
            // never get it.
            if (Config.SendDeviceCodePage && Config.TextConvertType != TextConvertType.None && !Config.PrinterProtocolFM4000)
            {
                var charSetPacket = GetCharTablePacket(Config.TextConvertType);
                OnPreparePrinterCommandBytesAndAdd(dataToSend, charSetPacket);
            }

            if (!string.IsNullOrEmpty(Config.LogoSequence) && Config.Logo == LogoPosition.Top)
            {
                // Logo, cut and drawer sequences are stored in Config as numbers separated by
                // semicolons or commas. Each number is cast to one byte, which keeps only its low
                // eight bits.
                var toSend = GlobalGalviren.SplitToInt(Config.LogoSequence, new string[] { ";", "," }).Select(x => (byte)x).ToList();
                OnPreparePrinterCommandBytesAndAdd(dataToSend, toSend);
            }

            //ak nebude nic prednastavene, nastaviť na normal..
            SetFontAtt(dataToSend, (FontAttribute)0);

            // currentFormatNo starts at 0 to match the reset sent just before, so a font command
            // is added only where a line's mode number differs from the previous line's. Plain
            // lines after plain lines add none.
            foreach (TextItem textItem in lines)
            {
                if (textItem.Text != null)
                {
                    int lineLenght = FontAttribute.GetLineLength(textItem.TextFontAtt, NormalFontLineLength, AlternativeFontLineLength, Config.DisableFormating);
                    // Every text line is padded with spaces to its full width before the line
                    // break is appended, so each line fills the paper width for its font.
                    string t = textItem.Text.PadRight(lineLenght, ' ') + printOptions.NewLine;

                    if (!Config.DisableFormating)
                    {
                        int newFormatNo = GetPrintModeNo(textItem.TextFontAtt);
                        if (newFormatNo != currentFormatNo)
                        {
                            currentFormatNo = newFormatNo;
                            SetFontAtt(dataToSend, (FontAttribute)newFormatNo);//nastavenie nového formátovania..
                        }
                    }

                    List<byte> textBytes = ConvertToPrintText(t);
                    OnPrepareTextBytesAndAdd(dataToSend, textBytes);
                }

                // Barcodes are added only when enabled in Config and the code is not blank. An
                // item can carry both text and a barcode, and its text prints first.
                if (textItem.BarCode != null && Config.BarCodePrint && !string.IsNullOrWhiteSpace(textItem.BarCode.Code))
                {
                    OnPrepareBarCodeBytesAndAdd(dataToSend, textItem);
                }
            }

            //ak na konci bol formátovaný, vrátiť formátovanie na normál - posielanie času automaticky pridá normálne formátovanie..
            SetFontAtt(dataToSend, (FontAttribute)0);

            if (!string.IsNullOrEmpty(Config.LogoSequence) && Config.Logo == LogoPosition.Bottom)
            {
                var toSend = GlobalGalviren.SplitToInt(Config.LogoSequence, new string[] { ";", "," }).Select(x => (byte)x).ToList();
                OnPreparePrinterCommandBytesAndAdd(dataToSend, toSend);
            }

            // Null counts as yes. The blank feed lines use the plain-font width and go through the
            // text event like any other text.
            if (printOptions.AutoRollPaper ?? true)
            {
                //2. Potiahni papier o niekoľko prázdnych riadkov.
                for (int i = 0; i < Config.FooterEnterCount; i++)
                {
                    OnPrepareTextBytesAndAdd(dataToSend,
                        ConvertToPrintText("".PadRight(FontAttribute.GetLineLength((FontAttribute)0, NormalFontLineLength, AlternativeFontLineLength, Config.DisableFormating), ' ') + printOptions.NewLine));
                }
            }

            //3. Rež papier.
            if (!string.IsNullOrEmpty(Config.CutSequence))
            {
                // The cut is added only when a cut sequence is configured and the option is null
                // or true; BillCutMode.NoAction and Rolled set the option false.
                if (printOptions.CutPaper ?? true)
                {
                    var toSend = GlobalGalviren.SplitToInt(Config.CutSequence, new string[] { ";", "," }).Select(x => (byte)x).ToList();
                    OnPreparePrinterCommandBytesAndAdd(dataToSend, toSend);
                }
            }

            //4. Otvorenie CD.
            if (Config.OpenDrawerAfterPrint )
            {
                // The printer's drawer pulse is added only when Config allows opening after print,
                // a sequence exists and the option is not false. OpenCashDrawer sends the same
                // sequence on its own.
                if (!string.IsNullOrEmpty(Config.OpenDrawerSequence) && (printOptions.OpenCashDrawer ?? true))
                {
                    var toSend = GlobalGalviren.SplitToInt(Config.OpenDrawerSequence, new string[] { ";", "," }).Select(x => (byte)x).ToList();
                    OnPreparePrinterCommandBytesAndAdd(dataToSend, toSend);
                }
            }

            if (printOptions.FinalProcessing != null)
            {
                // FinalProcessing receives the finished list and may return a new one, which then
                // replaces it.
                dataToSend = printOptions.FinalProcessing(dataToSend);
            }

            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction($"Text prepared: {dataToSend.Count()} bytes\r\n{string.Join("\r\n", lines.Select(x => x.Text))}");
            }

            // Only builds the bytes. The caller sends them with SendToDevice, which lets SendBill
            // send the same list once for each copy.
            return dataToSend;
        }

        /// <summary>
        /// Odošle pole dát do tlačiarne.
        /// </summary>
        /// <param name="sbytes">Zoznam bytov</param>
        public void SendToDevice(List<byte> sbytes)
        {
            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction($"Odoslanie typ {GlobalGalviren.GetAtt<DescriptionAttribute>(commType, null)?.Description}: {sbytes.Count} bytes ");
            }

            // Serial, TCP and USB open the link first. For TCPIP, Open does nothing; the
            // connection is made inside SendPacket when its first write fails on the unconnected
            // client.
            if (commType == CashPrinterCommType.RS232 || commType == CashPrinterCommType.TCPIP || commType == CashPrinterCommType.AndroidUSB)
            {
                Open();
                SendPacket(sbytes);
            }
            else if (commType == CashPrinterCommType.AndroidService)
            {
                // The service manages its own link. PrinterService must be set, or SendPacket
                // throws error 991.
                SendPacket(sbytes);
            }
            else if (commType == CashPrinterCommType.ToFile)
            {
                SendToFile(sbytes);
            }
            else if (commType == CashPrinterCommType.AndroidBT || commType == CashPrinterCommType.AndroidBLE)
            {
                // Bluetooth modes are refused with the mode's description, or with its name when
                // there is no description.
                throw new NotSupportedException(GlobalGalviren.GetAtt<DescriptionAttribute>(commType, null)?.Description ?? commType.ToString());
            }
            else if (commType == CashPrinterCommType.WindowsPrinter)
            {
                if (string.IsNullOrEmpty(Config.PrinterName))
                {
                    throw new Tools.MessageException(string.Format(Properties.Resources.CashPrinter_PrinterNameMissing, Config.PrinterName), TraceEventType.Error);
                }
                // This PrintDocument is built only to check that the printer name resolves. The
                // bytes themselves go to the queue raw through RawPrinterHelper.
                var testBillForTest = new PrintBill()
                {
                    TextToPrint = "test",
                    PrinterSettings = { PrinterName = Config.PrinterName },
                    PrintController = new System.Drawing.Printing.StandardPrintController()
                };
                if (!testBillForTest.PrinterSettings.IsValid)
                {
                    throw new Tools.MessageException(string.Format(Properties.Resources.CashPrinter_PrinterNameNotFound, Config.PrinterName), TraceEventType.Error);
                }

                RawPrinterHelper.SendBytesToPrinter(Config.PrinterName, sbytes);
            }
        }

        #region tcpip
        private void CloseTCP()
        {
            // Checks the field rather than the property, so no client is created just to be
            // closed. Setting the property to null then also closes the stream.
            if (tcpClient != null)
            {
                TcpClient.Close();
                TcpClient = null;

                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication closed");
                }
            }
            else if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication object not exist");
            }
        }

        private void OpenTCP()
        {
            // Validation errors 700 and 701 are not SocketExceptions, so they pass out unchanged.
            // Name-lookup failures and timeouts both become error 702 with different messages, an
            // already connected socket counts as success, and any other socket error is rethrown.
            try
            {
                if (string.IsNullOrEmpty(Config.IpAddress))
                {
                    throw new CommunicationException(Properties.Resources.FPro_CommNotIP, TraceEventType.Error) { ErrorCode = 700 };
                }
                if (Config.TcpPort <= 0)
                {
                    throw new CommunicationException(Properties.Resources.FPro_CommNotPort, TraceEventType.Error) { ErrorCode = 701 };
                }
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Connecting to {Config.IpAddress}:{Config.TcpPort}");
                }
                TcpClient.Connect(Config.IpAddress, Config.TcpPort);
            }
            catch (SocketException ex)
            {
                if (ex.SocketErrorCode == SocketError.HostNotFound)
                {
                    throw new CommunicationException(string.Format(Properties.Resources.FPro_CommIPNotFound, Config.IpAddress, Config.TcpPort), TraceEventType.Error) { ErrorCode = 702 };
                }
                else if (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new CommunicationException(string.Format(Properties.Resources.FPro_CommCantConnect, Config.IpAddress, Config.TcpPort), TraceEventType.Error) { ErrorCode = 702 };
                }
                else if (ex.SocketErrorCode == SocketError.IsConnected)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication IsConnected");
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Checked after each TCP write to tell whether the socket still works. Reading TcpClient
        /// here creates a client if none exists, and that new client reports not connected.
        /// </summary>
        private bool IsOpenTCP
        {
            get
            {
                // Detect if client disconnected
                if (TcpClient.Connected == false)
                {
                    return false;
                }

                if (TcpClient.Client.Connected == false)
                {
                    return false;
                }
                // Detect if client disconnected
                if (TcpClient.Client.Poll(0, SelectMode.SelectWrite) && !TcpClient.Client.Poll(0, SelectMode.SelectError))
                {
                    // Readable with nothing to read means the peer closed the connection; the check
                    // does not wait, so a printer that sends nothing back still counts as connected.
                    if (TcpClient.Client.Poll(0, SelectMode.SelectRead) && TcpClient.Client.Available == 0)
                    {
                        return false; //Connection is closed
                    }
                    else
                    {
                        return true; // still connected
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion


        private byte[] ReceiveByte()
        {
            // Reads one status byte for TestDevice. AndroidUSB returns a single zero byte when
            // nothing arrives within ReadTimeout, and AndroidService returns one without reading,
            // so both decode as no flag set. TCP read errors become error 906, and a
            // TimeoutException becomes a MessageException with the no-answer text.
            string receivedData = null;
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                if (commType == CashPrinterCommType.TCPIP)
                {
                    if (!Stream.CanRead)
                    {
                        throw new CommunicationException("TCPIP: Nie je možné čítať údaje.", TraceEventType.Error) { ErrorCode = 900 };
                    }

                    try
                    {
                        int readbyte = Stream.ReadByte();
                        byte[] readBytes = new byte[] { (byte)readbyte };
                        return readBytes;
                    }
                    catch (Exception)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommNotAnswer, TraceEventType.Error) { ErrorCode = 906 };
                    }
                }
                else if (commType == CashPrinterCommType.AndroidUSB)
                {
                    byte[] readBytes = new byte[1];
                    int read = UsbSerialPort.Read(readBytes, Config.ReadTimeout);
                    if (read > 0)
                    {
                        return readBytes;
                    }
                    else
                    {
                        return new byte[1];
                    }
                }
                else if (commType == CashPrinterCommType.AndroidService)
                {
                    return new byte[1];
                }
                else
                {
                    int readbyte = SerialPort.ReadByte();
                    byte[] readBytes = new byte[] { (byte)readbyte };
                    return readBytes;
                }
            }
            catch (TimeoutException te)
            {
                throw new Tools.MessageException(Properties.Resources.FPro_CommNotAnswer, TraceEventType.Error, te);
            }
            finally
            {
                sw.Stop();
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Čakanie na odpoveď: {sw.Elapsed.TotalMilliseconds}ms, odpoveď: '{receivedData ?? ""}'");
                }
            }
        }

        private byte[] ReceiveDataLine()
        {
            // Reads one answer. TCP and USB return up to 1024 bytes, trimmed to the count
            // received; serial returns one line up to the line feed set on the port, with each
            // char cast to a byte.
            string receivedData = null;
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                if (commType == CashPrinterCommType.TCPIP)
                {
                    if (!Stream.CanRead)
                    {
                        throw new CommunicationException("TCPIP: Nie je možné čítať údaje.", TraceEventType.Error) { ErrorCode = 900 };
                    }

                    try
                    {
                        int length = 1024;
                        if (length < 1 || length > 65536)
                        {
                            throw new CommunicationException(Properties.Resources.FPro_CommLenght, TraceEventType.Error) { ErrorCode = 901 };
                        }
                        byte[] readBytes = new byte[length];
                        int readlength = Stream.Read(readBytes, 0, length); //dat pole a size - ocakavame tolko
                        readBytes = readBytes.Take(readlength).ToArray();
                        return readBytes;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else if (commType == CashPrinterCommType.AndroidUSB)
                {
                    byte[] readBytes = new byte[1024];
                    int readlength = UsbSerialPort.Read(readBytes, Config.ReadTimeout);
                    readBytes = readBytes.Take(readlength).ToArray();
                    return readBytes;
                }
                else
                {
                    return SerialPort.ReadLine().Select(b => (byte)b).ToArray();
                }
            }
            catch (TimeoutException te)
            {
                throw new Tools.MessageException(Properties.Resources.FPro_CommNotAnswer, TraceEventType.Error, te);
            }
            finally
            {
                sw.Stop();
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Čakanie na odpoveď: {sw.Elapsed.TotalMilliseconds}ms, odpoveď: '{receivedData ?? ""}'");
                }
            }
        }

        public void SendPacket(params object[] args)
        {
            // Turns each argument into bytes and sends them as one packet. true and false become
            // the characters 1 and 0, decimals their text with any comma replaced by a dot, int
            // arrays one byte per element, and other values their text, one byte per char. For
            // example (true, 2.5m, "A") sends '1', '2', '.', '5', 'A'. Null arguments are skipped.
            if (args == null)
            {
                args = new object[0];
            }
            List<byte> sendData = new List<byte>();
            foreach (var a in args)
            {
                if (a != null)
                {
                    Type aType = a.GetType();
                    if (aType == typeof(bool))
                    {
                        sendData.Add(((bool)a) ? (byte)'1' : (byte)'0');
                    }
                    else if (aType == typeof(decimal) || aType == typeof(decimal?))
                    {
                        sendData.AddRange(a.ToString().Replace(",", ".").Select(x => (byte)x).ToList());
                    }
                    else if (aType == typeof(int[]))
                    {
                        sendData.AddRange(((int[])a).Select(x => (byte)x).ToList());
                    }
                    else
                    {
                        sendData.AddRange(a.ToString().Select(x => (byte)x).ToList());
                    }
                }
            }
            SendPacket(sendData);
        }

        public void SendPacket(List<byte> sendData)
        {
            if (commType == CashPrinterCommType.TCPIP)
            {
                // The not-connected error thrown inside this try is caught by the catch below as
                // well. A failed write and a lost connection both lead to one reconnect and a
                // second write, and an error in that second attempt propagates.
                try
                {
                    Stream.Write(sendData.ToArray(), 0, sendData.Count);
                    if (!IsOpenTCP)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommNotConnection, TraceEventType.Error) { ErrorCode = 800 };
                    }
                }
                catch (Exception)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Stream closed, trying reconnect");
                    }

                    //nastala chyba pri zapise - skus este raz otvorit socket
                    CloseTCP();
                    OpenTCP();
                    Stream.Write(sendData.ToArray(), 0, sendData.Count);
                }
            }
            else if (commType == CashPrinterCommType.AndroidUSB)
            {
                // USB writes use ReadTimeout as the write timeout. A failure is logged and
                // rethrown without any reconnect.
                try
                {
                    UsbSerialPort.Write(sendData.ToArray(), Config.ReadTimeout);
                }
                catch (Exception)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"USB: Stream closed, trying reconnect");
                    }

                    throw;
                }
            }
            else if (commType == CashPrinterCommType.AndroidService)
            {
                PrinterService.SendData(sendData);
            }
            else
            {
                // Serial mode opens the port and empties its input buffer before writing, so a
                // ReceiveByte after this write reads only bytes that arrive later.
                SerialPort.OpenPort();
                SerialPort.DiscardInBuffer();
                SerialPort.Write(sendData.ToArray(), 0, sendData.Count);
            }
        }

        #region Events
        /// <summary>
        /// Udalosť prípadne doplnenie ďalších dát na vytlačenie..
        /// Sémantika: Pridať alebo doplniť príkazy alebo údaje na vytlačenie..
        /// </summary>
        public event AddBytesForSendEventHandler PreparePrinterCommandBytes;
        /// <summary>
        /// Udalosť prípadne doplnenie ďalších dát na vytlačenie..
        /// Sémantika: Pridať alebo doplniť príkazy alebo údaje na vytlačenie..
        /// </summary>
        public event AddBytesForSendEventHandler PrepareTextBytes;

        public delegate void AddBytesForSendEventHandler(object sender, AddBytesForSendEventArgs e);

        /// <summary>
        /// DataToSend holds the whole job built so far and NewDataToSend the chunk about to be
        /// added. A handler may read the job or replace the chunk; the chunk it leaves is what gets
        /// appended, so it must not be null.
        /// </summary>
        public class AddBytesForSendEventArgs
        {
            public AddBytesForSendEventArgs()
            { }
            public AddBytesForSendEventArgs(List<byte> dataToSend, List<byte> newDataToSend)
            {
                this.DataToSend = dataToSend;
                this.NewDataToSend = newDataToSend;
            }
            public List<byte> DataToSend { get; set; }
            public List<byte> NewDataToSend { get; set; }
        }

        public void OnPreparePrinterCommandBytesAndAdd(List<byte> dataToSend, List<byte> addDataToSend)
        {
            // Raises PreparePrinterCommandBytes for command bytes such as font, code-table, logo,
            // cut and drawer sequences, then appends whatever chunk the handlers left.
            var evArgs = new AddBytesForSendEventArgs(dataToSend, addDataToSend);
            if (PreparePrinterCommandBytes != null)
            {
                PreparePrinterCommandBytes(this, evArgs);
            }
            dataToSend.AddRange(evArgs.NewDataToSend);
        }

        public void OnPrepareTextBytesAndAdd(List<byte> dataToSend, List<byte> addDataToSend)
        {
            // Works like the command variant but raises PrepareTextBytes, which is used for text
            // and barcode bytes, so handlers can tell printable data apart from printer commands.
            var evArgs = new AddBytesForSendEventArgs(dataToSend, addDataToSend);
            if (PrepareTextBytes != null)
            {
                PrepareTextBytes(this, evArgs);
            }
            dataToSend.AddRange(evArgs.NewDataToSend);
        }

        public void OnPrepareBarCodeBytesAndAdd(List<byte> dataToSend, TextItem t)
        {
            // Builds one barcode: optional alignment, text above, the code itself, text below, and
            // a return to left alignment. Items without a code, or with a type missing from the
            // switch below, add nothing.
            if (t.BarCode == null || string.IsNullOrWhiteSpace(t.BarCode.Code))
            {
                return;
            }

            // A type of None on the item means the type from Config is used.
            BarCodeType codeType = (t.BarCode.CodeType == BarCodeType.None) ? Config.BarCodeType : t.BarCode.CodeType;

            int paramTypeNum;
            // Maps the type to the barcode system byte sent after GS k. QR is built with the GS (
            // k commands further down instead, so its value here is not sent.
            switch (codeType)
            {
                case BarCodeType.Code39:
                    paramTypeNum = 4; break;
                case BarCodeType.EAN13:
                    paramTypeNum = 2; break;
                case BarCodeType.QR:
                    paramTypeNum = 254; break;
                case BarCodeType.CODABAR:
                    paramTypeNum = 6; break;
                case BarCodeType.ITF:
                    paramTypeNum = 5; break;
                case BarCodeType.UPCB:
                    paramTypeNum = 1; break;
                case BarCodeType.UPCA:
                    paramTypeNum = 0; break;
                case BarCodeType.EAN8:
                    paramTypeNum = 3; break;
                default:
                    return; //neznamy alebo nepodporovany typ
            }

            // No justification means centred. Left alignment sends no command, because the block
            // at the end of this method also leaves the printer left-aligned.
            BarCodeJustification justification = (t.BarCode.CodeJustification == BarCodeJustification.None) ? BarCodeJustification.Center : t.BarCode.CodeJustification;
            if (justification != BarCodeJustification.Left)
            {
                // The enum value itself is sent as the alignment argument byte.
                byte[] align = { 0x1B, 0x61, (byte)justification };
                OnPrepareTextBytesAndAdd(dataToSend, align.ToList());
            }

            if (!string.IsNullOrWhiteSpace(t.BarCode.TextBefore))
            {
                // Text before and after the code is converted like any other text, ends with a
                // line feed, and goes through the text event.
                OnPrepareTextBytesAndAdd(dataToSend, ConvertToPrintText(t.BarCode.TextBefore).Concat(new List<byte> { (byte)'\n' }).ToList());
            }

            if (codeType == BarCodeType.QR)
            {
                string data = t.BarCode.Code;
                // Without an explicit height, the value is 5 for data longer than 10 characters
                // and 8 otherwise. It only decides whether the size command is added; that
                // command's size byte stays 9.
                var qrHeight = t.BarCode.Height ?? ((data.Length > 10) ? 5 : 8);
                if (qrHeight > 0)
                {
                    byte[] UFuncC = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x09 };   //Size
                    OnPrepareTextBytesAndAdd(dataToSend, UFuncC.ToList());
                }
                // A correction level is sent only when one is set, and its value is cast into the
                // command's last byte.
                if (!string.IsNullOrEmpty(t.BarCode.ErrCorrection?.ToString()))
                {
                    byte[] Correct = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x00 };  //Correction Levels
                    Correct[7] = (byte)(t.BarCode.ErrCorrection ?? '1');  //Correction Levels
                    OnPrepareTextBytesAndAdd(dataToSend, Correct.ToList());
                }

                // The stored length counts the three bytes 31 50 30 plus the data, split into low
                // and high bytes: 20 characters give 23 and 0, and 300 give 47 and 1. The data
                // itself is encoded through ConvertToPrintText.
                byte UFuncE0 = (byte)((data.Length + 3) % 256);
                byte UFuncE1 = (byte)((data.Length + 3) / 256);
                IEnumerable<byte> Cdata = new byte[] { 0x1D, 0x28, 0x6B, UFuncE0, UFuncE1, 0x31, 0x50, 0x30 }.Concat(ConvertToPrintText(data));
                OnPrepareTextBytesAndAdd(dataToSend, Cdata.ToList());
                byte[] Endc = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 }; //End
                OnPrepareTextBytesAndAdd(dataToSend, Endc.ToList());
            }
            else
            {
                // Height and width come from the item, or from Config when the item leaves them
                // null, and each is cast to one byte.
                byte[] horPoints = { 0x1D, 0x68, (byte)(t.BarCode.Height ?? Config.BarCodeHeight) };
                OnPrepareTextBytesAndAdd(dataToSend, horPoints.ToList());
                byte[] horDpi = { 0x1D, 0x77, (byte)(t.BarCode.WidthIndex ?? Config.BarCodeWidth) };
                OnPrepareTextBytesAndAdd(dataToSend, horDpi.ToList());
                // A text position of None falls back to Config. Below maps to 2, above to 1 and
                // anything else to 0, which is sent after GS H.
                BarCodeStringPosition barPos = (t.BarCode.CodeStringPosition == BarCodeStringPosition.None) ? Config.BarCodeStringPosition : t.BarCode.CodeStringPosition;
                int barPosCode;
                switch (barPos)
                {
                    case BarCodeStringPosition.BelowCode:
                        barPosCode = 02; break;
                    case BarCodeStringPosition.AboveCode:
                        barPosCode = 01; break;
                    default:
                        barPosCode = 0x00; break;
                }
                byte[] barText = { 0x1D, 0x48, (byte)barPosCode };
                OnPrepareTextBytesAndAdd(dataToSend, barText.ToList());
                byte[] font = { 0x1D, 0x66, 0x30 };
                OnPrepareTextBytesAndAdd(dataToSend, font.ToList());
                string barCode = t.BarCode.Code;
                // Code39 data is wrapped in asterisks unless it already starts with one; data that
                // starts with an asterisk is sent unchanged.
                if (codeType == BarCodeType.Code128 || codeType == BarCodeType.Code39)
                {
                    if (barCode.FirstOrDefault() != '*')
                        barCode = "*" + barCode + "*";
                }
                // The code ends with a NUL byte, which EscPosToText also uses to find the end of
                // the barcode.
                IEnumerable<byte> Bdata = new byte[] { 0x1D, 0x6B, (byte)paramTypeNum }.Concat(ConvertToPrintText(barCode)).Concat(new byte[] { 00 });
                OnPrepareTextBytesAndAdd(dataToSend, Bdata.ToList());
            }

            if (!string.IsNullOrWhiteSpace(t.BarCode.TextAfter))
            {
                OnPrepareTextBytesAndAdd(dataToSend, ConvertToPrintText(t.BarCode.TextAfter).Concat(new List<byte> { (byte)'\n' }).ToList());
            }

            // Restores left alignment only when it was changed above, so the text lines that
            // follow print as before.
            if (justification != BarCodeJustification.Left)
            {
                byte[] align = { 0x1B, 0x61, (byte)0x30 };//Zarovnanie vlavo
                OnPrepareTextBytesAndAdd(dataToSend, align.ToList());
            }
        }

        public event PrepareLinesToPrintEventHandler PrepareLinesToPrint;

        public delegate void PrepareLinesToPrintEventHandler(object sender, PrepareLinesToPrintEventArgs e);

        public class PrepareLinesToPrintEventArgs
        {
            public PrepareLinesToPrintEventArgs()
            { }
            public PrepareLinesToPrintEventArgs(List<TextItem> linesToPrint, PrintPaperOptions printOptions)
            {
                this.LinesToPrint = linesToPrint;
                this.PrintOptions = printOptions;
            }
            public List<TextItem> LinesToPrint { get; set; }
            public PrintPaperOptions PrintOptions { get; set; }
        }

        public class PrintPaperOptions
        {
            /// <summary>
            /// The line break appended after every padded text line and feed line in SendText.
            /// </summary>
            public string NewLine = "\r\n";
            public PrintPaperOptions() { }
            public PrintPaperOptions(bool? openCashDrawer, bool? cutPaper, bool? autoRollPaper)
            {
                this.CutPaper = cutPaper;
                this.AutoRollPaper = autoRollPaper;
                this.OpenCashDrawer = openCashDrawer;
            }
            /// <summary>
            /// Maps the bill's cut mode onto the two switches. Undefined and CutAndRolled both feed
            /// and cut, Cut only cuts, Rolled only feeds, and NoAction or any other value does
            /// neither.
            /// </summary>
            public PrintPaperOptions(bool? openCashDrawer, BillCutMode billCutMode)
            {
                this.OpenCashDrawer = openCashDrawer;
                
                switch (billCutMode)
                {
                    case BillCutMode.Undefined:
                        this.CutPaper = true;
                        this.AutoRollPaper = true;
                        break;
                    case BillCutMode.NoAction:
                        this.CutPaper = false;
                        this.AutoRollPaper = false;
                        break;
                    case BillCutMode.Cut:
                        this.CutPaper = true;
                        this.AutoRollPaper = false;
                        break;
                    case BillCutMode.Rolled:
                        this.CutPaper = false;
                        this.AutoRollPaper = true;
                        break;
                    case BillCutMode.CutAndRolled:
                        this.CutPaper = true;
                        this.AutoRollPaper = true;
                        break;
                    default:
                        this.CutPaper = false;
                        this.AutoRollPaper = false;
                        break;
                }
            }

            public bool? CutPaper { get; set; }
            public bool? OpenCashDrawer { get; set; }
            public bool? AutoRollPaper { get; set; }
            /// <summary>
            /// The last hook in SendText, run after the cut and drawer bytes are added.
            /// </summary>
            public Func<List<byte>, List<byte>> FinalProcessing;
            public object Tag { get; set; }
        }


        #endregion

        public void SetFontAtt(List<byte> bytesToSend, FontAttribute fontAtt)
        {
            // Adds the commands that switch to the given font; nothing is sent while formatting is
            // disabled. Epson printers get one print-mode command carrying the GetPrintModeNo
            // number, in a separate two- or four-byte form for the FM4000 variant. Other protocols
            // get six commands that set width, height, bold, colour, underline and font one at a
            // time, and EscPosToText can strip all six.
            if (Config.DisableFormating)
            {
                return;
            }
            else if (Config.PrinterProtocol == PrinterProtocol.Epson)
            {
                if (Config.PrinterProtocolFM4000)
                {
                    if ((int)fontAtt == 0)
                    {
                        OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)94, (byte)78 });
                    }
                    else
                    {
                        OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)94, (byte)69, (byte)33, (byte)(int)fontAtt });
                    }
                }
                else
                {
                    OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, (byte)33, (byte)(int)fontAtt });
                }
            }
            else
            {
                OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, (byte)87, (fontAtt.DoubleWidth ? (byte)1 : (byte)0) });
                OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, (byte)104, (fontAtt.DoubleHeight ? (byte)1 : (byte)0) });
                OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, (fontAtt.Bold ? (byte)69 : (byte)70) });
                OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, (byte)30, (byte)67, (fontAtt.AlternativeColor ? (byte)1 : (byte)0) });
                OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, (byte)45, (fontAtt.Underline ? (byte)1 : (byte)0) });
                // The font byte is 1 for the alternative font and 0 for the normal font when font
                // A is normal, and the reverse when font B is normal, so it always names the
                // physical font. For example, an alternative item with font A as normal sends ESC
                // followed by 1.
                OnPreparePrinterCommandBytesAndAdd(bytesToSend, new List<byte> { (byte)27, fontAtt.AlternativeFontType ? ((NormalFontLineLength == Config.FontALineLength) ? (byte)1 : (byte)0) : ((NormalFontLineLength == Config.FontALineLength) ? (byte)0 : (byte)1) });
            }
        }

        public void Disconnect()
        {
            // The print and drawer methods call this in finally blocks, so each job opens and
            // closes its own link; only the TCP and serial links are actually closed.
            Close();
        }

        public void PrintTextFormats(bool testDevice = false)
        {
            try
            {
                // testDevice runs an online status check first. The link is closed even when the
                // check or the printing fails.
                if (testDevice) TestDevice(TestType.Online);
                var test = GetTextFormatsTemplate();
                this.PrintFreeText(test);
            }
            finally
            {
                Disconnect();
            }
        }

        public static List<TextItem> GetTextFormatsTemplate()
        {
            // Builds a sample page. For f from 0 to 3, bits 0 and 1 of f give the two flags passed
            // to FontAttribute.GetTemplateList, and each returned attribute prints one numbered
            // line in its own format. Every f except 0 also gets a spaced heading chosen from
            // three resource texts.
            var test = new List<TextItem>()
            {
                new TextItem($"{Environment.NewLine}{Properties.Resources.CashPrinter_FontFormatsTitle}{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}", null),
            };
            for (int f = 0; f < 4; f++)
            {
                bool alternativeFont = FontAttribute.GetBit(f, 0);
                bool doubleSizeFont = FontAttribute.GetBit(f, 1);
                if (alternativeFont | doubleSizeFont)
                {
                    test.Add(new TextItem($"{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}", null));
                    string desc = "";
                    if (alternativeFont && !doubleSizeFont)
                    {
                        desc = Properties.Resources.CashPrinter_FontFormatsAlternativeFontSize;
                    }
                    if (!alternativeFont && doubleSizeFont)
                    {
                        desc = Properties.Resources.CashPrinter_FontFormatsAlternativeFontColour;
                    }
                    if (alternativeFont && doubleSizeFont)
                    {
                        desc = Properties.Resources.CashPrinter_FontFormatsAlternativeFontSizeAndColour;
                    }
                    test.Add(new TextItem($"{desc}", null));
                    test.Add(new TextItem($"{Environment.NewLine}{Environment.NewLine}", null));
                }
                foreach (var fa in FontAttribute.GetTemplateList(alternativeFont, doubleSizeFont))
                {
                    test.Add(new TextItem($"{fa.FontAttDefNo}. {Properties.Resources.CashPrinter_FontFormatsNonFiscalText}", fa));
                }
            }
            test.Add(new TextItem($"{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}{Properties.Resources.CashPrinter_FontFormatsDesc}{Environment.NewLine}{Environment.NewLine}", null));

            return test;
        }

        #region IOutputDriver

        public DeviceType DeviceType
        {
            get { return DeviceType.CashPrinter; }
        }

        public string MyDeviceName
        {
            get
            {
                return EnumTypeConverter.GetDescription(DeviceType);
            }
        }

        public bool PortOpen
        {
            get
            {
                // Only RS232 reports a real state; every other mode reports true and ignores
                // assignments. Reading it in RS232 mode builds the serial port if it does not
                // exist yet.
                if (commType == CashPrinterCommType.RS232)
                {
                    if (SerialPort != null)
                    {
                        return SerialPort.IsOpen;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            set
            {
                if (commType == CashPrinterCommType.RS232)
                {
                    if (SerialPort != null)
                    {
                        if (value)
                        {
                            SerialPort.OpenPort();
                        }
                        else
                        {
                            SerialPort.ClosePort();
                        }
                    }
                }
            }
        }

        #endregion IOutputDriver

        #region ICash

        public bool OpenCashDrawer()
        {
            // An external drawer is opened through its own device; else the printer gets the pulse.
            if (Config.DrawerConnectorType == DrawerConnectorType.ExternDevice)
            {
                GlobalGalviren.DoOnExternalDevice((ICashDrawer c) => c.ExtOpenCashDrawer(), Config.ExternalDrawerCodes);
                return true;
            }
            // Without a sequence there is nothing to send, so false reports that no drawer was
            // opened.
            if (string.IsNullOrEmpty(Config.OpenDrawerSequence))
            {
                return false;
            }
            try
            {
                // Goes straight through SendToDevice rather than SendText, so the command events
                // are not raised and no feed or cut is added.
                SendToDevice(GlobalGalviren.SplitToInt(Config.OpenDrawerSequence, ";", ",").Select(x => (byte)x).ToList());
            }
            finally
            {
                Disconnect();
            }
            return true;
        }

        public virtual bool SendBill(Bill bill)
        {
            // Formats the bill into text items, builds the bytes once and sends them CountOfCopies
            // + 1 times: 2 copies give 3 prints, and null gives 1. It then handles an external
            // drawer and forwarding to external printers, and closes the link in every case. Only
            // a null bill returns false; other errors propagate as exceptions.
            if (bill == null)
            {
                return false;
            }

            try
            {
                // The format settings depend on both the bill's totals and Config.
                var prepBill = bill.ToStringList(this.DefaultFormatSettings(bill.TotalInfo));
                OnShowProgress(10);
                // Drawer opening follows the bill's flag, and cutting and feeding follow its
                // BillCutMode, so a configured printer drawer pulse is already part of these
                // bytes.
                var billAsBytes = this.SendText(prepBill, new PrintPaperOptions(bill.AutoOpenDrawer, bill.BillCutMode));
                for (int i = 0; i < (bill.CountOfCopies ?? 0) + 1; i++)
                {
                    this.SendToDevice(billAsBytes);
                }
                // A drawer on another device (external drawer codes) opens once the bill is printed.
                if (Config.OpenDrawerAfterPrint && bill.AutoOpenDrawer && Config.DrawerConnectorType == DrawerConnectorType.ExternDevice)
                {
                    this.OpenCashDrawer();
                }

                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Text vytlaceny");
                }
                OnShowProgress(93);
                bill.NewBillNo = 0;

                OnShowProgress(95);

                // Forwards the bill once to the printers named in ExternalDevices. Marking it as a
                // copy stops those printers from forwarding it again. CountOfCopies is set so each
                // of them prints ExternalDevicesCopy times: 2 gives CountOfCopies 1 and therefore
                // two prints. This changes the bill object the caller passed in.
                if (!bill.IsCopy && !string.IsNullOrEmpty(Config.ExternalDevices))
                {
                    bill.IsCopy = true;
                    bill.CountOfCopies = Config.ExternalDevicesCopy - 1; //kopie sa tlaci navyse - pocet nastaveni + jedna
                    GlobalGalviren.DoOnExternalDevice((CashPrinter c) =>
                    {
                        c.SendBill(bill);
                    }, Config.ExternalDevices);
                }

            }
            finally
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Disconnecting");
                }
                this.Disconnect();
            }

            return true;
        }

        public bool XReport()
        {
            //Je v uctovnom doklade..
            return false;
        }

        public DayReportInfo DayReport()
        {
            return null;
        }

        public MonthReportInfo MonthReport()
        {
            throw new MessageException(Properties.Resources.NotSupportedCommand);
        }

        public bool CopyLastMonthReport()
        {
            throw new MessageException(Properties.Resources.NotSupportedCommand);
        }

        /// <summary>
        /// TestType values map straight to the situation number, and situation 1 forces a full
        /// check.
        /// </summary>
        public bool TestDevice(TestType testType) => TestDevice((int)testType);

        public bool TestDevice(int situation = 0)
        {
            // Only the first call, or a call with situation 1, queries the printer. Every call
            // that returns leaves fullTests false, so later calls return true at once. With state
            // checking off or a non-Epson protocol, no query is made. A problem found in the
            // status bytes throws rather than returning false.
            if (situation == 1)
            {
                this.fullTests = true;
            }
            if (!Config.ControlPrinterState || Config.PrinterProtocol != PrinterProtocol.Epson)
            {
                this.fullTests = false;
                return true;
            }
            if (fullTests && (commType == CashPrinterCommType.TCPIP || commType == CashPrinterCommType.RS232 || commType == CashPrinterCommType.AndroidUSB))
            {
                Open();
                try
                {
                    // Sends the four status queries in order 1 to 4 and reads one byte after each.
                    // In serial mode the input buffer is emptied before each query.
                    SendPacket(new List<byte>() { (byte)DLE, (byte)EOT, (byte)1 });
                    byte[] stateP11 = ReceiveByte();

                    SendPacket(new List<byte>() { (byte)DLE, (byte)EOT, (byte)2 });
                    byte[] stateP21 = ReceiveByte();

                    SendPacket(new List<byte>() { (byte)DLE, (byte)EOT, (byte)3 });
                    byte[] stateP31 = ReceiveByte();

                    SendPacket(new List<byte>() { (byte)DLE, (byte)EOT, (byte)4 });
                    byte[] stateP41 = ReceiveByte();

                    DecodePrinterStateEpson(stateP11[0], stateP21[0], stateP31[0], stateP41[0]);


                }
                catch (Tools.MessageException me)
                {
                    // MessageExceptions pass out unchanged, including no-answer timeouts from
                    // ReceiveByte and the status errors from DecodePrinterStateEpson; any other
                    // error gets a wrapping message.
                    throw me;
                }
                catch (TimeoutException te)
                {
                    throw new Tools.MessageException(string.Format(Properties.Resources.CashPrinter_PrintingBroken, te.Message), TraceEventType.Error, te);
                }
                catch (Exception ex)
                {
                    throw new Tools.MessageException(string.Format(Properties.Resources.CashPrinter_StateCheckFailed, ex.Message), TraceEventType.Error, ex);
                }
                finally
                {
                    // The link is closed after the check, so the print that follows opens it
                    // again.
                    Close();
                }
            }
            else if (commType == CashPrinterCommType.WindowsPrinter)
            {
                //stav -> a printer je obsadena, alebo nemá papier..
            }
            else if (commType == CashPrinterCommType.AndroidService)
            {
                if (fullTests)
                {
                    PrinterService.GetStatus();
                }
            }
            this.fullTests = false;
            return true;
        }

        public void Open()
        {
            // TCP has no open step here, because the socket connects inside SendPacket.
            if (commType == CashPrinterCommType.RS232)
            {
                SerialPort.OpenPort();
            }
            else if (commType == CashPrinterCommType.AndroidUSB)
            {
                UsbSerialPort.Open();
            }
            else if (commType == CashPrinterCommType.AndroidService)
            {
                PrinterService?.InitSetup();
            }
        }

        public void Close()
        {
            // Only the TCP and serial links are closed here; the USB port stays open until
            // Dispose.
            if (commType == CashPrinterCommType.TCPIP)
            {
                CloseTCP();
            }
            else if (commType == CashPrinterCommType.RS232)
            {
                if (IsOpen)
                {
                    SerialPort.ClosePort();
                }
            }
        }

        public bool IsOpen
        {
            get
            {
                // TCP always reports open. AndroidService asks the service, and the PrinterService
                // getter throws error 991 if none is set. ToFile, WindowsPrinter, USB and the
                // Bluetooth modes report false.
                if (commType == CashPrinterCommType.TCPIP)
                {
                    return true;
                }
                else if (commType == CashPrinterCommType.RS232)
                {
                    return SerialPort != null && SerialPort.IsOpen;
                }
                else if (commType == CashPrinterCommType.AndroidService)
                {
                    return PrinterService?.IsReady() ?? false;
                }
                return false;
            }
        }

        private void DecodePrinterStateEpson(int state1, int state2, int state3, int state4)
        {
            // Near-end paper bits in the fourth byte only produce an information message; any
            // other checked bit produces an error. Later checks overwrite earlier messages, so the
            // cover-open bit wins over all the others. For example, a second byte of 4 and a third
            // byte of 8 throw the open-cover message, not the cutter one.
            string noPaperMessage = "";
            string deviceProblem = "";
            // Nedostatok papiera - papier dojde.
            // Koniec papiera
            if (GetBit(state4, 2) || GetBit(state4, 3))
            {
                noPaperMessage = Properties.Resources.CashPrinter_NoPaperSoon;
            }
            if (// Papier nie je dostupny - papier je v defekte 
                GetBit(state4, 5) ||
                // Vynimocne v niektorej verzii pamiatky sa oznamuje pri koci
                // papiera v hlavickovej casti a na konci tlace
                GetBit(state4, 6))
            {
                deviceProblem = Properties.Resources.CashPrinter_NoPaper;
            }

            if (GetBit(state3, 2))
            {
                deviceProblem = Properties.Resources.CashPrinter_StuckPaper;
            }
            if (GetBit(state3, 3))
            {
                deviceProblem = Properties.Resources.CashPrinter_BrokenCutter;
            }
            if (GetBit(state3, 5))
            {
                deviceProblem = Properties.Resources.CashPrinter_UnknownHWProblem;
            }
            if (GetBit(state3, 6))
            {
                deviceProblem = Properties.Resources.CashPrinter_HWProblem;
            }

            if (GetBit(state2, 2))
            {
                deviceProblem = Properties.Resources.CashPrinter_OpenCover;
            }
            // Bit 6 of the second byte is reported only when no more specific problem was found.
            if (GetBit(state2, 6) && string.IsNullOrEmpty(deviceProblem))
            {
                deviceProblem = Properties.Resources.CashPrinter_WrongState;
            }

            if (!string.IsNullOrEmpty(deviceProblem))
            {
                //tlačiareň je poškodená
                throw new Tools.MessageException(deviceProblem, TraceEventType.Error, false);
            }
            else if (!string.IsNullOrEmpty(noPaperMessage))
            {
                // The near-end warning is thrown as well, with Information level and a balloon, so
                // TestDevice ends with an exception even for this warning.
                throw new Tools.MessageException(noPaperMessage, TraceEventType.Information, false) { ShowBallon = true, EventTypeApp = TraceEventType.Information };
            }
        }



        private List<byte> GetCharTablePacket(TextConvertType codePage)
        {
            // Maps the configured conversion type to an Epson code-table number and returns the
            // three-byte table-select command. Other protocols and unmapped types get an empty
            // list, which adds nothing to the job; Latin1 and Ascii share table 0.
            if (Config.PrinterProtocol == PrinterProtocol.Epson)
            {
                byte? page = null;

                switch (codePage)
                {
                    case TextConvertType.Windows1250:
                        page = 45;
                        break;
                    case TextConvertType.Nordic:
                        page = 5;
                        break;
                    case TextConvertType.Latin1:
                        page = 0;
                        break;
                    case TextConvertType.Latin2:
                        page = 18;
                        break;
                    case TextConvertType.Euro:
                        page = 19;
                        break;
                    case TextConvertType.Cyrillic1251:
                        page = 46;
                        break;
                    case TextConvertType.Cyrillic855:
                        page = 34;
                        break;
                    case TextConvertType.Cyrillic2:
                        page = 17;
                        break;
                    case TextConvertType.Ascii:
                        page = 0;
                        break;
                }
                if (page != null)
                {
                    return new List<byte> { 0x1B, 0x74, (byte)page };
                }
            }

            return new List<byte>();
        }

        private byte[] FormatToCode39(string data)
        {
            // Builds a complete Code39 barcode with fixed height, width, text-below and font
            // settings, wraps the data in asterisks and ends it with NUL. The data is UTF-8
            // encoded, unlike OnPrepareBarCodeBytesAndAdd, which uses the configured text
            // conversion.
            byte[] sfHeight = new byte[] { 0x1D, 0x68, 0x64 };
            byte[] sfDpi = new byte[] { 0x1D, 0x77, 0x02 };
            byte[] sfText = new byte[] { 0x1D, 0x48, 0x02 };
            byte[] sfFont = new byte[] { 0x1D, 0x66, 0x01 };
            byte[] sfCode = new byte[] { 0x1D, 0x6B, 0x04 };

            return sfHeight
                .Concat(sfDpi)
                .Concat(sfText)
                .Concat(sfFont)
                .Concat(sfCode)
                .Concat(Encoding.UTF8.GetBytes("*" + data + "*")).Concat(new byte[] { 0x00 }).ToArray();
        }

        private byte[] FormatToEAN13(string data)
        {
            // EAN13 variant of the same builder, with an extra sfPos command of two zero bytes
            // placed before the code.
            byte[] sfHeight = new byte[] { 0x1D, 0x68, 0x52 };
            byte[] sfDpi = new byte[] { 0x1D, 0x77, 0x02 };
            byte[] sfText = new byte[] { 0x1D, 0x48, 0x02 };
            byte[] sfFont = new byte[] { 0x1D, 0x66, 0x01 };
            byte[] sfPos = new byte[] { 0x1D, 0x4C, 0x00, 0x00 };
            byte[] sfCode = new byte[] { 0x1D, 0x6B, 0x02 };

            return sfHeight
                .Concat(sfDpi)
                .Concat(sfText)
                .Concat(sfFont)
                .Concat(sfPos)
                .Concat(sfCode)
                .Concat(Encoding.UTF8.GetBytes(data)).Concat(new byte[] { 0x00 }).ToArray();
        }

        private byte[] FormatToQR(string qrdata)
        {
            // Builds a whole QR job: model, size, correction level, data store and end command.
            // The store length is computed as in OnPrepareBarCodeBytesAndAdd, so 12 characters
            // give 15 and 0.
            int UFuncELength = qrdata.Length + 3;
            byte UFuncE0 = (byte)(UFuncELength % 256);
            byte UFuncE1 = (byte)(UFuncELength / 256);

            byte[] UFuncA = new byte[] { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 50, 0x00 }; //Model 1 or 2
            byte[] UFuncC = new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 3 };   //m Size: 1 to 16, dot
            byte[] UFuncE = new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 49 };  //Correction Levels
            byte[] Cdata = new byte[] { 0x1D, 0x28, 0x6B, UFuncE0, UFuncE1, 0x31, 0x50, 48 };
            byte[] Endc = new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 48 }; //End
            return UFuncA
                .Concat(UFuncC)
                .Concat(UFuncE)
                .Concat(Cdata)
                .Concat(Encoding.UTF8.GetBytes(qrdata))
                .Concat(Endc).ToArray();
        }

        internal bool GetBit(int number, int bit)
        {
            // Tests one bit by masking with 2 to the power of bit. GetBit(12, 2) masks with 4 and
            // returns true, while GetBit(12, 0) returns false.
            return (number & (int)Math.Pow(2, bit)) > 0;
        }

        #endregion ICash

        #region Unsupported for now on Android
        public bool TestPrinter()
        {
            // The members in this region return fixed answers without contacting the printer.
            return true;
        }

        public int GetLastBillNo()
        {
            return 0;
        }

        public bool IsDrawerOpened()
        {
            return false;
        }

        public bool CopyLastBill()
        {
            return false;
        }

        public bool SetTime(DateTime dateTime)
        {
            return false;
        }

        public bool CopyLastDayReport()
        {
            return false;
        }
        #endregion

        #region Implementation IprinterDevice
        public bool PrintFreeText(string text)
        {
            try
            {
                var textItems = new List<TextItem>
                {
                    new TextItem(text, null)
                };
                // All three options are false, so this prints with no feed lines, no cut and no
                // drawer opening, then closes the link.
                var bytesToPrint = SendText(textItems, new PrintPaperOptions(false, false, false));

                SendToDevice(bytesToPrint);
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool PrintFreeText(List<TextItem> text)
        {
            try
            {
                // Unlike the string version, this passes no options, so any configured feed lines,
                // cut and drawer opening all apply.
                var bytesToPrint = SendText(text, null);
                SendToDevice(bytesToPrint);
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        #region PrintBill
        /// <summary>
        /// Objekt tlaceRaw.
        /// </summary>
        [ComVisible(false)]
        public class PrintBill : System.Drawing.Printing.PrintDocument
        {
            /// <summary>
            /// Tlačený text.
            /// </summary>
            public string TextToPrint { get; set; }

            /// <summary>
            /// Vytlačí text na tlačiareň.
            /// </summary>
            protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
            {
                // Draws the whole text once at the top-left corner in an 8-point bold Courier
                // font, on a single page.
                base.OnPrintPage(e);
                System.Drawing.Font font = new System.Drawing.Font("Courier", 8, System.Drawing.FontStyle.Bold);
                e.Graphics.DrawString(TextToPrint, font, System.Drawing.Brushes.Black, 0, 0);
            }
        }
        #endregion
        public void DisplayRunDemo()
        {
            // Customer-display calls do nothing on the printer itself; they are passed to the
            // external displays named by ExternDisplayCodes.
            GlobalGalviren.DoOnExternalDevice((ICustomerDisplay c) =>
            {
                c.DisplayRunDemo();
            }, Config.ExternDisplayCodes);
        }

        public void DisplayText(int position, string text)
        {
            GlobalGalviren.DoOnExternalDevice((ICustomerDisplay c) =>
            {
                c.DisplayText(position, text);
            }, Config.ExternDisplayCodes);
        }

        public void DisplayClear()
        {
            GlobalGalviren.DoOnExternalDevice((ICustomerDisplay c) =>
            {
                c.DisplayClear();
            }, Config.ExternDisplayCodes);
        }

        public void DisplayData(DisplayData data)
        {
            GlobalGalviren.DoOnExternalDevice((ICustomerDisplay c) =>
            {
                c.DisplayData(data);
            }, Config.ExternDisplayCodes);
        }

        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            // Cash movements are not printed by this driver; the method sends nothing and returns
            // null.
            return null;
        }

        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            return null;
        }

        public JournalStateInfo GetJournalMemoryState()
        {
            return null;
        }

        public void ExportJournalToExternDevice()
        {
        }

        public void PrintIntervalReport(IntervalReport report)
        {
        }

        public void AffirmCurrentInspectionRequest()
        {
        }

        public bool GetTestModeState()
        {
            return false;
        }

        #endregion

        #region IProcessDataDevice

        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            // Matches a port change only in RS232 mode on the same COM number, so only serial
            // printers react to port events.
            return Config.CommType == CashPrinterCommType.RS232 && Config.Port == e.COMPortNo;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Releases the link for the current mode: the serial port, the USB port or the service
            // reference. TCP sockets are left to Close, and reading SerialPort here may build the
            // port first.
            if (Config.CommType == CashPrinterCommType.RS232)
            {
                SerialPort.ClosePort(false);
            }
            else if (commType == CashPrinterCommType.AndroidUSB)
            {
                UsbSerialPort.Close();
            }
            else if (commType == CashPrinterCommType.AndroidService)
            {
                PrinterService = null;
            }
        }

        #endregion


        public event ShowProgressEventHandler ShowProgress;
        private void OnShowProgress(int progress)
        {
            // Raises ShowProgress with a percent value; SendBill reports 10, 93 and 95 as it
            // advances.
            if (ShowProgress != null)
            {
                ShowProgress(progress);
            }
        }
        public event DeviceState4.ChangeStateHandler ChangeState;
    }
}
