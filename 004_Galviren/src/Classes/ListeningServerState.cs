#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Galviren.Classes.ProcessingData;

#endregion

namespace Galviren.Classes {

    [Serializable]
    [ComVisible(false)]
    public class ListeningServerState : DeviceState4 {

        #region Fields

        private bool serverIsRunning;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the base state with DeviceType.None and the single name "server".
        /// </summary>
        public ListeningServerState(string message, TraceEventType type, bool serverIsRunning, ListeningServerType serverType)
            : base(DeviceType.None, new List<string> { "server" }, false, false, message, type, null) {

            ServerIsRunning = serverIsRunning;
            ServerType      = serverType;
        }

        #endregion

        #region Properties

        public bool ServerIsRunning {
            get {
                // Reads as running whenever GlobalGalviren.Embedded is true, whatever was last set,
                // so a stopped server can still report true here.
                return serverIsRunning || GlobalGalviren.Embedded;
            }
            set {
                serverIsRunning = value;
            }
        }

        public ListeningServerType ServerType { get; set; }

        public IListeningServer Server { get; set; }

        #endregion

        #region Public Methods

        #region SetState

        public void SetState(string message, TraceEventType type, bool serverIsRunning) {

            // Stored before the base SetState call so the running flag is already current when
            // that call records the new state.
            ServerIsRunning = serverIsRunning;

            SetState(message, type, false, false);
        }

        #endregion

        #region SetStateStart

        public void SetStateStart() {

            SetState(Properties.Resources.ServerStarted, TraceEventType.Information, true);
        }

        #endregion

        #region SetStateStop

        public void SetStateStop() {

            // A stop is recorded with Error severity, not Information.
            SetState(Properties.Resources.ServerStopped, TraceEventType.Error, false);
        }

        #endregion

        #region OnChangeState

        public override void OnChangeState() {

            // Change notifications are dropped while no server is attached or it is inactive, so
            // state set before Server is assigned raises nothing.
            if(Server == null || !Server.IsActive)
                return;

            base.OnChangeState();
        }

        #endregion

        #region HandleException

        /// <summary>
        /// Passes this state object so the central handler can associate the error with this state.
        /// </summary>
        public void HandleException(Exception ex, bool showMsg) =>
            GlobalGalviren.HandleException((DeviceState4)this, ex, showMsg);

        public void HandleException(Exception ex, bool showMsg, string userMessage) =>
            GlobalGalviren.HandleException((DeviceState4)this, ex, showMsg, userMessage);

        #endregion

        #endregion
    }
}
