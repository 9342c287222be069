/*
 * Wraps a pluggable communicator to send XML tasks to the POS server and turn its answers into
 * messages, device states and exceptions for the UI. A client is built only by GetNewClient, which
 * raises a global init event whose handler must supply the communicator. The other members forward
 * to that communicator or to its OutputDevice and Driver. Before the first SendXml goes out,
 * TestDevice runs once and, through TestServer and SetDevicesSates, fills the driver's device
 * state list, which marks the first request as done. GalvirenJob and GalvirenMirovikException are
 * payloads with XML and Base64 round-trip helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;

using System.ComponentModel;


using Newtonsoft.Json;


using Galviren.Classes.ProcessingData;

using Tools;
using Tools.ConvertObjects;
using Tools.ExceptionT;
using Tools.Xml;
using Tools.Xml.Serialization;
using Tools.Enums;

using Galviren.Properties;


namespace Galviren.Classes.Device.ServerService
{
    /// <summary>
    /// Odosielanie príkazov pre POSServer.
    /// </summary>
    [ComVisible(false)]
    public class POSClient
    {
        /// <summary>
        /// Brackets a user-facing message inside a longer exception text. The catch blocks keep
        /// only the text between the first marker and the next one, so "x|**| Paper out|**| y" is
        /// shown as "Paper out". A closing marker must follow the opening one.
        /// </summary>
        const string CmdMark = "|**| ";

        /// <summary>
        /// Set in GetNewClient; the members below dereference it without a null check.
        /// </summary>
        public IPOSClientCommunicator Communicator { get; set; }

        public OutputDevice OutputDevice
        {
            get => Communicator.OutputDevice;
            set => Communicator.OutputDevice = value;
        }
        
        public POSServerDevice Driver
        {
            get => Communicator.Driver;
            set => Communicator.Driver = value;
        }

        /// <summary>
        /// Guards the one-time device test in SendXml, so concurrent first calls run TestDevice
        /// only once.
        /// </summary>
        private object firstTestLock = new object();

        /* Minimálna verzia servera, pod ktorou sa zobrazí upozornenie */
        public Version RequiredServerVersion = new Version(1, 6, 110, 0);

        private POSClient()
        {
        }

        /// <summary>
        /// Becomes true once the driver holds at least one device state, which SetDevicesSates
        /// stores after a test. While Driver is null this stays false, so every SendXml repeats the
        /// test.
        /// </summary>
        public bool WasFirstRequest => !(Driver == null || Driver.ServerDevicesStates == null || Driver.ServerDevicesStates.Count < 1);

        public bool IsOpen => Communicator.IsOpen;

        /// <summary>
        /// Only hub communicators report a connection flag; any other communicator counts as
        /// connected.
        /// </summary>
        public bool IsServerConnected => (Communicator as IPOSClientHubCommunicator)?.IsServerConnected ?? true;

        public void Dispose()
        {
            Communicator.Dispose();
        }

        public void Close()
        {
            Communicator.Close();
        }

        /// <summary>
        /// Odoslanie XML Task na POSServer
        /// </summary>
        /// <param name="xmlTask">XmlTask</param>
        /// <returns>POSServerAnswer[]</returns>
        public POSServerAnswer[] SendXml(XmlTask xmlTask)
        {
            // Throws when any answer reports an error.
            return SendXml(xmlTask, false, true);
        }

        /// <summary>
        /// Odoslanie XML Task na POSServer
        /// </summary>
        /// <param name="xmlTask">XmlTask</param>
        /// <returns>POSServerAnswer[]</returns>
        public POSServerAnswer[] SendXml(XmlTask xmlTask, bool showMessage, bool throwEx)
        {
            // The unlocked check skips the lock once state exists. The locked check stops a thread
            // that waited on the lock from testing again. If TestDevice throws, the exception
            // leaves SendXml and the task is not sent.
            if (!WasFirstRequest)
            {
                lock (firstTestLock)
                {
                    if (!WasFirstRequest)
                    {
                        TestDevice(xmlTask, null);
                    }
                }
            }

            POSServerAnswer[] ret = null;

            try
            {
                ret = Communicator.SendXml(xmlTask);
            }
            catch (Exception exception)
            {
                GlobalGalviren.RefreshFunction(false);
                
                // Only the output device's handler sees the unwrapped marker text. The bare throw
                // below rethrows the communicator's original exception to the caller. Failures
                // inside the handler are swallowed, so they cannot replace that exception.
                if (exception != null && exception.Message.IndexOf(CmdMark) >= 0)
                {
                    exception = new Exception(exception.Message.Substring(exception.Message.IndexOf(CmdMark) + CmdMark.Length, exception.Message.IndexOf(CmdMark, exception.Message.IndexOf(CmdMark) + CmdMark.Length) - exception.Message.IndexOf(CmdMark) - CmdMark.Length), exception);
                }

                try
                {
                    OutputDevice.HandleException(exception);
                }
                catch (Exception)
                {
                }

                throw;
            }

            // Each error answer overwrites this, so it ends up holding the last Error answer.
            // Every error answer is still reported to the output device as it is met.
            Exception firstException = null;
            foreach (POSServerAnswer answer in ret)
            {
                if (answer.EventType == TraceEventType.Error)
                {
                    firstException = new Exception(answer.Message);
                    OutputDevice.HandleException(new MessageException(answer.Message, TraceEventType.Error), false);
                }
                else if (answer.EventType == TraceEventType.Warning)
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Warning, answer.Message);
                    new MessageException(answer.Message, TraceEventType.Warning);
                }
                else
                {
                    // Answers without text fall back to the Description attribute of their
                    // command. A command of None with no message stays silent.
                    if (String.IsNullOrEmpty(answer.Message))
                    {
                        if (answer.Command != POSServerCommand.None)
                        {
                            answer.Message = answer.Command.GetAtt<DescriptionAttribute>().Description;
                        }
                    }
                    if (!String.IsNullOrEmpty(answer.Message))
                    {
                        GlobalGalviren.HandleMessage(answer.EventType, answer.Message);
                    }
                }
            }

            // Success is signalled only when no answer was an error. When throwEx is false, the
            // answers are returned even then.
            GlobalGalviren.RefreshFunction(firstException == null);

            if (throwEx && firstException != null) throw firstException;

            return ret;
        }

        /// <summary>
        /// Otestovanie stavu pokladničného servera POSServer a jeho zariadení.
        /// </summary>
        /// <returns>Stav servera, alebo null, ak server neodpovedal</returns>
        public ServerState TestServer(XmlTask xmlTask, bool handleException = true)
        {
            try
            {
                // A null state means the server did not answer. That case sets an error state on
                // the output device and returns null instead of throwing.
                ServerState ret = Communicator.TestServer(xmlTask);

                if (ret != null)
                {
                    SetDevicesSates(ret);
                }
                else
                {
                    OutputDevice.DeviceState.SetState(Resources.MSS_ConnectionFailed4, TraceEventType.Error, false, false);
                }

                return ret;
            }
            catch (TimeoutException timeoutException)
            {
                // A timeout becomes a MessageException with localized text, which ThrowEx reports
                // and throws.
                MessageException ex3 = new MessageException(Resources.MSS_TaskTimeoutException, timeoutException);
                GlobalGalviren.RefreshFunction(false);
                ThrowEx(ex3);
                return null;
            }
            catch (Exception exception)
            {
                // Same unwrapping as in SendXml. TestDevice passes its handleException down, so
                // the caller decides whether it is shown. The bare throw rethrows the original
                // exception.
                if (exception != null && exception.Message.IndexOf(CmdMark) >= 0)
                {
                    exception = new Exception(exception.Message.Substring(exception.Message.IndexOf(CmdMark) + CmdMark.Length, exception.Message.IndexOf(CmdMark, exception.Message.IndexOf(CmdMark) + CmdMark.Length) - exception.Message.IndexOf(CmdMark) - CmdMark.Length), exception);
                }

                try
                {
                    if (handleException)
                    {
                        OutputDevice.HandleException(exception);
                    }
                }
                catch (Exception)
                {
                }
                throw;
            }
        }

        public void SetDevicesSates(ServerState ret)
        {
            DeviceState4 ret4 = ret.GetDeviceState4();
            // A missing main state is replaced by an error state carrying the connection-failed
            // text.
            if (ret4 == null)
            {
                ret4 = new DeviceState4(
                    DeviceType.None, 
                    EventText: Resources.MSS_ConnectionFailed3,
                    EventType: TraceEventType.Error);
            }

            var ret4Devices = ret.GetDevicesStates4();

            Version serverVer = new Version(ret.ServerVersion);
            if (Driver != null)
            {
                Driver.ServerVersion = serverVer;
            }

            if (serverVer >= new Version(1, 4, 0, 0))
            {
                // The stored list is replaced only when the server sent devices, the driver has
                // none yet, or the list XML is not blank. Example: a 1.6 server sends an empty
                // list with blank XML while the driver already holds two devices; the two devices
                // are kept.
                if (Driver != null && (ret4Devices.HasAny() || Driver.ServerDevicesStates.HasAny() == false || string.IsNullOrWhiteSpace(ret.DevicesStates4Xml) == false))
                {
                    Driver.ServerDevicesStates = ret4Devices;
                }
            }
            else
            {
                var x = new DeviceState4
                {
                    DeviceConnected = ret.DeviceState.DeviceConnected,
                    DeviceReadyToSale = ret.DeviceState.DeviceReadyToSale,
                    EventText = ret.DeviceState.EventText,
                    EventType = ret.DeviceState.EventType,
                    DeviceType = ret.DeviceType,
                };
                ret.SetDeviceState4Xml(x);
                ret.SetDevicesStates4Xml(new List<DeviceState4>() { x });

                ret4 = x;

                if (Driver != null)
                {
                    Driver.ServerDevicesStates = new List<DeviceState4>();
                    Driver.ServerDevicesStates.Add(ret4);
                }
            }

            OutputDevice.DeviceState.SetState(ret4.EventText, ret4.EventType, ret4.DeviceConnected, ret4.DeviceReadyToSale);
        }

        /// <summary>
        /// Returns true only when the chosen device is connected. Every other case throws after
        /// setting the function state to failed and, if handleException is set, reporting the
        /// error. deviceCode picks one device from the server's list, comparing codes after
        /// ToLowerOrDefault on both sides. A null or empty code, or no match, falls back to the
        /// server's main device state.
        /// </summary>
        internal bool TestDevice(XmlTask xmlTask, string deviceCode, bool handleException = true)
        {
            try
            {
                var ret = TestServer(xmlTask, handleException);

                if (ret == null)
                {
                    throw new MessageException(Resources.MSS_ConnectionFailed3);
                }

                DeviceState4 ret4 = ret.GetDeviceState4();
                if (ret4 == null)
                {
                    throw new MessageException(Resources.MSS_ConnectionFailed3);
                }

                var ret4Devices = ret.GetDevicesStates4();

                deviceCode = deviceCode.ToLowerOrDefault();
                var ret4Device = ret4;
                if (string.IsNullOrEmpty(deviceCode) == false && ret4Devices != null)
                {
                    var deviceByCode = ret4Devices.Where(x => x.DeviceCodes != null && x.DeviceCodes.Select(c => c.ToLowerOrDefault()).Contains(deviceCode)).FirstOrDefault();
                    if (deviceByCode != null) ret4Device = deviceByCode;

                }

                // A ready device shows the OK text; otherwise its own event text is shown.
                string DeviceStateText = string.Format(Resources.MSS_DeviceState, ret4Device.DeviceReadyToSale ? Resources.MSS_DeviceStateOk : ret4Device.EventText);
                string str = string.Format(Resources.MSS_DeviceStateDesc, ret.ServerVersion,
                            ret4Device.DeviceType.GetDescription(),
                            DeviceStateText);

                try
                {
                    //Kontrola verzie servera
                    
                    Version v = new Version(ret.ServerVersion);
                    // The warning is logged once per process, because the flag is static and
                    // shared by all clients. A malformed version string is reported through the
                    // output device and does not stop the test.
                    if (v < RequiredServerVersion && !RequiredServerVersionWarningLogged)
                    {
                        GlobalGalviren.HandleMessage(TraceEventType.Warning, string.Format(Resources.MSS_OldClientVersion, GlobalGalviren.GalvirenVersionObj.ToString(3), RequiredServerVersion.ToString(3), v.ToString(3)));
                        RequiredServerVersionWarningLogged = true;
                    }
                }
                catch (Exception ex)
                {
                    OutputDevice.HandleException(ex);
                }

                // The summary is logged before the connection check, so failed devices are logged
                // too.
                GlobalGalviren.ServerManager.LogAction(str);
                if (ret4Device.DeviceConnected)
                {
                    GlobalGalviren.RefreshFunction(true);
                    return true;
                }
                GlobalGalviren.RefreshFunction(false);

                throw new MessageException(ret4Device.EventText, ret4Device.EventType);
            }
            catch(Exception ex)
            {
                GlobalGalviren.RefreshFunction(false);
                if (handleException) OutputDevice.HandleException(ex);
                throw;
            }
        }

        static bool RequiredServerVersionWarningLogged { get; set; }

        /// <summary>
        /// The config must exist and name a client type. The communicator comes from whichever
        /// OnInitClient handler sets Client on the args. If no handler sets it, a MessageException
        /// naming the client type is thrown. openImmediate is only passed on to that handler.
        /// </summary>
        public static POSClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver)
        {
            if (config == null || config.ClientType == POSClientType.None)
                throw new MessageException(Resources.MSS_ConnectionSetupIssue);

            GalvirenGlobalEvents.InitClientArgs ret = new GalvirenGlobalEvents.InitClientArgs()
            {
                ClientType = config.ClientType,
                Config = config,
                Driver = driver,
                OpenImmediate = openImmediate,
                OutputDevice = outputDevice,
            };
            GlobalGalviren.GalvirenEvents.OnInitClient(null, ret);

            if (ret.Client == null)
            {
                throw new MessageException(Resources.POSClientCantCreateError, TraceEventType.Error, config.ClientType);
            }

            return new POSClient()
            {
                Communicator = ret.Client
            };
        }

        /// <summary>
        /// Unwraps marked text, reports to the output device while ignoring handler failures, then
        /// throws. Unlike the catch blocks above, this throws the unwrapped exception, whose inner
        /// exception is the original.
        /// </summary>
        internal void ThrowEx(Exception ex)
        {

            if (ex != null && ex.Message.IndexOf(CmdMark) >= 0)
            {
                ex = new Exception(ex.Message.Substring(ex.Message.IndexOf(CmdMark) + CmdMark.Length, ex.Message.IndexOf(CmdMark, ex.Message.IndexOf(CmdMark) + CmdMark.Length) - ex.Message.IndexOf(CmdMark) - CmdMark.Length), ex);
            }

            try
            {
                OutputDevice.HandleException(ex);
            }
            catch (Exception)
            {
            }
            throw ex;
        }
    }

    public class GalvirenJob
    {
        /// <summary>
        /// Úloha pre pokladničný server
        /// </summary>
        [JsonProperty("task")]
        public XmlTask XmlTask { get; set; }

        /// <summary>
        /// Resolution order: the value set here, then the task's Guid, else a new GUID cached in
        /// the field. The setter writes both the field and the task, so they agree. Once the field
        /// holds a value it is returned even if a task with another Guid is assigned later.
        /// </summary>
        [JsonProperty("tag")]
        public string TaskGuid {
            get {
                if (!string.IsNullOrEmpty(jobTaskGuid)) { return jobTaskGuid; }
                if(XmlTask != null) { return XmlTask.Guid; } 
                jobTaskGuid = Guid.NewGuid().ToString();
                return jobTaskGuid;
            }
            set {
                jobTaskGuid = value;
                if (XmlTask != null) { XmlTask.Guid = value; }

            }
        }
        string jobTaskGuid;

        /// <summary>
        /// Odpovede pokladničného servera
        /// </summary>
        [JsonProperty("answer")]
        public POSServerAnswer[] ServerAnswer { get; set; }

        [JsonIgnore]
        [JsonProperty("state")]
        public ServerState ServerState { get; set; }

        [JsonProperty("taskName")]
        public string CommandName { get; set; }

        /// <summary>
        /// Serializácia celej inštancie
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // Serializes through the Tools XML serializer. Deserialize returns null when the
            // result is not a GalvirenJob.
            return Serialization.SerializeToStr(this, typeof(GalvirenJob));
        }

        /// <summary>
        /// Deserializácia reťazca
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static GalvirenJob Deserialize(string xml)
        {
            return Serialization.DeserializeFromString(xml, typeof(GalvirenJob)) as GalvirenJob;
        }

        public string SerializeToBase64(Encoding encoding = null)
        {
            // Encodes the serialized text as Base64 over UTF-8 by default; DeserializeFromBase64
            // must be given the same encoding.
            return Convert.ToBase64String((encoding ?? Encoding.UTF8).GetBytes(this.Serialize()));
        }

        public static GalvirenJob DeserializeFromBase64(string base64Xml, Encoding encoding = null)
        {
            return Deserialize((encoding ?? Encoding.UTF8).GetString(Convert.FromBase64String(base64Xml)));
        }

        public string SerializeToJSON()
        {
            return "JSONData";
        }
    }

    /// <summary>
    /// Carries a task Guid with a message and severity, with the same XML and Base64 helpers as
    /// GalvirenJob.
    /// </summary>
    public class GalvirenMirovikException
    {
        /// <summary>
        /// Identifikátor úlohy
        /// </summary>
        public string TaskGuid { get; set; }

        public string Message { get; set; }

        public TraceEventType EventType { get; set; }

        /// <summary>
        /// Serializácia celej inštancie
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            return Serialization.SerializeToStr(this, typeof(GalvirenMirovikException));
        }

        /// <summary>
        /// Deserializácia reťazca
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static GalvirenMirovikException Deserialize(string xml)
        {
            return Serialization.DeserializeFromString(xml, typeof(GalvirenMirovikException)) as GalvirenMirovikException;
        }

        public string SerializeToBase64(Encoding encoding = null)
        {
            return Convert.ToBase64String((encoding ?? Encoding.UTF8).GetBytes(this.Serialize()));
        }

        public static GalvirenMirovikException DeserializeFromBase64(string base64Xml, Encoding encoding = null)
        {
            return Deserialize((encoding ?? Encoding.UTF8).GetString(Convert.FromBase64String(base64Xml)));
        }
    }
}
