/*
 * Wraps one configured device and runs its commands. InitializeDevice gets a driver from a global
 * init event, or builds a POSServerDevice for the POSServerClient type, then forwards the driver's
 * progress, log and state events to global handlers. Most command methods follow the same order:
 * check that the driver implements the needed interface, check IsFunctionAllow (country rule plus
 * device capability), usually run TestDeviceReady, then call the driver and wrap the result in an
 * Answer. ExecuteCommand maps each CommandDef to one of these methods, and SendBill runs a whole
 * sale around them. The driver, DeviceState, an unreachable timestamp and a running-job counter
 * are shared state, and Retire delays Dispose until the last job ends.
 */
using Newtonsoft.Json;
using Galviren.Models;
using Galviren.Models.Devices;
using Tools.ConvertObjects;
using Tools.Enums;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;
using Galviren.Properties;
using Galviren.Core;
using Tools;
using Galviren.Devices.ServerService;

namespace Galviren.ProcessingData
{
    /// <summary>
    /// A device must go through CreateDevice or InitializeDevice before its command methods can
    /// reach a driver; until then OutputDriver is null and every capability check fails. Callers
    /// that run work while the device may be retired should wrap the work in TryBeginJob and
    /// EndJob, so that Dispose waits for the last job instead of pulling the driver away
    /// mid-command.
    /// </summary>
    public class OutputDevice : IDisposable, IOutputDevice
    {
        ConfigDevice configDevice;
        IOutputDriver outputDriver;
        /// <summary>
        /// Created lazily by the DeviceState getter and kept across driver re-initialisation, so
        /// state text survives Dispose and InitializeDevice.
        /// </summary>
        DeviceState4 deviceState;
        bool deviceCreated = false;
        /// <summary>
        /// Volatile so that TryBeginJob on another thread sees the flag without taking a lock; it
        /// is set once by Retire and never cleared.
        /// </summary>
        private volatile bool isRetired = false;
        /// <summary>
        /// Number of jobs between TryBeginJob and EndJob, changed only with Interlocked operations;
        /// EndJob reaching zero on a retired device triggers Dispose.
        /// </summary>
        private int runningJobs;

        /// <summary>
        /// Length of the window, in seconds, during which a device marked unreachable keeps
        /// reporting IsUnreachable as true.
        /// </summary>
        private const int UnreachableRetryAfterSeconds = 60;
        /// <summary>
        /// UTC ticks of the moment the device was marked unreachable; zero means not marked. It is
        /// read and written only through Interlocked calls because it is a 64-bit value shared
        /// between threads.
        /// </summary>
        private long unreachableSinceTicksUtc;
        /// <summary>
        /// Cache for GetDeviceFirstCode, filled on the first call that finds a code, so a later
        /// change of ConfigDevice does not change the code attached to progress and log events.
        /// </summary>
        private string firstCode;

        public OutputDevice(ConfigDevice configDevice)
        {
            ConfigDevice = configDevice;
        }

        /// <summary>
        /// The configuration is the source of the device type for GetUseDevice, of the capability
        /// checks in IsPossible, and of the device codes.
        /// </summary>
        public ConfigDevice ConfigDevice
        {
            get
            {
                return configDevice;
            }
            set
            {
                configDevice = value;
            }
        }

        /// <summary>
        /// Set only by InitializeDevice and cleared by Dispose; each command method tests its
        /// runtime interfaces (ICash, ITerminal, ICustomerDisplay and others) to decide what the
        /// device supports.
        /// </summary>
        public IOutputDriver OutputDriver
        {
            get
            {
                return outputDriver;
            }
            private set
            {
                outputDriver = value;
            }
        }

        /// <summary>
        /// Yields the comm client only when the driver is a POSServerDevice; for any other driver,
        /// or none, it is null.
        /// </summary>
        public ICommClient POSClient
        {
            get
            {
                return OutputDriver is POSServerDevice ? (OutputDriver as POSServerDevice).POSClient : null;
            }
        }

        /// <summary>
        /// Starts true and is cleared by the first successful TestDeviceReady on a customer
        /// display, so the demo runs once per driver lifetime; Dispose sets it back to true for the
        /// next driver.
        /// </summary>
        private bool showDemoOnDisplay = true;
        public bool ShowDemoOnDisplay
        {
            get
            {
                return showDemoOnDisplay;
            }
            set
            {
                showDemoOnDisplay = value;
            }
        }

        /// <summary>
        /// The first read builds a placeholder state with DeviceNotInitiated as a warning, not
        /// connected and not ready to sale, and DeviceType.None when there is no configuration.
        /// Later reads return that same object, which is then updated in place through SetState and
        /// SetStateOk.
        /// </summary>
        public DeviceState4 DeviceState
        {
            get
            {
                if (deviceState == null)
                {
                    deviceState = new DeviceState4(ConfigDevice?.DeviceType ?? DeviceType.None, ConfigDevice?.Codes, false, false, Resources.DeviceNotInitiated, TraceEventType.Warning, this);
                }
                return deviceState;
            }
        }

        /// <summary>
        /// Set to true only by a successful CreateDevice and reset to false by Dispose; a failed
        /// CreateDevice leaves the previous value as it was.
        /// </summary>
        public bool DeviceCreated
        {
            get => deviceCreated;
            set => deviceCreated = value;
        }

        public bool IsRetired => isRetired;

        /// <summary>
        /// Marks the device retired and disposes it at once if no job is running. With jobs still
        /// running, disposal falls to whichever EndJob brings the counter to zero.
        /// </summary>
        internal void Retire()
        {
            isRetired = true;
            if (Volatile.Read(ref runningJobs) <= 0)
                Dispose();
        }
        /// <summary>
        /// Double-checked entry: the flag is read, the counter raised, and the flag read again. A
        /// Retire that lands between the first check and the increment is caught by the second
        /// check, and the job is then undone through EndJob, which disposes the device if it was
        /// the last one. A true result obliges the caller to call EndJob exactly once.
        /// </summary>
        internal bool TryBeginJob()
        {
            if (isRetired)
                return false;
            Interlocked.Increment(ref runningJobs);
            if (isRetired)
            {
                EndJob();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Example: two jobs are running when Retire is called, so Retire sees a count of 2 and
        /// does not dispose. The first EndJob takes the count to 1 and nothing happens; the second
        /// takes it to 0, finds the device retired and calls Dispose.
        /// </summary>
        internal void EndJob()
        {
            if (Interlocked.Decrement(ref runningJobs) <= 0 && isRetired)
                Dispose();
        }

        /// <summary>
        /// Reports true only inside the retry window after MarkUnreachable. Example: marked at time
        /// T, a read at T+59 s returns true, while a read at T+60 s or later returns false and
        /// clears the mark. The compare-exchange clears only the timestamp this read saw, so a
        /// newer mark set by another thread in the meantime is kept.
        /// </summary>
        public bool IsUnreachable
        {
            get
            {
                var ticks = Interlocked.Read(ref unreachableSinceTicksUtc);
                if (ticks == 0) return false;
                if (DateTime.UtcNow.Ticks - ticks >= TimeSpan.FromSeconds(UnreachableRetryAfterSeconds).Ticks)
                {
                    Interlocked.CompareExchange(ref unreachableSinceTicksUtc, 0, ticks);
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Checks IsUnreachable first, which may expire the mark, then reads the ticks again; if
        /// another thread cleared them in between, the result is null rather than a zero date.
        /// </summary>
        public DateTime? UnreachableSinceUtc => IsUnreachable ? (Interlocked.Read(ref unreachableSinceTicksUtc) is var c && c != 0 ? new DateTime(c, DateTimeKind.Utc) : (DateTime?)null) : null;

        /// <summary>
        /// Returns false and keeps the original timestamp while the device is already inside its
        /// window, so repeated failures do not extend the 60 s wait. Otherwise it stamps the
        /// current UTC time and returns true to signal a new transition.
        /// </summary>
        internal bool MarkUnreachable()
        {
            if (IsUnreachable) return false;   
            Interlocked.Exchange(ref unreachableSinceTicksUtc, DateTime.UtcNow.Ticks);
            return true;
        }
        /// <summary>
        /// Returns true only when a mark was actually present, which lets callers tell a recovery
        /// apart from a no-op.
        /// </summary>
        internal bool ClearUnreachable() => Interlocked.Exchange(ref unreachableSinceTicksUtc, 0) != 0;

        /// <summary>
        /// Any exception from initialisation is reported through HandleException and turned into a
        /// false result. The message box is shown only when the application is not embedded, and
        /// DeviceCreated is set only on success.
        /// </summary>
        public bool CreateDevice()
        {
            var devCreated = false;
            try
            {
                // The value is discarded; the call reads ConfigDevice.DeviceType, so a missing
                // configuration throws here and goes to the failure branch before any driver work
                // starts.
                _ = GetUseDevice();
                _ = InitializeDevice();
                devCreated = true;
                DeviceCreated = true;
            }
            catch (Exception ex)
            {
                HandleException(ex, !GlobalGalviren.Embedded, Resources.DeviceInitializationFailed);
                devCreated = false;
            }
            return devCreated;
        }

        /// <summary>
        /// Replaces the current driver. The old one is disposed, with errors logged and not thrown.
        /// The global OnInitDevice event is then raised so a handler can supply a driver in
        /// args.OutputDriver; with no driver supplied, only the POSServerClient type gets a
        /// built-in POSServerDevice, and every other type throws ConfigIssueNoDevice. Exceptions
        /// propagate to the caller, which is CreateDevice in the shown code.
        /// </summary>
        public bool InitializeDevice()
        {
            DeviceType deviceType = GetUseDevice();
            try
            {
                if (OutputDriver != null)
                    OutputDriver.Dispose();
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
            }

            var args = new GalvirenGlobalEvents.InitDeviceArgs() { DeviceType = deviceType, ConfigDevice = ConfigDevice };

            // The sender is null; the args carry the device type and configuration, and any
            // handler that recognises the type returns its driver through args.OutputDriver.
            GlobalGalviren.GalvirenEvents.OnInitDevice(null, args);
            if (args.OutputDriver == null)
            {
                if (deviceType == DeviceType.POSServerClient)
                {
                    OutputDriver = new POSServerDevice(this);
                }
                else
                    throw new MessageException(Resources.ConfigIssueNoDevice);
            }
            else
                OutputDriver = args.OutputDriver;

            if (OutputDriver == null)
                throw new MessageException(Resources.DeviceCantCreateError, TraceEventType.Error, deviceType);

            // Progress and log handlers are attached before InitDriver so that progress reported
            // during initialisation already reaches the global display; ChangeState is attached
            // only after InitDriver has returned.
            OutputDriver.ShowProgress += OutputDriver_ShowProgress;
            if (OutputDriver is IOutputDriverProgress)
                (OutputDriver as IOutputDriverProgress).ShowProgressExt += OutputDriver_ShowProgressExt;

            if (OutputDriver is IOutputDriverLog)
                (OutputDriver as IOutputDriverLog).LogDevice += OutputDriver_LogDevice;

            OutputDriver.InitDriver();
            OutputDriver.ChangeState += new DeviceState4.ChangeStateHandler(OutputDriver_ChangeState);

            return true;
        }

        /// <summary>
        /// Tags raw driver progress with this device's first code and type, so the global progress
        /// display can tell devices apart.
        /// </summary>
        private void OutputDriver_ShowProgress(int progress)
        {
            GlobalGalviren.ShowProgress(new GalvirenGlobalEvents.ShowProgressArgs(progress, GetDeviceFirstCode(), ConfigDevice?.DeviceType ?? DeviceType.None));
        }

        /// <summary>
        /// Same tagging as the plain progress handler, also carrying the driver's text, progress
        /// type and timeout.
        /// </summary>
        private void OutputDriver_ShowProgressExt(ShowProgressExtArgs args)
        {
            GlobalGalviren.ShowProgress(new GalvirenGlobalEvents.ShowProgressArgs(args.Progress, GetDeviceFirstCode(), ConfigDevice?.DeviceType ?? DeviceType.None) { Text = args.Text, ProgressType = args.ProgressType, Timeout = args.Timeout });
        }

        /// <summary>
        /// Overwrites any code the driver set with this device's first code before the entry goes
        /// to the server manager log.
        /// </summary>
        private void OutputDriver_LogDevice(LogDeviceArgs args)
        {
            args.DeviceCode = GetDeviceFirstCode();
            GlobalGalviren.ServerManager.LogAction(args);
        }

        /// <summary>
        /// A change is applied only when its event type differs from the current one. Example: the
        /// state is Error with one text and the driver reports Error with another text; nothing
        /// changes. A move from Error to Information is applied, together with the connected and
        /// ready-to-sale flags and the new text.
        /// </summary>
        private void OutputDriver_ChangeState(IOutputDevice sender, DeviceState4 state)
        {
            if (state == null)
                return;
            if (DeviceState.EventType == state.EventType)
                return;
            DeviceState.SetState(state.EventText, state.EventType, state.DeviceConnected, state.DeviceReadyToSale);
        }

        /// <summary>
        /// Runs one sale and records the outcome in deviceBill.ReturnedAnswerCollection. The order
        /// is: validate, test readiness, run before-sale commands, optionally open the drawer, let
        /// the driver print, then on success run after-sale commands, fill bill number and date,
        /// and optionally print a copy. The progress values 7, 8, 9, 10, 87 and 98 mark these
        /// stages. All exceptions are caught, so the caller learns the result only through retValue
        /// and the answers.
        /// </summary>
        public void SendBill(Bill deviceBill, out bool retValue, CommServerType sourceServerType)
        {
            retValue = false;

            try
            {
                GlobalGalviren.ShowProgress(7, GetDeviceFirstCode(), ConfigDevice.DeviceType);

                if (deviceBill == null)
                    throw new MessageException(Resources.NullableBill);

                if (OutputDriver == null)
                    throw new MessageException(Resources.DeviceInitializationFailed);

                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                GlobalGalviren.ShowProgress(8, GetDeviceFirstCode(), ConfigDevice.DeviceType);
                // A fiscal bill needs the device ready to sale, while a non-fiscal bill (NonFiscal
                // true) only needs it connected. On failure the current state text becomes the
                // sale answer and nothing is printed.
                if (!TestDeviceReady(false, !deviceBill.NonFiscal))
                {
                    deviceBill.ReturnedAnswerCollection.Add(new Answer(Command.Sale, DeviceState.EventText));
                    return;
                }
                else
                    GlobalGalviren.ShowProgress(9, GetDeviceFirstCode(), ConfigDevice.DeviceType);


                // First pass: only commands flagged BeforeSale run here; the second call after
                // printing runs the rest.
                ExecuteCommands(deviceBill, true, true, sourceServerType);

                GlobalGalviren.ShowProgress(10, GetDeviceFirstCode(), ConfigDevice.DeviceType);
                // The drawer opens before printing only for fiscal bills; the flag is read from
                // the embedded section of the configuration when running embedded, and from the
                // main section otherwise.
                if (!deviceBill.NonFiscal)
                    if ((GlobalGalviren.Config.OpenDrawerBeforeSale && !GlobalGalviren.Embedded) || (GlobalGalviren.Config.Embedded.OpenDrawerBeforeSale && GlobalGalviren.Embedded))
                        OpenDrawerWithPrinter();

                GlobalGalviren.ServerManager.LogAction(Resources.BillPrintingStarted);
                bool resutl = (OutputDriver as ICash).SendBill(deviceBill);
                GlobalGalviren.ShowProgress(87, GetDeviceFirstCode(), ConfigDevice.DeviceType);
                // On failure the answers must hold at least one error: an empty collection gets a
                // failure answer, and a collection with no error has its first entry flagged as
                // one. The first error message, or the generic failure text if it is empty, then
                // becomes the error state of the device.
                if (!resutl)
                {
                    var msg = Resources.BillPrintingFailed;
                    if (deviceBill.ReturnedAnswerCollection.Count == 0)
                        deviceBill.ReturnedAnswerCollection.Add(new Answer(Command.Sale, msg));
                    else if (!deviceBill.ReturnedAnswerCollection.Any(x => x.IsError))
                        deviceBill.ReturnedAnswerCollection[0].IsError = true;

                    var errorMessage = deviceBill.ReturnedAnswerCollection.Where(x => x.IsError).Select(x => x.Message).FirstOrDefault();
                    if (string.IsNullOrEmpty(errorMessage))
                        errorMessage = Resources.BillPrintingFailed;

                    DeviceState.SetState(errorMessage, TraceEventType.Error);
                }
                else
                {
                    // Set before the after-sale steps, so an exception raised later still leaves
                    // retValue true while the catch adds a failure answer when ReturnAnswer is
                    // set.
                    retValue = true;

                    ExecuteCommands(deviceBill, true, false, sourceServerType);

                    // Bill number and date read by the driver are kept only when the matching read
                    // operation is allowed; otherwise the number becomes 0 and the date the local
                    // current time.
                    deviceBill.NewBillNo = IsFunctionAllow(Operation.ReadLastBillNo) ? deviceBill.NewBillNo : 0;
                    deviceBill.NewBillSaleDate = IsFunctionAllow(Operation.ReadLastBillDate) ? deviceBill.NewBillSaleDate : DateTime.Now;

                    // The success answer is added only when the bill asks for answers and none
                    // were collected yet, so answers from before-sale or after-sale commands take
                    // its place.
                    if (deviceBill.ReturnAnswer && deviceBill.ReturnedAnswerCollection.Count == 0)
                        deviceBill.ReturnedAnswerCollection.Add(new Answer(Command.Sale, deviceBill.NewBillSaleDate, deviceBill.NewBillNo));

                    // The automatic copy follows the same embedded/main configuration choice as
                    // the drawer, and a failed copy is only logged so that it never turns a
                    // printed sale into a failure.
                    if (!deviceBill.NonFiscal)
                        if ((GlobalGalviren.Config.PrintCopyLastBillAuto && !GlobalGalviren.Embedded) || (GlobalGalviren.Config.Embedded.PrintCopyLastBillAuto && GlobalGalviren.Embedded))
                        {
                            try
                            {
                                CopyLastBill(false);
                            }
                            catch (Exception copyEx)
                            {
                                HandleException(copyEx, false);
                            }
                        }

                    GlobalGalviren.ShowProgress(98, GetDeviceFirstCode(), ConfigDevice.DeviceType);

                }
            }
            catch (Exception ex)
            {
                // The failure answer, built from the generic text plus the exception message, is
                // added only when the bill asks for answers.
                HandleException(ex, false);
                if (deviceBill?.ReturnAnswer == true)
                    deviceBill.ReturnedAnswerCollection.Add(new Answer(Command.Sale, Resources.BillPrintingFailed + ". " + ex.Message));

            }
        }

        /// <summary>
        /// Runs the bill's commands in order and appends the kept answers to the bill. Within a
        /// sale (isFromBillSale) only commands whose BeforeSale flag equals isBeforeSale run, so
        /// SendBill's two calls split the list into two phases and each command runs once. An
        /// answer is kept when the command requests one, or, outside a sale, for any source except
        /// FileServer. Null commands and null answers are skipped.
        /// </summary>
        public void ExecuteCommands(Bill bill, bool isFromBillSale, bool isBeforeSale, CommServerType sourceServerType)
        {
            AnswerCollection ansCollection = new AnswerCollection();

            foreach (CommandDef cmd in bill.Commands)
            {
                if (cmd == null)
                    continue;

                if (isFromBillSale)
                    if (cmd.BeforeSale != isBeforeSale)
                        continue;

                var ans = ExecuteCommand(cmd, sourceServerType);
                if ((ans != null) && (cmd != null))
                    if (cmd.Answer || (!isFromBillSale && sourceServerType != CommServerType.FileServer))
                        ansCollection.Add(ans);
            }

            // Errors and warnings are reported to the global handler, without a message box,
            // before the answers are appended.
            HandleMessage(ansCollection, false);

            bill.ReturnedAnswerCollection.AddRange(ansCollection);
        }

        /// <summary>
        /// Only answers of type Error or Warning with a non-empty message are reported; Information
        /// and empty messages pass silently.
        /// </summary>
        private void HandleMessage(AnswerCollection ansCollection, bool showMsg)
        {
            foreach (Answer a in ansCollection)
                if ((a.EventType == TraceEventType.Error) || (a.EventType == TraceEventType.Warning))
                    if (!String.IsNullOrEmpty(a.Message))
                        GlobalGalviren.HandleException(new MessageException(a.Message, a.EventType), showMsg);
        }

        /// <summary>
        /// Routes a command to its method and returns that method's Answer. Every command except
        /// DisplaySaleItem is logged first. Commands with no case here, and EkasaLocation, return
        /// null, which ExecuteCommands drops. Any exception thrown by a target method, including
        /// the capability exceptions of CopyLastBill and CopyDocument, ends in an Answer carrying
        /// the exception message.
        /// </summary>
        public Answer ExecuteCommand(CommandDef cmd, CommServerType sourceServerType)
        {
            try
            {
                Command eCommand = cmd.Command;

                if (eCommand.Equals(null))
                    return null;

                if (eCommand != Command.DisplaySaleItem)
                {
                    GlobalGalviren.ServerManager.LogAction(string.Format(Resources.CommandInProgress, LocalResourceManager.GetEnumDescription(eCommand)));
                }

                switch (eCommand)
                {
                    case Command.DayReport:
                        return DayReport(false, false);

                    case Command.MonthReport:
                        return MonthReport(false, false);

                    case Command.None:
                        return new Answer(eCommand, DateTime.Now, Resources.NotSupportedCommand);

                    case Command.OpenDrawer:
                        return OpenDrawerWithPrinter();

                    case Command.PrintCopyBill:
                        return CopyLastBill(false);

                    case Command.XReport:
                        return XReport(false);

                    case Command.CheckState:
                        // CheckState writes the .xstt status file only when the command came from
                        // the FileServer source; CheckState2 never writes it. CheckPrintState also
                        // tests only for connection and not for sale readiness, because
                        // controlForNonFiscalPrinting true turns testForSale off.
                        return CreateCheckStateFile(cmd, sourceServerType == CommServerType.FileServer, false, this);

                    case Command.CheckState2:
                        return CreateCheckStateFile(cmd, false, false, this);

                    case Command.CheckPrintState:
                        return CreateCheckStateFile(cmd, sourceServerType == CommServerType.FileServer, true, this);

                    case Command.ServerStart:
                        return GlobalGalviren.ServerManager.StartServer(true);

                    case Command.ServerStop:
                        return GlobalGalviren.ServerManager.StopServer(false);

                    case Command.AppExit:
                        return GlobalGalviren.AppExit();

                    case Command.AppMax:
                        return GlobalGalviren.AppMax();

                    case Command.DisplayClear:
                        return DisplayClear();

                    case Command.DisplayRunDemo:
                        return DisplayRunDemo();

                    case Command.DisplayShowText:
                        GlobalGalviren.ServerManager.LogAction(string.Format(Resources.DisplayTextInProgress, cmd.DisplayText));
                        return DisplayShowText(cmd.DisplayPosition, cmd.DisplayText);

                    case Command.CashIn:
                        GlobalGalviren.ServerManager.LogAction(string.Format(Resources.CashInInProgress, cmd.DecValue, cmd.DisplayText));
                        return CashIn(cmd.DecValue, cmd.DisplayText, cmd.MediumOfPayment);

                    case Command.CashOut:
                        GlobalGalviren.ServerManager.LogAction(string.Format(Resources.CashOutInProgress, cmd.DecValue, cmd.DisplayText));
                        return CashOut(cmd.DecValue, cmd.DisplayText, cmd.MediumOfPayment);

                    case Command.DisplayTotal:
                        return DisplayData(cmd);

                    case Command.DisplaySaleItem:
                        return DisplayData(cmd);

                    case Command.DisplayBill:
                        return DisplayBill(cmd);

                    case Command.DisplayHtml:
                        return DisplayHtml(cmd);

                    case Command.LoadJournal:
                        return new Answer(Command.LoadJournal, Resources.NotSupportedCommand);

                    case Command.RunJournalApp:
                        return new Answer(Command.RunJournalApp, Resources.NotSupportedCommand);

                    case Command.ClearJournal:
                        return new Answer(Command.ClearJournal, Resources.NotSupportedCommand);

                    case Command.PrintCopyDocument:
                        return CopyDocument(cmd);

                    case Command.GetVersion:
                        return new Answer(string.Empty, Command.GetVersion);

                    case Command.ExportJournalToExternDevice:
                        return ExportJournalToExternDevice(false, false);

                    case Command.GetJournalMemoryState:
                        return GetJournalMemoryState(false);

                    case Command.CopyDayReport:
                        return CopyDayReport(cmd);

                    case Command.CopyMonthReport:
                        return CopyMonthReport(cmd);

                    case Command.GetLastBillNo:
                        return GetLastBillNo(cmd);

                    case Command.IsDrawerOpened:
                        return IsDrawerOpened(cmd);

                    case Command.SetDateTime:
                        return SetDateTime(cmd);

                    case Command.EET:
                        return SendEETData(cmd);

                    case Command.EkasaLocation:
                        return null;

                    case Command.PrintIntervalReport:
                        // Interval reports and the X send below take their parameters from the
                        // command text through the respective FromGalvirenXmlCommand parsers.
                        return PrintIntervalReport(IntervalReport.FromGalvirenXmlCommand(cmd.CommandText), false);

                    case Command.ConfirmInspectionRequest:
                        return ConfirmInspectionRequest(false);

                    case Command.PAY:
                        return PayExecute(cmd);

                    case Command.EkasaSend:
                        return SendDataNow(cmd);

                    case Command.EkasaXSend:
                        return SendDataNowX(cmd, IntervalData.FromGalvirenXmlCommand(cmd.CommandText));

                    case Command.EKasaUnprocessedRequests:
                        return GetUprocessedRequests(false);

                    case Command.PayLinkTest:
                        return PayLinkTest(false);

                    case Command.PayPrintCopyLast:
                        return PayPrintCopyLast(false);

                    case Command.PayDayReportTotal:
                        return PayPayDayReport(Command.PayDayReportTotal, false, false);

                    case Command.PayDayReportSubTotal:
                        return PayPayDayReport(Command.PayDayReportSubTotal, false, false);

                    case Command.ScaleData:
                        return ScaleExecute(cmd);

                    case Command.ScennerData:
                        // The scanner's raw bytes are turned into text as ASCII, and that text is
                        // returned as the answer's message.
                        if (!(OutputDriver is IBarCodeScanner scanner))
                            throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                        return new Answer(System.Text.Encoding.ASCII.GetString(scanner.ScannerRead()), eCommand);
                        
                    case Command.JobCancel:
                        return JobCancel(cmd);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                GlobalGalviren.ServerManager.LogAction(ex.Message);
                return new Answer(cmd.Command, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// The capability failure is thrown and caught by the method's own catch, so the caller
        /// always receives an Answer. A successful call reports Information or Error depending on
        /// the driver's boolean.
        /// </summary>
        public Answer JobCancel(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICancelJob))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!IsFunctionAllow(Operation.JobCancel))
                    return new Answer(Command.JobCancel, Resources.NotSupportedCommand, TraceEventType.Warning);

                var res = (OutputDriver as ICancelJob).CancelJob(cmd.TaskId);
                return new Answer(Command.JobCancel, res ? Resources.JobCanceled : Resources.JobCancelFailed, res ? TraceEventType.Information : TraceEventType.Error);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(Command.JobCancel, ex.Message);
            }
        }

        /// <summary>
        /// Builds a status answer with server and device flags. The event type is Error with
        /// MSS_ServerStopped when servers are not all running and the app is not embedded; Warning
        /// when the device is connected but not ready to sale; Error when it is not connected; and
        /// Information when it is ready. Embedded mode skips the server condition, so only the
        /// device test decides.
        /// </summary>
        public Answer CreateCheckStateFile(CommandDef cmd, bool createSttFile, bool controlForNonFiscalPrinting, OutputDevice outputDevice)
        {
            GlobalGalviren.ServerManager.LogAction(Resources.CreateCheckStateFile);

            TraceEventType eventType = TraceEventType.Error;
            var isServerRunning = GlobalGalviren.ServerManager.AllServersAreRunning;
            var isDevicesReady = false;
            var error = string.Empty;

            if (isServerRunning || GlobalGalviren.Embedded)
            {
                // controlForNonFiscalPrinting true makes this a connection-only test; otherwise
                // the device must also be ready to sale.
                isDevicesReady = outputDevice.TestDeviceReady(false, !controlForNonFiscalPrinting);
                if (!isDevicesReady)
                {
                    error = outputDevice.DeviceState.EventText;
                    if (string.IsNullOrEmpty(error))
                        error = Resources.DeviceStateTestFailed;
                    eventType = outputDevice.DeviceState.DeviceConnected && !outputDevice.DeviceState.DeviceReadyToSale ? TraceEventType.Warning : TraceEventType.Error;
                }
                else
                {
                    eventType = TraceEventType.Information;
                }
            }
            else
            {
                error = Resources.MSS_ServerStopped;
            }

            var ver = GlobalGalviren.GalvirenVersion;

            // The status file is written only outside embedded mode and only when the caller asked
            // for it.
            if (!GlobalGalviren.Embedded)
                if (createSttFile == true)
                {
                    XElement dsStav = new XElement("dsStav",
                                        new XElement("stav",
                                        new XElement("server", isServerRunning),
                                        new XElement("zariadenie", isDevicesReady),
                                        new XElement("popis", error),
                                        new XElement("cas", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                                        new XElement("verzia", ver),
                                        new XElement("chyba", !isDevicesReady || !isServerRunning)
                                    )
                                );

                    // The status file sits beside the command file with its extension swapped, so
                    // "cmd.xml" becomes "cmd.xstt". It is overwritten rather than appended and
                    // encoded in code page 1250.
                    System.IO.StreamWriter fileSttClient = new System.IO.StreamWriter(cmd.commandFile.FullName.Replace(cmd.commandFile.Extension, ".xstt"), false, System.Text.Encoding.GetEncoding(1250));

                    var xstt = dsStav.ToString(SaveOptions.DisableFormatting);
                    var xmlStart = "<?xml version=\"1.0\" encoding=\"windows-1250\"?>\n";

                    // XElement.ToString does not emit an XML declaration, so one naming
                    // windows-1250 is prefixed to match the writer's encoding.
                    if (xstt.IndexOf("<?xml") < 0)
                        xstt = xmlStart + xstt;

                    fileSttClient.Write(xstt);
                    fileSttClient.Close();
                }

            return new Answer()
            {
                ServerIsOn = isServerRunning,
                DeviceIsReady = isDevicesReady,
                EventType = eventType,
                Message = error,
                Command = cmd.Command
            };
        }

        /// <summary>
        /// Returns the description of the configured device type; a null ConfigDevice throws here.
        /// </summary>
        public string GetDeviceName()
        {
            return EnumTypeConverter.GetDescription(this.ConfigDevice.DeviceType);
        }

        /// <summary>
        /// Prints the day report, or with isCopy a copy of the last one. A connected device
        /// suffices for either. The real report is gated by the DayReport operation and, when
        /// showMessage is set, by the user's confirmation. The success answer carries the report
        /// number, closing time and the report info serialised as JSON in Data; a failed
        /// serialisation is ignored and leaves Data empty.
        /// </summary>
        public Answer DayReport(bool isCopy, bool showMessage)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.DayReport, DeviceState.EventText);

                Answer ansver = new Answer(string.Empty, Command.DayReport);

                if (isCopy)
                {
                    var ret = CopyDayReport();
                    if (showMessage & ret)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DayReportCopyPrinted);

                    GlobalGalviren.ServerManager.LogAction(Resources.DayReportCopyPrinted);
                }
                else
                {
                    if (!IsFunctionAllow(Operation.DayReport))
                        return new Answer(Command.DayReport, Resources.DayReportNotSupported, TraceEventType.Warning);

                    if (showMessage && !GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.DayReportQuestion))
                        return new Answer(Command.DayReport, Resources.ActionStoppedByUser);

                    bool retVal = false;
                    try
                    {
                        DayReportInfo reportInfo = (OutputDriver as ICash).DayReport();

                        // A device that is connected but not ready to sale is tested again after
                        // the report, so DeviceState reflects the state the report left behind.
                        if (DeviceState.DeviceConnected && !DeviceState.DeviceReadyToSale)
                            TestDeviceReady(false);

                        retVal = reportInfo != null ? reportInfo.ReportPrinted : false;

                        if (!retVal)
                            ansver = new Answer(Command.DayReport, Resources.DayReportNotPrinted);
                        else
                        {
                            ansver = new Answer(string.Empty, Command.DayReport, reportInfo.ReportInfoType, reportInfo.RerortInfoText ?? string.Empty)
                            {
                                EventTypeApp = reportInfo.ReportInfoType,
                                BillNo = reportInfo.ReportNo ?? 0,
                                Time = reportInfo.ClosedDay ?? DateTime.Now,
                            };
                            try
                            {
                                ansver.Data = JsonConvert.SerializeObject(reportInfo);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (showMessage & retVal)
                            GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DayReportPrinted);

                        if (retVal)
                            GlobalGalviren.ServerManager.LogAction(Resources.DayReportPrinted);
                    }
                    catch (MessageException ex)
                    {
                        // retVal is true here only when the MessageException arose after the
                        // driver confirmed printing, so the printed notice and log entry still go
                        // out next to the error answer.
                        if (showMessage & retVal)
                            GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DayReportPrinted + " " + ex.Message);

                        if (retVal)
                            GlobalGalviren.ServerManager.LogAction(Resources.DayReportPrinted);

                        HandleException(ex, showMessage);

                        return new Answer(string.Empty, Command.DayReport, ex.EventTypeApp, ex.Message)
                        {
                            EventTypeApp = ex.EventTypeApp
                        };
                    }
                }
                return ansver;
            }
            catch (Exception ex)
            {
                HandleException(ex, showMessage);
                return new Answer(Command.DayReport, ex.Message);
            }
        }

        /// <summary>
        /// Works like DayReport, with two differences: readiness is tested before the ICash check,
        /// and the success answer has no JSON data. When the report has no info text, the answer
        /// uses the closing date and number constructor; otherwise it is a typed answer carrying
        /// the text.
        /// </summary>
        public Answer MonthReport(bool isCopy, bool showMessage)
        {
            try
            {
                if (!TestDeviceReady(false, false))
                    return new Answer(Command.MonthReport, DeviceState.EventText);

                Answer ansver = new Answer(string.Empty, Command.MonthReport);

                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (isCopy)
                {
                    var ret = CopyMonthReport();
                    if (showMessage & ret)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.MonthReportCopyPrinted);

                    GlobalGalviren.ServerManager.LogAction(Resources.MonthReportCopyPrinted);
                }
                else
                {
                    if (!IsFunctionAllow(Operation.MonthReport))
                        return new Answer(Command.MonthReport, Resources.MonthReportNotSupported, TraceEventType.Warning);

                    if (showMessage && !GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.MonthReportQuestion))
                        return new Answer(Command.MonthReport, Resources.ActionStoppedByUser);

                    bool retVal = false;
                    try
                    {
                        MonthReportInfo reportInfo = (OutputDriver as ICash).MonthReport();

                        if (DeviceState.DeviceConnected && !DeviceState.DeviceReadyToSale)
                            TestDeviceReady(false);

                        retVal = reportInfo != null ? reportInfo.ReportPrinted : false;

                        if (!retVal)
                            ansver = new Answer(Command.MonthReport, Resources.MonthReportNotPrinted);
                        else
                            if (string.IsNullOrEmpty(reportInfo.RerortInfoText))
                                ansver = new Answer(Command.MonthReport, reportInfo.ClosedDay ?? DateTime.Now, reportInfo.ReportNo ?? 0);
                            else
                                ansver = new Answer(string.Empty, Command.MonthReport, reportInfo.ReportInfoType, reportInfo.RerortInfoText)
                                {
                                    EventTypeApp = reportInfo.ReportInfoType,
                                    BillNo = reportInfo.ReportNo ?? 0,
                                    Time = reportInfo.ClosedDay ?? DateTime.Now
                                };

                        if (showMessage & retVal)
                            GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.MonthReportPrinted);

                        if (retVal)
                            GlobalGalviren.ServerManager.LogAction(Resources.MonthReportPrinted);
                    }
                    catch (MessageException ex)
                    {
                        if (showMessage & retVal)
                            GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.MonthReportPrinted + " " + ex.Message);

                        if (retVal)
                            GlobalGalviren.ServerManager.LogAction(Resources.MonthReportPrinted);

                        HandleException(ex, showMessage);

                        return new Answer(string.Empty, Command.MonthReport, ex.EventTypeApp, ex.Message)
                        {
                            EventTypeApp = ex.EventTypeApp
                        };
                    }
                }
                return ansver;
            }
            catch (Exception ex)
            {
                HandleException(ex, showMessage);
                return new Answer(Command.MonthReport, ex.Message);
            }
        }

        /// <summary>
        /// Copy helper for the isCopy path of DayReport. Every error is logged and reported without
        /// a message box and never thrown to the caller.
        /// </summary>
        private bool CopyDayReport()
        {
            bool ret = false;
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (IsFunctionAllow(Operation.CopyDayReport))
                {
                    GetUseDevice();
                    (OutputDriver as ICash).CopyLastDayReport();
                }
                else ret = false;
            }
            catch (Exception ex)
            {
                GlobalGalviren.ServerManager.LogAction(ex.Message);
                HandleException(ex, false);
            }
            return ret;
        }

        /// <summary>
        /// Copy helper for the isCopy path of MonthReport, with the same error handling as the day
        /// variant.
        /// </summary>
        private bool CopyMonthReport()
        {
            bool ret = false;
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (IsFunctionAllow(Operation.CopyMonthReport))
                {
                    GetUseDevice();
                    (OutputDriver as ICash).CopyLastMonthReport();
                }
                else ret = false;
            }
            catch (Exception ex)
            {
                GlobalGalviren.ServerManager.LogAction(ex.Message);
                HandleException(ex, false);
            }
            return ret;
        }

        /// <summary>
        /// Has no try block, so a driver without ICash or a failing driver throws to the caller;
        /// SendBill and ExecuteCommand catch these exceptions. A disallowed operation gives a
        /// warning answer, and an unready device an answer with its state text.
        /// </summary>
        public Answer CopyLastBill(bool showMessage)
        {
            if (!(OutputDriver is ICash))
                throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

            if (IsFunctionAllow(Operation.CopyLastBill))
            {
                if (!TestDeviceReady(false, false))
                    return new Answer(Command.PrintCopyBill, DeviceState.EventText);

                GetUseDevice();

                (OutputDriver as ICash).CopyLastBill();

                GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyBill);
                return new Answer(string.Empty, Command.PrintCopyBill);
            }
            else
                return new Answer(Command.PrintCopyBill, Resources.CommandPrintCopyBillNotSupported, TraceEventType.Warning);
        }

        /// <summary>
        /// Parses CommandText split on '_', with empty parts dropped: part 2 is the document type
        /// and part 3 the sale date. Type 1 also needs part 4, the bill number. Example:
        /// "A_B_1_&lt;date&gt;_42" copies bill 42, while "A_B_2_&lt;date&gt;" uses bill number 0.
        /// Dropping empty parts means "A__B" counts as two parts, which shifts the indexes. The
        /// finally block resets progress to 0 and logs completion even on early returns.
        /// </summary>
        public Answer CopyDocument(CommandDef command)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.CopyDocument))
                    return new Answer(Command.PrintCopyDocument, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (command is null || command.CommandText == null || command.Command != Command.PrintCopyDocument)
                    return new Answer(Command.PrintCopyDocument, Resources.CommandPrintCopyDocumentFormatError);

                string file = command.CommandText;
                string[] files = file.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

                if (files.Length < 4)
                    return new Answer(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, file));

                int docType = 0;
                DateTime dateSale = DateTime.Now;
                int billNo = 0;

                if (!Int32.TryParse(files[2], out docType) || !DateTime.TryParse(files[3], out dateSale))
                    return new Answer(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, file));

                if (docType == 1)
                {
                    if (files.Length < 5)
                        return new Answer(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, file));

                    if (!Int32.TryParse(files[4], out billNo))
                        return new Answer(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, file));
                }

                GlobalGalviren.ShowProgress(8, GetDeviceFirstCode(), ConfigDevice.DeviceType);
                GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyBillStarted);

                return CopyDocument(docType, dateSale, billNo);
            }
            finally
            {
                GlobalGalviren.ShowProgress(0, GetDeviceFirstCode(), ConfigDevice.DeviceType);

                GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyBillDone);
            }
        }

        /// <summary>
        /// The number is cast straight to DocumentType, and printing needs the driver to implement
        /// ICashCopyPrinter. Unlike the parsing overload, this one has no catch, so capability and
        /// driver errors reach the caller.
        /// </summary>
        public Answer CopyDocument(int documentType, DateTime date, int billNo)
        {
            if (!(OutputDriver is ICash))
                throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

            if (!IsFunctionAllow(Operation.CopyDocument))
                return new Answer(Command.PrintCopyDocument, Resources.NotSupportedCommand, TraceEventType.Warning);

            if (!TestDeviceReady(false, false))
                return new Answer(Command.PrintCopyDocument, DeviceState.EventText);

            GetUseDevice();

            if (OutputDriver is ICashCopyPrinter)
            {
                (OutputDriver as ICashCopyPrinter).PrintCopyDocument((DocumentType)documentType, date, billNo);
            }
            else
                throw new MessageException(Resources.NotSupportedCommand);

            GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyDocument);
            return new Answer(string.Empty, Command.PrintCopyDocument);
        }

        /// <summary>
        /// Prints an X report. The confirmation dialog and the info box are suppressed in embedded
        /// mode. A MessageException from the driver is logged and returned as a Warning answer with
        /// its text, while other exceptions give an error answer.
        /// </summary>
        public Answer XReport(bool showMessage)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.XReport))
                    return new Answer(Command.XReport, Resources.CommandXReportNotSupported, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.XReport, DeviceState.EventText);

                if (showMessage && !GlobalGalviren.Embedded && !GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.XReportQuestion))
                    return new Answer(Command.XReport, Resources.ActionStoppedByUser, TraceEventType.Warning);

                try
                {
                    bool retVal = (OutputDriver as ICash).XReport();

                    if (showMessage & retVal & !GlobalGalviren.Embedded)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.XReportPrinted);

                    if (retVal)
                        GlobalGalviren.ServerManager.LogAction(Resources.CommandXReport);
                }
                catch (MessageException ex)
                {
                    if (showMessage && !GlobalGalviren.Embedded)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.XReportPrinted + " " + ex.Message);

                    GlobalGalviren.ServerManager.LogAction(Resources.CommandXReport);
                    GlobalGalviren.ServerManager.LogAction(ex.Message);

                    return new Answer(string.Empty, Command.XReport, TraceEventType.Warning, ex.Message);
                }
                return new Answer(string.Empty, Command.XReport);
            }
            catch (Exception ex)
            {
                HandleException(ex, showMessage && !GlobalGalviren.Embedded);
                return new Answer(Command.XReport, ex.Message);
            }
        }

        /// <summary>
        /// CommandText is split on ';' and the second part, when present, is parsed as the new
        /// time. Example: "X;&lt;time&gt;" parses &lt;time&gt;; a missing second part or a failed
        /// parse falls back to the current local time.
        /// </summary>
        public Answer SetDateTime(CommandDef cmd)
        {
            DateTime? dateTime = DateTime.Now;
            List<string> list = ToolsLocal.SplitToString(cmd.CommandText, ";");
            if (list.Count > 1)
                dateTime = ToolsLocal.ConvertToDateTime(list[1], null, dateTime);

            return SetDateTime(dateTime ?? DateTime.Now);
        }

        /// <summary>
        /// The catch here is shared by many methods below: after a failure the device is tested
        /// again. If it is not ready, the answer carries the device state text instead of the
        /// exception message, which points the caller to the device condition; otherwise the
        /// exception is reported and its message returned. A failing re-test is reported in the
        /// same way.
        /// </summary>
        public Answer SetDateTime(DateTime dateTime)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.SetTime))
                    return new Answer(Command.SetDateTime, Resources.NotSupportedCommand, TraceEventType.Warning);

                (OutputDriver as ICash).SetTime(dateTime);

                GlobalGalviren.ServerManager.LogAction(string.Format(Resources.DateTimeSet, dateTime.ToString("dd.MM.yyyy HH:mm:ss")));
                return new Answer(string.Empty, Command.SetDateTime);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.SetDateTime, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.SetDateTime, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.SetDateTime, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Registers the location through IEKasaRegisterLocation, with the same re-test on failure
        /// as SetDateTime; ExecuteCommand's EkasaLocation case returns null and does not call this
        /// method.
        /// </summary>
        public Answer SetLocation(EKasaLocation location)
        {
            try
            {
                if (!(OutputDriver is IEKasaRegisterLocation))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.EKasaSetLocation))
                    return new Answer(Command.EkasaLocation, Resources.NotSupportedCommand, TraceEventType.Warning);

                (OutputDriver as IEKasaRegisterLocation).EKasaRegisterLocation(location);

                GlobalGalviren.ServerManager.LogAction(string.Format("Nastavenie polohy {0}", location));
                return new Answer(string.Empty, Command.EkasaLocation);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.EkasaLocation, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.EkasaLocation, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.EkasaLocation, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Sends the EET data. Success means the returned ErrorType is null or 0, and then the data
        /// is attached to the answer; any other value yields an error answer with the driver's
        /// ErrorMessage.
        /// </summary>
        public Answer SendEETData(CommandDef cmd)
        {
            try
            {
                if (!IsFunctionAllow(Operation.EET))
                    return new Answer(Command.EET, Resources.NotSupportedCommand, TraceEventType.Warning);

                var data = (OutputDriver as IEETDevice).SendEETData(cmd.EETData, false);

                return data.ErrorType == null || data.ErrorType == 0 ? new Answer(string.Empty, Command.EET) { EETData = data } : new Answer(Command.EET, data.ErrorMessage) { };
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.EET, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.EET, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.EET, ex1.Message);
                }
            }
        }

        /// <summary>
        /// A terminal result of type Information counts as success. Every other type is copied into
        /// the answer together with its message, and the terminal data is attached in both cases.
        /// </summary>
        public Answer PayExecute(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ITerminal))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.PAY))
                    return new Answer(Command.PAY, Resources.NotSupportedCommand, TraceEventType.Warning);

                var answer = (OutputDriver as ITerminal).PayExecute(cmd.PayData);

                if (answer.ErrorType == TraceEventType.Information)
                {
                    return new Answer(string.Empty, Command.PAY) { PayData = answer };
                }
                else
                {
                    return new Answer(Command.PAY, answer.ErrorMessage, answer.ErrorType) { PayData = answer };
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.PAY, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.PAY, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.PAY, ex1.Message);
                }
            }
        }

        /// <summary>
        /// DeviceState is set OK as soon as the driver returns, and the answer text is the result
        /// as "True" or "False". The info box, when requested, shows the generic test-OK text.
        /// </summary>
        public Answer PayLinkTest(bool showMsg = false)
        {
            try
            {
                if (!(OutputDriver is ITerminal))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.PayLinkTest))
                    return new Answer(Command.PayLinkTest, Resources.NotSupportedCommand, TraceEventType.Warning);

                var testOk = (OutputDriver as ITerminal).PayLinkTest();

                GlobalGalviren.ServerManager.LogAction(string.Format("Test spojenia linky: {0}", testOk.ToString()));

                if (showMsg)
                    GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DeviceStateTestOk);

                DeviceState.SetStateOk();

                return new Answer(testOk.ToString(), Command.PayLinkTest);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.PayLinkTest, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, showMsg);
                        return new Answer(Command.PayLinkTest, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, showMsg);
                    return new Answer(Command.PayLinkTest, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Like PayLinkTest: the outcome is logged, the state set OK once the call returns, and the
        /// answer text is "True" or "False".
        /// </summary>
        public Answer PayPrintCopyLast(bool showMsg = false)
        {
            try
            {
                if (!(OutputDriver is ITerminalPrintCopyLast))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.PayPrintCopyLast))
                    return new Answer(Command.PayPrintCopyLast, Resources.NotSupportedCommand, TraceEventType.Warning);

                var success = (OutputDriver as ITerminalPrintCopyLast).PayPrintCopyLast();

                GlobalGalviren.ServerManager.LogAction(string.Format("Kópia posledného dokladu {0}", success ? "Úspešne" : "Neúspešne"));

                if (showMsg)
                    GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DeviceStateTestOk);

                DeviceState.SetStateOk();

                return new Answer(success.ToString(), Command.PayPrintCopyLast);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.PayPrintCopyLast, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, showMsg);
                        return new Answer(Command.PayPrintCopyLast, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, showMsg);
                    return new Answer(Command.PayPrintCopyLast, ex1.Message);
                }
            }
        }
        /// <summary>
        /// Runs the terminal's day report as a total or, for PayDayReportSubTotal, a subtotal. Both
        /// kinds are gated by the PayDayReportTotal operation. The notice text switches to
        /// PayDayReportPrinted when the terminal reports printing. The report is logged as soon as
        /// the driver returns, and the device is tested again only when it was disconnected.
        /// </summary>
        public Answer PayPayDayReport(Command cmd, bool isCopy = false, bool showMessage = false)
        {
            try
            {
                if (!(OutputDriver is ITerminal))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.PayDayReportTotal))
                    return new Answer(cmd, Resources.PayDayReportNotSupported, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd, DeviceState.EventText);

                Answer ansver = new Answer(string.Empty, cmd);

                if (showMessage && !GlobalGalviren.GalvirenMsg.ShowQuestionBox(string.Format(Resources.PayDayReportQuestion, LocalResourceManager.GetEnumDescription(cmd))))
                    return new Answer(cmd, Resources.ActionStoppedByUser);

                bool retVal = false;
                string info = string.Format(Resources.PayDayReportInfo, LocalResourceManager.GetEnumDescription(cmd));
                try
                {
                    DayReportInfo reportInfo = (OutputDriver as ITerminal).PayDayReport(cmd == Command.PayDayReportSubTotal);

                    GlobalGalviren.ServerManager.LogAction(info);

                    if (!DeviceState.DeviceConnected)
                        TestDeviceReady(false);

                    // && binds tighter than ||, so the result is false when there is no report, or
                    // when the report has neither ClosedDay nor PrintDateTime and ReportPrinted is
                    // false. Example: both dates null but ReportPrinted true gives true, and a
                    // PrintDateTime alone also gives true.
                    retVal = (reportInfo is null || (reportInfo.ClosedDay is null && reportInfo.PrintDateTime is null) && !reportInfo.ReportPrinted ? false : true);

                    if (!retVal)
                        ansver = new Answer(cmd, Resources.PayDayReportNotDone);
                    else
                    {
                        ansver = new Answer(string.Empty, cmd, reportInfo.ReportInfoType, reportInfo.RerortInfoText ?? string.Empty)
                        {
                            EventTypeApp = reportInfo.ReportInfoType,
                            BillNo = reportInfo.ReportNo ?? 0,
                            Time = reportInfo.ClosedDay ?? DateTime.Now,
                        };
                        try
                        {
                            ansver.Data = JsonConvert.SerializeObject(reportInfo);
                        }
                        catch (Exception)
                        {
                        }

                        if (reportInfo.ReportPrinted)
                        {
                            info = Resources.PayDayReportPrinted;
                        }
                    }

                    if (showMessage & retVal)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(info);
                }
                catch (MessageException ex)
                {
                    if (showMessage & retVal)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(info + " " + ex.Message);

                    if (retVal)
                        GlobalGalviren.ServerManager.LogAction(info);

                    HandleException(ex, showMessage);

                    return new Answer(string.Empty, cmd, ex.EventTypeApp, ex.Message)
                    {
                        EventTypeApp = ex.EventTypeApp
                    };
                }
                return ansver;
            }
            catch (Exception ex)
            {
                HandleException(ex, showMessage);
                return new Answer(cmd, ex.Message);
            }
        }

        /// <summary>
        /// Opens the drawer through the ICash driver; a disallowed operation gives a warning
        /// answer, and failures use the re-test pattern described at SetDateTime.
        /// </summary>
        public Answer OpenDrawerWithPrinter()
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.OpenCashDrawer))
                    return new Answer(Command.OpenDrawer, Resources.NotSupportedCommand, TraceEventType.Warning);

                (OutputDriver as ICash).OpenCashDrawer();

                GlobalGalviren.ServerManager.LogAction(Resources.CommandOpenDrawer);
                return new Answer(string.Empty, Command.OpenDrawer);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.OpenDrawer, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.OpenDrawer, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.OpenDrawer, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Same shape as PayExecute: a scale result of type Information is success, and the scale
        /// data is attached whether or not an error type came back.
        /// </summary>
        public Answer ScaleExecute(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is IScaleWeight))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.ScaleWeight))
                    return new Answer(Command.ScaleData, Resources.NotSupportedCommand, TraceEventType.Warning);

                var answer = (OutputDriver as IScaleWeight).ScaleExecute(cmd.ScaleData);

                if (answer.ErrorType == TraceEventType.Information)
                {
                    return new Answer(string.Empty, Command.ScaleData) { ScaleData = answer };
                }
                else
                {
                    return new Answer(Command.ScaleData, answer.ErrorMessage, answer.ErrorType) { ScaleData = answer };
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.ScaleData, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.ScaleData, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.ScaleData, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Runs the standard test and throws the current state text with its event type if the
        /// device is not connected, or if notForSale is false and it is not ready to sale.
        /// </summary>
        public void TestDeviceReadyThrowEx(bool notForSale)
        {
            TestDeviceReady(false);

            if (!DeviceState.DeviceConnected || (!notForSale && !DeviceState.DeviceReadyToSale))
                throw new MessageException(DeviceState.EventText, DeviceState.EventType);
        }

        /// <summary>
        /// Runs the full test, then reads the resulting DeviceState. The result is true only when
        /// the device is connected and, with testForSale, also ready to sale. showMsg picks which
        /// box is shown: OK, OK-but-not-for-sale, or a warning with the state text, or
        /// DeviceStateTestFailed when that text is empty.
        /// </summary>
        public bool TestDeviceReady(bool showMsg, bool testForSale, bool fullTest = false)
        {
            TestDeviceReady(fullTest);
            if (DeviceState.DeviceConnected)
            {
                if (testForSale && !DeviceState.DeviceReadyToSale)
                {
                    if (showMsg)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(string.Format(Resources.DeviceStateTestOkButSale, DeviceState.EventText));
                    return false;
                }
                else
                {
                    if (showMsg)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DeviceStateTestOk);
                    return true;
                }
            }
            else
            {
                string msg = DeviceState.EventText;
                if (string.IsNullOrEmpty(msg))
                    msg = Resources.DeviceStateTestFailed;

                if (showMsg)
                    GlobalGalviren.GalvirenMsg.ShowWarningBox(msg);
                return false;
            }
        }

        /// <summary>
        /// Serialises device tests, so concurrent callers do not interleave driver tests or
        /// DeviceState updates.
        /// </summary>
        object lockTestDevice = new object();

        /// <summary>
        /// Runs the checks in order under the lock: a device type must be configured, a driver must
        /// exist, the driver's own test must pass (level 1 when fullTest is set, 0 otherwise), an
        /// ICash printer test must pass, and, outside embedded mode, at least one server must be
        /// running. Passing all sets the state OK and may start the one-time display demo. Every
        /// failure is recorded in DeviceState, and nothing is thrown to the caller.
        /// </summary>
        public void TestDeviceReady(bool fullTest = false)
        {
            lock (lockTestDevice)
            {
                string msg = string.Empty;
                try
                {
                    if (ConfigDevice.DeviceType == DeviceType.None)
                        throw new MessageException(Resources.ConfigIssueNoDevice, TraceEventType.Error, false);
                    else if (OutputDriver == null)
                        throw new MessageException(Resources.DeviceNotInitiated, TraceEventType.Error, true);

                    GetUseDevice();

                    if (!OutputDriver.TestDevice(fullTest ? 1 : 0))
                        throw new MessageException(Resources.DeviceStateTestFailed, TraceEventType.Error, true);

                    if (OutputDriver is ICash && !(OutputDriver as ICash).TestPrinter())
                        throw new MessageException(Resources.DeviceStateTestFailed, TraceEventType.Error, true);

                    if (!GlobalGalviren.Embedded)
                        if (!GlobalGalviren.ServerManager.AnyServerIsRunning)
                            throw new MessageException(Resources.DeviceStateSalePaused, TraceEventType.Warning, true);

                    DeviceState.SetStateOk();

                    if (OutputDriver is ICustomerDisplay)
                        try
                        {
                            // The flag is cleared before the demo runs, so a demo that throws is
                            // not retried on the next test; its error is only logged.
                            if (ShowDemoOnDisplay)
                            {
                                ShowDemoOnDisplay = false;
                                (OutputDriver as ICustomerDisplay).DisplayRunDemo();
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException(ex, false);
                        }

                    return;
                }
                catch (Exception ex)
                {
                    // Only one level of AggregateException is unwrapped, so the real cause's
                    // message and type drive the state below.
                    if (ex is AggregateException && ex.InnerException != null)
                        ex = ex.InnerException;

                    HandleException(ex, false);

                    msg = ex.Message;

                    // TraceEventType values shrink with severity (Critical 1, Error 2, Warning 4,
                    // Information 8). Foreign exceptions and Critical or Error messages mark the
                    // device as not connected and not ready, and foreign ones get their text
                    // wrapped as a timeout or a generic failure. Milder messages keep it
                    // connected, and ready to sale only above Warning. Example:
                    // DeviceStateSalePaused is thrown as Warning, so the device ends up connected
                    // but not ready to sale.
                    if ((!(ex is MessageException)) || ((ex as MessageException).EventType < TraceEventType.Warning))
                    {
                        msg = ex.Message;

                        if (ex is not MessageException)
                        {
                            if (ex is TimeoutException)
                                msg = string.Format(Resources.DeviceStateTestTimeout, ex.Message);
                            else
                                msg = string.Format(Resources.DeviceStateTestFailedWithMessage, ex.Message);
                        }

                        DeviceState.SetState(msg, TraceEventType.Error, false, false);
                    }
                    else
                        DeviceState.SetState(ex.Message, (ex as MessageException).EventType, true, (int)(ex as MessageException).EventType > (int)TraceEventType.Warning);
                }
            }
        }

        /// <summary>
        /// Returns 0 when reading the number is not allowed, -1 when the optional readiness test
        /// fails, and the driver's number otherwise. A driver without ICash throws to the caller.
        /// </summary>
        public int GetLastBillNo(bool testDevice)
        {
            int retValue = -1;

            if (!(OutputDriver is ICash))
                throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

            if (!IsFunctionAllow(Operation.ReadLastBillNo))
                return 0;

            if (testDevice)
                if (!TestDeviceReady(false, false))
                    return retValue;

            retValue = (OutputDriver as ICash).GetLastBillNo();

            return retValue;
        }

        /// <summary>
        /// Returns false both when the check is not allowed and when the optional readiness test
        /// fails; only the driver's answer can give true.
        /// </summary>
        public bool IsDrawerOpened(bool testDevice)
        {
            bool retValue = false;

            if (!(OutputDriver is ICash))
                throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

            if (!IsFunctionAllow(Operation.IsDrawerOpened))
                return false;

            if (testDevice)
                if (!TestDeviceReady(false, false))
                    return retValue;

            retValue = (OutputDriver as ICash).IsDrawerOpened();

            return retValue;
        }

        /// <summary>
        /// A disallowed clear returns an Information answer with no text, so display commands that
        /// are switched off act as silent no-ops rather than warnings.
        /// </summary>
        public Answer DisplayClear()
        {
            try
            {
                if (!(OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.DisplayClear))
                    return new Answer(Command.DisplayClear, string.Empty, TraceEventType.Information);

                (OutputDriver as ICustomerDisplay).DisplayClear();

                return new Answer(string.Empty, Command.DisplayClear);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.DisplayClear, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.DisplayClear, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.DisplayClear, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Example of the euro rewrite: "12.50  €" holds both a '€' and a double space, so the
        /// first double space is removed ("12.50€") and every '€' becomes "EUR", giving "12.50EUR"
        /// of the same length. The rewrite runs before the permission check, and a null text fails
        /// into the catch.
        /// </summary>
        public Answer DisplayShowText(int position, string text)
        {
            try
            {
                if (!(OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if ((text.IndexOf('€') > -1) && (text.IndexOf("  ") > -1))
                {
                    text = text.Remove(text.IndexOf("  "), 2);
                    text = text.Replace("€", "EUR");
                }

                if (!IsFunctionAllow(Operation.DisplayShowText))
                    return new Answer(Command.DisplayShowText, string.Empty, TraceEventType.Information);

                (OutputDriver as ICustomerDisplay).DisplayText(position, text);

                return new Answer(string.Empty, Command.DisplayShowText);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.DisplayShowText, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.DisplayShowText, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.DisplayShowText, ex1.Message);
                }
            }
        }

        /// <summary>
        /// With the debug flag on, the result of DisplayData.GetText(1, 30) is logged before the
        /// data goes to the display; like the other display commands, a disallowed call returns an
        /// empty Information answer.
        /// </summary>
        public Answer DisplayData(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.DisplayData))
                    return new Answer(cmd.Command, string.Empty, TraceEventType.Information);

                if(GlobalGalviren.IsDebugMSS)
                    GlobalGalviren.ServerManager.LogAction(string.Format("Display: {0}", cmd.DisplayData.GetText(1, 30)));

                (OutputDriver as ICustomerDisplay).DisplayData(cmd.DisplayData);

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(cmd.Command, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(cmd.Command, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(cmd.Command, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Missing screen data passes a null bill with DisplayOperation.All to the driver. Failures
        /// skip the re-test and return the exception message directly.
        /// </summary>
        public Answer DisplayBill(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICustomerScreen))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.DisplayBill))
                    return new Answer(cmd.Command, string.Empty, TraceEventType.Information);

                if (GlobalGalviren.IsDebugMSS)
                    GlobalGalviren.ServerManager.LogAction(string.Format("DisplayDoklad: {0}", cmd.ScreenData?.DisplayBill?.DocumentName));

                (OutputDriver as ICustomerScreen).DisplayBill(cmd.ScreenData?.DisplayBill, cmd.ScreenData?.Operation ?? DisplayOperation.All);

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }

        }

        /// <summary>
        /// Sends the HTML from the screen data to an ICustomerScreen driver; the debug log shows
        /// the bill's document name, not the HTML.
        /// </summary>
        public Answer DisplayHtml(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICustomerScreen))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.DisplayHtml))
                    return new Answer(cmd.Command, string.Empty, TraceEventType.Information);

                if (GlobalGalviren.IsDebugMSS)
                    GlobalGalviren.ServerManager.LogAction(string.Format("DisplayDoklad: {0}", cmd.ScreenData?.DisplayBill?.DocumentName));

                (OutputDriver as ICustomerScreen).DisplayHtml(cmd.ScreenData?.DisplayHtml);

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }

        }

        /// <summary>
        /// Runs the display demo on demand and does not touch the ShowDemoOnDisplay flag used by
        /// TestDeviceReady.
        /// </summary>
        public Answer DisplayRunDemo()
        {
            try
            {
                if (!(OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.DisplayRunDemo))
                    return new Answer(Command.DisplayRunDemo, string.Empty, TraceEventType.Information);

                (OutputDriver as ICustomerDisplay).DisplayRunDemo();

                return new Answer(string.Empty, Command.DisplayRunDemo);
            }
            catch (Exception ex)
            {
                try
                {
                    if (!TestDeviceReady(false, false))
                        return new Answer(Command.DisplayRunDemo, DeviceState.EventText);
                    else
                    {
                        HandleException(ex, false);
                        return new Answer(Command.DisplayRunDemo, ex.Message);
                    }
                }
                catch (Exception ex1)
                {
                    HandleException(ex1, false);
                    return new Answer(Command.DisplayRunDemo, ex1.Message);
                }
            }
        }

        /// <summary>
        /// Deposits cash through the ICash driver. The text gets the same euro rewrite as
        /// DisplayShowText. A disallowed call is reported to the global handler and answered as
        /// Information, a value of zero or below is rejected, and the device must be connected.
        /// Missing driver results give bill number 0 and the current time.
        /// </summary>
        public Answer CashIn(decimal value, string text, MediumOfPayment? mop)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if ((text.IndexOf('€') > -1) && (text.IndexOf("  ") > -1))
                {
                    text = text.Remove(text.IndexOf("  "), 2);
                    text = text.Replace("€", "EUR");
                }

                if (!IsFunctionAllow(Operation.CashIn))
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.NotSupportedCommand, false);
                    return new Answer(Command.CashIn, Resources.NotSupportedCommand, TraceEventType.Information);
                }

                if (value <= 0)
                    return new Answer(Command.CashIn, Resources.CashInValueFormatIncorrect);

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.CashIn, DeviceState.EventText);

                var result = (OutputDriver as ICash).CashIn(value, text, mop);

                return new Answer(string.Empty, Command.CashIn)
                {
                    BillNo = result?.DocumentNo ?? 0,
                    Time = result?.DocumentDate ?? DateTime.Now,
                    EKasaData = result?.EKasaData
                };
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(Command.CashIn, ex.Message);
            }
        }

        /// <summary>
        /// Mirror of CashIn for withdrawals, including the euro rewrite, the rule that the value
        /// must be above zero, and the same format message for an invalid value.
        /// </summary>
        public Answer CashOut(decimal value, string text, MediumOfPayment? mop)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if ((text.IndexOf('€') > -1) && (text.IndexOf("  ") > -1))
                {
                    text = text.Remove(text.IndexOf("  "), 2);
                    text = text.Replace("€", "EUR");
                }

                if (!IsFunctionAllow(Operation.CashOut))
                {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.NotSupportedCommand, false);
                    return new Answer(Command.CashOut, Resources.NotSupportedCommand, TraceEventType.Information);
                }

                if (value <= 0)
                    return new Answer(Command.CashOut, Resources.CashInValueFormatIncorrect);

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.CashOut, DeviceState.EventText);

                CommandReturnInfo result = (OutputDriver as ICash).CashOut(value, text, mop);

                return new Answer(string.Empty, Command.CashOut)
                {
                    BillNo = result?.DocumentNo ?? 0,
                    Time = result?.DocumentDate ?? DateTime.Now,
                    EKasaData = result?.EKasaData
                };
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(Command.CashOut, ex.Message);
            }
        }

        /// <summary>
        /// Every failure, including a missing ICash driver or a disallowed operation, yields false,
        /// so callers cannot tell test mode from an error.
        /// </summary>
        public bool GetTestModeState()
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.GetTestModeState))
                    return false;

                if (OutputDriver != null)
                    return (OutputDriver as ICash).GetTestModeState();
                else
                    return false;
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return false;
            }
        }

        /// <summary>
        /// The first test result is not checked, so the confirmation is sent even to a device in an
        /// error state. The test after it refreshes DeviceState to show the device after the
        /// confirmation.
        /// </summary>
        public Answer ConfirmInspectionRequest(bool showMsg)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.ConfirmInspectionRequest))
                    return new Answer(Command.ConfirmInspectionRequest, Resources.NotSupportedCommand, TraceEventType.Warning);

                TestDeviceReady(false);

                (OutputDriver as ICash).AffirmCurrentInspectionRequest();

                GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.DeviceAlarmConfirmed, showMsg);

                TestDeviceReady(false);

                return new Answer(string.Empty, Command.ConfirmInspectionRequest);
            }
            catch (Exception ex)
            {
                HandleException(ex, showMsg);
                return new Answer(Command.ConfirmInspectionRequest, ex.Message);
            }
        }

        /// <summary>
        /// Command form of GetLastBillNo: the number goes into the answer's BillNo, and failures
        /// become error answers rather than exceptions.
        /// </summary>
        private Answer GetLastBillNo(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.ReadLastBillNo))
                    return new Answer(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd.Command, DeviceState.EventText);

                int result = (OutputDriver as ICash).GetLastBillNo();

                return new Answer(string.Empty, cmd.Command) { BillNo = result };
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// The drawer state travels in the answer's Data as "True" or "False".
        /// </summary>
        private Answer IsDrawerOpened(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.IsDrawerOpened))
                    return new Answer(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd.Command, DeviceState.EventText);

                bool isDrawerOpened = (OutputDriver as ICash).IsDrawerOpened();

                return new Answer(string.Empty, cmd.Command) { Data = isDrawerOpened.ToString() };
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// Answer-returning copy used by ExecuteCommand; unlike the boolean helper it tests
        /// readiness first and reports errors in the answer.
        /// </summary>
        private Answer CopyDayReport(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.CopyDayReport))
                    return new Answer(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd.Command, DeviceState.EventText);

                (OutputDriver as ICash).CopyLastDayReport();

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// Asks an ICashEKasa driver to send its queued data at once, after the usual permission
        /// and readiness checks.
        /// </summary>
        private Answer SendDataNow(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICashEKasa))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.EKasaSend))
                    return new Answer(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd.Command, DeviceState.EventText);

                (OutputDriver as ICashEKasa).SendDataNow();

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// Like SendDataNow but with an interval read from the command text, gated by the separate
        /// EKasaSendX operation.
        /// </summary>
        private Answer SendDataNowX(CommandDef cmd, IntervalData intervalData)
        {
            try
            {
                if (!(OutputDriver is ICashEKasa))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.EKasaSendX))
                    return new Answer(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd.Command, DeviceState.EventText);

                (OutputDriver as ICashEKasa).SendDataNowX(intervalData);

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// Answer-returning copy of the last month report, the counterpart of the day variant
        /// above.
        /// </summary>
        private Answer CopyMonthReport(CommandDef cmd)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.CopyMonthReport))
                    return new Answer(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(cmd.Command, DeviceState.EventText);

                (OutputDriver as ICash).CopyLastMonthReport();

                return new Answer(string.Empty, cmd.Command);
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
                return new Answer(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// The journal info's message is reported as Information and is also the answer text, with
        /// the full info attached.
        /// </summary>
        public Answer GetJournalMemoryState(bool showMsg)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.GetJournalMemoryState))
                    return new Answer(Command.GetJournalMemoryState, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.GetJournalMemoryState, DeviceState.EventText);

                JournalStateInfo info = (OutputDriver as ICash).GetJournalMemoryState();

                GlobalGalviren.HandleMessage(TraceEventType.Information, info.Message, showMsg);

                return new Answer(info.Message, Command.GetJournalMemoryState) { JournalStateInfo = info };
            }
            catch (Exception ex)
            {
                HandleException(ex, showMsg);
                return new Answer(Command.GetJournalMemoryState, ex.Message);
            }
        }

        /// <summary>
        /// The confirmation is asked before any capability check and outside the try, so the user
        /// may confirm an export the device then rejects.
        /// </summary>
        public Answer ExportJournalToExternDevice(bool showMsg, bool showQuestion)
        {
            if (showQuestion && !GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.ExportJournalToExternDeviceQuestion))
                return new Answer(Command.ExportJournalToExternDevice, Resources.ActionStoppedByUser);

            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.ExportJournalToExternDevice))
                    return new Answer(Command.ExportJournalToExternDevice, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.ExportJournalToExternDevice, DeviceState.EventText);

                (OutputDriver as ICash).ExportJournalToExternDevice();

                GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.ExportJournalToExternDeviceStarted, showMsg);
                return new Answer(string.Empty, Command.ExportJournalToExternDevice);
            }
            catch (Exception ex)
            {
                HandleException(ex, showMsg);
                return new Answer(Command.ExportJournalToExternDevice, ex.Message);
            }
        }

        /// <summary>
        /// Only a found code is cached; with no codes the field stays null, the lookup repeats on
        /// each call, and an empty string is returned.
        /// </summary>
        public string GetDeviceFirstCode()
        {
            if (firstCode is null)
                firstCode = ConfigDevice?.Codes?.FirstOrDefault();
            return firstCode ?? string.Empty;
        }

        /// <summary>
        /// Prints the given interval report through ICash and reports the done message as
        /// Information, shown only when showMsg is set.
        /// </summary>
        public Answer PrintIntervalReport(IntervalReport report, bool showMsg)
        {
            try
            {
                if (!(OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.PrintIntervalReport))
                {
                    return new Answer(Command.PrintIntervalReport, Resources.NotSupportedCommand, TraceEventType.Warning);
                }

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.PrintIntervalReport, DeviceState.EventText);

                (OutputDriver as ICash).PrintIntervalReport(report);

                GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.CommandPrintIntervalReport, showMsg);

                return new Answer(string.Empty, Command.PrintIntervalReport);
            }
            catch (Exception ex)
            {
                HandleException(ex, showMsg);
                return new Answer(Command.PrintIntervalReport, ex.Message);
            }
        }

        /// <summary>
        /// Returns the count of unprocessed requests as the answer text, after reporting it as
        /// Information.
        /// </summary>
        public Answer GetUprocessedRequests(bool showMsg)
        {
            try
            {
                if (!(OutputDriver is ICashEKasa))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (!IsFunctionAllow(Operation.EKasaUnprocessedRequests))
                    return new Answer(Command.EKasaUnprocessedRequests, Resources.NotSupportedCommand, TraceEventType.Warning);

                if (!TestDeviceReady(false, false))
                    return new Answer(Command.EKasaUnprocessedRequests, DeviceState.EventText);

                int count = (OutputDriver as ICashEKasa).GetUnprocessedRequestsCount();

                GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Počet nespracovaných offline dokladov. {0}", count), showMsg);

                return new Answer(count.ToString(), Command.EKasaUnprocessedRequests);
            }
            catch (Exception ex)
            {
                HandleException(ex, showMsg);
                return new Answer(Command.EKasaUnprocessedRequests, ex.Message);
            }
        }

        /// <summary>
        /// An operation is allowed only when the country rules permit it and the device type
        /// supports it.
        /// </summary>
        public bool IsFunctionAllow(Operation operation)
        {
            return Country.AllowedOperation(operation) && IsPossible(operation);
        }

        /// <summary>
        /// Reads the type straight from the configuration; callers that discard the result still
        /// fail here when ConfigDevice is null.
        /// </summary>
        public DeviceType GetUseDevice()
        {
            return ConfigDevice.DeviceType;
        }

        /// <summary>
        /// Detaches every handler that InitializeDevice attached, then disposes the driver; errors
        /// are logged, not thrown. Afterwards the demo flag is reset, the global function list
        /// refreshed and the driver cleared. A second call finds no driver and only repeats the
        /// resets. DeviceState is kept.
        /// </summary>
        public void Dispose()
        {
            deviceCreated = false;
            try
            {
                if (OutputDriver != null)
                {
                    OutputDriver.ShowProgress -= OutputDriver_ShowProgress;
                    if (OutputDriver is IOutputDriverProgress)
                        (OutputDriver as IOutputDriverProgress).ShowProgressExt -= OutputDriver_ShowProgressExt;

                    if (OutputDriver is IOutputDriverLog)
                        (OutputDriver as IOutputDriverLog).LogDevice -= OutputDriver_LogDevice;

                    OutputDriver.ChangeState -= new DeviceState4.ChangeStateHandler(OutputDriver_ChangeState);

                    OutputDriver?.Dispose();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, false);
            }
            ShowDemoOnDisplay = true;
            GlobalGalviren.RefreshFunction(false);
            OutputDriver = null;
        }

        /// <summary>
        /// Both overloads pass this device to the global handler; showMsg decides whether the user
        /// sees a message box.
        /// </summary>
        public void HandleException(Exception ex, bool showMsg)
        {
            GlobalGalviren.HandleException(this, ex, showMsg);
        }

        public void HandleException(Exception ex, bool showMsg, string userMessage)
        {
            GlobalGalviren.HandleException(this, ex, showMsg, userMessage);
        }

        /// <summary>
        /// Capability check for this device's configured type, split into the remote and local
        /// cases by the overload below.
        /// </summary>
        public bool IsPossible(Operation operation)
        {
            DeviceType deviceType = GetUseDevice();
            return IsPossible(operation, deviceType);
        }

        /// <summary>
        /// Checks an operation against the devices behind a POS server. If the server reports no
        /// device with a real type, everything is allowed. When device codes are configured, the
        /// first state whose codes match one of them (compared after ToLowerOrDefault) decides by
        /// its type. Otherwise the operation is allowed if any reported device allows it. Any other
        /// driver type is always allowed.
        /// </summary>
        public bool IsPossibleServerDevice(Operation operation)
        {
            if (OutputDriver is POSServerDevice)
            {
                var server = OutputDriver as POSServerDevice;
                if (server.ServerDevicesStates.Count < 1 || !server.ServerDevicesStates.Any(x => x is not null && x.DeviceType != DeviceType.None))
                    return true;

                if (server.ServerDeviceCodes != null && server.ServerDeviceCodes.Count > 0)
                {
                    var state = server.ServerDevicesStates.Where(x => server.ServerDeviceCodes.Any(y => x.DeviceCodes.Select(c => c.ToLowerOrDefault()).Contains(y.ToLowerOrDefault()))).FirstOrDefault();
                    if (state != null && state.DeviceType != DeviceType.None)
                        return IsPossible(operation, state.DeviceType);
                }

                return server.ServerDevicesStates.Where(x => x is not null).Any(x => IsPossible(operation, x.DeviceType));
            }
            return true;
        }

        /// <summary>
        /// A POSServerClient type asks the remote devices; any other type asks the internal
        /// configuration, and a missing configuration means not possible.
        /// </summary>
        public bool IsPossible(Operation operation, DeviceType device)
        {
            if (device == DeviceType.POSServerClient)
                return IsPossiblePOSServerClient(operation);
            else
                return ConfigDevice?.ConfigDeviceInternal?.IsPossible(operation) == true;
        }

        /// <summary>
        /// Opening the port is always allowed for a POS server client, even before any remote
        /// device state is known.
        /// </summary>
        public bool IsPossiblePOSServerClient(Operation operation)
        {
            if (operation == Operation.PortOpen)
                return true;

            return IsPossibleServerDevice(operation);
        }
    }
}
