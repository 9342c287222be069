using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Galviren.Devices.ServerService;
using Galviren.Properties;
using Tools;

namespace Galviren.ProcessingData
{
    /// <summary>
    /// Runs the intake servers, queues the POS jobs and hands each one to the output device that
    /// its code names, and keeps the action log (file and the last lines in memory).
    /// </summary>
    public class ServerManager
    {
        const int LogDataLength = 1000;
        // One server per config flag (POSServer, MirovikServer, FileServer, PomServer, HttpServer,
        // DiscoveryServer); the comm parts create them in their InitServer handlers.
        static readonly CommClientType[] ServerTypes = { CommClientType.WCFServer, CommClientType.MessagingServer, CommClientType.FileServer, CommClientType.PomServer, CommClientType.HttpServer, CommClientType.DiscoveryServer };

        readonly List<string> logData = new List<string>();
        readonly object logLock = new object();
        readonly object jobLock = new object();
        readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> canceledJobs = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
        readonly GalvirenGlobalEvents.StateChange serverState = new GalvirenGlobalEvents.StateChange();
        List<ICommServer> allServers;
        string logFileFullName;

        public QueueWithActiveItem<GalvirenJobData> JobQueue { get; } = new QueueWithActiveItem<GalvirenJobData>();

        /// <summary>
        /// Set by the host (mDNS publisher); HttpServer and DiscoveryServer read it.
        /// </summary>
        public IPublishService PublishService { get; set; }

        #region Log
        /// <summary>
        /// Set to null to place the file again (data folder, or the temp folder for an embedded
        /// host with LogTemp).
        /// </summary>
        public string LogFileFullName
        {
            get
            {
                if (logFileFullName == null)
                {
                    // Empty while it is resolved, so a log line written meanwhile does not recurse.
                    logFileFullName = string.Empty;
                    bool temp = GlobalGalviren.Embedded && !GlobalGalviren.ConfigIsNull && GlobalGalviren.Config.Embedded.LogTemp;
                    logFileFullName = Path.Combine(temp ? Path.GetTempPath() : GlobalGalviren.AppDataPath.FullName, GlobalGalviren.ProjectOficialAjName + ".log");
                }
                return logFileFullName;
            }
            set { logFileFullName = value; }
        }

        public void LogAction(string text)
        {
            LogAction(new LogDeviceArgs(text));
        }

        public void LogAction(string text, string deviceCode)
        {
            LogAction(new LogDeviceArgs(text) { DeviceCode = deviceCode });
        }

        public void LogAction(LogDeviceArgs args)
        {
            DateTime time = DateTime.Now;
            string line = time.ToString("yyyy-MM-dd HH:mm:ss.fff ") + (args.EventType < TraceEventType.Information ? args.EventType + " " : "") + (string.IsNullOrEmpty(args.DeviceCode) ? "" : args.DeviceCode + ": ") + args.Text;
            lock (logLock)
            {
                // Newest first: HandleException attaches the first lines to its report.
                logData.Insert(0, line);
                if (logData.Count > LogDataLength)
                    logData.RemoveAt(LogDataLength);
                try
                {
                    if (GlobalGalviren.ConfigIsNull || GlobalGalviren.Config.Log)
                        File.AppendAllText(LogFileFullName, line + Environment.NewLine);
                }
                catch (Exception) { }
            }
            GlobalGalviren.GalvirenEvents.OnLogInfo(this, new GalvirenGlobalEvents.LogInfoArgs { Text = args.Text, Time = time, EventType = args.EventType, DeviceCode = args.DeviceCode });
        }

        public List<string> GetLogData()
        {
            lock (logLock)
                return new List<string>(logData);
        }

        public void LogBill(string billXml)
        {
            if (GlobalGalviren.Embedded ? GlobalGalviren.Config.Embedded.LogBills : GlobalGalviren.Config.LogBills)
                LogAction(billXml);
            GlobalGalviren.GalvirenEvents.OnLogBill(this, new GalvirenGlobalEvents.LogBillArgs { BillXml = billXml, Time = DateTime.Now });
        }

        public void LogCommands(string commandXml)
        {
            if (GlobalGalviren.Embedded ? GlobalGalviren.Config.Embedded.LogAllCommands : GlobalGalviren.Config.LogAllCommands)
                LogAction(commandXml);
            GlobalGalviren.GalvirenEvents.OnLogCommand(this, new GalvirenGlobalEvents.LogCommandArgs { CommandXml = commandXml, Time = DateTime.Now });
        }
        #endregion

        #region Jobs
        /// <summary>
        /// Runs the job on the device named by its bill: the bill when it has items, else its
        /// commands; a server client device relays the whole job. The answers are in the returned
        /// bill. An async job that nobody waits for runs in the background and null is returned;
        /// the queue's status callback reports its end.
        /// </summary>
        public Bill JobExecute(GalvirenJobData jobData, bool waitAnswer)
        {
            Bill bill = jobData.Bill ?? throw new MessageException(Resources.NullableBill);
            if (waitAnswer || !jobData.IsAsync)
            {
                // Answered here: the status callback reports only the jobs run in the background.
                if (JobQueue.GetEnqueue(jobData.Guid) is QueuedItem<GalvirenJobData> queued)
                    queued.JobStatusAction = null;
                return RunJob(jobData, bill);
            }
            Task.Run(() => RunJob(jobData, bill)).ContinueWith(t => GlobalGalviren.HandleException(t.Exception.GetBaseException(), false), TaskContinuationOptions.OnlyOnFaulted);
            return null;
        }

        Bill RunJob(GalvirenJobData jobData, Bill bill)
        {
            lock (jobLock)
                try
                {
                    // Cancelled by JobCancel while it waited for its turn.
                    if (canceledJobs.TryRemove(jobData.Guid, out _))
                    {
                        bill.ReturnedAnswerCollection.Add(new Answer(Command.JobCancel, string.Format(Resources.MSS_GalvirenJobCanceled, jobData.Guid), TraceEventType.Warning));
                        return bill;
                    }
                    if (JobQueue.IsEqueueJob(jobData.Guid))
                        JobQueue.MakeActive(jobData.Guid);
                    OutputDevice device = GlobalGalviren.GetOutputDeviceByCode(bill.DeviceInfo, true, bill);
                    if (!device.TryBeginJob())
                        throw new MessageException(string.Format(Resources.DeviceIsNotAvailableNow, device.GetDeviceFirstCode()), TraceEventType.Warning);
                    try
                    {
                        bool executed = true;
                        if (bill.BillItems.Count > 0)
                            LogBill(bill.OriginalXml);
                        else
                            LogCommands(bill.OriginalXml);
                        OnStartSale(bill);
                        if (device.OutputDriver is POSServerDevice)
                        {
                            ICommClient client = device.POSClient ?? throw new MessageException(string.Format(Resources.DeviceIsNotAvailableNow, device.GetDeviceFirstCode()), TraceEventType.Warning);
                            foreach (CommServerAnswer answer in client.SendXml(jobData, false, true) ?? new CommServerAnswer[0])
                                bill.ReturnedAnswerCollection.Add(answer.ToOdpoved());
                        }
                        else if (bill.BillItems.Count > 0)
                            device.SendBill(bill, out executed, jobData.SourceServerType);
                        else
                            device.ExecuteCommands(bill, false, false, jobData.SourceServerType);
                        if (executed)
                            OnEndSale(bill);
                        else
                            OnErrorSale(bill, device.DeviceState.EventText);
                    }
                    catch (Exception ex)
                    {
                        OnErrorSale(bill, ex.Message);
                        throw;
                    }
                    finally
                    {
                        device.EndJob();
                    }
                    return bill;
                }
                finally
                {
                    // Answered: the status callback runs and the job moves to the done list, where
                    // a repeated job with the same guid finds its answers.
                    JobQueue.SetAnswer(jobData.Guid);
                }
        }

        /// <summary>
        /// Cancels the job whose guid the JobCancel command carries: a job still waiting in the
        /// queue is dropped, a running one is cancelled by its device (or the remote server).
        /// </summary>
        public bool JobCancel(GalvirenJobData jobData, bool waitAnswer)
        {
            Bill bill = jobData.Bill ?? throw new MessageException(Resources.NullableBill);
            CommandDef cmd = bill.Commands.FirstOrDefault(x => x.Command == Command.JobCancel);
            string taskId = cmd?.TaskId;
            if (!string.IsNullOrEmpty(taskId) && JobQueue.IsEqueueJob(taskId) && JobQueue.ActiveItem?.Guid != taskId)
            {
                canceledJobs[taskId] = true;
                LogAction(string.Format(Resources.JobCancelSuccessNotStartedLog, taskId));
                return true;
            }
            OutputDevice device = GlobalGalviren.GetOutputDeviceByCode(bill.DeviceInfo, true, bill);
            if (device.OutputDriver is POSServerDevice)
                return device.POSClient?.CancelJob(jobData, false) ?? false;
            Answer ans = device.JobCancel(cmd ?? throw new MessageException(Resources.JobCancelCommandNotFound));
            bill.ReturnedAnswerCollection.Add(ans, bill.ReturnAnswer);
            return !ans.IsError;
        }

        public void OnStartSale(Bill bill)
        {
            GlobalGalviren.GalvirenEvents.OnStartSale(bill);
        }

        public void OnEndSale(Bill bill)
        {
            if (bill.BillItems.Count > 0)
                GlobalGalviren.LogStat(bill);
            GlobalGalviren.GalvirenEvents.OnEndSale(bill);
        }

        public void OnErrorSale(Bill bill, string message)
        {
            LogAction(new LogDeviceArgs(message, TraceEventType.Error));
            GlobalGalviren.GalvirenEvents.OnErrorSale(bill, message);
        }

        /// <summary>
        /// Codes of this program's own devices (server clients left out), published to the LAN.
        /// </summary>
        public List<string> GetDevicesCode()
        {
            return GlobalGalviren.OutputDevices?.Where(x => x.ConfigDevice.DeviceType != DeviceType.POSServerClient).SelectMany(x => x.ConfigDevice.Codes).Distinct().ToList() ?? new List<string>();
        }
        #endregion

        #region Servers
        public List<ICommServer> AllServers
        {
            get
            {
                if (allServers == null || allServers.Count == 0)
                {
                    List<ICommServer> servers = new List<ICommServer>();
                    foreach (CommClientType type in ServerTypes)
                    {
                        var args = new GalvirenGlobalEvents.InitServerArgs { ServerType = type };
                        GlobalGalviren.GalvirenEvents.OnInitServer(this, args);
                        if (args.Server != null)
                            servers.Add(args.Server);
                    }
                    allServers = servers;
                }
                return allServers;
            }
        }

        /// <summary>
        /// The servers whose config flag is on.
        /// </summary>
        public List<ICommServer> AllActiveServers => AllServers.Where(x => x.IsActive).ToList();

        public bool AnyServerIsRunning => AllActiveServers.Any(x => x.IsRunning);

        /// <summary>
        /// True also when no server is switched on.
        /// </summary>
        public bool AllServersAreRunning => AllActiveServers.All(x => x.IsRunning);

        public List<string> GetServerTypes()
        {
            return AllActiveServers.Where(x => x.IsRunning).Select(x => x.ServerType.ToString()).ToList();
        }

        /// <summary>
        /// Starts every server whose config flag is on. refreshConfiguration builds the servers
        /// anew, so they read the current configuration.
        /// </summary>
        public Answer StartServer(bool refreshConfiguration)
        {
            if (refreshConfiguration)
                StopServer(true);
            foreach (ICommServer server in AllActiveServers.Where(x => !x.IsRunning))
            {
                try
                {
                    server.StartServer()?.ContinueWith(t => GlobalGalviren.HandleException(t.Exception.GetBaseException(), false), TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false);
                }
            }
            bool running = AnyServerIsRunning;
            SetServerState(running ? GalvirenGlobalEvents.StateChange.State.Running : GalvirenGlobalEvents.StateChange.State.Error);
            return running ? new Answer(Command.ServerStart, Resources.ServerStarted, TraceEventType.Information) : new Answer(Command.ServerStart, Resources.MSS_ServerStopped);
        }

        /// <summary>
        /// Stops all servers; dispose also drops them (application end, refresh).
        /// </summary>
        public Answer StopServer(bool dispose)
        {
            foreach (ICommServer server in allServers ?? new List<ICommServer>())
            {
                try
                {
                    server.StopServer();
                    if (dispose)
                        server.Dispose();
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false);
                }
            }
            if (dispose)
                allServers = null;
            SetServerState(GalvirenGlobalEvents.StateChange.State.Stoped);
            return new Answer(Command.ServerStop, Resources.ServerStopped, TraceEventType.Information);
        }

        /// <summary>
        /// Stops the cloud servers (relay, hub) and starts them again after time ms.
        /// </summary>
        public void RestartCloudServer(int time)
        {
            List<ICommServer> cloud = AllActiveServers.Where(x => x.ServerType == CommClientType.MessagingServer || x.ServerType == CommClientType.PomServer).ToList();
            cloud.ForEach(x => x.StopServer());
            Task.Delay(time).ContinueWith(t => cloud.ForEach(x => x.StartServer()));
        }

        void SetServerState(GalvirenGlobalEvents.StateChange.State state)
        {
            if (serverState.NewState == state)
                return;
            serverState.NewState = state;
            GlobalGalviren.GalvirenEvents.OnServerStateChanged(this, serverState);
        }
        #endregion

        #region Folders
        public string WorkingFolder => GlobalGalviren.Config.WorkingFolderPath;

        public string SuccessfulFolder => GlobalGalviren.Config.SuccessfulFolderPath;

        public string FailedFolder => GlobalGalviren.Config.FailedFolderPath;

        /// <summary>
        /// Folder for the certificate files the devices' configs copy in; created on first read.
        /// </summary>
        public string CertificatesFullPath => Directory.CreateDirectory(GlobalGalviren.GetFilePath("Certificates")).FullName;
        #endregion
    }
}
