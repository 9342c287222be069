using Galviren;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Wrap.Desktop.Properties;

namespace Wrap.Desktop.Tools
{
    /// <summary>
    /// The tray icon: its picture and text tell whether the servers run and the devices are ready,
    /// a sale shows the busy icon, balloons carry messages and its menu is GalvirenUserContextMenu.
    /// Call it on the UI thread.
    /// </summary>
    [ComVisible(false)]
    public class GalvirenNotifyIcon : INotifyIcon
    {
        public NotifyIcon NotifyIcon { get; set; }

        public Icon Icon
        {
            get { return NotifyIcon.Icon; }
            set { NotifyIcon.Icon = value; }
        }

        /// <summary>
        /// Cut to the 63 characters a tray tip holds.
        /// </summary>
        public string NotifyIconText
        {
            get { return NotifyIcon.Text; }
            set { NotifyIcon.Text = value?.Length > 63 ? value.Substring(0, 63) : value; }
        }

        public GalvirenUserContextMenu CM
        {
            get { return NotifyIcon.ContextMenuStrip as GalvirenUserContextMenu; }
            set { NotifyIcon.ContextMenuStrip = value; }
        }

        private bool embedded;

        public void Initialize()
        {
            NotifyIcon = new NotifyIcon();
            CM = new GalvirenUserContextMenu();
            NotifyIcon.Click += NotifiClick;
            RefreshIcon(null);
            SetVisible(!embedded);
        }

        public void StartSale(Bill bill)
        {
            Icon = Resources.InProgress;
        }

        public void ErrorSale(Bill bill, string message)
        {
            RefreshIcon(false);
            ShowBalloonTip(message, ToolTipIcon.Error);
        }

        public void EndSale(Bill bill)
        {
            RefreshIcon(null);
        }

        public void ShowBalloonTip(string message, ToolTipIcon iconType)
        {
            ShowBalloonTip(message, iconType, false);
        }

        /// <summary>
        /// Shown when the config enables balloons (BalloonEnabled) or when forced.
        /// </summary>
        public void ShowBalloonTip(string message, ToolTipIcon iconType, bool forceShowIgnoreConfig)
        {
            if (!string.IsNullOrEmpty(message) && (forceShowIgnoreConfig || GlobalGalviren.Config.BalloonEnabled))
                NotifyIcon.ShowBalloonTip(5000, GlobalGalviren.ProductName, message, iconType);
        }

        public void SetEmbedded()
        {
            embedded = true;
            SetVisible(false);
        }

        /// <summary>
        /// A click shows the state in a balloon.
        /// </summary>
        public void NotifiClick(object sender, EventArgs e)
        {
            ShowBalloonTip(NotifyIconText, ToolTipIcon.Info, true);
        }

        public void SetVisible(bool visible)
        {
            NotifyIcon.Visible = visible;
        }

        public void RefreshCM(bool? deviceIsReady)
        {
            CM.RefreshItems();
        }

        /// <summary>
        /// Paused icon while no server runs, warning icon while a device is not ready (null: ask the devices).
        /// </summary>
        public void RefreshIcon(bool? deviceIsReady)
        {
            bool running = GlobalGalviren.ServerManager.AnyServerIsRunning;
            bool ready = deviceIsReady ?? GlobalGalviren.OutputDevices?.All(d => d.DeviceState.DeviceReadyToSale) ?? true;
            Icon = !running ? Resources.Paused : ready ? Resources.IcoGalviren : Resources.Warning;
            NotifyIconText = GlobalGalviren.ProductName + ": " + (!running ? Resources.ServerStopped : ready ? Resources.MainForm_AllDevicesOk : Resources.MainForm_AnyDeviceDown);
            RefreshCM(deviceIsReady);
        }
    }
}
