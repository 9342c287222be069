/*
 * Reads the server state only when it is built and when RefreshItems runs, so callers refresh it
 * after servers start or stop. Starting needs no password.
 */
using Galviren;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Wrap.Desktop.Forms;
using Wrap.Desktop.Properties;

namespace Wrap.Desktop.Tools
{
    /// <summary>
    /// The tray icon's menu: start and stop the servers, end the program. Stop and end ask for the
    /// admin password when the config sets one.
    /// </summary>
    [ComVisible(false)]
    public class GalvirenUserContextMenu : ContextMenuStrip
    {
        private readonly ToolStripItem start, stop;

        public GalvirenUserContextMenu()
        {
            start = Items.Add(Resources.MainForm_Start, Resources.play_32x32, (s, e) => GlobalGalviren.ServerManager.StartServer(false));
            stop = Items.Add(Resources.MainForm_Stop, Resources.pause_32x32, (s, e) => { if (CheckAdmin()) GlobalGalviren.ServerManager.StopServer(false); });
            Items.Add(Resources.MainForm_End, Resources.quit_32x32, (s, e) => { if (CheckAdmin()) ApplicationStartup.Exit(); });
            // New items start enabled, so without this first call start and stop would both be
            // enabled until the next refresh.
            RefreshItems();
        }

        public void RefreshItems()
        {
            bool running = GlobalGalviren.ServerManager.AnyServerIsRunning;
            start.Enabled = !running;
            stop.Enabled = running;
        }

        private static bool CheckAdmin()
        {
            string hash = GlobalGalviren.Config.AdminPassword;
            // With an empty stored hash the action runs at once. Otherwise it runs only when the
            // password form closes with OK; cancelling the form skips the action.
            if (ConfigDriver.IsEmptyPassword(hash))
                return true;
            using (frmCheckPassword form = new frmCheckPassword(hash, true))
                return form.ShowDialog() == DialogResult.OK;
        }
    }
}
