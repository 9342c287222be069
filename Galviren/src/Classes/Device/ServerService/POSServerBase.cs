/*
 * Runs incoming XML jobs on the server side and packages the results for serialization. SendXml
 * logs each job and drops it if the job queue reports its guid as already dequeued or refuses to
 * enqueue it. Otherwise it hands the task to the server manager under a shared lock and turns the
 * returned bill's answers into POSServerAnswer objects. TestServerDevice takes the same lock,
 * resolves the output device named in the task's bill, optionally tests it, and packs its state
 * and the states of all output devices into a ServerState. POSServerAnswer converts to and from
 * odpoved, carrying EETData, EKasaData, PayData and ScaleData as unformatted XML strings.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Diagnostics;
using Tools;
using Tools.ApplicationTools;
using Tools.Exception;
using System.Xml.Serialization;
using System.Collections.Generic;
using Galviren.Classes.ProcessingData;
using System.Xml.Linq;
using Tools.ConvertObjects;


namespace Galviren.Classes.Device.ServerService
{
    [ComVisible(false)]
    public class POSServerBase
    {
        /// <summary>
        /// ThrowEx puts this tag before and after the wrapped message, so "Timeout" becomes "|**|
        /// Timeout|**| ".
        /// </summary>
        public const string MesssageTag = "|**| ";

        /// <summary>
        /// The lock object is looked up by this fixed key in Core.ClientStorage on every read, and
        /// the factory is offered for when no object is stored yet. SendXml and TestServerDevice
        /// exclude each other only as far as storage hands back the same instance for the key.
        /// </summary>
        private static object lockComm => Core.ClientStorage.GetItem("POSServerBase.lockComm", () => new object());

        /// <summary>
        /// Returns null when the job is rejected as already processed or already queued, or when
        /// the server manager returns no bill. A MessageException comes back as a one-element
        /// answer array, and any other exception is rethrown as a tagged MessageException.
        /// </summary>
        public static POSServerAnswer[] SendXml(XmlTask xmlTask, Action<XmlTask, bool> jobStatus = null)
        {
            // Only a null bill clears this flag. Every other exit, including the two early
            // rejections below, reaches the finally with it set and dequeues the guid.
            var dequeue = true;
            try
            {
                GlobalGalviren.ServerManager.LogAction(string.Format(Properties.Resources.JobRecievedInProgressServer, xmlTask.Guid, GlobalGalviren.ServerManager.JobQueue.QueueLength));

                // pokud byl vstupní požadavek již zpracován, nepouštím jej
                if (GlobalGalviren.ServerManager.JobQueue.IsDequeueJob(xmlTask.Guid))
                {
                    GlobalGalviren.ServerManager.LogAction(string.Format(Properties.Resources.JobRecievedWasProcessedServer, xmlTask.Guid, GlobalGalviren.ServerManager.JobQueue.QueueLength));
                    return null;
                }

                // pokud se vstupní požadavek nachází již ve frontě, nepouštím jej
                if (!GlobalGalviren.ServerManager.JobQueue.Enqueue(xmlTask, xmlTask.Guid, jobStatus))
                {
                    GlobalGalviren.ServerManager.LogAction(string.Format(Properties.Resources.JobRecievedIsProcessingServer, xmlTask.Guid, GlobalGalviren.ServerManager.JobQueue.QueueLength));
                    return null;
                }

                // Only one job at a time passes this point into ServerManager.SendXml, and device
                // tests wait here as well.
                lock (lockComm)
                {
                    try
                    {
                        var answerCollection = new AnswerCollection();

                        Bill bill = GlobalGalviren.ServerManager.SendXml(xmlTask);
                        if (bill == null)
                        {
                            // A null bill leaves the job in the queue, because the finally skips
                            // Dequeue.
                            dequeue = false;
                            return null;
                        }
                        if (bill != null)
                        {
                            answerCollection = bill.ReturnedAnswerCollection;
                        }

                        var pOSServerAnswers = new System.Collections.Generic.List<POSServerAnswer>();
                        if (answerCollection != null)
                        {
                            foreach (var o in answerCollection)
                            {
                                // The bill is passed along so that attached data missing from an
                                // answer can be taken from the bill instead.
                                pOSServerAnswers.Add(POSServerAnswer.FromOdpoved(o, bill));
                            }
                        }

                        if (bill.NewBillNo > 0)
                        {
                            // An extra answer reports the new bill number. For example, NewBillNo
                            // 125 adds Command GetLastBillNo with BillNoStr "125", which
                            // POSServerDevice.GetLastBillNo picks up through BillNo > 0.
                            pOSServerAnswers.Add(new POSServerAnswer() { Command = Command.GetLastBillNo, BillNoStr = bill.NewBillNo.ToString() });
                        }

                        return pOSServerAnswers.ToArray();
                    }
                    catch (MessageException e)
                    {
                        // The error is returned as data, so the caller gets its message and event
                        // types instead of an exception.
                        return new System.Collections.Generic.List<POSServerAnswer>() {
                            new POSServerAnswer() {   EventType = e.EventType,
                                                    EventTypeApp = e.EventTypeApp,
                                                    Message = e.Message} }.ToArray();
                    }
                    catch (Exception ex)
                    {
                        // ThrowEx throws for any non-null exception, so the caller receives a
                        // MessageException wrapping this one. The return only completes the method
                        // for the compiler.
                        ThrowEx(ex);
                        return null;

                    }
                }
            }
            finally
            {
                if (dequeue)
                {
                    GlobalGalviren.ServerManager.JobQueue.Dequeue(xmlTask.Guid);
                }
                // The progress display is reset on every exit path, including the rejections and
                // exceptions.
                GlobalGalviren.ShowProgress(0);
            }
        }

        /// <summary>
        /// Errors from device lookup or testing are turned into state inside the returned
        /// ServerState rather than thrown. Passing checkState false skips the readiness test and
        /// only reports the current state.
        /// </summary>
        public static ServerState TestServerDevice(XmlTask xmlTask, bool checkState = true)
        {
            try
            {
                lock (lockComm)
                {
                    // deviceCode stays null when there is no task or its bill has no DeviceInfo,
                    // and that null is passed on to GetOutputDeviceByCode.
                    string deviceCode = null;
                    Bill bill = null;
                    if (xmlTask != null)
                    {
                        bill = Bill.BillFromXml(xmlTask.Xml);
                        if (bill != null && bill.DeviceInfo != null)
                        {
                            deviceCode = bill.DeviceInfo.Code;
                        }
                    }
                    ProcessingData.OutputDevice outputDevice = null;
                    var serverState = new ServerState();
                    try
                    {
                        outputDevice = GlobalGalviren.GetOutputDeviceByCode(deviceCode, true, bill);
                        serverState.DeviceType = outputDevice.ConfigDevice.DeviceType;
                        if (checkState)
                        {
                            outputDevice.TestDeviceReady(false);
                        }

                        // The state is copied, so the returned ServerState does not share the
                        // device's live state object.
                        serverState.SetDeviceState4Xml(outputDevice.DeviceState.Copy());
                    }
                    catch (Exception exe)
                    {
                        // If the device was found but its test threw, the device's own state is
                        // reported instead of the exception message.
                        if (outputDevice != null)
                        {
                            serverState.SetDeviceState4Xml(outputDevice.DeviceState.Copy());
                        }
                        else
                        {
                            // No device was resolved, so the exception message is recorded as an
                            // error state. The null check covers GetDeviceState4 yielding nothing
                            // for the still-unset XML.
                            var state = serverState.GetDeviceState4();

                            if (state == null)
                            {
                                state = new DeviceState4();
                            }

                            state.SetState(exe.Message, TraceEventType.Error, false, false);
                            serverState.SetDeviceState4Xml(state);
                        }
                    }

                    try
                    {
                        // A failure while collecting the states of all devices is only reported,
                        // and the ServerState is still returned.
                        serverState.SetDevicesStates4Xml(GlobalGalviren.OutputDevices.Select(x => x.DeviceState.Copy()).ToList());
                    }
                    catch (Exception ex)
                    {
                        GlobalGalviren.HandleException(ex, false);
                    }

                    return serverState;
                }
            }
            finally
            {
                GlobalGalviren.ShowProgress(0);
            }
        }

        /// <summary>
        /// Wraps the message between two MesssageTag markers and keeps the original exception as
        /// the inner exception.
        /// </summary>
        static void ThrowEx(Exception ex)
        {
            if (ex == null) return;
            throw new MessageException(string.Format("{1}{0}{1}", ex.Message, MesssageTag), ex);
        }
    }

    [DataContract]
    [Serializable]
    [ComVisible(false)]
    public class POSServerAnswer
    {
        /// <summary>
        /// Answers default to Information unless an error sets EventType.
        /// </summary>
        private TraceEventType eventType = TraceEventType.Information;

        [DataMember]
        public TraceEventType EventType
        {
            get { return this.eventType; }
            set { this.eventType = value; }
        }

        private string message;
        [DataMember]
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        private DateTime? time;
        [DataMember]
        public DateTime? Time
        {
            get { return this.time; }
            set { this.time = value; }
        }

        private string billNoStr;

        /// <summary>
        /// Serialized under the name BillNo. When unset, it falls back to BillNoStr2, so a payload
        /// that carries only a "BillNoStr" element still yields a bill number.
        /// </summary>
        [DataMember(Name = "BillNo")]
        [XmlElement(ElementName = "BillNo")]
        public string BillNoStr
        {
            get
            {
                 return billNoStr ?? BillNoStr2;
            }
            set { this.billNoStr = value; }
        }

        private string billNoStr2;

        /// <summary>
        /// XmlSerializer calls this ShouldSerialize method, so the BillNoStr element is written
        /// only when BillNoStr2 holds a value.
        /// </summary>
        public bool ShouldSerializeBillNoStr2()
        {
            return BillNoStr2 != null;
        }

        [DataMember(Name = "BillNoStr", IsRequired = false)]
        [XmlElement(ElementName = "BillNoStr", IsNullable = true)]
        public string BillNoStr2 
        {
            get
            {
                return billNoStr2;
            }
            set { this.billNoStr2 = value; }
        }

        [XmlIgnore]
        public int BillNo
        {
            // Parses the effective BillNoStr. When ToInt yields null, for example for a missing
            // number, the result is 0.
            get { return BillNoStr.ToInt()??0; }
        }

        private string data;

        [DataMember]
        public string Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        private string fullCommandText;
        [DataMember]
        public string FullCommandText
        {
            get {
                // An explicit text wins. Otherwise the text is derived from Command through
                // ServerManager.GetCmdTextS.
                if(!string.IsNullOrEmpty(fullCommandText))
                {
                    return fullCommandText;
                }
                return ProcessingData.ServerManager.GetCmdTextS(Command);
            }
            set { this.fullCommandText = value; }
        }

        private Command command;

        [DataMember]
        public Command Command
        {
            get { return this.command; }
            set { this.command = value; }
        }

        /// <summary>
        /// New answers carry the current GalvirenVersion until a deserialized or copied value
        /// replaces it.
        /// </summary>
        private string version = GlobalGalviren.GalvirenVersion;

        [DataMember]
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        private bool? deviceIsReady;

        [DataMember]
        public bool? DeviceIsReady
        {
            get { return this.deviceIsReady; }
            set { this.deviceIsReady = value; }
        }

        private bool? serverIsOn;

        [DataMember]
        public bool? ServerIsOn
        {
            get { return this.serverIsOn; }
            set { this.serverIsOn = value; }
        }

        /// <summary>
        /// A null answer becomes an error answer. For each kind of attached data, the answer's own
        /// value takes precedence over the bill's. The bill is dereferenced whenever one of those
        /// four answer values is null, so it must be non-null then.
        /// </summary>
        public static POSServerAnswer FromOdpoved(odpoved o, Bill bill)
        {
            if (o == null)
            {
                return new POSServerAnswer()
                {
                    Message = Properties.Resources.MSS_NullableAction,
                    EventType = TraceEventType.Error
                };
            }

            var eetData = o.EETData ?? bill.EETData;
            var eKasaData = o.EKasaData ?? bill.EKasaData;

            var payData = o.PayData ?? bill.PayData;
            var scaleData = o.ScaleData ?? bill.ScaleData;
            return new POSServerAnswer()
            {
                BillNoStr = o.BillNoStr,
                Command = o.Command,
                FullCommandText = o.FullCommandText,
                Data = o.Data,
                Message = o.Message,
                EventType = o.EventType,
                EventTypeApp = o.EventType,
                Time = o.Time,
                Version = o.Version,
                DeviceIsReady= o.DeviceIsReady,
                ServerIsOn = o.ServerIsOn,
                JournalStateInfo=o.JournalStateInfo,
                DayReportInfo = o.DayReportInfo,
                MonthReportInfo = o.MonthReportInfo,

                EETDataXml= eetData == null ?"": EETData.Get(eetData,null).ToString(SaveOptions.DisableFormatting),
                EKasaDataXml = eKasaData == null ? "" : EKasaData.Get(eKasaData, null).ToString(SaveOptions.DisableFormatting),
                PayDataXml = payData == null ? "": PayData.Get(payData,null).ToString(SaveOptions.DisableFormatting),
                ScaleDataXml = scaleData == null ? "" : ScaleData.Get(scaleData, null).ToString(SaveOptions.DisableFormatting)
            };
        }

        /// <summary>
        /// Reverses FromOdpoved. Empty XML strings become null data, non-empty ones are parsed with
        /// XElement.Parse (which throws on malformed text), and a missing Time is replaced by the
        /// current local time.
        /// </summary>
        public odpoved ToOdpoved()
        {
            var toReturn = new odpoved()
            {
                BillNoStr = this.BillNoStr,
                Command = this.Command,
                FullCommandText = this.FullCommandText,
                Data = this.Data,
                Message = this.Message,
                EventType = this.EventType,
                EventTypeApp = this.EventTypeApp,
                Time = this.Time ?? DateTime.Now,
                Version = this.Version,
                DeviceIsReady=DeviceIsReady,
                ServerIsOn = ServerIsOn,
                JournalStateInfo= this.JournalStateInfo,
                DayReportInfo = this.DayReportInfo,
                MonthReportInfo = this.MonthReportInfo,

                EETData = string.IsNullOrEmpty(this.EETDataXml)? null: EETData.Get(XElement.Parse(this.EETDataXml)),
                EKasaData = string.IsNullOrEmpty(this.EKasaDataXml) ? null : EKasaData.Get(XElement.Parse(this.EKasaDataXml)),
                PayData = string.IsNullOrEmpty(this.PayDataXml) ? null : PayData.GetOdpoved(XElement.Parse(this.PayDataXml)),
                ScaleData = string.IsNullOrEmpty(this.ScaleDataXml) ? null : ScaleData.GetOdpoved(XElement.Parse(this.ScaleDataXml)),

            };
        

            return toReturn;
        }

        private JournalStateInfo journalStateInfo;
        [DataMember]
        public JournalStateInfo JournalStateInfo
        {
            get {
                // Without its own value, the journal state is taken from DayReportInfo when that
                // is present.
                if(journalStateInfo == null && DayReportInfo != null)
                {
                    return this.DayReportInfo.JournalStateInfo;
                }
                return journalStateInfo;
            }
            set { this.journalStateInfo = value; }
        }

        [DataMember]
        public DayReportInfo DayReportInfo { get; set; }

        [DataMember]
        public TraceEventType? EventTypeApp { get; set; }

        [DataMember]
        public MonthReportInfo MonthReportInfo { get; set; }

        [DataMember]
        public string EETDataXml { get; set; }

        [DataMember]
        public string EKasaDataXml { get; set; }

        [DataMember]
        public string PayDataXml { get; set; }

        [DataMember]
        public string ScaleDataXml { get; set; }
   }

    /// <summary>
    /// Data contract returned by TestServerDevice. It carries the tested device's type and state,
    /// both as XML and flattened into DeviceState, plus the XML for the states of all devices.
    /// </summary>
    [DataContract]
    [ComVisible(false)]
    public class ServerState
    {
        private string deviceTypeStr;
        [DataMember(Name ="DeviceType")]
        [XmlElement("DeviceType")]
        [Newtonsoft.Json.JsonProperty("DeviceType")]
        public string DeviceTypeStr
        {
            get
            {
                // Returns the raw string only while it failed to parse. Otherwise the enum's name
                // is returned.
                return deviceTypeStr ?? DeviceType.ToString();
            }
            set
            {
                // A recognised name sets the enum and clears the string. An unknown name such as
                // "Foo" is kept for round-tripping and reported, while TryParse leaves DeviceType
                // at its default value.
                deviceTypeStr = value;

                if (!Enum.TryParse(deviceTypeStr, out deviceType))
                {
                    GlobalGalviren.HandleException(new MessageException("Unrecognized device type " + deviceTypeStr), false);
                    return;
                }
                deviceTypeStr = null;
            }
        }

        private DeviceType deviceType;

        [IgnoreDataMember]
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public DeviceType DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                deviceType = value;
                // Clearing the string makes the getter of DeviceTypeStr reflect the new enum
                // value.
                deviceTypeStr = null;
            }
        }

        private string serverVersion = GlobalGalviren.GalvirenVersion;
        [DataMember]
        public string ServerVersion
        {
            get { return this.serverVersion; }
            set { this.serverVersion = value; }
        }

        private DeviceState deviceState = new DeviceState();
        [DataMember]
        public DeviceState DeviceState
        {
            get { return this.deviceState; }
            set { this.deviceState = value; }
        }

        private string deviceState4Xml;
        [DataMember]
        public string DeviceState4Xml
        {
            get { return deviceState4Xml; }
            set { deviceState4Xml = value; }
        }

        private string devicesStates4Xml;
        [DataMember]
        public string DevicesStates4Xml
        {
            get { return devicesStates4Xml; }
            set { devicesStates4Xml = value; }
        }

        public void SetDevicesStates4Xml(List<DeviceState4> devicesStates)
        {
            DevicesStates4Xml = DeviceState4.ToXml(devicesStates);
        }

        public List<DeviceState4> GetDevicesStates4()
        {
            return DeviceState4.ToDeviceStates4(DevicesStates4Xml);
        }

        public void SetDeviceState4Xml(DeviceState4 deviceState)
        {
            // The XML and the flattened DeviceState are set together so they stay in step. A null
            // state clears both.
            DeviceState4Xml = deviceState?.ToXml();

            if(deviceState is null)
            {
                DeviceState = null;
                return;
            }

            DeviceState = new DeviceState()
            {
                DeviceConnected = deviceState.DeviceConnected,
                DeviceReadyToSale = deviceState.DeviceReadyToSale,
                EventText=deviceState.EventText,
                EventType=deviceState.EventType
            };
        }
        public DeviceState4 GetDeviceState4()
        {
            return DeviceState4.ToDeviceState4(DeviceState4Xml);
        }
    }
}
