/*
 * Wraps a transport communicator and adds device checks, message routing and client construction.
 * The OutputDevice and Driver properties read and write straight through to Communicator, so
 * Communicator must be set before they are used. SendXml runs a device test through TestDevice
 * before the first job, sends the job, sorts each answer by event type and throws on error
 * answers. TestServer and TestDevice ask the server for its state, and SetDevicesSates copies that
 * state into Driver and the output device. GetNewClient picks how a LAN client is built: HTTP
 * first for any non-NetTcp transport, otherwise a communicator from the init-client event, with an
 * HTTP retry after a NetTcp failure when the selector allows it.
 */
using System;
using System.Collections.Generic;
using Tools;
using System.ComponentModel;

using Tools.ConvertObjects;
using Galviren.Devices.ServerService;
using System.Xml.Serialization;
using System.Diagnostics;
using Tools.Exception;
using Galviren.ProcessingData;
using Tools.Enums;
using Galviren.Models.Devices;
using System.Linq;
using Galviren.Properties;
using Galviren.Models;

namespace Galviren.Devices.ServerService
{
    public class POSClient : ICommClient
    {
        /// <summary>
        /// Guards the first-request device test so that concurrent SendXml calls run only one
        /// TestDevice while WasFirstRequest is still false.
        /// </summary>
        object firstTestLock = new object();
        public Version RequiredServerVersion = new Version(1, 6, 110, 0);

        /// <summary>
        /// Private, so instances come only from FromCommunicator and CreateByClientType, which set
        /// Communicator right away.
        /// </summary>
        POSClient() { }

        public IOutputDevice OutputDevice
        {
            set { Communicator.OutputDevice = value; }
            get { return Communicator.OutputDevice; }
        }

        public ICommServerDevice Driver
        {
            set { Communicator.Driver = value; }
            get { return Communicator.Driver; }
        }

        public ICommClientCommunicator Communicator { get; set; }

        /// <summary>
        /// Becomes true once SetDevicesSates has put at least one state into Driver. Until then,
        /// every SendXml call runs a device test first.
        /// </summary>
        public bool WasFirstRequest => Driver is not null && Driver.ServerDevicesStates is not null && Driver.ServerDevicesStates.Count >= 1;

        public bool IsOpen
        {
            get
            {
                return Communicator?.IsOpen ?? false;
            }
        }

        /// <summary>
        /// Communicators that are not hub communicators have no connection flag and count as
        /// connected.
        /// </summary>
        public bool IsServerConnected => (Communicator as ICommClientHubCommunicator)?.IsServerConnected ?? true;

        public void Dispose()
        {
            Communicator?.Dispose();
        }

        public void Close()
        {
            Communicator?.Close();
        }

        public CommServerAnswer[] SendXml(GalvirenJobData xmlTask)
        {
            return SendXml(xmlTask, false, true);
        }

        /// <summary>
        /// throwEx decides whether an error answer from the server is thrown after it has been
        /// reported. Transport exceptions are always rethrown.
        /// </summary>
        public CommServerAnswer[] SendXml(GalvirenJobData jobData, bool showMessage, bool throwEx)
        {
            // Double-checked test: the unlocked check skips the lock once states exist, and the
            // check inside the lock stops a second caller from testing again after the first has
            // finished.
            if (!WasFirstRequest)
            {
                lock (firstTestLock)
                {
                    if (!WasFirstRequest)
                    {
                        // Runs with no device code and with exception reporting on. A failed test
                        // throws out of SendXml, so the job is not sent.
                        TestDevice(jobData, null, true);
                    }
                }
            }

            CommServerAnswer[] ret = null;
            Exception ex = null;
            try
            {
                ret = Communicator.SendXml(jobData);
            }
            catch (Exception exc)
            {
                // Marks the function unavailable before the failure is reported.
                GlobalGalviren.RefreshFunction(false);

                // When the message holds a text framed by two "|**| " markers, only the framed
                // part is handed to the output device, and the original exception is kept as its
                // inner exception. A message with a single marker is kept whole.
                if (exc != null && exc.Message.IndexOf("|**| ") >= 0 && exc.Message.IndexOf("|**| ") != exc.Message.LastIndexOf("|**| "))
                {
                    // Keeps only the text between the first two markers. Example: "x |**| Paper
                    // out |**| y" has markers at 2 and 17, so Substring(7, 10) gives "Paper out ".
                    exc = new Exception(exc.Message.Substring(exc.Message.IndexOf("|**| ") + "|**| ".Length, exc.Message.IndexOf("|**| ", exc.Message.IndexOf("|**| ") + "|**| ".Length) - exc.Message.IndexOf("|**| ") - "|**| ".Length), exc);
                }
                // An exception from the handler is swallowed so that the rethrow below still
                // happens.
                try { OutputDevice.HandleException(exc, false); } catch (Exception) { }
                // A bare throw rethrows the caught exception, not the unwrapped one; only the
                // output device sees the shortened message.
                throw;
            }

            if (ret is not null)
            {
                foreach (CommServerAnswer comA in ret)
                {
                    if (comA.EventType == TraceEventType.Error)
                    {
                        // Every error answer is reported, but ex is overwritten each time, so only
                        // the last error answer's message is thrown later.
                        ex = new Exception(comA.Message);

                        OutputDevice.HandleException(new MessageException((comA.Message), TraceEventType.Error), false);
                    }
                    else if (comA.EventType == TraceEventType.Warning)
                    {
                        GlobalGalviren.HandleMessage(TraceEventType.Warning, comA.Message);
                        _ = new MessageException((comA.Message), TraceEventType.Warning);                    
                    }
                    else
                    {
                        // Answers with no text but a nonzero Command take the text of the
                        // command's Description attribute.
                        if (string.IsNullOrEmpty(comA.Message) && comA.Command != 0) comA.Message = comA.Command.GetAtt<DescriptionAttribute>(null).Description;

                        if (!string.IsNullOrEmpty(comA.Message))
                        {
                            GlobalGalviren.HandleMessage(comA.EventType, comA.Message);
                        }
                    }
                }
            }

            // Function state is set to available only when no answer was an error.
            GlobalGalviren.RefreshFunction(ex == null);

            // With throwEx false, error answers are only reported, and the full answer array is
            // still returned.
            if (throwEx && ex is not null) throw ex;

            return ret;
        }

        public ServerState TestServer(GalvirenJobData xmlTask, bool handleException = true)
        {
            try
            {
                // A null result means the server gave no state. The output device then shows a
                // connection-failed error, and null is returned.
                ServerState? ret = Communicator.TestServer(xmlTask);

                if (ret is not null)
                {
                    SetDevicesSates(ret);
                }
                else
                {
                    OutputDevice.DeviceState.SetState(Galviren.Properties.Resources.MSS_ConnectionFailed4, TraceEventType.Error, false, false);
                }

                return ret;
            }
            catch(TimeoutException exTo)
            {
                // ThrowEx reports and throws this MessageException. It is not caught by the
                // general catch below, because exceptions thrown inside one catch clause are not
                // handled by the other catch clauses of the same try.
                MessageException ex = new MessageException(Galviren.Properties.Resources.MSS_TaskTimeoutException, exTo);

                GlobalGalviren.RefreshFunction(false);
                ThrowEx(ex);

                return null;
            }
            catch (Exception exc)
            {

                // The same marker unwrapping as in SendXml. The shortened exception is only
                // reported, and the original is rethrown.
                if (exc != null && exc.Message.IndexOf("|**| ") >= 0 && exc.Message.IndexOf("|**| ") != exc.Message.LastIndexOf("|**| "))
                {
                    exc = new Exception(exc.Message.Substring(exc.Message.IndexOf("|**| ") + "|**| ".Length, exc.Message.IndexOf("|**| ", exc.Message.IndexOf("|**| ") + "|**| ".Length) - exc.Message.IndexOf("|**| ") - "|**| ".Length), exc);
                }
                try {
                    // With handleException false the caller reports the error itself. TestDevice
                    // does this when it is called with reporting off.
                    if (handleException)
                    {
                        OutputDevice.HandleException(exc, false);
                    }
                } catch (Exception) { }
                throw;
            }
        }

        public void SetDevicesSates(ServerState ret)
        {
            // Without a primary state, an error placeholder marked disconnected and not ready is
            // used, so the final SetState still has text to show.
            DeviceState4? dsX = ret.GetDeviceState4();
            if (dsX is null)
            {
                dsX = new(default, null, false, false, Resources.MSS_ConnectionFailed3, TraceEventType.Error, null);
            }

            List<DeviceState4>? dssX = ret.GetDevicesStates4();

            // Parsing throws if ServerVersion is null or malformed. Example: "1.3.5" compares 1.3
            // against 1.4 on minor and takes the old-server branch.
            if (new Version(ret.ServerVersion) >= new Version(1, 4, 0, 0))
            {
                // The driver list is replaced only when the server sent states, the driver has
                // none yet, or the states XML is non-blank. This keeps the earlier states when the
                // server returns an empty result.
                if (Driver is not null && (dssX.HasAny() || !Driver.ServerDevicesStates.HasAny() || !string.IsNullOrWhiteSpace(ret.DevicesStates4Xml)))
                {
                    Driver.ServerDevicesStates = dssX;
                }
            }
            else //old server, fill collections manually
            {
                // Older servers send only the single legacy DeviceState. It is converted into one
                // DeviceState4 and written back into ret, so later GetDeviceState4 and
                // GetDevicesStates4 calls find it.
                DeviceState4 ds4 = new DeviceState4()
                {
                    DeviceConnected = ret.DeviceState.DeviceConnected,
                    DeviceReadyToSale = ret.DeviceState.DeviceReadyToSale,
                    EventText = ret.DeviceState.EventText,
                    EventType = ret.DeviceState.EventType,
                    DeviceType = ret.DeviceType,
                };
                ret.SetDeviceState4Xml(ds4);
                ret.SetDevicesStates4Xml([ds4]);
                dsX = ds4;

                if (Driver is not null)
                {
                    // The list is replaced, not appended to, so the driver ends up with exactly
                    // this one state.
                    Driver.ServerDevicesStates = [];
                    Driver.ServerDevicesStates.Add(dsX);
                }
            }

            // The output device always shows the chosen primary state, or the legacy state
            // converted above.
            OutputDevice.DeviceState.SetState(dsX.EventText, dsX.EventType, dsX.DeviceConnected, dsX.DeviceReadyToSale);
        }

        public bool TestDevice(GalvirenJobData xmlTask, string deviceCode, bool handleException = true)
        {
            try
            {
                // With handleException true, a failure inside TestServer is reported there and
                // reported again by the catch below before it is rethrown.
                ServerState ret = TestServer(xmlTask, handleException);

                if (ret is null)
                {
                    throw new MessageException(Galviren.Properties.Resources.MSS_ConnectionFailed3);
                }
                
                DeviceState4 dsX = ret.GetDeviceState4();
                if (dsX is null)
                {
                    throw new MessageException(Galviren.Properties.Resources.MSS_ConnectionFailed3);
                }
                List<DeviceState4> dssX = ret.GetDevicesStates4();
                // Both the code and each device's codes are lowered, so the match ignores case.
                deviceCode = deviceCode.ToLowerOrDefault();
                if (!string.IsNullOrEmpty(deviceCode) && dssX is not null)
                {
                    // The first state listing the code replaces the primary state. If none
                    // matches, the primary state is kept.
                    DeviceState4? dsXX = dssX.Where(x => x.DeviceCodes is not null && x.DeviceCodes.Select(c => c.ToLowerOrDefault()).Contains(deviceCode)).FirstOrDefault();
                    if (dsXX is not null) dsX = dsXX;
                }
                // A ready device shows the OK text; any other device shows its event text.
                string state = string.Format(Resources.MSS_DeviceState, dsX.DeviceReadyToSale ? Resources.MSS_DeviceStateOk : ((DeviceState)dsX).EventText);
                string stateDesc = string.Format(Resources.MSS_DeviceStateDesc, ret.ServerVersion, dsX.DeviceType.GetDescription(), state);             

                try
                {
                    Version version = new Version(ret.ServerVersion);
                    // Parts missing from the version string are -1 and are raised to 0, so "1.6"
                    // compares as 1.6.0.0.
                    if (new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0)) < RequiredServerVersion && !RequiredServerVersionWarningLogged)
                    {
                        GlobalGalviren.HandleMessage(TraceEventType.Warning, string.Format(Resources.MSS_OldClientVersion, $"{GlobalGalviren.GalvirenVersionObj.ToString(3)}", $"{RequiredServerVersion.ToString(3)}", $"{version.ToString(3)}"));
                        // The flag is static, so the warning appears once per process, across all
                        // clients.
                        RequiredServerVersionWarningLogged = true;
                    }
                }
                catch (Exception exV)
                {
                    OutputDevice.HandleException(exV, false);
                }

                GlobalGalviren.ServerManager.LogAction(stateDesc);

                // The method returns true only when the device is connected. Otherwise it throws,
                // and the outer catch rethrows, so false is never returned.
                if (dsX.DeviceConnected)
                {
                    GlobalGalviren.RefreshFunction(true);
                    return true;
                }
                else
                {
                    GlobalGalviren.RefreshFunction(false);
                    throw new MessageException(dsX.EventText, dsX.EventType);
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.RefreshFunction(false);
                if (handleException)
                {
                    OutputDevice.HandleException(ex, false);
                }
                throw;
            }
        }


        static private bool RequiredServerVersionWarningLogged { get; set; } = false;


        /// <summary>
        /// Throws a setup error when there is no config or the client type is None.
        /// </summary>
        public static POSClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver) 
        {
            if (config is null || config.ClientType == CommClientType.None)
            {
                throw new MessageException(Galviren.Properties.Resources.MSS_ConnectionSetupIssue);
            }

            // Any LAN transport other than NetTcp tries HTTP first. Http alone fails if HTTP
            // fails; other transports fall through and build a communicator below.
            if (config.ClientType == CommClientType.Lan &&
                config.LanTransport != POSClientLanTransport.NetTcp)
            {
                POSClient? httpClient = LanTransportSelector.TryCreateHttpClient(openImmediate, config, outputDevice, driver, out string httpError);
                if (httpClient is not null)
                {
                    return httpClient;
                }

                if (config.LanTransport == POSClientLanTransport.Http)
                {
                    throw new MessageException(
                        string.Format(Resources.POSClient_LanHttpUnavailable, config.ServerIP, config.ServerPort, httpError),
                        TraceEventType.Error);
                }
            }

            try
            {
                POSClient client = CreateByClientType(openImmediate, config, outputDevice, driver);

                // For Auto, a successful build here is recorded through RememberNetTcp.
                if (config.ClientType == CommClientType.Lan &&
                    config.LanTransport == POSClientLanTransport.Auto)
                {
                    LanTransportSelector.RememberNetTcp(config);
                }

                return client;
            }
            catch (Exception netTcpEx) when (
                config.ClientType == CommClientType.Lan &&
                LanTransportSelector.ShouldRetryHttpAfterNetTcpFailure(config))
            {
                // Forgets the transport recorded for this config before the HTTP retry.
                LanTransportSelector.ForgetTransport(config);

                GlobalGalviren.HandleMessage(
                    TraceEventType.Warning,
                    string.Format(
                        Resources.POSClient_LanNetTcpFailedTryHttp,
                        config.ServerIP,
                        config.ServerPort,
                        netTcpEx.Message),
                    showMsg: false,
                    showBalon: false,
                    deviceCodeOrType: "LAN");

                // The error from this second HTTP attempt is thrown away. If it fails, the
                // original NetTcp exception is rethrown.
                POSClient? httpClient = LanTransportSelector.TryCreateHttpClient(
                    openImmediate, config, outputDevice, driver, out _);

                if (httpClient is not null)
                {
                    return httpClient;
                }

                throw;
            }
        }

        internal static POSClient FromCommunicator(ICommClientCommunicator communicator)
        {
            return new POSClient { Communicator = communicator };
        }

        /// <summary>
        /// Raises the init-client event with the config. A handler must set args.Client, or a
        /// MessageException naming the client type is thrown.
        /// </summary>
        private static POSClient CreateByClientType(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver)
        {
            GalvirenGlobalEvents.InitClientArgs args = new GalvirenGlobalEvents.InitClientArgs
            {
                ClientType = config.ClientType,
                Config = config,
                Driver = driver,
                OpenImmediate = openImmediate,
                OutputDevice = outputDevice,
            };
            GlobalGalviren.GalvirenEvents.OnInitClient(null, args);

            if (args.Client is null)
            {
                throw new MessageException(Galviren.Properties.Resources.POSClientCantCreateError, TraceEventType.Error, config.ClientType);
            }

            return new POSClient { Communicator = args.Client };
        }

        /// <summary>
        /// Applies the marker unwrapping, reports the result and throws it. Unlike a bare throw,
        /// "throw ex" throws the shortened exception when unwrapping happened.
        /// </summary>
        internal void ThrowEx(Exception ex)
        {
            if (ex is not null && ex.Message.IndexOf("|**| ") >= 0 && ex.Message.IndexOf("|**| ") != ex.Message.LastIndexOf("|**| "))
            {
                ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
            }
            try { OutputDevice.HandleException(ex, false); } catch (Exception) { }
            throw ex;
        }

        /// <summary>
        /// Returns true whenever the communicator does not throw. throwEx is passed on to the
        /// communicator, and any exception is reported and then rethrown unchanged.
        /// </summary>
        public bool CancelJob(GalvirenJobData jobData, bool throwEx)
        {
            try
            {
                Communicator.CancelJob(jobData, throwEx);
            }
            catch (Exception exc)
            {
                if (exc != null && exc.Message.IndexOf("|**| ") >= 0 && exc.Message.IndexOf("|**| ") != exc.Message.LastIndexOf("|**| "))
                {
                    exc = new Exception(exc.Message.Substring(exc.Message.IndexOf("|**| ") + "|**| ".Length, exc.Message.IndexOf("|**| ", exc.Message.IndexOf("|**| ") + "|**| ".Length) - exc.Message.IndexOf("|**| ") - "|**| ".Length), exc);
                }
                try { OutputDevice.HandleException(exc, false); } catch (Exception) { }
                throw;
            }

            return true;
        }

    }
}
