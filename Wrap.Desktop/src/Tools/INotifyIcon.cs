/*
 * Lists what the startup and the host's event handlers call on the tray icon, so the TryIcon
 * setting can choose either implementation. RefreshIcon with null leaves it to the implementation
 * to ask the devices.
 */
using Galviren;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wrap.Desktop.Tools
{
    /// <summary>
    /// The program's tray icon: GalvirenNotifyIcon shows it, HugNotifyIcon stands where no tray is wanted.
    /// </summary>
    public interface INotifyIcon
    {
        NotifyIcon NotifyIcon { get; set; }
        Icon Icon { get; set; }
        string NotifyIconText { get; set; }
        GalvirenUserContextMenu CM { get; set; }
        void Initialize();
        void StartSale(Bill bill);
        void ErrorSale(Bill bill, string message);
        void EndSale(Bill bill);
        void ShowBalloonTip(string message, ToolTipIcon iconType);
        /// <summary>
        /// When forceShowIgnoreConfig is true, the balloon shows even if the config turns balloons
        /// off.
        /// </summary>
        void ShowBalloonTip(string message, ToolTipIcon iconType, bool forceShowIgnoreConfig);
        void SetEmbedded();
        void NotifiClick(object sender, EventArgs e);
        void SetVisible(bool visible);
        void RefreshCM(bool? deviceIsReady);
        void RefreshIcon(bool? deviceIsReady);
    }
}
