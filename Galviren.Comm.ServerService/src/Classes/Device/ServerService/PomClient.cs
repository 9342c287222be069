/*
 * Relays POS server jobs over a SignalR hub to the group named by this client's key, and blocks
 * the caller until that group answers or a deadline passes. SendJob serializes a job into a packet
 * and registers a WaitingTask under the job's TaskGuid. It then waits on a task that loops until
 * the job is answered or the deadline passes. PomHub_ReceiveStatusEvent pushes that deadline
 * forward, and PomHub_ReceiveAnswerEvent stores the answer and wakes the waiter. A static map of
 * guid to send time, shared through ClientStorage, remembers sent jobs so late replies can be
 * recognised, and a background loop prunes it. Instances come from GetNewClient.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tools;
using Galviren.Drivers;
using Galviren.Classes;
using Galviren;
using Microsoft.Win32;
using Galviren.Classes.ProcessingData;
using Galviren.Classes.DataExchange;
using System.Runtime.InteropServices;
using Galviren.Core;
using Microsoft.AspNet.SignalR;

namespace Galviren.Classes.Device.ServerService
{
    [ComVisible(false)]
    public class PomClient : IPOSClientCommunicator, IPOSClientHubCommunicator
    {
        private OutputDevice outputDevice;

        /// <summary>
        /// Server device separator timeout for clients send packets
        /// </summary>
        private int waitingTimeoutForAnswer = 0;

        /// <summary>
        /// Per-call rendezvous between SendJob's waiting thread and the hub receive handlers. The
        /// handlers write Answer and Answered and signal Ars, and the waiter reads them once its
        /// task ends.
        /// </summary>
        class WaitingTask
        {
            /// <summary>
            /// Job for server to realize
            /// </summary>
            public GalvirenJob Job { get; set; }
            /// <summary>
            /// Task for timeout check
            /// </summary>
            public Task Task { get; set; }
            /// <summary>
            /// Informuje, či server odpovedal na druhej správu číslom 23 (odpoveď na akceptovanie receipu)
            /// </summary>
            public bool Answered { get; set; }
            /// <summary>
            /// Posledný čas aktualizácie o stave
            /// </summary>
            public DateTime LastUpdateJobState { get; set; }
            /// <summary>
            /// Auto resetovacie zariadenie na zobudi task
            /// </summary>
            public AutoResetEvent Ars { get; set; }
            /// <summary>
            /// Odpoveď
            /// </summary>
            public GalvirenJob Answer { get; set; }
            /// <summary>
            /// Mirovik packet with job answer
            /// </summary>
            public Packet AnswerPacket { get; set; }
            /// <summary>
            /// Exception sended from SignalR
            /// </summary>
            public GalvirenMirovikException Exception { get; set; }
            /// <summary>
            /// Internal exception from SignalR manager
            /// </summary>
            public Exception InternalException { get; set; }
        }

        /// <summary>
        /// Private, so instances are built through GetNewClient. The first construction starts the
        /// sweeper for the shared previousWaitingTask map.
        /// </summary>
        private PomClient()
        {
            // Double-checked flag: the unlocked test skips the lock once the sweeper runs, and the
            // locked re-test stops two concurrent constructors from both starting it.
            if (PomClient.InitPreviousWaitingTaskRemoverTask == 0)
            {
                lock (PomClient.InitPreviousWaitingTaskRemoverTaskLock)
                {
                    if (PomClient.InitPreviousWaitingTaskRemoverTask == 0)
                    {
                        PomClient.InitPreviousWaitingTaskRemoverTask = 1;
                        GlobalGalviren.RunTask(() =>
                        {
                            // Every 10 minutes, drops entries sent more than 10 minutes ago. Such
                            // entries are jobs that timed out or were never answered, because
                            // answered jobs remove their own entry.
                            TimeSpan timeout = new TimeSpan(0, 10, 0);
                            while (true)
                            {
                                try
                                {
                                    System.Threading.Thread.Sleep(timeout);
                                    lock (PomClient.previousWaitingTaskLock)
                                    {
                                        // ToList materializes the keys first, so removing entries
                                        // does not modify the dictionary while it is being
                                        // enumerated.
                                        foreach (var key in PomClient.previousWaitingTask
                                                 .Where(x => x.Value < DateTime.Now.AddMinutes(-10))
                                                 .Select(x => x.Key).ToList())
                                        {
                                            if (PomClient.previousWaitingTask.ContainsKey(key))
                                            {
                                                PomClient.previousWaitingTask.Remove(key);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors are logged and swallowed so the endless loop keeps
                                    // sweeping.
                                    GlobalGalviren.HandleException(ex, false);
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Device output exception handler
        /// </summary>
        public OutputDevice OutputDevice { get => outputDevice; set => outputDevice = value; }
        public POSServerDevice Driver { get; set; }
        /// <summary>
        /// True when GlobalHost returns a hub context for PomHub; says nothing about whether any
        /// client is connected to it.
        /// </summary>
        public bool IsOpen => PomHubContext != null;
        
        /// <summary>
        /// Both the flag and its lock live in ClientStorage rather than in static fields, so every
        /// PomClient sharing that storage sees the same values.
        /// </summary>
        static private object InitPreviousWaitingTaskRemoverTaskLock { get => ClientStorage.GetItem<object>($"{nameof(PomClient)}.{nameof(InitPreviousWaitingTaskRemoverTaskLock)}", () => new object()); }
        static private int InitPreviousWaitingTaskRemoverTask { get => ClientStorage.GetItem<int>(nameof(InitPreviousWaitingTaskRemoverTask), () => 0); set => ClientStorage.SetItem<int>(nameof(InitPreviousWaitingTaskRemoverTask), value); }
        
        /// <summary>
        /// Looked up from GlobalHost on each access rather than cached.
        /// </summary>
        static IHubContext PomHubContext => GlobalHost.ConnectionManager.GetHubContext<PomHub>();
        /// <summary>
        /// In the code here this flag is only read by TestServer, which refuses to send when it is
        /// false.
        /// </summary>
        public bool IsServerConnected { get; set; }
        /// <summary>
        /// Instance nazov servera
        /// </summary>
        public string ServerInstance { get; set; }

        /// <summary>
        /// Timeout pre odpoveď client -> server -> client. Parameter sa prenáša v POSClientConfig.MirovikClientAnswerTimeoutMs. Hodnota pod 30 sekúnd sa nahradí 40 sekundami.
        /// </summary>
        public int WaitingTimeoutForAnswer
        {
            get
            {
                // Values below 30 s are replaced and stored. For example, 25000 becomes 40000 and
                // 0 becomes 40000, while 30000 or 60000 are returned unchanged.
                if (waitingTimeoutForAnswer < 30000)
                {
                    waitingTimeoutForAnswer = 40000;
                }
                return waitingTimeoutForAnswer;
            }
            set => waitingTimeoutForAnswer = value;
        }

        public void Dispose()
        {
        }

        public void Close()
        {
        }

        /// <summary>
        /// Sends an XmlTask as a "SendXml" job and returns the server's answers. A few
        /// fire-and-forget commands return a locally built answer instead of waiting.
        /// </summary>
        public POSServerAnswer[] SendXml(XmlTask xmlTask)
        {
            var job = new GalvirenJob
            {
                CommandName = "SendXml",
                XmlTask = xmlTask,
            };
            POSServerAnswer[] result = null;

            try
            {
                bool waitForAnswer = true;

                // Only async tasks whose Command is one of the five listed skip waiting. Other
                // async commands, or a null Command, still block for the real answer.
                if (xmlTask.IsAsync)
                {
                    if (xmlTask.Command != null)
                    {
                        var command = xmlTask.Command.Value;
                        switch (command)
                        {
                            case Command.OpenCashDrawer:
                            case Command.SendFiscalMessageAsync:
                            case Command.SendPosMessageAsync:
                            case Command.SendCustomerDisplayMessageAsync:
                            case Command.SendPosMessageArrayAsync:
                                waitForAnswer = false;
                                // Synthetic one-element answer reporting the server on and the
                                // device ready, built without hearing from the server.
                                result = new POSServerAnswer[1] { new POSServerAnswer()
                                {
                                    Command= command,
                                    DeviceIsReady=true,
                                    EventType = TraceEventType.Information,
                                    ServerIsOn = true,
                                    Time = DateTime.Now,
                                    Version = GlobalGalviren.GalvirenVersion
                                } };
                                break;
                        }
                    }
                }

                // With waitForAnswer false, SendJob sends and returns null, so answerJob is only
                // read in the waiting case.
                var answerJob = SendJob(job, waitForAnswer);
                if (waitForAnswer)
                {
                    result = answerJob.ServerAnswer;
                }
            }
            catch (TimeoutException ex)
            {
                // The TaskGuid goes into the message text so the timed-out job can be traced in
                // logs.
                var exx = new MessageException(Properties.Resources.MSS_TaskTimeoutException, ex, $"Task: {job.TaskGuid}");
                // GlobalGalviren.RefreshFunction(false) runs before rethrowing a timeout.
                GlobalGalviren.RefreshFunction(false);
                ThrowEx(exx, true);
            }

            return result;
        }

        /// <summary>
        /// Asks the server for its state through a "TestServer" job, waiting up to
        /// WaitingTimeoutForAnswer.
        /// </summary>
        public ServerState TestServer(XmlTask xmlTask)
        {
            if (IsServerConnected == false)
            {
                // ThrowEx always throws, so when not connected no job is sent; handleException is
                // false here, so OutputDevice is not told.
                ThrowEx(new MessageException(Properties.Resources.MSS_ServerNotConnected, new TimeoutException()), false);
            }
            try
            {
                var job = new GalvirenJob
                {
                    CommandName = "TestServer",
                    XmlTask = xmlTask,
                };

                var answer = SendJob(job, true);
                return answer.ServerState;
            }
            catch(TimeoutException ex)
            {
                var exx = new MessageException(Properties.Resources.MSS_TaskTimeoutException, ex);
                GlobalGalviren.RefreshFunction(false);
                ThrowEx(exx, true);
                // Never reached because ThrowEx always throws; the compiler still needs a return
                // path.
                return null;
            }
        }

        /// <summary>
        /// Sends one job to this client's group. When waitForAnswer is true, it blocks until an
        /// answer arrives, the deadline lapses, or the waiting task ends another way. Otherwise it
        /// returns null immediately.
        /// </summary>
        private GalvirenJob SendJob(GalvirenJob job, bool waitForAnswer)
        {
            WaitingTask wt = null;
            if (waitForAnswer)
            {
                wt = new WaitingTask
                {
                    Job = job,
                    Ars = new AutoResetEvent(false),
                };
                // The task is created unstarted so the WaitingTask can be registered before the
                // packet goes out. An answer arriving fast is then already matched.
                wt.Task = new Task(() =>
                {
                    // Deadline = now + timeout. For example, with 40000 ms a send at 12:00:00
                    // waits until 12:00:40 unless a status event extends it.
                    wt.LastUpdateJobState = DateTime.Now.AddMilliseconds(WaitingTimeoutForAnswer);
                    // Re-reads LastUpdateJobState on each pass, so a status event moving it
                    // forward keeps the loop alive.
                    while (DateTime.Now <= wt.LastUpdateJobState)
                    {
                        if (wt.Answered == true) break;
                        // The one-second cap re-checks the deadline even without a signal. Ars.Set
                        // from an answer wakes it at once.
                        wt.Ars.WaitOne(1000);
                    }
                });
                lock (waitingTasksLock)
                {
                    // Dictionary.Add throws on a duplicate TaskGuid, so a job object must not be
                    // sent twice while the first send is still waiting.
                    waitingTasks.Add(job.TaskGuid, wt);
                    lock (PomClient.previousWaitingTaskLock)
                    {
                        // Recorded with the send time so a reply arriving after this call has
                        // given up is recognised rather than treated as unknown.
                        PomClient.previousWaitingTask.Add(job.TaskGuid, DateTime.Now);
                    }
                }
            }

            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Send {job.TaskGuid}", false);
            }
            var packet = this.NewPacket();
            packet.CommandText = "job";
            packet.Data.Add("job", job.SerializeToBase64());
            // Delivered to every connection in the clientKey group.
            PomHubContext.Clients.Group(clientKey).Packet(packet.Serialize());

            if (waitForAnswer)
            {
                wt.Task.Start();
                // Blocks the calling thread for the whole wait; Start must come first or Wait
                // would never return.
                wt.Task.Wait();

                // Needed after a timeout, since only the answer handler removes the entry
                // otherwise. The previousWaitingTask entry is left for a late reply or the
                // sweeper.
                lock (waitingTasksLock)
                {
                    if (waitingTasks.ContainsKey(job.TaskGuid))
                    {
                        waitingTasks.Remove(job.TaskGuid);
                    }
                }

                // Not answered means the deadline passed; InternalException, when set, is
                // preferred over the generic timeout.
                if (wt.Answered == false)
                {
                    if (wt.InternalException != null)
                    {
                        throw wt.InternalException;
                    }
                    throw new TimeoutException(string.Format(Properties.Resources.MSS_ConnectionFailedForTimeout, WaitingTimeoutForAnswer));
                }
                else if (wt.Exception != null)
                {
                    // An answered job that carries an exception is logged with the job and answer,
                    // then rethrown as a MessageException with the same event type.
                    GlobalGalviren.HandleMessage(wt.Exception.EventType, wt.Exception.Message, false, false, wt.Job, wt.Exception, wt.Answer);
                    throw new MessageException(wt.Exception.Message, wt.Exception.EventType);
                }
                return wt.Answer;
            }
            return null;
        }


        /// <summary>
        /// Guid-to-send-time map shared through ClientStorage across instances; always accessed
        /// under previousWaitingTaskLock.
        /// </summary>
        static private Dictionary<string, DateTime> previousWaitingTask { get => ClientStorage.GetItem<Dictionary<string, DateTime>>(nameof(previousWaitingTask), () => new Dictionary<string, DateTime>()); }
        static private object previousWaitingTaskLock { get => ClientStorage.GetItem<object>($"{nameof(PomClient)}.{nameof(previousWaitingTaskLock)}", () => new object()); }

        /// <summary>
        /// Guards waitingTasks, which the sending thread and the hub receive handlers use
        /// concurrently. Code takes previousWaitingTaskLock inside it, never the reverse.
        /// </summary>
        private object waitingTasksLock = new object();
        private Dictionary<string, WaitingTask> waitingTasks = new Dictionary<string, WaitingTask>();
        /// <summary>
        /// Used as both destination group and source key of this client's packets; set from
        /// config.ClientKey in GetNewClient.
        /// </summary>
        private string clientKey = "";

        /// <summary>
        /// If client is connecting with other destination, nothing will be executed.
        /// </summary>
        public void PomHub_ReconnectAllClients(int milisecondToReconnect)
        {
            // Targets the group from GlobalGalviren.Config.ServerClientKey, not this client's own
            // group.
            PomHub_ReconnectAllClientsSync(milisecondToReconnect, GlobalGalviren.Config.ServerClientKey, clientKey);
        }

        /// <summary>
        /// Same as the sync version but run through GlobalGalviren.RunTask; the caller can await
        /// the returned task.
        /// </summary>
        public static Task PomHub_ReconnectAllClients(int milisecondToReconnect, string group, string clientKey = "all")
        {
            return GlobalGalviren.RunTask(() =>
            {
                PomHub_ReconnectAllClientsSync(milisecondToReconnect, group, clientKey);
            });
        }
        /// <summary>
        /// Sends a "reconnect" packet carrying the delay in milliseconds. A null group broadcasts
        /// to every hub connection; otherwise only that group receives it.
        /// </summary>
        public static void PomHub_ReconnectAllClientsSync(int milisecondToReconnect, string group, string clientKey = "all")
        {
            // The packet's destination is always "all"; the SignalR call below decides who
            // actually gets it.
            var packet = NewPacket("all", clientKey);
            packet.CommandText = $"reconnect";
            packet.Data.Add("time-reconnect", milisecondToReconnect.ToString());
            if (group == null)
            {
                PomHubContext.Clients.All.Packet(packet.Serialize());
            }
            else
            {
                PomHubContext.Clients.Group(group).Packet(packet.Serialize());
            }
        }

        /// <summary>
        /// Handles a progress report for a job: it extends that job's deadline, or clears the
        /// remembered entry if nobody waits any more.
        /// </summary>
        public void PomHub_ReceiveStatusEvent(Packet packet)
        {
            var job = GalvirenJob.DeserializeFromBase64(GlobalGalviren.ToStringOrDefault(packet.Data["job-status"]));
            WaitingTask wt = null;
            // A packet that deserializes to null maps to the empty guid, which no waiting job has,
            // so it falls through harmlessly.
            var jobGuid = job == null ? "" : job.TaskGuid;

            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Receive status {jobGuid}", false);
            }

            lock (waitingTasksLock)
            {
                if (waitingTasks.ContainsKey(jobGuid))
                {
                    wt = waitingTasks[jobGuid];
                    // Pushes the deadline a full timeout ahead of now. For example, a status at
                    // 12:00:35 with 40000 ms moves the deadline to 12:01:15.
                    wt.LastUpdateJobState = DateTime.Now.AddMilliseconds(WaitingTimeoutForAnswer);
                }
            }

            // No waiter: if the guid was sent earlier, the waiter already gave up, so the memory
            // entry is dropped.
            if (wt == null)
            {
                lock (PomClient.previousWaitingTaskLock)
                {
                    if (PomClient.previousWaitingTask.ContainsKey(jobGuid))
                    {
                        if (GlobalGalviren.IsDebugMSS)
                        {
                            GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Stav pre túto úlohu už nikto nečakal job:{job.TaskGuid}, packet:{packet.Guid}.", false, false, packet, job);
                        }
                        PomClient.previousWaitingTask.Remove(jobGuid);
                    }
                }
            }
        }


        /// <summary>
        /// Completes a waiting job with the job decoded from the packet's "answer" entry.
        /// </summary>
        public void PomHub_ReceiveAnswerEvent(Packet packet)
        {
            var job = GalvirenJob.DeserializeFromBase64(GlobalGalviren.ToStringOrDefault(packet.Data["answer"]));
            WaitingTask wt = null;
            var jobGuid = job == null ? "" : job.TaskGuid;

            if (GlobalGalviren.IsDebugMSS)
            {
                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Receive {jobGuid}", false);
            }

            lock (waitingTasksLock)
            {
                if (waitingTasks.ContainsKey(jobGuid))
                {
                    wt = waitingTasks[jobGuid];
                    // Removed under the lock, so a duplicate answer for the same guid finds no
                    // waiter and is ignored.
                    waitingTasks.Remove(jobGuid);
                    lock (PomClient.previousWaitingTaskLock)
                    {
                        if (PomClient.previousWaitingTask.ContainsKey(jobGuid))
                        {
                            PomClient.previousWaitingTask.Remove(jobGuid);
                        }
                    }
                }
            }
            // A late answer for a job whose waiter timed out is only logged in debug mode and
            // dropped.
            if (wt == null)
            {
                lock (PomClient.previousWaitingTaskLock)
                {
                    if (PomClient.previousWaitingTask.ContainsKey(jobGuid))
                    {
                        if (GlobalGalviren.IsDebugMSS)
                        {
                            GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Na odpoveď pre úlohu už nikto nečakal job:{job.TaskGuid}, packet:{packet.Guid}.", false, false, packet, job);
                        }
                        PomClient.previousWaitingTask.Remove(jobGuid);
                    }
                }
                return;
            }
            // Answer and AnswerPacket are written before Answered and the Set call, so the waiter
            // never sees Answered true without the answer.
            wt.Answer = job;
            wt.AnswerPacket = packet;
            wt.Answered = true;
            wt.Ars.Set();
        }

        /// <summary>
        /// For hub method causes visible "Unknown Packet" message
        /// </summary>
        public void SetDevicesSates(Packet packet)
        {
            try
            {
                // Accepts status only when addressed to this client's key or to the configured
                // PomAccessToken group; anything else is logged and skipped.
                if (packet.DestinationGroups.Contains(clientKey) == false && (packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken) == false))
                {
                    //toto sa nesmie nikdy stat, inak mam problem s tym, ze rovnake server instance pripajam na viac ako dva terminaly
                    //a to tu neriesim
                    GlobalGalviren.HandleMessage(TraceEventType.Information, $"Receive job not for client but for... ", false);
                    return;
                }
                // The "status" entry holds a serialized job whose ServerState is forwarded to the
                // driver's POS client.
                var job = GalvirenJob.DeserializeFromBase64(packet.Data["status"].ToString());
                var state = job.ServerState;
                Driver.POSClient.SetDevicesSates(state);
                var codes = Driver.ServerDeviceCodes;
            }
            catch (Exception ex)
            {
                // Failures are logged with the packet and not rethrown, so a bad status packet
                // does not escape the hub call.
                GlobalGalviren.HandleException(ex, false, packet);
            }
        }

        /// <summary>
        /// Factory: rejects a null config, then copies timeout and client key from it. The timeout
        /// passes through the 30 s floor on first read.
        /// </summary>
        public static PomClient GetNewClient(bool openImmediate, Drivers.POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver)
        {
            if (config == null) throw new MessageException(Galviren.Properties.Resources.MSS_ConnectionSetupIssue);

            var communicator = new PomClient
            {
                OutputDevice = outputDevice,
                Driver = driver,
                WaitingTimeoutForAnswer = config.MirovikClientAnswerTimeoutMs,
                clientKey = config.ClientKey,
            };
            communicator.Initialize();
            return communicator;
        }

        private void Initialize()
        {
        }


        /// <summary>
        /// Always throws: ex itself or a wrapper, optionally reported to OutputDevice first. If the
        /// message holds text between a pair of "|**| " markers, only that inner text becomes the
        /// new message, with ex kept as inner exception.
        /// </summary>
        internal void ThrowEx(Exception ex, bool handleException = true)
        {
            if (ex != null)
            {
                if (ex.Message.IndexOf("|**| ") >= 0)
                {
                    // For example, "Error|**| Printer offline|**| details" yields the message
                    // "Printer offline".
                    ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length,
                         ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
                }
            }
            try
            {
                // Errors from the output handler are swallowed so the intended exception is still
                // the one thrown.
                if (handleException)
                {
                    OutputDevice.HandleException(ex, false);
                }
            }
            catch (Exception)
            {
            }

            throw ex;
        }

        /// <summary>
        /// Packets from an instance are addressed to, and sourced from, this client's own key.
        /// </summary>
        private Packet NewPacket()
        {
            return NewPacket(clientKey, clientKey);
        }

        /// <summary>
        /// Builds an empty packet with a fresh guid and creation time; destination and source keys
        /// are trimmed through TrimOrDefault.
        /// </summary>
        private static Packet NewPacket(string destinationGroup, string clientKey)
        {
            var packet = new Packet
            {
                Guid = System.Guid.NewGuid().ToString(),
                DestinationGroups = new List<string> { GlobalGalviren.TrimOrDefault(destinationGroup) },
                Data = new Dictionary<string, object>(),
                StateValues = new Dictionary<string, object>(),
                CommandText = "",
                CreationTime = DateTime.Now,
                SourceClientKey = GlobalGalviren.TrimOrDefault(clientKey),
                ClientAppType = 11000,
                ClientVersion = GlobalGalviren.GalvirenVersion,
            };
            return packet;
        }

        /// <summary>
        /// Deprecated, use PomHub_ReconnectAllClients(int milisecondToReconnect)
        /// </summary>
        public void ReconnectAllClients(int milisecondToReconnect)
        {
                // Binds to the instance overload, the only one callable with a single argument, so
                // it runs synchronously against the ServerClientKey group.
                PomHub_ReconnectAllClients(milisecondToReconnect);
        }
    }
}
