using Galviren;
using Galviren.Devices.ServerService;
using Galviren.ProcessingData;
using Galviren.Properties;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Tools;

namespace Galviren.Devices.ServerService
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [ComVisible(false)]
    public class WCFClient : System.ServiceModel.ClientBase<IPOSServer>, ICommClientCommunicator
    {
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
        { }

        private IOutputDevice outputDevice;

        public IOutputDevice OutputDevice
        {
            get { return outputDevice; }
            set { outputDevice = value; }
        }

        public ICommServerDevice Driver { get; set; }

        #region XML

        public CommServerAnswer[] SendXml(GalvirenJobData xmlTask)
        {
            CommServerAnswer[] retVal = null;
            try
            {
                retVal = base.Channel.SendJob(xmlTask);
            }
            catch (TimeoutException te)
            {
                MessageException mex = new MessageException(Resources.MSS_TaskTimeoutException, te, new object[] { });
                GlobalGalviren.RefreshFunction(false);

                ThrowEx(mex);
            }
            return retVal;
        }

        public ServerState TestServer(GalvirenJobData xmlTask)
        {
            try
            {
                return base.Channel.TestServerDevice(xmlTask);
            }
            catch (TimeoutException te)
            {
                MessageException mex = new MessageException(Resources.MSS_TaskTimeoutException, te, new object[] { });
                GlobalGalviren.RefreshFunction(false);

                ThrowEx(mex);
                return null;
            }


        }

        #endregion


        #region connection

        /// <summary>
        /// Funkcia sa snaží autmaticky nájsť a inicializovať Server na základe overenia zapojených Serverov
        /// </summary>
        /// <exception cref="MessageException"></exception>
        public static WCFClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver)
        {
            if (config == null)
            {
                throw new MessageException(Resources.MSS_ConnectionSetupIssue);
            }
            
            try
            {
                if (config.TryTSClientIP)
                {
                    // ak je Client pripojeny cez TSCLient tak skusit najprv adresu TS Clienta namiesto adresy Servera
                    if (SystemInformation.TerminalServerSession)
                    {
                        TSManager.ClientAddress clientAddr = null;
                        try
                        {
                            TSManager ts = new TSManager();
                            clientAddr = ts.GetCurrentClientAddress();
                        }
                        catch (Exception ex)
                        {
                            GlobalGalviren.HandleException(ex, 
                                false, 
                                ex.Message, 
                                TraceEventType.Error, 
                                null, 
                                null, 
                                DeviceCode);
                            clientAddr = null;
                        }

                        if (clientAddr == null || string.IsNullOrEmpty(clientAddr.Address))
                        {
                            if (GlobalGalviren.IsDebugMode)
                            {
                                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Nepodarilo sa zistiť adresu TS klienta."), false);
                            }
                        }
                        else if (!string.IsNullOrEmpty(config.ServerIP) && clientAddr.Address == config.ServerIP.ToLower())
                        {
                            if (GlobalGalviren.IsDebugMode)
                            {
                                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("TS Client má rovnakú adresu ako nastavený server: {0}.", clientAddr.Address), false);
                            }
                        }
                        else
                        {
                            try
                            {
                                POSClientConfig tmpConfig = config.Clone() as POSClientConfig;
                                tmpConfig.TryTSClientIP = false; // zabranuje nekonecnej rekurzii
                                if (GlobalGalviren.IsDebugMode)
                                {
                                    GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Začína pokus o spojenia sa cez adresu TS Clienta {0}", clientAddr.Address), false);
                                }
                                tmpConfig.ServerIP = clientAddr.Address;
                                WCFClient tmpRetVal = GetNewClient(openImmediate, tmpConfig, outputDevice, driver, !String.IsNullOrEmpty(config.ServerIP));
                                if (tmpRetVal == null)
                                {
                                    throw new MessageException("", TraceEventType.Warning);
                                }
                                else
                                {
                                    if (GlobalGalviren.IsDebugMode)
                                    {
                                        GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Napojenie cez adresu TS Clienta {0} bolo úspešné.", clientAddr.Address), false);
                                    }
                                    return tmpRetVal;
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalGalviren.HandleMessage(TraceEventType.Warning, String.Format(Resources.MSS_TSClientConnectionFailed, clientAddr.Address, ex.Message), false);
                                if (string.IsNullOrEmpty(config.ServerIP))
                                {
                                    throw ex;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
            }

            WCFClient retVal = GetNewClient(openImmediate, config, outputDevice, driver, true);
            if (retVal != null)
            {
                LastConnectedServerHost = config.ServerIP;
            }
            return retVal;
        }

        static string DeviceCode = "WCF";

        private static string LastConnectedServerHost
        {
            get
            {
                return Core.ClientStorage.GetItem<string>("LastConnectedServerHost", delegate ()
                {
                    return null;
                });
            }
            set
            {
                Core.ClientStorage.SetItem("LastConnectedServerHost", value);
            }
        }


        /// <summary>
        /// Vrati novu client triedu, client moze byt automaticky otvoreny, v tomto pripade vyhodi vynimku ak sa ho nepodari otvorit, alebo ak nastala chyba
        /// </summary>
        public static WCFClient GetNewClient(bool openImmediate, POSClientConfig config, OutputDevice outputDevice, POSServerDevice driver, bool doesntWriteExceptions)
        {
            if (config == null)
            {
                throw new MessageException(Resources.MSS_ConnectionSetupIssue);
            }
            try
            {
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;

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


                EndpointAddress endPointAddress = new EndpointAddress(config.ServerUrl);


                WCFClient retVal = new WCFClient(binding, endPointAddress);
                retVal.OutputDevice = outputDevice;
                retVal.Driver = driver;

                bool makeTestClientAsync = false;

                if (openImmediate == true)
                {
                    if (makeTestClientAsync)
                    {
                        retVal.Open();
                    }
                    else
                    {
                        retVal.LastConnectTestResult = null;
                        int myTestNo = retVal.TestNoCounter++;

                        Thread testClient = new Thread(retVal.AsyncOpenConnection);
                        testClient.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        testClient.IsBackground = true;

                        ConnectTestResult ctr = new ConnectTestResult { Connected = false, Exception = null, TestedClient = retVal, TestNo = myTestNo };

                        testClient.Start(ctr);

                        testClient.Join(new TimeSpan(0, 0, config == null ? 5 : config.OpenTimeout2 ?? 5));// cakanie na ukoncenie pokusu o spojenie

                        try
                        {
                            testClient.Abort();
                        }
                        catch (Exception ex)
                        {
                            if (!doesntWriteExceptions)
                            {
                                GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
                            }
                        }

                        if (retVal.LastConnectTestResult == null || !retVal.LastConnectTestResult.Connected)
                        {
                            if (retVal.LastConnectTestResult == null)
                            {
                                throw new MessageException(String.Format(Resources.MSS_ConnectionFailed5, config == null ? 5 : config.OpenTimeout2 ?? 5, config.ServerIP), TraceEventType.Error, true);
                            }
                            else
                            {
                                throw retVal.LastConnectTestResult.Exception;
                            }
                        }
                    }
                }

                return retVal;


            }
            catch (Exception ex)
            {
                string message = String.Format(Resources.MSS_ConnectionFailed2, config.ServerIP);

                if (!doesntWriteExceptions)
                {
                    GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
                    outputDevice.DeviceState.SetState(message, TraceEventType.Error);
                    GlobalGalviren.RefreshFunction(false);
                }

                throw new MessageException(message, TraceEventType.Error, ex);
            }
        }
        #endregion

        private ConnectTestResult LastConnectTestResult { get; set; }
        private int testNoCounter;
        public int TestNoCounter { get { return testNoCounter; } set { testNoCounter = value; } }

        [ComVisible(false)]
        class ConnectTestResult
        {
            public int TestNo { get; set; }
            public Exception Exception { get; set; }
            public bool Connected { get; set; }
            public WCFClient TestedClient { get; set; }
        }


        private void AsyncOpenConnection(Object connectTestResultObj)
        {
            ConnectTestResult ctr = connectTestResultObj as ConnectTestResult;

            try
            {
                ctr.TestedClient.Open();
                ctr.Connected = true;

            }
            catch (Exception ex)
            {
                ctr.Connected = false;
                ctr.Exception = ex;
            }
            finally
            {
                LastConnectTestResult = ctr;
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        public bool IsOpen
        {
            get
            {
                if (this.State != CommunicationState.Faulted &&
                    this.State != CommunicationState.Closed &&
                    this.State != CommunicationState.Closing)
                {
                    return true;
                }
                return false;
            }
        }

        internal void ThrowEx(Exception ex)
        {
            if (ex != null)
            {
                if (ex.Message.IndexOf("|**| ") >= 0)
                {
                    ex = new Exception(ex.Message.Substring(ex.Message.IndexOf("|**| ") + "|**| ".Length, ex.Message.IndexOf("|**| ", ex.Message.IndexOf("|**| ") + "|**| ".Length) - ex.Message.IndexOf("|**| ") - "|**| ".Length), ex);
                }
            }
            try
            {
                GlobalGalviren.HandleException(ex, false, ex.Message, TraceEventType.Error, null, null, DeviceCode);
            }
            catch (Exception ex2)
            { }
            throw ex;
        }

        #region ICommClientCommunicator Members

        public void ReconnectAllClients(int milisecondToReconnect)
        {
        }

        #endregion

        public bool CancelJob(GalvirenJobData jobData, bool throwEx = false)
        {
            throw new NotSupportedException();
        }
    }
}
