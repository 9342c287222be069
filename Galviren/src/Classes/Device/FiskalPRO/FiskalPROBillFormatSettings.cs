/*
 * Provides bill-formatting settings for the FiskalPRO device. Line width comes from the driver's
 * normal line length, adjusted for the font attributes. The discount, item-code and non-fiscal
 * banner and footer properties read the driver's Config on every access, so later config changes
 * take effect without rebuilding this object.
 */
namespace Galviren.Classes.Device.FiskalPRO
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class FiskalPROBillFormatSettings : Bill.IBillFormatSettings
    {
        /// <summary>
        /// Must not be null: the line-length method and every settings property dereference it.
        /// </summary>
        private FiskalPRODriver driver;
        private bool isFiscalMode;

        public TotalDesc TotalInfo { get; set; }

        public FiskalPROBillFormatSettings(FiskalPRODriver driver, bool isFiscalMode, TotalDesc totalInfo)
        {
            this.driver = driver;
            this.isFiscalMode = isFiscalMode;
            TotalInfo = totalInfo;
        }

        public int GetLineLength(FontAttribute fa)
        {
            // A null font is treated as the normal font.
            if (fa == null)
            {
                fa = FontAttribute.Normal;
            }
            // Works on a clone, so clearing flags below leaves the caller's font attributes
            // unchanged.
            var FontAttributes = fa.Clone() as FontAttribute;
            // Double height and alternative font are forced off, so they are never passed into the
            // width calculation.
            FontAttributes.DoubleHeight = false;
            FontAttributes.AlternativeFontType = false;
            return FontAttribute.GetLineLength(FontAttributes, driver.NormalLineLength - (isFiscalMode ? 0 : 0),
                driver.NormalLineLength - (isFiscalMode ? 0 : 0), false);
        }

        public bool SendDiscount
        {
            get
            {
                return driver.Config.SendDiscountItem;
            }
        }
        public bool SendDiscountAsText
        {
            get { return driver.Config.SendDiscountItemAsText; }
        }
        public string DiscountItemText
        {
            get
            {
                return driver.Config.DiscountText;
            }
        }
        public bool DiscountShowPercentage
        {
            get
            {
                return driver.Config.DiscountShowPercentage;
            }
        }
        public bool PrintCode
        {
            get
            {
                return driver.Config.PrintCodeGoods;
            }
        }

        public bool PrintCodeAlone
        {
            get { return driver.Config.PrintCodeAlone; }
        }

        public string AdditionalNonFiscalBanner
        {
            get { return driver.Config.NonFiscalDocumentBanner; }
        }

        public string AdditionalNonFiscalFooter
        {
            get { return driver.Config.NonFiscalDocumentFoot; }
        }
    }
}
