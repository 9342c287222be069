using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Galviren.Classes.ProcessingData;
using Galviren.Classes;
using Galviren.Properties;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using Galviren.Classes.Device;

namespace Galviren.Classes.Device.ServerService
{
     [System.Diagnostics.DebuggerStepThroughAttribute()]
     [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
     [System.Runtime.InteropServices.ComVisible(false)]
    public class WCFClient : System.ServiceModel.ClientBase<Galviren.Classes.Device.ServerService.IPOSServer>, Galviren.Classes.IPOSClientCommunicator
    {
        private OutputDevice outputDevice;
        private ConnectTestResult lastConnectTestResult;

        [System.Runtime.InteropServices.ComVisible(false)]
        private class ConnectTestResult
        {
            public int TestNo { get; set; }
            public Exception Exception { get; set; }
            public bool Connected { get; set; }
            public WCFClient TestedClient { get; set; }
        }
        private int testNoCounter = 0;

        public WCFClient() 
        {
        }
        
        public WCFClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) 
        {
        }
        
        public WCFClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) 
        {
        }
        
        public WCFClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) 
        {
        }
        
        public WCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) 
        {
        }

        public OutputDevice OutputDevice
        {
            get
            {
                return this.outputDevice;
            }
            set
            {
                this.outputDevice = value;
            }
        }

        public POSServerDevice Driver { get; set; }

        public POSServerAnswer[] SendXml(XmlTask xmlTask)
        {
            POSServerAnswer[] answer = null;
            try
            {
                answer = base.Channel.SendXml(xmlTask);
            }
            catch (TimeoutException ex)
            {
                Tools.MessageException me = new Tools.MessageException(Resources.MSS_TaskTimeoutException, ex);
                Classes.GlobalGalviren.RefreshFunction(false);
                ThrowEx(me);
            }
            return answer;
        }

        public ServerState TestServer(XmlTask xmlTask)
        {
            try
            {
                ServerState ss = null;
                if (Driver != null && Driver.ServerVersion >= new Version(1, 4, 0, 0))
                {
                    ss = base.Channel.TestServerDevice(xmlTask);
                }
                else
                {
                    ss = base.Channel.TestServer();
                }
                return ss;
            }
            catch (TimeoutException ex)
            {
                Tools.MessageException me = new Tools.MessageException(Resources.MSS_TaskTimeoutException, ex);
                Classes.GlobalGalviren.RefreshFunction(false);
                ThrowEx(me);
                return null;
            }
        }

        public static WCFClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver)
        {
            if (config == null)
            {
                throw new Tools.MessageException(Resources.MSS_ConnectionSetupIssue);
            }

            #region RDP
            try
            {
                if (config.TryTSClientIP && System.Windows.Forms.SystemInformation.TerminalServerSession)
                {   // ide o terminalovu session 
                    TSManager.ClientAddress clAddress = null;
                    try
                    {
                        TSManager tsm = new TSManager();
                        clAddress = tsm.GetCurrentClientAddress();
                    }
                    catch (Exception ex)
                    {
                        GlobalGalviren.HandleException(ex, false);
                        clAddress = null;
                    }
                    if (clAddress == null || string.IsNullOrEmpty(clAddress.Address))
                    {
                        if (GlobalGalviren.IsDebugMode)
                        {
                            GlobalGalviren.HandleMessage(TraceEventType.Information, "Nepodarilo sa zistiť adresu TS klienta.");
                        }
                    }
                    else
                    {
                        if (clAddress.Address == config.ServerIP.ToLower())
                        {
                            if (GlobalGalviren.IsDebugMode)
                            {
                                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("TS Client má rovnakú adresu ako nastavený server: {0}.", clAddress.Address));
                            }
                        }
                        else
                        {
                            // snazi sa napojit cez vzdialenu adresu
                            // ak sa nepodari tak pokracuje s localhostom
                            try
                            {
                                POSClientConfig configWithClientIP = config.Clone() as POSClientConfig;
                                configWithClientIP.TryTSClientIP = false;
                                if (GlobalGalviren.IsDebugMode)
                                {
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Začína pokus o spojenia sa cez adresu TS Clienta {0}", clAddress.Address));
                                }
                                configWithClientIP.ServerIP = clAddress.Address;
                                var servicClient = GetNewClient(openImmediate, configWithClientIP, outputDevice, driver, string.IsNullOrEmpty(config.ServerIP) == false);
                                if (servicClient == null)
                                {
                                    throw new Tools.MessageException("", TraceEventType.Warning);
                                }
                                if (GlobalGalviren.IsDebugMode)
                                {
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Napojenie cez adresu TS Clienta {0} bolo úspešné.", clAddress.Address));
                                }
                                return servicClient;
                            }
                            catch (Exception ex)
                            {
                                GlobalGalviren.HandleMessage(TraceEventType.Warning, string.Format(Resources.MSS_TSClientConnectionFailed, clAddress.Address, ex.Message));
                                if (string.IsNullOrEmpty(config.ServerIP))
                                {   // ak chceme len na localhosta daju sa vyhodit exceptiony
                                    throw ex;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false);
            }
            #endregion RDP
            // pokusi sa napojit bezne podla konfiguracie

            bool mayWrite = true;
            if (config.DnsBackup)
            {
                try
                {
                    if (Tools.Net.Dns.DnsResolver.PublicResolver.ConvertToIPAddress(config.ServerIP) == null)
                    {
                        List<System.Net.IPAddress> addrList =
                            Tools.Net.Dns.DnsResolver.PublicResolver.ResolveDns(config.ServerIP, true, ref mayWrite);

                        if (addrList != null && addrList.Count > 0)
                        {
                            if (string.IsNullOrEmpty(LastConnectedServerHost) == false)
                            {
                                addrList = addrList.OrderBy(x => x.ToString() == LastConnectedServerHost
                                                                  ? 0
                                                                  : x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                                                                    ? 1
                                                                    : x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6
                                                                      ? 2
                                                                      : 3).ToList();
                            }

                            foreach (System.Net.IPAddress addr in addrList)
                            {
                                POSClientConfig cfg = config.Clone() as POSClientConfig;
                                cfg.ServerIP = addr.ToString();
                                if (mayWrite == true)
                                {
                                    string retInfo = string.Format(Resources.MSS_AddressLookupProblem, config.ServerIP, cfg.ServerIP);
                                    //log (warning) that problem with dns host name lookup occured. User must be aware about that
                                    GlobalGalviren.HandleMessage(TraceEventType.Warning, retInfo);
                                }
                                try
                                {
                                    var servicClient = GetNewClient(openImmediate, cfg, outputDevice, driver, GlobalGalviren.IsDebugMode);
                                    if (servicClient != null)
                                    {
                                        LastConnectedServerHost = addr.ToString();
                                        return servicClient;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    GlobalGalviren.HandleException(ex, false, string.Format(Resources.MSS_IPConnectionFailed, addr, ex.Message), mayWrite ? TraceEventType.Warning : TraceEventType.Information);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalGalviren.HandleException(ex, false, string.Format(Resources.MSS_AddressLookupFailed, config.ServerIP, ex.Message), TraceEventType.Error);
                }
            }
            var client = GetNewClient(openImmediate, config, outputDevice, driver, true);
            if (client != null)
            {
                LastConnectedServerHost = config.ServerIP;
            }

            return client;
        }

        static string LastConnectedServerHost { get { return Galviren.Core.ClientStorage.GetItem<string>("LastConnectedServerHost", () => default(string)); } set { Galviren.Core.ClientStorage.SetItem<string>("LastConnectedServerHost", value); } }

        public static WCFClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver, bool doesntWriteExceptions)
        {
            if (config == null)
            {
                throw new Tools.MessageException(Resources.MSS_ConnectionSetupIssue);
            }

            try
            {
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                binding.MaxBufferPoolSize = Int32.MaxValue;
                binding.MaxBufferSize = Int32.MaxValue;
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                if (config != null)
                {
                    binding.OpenTimeout = new TimeSpan(0, 0, config.OpenTimeout2 ?? 5);
                    binding.CloseTimeout = new TimeSpan(0, 0, config.CloseTimeout2 ?? 5);
                    binding.ReceiveTimeout = new TimeSpan(0, 0, config.ReceiveTimeout2 ?? 300);
                    binding.SendTimeout = new TimeSpan(0, 0, config.SendTimeout2 ?? 120);
                }
                else
                {
                    binding.OpenTimeout = new TimeSpan(0, 0, 5);
                    binding.CloseTimeout = new TimeSpan(0, 0, 5);
                    binding.ReceiveTimeout = new TimeSpan(0, 0, 300);
                    binding.SendTimeout = new TimeSpan(0, 0, 120);
                }
                EndpointAddress endpointAddress = new EndpointAddress(config.ServerUrl);
                WCFClient client = new WCFClient(binding, endpointAddress);
                client.OutputDevice = outputDevice;
                client.Driver = driver;

                //  oddelenie takymto sposobom je nevhodne
                //  pri zavola sa open z vlakna nevystavi sa cesta v ktorej je volane 
                //  prejde do nejakej hluchej ulicky (zacykli sa)
                //  pridany try pri opene chvilku prebieha mysli sa ze otvoril
                //  ale ak otvorenie zlyha tak je to maskovane ako keby bol otvoreny
                bool testConnectThread = false;
                if (openImmediate)
                {
                    if (testConnectThread == true)
                    {   // stary sposob
                        client.Open();
                    }
                    else
                    {   // novy sposob

                        client.LastConnectTestResult = null;
                        int testNo = client.TestNoCounter++;
                        System.Threading.Thread t = new System.Threading.Thread(client.AsyncOpenConnection);
                        t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                        t.IsBackground = true;
                        ConnectTestResult ctr = new ConnectTestResult()
                        {
                            Connected = false,
                            Exception = null,
                            TestedClient = client,
                            TestNo = testNo
                        };
                        t.Start(ctr);

                        // join length je vyberane ako configuracie OpenTimeout prvok
                        // ak nie je nastaveny tak default je 5 ako v kode vyssie
                        t.Join(new TimeSpan(0, 0, config == null ? 5 : config.OpenTimeout2 ?? 5));
                        // na tomto mieste zabija thread na to aby sa neskonilo otvorenie spojenia
                        try
                        {
                            t.Abort();
                        }
                        catch (Exception ex)
                        {
                            if (doesntWriteExceptions == false)
                            {
                                GlobalGalviren.HandleException(outputDevice, ex, false);
                            }
                        }

                        if (client.LastConnectTestResult == null || client.LastConnectTestResult.Connected == false)
                        {
                            if (client.LastConnectTestResult == null)
                            {
                                throw new Tools.MessageException(
                                    string.Format(Resources.MSS_ConnectionFailed5, config == null ? 5 : config.OpenTimeout2 ?? 5, config.ServerIP),
                                    TraceEventType.Error,
                                    true);
                            }
                            throw client.LastConnectTestResult.Exception;
                        }
                    }
                }
                return client;
            }
            catch (Exception ex)
            {
                string retInfo = string.Format(Resources.MSS_ConnectionFailed2, config.ServerIP);
                if (doesntWriteExceptions == false)
                {
                    GlobalGalviren.HandleException(outputDevice, ex, false);
                    outputDevice.DeviceState.SetState(retInfo, TraceEventType.Error, false, false);
                    GlobalGalviren.RefreshFunction(false);
                }
                throw new Tools.MessageException(retInfo, TraceEventType.Error, ex);
            }
        }

        private ConnectTestResult LastConnectTestResult
        {
            get
            {
                return this.lastConnectTestResult;
            }
            set
            {
                this.lastConnectTestResult = value;
            }
        }

        public int TestNoCounter
        {
            get
            {
                return this.testNoCounter;
            }
            set
            {
                this.testNoCounter = value;
            }
        }

        /// <summary>
        /// Zmena na open connection v pozadi (thread)...
        /// </summary>
        /// <param name="connectTestResultObj"></param>
        private void AsyncOpenConnection(object connectTestResultObj)
        {   // zmena na open connection v pozadi ...
            ConnectTestResult ctr = connectTestResultObj as ConnectTestResult;
            try
            {
                ctr.TestedClient.Open();
                ctr.Connected = true;
            }
            catch (Exception exception_)
            {
                ctr.Connected = false;
                ctr.Exception = exception_;
            }
            finally
            {
                this.LastConnectTestResult = ctr;
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        public bool IsOpen
        {
            get { return State != CommunicationState.Faulted && State != CommunicationState.Closed && State != CommunicationState.Closing; }
        }

        /// <summary>
        /// Metoda vyhodi omea nameravanu exceptionu vnotri exceptiony moze byt schovana inna exeption rozdelenie oboch je dolezitebuduce mozno pre vypisanie do logu ...
        /// </summary>
        /// <param name="ex"></param>
        internal void ThrowEx(Exception ex)
        {
            if (ex != null && ex.Message.IndexOf("|**| ") >= 0)
            {
                ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
            }
            try
            {
                GlobalGalviren.HandleException(this.OutputDevice, ex, false);
            }
            catch (Exception) { }
            throw ex;
        }

        public void ReconnectAllClients(int milisecondToReconnect)
        {
        }
    }
}
