/*
 * Answers bill layout questions for the Pegas eKasa driver. The line length comes from the
 * driver's NormalLineLength, one character shorter in fiscal mode. The discount, goods-code and
 * non-fiscal banner and footer values are read from driver.Config on each access, so later
 * configuration changes take effect without rebuilding this object.
 */
using static Galviren.Bill;
using Galviren.Models;

namespace Galviren.Devices.Pegas
{
    class PegasEKasaBillFormatSettings : IBillFormatSettings
    {
        public TotalDesc TotalInfo { get; set; }
        private PegasEKasa driver;
        private bool isFiscalMode;

        /// <summary>
        /// The fiscal-mode flag is fixed at construction, while TotalInfo can be replaced later
        /// through its setter.
        /// </summary>
        public PegasEKasaBillFormatSettings(PegasEKasa driver, bool isFiscalMode, TotalDesc totalInfo)
        {
            this.driver = driver;
            this.isFiscalMode = isFiscalMode;
            this.TotalInfo = totalInfo;
        }

        /// <summary>
        /// A null font is treated as the plain font (0).
        /// </summary>
        public int GetLineLength(FontAttribute fa)
        {
            if (fa == null) fa = 0;

            // Works on a clone, so clearing the flags below does not change the caller's
            // FontAttribute.
            FontAttribute newFa = fa.Clone() as FontAttribute;

            newFa.DoubleHeight = false;
            newFa.AlternativeFontType = false;

            // With DoubleHeight and AlternativeFontType cleared, both width arguments are
            // NormalLineLength minus one in fiscal mode, otherwise unchanged; for example, 32
            // gives 31 in fiscal mode.
            return FontAttribute.GetLineLength(newFa, driver.NormalLineLength - ((isFiscalMode) ? 1 : 0), driver.NormalLineLength - ((isFiscalMode) ? 1 : 0), false);
        }

        public bool SendDiscount { get { return driver.Config.SendDiscountItem; } }
        public bool SendDiscountAsText { get { return driver.Config.SendDiscountItemAsText; } }
        public string DiscountItemText { get { return driver.Config.DiscountText; } }
        public bool DiscountShowPercentage { get { return driver.Config.DiscountShowPercentage; } }
        public bool PrintCode { get { return driver.Config.PrintCodeGoods; } }
        public bool PrintCodeAlone { get { return driver.Config.PrintCodeAlone; } }
        public string AdditionalNonFiscalBanner { get { return driver.Config.NonFiscalDocumentBanner; } }
        public string AdditionalNonFiscalFooter { get { return driver.Config.NonFiscalDocumentFoot; } }

    }
}
