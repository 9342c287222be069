/*
 * Drives an FT5000-series fiscal module over a serial link through FT5000Comm. It turns Bill
 * objects, cash-in and cash-out, reports, customer display text and drawer commands into
 * ESC-prefixed byte sequences, and it reads back status, tax rates and last-document information.
 * SendBill is the main path. For a fiscal receipt it buffers SendBillStart, SendBillItems (which
 * ends in SendTotalSum and SendMediumOfPayment), the trailing text items, the footer and
 * SendBillEnd, then reads the outcome with ReadInformation. The ModuleDph fields are shared state:
 * ConvertDph reads them, SetDphLevelAutomatic or SetDphLevelManual fill them, and
 * AutomaticDphIsSet decides whether the device is asked again. Public operations call Connect
 * first and Disconnect, which closes the port, in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Galviren.Properties;
using Tools;
using CashPrinter = Galviren.Devices.Printers;

namespace Galviren.Devices.FT5000
{
    /// <summary>
    /// Ovladac fiskalneho modulu FT5000
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FT5000Driver : IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, ICashCopyPrinter
    {
        /// <summary>
        /// Created on first access through Comm from the current config. Disconnect only closes it
        /// and does not clear the field, so later calls reuse the same object.
        /// </summary>
        private FT5000Comm comm = null;

        /// <summary>
        /// ConvertDph matches a normal item's rate against slots 1, 2, 3 and any other task against
        /// slots 4, 5, 6. Slots 7, 0, 8 and 9 are chosen for returnable containers and advance
        /// invoices without comparing rates. Both SetDphLevel methods write the same five rates
        /// into both groups, so 4 mirrors 1, 5 mirrors 2, 6 mirrors 3, 8 mirrors 7 and 9 mirrors 0.
        /// Until one of them runs, only slots 1 and 4 hold 19.
        /// </summary>
        public decimal ModuleDph1 = 19, ModuleDph2 = 0, ModuleDph3 = 0, ModuleDph7 = 0, ModuleDph0 = 0, ModuleDph4 = 19, ModuleDph5 = 0, ModuleDph6 = 0, ModuleDph8 = 0, ModuleDph9 = 0;

        ConfigFT5000 config = null;
        /// <summary>
        /// Becomes true once rates have been loaded from the device. After that,
        /// SetDphLevelAutomatic(false) skips the device query and ReadInformation takes rates from
        /// the slots instead of calling ReadDPH. SetDphLevelManual sets it back to false.
        /// </summary>
        private bool automaticDphIsSet = false;
        /// <summary>
        /// Lazily built caches for the invalid-document marker. Once built they are not recomputed,
        /// even if the printer line lengths in the config change later.
        /// </summary>
        private FontAttribute paperNotValidFontAttribute = null;
        private string paperNotValidText = null;
        /// <summary>
        /// Set to true by TestDevice when called with situation 1, and set to false after a test
        /// that reaches the rate check.
        /// </summary>
        private bool fullTest = true;
        /// <summary>
        /// Line terminator appended to every text line and to numeric fields sent to the module.
        /// </summary>
        private const string CRLF = "\r\n";

        /// <summary>
        /// The config is kept by reference and read on every call, so changing its properties later
        /// changes what the driver sends.
        /// </summary>
        public FT5000Driver(ConfigFT5000 config)
        {
            this.config = config;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the device config is not a ConfigFT5000.
        /// </summary>
        public FT5000Driver(IConfigDevice config) : this((ConfigFT5000)config)
        {
        }

        /// <summary>
        /// The getter never returns null, because it creates the FT5000Comm on first use. The
        /// setter replaces the instance that all commands go through.
        /// </summary>
        internal FT5000Comm Comm
        {
            get
            {
                if (comm == null)
                {
                    comm = new FT5000Comm(this.config);
                }
                return comm;
            }
            set
            {
                comm = value;
            }
        }

        /// <summary>
        /// Konfiguracia ovladaca
        /// </summary>
        public ConfigFT5000 Config
        {
            get { return config; }
            set { config = value; }
        }

        public void InitDriver()
        {

        }

        /// <summary>
        /// Reading reports whether the Comm port is open. Writing true opens it and writing false
        /// closes it.
        /// </summary>
        public bool PortOpen
        {
            get
            {
                if (Comm == null)
                {
                    throw new MessageException(Resources.FPro_NotInicializedSerialPort);
                }
                return Comm.IsOpen;
            }
            set
            {
                if (Comm == null)
                {
                    throw new MessageException(Resources.FPro_NotInicializedSerialPort);
                }
                if (value)
                {
                    Comm.Open();
                }
                else
                {
                    Comm.Close();
                }
            }
        }

        /// <summary>
        /// Ci su v ovladaci nastavene automaticke sadzby dph
        /// </summary>
        public bool AutomaticDphIsSet
        {
            get { return automaticDphIsSet; }
            set { automaticDphIsSet = value; }
        }

        /// <summary>
        /// Dlzka riadka pri normalnom font type
        /// </summary>
        public int NormalFontLineLength
        {
            // With formatting enabled, font A is always the normal font. With formatting disabled,
            // the normal width is the configured font whose line length is closer to 40, as
            // decided by DefaultFontIsA.
            get
            {
                if (!this.Config.PrinterConfig.DisableFormating)
                {// ak je zapnute formatovanie
                    return this.Config.PrinterConfig.FontALineLength;
                }
                if (!DefaultFontIsA)
                {
                    return this.Config.PrinterConfig.FontBLineLength;
                }
                else
                {
                    return this.Config.PrinterConfig.FontALineLength;
                }
            }
        }
        /// <summary>
        /// Dlzka v alternativom font type
        /// </summary>
        public int AlternativeFontLineLength
        {
            // With formatting disabled there is no second font, so the alternative width equals
            // the normal width.
            get
            {
                if (!this.Config.PrinterConfig.DisableFormating)
                {
                    return this.Config.PrinterConfig.FontBLineLength;
                }
                return NormalFontLineLength;
            }
        }

        /// <summary>
        /// Vrati true ak je norm. velkost fontu A                                          
        /// </summary>
        internal bool DefaultFontIsA
        {
            // Picks the font whose characters per line are closer to 40, with ties going to A. For
            // example, FontA 42 and FontB 56 give distances 2 and 16, so font A is the default.
            get
            {
                return System.Math.Abs(40 - this.Config.PrinterConfig.FontALineLength) <=
                       System.Math.Abs(40 - this.Config.PrinterConfig.FontBLineLength);
            }
        }

        /// <summary>
        /// Atributy pre pouziatie v akutalnomm ovladaci
        /// </summary>
        public FontAttribute PaperNotValidFontAttribute
        {
            // The alternative font type is used only when its line is longer than the normal one,
            // so the marker can span the wider line.
            get
            {
                if (paperNotValidFontAttribute == null)
                {
                    paperNotValidFontAttribute = new FontAttribute()
                    {
                        AlternativeFontType = this.AlternativeFontLineLength > this.NormalFontLineLength
                    };
                }
                return paperNotValidFontAttribute;
            }
        }
        /// <summary>
        /// Text pre zobrazenie v akutalnomm ovladaci
        /// </summary>
        public string PaperNotValidText
        {
            // Right-aligns the 15-character marker in the longer of the two line lengths. With
            // lengths 42 and 56 the text is padded to 56 characters with 41 leading spaces.
            get
            {
                if (paperNotValidText == null)
                {
                    paperNotValidText = "NEPLATNÝ DOKLAD".PadLeft(AlternativeFontLineLength > NormalFontLineLength ? AlternativeFontLineLength : NormalFontLineLength, ' ');
                }
                return paperNotValidText;
            }
        }

        /// <summary>
        /// Besides naming a protocol level, this value is sent as a raw byte in the display
        /// sequence used by DisplayClear and DisplayRunDemo.
        /// </summary>
        public const int Version1_2 = 12;
        /// <summary>
        /// Null until TestDevice parses it from the firmware string. It is parsed only once per
        /// driver instance.
        /// </summary>
        private int? protocolVersion = null;
        /// <summary>
        /// Verzia protokolu aka je nainstalovana 
        /// </summary>
        public int? ProtocolVersion
        {
            get { return protocolVersion; }
            set { protocolVersion = value; }
        }

        /// <summary>
        /// Maps driver config into the settings that Bill.ToStringList uses to lay out text. This
        /// serves both the non-fiscal printout and the text items inside a fiscal receipt, so line
        /// lengths there follow NormalFontLineLength and AlternativeFontLineLength.
        /// </summary>
        private Bill.IBillFormatSettings DefaultFormatSettings(TotalDesc totalInfo)
        {
            return new Bill.DefaultBillFormatSettings(totalInfo)
            {
                AdditionalNonFiscalBanner = this.Config.NonFiscalDocumentBanner,
                AdditionalNonFiscalFooter = this.Config.NonFiscalDocumentFoot,
                AltLineLength = this.AlternativeFontLineLength,
                DisableFormating = this.Config.PrinterConfig.DisableFormating,
                DiscountItemText = this.Config.DiscountText,
                DiscountShowPercentage = this.Config.DiscountShowPercentage,
                NormalLineLength = this.NormalFontLineLength,
                PrintCode = this.Config.PrintCodeGoods,
                PrintCodeAlone = this.Config.PrintCodeAlone,
                SendDiscount = this.Config.SendDiscountItem,
                SendDiscountAsText = this.Config.SendDiscountItemAsText
            };
        }

        /// <summary>
        /// Rounds half away from zero and then formats with exactly the requested decimals. For
        /// example, 2.345 with 2 decimals becomes 2.35, and the format string is "0.00".
        /// </summary>
        public String GetFormatNumber(decimal number, int decimals)
        {
            number = RoundNumber(number, decimals);
            // The PadRight length is decimals + 2 because the format starts with the two
            // characters "0.". For 3 decimals this gives "0.000".
            string formatString = "0.".PadRight(decimals + 2, '0');
            // Replacing ',' with '.' keeps the decimal point that the module expects even when the
            // current culture uses a decimal comma.
            return number.ToString(formatString).Replace(',', '.');
        }

        /// <summary>
        /// With addZero false, trailing fractional zeros and a bare point are stripped. For
        /// example, 2.50 becomes "2.5" and 3.00 becomes "3".
        /// </summary>
        public String GetFormatNumber(decimal number, int decimals, bool addZero)
        {
            string numberString = GetFormatNumber(number, decimals);
            if (!addZero)
            {
                numberString = DeleteZero(numberString);
            }
            return numberString;
        }

        /// <summary>
        /// Only strings that contain a '.' are trimmed, so zeros in an integer such as "100" are
        /// kept.
        /// </summary>
        private string DeleteZero(string number)
        {
            bool isDecimal = false;
            int i;
            for (i = 0; i < number.Length; i++)
            {
                if (number[i] == '.')
                {
                    isDecimal = true;
                    break;
                }
            }
            if (isDecimal)
            {
                // Removes one trailing '0' per pass until another digit appears. When the point
                // itself becomes last, it is removed and the loop ends. Trace: "3.00" becomes
                // "3.0", then "3.", then "3".
                while (isDecimal)
                {
                    if (number[number.Length - 1] != '.')
                    {
                        if (number[number.Length - 1] == '0')
                        {
                            number = number.Remove(number.Length - 1, 1);
                        }
                        else
                        {
                            isDecimal = false;
                        }
                    }
                    else
                    {
                        number = number.Remove(number.Length - 1, 1);
                        isDecimal = false;
                    }
                }
            }
            return number;
        }

        /// <summary>
        /// Zaokrluhuje cislo na zadany pocte desatinnych miest 
        /// </summary>
        /// <param name="number"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static decimal RoundNumber(decimal number, int decimals)
        {
            // Away-from-zero midpoint rounding makes 2.345 become 2.35 and -2.345 become -2.35,
            // where the default banker's rounding would give 2.34.
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Font attribute last sent by GetSequenceSetPrinterFontAtt, so an identical sequence is
        /// not sent twice. -1 matches no attribute and forces the next one to be sent.
        /// </summary>
        int lastFontAttNo = -1;
        #region Tlaceove prikazy

        /// <summary>
        /// Tlac faktury alebo uctenky
        /// </summary>
        /// <param name="bill">faktura alebo uctenka</param>
        /// <returns></returns>
        public bool SendBill(Bill bill)
        {
            // vynulovanie stavu tlace doanho atributu
            this.lastFontAttNo = -1;

            // Either prints the bill as plain text (non-fiscal mode, or a bill flagged NonFiscal)
            // or sends it as a fiscal receipt. In fiscal mode it then reads the result back,
            // stores the bill number, date and eKasa identifiers on the bill, and prints any
            // requested copies. The port is always closed in the finally block, including when an
            // exception is thrown.
            Connect();

            try
            {
                OnShowProgress(15);

                OnShowProgress(16);

                // ak je bill.NonFiscal true tak sa jedna o doklad generovany pre vlastne potreby
                if ((this.Config.SaleMode == FT5000SaleMode.NoFiscal) || (bill.NonFiscal))
                {
                    // One original plus CountOfCopies copies; a null count prints just one.
                    int cpy = (bill.CountOfCopies ?? 0) + 1;
                    for (int i = 0; i < cpy; i++)
                    {
                        // The text is rebuilt for every copy from the same TotalInfo, so each copy
                        // carries the same lines.
                        List<TextItem> textOut = bill.ToStringList(this.DefaultFormatSettings(bill.TotalInfo));

                        // Each copy goes out as one buffered block, sent by SendBuffer below.
                        Comm.StartBuffer();
                        // ESC n opens the non-fiscal text block, the same prefix that PackInESC_n
                        // adds.
                        Comm.SendBytes(27, 110, '^', 't');
                        OnShowProgress(10);
                        foreach (TextItem item in textOut)
                        {
                            Comm.SendBytes(item.Text + CRLF);
                        }
                        // Three blank lines, a fixed tilde sequence and ESC e close the block.
                        Comm.SendBytes("\r\n\r\n\r\n");
                        Comm.SendBytes("~1D~56~42~00");
                        OnShowProgress(90);
                        Comm.SendBytes(27, (int)'e');
                        Comm.SendBuffer();
                        OnShowProgress(93);
                        // Non-fiscal printouts carry no document number, so zero is reported back
                        // to the caller.
                        bill.NewBillNo = 0; // vynulujem cislo noveho dokladu pretoze nefiskalny doklad nima evidencne cislo
                        OnShowProgress(95);
                    }
                    return true;
                }
                else // posielame fiskalny doklad
                {
                    // Only an advance-invoice bill (PaperPayment) sends a link. The first normal
                    // item with a DocumentLink provides it, and later links are ignored.
                    string docref = null;
                    foreach (BillItem bitem in bill.BillItems)
                    {
                        if (bitem != null)
                        {
                            if (bitem.ItemType == ItemType.Normal)
                            {
                                // zasielanie cislo dokladu pouze zalohovych faktur s vazbou na pokladniho doklad
                                if ((bill.BillType == BillType.PaperPayment) && (docref == null) && (!string.IsNullOrEmpty(bitem.DocumentLink)))
                                {
                                    docref = bitem.DocumentLink;
                                }
                            }
                        }
                    }

                    // Fiscal receipts need eKasa data on the bill. Without it the send stops here,
                    // before anything reaches the device.
                    if (bill.EKasaData == null) throw new MessageException(Resources.EKasa_NotEnableEKasaMode, TraceEventType.Error);
                    // Loads tax rates from the device unless they are already loaded, so
                    // ConvertDph below has slots to match against.
                    this.SetDphLevelAutomatic(false);

                    // May fold per-item discounts into per-rate end-of-bill discounts before any
                    // item is sent. The returned bill is the same object, modified in place.
                    bill = this.ControlDiscountOnEndOfBill(bill);

                    
                    // Asks the device whether it is in training mode and switches it only when
                    // that differs from what SaleMode needs. Training is wanted for every mode
                    // except Fiscal.
                    if (lowGetTestInfoState() != (this.Config.SaleMode != FT5000SaleMode.Fiscal))
                    {// ak nie je v potrebnom mode zmanem ho
                        lowSetTestMode((this.Config.SaleMode != FT5000SaleMode.Fiscal));
                    }

                    // Everything from the bill start to ESC e is collected and sent in one go by
                    // SendBuffer below.
                    Comm.StartBuffer();
                    
                    this.SendBillStart(bill, docref);

                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction("Sending bill items");
                    }

                    OnShowProgress(20);
                    // Sends items up to the first TotalSumar marker, then the total and the
                    // payments.
                    this.SendBillItems(bill);
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction("Sending bill sumar text");
                    }
                    // odosiela textove polozky za suhrnom uctenky
                    if (bill.BillItems.Any(x => x.ItemType == ItemType.TotalSumar))
                    {
                        int itemsBillCounter = 0;
                        // Items from the TotalSumar marker onward are sent as plain text after the
                        // total; the marker itself is skipped.
                        foreach (BillItem item in bill.BillItems.SkipWhile(x => x.ItemType != ItemType.TotalSumar))
                        {
                            itemsBillCounter++;
                            // Maps progress into the range 80 to 86 by position. With 10 items,
                            // the third item gives 3 / 10 * 6 = 1.8, truncated to 1, so 81.
                            OnShowProgress(80 + (int)((decimal)itemsBillCounter / bill.BillItems.Count * 6));

                            if (item.ItemType == ItemType.TotalSumar) continue;
                            this.SendBillTextItem(bill, item);
                        }
                    }

                    OnShowProgress(87);

                    // Footer lines are printed before ESC e, so they stay part of the receipt.
                    this.SendText(bill.FooterLines, false, false);
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction("Sending bill end");
                    }
                    OnShowProgress(88);
                    this.SendBillEnd(bill);

                    // This is the point where the buffered receipt actually reaches the module.
                    Comm.SendBuffer();

                    OnShowProgress(89);

                    // Returns the device to fiscal mode after a training-mode receipt, so later
                    // commands start from a known state.
                    if (this.Config.SaleMode != FT5000SaleMode.Fiscal)
                    {
                        lowSetTestMode(false);
                    }
                    if (this.Config.SaleMode == FT5000SaleMode.Fiscal)
                    {
                        // The module needs time to finish the receipt and contact eKasa, so the
                        // read waits ten times the configured timeout. For example, 3000 ms
                        // becomes 30000 ms.
                        FT5000Driver.InfoFile ik = this.ReadInformation(this.Config.ReadTimeout * 10);

                        // States 1 (online) and -1 (offline) both count as a printed receipt. Any
                        // other state is thrown as a CommunicationException.
                        if (ik.IsStateOk())
                        { // doklad odlaceny bez chyby
                            // Number and time come from the module, not from the bill.
                            bill.NewBillNo = ik.billNo;
                            bill.NewBillSaleDate = ik.dateTime;
                            Answer y = new Answer()
                            {
                                BillNo = bill.NewBillNo,
                                IsError = false,
                                Command = Command.Sale,
                                DeviceIsReady = true,
                                EventType = TraceEventType.Information,
                                EventTypeApp = TraceEventType.Information,
                                ServerIsOn = true,
                                Time = bill.NewBillSaleDate
                            };

                            // A single answer of type Sale is appended, and the collection is
                            // created if the bill has none.
                            if (bill.ReturnedAnswerCollection == null)
                            {
                                bill.ReturnedAnswerCollection = new AnswerCollection();
                            }
                            bill.ReturnedAnswerCollection.Add(y);

                            // When the module returned an OKP but an empty UID, the receipt was
                            // not registered online, so the answer is marked as a warning with the
                            // not-sent message before the eKasa data are updated.
                            if ((ik.UID != null) || (ik.OKP != null))
                            {
                                if (string.IsNullOrEmpty(ik.UID))
                                {
                                    y.EventType = TraceEventType.Warning;
                                    y.Message = Resources.EKasa_DocumentNotSent;
                                }
                                bill.EKasaData = (bill.EKasaData ?? EKasaData.Empty).With(ik.UID, ik.OKP, y.Message, y.EventType == TraceEventType.Error ? 1 : 0);
                            }
                            // tlac kopii uctenky ak bola nastavena
                            int? copyCount = bill.CountOfCopies;
                            // Without explicitly requested copies, an advance invoice gets the
                            // configured number of automatic copies.
                            int copyNum = copyCount ?? 0;
                            if ((copyNum < 1) && (bill.BillType == BillType.PaperPayment) && (this.Config.AutoInvoicePaperCopy > 0))
                            {
                                copyNum = this.Config.AutoInvoicePaperCopy;
                            }

                            // Each copy is a separate print-last-copy command on the device, and
                            // each closes the port afterwards.
                            for (int i = 0; i < copyNum; i++)
                            {
                                this.PrintCopyLastBill();
                            }

                            return true;
                        }
                        else
                        {
                            throw ik.GetStateException();
                        }
                    }
                    // In training mode the receipt is not read back, so no bill number is set.
                    return true;
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Adds an optional buyer ID block and then the ESC e terminator. This is the last command
        /// of the fiscal receipt buffer.
        /// </summary>
        private void SendBillEnd(Bill bill)
        {
            List<byte> ekasaCommands = new List<byte>();
            string customerKod = bill?.CustomerData?.kod;
            // The pattern is anchored only at the start, so it needs 1 to 50 letters or digits at
            // the beginning. For example, "AB12-x" passes because "AB12" matches.
            if (!string.IsNullOrEmpty(customerKod) && bill?.CustomerData?.typKod > 0 && new System.Text.RegularExpressions.Regex("^[0-9a-zA-Z]{1,50}").IsMatch(bill?.CustomerData?.kod))
            {
                // zasialnie dient adresata ak je vyplneny
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'c');
                // The ID type is sent as one ASCII digit. For example, type 2 becomes the
                // character '2'.
                ekasaCommands.Add((byte)((int)bill.CustomerData.typKod + '0'));
                ekasaCommands.AddRange(customerKod.Select(x => (byte)x));
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'k');
            }
            // ESC e closes the command and, here, the whole receipt.
            ekasaCommands.Add(27);
            ekasaCommands.Add((byte)'e');
            Comm.SendBytes(ekasaCommands);
        }

        /// <summary>
        /// Konvertuje Dph na sekvenciu sadzby DPH pre FT5000
        /// </summary>
        /// <param name="dphValue"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public string ConvertDph(decimal dphValue, SaleItemTask task, Bill bill, BillItem billItem)
        {
            // Builds the tax sequence for an item: ESC, the slot digit, then three letters. The
            // slot is chosen by task, bill type, returnable flag and rate, in that order of
            // priority. For example, a normal item whose rate equals ModuleDph1, with a positive
            // price and no coupon, yields ESC "1NNN". A non-normal item at ModuleDph4 with a
            // negative price yields ESC "4ANN".
            int dphIndex = 0;
            // Normal sale items use slots 0, 1, 2, 3 and 7. Every other task uses 4, 5, 6, 8 and
            // 9.
            if (task == SaleItemTask.Normal)
            {
                // ak je bill.BillType rovne PaperPayment tak to znamena ze je to zalohova faktura
                if (bill.BillType == BillType.PaperPayment) dphIndex = 0;
                else if (billItem != null && billItem.ReturnableContainer)
                {
                    // Returnable containers go to slot 7 whatever their rate.
                    dphIndex = 7;
                }
                else if (dphValue == ModuleDph1)
                {
                    // Rates are compared in the order 1, 2, 3, and the first equal slot wins. With
                    // the defaults 19/0/0, a rate of 0 resolves to slot 2.
                    dphIndex = 1;
                }
                else if (dphValue == ModuleDph2)
                {
                    dphIndex = 2;
                }
                else if (dphValue == ModuleDph3)
                {
                    dphIndex = 3;
                }
                else
                {
                    // A rate missing from all three slots stops the receipt, so the device rates
                    // must be loaded before items are converted.
                    throw new ArgumentException("Ovladač nemá nastavenú hladinu DPH '" + dphValue + "%'.");
                }
            }
            else
            {
                // ak je bill.BillType rovne PaperPayment tak to znamena ze je to zalohova faktura
                if (bill.BillType == BillType.PaperPayment) dphIndex = 9;
                else if (billItem != null && billItem.ReturnableContainer)
                {
                    // In the non-normal group, returnable containers go to slot 8 and advance
                    // invoices to slot 9.
                    dphIndex = 8;
                }
                else if (dphValue == ModuleDph4)
                {
                    dphIndex = 4;
                }
                else if (dphValue == ModuleDph5)
                {
                    dphIndex = 5;
                }
                else if (dphValue == ModuleDph6)
                {
                    dphIndex = 6;
                }
                else
                {
                    // A rate missing from the non-normal slots also stops the receipt.
                    throw new ArgumentException("Ovladač nemá nastavenú hladinu DPH '" + dphValue + "%'.");
                }
            }

            // prvý parameter obsahuje číslo príslušného riadku s danou sadzbou v system tabuľke 3 
            string dphSequence = (char)27 + dphIndex.ToString();

            // Without an item, as for end-of-bill discounts, all three parameters are 'N'.
            if (billItem != null)
            {
                // druhý parameter je znak pre storno operáciu, A pre „vrátenie“, B pre „zľava“, C pre „odpočítaná záloha“, D pre „výmena poukazu“
                string secondParameter = AddCharForCanceled();
                // For a discount-type task, discount and surcharge items, and items whose attached
                // discount is of the Discount kind, get 'B', overriding the letter from
                // AddCharForCanceled.
                if (task != SaleItemTask.Normal && (billItem.ItemIsDiscount || billItem.ItemIsSurcharge ||
                    (billItem.DiscountItem?.discount != null && billItem.DiscountItem.specificationSale == SaleItemTask.Discount)))
                {
                    secondParameter = "B";
                }

                // Picks the letter in priority order: coupon 'D', then a negative price or
                // returnable container 'A', then a NegativeItem task 'C', otherwise 'N'.
                string AddCharForCanceled()
                {
                    if (!string.IsNullOrEmpty(billItem.CouponNo))
                    {
                        return "D";
                    }
                    else
                    {
                        if (billItem?.Price < 0 || billItem.ReturnableContainer)
                        {
                            return "A";
                        }
                        else
                        {
                            if (billItem.SpecificationSale == SaleItemTask.NegativeItem)
                            {
                                return "C";
                            }
                        }
                    }
                    return "N";
                }


                // The third parameter is always 'N' here.
                string thirdParameter = "N";
                // štvrtý parameter obsahuje bliţšiu identifikáciu oslobodenia od DPH
                string fourthParameter = "N";
                // An exemption letter is sent only for a zero rate with a stated exclusion reason.
                // Any other case, and reasons not listed in the switch, leave 'N'.
                if ((dphValue == 0) && (billItem != null) && (billItem.VATExcludeReason != VATExcludeType.None))
                {
                    switch (billItem.VATExcludeReason)
                    {
                        case VATExcludeType.PDP:
                            fourthParameter = "P";
                            break;
                        case VATExcludeType.OOD:
                            fourthParameter = "N";
                            break;
                        case VATExcludeType.CK:
                            fourthParameter = "K";
                            break;
                        case VATExcludeType.PT:
                            fourthParameter = "T";
                            break;
                        case VATExcludeType.UD:
                            fourthParameter = "U";
                            break;
                        case VATExcludeType.ZPS:
                            fourthParameter = "Z";
                            break;

                    }
                }

                // Joins ESC, the slot digit and the three letters, for example ESC "1ANP" (6
                // characters).
                dphSequence = dphSequence + secondParameter + thirdParameter + fourthParameter;
            }
            else
            {
                dphSequence += "NNN";
            }
            return dphSequence;
        }
        /// <summary>
        /// Metoda slúži na manuálne nastavenie sadzieb dph na tlačiarni
        /// </summary>
        /// <param name="dph1">DPH prvej sadzby</param>
        /// <param name="dph2">DPH druhej sadzby</param>
        /// <param name="dph3">DPH tretej sadzby</param>
        /// <param name="dph4">DPH štvrtej sadzby</param>
        /// <param name="dph5">DPH piatej sadzby</param>
        public void SetDphLevelManual(decimal dph1, decimal dph2, decimal dph3, decimal dph4, decimal dph5)
        {
            // The five values fill slots 1, 2, 3, 7 and 0 and their mirrors 4, 5, 6, 8 and 9, so
            // both task groups use the same rates.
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

            // Clearing the flag means the next SetDphLevelAutomatic call, including the ones made
            // by SendBill and TestDevice, reloads rates from the device and overwrites these
            // manual values.
            this.AutomaticDphIsSet = false;
        }

        /// <summary>
        /// Metoda sluzi na automaticke nastavenie sadzieb dph na tlaciarni
        /// </summary>
        /// <param name="hard">ak je parameter true, dochadza k novemu nacitaniu sadzieb dph</param>
        public void SetDphLevelAutomatic(bool hard)
        {
            // Without hard, rates already loaded are reused and no command is sent.
            if (AutomaticDphIsSet && !hard)
                return;

            // ReadDPH returns five rates, or throws a MessageException, in which case the slots
            // and the flag stay unchanged.
            decimal[] dph = ReadDPH();
            ModuleDph1 = dph[0];
            ModuleDph2 = dph[1];
            ModuleDph3 = dph[2];
            ModuleDph7 = dph[3];
            ModuleDph0 = dph[4];

            ModuleDph4 = dph[0];
            ModuleDph5 = dph[1];
            ModuleDph6 = dph[2];
            ModuleDph8 = dph[3];
            ModuleDph9 = dph[4];

            AutomaticDphIsSet = true;
        }

        /// <summary>
        /// Moves item discounts to per-rate totals printed at the end of the receipt. It runs only
        /// when discount items are sent and end-of-bill discounts are enabled. Each discounted
        /// item's undiscounted value and discount amount are added to the bucket for its tax rate,
        /// then its DiscountItem is cleared.
        /// </summary>
        private Bill ControlDiscountOnEndOfBill(Bill bill)
        {
            if (!Config.SendDiscountItem) return bill;
            if (!Config.DiscountOnEndOfBill) return bill;


            foreach (BillItem item in bill.BillItems)
            {
                if (item != null)
                {
                    // Items without a discount, or with a zero discount, keep their price and are
                    // not collected.
                    if (item.DiscountItem == null || item.DiscountItem.discount == null || item.DiscountItem.discount == 0) continue;
                    bool addDiscount = false;
                    // zistujem ci je v zozname zlavovych poloziek polozka s danou dph
                    for (int i = 0; i < bill.DiscountBill.Count; i++)
                    {
                        // Looks for an existing bucket with the same rate value, so every rate has
                        // at most one bucket created here.
                        if (bill.DiscountBill[i].dph.Value == item.Dph.Value)
                        {
                            addDiscount = true;
                        }
                    }

                    if (!addDiscount)
                    {// ak nebolo zaznamenane nastavenie novej dph zlavy nastavim
                        // A new bucket starts empty and is filled by the loop below.
                        bill.DiscountBill.Add(new Bill.Discount("", 0, 0, item.Dph, SaleItemTask.Discount));
                    }


                    // cyklus prepocitava v zlavach sumu

                    foreach (Bill.Discount discountItem in bill.DiscountBill)
                    {
                        if (discountItem.dph.Value == item.Dph.Value)
                        {
                            // Worked numbers: UnitPrice 9, discountCash 1 and Quantity 2 add 20 to
                            // the bucket total and 2 to its discount.
                            discountItem.Total += ((item.UnitPrice ?? 0) + (item.DiscountItem.discountCash ?? 0)) * (item.Quantity ?? 0);
                            discountItem.discountCash = discountItem.discountCash + (item.DiscountItem.discountCash * (item.Quantity ?? 0));
                        }

                    }

                    if (!Config.SendDiscountItemAsText)
                    {// ak zlavy neponechavam ako textove polozky  tak ovplivnim cenu na dokloadu
                        // When discounts are not sent as text, the item is sent at its
                        // undiscounted price, 10 each and 20 in the example, and the discount is
                        // taken off by the end-of-bill item.
                        item.UnitPrice = (item.UnitPrice ?? 0) + RoundNumber(item.DiscountItem.discountCash ?? 0, this.Config.DecimalsItemPrice);
                        item.Price = (item.UnitPrice * item.Quantity) ?? 0;
                    }
                    // Clearing the item's discount stops SendBillItems from sending a per-item
                    // discount as well.
                    item.DiscountItem = null;
                }
            }

            decimal totalSumPrice = 0, totalSumDiscount = 0, discount = 0;

            // cyklus sumuje celkovu zlavu z pouzitych zlavovych poloziek na konci uctenky
            foreach (Bill.Discount discountItem in bill.DiscountBill)
            {
                // A bucket with zero total gets 0 % and avoids division by zero.
                if (discountItem.Total == 0)
                {
                    discountItem.discount = 0;
                }
                else
                {
                    // Discount as a percentage of the undiscounted total: 2 / (20 / 100) = 10 %.
                    discountItem.discount = discountItem.discountCash / (discountItem.Total / 100);
                }
                // The percentage is shown with trailing zeros removed, so 10.00 prints as "10".
                discountItem.text = "Celkova zlava" + (Config.DiscountShowPercentage ? " " + GetFormatNumber(discountItem.discount ?? 0, 2, false) + "%:" : ":");

                totalSumPrice += discountItem.Total;
                totalSumDiscount += discountItem.discountCash ?? 0;
            }

            if (totalSumPrice == 0)
            {
                discount = 0;
            }
            else
            {
                // Overall percentage across all buckets, computed the same way as per bucket.
                discount = totalSumDiscount / (totalSumPrice / 100);
            }

            string outPriceText = GetFormatNumber(totalSumPrice, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol;
            int lineLength = FontAttribute.GetLineLength(bill.EndDiscountFontAtt, NormalFontLineLength, AlternativeFontLineLength, Config.PrinterConfig.DisableFormating);
            // Right-aligns the amount on the line. For a 40-character line and "20.00 EUR" (9
            // characters), the label is padded to 31 characters.
            outPriceText = "Cena bez zlavy:".PadRight(lineLength - outPriceText.Length, ' ') + outPriceText;
            // In text mode, the summary is appended under the last item as plain lines, and the
            // buckets are then emptied so that SendBillItems sends no fiscal discount items for
            // them.
            if (Config.SendDiscountItemAsText && discount != 0)
            {
                string[] textOut = {
                                    "- - - - - - - - - - - - - - - - - - - - ",
                                    (Config.DiscountText + (Config.DiscountShowPercentage ? " " + GetFormatNumber(discount, 2, false) + "%:" : "")).PadRight(lineLength - (GetFormatNumber(totalSumDiscount, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol).Length, ' ') + GetFormatNumber(totalSumDiscount, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol
                                   };

                // Adds the dash line and the price line, then a CRLF and the discount line, to
                // whatever text the last item already had.
                bill.BillItems[bill.BillItems.Count - 1].TextUnderItem = bill.BillItems[bill.BillItems.Count - 1].TextUnderItem + textOut[0] + outPriceText + CRLF + textOut[1];
                bill.DiscountBill = new List<Bill.Discount>();
            }
            return bill;
        }

        private void SendBillStart(Bill bill, string documentLink = null)
        {
            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction("Sending bill title 1");
            }

            // smernica pre zasielanie prikazov je Beginning of bill 

            List<byte> ekasaCommands = new List<byte>() { 27 };
            if (bill.BillType == BillType.PaperPayment)
            {
                ekasaCommands.Add((byte)'B');
                if (documentLink != null)
                {
                    // Byte 94 is '^', so this block has the same ^x...^k shape as the e-mail block
                    // below.
                    ekasaCommands.Add(94);
                    ekasaCommands.Add((byte)'I');
                    // Characters are cast straight to bytes, so any character above 255 loses its
                    // high byte.
                    ekasaCommands.AddRange(documentLink.Select(x => (byte)x));
                    ekasaCommands.Add(94);
                    ekasaCommands.Add((byte)'k');
                }
            }
            else
            {
                ekasaCommands.Add((byte)'b');
            }

            string email = bill?.EKasaData?.email;
            // With an e-mail address the ^e block is sent; without one, ^t is sent instead.
            if (!string.IsNullOrEmpty(email))
            {
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'e');
                ekasaCommands.AddRange(email.Select(x => (byte)x));
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'k');
            }
            else
            {
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'t');
            }

            // paragon
            string fiscalCashier = bill?.EKasaData?.cisloParagon;
            DateTime? fiscalCashierDate = bill?.EKasaData?.datumParagon;
            // A paragon block needs both a number and a date; with only one of them nothing is
            // sent.
            if (!string.IsNullOrEmpty(fiscalCashier) && fiscalCashierDate != null)
            {
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'P');
                // Timestamp as yyyyMMddHHmmss, followed directly by the paragon number padded to 5
                // digits. For example, number 42 is sent as "00042".
                ekasaCommands.AddRange(fiscalCashierDate?.ToString("yyyyMMddHHmmss").Select(x => (byte)x));
                // cislo paragonu 
                ekasaCommands.AddRange(fiscalCashier.PadLeft(5, '0').Select(x => (byte)x));
                ekasaCommands.Add((byte)'^');
                ekasaCommands.Add((byte)'k');
            }

            // Sent into the buffer opened by SendBill, before the banner text.
            Comm.SendBytes(ekasaCommands);

            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction("Sending bill title2");
            }

            // Banner lines are sent as plain text lines inside the fiscal receipt.
            this.SendText(bill.BannerLines, false, false);
        }

        /// <summary>
        /// Sends each fiscal item with its tax sequence, any separate discount line and separator
        /// lines, stopping at the first TotalSumar marker. It then sends end-of-bill discount
        /// buckets and the total with payments. orderOutPrice adds up item prices minus the
        /// discounts sent, which gives the total handed to SendTotalSum.
        /// </summary>
        private void SendBillItems(Bill bill)
        {
            int quantityFormat = 1;
            int start = 20;
            int end = 75;

            int tlacPolInc = bill.BillItems.Count;

            // Progress runs from 20 toward 75 in integer steps. With 10 items the step is 55 / 10
            // = 5, so the third item reports 35. With 100 items the step is 0 and progress stays
            // at 20 until it is set to 75.
            int incRange = (tlacPolInc != 0) ? ((end - start) / tlacPolInc) : (end - start);

            decimal orderOutPrice = 0;
            string currencySymbol = bill.PrimaryCurrencySymbol;
            int incProgres = 0;
            foreach (BillItem item in bill.BillItems)
            {
                if (item != null)
                {
                    incProgres += 1; 
                    this.OnShowProgress(start + (incRange * incProgres));

                    // Everything from the marker on is sent later by SendBill as text after the
                    // total.
                    if (item.ItemType == ItemType.TotalSumar) break;


                    // Text and other non-normal items go out as formatted text and do not add to
                    // the total.
                    if (item.ItemType != ItemType.Normal)
                    {
                        this.SendBillTextItem(bill, item);
                        continue;
                    }


                    string name = item.Name;
                    // The code is put before the name only when it is printed and not on a line of
                    // its own.
                    if (!string.IsNullOrEmpty(item.Code) && this.Config.PrintCodeGoods && !this.Config.PrintCodeAlone)
                    {
                        name = item.Code + ", " + item.Name;
                    }


                    // Items with no name and no code are skipped entirely and do not count toward
                    // the total.
                    if (string.IsNullOrEmpty(name)) continue;


                    string lineUnderItem = item.TextUnderItem;
                    string discountText = "";
                    // A missing rate stops the receipt, because the module needs a tax sequence
                    // for every item.
                    if (!item.Dph.HasValue)
                    {
                        throw new MessageException(string.Format("Položka '{0}' nemá definovanú hladinu DPH. Nie je možné pokračovať.", item.Name), TraceEventType.Error);
                    }
                    // The tax sequence is computed before the Storno-to-NegativeItem change below,
                    // so a returned container still gets the non-normal slot 8 and the letter 'A'.
                    string dphIndex = ConvertDph(item.Dph.Value.Value, item.SpecificationSale, bill, item);

                    // After this change the returned container takes the NegativeItem branch
                    // further down, with positive unit price and quantity.
                    if (item.SpecificationSale == SaleItemTask.Storno && item.ReturnableContainer)
                    {// ak je polozkou vratna polozka tak sa chova ako kladna
                        item.SpecificationSale = SaleItemTask.NegativeItem;
                    }
                    decimal qenatity = item.Quantity ?? 0;
                    string unit = item.UnitText;

                    // itemPrice1 keeps the rounded discounted price for the discount difference
                    // computed below.
                    decimal itemPrice = RoundNumber(item.Price ?? 0, Config.DecimalsPrice);
                    decimal itemPrice1 = itemPrice;

                    decimal unitPrice = item.UnitPrice ?? 0;
                    decimal discount = 0;
                    // The discount is computed only when discounts are sent, the item has a
                    // positive quantity, and the discount percentage and amount are both positive.
                    if (this.Config.SendDiscountItem && (item.DiscountItem != null) && item.Quantity != null && (item.DiscountItem.discount != null) && item.DiscountItem.dph.HasValue && (item.Quantity > 0) && (item.DiscountItem.discount > 0) && (item.DiscountItem.discountCash > 0))
                    {
                        decimal unitPrice2 = unitPrice + RoundNumber(item.DiscountItem.discountCash ?? 0, Config.DecimalsItemPrice);
                        decimal itemPrice2 = unitPrice2 * (item.Quantity ?? 0);
                        // Worked numbers: unit 9, discountCash 1 and quantity 2 give unitPrice2 10
                        // and itemPrice2 20. The discount is 20 - 18 = 2.
                        discount = RoundNumber(itemPrice2, Config.DecimalsPrice) - RoundNumber(itemPrice1, Config.DecimalsPrice);
                        // In item mode the item is sent at the undiscounted price and the discount
                        // is sent as its own item below. In text mode the item keeps its
                        // discounted price.
                        if (!this.Config.SendDiscountItemAsText)
                        {
                            unitPrice = unitPrice2;
                            itemPrice = itemPrice2;
                        }
                    }

                    // zasielanie zlavy
                    if ((item.DiscountItem != null) && (item.DiscountItem.discount != null) && (item.DiscountItem.discount != 0) && (discount != 0))
                    {
                        // A text version of the discount is built only in text mode when discounts
                        // are not collected at the end of the bill.
                        if ((!this.Config.SendDiscountItem) || (this.Config.SendDiscountItem && this.Config.SendDiscountItemAsText))
                        {
                            if (this.Config.SendDiscountItem && this.Config.SendDiscountItemAsText && !this.Config.DiscountOnEndOfBill)
                            {
                                // Width depends on the discount font, so the amount lines up with
                                // the right margin.
                                int length = FontAttribute.GetLineLength(item.DiscountItemFontAtt, this.NormalFontLineLength, this.AlternativeFontLineLength, this.Config.PrinterConfig.DisableFormating);
                                string txt2 = "  " + this.Config.DiscountText;
                                if (this.Config.DiscountShowPercentage)
                                {
                                    if (txt2[txt2.Length - 1] != ' ') txt2 += " ";
                                    txt2 += GetFormatNumber(item.DiscountItem.discount ?? 0, 2, false) + "%";
                                }

                                string val = GetFormatNumber(Math.Abs(discount), Config.DecimalsItemPriceShow);

                                // Right-aligns the absolute discount. On a 40-character line,
                                // "2.00" gets a 36-character label.
                                txt2 = txt2.PadRight(length - val.Length, ' ') + val;
                                if (discountText.Length == 0)
                                {
                                    discountText = txt2;
                                }
                                else
                                {
                                    if (discountText.Length % length != 0)
                                    {
                                        discountText = discountText.PadRight(length - (discountText.Length % length), ' ') + txt2;
                                    }
                                    else
                                    {
                                        discountText = discountText + txt2;
                                    }
                                }
                            }
                        }
                    }

                    string amount1 = GetFormatNumber(itemPrice, Config.DecimalsItemPriceShow);
                    string cost1 = GetFormatNumber(unitPrice, Config.DecimalsPriceShow);
                    string textCode = item.Code;
                    string smallDiscount = "";
                    // When the discount is sent as a separate item, the text under the item moves
                    // beneath the discount line instead.
                    if (this.Config.SendDiscountItem && !this.Config.SendDiscountItemAsText)
                    {
                        if ((item.DiscountItem != null) && (item.DiscountItem.discount != null) && (item.DiscountItem.discount != 0))
                        {
                            smallDiscount = lineUnderItem;
                            lineUnderItem = "";
                        }
                    }
                    FontAttribute fontAtt = item.FontAtt;
                    FontAttribute variableFont = (FontAttribute)item.FontAtt.Clone();
                    bool underLineLastLine = false;
                    bool underLineDiscountLine = false;

                    // A separator is requested but no character is given, so an underline is used
                    // instead. It goes on the discount line when one follows the item, otherwise
                    // on the item's own last line.
                    if (item.SeparateItemFromNextItem && string.IsNullOrEmpty(item.SeparatorChar))
                    {
                        if (item.DiscountItem != null && item.DiscountItem.discount != null && item.DiscountItem.discount != 0 && discount != 0 && this.Config.SendDiscountItem && !this.Config.SendDiscountItemAsText)
                        {
                            underLineDiscountLine = true;
                        }
                        else
                        {
                            underLineLastLine = true;
                        }
                    }


                    // Discount items are sent on one line with negated quantity and the line
                    // amount as their unit price.
                    if ((item.SpecificationSale == SaleItemTask.Discount) || (item.ItemIsDiscount))
                    {
                        SendItem(textCode, name, amount1, -qenatity, unit, dphIndex, amount1, currencySymbol, false, "", lineUnderItem, bill.BillType, PrintMode.OneLine, item, fontAtt, underLineLastLine);
                    }
                    else if (item.ItemIsSurcharge)
                    {
                        SendItem(textCode, name, amount1, -qenatity, unit, dphIndex, amount1, currencySymbol, false, discountText, lineUnderItem, bill.BillType, PrintMode.OneLine, item, fontAtt, underLineLastLine);
                    }
                    else if (item.SpecificationSale == SaleItemTask.Normal)
                    {
                        SendItem(textCode, name, cost1, qenatity, unit, dphIndex, amount1, currencySymbol, false, discountText, lineUnderItem, bill.BillType, Config.PrintMode, item, fontAtt, underLineLastLine);
                    }
                    else if (item.SpecificationSale == SaleItemTask.Storno) // fiskalna polozka storna
                    {
                        // Storno items are sent with negated unit price and negated quantity.
                        decimal dd = -unitPrice;
                        SendItem(textCode, name, GetFormatNumber(dd, Config.DecimalsItemPriceShow), -qenatity, unit, dphIndex, amount1, currencySymbol, false, discountText, lineUnderItem, bill.BillType, Config.PrintMode, item, fontAtt, underLineLastLine);
                    }
                    else if (item.SpecificationSale == SaleItemTask.NegativeItem)
                    {
                        // NegativeItem, including returned containers switched above, is sent with
                        // the unit price and quantity as they are.
                        SendItem(textCode, name, cost1, qenatity, unit, dphIndex, amount1, currencySymbol, false, discountText, lineUnderItem, bill.BillType, Config.PrintMode, item, fontAtt, underLineLastLine);
                    }

                    if ((item.DiscountItem != null) && (item.DiscountItem.discount != null) && (item.DiscountItem.discount != 0) && (discount != 0))
                    {
                        if ((this.Config.SendDiscountItem) && (!this.Config.SendDiscountItemAsText))
                        {
                            // The discount line uses the discount's own rate when it has one,
                            // otherwise the item's rate. In both cases the non-normal slot group
                            // is used.
                            discountText = item.DiscountItem.dph.HasValue ? ConvertDph(item.DiscountItem.dph.Value ?? item.Dph.Value ?? 0, SaleItemTask.Discount, bill, item) : ConvertDph(item.Dph.Value ?? 0, SaleItemTask.Discount, bill, item);
                            // The amount is always negative, whatever the sign of the computed
                            // difference.
                            string amountDiscount = GetFormatNumber(-Math.Abs(discount), Config.DecimalsItemPriceShow);
                            string txt = "   Zľava  ";
                            if (Config.DiscountShowPercentage)
                            {
                                if (txt[txt.Length - 1] != ' ') txt += " ";
                                txt = txt + GetFormatNumber(item.DiscountItem.discount ?? 0, 2, false) + "%";
                            }
                            // The quantity is 1, and the discount amount serves as both unit price
                            // and line price.
                            SendItem("", txt, amountDiscount, quantityFormat, "", discountText, amountDiscount, currencySymbol, true, "", smallDiscount, bill.BillType, Config.PrintMode, item, item.DiscountItemFontAtt, underLineDiscountLine);
                            // The discount is taken off here because itemPrice, added just below,
                            // is the undiscounted price in item mode.
                            orderOutPrice -= discount;
                        }
                    }
                    orderOutPrice = orderOutPrice + itemPrice;
                    // A non-empty separator fills one whole line with its first character, using
                    // the item font's line length.
                    if (!string.IsNullOrEmpty(item.SeparatorChar))
                    {
                        int length1 = FontAttribute.GetLineLength(item.FontAtt, NormalFontLineLength, AlternativeFontLineLength, Config.PrinterConfig.DisableFormating);
                        string txt = "".PadLeft(length1, item.SeparatorChar[0]);
                        SendText(txt, item.FontAtt, false);
                    }
                }
            }
            this.OnShowProgress(75);

            bool titleDiscountWrite = false;
            // Each end-of-bill bucket with a nonzero discount becomes a fiscal discount item in
            // the non-normal slot for its rate. This happens only when discounts are sent as items
            // and not as text.
            foreach (Bill.Discount discount in bill.DiscountBill)
            {
                if ((discount != null) && (discount.discount != 0) && (this.Config.SendDiscountItem) && (!this.Config.SendDiscountItemAsText))
                {
                    string discountDph = ConvertDph(discount.dph.Value ?? 0, SaleItemTask.Discount, bill, null);
                    decimal discountVal = discount.discountCash ?? 0;
                    string discountVal1 = GetFormatNumber(discountVal, Config.DecimalsItemPriceShow);

                    // The dash line and "Cena bez zlavy" total are printed once, before the first
                    // bucket. The total is the sum of all bucket totals.
                    if (!titleDiscountWrite)
                    {
                        decimal allDiscounts = bill.DiscountBill.Select(x=>x.Total).Sum();
                        string outPriceText = GetFormatNumber(allDiscounts, Config.DecimalsItemPriceShow) + " " + bill.PrimaryCurrencySymbol;
                        int lineLength2 = FontAttribute.GetLineLength((FontAttribute)0, NormalFontLineLength, AlternativeFontLineLength, Config.PrinterConfig.DisableFormating);
                        outPriceText = "Cena bez zlavy:".PadRight(lineLength2 - outPriceText.Length, ' ') + outPriceText;

                        Comm.SendLine("- - - - - - - - - - - - - - - - - - - - ");
                        Comm.SendLine(outPriceText);
                        titleDiscountWrite = true;
                    }

                    // The DPH label before the discount item can be hidden through config.
                    string discountText = this.Config.HideDPHTitleOnDiscount ? "" : "DPH:";

                    // No quantity or unit price is passed, so the quantity formats as zero and
                    // only the line price carries the amount.
                    SendItem("", discount.text, "", null, "", discountDph, discountVal1, bill.PrimaryCurrencySymbol, true, "", "", bill.BillType, Config.PrintMode, null, null, false, discountText);
                    orderOutPrice -= discount.discountCash ?? 0;
                }
            }
            this.OnShowProgress(78);

            // The total passed is the net sum of items after discounts, which the module compares
            // with its own sum.
            this.SendTotalSum(orderOutPrice, bill);
        }

        /// <summary>
        /// Odosiela textovu polozku 
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="item"></param>
        private void SendBillTextItem(Bill bill, BillItem item)
        {
            // Reuses the bill's text layout for a single item and sends each resulting line with
            // its font prefix.
            List<BillItem> itms = new List<BillItem>();
            itms.Add(item);
            foreach(var txtItm in Bill.ToStringList(itms, this.DefaultFormatSettings(bill.TotalInfo), (List<Bill.Payment>)null)) this.SendText(txtItm.Text, txtItm.TextFontAtt, false);            
        }

        /// <summary>
        /// Odosiela polozku na tlac
        /// </summary>
        /// <param name="code"></param>
        /// <param name="name">hlavny text</param>
        /// <param name="unitPrice">maloobchodna cena za kus</param>
        /// <param name="quantityDec">mnozstvo</param>
        /// <param name="unit">merna jednotka</param>
        /// <param name="dphSequence">sekvencia sadzby DPH</param>
        /// <param name="price">cena riadku</param>
        /// <param name="currency">symbol meny</param>
        /// <param name="itIsDiscount">ci ide o zlavu</param>
        /// <param name="discountText">text zlavy</param>
        /// <param name="textUnderItem">text pod polozkou</param>
        /// <param name="billType">typ dokladu</param>
        /// <param name="printMode">mod tlace</param>
        private void SendItem(string code, string name, string unitPrice, decimal? quantityDec, string unit, string dphSequence, string price, string currency, bool itIsDiscount, string discountText, string textUnderItem, BillType billType, PrintMode printMode, BillItem billItem, FontAttribute fontAtt, bool underLineLastLine, string dphTitle = null)
        {
            // Sends one item as a series of ^x...^k fields: name (^D), quantity (^Q), unit (^M)
            // and unit price (^J), then an optional canceled-document link (^R). Next comes the
            // tax sequence with the line price, then an optional VAT link (^S) and coupon (^V),
            // and finally the text under the item.
            if (name == null)
            {
                name = "";
            }
            if (unitPrice == null)
            {
                unitPrice = "";
            }
            if (price == null)
            {
                price = "";
            }

            // Trailing zeros are stripped when the unit text is printed. For example, with 3
            // decimals a quantity of 2 becomes "2" when PrintUnitText is set and "2.000" when it
            // is not.
            string amount = GetFormatNumber(quantityDec ?? 0, Config.DecimalsQuantityShow, !this.Config.PrintUnitText);

            int itemLength = FontAttribute.GetLineLength(fontAtt, NormalFontLineLength, AlternativeFontLineLength, Config.PrinterConfig.DisableFormating);

            if (unit == null)
            {
                unit = "";
            }

            if (this.Config.PrintCodeGoods && !string.IsNullOrEmpty(code))
            {
                name = code + " " + name;
            }
            // Names are cut to 120 characters before sending.
            if (name.Length > 120) name = name.Substring(0, 120);
            // The name field ends with CRLF, unlike the following fields.
            Comm.SendBytes("^D" + name + "^k\r\n");
            Comm.SendBytes("^Q" + amount + "^k");
            Comm.SendBytes("^M" + unit + "^k");
            Comm.SendBytes("^J" + unitPrice + "^k");

            if (!string.IsNullOrEmpty(billItem?.CanceledLink))
            {
                Comm.SendBytes("^R" + (billItem)?.CanceledLink + "^k");
            }

            // The tax sequence and the price, separated by a space, complete the item line.
            Comm.SendBytes(dphSequence + " " + price + CRLF);

            if (!string.IsNullOrEmpty(billItem?.VATLink))
            {
                // The link type is sent as '1' for a DIC and '2' for any other ID type.
                Comm.SendBytes("^S" + ((billItem)?.VATLinkType == CustomerIDType.DIC ? "1" : "2") + (billItem)?.VATLink + "^k");
            }

            if (!string.IsNullOrEmpty(billItem?.CouponNo))
            {
                Comm.SendBytes("^V" + billItem.CouponNo + "^k\r\n");
            }

            // Text under an item uses the item's text-under font, or the passed font when no item
            // is given. The underline flag is set on that attribute object before sending.
            if (!string.IsNullOrEmpty(textUnderItem))
            {
                FontAttribute tufa = billItem != null ? billItem.TextUnderItemFontAtt : fontAtt;
                if (underLineLastLine)
                {
                    tufa.Underline = true;
                }

                SendText(textUnderItem, tufa, false);
            }

        }

        /// <summary>
        /// Odosle celkovu sumu na tlaciaren fiskalyneho modulu
        /// </summary>
        /// <param name="sum">suma v mene bill.PrimaryCurrencySymbol</param>
        /// <param name="bill">vsetky potrebne informacie k platbe</param>
        private void SendTotalSum(decimal sum, Bill bill)
        {
            // Sends ESC k with the total, then the payments. Payments with no medium or a zero
            // value are dropped. When the payments do not add up to the total, the difference is
            // put on a CashBack payment.
            Comm.SendBytes("\x1bk" + GetFormatNumber(sum, this.Config.DecimalsItemPriceShow) + "\r\n");

            // ToList creates a new list, so a CashBack payment added below does not appear in
            // bill.Payments.
            List<Bill.Payment> payments = bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.None && x.PaymentValue != 0).ToList();

            if (payments.Count > 0)
            {
                decimal allPayments = payments.Sum(x => x.PaymentValue);

                // Worked numbers: total 18 and cash 20 give a difference of -2. An existing
                // CashBack entry is adjusted in place by that amount; otherwise a new one with
                // value -2 is added.
                if (allPayments != sum)
                {
                    Bill.Payment retrunMoney = payments.Where(x => x.MediumOfPayment == MediumOfPayment.CashBack).FirstOrDefault();

                    if (retrunMoney == null)
                    {
                        retrunMoney = new Bill.Payment()
                        {
                            MediumOfPayment = MediumOfPayment.CashBack,
                            OrderNo = 1,
                            CurrencySymbol = GlobalGalviren.PrimaryCurrencySymbol,
                            PaymentValue = 0
                        };
                        payments.Add(retrunMoney);

                    }
                    retrunMoney.PaymentValue = retrunMoney.PaymentValue + (sum - allPayments);
                }
            }

            decimal payed = 0;
            // Payments are sent in list order, with any new CashBack entry last.
            foreach (Bill.Payment pay in payments)
            {
                if (pay.MediumOfPayment != MediumOfPayment.None && pay.PaymentValue != 0)
                {
                    SendMediumOfPayment(pay.MediumOfPayment, pay.PaymentValue, pay.CurrencySymbol, ref payed, sum, pay);
                }
            }
        }

        /// <summary>
        /// Posle na tlaciaren fiskalneho modulu informacie k platbe
        /// </summary>
        /// <param name="mediumOfPayment">druh platby</param>
        /// <param name="paidSum">uhradena suma v mene BillPrimaryCurrencySymbol</param>
        /// <param name="currencySymbol">symbol meny</param>
        /// <param name="payed">co uz bolo zaplatene</param>
        /// <param name="totalSum">co sa ma zaplatiť</param>
        private void SendMediumOfPayment(MediumOfPayment mediumOfPayment, decimal paidSum, string currencySymbol, ref decimal payed, decimal totalSum, Bill.Payment paymentDefinition)
        {
            // Sends ESC P with the module's payment number, then the amount and a newline. Zero
            // amounts send nothing.
            if (paidSum == 0) return;
            Comm.SendBytes("\x1bP" + GetPaymentId(mediumOfPayment, false));
            string quantity = GetFormatNumber(paidSum, this.Config.DecimalsPaymentShow);
            Comm.SendBytes(quantity + "\r\n");
            Comm.SendNewLine();
            // Running sum of the amounts sent, returned to the caller through the ref parameter.
            payed += paidSum;
        }

        #endregion


        /// <summary>
        /// Zisti ID platobneho prostriedku pre modul
        /// </summary>
        /// <param name="mop">mod platby</param>
        /// <param name="throwEx">ci ma vyhadzovat chybu</param>
        /// <returns></returns>
        private int GetPaymentId(MediumOfPayment? mop, bool throwEx)
        {
            // Maps a payment medium to the module's payment number. Cash, null and unknown media
            // map to 1, card to 2, meal ticket to 3 and cheque to 4. CashBack and Partial use
            // their configured numbers when positive, otherwise 1 and 6.
            int id = -1;
            if (mop == null)
            {
                id = 1;
            }
            else if (mop == MediumOfPayment.Cash)
            {
                id = 1;
            }
            else if (mop == MediumOfPayment.CashBack)
            {
                // A configured value of zero or less is ignored and the default is used.
                if ((this.Config.PaymentCashBackNo != null) && (this.Config.PaymentCashBackNo.Value > 0))
                {
                    id = (int)this.Config.PaymentCashBackNo;
                }
                else
                {
                    id = 1;
                }
            }
            else if (mop == MediumOfPayment.CreditCard)
            {
                id = 2;
            }
            else if (mop == MediumOfPayment.EatTicket)
            {
                id = 3;
            }
            else if (mop == MediumOfPayment.Cheque)
            {
                id = 4;
            }
            else if (mop == MediumOfPayment.Partial)
            {

                if ((this.Config.PaymentPartialNo != null) && (this.Config.PaymentPartialNo.Value > 0))
                {
                    id = (int)this.Config.PaymentPartialNo;
                }
                else
                {
                    id = 6;
                }
            }
            else
            {
                id = 1;
            }
            // Every branch above sets a positive id, so this check does not throw for the media
            // handled here.
            if ((id < 0) & throwEx)
            {
                throw new MessageException("Zariadenie nepodporuje použité platidlo.", TraceEventType.Error);
            }
            return id;
        }
        #region Read and write

        /// <summary>
        /// Nacitanie denneho celkoveho prehladu z fiskalnej tlaciarne
        /// </summary>
        /// <returns>denny report</returns>
        public DayReportInfo DayReport()
        {
            // Prints the day (Z) report rather than its copy.
            return DayReport(false);
        }

        /// <summary>
        /// Nacitanie mesacneho celkoveho prehladu z fiskalnej tlaciarne
        /// </summary>
        /// <returns>mesacny report</returns>
        public MonthReportInfo MonthReport()
        {
            // Sends ESC m ESC e and reports success without reading a reply from the module.
            Connect();
            try
            {
                Comm.SendBytes(27, (int)'m', 27, (int)'e');
                return new MonthReportInfo() { ReportPrinted = true };
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Prints a new month report and always returns true.
        /// </summary>
        public bool CopyLastMonthReport()
        {
            this.MonthReport();
            return true;
        }
        public bool CopyDayReport()
        {
            this.DayReport(true);
            return true;
        }

        /// <summary>
        /// Tlac Z prehladu alebo jeho kopie
        /// </summary>
        /// <param name="copy">ci sa ma tlacit kopia</param>
        /// <returns></returns>
        public DayReportInfo DayReport(bool copy)
        {
            // ESC D prints a copy of the day report and returns null. ESC d prints a new one, and
            // its info is filled locally.
            Connect();
            try
            {
                if (copy)
                {
                    Comm.SendBytes(27, (int)'D', 27, (int)'e');
                    return null;
                }
                DayReportInfo info = new DayReportInfo();
                Comm.SendBytes(27, (int)'d', 27, (int)'e');
                // The report number is the local day of year, not a value read from the module.
                // For example, the 35th day of the year gives 35.
                info.ReportNo = DateTime.Now.DayOfYear;
                info.ReportPrinted = true;
                return info;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Info o stave (CHDU) zaplnenosti velkokapacitnej pamätia a pamatia pre binarny dennik. 
        /// </summary>
        /// <returns></returns>
        public JournalStateInfo GetJournalMemoryState()
        {
            // Returns fixed values of 100 without asking the module.
            return new JournalStateInfo()
            {
                TextMemoryState = 100,
                BinaryMemoryState = 100,
                Message = ""
            };
        }
        /// <summary>
        /// ak nie je zariadenie v mode fiscal tak vyhodi MessageException s upozornenim pre obsluhu
        /// </summary>
        /// <exception cref="MessageException">Prikaz nie je v tréningovom režime povolený.</exception> 
        private void ControlTestModeThrowEx()
        {
            // Blocks commands that are only allowed in fiscal sale mode.
            if (this.Config.SaleMode != FT5000SaleMode.Fiscal)
                throw new MessageException("Príkaz nie je v tréningovom režime povolený.", TraceEventType.Warning);
        }

        /// <summary>
        /// Tlac X prehladu
        /// </summary>
        public bool XReport()
        {
            // Sends ESC x ESC e for the X report and does not read a reply.
            Connect();
            try
            {
                Comm.SendBytes(27, (int)'x', 27, (int)'e');
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Realizuje tlač kópie dokladu podľa dátumu a čísla dokladu.
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="date"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        /// <exception cref="MessageException">Doklad sa podľa zadaných hodnôt nenašiel.</exception>        
        public bool PrintCopyDocument(DocumentType documentType, DateTime date, int billNo)
        {
            // Prints a stored document copy. The command is ESC C, an optional D for a day report,
            // the date as yyyyMMdd, the bill number padded to 5 digits for bills, then CR and ESC
            // e. It then checks the first reply byte and finishes with TestDevice.
            Connect();
            try
            {
                OnShowProgress(18);

                //sekvencia prikazov pre tlac kopie dokladu: ESC C [D] <rok><mesiac><den>[<cislo>] CR ESC e
                List<int> printCopyDataCommand = new List<int> { 27, (int)'C' };
                if (documentType == DocumentType.DayReport)
                {
                    printCopyDataCommand.Add('D');
                }
                printCopyDataCommand.AddRange(date.ToString("yyyy").Select(x => (int)x));
                printCopyDataCommand.AddRange(date.ToString("MM").Select(x => (int)x));
                printCopyDataCommand.AddRange(date.ToString("dd").Select(x => (int)x));
                if (documentType == DocumentType.Bill)
                {
                    // The bill number is padded to five digits, so 42 becomes "00042".
                    printCopyDataCommand.AddRange(billNo.ToString().PadLeft(5, '0').Select(x => (int)x));
                }

                printCopyDataCommand.Add(13);
                printCopyDataCommand.Add(27);
                printCopyDataCommand.Add((int)'e');

                // Stale bytes are dropped first, so the reply read next belongs to this command.
                Comm.ClearButffer();
                Comm.SendBytes(printCopyDataCommand.ToArray());
                byte[] retValue = Comm.ReceiveByte(0, false, true);
                // A first reply byte of 21 is treated as "document not found".
                if (retValue[0] == 21)
                {
                    throw new MessageException("Doklad sa podľa zadaných hodnôt nenašiel.", TraceEventType.Error);
                }
                OnShowProgress(25);
                OnShowProgress(80);
                // TestDevice closes the port in its own finally block, before the outer finally
                // closes it again.
                this.TestDevice(0);
                return true;
            }
            finally
            {
                OnShowProgress(90);
                Disconnect();
            }
        }


        /// <summary>
        /// tlac kopie posledneho dokladu
        /// </summary>
        public void PrintCopyLastBill()
        {
            // ESC c ESC e tells the module to reprint the last receipt.
            Connect();
            try
            {
                Comm.SendBytes(27, (int)'c', 27, (int)'e');
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Byte 17 (DC1) selects the online status query in ReadOnlineStatus.
        /// </summary>
        static byte DC1 = (byte)17;

        /// <summary>
        /// Metoda sluzi na otvorenie zasuvky
        /// </summary>
        /// <returns>Vysledok otvorenia zasuvky</returns>
        public bool OpenCashDrawer()
        {
            // The drawer is opened either by the module itself or through its printer, as
            // configured. Any other connection type returns false without sending anything.
            Connect();
            try
            {
                if (this.Config.CashDrawerConnection == CashDrawerConnection.Device)
                {
                    OpenCashDrawerFT5000();
                }
                else if (this.Config.CashDrawerConnection == CashDrawerConnection.Printer)
                {
                    OpenCashDrawerPrinter();
                }
                else
                {
                    return false;
                }
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        private bool OpenCashDrawerFT5000()
        {
            Comm.SendBytes(27, (int)'o', 27, (int)'e');
            return true;
        }

        /// <summary>
        /// Wraps the configured byte list as ESC F, the bytes, then 3. An empty setting sends
        /// nothing.
        /// </summary>
        private void OpenCashDrawerPrinter()
        {
            if (string.IsNullOrEmpty(ToolsLocal.TrimOrDefault(this.Config.PrinterConfig.OpenDrawerSequence))) return;

            // Values that do not parse become 0. For example, "27,112,0" gives 27, 'F', 27, 112,
            // 0, 3 after the insertions below.
            List<int> openDrawerSequence = ToolsLocal.SplitToString(this.Config.PrinterConfig.OpenDrawerSequence, ";", ",").Select(x => (int)x.ToInt(0)).ToList();
            openDrawerSequence.Insert(0, (int)'F');
            openDrawerSequence.Insert(0, 27);
            openDrawerSequence.Add(3);
            Comm.SendBytes(openDrawerSequence.ToArray());
        }
        #endregion

        #region Nezaradene / low

        /// <summary>
        /// Sends ESC i ESC e and decodes the reply with the system default code page. A missing
        /// reply gives an empty string.
        /// </summary>
        private string lowGetFirmwareInfo()
        {
            Comm.ClearButffer();
            Comm.SendBytes(27, (int)'i', 27, (int)'e');
            byte[] ret = Comm.ReceiveByte(8, false, false);
            if (ret == null) return "";
            return System.Text.Encoding.Default.GetString(ret);
        }

        #endregion

        #region Ostatne prikazy

        /// <summary>
        /// Skontrolovanie zariadenia. Zisti verziu protokolu a nacita sadzby DPH.
        /// </summary>
        /// <returns></returns>
        public bool TestDevice(int situation = 0)
        {
            // Reads the protocol version from the firmware string once, then loads tax rates from
            // the device if they are not loaded yet. Situation 1 only sets fullTest beforehand.
            if (situation == 1)
            {
                this.fullTest = true;
            }
            Connect();
            try
            {
                if (ProtocolVersion == null)
                {
                    string fFWV = this.lowGetFirmwareInfo();
                    // The checks run in this order and the first match decides. The number is
                    // taken from the text after its first six characters (seven for the third
                    // pattern), and the TM5000 case falls back to 1.
                    if (fFWV.IndexOf("TM5000") >= 0)
                    {
                        ProtocolVersion = ToolsLocal.ToInt(fFWV.Remove(0, 6), 1);
                    }
                    else if (fFWV.IndexOf("FT5000") >= 0)
                    {
                        ProtocolVersion = ToolsLocal.ToInt(fFWV.Remove(0, 6));
                    }
                    else if (fFWV.IndexOf("eFT5000") >= 0)
                    {
                        ProtocolVersion = ToolsLocal.ToInt(fFWV.Remove(0, 7));
                    }
                }
                // Rates are loaded only when not already loaded, so calling TestDevice again does
                // not refresh them.
                this.SetDphLevelAutomatic(false);
                this.fullTest = false;

                return true;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, and the port is still closed in finally.
                throw;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Always reports success without asking the module.
        /// </summary>
        public bool TestPrinter()
        {
            return true;
        }

        /// <summary>
        /// Does nothing; opening the port is left to Comm, while Disconnect closes it after each
        /// operation.
        /// </summary>
        private void Connect()
        {
        }

        /// <summary>
        /// Comm always returns an instance, so this closes the current port.
        /// </summary>
        private void Disconnect()
        {
            Comm?.Close();
        }

        #endregion

        #region Ostatne povely kvazi privatne

        /// <summary>
        /// Nastavenie času a dátumu v tlačiarni
        /// </summary>
        /// <param name="dateTime">čas a dátum</param>
        /// <returns>výsledok nastavovania</returns>
        public bool SetTime(DateTime dateTime)
        {
            Connect();
            try
            {
                string ddd = dateTime.ToString("dd");
                string mmm = dateTime.ToString("MM");
                string yy = dateTime.ToString("yy");
                string HH = dateTime.ToString("HH");
                string mm = dateTime.ToString("mm");
                // Each two-digit field is sent low digit first, and each digit is preceded by a
                // fixed marker character. For example, day 25 gives "6572" and hour 14 gives
                // "4451". The sequence ends with CR.
                string ttt1 = "6" + ddd[1] + "7" + ddd[0] + "8" + mmm[1] + "9" + mmm[0] + ":" + yy[1] + ";" + yy[0] + "4" + HH[1] + "5" + HH[0] + "2" + mm[1] + "3" + mm[0] + "\r";
                Comm.SendBytes("\x1b" + "t" + "11111" + ttt1);
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        #region Nok uvodne prikazy primo z presnych funkcii....

        /// <summary>
        /// Cash in pre bezny doklad
        /// </summary>
        /// <param name="val">suma na vlozenie</param>
        /// <param name="text"></param>
        /// <param name="mop"></param>
        /// <returns></returns>
        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            // Converts the payment medium to the module's number, then uses the numeric overload
            // inside a Connect/Disconnect pair.
            Connect();
            try
            {
                int payNo = GetPaymentId(mop, false);
                return this.CashIn(val, payNo, text);
            }
            finally
            {
                Disconnect();
            }
        }
        /// <summary>
        /// Sends a cash-in (deposit) document. It is built as ESC V ^t with the text, then ESC P
        /// with the payment number and amount, ESC k with the amount, and ESC e.
        /// </summary>
        public CommandReturnInfo CashIn(decimal val, int payNo, string text)
        {
            // Throws unless SaleMode is Fiscal, so the remaining code runs only in fiscal mode.
            this.ControlTestModeThrowEx();
            if (this.Config.SaleMode == FT5000SaleMode.NoFiscal)
                throw new MessageException("Príkaz nie je v nefiskálnom režime povolený.", TraceEventType.Warning);

            // In fiscal mode this switches the device out of training mode when it reports being
            // in it.
            if (lowGetTestInfoState() != (this.Config.SaleMode != FT5000SaleMode.Fiscal))
            {// ak nie je v potrebnom mode zmanem ho
                this.lowSetTestMode((this.Config.SaleMode != FT5000SaleMode.Fiscal));
            }

            // vytvorenie bufferu
            List<byte> bufer = new List<byte>(new byte[] { 27, (byte)'V', (byte)'^', (byte)'t' });
            // The text is converted with the Comm conversion, unlike the amount fields, which are
            // cast character by character.
            bufer.AddRange(Comm.ConvertToFMString(text));
            bufer.Add(13);
            bufer.Add(10);
            bufer.Add(27);
            bufer.Add((byte)'P');
            // The payment number is written directly before the amount, so payNo 1 and 50 give
            // "150.00" followed by CRLF.
            bufer.AddRange((payNo + GetFormatNumber(val, 2) + CRLF).Select(x => (byte)x));
            bufer.Add(27);
            bufer.Add((byte)'k');
            // ESC k repeats the same amount as the document total.
            bufer.AddRange((GetFormatNumber(val, 2) + CRLF).Select(x => (byte)x));
            bufer.Add(27);
            bufer.Add((byte)'e');
            Comm.SendBytes(bufer);
            if (this.Config.SaleMode != FT5000SaleMode.Fiscal)
            {
                this.lowSetTestMode(false);
            }

            return new CommandReturnInfo();
        }

        /// <summary>
        /// Cash out pre bezny doklad
        /// </summary>
        /// <param name="val">suma na vybranie</param>
        /// <param name="text"></param>
        /// <param name="mop"></param>
        /// <returns></returns>
        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            // Same as CashIn, but for a withdrawal.
            Connect();
            try
            {
                int payNo = GetPaymentId(mop, false);
                return CashOut(val, payNo, text);
            }
            finally
            {
                Disconnect();
            }
        }
        /// <summary>
        /// Same layout as CashIn except for the lowercase 'v' command. The same fiscal-mode checks
        /// apply.
        /// </summary>
        public CommandReturnInfo CashOut(decimal val, int payNo, string text)
        {
            this.ControlTestModeThrowEx();
            if (this.Config.SaleMode == FT5000SaleMode.NoFiscal)
                throw new MessageException("Príkaz nie je v nefiskálnom režime povolený.", TraceEventType.Warning);

            if (lowGetTestInfoState() != (this.Config.SaleMode != FT5000SaleMode.Fiscal))
            {// ak nie je v potrebnom mode zmanem ho
                this.lowSetTestMode((this.Config.SaleMode != FT5000SaleMode.Fiscal));
            }

            // vytvorenie bufferu
            List<byte> bufer = new List<byte>(new byte[] { 27, (byte)'v', (byte)'^', (byte)'t' });
            // The text is converted by Comm, as in CashIn.
            bufer.AddRange(Comm.ConvertToFMString(text));

            bufer.Add(13); bufer.Add(10); bufer.Add(27);
            bufer.Add((byte)'P');
            // The payment number comes directly before the amount, as in CashIn.
            bufer.AddRange((payNo + GetFormatNumber(val, 2) + CRLF).Select(x => (byte)x));
            bufer.Add(27);
            bufer.Add((byte)'k');
            bufer.AddRange((GetFormatNumber(val, 2) + CRLF).Select(x => (byte)x));
            bufer.Add(27);
            bufer.Add((byte)'e');
            Comm.SendBytes(bufer);
            if (this.Config.SaleMode != FT5000SaleMode.Fiscal)
            {
                this.lowSetTestMode(false);
            }
            return new CommandReturnInfo();
        }
        #endregion

        /// <summary>
        /// Metoda slúži pre zobrazenie reťazca znakov na displeji
        /// </summary>
        /// <param name="text">zobrazovany text</param>
        public void DisplayText(int position, string text)
        {
            // The text is first passed to any configured external display devices. The module's
            // own display is used only when ExternalDislay is false.
            GlobalGalviren.DoOnExternalDevice((c) => c.DisplayText(position, text), this.Config.ExternDisplayCodes);

            // With an external display configured, nothing is sent to the module.
            if (this.Config.ExternalDislay) return;

            Connect();
            try
            {
                //send ESC > <text> ETX
                //send ESC e
                List<byte> textToDisplay = new List<byte>();
                textToDisplay.Add(27);
                textToDisplay.Add((byte)'>');
                // Text is converted to ASCII for the display and framed as ESC > text, ETX (3),
                // then ESC e.
                textToDisplay.AddRange(CashPrinter.CashPrinter.ConvertToPrintText(text, TextConvertType.Ascii, null).Select(x => (byte)x));
                textToDisplay.Add(3);
                textToDisplay.Add(27);
                textToDisplay.Add((byte)'e');
                Comm.SendBytes(textToDisplay);
            }
            finally
            {
                Disconnect();
            }
        }
        public void DisplayData(DisplayData data)
        {
            if (data == null) return;
            this.DisplayText(1, data.GetText(1, this.Config.DisplayLength));
        }
        /// <summary>
        /// Odoslanie uvodnych textov na displej
        /// </summary>
        public void DisplayRunDemo()
        {
            // Shows the configured demo lines. The display is cleared first with the same sequence
            // DisplayClear uses.
            GlobalGalviren.DoOnExternalDevice((c) => c.DisplayRunDemo(), this.Config.ExternDisplayCodes);

            if (this.Config.ExternalDislay) return;

            Connect();
            try
            {
                string textOutLine1 = this.Config.DisplayDemoTextLine1;
                string textOutLine2 = this.Config.DisplayDemoTextLine2;
                if (string.IsNullOrEmpty(textOutLine1)) { textOutLine1 = ""; }
                if (string.IsNullOrEmpty(textOutLine2)) { textOutLine2 = ""; }

                // Both lines are padded to the display length so that the second line starts on
                // the second row. Longer lines are not cut.
                if (textOutLine1.Length < this.Config.DisplayLength) { textOutLine1 = textOutLine1.PadRight(this.Config.DisplayLength, ' '); }
                if (textOutLine2.Length < this.Config.DisplayLength) { textOutLine2 = textOutLine2.PadRight(this.Config.DisplayLength, ' '); }

                Comm.SendBytes(27, '>', Version1_2, 3, 27, 'e');

                List<byte> textSend = new List<byte>();
                textSend.Add(27);
                textSend.Add((byte)'>');
                textSend.AddRange(CashPrinter.CashPrinter.ConvertToPrintText(textOutLine1, TextConvertType.Ascii, null).Select(x => (byte)x));
                // Both lines go out in one frame, one directly after the other.
                textSend.AddRange(CashPrinter.CashPrinter.ConvertToPrintText(textOutLine2, TextConvertType.Ascii, null).Select(x => (byte)x));
                textSend.Add((byte)3);
                textSend.Add((byte)27);
                textSend.Add((byte)'e');

                Comm.SendBytes(textSend);
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Metoda zabezpečuje vymazanie displeja pre zakaznika
        /// </summary>
        public void DisplayClear()
        {
            // Sends the clear sequence to the module unless an external display takes over.
            GlobalGalviren.DoOnExternalDevice((c) => c.DisplayClear(), this.Config.ExternDisplayCodes);

            if (this.Config.ExternalDislay) return;

            Connect();
            try
            {
                Comm.SendBytes(27, '>', Version1_2, 3, 27, 'e');
            }
            finally
            {
                Disconnect();
            }
        }

        #endregion

        #region ReadWrite
        /// <summary>
        /// Tlac intervaloveho reportu
        /// </summary>
        /// <param name="report"></param>
        public void PrintIntervalReport(IntervalReport report)
        {
            // Builds ESC X with D for a date range (two yyyyMMdd dates, each ending with CR) or S
            // for a number range (yyyyMM plus a 5-digit number, each ending with CR). The command
            // ends with ESC e.
            Connect();
            try
            {
                string info = "\x1bX";
                if (report.StartEndIsDate)
                {
                    info += "D";
                }
                else
                {
                    info += "S";
                }
                if (report.StartEndIsDate)
                {
                    info += string.Format("{0}\r{1}\r", report.StartDate.ToString("yyyyMMdd"), report.EndDate.ToString("yyyyMMdd"));
                }
                else
                {
                    // For example, StartNo 7 is written as "00007" after the month.
                    info += string.Format("{0}{1}\r{2}{3}\r", report.StartDate.ToString("yyyyMM"), report.StartNo.ToString("00000"), report.EndDate.ToString("yyyyMM"), report.EndNo.ToString("00000"));
                }
                info += "\u001Be";
                Comm.SendBytes(info);
            }
            finally
            {
                Disconnect();
            }
        }

        #region Nacitanie DPH

        /// <summary>
        /// Metoda vracia list automatickych sadzieb DPH
        /// </summary>
        /// <returns>List sadzieb DPH</returns>
        private decimal[] ReadDPH()
        {
            // Sends ESC ! d ESC e and reads five CRLF-separated rates, in the order of slots 1, 2,
            // 3, 7 and 0. Read errors and parse errors are both wrapped in MessageException.
            decimal[] dph = new decimal[5];

            Comm.ClearButffer();
            Comm.SendBytes(27, (int)'!', (int)'d', 27, (int)'e');
            byte[] ret = null;
            try
            {
                ret = Comm.ReceiveByte(100, false, true);
            }
            catch (Exception ex)
            {
                throw new MessageException("Nepodarilo sa vyčítať z FT5000 nastavenie DPH.", ex);
            }
            if (ret == null)
            {
                throw new MessageException("Nepodarilo sa vyčítať nastavenia DPH z fiškálneho modulu.");
            }
            try
            {
                // Empty lines are dropped before indexing. A reply with fewer than five values
                // fails on the index, and that failure is wrapped below.
                string[] parameters = System.Text.Encoding.Default.GetString(ret).Split(new string[] { CRLF }, StringSplitOptions.RemoveEmptyEntries);
                // Each value is converted as an int, with 0 as the fallback, and stored as a
                // decimal.
                dph[0] = (int)ToolsLocal.ConvertType(parameters[0], typeof(int), 0);
                dph[1] = (int)ToolsLocal.ConvertType(parameters[1], typeof(int), 0);
                dph[2] = (int)ToolsLocal.ConvertType(parameters[2], typeof(int), 0);
                dph[3] = (int)ToolsLocal.ConvertType(parameters[3], typeof(int), 0);
                dph[4] = (int)ToolsLocal.ConvertType(parameters[4], typeof(int), 0);
            }
            catch (Exception ex)
            {
                throw new MessageException("Nastala chyba pri konverzii vyčítaných DPH z FT5000.", ex);
            }
            return dph;
        }
        #endregion
        /// <summary>
        /// Zisti stav rezimu tlace
        /// </summary>
        /// <returns>true ak je v testovacom mode</returns>
        private bool lowGetTestInfoState()
        {
            // Clears stale input so the single reply byte read below belongs to this query.
            Comm.ClearButffer();
            // ESC ! T ESC e - odpoved znak '1' je trening mod inak '0'
            Comm.SendBytes(27, (int)'!', (int)'T', 27, (int)'e');
            try
            {
                byte[] ret = Comm.ReceiveByte(100, false, true);
                // Only the character '1' (byte 49) in the first reply byte means training mode;
                // anything else means fiscal mode.
                return ret[0] == 49;//1
            }
            catch (Exception ex)
            {
                throw new MessageException("Nepodarilo sa vyčítať z FT5000 informácie. Či je testovací mód.", ex);
            }
        }

        /// <summary>
        /// Nastavenie fiskálnej tlaciarne v test mode
        /// </summary>
        /// <param name="testModeState">true pokial sa ma zapnut testovaci mod</param>
        private void lowSetTestMode(bool testModeState)
        {
            // Sends ESC + T followed by '1' to turn training mode on or '0' to turn it off, then
            // ESC e. No reply is read.
            Comm.ClearButffer();
            Comm.SendBytes(27, (int)'+', (int)'T', testModeState ? 49 : 48, 27, (int)'e');//1
        }


        /// <summary>
        /// Info o prijatych datach z modulu
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public class InfoFile
        {
            public int state, billNo;
            public string billStr;
            public decimal turnOverInDph1, turnOverDph1, turnOverInDph2, turnOverDph2, turnOverInDph3, turnOverInDph4,
            turnOverInDph5, turnRoundPlus, turnRoundMinus, dph1, dph2, dph3, dph4, dph5;
            public DateTime dateTime;


            /// <summary>
            /// 1 is an online receipt and -1 an offline one; both count as printed.
            /// </summary>
            public bool IsStateOk()
            {
                return ((this.state == 1) || (this.state == -1));
            }
            /// <summary>
            /// Vrati text k stavu dokladu
            /// </summary>
            /// <returns></returns>
            public string GetStateText()
            {
                // Maps the module's state codes to Slovak messages. 0 has no message.
                switch (state)
                {
                    case 0: return "";
                    case 1: return "ONline pokladničný doklad.";
                    case -1: return "Spojenie so systémom eKasa sa nepodarilo. OFFline pokladničný doklad.";
                    case -2: return "Zlé vstupné hodnoty. ";
                    case -8: return "Táto verzia integračného rozhrania už nie je naďalej podporovaná. ";
                    case -10: return "Chyba v podpise dátovej správy.";
                    case -12: return "Nesprávny formát certifikátu. ";
                    case -13: return "Použitý certifikát nie je platný.";
                    case -100: return "Nesprávna hodnota PKP.";
                    case -101: return "DIČ v dátovej správe sa nezhoduje s DIČ z certifikátu. ";
                    case -102: return "Kód ORP v dátovej správe sa nezhoduje s kódom ORP z certifikátu.";
                    case -103: return "Dátum a čas vyhotovenia dokladu je neskorší ako dátum a čas spracovania.";
                    case -104: return "Dátum a čas vytvorenia dokladu je neskorší ako dátum a čas spracovania. ";
                    case -105: return "Dátum a čas vytvorenia dokladu je skorší ako dátum a čas spracovania.";
                    case -106: return "Dátum a čas vyhotovenia dokladu je skorší ako dátum a čas spustenia systému.";
                    case -107: return "Dátum a čas vytvorenia dokladu je skorší ako dátum a čas spustenia systému.";
                    case -108: return "Dátum a čas vytvorenia údajov o polohe je neskorší ako dátum a čas spracovania.";
                    case -109: return "Dátum a čas vytvorenia údajov o polohe je skorší ako dátum a čas spracovania.";
                    case -110: return "Dátum a čas vytvorenia údajov o polohe je skorší ako dátum a čas spustenia systému.";
                    case -111: return "Nesprávna hodnota OKP. ";
                    case -112: return "Číslo faktúry musí byť vyplnené pre typ dokladu: Úhrada faktúry. ";
                    case -113: return "Rozpis DPH nesmie byt vyplnené pre typ dokladu: Úhrada faktúry, Vklad, Výber.";
                    case -114: return "Typ dokladu: Úhrada faktúry, Vklad, Výber nesmie obsahovať položky. ";
                    case -115: return "Číslo faktúry nesmie byť vyplnené pre typ dokladu: Pokladničný doklad, Neplatný doklad, Vklad, Výber";
                    case -116: return "Typ dokladu: Pokladničný doklad, Neplatný doklad musí obsahovať položky.";
                    case -117: return "Pre typ položky: Vrátená, Opravná musí byť vyplnené Referenčné číslo dokladu, ku ktorému sa vrátenie, oprava vzťahuje.";
                    case -118: return "Pre typ položky: Kladná, Vrátené obaly, Zľava, Odpočítaná záloha, Výmena poukazu nesmie byť vyplnené Referenčné číslo dokladu.";
                    case -119: return "Rozpis DPH musí byť vyplnené pre typ dokladu: Pokladničný doklad, Neplatný doklad.";
                    case -120: return "Suma dane základnej sadzby a Základ základnej sadzby dane musia byť vyplnené obe, alebo ani jedno. ";
                    case -121: return "Suma dane zníženej sadzby a Základ zníženej sadzby dane musia byť vyplnené obe, alebo ani jedno. ";
                    case -122: return "ID kupujúceho a Typ ID kupujúceho musia byť vyplnené obe, alebo ani jedno. ";
                    case -123: return "ID kupujúceho a Typ ID kupujúceho nesmú byť vyplnené pre typ dokladu: Neplatný doklad, Vklad, Výber. ";
                    case -124: return "Číslo paragónu je povinné v prípade evidovania paragónu. ";
                    case -125: return "Číslo paragónu môže byť vyplnené iba v prípade evidovania paragónu.";
                    case -126: return "Paragón nie je možné zaevidovať pre typ dokladu: Neplatný doklad, Vklad, Výber.";
                    case -127: return "Typ položky: Kladná nesmie mať zápornú cenu.";
                    case -128: return "Typ položky: Vrátené obaly, Vrátená, Zľava, Odpočítaná záloha, Výmena poukazu nesmie mať kladnú cenu. ";
                    case -129: return "ID predávajúceho a Typ ID predávajúceho musia byť vyplnené obe, alebo ani jedno.";
                    case -130: return "Pre priradenie dane: 20, 10 nesmie byť vyplnená Slovná informácia.";
                    case -131: return "Pre typ položky: Kladná, Vrátené obaly, Vrátená, Zľava, Odpočítaná záloha nesmie byť vyplnené Číslo jednoúčelového poukazu. ";
                    case -132: return "Nesprávna časová zóna. ";
                    case -499: return "Odmietnutie z bezpečnostných dôvodov, je potrebné kontaktovať podporu";
                    case -500: return "Nesedí konečná suma. (Po <ESC>k ).";
                    case -501: return "Nesprávna hodnota v množstve. ";
                    case -502: return "Nesprávna hodnota v jednotkovej cene.";
                    case -503: return "Nesprávne znamienko ceny v riadku.";
                    case -504: return "Nepovolený doklad v TEST móde";
                    case -505: return "Nekorektný storno typ dokladu. (A - vrátenie, B - zľava, C - odpočítaná záloha, D - výmena poukazu). ";
                    case -507: return "Chyba validácie podla wsdl schémy";
                    case -508: return "Duplicitná položka";
                    case -509: return "Odberateľ viac ako 1 krát uvedený";
                    case -510: return "chyba tlačiarne";
                    case -512: return "Výmena poukazu musí byť vyplnené Číslo jednoúčelového poukazu.";
                    case -513: return "Pre doklad obsahujúci Výmenný poukazu musí byť suma dokladu O Eur.";
                    case -550: return "Chýba ESCK v bločku Neukonceny riadok";
                    case -551: return "Neukončený riadok";
                    case -552: return "Prekročený počet dovolených volných tlačových znakov";
                    case -553: return "Nepovolené riadiace znaky";
                    case -554: return "CHDU error";
                    case -555: return "Chyba v systémovom čase";
                    case -556: return "Prerušené užívateľom po upozornení na skok v dátume";
                    case -557: return "Nepovolené SwId.";
                    case -999: return "Neznáma chyba.";

                    // Unlisted codes still give a message that contains the number.
                    default: return string.Format("Neznámy stav/chyba {0}", state);
                }
            }

            /// <summary>
            /// Builds the exception for any state. OK states are marked Information and all others
            /// Error, and ErrorCode carries the raw state.
            /// </summary>
            public CommunicationException GetStateException()
            {
                if (this.IsStateOk())
                {
                    return new CommunicationException(this.GetStateText(), TraceEventType.Information)
                    {
                        ErrorCode = this.state
                    };
                }
                else
                {
                    return new CommunicationException(this.GetStateText(), TraceEventType.Error)
                    {
                        ErrorCode = this.state
                    };
                }
            }

            /// <summary> OKP - Overovací kód podnikateľa </summary>
            public string OKP
            {
                get
                {
                    return okp;
                }
                set
                {
                    // "NONE" from the module is stored as an empty OKP.
                    if (value == "NONE")
                    {
                        okp = "";
                        return;
                    }
                    okp = value;
                }
            }
            /// <summary> Unikátné ID uctenky v systému EKasa </summary>
            public string UID
            {
                get
                {
                    return uid;
                }
                set
                {
                    // Every assignment first resets Offline, so only the value "OFFLINE" leaves it
                    // set.
                    this.Offline = false;
                    // A null or empty value is kept as it is once the checks below have run.
                    if (string.IsNullOrEmpty(value))
                    {
                        uid = "";
                    }
                    // The "OFFLINE" marker sets Offline and stores an empty UID. SendBill then
                    // treats the receipt as not sent online.
                    if (value == "OFFLINE")
                    {
                        this.Offline = true;
                        uid = "";
                        return;
                    }
                    if (value == "NONE")
                    {
                        uid = "";
                        return;
                    }
                    uid = value;
                }
            }

            #region Private attributes
            /// <summary>
            /// Start empty, so the short constructor yields empty UID and OKP.
            /// </summary>
            private string okp = "";
            private string uid = "";
            /// <summary>
            /// ci bol pouzity mod offline 
            /// </summary>
            public bool Offline;
            public bool IsExtendedInfo, AreExtendedDph;
            #endregion
            /// <summary>
            /// Used for states other than 1 and -1. All numbers stay zero, so billNo reads as 0.
            /// </summary>
            public InfoFile(int state)
            {
                this.state = state;
            }
            /// <summary>
            /// Info o prijatych datach
            /// </summary>
            public InfoFile(int state, string uid, string okp, string billStr, int billNo, decimal turnOverInDph1, decimal turnOverDph1, decimal turnOverInDph2, decimal turnOverDph2, decimal turnOverInDph3,
            decimal turnOverInDph4, decimal turnOverInDph5, decimal turnRoundPlus, decimal turnRoundMinus, DateTime dateTime, decimal dph1, decimal dph2, decimal dph3, decimal dph4, decimal dph5, bool isExtendedInfo, bool areExtendedDph)
            {
                this.state = state;
                // UID and OKP go through the property setters, so the "NONE" and "OFFLINE" markers
                // are translated.
                this.UID = uid;
                this.OKP = okp;
                this.billStr = billStr;
                this.billNo = billNo;
                this.turnOverInDph1 = turnOverInDph1;
                this.turnOverInDph2 = turnOverInDph2;
                this.turnOverInDph3 = turnOverInDph3;
                this.turnOverInDph4 = turnOverInDph4;
                this.turnOverInDph5 = turnOverInDph5;
                this.turnRoundPlus = turnRoundPlus;
                this.turnRoundMinus = turnRoundMinus;
                this.dateTime = dateTime;
                this.dph1 = dph1;
                this.dph2 = dph2;
                this.dph3 = dph3;
                this.dph4 = dph4;
                this.dph5 = dph5;
                this.turnOverDph1 = turnOverDph1;
                this.turnOverDph2 = turnOverDph2;
                this.IsExtendedInfo = isExtendedInfo;
                this.AreExtendedDph = areExtendedDph;
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        public class OnlineStatus
        {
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

            /// <summary>
            /// Joins the Slovak labels of the flags that are set, separated by ", ". With no flags
            /// set the result is empty.
            /// </summary>
            public override string ToString()
            {
                return ToolsLocal.Join(new string[]
                   {
                            GetTextIfSet("prebieha predaj",this.BillOpen)
                          , GetTextIfSet("odpojená tlačiareň",this.PrinterDisconnected)
                          , GetTextIfSet("odpojený displej",this.DisplayDisconnected)
                          , GetTextIfSet("odpojená pamäť",this.MemoryDisconnected)
                          , GetTextIfSet("plná pamäť",this.MemoryFull)
                          , GetTextIfSet("nutný servis",this.ServiceNeeded)
                          , GetTextIfSet("nutné potvrdenie klávesnicou",this.KeyPressNeeded)
                          , GetTextIfSet("zaneprázdnený displej",this.DisplayBusy)
                          , GetTextIfSet("zaneprázdnená tlačiareň",this.PrinterBusy)
                          , GetTextIfSet("prvá denná uzávierka vykonaná",this.DayReportPrintedToday)
                          , GetTextIfSet("potrebné vykonať uzávierku",this.DayReportNeeded)
                          , GetTextIfSet("vykonáva sa dlhá operácia",this.InProgressOfLongCommand)
                }.Where(x => x != "").ToList(), ", ");
            }

            /// <summary>
            /// Empty strings are filtered out by the caller, so unset flags leave no extra
            /// separator.
            /// </summary>
            private string GetTextIfSet(string name, bool flag)
            {
                if (flag)
                {
                    return name;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Polls the online status every 200 ms, after a first 200 ms pause, until the printer is
        /// idle, no long command is running and no bill is open. After 15000 ms it throws with the
        /// last status text.
        /// </summary>
        private void lowWaitForLongOperation()
        {
            int maxWaitInMs = 15000;
            Thread.Sleep(200);
            DateTime startTime = DateTime.Now;
            while (true)
            {
                OnlineStatus st = this.ReadOnlineStatus();
                // All three conditions must be clear at the same time; any one of them keeps the
                // loop waiting.
                if (st.PrinterBusy == false && st.InProgressOfLongCommand == false && st.BillOpen == false)
                {
                    return;
                }
                // The timeout is measured from the first poll, so the total wait including the
                // initial pause is at most about 15.2 s plus the time spent on polls.
                if ((DateTime.Now - startTime).TotalMilliseconds > maxWaitInMs)
                {
                    throw new MessageException("Tlačiareň tlačí doklad príliš dlho. Prosím vypnite a zapnite fiškálnu tlačiareň a duplicitne pošlite doklad opäť.", new object[] { st.ToString() });
                }
                Thread.Sleep(200);
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction("Fiškál tlačí účtenku. Stav: " + st.ToString());
                }
            }
        }
        /// <summary>
        /// Sends ESC DC1 ESC e and decodes the status bits from reply bytes 2 and 3. Communication
        /// failures and short replies are both reported as MessageException.
        /// </summary>
        private OnlineStatus ReadOnlineStatus()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            Comm.ClearButffer();
            // ESC DC1 ESC e - On-line stav
            Comm.SendBytes(27, DC1, 27, (int)'e');
            byte[] ret = null;
            try
            {
                // Clearing the buffer first keeps older replies from being read as this status.
                ret = Comm.ReceiveByte(5, false, false);
            }
            catch (Exception ex)
            {
                throw new MessageException("Nepodarilo sa komuniokvať s fiskálnym modulom. Skontrolujte či je modul zapnutý, pripojený k počítaču a či nepotrebuje potvrdiť aktuálny stav na klávesnici modulu.", ex);
            }
            if (ret == null)
            {
                throw new MessageException("Nepodarilo sa komuniokvať s fiskálnym modulom. Skontrolujte či je modul zapnutý, pripojený k počítaču a či nepotrebuje potvrdiť aktuálny stav na klávesnici modulu.");
            }
            OnlineStatus os;
            try
            {
                os = new OnlineStatus();
                // Byte 2 holds eight flags from 0x80 down to 0x01. For example, 0x90 means
                // BillOpen and PrinterBusy are set.
                os.BillOpen = ((ret[2] & 0x80) > 0);
                os.DayReportNeeded = ((ret[2] & 0x40) > 0);
                os.DayReportPrintedToday = ((ret[2] & 0x20) > 0);
                os.PrinterBusy = ((ret[2] & 0x10) > 0);
                os.DisplayBusy = ((ret[2] & 0x08) > 0);
                os.KeyPressNeeded = ((ret[2] & 0x04) > 0);
                os.ServiceNeeded = ((ret[2] & 0x02) > 0);
                os.MemoryFull = ((ret[2] & 0x01) > 0);
                // Only the upper four bits of byte 3 are used.
                os.MemoryDisconnected = ((ret[3] & 0x80) > 0);
                os.DisplayDisconnected = ((ret[3] & 0x40) > 0);
                os.PrinterDisconnected = ((ret[3] & 0x20) > 0);
                os.InProgressOfLongCommand = ((ret[3] & 0x10) > 0);
            }
            catch (Exception ex)
            {
                throw new MessageException("Nastala chyba pri konverzii informačných dát z fiškálneho modulu. Online status", ex);
            }
            stopwatch.Stop();
            return os;
        }

        /// <summary>
        /// Sends ESC I ESC e and parses the reply about the last document, decoded with code page
        /// 1250. States 1 and -1 carry UID, OKP, bill text and number, turnovers, rounding, date
        /// and time, and the rates are added from the device or the slots. Any other state gives an
        /// InfoFile with only the state.
        /// </summary>
        private InfoFile ReadInformation(int? waitTimeoutMs = default(int?))
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            Comm.ClearButffer();
            // ESC I ESC e - informacie o poslednom doklade
            Comm.SendBytes(27, 'I', 27, 'e');


            byte[] ret = null;
            try
            {
                // A positive timeout replaces the port timeout for this read only.
                if ((waitTimeoutMs != null) && (waitTimeoutMs.Value > 0))
                {
                    Comm.ReadTimeout = waitTimeoutMs.Value;
                }
                ret = Comm.ReceiveByte(293, true, false);
            }
            catch (Exception ex)
            {
                throw new MessageException("Nepodarilo sa vyčítať z FT5000 informácie.", ex);
            }
            finally
            {
                // The configured timeout is restored even when the read fails.
                Comm.ReadTimeout = this.Config.ReadTimeout;
            }
            if (ret == null)
            {
                throw new MessageException("Nepodarilo vyčítať informačný súbor z fiškálneho modulu.");
            }
            InfoFile ik = null;
            try
            {
                // Empty lines are dropped before indexing, so field positions count only non-empty
                // lines.
                string[] parameters = System.Text.Encoding.GetEncoding(1250).GetString(ret).Split(new string[] { CRLF }, StringSplitOptions.RemoveEmptyEntries);

                // This exception is raised inside the try block and is itself caught and wrapped
                // by the catch below.
                if (parameters.Length < 1)
                {
                    throw new MessageException("Informačné údaje zo zariadenia, nemajú požadovaný počet parametrov.", TraceEventType.Error, true, parameters)
                    {
                        ErrorCode = 999
                    };
                }

                int status = (int)ToolsLocal.ConvertType(parameters[0], typeof(int), 0);
                // Only the two success states have the field layout parsed below. A reply shorter
                // than 16 fields fails on the index and is wrapped.
                if ((status == 1) || (status == -1))
                {
                    string uid = (string)ToolsLocal.ConvertType(parameters[1], typeof(string), "");
                    string okp = (string)ToolsLocal.ConvertType(parameters[2], typeof(string), "");
                    string billStr = (string)ToolsLocal.ConvertType(parameters[3], typeof(string), "");
                    int billNo = (int)ToolsLocal.ConvertType(parameters[4], typeof(int), 0);

                    decimal xInDPH1 = (decimal)ToolsLocal.ConvertType(parameters[5], typeof(decimal), 0);
                    decimal xInDPH2 = (decimal)ToolsLocal.ConvertType(parameters[6], typeof(decimal), 0);
                    decimal xInDPH3 = (decimal)ToolsLocal.ConvertType(parameters[7], typeof(decimal), 0);
                    decimal xInDPH4 = (decimal)ToolsLocal.ConvertType(parameters[8], typeof(decimal), 0);
                    decimal xInDPH5 = (decimal)ToolsLocal.ConvertType(parameters[9], typeof(decimal), 0);
                    decimal xDPH1 = (decimal)ToolsLocal.ConvertType(parameters[10], typeof(decimal), 0);
                    decimal xDPH2 = (decimal)ToolsLocal.ConvertType(parameters[11], typeof(decimal), 0);
                    decimal tRPlus = (decimal)ToolsLocal.ConvertType(parameters[12], typeof(decimal), 0);
                    decimal tRMinus = (decimal)ToolsLocal.ConvertType(parameters[13], typeof(decimal), 0);

                    string d1 = parameters[14];
                    // The time field arrives as H:mm. Appending ":00" makes it fit the seconds in
                    // the parse pattern.
                    string d2 = parameters[15] + ":00";
                    // Parsed with the invariant culture, so local culture settings do not change
                    // how the date is read.
                    DateTime dateTime = DateTime.ParseExact(d1 + " " + d2, "d.M.yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                    decimal dph1 = -1, dph2 = -1, dph3 = -1, dph4 = -1, dph5 = -1;
                    // Without loaded rates, the device is asked again. This is one more round trip
                    // during the same read.
                    if (automaticDphIsSet == false)
                    {
                        decimal[] dph = ReadDPH();
                        dph1 = dph[0];
                        dph2 = dph[1];
                        dph3 = dph[2];
                        dph4 = dph[3];
                        dph5 = dph[4];

                    }
                    else
                    {
                        dph1 = ModuleDph0;
                        dph2 = ModuleDph2;
                        dph3 = ModuleDph3;
                        dph4 = ModuleDph4;
                        dph5 = ModuleDph5;
                    }

                    ik = new InfoFile(status, uid, okp, billStr, billNo, xInDPH1, xDPH1, xInDPH2, xDPH2, xInDPH3, xInDPH4, xInDPH5, tRPlus, tRMinus, dateTime, dph1, dph2, dph3, dph4, dph5, true, true);
                }
                else
                {
                    // Non-success states keep only the code, which GetStateException turns into a
                    // message.
                    ik = new InfoFile(status);
                }

            }
            catch (Exception ex)
            {
                // Every parsing failure, including the field-count exception above, is reported
                // with this one message and the original as inner exception.
                throw new MessageException("Nastala chyba pri konverzii informačných dát z fiškálneho modulu. Posledný doklad", ex);
            }
            stopwatch.Stop();
            if (GlobalGalviren.IsDebugMode)
            {
                // Elapsed milliseconds divided by 1000 in integer arithmetic, so 2500 ms is logged
                // as 2 s.
                GlobalGalviren.ServerManager.LogAction($"FT5000: ReadInformation se{stopwatch.ElapsedMilliseconds / 1000}s");
            }
            return ik;
        }

        /// <summary>
        /// vycita extra informácie v aktuálnej úctenke
        /// </summary>
        /// <returns></returns>
        internal ExtendedInfoFT5000 ReadExtendedInformation()
        {
            // Sends ESC ! I ESC e with a fixed 10 s timeout and restores the configured timeout
            // afterwards. A missing reply throws a MessageException.
            Stopwatch stopwatch = Stopwatch.StartNew();

            Comm.ClearButffer();
            // ESC ! I ESC e - rozsirene informacie
            Comm.SendBytes(27, '!', 'I', 27, 'e');

            byte[] ret = null;
            try
            {
                Comm.ReadTimeout = 10000;
                ret = Comm.ReceiveByte(100, false, true);
            }
            catch (Exception ex)
            {
                throw new MessageException("Nepodarilo sa vyčítať z FT5000 informácie.", ex);
            }
            finally
            {
                Comm.ReadTimeout = this.Config.ReadTimeout;
            }
            if (ret == null)
            {
                throw new MessageException("Nepodarilo vyčítať informačný súbor z fiškálneho modulu.");
            }
            ExtendedInfoFT5000 ik;
            try
            {
                System.Text.Encoding.Default.GetString(ret);
                ik = new ExtendedInfoFT5000();
            }
            catch (Exception ex)
            {
                throw new MessageException("Nastala chyba pri konverzii informačných dát z fiškálneho modulu. Rozšírené informácie", ex);
            }
            stopwatch.Stop();
            return ik;
        }



        /// <summary>
        /// odosle formatovany text na tlac ako skupinu
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="fontAtt"></param>
        /// <param name="nonFiscalMode"></param>
        private void SendText(string text, FontAttribute fontAtt, bool nonFiscalMode)
        {
            // Wraps one text and its font into the list overload.
            SendText(new List<TextItem>() { new TextItem(text, fontAtt) }, false, nonFiscalMode);
        }


        /// <summary>
        /// odosle sadu textu na tlac ako skupinu
        /// </summary>
        /// <param name="texts">popisy k danym textom</param>
        /// <param name="enterAndCut"></param>
        /// <param name="nonFiscalMode"></param>
        private void SendText(List<TextItem> texts, bool enterAndCut, bool nonFiscalMode)
        {
            // Passes no print-group time.
            this.SendText(texts, enterAndCut, nonFiscalMode, null);
        }

        /// <summary>
        /// odosle sadu textu na tlac ako skupinu
        /// </summary>
        /// <param name="texts">popisy k danym textom</param>
        /// <param name="enterAndCut"></param>
        /// <param name="nonFiscalMode"></param>
        /// <param name="printGroupMarkTime">cas zacatia tlaceni skupiny</param>
        private void SendText(List<TextItem> texts, bool enterAndCut, bool nonFiscalMode, DateTime? printGroupMarkTime)
        {
            // A null or empty list sends nothing.
            if ((texts == null) || (texts.Count == 0))
            {
                return;
            }

            foreach (TextItem t in texts)
            {
                // Each line gets its font prefix from UpdateTextByFont and ends with CRLF.
                Comm.SendBytes(this.UpdateTextByFont(t.Text, t.TextFontAtt) + CRLF);
            }
        }

        /// <summary>
        /// odosle text daneho typu, rozdeleny na riadky podla dlzky riadku
        /// </summary>
        private void SendText(bool isFiscalMode, MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa, DateTime? printGroupMarkTime)
        {
            // Prints a typed line. Dash, dot and empty types produce a full-width line of '-', '.'
            // or spaces. Text is split on any line break and wrapped at the font's line length.
            // Each line is sent with a font prefix and "^C^L".
            int lineLength = FontAttribute.GetLineLength(fa, NormalFontLineLength, AlternativeFontLineLength, this.Config.PrinterConfig.DisableFormating);
            if (messageType == MessageType.DashLine || messageType == MessageType.DotLine || messageType == MessageType.EmptyLine)
            {
                if (messageType == MessageType.DashLine)
                {
                    textToPrint = "".PadLeft(lineLength, '-');
                }
                else if (messageType == MessageType.DotLine)
                {
                    textToPrint = "".PadLeft(lineLength, '.');
                }
                else if (messageType == MessageType.EmptyLine)
                {
                    textToPrint = "".PadLeft(lineLength, ' ');
                }
                // For filler lines the font flags are turned off on the attribute object that was
                // passed in.
                if (fa != null)
                {
                    fa.DoubleHeight = false;
                    fa.DoubleWidth = false;
                    fa.Bold = false;
                    fa.Underline = false;
                }
            }
            // Blank text is skipped unless printIfEmpty is set. Empty-line types are spaces only,
            // so they print only with printIfEmpty.
            if (string.IsNullOrEmpty(ToolsLocal.TrimOrDefault(textToPrint)) && !printIfEmpty)
            {
                return;
            }

            List<string> lines = new List<string>();
            // Each source line is cut into full-width pieces. With width 10, "abcdefghijklmno"
            // becomes "abcdefghij" and "klmno".
            foreach (string line in textToPrint.Split(new string[] { CRLF, "\r", "\n" }, StringSplitOptions.None))
            {
                string rest = line;
                bool blank = false;
                while (true)
                {
                    if (string.IsNullOrEmpty(rest.Trim()))
                    {
                        blank = true;
                        break;
                    }
                    if (rest.Length <= lineLength)
                    {
                        break;
                    }
                    lines.Add(rest.Substring(0, lineLength));
                    rest = rest.Substring(lineLength);
                }
                // A blank source line is kept as a single space, so it still produces an output
                // line.
                lines.Add(blank ? " " : rest);
            }

            foreach (string line in lines)
            {
                Comm.SendBytes(this.UpdateTextByFont(line, fa) + "^C^L");
            }
        }

        /// <summary>
        /// doplni do textu riadiace znaky podla atributov fontu
        /// </summary>
        private string UpdateTextByFont(string text, FontAttribute fontAttribute)
        {
            // Adds font codes in priority order: double width and height give "^B^H", double width
            // gives "^B", double height gives "^H", and bold alone gives "^B". Any text then gets
            // the "^N" prefix, including when no font is given.
            if (text != null && fontAttribute != null)
            {
                if (fontAttribute.DoubleWidth && fontAttribute.DoubleHeight)
                {
                    text = "^B^H" + text;
                }
                else if (fontAttribute.DoubleWidth)
                {
                    text = "^B" + text;
                }
                else if (fontAttribute.DoubleHeight)
                {
                    text = "^H" + text;
                }
                else if (fontAttribute.Bold)
                {
                    text = "^B" + text;
                }
            }
            // A null text yields just "^N".
            return "^N" + text;
        }

        private void c_PrepareLinesToPrint(object sender, CashPrinter.CashPrinter.PrepareLinesToPrintEventArgs e)
        {
            // After every second non-empty line, inserts the invalid-document marker line. For
            // example, five non-empty lines get markers after the second and the fourth.
            int textLines = 0;
            List<TextItem> lines = new List<TextItem>();
            foreach (TextItem line in e.LinesToPrint)
            {
                lines.Add(line);
                if (!string.IsNullOrEmpty(line.Text))
                {
                    textLines++;
                    if (textLines % 2 == 0)
                    {
                        lines.Add(new TextItem(PaperNotValidText, PaperNotValidFontAttribute));
                    }
                }
            }
            e.LinesToPrint = lines;
        }

        private void PackInESC_F(object sender, CashPrinter.CashPrinter.AddBytesForSendEventArgs e)
        {
            // The 27-byte limit is checked before escaping, so the escapes and the terminator
            // added below may take the command past 27 bytes.
            if (e.NewDataToSend.Count > 27)
            {
                throw new MessageException("Príkaz pre tlačiareň nesmie byť dlhší ako 27 bajtov.", TraceEventType.Error);
            }
            if (e.NewDataToSend.Any(x => x == 3))
            {
                // Each byte 3 is preceded by '^' (94), so it is not read as the terminator. For
                // example, 65, 3, 66 becomes 65, 94, 3, 66, and the 3 appended below completes it.
                for (int i = 0; i < e.NewDataToSend.Count; i++)
                {
                    if (e.NewDataToSend[i] == 3)
                    {
                        e.NewDataToSend.Insert(i, 94);
                        i++;
                    }
                }
            }
            e.NewDataToSend.Add(3);
        }

        private List<byte> PackInESC_n(List<byte> data)
        {
            // Returns ESC n, the data with each form feed (12) replaced by 255, then a closing 12.
            // The only 12 in the result is therefore the terminator.
            return new byte[] { 27, 110 }
                .Concat(data.Select(b => b != 12 ? b : (byte)255))
                .Concat(new byte[] { 12 })
                .ToList();
        }

        private void PackInESC_n(object sender, CashPrinter.CashPrinter.AddBytesForSendEventArgs e)
        {
            // Same framing as the list overload, applied in place to the event data.
            e.NewDataToSend.Insert(0, 110);
            e.NewDataToSend.Insert(0, 27);
            if (e.NewDataToSend.Any(x => x == 12))
            {
                for (int i = 0; i < e.NewDataToSend.Count; i++)
                {
                    if (e.NewDataToSend[i] == 12)
                    {
                        e.NewDataToSend[i] = 255;
                    }
                }
            }
            e.NewDataToSend.Add(12);
        }

        public void SetFontAtt(int fontAttNo)
        {
            // Sends nothing when the sequence is empty, that is, when formatting is off or the
            // attribute has not changed.
            List<int> sequence = GetSequenceSetPrinterFontAtt(fontAttNo);
            if (sequence.Count > 0)
            {
                Comm.SendBytes(sequence.ToArray());
            }
        }

        private List<int> GetSequenceSetPrinterFontAtt(int fontAttNo)
        {
            // With formatting disabled no font commands are sent at all.
            if (this.Config.PrinterConfig.DisableFormating)
            {
                return new List<int>();
            }
            // Skipping a repeat keeps identical font commands out of the stream. SendBill resets
            // the stored value to -1 at the start of each bill.
            if (lastFontAttNo == fontAttNo)
            {
                return new List<int>();
            }
            new FontAttribute(fontAttNo);
            List<int> sequence = new List<int>();
            sequence.Add(94);
            sequence.Add((int)'E');
            sequence.Add((int)'!');
            fontAttNo = CashPrinter.CashPrinter.GetPrintModeNo((FontAttribute)fontAttNo);
            // A print mode equal to 3 would read as the terminator, so it is escaped with '^' as
            // in PackInESC_F.
            if (fontAttNo == 3)
            {
                sequence.Add(94);
            }
            sequence.Add(fontAttNo);
            sequence.Add(3);
            // Stores the converted print mode number for the repeat check above.
            lastFontAttNo = fontAttNo;
            return sequence;
        }

        public void PrintTextFormats()
        {
            Connect();
            try
            {
                // Prints the sample text formats from the shared template.
                List<TextItem> texts = CashPrinter.CashPrinter.GetTextFormatsTemplate();
                SendText(texts, true, true);
            }
            finally
            {
                Disconnect();
            }
        }
        #endregion


        /// <summary>
        /// Returns last Bill number
        /// </summary>
        /// <returns></returns>
        public int GetLastBillNo()
        {
            Connect();
            try
            {
                // Uses the configured timeout. States other than 1 and -1 give 0.
                FT5000Driver.InfoFile info = this.ReadInformation();
                return info.billNo;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool CopyLastBill()
        {
            // Reprints the last receipt on the module and always returns true.
            this.PrintCopyLastBill();
            return true;
        }

        public DeviceType DeviceType
        {
            get
            {
                return DeviceType.FT5000;
            }
        }

        public string MyDeviceName
        {
            get
            {
                return "FT5000";
            }
        }

        public bool CopyLastDayReport()
        {
            return this.CopyDayReport();
        }

        public bool PrintFreeText(string text)
        {
            Connect();
            try
            {
                // The text is sent once, with no font attribute, so it gets only the "^N" prefix.
                this.SendText(new List<TextItem>() { new TextItem(text, null) }, false, true);
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool IsDrawerOpened()
        {
            // The drawer state is not read from the device; this always returns false.
            return false;
        }

        public void ExportJournalToExternDevice()
        {
            throw new MessageException("Funkcia nie je podporovaná.");
        }

        public void OnShowProgress(int progress)
        {
            // Progress values go to subscribers only when a handler is attached.
            if (ShowProgress != null)
            {
                ShowProgress(progress);
            }
        }

        private enum MessageType
        {
            /// <summary>
            /// Line types handled by the typed SendText overload.
            /// </summary>
            DashLine,
            DotLine,
            EmptyLine,
            Text

        }

        public event ShowProgressEventHandler ShowProgress;

        public event DeviceState4.ChangeStateHandler ChangeState;

        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            // Matches only USB connections on the configured port whose friendly name, in lower
            // case, contains one of the listed device names.
            return ((this.Config.CommType == FT5000ConnType.USB) && ((this.Config.Port == e.COMPortNo)
                                                                     && ((e.PortFriendlyName.ToLower().IndexOf("ft5000") > -1) || (e.PortFriendlyName.ToLower().IndexOf("ft4000") > -1) || (e.PortFriendlyName.ToLower().IndexOf("varos") > -1))));
        }

        public bool GetTestModeState()
        {
            // Taken from the configured sale mode, not from the device.
            return (this.Config.SaleMode != FT5000SaleMode.Fiscal);
        }

        public void AffirmCurrentInspectionRequest()
        {
        }


        public void Dispose()
        {
            // Disposes the Comm instance; the Comm getter creates one first if none exists.
            this.Comm?.Dispose();
        }

        public bool SendDataNow()
        {
            return true;
        }

        public bool SendDataNowX(IntervalData intervalData)
        {
            return true;
        }

        public int GetUnprocessedRequestsCount()
        {
            return 0;
        }

        private string firmwareInfo;

        private string FirmwareInfo
        {
            get
            {
                // Read from the device once and cached for the lifetime of the driver, with its
                // own port open and close.
                if (firmwareInfo == null)
                {
                    Connect();
                    try
                    {
                        firmwareInfo = lowGetFirmwareInfo();
                    }
                    finally
                    {
                        Disconnect();
                    }
                }
                return firmwareInfo;
            }
        }

        public InfoDevice GetDeviceInfo()
        {
            // Combines the assembly version, the cached firmware string and the connection type.
            return new InfoDevice(typeof(FT5000Driver).Assembly.GetName().Version.ToString(), "", FirmwareInfo, Config.CommType.ToString());
        }

        public InfoEKasa GetInfoEKasa()
        {
            // Reports the cached firmware string together with the device name.
            return new InfoEKasa(FirmwareInfo, "", MyDeviceName);
        }
    }

}
