/*
 * Sends jobs to the server through a MessagingServerHub and, when an answer is needed, blocks the
 * caller until one of three things happens: the hub's answer event delivers it, a timeout passes,
 * or the server state shows the job will not complete. SendJob registers a WaitingTask under the
 * job's TaskGuid before sending. It then runs a polling task that watches the hub's server state,
 * and GalvirenHub_ReceiveAnswerEvent fills that entry and wakes the poller. The per-instance
 * waitingTasks holds live waits. The static previousWaitingTask, kept in ClientStorage, remembers
 * sent GUIDs so answers arriving after their waiter is gone can be recognised, and a background
 * loop started once prunes it. Instances come from GetNewClient, which initializes the hub and
 * subscribes the answer handler.
 */
using Galviren;
using Galviren.Classes;
using Galviren.Classes.ProcessingData;
using Galviren.Core;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Classes.Device.ServerService
{
    [ComVisible(false)]
    public class MessagingClient : IPOSClientCommunicator
    {
        /// <summary>
        /// State of one pending job, shared between SendJob's polling task and the answer handler;
        /// the handler fills Answer, AnswerPacket and Exception before setting Answered, then
        /// signals Ars.
        /// </summary>
        class WaitingTask
        {
            public GalvirenJob Job { get; set; }
            public Task Task { get; set; }
            /// <summary>
            /// Príznak, či je na úlohu odpoveď, ak je nastavená True, tak odpoveď prišla.
            /// </summary>
            public bool Answered { get; set; }
            /// <summary>
            /// Event na synhronizáciu čakania.
            /// </summary>
            public AutoResetEvent Ars { get; set; }
            /// <summary>
            /// Aplikačná odpoveď na úlohu.
            /// </summary>
            public GalvirenJob Answer { get; set; }
            /// <summary>
            /// Mirovik paket na ktorom je odpoveď.
            /// </summary>
            public Packet AnswerPacket { get; set; }
            /// <summary>
            /// Error reported together with the answer; when set, SendJob logs it and throws a
            /// MessageException instead of returning Answer.
            /// </summary>
            public GalvirenMirovikException Exception { get; set; }
            /// <summary>
            /// Zachytená výnimka počas čakania.
            /// </summary>
            public System.Exception InternalException { get; set; }
        }
        /// <summary>
        /// Lock guarding the one-time start of the cleanup loop, fetched from ClientStorage by key
        /// with a factory for its first value, so every instance uses the same object.
        /// </summary>
        static object InitPreviousWaitingTaskRemoverTaskLock { get { return ClientStorage.GetItem<object>("MessagingClient.InitPreviousWaitingTaskRemoverTaskLock", () => { return new object(); }); } }
        /// <summary>
        /// Flag that is 0 until the cleanup loop has been started and 1 afterwards, kept in
        /// ClientStorage like its lock.
        /// </summary>
        static int InitPreviousWaitingTaskRemoverTask { get { return ClientStorage.GetItem<int>("InitPreviousWaitingTaskRemoverTask", () => { return 0; }); } set { ClientStorage.SetItem<int>("InitPreviousWaitingTaskRemoverTask", value); } }
        ProcessingData.OutputDevice outputDevice = null;
        int waitingTimeoutForAnswer = 0;
        object waitingTasksLock = new object();
        /// <summary>
        /// Pending waits of this client keyed by job TaskGuid; Dictionary.Add throws on a duplicate
        /// key, so each waited job needs a distinct GUID.
        /// </summary>
        Dictionary<string, WaitingTask> waitingTasks = new Dictionary<string, WaitingTask>();
        
        /// <summary>
        /// Private, so instances come from GetNewClient. The flag is tested before and after taking
        /// the lock, so only the first constructed client starts the cleanup loop and later
        /// constructions skip the lock.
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
                            // Every ten minutes the loop removes GUIDs sent more than ten minutes
                            // ago, so previousWaitingTask does not keep growing with answers that
                            // never arrive.
                            TimeSpan ts = new TimeSpan(0, 10, 0);
                            while (true)
                            {
                                try
                                {
                                    Thread.Sleep(ts);
                                    lock (previousWaitingTaskLock)
                                    {
                                        // ToList copies the matching keys first, because removing
                                        // entries while enumerating the dictionary would throw.
                                        foreach (var key in previousWaitingTask.Where(x => x.Value < DateTime.Now.AddMinutes(-10)).Select(x => x.Key).ToList())
                                        {
                                            if (previousWaitingTask.ContainsKey(key)) { previousWaitingTask.Remove(key); }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors are only reported, so the endless loop keeps running
                                    // after a failure.
                                    GlobalGalviren.HandleException(ex);
                                }
                            }
                        });
                    }
                }
            }
        }
        public ProcessingData.OutputDevice OutputDevice { get { return outputDevice; } set { outputDevice = value; } }
        public POSServerDevice Driver { get; set; }
        public bool IsOpen
        {
            get
            {
                return this.MessagingHub != null && this.MessagingHub.IsLisening;
            }
        }
        public MessagingServerHub MessagingHub { get; set; }
        /// <summary>
        /// Values below 30000 ms are replaced on read by 40000, and the replacement is stored; for
        /// example 0 or 20000 becomes 40000, while 35000 stays as set.
        /// </summary>
        public int WaitingTimeoutForAnswer { get { if(waitingTimeoutForAnswer < 30000) { waitingTimeoutForAnswer = 40000; } return waitingTimeoutForAnswer; } set { waitingTimeoutForAnswer = value; } }

        public void Dispose()
        {
            this.MessagingHub.Dispose();
        }
        public void Close()
        {
            
        }
        /// <summary>
        /// Odoslanie objektu kmeňového
        /// </summary>
        /// <param name="xmlTask"></param>
        /// <returns></returns>
        public POSServerAnswer[] SendXml(XmlTask xmlTask)
        {
            GalvirenJob job = new GalvirenJob() {
                CommandName = "SendXml",
                XmlTask = xmlTask
            };
            POSServerAnswer[] serverAnswers = null;
            try
            {
                bool waitForAnswer = true;
                // For the listed commands of an async task, the caller gets a locally built
                // successful answer at once; the job is still sent but not waited for. Every other
                // command waits as usual.
                if(xmlTask.IsAsync)
                {
                    switch ((Galviren.Command?)xmlTask.Command)
                    {
                        case Command.Beep:
                        case Command.PrintLogo:
                        case Command.LogoInfo:
                        case Command.DrawerLastValue:
                        case Command.CopyLastPrint:
                            waitForAnswer = false;
                            serverAnswers = new POSServerAnswer[] {  new POSServerAnswer() { Version = Galviren.Classes.GlobalGalviren.GalvirenVersion,Command = xmlTask.Command.Value,DeviceIsReady = true, EventType = TraceEventType.Information, ServerIsOn = true, Time = DateTime.Now } };
                            break;
                    }
                }
                var job2 = SendJob(job, waitForAnswer);
                // The server's answer replaces the result only when it was waited for; otherwise
                // the prepared answer is returned.
                if(waitForAnswer) serverAnswers = job2.ServerAnswer;
            }
            catch(TimeoutException ex)
            {
                // A timeout becomes a MessageException carrying the task GUID, goes through
                // RefreshFunction(false) and then ThrowEx, which always rethrows; other exceptions
                // from SendJob pass through unchanged.
                MessageException exx = new MessageException(Resources.MSS_TaskTimeoutException, ex, "Task: " + job.TaskGuid);
                Galviren.Classes.GlobalGalviren.RefreshFunction(false);
                ThrowEx(exx);
            }
            return serverAnswers;
        }
      
        /// <summary>
        /// Zistí stav servera
        /// </summary>
        /// <param name="xmlTask"></param>
        /// <returns></returns>
        public ServerState TestServer(XmlTask xmlTask)
        {
            try
            {
                GalvirenJob job = new GalvirenJob()
                {
                    CommandName = "TestServer",
                    XmlTask = xmlTask
                };
                return SendJob(job, true).ServerState;
            }
            catch(TimeoutException ex)
            {
                MessageException exx = new MessageException(Resources.MSS_TaskTimeoutException, ex);
                Galviren.Classes.GlobalGalviren.RefreshFunction(false);
                ThrowEx(exx);
                // ThrowEx always throws, so this return is never reached.
                return null;
            }
        }
        /// <summary>
        /// Odošle na server úlohy ktorá mu zadaná prostredníctvom objektu job.
        /// </summary>
        /// <param name="job"></param>
        /// <param name="waitForAnswer">Príznak hovoriaci o tom, či maa byť metóda prerušená až kým neobdrží odpoveď od servera.</param>
        /// <returns>Ak je waitForAnswer nastavené na true, tak metóda vráti odpoveď od servera</returns>
        GalvirenJob SendJob(GalvirenJob job, bool waitForAnswer)
        {
            // The WaitingTask is built and registered before MessagingHub.SendJob, so an answer
            // arriving right after sending finds its entry; the polling task is created unstarted
            // and only started after the send.
            WaitingTask wt = null;
            if (waitForAnswer)
            {
                wt = new WaitingTask()
                {
                    Job = job,
                    Ars = new AutoResetEvent(false)

                };
                wt.Task = new Task(() =>
                {
                    // Interval in seconds, 10 by default, used both for client activity checks and
                    // for the grace period before a job missing from the queue counts as lost.
                    int timeForTaskCheck = GlobalGalviren.DebugModeParams.GetValueInt("MSSEnqueuedJobsCheckInterval", 10).Value;
                    DateTime clientActCheck = DateTime.Now.AddSeconds(timeForTaskCheck);
                    DateTime previousClientState = DateTime.Now;
                    DateTime lastCheckMissingTask = DateTime.Now;
                    // The deadline is previousClientState plus the timeout, and it moves forward
                    // whenever a newer server state lists this job; with 40000 ms and no such
                    // update, the loop ends about 40 seconds after it starts.
                    while (DateTime.Now <= previousClientState.AddMilliseconds(WaitingTimeoutForAnswer))
                    {
                        if (wt.Answered) break;
                        if (MessagingHub.MMSServerStateData != null)
                        {
                            // In these server states the job is not processed, so waiting stops
                            // and SendJob later throws a message chosen by the state.
                            if (MessagingHub.POSServerState == ClientState.RejectContract || MessagingHub.POSServerState == ClientState.CreditLock || MessagingHub.POSServerState == ClientState.Inactive || MessagingHub.POSServerState == ClientState.NoContract)
                            {
                                if (!GlobalGalviren.IsDebugParams("MSSWaitingLogs")) break;
                                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Waiting for answer stopped, server state {0} at {1}", MessagingHub.POSServerState, MessagingHub.ClientStateUpdateTime));
                                return;
                            }
                            else if (MessagingHub.POSServerStateValues.ContainsKey("EnqueuedJobs") && MessagingHub.ClientStateUpdateTime > previousClientState)
                            {
                                object eq = null;
                                MessagingHub.POSServerStateValues.TryGetValue("EnqueuedJobs", out eq);
                                if ((eq ?? "").ToString().ToLower().Contains(job.TaskGuid.ToLower()))
                                {
                                    previousClientState = MessagingHub.ClientStateUpdateTime;
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format(Resources.MSS_TaskInQueue, job.TaskGuid));
                                }
                                else
                                {
                                    // lastCheckMissingTask keeps the start time, so a job absent
                                    // from a newer state is treated as lost only after interval
                                    // plus 5 seconds (15 with the default) have passed since
                                    // waiting began.
                                    if (DateTime.Now > lastCheckMissingTask.AddSeconds(timeForTaskCheck + 5))
                                    {
                                        if (GlobalGalviren.IsDebugParams("MSSWaitingLogs")) GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Waiting for answer stopped, missing task, state: {0} at {1}, jobs: {2}", MessagingHub.POSServerState, MessagingHub.ClientStateUpdateTime, (eq ?? "").ToString()));
                                        wt.InternalException = new TimeoutException(string.Format(Resources.MSS_MissingTasks, job.TaskGuid, eq ?? ""));
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (GlobalGalviren.IsDebugParams("MSSWaitingLogs"))
                                {
                                    object eq = null;
                                    MessagingHub.POSServerStateValues.TryGetValue("EnqueuedJobs", out eq);
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Waiting for answer, none new state, previous state: {0} at {1}, jobs: {2}", MessagingHub.POSServerState, MessagingHub.ClientStateUpdateTime, (eq ?? "").ToString()));
                                }
                            }
                        }
                        else
                        {
                            if (GlobalGalviren.IsDebugParams("MSSWaitingLogs")) GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Waiting for answer, none MMS data."));
                        }
                        // Waits up to one second, or less if the answer handler signals first, so
                        // an answer ends waiting without the full poll delay.
                        wt.Ars.WaitOne(1000);
                        // Every interval seconds the loop asks the hub to check client activity
                        // and schedules the next check.
                        if (DateTime.Now >= clientActCheck)
                        {
                            MessagingHub.InvokeControlClientActivity();
                            clientActCheck = DateTime.Now.AddSeconds(timeForTaskCheck);
                            if (GlobalGalviren.IsDebugParams("MSSWaitingLogs")) GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Waiting for answer, start activity check, previous state: {0} at {1}", MessagingHub.POSServerState, MessagingHub.ClientStateUpdateTime));
                        }
                    }
                });
                // previousWaitingTaskLock is taken inside waitingTasksLock, the same nesting the
                // answer handler uses, so the two locks are never acquired in opposite order.
                lock (waitingTasksLock)
                {
                    waitingTasks.Add(job.TaskGuid, wt);
                    lock (previousWaitingTaskLock)
                    {
                        previousWaitingTask.Add(job.TaskGuid, DateTime.Now);
                    }
                }
            }
            if (GlobalGalviren.IsDebugMSS) { GlobalGalviren.HandleMessage(TraceEventType.Information, "Send " + job.TaskGuid);}
            MessagingHub.SendJob(job);

            if (waitForAnswer)
            {
                wt.Task.Start();
                // Blocks the calling thread until the polling task ends.
                wt.Task.Wait();
                lock (waitingTasksLock)
                {
                    // The answer handler already removes answered entries; this removes waits that
                    // ended without an answer.
                    if (waitingTasks.ContainsKey(job.TaskGuid)) waitingTasks.Remove(job.TaskGuid);
                }
                // Without an answer, the error is chosen in this order: a missing-task timeout
                // from the poller, no server state data, the specific server state, and otherwise
                // a plain timeout naming the configured limit.
                if (!wt.Answered)
                {
                    if (wt.InternalException != null) throw wt.InternalException;
                    if (MessagingHub.MMSServerStateData == null) throw new MessageException(Resources.MSS_ConnectionFailed, TraceEventType.Warning);
                    if (MessagingHub.POSServerState == ClientState.RejectContract) throw new MessageException(Resources.MSS_ConnectionRefused, TraceEventType.Warning);
                    if (MessagingHub.POSServerState == ClientState.CreditLock) throw new MessageException(Resources.MSS_ConnectionBlocked, TraceEventType.Warning);
                    if (MessagingHub.POSServerState == ClientState.Inactive) throw new MessageException(Resources.MSS_ConnectionFailedClientInactive, TraceEventType.Warning);
                    if (MessagingHub.POSServerState == ClientState.NoContract) throw new MessageException(Resources.MSS_ConnectionFailedClientNotRegistered, TraceEventType.Warning);
                    throw new TimeoutException(string.Format(Resources.MSS_ConnectionFailedForTimeout, WaitingTimeoutForAnswer));
                }

                if (wt.Exception != null)
                {
                    GlobalGalviren.HandleMessage(wt.Exception.EventType, wt.Exception.Message, false, false, wt.Job, wt.Exception, wt.Answer);
                    throw new MessageException(wt.Exception.Message, wt.Exception.EventType);
                }
                return wt.Answer;
            }
            return null;
        }
        /// <summary>
        /// GUIDs of sent jobs with their send time, shared through ClientStorage; an entry leaves
        /// when its answer arrives or when the cleanup loop finds it older than ten minutes.
        /// </summary>
        static Dictionary<string, DateTime> previousWaitingTask { get { return ClientStorage.GetItem<Dictionary<string, DateTime>>("previousWaitingTask", () => { return new Dictionary<string, DateTime>(); }); } }
        static object previousWaitingTaskLock { get { return ClientStorage.GetItem<object>("MessagingClient.previousWaitingTaskLock", () => { return new object(); }); } }
        /// <summary>
        /// Událosť vyvolaná na MMSHube pri prijatí odpovede.
        /// </summary>
        private void GalvirenHub_ReceiveAnswerEvent(Packet packet, GalvirenJob job, GalvirenMirovikException ex)
        {
            WaitingTask wt = null;
            // The GUID comes from the returned job, or from the exception when no job came back,
            // and is empty when neither is present.
            var taskGuid = job != null ? job.TaskGuid : (ex?.TaskGuid ?? "");
            if (GlobalGalviren.IsDebugMSS) { GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive " + taskGuid); }
            lock (waitingTasksLock)
            {
                if (waitingTasks.ContainsKey(taskGuid))
                {
                    wt = waitingTasks[taskGuid];
                    waitingTasks.Remove(taskGuid);
                    lock (previousWaitingTaskLock)
                    {
                        if (previousWaitingTask.ContainsKey(taskGuid)) { previousWaitingTask.Remove(taskGuid);}
                    }
                }
            }

            // With no live wait, a GUID still in previousWaitingTask marks an answer whose waiter
            // has already gone, and the entry is dropped; unknown GUIDs are ignored.
            if (wt == null)
            {
                lock (previousWaitingTaskLock)
                {
                    if (previousWaitingTask.ContainsKey(taskGuid)) {
                        if (GlobalGalviren.IsDebugMSS) { GlobalGalviren.HandleMessage(TraceEventType.Warning,$"Na odpoveď pre úlohu už nikto nečakal job:{job.TaskGuid}, packet:{packet.Guid}.", false, false, packet, job, ex); }
                        previousWaitingTask.Remove(taskGuid); 
                    }
                }
                return;
            }
            wt.Answer = job;
            wt.AnswerPacket = packet;
            wt.Exception = ex;
            // Answered is set after the result fields and before Set, so the woken poller breaks
            // and SendJob reads complete results.
            wt.Answered = true;
            wt.Ars.Set();
            
        }
        /// <summary>
        /// Rejects a null config, then builds the client with the config's timeout and client key.
        /// It initializes the hub with false as the first argument, where MessagingServer passes
        /// true, and subscribes the answer handler.
        /// </summary>
        public static MessagingClient GetNewClient(bool openImmediate,POSClientConfig config,ProcessingData.OutputDevice outputDevice, POSServerDevice driver)
        {
            if(config == null) { throw new MessageException(Resources.MSS_ConnectionSetupIssue); }
            MessagingClient result = new MessagingClient() {
                OutputDevice = outputDevice,
                Driver = driver,
                WaitingTimeoutForAnswer = config.MirovikClientAnswerTimeoutMs,
                MessagingHub = new MessagingServerHub(config.ClientKey)
            };
            result.MessagingHub.Initialize(false, config.MirovikDestinationGroup, config.MirovikClientReconnectIntervalMs, config.MirovikServerUrl, config);
            result.Initialize();
            return result;
        }
        private void Initialize()
        {
            // Without this subscription no answer reaches waitingTasks, and every waiting send
            // would end by timeout or server state.
            this.MessagingHub.ReceiveAnswerEvent += new MessagingServerHub.ReceiveAnswerEventHandler(GalvirenHub_ReceiveAnswerEvent);
        }
        /// <summary>
        /// When the message contains the marker "|**| ", only the text between its first and second
        /// occurrences becomes the new message, with the original exception kept as inner; for
        /// "x|**| Paper out|**| y" the message is "Paper out". The exception is then shown on
        /// OutputDevice, with any failure there ignored, and always thrown.
        /// </summary>
        internal void ThrowEx(Exception ex)
        {
            if (ex != null && ex.Message.IndexOf("|**| ") >= 0) ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
            try
            {
                OutputDevice.HandleException(ex, false);
            }
            catch (Exception) { }
            throw ex;
        }
        public void ReconnectAllClients(int milisecondToReconnect)
        {
        }
    }
}
