/*
 * Implements the POS server WCF contract by passing each request or test to POSServerBase. Each
 * call is logged through the server manager with the caller's address, then runs under a lock
 * object fetched from ClientStorage under a fixed key. Afterwards, whether it returns or throws,
 * progress is reset to zero.
 */
using Galviren.Classes;
using Galviren.Classes.ProcessingData;
using Galviren.Core;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;
using Tools.Exception;

namespace Galviren.Classes.Device.ServerService
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [ServiceBehavior(AddressFilterMode = AddressFilterMode.Any)]
    public class WCFPOSServer : IPOSServer
    {
        public const string MesssageTag = "|**| ";

        public WCFPOSServer()
        {

        }

        /// <summary>
        /// Requests are serialised only while ClientStorage hands back the same object for this key
        /// on every access.
        /// </summary>
        private static object lockComm
        {
            get
            {
                return ClientStorage.GetItem("WCFServer.lockComm", () => new object());
            }
        }

        #region IPOSServer Member

        public POSServerAnswer[] SendXml(XmlTask xmlTask)
        {
            // An empty entry is logged before waiting on the lock, so the request is recorded even
            // while another call holds it.
            LogClientRequest("");

            try
            {
                lock (lockComm)
                {
                    LogClientRequest(string.Format(Galviren.Properties.Resources.MSS_ActionInProgress, GetAddressAsString(), xmlTask?.Guid));

                    // The source is marked as WCF only when a task was given. A null task still
                    // goes to POSServerBase.
                    if (xmlTask != null) xmlTask.SourceServerType = ListeningServerType.WCF;
                    return POSServerBase.SendXml(xmlTask, null);
                }
            }
            finally
            {
                Galviren.Classes.GlobalGalviren.ShowProgress(0);
            }
        }

        public ServerState TestServer()
        {
            // A server test is a device test with no task.
            return TestServerDevice(null);
        }

        public ServerState TestServerDevice(XmlTask xmlTask)
        {
            LogClientRequest("");

            try
            {
                lock (lockComm)
                {
                    LogClientRequest(string.Format(Galviren.Properties.Resources.MSS_TestActionInProgress, GetAddressAsString()));
                    return POSServerBase.TestServerDevice(xmlTask, true);
                }
            }
            finally
            {
                Galviren.Classes.GlobalGalviren.ShowProgress(0);
            }
        }

        public string GetServerAppVersion()
        {
            return System.Windows.Forms.Application.ProductVersion;
        }

        #endregion IPOSServer Member

        private string GetAddressAsString()
        {
            try
            {
                // With no operation context or endpoint property, the exception is handled and its
                // message stands in for the address.
                var endpoint = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                return string.Format("{0}:{1}", endpoint.Address, endpoint.Port);
            }
            catch (Exception exception)
            {
                GlobalGalviren.HandleException(exception, false);
                return exception.Message;
            }
        }

        private void LogClientRequest(string message)
        {
            try
            {
                if (HttpContext.Current != null && HttpContext.Current.Request != null)
                {
                    message = string.Format("{1}: {0}", message, HttpContext.Current.Request.UserHostAddress);
                }
                GlobalGalviren.ServerManager.LogAction(message);
            }
            catch (Exception exception)
            {
                // A logging failure goes to HandleException with the message instead of
                // propagating out of the request.
                GlobalGalviren.HandleException(exception, false, message);
            }
        }
    }
}
