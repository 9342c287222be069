/*
 * Acts as a shared event hub: each nested args class and delegate pairs with a public event and an
 * On... method that other code calls to raise it, doing nothing when no handler is subscribed. The
 * raisers differ in how they treat a handler that throws. The logging, hub and server-state
 * raisers discard the exception. The device and device-config initialisers report it through
 * GlobalGalviren.HandleException with a message shown. The server, client and device creation
 * raisers report it only in debug mode. Hub connect and disconnect also clear the output device
 * cache before notifying handlers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galviren.Classes.Config;
using Galviren.Classes.ProcessingData;

namespace Galviren.Classes
{
    public class GalvirenGlobalEvents
    {
        /// <summary>
        /// Message box kinds with fixed numeric values; handlers receive the chosen one in
        /// ShowMsgUserArgs.TypeBox.
        /// </summary>
        public enum MsgUserBoxType
        {
            Information = 0x40,
            Error = 0x10,
            Warning = 0x30,
            Question = 0x20,
        }
        /// <summary>
        /// Arguments for a message request to the user. TypeBox defaults to Information when only
        /// the message is given, Caption starts null and RetVal starts at 0.
        /// </summary>
        public class ShowMsgUserArgs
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
            public string Message { get; set; }
            public string Caption { get; set; }
            public MsgUserBoxType TypeBox { get; set; }
            public int RetVal { get; set; }
        }
        public delegate void ShowMsgUserHandler(object sender, ShowMsgUserArgs showMsgUser);
        public event ShowMsgUserHandler ShowMsgUserBox;
        /// <summary>
        /// Handlers receive this same args object, so a RetVal a handler sets is readable by the
        /// caller once this method returns; with no subscriber it stays 0. Unlike the logging
        /// raisers, this method does not catch a handler exception, so it reaches the caller.
        /// </summary>
        public void OnShowMsgUser(object sender, ShowMsgUserArgs showMsgUser)
        {
            ShowMsgUserBox?.Invoke(sender, showMsgUser);
        }

        public class LogEventArgs
        {
            public LogEventArgs()
            {
            }

            /// <summary>
            /// When no extra arguments are passed, ParamsObjects receives an empty params array,
            /// not null.
            /// </summary>
            public LogEventArgs(TraceEventType type, string textMessage, params object[] data)
            {
                EventType = type;
                TextMessage = textMessage;
                ParamsObjects = data;
            }
            public TraceEventType EventType
            {
                get => eventType;
                set => eventType = value;
            }
            public object[] ParamsObjects
            {
                get => paramsObjects;
                set => paramsObjects = value;
            }
            public string TextMessage
            {
                get => textMessage;
                set => textMessage = value;
            }
            public string DeviceCode { get; set; }
            private TraceEventType eventType;
            private object[] paramsObjects;
            private string textMessage;
        }
        public delegate void LogEventHandler(object sender, LogEventArgs e);
        public event LogEventHandler LogEventHandle;
        /// <summary>
        /// A handler exception is swallowed so logging cannot break the caller. Delegate invocation
        /// stops at the first exception, so in that case any later handlers in the list are
        /// skipped.
        /// </summary>
        public void OnLogEventHandle(object sender, LogEventArgs e)
        {
            try
            {
                LogEventHandle?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // doslo k chybe pri logovani ? ignore 
            }
        }

        public class LogInfoArgs
        {
            public string Text { get; set; }
            public DateTime Time { get; set; }
        }
        public delegate void LogInfoHandler(object sender, LogInfoArgs e);
        public event LogInfoHandler LogInfo;
        /// <summary>
        /// Follows the same rule as OnLogEventHandle: handler exceptions are discarded and end the
        /// invocation.
        /// </summary>
        public void OnLogInfo(object sender, LogInfoArgs e)
        {
            try
            {
                LogInfo?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // doslo k chybe pri logovani ? ignore 
            }
        }

        /// <summary>
        /// Carries a command as XML text. Time is whatever the caller sets; nothing here fills it.
        /// </summary>
        public class LogCommandArgs
        {
            public string CommandXml { get; set; }
            public DateTime Time { get; set; }
        }
        public delegate void LogCommandHandler(object sender, LogCommandArgs e);
        public event LogCommandHandler LogCommand;
        public void OnLogCommand(object sender, LogCommandArgs e)
        {
            try
            {
                LogCommand?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // doslo k chybe pri logovani ? ignore 
            }
        }

        /// <summary>
        /// Carries a bill as XML text with a caller-set time, raised under the same
        /// exception-discarding rule as the other log events.
        /// </summary>
        public class LogBillArgs
        {
            public string BillXml { get; set; }
            public DateTime Time { get; set; }
        }
        public delegate void LogBillHandler(object sender, LogBillArgs e);
        public event LogBillHandler LogBill;
        public void OnLogBill(object sender, LogBillArgs e)
        {
            try
            {
                LogBill?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // doslo k chybe pri logovani ? ignore 
            }
        }

        public class HubInitializeArgs
        {
            public HubInitializeArgs()
            {

            }

        }
        public delegate void HubInitializeHandler(object sender, HubInitializeArgs e);
        public event HubInitializeHandler HubInitialize;
        /// <summary>
        /// HubInitializeArgs carries no data, so this call only signals the event; handler
        /// exceptions are discarded.
        /// </summary>
        public void OnHubInitialize(object sender, HubInitializeArgs e)
        {
            try
            {
                HubInitialize?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // ignore 
            }
        }

        /// <summary>
        /// Describes a device joining or leaving the hub, with its client key and whether the
        /// connection is a reconnect. The same args type serves both the connected and disconnected
        /// events.
        /// </summary>
        public class HubDeviceConnecArgs
        {
            public OutputDevice Device { get; set; }
            public string ClientKey { get; set; }
            public bool IsReconnect { get; set; }

            public HubDeviceConnecArgs()
            {

            }
        }
        public delegate void HubDeviceConnectedHandler(object sender, HubDeviceConnecArgs e);
        public event HubDeviceConnectedHandler HubDeviceConnected;
        public void OnHubDeviceConnected(object sender, HubDeviceConnecArgs e)
        {
            try
            {
                // The cache is cleared inside the same try, before handlers run, so a failure
                // while clearing is swallowed and the event is then not raised at all.
                GlobalGalviren.ClearOutputDevicesCache();
                HubDeviceConnected?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // ignore 
            }
        }
        /// <summary>
        /// Uses the same delegate and args type as HubDeviceConnected, and clears the cache in the
        /// same way first.
        /// </summary>
        public event HubDeviceConnectedHandler HubDeviceDisconnected;
        public void OnHubDeviceDisconnected(object sender, HubDeviceConnecArgs e)
        {
            try
            {
                GlobalGalviren.ClearOutputDevicesCache();
                HubDeviceDisconnected?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // ignore 
            }
        }

        public class StateChange
        {
            /// <summary>
            /// Stoped is 0, so it is the default for both state fields; Error is fixed at 999.
            /// </summary>
            public enum State
            {
                Stoped,
                Starting,
                Running,
                Stoping,
                Error = 999
            }
            private State _newState;
            public State OldState { get; private set; }
            public State NewState
            {
                get => _newState;
                // Each assignment shifts the previous NewState into OldState. On a fresh instance,
                // setting Starting and then Running leaves OldState Starting and NewState Running,
                // and the first assignment always gives OldState Stoped. Assigning the same value
                // twice makes OldState equal NewState.
                set
                {
                    OldState = _newState;
                    _newState = value;
                }
            }
        }

        public delegate void ServerStateChangedHandler(object sender, StateChange e);
        public event ServerStateChangedHandler ServerStateChanged;
        public void OnServerStateChanged(object sender, StateChange e)
        {
            try
            {
                ServerStateChanged?.Invoke(sender, e);
            }
            catch (Exception)
            {
                // ignore 
            }
        }

        public class InitializeDeviceArgs
        {
            public ConfigDevice Config;
            public OutputDevice Device;
        }
        public delegate void InitializeDeviceHandler(object sender, InitializeDeviceArgs e);
        public event InitializeDeviceHandler InitializeDevice;
        public void OnInitializeDevice(object sender, InitializeDeviceArgs e)
        {
            try
            {
                InitializeDevice?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                // A throwing initialisation handler is reported with a shown message formatted
                // with the device's first configured code. The null-conditional chain means a
                // missing args object, device, config or code list formats as empty text instead
                // of throwing again.
                bool showMsg = true;
                GlobalGalviren.HandleException(ex, showMsg, string.Format(Properties.Resources.InitDeviceDriverException,
                    e?.Device?.ConfigDevice?.Codes?.FirstOrDefault()));
            }
        }

        public class InitializeDeviceConfigArgs
        {
            public DeviceType DeviceType;
            public IConfigDevice ConfigDevice;
        }
        public delegate void InitializeDeviceConfigHandler(object sender, InitializeDeviceConfigArgs e);
        public event InitializeDeviceConfigHandler InitializeDeviceConfig;
        public void OnInitializeDeviceConfig(object sender, InitializeDeviceConfigArgs e)
        {
            try
            {
                InitializeDeviceConfig?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                bool showMsg = true;
                // Reported like OnInitializeDevice, but the message names the requested
                // DeviceType.
                GlobalGalviren.HandleException(ex, showMsg, string.Format(Properties.Resources.InitDeviceConfigException,
                    e?.DeviceType));
            }
        }


        /// <summary>
        /// Handlers receive this object by reference, so a Server a handler assigns is visible to
        /// the caller afterwards.
        /// </summary>
        public class InitServerArgs
        {
            public IListeningServer Server;
            public Device.ServerService.POSClientType ServerType;
        }
        public delegate void InitServerHandler(object sender, InitServerArgs e);
        public event InitServerHandler InitServer;
        public void OnInitServer(object sender, InitServerArgs e)
        {
            try
            {
                InitServer?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                // Outside debug mode, a handler failure here is dropped without any report.
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.HandleException(ex, showMsg: true, "Can't initialize server.");
                }
            }
        }

        /// <summary>
        /// As with InitServerArgs, a Client a handler assigns on this shared object can be read by
        /// the caller once OnInitClient returns.
        /// </summary>
        public class InitClientArgs
        {
            public IPOSClientCommunicator Client;
            public Device.ServerService.POSClientType ClientType;
            public bool OpenImmediate;
            public Device.ServerService.POSClientConfig Config;
            public OutputDevice OutputDevice;
            public Device.ServerService.POSServerDevice Driver;
        }
        public delegate void InitClientHandler(object sender, InitClientArgs e);
        public event InitClientHandler InitClient;
        public void OnInitClient(object sender, InitClientArgs e)
        {
            try
            {
                InitClient?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                // Uses the same debug-only reporting as OnInitServer.
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.HandleException(ex, showMsg: true, "Can't initialize client.");
                }
            }
        }

        public class InitDeviceArgs
        {
            /// <summary>
            /// A handler can set OutputDriver on the shared object for the caller to read after
            /// OnInitDevice; failures are reported only in debug mode.
            /// </summary>
            public IOutputDriver OutputDriver;
            public ConfigDevice ConfigDevice;
            public DeviceType DeviceType;
        }
        public delegate void InitDeviceHandler(object sender, InitDeviceArgs e);
        public event InitDeviceHandler InitDevice;
        public void OnInitDevice(object sender, InitDeviceArgs e)
        {
            try
            {
                InitDevice?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.HandleException(ex, showMsg: true, "Can't create device.");
                }
            }
        }
    }
}
