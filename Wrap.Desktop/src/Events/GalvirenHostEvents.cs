using Galviren;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Wrap.Desktop.Tools;

namespace Wrap.Desktop.Events
{
    /// <summary>
    /// The desktop host's handlers of the events the program raises for its host: message boxes,
    /// progress and balloons on the tray icon, the error log, sales and state changes, network
    /// changes and the AppExit command. Events come on any thread; the UI work runs on the thread
    /// that created this object.
    /// </summary>
    public class GalvirenHostEvents
    {
        private readonly Control ui = new Control();
        private static readonly object logLock = new object();

        public GalvirenHostEvents()
        {
            // The handle binds the control to this thread.
            IntPtr handle = ui.Handle;
            GalvirenGlobalEvents ev = GlobalGalviren.GalvirenEvents;
            ev.ShowMsgUserBox += ShowMsgUserBox;
            ev.ShowProgress += ShowProgress;
            ev.LogEventHandle += LogEvent;
            ev.StartSale += bill => Post(() => Tray.StartSale(bill));
            ev.EndSale += bill => Post(() => Tray.EndSale(bill));
            ev.ErrorSale += (bill, message) => Post(() => Tray.ErrorSale(bill, message));
            ev.OutputDeviceChangeState += (sender, state) => Post(() => Tray.RefreshIcon(null));
            ev.ServerDeviceChangeState += (sender, state) => Post(() => Tray.RefreshIcon(null));
            ev.ServerStateChanged += (sender, e) => Post(() => Tray.RefreshIcon(null));
            ev.OutputDevicesReloaded += (sender, e) => Post(() => Tray.RefreshIcon(null));
            // The answer to AppExit goes back first, then the program ends.
            ev.AppExit += (sender, e) => GlobalGalviren.RunTaskWithDelay(() => Post(ApplicationStartup.Exit), 1000);
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => ev.OnConnectionChanged(this, new ConnectivityChangedEventArgs { IsInternet = e.IsAvailable, IsLocalNetwork = e.IsAvailable });
        }

        private static INotifyIcon Tray => ApplicationStartup.NotifyIcon;

        private void Post(Action action)
        {
            if (!ui.IsDisposed)
                ui.BeginInvoke(action);
        }

        /// <summary>
        /// A question waits for the user's answer (RetVal 1 yes, 0 no; preset is the default button);
        /// other boxes do not hold up the caller.
        /// </summary>
        private void ShowMsgUserBox(object sender, GalvirenGlobalEvents.ShowMsgUserArgs e)
        {
            if (e.TypeBox != GalvirenGlobalEvents.MsgUserBoxType.Question)
            {
                Post(() => ApplicationStartup.InfoBox.Show(null, e.Message, e.Caption, MessageBoxButtons.OK, (MessageBoxIcon)e.TypeBox));
                return;
            }
            Func<DialogResult> ask = () => ApplicationStartup.InfoBox.Show(null, e.Message, e.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, e.RetVal > 0 ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2);
            e.RetVal = (DialogResult)ui.Invoke(ask) == DialogResult.Yes ? 1 : 0;
        }

        /// <summary>
        /// Progress shows in the tray tip; the text goes to a balloon (always when ShowNotification,
        /// else when the config enables balloons).
        /// </summary>
        private void ShowProgress(object sender, GalvirenGlobalEvents.ShowProgressArgs e)
        {
            ToolTipIcon icon = e.ProgressType <= TraceEventType.Error ? ToolTipIcon.Error : e.ProgressType == TraceEventType.Warning ? ToolTipIcon.Warning : ToolTipIcon.Info;
            Post(() =>
            {
                if (e.IsShowProgress() && e.Progress < 100)
                    Tray.NotifyIconText = $"{GlobalGalviren.ProductName}: {e.DeviceCode} {e.Progress} %";
                else if (e.IsShowProgress())
                    Tray.RefreshIcon(null);
                Tray.ShowBalloonTip(e.Text, icon, e.ShowNotification);
            });
        }

        /// <summary>
        /// Error reports (GlobalGalviren.HandleException) go to POSManager.errors.log in the data folder.
        /// </summary>
        private void LogEvent(object sender, GalvirenGlobalEvents.LogEventArgs e)
        {
            lock (logLock)
                File.AppendAllText(Path.Combine(GlobalGalviren.AppDataPath.FullName, "POSManager.errors.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {e.EventType} {e.DeviceCode}: {e.TextMessage}\r\n{string.Join("\r\n", e.ParamsObjects ?? new object[0])}\r\n\r\n");
        }
    }
}
