/*
 * Design-time editor for a certificate setting that shows a context menu at the cursor, offering a
 * certificate file or the Windows certificate store. The menu is not modal, so EditValue returns
 * the unchanged value at once. Any change happens later, when a menu item's handler writes into
 * the EETOnlineConfig being edited and calls Refresh on it.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Printing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using Galviren.Devices.Printers.Properties;


namespace Galviren.Devices.Printers
{
  public class UISelectCertificateFileEditor : CollectionEditor
  {
    public UISelectCertificateFileEditor(Type type) : base(type)
    {
    }                                             

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      ContextMenuStrip cms = new ContextMenuStrip();
      cms.Items.Add(Resources.UIPOSClientConfig_CertFromFile, null,
        (object o, EventArgs e) => { SelectFromFile(context.Instance as EETOnlineConfig); });

      ToolStripMenuItem fromStoreMenu =
        new ToolStripMenuItem(Resources.UIPOSClientConfig_CertFromStore, null, new ToolStripMenuItem(Resources.UIPOSClientConfig_CertFromStore_CurrentUser, null,
            (object o, EventArgs e) => { SelectFromStore(context.Instance as EETOnlineConfig, StoreName.My, StoreLocation.CurrentUser); }));
      // The local machine store entry is offered only in debug mode; otherwise the store submenu
      // lists only the current user's store.
      if (GlobalGalviren.IsDebugMode)
        fromStoreMenu.DropDownItems.Add(new ToolStripMenuItem(Resources.UIPOSClientConfig_CertFromStore_LocalPC, null,
            (object o, EventArgs e) => { SelectFromStore(context.Instance as EETOnlineConfig, StoreName.My, StoreLocation.LocalMachine); }));

      cms.Items.Add(fromStoreMenu);

      // Show does not wait for a click, so the value returned below is always the original one.
      cms.Show(Cursor.Position);
      return value;
    }

    private void SelectFromFile(EETOnlineConfig config)
    {
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.Filter = Resources.EETOnlineConfig_CertificateFileOpenFilter + " (*.p12, *.pfx)|*.p12;*.pfx";
      dlg.CheckFileExists = true;
      dlg.CheckPathExists = true;
      dlg.Multiselect = false;
      dlg.Title = Resources.EETOnlineConfig_CertificateFileOpenTitle;

      if (dlg.ShowDialog() == DialogResult.OK)
      {
        var fi = new FileInfo(dlg.FileName);
        // A random prefix keeps copies distinct, so choosing "cert.p12" twice gives two
        // differently named files and File.Copy, which does not overwrite, does not fail on the
        // second copy.
        string targetFileName = Path.Combine(GlobalGalviren.ServerManager.CertificatesFullPath, Path.GetRandomFileName() + "_" + fi.Name);
        File.Copy(fi.FullName, targetFileName);
        config.CertPath = targetFileName;
        // Marks the file path as the certificate source instead of the store fields.
        config.CertFromStore = false;
        config.Refresh();
      }
    }

    private void SelectFromStore(EETOnlineConfig config, StoreName storeName, StoreLocation storeLocation)
    {
      X509Certificate2 cert = X509CertUISelect.LoadWithUI(storeName, storeLocation, null, null);

      // If no certificate comes back, the config is left untouched.
      if (cert != null)
      {
        config.CertThumbprint = cert.Thumbprint;
        config.CertFromStore = true;
        config.CertStoreName = storeName;
        config.CertStoreLocation = storeLocation;
        config.Refresh();
      }
    }
  }
}
