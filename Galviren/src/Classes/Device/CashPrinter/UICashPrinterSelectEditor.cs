/*
 * Property editor that opens the Windows print dialog instead of editing a collection. It returns
 * the chosen printer's name as the new value, and it returns the incoming value unchanged when the
 * dialog is cancelled.
 */
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.CashPrinter {
    [ComVisible(false)]
    public class UICashPrinterSelectEditor : CollectionEditor {
        public UICashPrinterSelectEditor(System.Type type) : base(type) {

        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            System.Windows.Forms.PrintDialog printDlg = new System.Windows.Forms.PrintDialog();
            printDlg.AllowSomePages = false;
            printDlg.UseEXDialog = true;
            // The dialog takes its PrinterSettings from this new document, so the PrinterName read
            // after OK comes from the settings the user just changed.
            printDlg.Document = new System.Drawing.Printing.PrintDocument();

            if (printDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                return printDlg.PrinterSettings.PrinterName;
            } else {
                return value;
            }
        }
    }
}
