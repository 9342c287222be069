/*
 * Acts as a central event hub. Most events keep their subscribers in a WeakEventManager, so a
 * subscription stays alive only as long as the handler's target object. Each On... method raises
 * its event: some synchronously, some through RaiseEventAsync, which hands the work to
 * GlobalGalviren.RunTask. Log and hub events swallow handler exceptions. The initialization events
 * use ordinary strong-reference events and pass failures to GlobalGalviren.HandleException, in
 * several cases only when IsDebugMode is set. Device connect and disconnect clear the
 * output-device cache before notifying anyone.
 */
using System;
using System.Linq;
using Galviren.ProcessingData;
using Galviren.Helpers;
using Galviren.Devices.ServerService;

namespace Galviren
{
    /// <summary>
    /// Each weak event forwards add and remove to its own manager. Subscribing the same delegate
    /// twice therefore stores it twice, and a single remove deletes every stored copy.
    /// </summary>
    public class GalvirenGlobalEventsWeak
    {
        #region ShowMsgUser
        public delegate void ShowMsgUserHandler(object sender, ShowMsgUserArgs showMsgUser);

        /// <summary>
        /// The members have explicit, non-sequential values, so casting to int yields those numbers
        /// rather than 0 to 3.
        /// </summary>
        public enum MsgUserBoxType
        {
            // ReSharper disable UnusedMember.Global
            // ReSharper disable InconsistentNaming
            Information = 64,
            // ReSharper disable once InconsistentNaming
            Error = 16,
            Warning = 48,
            Question = 32
            // ReSharper restore InconsistentNaming
            // ReSharper restore UnusedMember.Global
        }

        /// <summary>
        /// The one-argument constructor defaults TypeBox to Information, and neither constructor
        /// sets Caption. OnShowMsgUser raises its event synchronously, so a value a handler writes
        /// into RetVal can be read by the caller once that method returns.
        /// </summary>
        public class ShowMsgUserArgs : EventArgs
        {
            public ShowMsgUserArgs(string message)
            {
                Message = message;
                TypeBox = MsgUserBoxType.Information;
            }
            public ShowMsgUserArgs(string message, MsgUserBoxType typeBox)
            {
                Message = message;
                TypeBox = typeBox;
            }

            /// <summary>
            /// Message to Display
            /// </summary>
            public string Message { get; set; }

            /// <summary>
            /// Caption Message
            /// </summary>
            public string Caption { get; set; }

            /// <summary>
            /// Box Message Type
            /// </summary>
            public MsgUserBoxType TypeBox { get; set; }

            /// <summary>
            /// return Value 
            /// </summary>
            public int RetVal { get; set; }
        }

        #endregion ShowMsgUser
        
        #region LogEvent

        public delegate void LogEventHandler(object sender, LogEventArgs e);

        public class LogEventArgs : EventArgs
        {
            private System.Diagnostics.TraceEventType eventType;
            public System.Diagnostics.TraceEventType EventType
            {
                get { return eventType; }
                set { eventType = value; }
            }
            private object[] paramsObjects;
            public object[] ParamsObjects
            {
                get { return paramsObjects; }
                set { paramsObjects = value; }
            }
            private string textMessage;
            public string TextMessage
            {
                get { return textMessage; }
                set { textMessage = value; }
            }

            public string DeviceCode { get; set; }
            
            public LogEventArgs()
            {

            }
            /// <summary>
            /// Because data is a params array, a call with no extra arguments stores an empty array
            /// rather than null. Neither constructor sets DeviceCode.
            /// </summary>
            public LogEventArgs(System.Diagnostics.TraceEventType type, string textMessage, params object[] data)
            {
                EventType = type;
                TextMessage = textMessage;
                ParamsObjects = data;
            }
        }
        private readonly WeakEventManager<object, ShowMsgUserArgs> _weakEventShowMsgUserBox = new WeakEventManager<object, ShowMsgUserArgs>();

        public event EventHandler<ShowMsgUserArgs> ShowMsgUserBox
        {
            add { _weakEventShowMsgUserBox.AddHandler(value); }
            remove { _weakEventShowMsgUserBox.RemoveHandler(value); }
        }

        /// <summary>
        /// This is raised synchronously with no try/catch. Unlike the log events below, an
        /// exception from a handler propagates to the caller and skips any later handlers.
        /// </summary>
        public void OnShowMsgUser(object sender, ShowMsgUserArgs showMsgUser)
        {
            _weakEventShowMsgUserBox.RaiseEvent(sender, showMsgUser);
        }

        private readonly WeakEventManager<object, LogEventArgs> _weakEventLogEventHandle = new WeakEventManager<object, LogEventArgs>();

        public event EventHandler<LogEventArgs> LogEventHandle
        {
            add { _weakEventLogEventHandle.AddHandler(value); }
            remove { _weakEventLogEventHandle.RemoveHandler(value); }
        }

        /// <summary>
        /// The catch surrounds the whole raise, not each handler. If one handler throws, the
        /// remaining handlers are skipped and the exception is silently dropped.
        /// </summary>
        public void OnLogEventHandle(object sender, LogEventArgs e)
        {
            try
            {
                _weakEventLogEventHandle.RaiseEvent(sender, e);
            }
            catch (System.Exception) { }
        }
        #endregion LogEvent

        #region LogInfo

        public delegate void LogInfoHandler(object sender, LogInfoArgs e);

        public class LogInfoArgs : EventArgs
        {
            public string Text { get; set; }
            public DateTime Time { get; set; }

            public LogInfoArgs()
            {
            }
        }

        private readonly WeakEventManager<object, LogInfoArgs> _weakEventLogInfo = new WeakEventManager<object, LogInfoArgs>();

        public event EventHandler<LogInfoArgs> LogInfo
        {
            add { _weakEventLogInfo.AddHandler(value); }
            remove { _weakEventLogInfo.RemoveHandler(value); }
        }

        public void OnLogInfo(object sender, LogInfoArgs e)
        {
            try
            {
                _weakEventLogInfo.RaiseEvent(_weakEventLogInfo, e);
            }
            catch (System.Exception) { }
        }

        #endregion LogInfo

        #region Log Command

        public delegate void LogCommandHandler(object sender, LogCommandArgs e);

        public class LogCommandArgs : EventArgs
        {
            public string CommandXml { get; set; }
            public DateTime Time { get; set; }

            public LogCommandArgs()
            {
            }
        }

        private readonly WeakEventManager<object, LogCommandArgs> _weakEventLogCommand = new WeakEventManager<object, LogCommandArgs>();

        public event EventHandler<LogCommandArgs> LogCommand
        {
            add { _weakEventLogCommand.AddHandler(value); }
            remove { _weakEventLogCommand.RemoveHandler(value); }
        }

        public void OnLogCommand(object sender, LogCommandArgs e)
        {
            try
            {
                _weakEventLogCommand.RaiseEvent(sender, e);
            }
            catch (System.Exception) { }
        }

        #endregion Log Command

        #region Log Bill

        public delegate void LogBillHandler(object sender, LogBillArgs e);

        public class LogBillArgs : EventArgs
        {
            public string BillXml { get; set; }
            public DateTime Time { get; set; }

            public LogBillArgs()
            {
            }
        }

        private readonly WeakEventManager<object, LogBillArgs> _weakEventLogBill = new WeakEventManager<object, LogBillArgs>();

        public event EventHandler<LogBillArgs> LogBill
        {
            add { _weakEventLogBill.AddHandler(value); }
            remove { _weakEventLogBill.RemoveHandler(value); }
        }

        public void OnLogBill(object sender, LogBillArgs e)
        {
            try
            {
                _weakEventLogBill.RaiseEvent(sender, e);
            }
            catch (System.Exception) { }
        }

        #endregion Log Bill

        #region Hub Initialize

        public delegate void HubInitializeHandler(object sender, HubInitializeArgs e);

        /// <summary>
        /// This class carries no data, so the event serves only as a signal.
        /// </summary>
        public class HubInitializeArgs : EventArgs
        {
            public HubInitializeArgs()
            {
            }
        }

        private readonly WeakEventManager<object, HubInitializeArgs> _weakEventHubInitialize = new WeakEventManager<object, HubInitializeArgs>();

        public event EventHandler<HubInitializeArgs> HubInitialize
        {
            add { _weakEventHubInitialize.AddHandler(value); }
            remove { _weakEventHubInitialize.RemoveHandler(value); }
        }

        public void OnHubInitialize(object sender, HubInitializeArgs e)
        {
            try
            {
                _weakEventHubInitialize.RaiseEvent(sender, e);
            }
            catch (System.Exception) { }
        }

        #endregion Hub Initialize

        #region Hub Device Connected

        public delegate void HubDeviceConnectedHandler(object sender, HubDeviceConnecArgs e);

        /// <summary>
        /// This argument type is shared by both HubDeviceConnected and HubDeviceDisconnected.
        /// IsReconnect is the only field that marks a repeated connection.
        /// </summary>
        public class HubDeviceConnecArgs : EventArgs
        {
            public OutputDevice Device { get; set; }
            public string ClientKey { get; set; }
            public bool IsReconnect { get; set; }
            public HubDeviceConnecArgs()
            {
            }
        }

        private readonly WeakEventManager<object, HubDeviceConnecArgs> _weakEventHubDeviceConnected = new WeakEventManager<object, HubDeviceConnecArgs>();

        public event EventHandler<HubDeviceConnecArgs> HubDeviceConnected
        {
            add { _weakEventHubDeviceConnected.AddHandler(value); }
            remove { _weakEventHubDeviceConnected.RemoveHandler(value); }
        }

        public void OnHubDeviceConnected(object sender, HubDeviceConnecArgs e)
        {
            try
            {
                // The cache is cleared before handlers run, so any device lookup a handler
                // performs happens after the clear. If the clear throws, the event is not raised
                // at all, because both calls share one try block.
                GlobalGalviren.ClearOutputDevicesCache();
                _weakEventHubDeviceConnected.RaiseEvent(sender, e);
            }
            catch (System.Exception) { }
        }

        #endregion Hub Device Connected

        #region Hub Device Disconnected

        private readonly WeakEventManager<object, HubDeviceConnecArgs> _weakEventHubDeviceDisconnected = new WeakEventManager<object, HubDeviceConnecArgs>();

        public event EventHandler<HubDeviceConnecArgs> HubDeviceDisconnected
        {
            add { _weakEventHubDeviceDisconnected.AddHandler(value); }
            remove { _weakEventHubDeviceDisconnected.RemoveHandler(value); }
        }

        public void OnHubDeviceDisconnected(object sender, HubDeviceConnecArgs e)
        {
            try
            {
                // This follows the same order as the connect case: the cache is cleared first, and
                // a failure there suppresses the event.
                GlobalGalviren.ClearOutputDevicesCache();
                _weakEventHubDeviceDisconnected.RaiseEvent(sender, e);
            }
            catch (System.Exception) { }
        }

        #endregion Hub Device Disconnected

        #region Server State Changed
        /// <summary>
        /// The NewState setter moves the previous value into OldState, so the transition depends on
        /// the order of assignments. For example, a new instance set to Starting reports Stoped to
        /// Starting, and then setting Running reports Starting to Running.
        /// </summary>
        public class StateChange : EventArgs
        {
            public enum State
            {
                Stoped = 0,
                Starting = 1,
                Running = 2,
                Stoping = 3,
                Error = 999
            }

            public State OldState { get; private set; }

            private State _newState;
            public State NewState
            {
                get { return this._newState; }
                set
                {
                    this.OldState = this._newState;
                    this._newState = value;
                }
            }

            public bool IsRunning()
            {
                return this._newState == State.Running;
            }

            /// <summary>
            /// Error counts as stopped here. Both transitional states are reported only by
            /// IsStopStarting.
            /// </summary>
            public bool IsStopped()
            {
                return this._newState == State.Stoped || this._newState == State.Error;
            }

            public bool IsStopStarting()
            {
                return this._newState == State.Stoping || this._newState == State.Starting;
            }
        }

        private readonly WeakEventManager<object, StateChange> _weakEventServerStateChanged = new WeakEventManager<object, StateChange>();

        public event EventHandler<StateChange> ServerStateChanged
        {
            add { _weakEventServerStateChanged.AddHandler(value); }
            remove { _weakEventServerStateChanged.RemoveHandler(value); }
        }

        /// <summary>
        /// Logging runs in its own try block so that a logging failure does not stop the event. The
        /// event is raised asynchronously, so handlers run after this method returns. The catch
        /// covers only scheduling, not handler exceptions. Because the StateChange object is
        /// shared, setting NewState again before the handlers run changes what they see.
        /// </summary>
        public void OnServerStateChanged(object sender, StateChange e)
        {
            try
            {
                GlobalGalviren.ServerManager.LogAction(string.Format(Properties.Resources.StateServerChange, e.OldState, e.NewState));
            }
            catch (System.Exception) { }
            try
            {
                _weakEventServerStateChanged.RaiseEventAsync(sender, e);
            }
            catch (System.Exception) { }
        }
        #endregion Server State Changed

        #region Initialize Device Event

        public delegate void InitializeDeviceHandler(object sender, InitializeDeviceArgs e);

        /// <summary>
        /// This is a plain class with public fields rather than an EventArgs. The invoke below is
        /// synchronous, so anything a handler assigns to these fields is visible to the caller once
        /// OnInitializeDevice returns.
        /// </summary>
        public class InitializeDeviceArgs
        {
            public ConfigDevice Config;
            public OutputDevice Device;
        }

        /// <summary>
        /// This is an ordinary multicast event, so subscribers are held strongly, unlike the weak
        /// events above.
        /// </summary>
        public event InitializeDeviceHandler InitializeDevice;

        /// <summary>  
        /// InitializeDevice EventHandle.
        /// </summary>  
        public void OnInitializeDevice(object sender, InitializeDeviceArgs e)
        {
            try
            {
                InitializeDevice?.Invoke(sender, e);
            }
            catch (System.Exception ex)
            {
                // The null-conditional chain lets the message be built even when e, the device,
                // its config or its codes are null. When Codes is empty, FirstOrDefault supplies
                // null.
                GlobalGalviren.HandleException(ex, true, string.Format(Properties.Resources.InitDeviceDriverException, e?.Device?.ConfigDevice?.Codes?.FirstOrDefault()));
            }
        }
        #endregion Initialize Device Event

        #region Initialize Device ConFig Event
        public delegate void InitializeDeviceConfigHandler(object sender, InitializeDeviceConfigArgs e);

        public class InitializeDeviceConfigArgs
        {
            public DeviceType DeviceType;
            public IConfigDevice ConfigDevice;
        }

        public event InitializeDeviceConfigHandler InitializeDeviceConfig;

        /// <summary>  
        /// InitializeDeviceConfig EventHandle.
        /// </summary>  
        public void OnInitializeDeviceConfig(object sender, InitializeDeviceConfigArgs e)
        {
            try
            {
                InitializeDeviceConfig?.Invoke(sender, e);
            }
            catch (System.Exception ex)
            {
                // The device type is formatted into the message, and e? allows a null argument
                // object.
                GlobalGalviren.HandleException(ex, true, string.Format(Properties.Resources.InitDeviceConfigException, e?.DeviceType));
            }
        }

        #endregion Initialize Device ConFig Event

        #region Initialize Server
        public delegate void InitServerHandler(object sender, InitServerArgs e);

        public class InitServerArgs
        {
            public ICommServer Server;
            public CommClientType ServerType;
        }

        public event InitServerHandler InitServer;

        /// <summary>  
        /// Server Initialized EventHandle.
        /// </summary>  
        public void OnInitServer(object sender, InitServerArgs e)
        {
            try
            {
                InitServer?.Invoke(sender, e);
            }
            catch (System.Exception ex)
            {
                // Handler failures are reported only in debug mode. Otherwise they are dropped,
                // and the caller cannot tell that a handler failed.
                if (GlobalGalviren.IsDebugMode) GlobalGalviren.HandleException(ex, true, "Can't initialize server.");
            }
        }
        #endregion Initialize Server

        #region Initialize Server Setup Com
        public delegate void InitServerSetupCommHandler(object sender, InitServerSetupCommArgs e);

        public class InitServerSetupCommArgs
        {
            public ICommServer Server;
            public CommClientType ServerType;
            public ConfigDriver Config;
        }

        public event InitServerSetupCommHandler InitServerSetupComm;

        /// <summary>  
        /// Server Setup Initialized EventHandle.
        /// </summary>  
        public void OnInitServerSetupComm(object sender, InitServerSetupCommArgs e)
        {
            try
            {
                InitServerSetupComm?.Invoke(sender, e);
            }
            catch (System.Exception ex)
            {
                if (GlobalGalviren.IsDebugMode) GlobalGalviren.HandleException(ex, true, "Can't initialize server setup.");
            }
        }
        #endregion Initialize Server Setup Com

        #region Sales
        /// <summary>
        /// The sale events are plain delegates raised with no exception handling. A throwing
        /// handler stops the remaining handlers and the exception reaches the caller of
        /// OnStartSale, OnEndSale or OnErrorSale.
        /// </summary>
        public delegate void EndSaleEventHandler(Bill bill);
        public event EndSaleEventHandler EndSale;

        public delegate void StartSaleEventHandler(Bill bill);
        public event StartSaleEventHandler StartSale;

        public delegate void ErrorSaleEventHandler(Bill bill, string message);
        public event ErrorSaleEventHandler ErrorSale;

        public void OnStartSale(Bill bill)
        {
            StartSale?.Invoke(bill);
        }
        public void OnEndSale(Bill bill)
        {
            EndSale?.Invoke(bill);
        }

        public void OnErrorSale(Bill bill, string message)
        {
            ErrorSale?.Invoke(bill, message);
        }

        #endregion Sales

        #region Initialize Client Event

        public delegate void InitClientHandler(object sender, InitClientArgs e);

        /// <summary>
        /// Handlers receive the client, its type, its configuration and the related device and
        /// driver in mutable public fields. The invoke is synchronous, so any changes they make are
        /// visible to the caller afterwards.
        /// </summary>
        public class InitClientArgs
        {
            public ICommClientCommunicator Client;
            public CommClientType ClientType;
            public bool OpenImmediate;
            public POSClientConfig Config;
            public OutputDevice OutputDevice;
            public POSServerDevice Driver;
        }

        /// <summary>  
        /// InitializeClient EventHandle.
        /// </summary>  
        public event InitClientHandler InitClient;

        /// <summary>  
        /// InitializeClient EventHandle.
        /// </summary>  
        public void OnInitClient(object sender, InitClientArgs e)
        {
            try
            {
                InitClient?.Invoke(sender, e);
            }
            catch (System.Exception ex)
            {
                // As with server initialization, an exception from a client handler is reported
                // only when IsDebugMode is set.
                if (GlobalGalviren.IsDebugMode) GlobalGalviren.HandleException(ex, true, "Can't initialize client.");
            }
        }
        #endregion Initialize Client Event

        #region Initialize Device

        public delegate void InitDeviceHandler(object sender, InitDeviceArgs e);

        public class InitDeviceArgs
        {
            public IOutputDriver OutputDriver;
            public ConfigDevice ConfigDevice;
            public DeviceType DeviceType;
        }

        public event InitDeviceHandler InitDevice;

        /// <summary>  
        /// InitDevice EventHandle.
        /// </summary>  
        public void OnInitDevice(object sender, InitDeviceArgs e)
        {
            try
            {
                InitDevice?.Invoke(sender, e);
            }
            catch (System.Exception ex)
            {
                // Device creation failures in handlers are likewise surfaced only in debug mode.
                if (GlobalGalviren.IsDebugMode) GlobalGalviren.HandleException(ex, true, "Can't create device.");
            }
        }
        #endregion Initialize Device
        #region ChangeState Device

        /// <summary>
        /// This is the delegate type of the public ChangeState field further down.
        /// </summary>
        public delegate void ChangeStateHandler(IOutputDevice sender, DeviceState state);

        /// <summary>
        /// DeviceState is used as the event-argument type, so the WeakEventManager constraint
        /// requires it to derive from EventArgs.
        /// </summary>
        private readonly WeakEventManager<object, DeviceState> _weakEventServerDeviceChangeState = new WeakEventManager<object, DeviceState>();

        public event EventHandler<DeviceState> ServerDeviceChangeState
        {
            add { _weakEventServerDeviceChangeState.AddHandler(value); }
            remove { _weakEventServerDeviceChangeState.RemoveHandler(value); }
        }

        /// <summary>  
        /// StateDevice EventHandle.
        /// </summary>  
        public void ServerStateChange(IOutputDevice sender, DeviceState state)
        {
            // The device is passed as an object sender, and handlers run asynchronously after this
            // method returns.
            _weakEventServerDeviceChangeState.RaiseEventAsync(sender, state);
        }

        #endregion ChangeState Device

        #region OutputDevice State

        /// <summary>
        /// This is a public field, not an event. Assigning to it with = replaces every handler
        /// already attached, and any code holding this object can invoke it.
        /// </summary>
        public ChangeStateHandler ChangeState;

        /// <summary>
        /// The sender type is IOutputDevice, so only a device can raise this event, while
        /// subscribers still receive it as an object sender.
        /// </summary>
        private readonly WeakEventManager<IOutputDevice, DeviceState> _weakEventOutputDeviceChangeState = new WeakEventManager<IOutputDevice, DeviceState>();

        public event EventHandler<DeviceState> OutputDeviceChangeState
        {
            add { _weakEventOutputDeviceChangeState.AddHandler(value); }
            remove { _weakEventOutputDeviceChangeState.RemoveHandler(value); }
        }

        /// <summary>  
        /// OutputDevice DeviceState EventHandle.
        /// </summary>  
        internal void DeviceState_ChangeState(IOutputDevice sender, DeviceState state)
        {
            // The event is raised asynchronously. This internal method is the only member shown
            // that raises OutputDeviceChangeState.
            _weakEventOutputDeviceChangeState.RaiseEventAsync(sender, state);
        }
        #endregion OutputDevice State

        #region OutputDevice Clear

        private readonly WeakEventManager<object, EventArgs> _weakEventOutputDevicesClear = new WeakEventManager<object, EventArgs>();

        public event EventHandler<EventArgs> OutputDevicesClear
        {
            add { _weakEventOutputDevicesClear.AddHandler(value); }
            remove { _weakEventOutputDevicesClear.RemoveHandler(value); }
        }

        /// <summary>  
        /// OutputDevice Clear EventHandle.
        /// </summary>  
        internal protected virtual void OnOutputDevicesClear()
        {
            // The hub itself is the sender. The method is protected virtual, so a subclass can
            // override how the notification is raised.
            _weakEventOutputDevicesClear.RaiseEventAsync(this, EventArgs.Empty);
        }
        #endregion OutputDevice Clear

        #region OutputDevice Reloaded

        private readonly WeakEventManager<object, EventArgs> _weakEventOutputDevicesReloaded = new WeakEventManager<object, EventArgs>();

        public event EventHandler<EventArgs> OutputDevicesReloaded
        {
            add { _weakEventOutputDevicesReloaded.AddHandler(value); }
            remove { _weakEventOutputDevicesReloaded.RemoveHandler(value); }
        }

        /// <summary>  
        /// OutputDevice Reloaded EventHandle.
        /// </summary>  
        internal protected virtual void OnOutputDevicesReloaded()
        {
            _weakEventOutputDevicesReloaded.RaiseEventAsync(this, EventArgs.Empty);
        }
        #endregion OutputDevice Reloaded

        #region Parent Form Focus

        public event EventHandler ParentFormFocus;

        public void OnParentFormFocus()
        {
            // The event is raised only when GlobalGalviren.Embedded is true. Otherwise the call
            // does nothing, even if handlers are attached.
            if (ParentFormFocus != null && GlobalGalviren.Embedded)
            {
                try
                {
                    // Handlers receive a null sender. An exception from a handler goes to
                    // HandleException with false, unlike most other events here, which pass true.
                    ParentFormFocus.Invoke(null, EventArgs.Empty);
                }
                catch (System.Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false);
                }
            }
        }

        #endregion Parent Form Focus

        #region ConnectionChanged

        private readonly WeakEventManager<object, ConnectivityChangedEventArgs> _weakEventConnectionChanged = new WeakEventManager<object, ConnectivityChangedEventArgs>();

        public event EventHandler<ConnectivityChangedEventArgs> ConnectionChanged
        {
            add { _weakEventConnectionChanged.AddHandler(value); }
            remove { _weakEventConnectionChanged.RemoveHandler(value); }
        }

        public void OnConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                // Because the raise is asynchronous, this catch sees only failures to schedule the
                // work, not exceptions thrown by handlers.
                _weakEventConnectionChanged.RaiseEventAsync(sender, e);
            }
            catch (System.Exception ex)
            {
                if (GlobalGalviren.IsDebugMode) GlobalGalviren.HandleException(ex, true, "ConnectionChanged exception");
            }
        }

        #endregion ConnectionChanged
    }
}
