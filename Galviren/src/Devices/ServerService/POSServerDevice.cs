/*
 * Acts as a cash-register driver that forwards operations to a remote POS server instead of
 * talking to hardware. Each command is wrapped as a one-command Bill, serialized to XML, tagged
 * with the first configured server device code, and sent through a lazily created ICommClient.
 * That client is closed after every send and replaced when it no longer reports itself open.
 * Report and state queries scan the returned answers for the matching command. Operations this
 * path does not carry return fixed values or do nothing. The sync and progress flags of each
 * request are copied from the job currently active in the server's job queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galviren.ProcessingData;
using Galviren.Properties;
using Tools;

namespace Galviren.Devices.ServerService
{
    public class POSServerDevice : IOutputDriver, IDisposable, ICash, ICommServerDevice
    {
        /// <summary>
        /// Serializes the creation of a replacement client; the fast path in POSClient reads the
        /// field without taking this lock.
        /// </summary>
        readonly object posClientInitializationLock = new object();

        private IOutputDevice outputDevice;
        /// <summary>
        /// Volatile, so the unlocked read in POSClient sees a client that another thread has
        /// published.
        /// </summary>
        private volatile ICommClient posClient;
        System.Version serverVersion = new System.Version(2, 0, 0, 0);
        private List<DeviceState4> serverDevicesStates;

        /// <summary>
        /// The concrete OutputDevice is required because POSClient casts OutputDevice back to it to
        /// read the configuration.
        /// </summary>
        public POSServerDevice(OutputDevice outputDevice)
        {
            this.OutputDevice = outputDevice;
        }

        public InfoDevice GetDeviceInfo()
        {
            return null;
        }
        #region IOutputDriver and ICommServerDevice Members
        /// <summary>
        /// POS Device OutputDevice.
        /// </summary>
        public IOutputDevice OutputDevice
        {
            get { return this.outputDevice; }
            set { this.outputDevice = value; }
        }

        /// <summary>
        /// Gets POS client.
        /// </summary>
        public ICommClient POSClient
        {
            get
            {
                // Double-checked access: an open client is returned without locking; otherwise the
                // check is repeated under the lock, so only one thread builds a replacement.
                ICommClient client = this.posClient;
                if (client != null && client.IsOpen)
                {
                    return client;
                }

                lock (this.posClientInitializationLock)
                {
                    client = this.posClient;

                    // reinit client
                    if (client != null && client.IsOpen)
                    {
                        return client;
                    }

                    // dispose current client asynchronously
                    if (client != null)
                    {
                        var clientToDispose = client;
                        // The stale client is disposed on a background task, so the caller does
                        // not wait for it; this method does not observe exceptions from that task.
                        System.Threading.Tasks.Task.Factory.StartNew(() => clientToDispose.Dispose());
                    }
                    
                    // Builds a new client from the device's POSClientConfig, passing this driver
                    // along, and publishes it before returning.
                    client = Galviren.Devices.ServerService.POSClient.GetNewClient(true, (OutputDevice as OutputDevice).ConfigDevice.ConfigDeviceInternal as POSClientConfig, OutputDevice as OutputDevice, this);
                    this.posClient = client;

                    return client;
                }
            }
        }

        public System.Version ServerVersion { get => serverVersion; set => serverVersion = value; }

        public void InitDriver()
        {
        }

        public List<DeviceState4> ServerDevicesStates
        {
            get
            {
                // Created on first read, so this getter never returns null; an assigned null is
                // replaced by a new empty list on the next read.
                if (serverDevicesStates == null)
                {
                    serverDevicesStates = new List<DeviceState4>();
                }

                return serverDevicesStates;
            }
            set { serverDevicesStates = value; }
        }
        /// <summary>
        /// Only the first code is used when tagging bills and tests.
        /// </summary>
        public List<string> ServerDeviceCodes { get; set; }
    
        #endregion

        #region IOutputDriver Members

        public DeviceType DeviceType
        {
            get { return DeviceType.POSServerClient; }
        }

        public bool PortOpen
        {
            // Always reports true, and writes are ignored.
            get { return true; }
            set { }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // A failing client Dispose is reported through the output device without rethrowing,
            // and the field is cleared either way, so the next POSClient access builds a new
            // client.
            if (this.posClient != null)
            {
                try
                {
                    this.posClient.Dispose();
                }
                catch (Exception ex)
                {
                    this.OutputDevice.HandleException(ex, false);
                }
                this.posClient = null;
            }
        }

        /// <summary>
        /// Check Identity of device.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return false;
        }

        #endregion

        #region ICash Members

        public bool OpenCashDrawer()
        {
            // The bool overload of SendCommand returns true whenever the send does not throw, and
            // the answers are ignored.
            return this.SendCommand(Command.OpenDrawer, false, true);
        }

        public bool SendBill(Bill bill)
        {
            // Returns true without sending anything.
            return true;
        }

        public bool XReport()
        {
            return this.SendCommand(Command.XReport, false, true);
        }

        public DayReportInfo DayReport()
        {
            // The first answer for DayReport wins. With no matching answer, a connection-failure
            // MessageException is thrown.
            CommServerAnswer[] calcAnswers = this.SendCommand(Bill.GetCmdTextIdent(Command.DayReport), false, true);
            if (calcAnswers != null && calcAnswers.Length > 0)
            {
                foreach (var calcAnswer in calcAnswers)
                {
                    if (calcAnswer != null && calcAnswer.Command == Command.DayReport)
                    {
                        return calcAnswer.DayReportInfo;
                    }
                }
            }

            throw new MessageException(Resources.MSS_ConnectionFailed6, System.Diagnostics.TraceEventType.Error, true);
        }

        public MonthReportInfo MonthReport()
        {
            // The first MonthReport answer wins; otherwise a connection-failure MessageException
            // is thrown.
            CommServerAnswer[] calcAnswers = this.SendCommand(Bill.GetCmdTextIdent(Command.MonthReport), false, true);
            if (calcAnswers != null && calcAnswers.Length > 0)
            {
                foreach (var calcAnswer in calcAnswers)
                {
                    if (calcAnswer != null && calcAnswer.Command == Command.MonthReport)
                    {
                        return calcAnswer.MonthReportInfo;
                    }
                }
            }

            throw new MessageException(Resources.MSS_ConnectionFailed6, System.Diagnostics.TraceEventType.Error, true);
        }

        public bool TestDevice(int situation = 0)
        {
            return TestDevice(true, situation);
        }

        public bool TestDevice(bool handleException, int situation = 0)
        {
            GalvirenJobData data = new GalvirenJobData
            {
                ShowProgress = false,
                IsAsync = false
            };
            data.Bill = new Bill();
            // The test bill is tagged with the first server device code, when one is set, just as
            // SendCommand tags its bills.
            if (this.ServerDeviceCodes != null && this.ServerDeviceCodes.Count > 0)
            {
                data.Bill.DeviceInfo = new DeviceInfo();
                data.Bill.DeviceInfo.Code = ((IEnumerable<string>)this.ServerDeviceCodes).FirstOrDefault();
            }
            POSClient.TestDevice(data, this.ServerDeviceCodes != null && this.ServerDeviceCodes.Count > 0 ? this.ServerDeviceCodes.FirstOrDefault() : null, handleException);

            // device connected and rady to sale => return true!
            if (((DeviceState)this.OutputDevice.DeviceState).DeviceConnected && ((DeviceState)this.OutputDevice.DeviceState).DeviceReadyToSale)
            {
                return true;
            }

            throw new MessageException(((DeviceState)this.OutputDevice.DeviceState).EventText, ((DeviceState)this.OutputDevice.DeviceState).EventType);
        }
        
        public bool TestPrinter()
        {
            return true;
        }

        public int GetLastBillNo()
        {
            // Returns the first positive bill number among the answers, or 0 if there is none.
            CommServerAnswer[] calcAnswers = this.SendCommand(Bill.GetCmdTextIdent(Command.GetLastBillNo), false, true);
            if (calcAnswers != null && calcAnswers.Length > 0)
            {
                foreach (var calcAnswer in calcAnswers)
                {
                    if (calcAnswer != null && calcAnswer.BillNo > 0)
                    {
                        return calcAnswer.BillNo;
                    }
                }
            }

            return 0;
        }

        public bool IsDrawerOpened()
        {
            // Only the first non-null answer is inspected, whatever its command, and its Data is
            // converted to bool.
            CommServerAnswer[] calcAnswers = this.SendCommand(Bill.GetCmdTextIdent(Command.IsDrawerOpened), false, true);
            if (calcAnswers != null && calcAnswers.Length > 0)
            {
                foreach (var calcAnswer in calcAnswers)
                {
                    if (calcAnswer != null)
                    {
                        return (bool)ToolsLocal.ConvertType(calcAnswer.Data, typeof(bool), false);
                    }
                }
            }

            return false;
        }

        public bool CopyLastBill()
        {
            return this.SendCommand(Command.PrintCopyBill, false, true);
        }

        public bool SetTime(DateTime dateTime)
        {
            // Setting the time is not carried over this path and always reports false.
            return false;
        }

        public bool CopyLastDayReport()
        {
            return this.SendCommand(Command.CopyDayReport, false, true);
        }

        public bool CopyLastMonthReport()
        {
            return this.SendCommand(Command.CopyMonthReport, false, true);
        }

        public JournalStateInfo GetJournalMemoryState()
        {
            // The first GetJournalMemoryState answer wins; otherwise a connection-failure
            // MessageException is thrown.
            CommServerAnswer[] calcAnswers = this.SendCommand(Bill.GetCmdTextIdent(Command.GetJournalMemoryState), false, true);
            if (calcAnswers != null && calcAnswers.Length > 0)
            {
                foreach (var calcAnswer in calcAnswers)
                {
                    if (calcAnswer != null && calcAnswer.Command == Command.GetJournalMemoryState)
                    {
                        return calcAnswer.JournalStateInfo;
                    }
                }
            }

            throw new MessageException(Resources.MSS_ConnectionFailed6, System.Diagnostics.TraceEventType.Error, true);
        }

        public void ExportJournalToExternDevice()
        {
            this.SendCommand(Command.ExportJournalToExternDevice, false, true);
        }

        public void AffirmCurrentInspectionRequest()
        {
            this.SendCommand(Command.ConfirmInspectionRequest, false, true);
        }

        public bool PrintFreeText(string text)
        {
            return true;
        }

        public void DisplayRunDemo()
        {

        }

        public void DisplayText(int position, string text)
        {

        }

        public void DisplayClear()
        {

        }

        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            // No return info is produced for cash movements; both CashIn and CashOut return null.
            return null;
        }

        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            return null;
        }

        #endregion

        public event ShowProgressEventHandler ShowProgress;
        private void ShowProgressMethod(int progress)
        {
            if (this.ShowProgress != null)
            {
                this.ShowProgress(progress);
            }
        }

        public event DeviceState4.ChangeStateHandler ChangeState;

        public void DisplayData(DisplayData data)
        {
        }

        public bool GetTestModeState()
        {
            return false;
        }

        #region ICommServerDevice Members

        public void PrintIntervalReport(IntervalReport report)
        {
            // The report's XML command is sent as the command text, and the answers are discarded.
            this.SendCommand(report.ToGalvirenXmlCommand(), false, true);
        }

        #endregion ICommServerDevice Members

        #region private methods

        bool SendCommand(Command command, bool showMessage, bool throwEx)
        {
            // Converts the Command to its text form and reuses the string overload. The result is
            // discarded and true is returned whenever no exception occurs.
            string billXML = Bill.GetCmdTextIdent(command);
            SendCommand(billXML, showMessage, throwEx);
            return true;
        }

        CommServerAnswer[] SendCommand(string command, bool showMessage, bool throwEx)
        {
            Bill bill = new Bill();
            // The command text travels in a single CommandDef inside an otherwise empty bill.
            bill.Commands.Add(new CommandDef(true, Command.None, 1, null, true) { CommandText = command });
            if (this.ServerDeviceCodes != null && this.ServerDeviceCodes.Count > 0)
            {
                bill.DeviceInfo = new DeviceInfo();
                bill.DeviceInfo.Code = ((IEnumerable<string>)this.ServerDeviceCodes).FirstOrDefault();
            }
            string billXML = bill.BillToXml();

            GalvirenJobData data = new GalvirenJobData
            {
                XmlData = billXML,                
                ShowProgress = false,
                IsAsync = false
            };
            // While a job is running, its async and progress flags replace the false defaults.
            if (GlobalGalviren.ServerManager.JobQueue.ActiveItem != null)
            {
                data.IsAsync = GlobalGalviren.ServerManager.JobQueue.ActiveItem.Item.IsAsync;
                data.ShowProgress = GlobalGalviren.ServerManager.JobQueue.ActiveItem.Item.ShowProgress;
            }

            var client = this.POSClient;
            if (client == null)
            {
                // A null client is reported as a Warning naming the first device code, for both
                // the exception and its application event type.
                throw new MessageException(string.Format(Resources.DeviceIsNotAvailableNow, this.ServerDeviceCodes?.FirstOrDefault()), System.Diagnostics.TraceEventType.Warning, true)
                {
                    EventTypeApp = System.Diagnostics.TraceEventType.Warning
                };
            }

            var result = client.SendXml(data, showMessage, throwEx);
            // The client is closed after each send. POSClient reuses a client only while it
            // reports IsOpen, so a later call may build a new one.
            client.Close();
      
            return result;
        }

        #endregion private methods
    }
}
