/*
 * Hosts the WCFPOSServer service on one WCF endpoint whose binding is picked from the URL scheme,
 * and keeps a single shared host instance in ClientStorage under a fixed key. Start opens, reopens
 * or rebuilds that host, Stop and DestroyService close it and clear the stored reference, and
 * IsLisening reports whether it is open or opening. The constructor adds the metadata, error and
 * debug behaviors before any Open call, because WCF applies service behaviors when the host opens.
 * Exceptions raised while dispatching calls are logged through ErrorHandler.
 */
using Galviren.Core;
using Galviren.ProcessingData;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Galviren.Devices.ServerService
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WCFServerHost : ServiceHost
	{
		public const string POSServerURLDefault = "net.tcp://localhost:21209/lorviTo/POSServer";
		public const string POSServerDefaultIP = "localhost";
		public const int POSServerDefaultPort = 21209;

		/// <summary>
		/// A null or empty address falls back to POSServerURLDefault, and the base class gets the
		/// same value as its base address.
		/// </summary>
		public WCFServerHost(string endPointAddress, bool openImmediate)
			: base(typeof(WCFPOSServer), new Uri[] { new Uri(string.IsNullOrEmpty(endPointAddress) ? POSServerURLDefault : endPointAddress) })
		{
			// The base call substituted the default only for itself, so the parameter is replaced
			// too, keeping InitAddress and the endpoint in step with the base address.
			if (string.IsNullOrEmpty(endPointAddress))
			{
				endPointAddress = POSServerURLDefault;
			}
			InitAddress = endPointAddress;
			Uri baseAddress = new Uri(endPointAddress);

			// The scheme is matched by prefix, so an "https" address also takes the WSHttpBinding
			// branch, and any other scheme throws before the host is configured.
			if (endPointAddress.StartsWith("net.tcp"))
			{
				var binding = new NetTcpBinding(SecurityMode.None);
				binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
				binding.MaxBufferPoolSize = Int32.MaxValue;
				binding.MaxBufferSize = Int32.MaxValue;
				// This equals Int32.MaxValue, matching the buffer limits above.
				binding.MaxReceivedMessageSize = 2147483647;
				AddServiceEndpoint(typeof(IPOSServer), binding, baseAddress);
			}
			else if (endPointAddress.StartsWith("http"))
			{
				AddServiceEndpoint(typeof(IPOSServer), new WSHttpBinding(), baseAddress);
			}
			else if (endPointAddress.StartsWith("net.pipe"))
			{
				AddServiceEndpoint(typeof(IPOSServer), new NetNamedPipeBinding(), baseAddress);
			}
			else
			{
				throw new Tools.MessageException(Properties.Resources.MSS_AddressFormatInvalid);
			}

			Faulted += WCFServerHost_Faulted;

			ServiceMetadataBehavior smb = new ServiceMetadataBehavior();
			smb.HttpGetEnabled = false;
			Description.Behaviors.Add(smb);

			Description.Behaviors.Add(new ErrorServiceBehavior());

			// Whether or not a debug behavior already exists, the host ends up returning exception
			// details in faults.
			var st = Description.Behaviors.Find<ServiceDebugBehavior>();
			if (st == null)
			{
				Description.Behaviors.Add(new ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
			}
			else if (st.IncludeExceptionDetailInFaults == false)
			{
				st.IncludeExceptionDetailInFaults = true;
			}

			try
			{
				// With openImmediate false, the caller must call Open itself later.
				if (openImmediate)
				{
					Open();
				}
			}
			catch (AddressAlreadyInUseException)
			{
				// A port conflict is reported as a MessageException naming the host and port.
				throw new Tools.MessageException(string.Format(Properties.Resources.MSS_PortNotFree, baseAddress.Host, baseAddress.Port));
			}
		}

		private void WCFServerHost_Faulted(object sender, EventArgs e)
		{

		}

		private string initAddress = "";
		public string InitAddress
		{
			get
			{
				return initAddress;
			}
			set
			{
				initAddress = value;
			}
		}

		private static WCFServerHost POSService
		{
			get
			{
				// The factory returns null, so a missing entry reads as no host.
				return ClientStorage.GetItem<WCFServerHost>("WCFServer.POSService", () =>
				{
					return null;
				});
			}
			set
			{
				ClientStorage.SetItem<WCFServerHost>("WCFServer.POSService", value);
			}
		}

		internal static void Start()
		{
			Start(GlobalGalviren.Config.POSServerUrl.ToString());
		}

		/// <summary>
		/// A changed URL tears down the old host first. After that, a Faulted or Closed host is
		/// aborted and replaced, a Created host is opened, and an Opened or Opening host is left as
		/// it is.
		/// </summary>
		private static void Start(string posServerUrl)
		{
			if (POSService != null && POSService.InitAddress != posServerUrl)
			{
				DestroyService();
			}

			if (POSService == null)
			{
				POSService = new WCFServerHost(posServerUrl, true);
			}
			else
			{
				if (POSService.State == CommunicationState.Faulted || POSService.State == CommunicationState.Closed)
				{
					POSService.Abort();
					POSService = new WCFServerHost(posServerUrl, true);
				}
				else if (POSService.State != CommunicationState.Opened && POSService.State != CommunicationState.Opening)
				{
					POSService.Open();
				}
			}
		}

		internal static void Stop()
		{
			if (POSService != null)
			{
				DestroyService();
			}
		}

		/// <summary>
		/// True only when a host is stored and is Opened or Opening.
		/// </summary>
		public static bool IsLisening
		{
			get
			{
				return (POSService != null && (POSService.State == CommunicationState.Opened || POSService.State == CommunicationState.Opening));
			}
		}

		internal static void DestroyService()
		{
			// Destroy any existing instance of the service
			try
			{
				if (POSService != null)
				{
					// Hosts in any other state are not closed, only dropped from storage.
					if (POSService.State == CommunicationState.Opened || POSService.State == CommunicationState.Opening)
					{
						POSService.Close();
					}
					POSService = null;
				}
			}
			catch (Exception ex)
			{
				// If Close throws, the stored reference is not cleared, because the assignment
				// above is skipped.
				GlobalGalviren.HandleException(ex, true, ex.Message, TraceEventType.Error, null, null, WCFServer.DeviceCode);
			}
		}

		public static Uri GetUrlAddress(string serverIp, int port)
		{
			var builder = new UriBuilder();
			builder.Scheme = Uri.UriSchemeNetTcp;
			builder.Host = serverIp;
			builder.Port = port;
			builder.Path = "/lorviTo/POSServer";
			return builder.Uri;
		}

		public class ErrorServiceBehavior : IServiceBehavior
		{
			public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
			{
			}

			public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
			{
			}

			public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
			{
				// One handler instance is shared by every channel dispatcher, and each dispatcher
				// is cast to ChannelDispatcher.
				var handler = new ErrorHandler();

				foreach (ChannelDispatcherBase dispatcher in serviceHostBase.ChannelDispatchers)
				{
					var cDisp = (ChannelDispatcher)dispatcher;

					cDisp.ErrorHandlers.Add(handler);
				}
			}
		}

		public class ErrorHandler : IErrorHandler
		{
			public void ProvideFault(Exception error, System.ServiceModel.Channels.MessageVersion version, ref Message fault)
			{
			}

			public bool HandleError(Exception error)
			{
				GlobalGalviren.HandleException(error, false, "WCF Server error", TraceEventType.Error, null, null, WCFServer.DeviceCode);
				// Returning false tells WCF the error was not handled here, so it keeps its
				// default handling after logging; ProvideFault leaves the fault unchanged.
				return false;
			}
		}
	}
}
