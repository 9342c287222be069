using System;
using System.ComponentModel;
using System.Globalization;

namespace Galviren.Classes.Device.CashPrinter {
    public class UICashPrinterConvertor : TypeConverter {
        /// <summary>
        /// Reports every destination type as convertible; ConvertTo below does not check
        /// destinationType.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return true;
        }
        /// <summary>
        /// A null, empty or whitespace-only value is shown as a localized "not set" text, so the
        /// grid never shows a blank cell.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // zistim si hodnotu ktora ide do property gridu
            if (value != null && !string.IsNullOrWhiteSpace(value?.ToString())) {
                // ak je zadana, vraciam hodnotu
                return value;
            } else {
                // ak nieje zadana tak vraciam text ze hodnota sa neda zistit
                return Properties.Resources.CashPrinter_PrinterNameNotSet;
            }
        }
    }
}
