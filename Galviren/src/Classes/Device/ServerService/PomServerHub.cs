using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR.Client;
using System.Threading.Tasks;
using Galviren.Classes.ProcessingData;
using System.Threading;
using System.Diagnostics;

namespace Galviren.Classes.Device.ServerService
{
	/// <summary>
	/// Vzdialený prístup do pokladne cez SignalR hub.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class PomServerHub
	{
		public class ClientRegistrationSucessfullEventArgs
		{
			public string NewDestinationGroup { get; set; }
		}
		public delegate void ClientRegistrationSucessfullEventHandler(object sender, ClientRegistrationSucessfullEventArgs e);

		public delegate void ReceiveAnswerEventHandler(Packet packet,GalvirenJob job,GalvirenMirovikException ex);
		public List<Action<Packet>> UnknownJobReceiveHandler=new List<Action<Packet>>();

		public string ClientKey { get; set; }

		internal HubConnection TransportProvider { get; private set; }
		internal IHubProxy HubProxy { get; set; }

		public bool IsServer { get; set; }
		public bool IsLisening
		{
			get
			{
				return this.TransportProvider != null &&
					(this.TransportProvider.State == ConnectionState.Connected ||
					this.TransportProvider.State == ConnectionState.Connecting ||
					this.TransportProvider.State == ConnectionState.Reconnecting);
			}
		}

		public bool IsConnected
		{
			get
			{
				return this.TransportProvider != null && this.TransportProvider.State == ConnectionState.Connected;
			}
		}

		public bool IsDisconnected
		{
			get
			{
				return this.TransportProvider != null && this.TransportProvider.State == ConnectionState.Disconnected;
			}
		}
		public void Dispose()
		{
			if (this.TransportProvider!=null&&this.TransportProvider.State == ConnectionState.Connected)
			{
				var tp = this.TransportProvider;
				var hp = this.HubProxy;
				Stopwatch sw = new Stopwatch(); sw.Start();
				Task.Run(() =>
				{
					try
					{
						// musím serveru dať vedieť, že už nie som dostupný
						if (tp.State == ConnectionState.Connected)
						{
							Packet p = this.NewPacket();
							p.CommandText = "disconnect";
							// The farewell packet is awaited synchronously so it leaves before the
							// transport is disposed a few lines below; any failure is swallowed
							// because the connection may already be gone.
							hp.Invoke("Packet", p.Serialize()).Wait();
						}
					}
					catch (Exception) { }
					try
					{
						// Dispose musí ísť ako posledný
						tp.Dispose();
					}
					catch (Exception) { }
				}).Wait(); // cakajme na "rozlúčku"
				// Stop is called on the connection object that the task above has already
				// disposed; the later Dispose and the null assignments leave the instance ready
				// for a new Initialize.
				this.TransportProvider.Stop();
				sw.Stop();
				if (GlobalGalviren.IsDebugMode)
				{
					GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Trvanie dispose Dispose SignalR komunikacie {sw.ElapsedMilliseconds}ms", false);
				}
			}
			this.TransportProvider?.Dispose();
			this.TransportProvider = null;
			this.HubProxy = null;
		}

		/// <summary>
		/// Only the server role builds a connection; with isServer false the method only stores the
		/// flag and TransportProvider stays null, so IsLisening, IsConnected and IsDisconnected all
		/// return false.
		/// </summary>
		public void Initialize(bool isServer, string accessToken, int? reconnectIntervalMiliseconds, string serverUrl)
		{
			this.IsServer = isServer;
			if (this.IsServer)
			{
				// A second call in server role throws, because the hub handlers below would
				// otherwise be registered on a new connection while the old one is still
				// referenced.
				if (this.TransportProvider!=null)
					throw new Exception("Calling initialization is not allowed twice or more times.");

				if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out var uri))
				{
					throw new Exception(Properties.Resources.MSS_URLInvalidConfig);
				}
				// dve moznosti MSS.config
				// - z ulozenej ucty zostane url nechata bez dopln
				// - z copy paste z "Generovať nastavenie" zostane url s dopln
				//http://localhost:5000/signalr
				// !!!! NIE HUB - tymto sa deklarujeme, ze pomocou signalr servera sa chceme pripojit.
				//http://localhost:5000/signalr/hubs
				if (!uri.OriginalString.Contains("signalr"))
				{
					// ak je url neuplna, tak ju musim doplnit o signalr cast, pretoze je to aj tak vzdy potrebne
					uri = new Uri($"{(GlobalGalviren.IsDebugMode?uri.Scheme:Uri.UriSchemeHttps)}{Uri.SchemeDelimiter}{uri.DnsSafeHost}{(uri.Port==80?"":":"+uri.Port)}/signalr");
				}
				this.TransportProvider = new HubConnection(uri.AbsoluteUri);
				this.TransportProvider.TransportConnectTimeout = TimeSpan.FromMilliseconds(GlobalGalviren.Config.PomServerTransportTimeout);
				if (!string.IsNullOrEmpty(accessToken))
				{
					this.ClientKey = accessToken;
					// je potrebne aj escape slozenych zatvoriek, jinak Nginx hazi 400
					this.TransportProvider.Headers.Add("POS-Authorization", Uri.EscapeDataString($"key={accessToken.Trim()}"));
				}
				if (!string.IsNullOrEmpty(GlobalGalviren.Config.ServerClientKey))
				{
					this.TransportProvider.Headers.Add("POS-InstanceID", Uri.EscapeDataString(GlobalGalviren.Config.ServerClientKey.Trim()));
				}
				// The origin header always carries the final hub URL, including the "/signalr"
				// part added above.
				this.TransportProvider.Headers.Add("POS-Origin", uri.AbsoluteUri);
				this.HubProxy = this.TransportProvider.CreateHubProxy("PomHub");

				this.HubProxy.On<string>("Packet", (packetData) =>
				{
					// toto je blokujice, pouzivat len v separatnom threade
					// nemoze byt0 synchronni, lebo sa sam uspi pri vykonavani prepologie SignalR
					ReceivePacket(packetData);
				});
				this.HubProxy.On("Ping", () =>
				{
					this.Ping();
				});
			}
		}

		void Ping()
		{
			GlobalGalviren.ServerManager.LogAction($"Ping from server recieved.");
		}

		void ReceivePacket(string packetData)
		{
			// Every incoming packet is processed on its own pool task, so packets can be handled
			// out of order and in parallel; errors are logged with the raw data and never reach
			// the hub.
			Task.Run(() =>
			{
				try
				{
					Packet packet = Packet.Deserialize(packetData);
					if (packet==null) throw new Exception("Packet data hasn't valid format.");

					ReceivePacket(packet);
				}
				catch (Exception ex)
				{
					ex.HandleException(false, packetData);
				}
			});
		}

		void ReceivePacket(Packet packet)
		{
			try
			{
				if (packet==null) throw new Exception("Packet data hasn't valid format.");

				switch (packet.CommandText)
				{
					// "state-info" and "galviren-exception" packets are accepted but ignored; note
					// that SendException below emits "galviren-exception", so echoes of our own
					// errors are dropped here.
					case "state-info":
					case "galviren-exception":
						break;
					case "disconnect":
						this.ReceiveDisconnect(packet);
						break;
					case "reconnect":
						this.ReceiveReconnect(packet);
						break;
					case "answer":
						this.ReceiveAnswer(packet);
						break;
					case "mss-exception":
						this.ReceiveException(packet);
						break;
					case "job":
						this.ReceiveJob(packet);
						break;
					default:
						this.ReceiveUnknownJob(packet);
						break;
				}
			}
			catch (Exception ex)
			{
				ex.HandleException(false, packet);
			}
		}

		internal void InvokeSendPacket(Packet packet)
		{
			// Before Initialize or after Dispose there is no proxy and the packet is silently
			// dropped.
			if (this.HubProxy== null) return;

			string dataToSend = packet.Serialize();
			if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, $"Data to send lenght {dataToSend.Length}", false);
			Task.Run(() => {
				try
				{
					// Invoke is not awaited, so the catch only sees exceptions thrown
					// synchronously when starting the call; a later failure of the returned task
					// is not reported here.
					this.HubProxy?.Invoke("Packet", dataToSend);
				}
				catch
				{
					GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Nepodarilo sa odoslat udaje na server. Spojenie nie je aktívne", false);
				}
			});
		}

		public void InvokePing()
		{
			if (this.HubProxy==null) return;

			try
			{
				this.HubProxy.Invoke("Ping");
			}
			catch
			{
				GlobalGalviren.HandleMessage(TraceEventType.Warning, $"Nepodarilo sa odoslat udaje na server. Spojenie nie je aktívne", false);
			}
		}

		public event ClientRegistrationSucessfullEventHandler ClientRegistrationSucessfullEvent;
		public event ReceiveAnswerEventHandler ReceiveAnswerEvent;

		void ReceiveAnswer(Packet packet)
		{
			try
			{
				// do tohto hosta smerovala iná adresa (nemalo by sa to stať nikdy, ale pri nesprávnej konfigurácie na serveri to nastane nevedomky
				if (!packet.DestinationGroups.Contains(ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
				{
					if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + GlobalGalviren.Join(packet.DestinationGroups, ","), false);
					return;
				}

				GalvirenJob answer = GalvirenJob.DeserializeFromBase64(GlobalGalviren.ToStringOrDefault(packet.Data["answer"]), null);
				if (this.ReceiveAnswerEvent != null) 
					this.ReceiveAnswerEvent(packet, answer,null);
			}
			catch (Exception ex)
			{
				ex.HandleException(false, packet);
			}
		}

		void ReceiveReconnect(Packet packet)
		{
			try
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, Properties.Resources.Pom_Reconnect, false);
				GlobalGalviren.ServerManager.StopServer(false);
				// ak nepride reconnect cas, pouzije sa 10 sekund
				int time=10000;
				try
				{
					if (!int.TryParse(GlobalGalviren.ToStringOrDefault(packet.Data["time-reconnect"]), out time))
					{
						time = 10000;
					}
				}
				catch (Exception)
				{
					time = 10000;
				}
				GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format(Properties.Resources.Pom_ReconnectCas, (time / 1000).ToString()), false);
				Task.Run(() =>
				{
					// The server is stopped at once but restarted only after the delay, on a pool
					// thread, so this handler returns without waiting.
					Thread.Sleep(time);
					GlobalGalviren.ServerManager.StartServer(true);
				});
			}
			catch (Exception ex)
			{
				ex.HandleException(false, packet);
			}
		}
		void ReceiveDisconnect(Packet packet)
		{
			try
			{
				// moze vo vnutri pakatu prist GalvirenExceptio v text
				string text;
				try
				{
					text = packet.Data["text"] as string;
				}
				catch (Exception)
				{
					text = Properties.Resources.MSS_UnknowDisconnected;
				}
				GalvirenMirovikException ex;
				try
				{
					ex = GalvirenMirovikException.DeserializeFromBase64(GlobalGalviren.ToStringOrDefault(packet.Data["galviren-exception"]), null) as GalvirenMirovikException;
				}
				catch (Exception)
				{
					ex = null;
				}
				// If both the text and the embedded exception are missing, ex stays null and
				// ex.Message throws; the outer catch then logs it, but only after StopServer has
				// already run.
				if (text != null && ex == null) ex = new GalvirenMirovikException { EventType = TraceEventType.Error, Message = text };
				GlobalGalviren.ServerManager.StopServer(true);
				var errText = ex.Message;
				GlobalGalviren.HandleMessage(ex.EventType, errText, false,false, new object[] { packet });
			}
			catch (Exception ex)
			{
				ex.HandleException(false, packet);
			}
		}

		void ReceiveException(Packet packet)
		{
			try
			{
				// do tohto hosta smerovala iná adresa (nemalo by sa to stať nikdy, ale pri nesprávnej konfigurácie na serveri to nastane nevedomky
				if (!packet.DestinationGroups.Contains(ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
				{
					if (GlobalGalviren.IsDebugMSS) GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + GlobalGalviren.Join(packet.DestinationGroups, ","), false);
					return;
				}

				GalvirenJob job = GalvirenJob.DeserializeFromBase64(GlobalGalviren.ToStringOrDefault(packet.Data["job"]), null);
				GalvirenMirovikException ex = GalvirenMirovikException.DeserializeFromBase64(GlobalGalviren.ToStringOrDefault(packet.Data["galviren-exception"]), null);
				// An exception with no job and no task guid is a connection-level message shown to
				// the user; otherwise it is routed to the answer event like a failed job.
				if (job == null && string.IsNullOrEmpty(ex.TaskGuid))
				{
					// prisla kivocina spojene s problemom komunikacie, zobrazime ju
					GlobalGalviren.HandleMessage(ex.EventType,ex.Message,false,false, new object[] { packet });
				}else if (this.ReceiveAnswerEvent != null)
					this.ReceiveAnswerEvent(packet, job, ex);
			}
			catch (Exception ex)
			{
				ex.HandleException(false, packet);
			}
		}

		// prijem jobu od Servera
		void ReceiveJob(Packet packet)
		{
			try
			{
				// do tohto hosta smerovala iná adresa (nemalo by sa to stať nikdy, ale pri nesprávnej konfigurácie na serveri to nastane nevedomky
				if (!packet.DestinationGroups.Contains(ClientKey) && !packet.DestinationGroups.Contains(GlobalGalviren.Config.PomAccessToken))
				{
					GlobalGalviren.HandleMessage(TraceEventType.Information, "Receive job not for client but for: " + GlobalGalviren.Join(packet.DestinationGroups, ","), false);
					return;
				}

				// (1) prisiel xml od obsluhy, ideme ho moc poslať + poslať potvrdenie naspať
				GalvirenJob job = GalvirenJob.DeserializeFromBase64(packet.Data["job"].ToString(), null);
				// The answer carries the job's guid so the sender can match it to its request.
				GalvirenJob answer = new GalvirenJob { TaskGuid = job.TaskGuid };
				try
				{
					var needSendAnser = true;
					// server bude pri vykonani jobu hlásiť životnosť
					try
					{
						if(job.CommandName== "SendXml")
						{
							if (job.XmlTask != null)
							{
								// je dolezite nastavit enum, objekt v jobe urcuje len jeho spätnu rekonstrukcu
								job.XmlTask.SourceServerType = ListeningServerType.PomServer;
								if (job.XmlTask.IsAsync) // postreba informovat server, ze prave jsme akceptovali AsyncCommand
								{
									if (job.XmlTask.Command.HasValue)
									{
										// pokud se jedna o DisplayText, uz jsem server informoval, ze jsem prijal command
										switch (job.XmlTask.Command.Value)
										{
											case Command.DisplayClear:
											case Command.DisplayRunDemo:
											case Command.DisplaySaleItem:
											case Command.DisplayShowText:
											case Command.DisplayTotal:
												// dame vedet serveru ze "Request prijaty", ale namapujeme to na odoslanie xml AsyncCommand, ktoru zanedlho aj pokladna sama odosle
												needSendAnser = false;
												break;
										}
									}
								}
							}
							// odosleme serveru answer, pripadne v nom preposleme pokladna action, ktory dany answer sposobil
							answer.ServerAnswer = POSServerBase.SendXml(job.XmlTask, (task, isDone) => { this.SendTaskStatus(task, isDone, packet.SourceClientKey); } );
							if (answer.ServerAnswer == null)
								needSendAnser = false; // save for host change status control
						}
						else if (job.CommandName== "TestServer")
						{
							if (job.XmlTask != null)
								job.XmlTask.SourceServerType = ListeningServerType.PomServer;

							answer.ServerState = POSServerBase.TestServerDevice(job.XmlTask);
						}
						else if (job.CommandName == "GetServerAppVersion")
						{
							answer.ServerState = new ServerState() { DeviceType =DeviceType.None, ServerVersion=GlobalGalviren.GalvirenVersion };
						}
						else
						{
							throw new Exception($"Unknown command name {job.CommandName}.");
						}
					}
					catch (Exception ex)
					{
						ex.HandleException(false, packet);
						// poslat error serveru, nech je informovaný
						this.SendException(packet.SourceClientKey, job, new GalvirenMirovikException() { EventType = TraceEventType.Error, Message = ex.Message, TaskGuid = job.TaskGuid });
						return;
					}

					if (needSendAnser)
						this.SendAnswer(packet.SourceClientKey, answer);
				}
				finally
				{
					GlobalGalviren.ShowProgress(0);
				}
			}
			catch(Exception ex)
			{
				ex.HandleException(false, packet);
			}
		}

		private void SendTaskStatus(XmlTask task,bool isDone, string destinationGroup)
		{
			GalvirenJob answer = new GalvirenJob { TaskGuid = task.Guid };
			if (isDone)
			{
				var answerList = new List<POSServerAnswer>();
				// $srv.get-status(get-last-bill) pocká na odbavenie úlohy
				// V tomto momente pokladna má potom pripravené data v xmlTask.bill.ReturnedAnswerCollection
				// preposli ich naspäť klientovi (app), ktory ich ocakava spolu s get-last-bill
				var oward = task.Bill?.ReturnedAnswerCollection; // musi tu byt, lebo pri nacitani UCT sa to nejak resetne
				if (oward != null)
				{
					foreach (var returned in oward)
					{
						answerList.Add(POSServerAnswer.FromOdpoved(returned, task.Bill));
					}
				}
				// Toto je ocakavane volanie ($srv.get-last-bill)
				if (task.Bill?.NewBillNo > 0)
				{
					answerList.Add(new POSServerAnswer { Command = Command.GetLastBillNo, BillNoStr = task.Bill.NewBillNo.ToString() });
				}
				answer.ServerAnswer = answerList.ToArray();
				this.SendAnswer(destinationGroup, answer);
			}
			else
			{
				// server čaká na dokončenie úlohy, oznam mu, že je to stále bezi: $srv.get-status(get-last-bill)
				this.SendState(destinationGroup, answer);
			}
		}

		void ReceiveUnknownJob(Packet packet)
		{
			// neznamy prikaz
			foreach (var a in UnknownJobReceiveHandler)
				a.BeginInvoke(packet, null, null);
		}

		public void SendDevicesStatus()
		{
			GalvirenJob answer = new GalvirenJob { TaskGuid = Guid.NewGuid().ToString() };
			answer.CommandName = "TestServer";
			answer.ServerState = POSServerBase.TestServerDevice(null);
			Packet p = this.NewPacket(this.ClientKey);
			p.CommandText = "status";
			p.Data.Add("status", answer.SerializeToBase64());
			this.InvokeSendPacket(p);
		}

		Packet NewPacket()
		{
			// With no explicit target the packet is addressed to this client's own key.
			return NewPacket(this.ClientKey);
		}

		Packet NewPacket(string destinationGroup)
		{
			var packet = new Packet
			{
				Guid = Guid.NewGuid().ToString(),// guid pre rozlisenie packets
				DestinationGroups = new List<string>() { GlobalGalviren.TrimOrDefault(destinationGroup) },
				Data = new Dictionary<string, object>(),
				StateValues = new Dictionary<string, object>(),
				CommandText = "",// povinny prazdny string nech sa neserializuje null
				CreationTime = DateTime.Now,
				SourceClientKey = GlobalGalviren.TrimOrDefault(this.ClientKey),
				ClientAppType = ClientApp.Galviren,
				ClientVersion = GlobalGalviren.GalvirenVersion
			};
			// The database guid is added only when set, so receivers must treat the "KelpDBGuid"
			// key as optional.
			if (!string.IsNullOrEmpty(GlobalGalviren.KelpDBGuid))
			{
				packet.Data.Add("KelpDBGuid", GlobalGalviren.KelpDBGuid); // aj heder nech poznaju zakaznici ci chapu ci sa jedna o nejaky neznamy Client
			}
			return packet;
		}

		public void RegisterToHub()
		{
			var p = this.NewPacket();
			p.CommandText = "reg";
			this.InvokeSendPacket(p);
		}

		void SendAnswer(string destinationClientKey, GalvirenJob job)
		{
			var p = this.NewPacket(destinationClientKey);
			p.CommandText = "answer";
			p.Data.Add("answer", job.SerializeToBase64());
			this.InvokeSendPacket(p);
		}
		public void SendJob(GalvirenJob job)
		{
			var p = this.NewPacket();
			p.CommandText = "job";
			p.Data.Add("job", job.SerializeToBase64());
			this.InvokeSendPacket(p);
		}

		public void SendException(string destinationClientKey, GalvirenJob job, GalvirenMirovikException ex)
		{
			var p = this.NewPacket(destinationClientKey);
			p.CommandText = "galviren-exception";
			p.Data.Add("job", job.SerializeToBase64());
			p.Data.Add("exception", ex.SerializeToBase64());
			this.InvokeSendPacket(p);
		}

		public void GetFreeDestinationGroup()
		{
			var p = this.NewPacket();
			p.CommandText = "get-free-destination-group";
			this.InvokeSendPacket(p);
		}

		public void InvokeControlClientActivity()
		{
			var p = this.NewPacket();
			p.CommandText = "state-request";
			this.InvokeSendPacket(p);
		}

		void SendState(string destinationClientKey, GalvirenJob job)
		{
			var p = this.NewPacket(destinationClientKey);
			p.CommandText = "job-status";
			p.Data.Add("job-status", job.SerializeToBase64());
			this.InvokeSendPacket(p);
		}


	}
}
