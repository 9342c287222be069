/*
 * Supplies bill layout and discount settings through Bill.IBillFormatSettings, taking the line
 * width from the driver and every other option from driver.Config at each access.
 */
using System.Runtime.InteropServices;
using Tools.CashRegister;

namespace Galviren.Classes.Device.Pegas
{
    [ComVisible(false)]
    class PegasFM06BillFormatSettings : Bill.IBillFormatSettings
    {
        PegasFM06 driver;
        bool isFiscalMode;

        public TotalDesc TotalInfo { get; set; }

        public PegasFM06BillFormatSettings(PegasFM06 driver, bool isFiscalMode, TotalDesc totalInfo)
        {
            this.driver = driver;
            this.isFiscalMode = isFiscalMode;
            TotalInfo = totalInfo;
        }

        public int GetLineLength(FontAttribute fa)
        {
            // A null attribute counts as FontAttribute.None.
            if (fa == null)
            {
                fa = FontAttribute.None;
            }

            // Works on a clone, so the caller's attribute keeps its double-height and
            // alternative-font flags, which are cleared here before the width is computed.
            fa = fa.Clone() as FontAttribute;
            fa.DoubleHeight = false;
            fa.AlternativeFontType = false;
            // With NormalLineLength 40 in fiscal mode, both widths passed are 39.
            return FontAttribute.GetLineLength(fa, driver.NormalLineLength - (isFiscalMode ? 1 : 0), driver.NormalLineLength - (isFiscalMode ? 1 : 0), false);
        }

        public bool SendDiscount => driver.Config.SendDiscountItem;
        public bool SendDiscountAsText => driver.Config.SendDiscountItemAsText;
        public string DiscountItemText => driver.Config.DiscountText;

        public bool DiscountShowPercentage => driver.Config.DiscountShowPercentage;

        public bool PrintCode => driver.Config.PrintCodeGoods;

        public bool PrintCodeAlone => driver.Config.PrintCodeAlone;

        public string AdditionalNonFiscalBanner => driver.Config.NonFiscalDocumentBanner;

        public string AdditionalNonFiscalFooter => driver.Config.NonFiscalDocumentFoot;
    }

}
