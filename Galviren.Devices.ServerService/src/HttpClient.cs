/*
 * Sends device jobs to a remote server over HTTP and turns its replies into answers or server
 * states. Public calls such as SendXml, TestServer and CancelJob pass through the lazily built
 * Comm object, which is created once from the configured URL and then shared. SendXml holds
 * sendLock, so only one job is sent at a time. Timeouts are logged and rethrown through ThrowEx. A
 * second send path, SendJobX, records each job in queueTasks and waits for a state change;
 * CancelAllJobs cancels those waits.
 */
using Galviren;
using Galviren.Comm.HttpServer.Models;
using Galviren.Devices.ServerService.Models;
using Galviren.Models;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Tools;

namespace Galviren.Devices.ServerService
{
    /// <summary>
    /// Every call is a blocking request and response, so there is no connection state to track, and
    /// IsOpen and IsServerConnected report true.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class HttpClient : ICommClientCommunicator, ICommClientHubCommunicator
    {
        /// <summary>
        /// Passed as the source code on every message and exception this class reports.
        /// </summary>
        public static String DeviceCode = "Http";
        readonly POSClientConfig Config;
        IOutputDevice outputDevice;
        public IOutputDevice OutputDevice
        {
            get
            {
                return this.outputDevice;
            }
            set
            {
                this.outputDevice = value;
            }
        }
        public ICommServerDevice Driver { get; set; }

        public Boolean IsOpen { get { return true; } }
        public Boolean IsServerConnected { get { return true; } }

        public String? ServerInstance { get; set; }

        Object sendLock = new Object();
        Int32 waitingTimeoutForAnswer;
        public Int32 WaitingTimeoutForAnswer
        {
            get
            {
                // Any value below 30000 ms is replaced on read. For example, a configured 5000
                // becomes 40000, while 35000 stays as it is.
                if (this.waitingTimeoutForAnswer < 30000) this.waitingTimeoutForAnswer = 40000;
                return this.waitingTimeoutForAnswer;
            }
            set { this.waitingTimeoutForAnswer = value; }
        }

        /// <summary>
        /// Built with the argument 30. Entries are added only in SendJobX, keyed by job GUID, and
        /// read only in CancelAllJobs.
        /// </summary>
        SlidingBuffer<GalvirenTask?> queueTasks = new SlidingBuffer<HttpClient.GalvirenTask?>(30);
        /// <summary>
        /// Holds the task SendJobX is blocked on and is cleared in its finally block.
        /// </summary>
        private GalvirenTask? activeTask = null;
        private volatile HttpClientComm comm;
        internal HttpClientComm Comm { get
            {
                // Double-checked creation: the volatile read avoids the lock once comm exists, and
                // the second null check under the lock stops two threads from each building a
                // client.
                var localComm = this.comm;
                if (localComm != null)
                    return localComm;

                lock (commInitializationLock)
                {
                    if(this.comm == null)
                    {
                        this.comm = new HttpClientComm(GetUrlPath(), this.Config.IsDebugMode);
                    }
                    return this.comm;
                }
            }
            set
            {
                this.comm = value;
            }
        }
        /// <summary>
        /// Set to the config's ClientKey in the constructor. SetDevicesSates uses it to accept
        /// packets meant for this client.
        /// </summary>
        String? instanceId = String.Empty;
        String? urlApiPath = String.Empty;
        private readonly Object commInitializationLock = new Object();

        private HttpClient(POSClientConfig config)
        {
            this.Config = config;
            // Goes through the property setter. The raise to 40000 for small values happens later,
            // when the getter is read.
            this.WaitingTimeoutForAnswer = this.Config.MirovikClientAnswerTimeoutMs;
            this.instanceId = this.Config.ClientKey;
        }

        public void Dispose()
        {
            // Cancels only the waits started by SendJobX. HTTP requests already in flight are left
            // alone.
            this.CancelAllJobs();
        }

        public void Close()
        {
        }

        /// <summary>
        /// Send task to server.
        /// </summary>
        /// <param name="xmlTask">The task to send.</param>
        /// <returns>The task's answer(s).</returns>
        public CommServerAnswer[]? SendXml(GalvirenJobData xmlTask)
        {
            // Serializes the whole send and its answer handling, so concurrent callers take turns
            // on the shared Comm.
            lock (sendLock)
            {
                return SendXmlInner(xmlTask);
            }
        }

        private CommServerAnswer[]? SendXmlInner(GalvirenJobData xmlTask)
        {
            CommServerAnswer[]? answers = null;
            try
            {
                Boolean waitForAnswer = true;
                if (xmlTask.IsAsync)
                {
                    // For these fire-and-forget device commands a ready answer is built locally.
                    // The job is still sent below, but its reply is not used.
                    switch (xmlTask.Command)
                    {
                        case Command.DC_BUZZER_ON:
                        case Command.DC_BUZZER_OFF:
                        case Command.DC_RELEASEALL:
                        case Command.DC_POWERON:
                        case Command.DC_POWEROFF:
                            waitForAnswer = false;
                            answers = new CommServerAnswer[] {
                                    new CommServerAnswer {
                                        Command = xmlTask.Command.Value,
                                        DeviceIsReady = true,
                                        EventType = TraceEventType.Information,
                                        ServerIsOn = true,
                                        Time = DateTime.Now,
                                        Version = GlobalGalviren.GalvirenVersion } };
                            break;
                        default:
                            break;
                    }
                }
                GalvirenJob? job = this.SendJob(xmlTask, waitForAnswer);
                // For the other commands, the answer comes from the server job's ServerAnswer, and
                // is null if no job came back.
                if (waitForAnswer)
                {
                    answers = job?.ServerAnswer;
                }
            }
            catch (TimeoutException ex)
            {
                var exx = new MessageException(Resources.MSS_TaskTimeoutException, ex, "Task: " + xmlTask.Guid);
                GlobalGalviren.RefreshFunction(false);
                // An mDNS-found peer that does not answer is marked and checked again by discovery.
                GlobalGalviren.ReportLanDeviceUnreachable(outputDevice as ProcessingData.OutputDevice, ex);
                // ThrowEx always throws, so a timeout reaches the caller as the wrapped
                // MessageException after it has been logged.
                this.ThrowEx(exx, true);
            }
            return answers;
        }

        public ServerState? TestServer(GalvirenJobData jobData)
        {
            ServerState? serverState;
            try
            {
                // The jobData argument is not sent. A fresh CheckState job with a new GUID is
                // used, so each probe is independent.
                var jobDataTest = new GalvirenJobData { Guid = Guid.NewGuid().ToString(), Command = Command.CheckState, IsAsync = false };
                HttpResponse<GalvirenJob?> httpResponse = this.Comm.DoTestServer(jobDataTest, jobDataTest.Guid);
                if (httpResponse.IsSuccessStatusCode && httpResponse.Response?.ServerState != null)
                {
                    serverState = httpResponse.Response.ServerState;
                }
                else
                {
                    // A failed status, or a reply without a ServerState, gives a local server
                    // state flagged with a warning instead of an exception.
                    var _ = httpResponse.Response;
                    var deviceState = new DeviceState4();
                    deviceState.SetState("Nie je spojenie", TraceEventType.Warning);
                    serverState = new ServerState(GlobalGalviren.GalvirenShortVersion) { DeviceType = DeviceType.POSServerClient, DeviceState = deviceState };
                }
            }
            catch (TimeoutException ex)
            {
                var exx = new MessageException(Resources.MSS_TaskTimeoutException, ex);
                GlobalGalviren.RefreshFunction(false);
                this.ThrowEx(exx, true);
                serverState = null;
            }
            return serverState;
        }

        public void CancelAllJobs()
        {
            if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceling all jobs", false);
            foreach (var job in this.queueTasks)
            {
                // Item2 of each buffer entry is the queued task. Only tasks still in Waiting are
                // canceled, which wakes their loop within one poll interval.
                var task = job.Item2;
                if (task != null && task.State == JobState.Waiting)
                {
                    if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceling job " + task.Job.TaskGuid, false);
                    task?.TokenSource?.Cancel();

                }
            }
        }


        private GalvirenJob? SendJob(GalvirenJobData job, Boolean waitForAnswer)
        {
            if(GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Send " + job.Guid, false);
            // The waitForAnswer flag is not used here. The call blocks on DoJob, and the caller
            // decides whether to use the response.
            var r =  this.Comm.DoJob(job, job.Guid);
            return r.Response;
        }

        private GalvirenJob? TestServerJob(GalvirenJobData job, Boolean waitForAnswer)
        {
            if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Send " + job.Guid, false);
            var r = this.Comm.DoTestServer(job, job.Guid);
            return r.Response;
        }

        private ServerState TestServerPing()
        {
            if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Ping", false);
            var r = this.Comm.DoPingServer();
            // Counts as up only on a success status whose body message equals "Ok", ignoring case.
            if(r.IsSuccessStatusCode && r.Response != null && r.Response.message.Equals("Ok", StringComparison.InvariantCultureIgnoreCase))
            {
                var ff = r.Response;
                var deviceStateOk = new DeviceState4();
                deviceStateOk.SetStateOk();
                return new ServerState(GlobalGalviren.GalvirenShortVersion) { DeviceType = DeviceType.POSServerClient, DeviceState = deviceStateOk };
            }
            else
            {
                var ff = r.Response;
                var deviceState = new DeviceState4();
                deviceState.SetState("Nie je spojenie", TraceEventType.Warning);
                return new ServerState(GlobalGalviren.GalvirenShortVersion) { DeviceType = DeviceType.POSServerClient, DeviceState = deviceState };
            }
        }

        /// <summary>
        /// Unlike SendJob, this path sends the request and then blocks on a local wait task. The
        /// answer must be written into the queued GalvirenTask while the wait runs.
        /// </summary>
        private GalvirenJob? SendJobX(GalvirenJobData job, Boolean waitForAnswer)
        {
            GalvirenTask? task = null;
            if (waitForAnswer)
            {
                GalvirenJob galvirenJob = new GalvirenJob
                {
                    TaskGuid = job.Guid,
                    JobData = job,
                };
                task = new GalvirenTask(galvirenJob);
                this.queueTasks.Add(job.Guid, task);
                task.Task = CreateWaitingTask(() =>
                {
                    // Deadline = now + timeout. With the 40000 ms floor, the loop runs at most
                    // about 40 one-second waits.
                    task.LastUpdateJobState = DateTime.Now.AddMilliseconds(this.WaitingTimeoutForAnswer);
                    task.State = JobState.Waiting;
                    while (DateTime.Now <= task.LastUpdateJobState && !task.TokenSource.IsCancellationRequested)
                    {
                        // Any move out of Waiting ends the wait at once. Ars.WaitOne limits each
                        // pause to one second, so cancellation and deadline checks still happen.
                        if (task.State != JobState.Waiting) { break; }
                        task.Ars.WaitOne(1000);
                    }
                    // A canceled token or state is recorded as InternalException here and thrown
                    // on the caller's thread after Wait returns.
                    if (task.TokenSource.IsCancellationRequested || task.State == JobState.Canceled)
                    {
                        task.InternalException = new MessageException(String.Format(Resources.MSS_GalvirenJobCanceled, task.Job.TaskGuid), true);
                        if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceled " + job.Guid, false);
                    }

                }, task.TokenSource.Token);
            }
            if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Send " + job.Guid, false);
            // The wait task is built before the send but started only afterwards, so the deadline
            // counts from when the request returns.
            this.Comm.DoJob(job, job.Guid);
            if (waitForAnswer)
            {
                this.activeTask = task;
                try
                {
                    task.Task.Start();
                    task.Task.Wait();
                }
                finally
                {
                    // Cleared even when Wait throws, so a failed job does not stay as the active
                    // task.
                    this.activeTask = null;
                    task.Task = null;
                }
                // A job that never reached Completed throws its recorded cancellation, or a
                // timeout naming the wait length.
                if (task.State != JobState.Completed)
                {
                    if (task.InternalException != null)
                    {
                        throw task.InternalException;
                    }
                    else
                    {
                        throw new TimeoutException(String.Format(Resources.MSS_ConnectionFailedForTimeout,
                            WaitingTimeoutForAnswer));
                    }
                }
                else
                {
                    // A completed job can still carry a server-side error. It is logged with the
                    // job and answer, then rethrown as a MessageException.
                    if (task.Exception != null)
                    {
                        GlobalGalviren.HandleMessage(task.Exception.EventType, task.Exception.Message, false, false, DeviceCode, new Object[] { task.Job, task.Exception, task.Answer });
                        throw new MessageException(task.Exception.Message, task.Exception.EventType);
                    }
                }
                return task.Answer;
            }
            return null;
        }

        public void SetDevicesSates (Galviren.Packet packet)
        {
            try
            {
                // A packet is processed only when its destination groups contain this client's key
                // or the configured PomAccessToken. Otherwise it is logged and dropped.
                if (!packet.DestinationGroups.Contains(this.instanceId) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for... ", false);
                    return;
                }

                // The "status" entry of the packet's data dictionary holds a Base64-serialized
                // job. Only its ServerState is passed on to the driver's POS client.
                var serverState = GalvirenJob.DeserializeFromBase64(((Dictionary<String, Object>)packet.Data)["status"].ToString(), null).ServerState;
                this.Driver.POSClient.SetDevicesSates(serverState);
                var serverDeviceCodes = this.Driver.ServerDeviceCodes;
            }
            catch (Exception ex)
            {
                // A missing key, a failed cast or a bad payload is logged and swallowed, so a
                // malformed push never reaches the caller.
                GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode, new Object[] { packet });
            }
        }

        private static Task CreateWaitingTask(Action action, CancellationToken token)
        {
            // Suppressing flow keeps the new task from capturing the caller's ExecutionContext.
            // The using block restores flow once the unstarted task is created, and the caller
            // must Start it.
            using (ExecutionContext.SuppressFlow())
            {
                return new Task(action, token);
            }
        }

        enum JobState
        {
            Created,
            Waiting,
            Completed,
            Canceled
        }


        /// <summary>
        /// Per-job wait record: Ars wakes the polling loop, TokenSource cancels it, and Answer or
        /// Exception carry the result back to SendJobX.
        /// </summary>
        private class GalvirenTask
        {
            public GalvirenTask(GalvirenJob job)
            {
                this.Job = job;
                this.Ars = new AutoResetEvent(false);
                this.TokenSource = new CancellationTokenSource();
                this.State = JobState.Created;
            }

            private GalvirenTask()
            {
            }

            public GalvirenJob Job { get; set; }
            public Task Task { get; set; }
            public JobState State { get; set; }
            public DateTime LastUpdateJobState { get; set; }
            public AutoResetEvent Ars { get; set; }
            public GalvirenJob? Answer { get; set; }
            public Packet? AnswerPacket { get; set; }
            public GalvirenException? Exception { get; set; }
            public CancellationTokenSource TokenSource { get; set; }
            public Exception? InternalException { get; set; }
        }

        public static HttpClient GetNewClient(Boolean openImmediate, POSClientConfig config, ProcessingData.OutputDevice outputDevice, POSServerDevice driver)
        {
            // A missing config fails at once with a setup error, before the constructor reads the
            // timeout and client key from it.
            if (config == null)
            {
                throw new MessageException(Resources.MSS_ConnectionSetupIssue);
            }
            var client = new HttpClient(config)
            {
                OutputDevice = outputDevice,
                Driver = driver
            };
            client.Initialize();
            return client;
        }

        private void Initialize()
        {
        }

        internal void ThrowEx(Exception ex, bool handleException = true)
        {
            const String marker = "|**| ";
            // Extracts the text between two markers. For "x |**| Disk full|**| y", start points
            // just after the first marker and end at the second, giving "Disk full". If there is
            // no closing marker, everything after the first marker is kept. The original exception
            // becomes the inner exception.
            if (ex != null && ex.Message.IndexOf(marker) >= 0)
            {
                var start = ex.Message.IndexOf(marker) + marker.Length;
                var end = ex.Message.IndexOf(marker, start);
                var msg = end >= 0 ? ex.Message.Substring(start, end - start) : ex.Message.Substring(start);
                ex = new Exception(msg, ex);
            }
            try
            {
                // Errors raised while logging are swallowed so they cannot replace the exception
                // being thrown.
                if (handleException) GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
            }
            catch (Exception)
            {
            }
            throw ex;
        }

        public void ReconnectAllClients(Int32 milisecondToReconnect)
        {
        }

        private String GetUrlPath()
        {
            // mDNS gives the endpoint and the API path apart.
            return this.Config.ServerUrl.GetLeftPart(UriPartial.Authority) + this.Config.ServerPath;
        }

        public Boolean CancelJob(GalvirenJobData job, Boolean throwEx = false)
        {
            if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Send " + job.Guid, false);
            var r = this.Comm.DoCancel(job, job.Guid);
            // Reports only whether the cancel request got a success status. The response body is
            // not read.
            return r.IsSuccessStatusCode;
        }
    }
}
