/*
 * Implements INotifyIcon with members that keep no state and have no effect. Every property getter
 * returns null, every setter discards its value, and every method returns at once. Callers reading
 * NotifyIcon, Icon, NotifyIconText or CM always receive null, and call order never matters.
 */
using Galviren;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Tools.Windows;
using Wrap.Desktop.Events;
using Wrap.Desktop.Tools;

namespace Wrap.Desktop.Tools
{
    /// <summary>
    /// ComVisible(false) hides this class from COM clients even if its assembly is marked
    /// COM-visible.
    /// </summary>
    [ComVisible(false)]
    public class HugNotifyIcon : INotifyIcon
    {
        /// <summary>
        /// Because the setter discards its value, a later get still returns null.
        /// </summary>
        public NotifyIcon NotifyIcon
        {
            get { return null; }
            set { }
        }

        public Icon Icon
        {
            get { return null; }
            set { }
        }

        public string NotifyIconText
        {
            get { return null; }
            set { }
        }

        public GalvirenUserContextMenu CM
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Nothing is set up here, so the other members can be called without calling Initialize
        /// first.
        /// </summary>
        public void Initialize()
        {
        }

        public void StartSale(Bill bill)
        {
        }

        public void ErrorSale(Bill bill, string message)
        {
        }

        public void EndSale(Bill bill)
        {
        }

        public void ShowBalloonTip(string message, ToolTipIcon iconType)
        {
        }

        /// <summary>
        /// forceShowIgnoreConfig changes nothing, and neither overload shows a balloon.
        /// </summary>
        public void ShowBalloonTip(string message, ToolTipIcon iconType, bool forceShowIgnoreConfig)
        {
        }

        public void SetEmbedded()
        {
        }

        public void NotifiClick(object sender, EventArgs e)
        {
        }

        public void SetVisible(bool visible)
        {
        }
        /// <summary>
        /// Null, true and false for deviceIsReady are all handled alike here and in RefreshIcon.
        /// </summary>
        public void RefreshCM(bool? deviceIsReady)
        {
        }
        public void RefreshIcon(bool? deviceIsReady)
        {
        }
    }
}
