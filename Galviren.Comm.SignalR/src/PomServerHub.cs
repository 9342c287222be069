/*
 * Runs a SignalR link to a remote server hub named "PomHub", sending and receiving serialized
 * Packet objects through a single "Packet" hub method. Initialize builds the HubConnection, adds
 * the headers and wires the incoming "Packet" and "Ping" callbacks. Incoming data is deserialized
 * on the thread pool and dispatched by CommandText to handlers that run jobs, restart or stop the
 * server, or raise events. Outgoing messages are all built by NewPacket and sent fire-and-forget
 * through InvokeSendPacket. Dispose sends a "disconnect" packet, tears the connection down and
 * clears it, so Initialize can be called again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNet.SignalR.Client;

using Galviren.Devices.ServerService;
using Galviren.ProcessingData;
using Galviren.Properties;

namespace Galviren.Comm.SignalR
{
  /// <summary>
  /// Holds one hub connection at a time in TransportProvider and HubProxy; most send methods do
  /// nothing while HubProxy is null, that is before Initialize in server mode or after Dispose.
  /// </summary>
  public class PomServerHub
  {
    #region poms client
    /// <summary>
    /// Set from the access token in Initialize; used as the default destination group of new
    /// packets and as their SourceClientKey, and incoming jobs and answers are accepted when their
    /// destination groups contain it.
    /// </summary>
    public string ClientKey { get; set; }

    internal HubConnection TransportProvider { get; private set; } = null;

    internal IHubProxy HubProxy { get; set; } = null;

    public bool IsServer { get; set; } = false;

    public bool IsLisening
    {
      get
      {
        // True for Connected, Connecting and Reconnecting, so a link that is still coming up or
        // retrying counts as listening; false when there is no connection or it is Disconnected.
        return (TransportProvider != null) && ((TransportProvider.State == ConnectionState.Connected) || (TransportProvider.State == ConnectionState.Connecting) || (TransportProvider.State == ConnectionState.Reconnecting));
      }
    }


    public bool IsConnected
    {
      get
      {
        // Unlike IsLisening, this is only true for a fully established connection.
        return (TransportProvider != null) && (TransportProvider.State == ConnectionState.Connected);
      }
    }

    public bool IsDisconnected
    {
      get
      {
        // False when TransportProvider is null, so a hub that was never initialized or was
        // disposed is neither connected nor disconnected by these properties.
        return (TransportProvider != null) && (TransportProvider.State == ConnectionState.Disconnected);
      }
    }

    /// <summary>
    /// Time of the last device test that found the device ready to sale; SendDevicesStatus uses it
    /// to skip full checks for five minutes.
    /// </summary>
    DateTime lastTestDevices = DateTime.MinValue;

    /// <summary>
    /// Tears down the connection in two stages: a graceful "disconnect" notice while still
    /// connected, then an unconditional dispose and reset so the object returns to its
    /// uninitialized state.
    /// </summary>
    public void Dispose()
    {
      if ((TransportProvider != null) && (TransportProvider.State == ConnectionState.Connected))
      {
        // The connection and proxy are captured in locals so the background task works on these
        // objects even while the properties are changed later.
        HubConnection tp = TransportProvider;
        IHubProxy hp = this.HubProxy;

        Stopwatch sw = new Stopwatch();
        sw.Start();
        // The disconnect packet and the dispose run on a pool thread and are waited for here;
        // failures in either are swallowed so shutdown always continues.
        Task.Run(() =>
        {
          try
          {
            if (tp.State == ConnectionState.Connected)
            {
              Packet p = NewPacket();
              p.CommandText = "disconnect";
              hp.Invoke("Packet", p.Serialize()).Wait();
            }
          }
          catch (Exception /*ex*/) { }

          try
          {
            tp.Dispose();
          }
          catch (Exception /*ex*/) { }
        }).Wait();

        TransportProvider?.Stop();

        sw.Stop();
        if (GlobalGalviren.IsDebugMode)
          GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Trvanie dispose Dispose SignalR komunikacie {sw.ElapsedMilliseconds}ms", false, false, PomServer.DeviceCode);
      }

      // Runs in every case, also when the connection was not connected, so TransportProvider and
      // HubProxy are always null afterwards.
      TransportProvider?.Dispose();
      TransportProvider = null;
      HubProxy = null;
      // Removing a handler that was never added does nothing, so this is harmless in client mode
      // where Initialize did not subscribe.
      GlobalGalviren.GalvirenEvents.OutputDeviceChangeState -= GalvirenEvents_OutputDeviceChangeState;
    }

    /// <param name="appIdent">Hlavicka, ak je null = vôbec sa nepridava</param>
    public void Initialize(bool isServer, string accessToken, int? reconnectIntervalMiliseconds, string serverUrl, string appIdent = null)
    {
      // Only server mode builds a connection; with isServer false the method just records the flag
      // and leaves TransportProvider null.
      IsServer = isServer;

      if (IsServer)
      {
        // A second call while a connection exists throws; Dispose sets TransportProvider to null,
        // which allows initializing again.
        if (TransportProvider != null)
          throw new Exception("Calling initialization is not allowed twice or more times.");

        if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out Uri uri))
          throw new Exception(Resources.MSS_URLInvalidConfig);

        if (!uri.OriginalString.Contains("signalr"))
          uri = new Uri((GlobalGalviren.IsDebugMode ? uri.Scheme : Uri.UriSchemeHttps) + Uri.SchemeDelimiter + uri.DnsSafeHost + (uri.Port == 80 ? "" : ":" + uri.Port) + "/signalr");

        TransportProvider = new HubConnection(uri.AbsoluteUri);
        TransportProvider.TransportConnectTimeout = TimeSpan.FromMilliseconds(GlobalGalviren.Config.PomServerTransportTimeout);

        if (!string.IsNullOrEmpty(accessToken))
        {
          this.ClientKey = accessToken;
          // The token is trimmed and escaped together with its prefix, so an access token " abc "
          // is sent as "key%3Dabc".
          TransportProvider.Headers.Add("POS-Authorization", Uri.EscapeDataString("key=" + accessToken.Trim()));
        }

        if (!string.IsNullOrEmpty(GlobalGalviren.Config.ServerClientKey))
          TransportProvider.Headers.Add("POS-InstanceID", Uri.EscapeDataString(GlobalGalviren.Config.ServerClientKey.Trim()));

        // Carries the final hub URL, after any rebuilding above.
        TransportProvider.Headers.Add("POS-Origin", uri.AbsoluteUri);

        if (!string.IsNullOrEmpty(appIdent))
          TransportProvider.Headers.Add("POS.AppIdent", appIdent);

        HubProxy = TransportProvider.CreateHubProxy("PomHub");

        // Both handlers must be registered on the proxy here, before the connection is started
        // elsewhere, for the server's calls to reach this object.
        HubProxy.On<string>("Packet", (packetData) =>
        {
          ReceivePacket(packetData);
        });

        HubProxy.On("Ping", () =>
        {
          Ping();
        });

        // Device state changes are pushed to the server only when a server-mode connection was set
        // up.
        GlobalGalviren.GalvirenEvents.OutputDeviceChangeState += GalvirenEvents_OutputDeviceChangeState;
      }
    }

    void Ping()
    {
      GlobalGalviren.ServerManager.LogAction($"Ping from server recieved.", PomServer.DeviceCode);
    }

    /// <summary>
    /// Returns at once and does the work on the thread pool so the SignalR callback is not blocked;
    /// a packet that fails to deserialize is reported together with its raw text.
    /// </summary>
    private void ReceivePacket(string packetData)
    {
      Task.Run(() =>
      {
        try
        {
          Packet p = Packet.Deserialize(packetData);
          if (p == null)
            throw new Exception("Packet data hasn't valid format.");

          ReceivePacket(p);
        }
        catch (Exception ex)
        {
          GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packetData);
          return;
        }
      });
    }

    /// <summary>
    /// Dispatches on CommandText; exceptions from any handler are reported with the packet and do
    /// not propagate to the caller.
    /// </summary>
    private void ReceivePacket(Packet packet)
    {
      try
      {
        if (packet == null)
          throw new Exception("Packet data hasn't valid format.");

        switch (packet.CommandText)
        {
          case "disconnect":
            ReceiveDisconnect(packet);
            break;
          case "reconnect":
            ReceiveReconnect(packet);
            break;
          case "answer":
            ReceiveAnswer(packet);
            break;
          case "mss-exception":
            ReceiveException(packet);
            break;
          case "job":
            ReceiveJob(packet);
            break;
          // A cancel is handled by the same routine as a job; the CommandName inside the
          // serialized job picks JobCancel there.
          case "job-cancel":
            ReceiveJob(packet);
            break;
          // state-info and galviren-exception are accepted and ignored, so they never reach the
          // unknown-job handlers.
          case "state-info":
            break;
          case "galviren-exception":
            break;
          // Any other command text, for example one this hub sends itself such as "status", is
          // passed to the registered UnknownJobReceiveHandler list.
          default:
            ReceiveUnknownJob(packet);
            break;
        }
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
        return;
      }
    }

    /// <summary>
    /// Serializes on the calling thread but sends on the thread pool without waiting, so callers
    /// never see send failures; these are only logged as warnings.
    /// </summary>
    internal void InvokeSendPacket(Packet packet)
    {
      if (this.HubProxy == null)
        return;

      string data = packet.Serialize();

      if (GlobalGalviren.IsDebugMSS)
        GlobalGalviren.HandleMessage(TraceEventType.Information, "Data to send lenght " + data.Length, false, false, PomServer.DeviceCode);

      Task.Run(async () =>
      {
        try
        {
          // HubProxy is read again inside the task, so a Dispose that ran in the meantime makes
          // the send a no-op.
          var tt = HubProxy?.Invoke("Packet", data);
          if (tt != null)
            await tt;
        }
        catch (Exception ex)
        {
          GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Nepodarilo sa odoslat udaje na server. Spojenie nie je aktívne ({ex.Message})", false, false, PomServer.DeviceCode);
        }
      });
    }

    /// <summary>
    /// The returned task is not awaited, so only exceptions thrown by the Invoke call itself reach
    /// the catch below.
    /// </summary>
    public void InvokePing()
    {
      if (this.HubProxy == null)
        return;

      try
      {
        HubProxy.Invoke("Ping");
      }
      catch
      {
        GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Nepodarilo sa odoslat udaje na server. Spojenie nie je aktívne", false, false, PomServer.DeviceCode);
      }
    }


    #region POMS client

    public class ClientRegistrationSucessfullEventArgs
    {
      public string NewDestinationGroup { get; set; }
    }

    public delegate void ClientRegistrationSucessfullEventHandler(object sender, ClientRegistrationSucessfullEventArgs e);
    public event ClientRegistrationSucessfullEventHandler ClientRegistrationSucessfullEvent;

    public delegate void ReceiveAnswerEventHandler(Packet packet, GalvirenJob job, GalvirenException ex);
    public event ReceiveAnswerEventHandler ReceiveAnswerEvent;

    /// <summary>
    /// Raises ReceiveAnswerEvent with the job decoded from the "answer" entry and no exception.
    /// </summary>
    private void ReceiveAnswer(Packet packet)
    {
      try
      {
        // A packet is accepted when its destination groups contain either this client's key or the
        // configured PomAccessToken; anything else is dropped.
        if (!packet.DestinationGroups.Contains(this.ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
        {
          //nie je to pre nás kto iný zrejme to použil
          if (GlobalGalviren.IsDebugMSS)
            GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + ToolsLocal.Join(packet.DestinationGroups, ","), false, false, PomServer.DeviceCode);
          return;
        }

        // Packet.Data is treated as a string-keyed dictionary; a missing "answer" key throws and
        // is reported by the catch below.
        GalvirenJob galvirenJob = GalvirenJob.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["answer"].ToStringOrDefault());

        ReceiveAnswerEvent?.Invoke(packet: packet, job: galvirenJob, ex: null);
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
      }
    }

    private void ReceiveReconnect(Packet packet)
    {
      try
      {
        GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.Pom_Reconnect, false, false, PomServer.DeviceCode);
        //balicek obsahovat bude povinne sucast time-reconnekt a nepovinne reload-config
        int time = 10000;
        // time-reconnect is in milliseconds; a missing key, a null Data or a non-integer value all
        // fall back to 10000.
        try
        {
          if (!int.TryParse(((Dictionary<string, object>)packet.Data)["time-reconnect"].ToStringOrDefault(), out time))
            time = 10000;
        }
        catch (Exception) { time = 10000; }

        bool reload = false;
        try
        {
          // reload-config is optional; when absent or not a valid boolean, reload stays false.
          if (((Dictionary<string, object>)packet.Data) != null && ((Dictionary<string, object>)packet.Data).ContainsKey("reload-config"))
          {
            if (!bool.TryParse(((Dictionary<string, object>)packet.Data)["reload-config"].ToStringOrDefault(), out reload))
              reload = false;
          }
        }
        catch (Exception) { reload = false; }

        // The raw time-reconnect text is kept only for the log line, which shows "<chyba>" when it
        // could not be read.
        string timeWithoutParse = null;
        try { timeWithoutParse = ((Dictionary<string, object>)packet.Data)?["time-reconnect"].ToStringOrDefault(); } catch (Exception) { }

        // The message shows whole seconds by integer division, so 2500 ms is reported as 2.
        GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format(Resources.Pom_ReconnectCas, (time / 1000).ToString()) + " [time-reconnect=" + (timeWithoutParse ?? "<chyba>") + "]", false, false, PomServer.DeviceCode);

        // With reload the server is stopped now and restarted with refreshed configuration after
        // the delay on a background task; without it the cloud server restart is left to
        // RestartCloudServer with the same delay.
        if (reload)
        {
          GlobalGalviren.ServerManager.StopServer(false);

          Task.Run(async () =>
          {
            try
            {
              await Task.Delay(time);

              GlobalGalviren.ServerManager.StartServer(refreshConfiguration: true);
            }
            catch (Exception ex)
            {
              GlobalGalviren.HandleException(CommClientType.PomServer, ex, false);
            }
          });
        }
        else
          GlobalGalviren.ServerManager.RestartCloudServer(time);
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
      }
    }

    /// <summary>
    /// Stops the server and logs why, taking the reason from a serialized "galviren-exception"
    /// entry or, failing that, from the "text" entry.
    /// </summary>
    private void ReceiveDisconnect(Packet packet)
    {
      try
      {
        string strInfo;
        try
        {
          // If Data is not a dictionary or has no "text" key, the message falls back to the
          // generic unknown-disconnect resource.
          strInfo = ((Dictionary<string, object>)packet.Data)["text"] as string;
        }
        catch { strInfo = Resources.MSS_UnknowDisconnected; }

        GalvirenException dataEx;
        try
        {
          dataEx = GalvirenException.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["galviren-exception"].ToStringOrDefault()) as GalvirenException;
        }
        catch  { dataEx = null; }

        // A deserialized exception takes precedence; the text only becomes an Error-level
        // exception when none could be read.
        if ((strInfo != null) && (dataEx == null))
          dataEx = new GalvirenException() { EventType = TraceEventType.Error, Message = strInfo };

        // The server is stopped before the message is logged, and the message keeps the event type
        // of the received exception.
        GlobalGalviren.ServerManager.StopServer(true);
        GlobalGalviren.HandleMessage(dataEx.EventType, dataEx.Message, false, false, PomServer.DeviceCode, packet);
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
      }
    }

    /// <summary>
    /// Handles an error reply from the server for a job this client sent, using the same
    /// destination check as answers.
    /// </summary>
    private void ReceiveException(Packet packet)
    {
      try
      {
        if (!packet.DestinationGroups.Contains(this.ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
        {
          //nie je to pre nás kto iný zrejme to použil
          if (GlobalGalviren.IsDebugMSS)
            GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + ToolsLocal.Join(packet.DestinationGroups, ","), false, false, PomServer.DeviceCode);
          return;
        }

        GalvirenJob galvirenJob = GalvirenJob.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["job"].ToStringOrDefault());
        GalvirenException exception = GalvirenException.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["galviren-exception"].ToStringOrDefault());

        // With no job and no TaskGuid the error is not tied to a request and is only logged;
        // otherwise listeners get it through ReceiveAnswerEvent together with the job, which may
        // be null.
        if ((galvirenJob == null) && string.IsNullOrEmpty(exception.TaskGuid))
          GlobalGalviren.HandleMessage(exception.EventType, exception.Message, false, false, PomServer.DeviceCode, packet);
        else
          ReceiveAnswerEvent?.Invoke(packet: packet, job: galvirenJob, ex: exception);
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
      }
    }

    /// <summary>
    /// Runs a job requested by another client and replies to that client's SourceClientKey with an
    /// answer or, on failure, a galviren-exception packet.
    /// </summary>
    private void ReceiveJob(Packet packet)
    {
      try
      {
        if (!packet.DestinationGroups.Contains(this.ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
        {
          //nie je to pre nás kto iný zrejme to použil
          GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + ToolsLocal.Join(packet.DestinationGroups, ","), false, false, PomServer.DeviceCode);
          return;
        }

        GalvirenJob serverGalvirenJob = GalvirenJob.DeserializeFromBase64(((Dictionary<string, object>)packet.Data)["job"].ToString());
        // The reply carries only the TaskGuid of the request plus the result filled in below.
        GalvirenJob localGalvirenJob = new GalvirenJob { TaskGuid = serverGalvirenJob.TaskGuid };

        try
        {
          bool canShowAnswer = true;
          try
          {
            if (serverGalvirenJob.CommandName == "SendXml" || serverGalvirenJob.CommandName == "JobExecute")
            {
              var kelpTask = serverGalvirenJob.JobData;
              if (kelpTask != null)
              {
                kelpTask.SourceServerType = CommServerType.PomServer;

                // For asynchronous sale and copy-print tasks no answer is sent at the end; the
                // only answer is the one the status callback sends when isDone is true.
                if (kelpTask.IsAsync && (kelpTask.Command != null) && ((kelpTask.Command == Command.Sale) || (kelpTask.Command == Command.PrintCopyBill) || (kelpTask.Command == Command.PrintCopyDocument)))
                  canShowAnswer = false;
              }

              // The callback lets the executor report progress and completion back to the
              // requesting client while the job runs.
              localGalvirenJob.ServerAnswer = POSServerBase.JobExecute(kelpTask, (doc, isDone) =>
              {
                SendTaskStatus(doc, isDone, packet.SourceClientKey);
              });

              // A null result means there is nothing to reply with, so the final answer is
              // suppressed.
              if (localGalvirenJob.ServerAnswer == null) canShowAnswer = false;

            }
            else if (serverGalvirenJob.CommandName == "JobCancel")
            {
              var kelpTask = serverGalvirenJob.JobData;
              if (kelpTask != null)
              {
                kelpTask.SourceServerType = CommServerType.PomServer;
              }

              localGalvirenJob.ServerAnswer = POSServerBase.JobCancel(kelpTask);
              if (localGalvirenJob.ServerAnswer == null) canShowAnswer = false;
            }
            else if (serverGalvirenJob.CommandName == "TestServer")
            {
              var kelpTask = serverGalvirenJob.JobData;
              if (kelpTask != null)
              {
                kelpTask.SourceServerType = CommServerType.PomServer;
              }

              // TestServer and GetServerAppVersion reply with a ServerState instead of a
              // ServerAnswer and always send an answer.
              localGalvirenJob.ServerState = POSServerBase.TestServerDevice(kelpTask);
            }
            else if (serverGalvirenJob.CommandName == "GetServerAppVersion")
            {
              localGalvirenJob.ServerState = new ServerState(GlobalGalviren.GalvirenShortVersion)
              {
                DeviceType = DeviceType.None,
                ServerVersion = GlobalGalviren.GalvirenVersion
              };
            }
            else
              throw new Exception($"Unknown command name {serverGalvirenJob.CommandName}.");
          }
          catch (Exception ex)
          {
            // Any failure, including an unknown command name, is reported locally and sent back to
            // the requester with the job's TaskGuid, and no answer follows.
            GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
            SendException(packet.SourceClientKey, serverGalvirenJob, new GalvirenException { EventType = TraceEventType.Error, Message = ex.Message, TaskGuid = serverGalvirenJob.TaskGuid });
            return;
          }

          if (canShowAnswer)
            SendAnswer(packet.SourceClientKey, localGalvirenJob);
        }
        finally
        {
          // Runs on every path, including the early return after an error, so the progress display
          // is always reset.
          GlobalGalviren.ShowProgress(0);
        }
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false, packet);
      }
    }

    /// <summary>
    /// Completion and progress are sent with different command texts: "answer" with the answer
    /// built from the task's Bill when isDone, otherwise "job-status" carrying only the TaskGuid.
    /// </summary>
    private void SendTaskStatus(GalvirenJobData task, bool isDone, string destinationGroup)
    {
      GalvirenJob galvirenJob = new GalvirenJob { TaskGuid = task.Guid };

      if (isDone)
      {
        galvirenJob.ServerAnswer = POSServerBase.BillAnswerToCommServerAnswer(task.Bill);

        SendAnswer(destinationGroup, galvirenJob);
      }
      else
      {
        SendState(destinationGroup, galvirenJob);
      }
    }

    /// <summary>
    /// Public list of callbacks for command texts the dispatcher does not know; each receives the
    /// full packet.
    /// </summary>
    public List<Action<Packet>> UnknownJobReceiveHandler = new List<Action<Packet>>();

    /// <summary>
    /// Every handler runs on its own pool task with the same packet, so they run concurrently and
    /// their exceptions do not reach this method; with an empty list the packet is ignored.
    /// </summary>
    private void ReceiveUnknownJob(Packet packet)
    {
      foreach (var handler in this.UnknownJobReceiveHandler)
        Task.Run(() => handler(packet));
    }
    #endregion

    /// <summary>
    /// Sends a "status" packet with a TestServer job to the own client group.
    /// </summary>
    public void SendDevicesStatus(bool checkState = true)
    {
      // Full device checks are throttled: after a check found the device ready at 10:00, a call at
      // 10:03 runs without checking and one at 10:06 checks again.
      if( checkState && (lastTestDevices > DateTime.MinValue) && (DateTime.Now - lastTestDevices < TimeSpan.FromMinutes(5) ) )
        checkState = false;

      GalvirenJob galvirenJob = new GalvirenJob();

      galvirenJob.CommandName = "TestServer";
      galvirenJob.ServerState = POSServerBase.TestServerDevice(null, checkState: checkState);

      Packet packet = NewPacket();
      packet.CommandText = "status";
      ((Dictionary<string, object>)packet.Data).Add("status", galvirenJob.SerializeToBase64());

      // The timestamp is updated only by full checks that found the device ready, so a failing
      // device is checked again on every call.
      if (checkState && (galvirenJob.ServerState?.DeviceState.DeviceReadyToSale == true) )
        lastTestDevices = DateTime.Now;

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// Reacts to device state changes by building a log description and then sending the current
    /// state of the devices to the server.
    /// </summary>
    private void GalvirenEvents_OutputDeviceChangeState(IOutputDevice sender, DeviceState4 state)
    {
      IOutputDevice outputDevice = sender;

      string strSend = string.Empty;
      try
      {
        if (state != null)
        {
          // The device code comes from the state first and falls back to the first configured code
          // of the output device.
          string strDevCode = state.DeviceCodes?.FirstOrDefault();
          if (string.IsNullOrEmpty(strDevCode))
          {
            if (outputDevice is OutputDevice od)
              strDevCode = od.ConfigDevice?.Codes?.FirstOrDefault();
          }

          string deviceTypeStr = GlobalGalviren.GetAtt<DescriptionAttribute>(state.DeviceType, new DescriptionAttribute("")).Description;
          DeviceTypeSystem deviceTypeSystem = GlobalGalviren.GetAtt<DeviceSystemTypeAttribute>(state.DeviceType, new DeviceSystemTypeAttribute(DeviceTypeSystem.Others)).DeviceSystemType;

          // The event text is included only for non-Information events; for example a Warning
          // "Paper low" from a disconnected bill device gives "CODE: Warning Paper low: " followed
          // by the not-connected and not-ready texts and the device type description.
          strSend += state.EventType != TraceEventType.Information ? state.EventType.ToString() + " " + state.EventText + ": " : string.Empty;

          if (!state.DeviceConnected)
            strSend += Resources.PomServerStateNotConnected + ", ";

          if ( (deviceTypeSystem == DeviceTypeSystem.Bill) && (!state.DeviceReadyToSale) )
            strSend += Resources.PomServerStateNotReadyToSale + ", ";

          strSend = strDevCode + ": " + strSend + " " + deviceTypeStr;
        }
      }
      catch (Exception)
      {
        // A failure while building the description only empties the text; the status is still sent
        // below.
        strSend = string.Empty;
      }

      // The send and its log entry run through RunTask off the event thread, and errors there are
      // logged, with full exception detail in debug mode.
      GlobalGalviren.RunTask(() =>
      {
        try
        {
          SendDevicesStatusActual();
          GlobalGalviren.ServerManager.LogAction(string.Format(Resources.PomServerStateSent, strSend), PomServer.DeviceCode);
        }
        catch (Exception ex)
        {
          GlobalGalviren.ServerManager.LogAction(string.Format(Resources.PomServerStateSendError, strSend), PomServer.DeviceCode);

          if (GlobalGalviren.IsDebugMode)
            GlobalGalviren.ServerManager.LogAction(string.Format(Resources.PomServerStateSendErrorReasonEx, ex.ToString()), PomServer.DeviceCode);
        }
      });
    }

    /// <summary>
    /// Sends the state of the default output device, plus the states of the other own devices, as a
    /// "status" packet.
    /// </summary>
    private void SendDevicesStatusActual()
    {
      try
      {
        // The empty code selects the output device that is used here as the main one; without it
        // or its state nothing is sent.
        OutputDevice ow = GlobalGalviren.GetOutputDeviceByCode(string.Empty, false);
        ServerState serverState = new ServerState(GlobalGalviren.GalvirenShortVersion);
        DeviceState4 ds4 = ow?.DeviceState.Copy();

        if (ds4 != null)
        {
          serverState.SetDeviceState4Xml(ds4);
          serverState.DeviceType = ds4.DeviceType;
        }
        else
          return;

        try
        {
          // A failure reading the other devices' states is ignored so the main device state is
          // still sent.
          serverState.SetDevicesStates4Xml(GlobalGalviren.GetOwnDevicesStates());
        }
        catch (Exception) { }

        GalvirenJob galvirenJob = new GalvirenJob();

        galvirenJob.CommandName = "TestServer";
        galvirenJob.ServerState = serverState;

        Packet packet = NewPacket();
        packet.CommandText = "status";
        ((Dictionary<string, object>)packet.Data).Add("status", galvirenJob.SerializeToBase64());

        InvokeSendPacket(packet);
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(CommClientType.PomServer, ex, false);
      }
    }

    /// <param name="commandName">null = CommandName sa nastavi podla commandKey</param>
    public void SendGalvirenJob(GalvirenJob job, string commandKey, string commandName = null)
    {
      // Without commandName an existing CommandName is kept and a missing one is set from
      // commandKey. A given commandName is always applied.
      if ((commandName == null) && (job.CommandName == null))
        job.CommandName = commandKey;
      else if (commandName != null)
        job.CommandName = commandName;

      Packet packet = NewPacket();
      packet.CommandText = commandKey;

      ((Dictionary<string, object>)packet.Data).Add(commandKey, job.SerializeToBase64());

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// Packets built without an explicit destination go to this client's own key.
    /// </summary>
    private Packet NewPacket()
    {
      return NewPacket(this.ClientKey);
    }

    /// <summary>
    /// Every outgoing packet gets a new Guid, a single trimmed destination group, empty Data and
    /// StateValues, the creation time and this client's trimmed key as source.
    /// </summary>
    private Packet NewPacket(string destinationGroup)
    {
      Packet packet = new Packet()
      {
        Guid = Guid.NewGuid().ToString(),
        DestinationGroups = new List<string> { ToolsLocal.TrimOrDefault(destinationGroup) },
        Data = new Dictionary<string, object>(),
        StateValues = new Dictionary<string, object>(),
        CommandText = "",
        CreationTime = DateTime.Now,
        SourceClientKey = ToolsLocal.TrimOrDefault(this.ClientKey),
        ClientAppType = 11000,
        ClientVersion = GlobalGalviren.GalvirenVersion
      };

      // The KelpDBGuid entry is added only when a value is set, so handlers reading Data must not
      // assume it exists.
      if (!string.IsNullOrEmpty(GlobalGalviren.KelpDBGuid))
        ((Dictionary<string, object>)packet.Data).Add("KelpDBGuid", GlobalGalviren.KelpDBGuid);

      return packet;
    }

    /// <summary>
    /// Sends a bare "reg" packet to the own group; the reply arrives as a packet handled by the
    /// dispatcher.
    /// </summary>
    public void RegisterToHub()
    {
      Packet packet = NewPacket();
      packet.CommandText = "reg";

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// Answers go to the requesting client's key rather than to this client's own group.
    /// </summary>
    private void SendAnswer(string destinationClientKey, GalvirenJob job)
    {
      Packet packet = NewPacket(destinationClientKey);
      packet.CommandText = "answer";

      ((Dictionary<string, object>)packet.Data).Add("answer", job.SerializeToBase64());

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// Jobs are sent to the own client group under the "job" key, the same key ReceiveJob reads on
    /// the receiving side.
    /// </summary>
    public void SendJob(GalvirenJob job)
    {
      Packet packet = NewPacket();
      packet.CommandText = "job";


      ((Dictionary<string, object>)packet.Data).Add("job", job.SerializeToBase64());

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// Carries both the failed job and the exception under the keys "job" and "galviren-exception",
    /// the keys ReceiveException reads.
    /// </summary>
    public void SendException(string destinationClientKey, GalvirenJob job, GalvirenException ex)
    {
      Packet packet = NewPacket(destinationClientKey);
      packet.CommandText = "galviren-exception";

      ((Dictionary<string, object>)packet.Data).Add("job", job.SerializeToBase64());
      ((Dictionary<string, object>)packet.Data).Add("galviren-exception", ex.SerializeToBase64());

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// The request has no data; the result comes back as an incoming packet.
    /// </summary>
    public void GetFreeDestinationGroup()
    {
      Packet packet = NewPacket();
      packet.CommandText = "get-free-destination-group";

      InvokeSendPacket(packet);
    }

    public void InvokeControlClientActivity()
    {
      Packet packet = NewPacket();
      packet.CommandText = "state-request";

      InvokeSendPacket(packet);
    }

    /// <summary>
    /// Used for progress updates of running jobs; the completed result is sent with SendAnswer
    /// instead.
    /// </summary>
    private void SendState(string destinationClientKey, GalvirenJob job)
    {
      Packet packet = NewPacket(destinationClientKey);
      packet.CommandText = "job-status";

      ((Dictionary<string, object>)packet.Data).Add("job-status", job.SerializeToBase64());

      InvokeSendPacket(packet);
    }

    #endregion
  }
}
