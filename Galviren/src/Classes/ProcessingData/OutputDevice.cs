using Newtonsoft.Json;
using Galviren.Classes.Device.ServerService;
using Galviren.Classes.PayTerminal;
using Galviren.Core;
using Galviren.Properties;
using Galviren.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tools;
using Tools.ComponentModel;
using Tools.Enums;

namespace Galviren.Classes.ProcessingData {
    /// <summary>
    /// Holds one device configuration and at most one live driver at a time; InitializeDevice
    /// replaces the driver and Dispose releases it and clears the reference. The instance passes
    /// itself to DeviceState4, POSServerDevice and GlobalGalviren.HandleException, so those see
    /// this object as the source of state changes and errors.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class OutputDevice : IDisposable {
        /// <summary>
        /// Source of the device type that GetUseDevice returns, of the codes quoted in
        /// not-supported messages, and of ConfigDeviceInternal, which decides per operation whether
        /// the configured device supports it.
        /// </summary>
        Classes.Config.ConfigDevice configDevice;
        /// <summary>
        /// Null until InitializeDevice assigns a driver, and null again after Dispose. Operations
        /// test it with is, which is false for null, so a missing driver normally produces a
        /// not-supported MessageException rather than a NullReferenceException.
        /// </summary>
        IOutputDriver outputDriver;

        /// <summary>
        /// Created lazily by the DeviceState getter and then only changed in place through
        /// SetState, so references handed out earlier keep seeing later changes.
        /// </summary>
        DeviceState4 deviceState;

        /// <summary>
        /// Set by CreateDevice on success and cleared by Dispose; a failed CreateDevice leaves the
        /// previous value untouched.
        /// </summary>
        bool deviceCreated;
        /// <summary>
        /// Starts true so that the first successful TestDeviceReady on a customer display driver
        /// runs the demo once; TestDeviceReady clears it and Dispose sets it back.
        /// </summary>
        bool showDemoOnDisplay = true;
        /// <summary>
        /// Only the single-argument TestDeviceReady locks on this object, so two readiness tests
        /// cannot interleave their port open, test and close steps; the other operations open and
        /// close the port without taking it.
        /// </summary>
        object lockTestDevice = new object();

        /// <summary>
        /// Only stores the configuration; no driver exists until CreateDevice or InitializeDevice
        /// runs, directly or through SendBill or TestDeviceReady.
        /// </summary>
        public OutputDevice(Classes.Config.ConfigDevice configDevice) {
            this.ConfigDevice = configDevice;
        }

        /// <summary>
        /// Konfigurácia zariadenia
        /// </summary>
        public Classes.Config.ConfigDevice ConfigDevice {
            get { return this.configDevice; }
            set { this.configDevice = value; }
        }

        /// <summary>
        /// Výstupný objekt
        /// </summary>
        public IOutputDriver OutputDriver {
            get { return this.outputDriver; }
            // Assigned only inside this class: InitializeDevice sets the new driver and Dispose
            // sets null.
            private set { this.outputDriver = value; }
        }

        /// <summary>
        /// Non-null only when the driver is a POSServerDevice; for any other driver, or none, the
        /// result is null.
        /// </summary>
        public POSClient POSClient => this.OutputDriver is POSServerDevice ? (this.OutputDriver as POSServerDevice).POSClient : null;

        public bool ShowDemoOnDisplay {
            get { return showDemoOnDisplay; }
            set { showDemoOnDisplay = value; }
        }
        /// <summary>
        /// Stav zariadenia
        /// </summary>
        public DeviceState4 DeviceState {
            get {
                // When no state exists yet, a default one is built: type None and no codes if
                // ConfigDevice is null, not connected, not ready to sale, and a Warning with the
                // not-initiated text. The same instance is returned on every later read.
                this.deviceState = this.deviceState ?? new DeviceState4(this.ConfigDevice?.DeviceType ?? DeviceType.None,
                    this.ConfigDevice?.Codes, false, false, Resources.DeviceNotInitiated, TraceEventType.Warning, this);
                return deviceState;
            }
        }

        public bool DeviceCreated {
            get { return deviceCreated; }
            set { deviceCreated = value; }
        }

        /// <summary>
        /// Vytvorí objekt zariadenia
        /// </summary>
        public bool CreateDevice() {
            // Returns true only when InitializeDevice completes. Any exception is reported through
            // HandleException, with a message box outside embedded mode, and turned into false.
            var created = false;
            try {
                GetUseDevice();
                InitializeDevice();
                created = true;
                DeviceCreated = true;
            }
            catch (Exception ex) {
                HandleException(ex, !GlobalGalviren.Embedded, Resources.DeviceInitializationFailed);
                created = false;
            }
            finally {
                // The port is closed only after a successful creation; after a failure there may
                // be no usable driver. Because of this, callers such as TestDeviceReady open the
                // port again themselves after creating the device.
                if (created)
                    PortOpen = false;
            }
            return created;
        }

        /// <summary>
        /// Inicializuje objekt zariadenia v závislosti na nastaveniach
        /// </summary>
        public bool InitializeDevice() {
            // The type is read first, so a null ConfigDevice throws before the old driver is
            // touched; exceptions from this method reach the caller, which for CreateDevice turns
            // them into false.
            var deviceType = this.GetUseDevice();
            try {
                // The previous driver is disposed before a new one is requested. Errors while
                // doing so are only logged, so reinitialisation goes on.
                if (this.OutputDriver != null) {
                    this.OutputDriver.Dispose();
                    this.OutputDriver.PortOpen = false;
                }
            } catch(Exception ex) { HandleException(ex, false); }
            // Handlers of the global InitDevice event receive the device type and configuration
            // and may set args.OutputDriver; the sender passed is null. If none sets it, only the
            // POSServerClient type has a built-in fallback, and every other type fails with the
            // no-device configuration message.
            var args = new GalvirenGlobalEvents.InitDeviceArgs { DeviceType = deviceType, ConfigDevice = this.ConfigDevice };
            GlobalGalviren.GalvirenEvents.OnInitDevice(null, args);
            if (args.OutputDriver == null) {
                if (deviceType == DeviceType.POSServerClient) { this.OutputDriver = new POSServerDevice(this); }
                else throw new MessageException(Resources.ConfigIssueNoDevice);
            }
            else this.OutputDriver = args.OutputDriver;
            if (this.OutputDriver == null)
                throw new MessageException(Resources.DeviceCantCreateError, TraceEventType.Error, deviceType);
            // Progress is forwarded to GlobalGalviren.ShowProgress before InitDriver runs, so
            // progress raised during initialisation is shown. ChangeState is attached only
            // afterwards, so state changes raised inside InitDriver do not reach
            // OutputDriver_ChangeState. An exception from InitDriver propagates with the new
            // driver already assigned.
            this.OutputDriver.ShowProgress += new ShowProgressEventHandler(GlobalGalviren.ShowProgress);
            this.OutputDriver.InitDriver();
            this.OutputDriver.ChangeState += OutputDriver_ChangeState;
            return true;
        }

        /// <summary>
        /// Mirrors driver state into DeviceState, but only when the event type differs. Example:
        /// with the current type Warning, an incoming Warning with a new text is ignored, while an
        /// incoming Error replaces text, type and both flags. Null states are ignored.
        /// </summary>
        private void OutputDriver_ChangeState(OutputDevice sender, DeviceState4 state) {
            if (state == null)
                return;
            if (this.DeviceState.EventType == state.EventType)//updates only on change event type
                return;
            this.DeviceState.SetState(state.EventText, state.EventType, state.DeviceConnected, state.DeviceReadyToSale);
        }

        /// <summary>
        /// Odošle doklad na registračnú pokladňu
        /// </summary>
        /// <param name="deviceBill">doklad</param>
        public void SendBill(Bill deviceBill, out bool retValue, ListeningServerType sourceServerType) {
            // retValue starts false and becomes true only once the driver reports a successful
            // sale. Answers for the caller are appended to deviceBill.ReturnedAnswerCollection,
            // and the ShowProgress calls report each stage of the sale.
            retValue = false;
            try {
                Stopwatch stopWatch = Stopwatch.StartNew();
                stopWatch.Stop();
                stopWatch.Start();
                GlobalGalviren.ShowProgress((int)Core.ProgressState.BillSale);
                // A null bill throws here and lands in the catch below, which then adds no answer
                // because there is no bill to add it to.
                if (deviceBill == null) throw new MessageException(Resources.NullableBill);
                // When no driver exists yet, CreateDevice is tried; if creation fails before a
                // driver is assigned, OutputDriver stays null and the ICash check below rejects
                // the bill with the not-supported message.
                if (this.OutputDriver == null) {
                    if (!this.ConfigDevice.DeviceType.Equals(null)) this.CreateDevice();
                    else throw new MessageException(Resources.DeviceInitializationFailed);
                }
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                stopWatch.Stop();

                GlobalGalviren.ShowProgress((int)ProgressState.BillDevicePrepare);
                // Fiscal bills require the device to be connected and ready to sale, while
                // non-fiscal bills only require a connection. On failure the current state text
                // becomes the sale answer and the method returns with retValue false, before any
                // bill commands run.
                if (!this.TestDeviceReady(false, !deviceBill.NonFiscal)) {
                    deviceBill.ReturnedAnswerCollection.Add(new odpoved(Command.Sale, this.DeviceState.EventText));
                    return;
                }

                GlobalGalviren.ShowProgress((int)ProgressState.BillGetData);
                stopWatch.Stop();
                stopWatch.Start();
                // First pass over the bill's commands: only those marked BeforeSale run here, and
                // the rest run after a successful sale.
                this.ExecuteCommands(deviceBill, true, true, sourceServerType);

                GlobalGalviren.ShowProgress((int)ProgressState.BillBeforeExecuteWait);
                stopWatch.Stop();
                stopWatch.Start();
                if (!this.PortOpen)
                    this.PortOpen = true;
                // The drawer opens before printing only for fiscal bills and only when the setting
                // for the current mode is on: the embedded section of the configuration in
                // embedded mode, the general setting otherwise.
                if (!deviceBill.NonFiscal && ((GlobalGalviren.Config.OpenDrawerBeforeSale && !GlobalGalviren.Embedded) ||
                                              (GlobalGalviren.Config.Embedded.OpenDrawerBeforeSale && GlobalGalviren.Embedded)))
                    this.OpenDrawerWithPrinter();
                // OpenDrawerWithPrinter requests the port closed in its finally block, so the port
                // is opened again before the driver prints the bill.
                if (!this.PortOpen)
                    this.PortOpen = true;

                GlobalGalviren.ServerManager.LogAction(Resources.BillPrintingStarted);

                // The driver's boolean result chooses between the failure and success branches
                // below; an exception thrown here skips both and reaches the catch.
                var res = (this.OutputDriver as ICash).SendBill(deviceBill);

                stopWatch.Stop();
                var time = stopWatch.Elapsed;
                stopWatch.Start();

                GlobalGalviren.ShowProgress((int)ProgressState.BillSaleWait);

                // Makes the failure visible as an error answer. With no answers yet, a generic
                // failure answer is added; with answers but none flagged, the first one is flagged
                // as an error. The first error message, or the generic text if it is empty or none
                // is flagged, becomes the device state as an Error.
                if (!res) {
                    var msg = Resources.BillPrintingFailed;
                    if (deviceBill.ReturnedAnswerCollection.Count == 0)
                        deviceBill.ReturnedAnswerCollection.Add(new odpoved(Command.Sale, msg));
                    else if (!deviceBill.ReturnedAnswerCollection.Any(x => x.IsError)) {
                        deviceBill.ReturnedAnswerCollection[0].IsError = true;
                    }
                    var errMessage = deviceBill.ReturnedAnswerCollection.Where(x => x.IsError).Select(x => x.Message).FirstOrDefault();
                    if (string.IsNullOrEmpty(errMessage))
                        errMessage = Resources.BillPrintingFailed;
                    this.DeviceState.SetState(errMessage, TraceEventType.Error);
                }
                else {
                    // After-sale pass: commands not marked BeforeSale run now, and their kept
                    // answers are appended after any answers already collected.
                    retValue = true;
                    this.ExecuteCommands(deviceBill, true, false, sourceServerType);

                    // Bill number and date from the driver are kept only where the device can read
                    // them. Otherwise the number becomes 0 and the date becomes the current local
                    // time.
                    deviceBill.NewBillNo = this.IsFunctionAllow(Operation.ReadLastBillNo) ? deviceBill.NewBillNo : 0;
                    stopWatch.Stop();
                    stopWatch.Start();
                    stopWatch.Stop();
                    stopWatch.Start();
                    deviceBill.NewBillSaleDate = this.IsFunctionAllow(Operation.ReadLastBillDate) ? deviceBill.NewBillSaleDate : DateTime.Now;
                    stopWatch.Stop();
                    stopWatch.Start();

                    // A success answer with date and number is added only if the bill asks for
                    // answers and none were collected. Answers kept from the bill's commands
                    // therefore suppress it.
                    if (deviceBill.RerutnAnswer && deviceBill.ReturnedAnswerCollection.Count == 0)
                        deviceBill.ReturnedAnswerCollection.Add(new odpoved(Command.Sale, deviceBill.NewBillSaleDate, deviceBill.NewBillNo));

                    // An automatic copy of the last bill follows fiscal sales when enabled for the
                    // current mode. CopyLastBill lets exceptions escape, so they are caught here
                    // and only logged, leaving retValue true.
                    if (!deviceBill.NonFiscal && ((GlobalGalviren.Config.PrintCopyLastBillAuto && !GlobalGalviren.Embedded) ||
                                                  (GlobalGalviren.Config.Embedded.PrintCopyLastBillAuto && GlobalGalviren.Embedded)))
                        try { this.CopyLastBill(false); }
                        catch (Exception er) { HandleException(er, false); }

                    GlobalGalviren.ShowProgress((int)ProgressState.BillDone);
                }
            }
            catch (Exception ex) {
                // Exceptions are logged without a message box. retValue keeps its current value,
                // so an exception raised after it was set to true still reports true.
                HandleException(ex, false);
                if (deviceBill != null && deviceBill.RerutnAnswer)
                    deviceBill.ReturnedAnswerCollection.Add(new odpoved(Command.Sale, Resources.BillPrintingFailed + ". " + ex.Message));
            }
            finally {
                // Requests the port closed on every exit path, including the early return when the
                // device is not ready.
                if (this.PortOpen)
                    this.PortOpen = false;
            }
        }

        /// <summary>
        /// Runs the bill's commands through ExecuteCommand and appends the kept answers to the
        /// bill. From a bill sale, only commands whose BeforeSale equals isBeforeSale run;
        /// otherwise every non-null command runs. An answer is kept when the command asks for one
        /// or, outside a bill sale, when the source is not the file server. Example: in the
        /// after-sale pass a command with BeforeSale false and Answer false runs, but its answer is
        /// dropped.
        /// </summary>
        public void ExecuteCommands(Bill bill, bool isFromBillSale, bool isBeforeSale, ListeningServerType sourceServerType) {
            var collection = new AnswerCollection();
            foreach (var cmd in bill.Commands) {
                if (cmd == null) continue;
                if (!(isFromBillSale && cmd.BeforeSale != isBeforeSale)) {
                    var response = this.ExecuteCommand(cmd, sourceServerType);
                    if (response != null && cmd != null) {
                        if (cmd.Answer || (!isFromBillSale && sourceServerType != ListeningServerType.FileServer)) {
                            collection.Add(response);
                        }
                    }
                }
            }
            collection.HandleMessage(false);
            bill.ReturnedAnswerCollection.AddRange(collection);
        }

        /// <summary>
        /// Vykoná príkaz na registračnej pokladni
        /// </summary>
        /// <param name="cmd">Príkaz</param>
        public odpoved ExecuteCommand(CommandDef cmd, ListeningServerType sourceServerType) {
            // Dispatches one command to its operation and returns that operation's answer.
            // Exceptions, including those from parsing helpers or from methods without their own
            // catch such as CopyLastBill and CopyDocument, become an answer carrying the exception
            // message. A null result means no answer, which ExecuteCommands discards.
            try {
                var cmdEnum = cmd.Command;
                if (cmdEnum.Equals(null)) {
                    return null;
                }
                // Every command except DisplaySaleItem is logged by its Description attribute
                // before dispatch, which keeps per-item display updates out of the log.
                if (cmdEnum != Command.DisplaySaleItem)
                    GlobalGalviren.ServerManager.LogAction(string.Format(Resources.CommandInProgress, GlobalGalviren.GetAtt<DescriptionAttribute>(cmd.Command).Description));
                switch (cmdEnum) {
                    case Command.DayReport: //denná uzávierka
                        // Reports requested by command run as real reports, not copies, with
                        // showMessage false, so no dialogs open while a request is served.
                        return this.DayReport(false, false);
                    case Command.MonthReport: //mesačná uzávierka
                        return this.MonthReport(false, false);
                    case Command.None:
                        return new odpoved(cmdEnum, DateTime.Now, Resources.NotSupportedCommand);
                    case Command.OpenDrawer: //otvorenie zásuvky
                        return this.OpenDrawerWithPrinter();
                    case Command.PrintCopyBill: //tlač kópie poslednej faktúry
                        return this.CopyLastBill(false);
                    case Command.XReport: //X správa
                        return this.XReport(false);
                    case Command.CheckState: //stav pokladnice pri kontrole zdroja
                        // The three state checks differ in two flags. CheckState writes the .xstt
                        // file only when the request came from the file server and requires
                        // ready-to-sale. CheckState2 never writes the file. CheckPrintState writes
                        // like CheckState but only requires a connection.
                        return this.CreateCheckStateFile(cmd, (sourceServerType == ListeningServerType.FileServer), false, this);
                    case Command.CheckState2: //stav pokladnice na vyžiadanie zdroja ktorý nespracováva bloky => nevytvorí ešte stt súbor
                        return this.CreateCheckStateFile(cmd, false, false, this);
                    case Command.CheckPrintState: //stav pokladnice pri kontrole zdroja
                        return this.CreateCheckStateFile(cmd, (sourceServerType == ListeningServerType.FileServer), true, this);
                    case Command.ServerStart: //spustenie servera
                        return GlobalGalviren.ServerManager.StartServer(true);
                    case Command.ServerStop: //zastavenie servera
                        return GlobalGalviren.ServerManager.StopServer(false);
                    case Command.AppExit: //vypnutie programu
                        return GlobalGalviren.AppExit();
                    case Command.AppMax: //zvačšenie okna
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
                        return this.CashIn(cmd.DecValue, cmd.DisplayText, cmd.MediumOfPayment);
                    case Command.CashOut:
                        GlobalGalviren.ServerManager.LogAction(string.Format(Resources.CashOutInProgress, cmd.DecValue, cmd.DisplayText));
                        return this.CashOut(cmd.DecValue, cmd.DisplayText, cmd.MediumOfPayment);
                    case Command.DisplayTotal:
                        return DisplayData(cmd);
                    case Command.DisplaySaleItem:
                        return DisplayData(cmd);
                    // Journal loading, running and clearing are answered with the not-supported
                    // text without touching the device.
                    case Command.LoadJournal: //nacitanie indexu
                        return new odpoved(Command.LoadJournal, Resources.NotSupportedCommand);
                    case Command.RunJournalApp: //vykonanie programu
                        return new odpoved(Command.RunJournalApp, Resources.NotSupportedCommand);
                    case Command.ClearJournal: //deinstalacia
                        return new odpoved(Command.ClearJournal, Resources.NotSupportedCommand);
                    case Command.PrintCopyDocument: //tlač kópie dokladu
                        GlobalGalviren.ShowProgress((int)Core.ProgressState.BillDevicePrepare);
                        return CopyDocument(cmd);
                    // Returns a success answer with empty text and makes no device call.
                    case Command.GetVersion:
                        return new odpoved("", Command.GetVersion);
                    case Command.ExportJournalToExternDevice:
                        return this.ExportJournalToExternDevice(false, false);
                    case Command.GetJournalMemoryState:
                        return this.GetJournalMemoryState(false);
                    case Command.CopyDayReport:
                        return this.CopyDayReport(cmd);
                    case Command.CopyMonthReport:
                        return this.CopyMonthReport(cmd);
                    case Command.GetLastBillNo:
                        return this.GetLastBillNo(cmd);
                    case Command.IsDrawerOpened:
                        return this.IsDrawerOpened(cmd);
                    case Command.SetDateTime:
                        return this.SetDateTime(cmd);
                    case Command.EET:
                        return this.SendEETData(cmd);
                    // Yields null, so the command produces no answer, the same as unknown commands
                    // under default.
                    case Command.DisposeDriver: // uvolni ovladac
                        return null;
                    case Command.PrintIntervalReport: //tlač intervalovej správy
                        // The command text is parsed into an IntervalReport before the call, and a
                        // parse exception lands in the catch below.
                        return PrintIntervalReport(IntervalReport.FromGalvirenXmlCommand(cmd.CommandText), false);
                    case Command.PayLinkTest: // testovanie spojenia s platobným terminálom
                        return this.PayLinkTest(false);
                    case Command.PayDayReportTotal:
                        // Total and subtotal share one method, which receives the command itself
                        // so the terminal call can tell them apart.
                        return PayPayDayReport(cmd.Command, false, false);
                    case Command.PayDayReportSubTotal:
                        return PayPayDayReport(cmd.Command, false, false);
                    case Command.ConfirmInspectionRequest:
                        return this.ConfirmInspectionRequest(false);
                    case Command.PAY:
                        return this.PayExecute(cmd);
                    case Command.PayPrintCopyLast:
                        return this.PayPrintCopyLast(false);
                    case Command.EkasaSend:
                        return this.SendDataNow(cmd);
                    case Command.EkasaXSend:
                        // As with the interval report, the interval data is parsed from the
                        // command text before SendDataNowX is entered.
                        return this.SendDataNowX(cmd, IntervalData.FromGalvirenXmlCommand(cmd.CommandText));
                    case Command.EKasaUnprocessedRequests:
                        return this.GetUprocessedRequests(false);
                    case Command.ScaleData:
                        return this.ScaleExecute(cmd);
                    default:
                        return null;
                }
            }
            catch (Exception ex) {
                HandleException(ex, false);
                GlobalGalviren.ServerManager.LogAction(ex.Message);
                return new odpoved(cmd.Command, ex.Message);
            }
        }

        /// <summary>
        /// Vytvoriť štatus pokladnice
        /// </summary>
        public odpoved CreateCheckStateFile(CommandDef cmd, bool createSttFile, bool controlForNonFiscalPrinting, OutputDevice outputDevice) {
            // Builds a state answer and, when asked, a .xstt status file next to the command file.
            // The event type starts as Error and stays so when the servers are stopped outside
            // embedded mode; then the text is the server-stopped message and the device is not
            // tested.
            GlobalGalviren.ServerManager.LogAction(Resources.CreateCheckStateFile);
            var et = TraceEventType.Error;
            var serverIsOn = GlobalGalviren.AllServersAreRunning;
            var deviceIsOn = false;
            string eventText = "";
            if (serverIsOn || GlobalGalviren.Embedded) {
                deviceIsOn = outputDevice.TestDeviceReady(false, !controlForNonFiscalPrinting); //musí sa to overiť, len keď beží server aby sa nezaceklo zariadenie inicializáciou
                if (!deviceIsOn) {
                    eventText = outputDevice.DeviceState.EventText;
                    if (String.IsNullOrEmpty(eventText))
                        eventText = Resources.DeviceStateTestFailed;
                    // Connected but not ready to sale is a Warning, anything else is an Error.
                    // Example: a connected device that fails only the ready-to-sale requirement
                    // gives Warning, a closed port gives Error. A device that passes gives
                    // Information with empty text.
                    et = (outputDevice.DeviceState.DeviceConnected && !outputDevice.DeviceState.DeviceReadyToSale) ? TraceEventType.Warning : TraceEventType.Error;
                }
                else et = TraceEventType.Information;
            }
            else eventText = Resources.MSS_ServerStopped;

            var verzia = GlobalGalviren.GalvirenVersion;
            // The file is written only outside embedded mode and only when requested. Its name is
            // the command file's full path with the extension replaced by .xstt, so a.cmd becomes
            // a.xstt.
            if (!GlobalGalviren.Embedded && createSttFile) {
                // chyba is true when either the device check or the server check failed, and cas
                // holds a local timestamp without time zone.
                var doc = new XElement("dsStav",
                    new XElement("stav",
                        new XElement("server", serverIsOn),
                        new XElement("zariadenie", deviceIsOn),
                        new XElement("popis", eventText),
                        new XElement("cas", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                        new XElement("verzia", verzia),
                        new XElement("chyba", (!deviceIsOn || !serverIsOn))));
                // Written with code page 1250 and overwriting any existing file, since append is
                // false. XElement.ToString emits no XML declaration, so one naming windows-1250 is
                // prepended to match the writer's encoding.
                var sw = new StreamWriter(cmd.commandFile.FullName.Replace(cmd.commandFile.Extension, ".xstt"), false, System.Text.Encoding.GetEncoding(1250));
                var text = doc.ToString(SaveOptions.DisableFormatting);
                var xml = "<?xml version=\"1.0\" encoding=\"windows-1250\"?>\n";
                if (text.IndexOf("<?xml") < 0)
                    text = xml + text;
                sw.Write(text);
                sw.Close();
            }

            return new odpoved() {
                ServerIsOn = serverIsOn,
                DeviceIsReady = deviceIsOn,
                EventType = et,
                Message = eventText,
                Command = cmd.Command
            };
        }

        /// <summary>
        /// Returns the text GetDescription gives for the configured device type; a null
        /// ConfigDevice throws here.
        /// </summary>
        public string GetDeviceName() { return ConfigDevice.DeviceType.GetDescription(); }

        /// <summary>
        /// Vytlačí alebo uloží data pre správu minELDPC o fiskále
        /// </summary>
        public odpoved DayReport(bool isCopy, bool showMessage) {
            // Check order: capability first, then a quick connection test without the
            // ready-to-sale requirement, then either the copy branch or the real report.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.DayReport, this.DeviceState.EventText);
                var answ = new odpoved("", Command.DayReport);
                // The copy branch shows a box only when CopyDayReport returned true and messages
                // are wanted. It logs the copy line in either case and returns the empty success
                // answer.
                if (isCopy) {
                    var ret = this.CopyDayReport();
                    if (showMessage && ret) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DayReportCopyPrinted);
                    GlobalGalviren.ServerManager.LogAction(Resources.DayReportCopyPrinted);
                }
                else {
                    if (!this.IsFunctionAllow(Operation.DayReport))
                        return new odpoved(Command.DayReport, Resources.DayReportNotSupported, TraceEventType.Warning);
                    // With showMessage the user must confirm; declining returns the stopped answer
                    // before the driver is called.
                    if (((showMessage) && (!GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.DayReportQuestion))))
                        return new odpoved(Command.DayReport, Resources.ActionStoppedByUser);
                    var printed = false;
                    try {
                        var res = (this.OutputDriver as ICash).DayReport();
                        // After the report, a device that is connected but not ready to sale is
                        // tested again, so DeviceState reflects its state after the day is closed.
                        if (this.DeviceState.DeviceConnected && !this.DeviceState.DeviceReadyToSale)
                            TestDeviceReady(false);
                        // printed needs a non-null result with ReportPrinted set. It is assigned
                        // only after the driver call returns, so a MessageException from the
                        // driver call arrives in the catch with printed still false.
                        printed = res != null && (res.ReportPrinted);
                        if (!printed)
                            answ = new odpoved(Command.DayReport, Resources.DayReportNotPrinted);
                        else {
                            // The answer carries the result's info type and text, its report
                            // number or 0, and its closing time or now. The whole result is also
                            // attached as JSON in Data; a serialisation failure only leaves Data
                            // unset.
                            answ = new odpoved("", Command.DayReport, res.ReportInfoType, res.RerortInfoText ?? "") {
                                EventTypeApp = res.ReportInfoType,
                                BillNo = res.ReportNo ?? 0,
                                Time = res.ClosedDay ?? DateTime.Now
                            };
                            try {
                                answ.Data = JsonConvert.SerializeObject(res);
                            }
                            catch(Exception) { }
                        }
                        if (showMessage & printed) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DayReportPrinted);
                        if (printed) GlobalGalviren.ServerManager.LogAction(Resources.DayReportPrinted);
                    }
                    catch (MessageException er) {
                        if (showMessage & printed) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DayReportPrinted + " " + er.Message);
                        if (printed) GlobalGalviren.ServerManager.LogAction(Resources.DayReportPrinted);
                        HandleException(er, showMessage);
                        // A MessageException becomes an answer with the exception's own event
                        // type, so a Warning raised by the driver reaches the caller as a Warning
                        // rather than an Error.
                        return new odpoved("", Command.DayReport, er.EventTypeApp, er.Message) { EventTypeApp = er.EventTypeApp };
                    }
                    finally {
                        this.PortOpen = false;
                    }
                }
                return answ;
            }
            catch (Exception ex) {
                // Other exceptions, including the not-supported one thrown above, are reported
                // with a box when showMessage is set and returned as a plain error answer.
                HandleException(ex, showMessage);
                return new odpoved(Command.DayReport, ex.Message);
            }
        }
        /// <summary>
        /// Vytlačí alebo uloží data pre správu minELDPC o fiskále
        /// </summary>
        public odpoved MonthReport(bool isCopy, bool showMessage) {
            // Same flow as DayReport with two differences: readiness is tested before the
            // capability check, and the result is not attached as JSON.
            try {
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.MonthReport, this.DeviceState.EventText);
                var answ = new odpoved("", Command.MonthReport);
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));

                if (isCopy) {
                    var ret = this.CopyMonthReport();
                    if (showMessage && ret) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.MonthReportCopyPrinted);
                    GlobalGalviren.ServerManager.LogAction(Resources.MonthReportCopyPrinted);
                }
                else {
                    if (!this.IsFunctionAllow(Operation.MonthReport))
                        return new odpoved(Command.MonthReport, Resources.MonthReportNotSupported, TraceEventType.Warning);
                    if ((showMessage && (!GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.MonthReportQuestion))))
                        return new odpoved(Command.MonthReport, Resources.ActionStoppedByUser);
                    var printed = false;
                    try {
                        var res = (this.OutputDriver as ICash).MonthReport();
                        if (this.DeviceState.DeviceConnected && !this.DeviceState.DeviceReadyToSale)
                            TestDeviceReady(false);
                        printed = res != null && (res.ReportPrinted);
                        if (!printed)
                            answ = new odpoved(Command.MonthReport, Resources.MonthReportNotPrinted);
                        else {
                            // Without info text, the answer uses the constructor that takes
                            // closing time and report number instead of the one with event type
                            // and text.
                            if (!string.IsNullOrEmpty(res.RerortInfoText))
                                answ = new odpoved("", Command.MonthReport, res.ReportInfoType, res.RerortInfoText)
                                {
                                    EventTypeApp = res.ReportInfoType,
                                    BillNo = res.ReportNo ?? 0,
                                    Time = res.ClosedDay ?? DateTime.Now
                                };
                            else answ = new odpoved(Command.MonthReport, res.ClosedDay ?? DateTime.Now, res.ReportNo ?? 0);
                        }
                        if (showMessage & printed) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.MonthReportPrinted);
                        if (printed) GlobalGalviren.ServerManager.LogAction(Resources.MonthReportPrinted);
                    }
                    catch (MessageException er) {
                        if (showMessage & printed) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.MonthReportPrinted + " " + er.Message);
                        if (printed) GlobalGalviren.ServerManager.LogAction(Resources.MonthReportPrinted);
                        HandleException(er, showMessage);
                        return new odpoved("", Command.MonthReport, er.EventTypeApp, er.Message) { EventTypeApp = er.EventTypeApp };
                    }
                    finally {
                        this.PortOpen = false;
                    }
                }
                return answ;
            }
            catch (Exception ex) {
                HandleException(ex, showMessage);
                return new odpoved(Command.MonthReport, ex.Message);
            }
        }
        /// <summary>
        /// Used by the copy branch of DayReport, which has already tested readiness. Returns true
        /// once the driver call returns, and false when the copy is not allowed. Errors are logged
        /// as server actions, handled silently and also give false. The port is requested closed in
        /// finally.
        /// </summary>
        bool CopyDayReport() {
            var ret = false;
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (this.IsFunctionAllow(Operation.CopyDayReport)) {
                    GetUseDevice();
                    if (!this.PortOpen)
                        this.PortOpen = true;
                    (this.OutputDriver as ICash).CopyLastDayReport();
                    ret = true;
                }
                else ret = false;
            }
            catch (Exception ex) { GlobalGalviren.ServerManager.LogAction(ex.Message); HandleException(ex, false); }
            finally {
                this.PortOpen = false;
            }
            return ret;
        }
        /// <summary>
        /// Counterpart of CopyDayReport for the monthly report, used by the copy branch of
        /// MonthReport, with the same return and port rules.
        /// </summary>
        bool CopyMonthReport() {
            var ret = false;
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (this.IsFunctionAllow(Operation.CopyMonthReport)) {
                    GetUseDevice();
                    if (!this.PortOpen)
                        this.PortOpen = true;
                    (this.OutputDriver as ICash).CopyLastMonthReport();
                    ret = true;
                }
                else ret = false;
            }
            catch (Exception ex) { GlobalGalviren.ServerManager.LogAction(ex.Message); HandleException(ex, false); }
            finally {
                this.PortOpen = false;
            }
            return ret;
        }

        /// <summary>
        /// Vytlačí kópiu posledného účtu
        /// </summary>
        public odpoved CopyLastBill(bool showMessage) {
            // Has no catch: a missing capability or a driver failure propagates to the caller.
            // SendBill therefore wraps its automatic copy in try/catch, and ExecuteCommand's catch
            // turns the exception into an answer. Readiness is tested only after the operation is
            // known to be allowed.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (this.IsFunctionAllow(Operation.CopyLastBill)) {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.PrintCopyBill, this.DeviceState.EventText);
                    GetUseDevice();
                    if (!this.PortOpen)
                        this.PortOpen = true;
                    (this.OutputDriver as ICash).CopyLastBill();
                    GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyBill);
                    this.PortOpen = false;
                    return new odpoved("", Command.PrintCopyBill);
                }
                return new odpoved(Command.PrintCopyBill, Resources.CommandPrintCopyBillNotSupported, TraceEventType.Warning);
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// Vytlačí kopiu uloženého dokladu z pamäte pokadnice
        /// </summary>
        /// <param name="command">požadavok na tlač kópie</param>
        public odpoved CopyDocument(CommandDef command) {
            // Validates a copy request given as command text and passes the parsed values to the
            // typed overload. The text is split on underscores with empty parts removed. Parts 0
            // and 1 are not read, part 2 must parse as the integer document type and part 3 as a
            // date in the current culture. Example: with type 1 a fifth part must hold an integer
            // bill number; with any other type billNo stays 0.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.CopyDocument))
                    return new odpoved(Command.PrintCopyDocument, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (command == null || command.CommandText == null || command.Command != Command.PrintCopyDocument)
                    return new odpoved(Command.PrintCopyDocument, Resources.CommandPrintCopyDocumentFormatError);
                var commandText = command.CommandText;
                var cmdAttributes = commandText.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                if (cmdAttributes.Length < 4)
                    return new odpoved(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, commandText));
                var typ = 0;
                var datum = DateTime.Now;
                var cislo = 0;
                if (!int.TryParse(cmdAttributes[2], out typ) || !DateTime.TryParse(cmdAttributes[3], out datum))
                    return new odpoved(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, commandText));
                if (typ == 1) {
                    if (cmdAttributes.Length < 5)
                        return new odpoved(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, commandText));
                    if (!int.TryParse(cmdAttributes[4], out cislo))
                        return new odpoved(Command.PrintCopyDocument, string.Format(Resources.CommandPrintCopyDocumentArgumentFormatError, commandText));
                }
                GlobalGalviren.ShowProgress((int)Core.ProgressState.BillDevicePrepare);
                GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyBillStarted);
                return this.CopyDocument(typ, datum, cislo);
            }
            finally {
                // Resets progress and logs completion even after the early format-error returns;
                // exceptions pass through because there is no catch.
                GlobalGalviren.ShowProgress((int)Core.ProgressState.Nothing);
                GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyBillDone);
            }
        }

        /// <summary>
        /// Vytlačí kopiu uloženého dokladu z pamäte pokadnice
        /// </summary>
        public odpoved CopyDocument(int documentType, DateTime date, int billNo) {
            // Can also be called directly with parsed values, so it repeats the capability and
            // permission checks. The integer is cast to DocumentType as it is, and only drivers
            // implementing ICashCopyPrinter can print. Other drivers throw the not-supported
            // MessageException, which propagates since there is no catch.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.CopyDocument))
                    return new odpoved(Command.PrintCopyDocument, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.PrintCopyDocument, this.DeviceState.EventText);
                GetUseDevice();
                if (!this.PortOpen)
                    this.PortOpen = true;
                if (this.OutputDriver is ICashCopyPrinter)
                    (this.OutputDriver as ICashCopyPrinter).PrintCopyDocument((DocumentType)documentType, date, billNo);
                else throw new MessageException(Resources.NotSupportedCommand);
                GlobalGalviren.ServerManager.LogAction(Resources.CommandPrintCopyDocument);
                this.PortOpen = false;
                return new odpoved("", Command.PrintCopyDocument);
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// Vykoná X správu
        /// </summary>
        public odpoved XReport(bool showMessage) {
            // Dialogs are suppressed in embedded mode even when showMessage is set.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.XReport))
                    return new odpoved(Command.XReport, Resources.CommandXReportNotSupported, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.XReport, this.DeviceState.EventText);
                if (showMessage && !GlobalGalviren.Embedded && !GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.XReportQuestion))
                    return new odpoved(Command.XReport, Resources.ActionStoppedByUser, TraceEventType.Warning);
                if (!this.PortOpen)
                    this.PortOpen = true;
                try {
                    // ret only controls the info box and the log line; when ret is false the
                    // method still returns the empty success answer below.
                    var ret = (this.OutputDriver as ICash).XReport();
                    if (showMessage & ret && !GlobalGalviren.Embedded) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.XReportPrinted);
                    if (ret) GlobalGalviren.ServerManager.LogAction(Resources.CommandXReport);
                }
                catch (MessageException er) {
                    // A MessageException from the driver is logged twice, first the command and
                    // then the message, and returned as a Warning answer instead of going to
                    // HandleException.
                    if (showMessage && !GlobalGalviren.Embedded) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.XReportPrinted + " " + er.Message);
                    GlobalGalviren.ServerManager.LogAction(Resources.CommandXReport);
                    GlobalGalviren.ServerManager.LogAction(er.Message);
                    return new odpoved("", Command.XReport, TraceEventType.Warning, er.Message);
                }
                finally {
                    this.PortOpen = false;
                }
                return new odpoved("", Command.XReport);
            }
            catch (Exception er) {
                HandleException(er, showMessage && !GlobalGalviren.Embedded);
                return new odpoved(Command.XReport, er.Message);
            }
        }

        /// <summary>
        /// The command text is split on ';' and its second item is converted to a date, with the
        /// current time as the fallback value passed to the converter. A text with a single item
        /// sets the current local time, and a null conversion result is also replaced by it.
        /// </summary>
        public odpoved SetDateTime(CommandDef cmd) {
            DateTime? time = DateTime.Now;
            var lst = GlobalGalviren.SplitToString(cmd.CommandText, ";");
            if (lst.Count > 1)
                time = GlobalGalviren.ConvertToDateTime(lst[1], null, time);
            return this.SetDateTime(time ?? DateTime.Now);
        }
        /// <summary>
        /// Nastaví čas na registračnej pokladnici
        /// </summary>
        /// <param name="dateTime">Čas, ktorý sa nastaví</param>
        public odpoved SetDateTime(DateTime dateTime) {
            // No readiness test runs before the driver call. When the call fails, a readiness test
            // decides the answer: an unready device is reported with its state text, otherwise the
            // original exception is handled and its message returned. If that test throws, its own
            // exception is handled and returned instead. SetLocation, SendEETData and the payment,
            // drawer, scale and display methods handle failures the same way.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.SetTime))
                    return new odpoved(Command.SetDateTime, Resources.NotSupportedCommand, TraceEventType.Warning);
                (this.OutputDriver as ICash).SetTime(dateTime);
                GlobalGalviren.ServerManager.LogAction(string.Format(Resources.DateTimeSet, dateTime.ToString("dd.MM.yyyy HH:mm:ss")));
                return new odpoved("", Command.SetDateTime);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.SetDateTime, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.SetDateTime, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.SetDateTime, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// povinný aktualizovať lokalitu registračnej pokladnice, kde je zariadenie prevádzkované - online
        /// </summary>
        /// <param name="location">stanovište pokladnice</param>
        public odpoved SetLocation(EKasaLocation location) {
            // Requires a driver implementing IEKasaRegisterLocation. ExecuteCommand has no case
            // for this operation, so it is reached only by direct calls. The log line uses the
            // location's ToString.
            try {
                if (!(this.OutputDriver is IEKasaRegisterLocation))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.EKasaSetLocation))
                    return new odpoved(Command.EkasaLocation, Resources.NotSupportedCommand, TraceEventType.Warning);
                (this.OutputDriver as IEKasaRegisterLocation).EKasaRegisterLocation(location);
                GlobalGalviren.ServerManager.LogAction(string.Format("Nastavenie polohy {0}", location));
                return new odpoved("", Command.EkasaLocation);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.EkasaLocation, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.EkasaLocation, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.EkasaLocation, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }


        /// <summary>
        /// odoslanie požiadavky na osobu pre zaslanie údajov do FS SR offline ale už pripravených v pokladnici a časová pečiatka
        /// komunikácia s pokladnicou online
        /// </summary>
        public odpoved SendEETData(CommandDef cmd) {
            // Permission is checked, but no capability test comes before the cast, so a driver
            // without IEETDevice fails in the call and is answered through the catch. A result
            // with ErrorType null or 0 counts as success and its data is attached; any other value
            // returns the result's error message.
            try {
                if (!this.IsFunctionAllow(Operation.EET))
                    return new odpoved(Command.EET, Resources.NotSupportedCommand, TraceEventType.Warning);
                var ret = (this.OutputDriver as IEETDevice).SendEETData(cmd.EETData, false);
                return (ret.ErrorType == null || ret.ErrorType == 0) ? new odpoved("", Command.EET) { EETData = ret } : new odpoved(Command.EET, ret.ErrorMessage);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.EET, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.EET, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.EET, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// Odoslanie požiadavky na spustenie transakcie na platobnom termináli - komunikácia s platobným termíanlom
        /// </summary>
        public odpoved PayExecute(CommandDef cmd) {
            // Success means an Information ErrorType; any other type becomes an answer with the
            // terminal's message and type. PayData is attached in both cases, so the caller sees
            // the terminal's result either way.
            try {
                if (!(this.OutputDriver is ITerminal))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.PAY))
                    return new odpoved(Command.PAY, Resources.NotSupportedCommand, TraceEventType.Warning);
                var ret = (this.OutputDriver as ITerminal).PayExecute(cmd.PayData);
                if (ret.ErrorType == TraceEventType.Information)
                    return new odpoved("", Command.PAY) { PayData = ret };
                else
                    return new odpoved(Command.PAY, ret.ErrorMessage, ret.ErrorType) { PayData = ret };
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.PAY, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.PAY, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.PAY, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// Logs the test result and marks the device state OK whenever the terminal call returns
        /// without throwing; the result's text becomes the answer text.
        /// </summary>
        public odpoved PayLinkTest(bool showMsg = false) {
            try {
                if (!(this.OutputDriver is ITerminal))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.PayLinkTest))
                    return new odpoved(Command.PayLinkTest, Resources.NotSupportedCommand, TraceEventType.Warning);
                var res = (this.OutputDriver as ITerminal).PayLinkTest();
                GlobalGalviren.ServerManager.LogAction($"Test spojenia linky: {res}");
                if (showMsg)
                    GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DeviceStateTestOk);
                this.DeviceState.SetStateOk();
                return new odpoved(res.ToString(), Command.PayLinkTest);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.PayLinkTest, this.DeviceState.EventText);
                    HandleException(ex, showMsg);
                    return new odpoved(Command.PayLinkTest, ex.Message);
                }
                catch (Exception er) { HandleException(er, showMsg); return new odpoved(Command.PayLinkTest, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }


        /// <summary>
        /// Returns "True" or "False" as the answer text. The device state is set OK, and the OK box
        /// shown, whenever the call returns, whatever its value.
        /// </summary>
        public odpoved PayPrintCopyLast(bool showMsg = false) {
            try {
                if (!(this.OutputDriver is ITerminalPrintCopyLast))
                    throw new MessageException(Resources.DeviceNotSupportFunction);
                if (!this.IsFunctionAllow(Operation.PayPrintCopyLast))
                    return new odpoved(Command.PayPrintCopyLast, Resources.NotSupportedCommand, TraceEventType.Warning);
                var res = (this.OutputDriver as ITerminalPrintCopyLast).PayPrintCopyLast();
                GlobalGalviren.ServerManager.LogAction($"Kópia posledného dokladu {(res ? "Úspešne" : "Neúspešne")}");
                if (showMsg)
                    GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DeviceStateTestOk);
                this.DeviceState.SetStateOk();
                return new odpoved(res.ToString(), Command.PayPrintCopyLast);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.PayPrintCopyLast, this.DeviceState.EventText);
                    HandleException(ex, showMsg);
                    return new odpoved(Command.PayPrintCopyLast, ex.Message);
                }
                catch (Exception er) { HandleException(er, showMsg); return new odpoved(Command.PayPrintCopyLast, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// Vykoná dennú uzávierku na platobnom termináli
        /// </summary>
        public odpoved PayPayDayReport(Command cmd, bool isCopy = false, bool showMessage = false) {
            // Total and subtotal are both gated by the PayDayReportTotal permission, and the
            // subtotal flag passed to the terminal is true only for PayDayReportSubTotal. The
            // confirmation text and log line use the command's localized description, which
            // string.Format renders as empty when the attribute is missing.
            try {
                if (!(this.OutputDriver is ITerminal))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.PayDayReportTotal))
                    return new odpoved(cmd, Resources.PayDayReportNotSupported, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false)) return new odpoved(cmd, this.DeviceState.EventText);
                var answ = new odpoved("", cmd);
                if (showMessage) {
                    if ((!GlobalGalviren.GalvirenMsg.ShowQuestionBox(string.Format(Resources.PayDayReportQuestion, cmd.GetAttribute<LocalizedDescriptionAttribute>()?.Description))))
                        return new odpoved(cmd, Resources.ActionStoppedByUser);
                }
                var printed = false;
                var message = string.Format(Resources.PayDayReportInfo, cmd.GetAttribute<LocalizedDescriptionAttribute>()?.Description);
                try {
                    var res = (this.OutputDriver as ITerminal).PayDayReport(cmd == Command.PayDayReportSubTotal);
                    GlobalGalviren.ServerManager.LogAction(message);
                    // Unlike DayReport, the state is tested again here only when DeviceState shows
                    // the terminal as disconnected.
                    if (!this.DeviceState.DeviceConnected)
                        this.TestDeviceReady(false);
                    // Broader than for fiscal reports: a closing time, a print time or the printed
                    // flag each counts as done. The info message switches to the printed text only
                    // when ReportPrinted is set.
                    printed = (res != null && (res.ClosedDay != null || res.PrintDateTime != null || res.ReportPrinted));
                    if (!printed)
                        answ = new odpoved(cmd, Resources.PayDayReportNotDone);
                    else {
                        answ = new odpoved("", cmd, res.ReportInfoType, res.RerortInfoText ?? "")
                        {
                            EventTypeApp = res.ReportInfoType,
                            BillNo = res.ReportNo.GetValueOrDefault(),
                            Time = res.ClosedDay ?? DateTime.Now
                        };
                        try {
                            answ.Data = JsonConvert.SerializeObject(res);
                        }
                        catch(Exception) { }
                        if (res.ReportPrinted)
                            message = Resources.PayDayReportPrinted;
                    }
                    if (showMessage && printed)
                        GlobalGalviren.GalvirenMsg.ShowInfoBox(message);
                }
                catch (MessageException er) {
                    if (showMessage & printed) GlobalGalviren.GalvirenMsg.ShowInfoBox(message + " " + er.Message);
                    if (printed) GlobalGalviren.ServerManager.LogAction(message);
                    HandleException(er, showMessage);
                    return new odpoved("", cmd, er.EventTypeApp, er.Message) { EventTypeApp = er.EventTypeApp };
                }
                finally {
                    this.PortOpen = false;
                }
                return answ;
            }
            catch (Exception ex) {
                HandleException(ex, showMessage);
                return new odpoved(Command.DayReport, ex.Message);
            }
        }
        /// <summary>
        /// Otvorí zásuvku pokladnice
        /// </summary>
        public odpoved OpenDrawerWithPrinter() {
            // Called by SendBill before printing and by ExecuteCommand. The finally block requests
            // the port closed, so a caller that needs it open afterwards must open it again, as
            // SendBill does.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.OpenCashDrawer))
                    return new odpoved(Command.OpenDrawer, Resources.NotSupportedCommand, TraceEventType.Warning);
                (this.OutputDriver as ICash).OpenCashDrawer();
                GlobalGalviren.ServerManager.LogAction(Resources.CommandOpenDrawer);
                return new odpoved("", Command.OpenDrawer);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.OpenDrawer, this.DeviceState.EventText);
                    HandleException(ex, false); return new odpoved(Command.OpenDrawer, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.OpenDrawer, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }

        /// <summary>
        /// Mirrors PayExecute for scale data: an Information ErrorType is success, and the driver's
        /// result is attached as ScaleData to either answer.
        /// </summary>
        public odpoved ScaleExecute(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is IScaleWeight))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.ScaleWeight))
                    return new odpoved(Command.ScaleData, Resources.NotSupportedCommand, TraceEventType.Warning);
                var ret = (this.OutputDriver as IScaleWeight).ScaleExecute(cmd.ScaleData);
                if (ret.ErrorType == TraceEventType.Information)
                {
                    var res = new odpoved("", Command.ScaleData);
                    res.ScaleData = ret;
                    return res;
                }
                else
                {
                    var res = new odpoved(Command.ScaleData, ret.ErrorMessage, ret.ErrorType);
                    res.ScaleData = ret;
                    return res;
                } 
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.ScaleData, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.ScaleData, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.ScaleData, er.Message); }
            }
            finally {
                this.PortOpen = false;
            }
        }
        /// <summary>
        /// A quick readiness test that throws instead of returning. It throws a MessageException
        /// with the state text and type when the device is not connected or, unless notForSale is
        /// set, when it is not ready to sale. Example: a connected device that is not ready passes
        /// with notForSale true and throws with false.
        /// </summary>
        public void TestDeviceReadyThrowEx(bool notForSale) {
            TestDeviceReady(false);
            if (!this.DeviceState.DeviceConnected || (!notForSale && !this.DeviceState.DeviceReadyToSale))
                throw new MessageException(this.DeviceState.EventText, this.DeviceState.EventType);
        }

        /// <summary>
        /// Runs the single-argument test and reads the outcome from DeviceState. Returns true when
        /// the device is connected and either testForSale is false or the device is ready to sale.
        /// showMsg only adds message boxes: OK, OK but not for sale, or a warning with the state
        /// text or a generic failure text.
        /// </summary>
        public bool TestDeviceReady(bool showMsg, bool testForSale, bool fullTest = false) {
            this.TestDeviceReady(fullTest);
            if (this.DeviceState.DeviceConnected) {
                if (testForSale && !this.DeviceState.DeviceReadyToSale) {
                    if (showMsg) GlobalGalviren.GalvirenMsg.ShowInfoBox(string.Format(Resources.DeviceStateTestOkButSale, this.DeviceState.EventText));
                    return false;
                }
                else {
                    if (showMsg) GlobalGalviren.GalvirenMsg.ShowInfoBox(Resources.DeviceStateTestOk);
                    return true;
                }
            }
            else {
                var msg = this.DeviceState.EventText;
                if (string.IsNullOrEmpty(msg)) msg = Resources.DeviceStateTestFailed;

                if (showMsg) GlobalGalviren.GalvirenMsg.ShowWarningBox(msg);
                return false;
            }
        }

        /// <summary>
        /// Overí pripojenie zariadenia
        /// </summary>
        public void TestDeviceReady(bool fullTest = false) {
            // Refreshes DeviceState under lockTestDevice: creates a missing driver, opens the
            // port, tests the driver and requests the port closed again. Failures are caught,
            // logged and mapped into DeviceState in the catch block instead of being thrown to the
            // caller.
            lock (this.lockTestDevice) {
                string msg = "";
                try {
                    // A missing device type is an Error, which the catch below records as not
                    // connected and not ready.
                    if (this.ConfigDevice.DeviceType == DeviceType.None)
                        throw new MessageException(Resources.ConfigIssueNoDevice, TraceEventType.Error, false);
                    if (this.OutputDriver == null) {
                        if (this.ConfigDevice.DeviceType != DeviceType.None) this.CreateDevice();
                        else {
                            msg = Resources.DeviceNotInitiated;
                            this.DeviceState.SetState(msg, TraceEventType.Error, false, false);
                        }
                    }
                    this.GetUseDevice();
                    // Opening is skipped when the port already reports open. This also covers
                    // devices whose configuration does not allow PortOpen, because the PortOpen
                    // getter then reports true. A port that stays closed after opening is an
                    // Error.
                    if (!this.PortOpen) {
                        if (this.ConfigDevice.DeviceType == DeviceType.ElcomFP) System.Threading.Thread.Sleep(40);
                        this.PortOpen = true;
                        if (!this.PortOpen)
                            throw new MessageException(Resources.DeviceTestPortClosed, TraceEventType.Error, true);
                    }

                    // The driver test receives 1 for a full test and 0 for a quick one, and
                    // drivers implementing ICash must also pass the printer test.
                    if (!this.OutputDriver.TestDevice(fullTest ? 1 : 0))
                        throw new MessageException(Resources.DeviceStateTestFailed, TraceEventType.Error, true);
                    if (this.OutputDriver is ICash && !(this.OutputDriver as ICash).TestPrinter())
                        throw new MessageException(Resources.DeviceStateTestFailed, TraceEventType.Error, true);
                    // Outside embedded mode, a device with no server running is reported as a
                    // Warning, which the catch turns into connected but not ready to sale.
                    if (!GlobalGalviren.Embedded && !GlobalGalviren.AnyServerIsRunning)
                        throw new MessageException(Resources.DeviceStateSalePaused, TraceEventType.Warning, true);

                    this.DeviceState.SetStateOk();

                    // Runs the demo only for customer display drivers, on the first successful
                    // test after construction or Dispose. The flag is cleared before the call, so
                    // a failing demo is not retried; its errors are only logged and leave the OK
                    // state in place.
                    if (this.OutputDriver is ICustomerDisplay) {
                        try {
                            if (this.ShowDemoOnDisplay) {
                                this.ShowDemoOnDisplay = false;
                                (this.OutputDriver as ICustomerDisplay).DisplayRunDemo();
                            }
                        }
                        catch (Exception ex) { this.HandleException(ex, false); }
                    }
                }
                catch (Exception ex) {
                    // An AggregateException is unwrapped one level, so the inner exception's type
                    // and message decide the state.
                    if (ex is AggregateException && ex.InnerException != null) ex = ex.InnerException;
                    this.HandleException(ex, false);
                    msg = ex.Message;
                    // TraceEventType values grow as severity drops: Critical 1, Error 2, Warning
                    // 4, Information 8. Other exceptions, and MessageExceptions of Critical or
                    // Error, mark the device disconnected and not ready with an Error. Otherwise
                    // the device counts as connected, and ready to sale only above Warning.
                    // Example: the sale-paused Warning (4) is not below 4, so connected is true
                    // and ready is 4 > 4, which is false.
                    if (!(ex is MessageException) || ((MessageException)ex).EventType < TraceEventType.Warning) {
                        msg = ex.Message;
                        if (!(ex is MessageException)) {
                            // specific for timeout exeption => pokladnica se vypla a znovu zapla a vyhodila to timeout - nikdy viac => preto to treba reinicializovat cez STS
                            if (ex is TimeoutException) msg = string.Format(Resources.DeviceStateTestTimeout, ex.Message);
                            else msg = string.Format(Resources.DeviceStateTestFailedWithMessage, ex.Message);
                        }
                        this.DeviceState.SetState(msg, TraceEventType.Error, false, false);
                    }
                    else this.DeviceState.SetState(ex.Message, (ex as MessageException).EventType, true, ((int)(ex as MessageException).EventType > (int)TraceEventType.Warning));
                }
                finally {
                    // Requests the port closed after each test, whatever the outcome.
                    this.PortOpen = false;
                }
            }
        }

        /// <summary>
        /// When the configuration does not allow the PortOpen operation, the getter reports true
        /// and the setter does nothing, so every open and close step that goes through this
        /// property becomes a no-op. With no driver, the getter reports false and the setter is
        /// ignored. For the POS server client type only the country rule can switch PortOpen off,
        /// because its device-side check always allows it.
        /// </summary>
        bool PortOpen {
            get => this.IsFunctionAllow(Operation.PortOpen) ? ((this.OutputDriver == null) ? false : this.OutputDriver.PortOpen) : true;
            set { if (!this.IsFunctionAllow(Operation.PortOpen)) return; if (this.OutputDriver == null) return; if (!this.OutputDriver.PortOpen.Equals(null)) this.OutputDriver.PortOpen = value; }
        }

        /// <summary>
        /// Returns -1 when the optional readiness test fails, 0 when reading the number is not
        /// allowed, and otherwise the driver's number. A driver without ICash, or any driver error,
        /// propagates as an exception because there is no catch.
        /// </summary>
        public int GetLastBillNo(bool testDevice) {
            var billNo = -1;
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.ReadLastBillNo)) return 0;
                if (testDevice)
                    if (!this.TestDeviceReady(false, false, false)) return billNo;
                if (!this.PortOpen)
                    this.PortOpen = true;
                billNo = (this.OutputDriver as ICash).GetLastBillNo();
            }
            finally {
                this.PortOpen = false;
            }
            return billNo;
        }

        /// <summary>
        /// Boolean counterpart of the drawer query: returns false when the query is not allowed or
        /// the optional test fails. Exceptions propagate as in GetLastBillNo(bool).
        /// </summary>
        public bool IsDrawerOpened(bool testDevice) {
            var opened = false;
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.IsDrawerOpened)) return false;
                if (testDevice)
                    if (!this.TestDeviceReady(false, false, false)) return opened;
                if (!this.PortOpen)
                    this.PortOpen = true;
                opened = (this.OutputDriver as ICash).IsDrawerOpened();
            }
            finally {
                this.PortOpen = false;
            }
            return opened;
        }

        /// <summary>
        /// Vymaže obsah zákazníckeho displeja
        /// </summary>
        public odpoved DisplayClear() {
            // When the display operation is not allowed, an Information answer with empty text is
            // returned and nothing is sent. The display methods neither test readiness first nor
            // request the port closed afterwards.
            try {
                if (!(this.OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.DisplayClear)) return new odpoved(Command.DisplayClear, "", TraceEventType.Information);
                (this.OutputDriver as ICustomerDisplay).DisplayClear();
                return new odpoved("", Command.DisplayClear);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.DisplayClear, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.DisplayClear, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.DisplayClear, er.Message); }
            }
        }

        /// <summary>
        /// Zobrazí text na zákazníckom displeji
        /// </summary>
        /// <param name="text">Výpis</param>
        public odpoved DisplayShowText(int position, string text) {
            try {
                if (!(this.OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                // When the text holds a euro sign and a double space, the first double space is
                // removed and every € becomes EUR, so with one euro sign the length stays the
                // same. Example: "Total  12,50 €" (14 characters) becomes "Total12,50 EUR" (14
                // characters). This rewrite runs before the permission check, and a null text
                // throws into the catch below.
                if (text.IndexOf('€') > -1 && text.IndexOf("  ") > -1) {
                    text = text.Remove(text.IndexOf("  "), 2);
                    text = text.Replace("€", "EUR");
                }
                if (!this.IsFunctionAllow(Operation.DisplayShowText)) return new odpoved(Command.DisplayShowText, "", TraceEventType.Information);
                (this.OutputDriver as ICustomerDisplay).DisplayText(position, text);
                return new odpoved("", Command.DisplayShowText);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.DisplayShowText, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.DisplayShowText, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.DisplayShowText, er.Message); }
            }
        }

        /// <summary>
        /// Shared by DisplayTotal and DisplaySaleItem; answers echo cmd.Command, so each keeps its
        /// own command. With MSS debugging on, the text from DisplayData.GetText(1, 30) is logged
        /// first.
        /// </summary>
        public odpoved DisplayData(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.DisplayData)) return new odpoved(cmd.Command, "", TraceEventType.Information);
                if (GlobalGalviren.IsDebugMSS)
                    GlobalGalviren.ServerManager.LogAction(string.Format("Display: {0}", cmd.DisplayData.GetText(1, 30)));
                (this.OutputDriver as ICustomerDisplay).DisplayData(cmd.DisplayData);
                return new odpoved("", cmd.Command);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(cmd.Command, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(cmd.Command, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(cmd.Command, er.Message); }
            }
        }

        /// <summary>
        /// Spustí prezentačný mód na zákazníckom displeji
        /// </summary>
        public odpoved DisplayRunDemo() {
            // Runs the demo on each call and leaves ShowDemoOnDisplay alone, unlike the one-time
            // demo in TestDeviceReady.
            try {
                if (!(this.OutputDriver is ICustomerDisplay))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.DisplayRunDemo)) return new odpoved(Command.DisplayRunDemo, "", TraceEventType.Information);
                (this.OutputDriver as ICustomerDisplay).DisplayRunDemo();
                return new odpoved("", Command.DisplayRunDemo);
            }
            catch (Exception ex) {
                try {
                    if (!this.TestDeviceReady(false, false, false))
                        return new odpoved(Command.DisplayRunDemo, this.DeviceState.EventText);
                    HandleException(ex, false);
                    return new odpoved(Command.DisplayRunDemo, ex.Message);
                }
                catch (Exception er) { HandleException(er, false); return new odpoved(Command.DisplayRunDemo, er.Message); }
            }
        }
        /// <summary>
        /// Vloží peniaze
        /// </summary>
        public odpoved CashIn(decimal value, string text, MediumOfPayment? mop) {
            // Applies the same euro rewrite as DisplayShowText. A disallowed operation is reported
            // as an Information message without a box and answered with the not-supported text at
            // Information level. The driver result may be null; then the answer has bill number 0,
            // the current time and no e-kasa data.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (text.IndexOf('€') > -1 && text.IndexOf("  ") > -1) {
                    text = text.Remove(text.IndexOf("  "), 2);
                    text = text.Replace("€", "EUR");
                }
                if (!this.IsFunctionAllow(Operation.CashIn)) {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.NotSupportedCommand, false);
                    return new odpoved(Command.CashIn, Resources.NotSupportedCommand, TraceEventType.Information);
                }
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.CashIn, this.DeviceState.EventText);

                var res = (this.OutputDriver as ICash).CashIn(value, text, mop);
                return new odpoved("", Command.CashIn)
                {
                    BillNo = res?.DocumentNo ?? 0,
                    Time = res?.DocumentDate ?? DateTime.Now,
                    EKasaData = res?.EKasaData
                };
            }
            catch (Exception ex) {
                HandleException(ex, false);
                return new odpoved(Command.CashIn, ex.Message);
            }
        }
        /// <summary>
        /// Vyberie peniaze
        /// </summary>
        public odpoved CashOut(decimal value, string text, MediumOfPayment? mop) {
            // Mirror of CashIn for withdrawals, with the same text rewrite, permission handling
            // and defaults for a null driver result.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (text.IndexOf('€') > -1 && text.IndexOf("  ") > -1) {
                    text = text.Remove(text.IndexOf("  "), 2);
                    text = text.Replace("€", "EUR");
                }
                if (!this.IsFunctionAllow(Operation.CashOut)) {
                    GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.NotSupportedCommand, false);
                    return new odpoved(Command.CashOut, Resources.NotSupportedCommand, TraceEventType.Information);
                }
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.CashOut, this.DeviceState.EventText);

                var res = (this.OutputDriver as ICash).CashOut(value, text, mop);
                return new odpoved("", Command.CashOut)
                {
                    BillNo = res?.DocumentNo ?? 0,
                    Time = res?.DocumentDate ?? DateTime.Now,
                    EKasaData = res?.EKasaData
                };
            }
            catch (Exception ex) {
                HandleException(ex, false);
                return new odpoved(Command.CashOut, ex.Message);
            }
        }

        /// <summary>
        /// Vráti stav pokladnice, či je vo Fiškálnom alebo v testovacom režime
        /// </summary>
        public bool GetTestModeState() {
            // Returns false instead of throwing in every failure case: no cash driver, operation
            // not allowed, or an error while asking.
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.GetTestModeState)) return false;
                if (this.OutputDriver != null)
                    return (this.OutputDriver as ICash).GetTestModeState();
                else return false;
            }
            catch (Exception ex) {
                HandleException(ex, false);
                return false;
            }
        }

        /// <summary>
        /// The first test only refreshes DeviceState and does not gate the confirmation. The second
        /// refreshes it again afterwards, so the state reflects the confirmed request.
        /// </summary>
        public odpoved ConfirmInspectionRequest(bool showMsg) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.ConfirmInspectionRequest))
                    return new odpoved(Command.ConfirmInspectionRequest, Resources.NotSupportedCommand, TraceEventType.Warning);
                this.TestDeviceReady();

                (this.OutputDriver as ICash).AffirmCurrentInspectionRequest();
                GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.DeviceAlarmConfirmed, showMsg);
                this.TestDeviceReady();
                return new odpoved("", Command.ConfirmInspectionRequest);
            }
            catch (Exception ex) {
                HandleException(ex, showMsg);
                return new odpoved(Command.ConfirmInspectionRequest, ex.Message);
            }
        }

        /// <summary>
        /// Answer-returning variant used by ExecuteCommand. Unlike GetLastBillNo(bool), it catches
        /// errors and reports the number in BillNo.
        /// </summary>
        private odpoved GetLastBillNo(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.ReadLastBillNo))
                    return new odpoved(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(cmd.Command, this.DeviceState.EventText);
                var res = (this.OutputDriver as ICash).GetLastBillNo();
                return new odpoved("", cmd.Command) { BillNo = res };
            }
            catch (Exception ex) { HandleException(ex, false); return new odpoved(cmd.Command, ex.Message); }
        }
        /// <summary>
        /// Answer-returning variant used by ExecuteCommand; the drawer state goes into Data as the
        /// text True or False.
        /// </summary>
        private odpoved IsDrawerOpened(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.IsDrawerOpened))
                    return new odpoved(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(cmd.Command, this.DeviceState.EventText);
                var res = (this.OutputDriver as ICash).IsDrawerOpened();
                return new odpoved("", cmd.Command) { Data = res.ToString() };
            }
            catch (Exception ex) { HandleException(ex, false); return new odpoved(cmd.Command, ex.Message); }
        }
        /// <summary>
        /// Command variant used by ExecuteCommand. Unlike the private bool overload used by
        /// DayReport, it tests readiness itself and returns an answer.
        /// </summary>
        private odpoved CopyDayReport(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.CopyDayReport))
                    return new odpoved(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(cmd.Command, this.DeviceState.EventText);
                (this.OutputDriver as ICash).CopyLastDayReport();
                return new odpoved("", cmd.Command);
            }
            catch (Exception ex) { HandleException(ex, false); return new odpoved(cmd.Command, ex.Message); }
        }
        /// <summary>
        /// Requires ICashEKasa and the EKasaSend permission and a ready connection, then asks the
        /// driver to send its pending data.
        /// </summary>
        private odpoved SendDataNow(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is ICashEKasa))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.EKasaSend))
                    return new odpoved(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(cmd.Command, this.DeviceState.EventText);
                (this.OutputDriver as ICashEKasa).SendDataNow();
                return new odpoved("", cmd.Command);
            }
            catch (Exception ex) { HandleException(ex, false); return new odpoved(cmd.Command, ex.Message); }
        }

        /// <summary>
        /// Takes the interval data that ExecuteCommand parsed from the command text and requires
        /// the separate EKasaSendX permission.
        /// </summary>
        private odpoved SendDataNowX(CommandDef cmd, IntervalData intervalData) {
            try {
                if (!(this.OutputDriver is ICashEKasa))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.EKasaSendX))
                    return new odpoved(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(cmd.Command, this.DeviceState.EventText);
                (this.OutputDriver as ICashEKasa).SendDataNowX(intervalData);
                return new odpoved("", cmd.Command);
            }
            catch (Exception ex) { HandleException(ex, false); return new odpoved(cmd.Command, ex.Message); }
        }

        /// <summary>
        /// Command variant of the monthly copy used by ExecuteCommand, with its own readiness test
        /// and answer, like CopyDayReport(CommandDef).
        /// </summary>
        private odpoved CopyMonthReport(CommandDef cmd) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.CopyMonthReport))
                    return new odpoved(cmd.Command, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(cmd.Command, this.DeviceState.EventText);
                (this.OutputDriver as ICash).CopyLastMonthReport();
                return new odpoved("", cmd.Command);
            }
            catch (Exception ex) { HandleException(ex, false); return new odpoved(cmd.Command, ex.Message); }
        }

        /// <summary>
        /// The driver's message becomes the answer text and is also reported as an Information
        /// message. The full result is attached as JournalStateInfo.
        /// </summary>
        public odpoved GetJournalMemoryState(bool showMsg) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.GetJournalMemoryState))
                    return new odpoved(Command.GetJournalMemoryState, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.GetJournalMemoryState, this.DeviceState.EventText);
                var res = (this.OutputDriver as ICash).GetJournalMemoryState();
                GlobalGalviren.HandleMessage(TraceEventType.Information, res.Message, showMsg);
                return new odpoved(res.Message, Command.GetJournalMemoryState) { JournalStateInfo = res };
            }
            catch (Exception ex) {
                HandleException(ex, showMsg);
                return new odpoved(Command.GetJournalMemoryState, ex.Message);
            }
        }

        /// <summary>
        /// opakovaný export kontrolných pások na externý USB disk s plánovaným automatickým vykonaním alebo pokusom
        /// </summary>
        public odpoved ExportJournalToExternDevice(bool showMsg, bool showQuestion) {
            // The confirmation, when requested, comes before any device check, so a declined
            // question returns without touching the driver.
            if ((showQuestion && (!GlobalGalviren.GalvirenMsg.ShowQuestionBox(Resources.ExportJournalToExternDeviceQuestion))))
                return new odpoved(Command.ExportJournalToExternDevice, Resources.ActionStoppedByUser);
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.ExportJournalToExternDevice))
                    return new odpoved(Command.ExportJournalToExternDevice, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.ExportJournalToExternDevice, this.DeviceState.EventText);

                (this.OutputDriver as ICash).ExportJournalToExternDevice();
                GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.ExportJournalToExternDeviceStarted, showMsg);
                return new odpoved("", Command.ExportJournalToExternDevice);
            }
            catch (Exception ex) {
                HandleException(ex, showMsg);
                return new odpoved(Command.ExportJournalToExternDevice, ex.Message);
            }
        }

        /// <summary>
        /// Returns the first configured code, or an empty string when the configuration, its code
        /// list or its first code is missing. It serves as the argument of the not-supported
        /// messages.
        /// </summary>
        public string GetDeviceFirstCode() { return this.ConfigDevice?.Codes?.FirstOrDefault() ?? ""; }

        /// <summary>
        /// Prints the interval report after the capability, permission and readiness checks.
        /// Success is reported as an Information message, shown in a box only with showMsg.
        /// </summary>
        public odpoved PrintIntervalReport(IntervalReport report, bool showMsg) {
            try {
                if (!(this.OutputDriver is ICash))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.PrintIntervalReport))
                    return new odpoved(Command.PrintIntervalReport, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.PrintIntervalReport, this.DeviceState.EventText);
                (this.OutputDriver as ICash).PrintIntervalReport(report);
                GlobalGalviren.HandleMessage(TraceEventType.Information, Resources.CommandPrintIntervalReport, showMsg);
                return new odpoved("", Command.PrintIntervalReport);
            }
            catch (Exception ex) {
                HandleException(ex, showMsg);
                return new odpoved(Command.PrintIntervalReport, ex.Message);
            }
        }


        /// <summary>
        /// After the same three checks, the driver's count of unprocessed requests becomes the
        /// answer text and is reported as an Information message.
        /// </summary>
        public odpoved GetUprocessedRequests(bool showMsg) {
            try {
                if (!(this.OutputDriver is ICashEKasa))
                    throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, GetDeviceFirstCode()));
                if (!this.IsFunctionAllow(Operation.EKasaUnprocessedRequests))
                    return new odpoved(Command.EKasaUnprocessedRequests, Resources.NotSupportedCommand, TraceEventType.Warning);
                if (!this.TestDeviceReady(false, false, false))
                    return new odpoved(Command.EKasaUnprocessedRequests, this.DeviceState.EventText);

                var res = (this.OutputDriver as ICashEKasa).GetUnprocessedRequestsCount();
                GlobalGalviren.HandleMessage(TraceEventType.Information, $"Počet nespracovaných offline dokladov. {res}", showMsg);
                return new odpoved(res.ToString(), Command.EKasaUnprocessedRequests);
            }
            catch (Exception ex) {
                HandleException(ex, showMsg);
                return new odpoved(Command.EKasaUnprocessedRequests, ex.Message);
            }
        }

        /// <summary>
        /// Spravuje zákaz funkcií v Testovacom režime
        /// </summary>
        /// <param name="operation">Požadovaná funkcia</param>
        /// <returns>Vrací TRUE v prípade, ak je požadovaná funkcia povolená</returns>
        public bool IsFunctionAllow(Operation operation) {
            // An operation is allowed only when both the country rules and the device's own
            // support permit it; the country check runs first and short-circuits the device check.
            return Country.AllowedOperation(operation) && this.IsPossible(operation);
        }

        /// <summary>
        /// Returns the configured device type; a null ConfigDevice throws here.
        /// </summary>
        public DeviceType GetUseDevice() {
            return this.ConfigDevice.DeviceType;
        }

        /// <summary>
        /// Zničí objekt zariadenia a všetky jeho závislosti
        /// </summary>
        public void Dispose() {
            // Handlers are detached before the driver is disposed, so the old driver's events no
            // longer reach this object, and failures here are only logged. Resetting the demo flag
            // and clearing OutputDriver let the next TestDeviceReady or SendBill create a fresh
            // driver and run the demo again. DeviceState keeps its last value.
            deviceCreated = false;
            try {
                if (this.OutputDriver != null) {
                    this.OutputDriver.PortOpen = false;
                    this.OutputDriver.ShowProgress -= GlobalGalviren.ShowProgress;
                    this.OutputDriver.ChangeState -= this.OutputDriver_ChangeState;
                    this.OutputDriver.Dispose();
                }
            }
            catch (Exception er) { HandleException(er, false); }
            ShowDemoOnDisplay = true;
            GlobalGalviren.RefreshFunction(false);
            this.OutputDriver = null;
        }

        /// <summary>
        /// Both overloads pass this object as the source to GlobalGalviren.HandleException together
        /// with showMsg, and the second one also passes a user message.
        /// </summary>
        public void HandleException(Exception ex, bool showMsg) {
            GlobalGalviren.HandleException(this, ex, showMsg);
        }

        public void HandleException(Exception ex, bool showMsg, string userMessage) {
            GlobalGalviren.HandleException(this, ex, showMsg, userMessage);
        }

        /// <summary>
        /// Device-side check for the configured device type.
        /// </summary>
        public bool IsPossible(Operation operation) {
            var deviceType = this.GetUseDevice();
            return IsPossible(operation, deviceType);
        }

        /// <summary>
        /// For a POS server driver, decides from the device states the server reports. No states,
        /// or none with a real type, allow everything. If codes are requested, the first state
        /// whose codes contain one of them, both compared in lower case, decides by its type.
        /// Otherwise it is enough that any state's type allows the operation. Example: states X
        /// with code k1 and Y with code k2 and requested code K2 pick Y. Other drivers, and no
        /// driver, return true.
        /// </summary>
        public bool IsPossibleServerDevice(Operation operation) {
            if (this.OutputDriver is POSServerDevice) {
                var driver = this.OutputDriver as POSServerDevice;
                if (driver.ServerDevicesStates.Count < 1 || !driver.ServerDevicesStates.Any(x => x != null && x.DeviceType != DeviceType.None))
                    return true;
                if (driver.ServerDeviceCodes != null && driver.ServerDeviceCodes.Count > 0) {
                    var first = driver.ServerDevicesStates.Where(x => driver.ServerDeviceCodes.Any(y => x.DeviceCodes.Select(c => GlobalGalviren.ToLowerOrDefault(c)).Contains(GlobalGalviren.ToLowerOrDefault(y)))).FirstOrDefault();
                    if (first != null && first.DeviceType != DeviceType.None)
                        return IsPossible(operation, first.DeviceType);
                }
                return driver.ServerDevicesStates.Where(x => x != null).Any(x => IsPossible(operation, x.DeviceType));
            }
            return true;
        }

        /// <summary>
        /// POSServerClient goes through the server's device states. For any other type the answer
        /// comes from this object's own ConfigDeviceInternal, or is false when it or ConfigDevice
        /// is missing, so the device argument only chooses between these two paths.
        /// </summary>
        public bool IsPossible(Operation operation, DeviceType device) {
            if (device == DeviceType.POSServerClient) return IsPossiblePOSServerClient(operation);
            else return this.ConfigDevice?.ConfigDeviceInternal?.IsPossible(operation) ?? false;
        }

        public bool IsPossiblePOSServerClient(Operation operation) {
            // Port handling always counts as possible for the POS client, so the PortOpen property
            // defers to the driver unless the country rules forbid it.
            if (operation == Operation.PortOpen) return true;
            return IsPossibleServerDevice(operation);
        }
    }
}
