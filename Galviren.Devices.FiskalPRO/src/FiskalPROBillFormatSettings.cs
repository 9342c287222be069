/*
 * Supplies bill layout options for the FiskalPRO driver. The usable line width comes from the
 * driver's normal line length. The discount, goods-code and non-fiscal banner and footer options
 * are read from the driver's configuration on every access, so later configuration changes show
 * without rebuilding this object. The totals description is the only value kept here; it is set at
 * construction and can be replaced later.
 */
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Linq.Expressions;
using Galviren.Devices.FiskalPRO;
using System.Security;
using System.IO.Ports;
using Galviren.Comm;
using Tools.Exception;
using Tools.ComponentModel;
using Microsoft.Win32;
using Tools.Text;
using Galviren.Models;

using static Tools.ConvertObjects.ValueConverter;
using static Galviren.Bill;

namespace Galviren.Devices.FiskalPRO
{
    [ComVisible(false)]
    class FiskalPROBillFormatSettings : IBillFormatSettings
    {
        public TotalDesc TotalInfo { get; set; }

        /// <summary>
        /// The driver is kept so that the line length and each configuration-backed property are
        /// read from it when asked for, not copied once.
        /// </summary>
        FiskalPRODriver driver;
        bool isFiscalMode;
        public FiskalPROBillFormatSettings(FiskalPRODriver driver, bool isFiscalMode, TotalDesc totalInfo)
        {
            this.driver = driver;
            this.isFiscalMode = isFiscalMode;
            this.TotalInfo = totalInfo;
        }

        public int GetLineLength(FontAttribute fa)
        {
            // A null attribute is replaced by the FontAttribute converted from 0, so the Clone
            // call below always has an object to work on.
            if (fa is null)
                fa = 0;
            FontAttribute fa2 = fa.Clone() as FontAttribute;
            // Double height and the alternative font are cleared on the clone rather than on fa,
            // so those two flags never change the width returned and the caller's attribute is
            // left as passed.
            fa2.DoubleHeight = false;
            fa2.AlternativeFontType = false;
            // Both width arguments are the driver's normal line length; the fiscal-mode branch
            // subtracts 0 either way, so the result is the same in both modes.
            return FontAttribute.GetLineLength(fa2, this.driver.NormalLineLength - (this.isFiscalMode ? 0 : 0), this.driver.NormalLineLength - (this.isFiscalMode ? 0 : 0), false);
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
