/*
 * Describes one printer type's settings: line widths for fonts A and B, cut and logo sequences,
 * footer line-feed count, text conversion and protocol. AllowMultiple lets one target carry
 * several such descriptions, and Inherited = false keeps derived classes from picking them up. The
 * shorter constructor passes Epson as the protocol to the full one. The two open-drawer sequence
 * properties return a stored value when set, and otherwise a built-in default chosen by
 * PrinterProtocol at the time they are read.
 */
using System;

namespace Galviren
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public class CashPrinterTypeAttribute : Attribute
    {

        /// <summary>
        /// These stay null unless set. The matching property then returns a default instead, so a
        /// stored null or empty string is never handed out.
        /// </summary>
        private string openDrawerSequencePin42;
        private string openDrawerSequencePin45;

        /// <summary>
        /// Has no protocol parameter and always chains with PrinterProtocol.Epson, so the Epson
        /// open-drawer defaults apply unless PrinterProtocol is changed later.
        /// </summary>
        public CashPrinterTypeAttribute(bool isTermoPrinter, int fontALineLength, int fontBLineLength, string cutSequence,
            int footerEnterCount, TextConvertType textConvertType, string logoSequence)
            : this(isTermoPrinter, fontALineLength, fontBLineLength, cutSequence, footerEnterCount, textConvertType, PrinterProtocol.Epson, logoSequence)
        {

        }
        public CashPrinterTypeAttribute(bool isTermoPrinter, int fontALineLength, int fontBLineLength, string cutSequence,
            int footerEnterCount, TextConvertType textConvertType, PrinterProtocol printerProtocol, string logoSequence)
        {
            this.TermoPrinter = isTermoPrinter;
            this.FontALineLength = fontALineLength;
            this.FontBLineLength = fontBLineLength;
            this.CutSequence = cutSequence;
            this.FooterEnterCount = footerEnterCount;
            this.TextConvertType = textConvertType;
            this.PrinterProtocol = printerProtocol;
            this.LogoSequence = logoSequence;
        }

        public bool TermoPrinter { get; set; }

        public int FontALineLength { get; set; }

        public int FontBLineLength { get; set; }

        public string CutSequence { get; set; }

        public string LogoSequence { get; set; }

        public int FooterEnterCount { get; set; }

        public TextConvertType TextConvertType { get; set; }
        public PrinterProtocol PrinterProtocol { get; set; }

        /// <summary>
        /// A null or empty stored value falls back to a fixed comma-separated string, "26" for any
        /// non-Epson protocol. Because the check runs on each read, changing PrinterProtocol after
        /// construction changes the default returned. For example, setting "" with Epson yields
        /// "27, 112, 0, 20, 150".
        /// </summary>
        public string OpenDrawerSequencePin42
        {
            get
            {
                if (string.IsNullOrEmpty(this.openDrawerSequencePin42))
                {
                    if (this.PrinterProtocol != PrinterProtocol.Epson)
                    {
                        return "26";
                    }
                    return "27, 112, 0, 20, 150";
                }
                return this.openDrawerSequencePin42;
            }
            set => this.openDrawerSequencePin42 = value;
        }

        /// <summary>
        /// Same fallback rule as OpenDrawerSequencePin42. The Epson default differs only in its
        /// third item (1 instead of 0), and non-Epson protocols again get "26".
        /// </summary>
        public string OpenDrawerSequencePin45
        {
            get
            {
                if (string.IsNullOrEmpty(this.openDrawerSequencePin45))
                {
                    if (this.PrinterProtocol != PrinterProtocol.Epson)
                    {
                        return "26";
                    }
                    return "27, 112, 1, 20, 150";
                }
                return this.openDrawerSequencePin45;
            }
            set => this.openDrawerSequencePin45 = value;
        }
    }
}
