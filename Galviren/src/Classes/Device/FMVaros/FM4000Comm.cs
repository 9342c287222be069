  /*
   * Drives a fiscal module over one serial port. It turns bills, payments, reports, display text
   * and control requests into ESC-led byte frames, and it reads back fixed-length status and
   * information replies. Public entry points such as SendBill, DayReport, CashIn and the display
   * methods pass down through SendItem, SendText and SendSequence to SendBytes, which opens the
   * port on demand and waits for CTS before writing. Several values persist across calls: the
   * ModuleDph table read from the device, the last font attribute sent, the detected protocol
   * version and the days whose clock was already checked. SendBill loads the DPH table before
   * converting any item, and every query empties the input buffer before it sends its request.
   */
  using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Tools;
using Galviren.Classes.Device.CashPrinter;
using Galviren.Classes.Device.FT5000;
using System.Threading;
using Galviren.Classes.ProcessingData;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FMVaros {

    /// <summary>
    /// Serves several device contracts at once: the output driver, cash register, customer display
    /// and copy printer interfaces. Every operation shares the single lazily built serial port and
    /// the configuration passed to the constructor.
    /// </summary>
    [ComVisible(false)]
    public class FM4000Comm : IOutputDriver, ICash, ICustomerDisplay, ICashCopyPrinter {
        /// <summary>
        /// These ten fields are the DPH values behind the digit slots that ConvertDph emits. Normal
        /// items are matched against slots 1, 2, 3, 7 and 0, and items with any other task against
        /// slots 4, 5, 6, 8 and 9. Slots 1 and 4 start at 19 and the rest at zero.
        /// SetDphLevelManual and SetDphLevelAutomatic overwrite all ten, giving the pairs 1/4, 2/5,
        /// 3/6, 7/8 and 0/9 the same value.
        /// </summary>
        public decimal ModuleDph1 = 19;
        public decimal ModuleDph2;
        public decimal ModuleDph3;
        public decimal ModuleDph7;
        public decimal ModuleDph0;
        public decimal ModuleDph4 = 19;
        public decimal ModuleDph5;
        public decimal ModuleDph6;
        public decimal ModuleDph8;
        public decimal ModuleDph9;
        ConfigFMVaros config;
        GalvirenSerialPort serialPort;
        /// <summary>
        /// Becomes true after the table has been read from the device. SetDphLevelAutomatic(false)
        /// then skips the read, and SetDphLevelManual sets the flag back to false.
        /// </summary>
        bool automaticDphIsSet;
        /// <summary>
        /// Filled on first use by PaperNotValidFontAttribute and then kept for the life of the
        /// instance.
        /// </summary>
        FontAttribute paperNotValidFontAttribute;
        /// <summary>
        /// Filled on first use by PaperNotValidText and then kept for the life of the instance.
        /// </summary>
        string paperNotValidText;
        /// <summary>
        /// Line terminator used inside item text, payment amounts, report bounds and when splitting
        /// device replies into fields.
        /// </summary>
        const string CRLF = "\r\n";
        /// <summary>
        /// Used in two roles. It is the protocol threshold that ReadExtendedInformation compares
        /// against to choose a 20- or 21-byte reply. It is also the closing byte of ESC n frames
        /// and the middle byte of the display-clear command.
        /// </summary>
        public const int Version1_2 = 0x0C;
        /// <summary>
        /// Holds the calendar dates on which TestDevice has already checked the device clock, so
        /// that check runs at most once per day per instance.
        /// </summary>
        List<DateTime> checkedDateTimeDays = new List<DateTime>();
        /// <summary>
        /// Print mode number of the font sequence last sent. The value -1 matches no attribute, so
        /// the next SetFontAtt always sends its sequence.
        /// </summary>
        int lastFontAttNo = -1;


        /// <summary>
        /// Only stores the configuration. The port object is created on first access to SerialPort
        /// and opened on the first write.
        /// </summary>
        public FM4000Comm(ConfigFMVaros config) {
            Config = config;
        }

        /// <summary>
        /// Replacing the configuration does not rebuild a port that already exists, so a new port
        /// number or speed applies only after SerialPort is reset to null.
        /// </summary>
        public ConfigFMVaros Config {
            set { config = value; }
            get { return config; }
        }

        public GalvirenSerialPort SerialPort {
            // The first access builds the port as "COM" plus Config.Port (for example, port 3
            // gives "COM3") at Config.Speed with 8 data bits, no parity, one stop bit, RTS
            // handshake and the configured read timeout. It does not open the port.
            get {
                if (serialPort == null) {
                    serialPort = new GalvirenSerialPort("COM" + Config.Port.ToString(), Config.Speed, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                    // Both SendBytes and SendText poll CtsHolding only when the handshake is
                    // RequestToSend, so this setting is what turns on their wait for a ready
                    // device.
                    serialPort.Handshake = System.IO.Ports.Handshake.RequestToSend;
                    serialPort.ReadTimeout = config.ReadTimeout;
                }
                return serialPort;
            }
            // A caller can swap in its own port. SendText hands this same object to CashPrinter,
            // so both write through one connection.
            set {
                serialPort = value;
            }
        }

        #region IOutputDriver Members

        /// <summary>
        /// Nothing is prepared here. The port is built and opened lazily by the first command.
        /// </summary>
        public void InitDriver() {
        }

        /// <summary>
        /// Reading reports whether the port is open. Setting true opens it and setting false closes
        /// it. Several one-off commands set it to false in a finally block so the port is released
        /// whatever happens.
        /// </summary>
        public bool PortOpen {
            get {
                if (SerialPort == null) {
                    throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");
                }
                return SerialPort.IsOpen;
            }
            set {
                if (SerialPort == null) {
                    throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");
                }
                if (value)
                    SerialPort.OpenPort();
                else
                    SerialPort.ClosePort();

            }
        }

        #endregion

        public bool AutomaticDphIsSet {
            get { return automaticDphIsSet; }
            set { automaticDphIsSet = value; }
        }


        /// <summary>
        /// With formatting enabled, font A is the normal line width. With formatting disabled, the
        /// width is that of whichever font DefaultFontIsA picks.
        /// </summary>
        public int NormalFontLineLength {
            get {
                if (!Config.PrinterConfig.DisableFormating)
                    return Config.PrinterConfig.FontALineLength;
                if (!DefaultFontIsA)
                    return Config.PrinterConfig.FontBLineLength;
                return Config.PrinterConfig.FontALineLength;
            }
        }

        /// <summary>
        /// With formatting enabled, font B is the alternative width. With formatting disabled, the
        /// normal width is returned, so both widths are the same.
        /// </summary>
        public int AlternativeFontLineLength {
            get {
                if (!Config.PrinterConfig.DisableFormating)
                    return Config.PrinterConfig.FontBLineLength;
                return NormalFontLineLength;
            }
        }

        /// <summary>
        /// Picks the font whose line length is closer to 40 characters, and ties go to font A. For
        /// example, A=42 and B=56 give 2 ≤ 16, so A is chosen. A=32 and B=40 give 8 &gt; 0, so B is
        /// chosen.
        /// </summary>
        internal bool DefaultFontIsA {
            get { return Math.Abs(40 - Config.PrinterConfig.FontALineLength) <= Math.Abs(40 - Config.PrinterConfig.FontBLineLength); }
        }

        public FontAttribute PaperNotValidFontAttribute {
            get {
                if (paperNotValidFontAttribute == null) {
                    // The alternative font is used only when its line is wider than the normal
                    // one, so the mark can reach the wider right edge.
                    paperNotValidFontAttribute = new FontAttribute() { AlternativeFontType = AlternativeFontLineLength > NormalFontLineLength };
                }
                return this.paperNotValidFontAttribute;
            }
        }
        public string PaperNotValidText {
            get {
                if (paperNotValidText == null) {
                    // The text is left-padded to the wider of the two line lengths so it ends at
                    // the right margin. For example, widths 40 and 56 pad it to 56 characters.
                    // c_PrepareLinesToPrint inserts this line into non-fiscal printouts.
                    paperNotValidText = "NEPLATNÝ DOKLAD".PadLeft((AlternativeFontLineLength > NormalFontLineLength ? AlternativeFontLineLength : NormalFontLineLength), ' ');
                }
                return this.paperNotValidText;
            }
        }

        /// <summary>
        /// Collects the line widths and discount and code options from the configuration into the
        /// settings object that Bill.ToStringList uses for non-fiscal bills and single text items.
        /// </summary>
        private Bill.IBillFormatSettings DefaultFormatSettings(TotalDesc totalInfo) {
            return new Bill.DefaultBillFormatSettings(totalInfo) {
                AdditionalNonFiscalBanner = this.Config.NonFiscalDocumentBanner,
                AdditionalNonFiscalFooter = this.Config.NonFiscalDocumentFoot,
                AltLineLength = AlternativeFontLineLength,
                DisableFormating = this.Config.PrinterConfig.DisableFormating,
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
        /// Vytiahne z retazca jednotlive ESC sekvencie a odosle ich do zariadenia.
        /// </summary>
        /// <param name="sequence"></param>
        public void SendSequence(string sequence) {
            // Every literal "ESC" in the argument is removed, and one 0x1B byte is put in front of
            // what is left. The remaining characters are sent as raw codes without accent
            // conversion. For example, "ESC5B" becomes 0x1B, '5', 'B'.
            sequence = sequence.Replace("ESC", "");
            List<int> FMchars = new List<int>();
            FMchars.Add(0x1B);
            // Characters become ints here, and SendBytes later keeps only the low byte of each.
            FMchars.AddRange(sequence.Select(x => (int)x));
            SendBytes(FMchars.ToArray());
        }

        public void SendLine(string line) {
            // Unlike SendSequence, each character goes through ConvertToFMChar, and the four-byte
            // "^C^L" ending that SendNewLine also sends is added.
            List<int> FMchars = ((IEnumerable<char>)line).Select(x => ConvertToFMChar(x)).ToList();
            FMchars.Add("^".ToCharArray()[0]); // 94
            FMchars.Add("C".ToCharArray()[0]); // 67
            FMchars.Add("^".ToCharArray()[0]); // 94
            FMchars.Add("L".ToCharArray()[0]); // 76
            SendBytes(FMchars.ToArray());
        }

        /// <summary>
        /// Converts the text through ConvertToFMChar and adds no ending. Callers add CRLF
        /// themselves where a line has to end.
        /// </summary>
        public void SendBytes(string val) {
            int[] vals = val.Select(x => ConvertToFMChar(x)).ToArray();
            SendBytes(vals);
        }

        public void SendNewLine() {
            SendBytes(new int[] { 94, 67, 94, 76 }); //  "^C^L"
        }

        public void SendBytes(params int[] vals) {
            // If the port is closed it is opened. If it is still closed afterwards, the method
            // returns without sending and without an error.
            if (!PortOpen) {
                PortOpen = true;
                if (!PortOpen) {
                    return;
                }
            }
            // The cast is unchecked, so any value above 255 keeps only its low 8 bits. For
            // example, 0x141 is sent as 0x41.
            byte[] buffer = vals.Select(x => (byte)x).ToArray();
            int waitTime = 0;
            if (SerialPort.Handshake == System.IO.Ports.Handshake.RequestToSend) {
                // Waits in 10 ms steps until the device raises CTS. Once more than 8000 ms have
                // been counted (801 sleeps), it throws instead of writing.
                while (!SerialPort.CtsHolding) {
                    Thread.Sleep(10);
                    waitTime += 10;
                    if (waitTime > 8000) {
                        throw new MessageException("Zariadenie nie je pripravené prijímať dáta. Skontrolujte stav zariadenia.");
                    }
                }
            }
            SerialPort.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads exactly countByte bytes through the port wrapper, bounded by the port's current
        /// ReadTimeout. Callers treat a null result as no reply and wrap exceptions in their own
        /// messages.
        /// </summary>
        public int[] ReceiveByte(int countByte) {
            var res = SerialPort.ReadBytes(countByte);
            return res.ToArray();
        }

        internal void ClearButffer() {
            // Called before each query so that stale bytes from an earlier reply cannot shift the
            // fixed-length answer read next. It also opens the port if it is closed.
            SerialPort.OpenPort();
            SerialPort.DiscardInBuffer();
        }


        public string GetFormatNumber(decimal number, int decimals) {
            // The number is rounded half away from zero first. The format string is then "0."
            // followed by `decimals` zeros; for 2 decimals, "0.".PadRight(4,'0') gives "0.00", so
            // 12.345 becomes "12.35". A culture decimal comma is replaced with a dot.
            number = RoundNumber(number, decimals);
            return number.ToString("0.".PadRight(decimals + 2, '0')).Replace(',', '.');
        }

        public string GetFormatNumber(decimal number, int decimals, bool addZero) {
            string val = GetFormatNumber(number, decimals);
            if (!addZero) {
                // With addZero false, trailing fraction zeros are stripped. For example, "2.50"
                // becomes "2.5" and "3.00" becomes "3".
                val = DeleteZero(val);
            }
            return val;
        }

        private string DeleteZero(string number) {
            bool isZero = false;

            // Strips only when the text has a decimal point, so whole numbers such as "100" keep
            // their zeros.
            foreach (char ch in number) {
                if (ch == '.') {
                    isZero = true;
                    break;
                }
            }

            if (isZero) {
                // Drops trailing '0' characters one at a time. It stops at the first other digit,
                // or removes the point and stops when it reaches it. For example, "12.340" becomes
                // "12.34" and "5.000" becomes "5".
                while (isZero) {
                    if (number[number.Length - 1] != '.') {
                        if (number[number.Length - 1] == '0') {
                            number = number.Remove(number.Length - 1, 1);
                        } else {
                            isZero = false;
                        }
                    } else {
                        number = number.Remove(number.Length - 1, 1);
                        isZero = false;
                    }
                }
            }

            return number;
        }

        internal List<int> ConvertToFMString(string text) {
            // Null or empty text gives an empty list, so CashIn and CashOut simply send no label
            // bytes.
            if (string.IsNullOrEmpty(text)) {
                return new List<int>();
            }
            return ((IEnumerable<char>)text).Select(x => ConvertToFMChar(x)).ToList();
        }

        /// <summary>
        /// Convert text char to FM char.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        internal int ConvertToFMChar(char val) {
            // In accent-sensitive mode the character goes through the printer's configured
            // conversion type and code page. Only the first element of the result is kept, or the
            // default value when the conversion yields nothing.
            if(Config.AccentSesitive) {
                return CashPrinter.CashPrinter.ConvertToPrintText(val.ToString(), Config.PrinterConfig.TextConvertType, Config.PrinterConfig.TextConvertCodePage).FirstOrDefault();
            }
            int ch = -1;
            // Otherwise the listed accented letters are reduced to their base letter, for example
            // 'ľ' to 'l' and 'Ř' to 'R', and a no-break space becomes a plain space. Any character
            // not listed, such as 'ň' or 'ř', passes through as its UTF-16 code, and SendBytes
            // later cuts that code to one byte.
            switch (val) {
                case 'é':
                    ch = 'e';
                    break;
                case 'í':
                    ch = 'i';
                    break;
                case 'á':
                    ch = 'a';
                    break;
                case 'ý':
                    ch = 'y';
                    break;
                case 'ž':
                    ch = 'z';
                    break;
                case 'ť':
                    ch = 't';
                    break;
                case 'č':
                    ch = 'c';
                    break;
                case 'š':
                    ch = 's';
                    break;
                case 'ľ':
                    ch = 'l';
                    break;
                case 'ú':
                    ch = 'u';
                    break;
                case 'ä':
                    ch = 'a';
                    break;
                case 'ô':
                    ch = 'o';
                    break;
                case 'ó':
                    ch = 'o';
                    break;
                case 'ĺ':
                    ch = 'l';
                    break;
                case 'Á':
                    ch = 'A';
                    break;
                case 'É':
                    ch = 'E';
                    break;
                case 'Í':
                    ch = 'I';
                    break;
                case 'Ó':
                    ch = 'O';
                    break;
                case 'Ú':
                    ch = 'U';
                    break;
                case 'Ĺ':
                    ch = 'L';
                    break;
                case 'Ý':
                    ch = 'Y';
                    break;
                case 'Č':
                    ch = 'C';
                    break;
                case 'Š':
                    ch = 'S';
                    break;
                case 'Ť':
                    ch = 'T';
                    break;
                case 'Ď':
                    ch = 'D';
                    break;
                case 'ď':
                    ch = 'd';
                    break;
                case 'Ž':
                    ch = 'Z';
                    break;
                case 'Ř':
                    ch = 'R';
                    break;
                case 'Ě':
                    ch = 'E';
                    break;
                case 'Ľ':
                    ch = 'L';
                    break;
                case '\u00A0':
                    ch = ' ';
                    break;
                default:
                    ch = val;
                    break;
            }
            return ch;
        }


        public static decimal RoundNumber(decimal number, int decimals) {
            // Rounds half away from zero rather than to even. For example, at 2 decimals 2.345
            // becomes 2.35 and -2.345 becomes -2.35.
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Fiscal path: drawer, DPH table, discount regrouping, bill number check and test-mode
        /// sync, then title, items, total and payments, text after the sum marker, footer, and
        /// close. The bill number is read again to confirm the bill was stored. Non-fiscal bills
        /// are printed as plain framed text instead.
        /// </summary>
        public bool SendBill(Bill bill) {

            
            // Forgets the last font so the first SetFontAtt of this bill always sends its
            // sequence, whatever the previous bill left set.
            lastFontAttNo = -1;
            OnShowProgress(15);

            // Any failure while opening the drawer is swallowed. After a one-second pause the sale
            // goes on. Non-fiscal bills never open the drawer here.
            try {
                // Otvorenie penazniku.
                if (Config.OpenBoxBeforeSale && !bill.NonFiscal) {
                    OpenCashDrawer();
                }
            } catch (Exception) {
                Thread.Sleep(1000);
            }

            OnShowProgress(16);

            // For non-fiscal output, the bill is formatted by Bill.ToStringList and printed
            // CountOfCopies+1 times, or once when copies are null. For example, 2 copies give 3
            // printouts. The method returns before any DPH table or information block is read.
            if (Config.SaleMode == FMVarosSaleMode.NoFiscal || bill.NonFiscal) {
                for (int i = 0; i < (bill.CountOfCopies ?? 0) + 1; i++) {
                    List<TextItem> lines = bill.ToStringList(DefaultFormatSettings(bill.TotalInfo));
                    OnShowProgress(10);
                    // Passes the current time only when the bill shows prices. SendText uses it,
                    // when PrintNotValidPaper is on, to interleave the invalid-document line.
                    SendText(lines, true, true, !bill.ExistPriceOnBill ? null: (DateTime?)DateTime.Now);
                    OnShowProgress(90);
                    OnShowProgress(93);
                    bill.NewBillNo = 0;
                    OnShowProgress(95);
                }
                return true;
            }

            // Loads the device's DPH values unless already loaded, so ConvertDph in SendBillItems
            // compares against the module's real slots.
            SetDphLevelAutomatic(false);

            // May move per-item discounts into per-DPH bill discounts and rewrite item prices, so
            // it must run before anything is sent.
            bill = ControlDiscountOnEndOfBill(bill);

            // Both values are overwritten by device reads before they are compared.
            int billNoBeforeSale = -10;
            int billNoAfterSale = -11;
            InfoFile info = null;
            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Read bill info");
            info = ReadInformation();
            billNoBeforeSale = info.billNo;
            // A negative bill number means the information block was not usable. The sale stops
            // before any bill byte is sent.
            if (billNoBeforeSale < 0) {
                throw new MessageException("Z fiškálneho modulu FM4000 sa nepodarilo vyčítať informačný súbor.");
            }

            // The desired test flag is true for every sale mode except Fiscal. The device flag is
            // changed only when it differs, and it is set back to false after the bill is closed.
            if (GetTestInfoState() != (Config.SaleMode != FMVarosSaleMode.Fiscal)) {
                SetTestMode(Config.SaleMode != FMVarosSaleMode.Fiscal);
            }

            OnShowProgress(18);

            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Sending bill title");

            // Sends the sequence for the default font attribute before the title, so the bill
            // starts in the default font.
            SetFontAtt((int)new FontAttribute());

            SendTitle(bill);

            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Sending bill items");


            OnShowProgress(20);
            // Sends items up to the first TotalSumar marker, then the discount lines, the total
            // and the payments.
            SendBillItems(bill);


            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Sending bill sumar text");

            // Items after the first TotalSumar marker are printed as text once payments are in.
            // Progress runs from 80 to 86 as j/Count*6. For example, with 10 items and j=1..4, the
            // progress values are 80, 81, 81 and 82.
            if (bill.BillItems.Any(x => x.ItemType == ItemType.TotalSumar)) {
                int j = 0;
                // SkipWhile yields the marker itself first, so j counts it even though it is not
                // printed.
                foreach (BillItem item in bill.BillItems.SkipWhile(x => x.ItemType != ItemType.TotalSumar)) {
                    j++;
                    OnShowProgress(80 + (int)((decimal)j / (decimal)bill.BillItems.Count * 6));
                    if (item.ItemType != ItemType.TotalSumar) {
                        SendBillTextItem(bill, item);
                    }
                }
            }

            OnShowProgress(87);
            // Footer lines go through the fiscal text framing (PackInESC_F), not the non-fiscal
            // one.
            SendText(bill.FooterLines, false, false);

            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Sending bill end");


            OnShowProgress(88);
            // This byte pair ends the bill. WaitForLongOperation then polls the status for up to
            // 15 s until printing finishes.
            SendBytes(0x1B, 0x65); // <ESC>e
            WaitForLongOperation();

            OnShowProgress(89);
            if (Config.SaleMode != FMVarosSaleMode.Fiscal) {
                SetTestMode(false);
            }

            // Only in fiscal mode, the stored bill count must have risen by exactly one. For
            // example, 120 before and 121 after passes, while 120 and 120 throw even though the
            // bill data was sent.
            if (Config.SaleMode == FMVarosSaleMode.Fiscal) {
                info = ReadInformation();
                billNoAfterSale = info.billNo;
                if (billNoBeforeSale == (billNoAfterSale - 1)) {
                    bill.NewBillNo = info.billNo;
                    bill.NewBillSaleDate = info.dateTime;
                    // Here only the extra copies are printed, CountOfCopies times, with the copy
                    // command, because the original has already come out.
                    for (int i = 0; i < (bill.CountOfCopies ?? 0); i++) {
                        PrintCopyLastBill();
                    }
                    return true;
                } else {
                    throw new MessageException("POZOR:Chyba pri predaji - účtenka sa nezapísala do pamäte! Kontrola poradového čísla vyhlásila chybu - poradové čísla účteniek nesedia: pred predajom = " + billNoBeforeSale.ToString() + ", po predaji = " + billNoAfterSale.ToString() + "!");
                }
            }
            // In non-fiscal sale modes the bill number is not checked and NewBillNo is left
            // unchanged.
            return true;
        }

        /// <summary>
        /// Produces "ESC" plus one slot digit. The value is tried against the slots in order and
        /// the first match wins, so a value held by two slots always maps to the earlier one. For
        /// example, with slot 1 at 20 and slot 2 at 10, a normal item at 10 gives "ESC2". As a
        /// discount it checks slots 4, 5 and so on, giving "ESC5".
        /// </summary>
        public string ConvertDph(decimal dphValue, SaleItemTask task, Bill bill) {
            // For PaperPayment bills this check runs on every call, before the task is looked at.
            // Slot 0 must hold 99, and such bills then always use slot 0 or slot 9.
            if (bill.BillType == BillType.PaperPayment && ModuleDph0 != 99) {
                throw new MessageException("Pre úhradu faktúry nie je správne nastavená piata daňová hladina. Táto hladina má byť nastavená na 99%.");
            }
            int dph = 0;
            if (task == SaleItemTask.Normal) {
                if (bill.BillType == BillType.PaperPayment) {
                    dph = 0;
                } else if (dphValue == ModuleDph1) {
                    dph = 1;
                } else if (dphValue == ModuleDph2) {
                    dph = 2;
                } else if (dphValue == ModuleDph3) {
                    dph = 3;
                } else if (dphValue == ModuleDph7) {
                    dph = 7;
                } else if (dphValue == ModuleDph0) {
                    dph = 0;
                } else {
                    // A value matching no slot stops the bill. Decimal equality ignores scale, so
                    // 20 and 20.00 match.
                    throw new ArgumentException("Ovladač nemá nastavenú hladinu DPH '" + dphValue.ToString() + "%'.");
                }
            } else {
                if (bill.BillType == BillType.PaperPayment) {
                    dph = 9;
                } else if (dphValue == ModuleDph4) {
                    dph = 4;
                } else if (dphValue == ModuleDph5) {
                    dph = 5;
                } else if (dphValue == ModuleDph6) {
                    dph = 6;
                } else if (dphValue == ModuleDph8) {
                    dph = 8;
                } else if (dphValue == ModuleDph9) {
                    dph = 9;
                } else {
                    throw new ArgumentException("Ovladač nemá nastavenú hladinu DPH '" + dphValue.ToString() + "%'.");
                }
            }
            return "ESC" + dph.ToString();
        }

        /// <summary>
        /// The five values fill both slot groups. The fourth goes to slots 7 and 8 and the fifth to
        /// slots 0 and 9. Clearing the flag makes the next SetDphLevelAutomatic read the device and
        /// overwrite these values.
        /// </summary>
        public void SetDphLevelManual(decimal dph1, decimal dph2, decimal dph3, decimal dph4, decimal dph5) {
            ModuleDph1 = dph1;
            ModuleDph2 = dph2;
            ModuleDph3 = dph3;
            ModuleDph7 = dph4;
            ModuleDph0 = dph5;

            ModuleDph4 = dph1;
            ModuleDph5 = dph2;
            ModuleDph6 = dph3;
            ModuleDph8 = dph4;
            ModuleDph9 = dph5;
            AutomaticDphIsSet = false;
        }

        public void SetDphLevelAutomatic(bool hard) {
            if (AutomaticDphIsSet && !hard) {
                return;
            }
            // ReadInformation also calls ReadDPH, so this one call returns both the bill counter
            // and the five DPH values.
            InfoFile info = ReadInformation();

            if (info.billNo < 0) {
                throw new MessageException("Z fiškálneho modulu FM4000 sa nepodarilo vyčítať nastavenia DPH.");
            }

            ModuleDph1 = info.dph1;
            ModuleDph2 = info.dph2;
            ModuleDph3 = info.dph3;
            ModuleDph7 = info.dph4;
            ModuleDph0 = info.dph5;
            ModuleDph4 = info.dph1;
            ModuleDph5 = info.dph2;
            ModuleDph6 = info.dph3;
            ModuleDph8 = info.dph4;
            ModuleDph9 = info.dph5;
            AutomaticDphIsSet = true;
        }

        /// <summary>
        /// Runs only when discounts are sent and DiscountOnEndOfBill is on. Each item discount
        /// moves into a Bill.Discount entry for the item's DPH, which collects the undiscounted
        /// total and the discount cash. DiscountItem is then cleared so SendBillItems does not send
        /// a per-item discount line.
        /// </summary>
        private Bill ControlDiscountOnEndOfBill(Bill bill) {
            if (!Config.SendDiscountItem)
                return bill;

            if (!Config.DiscountOnEndOfBill) {
                return bill;
            }

            foreach (BillItem item in bill.BillItems) {
                if (item != null && item.DiscountItem != null && item.DiscountItem.discount.HasValue && item.DiscountItem.discount.Value != 0) {

                    bool is_discount = false;
                    // An entry is added only when no existing entry has the same DPH, so each
                    // item's DPH ends up with an entry.
                    for (int i = 0; i < bill.DiscountBill.Count; i++) {
                        if (bill.DiscountBill[i].dph.Value == item.Dph.Value)
                            is_discount = true;
                    }

                    if (!is_discount)
                        bill.DiscountBill.Add(new Bill.Discount("", 0, 0, item.Dph, SaleItemTask.Discount));

                    foreach (Bill.Discount discount in bill.DiscountBill) {
                        if (discount.dph.Value == item.Dph.Value) {
                            // Unit price plus discountCash is the undiscounted unit price. For
                            // example, unit 9, discountCash 1 and quantity 3 add 30 to Total and 3
                            // to discountCash.
                            discount.Total += (((item.UnitPrice ?? 0) + (item.DiscountItem.discountCash ?? 0)) * (item.Quantity ?? 0));
                            discount.discountCash = discount.discountCash + item.DiscountItem.discountCash * (item.Quantity ?? 0);
                        }
                    }

                    // When discounts are not sent as text, the item goes back to its undiscounted
                    // price, with discountCash rounded to DecimalsItemPrice. The discount is then
                    // printed as separate lines at the end of the bill.
                    if (!Config.SendDiscountItemAsText) {
                        item.UnitPrice = (item.UnitPrice ?? 0) + RoundNumber((item.DiscountItem.discountCash ?? 0), Config.DecimalsItemPrice);
                        item.Price = ((item.UnitPrice ?? 0) * (item.Quantity ?? 0));
                    }
                    item.DiscountItem = null;
                }
            }

            decimal total = 0;
            decimal totalDiscount = 0;
            foreach (Bill.Discount discount in bill.DiscountBill) {
                // The percentage is discountCash divided by one hundredth of Total. For example, 3
                // and 30 give 10, and the label becomes "Celkova zlava 10%:" after DeleteZero
                // strips ".00". A zero Total gives 0 and avoids dividing by zero.
                if (discount.Total == 0) {
                    discount.discount = 0;
                } else {
                    discount.discount = discount.discountCash / (discount.Total / 100);
                }
                discount.text = "Celkova zlava" + (Config.DiscountShowPercentage ? " " + GetFormatNumber(discount.discount ?? 0, 2, false) + "%" + ":" : ":");

                total += discount.Total;
                totalDiscount += (discount.discountCash ?? 0);
            }

            // This overall percentage over all DPH groups decides whether the text summary is
            // added below.
            decimal discountPercentage = total == 0 ? 0 : totalDiscount / (total / 100);

            string priceDiscount = GetFormatNumber(total, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol;
            // The label is padded so the amount ends at the right edge of the EndDiscountFontAtt
            // line. For example, width 40 and a 9-character amount pad the label to 31 characters.
            int endSpace = GetFontLineLength(bill.EndDiscountFontAtt);
            priceDiscount = ("Cena bez zlavy:").PadRight(endSpace - priceDiscount.Length, ' ') + priceDiscount;

            // In text mode with a non-zero discount, a dashed rule, the undiscounted price and the
            // discount amount are added under the last item. DiscountBill is then emptied, so
            // SendBillItems sends no discount lines for it.
            if (Config.SendDiscountItemAsText && discountPercentage != 0) {
                string text = Config.DiscountText + (Config.DiscountShowPercentage ? " " + GetFormatNumber(discountPercentage, 2, false) + "%" + ":" : "");

                String[] val = new String[2];

                val[0] = "- - - - - - - - - - - - - - - - - - - - ";
                string price = GetFormatNumber(totalDiscount, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol;
                val[1] = text.PadRight(endSpace - price.Length, ' ') + price;
                BillItem item = bill.BillItems[bill.BillItems.Count - 1];
                item.TextUnderItem = item.TextUnderItem + val[0] + priceDiscount + CRLF + val[1];
                bill.DiscountBill = new List<Bill.Discount>();
            }
            return bill;
        }

        /// <summary>
        /// Opens the bill with ESC b, or ESC B for PaperPayment bills, and then prints the banner
        /// lines as fiscal text.
        /// </summary>
        private void SendTitle(Bill bill) {
            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Sending bill title 1");
            if (bill.BillType != BillType.PaperPayment) {
                SendBytes(0x1B, 0x62); // <ESC>b
            } else {
                SendBytes(0x1B, 0x42); // <ESC>B
            }
            if (GlobalGalviren.IsDebugMode) GlobalGalviren.ServerManager.LogAction("Sending bill title2");

            SendText(bill.BannerLines, false, false);
        }

        private void SendBillItems(Bill bill) {
            int progressStartFrom = 20;
            int progressEndTo = 75;
            int itemCount = bill.BillItems.Count;
            // The 20–75 progress band is split evenly per item with integer division. Ten items
            // give 5 each. With 100 items each step is 0, so progress stays at 20 until the jump
            // to 75.
            int oneItemOfProgres = itemCount != 0 ? (progressEndTo - progressStartFrom) / itemCount : progressEndTo - progressStartFrom;

            // Running total sent as the bill sum: each item's price minus any separately printed
            // discount.
            decimal priceSum = 0;
            string currency = bill.PrimaryCurrencySymbol;

            int billItemCount = 0;
            foreach (BillItem item in bill.BillItems) {
                // Null items are skipped and do not advance the progress count.
                if (item != null) {
                    billItemCount++;
                    OnShowProgress(progressStartFrom + oneItemOfProgres * billItemCount);
                    // The first TotalSumar marker ends item sending. SendBill prints what follows
                    // after the payments.
                    if (item.ItemType == ItemType.TotalSumar) {
                        break;
                    } else if (item.ItemType != ItemType.Normal) {
                        SendBillTextItem(bill, item);
                    } else {
                        string name = item.Name;
                        // With PrintCodeGoods and without PrintCodeAlone, the code is put in front
                        // of the name. With PrintCodeAlone, SendItem prints the code on its own
                        // line instead.
                        if (!string.IsNullOrEmpty(item.Code) && Config.PrintCodeGoods && !Config.PrintCodeAlone) {
                            name = item.Code + ", " + item.Name;
                        }

                        // An item whose resulting name is empty is neither sent nor added to the
                        // total.
                        if (!string.IsNullOrEmpty(name)) {
                            string textUnderItem = item.TextUnderItem;
                            string DiscountText = "";
                            if (!item.Dph.HasValue) {
                                throw new MessageException(string.Format("Položka '{0}' nemá definovanú hladinu DPH. Nie je možné pokračovať.", item.Name), TraceEventType.Error);
                            }
                            // The slot is picked using the item's original task. A storno
                            // returnable container therefore keeps a non-normal slot but is then
                            // sent with the NegativeItem suffix "C" instead of "A".
                            string dphSequence = ConvertDph(item.Dph.Value.Value, item.SpecificationSale, bill).ToString();
                            if (item.SpecificationSale == SaleItemTask.Storno && item.ReturnableContainer) { // cestovne
                                item.SpecificationSale = SaleItemTask.NegativeItem;
                            }

                            decimal quantity = item.Quantity ?? 0;

                            string unit = item.UnitText;

                            // Despite its name, unitPrice here holds the rounded line price.
                            // itemUnitPrice is the per-unit value that gets printed.
                            decimal price = RoundNumber(item.Price ?? 0, Config.DecimalsPrice);
                            decimal unitPrice = RoundNumber(price, Config.DecimalsPrice);
                            decimal itemUnitPrice = item.UnitPrice ?? 0;

                            decimal discount = 0;

                            // An item discount is computed only with discounts enabled, positive
                            // quantity, positive percentage, a DPH set and discountCash above
                            // zero. For example, unit 9, discountCash 1 and quantity 3 give 30 −
                            // 27 = 3. Outside text mode the item then carries its undiscounted
                            // unit price and line price.
                            if (Config.SendDiscountItem && item.DiscountItem != null) {
                                if (item.Quantity != null && item.DiscountItem.discount != null && item.DiscountItem.dph.HasValue && item.Quantity > 0 && item.DiscountItem.discount > 0) {
                                    if (item.DiscountItem.discountCash > 0) {
                                        decimal unitPriceWithNonDiscount = itemUnitPrice + RoundNumber(item.DiscountItem.discountCash ?? 0, Config.DecimalsItemPrice);
                                        decimal priceWithNonDiscount = unitPriceWithNonDiscount * (item.Quantity ?? 0);
                                        discount = RoundNumber(priceWithNonDiscount, Config.DecimalsPrice) - RoundNumber(unitPrice, Config.DecimalsPrice);

                                        if (!Config.SendDiscountItemAsText) {
                                            itemUnitPrice = unitPriceWithNonDiscount;
                                            price = priceWithNonDiscount;
                                        }

                                    }
                                }
                            }

                            if (item.DiscountItem != null && item.DiscountItem.discount != null && item.DiscountItem.discount != 0 && discount != 0) {
                                if (!Config.SendDiscountItem || (Config.SendDiscountItem && Config.SendDiscountItemAsText)) {
                                    // Only in text mode without end-of-bill grouping is a discount
                                    // line built. It is two spaces, the configured text, an
                                    // optional percentage, and the amount right-aligned to the
                                    // discount font width. For width 40 and amount "3.00", the
                                    // text is padded to 36 characters.
                                    if (Config.SendDiscountItem && Config.SendDiscountItemAsText && !Config.DiscountOnEndOfBill) {
                                        int lineLength = GetFontLineLength(item.DiscountItemFontAtt);
                                        string line = "  " + Config.DiscountText;
                                        if (Config.DiscountShowPercentage) {
                                            if (line[line.Length - 1] != ' ') {
                                                line += " ";
                                            }
                                            line += GetFormatNumber(item.DiscountItem.discount ?? 0, 2, false) + "%";
                                        }

                                        string val = GetFormatNumber(Math.Abs(discount), Config.DecimalsItemPriceShow);
                                        line = line.PadRight(lineLength - val.Length, ' ') + val;

                                        if (DiscountText.Length == 0) {
                                            DiscountText = line;
                                        } else if (DiscountText.Length % lineLength == 0) {
                                            DiscountText = DiscountText + line;
                                        } else {
                                            DiscountText = DiscountText.PadRight(lineLength - DiscountText.Length % lineLength) + line;
                                        }
                                    }
                                }
                            }

                            // quantitySh holds the formatted line price, which SendItem prints as
                            // the right-hand price column. priceSh is the unit price.
                            string priceSh = GetFormatNumber(itemUnitPrice, Config.DecimalsPriceShow);
                            string quantitySh = GetFormatNumber(price, Config.DecimalsItemPriceShow);
                            string code = item.Code;

                            string textUnderItemHideDiscount = "";
                            // When the discount goes out as its own discount line, the item's
                            // under-text is moved under that line instead of the item.
                            if (Config.SendDiscountItem && !Config.SendDiscountItemAsText && item.DiscountItem != null && item.DiscountItem.discount != null && item.DiscountItem.discount != 0) {
                                textUnderItemHideDiscount = textUnderItem;
                                textUnderItem = "";
                            }


                            bool endBillAlignToRight = false;
                            bool isLastLineInBill = false;
                            // A separator request with no SeparatorChar underlines the last text
                            // printed. That is the discount line's under-text when a separate
                            // discount line follows, and otherwise the item's own.
                            if (item.SeparateItemFromNextItem && string.IsNullOrEmpty(item.SeparatorChar)) {
                                if (item.DiscountItem != null && item.DiscountItem.discount != null && item.DiscountItem.discount != 0 && discount != 0 && Config.SendDiscountItem && !Config.SendDiscountItemAsText) {
                                    endBillAlignToRight = true;
                                } else {
                                    isLastLineInBill = true;
                                }
                            }

                            // The suffix after the slot digit depends on the task: "B" for
                            // discounts and surcharges, none for normal items, "A" for storno and
                            // "C" for negative items. Discount and surcharge lines show no unit
                            // price and use one-line mode. Any other task sends nothing but is
                            // still added to the total.
                            if (item.SpecificationSale == SaleItemTask.Discount || item.ItemIsDiscount) {
                                string dphSequenceDis = dphSequence.ToString() + "B";
                                SendItem(code, name, "", quantity, unit, dphSequenceDis, quantitySh, currency, false, "", textUnderItem, bill.BillType, PrintMode.OneLine, item, item.FontAtt, isLastLineInBill);
                            } else if (item.ItemIsSurcharge) {
                                string dphSequenceDis = dphSequence.ToString() + "B";
                                SendItem(code, name, "", quantity, unit, dphSequenceDis, quantitySh, currency, false, DiscountText, textUnderItem, bill.BillType, PrintMode.OneLine, item, item.FontAtt, isLastLineInBill);
                            } else if (item.SpecificationSale == SaleItemTask.Normal) {
                                string dphSequenceNorm = dphSequence.ToString();
                                SendItem(code, name, priceSh, quantity, unit, dphSequenceNorm, quantitySh, currency, false, DiscountText, textUnderItem, bill.BillType, Config.PrintMode, item, item.FontAtt, isLastLineInBill);
                            } else if (item.SpecificationSale == SaleItemTask.Storno) {
                                string dphSequenceDis = dphSequence.ToString() + "A";
                                SendItem(code, name, priceSh, quantity, unit, dphSequenceDis, quantitySh, currency, false, DiscountText, textUnderItem, bill.BillType, Config.PrintMode, item, item.FontAtt, isLastLineInBill);
                            } else if (item.SpecificationSale == SaleItemTask.NegativeItem) {
                                string dphSequenceDis = dphSequence.ToString() + "C";
                                SendItem(code, name, priceSh, quantity, unit, dphSequenceDis, quantitySh, currency, false, DiscountText, textUnderItem, bill.BillType, Config.PrintMode, item, item.FontAtt, isLastLineInBill);
                            }


                            // Outside text mode a discount item follows the sale line. Its DPH is
                            // the discount's own, or the item's, and goes through the non-normal
                            // slots. The suffix is "A" for storno or negative and "B" for
                            // discount.
                            if (item.DiscountItem != null && item.DiscountItem.discount != null && item.DiscountItem.discount != 0 && discount != 0 && Config.SendDiscountItem && !Config.SendDiscountItemAsText) {

                                decimal discountDph = item.DiscountItem.dph.Value ?? item.Dph.Value ?? 0;
                                string dphSequenceDis = ConvertDph(discountDph, SaleItemTask.Discount, bill).ToString();
                                if (item.DiscountItem.specificationSale == SaleItemTask.Storno) {
                                    dphSequenceDis += "A";
                                } else if (item.DiscountItem.specificationSale == SaleItemTask.Discount) {
                                    dphSequenceDis += "B";
                                } else if (item.DiscountItem.specificationSale == SaleItemTask.NegativeItem) {
                                    dphSequenceDis += "A";
                                }

                                // The amount is printed as an absolute value.
                                string quantitySh2 = GetFormatNumber(Math.Abs(discount), Config.DecimalsItemPriceShow);
                                string lineString = "   Zľava  ";
                                if (Config.DiscountShowPercentage) {
                                    if (lineString[lineString.Length - 1] != ' ') {
                                        lineString += " ";
                                    }
                                    lineString += GetFormatNumber(item.DiscountItem.discount ?? 0, 2, false) + "%";
                                }
                                // "DPH:" is printed after the middle column unless
                                // HideDPHTitleOnDiscount is set.
                                string dphHead = Config.HideDPHTitleOnDiscount ? "" : "DPH:";

                                // A null quantity makes SendItem blank the quantity, unit and unit
                                // price, leaving only the label and the amount.
                                SendItem("", lineString, "", null, "", dphSequenceDis, quantitySh2, currency, true, "", textUnderItemHideDiscount, bill.BillType, Config.PrintMode, item, item.DiscountItemFontAtt, endBillAlignToRight, dphHead);
                                // The subtraction here and the full price added below leave the
                                // discounted amount in the total. For example, 30 − 3 = 27.
                                priceSum -= discount;
                            }


                            // In text mode price is already discounted and no discount was
                            // subtracted, so the same net amount is added.
                            priceSum += price;

                            // The separator character is repeated across the full width of the
                            // item's font.
                            if (!string.IsNullOrEmpty(item.SeparatorChar)) {
                                int lineLength = GetFontLineLength(item.FontAtt);
                                string fppp = GlobalGalviren.PadLeft("", lineLength, item.SeparatorChar);
                                SendText(fppp, item.FontAtt, false);
                            }
                        }
                    }
                }
            }

            OnShowProgress(75);
            bool jee = false;
            // Bill-level discounts are sent here as discount items. Before the first one, jee lets
            // a dashed rule and the undiscounted sum of all Totals print once.
            foreach (Bill.Discount discount in bill.DiscountBill) {
                if (discount != null && discount.discount != 0 && Config.SendDiscountItem && !Config.SendDiscountItemAsText) {
                    string dphSequenceDis = ConvertDph(discount.dph.Value ?? 0, SaleItemTask.Discount, bill).ToString();
                    if (discount.specificationSale == SaleItemTask.Storno) {
                        dphSequenceDis += "A";
                    } else if (discount.specificationSale == SaleItemTask.Discount) {
                        dphSequenceDis += "B";
                    } else if (discount.specificationSale == SaleItemTask.NegativeItem) {
                        dphSequenceDis += "C";
                    }

                    decimal discDecimal = discount.discountCash ?? 0;
                    string quantitySh2 = GetFormatNumber(discDecimal, Config.DecimalsItemPriceShow);
                    if (!jee) {
                        decimal priceSum1 = bill.DiscountBill.Sum(x => x.Total);
                        string priceSum1Sh = GetFormatNumber(priceSum1, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol;
                        // Uses the line width of font attribute number 0 for the
                        // undiscounted-price line.
                        int lineLengs = GetFontLineLength((FontAttribute)0);
                        string priceDiscount = ("Cena bez zlavy:").PadRight(lineLengs - priceSum1Sh.Length, ' ') + priceSum1Sh;
                        SendLine("- - - - - - - - - - - - - - - - - - - - ");
                        SendLine(priceDiscount);
                        jee = true;
                    }
                    string dphHead = Config.HideDPHTitleOnDiscount ? "" : "DPH:";
                    // No bill item and no font attribute are passed. SendItem then sends the
                    // sequence for the attribute cast from null.
                    SendItem("", discount.text, "", null, "", dphSequenceDis, quantitySh2, bill.PrimaryCurrencySymbol, true, "", "", bill.BillType, Config.PrintMode, null, null, false, dphHead);

                    priceSum = priceSum - (discount.discountCash ?? 0);
                }
            }

            OnShowProgress(78);
            // Sends the accumulated total followed by the payments.
            SendTotalSum(priceSum, bill);

        }

        /// <summary>
        /// Wraps one item in a list and formats it with the default settings. Each resulting line
        /// is then sent as fiscal text in its own font.
        /// </summary>
        private void SendBillTextItem(Bill bill, BillItem item) {

            List<BillItem> items = new List<BillItem>();
            items.Add(item);
            foreach (TextItem line in Bill.ToStringList(items, DefaultFormatSettings(bill.TotalInfo), null)) {
                SendText(line.Text, line.TextFontAtt, false);
            }
        }

        /// <summary>
        /// Posle polozku na FM.
        /// </summary>
        private void SendItem(string code, string name, string unitPrice, decimal? quantityDec, string unit, string dphSequence, string price, string currency, bool itIsDiscount, string discountText, string textUnderItem, BillType billType, PrintMode printMode, BillItem billItem, FontAttribute fontAtt, bool underLineLastLine, string dphTitle = null) {

            // Null values become empty strings so the padding and length calls below cannot fail.
            if (string.IsNullOrEmpty(name)) {
                name = "";
            }
            if (string.IsNullOrEmpty(unitPrice)) {
                unitPrice = "";
            }
            if (string.IsNullOrEmpty(price)) {
                price = "";
            }

            // Trailing zeros of the quantity are kept only when no unit text is printed. With
            // PrintUnitText, 2.000 prints as "2" followed by the unit.
            string quantity = GetFormatNumber(quantityDec ?? 0, Config.DecimalsQuantityShow, !Config.PrintUnitText);
            // PaperPayment lines and lines without a quantity keep only the name and the price.
            if (billType == BillType.PaperPayment || quantityDec == null) {
                quantity = "";
                unit = "";
                unitPrice = "";
            }
            int lineLength = GetFontLineLength(fontAtt);
            if (string.IsNullOrEmpty(unit)) {
                unit = "";
            }


            // The code goes on its own line before the item, in the item's code font, but never
            // for discount lines.
            if (Config.PrintCodeGoods && Config.PrintCodeAlone && !itIsDiscount) {
                SendText(code, billItem != null ? billItem.CodeFontAtt : fontAtt, false);
            }



            // The line is laid out as name, then a middle part (quantity, unit, "* unit price",
            // DPH title), then the DPH sequence, then the price padded to at least 8 characters.
            // Four columns of the width are left out of the text budget.
            string rightText = price;
            int slashLength = 4;
            // A null dphTitle leaves just a single space here.
            string unitPriceCurrency = " " + dphTitle;
            if (!string.IsNullOrEmpty(unitPrice) || !string.IsNullOrEmpty(quantity)) {
                unitPriceCurrency = unitPrice + unitPriceCurrency;
                if (!string.IsNullOrEmpty(quantity)) {
                    if (!string.IsNullOrEmpty(unitPrice)) {
                        // For example, unit price "1.50" gives "* 1.50 ", which is left-padded to
                        // 10 characters.
                        unitPriceCurrency = ("* " + unitPriceCurrency).PadLeft(10);
                    }
                    int maxLenthUnitText = 3;
                    if (Config.PrintUnitText) {
                        // A unit of at most 3 characters is added, padded to 3. For example, "2"
                        // and "ks" give "2 ks ". Longer or empty units are not printed.
                        if (!string.IsNullOrEmpty(unit) && unit.Length <= maxLenthUnitText) {
                            quantity = quantity + " " + unit.PadRight(maxLenthUnitText);
                        } else {
                            quantity.PadRight(maxLenthUnitText + 1);
                        }
                    }
                    unitPriceCurrency = quantity + unitPriceCurrency;
                }
            }
            rightText = rightText.PadLeft(8);

            // For example, width 40 and an 8-character price leave len = 28 for the name and the
            // middle part.
            var len = (lineLength - slashLength) - rightText.Length;
            string leftText = name;
            List<string> onDiscountLegthLine = new List<string>();
            // If the name does not fit beside the middle part, pieces wider than the whole line
            // are cut off first, and the rest goes onto its own line. For example, an 18-character
            // name with a 15-character middle and len 28 (13 free) is printed alone, and the price
            // line starts blank.
            while (len - unitPriceCurrency.Length < leftText.Length) {
                if (leftText.Length > lineLength) {
                    onDiscountLegthLine.Add(leftText.Substring(0, lineLength));
                    leftText = leftText.Substring(lineLength);
                } else {
                    onDiscountLegthLine.Add(leftText);
                    leftText = "";
                    break;
                }
            }

            unitPriceCurrency = unitPriceCurrency.TrimStart(new char[] { ' ' });
            // The name is padded or cut to len − middle − 1 characters, followed by a space and
            // the middle part. For example, "Bread" with middle 15 and len 28 fills 12 characters,
            // so the text reaches exactly 28.
            unitPriceCurrency = string.Format("{0} {1}", leftText.PadRight((len - unitPriceCurrency.Length) - 1).Substring(0, (len - unitPriceCurrency.Length) - 1), unitPriceCurrency);
            // The font is set once, before the overflow name lines, so they print in the item's
            // font too.
            SetFontAtt((int)fontAtt);
            if (onDiscountLegthLine.Count > 0) {
                SendBytes(GlobalGalviren.Join(onDiscountLegthLine, CRLF) + CRLF);
            }
            SendBytes(unitPriceCurrency);

            // The DPH sequence sits between the middle text and the price. For example, "ESC5B"
            // goes out as 0x1B, '5', 'B'.
            SendSequence(dphSequence);
            SendBytes(rightText + CRLF);


            bool isPrintDelayNeeded = false;
            if (!string.IsNullOrEmpty(discountText)) {
                // A discount text wider than the line is split once. The second piece is whatever
                // remains, at any length.
                if (discountText.Length > lineLength) {
                    SendLine(discountText.Substring(0, lineLength));
                    SendLine(discountText.Substring(lineLength));
                } else {
                    SendLine(discountText);
                }
                isPrintDelayNeeded = true;
            }

            if (!string.IsNullOrEmpty(textUnderItem)) {
                FontAttribute textUnderItemFontAtt = billItem != null ? billItem.TextUnderItemFontAtt : fontAtt;
                if (underLineLastLine) {
                    textUnderItemFontAtt.Underline = true;
                }
                SendText(textUnderItem, textUnderItemFontAtt, false);
                isPrintDelayNeeded = true;
            }

            // The pause after extra lines applies only when formatting is on and PrintTextDelay is
            // positive.
            if (isPrintDelayNeeded && !Config.PrinterConfig.DisableFormating && Config.PrintTextDelay > 0) {
                 Thread.Sleep(Config.PrintTextDelay);
            }



        }

     
        private void SendTotalSum(decimal sum, Bill bill) {
            // Sends the sum to DecimalsItemPriceShow places after ESC k, ended by CRLF.
            SendSequence("ESCk" + GetFormatNumber(sum, Config.DecimalsItemPriceShow) + CRLF);

            // Payments with medium None or zero value are ignored. If the rest do not add up to
            // the total, the difference goes into a CashBack payment, which is created in the
            // primary currency if missing. For example, total 27 paid with 30 cash adds −3, and a
            // card payment of 20 adds 7.
            List<Bill.Payment> payments = bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.None && x.PaymentValue != 0).ToList();
            if(payments.Count > 0) {
                decimal paymentSum = payments.Sum(x => x.PaymentValue);
                
                if(paymentSum != sum) { 
                    Bill.Payment cashBack = payments.Where(x => x.MediumOfPayment == MediumOfPayment.CashBack).FirstOrDefault();
                    if(cashBack == null) {
                        cashBack = new Bill.Payment() { MediumOfPayment = MediumOfPayment.CashBack, OrderNo = 1, CurrencySymbol = GlobalGalviren.PrimaryCurrencySymbol, PaymentValue = 0 };
                        payments.Add(cashBack);
                    }
                    cashBack.PaymentValue += sum - paymentSum;
                }
            }

            decimal payed = 0;
            foreach(Bill.Payment payment in payments) {
                if (payment.MediumOfPayment != MediumOfPayment.None && payment.PaymentValue != 0) { 
                    SendMediumOfPayment(payment.MediumOfPayment, payment.PaymentValue, payment.CurrencySymbol, ref payed, sum, payment);
                }
            }

            // Returns to the default font so later text does not inherit a payment-line font.
            SetFontAtt((int)new FontAttribute()); // nastavit normalny font
        }

        /// <summary>
        /// Zero amounts are skipped. Otherwise the payment id goes after ESC P. The amount is
        /// right-aligned in 11 characters and the trimmed currency in 4, then "^C^L" follows. For
        /// example, "27.00" gets 6 leading spaces. A currency longer than 4 characters gets no
        /// padding.
        /// </summary>
        private void SendMediumOfPayment(MediumOfPayment mediumOfPayment, decimal paidSum, string currencySymbol, ref decimal payed, decimal totalSum, Bill.Payment paymentDefinition) {
            if (paidSum == 0) {
                return;
            }
            SendSequence("ESCP" + GetPaymentId(mediumOfPayment, false).ToString().Trim());
            string payment = "";
            string pricePayment = GetFormatNumber(paidSum, Config.DecimalsPaymentShow);
            for (int i = 0; i < 11 - pricePayment.Length; i++) {
                payment += " ";
            }
            payment += pricePayment;

            currencySymbol = currencySymbol.Trim();
            for (int i = 0; i < 4 - currencySymbol.Length; i++) {
                payment += " ";
            }
            payment += currencySymbol;
            SendBytes(payment);
            SendNewLine();
            payed += paidSum;
        }

        /// <summary>
        /// Maps payment media to module ids. Null, cash and unknown media give 1, card 2, meal
        /// ticket 3 and cheque 4. CashBack and Partial use their configured id when it is above
        /// zero, and otherwise 1 and 6.
        /// </summary>
        private int GetPaymentId(MediumOfPayment? mop, bool throwEx) {
            int paideId = -1;
            
            if(mop == null) {
                paideId = 1;
            } else if (mop == MediumOfPayment.Cash) {
                paideId = 1;
            } else if (mop == MediumOfPayment.CashBack) {
                paideId = Config.PaymentCashBackNo.HasValue && Config.PaymentCashBackNo.Value > 0 ? Config.PaymentCashBackNo.Value : 1;
            } else if (mop == MediumOfPayment.CreditCard) {
                paideId = 2;
            } else if (mop == MediumOfPayment.EatTicket) {
                paideId =  3;
            } else if (mop == MediumOfPayment.Cheque) {
                paideId = 4;
            } else if (mop == MediumOfPayment.Partial) {
                paideId = Config.PaymentPartialNo.HasValue && Config.PaymentPartialNo.Value > 0 ? Config.PaymentPartialNo.Value : 6;
            } else {
                paideId = 1;
            }

            if (paideId < 0 & throwEx) {
                throw new MessageException("Zariadenie nepodporuje použité platidlo.", TraceEventType.Error);
            }

            return paideId;
        }



        /// <summary>
        /// Tlac dennej uzavierky, vraciaraci forma.
        /// </summary>
        /// <returns></returns>
        public DayReportInfo DayReport() {
            return DayReport(false);
        }

        public MonthReportInfo MonthReport() {
            throw new MessageException("Zariadenie nepodporuje tlač mesačnej uzávierky.");
        }


        public bool CopyLastMonthReport() {
            throw new MessageException("Zariadenie nepodporuje tlač kópie poslednej mesačnej uzávierky.");
        }

        public bool CopyDayReport() {
            DayReport(true);
            return true;
        }

        /// <summary>
        /// A copy just sends ESC D and returns null. A real report requires fiscal mode and reads
        /// the information block first (up to 6 tries with a 5 s timeout), so ReportNo is one more
        /// than the day number read. Errors are logged only on the last try or in debug mode.
        /// </summary>
        public DayReportInfo DayReport(bool copy) {
            if (copy) {
                SendBytes(0x1B, 0x44); // <ESC>D
                return null;
            } else {
                ControlTestModeThrowEx();
                DayReportInfo dayReport = new DayReportInfo();
                try {
                    for (int i = 0; i < 6; i++) {
                        try {
                            InfoFile info = ReadInformation(5000);
                            if (info.dayNo > 0) {
                                dayReport.ReportNo = info.dayNo + 1;
                            }
                            break;
                        } catch (Exception ex) {
                            if (i == 5 || GlobalGalviren.IsDebugMode) {
                                GlobalGalviren.HandleException(ex, false, i.ToString());
                            }
                        }
                    }
                } catch (Exception ex) {
                    GlobalGalviren.HandleException(ex, false);
                    dayReport.RerortInfoText = string.Format("Denná uzávierka bola vykonaná, ale pri zistení čísla uzávierky nastal problém: " + ex.Message, ex.Message);
                    dayReport.ReportInfoType = TraceEventType.Warning;
                }

                // Free journal space is given as a percentage of the tolerance. For example, 1500
                // bills left with tolerance 2000 gives 75. Any failure here, including a zero
                // tolerance that makes the division throw, becomes a warning and the report still
                // prints.
                if (Config.ControlFreeJournal) {
                    try {
                        ExtendedInfo extendedInfo = ReadExtendedInformation();
                        if (extendedInfo != null) {
                            dayReport.JournalStateInfo = new JournalStateInfo();
                            dayReport.JournalStateInfo.BinaryMemoryState = (int)((decimal)extendedInfo.CountRestBills / (decimal)Config.ControlFreeJournalTolerance * 100);

                            if (extendedInfo.CountRestBills < Config.ControlFreeJournalTolerance) {
                                dayReport.RerortInfoText = string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (zostáva približne {0} účteniek).", extendedInfo.CountRestBills);
                                dayReport.ReportInfoType = TraceEventType.Warning;
                            }
                        }
                    } catch (Exception ex) {
                        GlobalGalviren.HandleException(ex, false);
                        dayReport.RerortInfoText = string.Format("Denná uzávierka bola vykonaná, ale pri zistení stavu žurnálu nastal problém: " + ex.Message, ex.Message);
                        dayReport.ReportInfoType = TraceEventType.Warning;
                    }
                }

                // "ESCdYes" asks for the extended report. ReportPrinted is set without reading any
                // device reply.
                SendSequence("ESCd" + (Config.ExtendedReportMode ? "Yes" : ""));
                dayReport.ReportPrinted = true;
                return dayReport;
            }
        }

        public JournalStateInfo GetJournalMemoryState() {
            try {
                ExtendedInfo extendedInfo = ReadExtendedInformation();
                if (extendedInfo == null) {
                    throw new MessageException("Voľné miesto žurnálu sa nepodarilo zistiť.", TraceEventType.Warning, true);
                }
                JournalStateInfo info = new JournalStateInfo();
                // Unlike DayReport, the percentage is measured against a fixed 50000. For example,
                // 25000 bills left gives 50.
                info.BinaryMemoryState = info.TextMemoryState = (int)((decimal)extendedInfo.CountRestBills / (decimal)50000 * 100);
                if (extendedInfo.CountRestBills < Config.ControlFreeJournalTolerance) {
                    info.Message = string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (zostáva približne {0} účteniek).", extendedInfo.CountRestBills);
                } else {
                    info.Message = string.Format("V pamäti žurnálu zostáva miesto približne pre {0} účteniek.", extendedInfo.CountRestBills);
                }
                return info;
            } finally {
                // The port is closed whether or not the read succeeded.
                PortOpen = false;
            }
        }

        private void ControlTestModeThrowEx() {
            // Any sale mode other than Fiscal rejects the command before any byte is sent.
            if (Config.SaleMode != FMVarosSaleMode.Fiscal) {
                throw new MessageException("Príkaz nie je v tréningovom režime povolený.", TraceEventType.Warning);
            }
        }

        /// <summary>
        /// Metoda zabezpecujuca tlac X reportu. X report je tlac medzivypoctu uctovnikov = tlac aktualneho zakladneho stavu uctovnika.
        /// Obsahom x-reportu je vypis vsetkych stavov zakladnej evidencie uctovnika, doplneny o datum a cas tlace. Vypis je
        /// vykonany na pokladnicnej tlaciarni, taktiez je mozne vypisat x-report kopiu na kopijnej tlaciarni.
        /// </summary>
        public bool XReport() {
            // The report is sent first. A low-journal warning is thrown afterwards with ShowBallon
            // set, so the caller sees it even though the report has printed.
            SendBytes(0x1B, 0x78); // <ESC>x
            if (Config.ControlFreeJournal) {
                // Kontroluj pamat zaznamov.
                ExtendedInfo extendedInfo = ReadExtendedInformation();
                if (extendedInfo != null && extendedInfo.CountRestBills < Config.ControlFreeJournalTolerance) {
                    MessageException ex = new MessageException(
                        string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (zostáva približne {0} účteniek).", extendedInfo.CountRestBills), TraceEventType.Warning);
                    ex.ShowBallon = true;
                    ex.EventTypeApp = TraceEventType.Warning;
                    throw ex;
                }
            }
            return true;
        }
        /// <summary>
        /// Tlač kópie účtenky, alebo dennej uzávierky.
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="date"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public bool PrintCopyDocument(DocumentType documentType, DateTime date, int billNo) {
            try {
                OnShowProgress(18);
                // The frame is ESC, 67, then 66 for a bill or 68 for a day report, then the year,
                // month and day as eight digits, then the bill number digits for bills only, then
                // CR. Other document types add no type byte.
                List<int> fmChars = new List<int>() { 0x1B, 67 };
                if (documentType == DocumentType.Bill) {
                    fmChars.Add(66);
                } else if (documentType == DocumentType.DayReport) {
                    fmChars.Add(68);
                }

                fmChars.AddRange(date.ToString("yyyy").Select(x => (int)x));
                fmChars.AddRange(date.ToString("MM").Select(x => (int)x));
                fmChars.AddRange(date.ToString("dd").Select(x => (int)x));

                if (documentType == DocumentType.Bill) {
                    fmChars.AddRange(billNo.ToString().Select(x => (int)x));
                }

                fmChars.Add(13);

                // Pending input is discarded before the request so the status polling that follows
                // reads only fresh replies.
                ClearButffer();
                SendBytes(fmChars.ToArray());

                OnShowProgress(25);
                WaitForLongOperation();
                OnShowProgress(80);
                // After printing, a status check throws if the device now needs a key press,
                // service or a day report.
                TestDevice();
            } finally {
                OnShowProgress(90);
            }

            return true;
        }

        public void PrintCopyLastBill() {
            SendBytes(new int[] { 0x1B, 0x63 }); // <ESC>c
        }

        /// <summary>
        /// Open cash drawer.
        /// </summary>
        /// <returns></returns>
        public bool OpenCashDrawer() {
            // Opens the drawer either through the module's own command or through the printer
            // sequence from the configuration. It returns false when no connection type matches.
            if (Config.CashDrawerConnection == CashDrawerConnection.Device) {
                OpenCashDrawerFM4000();
            } else if (Config.CashDrawerConnection == CashDrawerConnection.Printer) {
                 OpenCashDrawerPrinter();
            } else {
                return false;
            }
            return true;
        }

        public bool OpenCashDrawerFM4000() {
            SendBytes(new int[] { 0x1B, 0x6F });
            return true;
        }

        public void OpenCashDrawerPrinter() {
            // A blank configured sequence sends nothing. Otherwise the parsed numbers are wrapped
            // between 27, 70 in front and 3 at the end.
            if (string.IsNullOrEmpty(GlobalGalviren.TrimOrDefault(Config.PrinterConfig.OpenDrawerSequence))) {
                return;
            }
            List<Int32> commandBuffer = GlobalGalviren.SplitToInt(Config.PrinterConfig.OpenDrawerSequence);
            // Priprav tlacove data
            commandBuffer.Insert(0, 70);
            commandBuffer.Insert(0, 27);
            commandBuffer.Add(3);
            SendBytes(commandBuffer.ToArray());
        }

        /// <summary>
        /// Discards pending input, sends the version request and reads 8 bytes. Each byte becomes
        /// one character, and a null read gives an empty string.
        /// </summary>
        public string GetFirmwareVersion() {
            ClearButffer();
            SendBytes(new int[] { 0x1b, 0x69 });
            var res = ReceiveByte(8);
            if (res == null) {
                return "";
            }
            string str = "";
            for (int i = 0; i < res.Length; i++) {
                str += ((char)res[i]).ToString();
            }
            return str;
        }

        public List<DateTime> CheckedDateTimeDays {
            get { return checkedDateTimeDays; }
            set { checkedDateTimeDays = value; }
        }

        /// <summary>
        /// Null until TestDevice reads the firmware string. ReadExtendedInformation treats null as
        /// the newer protocol.
        /// </summary>
        public int? ProtocolVersion { get; set; }

        public bool TestDevice(int situation = 0) {
           
            // Status flags are checked in a fixed order. Key press together with a pending day
            // report gets its own message, followed by service, key press alone, and finally day
            // report alone, which is only a warning.
            OnlineStatus status = ReadOnlineStatus();
            if (status != null) {
                if (status.KeyPressNeeded && status.DayReportNeeded) {
                    throw new MessageException(
                        string.Format("Je potrebné vykonať dennú uzávierku. Potvrďte tento stav na fišláklnej tlačiarni stlačením tlačidla 'Potvrdiť'."), TraceEventType.Error);
                }
                if(status.ServiceNeeded) {
                    throw new MessageException(
                        string.Format("Fiškálna tlačiareň vyžaduje servisnú údržbu (volajte servisného technika) a tiež potvrdenie aktuálneho stavu na klávesnici fiškálnej tlačiarni."), TraceEventType.Error);
                }
                if(status.KeyPressNeeded) {
                    throw new MessageException(
                        string.Format("Fiškálna tlačiareň vyžaduje potvrdenie aktuálneho stavu na klávesnici fiškálnej tlačiarni."), TraceEventType.Error);
                }
                if(status.DayReportNeeded) {
                    throw new MessageException(
                        string.Format("Je potrebné vykonať dennú uzávierku."), TraceEventType.Warning);
                }
            }

           
            if (Config.CheckDateTime) {
                // The clock is checked at most once per calendar day. It is corrected
                // automatically only when the offset lies strictly between the configured minimum
                // and maximum minutes. For example, with min 1 and max 60, a 10-minute lag is set
                // from the PC and the block is read again, while a 2-hour lag is not set and ends
                // in an error once past the tolerance.
                if (!CheckedDateTimeDays.Contains(DateTime.Now.Date)) {
                    InfoFile info = ReadInformation();
                    var timespan = (DateTime.Now - info.dateTime);
                    if(Config.TimeAutoCorrection && Math.Abs(timespan.TotalMinutes) > Config.TimeAutoCorrectionMin && Math.Abs(timespan.TotalMinutes) < Config.TimeAutoCorrectionMax) {
                        try {
                            SetTime(DateTime.Now);
                            string message1 = string.Format("FM4000 - zariadeniu bol automaticky upravený čas podľa počítača. Čas na zariadení je '{1}' a čas v PC je '{0}'.", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), info.dateTime.ToString("dd.MM.yyyy HH:mm:ss"));
                            GlobalGalviren.HandleMessage(TraceEventType.Warning, message1, false, false);
                            info = ReadInformation();
                            timespan = (DateTime.Now - info.dateTime);
                        } catch (Exception ex) {
                            string message = string.Format("FM4000 - zariadenie nemá správne nastavený čas a nepodarilo sa ho nastaviť. Čas na zariadení je '{1}' a čas v PC je '{0}'.", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), info.dateTime.ToString("dd.MM.yyyy HH:mm:ss"));
                            GlobalGalviren.HandleException(new MessageException(ex.Message, TraceEventType.Warning, ex) { LogEvent = true }, false, message, TraceEventType.Warning);
                        }
                    }
                    if(Math.Abs(timespan.TotalMinutes) > Config.CheckDateTimeTolerance) {
                        throw new MessageException(string.Format("Na zariadení je nastavený nesprávny čas. Aktuálny čas je: {0}, čas na zariadení je: {1}.", DateTime.Now.ToString("dd.MM.yyy HH:mm:ss"), info.dateTime.ToString("dd.MM.yyy HH:mm:ss")), TraceEventType.Warning);
                    }
                    // The day is recorded only after the check passes, so a failing day is checked
                    // again on the next call.
                    CheckedDateTimeDays.Add(DateTime.Now.Date);
                }
            }

            if (ProtocolVersion == null) {
                SerialPort.DtrEnable = true;
                ClearButffer();
                SendBytes(new int[] { 0x1B, 0x69 });
                int[] res = ReceiveByte(8);
                if(res == null) {
                    return false;
                }
                string str = "";
                for (int i = 0; i < res.Length; i++) {
                    str += ((char)res[i]).ToString();
                }
                // When the reply contains the module name, its first six characters are dropped
                // and the rest is parsed as the protocol number.
                if (str.IndexOf("FM4000") >= 0) {
                    ProtocolVersion = GlobalGalviren.ToInt(str.Remove(0, 6));
                }
            }

            // If a memory serial number is configured, it must equal the one the device reports.
            // Only the configured value is trimmed, and an empty device value skips the
            // comparison.
            if(!string.IsNullOrEmpty(Config.MemorySerialNumber)) {
                ExtendedInfo info = ReadExtendedInformation();
                if(info != null && !string.IsNullOrEmpty(info.MemorySN)) {
                    string memorySN = info.MemorySN;
                    if(Config.MemorySerialNumber.Trim() != memorySN) {
                        throw new MessageException(
                            string.Format("Je pripojené iné zariadenie! Zariadenie má mať sériové číslo fiskálnej pamäte '{0}' ale má číslo '{1}'.", Config.MemorySerialNumber.Trim(), memorySN), TraceEventType.Error, true);
                    }
                }
            }


            return true;
        }

        public bool TestPrinter() {
            return true;
        }


        /// <summary>
        /// Set time.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public bool SetTime(DateTime dateTime) {
            // d2d1 m2m1 r2r1 hh mm sskk
            string day = dateTime.ToString("dd");
            // Each digit is sent after a fixed marker character, with the units digit before the
            // tens digit for day, month, two-digit year, hour and minute. For example, hour "14"
            // gives "4451" and minute "05" gives "2530". Seconds are not sent, and CR ends the
            // string.
            string month = dateTime.ToString("MM");
            string year = dateTime.ToString("yy");
            string hh = dateTime.ToString("HH");
            string mm = dateTime.ToString("mm");
            string timeString = "" + "6" + day[1] + "7" + day[0] + "8" + month[1] + "9" + month[0] + ":" + year[1] + ";" + year[0] + "4" + hh[1] + "5" + hh[0] + "2" + mm[1] + "3" + mm[0] + "\r";
            SendSequence("ESCt11111" + timeString);
            return true;
        }

        /// <summary>
        /// Cash in.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="text"></param>
        /// <param name="mop"></param>
        /// <returns></returns>
        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop) {
            // Maps the medium to a payment id and sends the cash-in frame with it.
            int payId = GetPaymentId(mop, false);
            return CashIn(val, payId, text);
        }

        /// <summary>
        /// Cash in.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="payNo"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public CommandReturnInfo CashIn(decimal val, int payNo, string text) {
            // The frame is ESC, 86, the converted label, CRLF, ESC P, the payment id with the
            // amount to two decimals, CRLF, and ESC e. For example, id 1 and 50 give "150.00\r\n".
            ControlTestModeThrowEx();
            if (Config.SaleMode == FMVarosSaleMode.NoFiscal) {
                throw new MessageException("Príkaz nie je v nefiskálnom režime povolený.", TraceEventType.Warning);
            }
            if (GetTestInfoState() != (Config.SaleMode != FMVarosSaleMode.Fiscal)) {
                SetTestMode(Config.SaleMode != FMVarosSaleMode.Fiscal);
            }
            List<int> fmChars = new List<int>() { 27, 86 };
            fmChars.AddRange(ConvertToFMString(text));
            fmChars.Add(13);
            fmChars.Add(10);
            fmChars.Add(27);
            fmChars.Add(80);
            fmChars.AddRange((payNo.ToString() + GetFormatNumber(val, 2) + CRLF).Select(x => (int)x));
            fmChars.Add(27);
            fmChars.Add(101);

            SendBytes(fmChars.ToArray());

            if (Config.SaleMode != FMVarosSaleMode.Fiscal) {
                SetTestMode(false);
            }

            return new CommandReturnInfo();
        }

        /// <summary>
        /// Cash out.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="text"></param>
        /// <param name="mop"></param>
        /// <returns></returns>
        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop) {
            // Maps the medium to a payment id and sends the cash-out frame with it.
            int payId = GetPaymentId(mop, false);
            return CashOut(val, payId, text);
        }

        /// <summary>
        /// Cash out.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="payNo"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public CommandReturnInfo CashOut(decimal val, int payNo, string text) {
            ControlTestModeThrowEx();
            if (Config.SaleMode == FMVarosSaleMode.NoFiscal) {
                throw new MessageException("Príkaz nie je v nefiskálnom režime povolený.", TraceEventType.Warning);
            }
            if (GetTestInfoState() != (Config.SaleMode != FMVarosSaleMode.Fiscal)) {
                SetTestMode(Config.SaleMode != FMVarosSaleMode.Fiscal);
            }

            // Same frame as CashIn, except that the command byte after ESC is 118 instead of 86.
            List<int> fmChars = new List<int>() { 27, 118 };
            fmChars.AddRange(ConvertToFMString(text));
            fmChars.Add(13);
            fmChars.Add(10);
            fmChars.Add(27);
            fmChars.Add(80);
            fmChars.AddRange((payNo.ToString() + GetFormatNumber(val, 2) + CRLF).Select(x => (int)x));
            fmChars.Add(27);
            fmChars.Add(101);

            SendBytes(fmChars.ToArray());

            if (Config.SaleMode != FMVarosSaleMode.Fiscal) {
                SetTestMode(false);
            }
            return new CommandReturnInfo();
        }

        #region ICustomerDisplay
        /// <summary>
        /// Display text.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public void DisplayText(int position, string text) {
            // The text is converted to ASCII and framed as ESC, 0x3E, text, 3. The display is
            // cleared first, including external displays. The position is passed only to the
            // external devices.
            List<int> newData = new List<int>();
            newData.Add(0x1B);
            newData.Add(0x3E);
            newData.AddRange(CashPrinter.CashPrinter.ConvertToPrintText(text, CashPrinterTextConvertType.Ascii, null).Select(x => (int)x));
            newData.Add(3);
            DisplayClear();
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayText(position, text), Config.ExternDisplayCodes);
            SendBytes(newData.ToArray());
        }

        public void DisplayData(DisplayData data) {
            if (data == null)
                return;
            // External displays get the whole data object. Through DisplayText they also get a
            // second, text-only call.
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayData(data), Config.ExternDisplayCodes);
            DisplayText(1, data.GetText(1, Config.DisplayLength));
        }

        /// <summary>
        /// Display run demo.
        /// </summary>
        /// <returns></returns>
        public void DisplayRunDemo() {
            string text1 = Config.DisplayDemoTextLine1;
            string text2 = Config.DisplayDemoTextLine2;

            if (string.IsNullOrEmpty(text1)) {
                text1 = "";
            }
            if (string.IsNullOrEmpty(text2)) {
                text2 = "";
            }

            // Both demo lines are right-padded to DisplayLength so the second starts on the next
            // display line. Longer lines are not cut.
            if (text1.Length < Config.DisplayLength) {
                text1 = text1.PadRight(Config.DisplayLength, ' ');
            }
            if (text2.Length < Config.DisplayLength) {
                text2 = text2.PadRight(Config.DisplayLength, ' ');
            }

            DisplayClear();
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayRunDemo(), Config.ExternDisplayCodes);

            List<int> newData = new List<int>();
            newData.Add(0x1B);
            newData.Add(0x3E);
            newData.AddRange(CashPrinter.CashPrinter.ConvertToPrintText(text1, CashPrinterTextConvertType.Ascii, null).Select(x => (int)x));
            newData.AddRange(CashPrinter.CashPrinter.ConvertToPrintText(text2, CashPrinterTextConvertType.Ascii, null).Select(x => (int)x));
            newData.Add(3);
            SendBytes(newData.ToArray());
        }

        /// <summary>
        /// Display clear.
        /// </summary>
        /// <returns></returns>
        public void DisplayClear() {
            GlobalGalviren.DoOnExternalDevice(c => c.DisplayClear(), Config.ExternDisplayCodes);
            // Clears the module's display with ESC, 0x3E, the Version1_2 byte and 3, after
            // clearing external displays.
            SendBytes(new int[] { 0x1B, 0x3E, FM4000Comm.Version1_2, 0x03 });
        }

        #endregion

        public void PrintIntervalReport(IntervalReport report) {
            try {
                // The report letter comes from two flags: d for detailed by date, D for summary by
                // date, P for detailed by number and S for summary by number. For example, numbers
                // 5 to 12 as a summary give "ESCXS005\r012\r", and dates are sent as yyyyMMdd.
                string val = "ESCX";
                if (report.Detail && report.StartEndIsDate) {
                    val += "d";
                } else if (!report.Detail && report.StartEndIsDate) {
                    val += "D";
                } else if (report.Detail && !report.StartEndIsDate) {
                    val += "P";
                } else if (!report.Detail && !report.StartEndIsDate) {
                    val += "S";
                }
                if (report.StartEndIsDate) {
                    val += $"{report.StartDate.ToString("yyyyMMdd")}\r{report.EndDate.ToString("yyyyMMdd")}\r";
                } else {
                    val += $"{report.StartNo.ToString("000")}\r{report.EndNo.ToString("000")}\r";
                }
                SendSequence(val);
            } finally {
                PortOpen = false;
            }
        }

        /// <summary>
        /// Sends the DPH request, reads 22 bytes and skips the first two characters. The rest is
        /// split on CRLF, and the first five fields are parsed as whole numbers.
        /// </summary>
        public decimal[] ReadDPH() {
            decimal[] res = new decimal[5];
            ClearButffer();
            SendBytes(new int[] { 0x1B, 0x21, 0x64 });
            int[] r1 = null;
            try {
                r1 = ReceiveByte(22);
            } catch (Exception ex) {
                throw new MessageException("Nepodarilo sa vyčítať z FM4000 nastavenie DPH.", ex);
            }
            if (r1 == null) {
                throw new MessageException("Nepodarilo sa vyčítať nastavenia DPH z fiškálneho modulu.");
            }
            string str = "";
            for (int i = 0; i < r1.Length; i++) {
                str += ((char)r1[i]).ToString();
            }
            str = str.Substring(2);
            try {
                string[] split = str.Split(new string[] { CRLF }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                res[0] = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                res[1] = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                res[2] = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                res[3] = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                res[4] = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
            } catch (Exception ex) {
                throw new MessageException("Nastala chyba pri konverzii vyčítaných DPH z FM4000.", ex);
            }
            return res;
        }

        public bool GetTestInfoState() {
            SerialPort.DtrEnable = true;
            ClearButffer();
            SendBytes(new int[] { 27, 73 });
            try {
                // Sends the same request as ReadInformation but reads only 3 bytes. Byte 2 equal
                // to the value 1 means test mode. The unread rest of the reply is discarded by the
                // next ClearButffer.
                return ReceiveByte(3)[2] == 1;
            } catch (Exception ex) {
                throw new MessageException("Nepodarilo sa vyčítať z FM4000 informácie.", ex);
            }
        }

        public void SetTestMode(bool testModeState) {
            SerialPort.DtrEnable = true;
            ClearButffer();
            // The byte after 0x2B, 0x54 is the character '1' to switch test mode on or '0' to
            // switch it off.
            SendBytes(new int[] { 0x1B, 0x2B, 0x54, testModeState ? "1".ToCharArray()[0] : "0".ToCharArray()[0] });
        }

        public InfoFile ReadInformation() {
            return ReadInformation(null);
        }

        /// <summary>
        /// A positive timeout overrides the read timeout for this call only. The finally block
        /// always sets it back to the configured value.
        /// </summary>
        public InfoFile ReadInformation(int? waitTimeoutMs) {
            Stopwatch hl = Stopwatch.StartNew();
            SerialPort.DtrEnable = true;
            ClearButffer();
            SendBytes(new int[] { 0x1B, 0x49 });
            int[] r1 = null;
            try {
                if(waitTimeoutMs != null && waitTimeoutMs.Value > 0) {
                    SerialPort.ReadTimeout = waitTimeoutMs.Value;
                }
                // Reads the fixed 293-byte information reply. The fields are separated by CRLF,
                // and empty fields are dropped before parsing.
                r1 = ReceiveByte(293);
            } catch (Exception ex) {
                throw new MessageException("Nepodarilo sa vyčítať z FM4000 informácie.", ex);
            } finally {
                SerialPort.ReadTimeout = Config.ReadTimeout;
            }
            if (r1 == null) {
                throw new MessageException("Nepodarilo vyčítať informačný súbor z fiškálneho modulu.");
            }
            string str = "";
            for (int i = 0; i < r1.Length; i++) {
                str += ((char)r1[i]).ToString();
            }
            InfoFile info;
            try {
                string[] split = str.Split(new string[] { CRLF }, StringSplitOptions.RemoveEmptyEntries);

                int i = 0;
                // Fields are consumed strictly in order, so a missing or dropped field shifts
                // every value after it. The order is: code, bill number, day number, four turnover
                // values and a negative one, seven skipped values, then four DPH-side values and a
                // negative one.
                int kod = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                int cislo = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                int dnes = (int)GlobalGalviren.ConvertType(split[i++], typeof(int), 0);
                decimal obratV1 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obratV2 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obratV3 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obratV4 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obratZaporne = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                for (int skip = 0; skip < 7; skip++) {
                    GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                }
                decimal obrat1 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obrat2 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obrat3 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obrat4 = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);
                decimal obratZaporneDPH = (decimal)GlobalGalviren.ConvertType(split[i++], typeof(decimal), 0);

                string datum = split[i++];
                // Seconds are appended because the reply gives only hours and minutes. The date
                // text is parsed with the current culture.
                string cas = split[i++] + ":00";
                DateTime datumCas = Convert.ToDateTime(datum + " " + cas);

                decimal dph1 = -1;
                decimal dph2 = -1;
                decimal dph3 = -1;
                decimal dph4 = -1;
                decimal dph5 = -1;
                // A second round trip to the device. A failure there is rewrapped as a conversion
                // error of this block.
                decimal[] newDph = ReadDPH();
                dph1 = newDph[0];
                dph2 = newDph[1];
                dph3 = newDph[2];
                dph4 = newDph[3];
                dph5 = newDph[4];

                // The month number is always passed as 0.
                info = new InfoFile(kod, cislo, dnes, 0, obratV1, obrat1, obratV2, obrat2, obratV3, obrat3, obratV4, obrat4, obratZaporne, obratZaporneDPH, datumCas, dph1, dph2, dph3, dph4, dph5, true, true);
            } catch (Exception ex) {
                throw new MessageException("Nastala chyba pri konverzii informačných dát z fiškálneho modulu.", ex);
            }
            hl.Stop();
            hl.Start();
            return info;
        }

        #region ExtendedInfo

        /// <summary>
        /// The reply is 21 bytes for protocol Version1_2 and later, or when the version is unknown,
        /// and 20 bytes otherwise. The read timeout is raised to 10 s for this call and then
        /// restored.
        /// </summary>
        public ExtendedInfo ReadExtendedInformation() {
            Stopwatch hl = Stopwatch.StartNew();
            SerialPort.DtrEnable = true;
            ClearButffer();
            SendBytes(new int[] { 0x1B, 0x21, 0x49 });
            int[] r1 = null;
            try {
                SerialPort.ReadTimeout = 10000;
                r1 = ReceiveByte(ProtocolVersion == null || ProtocolVersion.Value >= FM4000Comm.Version1_2 ? 21 : 20);
            } catch (Exception ex) {
                throw new MessageException("Nepodarilo sa vyčítať z FM4000 informácie.", ex);
            } finally {
                SerialPort.ReadTimeout = Config.ReadTimeout;
            }
            if (r1 == null) {
                throw new MessageException("Nepodarilo vyčítať informačný súbor z fiškálneho modulu.");
            }
            string str = "";
            for (int i = 0; i < r1.Length; i++) {
                str += ((char)r1[i]).ToString();
            }
            ExtendedInfo info;
            try {
                info = new ExtendedInfo();
                // Bytes 2–5 form a big-endian number formatted as 8 hex digits. For example,
                // 0x12,0x34,0x56,0x78 give "12345678". A first byte of 0x80 or more overflows int
                // in unchecked arithmetic, but X8 still prints the same 8 digits.
                int memorySN = (r1[0 + 2] * 256 * 256 * 256) + (r1[1 + 2] * 256 * 256) + (r1[2 + 2] * 256) + r1[3 + 2];
                info.MemorySN = string.Format("{0:X8}", memorySN);       // RRRR = BCD sériové číslo fiskálnej pamäti
                info.PrinterType = ((char)r1[6]).ToString();     // 0 = Pokladničná tlačiareň
                info.PrinterState = ((char)r1[7]).ToString();      // Stav tlačiarne. "5" - normálny (online,ok,find)
                info.PrinterBusy = (int)GlobalGalviren.ConvertType(((char)r1[8]).ToString(), typeof(int), 0) == 1;    // 1 = tlačiareň busy
                info.PrinterPE = (int)GlobalGalviren.ConvertType(((char)r1[9]).ToString(), typeof(int), 0) == 1;      // 1 = tlačiareň nie je online
                info.PrinterACK = (int)GlobalGalviren.ConvertType(((char)r1[10]).ToString(), typeof(int), 0) == 1;     // 0 = tlačiareň je online
                info.PrinterOk = (int)GlobalGalviren.ConvertType(((char)r1[11]).ToString(), typeof(int), 0) == 1;      // 0 = Dotaz na tlačiareň je v poriadku.
                info.SaleInProgress = (int)GlobalGalviren.ConvertType(((char)r1[12]).ToString(), typeof(int), 0) == 1;  // Indikácia ukončenia posledného predaja. Stav predaja 0 = ukončený predaj, 1 = prebiehajúci predaj
                info.TestMode = (int)GlobalGalviren.ConvertType(((char)r1[13]).ToString(), typeof(int), 0) == 1;       // 1 = Tréningové účtenky
                info.FMActive = ((char)r1[14]).ToString() == "A";             // "A" = Fiskálna tlačiareň je aktívna
                info.DisplayDtr = (int)GlobalGalviren.ConvertType(((char)r1[15]).ToString(), typeof(int), 0) == 1;     // 1 = Fiškálna tlačiareň obsadzuje DTR
                // A big-endian 16-bit count from bytes 16 and 17.
                info.CountRestDayReport = r1[16] * 256 + r1[17];  // Počet jednotiek miesta 0-400 v pamäti pre uchovanie sekvencií dennej uzávierky. 0..800 (4 + 4) znakov. TxD*19200=23s.
                // The remaining-bill count is 24-bit on newer protocols and 16-bit on older ones.
                // For example, 0x00,0xC3,0x50 gives 50000.
                if (ProtocolVersion == null || ProtocolVersion.Value >= FM4000Comm.Version1_2) {
                    info.CountRestBills = r1[18] * 256 * 256 + r1[19] * 256 + (r1[20]) * 1; // Počet jednotiek miesta 0-50000 v pamäti žurnálu pre uchovanie sekvencií údajov z predaja. TxD*19200=41s.
                } else {
                    info.CountRestBills = r1[18] * 256 + r1[19]; // Počet jednotiek miesta 0-50000 v pamäti žurnálu pre uchovanie sekvencií údajov z predaja. TxD*19200=41s.
                }
            } catch (Exception ex) {
                throw new MessageException("Nastala chyba pri konverzii informačných dát z fiškálneho modulu.", ex);
            }
            hl.Stop();
            hl.Start();
            return info;
        }

        /// <summary>
        /// Waits 200 ms, then polls the status every 200 ms. It returns once the printer is not
        /// busy, no long command runs and no bill is open. A key-press request throws at once, and
        /// anything still running after 15 s throws as well.
        /// </summary>
        private void WaitForLongOperation() {
            int maxWaitTime = 15000;
            Thread.Sleep(200);
            DateTime startTime = DateTime.Now;
            while (true) {
                OnlineStatus onlineStatus = ReadOnlineStatus();
                if (onlineStatus.KeyPressNeeded) {
                    throw new MessageException("Fiškálne zariadenie vyžaduje potvrdenie aktuálneho stavu na klávesnici fiškálnej tlačiarni.", onlineStatus.ToString());
                }
                if (!onlineStatus.PrinterBusy && !onlineStatus.InProgressOfLongCommand && !onlineStatus.BillOpen) {
                    return;
                }
                if((DateTime.Now - startTime).TotalMilliseconds > maxWaitTime) {
                    throw new MessageException("Tlačiareň tlačí doklad príliš dlho. Prosím vypnite a zapnite fiškálnu tlačiareň a duplicitne pošlite doklad opäť.", onlineStatus.ToString());
                }
                Thread.Sleep(200);
                if(GlobalGalviren.IsDebugMode) {
                    GlobalGalviren.ServerManager.LogAction("Fiškál tlačí účtenku. Stav: " + onlineStatus.ToString());
                }
            }
        }

        /// <summary>
        /// Sends ESC 0x11 and reads 5 bytes. The status flags are the bits of bytes 2 and 3, from
        /// the highest bit down.
        /// </summary>
        public OnlineStatus ReadOnlineStatus() {
            Stopwatch hl = Stopwatch.StartNew();
            SerialPort.DtrEnable = true;
            ClearButffer();
            SendBytes(new int[] { 0x1B, 0x11 });
            int[] r1 = null;
            try {
                r1 = ReceiveByte(5);
            } catch (Exception ex) {
                throw new MessageException("Nepodarilo sa komuniokvať s fiskálnym modulom. Skontrolujte či je modul zapnutý, pripojený k počítaču a či nepotrebuje potvrdiť aktuálny stav na klávesnici modulu.", ex);
            }
            if (r1 == null) {
                throw new MessageException("Nepodarilo sa komuniokvať s fiskálnym modulom. Skontrolujte či je modul zapnutý, pripojený k počítaču a či nepotrebuje potvrdiť aktuálny stav na klávesnici modulu.");
            }
            string str = "";
            for (int i = 0; i < r1.Length; i++) {
                str += ((char)r1[i]).ToString();
            }
            OnlineStatus status;
            try {
                status = new OnlineStatus();
                status.BillOpen = (r1[2] & 0b10000000) > 0;

                status.DayReportNeeded = (r1[2] & 0b01000000) > 0;
                status.DayReportPrintedToday = (r1[2] & 0b00100000) > 0;

                status.PrinterBusy = (r1[2] & 0b00010000) > 0;
                status.DisplayBusy = (r1[2] & 0b00001000) > 0;

                status.KeyPressNeeded = (r1[2] & 0b00000100) > 0;
                status.ServiceNeeded = (r1[2] & 0b00000010) > 0;
                status.MemoryFull = (r1[2] & 0b00000001) > 0;

                status.MemoryDisconnected = (r1[3] & 0b10000000) > 0;
                status.DisplayDisconnected = (r1[3] & 0b01000000) > 0;
                status.PrinterDisconnected = (r1[3] & 0b00100000) > 0;

                status.InProgressOfLongCommand = (r1[3] & 0b00010000) > 0;
            } catch (Exception ex) {
                throw new MessageException("Nastala chyba pri konverzii informačných dát z fiškálneho modulu.", ex);
            }
            hl.Stop();
            hl.Start();
            return status;
        }

        #endregion

        #region SendText

        public void SendText(string text, FontAttribute fontAtt, bool nonFiscalMode) {
            SendText(new List<TextItem>() { new TextItem(text, fontAtt) }, false, nonFiscalMode);
        }

        public void SendText(List<TextItem> texts, bool enterAndCut, bool nonFiscalMode) {
            SendText(texts, enterAndCut, nonFiscalMode, null);
        }

        public void SendText(List<TextItem> texts, bool enterAndCut, bool nonFiscalMode, DateTime? printGroupMarkTime) {
            // An empty or null list sends nothing and does not touch the port.
            if (texts == null || texts.Count == 0) {
                return;
            }
            // The printer settings are given this module's port and speed, with state checks off,
            // before each CashPrinter is built.
            var pCfg = Config.PrinterConfig;
            pCfg.Port = Config.Port;
            pCfg.Speed = Config.Speed;
            pCfg.ControlPrinterState = false;
            pCfg.CommType = CashPrinterCommType.RS232;
            pCfg.PrinterProtocolFM4000 = true;

            CashPrinter.CashPrinter prin = new CashPrinter.CashPrinter(pCfg);
            // The CashPrinter writes through this driver's own port object, so no second
            // connection is opened.
            prin.SerialPort = SerialPort;
            CashPrinter.CashPrinter.PrintPaperOptions sendTextOpt = new CashPrinter.CashPrinter.PrintPaperOptions(false, enterAndCut, enterAndCut);
            // Fiscal text wraps each printer command through PackInESC_F. Non-fiscal text instead
            // wraps the whole buffer once through PackInESC_n.
            if (!nonFiscalMode) {
                prin.PreparePrinterCommandBytes += PackInESC_F;
            } else {
                sendTextOpt.FinalProcessing = PackInESC_n;
            }
            // The invalid-document mark is added only for non-fiscal text with a mark time and
            // PrintNotValidPaper set.
            if(printGroupMarkTime != null && nonFiscalMode && Config.PrintNotValidPaper) {
                sendTextOpt.Tag = printGroupMarkTime;
                prin.PrepareLinesToPrint += c_PrepareLinesToPrint;
            }
            prin.Open();
            var waitTime = 0;
            // The same CTS wait as in SendBytes, with the same 8000 ms limit, because CashPrinter
            // writes directly to the port.
            if (SerialPort.Handshake == System.IO.Ports.Handshake.RequestToSend) {
                while (!SerialPort.CtsHolding) {
                    Thread.Sleep(10);
                    waitTime += 10;
                    if(waitTime > 8000) {
                        throw new MessageException("Zariadenie nie je pripravené prijímať dáta. Skontrolujte stav zariadenia.");
                    }
                }
            }
            List<Byte> cmdBuffer = prin.SendText(texts, sendTextOpt);
            prin.SendToDevice(cmdBuffer);
        }

        /// <summary>
        /// The mark line is added after every second non-empty line, and blank lines do not count.
        /// For example, A, B, empty, C, D becomes A, B, mark, empty, C, D, mark.
        /// </summary>
        void c_PrepareLinesToPrint(object sender, CashPrinter.CashPrinter.PrepareLinesToPrintEventArgs e) {
            int i = 0;
            List<TextItem> list = new List<TextItem>();
            foreach (TextItem line in e.LinesToPrint) {
                list.Add(line);
                if (!string.IsNullOrEmpty(line.Text)) {
                    i++;
                    if (i % 2 == 0) {
                        list.Add(new TextItem(PaperNotValidText, PaperNotValidFontAttribute));
                    }
                }
            }
            e.LinesToPrint = list;
        }

        void PackInESC_F(object sender, CashPrinter.CashPrinter.AddBytesForSendEventArgs e) {
            // The 27-byte limit is checked before escaping, so the frame that is sent can be
            // longer.
            if (e.NewDataToSend.Count > 27) {
                throw new MessageException("Príkaz pre tlačiareň nesmie byť dlhší ako 27 bajtov.", TraceEventType.Error);
            }

            // Every byte 3 inside the data is preceded by 94, and a final 3 closes the frame. For
            // example, 65,3,66 becomes 65,94,3,66,3.
            if (e.NewDataToSend.Any(x => x == 3)) {
                for (int i = 0; i < e.NewDataToSend.Count; i++) {
                    if (e.NewDataToSend[i] == 3) {
                        e.NewDataToSend.Insert(i, 94);
                        i++;
                    }
                }
            }
            e.NewDataToSend.Add(3);
        }

        /// <summary>
        /// Adds 27,110 in front, turns every Version1_2 byte inside into 255, and appends
        /// Version1_2 as the end byte. For example, 65,12,66 becomes 27,110,65,255,66,12.
        /// </summary>
        List<byte> PackInESC_n(List<byte> data) {
            return new byte[] { 27, 110 }.Concat(data.Select(b => b == Version1_2 ? (byte)255 : b)).Concat(new byte[] { Version1_2 }).ToList();
        }

        /// <summary>
        /// Does the same framing as the list overload, but in place on the event's buffer.
        /// </summary>
        void PackInESC_n(object sender, CashPrinter.CashPrinter.AddBytesForSendEventArgs e) {
            e.NewDataToSend.Insert(0, 110);
            e.NewDataToSend.Insert(0, 27);
            if (e.NewDataToSend.Any(x => x == FM4000Comm.Version1_2)) {
                for (int i = 0; i < e.NewDataToSend.Count; i++) {
                    if (e.NewDataToSend[i] == Version1_2) {
                        e.NewDataToSend[i] = Convert.ToByte(255);
                    }
                }
            }
            e.NewDataToSend.Add(Version1_2);
        }

        #endregion



        int GetFontLineLength(FontAttribute att) {
            // Chooses between the normal and the alternative line width by the attribute, taking
            // DisableFormating into account.
            return FontAttribute.GetLineLength(att, NormalFontLineLength, AlternativeFontLineLength, Config.PrinterConfig.DisableFormating);
        }

        #region Sets font atts

        public void SetFontAtt(int fontAttNo) {
            // Nothing is sent when formatting is off or the attribute matches the last one sent.
            List<int> changeFontSequence = GetSequenceSetPrinterFontAtt(fontAttNo);
            if (changeFontSequence.Count > 0) {
                SendBytes(changeFontSequence.ToArray());
            }
        }

        private List<int> GetSequenceSetPrinterFontAtt(int fontAttNo) {
            if (Config.PrinterConfig.DisableFormating) {
                return new List<int>();
            }
            if (lastFontAttNo == fontAttNo) {
                return new List<int>();
            }
            // The frame is 94, 69, 33, then the print mode number, then 3. Mode 3 is preceded by
            // 94 so it is not read as the end byte 3. For example, mode 1 gives 94,69,33,1,3 and
            // mode 3 gives 94,69,33,94,3,3.
            List<int> buffer = new List<int>();
            buffer.Add(94);
            buffer.Add(69);
            buffer.Add(33);
            fontAttNo = CashPrinter.CashPrinter.GetPrintModeNo((FontAttribute)fontAttNo);
            if (fontAttNo == 3) {
                buffer.Add(94);
            }
            buffer.Add(fontAttNo);
            buffer.Add(3);
            lastFontAttNo = fontAttNo;
            return buffer;
        }

        public void PrintTextFormats() {
            try {
                // Prints the printer's text format template as non-fiscal text with feed and cut,
                // then closes the port.
                List<TextItem> list = CashPrinter.CashPrinter.GetTextFormatsTemplate();
                SendText(list, true, true);
            } finally {
                PortOpen = false;
            }
        }

        #endregion


        #region ICashCopyPrinter Members

        /// <summary>
        /// Get last bill no.
        /// </summary>
        /// <returns></returns>
        public int GetLastBillNo() {
            // Each call does a full information read, which includes the separate DPH request.
            return ReadInformation().billNo;
        }

        public DateTime GetLastBillDate() {
            // Returns the date and time from a full information read, with seconds set to zero.
            return ReadInformation().dateTime;
        }

        public bool CopyLastBill() {
            // Prints the copy of the last bill with ESC c.
            PrintCopyLastBill();
            return true;
        }

        #endregion

        #region IDevice Members

        public DeviceType DeviceType {
            get { return DeviceType.FM4000; }
        }

        public string MyDeviceName {
            get {
                return "FM4000";
            }
        }

        #endregion

        public bool CopyLastDayReport() {
            // Goes to the ESC D copy path and returns true without waiting for the device.
            return CopyDayReport();
        }

        /// <summary>
        /// Metoda zabezpecuje tlac samostnych textov. Text si uzivatel zaradi automaticky odreze v pripade ak by dlzky textu 
        /// presahovalo dlzku riadku vyresny fiskalnym modulom. Dlzku riadku je mozne nastavit pomocou virtualnej konfiguracie
        /// fiskalneho modulu.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool PrintFreeText(string text) {
            // Sent in the non-fiscal frame with no font attribute, so line fitting is left to
            // CashPrinter.
            SendText(new List<TextItem>() { new TextItem(text, null) }, false, true);
            return true;
        }

        public bool IsDrawerOpened() {
            // Always reports the drawer as closed.
            return false;
        }

        public void ExportJournalToExternDevice() {
            throw new MessageException("Funkcia nie je podporovaná.");
        }

        public void Dispose() {
            // The SerialPort getter builds a port if none exists, so the check always sees an
            // instance.
            if (SerialPort != null) {
                SerialPort.ClosePort(false);
            }
        }

        /// <summary>
        /// Lists which operations this driver supports. Monthly reports and their copies, and any
        /// operation not listed, are unsupported.
        /// </summary>
        public static bool IsPossible(Operation operation, ConfigFMVaros config) {
            switch (operation) {
                case Operation.CopyDayReport:
                    return true;
                case Operation.CopyLastBill:
                    return true;
                case Operation.DayReport:
                    return true;
                case Operation.MonthReport:
                    return false;
                case Operation.CopyMonthReport:
                    return false;
                case Operation.SetTime:
                    return true;
                case Operation.XReport:
                    return true;
                case Operation.OpenCashDrawer:
                    return true;
                case Operation.SaleBill:
                    return true;
                case Operation.ReadLastBillNo:
                    return true;
                case Operation.ReadLastBillDate:
                    return true;
                case Operation.PortOpen:
                    return true;
                case Operation.PrintFreeText:
                    return true;
                case Operation.CopyDocument:
                    return true;
                case Operation.DisplayClear:
                    return true;
                case Operation.DisplayRunDemo:
                    return true;
                case Operation.DisplayShowText:
                    return true;
                case Operation.CashIn:
                    return true;
                case Operation.CashOut:
                    return true;
                case Operation.DisplayData:
                    return true;
                case Operation.PrintIntervalReport:
                    return true;
                case Operation.GetJournalMemoryState:
                    return true;
                case Operation.GetTestModeState:
                    return true;
                default:
                    return false;
            }
        }

        #region ICash Members

        public event DeviceState4.ChangeStateHandler ChangeState;

        #endregion

        #region IComReceiver

        public bool CheckPortIdentity(PortChangeEventArgs e) {
            // The port number must match, and the device's friendly name must contain one of three
            // name fragments, compared in lower case.
            return Config.Port == e.COMPortNo && (e.PortFriendlyName.ToLower().IndexOf("ft5000") > -1 || e.PortFriendlyName.ToLower().IndexOf("ft4000") > -1 || e.PortFriendlyName.ToLower().IndexOf("varos") > -1);
        }

        #endregion

        public event ShowProgressEventHandler ShowProgress;
        /// <summary>
        /// Raises ShowProgress only when there is a subscriber. The values are the progress steps
        /// passed by callers such as SendBill.
        /// </summary>
        public void OnShowProgress(int progress) {
            if (ShowProgress != null)
                ShowProgress(progress);
        }

        #region ICash Members

        public bool EndOnLineCommunication() {
            return false;
        }

        public bool GetTestModeState() {
            // Answers from the configured sale mode, without asking the device, unlike
            // GetTestInfoState.
            return Config.SaleMode != FMVarosSaleMode.Fiscal;
        }

        public void AffirmCurrentInspectionRequest() {
        }

        #endregion

        /// <summary>
        /// Values parsed from the information reply. A negative billNo is how callers detect an
        /// unusable read. The dph fields carry the five values from ReadDPH.
        /// </summary>
        [ComVisible(false)]
        public class InfoFile {
            public int identificationCode;
            public int billNo;
            public int dayNo;
            public int monthNo;
            public decimal turnOverInDph1;
            public decimal turnOverDph1;
            public decimal turnOverInDph2;
            public decimal turnOverDph2;
            public decimal turnOverInDph3;
            public decimal turnOverDph3;
            public decimal turnOverInDph4ZeroDph;
            public decimal turnOverDph4ZeroDph;
            public decimal turnOverNegative;
            public decimal turnOverNegativeDph;
            public DateTime dateTime;
            public decimal dph1;
            public decimal dph2;
            public decimal dph3;
            public decimal dph4;
            public decimal dph5;
            public bool IsExtendedInfo;
            public bool AreExtendedDph;

            public InfoFile(int identificationCode, int billNo, int dayNo, int monthNo, decimal turnOverInDph1, decimal turnOverDph1, decimal turnOverInDph2, decimal turnOverDph2, decimal turnOverInDph3, decimal turnOverDph3, decimal turnOverInDph4ZeroDph, decimal turnOverDph4ZeroDph, decimal turnOverNegative, decimal turnOverNegativeDph, DateTime dateTime, decimal dph1, decimal dph2, decimal dph3, decimal dph4, decimal dph5, bool isExtendedInfo, bool areExtendedDph) {
                this.identificationCode = identificationCode;
                this.billNo = billNo;
                this.dayNo = dayNo;
                this.monthNo = monthNo;
                this.turnOverInDph1 = turnOverInDph1;
                this.turnOverInDph2 = turnOverInDph2;
                this.turnOverInDph3 = turnOverInDph3;
                this.turnOverInDph4ZeroDph = turnOverInDph4ZeroDph;
                this.turnOverNegative = turnOverNegative;
                this.dateTime = dateTime;
                this.dph1 = dph1;
                this.dph2 = dph2;
                this.dph3 = dph3;
                this.dph4 = dph4;
                this.dph5 = dph5;
                this.turnOverDph1 = turnOverDph1;
                this.turnOverDph2 = turnOverDph2;
                this.turnOverDph3 = turnOverDph3;
                this.turnOverDph4ZeroDph = turnOverDph4ZeroDph;
                this.turnOverNegativeDph = turnOverNegativeDph;
                IsExtendedInfo = isExtendedInfo;
                AreExtendedDph = areExtendedDph;
            }
        }

        /// <summary>
        /// Flags decoded from the bits of the two status bytes. TestDevice and WaitForLongOperation
        /// decide from them whether to wait, warn or stop.
        /// </summary>
        [ComVisible(false)]
        public class OnlineStatus {
            public bool BillOpen { get; set; }
            public bool PrinterDisconnected { get; set; }
            public bool DisplayDisconnected { get; set; }
            public bool MemoryDisconnected { get; set; }
            public bool MemoryFull { get; set; }
            public bool ServiceNeeded { get; set; }
            public bool KeyPressNeeded { get; set; }
            public bool DisplayBusy { get; set; }
            public bool PrinterBusy { get; set; }
            public bool DayReportPrintedToday { get; set; }
            public bool DayReportNeeded { get; set; }
            public bool InProgressOfLongCommand { get; set; }

            public override string ToString() {
                // Joins the labels of the flags that are set with ", ". For example, BillOpen and
                // PrinterBusy give two labels, and no set flags give an empty string.
                return GlobalGalviren.Join(new string[] {
                    GetTextIfSet("prebieha predaj", BillOpen),
                    GetTextIfSet("odpojená tlačiareň", PrinterDisconnected),
                    GetTextIfSet("odpojený displej", DisplayDisconnected),
                    GetTextIfSet("odpojená pamäť", MemoryDisconnected),
                    GetTextIfSet("plná pamäť", MemoryFull),
                    GetTextIfSet("nutný servis", ServiceNeeded),
                    GetTextIfSet("nutné potvrdenie klávesnicou", KeyPressNeeded),
                    GetTextIfSet("zaneprázdnený displej", DisplayBusy),
                    GetTextIfSet("zaneprázdnená tlačiareň", PrinterBusy),
                    GetTextIfSet("prvá denná uzávierka vykonaná", DayReportPrintedToday),
                    GetTextIfSet("potrebné vykonať uzávierku", DayReportNeeded),
                    GetTextIfSet("vykonáva sa dlhá operácia", InProgressOfLongCommand)
                }.Where(x => x != "").ToList(), ", ");
            }

            private string GetTextIfSet(string name, bool flag) {
                if (!flag) {
                    return "";
                }
                return name;
            }
        }
    }
}
