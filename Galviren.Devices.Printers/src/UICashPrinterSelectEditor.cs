/*
 * Design-time property editor that lets the user pick a printer through the standard print dialog
 * and returns the chosen printer's name as the new property value.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace Galviren.Devices.Printers
{
  public class UICashPrinterSelectEditor : CollectionEditor
  {
    public UICashPrinterSelectEditor(Type type) : base(type)
    {
    }

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      PrintDialog dlg = new PrintDialog();
      dlg.AllowSomePages = false;
      dlg.UseEXDialog = true;
      dlg.Document = new PrintDocument();
      // On OK the edited value becomes the selected printer name string; on cancel the incoming
      // value is returned unchanged, so the property keeps its old value.
      if (dlg.ShowDialog() == DialogResult.OK)
        return dlg.PrinterSettings.PrinterName;
      else
        return value;
    }
  }
}
