/*
 * Sends jobs to a remote server through a MessagingServerHub and, for most commands, blocks the
 * caller until the answer with the same TaskGuid arrives or the wait gives up. SendJob registers a
 * WaitingTask under the job's TaskGuid, sends the job, then runs a polling task that watches the
 * hub's reported server state and queued jobs. GalvirenHub_ReceiveAnswerEvent, subscribed by
 * Initialize, fills in the matching WaitingTask and signals it. Instances are built only through
 * GetNewClient, which initializes the hub before subscribing. A background loop, started by the
 * first constructor that finds the shared flag at 0, purges old entries from the shared
 * previousWaitingTask map.
 */
using Galviren;
using Galviren.Core;
using Galviren.Properties;
using Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService
{
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class MessagingClient : ICommClientCommunicator
    {
        /// <summary>
        /// Tags log entries and handled exceptions from this client; MessagingServer carries the
        /// same value.
        /// </summary>
        public static string DeviceCode = "MSS";

        /// <summary>
        /// Per-request state shared between the polling task in SendJob and the answer handler,
        /// which writes the answer fields and then signals Ars.
        /// </summary>
        class WaitingTask
        {
            public GalvirenJob Job { get; set; }

            public Task Task { get; set; }

            /// <summary>
            /// Set to true only by GalvirenHub_ReceiveAnswerEvent; the polling loop stops as soon
            /// as it sees it.
            /// </summary>
            public bool Answered { get; set; }

            /// <summary>
            /// Signalled by the answer handler so the polling loop wakes at once instead of at its
            /// next one-second tick.
            /// </summary>
            public AutoResetEvent Ars { get; set; }

            public GalvirenJob Answer { get; set; }

            public Packet AnswerPacket { get; set; }

            public GalvirenException Exception { get; set; }

            /// <summary>
            /// Set by the polling loop when the job vanishes from the server's queue; SendJob
            /// rethrows it ahead of any other failure.
            /// </summary>
            public Exception InternalException { get; set; }
        }

        /// <summary>
        /// The locks, flag and map below live in ClientStorage under fixed keys, so every
        /// MessagingClient reading the same storage shares them.
        /// </summary>
        private static object InitPreviousWaitingTaskRemoverTaskLock
        {
            get { return ClientStorage.GetItem<object>("MessagingClient.InitPreviousWaitingTaskRemoverTaskLock", () => { return new object(); }); }
        }

        /// <summary>
        /// Reads 0 until the first constructor starts the cleanup loop and sets it to 1; nothing
        /// here resets it.
        /// </summary>
        private static int InitPreviousWaitingTaskRemoverTask
        {
            get { return ClientStorage.GetItem<int>("InitPreviousWaitingTaskRemoverTask", () => { return 0; }); }
            set { ClientStorage.SetItem<int>("InitPreviousWaitingTaskRemoverTask", value); }
        }
        private object waitingTasksLock = new object();

        /// <summary>
        /// Pending requests of this instance, keyed by TaskGuid and guarded by waitingTasksLock.
        /// </summary>
        private Dictionary<string, WaitingTask> waitingTasks = new Dictionary<string, WaitingTask>();

        /// <summary>
        /// TaskGuid to registration time for requests that waited; the entry survives a give-up so
        /// a late answer can be recognised, and is otherwise purged after about ten minutes.
        /// </summary>
        private static Dictionary<string, DateTime> previousWaitingTask
        {
            get
            {
                return ClientStorage.GetItem<Dictionary<string, DateTime>>("previousWaitingTask", () => { return new Dictionary<string, DateTime>(); });
            }
        }

        private static object previousWaitingTaskLock
        {
            get
            {
                return ClientStorage.GetItem<object>("MessagingClient.previousWaitingTaskLock", () => { return new object(); });
            }
        }
        /// <summary>
        /// Double-checked test of the shared flag, so only one cleanup loop is started even when
        /// several clients are built at once.
        /// </summary>
        private MessagingClient()
        {
            if (InitPreviousWaitingTaskRemoverTask == 0)
            {
                lock (InitPreviousWaitingTaskRemoverTaskLock)
                {
                    if (InitPreviousWaitingTaskRemoverTask == 0)
                    {
                        InitPreviousWaitingTaskRemoverTask = 1;
                        GlobalGalviren.RunTask(() =>
                        {
                            // Wakes every ten minutes and drops entries older than ten minutes, so
                            // an entry can linger for up to about twenty minutes.
                            TimeSpan s = new TimeSpan(0, 10, 0);

                            while (true)
                            {
                                try
                                {
                                    Thread.Sleep(s);

                                    lock (previousWaitingTaskLock)
                                    {
                                        // ToList takes a snapshot first, because removing from the
                                        // dictionary while enumerating it would throw.
                                        foreach (String key in previousWaitingTask.Where(x => x.Value < DateTime.Now.AddMinutes(-10)).Select(x => x.Key).ToList())
                                        {
                                            if (previousWaitingTask.ContainsKey(key))
                                            {
                                                previousWaitingTask.Remove(key);
                                            }
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // Errors are logged and the loop keeps going; it has no exit.
                                    GlobalGalviren.HandleException(exc, false, exc.Message, TraceEventType.Error, null, null, MessagingClient.DeviceCode);
                                }
                            }
                        });
                    }
                }
            }
        }

        public IOutputDevice OutputDevice { get; set; }
	
		private int waitingTimeoutForAnswer;

        public ICommServerDevice Driver { get; set; }

        public bool IsOpen { get { return MessagingHub != null && MessagingHub.IsLisening; } }

        public MessagingServerHub MessagingHub { get; set; }

        /// <summary>
        /// Values under 30000 ms, including the unset 0, are replaced by 40000 on read; for example
        /// 20000 becomes 40000, while 35000 stays.
        /// </summary>
        public int WaitingTimeoutForAnswer
        {
            get
            {
                if (waitingTimeoutForAnswer < 30000)
                {
                    waitingTimeoutForAnswer = (30000 + 10000);
                }

                return waitingTimeoutForAnswer;
            }
            set { waitingTimeoutForAnswer = value; }
        }

        public void Dispose()
        {
            MessagingHub.Dispose();
        }

        public void Close()
        {
        }

        /// <summary>
        /// Odoslanie xmlSTask na server a vrátenie odpovdede zo serveru
        /// </summary>
        public CommServerAnswer[] SendXml(GalvirenJobData xmlTask)
        {
            GalvirenJob job = new GalvirenJob() { CommandName = "SendXml", JobData = xmlTask };

            CommServerAnswer[] ret = null;

            try
            {
                bool WaitForAnswer = true;

                // Only async display commands skip waiting; they get a synthesized ready answer at
                // once, while the job is still sent.
                if (xmlTask.IsAsync && xmlTask.Command.HasValue)
                {
                    Command command = xmlTask.Command.Value;
                    if (command == Command.DisplaySaleItem ||
                        command == Command.DisplayBill ||
                        command == Command.DisplayTotal ||
                        command == Command.DisplayShowText ||
                        command == Command.DisplayClear)
                    {
                        WaitForAnswer = false;
                        //asynchronna odozva
                        ret = new CommServerAnswer[]{new CommServerAnswer(){
                                 Command = command 
                                ,DeviceIsReady = true
                                ,EventType = System.Diagnostics.TraceEventType.Information
                                ,ServerIsOn = true
                                ,Time = DateTime.Now
                                ,Version = GlobalGalviren.GalvirenVersion
                            }};
                    }
                }

                // When not waiting, SendJob returns null, so the answer is read only in the
                // waiting case.
                GalvirenJob ServerAnswer = SendJob(job, WaitForAnswer);

                if (WaitForAnswer)
                {
                    ret = ServerAnswer.ServerAnswer;
                }
            }
            catch (TimeoutException _ex)
            {
                // Only timeouts are converted here, into a MessageException that names the
                // TaskGuid; every other exception propagates unchanged.
                Tools.MessageException ex = new Tools.MessageException(Resources.MSS_TaskTimeoutException, _ex, "Task: " + job.TaskGuid);
                GlobalGalviren.RefreshFunction(false);
                ThrowEx(ex);
            }

            return ret;
        }

        public ServerState TestServer(GalvirenJobData xmlTask)
        {
            try
            {
                GalvirenJob job = new GalvirenJob() { CommandName = "TestServer", JobData = xmlTask };

                return SendJob(job, true).ServerState;
            }
            catch (TimeoutException _ex)
            {
                MessageException ex = new Tools.MessageException(Resources.MSS_TaskTimeoutException, _ex);
                GlobalGalviren.RefreshFunction(false);
                ThrowEx(ex);

                // ThrowEx always ends by throwing, so this return only satisfies the compiler.
                return null;
            }
        }

        /// <summary>
        /// With waitForAnswer false, the job is sent and null is returned. Otherwise the result is
        /// the answer job, or an exception chosen from the way the wait ended.
        /// </summary>
        private GalvirenJob SendJob(GalvirenJob job, bool waitForAnswer)
        {
            WaitingTask wt = null;
            if (waitForAnswer)
            {
                wt = new WaitingTask();
                wt.Job = job;
                wt.Ars = new AutoResetEvent(false);

                // The loop ends when answered, when the server state is neither Online nor None,
                // when the job is missing from EnqueuedJobs after a grace period, or when the
                // deadline passes.
                wt.Task = new Task(() =>
                {
                    // Interval in seconds, default 10, used both for activity checks and for the
                    // missing-job grace period.
                    int i = GlobalGalviren.DebugModeParams.GetValueInt("MSSEnqueuedJobsCheckInterval", 10).Value;

                    DateTime ReseterEnqueuedTaskStateCheckTime = DateTime.Now.AddSeconds(i);
                    DateTime _PreviousStateTime = DateTime.Now;
                    DateTime _StartTime = DateTime.Now;

                    // The deadline slides: each newer state update that still lists the job moves
                    // _PreviousStateTime forward. With a 40000 ms timeout and such an update at 15
                    // s, the deadline moves from 40 s to 55 s.
                    while (DateTime.Now <= _PreviousStateTime.AddMilliseconds(WaitingTimeoutForAnswer))
                    {
                        if (wt.Answered)
                        {
                            break;
                        }

                        if (MessagingHub.MMSServerStateData != null)
                        {
                            if (MessagingHub.POSServerState != ClientState.Online && MessagingHub.POSServerState != ClientState.None)
                            {
                                if (GlobalGalviren.IsDebugParams("MSSWaitingLogs"))
                                {
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, $"Waiting for answer stopped, server state {MessagingHub.POSServerState} at {MessagingHub.ClientStateUpdateTime}");
                                }

                                break;
                            }
                            else if (MessagingHub.POSServerStateValues.ContainsKey("EnqueuedJobs") && MessagingHub.ClientStateUpdateTime > _PreviousStateTime)
                            {
                                object eqj = null;
                                MessagingHub.POSServerStateValues.TryGetValue("EnqueuedJobs", out eqj);

                                // Case-insensitive substring search for the GUID in the text form
                                // of the EnqueuedJobs value; a null value becomes an empty string
                                // and never matches.
                                if ((eqj?? "").ToString().ToLower().Contains(job.TaskGuid.ToLower()))
                                {
                                    _PreviousStateTime = MessagingHub.ClientStateUpdateTime;

                                    GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format(Resources.MSS_TaskInQueue, job.TaskGuid));
                                }
                                else if (DateTime.Now > _StartTime.AddSeconds(i + 5))
                                {
                                    if (GlobalGalviren.IsDebugParams("MSSWaitingLogs"))
                                    {
                                        GlobalGalviren.HandleMessage(TraceEventType.Information, $"Waiting for answer stopped, missing task, state: {MessagingHub.POSServerState} at {MessagingHub.ClientStateUpdateTime}, jobs: {(eqj ?? "").ToString()}");
                                    }

                                    wt.InternalException = new TimeoutException(String.Format(Resources.MSS_MissingTasks, job.TaskGuid, eqj ?? ""));
                                    break;
                                }
                            }
                            else if (GlobalGalviren.IsDebugParams("MSSWaitingLogs"))
                            {
                                object eqj = null;
                                MessagingHub.POSServerStateValues.TryGetValue("EnqueuedJobs", out eqj);
                                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Waiting for answer, none new state, previous state: {MessagingHub.POSServerState} at {MessagingHub.ClientStateUpdateTime}, jobs: {(eqj ?? "").ToString()}");
                            }
                        }
                        else if (GlobalGalviren.IsDebugParams("MSSWaitingLogs"))
                        {
                            GlobalGalviren.HandleMessage(TraceEventType.Information, $"Waiting for answer, none MMS data.");
                        }

                        // Sleeps at most one second, or returns at once when the answer handler
                        // calls Set.
                        wt.Ars.WaitOne(1000);

                        // Every i seconds the hub's InvokeControlClientActivity is called and the
                        // next call is scheduled.
                        if (DateTime.Now >= ReseterEnqueuedTaskStateCheckTime)
                        {
                            MessagingHub.InvokeControlClientActivity();
                            ReseterEnqueuedTaskStateCheckTime = DateTime.Now.AddSeconds(i);

                            if (GlobalGalviren.IsDebugParams("MSSWaitingLogs"))
                            {
                                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Waiting for answer, start activity check, previous state: {MessagingHub.POSServerState} at {MessagingHub.ClientStateUpdateTime}");
                            }
                        }
                    }
                });

                // Registration happens before the send so the answer handler can match the reply;
                // Dictionary.Add throws if the same TaskGuid is already pending in either map.
                lock (waitingTasksLock)
                {
                    waitingTasks.Add(job.TaskGuid, wt);

                    lock (previousWaitingTaskLock)
                    {
                        previousWaitingTask.Add(job.TaskGuid, DateTime.Now);
                    }
                }
            }

            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Send {job.TaskGuid}");
            }
            MessagingHub.SendJob(job);

            if (waitForAnswer)
            {
                // The polling task starts only after the job has gone out, and Wait blocks the
                // caller until the loop ends.
                wt.Task.Start();
                wt.Task.Wait();
                // Removes the entry when the answer handler has not already done so; the
                // previousWaitingTask entry is kept so a late answer is still recognised.
                lock (waitingTasksLock)
                {
                    if (waitingTasks.ContainsKey(job.TaskGuid))
                    {
                        waitingTasks.Remove(job.TaskGuid);
                    }
                }

                // Failures are reported in this order: the loop's own exception, no server state
                // data, a specific client state, then a generic timeout showing the effective
                // timeout.
                if (!wt.Answered)
                {
                    if (wt.InternalException != null)
                    {
                        throw wt.InternalException;
                    }
                    if (MessagingHub.MMSServerStateData == null)
                    {
                        throw new MessageException(Resources.MSS_ConnectionFailed, TraceEventType.Warning);
                    }
                    else if (MessagingHub.POSServerState == ClientState.Offline)
                    {
                        throw new MessageException(Resources.MSS_ConnectionRefused, TraceEventType.Warning);
                    }
                    else if (MessagingHub.POSServerState == ClientState.Block)
                    {
                        throw new MessageException(Resources.MSS_ConnectionBlocked, TraceEventType.Warning);
                    }
                    else if (MessagingHub.POSServerState == ClientState.Deaktive)
                    {
                        throw new MessageException(Resources.MSS_ConnectionFailedClientInactive, TraceEventType.Warning);
                    }
                    else if (MessagingHub.POSServerState == ClientState.NotFound)
                    {
                        throw new MessageException(Resources.MSS_ConnectionFailedClientNotRegistered, TraceEventType.Warning);
                    }
                    throw new TimeoutException(String.Format(Resources.MSS_ConnectionFailedForTimeout, WaitingTimeoutForAnswer));
                }

                // A server-side error is logged with the job and answer, then rethrown as a
                // MessageException with the same message and event type.
                if (wt.Exception != null)
                {
                    GlobalGalviren.HandleMessage(wt.Exception.EventType, wt.Exception.Message, false, false, MessagingClient.DeviceCode, wt.Job, wt.Exception, wt.Answer);
                    throw new MessageException(wt.Exception.Message, wt.Exception.EventType);
                }

                return wt.Answer;
            }

            return null;
        }

        private void GalvirenHub_ReceiveAnswerEvent(Packet packet, GalvirenJob job, GalvirenException ex)
        {
            WaitingTask wt = null;

            // GUID comes from the job, else from the exception, else an empty string.
            string jobTaskGuid = job == null ? ex == null ? "" : ex.TaskGuid : job.TaskGuid;

            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Receive {jobTaskGuid}");
            }
            lock (waitingTasksLock)
            {
                if (waitingTasks.ContainsKey(jobTaskGuid))
                {
                    wt = waitingTasks[jobTaskGuid];

                    waitingTasks.Remove(jobTaskGuid);

                    lock (previousWaitingTaskLock)
                    {
                        if (previousWaitingTask.ContainsKey(jobTaskGuid))
                        {
                            previousWaitingTask.Remove(jobTaskGuid);
                        }
                    }
                }
            }

            // With no pending request, a GUID still in previousWaitingTask marks an answer that
            // arrived after its caller gave up; it is logged in debug mode and forgotten, while
            // unknown GUIDs are ignored.
            if (wt == null)
            {
                lock (previousWaitingTaskLock)
                {
                    if (previousWaitingTask.ContainsKey(jobTaskGuid))
                    {
                        if (GlobalGalviren.IsDebugMSS)
                        {
                            GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Na odpoveď pre úlohu už nikto nečakal job:{jobTaskGuid}, packet:{packet?.Guid}.", false, false, MessagingClient.DeviceCode, packet, job, ex);
                        }
                        previousWaitingTask.Remove(jobTaskGuid);
                    }
                }
            }
            else
            {
                // The answer fields are filled before Answered is set and Ars signalled, since the
                // polling loop returns as soon as it sees Answered.
                wt.Answer = job;
                wt.AnswerPacket = packet;
                wt.Exception = ex;
                wt.Answered = true;

                wt.Ars.Set();
            }
        }

        public static MessagingClient GetNewClient(bool openImmediate, POSClientConfig config, ProcessingData.OutputDevice outputDevice, POSServerDevice driver)
        {
            // A null configuration is rejected before any hub is created.
            if (config == null)
            {
                throw new MessageException(Resources.MSS_ConnectionSetupIssue);
            }

            MessagingClient ret = new MessagingClient()
            {
                OutputDevice = outputDevice,
                Driver = driver,
                WaitingTimeoutForAnswer = config.MirovikClientAnswerTimeoutMs,
                MessagingHub = new MessagingServerHub(config.ClientKey)
            };

            // The hub is initialized in client mode with the configuration, before Initialize
            // subscribes to its answers.
            ret.MessagingHub.Initialize(false, config.MirovikDestinationGroup, config.MirovikClientReconnectIntervalMs, config.MirovikServerUrl, config);

            ret.Initialize();

            return ret;
        }

        private void Initialize()
        {
            MessagingHub.ReceiveAnswerEvent += new MessagingServerHub.ReceiveAnswerEventHandler(GalvirenHub_ReceiveAnswerEvent);
        }

        /// <summary>
        /// If the message holds the marker "|**| " twice, the text between the first two markers
        /// becomes the message of a new Exception wrapping the original; for example "x|**| Disk
        /// full|**| y" gives "Disk full".
        /// </summary>
        internal void ThrowEx(Exception ex)
        {
            if (ex != null && ex.Message.IndexOf("|**| ") >= 0)
            {
                ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
            }

            // Logging failures are swallowed so the exception is always thrown.
            try
            {
                GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
            }
            catch (Exception) { }
            throw ex;
        }

        /// <summary>
        /// Sends the cancel job to the server group and waits for its answer; false when it fails
        /// and throwEx is off.
        /// </summary>
        public bool CancelJob(GalvirenJobData jobData, bool throwEx)
        {
            try
            {
                // True when an answer job comes back; timeouts and other failures are thrown, and
                // caught here only when throwEx is false.
                return SendJob(new GalvirenJob() { CommandName = "JobCancel", JobData = jobData }, true) != null;
            }
            catch (Exception) when (!throwEx)
            {
                return false;
            }
        }

        public void ReconnectAllClients(int milisecondToReconnect)
        {
        }
    }
}
