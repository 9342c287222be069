/*
 * Shows modal WinForms message boxes. The info and error helpers pass no caption, and Show puts
 * the product name in its place.
 */
using Galviren;
using System.Windows.Forms;

namespace Wrap.Desktop.Events
{
    /// <summary>
    /// Message boxes of the desktop host, captioned with the product name.
    /// </summary>
    public class InfoBox
    {
        public void ShowInfoBox(IWin32Window owner, string message)
        {
            Show(owner, message, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void ShowErrorBox(IWin32Window owner, string message)
        {
            Show(owner, message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public DialogResult Show(IWin32Window owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            // Only a null caption is replaced; an empty string is shown as an empty caption.
            return MessageBox.Show(owner, message, caption ?? GlobalGalviren.ProductName, buttons, icon, defaultButton);
        }
    }
}
