/*
 * Keeps a duplex WCF net.tcp connection to a messaging hub, sends serialized packets to it and
 * hands received packet strings to a callback supplied by the caller. Initialize stores the
 * callbacks, connects once, then starts a background loop that waits on controlConnectionArs and
 * then either reconnects or sends the registration packet as a keep-alive. SendPacket runs a task
 * that waits for the Connected state and retries through SendPacketRepeat, which calls
 * LowSendPacket; send failures signal controlConnectionArs so the loop wakes early.
 * ConnectionState is updated by send completions, incoming packets, factory events and Close, and
 * raises ConnectionStateChanged outside its lock.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Util;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Galviren;
using Galviren.Core;
using Galviren.Models;
using Galviren.Properties;

namespace Galviren.Devices.ServerService
{
	/// <summary>
	/// With PerSession and Multiple concurrency, calls on one session can run in parallel.
	/// UseSynchronizationContext false stops hub callbacks from being marshalled to the caller's
	/// synchronization context.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
	[CallbackBehavior(UseSynchronizationContext = false)]
	public class MSSClient : IMessagingHubTransportLayerProvider, IMessagingClientCallback
	{
		#region Nested
		/// <summary>
		/// LowSendPacket throws this when the channel is faulted at send time, and SendPacketRepeat
		/// catches it to retry.
		/// </summary>
		[Serializable]
		public class PacketNotSentException : Exception
		{
			public PacketNotSentException() { }
			public PacketNotSentException(string message) : base(message) { }
			public PacketNotSentException(string message, Exception inner) : base(message, inner) { }
			protected PacketNotSentException(
				SerializationInfo info,
				StreamingContext context) : base(info, context) { }
		}
		public class ConnectionStateChangedEventArgs
		{
			public ConnectionStateChangedEventArgs()
			{
				OldState = ConnectionStateType.Disconnected;
				NewState = ConnectionStateType.Disconnected;
			}
			public ConnectionStateType OldState { get; set; }
			public ConnectionStateType NewState { get; set; }
		}
		#endregion Nested

		#region Vars
		/// <summary>
		/// Passed to every logging call in this class as the source code.
		/// </summary>
		public static string DeviceCode = "MSS";

		/// <summary>
		/// Guards the compare-and-set in the ConnectionState setter, so each real transition is
		/// seen by exactly one setter and raises one event.
		/// </summary>
		private object connectionStateChangedLock = new object();

		/// <summary>
		/// Session identifier captured in Initialize; BeginOnReceivePacket restores it on the
		/// callback thread so received packets are handled in the caller's session.
		/// </summary>
		private string sourceThreadIdent;
		private DuplexChannelFactory<IMessagingHub> dupFactory;
		private IMessagingHub clientProxy;
		private ConnectionStateType connectionState = ConnectionStateType.Disconnected;
		/// <summary>
		/// Wakes the reconnect loop before its wait interval ends; it is set by failed sends and by
		/// a failed registration.
		/// </summary>
		private AutoResetEvent controlConnectionArs = new AutoResetEvent(false);
		/// <summary>
		/// Set once a channel has been created; SendPacketRepeat checks it together with
		/// ConnectionState before sending.
		/// </summary>
		private bool clientProxyInitialized;
		/// <summary>
		/// Set by Dispose; the reconnect loop, pending send waits and incoming packet dispatch all
		/// check it and stop.
		/// </summary>
		private bool disposed;
		#endregion Vars

		#region ctors
		public MSSClient()
		{
		}

		/// <summary>
		/// The finalizer closes the factory through ForceCloseProxy, which may first try to send a
		/// disconnect packet.
		/// </summary>
		~MSSClient()
		{
			ForceCloseProxy();
		}
		#endregion ctors

		#region Events
		public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs e);
		public event ConnectionStateChangedEventHandler ConnectionStateChanged;
		#endregion Events

		#region Props
		public ConnectionStateType ConnectionState
		{
			get
			{
				return connectionState;
			}
			set
			{
				// args is built inside the lock and the event is raised after the lock is
				// released, so handlers run without holding it and don't block other threads that
				// set the state.
				ConnectionStateChangedEventArgs args = null;
				// ReSharper disable once InconsistentlySynchronizedField
				lock (connectionStateChangedLock)
				{
					// ReSharper disable once InconsistentlySynchronizedField
					if (connectionState != value)
					{
						args = new ConnectionStateChangedEventArgs
						{
							// ReSharper disable once InconsistentlySynchronizedField
							NewState = value,
							// ReSharper disable once InconsistentlySynchronizedField
							OldState = connectionState
						};
					}
					// ReSharper disable once InconsistentlySynchronizedField
					connectionState = value;
				}
				// Exceptions from handlers are logged and swallowed, so a failing subscriber can't
				// break the send or callback path that changed the state.
				if (args != null && ConnectionStateChanged != null)
				{
					try
					{
						ConnectionStateChanged.Invoke(this, args);
					}
					catch (Exception ex)
					{
						GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
					}
				}
			}
		}

		public enum ConnectionStateType
		{
			Disconnected,
			Connecting,
			Connected,
			Reconnecting
		}
		#endregion Props

		#region OpenTimeout
		/// <summary>
		/// Timeouts are in seconds; when a value is null, InitializeAndConnect uses its own
		/// default.
		/// </summary>
		public int? OpenTimeout { set; get; }
		#endregion OpenTimeout

		#region CloseTimeout
		public int? CloseTimeout { set; get; }
		#endregion CloseTimeout

		#region ReceiveTimeout
		public int? ReceiveTimeout { set; get; }
		#endregion ReceiveTimeout

		#region SendTimeout
		public int? SendTimeout { set; get; }
		#endregion SendTimeout

		#region ControlConnectionTimeout
		/// <summary>
		/// ControlConnectionTimeout in seconds.
		/// </summary>
		public int? ControlConnectionTimeout { set; get; }
		#endregion ControlConnectionTimeout

		#region InitializeAndConnect
		/// <summary>
		/// Builds an unsecured NetTcpBinding with every quota and size raised to int.MaxValue and
		/// rewrites the URL to a net.tcp endpoint. It then replaces any existing factory, opens a
		/// new one with this object as the callback, and registers by sending the registration
		/// packet. If registration fails, controlConnectionArs is set so the loop retries sooner;
		/// an earlier failure sets Disconnected and calls RefreshFunction(false).
		/// </summary>
		private void InitializeAndConnect(string urlAddress)
		{
			try
			{
				var binding = new NetTcpBinding(SecurityMode.None);
				binding.ReaderQuotas = new XmlDictionaryReaderQuotas
				{
					MaxArrayLength = int.MaxValue,
					MaxBytesPerRead = int.MaxValue,
					MaxStringContentLength = int.MaxValue,
					MaxDepth = int.MaxValue,
					MaxNameTableCharCount = int.MaxValue
				};
				binding.MaxBufferPoolSize = int.MaxValue;
				binding.MaxBufferSize = int.MaxValue;
				binding.MaxReceivedMessageSize = int.MaxValue;

				// Defaults are 5 s to open, 5 s to close, 1200 s (20 minutes) to receive and 120 s
				// to send.
				binding.OpenTimeout = new TimeSpan(0, 0, OpenTimeout ?? 5);
				binding.CloseTimeout = new TimeSpan(0, 0, CloseTimeout ?? 5);
				binding.ReceiveTimeout = new TimeSpan(0, 0, ReceiveTimeout ?? 1200);
				binding.SendTimeout = new TimeSpan(0, 0, SendTimeout ?? 120);

				if (GlobalGalviren.AspNetBackgroundApp)
				{
					GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format("MSS Server url address {0}", urlAddress), false);
				}
				urlAddress = urlAddress
							 .Replace("https", "http")
							 .Replace("http", "net.tcp");
				
				if (!urlAddress.EndsWith("/")) urlAddress += "/";
				urlAddress += "MessagingHub.svc";
				
				var tcpEndpoint = new EndpointAddress(urlAddress);

				// Closes the previous factory before the field is overwritten, so a reconnect
				// doesn't leave the old channel open.
				ForceCloseProxy();
				dupFactory = new DuplexChannelFactory<IMessagingHub>(this, binding, tcpEndpoint);
				dupFactory.Closed += dupFactory_Closed;
				dupFactory.Closing += dupFactory_Closing;
				dupFactory.Opening += dupFactory_Opening;
				dupFactory.Opened += dupFactory_Opened;
				dupFactory.Faulted += dupFactory_Faulted;
				// Connecting is set before Open; Connected is reached only later, when a send
				// completes or a packet arrives.
				ConnectionState = ConnectionStateType.Connecting;
				dupFactory.Open();

				clientProxy = dupFactory.CreateChannel();
				clientProxyInitialized = true;

				try
				{
					// Waits at most one second; a late reply doesn't throw because LowSendPacket
					// ignores the result of its wait.
					LowSendPacket(GetRegistrationPacketMethod(), TimeSpan.FromSeconds(1));
				}
				catch (CommunicationObjectFaultedException cofex)
				{
					if (GlobalGalviren.IsDebugMSS)
					{
						GlobalGalviren.HandleException(cofex, false, "Inicializácia padla: " + cofex.Message, TraceEventType.Warning, null, null, DeviceCode);
					}
					controlConnectionArs.Set();
				}
				catch (Exception exx)
				{
					GlobalGalviren.HandleException(exx, false, exx.Message, TraceEventType.Error, null, null, DeviceCode);
					controlConnectionArs.Set();
				}
			}
			catch (Exception ex)
			{
				ConnectionState = ConnectionStateType.Disconnected;
				string s = string.Format(Resources.MSS_ConnectionFailed2, urlAddress);
				GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
				GlobalGalviren.RefreshFunction(false);
			}
		}
		#endregion InitializeAndConnect

		#region ForceCloseProxy
		/// <summary>
		/// If the factory is open, this first sends the registration packet's clone with
		/// CommandText "disconnect", then tries a graceful Close and falls back to Abort if Close
		/// threw. The outer catch swallows every exception, and errors are logged only when
		/// IsDebugMSS, so the finalizer, Close and reconnect can call it without handling errors.
		/// </summary>
		private void ForceCloseProxy()
		{
			if (dupFactory != null)
			{
				bool closeSucceded = false;
				try
				{
					try
					{
						//informuje ostatne moduly ze sa odpojujem
						if (IsOpen)
						{
							Packet packet = GetRegistrationPacketMethod().Clone();
							packet.CommandText = "disconnect";
							LowSendPacket(packet, TimeSpan.FromMilliseconds(1000));
						}
					}
					catch (Exception exx)
					{
						if (GlobalGalviren.IsDebugMSS)
						{
							GlobalGalviren.HandleException(exx, false, "Pri snahe o odpojenie: " + exx.Message, TraceEventType.Warning, null, null, DeviceCode);
						}
					}
					try
					{
						try
						{
							try
							{
								dupFactory.Close();
								closeSucceded = true;
							}
							catch (CommunicationObjectFaultedException cofex)
							{
								if (GlobalGalviren.IsDebugMSS)
								{
									GlobalGalviren.HandleException(cofex, false, "Pri snahe o close kanála: " + cofex.Message, TraceEventType.Warning, null, null, DeviceCode);
								}
							}
							catch (Exception exx)
							{
								if (GlobalGalviren.IsDebugMSS)
								{
									GlobalGalviren.HandleException(exx, false, exx.Message, TraceEventType.Error, null, null, DeviceCode);
								}
							}
						}
						catch (Exception)
						{
							// ignored
						}
						// Abort runs only when Close threw; it tears the factory down without a
						// graceful handshake.
						if (!closeSucceded)
						{
							dupFactory.Abort();
						}
					}
					catch (CommunicationObjectFaultedException cofex)
					{
						if (GlobalGalviren.IsDebugMSS)
						{
							GlobalGalviren.HandleException(cofex, false, "Pri snahe o close kánala: " + cofex.Message, TraceEventType.Warning, null, null, DeviceCode);
						}
					}
					catch (Exception ex)
					{
						if (GlobalGalviren.IsDebugMSS)
						{
							GlobalGalviren.HandleException(ex, false, "Pri snahe o close kanála: " + ex.Message, TraceEventType.Warning, null, null, DeviceCode);
						}
					}
				}
				catch (Exception)
				{
					// ignored
				}
			}
		}
		#endregion ForceCloseProxy

		#region Initialize
		/// <param name="serverUrl">Server URL</param>
		public void Initialize(string serverUrl, Action<string> onReceivePacket, Func<Packet> getRegistrationPacketMethod, int? reconnectIntervalMiliseconds)
		{
			// Captured here so BeginOnReceivePacket can restore it on WCF callback threads.
			sourceThreadIdent = ClientSessionManagement.ClientIdentThread;

			// ReSharper disable once RedundantCheckBeforeAssignment
			if (OnReceivePacket != onReceivePacket)
			{
				OnReceivePacket = onReceivePacket;
			}
			GetRegistrationPacketMethod = getRegistrationPacketMethod;

			// Values under 1000 ms are ignored and the earlier value or the 10-second default
			// stays; 2500 ms becomes 2 seconds by integer division.
			if (reconnectIntervalMiliseconds.HasValue && reconnectIntervalMiliseconds.Value >= 1000)
			{
				// ReSharper disable once PossibleInvalidOperationException
				ControlConnectionTimeout = reconnectIntervalMiliseconds.Value / 1000;
			}

			InitializeAndConnect(serverUrl);

			// Supervision loop that runs until Dispose sets disposed. Each pass waits for
			// reconnectInterval or a signal. It reconnects if the last pass failed or the factory
			// isn't open; otherwise it sends the registration packet as a keep-alive.
			GlobalGalviren.RunTask(() =>
			{
				var defaultReconnectTimeout = TimeSpan.FromSeconds(ControlConnectionTimeout ?? 10); // default timeout for connection keep alive packet
				TimeSpan reconnectInterval = defaultReconnectTimeout;

				bool? isReconnect = false;
				// reconnectingMssTime marks the last failure; reconnectingCounter counts failures
				// in a row and is reset by a successful keep-alive.
				DateTime? reconnectingMssTime = null;
				int reconnectingCounter = 0;

				while (!disposed)
				{
					try
					{
						// blokujem volanie, zabezpecujem, ze na dalsie spojenie sa necakalo vzdy celou dobu, teoreticky s2 pouzitia : 1) spojenie nejde -> AreSet=true, 2) spojenie ide, ale dosla udalost
						controlConnectionArs.WaitOne(reconnectInterval);
						
						// zabezpecim aspon 1 sek dlzku volania 
						if (reconnectingMssTime.HasValue)
						{
							// Keeps about a second between a failure and the next attempt: if 300
							// ms have passed, it sleeps 700 ms more.
							TimeSpan timeSpan = DateTime.Now - reconnectingMssTime.Value;
							int ms = (int)timeSpan.TotalMilliseconds;
							if (ms < 900)
							{
								Thread.Sleep(1000 - ms);
							}
							// Back-off after more than 10 failures is 5000 × min(5, counter / 10)
							// ms: counts 11–19 wait 5 s, 20–29 wait 10 s, and 50 or more are
							// capped at 25 s.
							if (reconnectingCounter > 10)
							{
								GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format(Resources.MSS_ReconnectingFailed, reconnectingCounter, 5 * Math.Min(5, reconnectingCounter / 10)), false);
								Thread.Sleep(5000 * Math.Min(5, reconnectingCounter / 10));
							}
						}
						if (disposed)
						{
							break;
						}
						if (isReconnect == true || !clientProxyInitialized || !IsConnected)
						// reconnect
						{
							try
							{
								Close();
							}
							catch (Exception exx)
							{
								GlobalGalviren.HandleException(exx, false, exx.Message, TraceEventType.Error, null, null, DeviceCode);
							}
							// InitializeAndConnect catches its own errors, so a failed reconnect
							// doesn't reach the catch below; the next pass sees IsConnected false
							// and tries again.
							InitializeAndConnect(serverUrl);
							isReconnect = false;
							reconnectInterval = defaultReconnectTimeout;
						}
						else if (IsConnected)
						// keepalive
						{
							if (disposed)
							{
								break;
							}
							// Keep-alive. The 5-second wait ends silently on timeout, so only an
							// exception thrown by the send switches the loop into reconnect mode.
							LowSendPacket(GetRegistrationPacketMethod(), TimeSpan.FromSeconds(5));
							reconnectInterval = defaultReconnectTimeout;
							reconnectingMssTime = null;
							reconnectingCounter = 0;
						}
					}
					catch (Exception exx)
					{
						// Any failure sets reconnect mode with a 1-second wait and records the
						// time and count used by the pacing above.
						if (!(exx is CommunicationObjectFaultedException))
						{
							GlobalGalviren.HandleException(exx, false, exx.Message, TraceEventType.Error, null, null, DeviceCode);
						}
						reconnectInterval = TimeSpan.FromMilliseconds(1000);
						isReconnect = true;
						reconnectingMssTime = DateTime.Now;
						reconnectingCounter++;
					}
				}
			});
		}
		#endregion Initialize

		#region SendPacket
		/// <summary>
		/// Returns null when disposed, so callers must handle a null Task. Otherwise the task logs
		/// send errors and signals controlConnectionArs itself instead of faulting.
		/// </summary>
		public Task SendPacket(Packet packet)
		{
			if (disposed)
			{
				if (GlobalGalviren.IsDebugMSS)
				{
					GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format("disposed: {0}", packet.CommandText), false);
				}
				return null;
			}
			return GlobalGalviren.RunTask(() =>
			{
				try
				{
					SendPacketRepeat(packet, 0, TimeSpan.FromSeconds(3));
				}
				catch (Exception exx)
				{
					GlobalGalviren.HandleException(exx, false, exx.Message, TraceEventType.Error, null, null, DeviceCode);
					controlConnectionArs.Set();
				}
			});
		}

		/// <summary>
		/// Makes at most two attempts (iterationNo 0 and 1); the third call throws. When not
		/// connected, it marks Reconnecting, wakes the loop, and polls every 400 ms for up to five
		/// seconds. If it is still not connected, or LowSendPacket throws PacketNotSentException,
		/// it recurses with the next iteration number. A disposed client returns without sending.
		/// </summary>
		private void SendPacketRepeat(Packet packet, int iterationNo, TimeSpan receiveTimeout)
		{
			if (iterationNo >= 2)
			{
				throw new Exception(String.Format("Message '{1}' cannot be sent (iterationNo:{2}). Packet:{0}", packet.Guid, packet.CommandText, iterationNo));
			}

			if (!clientProxyInitialized || ConnectionState != ConnectionStateType.Connected)
			{
				ConnectionState = ConnectionStateType.Reconnecting;
				controlConnectionArs.Set();
				DateTime start = DateTime.Now;
				while ((DateTime.Now - start).TotalSeconds < 5)
				{
					if (disposed)
					{
						return;
					}
					if (!clientProxyInitialized || ConnectionState != ConnectionStateType.Connected)
					{
						if (GlobalGalviren.IsDebugMSS)
						{
							GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format("waiting for initialization: {0}", packet.CommandText), false);
						}
						Thread.Sleep(400);
					}
					else
					{
						if (GlobalGalviren.IsDebugMSS)
						{
							GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format("Initialized: {0}", packet.CommandText), false);
						}
						break;
					}
				}
			}
			if (disposed)
			{
				return;
			}

			if (!clientProxyInitialized || ConnectionState != ConnectionStateType.Connected)
			{
				SendPacketRepeat(packet, ++iterationNo, receiveTimeout);
			}
			else
			{
				try
				{
					if (GlobalGalviren.IsDebugMSS && packet.CommandText != "reg")
					{
						GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format("sending: {0} / {1}", packet.CommandText, packet.Guid), false);
					}
					LowSendPacket(packet, receiveTimeout);
				}
				catch (PacketNotSentException)
				{
					SendPacketRepeat(packet, ++iterationNo, receiveTimeout);
				}
			}
		}

		/// <summary>
		/// Serializes the packet, passes it through Compress, starts an asynchronous send, and
		/// blocks for up to receiveTimeout on an event set by the completion callback. A timeout
		/// isn't reported; the method just returns. A successful completion sets Connected, and a
		/// failed EndOnSendPacket is logged and only releases the wait. A
		/// CommunicationObjectFaultedException raised when the send starts wakes the reconnect loop
		/// and becomes a PacketNotSentException.
		/// </summary>
		private void LowSendPacket(Packet packet, TimeSpan receiveTimeout)
		{
			string packetData = packet.Serialize();

			packetData = Compress(packetData);

			AutoResetEvent ars = new AutoResetEvent(false);

			try
			{
				if (GlobalGalviren.IsDebugParams("RawMSSLog"))
				{
					GlobalGalviren.HandleMessage(TraceEventType.Information, "Sending: " + packetData.Replace("\r", "").Replace("\n", "").Replace("\t", ""), false);
				}

				// The session and proxy are captured before the call, so the completion callback
				// on another thread restores the same session and ends the call on the same proxy
				// even if clientProxy is replaced meanwhile.
				string srcSession = ClientSessionManagement.ClientIdentThread;
				IMessagingHub proxy = clientProxy;

				proxy.BeginOnSendPacket(
					packetData, ar =>
						{
							if (!String.IsNullOrWhiteSpace(srcSession)){
								ClientSessionManagement.SetCurrentSessionId(srcSession);
							}
							try
							{
								proxy.EndOnSendPacket(ar);
							}
							catch (Exception endEx)
							{
								GlobalGalviren.HandleException(endEx, false, endEx.Message, TraceEventType.Error, null, null, DeviceCode);
								ars.Set();
								return;
							}
							ConnectionState = ConnectionStateType.Connected;
							ars.Set();

							if (GlobalGalviren.IsDebugMSS && packet.CommandText != "reg")
							{
								GlobalGalviren.HandleMessage(TraceEventType.Information, String.Format("received: {0} / {2}", packet.CommandText, null, packet.Guid), false);
							}
						}
					, null);
			}
			catch (CommunicationObjectFaultedException e)
			{
				// The "did not provide a meaningful reply" fault is logged only in MSS debug mode;
				// other faults are logged in every case.
				if (!e.Message.Contains("The server did not provide a meaningful reply") || GlobalGalviren.IsDebugMSS)
				{
					GlobalGalviren.HandleException(e, false, e.Message, TraceEventType.Error, null, null, DeviceCode);
				}

				controlConnectionArs.Set();
				throw new PacketNotSentException();
			}

			ars.WaitOne(receiveTimeout);
		}
		#endregion SendPacket

		#region dupFactory events
		/// <summary>
		/// Faulted and Closed set Disconnected, which makes the next SendPacketRepeat wait for a
		/// reconnect; Opened does not set Connected.
		/// </summary>
		private void dupFactory_Faulted(object sender, EventArgs e)
		{
			ConnectionState = ConnectionStateType.Disconnected;
			if (GlobalGalviren.IsDebugMSS)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - faulted", false);
			}
		}

		private void dupFactory_Opened(object sender, EventArgs e)
		{
			if (GlobalGalviren.IsDebugMSS)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - opened", false);
			}
		}

		private void dupFactory_Opening(object sender, EventArgs e)
		{
			if (GlobalGalviren.IsDebugMSS)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - opening", false);
			}
		}

		private void dupFactory_Closing(object sender, EventArgs e)
		{
			if (GlobalGalviren.IsDebugMSS)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - closing", false);
			}
		}

		private void dupFactory_Closed(object sender, EventArgs e)
		{
			ConnectionState = ConnectionStateType.Disconnected;
			if (GlobalGalviren.IsDebugMSS)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, "WCF - closed", false);
			}
		}
		#endregion dupFactory events

		#region Close
		/// <summary>
		/// Raises ConnectionStateChanged only if the state wasn't already Disconnected. The
		/// reconnect loop keeps running; only Dispose stops it.
		/// </summary>
		public void Close()
		{
			ForceCloseProxy();
			ConnectionState = ConnectionStateType.Disconnected;
		}
		#endregion Close

		#region Dispose
		/// <summary>
		/// disposed is set before closing so the loop, pending sends and incoming packets stop; the
		/// loop exits once its current wait or sleep ends.
		/// </summary>
		public void Dispose()
		{
			disposed = true;
			Close();

			ConnectionState = ConnectionStateType.Disconnected;
		}
		#endregion Dispose

		#region IsOpen
		/// <summary>
		/// Any exception while reading State is logged and counted as not open; IsListening,
		/// IsConnected and IsDisconnected are all derived from this.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				try
				{
					return dupFactory != null && dupFactory.State == CommunicationState.Opened;
				}
				catch (Exception exx)
				{
					GlobalGalviren.HandleException(exx, false, exx.Message, TraceEventType.Error, null, null, DeviceCode);
					return false;
				}

			}
		}
		#endregion IsOpen

		/// <summary>
		/// If the message contains the "|**| " marker, the text between the first marker and the
		/// next one, or up to the end, becomes a new exception that wraps the old one: "x|**| Bad
		/// input|**| y" gives "Bad input". Logging failures are ignored and the resulting exception
		/// is thrown.
		/// </summary>
		internal void ThrowEx(Exception ex)
		{
			if(ex != null && ex.Message.IndexOf("|**| ")>=0)
			{
				int start = ex.Message.IndexOf("|**| ") + "|**| ".Length;
				int end = ex.Message.IndexOf("|**| ", start);
				ex = new Exception(end >= 0 ? ex.Message.Substring(start, end - start) : ex.Message.Substring(start), ex);
			}
			try
			{
				GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
			}
			catch (Exception)
			{
			}
			throw ex;
		}
	

		#region IMessagingHubTransportLayerProvider implementation

		/// <summary>
		/// Passes the raw string to OnReceivePacket on the calling thread, without Decompress, and
		/// returns null.
		/// </summary>
		public string ReceivePacket(string packetData)
		{
			if (disposed) return null;

			OnReceivePacket?.Invoke(packetData);

			return null;
		}

		/// <summary>
		/// Both are set in Initialize; GetRegistrationPacketMethod must be set before any connect,
		/// because InitializeAndConnect and the keep-alive call it.
		/// </summary>
		private Action<string> OnReceivePacket { get; set; }
		private Func<Packet> GetRegistrationPacketMethod { get; set; }
		#endregion IMessagingHubTransportLayerProvider implementation

		/// <summary>
		/// Hub callback: restores the session captured in Initialize, marks the connection
		/// Connected, decompresses the data and runs the handler on a separate task, so the hub
		/// call finishes at once. It returns the async result of an empty delegate's BeginInvoke,
		/// so WCF and EndOnReceivePacket get a real async result.
		/// </summary>
		public IAsyncResult BeginOnReceivePacket(string packetData, AsyncCallback callback, object asyncState)
		{
			if (sourceThreadIdent != null)
			{
				Galviren.Core.ClientSessionManagement.SetCurrentSessionId(sourceThreadIdent);
			}

			ConnectionState = ConnectionStateType.Connected;

			packetData = Decompress(packetData);

			if (GlobalGalviren.IsDebugParams("RawMSSLog"))
			{
				GlobalGalviren.HandleMessage(TraceEventType.Information, "Receiving: " + packetData
																						.Replace("\r", "")
																						.Replace("\n", "")
																						.Replace("\t", ""), false);
			}

			if (!disposed && OnReceivePacket != null)
			{
				GlobalGalviren.RunTask(() =>
				{
					OnReceivePacket?.Invoke(packetData);
				});
			}

			var fake = new Action<string>((x) =>
			{
			});

			return fake.BeginInvoke("", callback, asyncState);
		}

		/// <summary>
		/// Gets the empty delegate back through AsyncResult.AsyncDelegate and calls EndInvoke to
		/// finish the pattern started in BeginOnReceivePacket.
		/// </summary>
		public void EndOnReceivePacket(IAsyncResult result)
		{
			((Action<string>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
		}

		public bool IsListening
		{
			get
			{
				return IsOpen;
			}
		}

		public bool IsConnected
		{
			get
			{
				return IsOpen;
			}
		}

		public bool IsDisconnected
		{
			get
			{
				return !IsOpen;
			}
		}

		#region Compress
		/// <summary>
		/// Compress and Decompress return their input unchanged; LowSendPacket and
		/// BeginOnReceivePacket route data through them, so the two must change together.
		/// </summary>
		public string Compress(string data)
		{
			return data;
		}
		#endregion Compress

		#region Decompress
		public string Decompress(string data)
		{
			return data;
		}
		#endregion Decompress
	}
}
