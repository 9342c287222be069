/*
 * Prints one bill on the EFox fiscal printer and reports the resulting document back into the
 * bill. It first checks the bill before touching the device. In non-eKasa mode it turns zero-price
 * or zero-quantity items into text lines, sums the expected total, and compares it with the
 * payments. It then connects and syncs header/trailer bitmaps and format profile, switches
 * training mode, and prints either plain non-fiscal copies or a fiscal receipt with items,
 * discounts, payment totals, trailing items, footer, drawer and closing. Afterwards it reads the
 * last document from the device, builds an Answer and, for eKasa, stores UID/OKP and prints
 * duplicates. The fields lastBillGuidDoneStatus and checkBillStatus carry state between calls so
 * that a receipt with the same GUID is not printed twice.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using Tools;
using Tools.Enums;
using Galviren.Comm;

namespace Galviren.Devices.Efox
{
    public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation
    {
        /// <summary>
        /// Returns true on success and false only when a Warning (from
        /// BillPrintedButWarningException or a pending firmware update) replaced an Information
        /// answer. Validation failures throw MessageException before any connection is opened.
        /// </summary>
        public bool SendBill(Bill bill)
        {
            int deleteForNegativeQuantity = -1;
            // Printing an invoice payment needs a protocol version of 46 or higher; a printer
            // reporting 45 is rejected here.
            if (bill.BillType == BillType.PaperPayment && PropProtocolVersionInt < 46)
            {
                throw new MessageException("Aktuálna verzia firmware fiskalnej tlačiarne EFox nepodporuje úhradu faktúry. Zariadenie je potrebné aktualizovať.");
            }
            // On an eKasa device every fiscal bill must carry EKasaData, because paragon and
            // customer data are later read from it and the returned UID/OKP are written back into
            // it.
            if (!bill.NonFiscal && IsEKasa && bill.EKasaData == null)
            {
                throw new MessageException(Galviren.Properties.Resources.EKasa_NotEnableEKasaMode, TraceEventType.Error);
            }
            // Holds a warning raised while closing the fiscal receipt. It is applied to the Answer
            // only at the end, so the receipt is still finished and numbered first.
            MessageException msgWarnning = null;
            // Set when any normal item is a coupon. It selects the single-purpose-voucher receipt
            // type and suppresses sending payments as totals.
            bool discountAsCoupon = false;
            // Expected bill total from the validation pass. It is reset and rebuilt from the
            // printed items before the payment totals are sent.
            decimal price = 0m;
            if (!bill.NonFiscal)
            {
                // First pass edits the bill items in place, so the caller sees the changed
                // ItemType and Name afterwards.
                foreach (BillItem item in bill.BillItems)
                {
                    if (item != null)
                    {
                        if (item.ItemType == ItemType.Normal)
                        {
                            if (!IsEKasa)
                            {
                                // Outside eKasa, a normal item with zero unit price or zero
                                // quantity becomes a text item. Quantity and price are folded into
                                // its name, and every later pass skips it as non-normal.
                                if (item.UnitPrice == 0 || item.Quantity == 0)
                                {
                                    item.ItemType = ItemType.TextItem;

                                    // Usable width is the line length for the item's font minus 8.
                                    // For example, a 40-character line gives 32.
                                    int width = FontAttribute.GetLineLength(item.FontAtt, NormalFontLineLength, AltFontLineLength, false);
                                    width -= 8;

                                    switch (Config.FormatProfile)
                                    {
                                        case FPFormatProfile.FP_FP_Compressed:
                                            {
                                                string name = item.Name;
                                                // Compressed profile right-aligns "qty unit*price"
                                                // on the same line. For example, name "Bread",
                                                // quantity 0, unit "ks" and price 1.5 give the
                                                // suffix "0ks*1.5" (7 chars), and the name is padded
                                                // to 25 so the line totals 32; a longer name is not
                                                // truncated.
                                                item.Name = $"{item.Quantity ?? 0}{item.UnitText}*{item.UnitPrice ?? 0}";
                                                item.Name = name.PadRight(width - item.Name.Length) + item.Name;
                                            }
                                            break;
                                        case FPFormatProfile.FP_FP_Expanded:
                                            // Expanded profile moves quantity+unit and unit price
                                            // to a second line, each right-aligned in 12 columns.
                                            item.Name += "\r\n";
                                            item.Name += $"{item.Quantity ?? 0}{item.UnitText}".PadLeft(12);
                                            item.Name += $"{item.UnitPrice ?? 0}".PadLeft(12);
                                            break;
                                        case FPFormatProfile.FP_FP_Optimized:
                                            {
                                                string name = item.Name;
                                                // Optimized profile builds " qty unit". For example,
                                                // " 0ks" is 4 characters, so "Tea" is padded to 8
                                                // and the pair fills 12 columns; a name of 8 or more
                                                // characters stays on its own line with the suffix
                                                // right-aligned in 12 below. The unit price is then
                                                // appended in another 12 columns.
                                                item.Name = $" {item.Quantity ?? 0}{item.UnitText}";
                                                if (name.Length < 12 - item.Name.Length)
                                                {
                                                    item.Name = name.PadRight(12 - item.Name.Length) + item.Name;
                                                }
                                                else
                                                {
                                                    item.Name = name + "\r\n" + item.Name.PadLeft(12);
                                                }
                                                item.Name += $"{item.UnitPrice ?? 0}".PadLeft(12);
                                            }
                                            break;
                                        case FPFormatProfile.FP_FP_Reduced:
                                            {
                                                string name = item.Name;
                                                // Reduced profile uses the same layout with a
                                                // 19-column block and prints no unit price. Profiles
                                                // not listed keep the name unchanged, but the item
                                                // has still become text.
                                                item.Name = $" {item.Quantity ?? 0}{item.UnitText}";
                                                if (name.Length < 19 - item.Name.Length)
                                                {
                                                    item.Name = name.PadRight(19 - item.Name.Length) + item.Name;
                                                }
                                                else
                                                {
                                                    item.Name = name + "\r\n" + item.Name.PadLeft(19);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }

                            // The coupon check also covers items just converted to text above,
                            // because the normal-type test ran before the conversion.
                            if (item.ItemIsCoupon)
                            {
                                discountAsCoupon = true;
                            }
                        }
                    }
                }
                // Second pass computes the expected total with the same discount arithmetic as the
                // printing loop further down. Both must stay identical, or the payment check
                // compares against a different sum than the one printed.
                foreach (BillItem item in bill.BillItems)
                {
                    if (item.ItemType == ItemType.Normal)
                    {
                        decimal itemPrice = item.Price ?? 0m;
                        decimal baseItemPrice = item.Price ?? 0m;
                        decimal unitPrice = item.UnitPrice ?? 0m;
                        decimal discountCash = 0;
                        if (Config.SendDiscountItem && item.DiscountItem != null)
                        {
                            if (item.Quantity.HasValue
                                && item.DiscountItem.discount.HasValue
                                && item.DiscountItem.dph.HasValue
                                && item.Quantity > 0
                                && item.DiscountItem.discount > 0
                                && item.DiscountItem.discountCash > 0)
                            {
                                // Rebuilds the undiscounted price from the discounted one. For
                                // example, unit price 2.00, quantity 3, Price 5.40 and
                                // discountCash 0.20 give 2.20 per unit and 6.60 in total, so
                                // discountCash becomes 6.60 - 5.40 = 1.20.
                                decimal calcUnitPriceWithDiscount = unitPrice + Round(item.DiscountItem.discountCash ?? 0, 3);
                                decimal? calcTotalPriceWithDiscount = calcUnitPriceWithDiscount * item.Quantity;
                                decimal intCalcTotalPriceWithDiscount = calcTotalPriceWithDiscount ?? 0;
                                discountCash = Round(intCalcTotalPriceWithDiscount, 2) - Round(baseItemPrice, 2);
                                // Unless discounts are sent as text outside eKasa, the item is
                                // priced at the undiscounted 2.20/6.60 and the 1.20 is handled as
                                // a separate discount; in text mode the item keeps 2.00/5.40.
                                if (!Config.SendDiscountItemAsText || IsEKasa)
                                {
                                    unitPrice = calcUnitPriceWithDiscount;
                                    itemPrice = intCalcTotalPriceWithDiscount;
                                }
                            }
                        }

                        // Unit prices carry 3 decimals and line totals 2, matching what is sent to
                        // the printer later.
                        unitPrice = Round(unitPrice, 3);
                        itemPrice = Round(itemPrice, 2);
                        if (!IsEKasa)
                        {
                            // Outside eKasa a zero or negative unit price is refused. Zero prices
                            // normally became text items in the first pass, so negative values are
                            // what usually reach this check.
                            if (unitPrice <= 0)
                            {
                                throw new MessageException($"Položka '{item.Name}' nemôže mať {(unitPrice == 0 ? "nulovú" : "zápornú")} jednotkovú cenu. Predaj nie je možné vykonať.", TraceEventType.Error, bill.OriginalXml);
                            }
                            if (itemPrice == 0)
                            {
                                throw new MessageException($"Položka '{item.Name}' nemôže mať {(itemPrice == 0 ? "nulovú" : "nulovú")} položkovú cenu. Predaj nie je možné vykonať.", TraceEventType.Error, bill.OriginalXml);
                            }
                        }

                        // Only the undiscounted-plus-discount variant subtracts here, so both
                        // variants add up to the discounted line total. In the example, 6.60 -
                        // 1.20 gives 5.40, the same as adding 5.40 directly in text mode.
                        if (discountCash > 0 && (!Config.SendDiscountItemAsText || IsEKasa))
                        {
                            price -= discountCash;
                        }
                        price += itemPrice;
                    }
                }

                // kontrola celkovej ceny platidiel
                var modeOfPaymentsSum = bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.None && x.PaymentValue > 0).Count();
                // The check runs only if at least one payment with a medium and a positive value
                // exists.
                if (modeOfPaymentsSum > 0)
                {
                    IEnumerable<Bill.Payment> payments = bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.None);
                    if (payments.Count() > 0)
                    {
                        // Cash-back counts negatively. For example, cash 10 with cash-back 2 gives
                        // 8, which must equal the bill total of 8.
                        decimal paymentSum = payments.Sum(x => (x.MediumOfPayment == MediumOfPayment.CashBack ? -1 : 1) * x.PaymentValue);
                        // Absolute values are compared, so a refund of -8 paid by 8 passes. The
                        // check is skipped when either sum is zero.
                        if (paymentSum != 0 && price != 0 && Math.Abs(paymentSum) != Math.Abs(price))
                        {
                            // The format puts the payment sum in the first placeholder and the
                            // bill total in the second, though the arguments are passed in the
                            // opposite order.
                            MessageException msgException = new MessageException(string.Format("Účtenka nemá správne definované platidlá (suma platidiel:{1}, suma účtenky: {0}). Skontrolujte prosím nastavenie zaokrúhľovania.", price, paymentSum), Config.DeniedTotalPriceWithPaymentsDiff2 ? TraceEventType.Error : TraceEventType.Warning, bill.OriginalXml);
                            // With DeniedTotalPriceWithPaymentsDiff2 the mismatch aborts the sale;
                            // otherwise it is only reported and printing continues.
                            if (Config.DeniedTotalPriceWithPaymentsDiff2)
                            {
                                throw msgException;
                            }
                            else
                            {
                                GlobalGalviren.HandleException(msgException, false);
                            }
                        }
                    }
                }
            }



            // Every device call below runs inside this connection, which is closed by the finally
            // block at the end.
            Connect();
            try
            {
                // Device properties are written only when they differ from the configuration,
                // avoiding needless commands. The format profile is accepted only in the range 1
                // to 4.
                if (PropHeaderBitmapId != Config.HeaderBitmapId)
                {
                    PropHeaderBitmapId = Config.HeaderBitmapId;
                }
                if (PropTrailerBitmapId != Config.TrailerBitmapId)
                {
                    PropTrailerBitmapId = Config.TrailerBitmapId;
                }
                if (PropFormatProfile != Config.FormatProfileNo && Config.FormatProfileNo > 0 && Config.FormatProfileNo < 5)
                {
                    PropFormatProfile = Config.FormatProfileNo;
                }
                // ShowProgressMethod takes a percentage; this method moves it from 10 up to 97.
                ShowProgressMethod(10);
                SetSavedFontAttributeGroup(bill);
                // Brings the device's training state in line with SaleMode: training is ended for
                // fiscal or non-fiscal sales and started for training sales. The fiscal branch
                // ends training again after the receipt, so each training sale begins it anew.
                if (PropTrainingModeActive)
                {
                    if (Config.SaleMode == SaleMode.Fiscal
                        || Config.SaleMode == SaleMode.NoFiscal) // vypni treningovy mod
                        LowEndTraining();
                }
                else if (Config.SaleMode == SaleMode.Training)
                {
                    LowBeginTraining();
                }

                // Non-fiscal printing runs when the configuration or the bill asks for it. The
                // loop prints CountOfCopies + 1 times, so null gives one print and 2 gives three.
                if (Config.SaleMode == SaleMode.NoFiscal || bill.NonFiscal)
                {
                    for (int count = 0; count < (bill.CountOfCopies ?? 0) + 1; count++)
                    {
                        List<TextItem> output = bill.ToStringList(DefaultNonFiscalFormatSettings(bill.TotalInfo));

                        LowBeginNonFiscal();

                        ShowProgressMethod(11);

                        int counter = 0;
                        // The timestamp is passed to each text line only when the bill contains
                        // prices.
                        var timeInvoice = bill.ExistPriceOnBill ? (DateTime?)DateTime.Now : null;
                        foreach (TextItem text in output)
                        {
                            counter++;
                            // Progress spans 11 to 86 over the text lines. For example, the 2nd of
                            // 4 lines gives 11 + (int)37.5 = 48.
                            ShowProgressMethod(11 + (int)((decimal)counter / output.Count * 75));
                            if (text.BarCode != null)
                            {
                                SendBarCode(text.BarCode, true);
                            }
                            else
                            {
                                SendText(MessageType.NonFiscal, text.Text, true, text.TextFontAtt, timeInvoice);
                            }
                        }
                        ShowProgressMethod(90);
                        // Rolled cut mode is encoded as 0x02, and LowEndNonFiscal receives true
                        // only for the other cut mode.
                        byte cutFlags = (bill.BillCutMode == BillCutMode.Rolled ? (byte)0x02 : (byte)0x00);
                        try
                        {
                            // The closing command may wait for the whole printout, so the timeout
                            // grows with the item count; the finally block restores the normal
                            // value even on failure.
                            SetReadTimeout(ReadTimeoutForPrint + ReadTimeoutPerItem * bill.BillItems.Count);
                            ShowProgressMethod(91);
                            LowEndNonFiscal(cutFlags != 0x02);
                        }
                        finally
                        {
                            SetReadTimeout(ReadTimeout);
                        }

                        ShowProgressMethod(93);

                        // A non-fiscal print gets no document number.
                        bill.NewBillNo = 0;
                        ShowProgressMethod(95);
                    }
                }
                else
                {
                    // Stays false throughout the method, so the paragon type is always sale in the
                    // non-payment branch.
                    bool invoice = false;
                    FiscalReceiptType receiptType = FiscalReceiptType.FP_RT_SALES;
                    FiscalParagonType paragonType = FiscalParagonType.FP_PAR_SALE;

                    if (bill.BillType == BillType.PaperPayment)
                    {
                        receiptType = FiscalReceiptType.FP_RT_SIMPLE_INVOICE;
                        paragonType = FiscalParagonType.FP_PAR_INVOICE;
                    }
                    else
                    {
                        // Coupon bills become single-purpose-voucher receipts, and all other sales
                        // become ordinary sales receipts.
                        receiptType = discountAsCoupon ? FiscalReceiptType.FP_RT_SINGLE_PURPOSE_VOUCHER : FiscalReceiptType.FP_RT_SALES;
                        paragonType = invoice ? FiscalParagonType.FP_PAR_INVOICE : FiscalParagonType.FP_PAR_SALE;
                    }

                    // eKasa - je vstup na aby documenty pri neodoslaní mohli sa opakovať tesne za sebou (wifi delay)?
                    string billGuid = ToolsLocal.TrimOrDefault(bill.Guid)?.Replace("-", "");
                    // The GUID is trimmed and stripped of dashes, so a 36-character GUID becomes
                    // 32 characters. Longer values are cut to 32, and an empty result means no
                    // GUID is sent.
                    if (string.IsNullOrEmpty(billGuid))
                    {
                        billGuid = null;
                    }
                    else if (billGuid.Length > 32)
                    {
                        billGuid = billGuid.Substring(0, 32);
                    }
                    bool print = true;

                    // Duplicate protection only applies to eKasa bills with a GUID. When print is
                    // false, nothing is sent, yet the last document is still read below and
                    // returned as this bill's result.
                    if (IsEKasa && billGuid != null)
                    {
                        // je to opakovaný doklad tlačený niečo pred chvíľkou?
                        if (lastBillGuidDoneStatus != null && lastBillGuidDoneStatus == billGuid)
                        {
                            print = false;
                            GlobalGalviren.ServerManager.LogAction("Tlač opakovaného dokladu ako predchádzajúci. " + billGuid);
                        }

                        // checkBillStatus is set after a failed attempt. The device is then asked
                        // whether a transaction with this GUID is already done or started, and in
                        // either case it is not printed again.
                        if (print && checkBillStatus)
                        {
                            var status = LowGetTransactionStatus(billGuid);
                            if (status == TransactionStatus.FP_TS_DONE ||
                                status == TransactionStatus.FP_TS_STARTED)
                            {
                                print = false;
                                GlobalGalviren.ServerManager.LogAction("Tlač dokladu bola už vykonaná. " + billGuid + ". Zariadenie hlási vykonané");
                            }
                            else
                            {
                                GlobalGalviren.ServerManager.LogAction("Kontrola dokladu. " + billGuid + ". Zariadenie hlási " + status.ToString());
                            }
                        }
                    }

                    if (print)
                    {
                        // Cleared before starting so that a failure during this receipt cannot
                        // leave the previous GUID marked as done.
                        lastBillGuidDoneStatus = null;
                        try
                        {
                            // Opening a fiscal receipt is given 15 seconds before the normal
                            // timeout is restored.
                            SetReadTimeout(15000);
                            LowBeginFiscalReceipt(receiptType, billGuid);
                        }
                        finally
                        {
                            SetReadTimeout(ReadTimeout);
                        }

                        ShowProgressMethod(11);

                        if (IsEKasa)
                        {
                            // A paragon reference is sent only when both number and date exist; a
                            // number that does not parse as an integer is sent as 0.
                            if (!string.IsNullOrEmpty(bill?.EKasaData?.cisloParagon))
                            {
                                if (bill.EKasaData?.datumParagon != null)
                                {
                                    LowSetParagon((bill.EKasaData?.cisloParagon).ToInt(0) ?? 0,
                                        bill.EKasaData?.datumParagon ?? DateTime.Now, paragonType);
                                }
                            }
                            if (!string.IsNullOrEmpty(bill?.CustomerData?.kod))
                            {
                                // A customer ID is sent only with a positive ID type and a code
                                // that starts with 1 to 50 letters or digits. The pattern is
                                // anchored only at the start, so characters after that prefix are
                                // not checked.
                                if ((bill?.CustomerData?.typKod ?? default(CustomerIDType)) > 0)
                                {
                                    if (new Regex(@"^[0-9a-zA-Z]{1,50}").IsMatch(bill?.CustomerData?.kod))
                                        LowSetCustomer((FiscalCustomerId)(bill?.CustomerData?.typKod ?? (CustomerIDType)1), bill.CustomerData.kod);
                                }
                            }
                        }

                        // Banner lines are printed before the items. A dash line follows them here
                        // only when PrintDashLineAtTop is off; when it is on, the dash line below
                        // is printed whether or not there is a banner.
                        if (bill.BannerLines != null)
                        {
                            foreach (TextItem textPrint in bill.BannerLines)
                            {
                                SendText(MessageType.FREE_TEXT2, textPrint.Text, false, textPrint.TextFontAtt);
                            }
                            if (!config.PrintDashLineAtTop)
                            {
                                LowPrintMessage(MessageType.DASH_LINE, "");
                            }
                        }
                        if (config.PrintDashLineAtTop)
                        {
                            LowPrintMessage(MessageType.DASH_LINE, "");
                        }

                        // Collects discounts to be printed after all items when DiscountPrintAtEnd
                        // applies, with one entry per VAT ID or a single entry in text mode.
                        List<DiscountItem> discounts = new List<DiscountItem>();
                        {
                            int counter = 0;
                            // The total is rebuilt from what is actually printed, and this value
                            // is what the payment totals and drawer logic use.
                            price = 0;
                            foreach (var item in bill.BillItems)
                            {
                                counter += 1;
                                ShowProgressMethod(11 + (int)((decimal)counter / bill.BillItems.Count * 75));
                                // Items after the first TotalSumar item are printed only after the
                                // payment totals.
                                if (item.ItemType == ItemType.TotalSumar)
                                {
                                    break;
                                }
                                else if (item.ItemType != ItemType.Normal)
                                {
                                    SendBillTextItem(bill, item, true);
                                }
                                else
                                {
                                    // The separator spans the normal line length minus 4 and is
                                    // underlined when the item has a barcode.
                                    int width = NormalFontLineLength - 4;

                                    FontAttribute fontDash = new FontAttribute()
                                    {
                                        Underline = item.BarCode != null && !string.IsNullOrEmpty(item.BarCode.Code)
                                    };
                                    string dash = "";

                                    if (item.SeparateItemFromNextItem)
                                    {
                                        // Only the first character of SeparatorChar is used, and
                                        // an empty value falls back to '-'.
                                        dash = "".PadLeft(width, string.IsNullOrEmpty(item.SeparatorChar) ? '-' : item.SeparatorChar[0]);
                                    }
                                    decimal itemPrice = item.Price ?? 0m;
                                    decimal baseItemPrice = item.Price ?? 0m;
                                    decimal unitPrice = item.UnitPrice ?? 0m;
                                    decimal discountCash = 0;
                                    if (Config.SendDiscountItem && item.DiscountItem != null)
                                    {
                                        if (item.Quantity.HasValue
                                            && item.DiscountItem.discount.HasValue
                                            && item.DiscountItem.dph.HasValue
                                            && item.Quantity > 0
                                            && item.DiscountItem.discount > 0
                                            && item.DiscountItem.discountCash > 0)
                                        {
                                            // Same discount arithmetic as the validation pass, so
                                            // the printed total matches the checked one.
                                            decimal calcUnitPriceWithDiscount = unitPrice + Round(item.DiscountItem.discountCash ?? 0, 3);
                                            decimal? calcTotalPriceWithDiscount = calcUnitPriceWithDiscount * item.Quantity;
                                            decimal intCalcTotalPriceWithDiscount = calcTotalPriceWithDiscount ?? 0;
                                            discountCash = Round(intCalcTotalPriceWithDiscount, 2) - Round(baseItemPrice, 2);
                                            if (!Config.SendDiscountItemAsText || IsEKasa)
                                            {
                                                unitPrice = calcUnitPriceWithDiscount;
                                                itemPrice = intCalcTotalPriceWithDiscount;
                                            }
                                        }
                                    }

                                    unitPrice = Round(unitPrice, 3);
                                    itemPrice = Round(itemPrice, 2);

                                    VatEntryType? vatEntryType = null;
                                    // Returnable containers and invoice payments need special VAT
                                    // entry types; other items use the plain rate lookup.
                                    if (item.ReturnableContainer)
                                    {
                                        vatEntryType = VatEntryType.FP_VF_CONTAINER;
                                    }
                                    else if (bill.BillType == BillType.PaperPayment)
                                    {
                                        vatEntryType = VatEntryType.FP_VF_SIMPINVOICE;
                                    }
                                    VatEntry vatId = GetVatId(item.Dph.Value ?? 0, vatEntryType);


                                    // invoice is always false here, so this sign flip never
                                    // runs.
                                    if (invoice)
                                    {
                                        item.Quantity = item.Quantity * deleteForNegativeQuantity;
                                    }


                                    // When codes are printed they either go on their own line
                                    // before the item or prefix the name as "code, name".
                                    string nazovPoloziky = item.Name;

                                    if (Config.PrintCodeGoods && !string.IsNullOrEmpty(item.Code))
                                    {
                                        if (Config.PrintCodeAlone)
                                        {
                                            SendText(MessageType.FREE_TEXT2, item.Code, false, item.CodeFontAtt);
                                        }
                                        else
                                        {
                                            nazovPoloziky = $"{item.Code}, {nazovPoloziky}";
                                        }
                                    }


                                    // dash is empty only when the computed width is zero. In that
                                    // case underlining is put on the last line printed for the
                                    // item: the text under it, else an immediate discount line,
                                    // else the item line.
                                    if (item.SeparateItemFromNextItem && dash.Length == 0)
                                    {
                                        if (!string.IsNullOrEmpty(item.TextUnderItem))
                                        {
                                            item.TextUnderItemFontAtt.Underline = true;
                                        }
                                        else if (discountCash > 0 && !Config.DiscountPrintAtEnd)
                                        {
                                            item.DiscountItemFontAtt.Underline = true;
                                        }
                                        else
                                        {
                                            item.FontAtt.Underline = true;
                                        }
                                    }

                                    bool adjustment = false;
                                    // Non-coupon discount or surcharge items are sent as an
                                    // adjustment of their unit price instead of a sale line. Their
                                    // text-under, barcode and separator still print, and itemPrice
                                    // is still added at the end of the item.
                                    if (item.ItemIsDiscount || item.ItemIsSurcharge)
                                    {
                                        if (!item.ItemIsCoupon)
                                        {
                                            LowPrintRecItemAdjustment(item.ItemIsSurcharge ? AdjustmentType.SURCHARGE : AdjustmentType.DISCOUNT, nazovPoloziky, unitPrice, vatId.VatId, null, null, item.FontAtt, item, receiptType);
                                            adjustment = true;
                                        }
                                    }

                                    if (!adjustment)
                                    {
                                        // A zero unit price after rounding prints only a text
                                        // line, with quantity and unit when the quantity is not 1,
                                        // for example "Bag 2 ks". The continue skips the
                                        // text-under, barcode and separator and adds nothing to
                                        // the total.
                                        if (unitPrice == 0)
                                        {
                                            string len = nazovPoloziky + (item.Quantity != 1 ? $" {item.Quantity ?? 0:0.###} {item.UnitText}" : "");
                                            SendText(MessageType.FREE_TEXT1, len, true, item.FontAtt);
                                            continue;
                                        }

                                        // The voucher amount is added here, and the continue skips
                                        // the add at the end of the item so the amount is not
                                        // counted twice; it also skips the text-under, barcode and
                                        // separator.
                                        if (item.ItemIsCoupon)
                                        {
                                            LowPrintRecVoucher(item.CouponNo, itemPrice, vatId.VatId, null, null, item.FontAtt, item);
                                            price += itemPrice;
                                            continue;
                                        }
                                        else
                                        {
                                            LowPrintRecItem(nazovPoloziky, itemPrice, item.Quantity ?? 0, vatId, unitPrice, item.UnitText, null, null, item.FontAtt, item);

                                            if (discountCash > 0)
                                            {
                                                // The item was printed at the undiscounted price, so
                                                // the discount is subtracted from the total and
                                                // either sent right away as a discount adjustment or
                                                // saved for the end. eKasa always sends it right
                                                // away.
                                                if (!Config.SendDiscountItemAsText || IsEKasa)
                                                {
                                                    string nazov = "";
                                                    // The adjustment label holds only the optional
                                                    // percentage, for example " 10.00%", or is empty.
                                                    string show = $"{(Config.DiscountShowPercentage ? $" {item.DiscountItem.discount ?? 0:0.00}%" : "")}";
                                                    nazov = $"{nazov}{show}";
                                                    price -= discountCash;
                                                    if (!Config.DiscountPrintAtEnd || IsEKasa)
                                                    {
                                                        LowPrintRecItemAdjustment(AdjustmentType.DISCOUNT, nazov, discountCash, GetVatId(item.DiscountItem.dph.Value ?? 0, null).VatId, null, null, item.DiscountItemFontAtt, item, receiptType);
                                                    }
                                                    else
                                                    {
                                                        VatEntry vat = GetVatId(item.DiscountItem.dph.Value ?? 0, null);
                                                        // End-of-bill discounts are summed per VAT ID so
                                                        // each VAT rate gets one discount line.
                                                        var disc = discounts.Where(x => x.DiscountDph.VatId == vat.VatId).FirstOrDefault();
                                                        if (disc == null)
                                                        {
                                                            disc = new DiscountItem() { DiscountDph = vat };
                                                            discounts.Add(disc);
                                                        }
                                                        disc.DiscountCash = disc.DiscountCash + discountCash;
                                                    }
                                                }
                                                else
                                                {
                                                    // In text mode the item already carries the
                                                    // discounted price, so the total is not reduced. The
                                                    // discount is only shown as a message such as
                                                    // "Aplikovaná zľava 10.00%    1.20", where the
                                                    // format adds three leading spaces.
                                                    String nazov = Config.DiscountText;
                                                    string show = $"{(Config.DiscountShowPercentage ? $" {item.DiscountItem.discount ?? 0:0.00}%" : "")}";
                                                    nazov = $"{(string.IsNullOrEmpty(nazov) ? "Aplikovaná zľava" : nazov)}{show}";
                                                    string cena = Math.Abs(discountCash).ToString("   #########0.00");
                                                    nazov += " " + cena;
                                                    if (!Config.DiscountPrintAtEnd)
                                                    {
                                                        SetFontAttribute(FontAttributeGroup.FP_FAG_MESSAGE, item.DiscountItemFontAtt);
                                                        LowPrintMessage(MessageType.FREE_TEXT2, nazov);
                                                    }
                                                    else
                                                    {
                                                        // Text-mode end discounts share a single entry
                                                        // without a VAT ID, because they are printed only as
                                                        // messages.
                                                        var disc = discounts.FirstOrDefault();
                                                        if (disc == null)
                                                        {
                                                            disc = new DiscountItem();
                                                            discounts.Add(disc);
                                                        }
                                                        disc.DiscountCash = disc.DiscountCash + discountCash;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    // Text under the item, its barcode and the separator follow
                                    // the item in this order; SendText and SendBarCode are given
                                    // the values even when they are empty or null.
                                    SendText(MessageType.FREE_TEXT2, item.TextUnderItem, false, item.TextUnderItemFontAtt);
                                    SendBarCode(item.BarCode, false);
                                    SendText(MessageType.FREE_TEXT2, dash, false, fontDash);
                                    price += itemPrice;
                                }
                            }





                            // Only non-eKasa bills reach this point with saved discounts, since
                            // eKasa sends every discount right away.
                            if (discounts != null && discounts.Count > 0)
                            {
                                SendText(MessageType.DOT_LINE, "", true);
                                // Adding the discounts back gives the pre-discount total in both
                                // modes. For example, 9.00 plus 1.00 gives 10.00, so a 1.00
                                // discount shows as 10.00%.
                                decimal priceWithDiscountPozitves = price + discounts.Sum(x => x.DiscountCash);
                                foreach (var discount in discounts)
                                {
                                    var show = discount.DiscountCash / (priceWithDiscountPozitves / 100);

                                    // This branch decides by the text setting alone; a saved entry
                                    // from the VAT-grouped branch is sent as a discount
                                    // adjustment, and the text-mode entry as a message.
                                    if (!Config.SendDiscountItemAsText)
                                    {
                                        string show2 = "";
                                        string show3 = $"{(Config.DiscountShowPercentage ? $" {show:0.00}%" : "")}";
                                        show2 = $"{show2}{show3}";
                                        LowPrintRecItemAdjustment(AdjustmentType.DISCOUNT, show2, discount.DiscountCash, discount.DiscountDph.VatId, null, null, bill.EndDiscountFontAtt, null, receiptType);
                                    }
                                    else
                                    {
                                        string nazov = Config.DiscountText;
                                        string showPercent = $"{(Config.DiscountShowPercentage ? $" {show:0.00}%" : "")}";
                                        nazov = $"{(string.IsNullOrEmpty(nazov) ? "Aplikovaná zľava" : nazov)}{showPercent}";
                                        string cena = Math.Abs(discount.DiscountCash).ToString("   #########0.00");
                                        nazov += " " + cena;
                                        SetFontAttribute(FontAttributeGroup.FP_FAG_MESSAGE, bill.EndDiscountFontAtt);
                                        LowPrintMessage(MessageType.FREE_TEXT2, nazov);
                                    }
                                }
                            }

                            ShowProgressMethod(76);
                            try
                            {
                                // Closing the item section and sending totals can wait on
                                // printing, so the timeout scales with the number of items
                                // processed so far.
                                SetReadTimeout(ReadTimeoutForPrint + ReadTimeoutPerItem * counter);

                                // Non-thermal printers wait for the printout to catch up before
                                // the total. For example, threshold 20, 500 ms per item and 30
                                // items give a sleep of 10 × 500 = 5000 ms, reported as 5 seconds.
                                if (PropPrinterVariant != PrinterMechanicType.TermoPrinter && counter >= config.DotSleepBeforeTotalItemsOverCount && config.DotSleepBeforeTotalTimeoutForItem > 0)
                                {
                                    int toSleep = (counter - config.DotSleepBeforeTotalItemsOverCount) * config.DotSleepBeforeTotalTimeoutForItem;
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, $"Čakanie na dotlač {counter - config.DotSleepBeforeTotalItemsOverCount} položiek bude trvať {Math.Ceiling((decimal)toSleep / 1000)} sekúnd", false, true, null);
                                    System.Threading.Thread.Sleep(toSleep);
                                }



                                decimal modesOfPaymentValuesSum = 0;
                                if (!discountAsCoupon)
                                {
                                    // Each positive payment other than cash-back is sent as a
                                    // total line until the paid sum reaches the total. For
                                    // example, total 15 with cash 10 and card 10 sends both, and a
                                    // third payment would be skipped.
                                    foreach (var payment in bill.Payments.Where(x => x.MediumOfPayment != MediumOfPayment.None && x.PaymentValue > 0 && x.MediumOfPayment != MediumOfPayment.CashBack))
                                    {
                                        if (modesOfPaymentValuesSum >= price)
                                        {
                                            break;
                                        }

                                        SetFontAttribute(FontAttributeGroup.FP_FAG_PAYMENT, payment.FontAtt);

                                        LowPrintRecTotal(price, payment.PaymentValue, GetModeOfPaymentText(payment.MediumOfPayment), null, null, GetModeOfPaymentId(payment.MediumOfPayment));
                                        modesOfPaymentValuesSum += payment.PaymentValue;
                                    }
                                }

                                ShowProgressMethod(77);
                                // A bare total with no payment closes the sale when payments did
                                // not cover a positive total, for a negative total (payments here
                                // are never negative), or when both total and payments are zero.
                                if ((price > 0 && modesOfPaymentValuesSum < price) || (price < 0 && modesOfPaymentValuesSum > price) || (price == 0 && modesOfPaymentValuesSum == 0))
                                {
                                    LowPrintRecTotal(price, 0, null, null, null, null);
                                }
                            }
                            finally
                            {
                                SetReadTimeout(ReadTimeout);
                            }

                            if (bill.BillItems.Any(x => x.ItemType == ItemType.TotalSumar))
                            {
                                ShowProgressMethod(79);
                                // SkipWhile starts at the first TotalSumar item itself, and the
                                // inner check keeps it, and any later TotalSumar item, from being
                                // printed.
                                foreach (var item in bill.BillItems.SkipWhile(x => x.ItemType != ItemType.TotalSumar))
                                {
                                    counter += 1;
                                    ShowProgressMethod(80 + (int)((decimal)counter / bill.BillItems.Count * 10));
                                    if (item.ItemType != ItemType.TotalSumar)
                                    {
                                        SendBillTextItem(bill, item, true);
                                    }
                                }
                            }


                            ShowProgressMethod(91);

                            // post vety
                            if (bill.FooterLines != null)
                            {
                                foreach (TextItem textPrint in bill.FooterLines)
                                {
                                    SendText(MessageType.FREE_TEXT2, textPrint.Text, false, textPrint.TextFontAtt);
                                }
                            }

                            if (bill.BarCode != null)
                            {
                                SendBarCode(bill.BarCode, false);
                            }
                            byte cutFlags = (bill.BillCutMode == BillCutMode.Rolled ? (byte)0x02 : (byte)0x00);
                            // The drawer is opened only for drawer numbers above 1 and a nonzero
                            // total. A failure is only logged so that the receipt still gets
                            // closed.
                            if (Config.DrawerNo > 1 && price != 0)
                            {
                                ShowProgressMethod(93);
                                try
                                {
                                    LowOpenDrawer(Config.DrawerNo);
                                }
                                catch (Exception)
                                {
                                    GlobalGalviren.ServerManager.LogAction("Nepodarilo sa otvoriť penažnú zásuvku, pravdepodobne nastavené číslo zásuvky nie je možné.");
                                }
                            }
                            ShowProgressMethod(96);
                            try
                            {
                                try
                                {
                                    // Closing a fiscal receipt can take long (on eKasa devices it
                                    // may include sending the document), so it gets 80 seconds.
                                    SetReadTimeout(80000);
                                    LowEndFiscalReceipt(cutFlags != 0x02);
                                }
                                catch (BillPrintedButWarningException ex)
                                {
                                    msgWarnning = new MessageException(ex.Message, TraceEventType.Warning, ex)
                                    {
                                        EventTypeApp = TraceEventType.Warning,
                                        ShowBallon = true
                                    };
                                }
                            }
                            finally
                            {
                                SetReadTimeout(ReadTimeout);
                            }

                            // The firmware notice is shown only when no closing warning is already
                            // pending.
                            if (fwUpdateNeeded && msgWarnning == null)
                            {
                                msgWarnning = new MessageException("Zariadenie má dostupnú aktualizáciu firmware, nezabudnite ju na konci dňa vykonať na zariadení.", TraceEventType.Warning)
                                {
                                    EventTypeApp = TraceEventType.Warning,
                                    ShowBallon = true
                                };
                            }
                        }
                    }

                    ShowProgressMethod(97);

                    // Reads the number and date of the last document; for a skipped duplicate this
                    // is the earlier printed document.
                    DocInfo invoiceNoAfterPrint = LowGetLastBill();
                    bill.NewBillNo = invoiceNoAfterPrint.No;
                    bill.NewBillSaleDate = invoiceNoAfterPrint.Day;
                    var ans = new Answer()
                    {
                        BillNo = bill.NewBillNo,
                        IsError = false,
                        Command = Command.Sale,
                        DeviceIsReady = true,
                        EventType = TraceEventType.Information,
                        EventTypeApp = TraceEventType.Information,
                        ServerIsOn = true,
                        Time = bill.NewBillSaleDate,
                    };
                    if (bill.ReturnedAnswerCollection == null)
                    {
                        bill.ReturnedAnswerCollection = new AnswerCollection();
                    }
                    bill.ReturnedAnswerCollection.Add(ans);

                    // For eKasa fiscal sales a missing UID with an OKP present means the document
                    // was not sent, which is reported as a warning, and the UID, OKP, message and
                    // error flag are merged into EKasaData.
                    if (IsEKasa && Config.SaleMode == SaleMode.Fiscal)
                    {
                        if (invoiceNoAfterPrint.UID != null || invoiceNoAfterPrint.OKP != null)
                        {
                            if (invoiceNoAfterPrint.UID == null)
                            {
                                ans.EventType = TraceEventType.Warning;
                                ans.Message = Galviren.Properties.Resources.EKasa_DocumentNotSent;
                            }
                            bill.EKasaData = (bill.EKasaData ?? EKasaData.Empty)
                                .With(invoiceNoAfterPrint.UID,
                                invoiceNoAfterPrint.OKP,
                                ans.Message,
                                ans.EventType == TraceEventType.Error ? 1 : 0);
                        }
                        // A nonzero device error code overrides the event type with Error and is
                        // logged with all returned identifiers.
                        if (invoiceNoAfterPrint.ErrorCode != 0)
                        {
                            ans.EventType = TraceEventType.Error;
                            ans.Message = invoiceNoAfterPrint.ErrorMessage;
                            GlobalGalviren.ServerManager.LogAction($"Odpoveď zo zariadenia {invoiceNoAfterPrint.Status}, kod {invoiceNoAfterPrint.ErrorCode}, text {invoiceNoAfterPrint.ErrorMessage}, UID {invoiceNoAfterPrint.UID}, OKP {invoiceNoAfterPrint.OKP}, číslo {invoiceNoAfterPrint.No}");
                        }
                        ans.EventTypeApp = ans.EventType;
                    }

                    // On Information or Warning the GUID is remembered and status checks are
                    // turned off, so the next call with the same GUID skips printing.
                    if (ans.EventType == TraceEventType.Information || ans.EventType == TraceEventType.Warning)
                    {
                        lastBillGuidDoneStatus = billGuid;
                        checkBillStatus = false;
                        int count = bill.CountOfCopies ?? 0;
                        // Duplicates come from CountOfCopies. When none are set on an invoice
                        // payment, AutoInvoicePaperCopy applies; for example, null copies and a
                        // setting of 1 print one duplicate.
                        if (count < 1 && bill.BillType == BillType.PaperPayment && config.AutoInvoicePaperCopy > 0)
                        {
                            count = config.AutoInvoicePaperCopy;
                        }
                        for (int i = 0; i < count; i++)
                        {
                            LowPrintDuplicate();
                        }
                    }

                    // Training started for this sale is ended, so the device is not left in
                    // training mode between bills.
                    if (Config.SaleMode == SaleMode.Training)
                    {
                        LowEndTraining();
                    }

                    // A pending warning downgrades an otherwise clean answer to Warning, and false
                    // tells the caller the sale has a warning attached.
                    if (msgWarnning != null && ans.EventType == TraceEventType.Information && !ans.IsError)
                    {
                        ans.EventType = TraceEventType.Warning;
                        ans.Message = msgWarnning.Message;
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                // After any failure the next call with a GUID asks the device whether the receipt
                // was already made, and the remembered GUID is dropped; throw keeps the original
                // exception and stack.
                checkBillStatus = true;
                lastBillGuidDoneStatus = null;
                throw;
            }
            finally
            {
                // Runs after success, early return and exceptions, matching the Connect call
                // above.
                Disconnect();
            }
        }
    }
}
