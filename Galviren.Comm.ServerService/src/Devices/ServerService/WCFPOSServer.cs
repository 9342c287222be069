/*
 * Serves as the WCF entry point that takes job and test requests from clients, logs each caller
 * and passes the work to POSServerBase. Each request first logs its arrival, then takes a lock
 * object held in ClientStorage, turns POSServerBase.UseJSON off for the call and turns it back on
 * in finally, so requests through this class run one at a time with the flag off.
 */
using Galviren.Models.Devices;
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Web;
using System.Windows.Forms;

namespace Galviren.Devices.ServerService
{
	[System.Runtime.InteropServices.ComVisible(false)]
	[ServiceBehavior(AddressFilterMode = AddressFilterMode.Any)]
	public class WCFPOSServer : IPOSServer
	{
		public const string MesssageTag = "|**| ";

		/// <summary>
		/// The lock object is stored under a fixed key, and the factory creates it when it is
		/// absent, so requests lock whatever object the storage holds for that key.
		/// </summary>
		private static object lockComm
		{
			get
			{
				return Core.ClientStorage.GetItem<object>("WCFServer.lockComm", () =>
				{
					return new object();
				});
			}
		}

		public CommServerAnswer[] SendJob(GalvirenJobData xmlTask)
		{
			// Logs an empty message before waiting on the lock, so the caller's arrival is
			// recorded even while another request holds it.
			LogClientRequest("");
			// The format flag is shared, so it is set back before the next request takes the lock.
			lock (lockComm)
			{
				try
				{
					// log the client IP address + port
					LogClientRequest(string.Format(Properties.Resources.MSS_ActionInProgress, GetAddressAsString(), xmlTask?.Guid));

					// A null job goes on to JobExecute unchanged.
					if (xmlTask != null)
					{
						xmlTask.SourceServerType = CommServerType.WcfServer;
					}
					POSServerBase.UseJSON = false;
					var answers = POSServerBase.JobExecute(xmlTask, null, true);
					return answers;
				}
				finally
				{
					POSServerBase.UseJSON = true;
				}
			}
		}

		public ServerState TestServer()
		{
			// Same test as TestServerDevice, run without a job.
			return TestServerDevice(null);
		}

		public ServerState TestServerDevice(GalvirenJobData xmlTask)
		{
			LogClientRequest("");
			lock (lockComm)
			{
				try
				{
					// log the client IP address + port
					LogClientRequest(string.Format(Properties.Resources.MSS_TestActionInProgress, GetAddressAsString()));

					POSServerBase.UseJSON = false;
					var result = POSServerBase.TestServerDevice(xmlTask, true);
					return result;
				}
				finally
				{
					POSServerBase.UseJSON = true;
				}
			}
		}

		public string GetServerAppVersion()
		{
			return Application.ProductVersion;
		}

		private string GetAddressAsString()
		{
			try
			{
				var prop = System.ServiceModel.OperationContext.Current.IncomingMessageProperties[System.ServiceModel.Channels.RemoteEndpointMessageProperty.Name] as System.ServiceModel.Channels.RemoteEndpointMessageProperty;
				// Mono's net.tcp gives no remote endpoint property.
				string msg = prop == null ? "" : $"{prop.Address}:{prop.Port}";
				return msg;
			}
			catch (Exception ex)
			{
				GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, WCFServer.DeviceCode);
				// On failure the exception text is returned in place of the address, so the
				// request still gets logged.
				return ex.Message;
			}
		}

		private void LogClientRequest(string message)
		{
			try
			{
				var context = HttpContext.Current;
				if (context != null)
				{
					var innerRequest = context.Request;
					if (innerRequest != null)
					{
						message = $"{innerRequest.UserHostAddress}: {message}";
					}
				}
				GlobalGalviren.ServerManager.LogAction(message);
			}
			catch (Exception ex)
			{
				// Logging errors are reported and then dropped, so a failed log never stops the
				// request.
				GlobalGalviren.HandleException(ex, false, message, TraceEventType.Error, null, null, WCFServer.DeviceCode);
				return;
			}
		}
	}
}
