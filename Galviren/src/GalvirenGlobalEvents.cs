/*
 * Provides one shared hub of events that other parts of the program subscribe to, for logging,
 * user messages, hub device connections, server state, device, client and server setup, sales,
 * progress and host-window signals. Each event has its own On… method that raises it, and most of
 * those methods first check that there is a subscriber. Most raisers either swallow handler
 * exceptions or report them through GlobalGalviren.HandleException, some only in debug mode. A few
 * raisers do extra work before notifying, such as clearing the output-device cache or writing a
 * log entry. The argument classes and delegate types are nested here so callers refer to them
 * through this class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Galviren.ProcessingData;
using Galviren.Devices.ServerService;
using Galviren.Models;
using Tools.Xml;
using Tools;
using Tools.Enums;

namespace Galviren
{
    public class GalvirenGlobalEvents
    {
        /// <summary>
        /// A plain delegate field rather than an event, so outside code can assign it with = and
        /// replace every handler, and can also invoke it directly.
        /// </summary>
        public ChangeStateHandler ChangeState;

        // Zobrazit uživateli zprávu
        public event ShowMsgUserHandler ShowMsgUserBox;
        /// <summary>
        /// There is no try/catch here, so a handler's exception reaches the caller. Every handler
        /// receives the same args instance, so properties a handler sets, such as RetVal, are
        /// visible to the caller after this returns.
        /// </summary>
        public void OnShowMsgUser(object sender, ShowMsgUserArgs showMsgUser)
        {
            if (ShowMsgUserBox != null)
            {
                ShowMsgUserBox(sender, showMsgUser);
            }
        }


        public event LogEventHandler LogEventHandle;
        /// <summary>
        /// Handler exceptions are swallowed. A multicast delegate stops at the first handler that
        /// throws, so handlers after it are not called for that message.
        /// </summary>
        public void OnLogEventHandle(object sender, LogEventArgs e)
        {
            try
            {
                if (LogEventHandle != null)
                    LogEventHandle(sender, e);
            }
            catch (Exception)
            {
            }
        }



        public event LogInfoHandler LogInfo;
        /// <summary>
        /// Uses the same pattern as OnLogEventHandle: no subscriber means nothing happens, and a
        /// throwing handler stops the remaining ones silently.
        /// </summary>
        public void OnLogInfo(object sender, LogInfoArgs e)
        {
            try
            {
                if (LogInfo != null)
                    LogInfo(sender, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Time is not filled in automatically and stays DateTime.MinValue unless the sender sets
        /// it. EventType defaults to Information.
        /// </summary>
        public class LogInfoArgs
        {
            public string Text { get; set; }
            public DateTime Time { get; set; }
            public TraceEventType EventType { get; set; } = TraceEventType.Information;
            public string DeviceCode { get; set; }
        
        }

     
        
        public event LogCommandHandler LogCommand;
        public void OnLogCommand(object sender, LogCommandArgs e)
        {
            try
            {
                if (LogCommand != null)
                    LogCommand(sender, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carries the command as an XML string together with a caller-set timestamp.
        /// </summary>
        public class LogCommandArgs
        {
            public string CommandXml { get; set; }
            public DateTime Time { get; set; }
        }

        public event LogBillHandler LogBill;
        public void OnLogBill(object sender, LogBillArgs e)
        {
            try
            {
                if (LogBill != null)
                    LogBill(sender, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carries the bill as an XML string. As in LogCommandArgs, Time is whatever the sender
        /// assigns.
        /// </summary>
        public class LogBillArgs
        {
            public string BillXml { get; set; }
            public DateTime Time { get; set; }
        }

        public event HubInitializeHandler HubInitialize;
        public void OnHubInitialize(object sender, HubInitializeArgs e)
        {
            try
            {
                if (HubInitialize != null)
                    HubInitialize(sender, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carries no data, so raising HubInitialize only signals that initialization happens.
        /// </summary>
        public class HubInitializeArgs
        {
            public HubInitializeArgs()
            {
            }
        }


        public event HubDeviceConnectedHandler HubDeviceConnected;
        /// <summary>
        /// The cache is cleared before subscribers run, so any handler that reads the device list
        /// gets it rebuilt. Both steps share one try, so if clearing throws, no subscriber is
        /// notified.
        /// </summary>
        public void OnHubDeviceConnected(object sender, HubDeviceConnecArgs e)
        {
            try
            {
                // Broswers have old list of devices
                GlobalGalviren.ClearOutputDevicesCache(); // Notify browsers - clear list of output devices in view - must rebuild  
                if (HubDeviceConnected != null)
                    HubDeviceConnected(sender, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Used by both the connect and the disconnect events. IsReconnect lets a handler tell a
        /// first connection from a repeated one.
        /// </summary>
        public class HubDeviceConnecArgs
        {
            public OutputDevice Device { get; set; }
            public string  ClientKey { get; set; }
            public bool IsReconnect { get; set; }
        }



        /// <summary>
        /// Uses the same delegate and args type as HubDeviceConnected, and does the same cache
        /// clearing first.
        /// </summary>
        public event HubDeviceConnectedHandler HubDeviceDisconnected;
        public void OnHubDeviceDisconnected(object sender, HubDeviceConnecArgs e)
        {
            try
            {
                // Broswers have old list of devices
                GlobalGalviren.ClearOutputDevicesCache(); // Notify browsers - clear list of output devices in view - must rebuild  
                if (HubDeviceDisconnected != null)
                    HubDeviceDisconnected(sender, e);
            }
            catch (Exception)
            {
            }
        }



        public event ServerStateChangedHandler ServerStateChanged;
        /// <summary>
        /// Logging and notification sit in separate try blocks, so a failed log entry never keeps
        /// subscribers from hearing about the change. The log line formats a resource string with
        /// e.OldState and e.NewState and tags it with the device code "Manager".
        /// </summary>
        public void OnServerStateChanged(object sender, StateChange e)
        {
            try
            {
                GlobalGalviren.ServerManager.LogAction(new LogDeviceArgs(string.Format(Properties.Resources.StateServerChange, e.OldState, e.NewState)) { DeviceCode = "Manager" });
            }
            catch (Exception)
            {
            }
            // Obsluha od ostatních odběratelů událostí
            try
            {
                if (ServerStateChanged != null)
                    ServerStateChanged(sender, e);
            }
            catch (Exception)
            {
            }
        }
        // Na požádání POS klienta
        public event InitializeDeviceHandler InitializeDevice;
        /// <summary>
        /// A handler failure is reported with a message built from the device's first code. The
        /// null-conditional chain turns a missing Device, ConfigDevice or Codes into a null format
        /// argument instead of a second exception.
        /// </summary>
        public void OnInitializeDevice(object sender, InitializeDeviceArgs e)
        {
            try
            {
                if (InitializeDevice != null)
                    InitializeDevice(sender, e);
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, true, string.Format(Properties.Resources.InitDeviceDriverException, e?.Device?.ConfigDevice?.Codes?.FirstOrDefault()));
            }
        }

        /// <summary>
        /// Public mutable fields. Every subscriber gets the same instance, so a change made by one
        /// handler is seen by the next.
        /// </summary>
        public class InitializeDeviceArgs
        {
            public ConfigDevice Config;
            public OutputDevice Device;
        }


        public event InitializeDeviceConfigHandler InitializeDeviceConfig;
        /// <summary>
        /// Reports failures with the requested DeviceType in the message. If e itself is null, the
        /// null-conditional passes null to the format.
        /// </summary>
        public void OnInitializeDeviceConfig(object sender, InitializeDeviceConfigArgs e)
        {
            try
            {
                if (InitializeDeviceConfig != null)
                    InitializeDeviceConfig(sender, e);
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, true, string.Format(Properties.Resources.InitDeviceConfigException, e?.DeviceType));
            }
        }

        public class InitializeDeviceConfigArgs
        {
            public DeviceType DeviceType;
            public IConfigDevice ConfigDevice;
        }



        public event InitServerHandler InitServer;
        /// <summary>
        /// Outside debug mode, a handler's exception is dropped with no report. In debug mode it
        /// goes to HandleException with a fixed message.
        /// </summary>
        public void OnInitServer(object sender, InitServerArgs e)
        {
            try
            {
                InitServer?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex,true, "Can't initialize server.");
            }
        }

        /// <summary>
        /// A plain field bag shared by all InitServer subscribers for one call.
        /// </summary>
        public class InitServerArgs
        {
            public  ICommServer Server;
            public CommClientType ServerType;
        }

        public event InitServerSetupCommHandler InitServerSetupComm;
        /// <summary>
        /// Follows the same debug-only error reporting as OnInitServer.
        /// </summary>
        public void OnInitServerSetupComm(object sender, InitServerSetupCommArgs e)
        {
            try
            {
                InitServerSetupComm?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex,true, "Can't initialize server setup.");
            }
        }

        /// <summary>
        /// Same fields as InitServerArgs plus the driver configuration.
        /// </summary>
        public class InitServerSetupCommArgs
        {
            public ICommServer Server;
            public  CommClientType ServerType;
            public  ConfigDriver Config;
        }

        public delegate void InitServerSetupCommHandler(object sender, InitServerSetupCommArgs e);




        public event EndSaleEventHandler EndSale;
        public event StartSaleEventHandler StartSale;
        public event ErrorSaleEventHandler ErrorSale;
        /// <summary>
        /// The three sale raisers have no try/catch and pass no sender, so a throwing handler
        /// propagates into the sale flow that called them.
        /// </summary>
        public void OnStartSale(Bill bill)
        {
             StartSale?.Invoke(bill);
        }
        public void OnEndSale(Bill bill)
        {
            EndSale?.Invoke(bill);
        }

        /// <summary>
        /// Passes the bill and the message on unchanged to ErrorSale subscribers.
        /// </summary>
        public void OnErrorSale(Bill bill, string message)
        {
            ErrorSale?.Invoke(bill,message);
        }


        public event InitClientHandler InitClient;
        /// <summary>
        /// Handler exceptions are reported only in debug mode and are otherwise lost.
        /// </summary>
        public void OnInitClient(object sender, InitClientArgs e)
        {
            try
            {
                InitClient?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex, true, "Can't initialize client.");
            }
        }

        /// <summary>
        /// Bundles the communicator, its type, the POS client config, the output device and the
        /// driver. OpenImmediate is just a flag handed to handlers.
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

        public event InitDeviceHandler InitDevice;
        /// <summary>
        /// Follows the same debug-only reporting as the other Init… raisers.
        /// </summary>
        public void OnInitDevice(object sender, InitDeviceArgs e)
        {
            try
            {
                InitDevice?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex, true, "Can't create device.");
            }
        }

        public class InitDeviceArgs
        {
            public IOutputDriver OutputDriver;
            public ConfigDevice ConfigDevice;
            public DeviceType DeviceType;
        }


        public event StartServiceForDeviceHandler StartServiceForDevice;
        /// <summary>
        /// Handler exceptions are reported only in debug mode, with a fixed message.
        /// </summary>
        public void OnStartServiceForDevice(object sender, StartServiceForDeviceArgs e)
        {
            try
            {
                StartServiceForDevice?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex, true, "Can't start service for device.");
            }

        }

        public class StartServiceForDeviceArgs
        {
            public string ServiceName;
            public ConfigDevice ConfigDevice;
            public DeviceType DeviceType;
        }


        // vyvolá událost Device -> DriverDevice -> Hub - box
        public void ServerStateChange(IOutputDevice sender, DeviceState4 state)
        {
            // Raised with no try/catch, so handler exceptions reach whoever reported the state
            // change.
            ServerDeviceChangeState?.Invoke(sender, state);
        }


        // Navazují na předešlé události, ale jsou součástí OutputDevice třídy (ostatní jsou součástí DeviceDriver třídy
        internal void DeviceState_ChangeState(IOutputDevice sender, DeviceState4 state)
        {
            // Internal, so only code in this assembly can raise OutputDeviceChangeState. Like
            // ServerStateChange, it does not catch exceptions.
            OutputDeviceChangeState?.Invoke(sender, state);
        }

        #region Events - Changes of Driver and Device states

        // Změna stavu serveru
        // V rámci OutputDevice
        public event ChangeStateHandler ServerDeviceChangeState;
        // V rámci OutputDevice
        public event ChangeStateHandler OutputDeviceChangeState;

        #endregion

        #region Events - Changes of Output devices list for browsers

        // Změna chování výstupních zařízení
        public event EventHandler OutputDevicesClear;
        public event EventHandler OutputDevicesReloaded;

        /// <summary>
        /// Protected internal virtual, so a subclass can override it or add steps. It raises with
        /// this as sender and EventArgs.Empty.
        /// </summary>
        protected internal virtual void OnOutputDevicesClear()
        {
            OutputDevicesClear?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mirrors OnOutputDevicesClear for the OutputDevicesReloaded event.
        /// </summary>
        protected internal virtual void OnOutputDevicesReloaded()
        {
            OutputDevicesReloaded?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        public event ShowProgressHandler ShowProgress;
        /// <summary>
        /// In debug mode, handler errors go to HandleException with the flag false, unlike the
        /// other raisers that pass true. Otherwise they are ignored.
        /// </summary>
        public void OnShowProgress(object sender, ShowProgressArgs e)
        {
            try
            {
                if (ShowProgress != null)
                    ShowProgress(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex, false);
            }
        }

        /// <summary>
        /// Members have explicit, non-contiguous values and none is 0, so a default(MsgUserBoxType)
        /// or any cast int must match these exact numbers to name a member.
        /// </summary>
        public enum MsgUserBoxType
        {
            Information = 0x40,
            Error = 0x10,
            Warning = 0x30,
            Question = 0x20
        }



        public class ShowMsgUserArgs
        {
            /// <summary>
            /// The message-only constructor sets TypeBox to Information. Caption stays null and
            /// RetVal stays 0 until someone sets them.
            /// </summary>
            public ShowMsgUserArgs(string message)
            {
                Message = message; TypeBox = MsgUserBoxType.Information;
            }
            public ShowMsgUserArgs(string message, MsgUserBoxType typeBox)
            {
                Message = message; TypeBox = typeBox;
            }
            public string Message { get; set; }
            public string Caption { get; set; }
            public MsgUserBoxType TypeBox { get; set; }
            public int RetVal { get; set; }

        }


        public class LogEventArgs
        {
            public LogEventArgs()
            {
            }

            /// <summary>
            /// Passing no extra arguments to params gives an empty array, not null. The
            /// parameterless constructor leaves ParamsObjects null.
            /// </summary>
            public LogEventArgs(TraceEventType type, string textMessage, params object[] data)
            {
                EventType = type;
                TextMessage = textMessage;
                ParamsObjects = data;
            }

            #region Properties
            private TraceEventType eventType;
            public TraceEventType EventType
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

            #endregion

        }


        /// <summary>
        /// Keeps the previous state automatically: every write to NewState shifts the old value
        /// into OldState.
        /// </summary>
        public class StateChange
        {
            public enum State
            {
                Stoped = 0,
                Starting = 1,
                Running = 2,
                Stoping = 3,
                Error = 999
            }

            /// <summary>
            /// The private setter means OldState changes only as a side effect of the NewState
            /// setter.
            /// </summary>
            public State OldState { get; private set; }

            private State _newState;
            /// <summary>
            /// Example: a new instance starts at Stoped. Setting Starting gives Old=Stoped,
            /// New=Starting, and then setting Running gives Old=Starting, New=Running. Setting the
            /// same value twice makes OldState equal NewState.
            /// </summary>
            public State NewState
            {
                get { return _newState; }
                set
                {
                    OldState = _newState;
                    _newState = value;
                }
            }

            public bool IsRunning()
            {
                return _newState == State.Running;
            }

            /// <summary>
            /// Error counts as stopped, so a failed server reports IsStopped true and IsRunning
            /// false.
            /// </summary>
            public bool IsStopped()
            {
                return _newState == State.Stoped || _newState == State.Error;
            }

            /// <summary>
            /// True only for the transitional states Starting and Stoping.
            /// </summary>
            public bool IsStopStarting()
            {
                return _newState == State.Stoping || _newState == State.Starting;
            }
        }

        public class ShowProgressArgs
        {
            #region Constructors

            /// <summary>
            /// The constructors chain: the seven-parameter one calls the three-parameter one, which
            /// calls this one, so Progress and DeviceType are always set first.
            /// </summary>
            public ShowProgressArgs(int progress, DeviceType deviceType)
            {
                Progress = progress;
                DeviceType = deviceType;
            }


            public ShowProgressArgs(int progress, string deviceCode, DeviceType deviceType) : this(progress, deviceType)
            {
                DeviceCode = deviceCode;
            }


            public ShowProgressArgs(int progress, string deviceCode, DeviceType deviceType, string text = null, TraceEventType progressType = TraceEventType.Information, TimeSpan? timeout = null, bool showNotification = false) : this(progress, deviceCode, deviceType)
            {
                Text = text;
                ProgressType = progressType;
                Timeout = timeout;
                ShowNotification = showNotification;
            }

            /// <summary>
            /// Has no progress argument, so Progress stays 0 and IsShowProgress returns false. This
            /// builds a text or notification message without a progress value.
            /// </summary>
            public ShowProgressArgs(string deviceCode, DeviceType deviceType, string text = null, TraceEventType progressType = TraceEventType.Information, TimeSpan? timeout = null, bool showNotification = false)
            {
                DeviceCode = deviceCode;
                DeviceType = deviceType;
                Text = text;
                ProgressType = progressType;
                Timeout = timeout;
                ShowNotification = showNotification;
            }



            #endregion


            #region Properties

            public int Progress { get; set; }
            public string DeviceCode { get; set; }
            public DeviceType DeviceType { get; set; }
            /// <summary>
            /// Recomputed on each read from DeviceType. If the attribute lookup yields null, the
            /// value is Others.
            /// </summary>
            public DeviceTypeSystem DeviceTypeSystem => DeviceType.GetAttribute(new DeviceSystemTypeAttribute(DeviceTypeSystem.Others))?.DeviceSystemType ?? DeviceTypeSystem.Others;

            public string Text { get; set; }
            public TraceEventType ProgressType { get; set; } = TraceEventType.Information;
            public TimeSpan? Timeout { get; set; }

            public bool ShowNotification { get; set; }
            /// <summary>
            /// True only for a positive timeout. A null, zero or negative Timeout all give false.
            /// </summary>
            public bool IsTimeout => Timeout.HasValue && Timeout.Value.TotalMilliseconds > 0;

            #endregion


            /// <summary>
            /// Accepts 1 through 100 inclusive. For example, 0 gives false, 100 gives true and 101
            /// gives false.
            /// </summary>
            public bool IsShowProgress()
            {
                return Progress > 0 && Progress <= 100;
            }
        }



        #region Handlers

        public delegate void ShowMsgUserHandler(object sender, ShowMsgUserArgs showMsgUser);
        public delegate void LogInfoHandler(object sender, GalvirenGlobalEvents.LogInfoArgs e);
        public delegate void LogEventHandler(object sender, LogEventArgs e);
        public delegate void LogCommandHandler(object sender, LogCommandArgs e);
        public delegate void LogBillHandler(object sender, LogBillArgs e);
        public delegate void ServerStateChangedHandler(object sender, StateChange e);

        public delegate void HubDeviceConnectedHandler(object sender, HubDeviceConnecArgs e);

        public delegate void HubInitializeHandler(object sender, HubInitializeArgs e);
        public delegate void InitializeDeviceHandler(object sender, InitializeDeviceArgs e);
        public delegate void InitializeDeviceConfigHandler(object sender, InitializeDeviceConfigArgs e);
        public delegate void InitServerHandler(object sender, InitServerArgs e);

        // Výstupní zařízení na požádkaní POS klienta
        public delegate void ChangeStateHandler(IOutputDevice sender, DeviceState4 state);
        public delegate void EndSaleEventHandler(Bill bill);
        public delegate void StartSaleEventHandler(Bill bill);
        public delegate void ErrorSaleEventHandler(Bill bill, string message);
        public delegate void InitClientHandler(object sender, InitClientArgs e);
        public delegate void InitDeviceHandler(object sender, InitDeviceArgs e);
        public delegate void StartServiceForDeviceHandler(object sender, StartServiceForDeviceArgs e);
        public delegate void ShowProgressHandler(object sender, ShowProgressArgs e);
        #endregion



        #region Parent Form

        public event EventHandler ParentFormFocus;

        /// <summary>
        /// Raised only when there is a subscriber and the program runs embedded. The sender is
        /// null, and a handler's exception is passed to HandleException rather than rethrown.
        /// </summary>
        public void OnParentFormFocus()
        {
            if (this.ParentFormFocus != null && GlobalGalviren.Embedded)
            {
                try
                {
                    this.ParentFormFocus(null, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false);
                }
            }
        }

        #endregion

        // Command AppExit: the host ends the program; true when a host handles it.
        public event EventHandler AppExit;
        /// <summary>
        /// The result is read after the handlers run, so it reflects subscription at that moment. A
        /// throwing handler propagates and no value is returned.
        /// </summary>
        public bool OnAppExit()
        {
            AppExit?.Invoke(this, EventArgs.Empty);
            return AppExit != null;
        }

        #region Connectivity Changed

        public event EventHandler<ConnectivityChangedEventArgs> ConnectionChanged;

        /// <summary>
        /// Handler exceptions are reported only in debug mode.
        /// </summary>
        public void OnConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                ConnectionChanged?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(ex, true, "ConnectionChanged exception");
            }
        }

        #endregion 


    }
}
