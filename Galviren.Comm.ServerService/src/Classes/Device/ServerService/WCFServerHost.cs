/*
 * Hosts the POS server service over WCF, keeping one host instance in ClientStorage under a fixed
 * key. Start creates and opens a host for the configured URL and replaces an existing host whose
 * InitAddress differs. It reopens a kept host only when that host is neither opened nor opening.
 * Stop and DestroyService close the host and clear the stored reference. The constructor chooses
 * the binding from the URL scheme (net.tcp, http or net.pipe) and forces exception details into
 * faults.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using Galviren.Classes;
using Galviren.Properties;

namespace Galviren.Classes.Device.ServerService
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class WCFServerHost : ServiceHost
    {
        /// <summary>
        /// The default URL repeats the default port and the path used by GetUrlAddress, so the
        /// three must change together.
        /// </summary>
        public const string POSServerURLDefault = "net.tcp://localhost:21209/lorviTo/POSServer";
        public const string POSServerDefaultIP  = "localhost";
        public const int POSServerDefaultPort = 21209;

        /// <summary>
        /// The address the host was built for, after default substitution; Start compares it to
        /// decide whether to replace the host.
        /// </summary>
        private string initAddress = "";


        /// <summary>
        /// The base call substitutes the default URL itself because the base address is fixed
        /// before the constructor body runs.
        /// </summary>
        public WCFServerHost(string endPointAddress, bool openImmediate)
            : base(typeof(WCFPOSServer), new Uri[] { new Uri(string.IsNullOrEmpty(endPointAddress) ? "net.tcp://localhost:21209/lorviTo/POSServer" : endPointAddress) })
        {
            if (string.IsNullOrEmpty(endPointAddress))
            {
                endPointAddress = POSServerURLDefault;
            }
            InitAddress = endPointAddress;
            Uri baseAddress = new Uri(endPointAddress);
            if (endPointAddress.StartsWith("net.tcp"))
            {
                // No security, maximum quotas and maximum message sizes, the same settings
                // WCFClient.GetNewClient uses, so large XML messages fit in both directions.
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                binding.MaxBufferPoolSize = Int32.MaxValue;
                binding.MaxBufferSize = Int32.MaxValue;
                binding.MaxReceivedMessageSize = Int32.MaxValue;

                AddServiceEndpoint(typeof(IPOSServer), binding, baseAddress);
               
            }
            else if (endPointAddress.StartsWith("http"))
            {   // HTTP Adresa
                AddServiceEndpoint(typeof(IPOSServer), new WSHttpBinding(), baseAddress);
            }
            else if (endPointAddress.StartsWith("net.pipe"))
            {
                AddServiceEndpoint(typeof(IPOSServer), new NetNamedPipeBinding(), baseAddress);
            }
            else
            {
                // Any other scheme is rejected before the host is opened.
                throw new Tools.MessageException(Resources.MSS_AddressFormatInvalid);
            }

            ServiceMetadataBehavior smb = new ServiceMetadataBehavior();
            smb.HttpGetEnabled = false;
            Description.Behaviors.Add(smb);

            //IncludeExceptionDetailInFaults nastavene na true
            //vynimku detaily vo fault message
            ServiceDebugBehavior serviceDebugBehavior = Description.Behaviors.Find<ServiceDebugBehavior>();
            // Exception details are forced on whether or not a debug behavior already exists, so
            // faults carry the server's exception text to clients.
            if (serviceDebugBehavior == null)
            {
                Description.Behaviors.Add(new ServiceDebugBehavior()
                {
                    IncludeExceptionDetailInFaults = true
                });
            }
            else if (serviceDebugBehavior.IncludeExceptionDetailInFaults == false)
            {
                serviceDebugBehavior.IncludeExceptionDetailInFaults = true;
            }

            // Only a busy port is turned into a message naming host and port; other Open failures
            // propagate unchanged.
            try
            {

                if (openImmediate)
                {
                    this.Open();
                }
            }
            catch (AddressAlreadyInUseException)
            {
                throw new Tools.MessageException(string.Format(Resources.MSS_PortNotFree, baseAddress.Host, baseAddress.Port));
            }
        }

        public string InitAddress
        {
            get { return initAddress; }
            set { initAddress = value; }
        }

        static WCFServerHost POSService { get { return Galviren.Core.ClientStorage.GetItem<WCFServerHost>("WCFServer.POSService", () => default(WCFServerHost)); } set { Galviren.Core.ClientStorage.SetItem<WCFServerHost>("WCFServer.POSService", value); } }

        internal static void Start()
        {
            Start(GlobalGalviren.Config.POSServerUrl.ToString());
        }

        private static void Start(string posServerUrl)
        {
            // A host built for another URL is destroyed first, so the next check creates one for
            // the new address.
            if (POSService != null && POSService.InitAddress != posServerUrl)
                DestroyService();

            if (POSService == null)
            {
                // Constructed with openImmediate true, so the new host is already open here.
                POSService = new WCFServerHost(posServerUrl, true);
                return;
            }

            // A kept host for the same URL is opened only when it is neither Opened nor Opening.
            if(POSService.State != System.ServiceModel.CommunicationState.Opened 
                && POSService.State != System.ServiceModel.CommunicationState.Opening)
                POSService.Open();
        }

        internal static void Stop()
        {
            if (POSService != null)
            {
                DestroyService();
            }
        }

        public static bool IsLisening
        {
            get
            {
                // Opening counts as listening, the same states Start and DestroyService treat as
                // active.
                return POSService != null 
                    && (POSService.State == System.ServiceModel.CommunicationState.Opened 
                    || POSService.State == System.ServiceModel.CommunicationState.Opening);
            }
        }

        internal static void DestroyService()
        {
            try
            {
                if (POSService != null)
                {
                    // Close is called only in the active states; if it throws, the catch logs the
                    // exception and POSService is not cleared.
                    if (POSService.State == System.ServiceModel.CommunicationState.Opened
                        || POSService.State == System.ServiceModel.CommunicationState.Opening)
                        POSService.Close();
                    POSService = null;
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, true);
            }
        }

        /// <summary>
        /// vrati url pouzite v komunikacii pre pos server na hoste danom parametrami
        /// </summary>
        /// <param name="serverIp">adresa host systemu na ktory sa bude pristupovat</param>
        /// <param name="port">port na pokus o spojenie</param>
        /// <returns></returns>
        public static Uri GetUrlAddress(string serverIp, int port)
        {
            return new UriBuilder(Uri.UriSchemeNetTcp,serverIp, port, "/lorviTo/POSServer").Uri;
        }


    }
}
