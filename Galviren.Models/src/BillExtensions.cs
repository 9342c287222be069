/*
 * Turns bills into plain text and builds non-fiscal printable bills, either from raw multi-line
 * text or from a card payment result. The text path passes format settings to the bill's
 * ToStringList and joins the resulting lines with CRLF. The payment path appends BillItem rows top
 * to bottom in print order: an optional store header, the status headline, the amount, a details
 * block of label/value rows, an optional tip breakdown and a closing blank line. GetMenaChar and
 * GetPayModeDescription supply the currency symbol and the payment-mode text for those rows.
 */
using System;
using System.Linq;
using Galviren;
using Galviren.Models;
using Tools;
using Properties = Galviren.Models.Properties;

namespace Galviren
{
    // Converting methos
    public static class BillExtensions
    {

        /// <summary>
        /// Convenience overload that builds default format settings from a line width and a
        /// formatting switch, then renders through the settings-based overload.
        /// </summary>
        public static string BillToText(this Bill printReceipt, int lineLenght, bool disableFormating = true)
        {
            // Formatting is disabled by default, so callers that pass only a width get unformatted
            // text wrapped to that many characters.
            var set = new Bill.DefaultBillFormatSettings(null) { DisableFormating = disableFormating, NormalLineLength = lineLenght };

            return BillToText(printReceipt, set);
        }


        public static string BillToText(this Bill printReceipt, Bill.DefaultBillFormatSettings billFormatSettings)
        {
            // Each rendered line contributes only its Text, and lines are joined with CRLF
            // regardless of the platform's newline.
            return ToolsLocal.Join((printReceipt.ToStringList(billFormatSettings)).Select(e => e.Text).ToList(), false, "\r\n");
        }

        /// <summary>
        /// Wraps arbitrary text into a bill with one plain BillItem per line, so free text can go
        /// through the same print pipeline as receipts.
        /// </summary>
        public static Bill GetPrintBillPaper(string linesString, string receiptName = null, string lineSeparator = null)
        {
            // Flagged non-fiscal and not a copy, with no drawer opening, a fresh Guid and an empty
            // TotalDesc.
            var printBill = new Bill
            {
                IsCopy = false,
                AutoOpenDrawer = false,
                BillCutMode = BillCutMode.CutAndRolled,
                TotalInfo = new TotalDesc(),
                Guid = Guid.NewGuid().ToString(),
                NonFiscal = true
            };

            if (!string.IsNullOrEmpty(receiptName))
                printBill.DocumentName = receiptName;

            // CRLF must come before the single characters, because Split tries separators in array
            // order at each position, so a CRLF pair counts as one break rather than two.
            var receiptLineArray = new string[] { "\r\n", "\r", "\n" };

            // A caller-supplied separator replaces all three defaults rather than adding to them.
            if (lineSeparator != null)
                receiptLineArray = new[] { lineSeparator };


            // StringSplitOptions.None keeps empty lines, so blank lines print and a trailing
            // newline yields a final empty item: "A\r\nB\n" gives "A", "B", "".
            foreach (var lineText in linesString.Split(receiptLineArray, StringSplitOptions.None))
            {
                printBill.BillItems.Add(new BillItem
                {
                    Name = lineText,
                });
            }

            return printBill;
        }

        /// <summary>
        /// Builds the card payment slip for either the customer or the merchant copy, reading
        /// status, amount, currency, tip, timestamps and card details from payData.
        /// </summary>
        public static Bill GetPrintBillPaper(PayData payData, bool isCustomer, PayDataStore storeInfo = null, string receiptName = null)
        {
            var isDebit = payData.PayMode == PayMode.Debit;
            var tip = payData.tip;
            var suma = payData.suma;
            var mena = payData.mena;

            // An explicit receiptName overrides the document name; otherwise the customer or
            // merchant title resource is used.
            var printBill = new Bill
            {
                IsCopy = false,
                AutoOpenDrawer = false,
                BillCutMode = BillCutMode.CutAndRolled,
                TotalInfo = new TotalDesc(),
                Guid = Guid.NewGuid().ToString(),
                NonFiscal = true,
                DocumentName = receiptName ?? (isCustomer ? Properties.ModelsResources.PrintTitleCustomer : Properties.ModelsResources.PrintTitleMerchant),
            };


            // Three styles are reused throughout: plain for detail rows, bold for the error and
            // timestamp rows, and bold double-height for the headline and amount.
            var fontAttDef1 = new FontAttribute(0);
            var fontAttDef2 = new FontAttribute(0) { Bold = true };
            var fontAttDef3 = new FontAttribute(0) { Bold = true, DoubleHeight = true, DoubleWidth = false };

            var itemEmptyLine = new BillItem
            {
                ItemType = ItemType.TextItem,
                NameCenter = false,
                Name = " ",
                FontAtt = fontAttDef1
            };
            // This one instance is added several times, so any change to it after creation shows
            // at every separator position.
            var itemSeparator = new BillItem
            {
                ItemType = ItemType.SeparatorItem,
                Name = "",
                NameCenter = true,
                FontAtt = fontAttDef1
            };
            var receiptLineText = string.Empty;


            // Store name, address and city each become a centred row only when non-empty, and the
            // separator after them is added even if all three are empty.
            if (storeInfo != null)
            {

                receiptLineText = storeInfo.StoreName;

                if (!string.IsNullOrEmpty(receiptLineText))
                    printBill.BillItems.Add(new BillItem
                    {
                        ItemType = ItemType.TextItem,
                        NameCenter = true,
                        Name = receiptLineText,
                        FontAtt = fontAttDef1
                    });

                receiptLineText = storeInfo.StoreAddress;

                if (!string.IsNullOrEmpty(receiptLineText))
                    printBill.BillItems.Add(new BillItem
                    {
                        ItemType = ItemType.TextItem,
                        NameCenter = true,
                        Name = receiptLineText,
                        FontAtt = fontAttDef1
                    });

                receiptLineText = storeInfo.StoreCity;

                if (!string.IsNullOrEmpty(receiptLineText))
                    printBill.BillItems.Add(new BillItem
                    {
                        ItemType = ItemType.TextItem,
                        NameCenter = true,
                        Name = receiptLineText,
                        FontAtt = fontAttDef1
                    });

                printBill.BillItems.Add(itemSeparator);
            }

            // An odpoved of zero is printed as approved and any other value as declined; if the
            // chosen resource string is empty, no status row is added.
            receiptLineText = payData.odpoved == 0 ? Properties.ModelsResources.PrintApproved : Properties.ModelsResources.PrintDecline;

            if (!string.IsNullOrEmpty(receiptLineText))
            {
                // When the pay mode has no localized description, the headline starts with a
                // single space.
                receiptLineText = GetPayModeDescription(payData.PayMode) + " " + receiptLineText;

                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameCenter = true,
                    Name = receiptLineText,
                    FontAtt = fontAttDef3
                });
            }

            // The error message row appears only for a non-zero odpoved, so a message left on an
            // approved payment is not printed.
            if (payData.odpoved != 0 && (!string.IsNullOrEmpty(payData.ErrorMessage)))
            {
                receiptLineText = payData.ErrorMessage;

                if (!string.IsNullOrEmpty(receiptLineText))
                {
                    printBill.BillItems.Add(new BillItem
                    {
                        ItemType = ItemType.TextItem,
                        NameCenter = true,
                        Name = receiptLineText,
                        FontAtt = fontAttDef2
                    });
                }
            }

            // The format groups thousands and forces two decimals using the current culture's
            // separators, so 1234.5 prints as "1,234.50" under an English culture, followed by the
            // currency symbol.
            receiptLineText = suma.ToString("###,###,##0.00") + " " + GetMenaChar(mena);

            printBill.BillItems.Add(new BillItem
            {
                ItemType = ItemType.TextItem,
                NameCenter = true,
                Name = receiptLineText,
                FontAtt = fontAttDef3
            });




            printBill.BillItems.Add(itemSeparator);




            // pridame aj datum
            receiptLineText = payData.dat_vykonane.ToString("dd.MM.yyyy HH:mm:ss");

            // This row puts the copy title on the left and the timestamp on the right.
            if (!string.IsNullOrEmpty(receiptLineText))
            {
                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = isCustomer ? Properties.ModelsResources.PrintTitleCustomer : Properties.ModelsResources.PrintTitleMerchant,
                    FontAtt = fontAttDef2
                });
            }



            // Each following detail row uses Name as the label and NameRight as the value, and is
            // skipped when the value is empty.
            receiptLineText = payData.terminal;

            if (!string.IsNullOrEmpty(receiptLineText))
            {
                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintTID,
                    FontAtt = fontAttDef1
                });
            }

            receiptLineText = payData.autorizacny_kod;

            if (!string.IsNullOrEmpty(receiptLineText))
            {
                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintAuthorizeCode,
                    FontAtt = fontAttDef1
                });
            }


            receiptLineText = payData.sekvencny_kod;

            if (!string.IsNullOrEmpty(receiptLineText))
            {

                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintSequencialCode,
                    FontAtt = fontAttDef1
                });
            }

            receiptLineText = payData.karta_cislo;

            if (!string.IsNullOrEmpty(receiptLineText))
            {
                // Values shorter than five characters get a "****" prefix, so "1234" prints as
                // "****1234"; longer values print unchanged.
                receiptLineText = receiptLineText.Length < 5 ? "****" + receiptLineText : receiptLineText;

                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintCard,
                    FontAtt = fontAttDef1
                });
            }
            receiptLineText = payData.karta_znacka;

            // The card brand row has an empty label, so only the value prints on the right.
            if (!string.IsNullOrEmpty(receiptLineText))
            {
                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = string.Empty,
                    FontAtt = fontAttDef1
                });
            }

            // The null-coalescing operator binds before the conditional, so a null pin counts as
            // false; the verification row is added only for debit payments.
            receiptLineText = payData.pin ?? false ? Properties.ModelsResources.PrintPIN : string.Empty;

            if (!string.IsNullOrEmpty(receiptLineText) && isDebit)
            {
                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintVerification,
                    FontAtt = fontAttDef1
                });
            }


            // With a tip, suma is treated as the grand total: suma 12.50 and tip 2.50 print as
            // amount 10.00, tip 2.50 and total 12.50.
            if (tip > 0)
            {
                printBill.BillItems.Add(itemSeparator);

                receiptLineText = (suma - tip).ToString("###,###,##0.00") + " " + GetMenaChar(mena);

                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintAmount,
                    FontAtt = fontAttDef1
                });

                receiptLineText = tip.ToString("###,###,##0.00") + " " + GetMenaChar(mena);

                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintTip,
                    FontAtt = fontAttDef1
                });

                receiptLineText = suma.ToString("###,###,##0.00") + " " + GetMenaChar(mena);

                printBill.BillItems.Add(new BillItem
                {
                    ItemType = ItemType.TextItem,
                    NameRight = receiptLineText,
                    Name = Properties.ModelsResources.PrintTotal,
                    FontAtt = fontAttDef1
                });
            }

            // The bill always ends with a blank line, even when most optional rows were skipped.
            printBill.BillItems.Add(itemEmptyLine);

            return printBill;
        }

        /// <summary>
        /// Maps four currency codes to their printed form; EUR stays as text, and any other code,
        /// including null, is returned unchanged.
        /// </summary>
        public static string GetMenaChar(string mena)
        {
            if (mena == "EUR")
                return "EUR";

            if (mena == "CZK")
                return "Kč";

            if (mena == "GBP")
                return "£";

            if (mena == "USD")
                return "$";

            return mena;
        }

        /// <summary>
        /// Reads the LocalizedDescriptionAttribute of the enum value and returns its text, or an
        /// empty string when the value has no such attribute.
        /// </summary>
        public static string GetPayModeDescription(PayMode cmd)
        {
            var description = Tools.EnumService.GetAttribute<LocalizedDescriptionAttribute>(cmd);

            if (description == null)
                return string.Empty;

            return description.Description;
        }
    }
}
