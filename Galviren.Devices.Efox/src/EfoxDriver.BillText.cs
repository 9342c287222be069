/*
 * Turns bill items, barcodes and free text into print commands for the fiscal printer. It also
 * sets per-group font attributes, runs day and X reports, and checks device state. Text goes from
 * SendBillTextItem or SendBarCode through SendText, which sets the group font, wraps the text to
 * the line width and passes each line to LowPrintMessage. SetFontAttribute compares each request
 * with LastSetFontAttributeCache and sends LowSetFontAttribute only when the group's font differs.
 * Shared fields keep the font cache, the invalid-paper line counter for the current print group,
 * and the times of the last firmware and unsent-message checks. Public operations such as
 * PrintTextFormats, XReport, DayReport and AffirmCurrentInspectionRequest wrap their work between
 * Connect and a Disconnect in a finally block.
 */
using System;
using System.Collections.Generic;
using Tools;
using Tools.Exception;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using Tools.ConvertObjects;
using System.IO.Ports;
using Galviren.Comm;
namespace Galviren.Devices.Efox
{
    public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, IDisposable, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog
    {       
        /// <summary>
        /// Sends the email command with the given address, then reads the device's boolean reply
        /// before returning.
        /// </summary>
        private void LowSetEmail(string email)
        {
            SendCommand("sCEA", email);
            ReceiveBool();
        }

        private void SendBillTextItem(Bill bill, BillItem item, bool isFiscalMode)
        {
            // The unbraced outer if covers only the inner if, so the default separator character
            // is filled in only for items that are separated from the next item; this changes the
            // caller's item.
            if(item.SeparateItemFromNextItem)
            if (string.IsNullOrEmpty(item.SeparatorChar))
            {
                item.SeparatorChar = "-";
            }

            // Bill.ToStringList takes a list, so the single item is wrapped in one; the format
            // settings are chosen by fiscal mode and built from the bill's totals.
            List<BillItem> items = new List<BillItem>();
            items.Add(item);
            List<TextItem> lineList = Bill.ToStringList(items, (isFiscalMode?DefaultFiscalFormatSettings(bill.TotalInfo):DefaultNonFiscalFormatSettings(bill.TotalInfo)), null);
            foreach (var line in lineList)
            {
                var messageType = MessageType.FREE_TEXT2;
                // An item that is only a "-" separator, with no name, code or text under it, is
                // sent as DASH_LINE. SendText then prints it as a device dash line with empty
                // text, no font change and no wrapping. Every other line uses FREE_TEXT2.
                if (item.SeparatorChar == "-" && item.ItemType == ItemType.SeparatorItem && string.IsNullOrEmpty(item.Name) && string.IsNullOrEmpty(item.Code) && string.IsNullOrEmpty(item.TextUnderItem))
                {
                    messageType = MessageType.DASH_LINE; //ak sa jedna o separator z naše viac oddelovače spôsopbia že ostáva len dashline
                }
                // printIfEmpty is true, so blank formatted lines still take up a printed line,
                // each in its own font.
                SendText(messageType, line.Text, true, line.TextFontAtt);
            }
        }

        /// <summary>
        /// Prints an optional barcode framed by its TextBefore and TextAfter lines. It returns
        /// silently when barcode printing is off in config, the barcode is null or its code is
        /// empty. Unsupported types and over-long non-QR codes are rejected with a warning and
        /// nothing is printed.
        /// </summary>
        private void SendBarCode(BarCode barCode, bool nonFiscal)
        {
            if (!Config.BarCodePrint)
            {
                return;
            }
            if (barCode == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(barCode.Code))
            {
                return;
            }
            // CodeType None means "use the configured type".
            BarCodeType barCodeType = (barCode.CodeType == BarCodeType.None) ? Config.BarCodeType : barCode.CodeType;
            // Only non-QR codes are length-limited here; a QR code of any length passes on to
            // LowPrintQRCode.
            if (barCode.Code.Length > 32 && barCodeType != BarCodeType.QR)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Warning, string.Format("Čiarový kód '{0}' má viac ako 15 znakov, preto ho nie je možné vytlačiť.", barCode.Code), false);
                return;
            }
            // None passes this check when both the barcode and the config leave the type unset. It
            // then maps to device type 3 below, like EAN13 and Code39.
            if (barCodeType != BarCodeType.QR && barCodeType != BarCodeType.Code128 && barCodeType != BarCodeType.EAN8 && barCodeType != BarCodeType.EAN13 && barCodeType != BarCodeType.Code39 && barCodeType != BarCodeType.None)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Warning, string.Format("Zariadenie E-Fox nevie vytlačiť čiarový kód '{0}' typu '{1}'. Typ môže byť len EAN8, EAN13, Code39, Code128.", barCode.Code, barCodeType.ToString()), false);
                return;
            }

            // printIfEmpty is false, so a null or blank TextBefore prints nothing.
            SendText((nonFiscal ? MessageType.NonFiscal : MessageType.FREE_TEXT1), barCode.TextBefore, false);


            // Height comes from the barcode when it carries an int, otherwise from config.
            int iBarCodeHeight = Config.BarCodeHeight;
            if (barCode.Height is int)
            {
                iBarCodeHeight = (int)barCode.Height;
            }
            //ELFP_BARCODE_HEIGHT_PARM        200
            if ((iBarCodeHeight < 1) || (iBarCodeHeight > 255))
            {
                // Any height outside 1..255 falls back to 100, for example a configured 0 or 300.
                iBarCodeHeight = 100;
            }

            // Device type codes are Code128 = 2 and EAN8 = 1; EAN13, Code39 and None all become 3.
            // QR never uses this value because it takes the separate QR call.
            int iBarCodeType = (barCodeType == BarCodeType.Code128 ? 2 : (barCodeType == BarCodeType.EAN8 ? 1 : 3));

            // The default width index is 1 for Code128 and EAN8 and 5 for the rest. The barcode's
            // own WidthIndex wins over the configured width type, and the result is clamped to
            // 1..5.
            int iBarCodeWidthIndex = (barCodeType == BarCodeType.Code128 || barCodeType == BarCodeType.EAN8 ? 1 : 5);
            if (barCode.WidthIndex is int)
            {
                iBarCodeWidthIndex = (int)barCode.WidthIndex;
            }
            else if (Config.BarCodeWidthType != BarCodeWidthType.None)
            {
                iBarCodeWidthIndex = (int)Config.BarCodeWidthType;
            }
            //ELFP_BARCODEW_INDEX_PARM        203 // sirka ciarovych ciar (podla h1 hodnoty)       1-5
            if (iBarCodeWidthIndex < 1)
            {
                iBarCodeWidthIndex = 1;
            }
            if (iBarCodeWidthIndex > 5)
            {
                iBarCodeWidthIndex = 5;
            }

            // For type 3 the width index shrinks as the code gets longer: up to 3 chars allows 5,
            // 4 chars at most 4, 5–6 at most 3, 7–9 at most 2, and 10 or more forces 1. For
            // example, a 13-digit EAN13 with the default 5 ends at 1.
            if (iBarCodeType == 3)
            {
                if (barCode.Code.Length > 3 && iBarCodeWidthIndex > 4)
                {
                    iBarCodeWidthIndex = 4;
                }
                if (barCode.Code.Length > 4 && iBarCodeWidthIndex > 3)
                {
                    iBarCodeWidthIndex = 3;
                }
                if (barCode.Code.Length > 6 && iBarCodeWidthIndex > 2)
                {
                    iBarCodeWidthIndex = 2;
                }
                if (barCode.Code.Length > 9 && iBarCodeWidthIndex > 1)
                {
                    iBarCodeWidthIndex = 1;
                }
            }
            // Code128 is capped at width index 4 whatever the length.
            if (iBarCodeType == 2 && iBarCodeWidthIndex > 4)
            {
                iBarCodeWidthIndex = 4;
            }

            // The human-readable text position is 1 = above, 2 = below (the default), and 3 for
            // any other value. The inline comment marks 3 as deferring to the device's global
            // setting. A None on the barcode falls back to the configured position first.
            int iBarCodeHRIPosition = 2;
            BarCodeStringPosition barCodeHRIPosition = (barCode.CodeStringPosition == BarCodeStringPosition.None ? Config.BarCodeStringPosition : barCode.CodeStringPosition);
            //ELFP_BARCODEHRIPOSITION_PARM    205 // 1=pismo nad ciarovym kodom, 2=pod ciarovym     1-2
            if (barCodeHRIPosition == BarCodeStringPosition.AboveCode)
            {
                iBarCodeHRIPosition = 1;
            }
            else if (barCodeHRIPosition != BarCodeStringPosition.BelowCode)
            {
                iBarCodeHRIPosition = 3; //nastavanie sa bude riadit globalnou hodnotou
            }

            // A printing failure is reported through HandleException without rethrowing, so the
            // sale goes on and TextAfter is still printed.
            try
            {
                if (barCodeType == BarCodeType.QR)
                {
                    LowPrintQRCode(barCode.Code);
                }
                else
                {
                    LowPrintBarCode(barCode.Code, iBarCodeType, iBarCodeHeight, iBarCodeWidthIndex, 2, iBarCodeHRIPosition);
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, string.Format("Nepodarila sa tlač čiarového kódú '{1}'. Predaj bude pokračovať. Dôvod zlyhania: {0}", ex.Message, barCode.Code));
            }

            SendText((nonFiscal ? MessageType.NonFiscal : MessageType.FREE_TEXT1), barCode.TextAfter, false);
        }

        /// <summary>
        /// Prints a non-fiscal sample sheet with one line per template font, each labelled with its
        /// FontAttDefNo, so users can pick a font number for formats.
        /// </summary>
        public void PrintTextFormats()
        {
            Connect();
            try
            {
                LowBeginNonFiscal();
                this.SetFontAttribute(null, EfoxDriver.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
                SendText(MessageType.NonFiscal, "Vzorkovník formátovania písma", true);
                SendText(MessageType.NonFiscal, "", true);
                SendText(MessageType.NonFiscal, "", true);
                // i runs 0..3, and bits 0 and 1 of i give the four combinations of alternative
                // size and colour: 0 none, 1 size, 2 colour, 3 both.
                for (int i = 0; i <= 3; i++)
                {
                    bool IsAltSize = FontAttribute.GetBit(i, 0);
                    bool IsAltColor = FontAttribute.GetBit(i, 1);
                    // Resets the non-fiscal line group to font number 0 before each block. With an
                    // empty cache entry this sends nothing; otherwise it replaces the font left by
                    // the previous block's samples.
                    SetFontAttribute(0, EfoxDriver.FontAttributeGroup.FP_FAG_NONFISCAL_LINE); //pre istotu
                    
                    // priprava
                    if(IsAltSize || IsAltColor)
                    {
                        SendText(MessageType.NonFiscal, "", true);
                        SendText(MessageType.NonFiscal, "", true);
                        SendText(MessageType.NonFiscal, "", true);
                        SendText(MessageType.NonFiscal, "", true);
                        string labelForAlt = "";
                        if (IsAltSize && !IsAltColor)
                        {
                            labelForAlt = "Alternatívna veľkosť písma";
                        }
                        if (!IsAltSize && IsAltColor)
                        {
                            labelForAlt = "Alternatívna farba písma";
                        }
                        if (IsAltSize && IsAltColor)
                        {
                            labelForAlt = "Alternatívna veľkosť a farba písma";
                        }
                        SendText(MessageType.NonFiscal, labelForAlt, true);
                        SendText(MessageType.NonFiscal, "", true);
                        SendText(MessageType.NonFiscal, "", true);
                    }
     
                    List<FontAttribute> fontAttributeList = FontAttribute.GetTemplateList(IsAltSize, IsAltColor);

                    foreach (FontAttribute fontAtt in fontAttributeList)
                    {
                        SendText(MessageType.NonFiscal, fontAtt.FontAttDefNo.ToString()+". Nefiskálny doklad", true, fontAtt);
                    }
                }
                // A null attribute becomes a default FontAttribute, so the footer prints in the
                // default font rather than the last sample's font.
                SetFontAttribute((FontAttribute)null, EfoxDriver.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
                SendText(MessageType.NonFiscal, "", true);
                SendText(MessageType.NonFiscal, "", true);
                SendText(MessageType.NonFiscal, "", true);
                SendText(MessageType.NonFiscal, "Z predlohy si vyberte číslo písma, ktorým chcete formátovať text", true);
                SendText(MessageType.NonFiscal, "", true);
                SendText(MessageType.NonFiscal, "", true);
                SendText(MessageType.NonFiscal, "", true);
                try
                {
                    // The read timeout is widened only for closing the document, by the print
                    // timeout plus 30 per-item allowances, and is restored even if closing throws.
                    SetReadTimeout(ReadTimeoutForPrint + (ReadTimeoutPerItem * 30));
                    LowEndNonFiscal(true);
                }
                finally
                {
                    SetReadTimeout(ReadTimeout);
                }
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Chooses the font for a group by precedence: an explicit attribute, then every configured
        /// BillItemFormat for that group (each with its own line number), then the default font.
        /// The default is used when config has no formats or none match the group.
        /// </summary>
        public void SetFontAttribute(EfoxDriver.FontAttributeGroup group, FontAttribute extFA)
        {
            if (extFA != null)
            {
                SetFontAttribute(extFA, group);
                return;
            }
            if (Config.BillItemFormats == null)
            {
                SetFontAttribute((FontAttribute)null, group);
                return;
            }
            List<BillItemFormat> formats = Config.BillItemFormats.Where(x => x.Destination == group).ToList();
            if (formats.Count == 0)
            {
                SetFontAttribute((FontAttribute)null, group);
                return;
            }
            foreach (BillItemFormat format in formats)
            {
                SetFontAttribute(format.TextNo, group, format.LineNo);
            }
        }
        
        /// <summary>
        /// Pushes bill-level fonts to the date/time, total and change groups. It then applies
        /// configured formats for any other non-zero destination that the bill did not already set.
        /// bill.BillItems must not be null, while a null Payments list is skipped.
        /// </summary>
        private void SetSavedFontAttributeGroup(Bill bill)
        {
            int counter = 0;
            List<FontAttributeGroup> setFontAttributeGroup= new List<FontAttributeGroup>();

            if (bill.DateInfo != null && bill.DateInfo.Font != null && bill.DateInfo.Font.FontAttDefNo > 0)
            {
                counter++;
                SetFontAttribute(bill.DateInfo.Font, FontAttributeGroup.FP_FAG_DATE_TIME,0);                
                setFontAttributeGroup.Add(FontAttributeGroup.FP_FAG_DATE_TIME);
            }

            // When a TotalSumar item exists, only its font counts. If that item has no font,
            // TotalInfo's font is not used as a fallback.
            BillItem totalItem = bill.BillItems.Where(x => x.ItemType == ItemType.TotalSumar).FirstOrDefault();
            if (totalItem != null)
            {
                if (totalItem.FontAtt != null && totalItem.FontAtt.FontAttDefNo > 0)
                {
                    counter++;
                    SetFontAttribute(totalItem.FontAtt, FontAttributeGroup.FP_FAG_TOTAL,0);                    
                    setFontAttributeGroup.Add(FontAttributeGroup.FP_FAG_TOTAL);
                }
            }
            else if (bill.TotalInfo != null && bill.TotalInfo.Font != null && bill.TotalInfo.Font.FontAttDefNo > 0)
            {
                counter++;                
                SetFontAttribute(bill.TotalInfo.Font, FontAttributeGroup.FP_FAG_TOTAL,0);                
                setFontAttributeGroup.Add(FontAttributeGroup.FP_FAG_TOTAL);
            }

            if (bill.Payments != null)
            {
                // Only the first cash-back payment with a non-zero value and a positive font
                // number sets the change group.
                if (bill.Payments.Any(x => x.MediumOfPayment == MediumOfPayment.CashBack && x.PaymentValue != 0 && x.FontAtt > 0)) //aby sa tlacil popis
                {
                    Bill.Payment change = bill.Payments.Where(x => x.MediumOfPayment == MediumOfPayment.CashBack && x.PaymentValue != 0 && x.FontAtt > 0)
                        .FirstOrDefault();
                    if (change != null)
                    {
                        counter++;
                        SetFontAttribute(change.FontAtt, FontAttributeGroup.FP_FAG_CHANGE,0);                        
                        setFontAttributeGroup.Add(FontAttributeGroup.FP_FAG_CHANGE);
                    }

                }
            }
            
            if (Config.BillItemFormats != null)
            {
                foreach (var bif in Config.BillItemFormats)
                {
                    // Destination 0 is skipped, and groups already set from the bill are not
                    // overwritten by config, so bill data wins over configuration.
                    if (bif != null && (int)bif.Destination != 0) //vyhodnocujeme v inej casti jedine hotove nastavenia
                    {
                        if(!setFontAttributeGroup.Contains(bif.Destination)) //ak uz bolo nastavene z bally alebo z konfigurácie
                        {
                            counter++;
                            SetFontAttribute(bif.FontAttribute, bif.Destination, bif.LineNo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the fonts last sent to the device, as group, line and font number. A null list
        /// means nothing has been recorded yet, and the next SetFontAttribute call then always
        /// sends.
        /// </summary>
        public List<BillItemFormat> LastSetFontAttributeCache
        {
            get
            {
                return this.lastSetFontAttributeCache;
            }
            set
            {
                this.lastSetFontAttributeCache = value;
            }
        }

        /// <summary>
        /// Wraps a bare font number in a FontAttribute and uses the same cached send path.
        /// </summary>
        public void SetFontAttribute(int fontAttributeNo, EfoxDriver.FontAttributeGroup group, int? line=null)
        {
            SetFontAttribute(new FontAttribute(fontAttributeNo), group, line);
        }

        /// <summary>
        /// Sends a group's font to the device unless the cache shows it is already set. Group
        /// values above 1000 are ignored completely, and a null attribute means the default font.
        /// </summary>
        public void SetFontAttribute(FontAttribute fontAttribute, EfoxDriver.FontAttributeGroup group, int? line = null)
        {
            if ((int)group > 1000)
            {
                return;
            }
            if (fontAttribute == null)
            {
                fontAttribute = new FontAttribute();
            }

            if (LastSetFontAttributeCache != null)
            {

                // Header and trailer groups are cached per line, with a null line counted as 0;
                // all other groups have one entry whatever the line.
                var item = LastSetFontAttributeCache.Where(x => x.Destination == group && (!(group == FontAttributeGroup.FP_FAG_HEADER || group == FontAttributeGroup.FP_FAG_TRAILER) || x.LineNo == line.GetValueOrDefault())).FirstOrDefault();
                if (item != null)//ak tu je, musi byt rovnaky font ako je nasatveny na mobilnej jednotke, inak treba posla nove nastavenie mobilnej jednotky
                {
                    if (item.TextNo == fontAttribute.FontAttDefNo)
                    {
                        return;
                    }
                    LastSetFontAttributeCache.Remove(item);
                } else
                {
                    // With no cache entry for the group, a default (number 0) request sends
                    // nothing. Only non-zero fonts are ever cached, so after a default is sent the
                    // group has no entry and later defaults are skipped.
                    if (fontAttribute.FontAttDefNo == 0) //ak je prazdny, a este nie je tak nie je potreba posielat novy
                    {
                        return;
                    }
                }
            }

            int val = 0;

            // Ak su obe cisla podobne da ich nastavit nato aby pismo bolo normalne
            if (NormalFontLineLength != PropFontALineLength)
            {
                val = FontAttribute.SetBit(val, 0, !fontAttribute.AlternativeFontType);
            }
            else
            {
                val = FontAttribute.SetBit(val, 0, fontAttribute.AlternativeFontType);
            }
            // Bits 1–5 carry double width, double height, bold, underline and alternative colour,
            // in that order.
            val = FontAttribute.SetBit(val, 1, fontAttribute.DoubleWidth);
            val = FontAttribute.SetBit(val, 2, fontAttribute.DoubleHeight);
            val = FontAttribute.SetBit(val, 3, fontAttribute.Bold);
            val = FontAttribute.SetBit(val, 4, fontAttribute.Underline);
            val = FontAttribute.SetBit(val, 5, fontAttribute.AlternativeColor);

            LowSetFontAttribute((int)group, line.GetValueOrDefault(), val);

            if (LastSetFontAttributeCache == null)
            {
                LastSetFontAttributeCache = new List<BillItemFormat>();
            }
            if (fontAttribute.FontAttDefNo != 0)
            {
                LastSetFontAttributeCache.Add(new BillItemFormat() { LineNo = line.GetValueOrDefault(), TextNo = fontAttribute.FontAttDefNo, Destination = group });
            }
        }

        /// <summary>
        /// Forwards to the full overload with no font (the group's configured or default font) and
        /// no print-group mark.
        /// </summary>
        private void SendText(MessageType messageType, string textToPrint, bool printIfEmpty)
        {
            SendText(messageType, textToPrint, printIfEmpty, null, null);
        }

        private void SendText(MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa)
        {
            SendText(messageType, textToPrint, printIfEmpty, fa, null);
        }

        /// <summary>
        /// Built once on first use: the alternative font type is chosen when the alternative font
        /// fits more characters per line than the normal one.
        /// </summary>
        public FontAttribute PaperNotValidFontAttribute
        {
            get
            {
                if(paperNotValidFontAttribute==null)
                {
                    paperNotValidFontAttribute = new FontAttribute();
                    paperNotValidFontAttribute.AlternativeFontType = AltFontLineLength > NormalFontLineLength;
                }
                return paperNotValidFontAttribute;
            }
        }

        public string PaperNotValidText
        {
            get
            {
                if (paperNotValidText == null)
                {
                    // The marker text is left-padded to the longer of the two line lengths, so it
                    // prints right-aligned. The value is computed once and kept.
                    paperNotValidText = "NEPLATNÝ DOKLAD".PadLeft((AltFontLineLength > NormalFontLineLength ? AltFontLineLength : NormalFontLineLength),' ');
                }
                return paperNotValidText;
            }
        }

        /// <summary>
        /// Prints text of any length as wrapped device lines and can interleave an invalid-document
        /// marker for a print group. printGroupMarkTime identifies the group; consecutive calls
        /// with the same value share one line counter.
        /// </summary>
        private void SendText(MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa, DateTime? printGroupMarkTime)
        {
            // Dash, dot and empty lines are single device commands: no font change, wrapping or
            // empty-text check.
            if (messageType == MessageType.DASH_LINE || messageType == MessageType.DOT_LINE || messageType == MessageType.EMPTY_LINE)
            {
                LowPrintMessage(messageType, "");
                return;
            }                        
            // The font is set before the empty-text check, so even a skipped blank text can change
            // the group's font on the device.
            SetFontAttribute(fa, (messageType == MessageType.NonFiscal ? EfoxDriver.FontAttributeGroup.FP_FAG_NONFISCAL_LINE : EfoxDriver.FontAttributeGroup.FP_FAG_MESSAGE));

            List<string> textSpllited = new List<string>();
            if (string.IsNullOrEmpty(ToolsLocal.TrimOrDefault(textToPrint)))
            {
                if (printIfEmpty == false)
                {
                    return;
                }
            }
            // Width comes from the chosen font; non-non-fiscal message lines lose 4 characters.
            // For example, a width of 40 gives 36, and a 90-character fiscal line prints as 36, 36
            // and 18.
            int iLineLength = FontAttribute.GetLineLength(fa, NormalFontLineLength, AltFontLineLength, false);
            if (messageType != MessageType.NonFiscal)
            {
                iLineLength -= 4;
            }

            textToPrint = ConvertToFMChar(textToPrint);
            // All three newline styles split the text, so mixed line endings each start a new
            // printed line.
            string[] splittedText = textToPrint.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            foreach (string text in splittedText)
            {
                string s = text;
                bool isEmptyLine = false;
                for (; ; )
                {
                    // A blank or whitespace-only segment prints as one space so the line is kept.
                    // A whitespace-only remainder left after chunking is also printed as a single
                    // space.
                    if (string.IsNullOrEmpty(s.Trim()))
                    {
                        textSpllited.Add(" ");
                        isEmptyLine = true;
                        break;
                    }
                    if (s.Length <= iLineLength)
                    {
                        break;
                    }
                    textSpllited.Add(s.Substring(0, iLineLength));
                    s = s.Substring(iLineLength);
                }
                if (!isEmptyLine)
                {
                    textSpllited.Add(s);
                }
            }
            // A different mark time, including a change to or from null, starts a new group and
            // resets the line counter.
            if (lastSendTextGroupMarkTime != printGroupMarkTime)
            {
                lastSendTextGroupMarkTime = printGroupMarkTime;
                lastSendTextGroupLineNo = 0;
            }
            // The marker is used only for non-fiscal text, with the config option on and a mark
            // time given.
            bool printPaperNotValid = (messageType == MessageType.NonFiscal && Config.PrintNotValidPaper && printGroupMarkTime.HasValue && lastSendTextGroupMarkTime == printGroupMarkTime);
            foreach (string text in textSpllited)
            {
                LowPrintMessage(messageType, text);
                // The counter counts every non-empty printed line, including the single-space
                // blank lines, across calls of the same group. With lines A, B and C, the marker
                // follows B. The marker uses its own font, and the caller's font is restored right
                // after it.
                if (printPaperNotValid && !string.IsNullOrEmpty(text))
                {
                    lastSendTextGroupLineNo++;
                    if (lastSendTextGroupLineNo % 2 == 0)
                    {
                        SetFontAttribute(PaperNotValidFontAttribute, EfoxDriver.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);                        
                        LowPrintMessage(messageType, PaperNotValidText);
                        SetFontAttribute(fa, (messageType == MessageType.NonFiscal ? EfoxDriver.FontAttributeGroup.FP_FAG_NONFISCAL_LINE : EfoxDriver.FontAttributeGroup.FP_FAG_MESSAGE));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a payment medium to the printed label; CreditCard and any unlisted medium share the
        /// generic "Platba".
        /// </summary>
        private string GetModeOfPaymentText(MediumOfPayment mop)
        {
            //mopId 1 - hotovostna platba;
            //mopId 2 - bezhotovostna platba; karty, stravenky, atd
            //mopId 3 - KREDIT - "Bonusový kredit", napr. Nike
            //mopId 4 - STRAVNÉ - "Stravenky", napr. Sodexo
            //mopId 5 - SPLÁTKA

            switch (mop)
            {                
                case MediumOfPayment.Cash:
                    return "Hotovosť";
                case MediumOfPayment.Cheque:
                    return "Šek";
                case MediumOfPayment.Credit:
                    return "Kredit";
                case MediumOfPayment.EatTicket:
                    return "Stravné lístky";
                case MediumOfPayment.Partial:
                    return "Splátky";
                case MediumOfPayment.CreditCard:
                    return "Platba";
            }
            return "Platba"; //brani sa, pretoze predtym to tak bolo a mozno niekto sa na to spolieha
        }

        /// <summary>
        /// Maps a payment medium to the numeric id listed in the comment below; every path returns
        /// a number. Cheque and CreditCard share 2, and any unlisted medium falls back to 1.
        /// </summary>
        private int? GetModeOfPaymentId(MediumOfPayment mop)
        {
            // Elfp sa pouziva tento mapovaci zoznam
            //1 - hotovostna platba;
            //2 - bezhotovostna platba; karty, stravenky, atd
            //3 - KREDIT - "Bonusový kredit", napr. Nike
            //4 - STRAVNÉ - "Stravenky", napr. Sodexo
            //5 - SPLÁTKA

            switch (mop)
            {
                case MediumOfPayment.Cash:
                    return 1;
                case MediumOfPayment.Cheque:
                    return 2;
                case MediumOfPayment.Credit:
                    return 3;
                case MediumOfPayment.EatTicket:
                    return 4;
                case MediumOfPayment.Partial:
                    return 5;
                case MediumOfPayment.CreditCard:
                    return 2;
            }
            return 1; //brani sa, pretoze predtym to tak bolo a mozno niekto sa na to spolieha
        }

        /// <summary>
        /// Returns true only when LowPrintXReport completes; any exception passes to the caller
        /// after Disconnect.
        /// </summary>
        public bool XReport()
        {
            Connect(false);
            try
            {
                LowPrintXReport();
                return true;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Prints the daily closing (Z report) and returns its number and the closed day's start
        /// date. It throws a warning MessageException when no day is open on the device.
        /// </summary>
        public DayReportInfo DayReport()
        {
            DayReportInfo reportInfo = new DayReportInfo();
            Connect(false);
            try
            {
                if (!PropDayOpened)
                {
                    throw new MessageException("Na fiskálnom module nie je rozúčtovaný nový deň. Uzávierku na zariadení nie je potrebné vykonať.", TraceEventType.Warning) { ShowBallon = true };
                }
                DateTime? dayStart = LowGetDate(EfoxDriver.DateType.FP_DT_START);
                if (dayStart.HasValue)
                {
                    reportInfo.ClosedDay = dayStart.Value;
                }
                bool repeat = false;
                // While the Z report fails with device error "111", the loop logs a waiting
                // message and retries every 5 seconds, with no retry limit. Any other FPException
                // is rethrown.
                do
                {
                    try
                    {
                        repeat = false;
                        LowPrintZReport();
                    }
                    catch (EfoxDriver.FPException ex)
                    {
                        if (ex.FPErrorCode == "111")
                        {
                            OnLogDevice("Čakám na výmenu papiera v tlačiarni pre vykonanie uzávierky. " + ex.FPErrorCode, TraceEventType.Information);
                            Thread.Sleep(5000);
                            repeat = true;
                        }
                        else
                        {
                            throw;
                        }
                    }
                } while (repeat);
                // The report number is read with a different LowGetData index for e-kasa and for
                // other devices.
                if (IsEKasa)
                {
                    reportInfo.ReportNo = ToolsLocal.ToInt(LowGetData(65, 0));
                }
                else
                {
                    reportInfo.ReportNo = ToolsLocal.ToInt(LowGetData(75, 0));
                }
                reportInfo.ReportPrinted = true;
                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Bola vykonaná denná uzávierka číslo {0}.", reportInfo.ReportNo), false);
            }
            finally
            {
                // Disconnect errors are logged rather than thrown, so they never hide the report
                // result or an earlier exception.
                try
                {
                    Disconnect();
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false);
                }
            }
            // The journal export runs after disconnecting, for non-e-kasa devices when enabled in
            // config. Its failure does not fail the closing; it only sets warning text on the
            // returned info. MessageException is not passed to HandleException, but other
            // exceptions are.
            if (!IsEKasa && Config.AutoExportJournlaToSDMemory)
            {
                try
                {
                    ExportJournalToExternDevice();
                }
                catch (MessageException ex)
                {
                    reportInfo.RerortInfoText = string.Format("Denná uzávierka bola vykonaná úspešne, ale nepodarilo sa presunúť žurnál na pamäťovú kartu: {0}", ex.Message);
                    reportInfo.ReportInfoType = TraceEventType.Warning;
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false);
                    reportInfo.RerortInfoText = string.Format("Denná uzávierka bola vykonaná úspešne, ale nepodarilo sa presunúť žurnál na pamäťovú kartu: {0}", ex.Message);
                    reportInfo.ReportInfoType = TraceEventType.Warning;
                }
            }
            return reportInfo;
        }

        public MonthReportInfo MonthReport()
        {
            throw new MessageException("Zariadenie nepodporuje tlač mesačnej uzávierky.");
        }

        public bool CopyLastMonthReport()
        {
            throw new MessageException("Zariadenie nepodporuje tlač kópie poslednej mesačnej uzávierky.");
        }

        /// <summary>
        /// Reports free protected memory as 100 minus ProtectedStorageUsage, for both text and
        /// binary state. Any failure leaves the defaults of 100% and an empty message. Example:
        /// usage 93 with tolerance 10 gives 7 &lt; 10, so the near-full message is used.
        /// </summary>
        public JournalStateInfo GetJournalMemoryState()
        {
            JournalStateInfo state = new JournalStateInfo() { TextMemoryState = 100, BinaryMemoryState = 100, Message = "" };
            try
            {
                int usage = ProtectedStorageUsage;
                state.TextMemoryState = 100 - usage;
                state.BinaryMemoryState = state.TextMemoryState;
                state.Message = string.Format("Voľná pamäť Chdú: {0}%.", 100 - usage);
                if (100 - usage < Config.ControlFreeJournalTolerance)
                {
                    state.Message = string.Format("Pamäť Chdú je takmer plná. Bude potrebná výmena, pri jej zaplnení sa zariadenia zablokuje. Voľná pamäť Chdú: {0}%.", 100 - usage);
                }
            }
            catch (Exception)
            {
            }
            return state;
        }

        public bool YearReport()
        {
            throw new MessageException("Ročnú uzávierku zariadenie nepodporuje.");
        }

        /// <summary>
        /// Confirms the currently fired inspection request by its type. It throws a warning when
        /// none is fired, and always disconnects.
        /// </summary>
        public void AffirmCurrentInspectionRequest()
        {
            Connect();
            try
            {
                EfoxDriver.InspectionRequest request = LowGetInspectionRequest(EfoxDriver.InspectionRequestType.FP_INSPRQ_FIRED);
                if (request != null && request.IsFired)
                {
                    LowAffirmInspectionRequest(request.InspectionRequestType);
                    return;
                }
                throw new MessageException("Nie je žiadny aktívny alarm, ktorý je potrebné potvrdiť.", TraceEventType.Warning);
            }
            finally
            {
                Disconnect();
            }
        }

        public DateTime? ControledOpenDay
        {
            get
            {
                return controledOpenDay;
            }
            set
            {
                controledOpenDay = value;
            }
        }

        /// <summary>
        /// Decides whether a port-change event refers to this device's port; only RS232 and USB
        /// connections can match. The friendly-name check lowercases the name first, so it ignores
        /// case.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            if (Config.CommType != ElfpConnType.RS232 && Config.CommType != ElfpConnType.USB)
            {
                return false;
            }
            bool isSamePort = false;
            if (Config.PortAuto)
            {
                // With automatic port selection, reading the current port number may throw. The
                // port then counts as the same, and the event's COM number is adopted when the
                // friendly name matches.
                try
                {
                    isSamePort = this.Comm.SerialPortNumber == e.COMPortNo;
                }
                catch (Exception)
                {
                    isSamePort = true;
                    if (e.PortFriendlyName.ToLower().IndexOf("efox") > -1)
                    {
                        this.Comm.SerialPortNumber = e.COMPortNo;
                    }
                }
            }
            else
            {
                isSamePort = this.Comm.SerialPortNumber == e.COMPortNo;
            }
            // A matching port number alone is not enough; the friendly name must also match.
            return isSamePort && e.PortFriendlyName.ToLower().IndexOf("efox") > -1;
        }

        private Answer infoOdpoved { get; set; }

        /// <summary>
        /// Returns null when device checks are off or the protocol is not 3.0, and also when
        /// nothing is worth warning about. Otherwise it returns one CheckState answer with all
        /// warnings joined by newlines.
        /// </summary>
        private Answer CheckDevice(bool doForceCheckFW = false, bool doForceCheckNoSentMsg = false)
        {
            if (!Config.CheckDevice || !IsProtocol30)
            {
                return null;
            }
            List<string> warnings = new List<string>();
            // The firmware deadline is checked when forced or when the configured number of days
            // has passed since the last check.
            if (doForceCheckFW || lastCheckFirmware.AddDays(Config.CheckDeviceFWUpdateInterval) < DateTime.Now)
            {
                // A forced check on an embedded system does not move the last-check time, so the
                // next scheduled check stays due.
                if (!GlobalGalviren.Embedded || !doForceCheckFW)
                {
                    lastCheckFirmware=DateTime.Now;
                }
                OnLogDevice("Kontrola dátumu pre aktualizáciu firmware", TraceEventType.Information);
                DateTime ddate = LowGetMandatoryFirmwareUpdateDateTime();

                
                // Only a deadline in the future that is not MaxValue produces a warning.
                if (ddate > DateTime.Now && ddate < DateTime.MaxValue)
                {
                    string message = "Firmware aktualizáciu je potrebné vykonať do " + ddate.ToString() + ". Inak sa zariadenie zablokuje.";
                    OnLogDevice(message, TraceEventType.Information);
                    warnings.Add(message);
                    // The warning is kept for repeat reports only within
                    // CheckDeviceFWUpdateMaxDays of the deadline. For example, a deadline 10 days
                    // away with a 14-day limit is kept; one 30 days away clears it.
                    permanentFWWarning = (DateTime.Now > ddate.AddDays(-Config.CheckDeviceFWUpdateMaxDays) ? message : "");
                }
            } else
            {
                // Between firmware checks, the kept warning is added again so it shows on every
                // check.
                if (!string.IsNullOrEmpty(permanentFWWarning))
                {
                    warnings.Add(permanentFWWarning);
                }
            }
            // The unsent-message count is checked when forced or after the configured number of
            // hours. A negative count is ignored, and only a count above the configured maximum
            // becomes a warning.
            if (doForceCheckNoSentMsg || lastCheckTest.AddHours(Config.CheckDeviceUnsentMessageInterval) < DateTime.Now)
            {
                lastCheckTest = DateTime.Now;
                int pocet = GetUnprocessedRequestsCount();
                if (pocet > -1)
                {
                    OnLogDevice("Počet neodoslaný správ: " + pocet.ToString(), TraceEventType.Information);
                    if (pocet > Config.CheckDeviceMaxUnsentMessageWarrning)
                    {
                        warnings.Add("Počet neodoslaný správ v zariadení je: " + pocet.ToString() + ". Preverte stav zariadenia.");
                    }
                }
            }
            if (warnings.Count > 0)
            {

                return new Answer(Command.CheckState, string.Join("\n", warnings), TraceEventType.Warning);

            }
            return null;
        }
    } //class
}
//namespace
