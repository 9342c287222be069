/*
 * Sends jobs to a remote POM client over a SignalR hub and, for most commands, blocks the caller
 * until the matching answer arrives or a deadline passes. SendXml and TestServer wrap a job in a
 * GalvirenJob and hand it to SendJob. SendJob registers a GalvirenTask in queueTasks under the
 * job's TaskGuid, broadcasts a "job" packet to the clientKey group, then runs a polling loop on
 * that task. The hub callbacks PomHub_ReceiveStatusEvent and PomHub_ReceiveAnswerEvent find the
 * same task by TaskGuid: a status packet pushes its deadline forward, and an answer packet
 * completes it and wakes the waiter. CancelJob and CancelAllJobs end waits early.
 */
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using Galviren.Models;
using Galviren.ProcessingData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService
{
    using System.Runtime.InteropServices;
    using Tools;

    /// <summary>
    /// Instances can only be built through GetNewClient, because the constructor is private.
    /// </summary>
    [ComVisible(false)]
    public class PomClient : ICommClientCommunicator, ICommClientHubCommunicator
    {
        private PomClient()
        {
        }

        /// <summary>
        /// Passed as the device code to HandleMessage and HandleException, so logged entries from
        /// this class carry it.
        /// </summary>
        internal static string DeviceCode = "Cloud";

        private IOutputDevice outputDevice;
        /// <summary>
        /// Zero here is raised to 40000 the first time WaitingTimeoutForAnswer is read.
        /// </summary>
        private int waitingTimeoutForAnswer = 0;
        /// <summary>
        /// Holds the task SendJob is blocked on, and is cleared again when the wait returns.
        /// </summary>
        private GalvirenTask activeTask;
        /// <summary>
        /// Pending tasks keyed by TaskGuid, built with size 30. The hub callbacks look answers up
        /// here, and CancelAllJobs walks its entries.
        /// </summary>
        private SlidingBuffer<GalvirenTask> queueTasks = new SlidingBuffer<GalvirenTask>(30);
        /// <summary>
        /// SignalR group name used as the target, and as the source, of every packet this instance
        /// sends. GetNewClient fills it from config.ClientKey.
        /// </summary>
        private string clientKey = "";

        public IOutputDevice OutputDevice
        {
            get { return outputDevice; }
            set { outputDevice = value; }
        }

        public ICommServerDevice Driver { get; set; }


        /// <summary>
        /// Checks only that a hub context is obtained, not IsServerConnected.
        /// </summary>
        public bool IsOpen
        {
            get { return PomHubContext != null; }
        }

        /// <summary>
        /// The signalr context to the server
        /// </summary>
        private static IHubContext PomHubContext
        {
            get { return GlobalHost.ConnectionManager.GetHubContext<PomHub>(); }
        }

        /// <summary>
        /// If SignalR client for the server is connected
        /// </summary>
        public bool IsServerConnected { get; set; }

        /// <summary>
        /// Id of the pom instance
        /// </summary>
        public string ServerInstance { get; set; }

        /// <summary>
        /// Milliseconds to wait client answer
        /// </summary>
        public int WaitingTimeoutForAnswer
        {
            get
            {
                // Values under 30 seconds are replaced and stored. Setting 5000 makes the getter
                // return 40000, while 45000 is kept as it is.
                if (waitingTimeoutForAnswer < 30000)
                {
                    waitingTimeoutForAnswer = 40000;
                }
                return waitingTimeoutForAnswer;
            }
            set { waitingTimeoutForAnswer = value; }
        }

        /// <summary>
        /// Cancel all jobs
        /// </summary>
        public void Dispose()
        {
            // Only tasks still in the Waiting state are cancelled. Nothing else is released.
            CancelAllJobs();
        }

        public void Close()
        {
        }

        /// <summary>
        /// Send xml task to POM
        /// </summary>
        /// <param name="xmlTask">Xml task to POM</param>
        /// <returns>POM answers</returns>
        /// <exception cref="ProcessingException">Error with the state of the task</exception>
        /// <exception cref="TimeoutException">Not connected to the POM server</exception>
        /// <exception cref="Exception">Fails the processing task</exception>
        public CommServerAnswer[] SendXml(GalvirenJobData xmlTask)
        {
            GalvirenJob job = new GalvirenJob { CommandName = "SendXml", JobData = xmlTask };
            CommServerAnswer[] answers = null;
            try
            {
                // Defaults to a blocking send. Only the async commands listed below switch it off.
                bool waiAnswer = true;
                if (xmlTask.IsAsync)
                {
                    if (xmlTask.Command.HasValue)
                    {
                        Command command = xmlTask.Command.Value;
                        // These async commands get a locally built success answer at once, and
                        // SendJob returns without waiting, so the caller never sees the POM's real
                        // reply.
                        if (command == Command.SendXmlFiscalExecProcessAsync ||
                            command == Command.SendXmlNonFiscalExecProcessAsync ||
                            command == Command.PrintCouponCopyCommand ||
                            command == Command.PrintLastCouponCommand ||
                            command == Command.ProductsLabelsFiscalNonAnswer)
                        {
                            waiAnswer = false;
                            answers = new[] { new CommServerAnswer()
                            {
                                Command = command,
                                DeviceIsReady = true,
                                EventType = TraceEventType.Information,
                                ServerIsOn= true,
                                Time = DateTime.Now,
                                Version = GlobalGalviren.GalvirenVersion
                            } };
                        }
                    }
                }

                GalvirenJob answer = SendJob(job, waiAnswer);
                // For the fire-and-forget commands SendJob returns null, so the synthetic answer
                // built above is kept.
                if (waiAnswer) answers = answer.ServerAnswer;
            }
            catch (TimeoutException ex)
            {
                // The task GUID is passed to the message so the timed-out job can be identified in
                // logs.
                MessageException timeoutEx = new MessageException(Properties.Resources.MSS_TaskTimeoutException, ex, "Task: " + job.TaskGuid);

                GlobalGalviren.RefreshFunction(false);
                // ThrowEx always throws, so the return below is reached only on success.
                ThrowEx(timeoutEx);
            }
            return answers;
        }

        /// <summary>
        /// Request to POM server access and POM and galvirenPOM configuration
        /// </summary>
        /// <returns>Parsed data from POM server</returns>
        /// <exception cref="TimeoutException">Not connected to the POM server</exception>
        /// <exception cref="Exception">Fails the processing task</exception>
        public ServerState TestServer(GalvirenJobData xmlTask)
        {
            // Fails fast, before any packet is sent. The false argument skips HandleException, so
            // this failure is thrown without being logged.
            if (!IsServerConnected)
            {
                ThrowEx(new MessageException(Properties.Resources.MSS_ServerNotConnected, new TimeoutException()), false);
            }

            try
            {
                GalvirenJob job = new GalvirenJob { CommandName = "TestServer", JobData = xmlTask };
                GalvirenJob answer = SendJob(job, true);
                return answer.ServerState;
            }
            catch (TimeoutException ex)
            {
                MessageException timeoutEx = new MessageException(Properties.Resources.MSS_TaskTimeoutException, ex, new object[0]);

                GlobalGalviren.RefreshFunction(false);
                ThrowEx(timeoutEx);
                // ThrowEx always throws, so this null return is never reached at run time.
                return null;
            }
        }

        /// <summary>
        /// Request to cancel jobdata with matching guid
        /// </summary>      
        public bool CancelJob(GalvirenJobData jobData, bool throwEx = false)
        {
            // Only jobs whose command is CancelJob are forwarded. Anything else returns false
            // without sending.
            if (jobData.Command != Command.CancelJob)
            {
                if (GlobalGalviren.IsDebugMSS)
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceling job, error command unknow " + jobData?.Guid);
                }
                return false;
            }

            GalvirenJob cmd = new GalvirenJob { CommandName = "JobCancel", JobData = jobData };
            var packet = NewPacket();
            packet.CommandText = "job-cancel";
            // The cancel request carries the whole job, Base64-serialized, under the "job" key,
            // the same way SendJob sends jobs.
            packet.Data.Add("job", cmd.SerializeToBase64());


            PomHubContext.Clients.Group(clientKey).Packet(packet.Serialize());
            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceling job, sending request to cancel " + jobData?.Guid);
            }
            // True means only that the request was sent. No confirmation from the POM is awaited.
            return true;
        }

        /// <summary>
        /// Cancel all current task for this client
        /// </summary>
        public void CancelAllJobs()
        {
            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceling all jobs");
            }
            foreach (var key in queueTasks)
            {
                GalvirenTask task = key.Item2;
                // Tasks still Created or already Completed are skipped. A cancelled token makes
                // the waiting loop in SendJob exit and record a cancellation exception.
                if (task == null || task.State != JobState.Waiting) continue;
                if (GlobalGalviren.IsDebugMSS)
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceling job " + task.Job.TaskGuid);
                }
                task?.TokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Returns the answering job when waitForAnswer is true. Otherwise it sends and returns
        /// null at once. It throws on cancellation, on timeout, or when the completed task carries
        /// an exception.
        /// </summary>
        private GalvirenJob SendJob(GalvirenJob job, bool waitForAnswer)
        {
            GalvirenTask task = null;

            if (waitForAnswer)
            {
                task = new GalvirenTask(job);
                // Registered before the packet goes out, so an answer that arrives very quickly
                // can still be matched by TaskGuid.
                queueTasks.Add(job.TaskGuid, task);

                task.Task = new Task(() =>
                {
                    // The deadline is set when the task starts, not when the packet was sent.
                    // PomHub_ReceiveStatusEvent moves it forward. With 40000 ms, starting at t=0
                    // gives a deadline of t=40s, and a status packet at t=30s moves it to t=70s.
                    task.LastUpdateJobState = DateTime.Now.AddMilliseconds(WaitingTimeoutForAnswer);
                    lock (task)
                    {
                        // Moves only from Created. If the answer already arrived between sending
                        // and Start, State is Completed and the loop below exits at once.
                        if (task.State == JobState.Created) task.State = JobState.Waiting;
                    }
                    while (DateTime.Now <= task.LastUpdateJobState && !task.TokenSource.IsCancellationRequested)
                    {
                        // PomHub_ReceiveAnswerEvent sets State to Completed and signals Ars, so
                        // the loop wakes before the one-second wait ends.
                        if (task.State != JobState.Waiting) break;
                        task.Ars.WaitOne(1000); // Espera hasta 1 segundo para volver a comprobar
                    }

                    // A cancelled token or a Canceled state records a cancellation message.
                    // SendJob rethrows it instead of a timeout.
                    if (task.TokenSource.IsCancellationRequested || task.State == JobState.Canceled)
                    {
                        task.InternalException = new MessageException(string.Format(Properties.Resources.MSS_GalvirenJobCanceled, task.Job.TaskGuid), true);

                        if (GlobalGalviren.IsDebugMSS)
                        {
                            GlobalGalviren.HandleMessage(TraceEventType.Information, "Canceled " + job.TaskGuid);
                        }
                    }
                }, task.TokenSource.Token);
            }

            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "Send " + job.TaskGuid);
            }
            var packet = NewPacket();
            packet.CommandText = "job";
            packet.Data.Add("job", job.SerializeToBase64());

            // The packet is sent to the clientKey group before the waiting task is started.
            PomHubContext.Clients.Group(clientKey).Packet(packet.Serialize());

            if (waitForAnswer)
            {
                activeTask = task;
                task.Task.Start();
                // Blocks the calling thread for up to the full timeout, plus any extensions from
                // status packets.
                task.Task.Wait();
                activeTask = null;

                // Not Completed means the loop ended by cancellation or by the deadline passing.
                // The recorded cancellation exception takes precedence over the timeout.
                if (task.State != JobState.Completed)
                {
                    if (task.InternalException != null)
                        throw task.InternalException;
                    throw new TimeoutException(string.Format(Properties.Resources.MSS_ConnectionFailedForTimeout, WaitingTimeoutForAnswer));
                }
                else if (task.Exception != null)
                {
                    // Re-Throw as client exception
                    GlobalGalviren.HandleMessage(task.Exception.EventType, task.Exception.Message, false, false, DeviceCode, task.Job, task.Exception, task.Answer);
                    throw new MessageException(task.Exception.Message, task.Exception.EventType);
                }

                // The deserialized job from the answer packet, whose ServerAnswer and ServerState
                // fields the callers read.
                return task.Answer;
            }

            return null;
        }
        
        
        #region PomHubCommunicator
        /// <summary>
        /// Reconnect all at the other site within the time
        /// </summary>
        /// <param name="milisecondToReconnect"></param>
        public void PomHub_ReconnectAllClients(int milisecondToReconnect)
        {
            // Sends the reconnect packet synchronously to the group named by the configured
            // ServerClientKey, with this client's key as the source.
            PomHub_ReconnectAllClientsSync(milisecondToReconnect, GlobalGalviren.Config.ServerClientKey, clientKey);
        }
        public static Task PomHub_ReconnectAllClients(int milisecondToReconnect, string group, string clientKey = "all")
        {
            // Runs the same send through GlobalGalviren.RunTask, so the caller gets a Task rather
            // than blocking.
            return GlobalGalviren.RunTask(() => PomHub_ReconnectAllClientsSync(milisecondToReconnect, group, clientKey));
        }
        public static void PomHub_ReconnectAllClientsSync(int milisecondToReconnect, string group, string clientKey = "all")
        {
            // The packet's destination group is always "all". The SignalR target is chosen
            // separately below.
            var packet = NewPacket("all", clientKey);
            packet.CommandText = "reconnect";
            packet.Data.Add("time-reconnect", milisecondToReconnect.ToString());

            // A null group sends to every connected hub client. Otherwise it sends only to that
            // group.
            if (group == null)
                PomHubContext.Clients.All.Packet(packet.Serialize()); // Send Pom Reconnect
            else
                PomHubContext.Clients.Group(group).Packet(packet.Serialize()); // Send Pom Reconnect
        }
        
        /// <summary>
        /// Receive event of a job executed in the POM (without answer)
        /// </summary>
        /// <param name="packet"></param>
        public void PomHub_ReceiveStatusEvent(Packet packet)
        {
            // The "job-status" entry holds a Base64-serialized job. Only its TaskGuid is used to
            // find the waiting task.
            GalvirenJob job = GalvirenJob.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["job-status"].ToStringOrDefault());
            GalvirenTask task = null;
            string taskGuid = job == null ? "" : job.TaskGuid;
            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive status " + taskGuid);
            }
            task = queueTasks.FindById(taskGuid);
            // Status packets for unknown or already removed tasks are ignored. The job is logged
            // only in debug mode.
            if (task == null)
            {
                if (GlobalGalviren.IsDebugMSS)
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Received task not found " + taskGuid);
                    GlobalGalviren.ServerManager.LogAction(GalvirenJob.ToJSON(job));
                }
                return;
            }
            // Pushes the waiting loop's deadline to a full timeout from now, so a job that keeps
            // reporting status does not time out.
            task.LastUpdateJobState = DateTime.Now.AddMilliseconds(WaitingTimeoutForAnswer);
        }

        /// <summary>
        /// Receive event of a job executed in the POM with answer
        /// </summary>
        /// <param name="packet"></param>
        public void PomHub_ReceiveAnswerEvent(Packet packet)
        {
            // The "answer" entry holds the POM's reply as a Base64-serialized GalvirenJob.
            GalvirenJob job = GalvirenJob.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["answer"].ToStringOrDefault());
            GalvirenTask task = null;
            string taskGuid = job == null ? "" : job.TaskGuid;
            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive " + taskGuid);
            }
            task = queueTasks.FindById(taskGuid);
            if (task == null)
            { 
                if (GlobalGalviren.IsDebugMSS)
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Received task not found " + taskGuid);
                    GlobalGalviren.ServerManager.LogAction(GalvirenJob.ToJSON(job));
                }
                return; 
            }

            // Set under the task lock, the same lock SendJob uses to move the state from Created
            // to Waiting, so the two state changes do not interleave.
            lock (task)
            {
                task.Answer = job;
                task.AnswerPacket = packet;
                task.State = JobState.Completed;
            }
            // Wakes the waiting loop right away instead of after its one-second poll.
            task.Ars.Set();
        }

        public void SetDevicesSates(Packet packet)
        {
            try
            {
                // Accepts only packets addressed to this client's key or to the configured
                // PomAccessToken. Others are logged and dropped.
                if (!packet.DestinationGroups.Contains(clientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for... ");
                    return;
                }

                // Reads the ServerState from the Base64 job under "status" and forwards it to
                // Driver.POSClient.
                ServerState serverState = GalvirenJob.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["status"].ToString()).ServerState;
                Driver.POSClient.SetDevicesSates(serverState);
                _ = Driver.ServerDeviceCodes;
            }
            catch (Exception ex)
            {
                // Errors are logged together with the packet and not rethrown, so a bad status
                // packet does not reach the hub caller.
                GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode, packet);
            }
        }

        public static PomClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver)
        {
            // A null config is rejected before any instance is built.
            if (config == null) throw new MessageException(Properties.Resources.MSS_ConnectionSetupIssue);

            PomClient cli = new PomClient()
            {
                OutputDevice = outputDevice,
                Driver = driver,
                WaitingTimeoutForAnswer = config.MirovikClientAnswerTimeoutMs,
                clientKey = config.ClientKey,
            };

            cli.Initialize();

            return cli;
        }
        #endregion
        #region PomHubInitialization
        private void Initialize()
        {
        }
        #endregion


        internal void ThrowEx(Exception ex, bool handleException = true)
        {
            // When the message has two "|**| " markers, only the text between them is kept, and
            // the original is wrapped as the inner exception. For "x|**| Paper out|**| y", the new
            // message is "Paper out".
            if (ex != null && ex.Message.IndexOf("|**| ") >= 0)
                ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);

            try
            {
                // Logging failures are swallowed so the rethrow below always happens.
                if (handleException)
                    GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
            }
            catch (Exception) { /* Nothing */ }

            throw ex;
        }

        #region PomHubInstaceMethods
        private Packet NewPacket()
        {
            // Instance packets use this client's key both as the destination group and as the
            // source key.
            return NewPacket(clientKey, clientKey);
        }
        private static Packet NewPacket(string destinationGroup, string clientKey)
        {
            return new Packet()
            {
                Guid = Guid.NewGuid().ToString(),
                DestinationGroups = new List<string>() { destinationGroup.TrimOrDefault() },
                Data = new Dictionary<string, object>(),
                StateValues = new Dictionary<string, object>(),
                CommandText = "",
                CreationTime = DateTime.Now,
                SourceClientKey = clientKey.TrimOrDefault(),
                ClientAppType = 11000,
                ClientVersion = GlobalGalviren.GalvirenVersion
            };
        }
        #endregion

        public void ReconnectAllClients(int milisecondToReconnect)
        {
            PomHub_ReconnectAllClients(milisecondToReconnect);
        }

        /// <summary>
        /// Created is set in the GalvirenTask constructor, Waiting by the task body, and Completed
        /// by the answer handler. The waiting loop treats Canceled like a cancelled token.
        /// </summary>
        private enum JobState
        {
            Created = 0,
            Waiting = 1,
            Completed = 2,
            Canceled = 3
        }

        /// <summary>
        /// Per-job wait state shared between SendJob's polling task and the hub callbacks, which
        /// look it up by TaskGuid in queueTasks.
        /// </summary>
        private class GalvirenTask
        {
            private GalvirenTask() { }
            public GalvirenTask(GalvirenJob job)
            {
                Job = job;
                // Starts unsignalled and is set once by PomHub_ReceiveAnswerEvent. AutoResetEvent
                // resets after releasing one waiter.
                Ars = new AutoResetEvent(false);
                TokenSource = new CancellationTokenSource();
                State = JobState.Created;
            }

            public GalvirenJob Job { get; set; }
            public Task Task { get; set; }
            public JobState State { get; set; }
            public DateTime LastUpdateJobState { get; set; }
            public AutoResetEvent Ars { get; set; }
            public GalvirenJob Answer { get; set; }
            public Packet AnswerPacket { get; set; }
            /// <summary>
            /// When a completed task carries this, SendJob logs it and rethrows it as a
            /// MessageException.
            /// </summary>
            public GalvirenException Exception { get; set; }

            public CancellationTokenSource TokenSource { get; set; }
            /// <summary>
            /// Filled only by the waiting loop on cancellation. SendJob throws it in place of a
            /// timeout.
            /// </summary>
            public Exception InternalException { get; set; }
        }
    }
}
