/*
 * Tracks whether a communication server is running and reports it as a device state named
 * "server". The start and stop helpers set the running flag with a resource message and trace
 * level, then call the base SetState with both flags false. Change notifications reach the base
 * only while an attached server is active.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;


#endregion

namespace Galviren {

    [Serializable]
    [ComVisible(false)]
    public class CommServerState : DeviceState4 {

        #region Fields

        private bool serverIsRunning;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a DeviceType of None and a one-name list to the base, then stores the running
        /// flag and server type.
        /// </summary>
        public CommServerState(string message, TraceEventType type, bool serverIsRunning, CommServerType serverType)
            : base(DeviceType.None, new List<string> { "server" }, false, false, message, type, null) {

            ServerIsRunning = serverIsRunning;
            ServerType      = serverType;
        }

        #endregion

        #region Properties

        public bool ServerIsRunning {
            get {
                // Reads as running whenever GlobalConfig.Embedded is true, whatever was last set,
                // so a stopped server can still report true here.
                return serverIsRunning || GlobalConfig.Embedded;
            }
            set {
                serverIsRunning = value;
            }
        }

        public CommServerType ServerType { get; set; }

        public ICommServer Server { get; set; }

        #endregion

        #region Public Methods

        #region SetState

        public void SetState(string message, TraceEventType type, bool serverIsRunning) {

            ServerIsRunning = serverIsRunning;

            // The flag is stored before the base SetState runs, so it is already current for
            // anything that call reads.
            SetState(message, type, false, false);
        }

        #endregion

        #region SetStateStart

        public void SetStateStart() {

            SetState(Galviren.Models.Devices.Properties.ModelsDevicesResources.ServerStarted, TraceEventType.Information, true);
        }

        #endregion

        #region SetStateStop

        public void SetStateStop() {

            // A stop is reported at Error level, not Information.
            SetState(Galviren.Models.Devices.Properties.ModelsDevicesResources.ServerStopped, TraceEventType.Error, false);
        }

        #endregion

        #region OnChangeState

        public override void OnChangeState() {

            // With no Server assigned, or an inactive one, the change is dropped and the base
            // handler never runs.
            if(Server == null || !Server.IsActive)
                return;

            base.OnChangeState();
        }

        #endregion

        #endregion
    }
}
