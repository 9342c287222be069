/*
 * Editor that makes no change: EditValue returns whatever value it receives, so opening it leaves
 * the edited property exactly as it was.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Printing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using Galviren.Devices.Printers.Properties;


namespace Galviren.Devices.Printers
{
  public class UISetCertificatePasswordEditor : CollectionEditor
  {
    public UISetCertificatePasswordEditor(Type type) : base(type)
    {
    }

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      return value;
    }


  }
}
