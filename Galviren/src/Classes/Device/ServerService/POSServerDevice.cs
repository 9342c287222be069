/*
 * Acts as an output driver for a device reached through a POSClient connection to a Galviren
 * server. Report, drawer and copy operations each build a one-command Bill, serialize it to XML
 * and send it through POSClient. The answers are then searched for the matching command or a bill
 * number. The first entry of ServerDeviceCodes, when present, selects the target device through
 * DeviceInfo.Code. Several driver members do nothing and return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Tools;
using Tools.Enums;
using Tools.ApplicationTools;
using Tools.Exception;
using System.Threading.Tasks;

namespace Galviren.Classes.Device.ServerService
{
    [ComVisible(false)]
    public class POSServerDevice : IOutputDriver, IDisposable, ICash
    {
        private ProcessingData.OutputDevice outputDevice;
        private POSClient posClient;

        public POSServerDevice(ProcessingData.OutputDevice outputDevice)
        {
            this.OutputDevice = outputDevice;

        }
        public ProcessingData.OutputDevice OutputDevice
        {
            get { return this.outputDevice; }
            set { this.outputDevice = value; }
        }

        /// <summary>
        /// Guards the double-checked creation of the client in the POSClient getter.
        /// </summary>
        private object posClientInitializationLock = new object();

        public POSClient POSClient
        {
            get {

                // The first check skips the lock in the common case. The second check, inside the
                // lock, stops two threads that both saw a closed client from each creating one.
                if (posClient == null || !posClient.IsOpen)
                {
                    lock (posClientInitializationLock)
                    {

                        if (posClient == null || !posClient.IsOpen)
                        {
                            if(posClient !=null)
                            {
                                var clientToDispose = posClient;
                                
                                // The old client is disposed on a background task, so the getter
                                // does not wait for that disposal.
                                Task.Factory.StartNew(() => 
                                {
                                    clientToDispose.Dispose();
                                });
                            }
                            // The cast with "as" passes null when ConfigDeviceInternal is not a
                            // POSClientConfig.
                            posClient = POSClient.GetNewClient(true, OutputDevice.ConfigDevice.ConfigDeviceInternal as POSClientConfig, OutputDevice, this);
                        }
                    }
                }
                return posClient; 
            }
        }

        private System.Version serverVersion = new System.Version(1, 2, 0, 0);
        public System.Version ServerVersion
        {
            get { return this.serverVersion; }
            set { this.serverVersion = value; }
        }

        #region OutputDevice driver
        public void InitDriver()
        {
        }

        private List<DeviceState4> serverDevicesStates;
        public List<DeviceState4> ServerDevicesStates
        {
            get
            {
                // The getter replaces a null list, including one assigned through the setter, with
                // an empty list.
                if (serverDevicesStates == null)
                    serverDevicesStates = new List<DeviceState4>();

                return this.serverDevicesStates;
            }
            set { this.serverDevicesStates = value; }
        }
        public List<string> ServerDeviceCodes
        {
            get; set;
        }

        public DeviceType DeviceType { get { return DeviceType.POSServerClient; } }

        /// <summary>
        /// Always reports the port as open and ignores assignments.
        /// </summary>
        public bool PortOpen
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// A failing Dispose is reported through the output device, and the field is cleared
        /// anyway, so the next read of POSClient creates a new client.
        /// </summary>
        public void Dispose()
        {
            if (posClient != null)
            {
                try
                {
                    posClient.Dispose();
                }
                catch (Exception e)
                {
                    OutputDevice.HandleException(e, false);
                }
                posClient = null;
            }
        }

        #endregion
        public event ShowProgressEventHandler ShowProgress;

        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return false;
        }

        public bool OpenCashDrawer()
        {
            return this.SendCommand(Command.OpenDrawer, false, true);
        }

        public bool SendBill(Bill bill)
        {
            return true;
        }

        public bool XReport()
        {
            return this.SendCommand(Command.XReport, false, true);
        }

        /// <summary>
        /// Returns the DayReportInfo of the first answer whose Command is DayReport. When there is
        /// no answer or no such answer, it throws the connection-failed MessageException.
        /// </summary>
        public DayReportInfo DayReport()
        {
            var answers = this.SendCommand(GlobalGalviren.ServerManager.GetCmdText(Command.DayReport), false, true);
            if (answers != null && answers.Length > 0)
            {
                foreach (var pOSServerAnswer in answers)
                {
                    if (pOSServerAnswer != null && pOSServerAnswer.Command == Command.DayReport)
                    {
                        return pOSServerAnswer.DayReportInfo;
                    }
                }
            }

            //chybí
            throw new MessageException(Properties.Resources.MSS_ConnectionFailed6, TraceEventType.Error, true);
        }

        public MonthReportInfo MonthReport()
        {
            var answers = this.SendCommand(GlobalGalviren.ServerManager.GetCmdText(Command.MonthReport), false, true);
            if (answers != null && answers.Length > 0)
            {
                foreach (var pOSServerAnswer in answers)
                {
                    if (pOSServerAnswer != null && pOSServerAnswer.Command == Command.MonthReport)
                    {
                        return pOSServerAnswer.MonthReportInfo;
                    }
                }
            }

            //chybí
            throw new MessageException(Properties.Resources.MSS_ConnectionFailed6, TraceEventType.Error, true);
        }

        public bool TestDevice(int situation = 0)
        {
            return this.TestDevice(true, situation);
        }

        /// <summary>
        /// The result is judged from OutputDevice.DeviceState after the call, not from what
        /// POSClient.TestDevice returns. A device that is not both connected and ready to sale
        /// raises a MessageException with the state's text and event type.
        /// </summary>
        public bool TestDevice(bool handleException, int situation = 0)
        {
            var xmlTask = new XmlTask() { ShowProgress = false, IsAsync = false };
            xmlTask.Bill = new Bill();
            if (ServerDeviceCodes!=null && ServerDeviceCodes.Count>0)
            {
                xmlTask.Bill.DeviceInfo = new DeviceInfo() { Code = ServerDeviceCodes.FirstOrDefault() };
            }
            POSClient.TestDevice(xmlTask, ((ServerDeviceCodes != null && ServerDeviceCodes.Count > 0) ? ServerDeviceCodes.FirstOrDefault() : null), handleException);


            if (OutputDevice.DeviceState.DeviceConnected && OutputDevice.DeviceState.DeviceReadyToSale)
            {
                return true;
            }
            else
            {
                throw new MessageException(OutputDevice.DeviceState.EventText, OutputDevice.DeviceState.EventType);
            }
        }

        public bool TestPrinter()
        {
            return true;
        }

        /// <summary>
        /// Takes the first answer with a positive bill number, such as the extra GetLastBillNo
        /// answer that POSServerBase.SendXml appends. Returns 0 when no answer has one.
        /// </summary>
        public int GetLastBillNo()
        {
            var answers = this.SendCommand(GlobalGalviren.ServerManager.GetCmdText(Command.GetLastBillNo), false, true);
            if (answers != null && answers.Length >= 1)
            {
                foreach (var pOSServerAnswer in answers)
                {
                    if (pOSServerAnswer != null && pOSServerAnswer.BillNo > 0)
                    {
                        return pOSServerAnswer.BillNo;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Only the first answer is read, because the loop returns on its first pass. Its Data is
        /// converted to bool.
        /// </summary>
        public bool IsDrawerOpened()
        {
            var answers = this.SendCommand(GlobalGalviren.ServerManager.GetCmdText(Command.IsDrawerOpened), false, true);
            if (answers != null && answers.Length >= 1)
            {
                foreach (var pOSServerAnswer in answers)
                {
                    return (bool)GlobalGalviren.ConvertType(pOSServerAnswer.Data, typeof(bool), false);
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
            return false;
        }

        public bool CopyLastDayReport()
        {
            return this.SendCommand(Command.CopyDayReport, false, true);
        }

        public bool CopyLastMonthReport()
        {
            return SendCommand(Command.CopyMonthReport, false, true);
        }

        public JournalStateInfo GetJournalMemoryState()
        {
            var answers = this.SendCommand(GlobalGalviren.ServerManager.GetCmdText(Command.GetJournalMemoryState), false, true);
            if (answers != null && answers.Length > 0)
            {
                foreach (var pOSServerAnswer in answers)
                {
                    if (pOSServerAnswer != null && pOSServerAnswer.Command == Command.GetJournalMemoryState)
                    {
                        return pOSServerAnswer.JournalStateInfo;
                    }
                }
            }

            //chybí
            throw new MessageException(Properties.Resources.MSS_ConnectionFailed6, TraceEventType.Error, true);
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
            return null;
        }

        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            return null;
        }

        public void DisplayData(DisplayData data)
        {

        }

        public bool GetTestModeState()
        {
            return false;
        }

        public void PrintIntervalReport(IntervalReport report)
        {
            this.SendCommand(report.ToGalvirenXmlCommand(), false, true);
        }
        #region private

        /// <summary>
        /// The answers are discarded, and true is returned whenever sending returns rather than
        /// throws.
        /// </summary>
        private bool SendCommand(Command command, bool showMessage, bool throwEx)
        {
           this.SendCommand(GlobalGalviren.ServerManager.GetCmdText(command), showMessage, throwEx);
           return true;
        }
        /// <summary>
        /// Wraps the raw command text in a CommandDef with Command.None inside an otherwise empty
        /// Bill.
        /// </summary>
        private POSServerAnswer[] SendCommand(string command, bool showMessage, bool throwEx)
        {


            var bill = new Bill();

            bill.Commands.Add(new CommandDef(true, Command.None, 1, null, true) { CommandText = command });

            if (ServerDeviceCodes != null && ServerDeviceCodes.Count>0)
            {
                bill.DeviceInfo = new DeviceInfo() { Code = ServerDeviceCodes.FirstOrDefault() };
            }

            var xml = bill.BillToXml();
            var xmlTask = new XmlTask() { Xml= xml, ShowProgress = false, IsAsync = false };

            // A command sent while another job is active takes that job's async and progress
            // settings.
            if (GlobalGalviren.ServerManager.JobQueue.ActiveItem!=null)
            {
                xmlTask.IsAsync = GlobalGalviren.ServerManager.JobQueue.ActiveItem.Item.IsAsync;
                xmlTask.ShowProgress = GlobalGalviren.ServerManager.JobQueue.ActiveItem.Item.ShowProgress;
            }

            var answers= POSClient.SendXml(xmlTask, showMessage, throwEx);
            // The client is closed after each command. If that leaves IsOpen false, the next read
            // of POSClient builds a new client.
            POSClient.Close();

            return answers;
        }

        /// <summary>
        /// The event is raised only when a handler is subscribed.
        /// </summary>
        private void ShowProgressMethod(int progress)
        {
            if (this.ShowProgress != null)
            {
                this.ShowProgress(progress);
            }
        }
        #endregion private

        public event DeviceState4.ChangeStateHandler ChangeState;
    }
}
