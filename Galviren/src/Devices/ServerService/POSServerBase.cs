/*
 * Runs server-side job and cancel requests, turns their results into CommServerAnswer arrays, and
 * reports device state. JobExecute checks the job queue by Guid for an already processed or
 * in-progress job, enqueues the job, then runs it through GlobalGalviren.ServerManager under the
 * shared lockComm. The answers collected on the returned Bill are converted by
 * BillAnswerToCommServerAnswer. A MessageException becomes an answer, while other exceptions are
 * rethrown wrapped by ThrowEx. TestServerDevice takes the same lock when checkState is true, so a
 * device test cannot run alongside a job.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Tools;

// Hlavni trida pro zpracovani pozadavku na Server



namespace Galviren.Devices.ServerService
{
   /// <summary>
   /// Hlavni trida pro zpracovani pozadavku na Server
   /// </summary>
   [System.Runtime.InteropServices.ComVisible(false)]
   public class POSServerBase
   {
      /// <summary>
      /// For OCX component
      /// </summary>
      public static bool UseJSON = true;

      #region XmlProperties
      /// <summary>
      /// Lock object read from Galviren.Core.ClientStorage under a fixed key, with a factory
      /// delegate that supplies a new object when the store has none; JobExecute and
      /// TestServerDevice lock on it.
      /// </summary>
      static object lockComm
      {
         get
         {
            return Galviren.Core.ClientStorage.GetItem<object>("POSServerBase.lockComm", new System.Func<object>(delegate
            {
               return new object();
            }));
         }
      }
      #endregion XmlProperties

      /// <summary>
      /// Oznaceni obsahu vyjimky v odpovedi Serveru
      /// </summary>
      public const string MesssageTag = "|**| ";

      #region JOB

      /// <summary>
      /// Zpracovani vstupniho JOBu na Serveru a vraceni vysledku
      /// </summary>
      public static CommServerAnswer[] JobExecute(GalvirenJobData jobData, System.Action<GalvirenJobData, bool> jobStatus = null, bool waitAnswer = false)
      {
         Bill retBill;
         // Defaults to true so the finally block dequeues the Guid; it is cleared only when the
         // server returns no Bill.
         bool removeDequeueJob = true;
         try
         {
            GlobalGalviren.ServerManager.LogAction(string.Format(Galviren.Properties.Resources.JobRecievedInProgressServer, jobData.Guid, GlobalGalviren.ServerManager.JobQueue.QueueLength));

            // pokud byl jiz tento job pozadavek zpracovan, pouze oznamuji a ignoruji
            if (GlobalGalviren.ServerManager.JobQueue.IsDequeueJob(jobData.Guid))
            {
               GlobalGalviren.ServerManager.LogAction(string.Format(Galviren.Properties.Resources.JobRecievedWasProcessedServer, jobData.Guid, GlobalGalviren.ServerManager.JobQueue.QueueLength));

               return waitAnswer
                  ? GlobalGalviren.ServerManager.JobQueue.GetDequeueItem(jobData.Guid) is GalvirenJobData sjd
                        ? BillAnswerToCommServerAnswer(sjd.Bill)
                        : CreateCommServerAnswer(new MessageException(Galviren.Properties.Resources.JobRecievedWasProcessedServer, TraceEventType.Information)) 
                  : null;
            }

            // pokud se tyto data nemohou zpracovat v queue (uz jsou jiz zpracovavany) - nechavam dokonceni
            if (!GlobalGalviren.ServerManager.JobQueue.Enqueue(jobData, jobData.Guid, jobStatus))
            {
               GlobalGalviren.ServerManager.LogAction(string.Format(Galviren.Properties.Resources.JobRecievedIsProcessingServer, jobData.Guid, GlobalGalviren.ServerManager.JobQueue.QueueLength));
               return waitAnswer
                  ? CreateCommServerAnswer(new MessageException(Galviren.Properties.Resources.JobRecievedIsProcessingServer, TraceEventType.Information)) 
                  : null;
            }

            // Serializes job execution with other jobs and with device tests that check state.
            lock (lockComm)
            {
               try
               {
                  AnswerCollection answers = new AnswerCollection();
                  retBill = GlobalGalviren.ServerManager.JobExecute(jobData, waitAnswer);

                  // A null Bill keeps the Guid in the queue so the job is dispatched again, and
                  // the caller gets null.
                  if (retBill == null)
                  {
                     removeDequeueJob = false;
                     return null;
                  }

                  return BillAnswerToCommServerAnswer(retBill);
               }
               catch (MessageException e)
               {
                  // The MessageException is also recorded as an Answer on the bill if the bill
                  // asks for answers; any failure while adding it is swallowed so the original
                  // exception still becomes the returned answer.
                  try
                  {
                     if (jobData.Bill.ReturnAnswer)
                        jobData.Bill.ReturnedAnswerCollection.Add(CreateAnswerFromEx(e, jobData.Command.GetValueOrDefault()), true);
                  }
                  catch (System.Exception) { /* v této metodě staví stack - nemůže dále přijít o vyjimku zde dole hodit ThrowEx */ }
                  return CreateCommServerAnswer(e);
               }
               catch (System.Exception ex)
               {
                  // ThrowEx always throws for a non-null exception, so this return only satisfies
                  // the compiler.
                  ThrowEx(ex);
                  return null;
               }
            }
         }
         finally
         {
            if (removeDequeueJob) // pokud Server crash - neproběhlo Yes tak naopak chci, aby se to dávkovalo znovu
               GlobalGalviren.ServerManager.JobQueue.Dequeue(jobData.Guid);
         }
      }
      #endregion JOB

      #region CANCEL

      /// <summary>
      /// Zpracovani pozadavku na cancel
      /// </summary>
      public static CommServerAnswer[] JobCancel(GalvirenJobData jobData, bool waitAnswer = false)
      {
         // A null jobData also lands here, because jobData?.Command is then null and not equal to
         // JobCancel.
         if (jobData?.Command != Command.JobCancel) return waitAnswer
            ? CreateCommServerAnswer(new MessageException(Galviren.Properties.Resources.JobCancelCommandNotFound, TraceEventType.Error))
            : null; // pouze pozadavky s prikazem JOB.CANCEL

         try
         {
            AnswerCollection answers = new AnswerCollection();
            
            // Success and failure are both logged; when waitAnswer is false the method falls
            // through to the final null return.
            if (GlobalGalviren.ServerManager.JobCancel(jobData, waitAnswer))
            {
               GlobalGalviren.ServerManager.LogAction(string.Format(Galviren.Properties.Resources.JobCancelSuccessLog, jobData.Guid));
               if (waitAnswer) return CreateCommServerAnswer(new MessageException(Galviren.Properties.Resources.JobCancelSuccess, TraceEventType.Information));
            }
            else
            {
               GlobalGalviren.ServerManager.LogAction(string.Format(Galviren.Properties.Resources.JobCancelFailedLog, jobData.Guid));
               if (waitAnswer) return CreateCommServerAnswer(new MessageException(Galviren.Properties.Resources.JobCancelFailed, TraceEventType.Warning));
            }
         }
         catch (MessageException e)
         {
            // Same handling as in JobExecute: record the error on the bill when answers are
            // wanted, and ignore failures while doing so.
            try
            {
               if (jobData.Bill.ReturnAnswer)
                  jobData.Bill.ReturnedAnswerCollection.Add(CreateAnswerFromEx(e, jobData.Command.GetValueOrDefault()), true);
            }
            catch (System.Exception) { /* v této metodě staví stack - nemůže dále přijít o vyjimku zde dole hodit ThrowEx */ }
            return CreateCommServerAnswer(e);
         }
         catch (System.Exception ex)
         {
            ThrowEx(ex);
            return null;
         }

         // Reached only when waitAnswer is false and no exception occurred.
         return null;
      }
      #endregion CANCEL
      #region CommonMethods

      private static Answer CreateAnswerFromEx(MessageException ex, Command command)
      {
         return new Answer(command, ex.Message);
      }


      /// <summary>
      /// Wraps one exception into a single-element array, copying its event types and message.
      /// </summary>
      public static CommServerAnswer[] CreateCommServerAnswer(MessageException ex)
      {
         return new List<CommServerAnswer> { new CommServerAnswer { EventType = ex.EventType, EventTypeApp = ex.EventTypeApp, Message = ex.Message } }.ToArray();
      }

      /// <summary>
      /// Prevedeni vystupu z Serveru (ret Bill) do vyjmenovane kolekce jednotlivych odpovedi
      /// </summary>
      public static CommServerAnswer[] BillAnswerToCommServerAnswer(Bill retBill)
      {
         // A null Bill yields an empty array. Otherwise each Answer is converted in JSON or plain
         // form depending on the static UseJSON flag.
         AnswerCollection answerCollection = retBill?.ReturnedAnswerCollection;
         List<CommServerAnswer> commServerAnswers = new();
         if (answerCollection is not null)
         {
            foreach (Answer answer in answerCollection)
            {
               if (UseJSON)
                  commServerAnswers.Add(CommServerAnswer.FromOdpovedToJson(answer, retBill));
               else
               {
                  commServerAnswers.Add(CommServerAnswer.FromOdpoved(answer, retBill));
               }
            }
         }

         // A positive NewBillNo adds one more entry carrying the number as text, e.g. two answers
         // and NewBillNo 57 give three entries, the last with BillNoStr "57".
         if (retBill is not null && retBill.NewBillNo > 0)
            commServerAnswers.Add(new CommServerAnswer { Command = Command.GetLastBillNo, BillNoStr = retBill.NewBillNo.ToString() });

         return commServerAnswers.ToArray();
      }
      #endregion

      #region ReadingStateFromDevices

      public static ServerState TestServerDevice(GalvirenJobData jobData, bool checkState = true)
         => TestServerDevice(jobData, checkState, true);
      /// <summary>
      /// The lock is taken only when checkState is true, since only then is the device actively
      /// tested; a plain state read runs without it.
      /// </summary>
      public static ServerState TestServerDevice(GalvirenJobData jobData, bool checkState, bool includeServerClients)
      {
         if (checkState)
            lock (lockComm)
               return TestServerDeviceCore(jobData, checkState, includeServerClients);
         return TestServerDeviceCore(jobData, checkState, includeServerClients);
      }
      static ServerState TestServerDeviceCore(GalvirenJobData jobData, bool checkState, bool includeServerClients)
      {
         // deviceCode stays null when jobData, its Bill or the Bill's DeviceInfo is null.
         string deviceCode = null;
         Bill bill = null;

         if (jobData is not null)
         {
            bill = jobData.Bill;
            if (bill is not null && bill.DeviceInfo is not null)
               deviceCode = bill.DeviceInfo.Code;
         }

         ProcessingData.OutputDevice activeDeviceInstance = null; 
         ServerState serverState = new(GlobalGalviren.GalvirenShortVersion);

         // If the device lookup throws, activeDeviceInstance is still null and the exception
         // message is stored as an error state; if TestDeviceReady throws, the device's own state
         // copy is reported instead.
         try
         {
            activeDeviceInstance = GlobalGalviren.GetOutputDeviceByCode(deviceCode, true, bill);
            serverState.DeviceType = activeDeviceInstance.ConfigDevice.DeviceType;
            if (checkState)
               activeDeviceInstance.TestDeviceReady(false);
            serverState.SetDeviceState4Xml(activeDeviceInstance.DeviceState.Copy());
         }
         catch (System.Exception ex)
         {
            if (activeDeviceInstance is not null)
               serverState.SetDeviceState4Xml(activeDeviceInstance.DeviceState.Copy());
            else
            {
               DeviceState4 deviceState = serverState.GetDeviceState4() ?? new DeviceState4();
               deviceState.SetState(ex.Message, TraceEventType.Error, false, false);
               serverState.SetDeviceState4Xml(deviceState);
            }
         }

         try
         {
            // includeServerClients chooses between copies of every output device's state and only
            // this server's own devices; an exception here is passed to HandleException, and
            // serverState is still returned with the main device state set.
            serverState.SetDevicesStates4Xml(includeServerClients
               ? GlobalGalviren.OutputDevices.Select(x => x.DeviceState.Copy()).ToList()
               : GlobalGalviren.GetOwnDevicesStates());
         }
         catch (System.Exception ex)
         {
            GlobalGalviren.HandleException(ex);
         }

         return serverState;
      }


      #endregion

      #region PomocneMetody
      /// <summary>
      /// Pretypovani exceptionu a jeho vyhozeni
      /// </summary>
      static void ThrowEx(System.Exception ex)
      {
         // A null exception returns without throwing anything.
         if (ex is null) return;

         throw new MessageException(string.Format("{1}{0}{1}", ex.Message, MesssageTag), ex);
      }

      #endregion PomocneMetody
   }
}
