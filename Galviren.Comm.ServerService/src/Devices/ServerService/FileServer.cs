/*
 * Watches a working folder for bill files and command files, sends each bill to an output device
 * and writes an answer file next to it. A scan is started either by a FileSystemWatcher, whose
 * events are counted and then drained by WatcherReise, or by a timer. Both paths end in
 * CheckWorkingFolder, which runs under one lock, handles at most one bill per pass and then looks
 * for stand-alone command files. A bill is read as XML, or for the other bill type parsed from a
 * line-based text layout, merged with its companion command file, sent, and moved to a dated
 * successful or failed folder. StartLisening and StopLisening switch the chosen trigger on and off
 * and keep the shared server state in step.
 */
using System;
using Tools.GalvirenIO;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using Tools;
using System.Runtime.InteropServices;
using Galviren.ProcessingData;
using System.Threading.Tasks;

namespace Galviren.Devices.ServerService
{
    [ComVisible(false)]
    public class FileServer : ICommServer
    {
        /// <summary>
        /// True from a successful StartLisening until StopLisening; StartLisening checks it so
        /// listening is not started twice.
        /// </summary>
        private bool watchWorkingDirStarted = false;

        /// <summary>
        /// Created in the constructor with events off; StartLisening turns events on only in
        /// watcher mode.
        /// </summary>
        private FileSystemWatcher fileWatcher;

        /// <summary>
        /// Used instead of the watcher when Config.FileWatcher is false; each tick runs one folder
        /// scan.
        /// </summary>
        public System.Timers.Timer tmrReadFile;

        /// <summary>
        /// Number of scans still owed. The watcher handlers and StartLisening add to it, and the
        /// WatcherReise loop takes one off after each scan until it reaches zero.
        /// </summary>
        private int watcherChangesCount = 0;

        private CommServerState serverState;

        /// <summary>
        /// Set while a WatcherReise loop is draining the count, so later watcher events only add to
        /// the count.
        /// </summary>
        private bool fileWatcherIsRaised = false;

        /// <summary>
        /// Serializes CheckWorkingFolder, so timer ticks, watcher threads and the startup backlog
        /// never scan or send a bill at the same time.
        /// </summary>
        private object scaningFolderLock = new object();

        /// <summary>
        /// Guards only the check-and-set of fileWatcherIsRaised.
        /// </summary>
        private object watcherRaiseLock = new object();

        public FileServer()
        {
            // Reading ServerState here creates the lazy state object and links it back to this
            // server before anything else uses it.
            this.ServerState.Server = this;

            #region Watcher
            fileWatcher = new FileSystemWatcher();
            // Events stay off until StartLisening, so no scan starts while the server is stopped.
            fileWatcher.EnableRaisingEvents = false;

            // FileSystemWatcher.Path rejects a folder that does not exist, so the path is set only
            // when the folder is there; StartLisening tries again.
            if (System.IO.Directory.Exists(GlobalGalviren.Config.WorkingFolderPath))
                fileWatcher.Path = GlobalGalviren.Config.WorkingFolderPath;

            fileWatcher.IncludeSubdirectories = false;
            // Under these filters a single save can raise several Changed events, and each counted
            // event costs one scan.
            fileWatcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.CreationTime | NotifyFilters.Security | NotifyFilters.Size;

            //Add event handlers.
            fileWatcher.Changed += new FileSystemEventHandler(fileWatcher_Raised);
            // Created and Changed share one handler; both only count the change and start
            // draining.
            fileWatcher.Created += new FileSystemEventHandler(fileWatcher_Raised);
            fileWatcher.Renamed += new RenamedEventHandler(fileWatcher_Renamed);
            fileWatcher.Error += new ErrorEventHandler(fileWatcher_Error);
            #endregion
            
            tmrReadFile = new System.Timers.Timer();
            // System.Timers.Timer takes the interval in milliseconds; the timer starts only in
            // StartLisening, in timer mode.
            tmrReadFile.Interval = GlobalGalviren.Config.Interval;
            tmrReadFile.Elapsed += new System.Timers.ElapsedEventHandler(TmrReadFile_Elapsed);
        }

        private void TmrReadFile_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer can raise Elapsed on several pool threads at once; the lock
            // inside CheckWorkingFolder makes overlapping ticks wait.
            CheckWorkingFolder();
        }

        public bool WatchWorkingDirStarted
        {
            get { return watchWorkingDirStarted; }
            set { watchWorkingDirStarted = value; }
        }

        public int WatcherChangesCount 
        {
            get { return watcherChangesCount; }
            set { watcherChangesCount = value; }
        }

        public CommServerState ServerState
        {
            // Created on first read with a stopped, error-level state and hooked to forward its
            // changes to the global event hub.
            get {
                if (serverState == null)
                {
                    serverState = new CommServerState("Server je zastavený", System.Diagnostics.TraceEventType.Error, false, CommServerType.FileServer);
                    serverState.ChangeState += serverState_ChangeState;
                }

                return serverState; 
            }
            // A state assigned here replaces the lazy one and is not hooked to
            // serverState_ChangeState by this class.
            set { serverState = value; }
        }

        /// <summary>
        /// Forwards each state change of this server to GalvirenEvents so the rest of the program
        /// sees it.
        /// </summary>
        private static void serverState_ChangeState(IOutputDevice sender, DeviceState4 state)
        {
            GlobalGalviren.GalvirenEvents.ServerStateChange(sender, state);
        }

        #region fw events
        /// <summary>
        /// Watcher failures are reported through the server state with the exception's message;
        /// nothing here restarts the watcher or turns events back on.
        /// </summary>
        private void fileWatcher_Error(object sender, ErrorEventArgs e)
        {
            try
            {
                Exception exception = e.GetException();
                ServerState.HandleException(exception, false, "Problém pri sledovaní zmien: " + exception.Message);
            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, false);
            }
        }

        private void fileWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            try
            {
                // For a rename, FullPath is the new name, so the check is on the name the file has
                // now; a temporary file renamed to the bill extension at the end of a write
                // therefore triggers a scan.
                string stringExtension = Path.GetExtension(e.FullPath);
                if (stringExtension != this.BillExtension
                && stringExtension != this.CommandExtension
                && stringExtension != this.EmptyReiseWatcherExtension)
                {
                    return;
                }

                // The count is raised before WatcherReise so that, if another thread's loop is
                // already running, that loop performs one more scan for this event.
                WatcherChangesCount++;
                WatcherReise();
            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, false, "Prolém od sledovača zmien (pri zmene názvu): " + ex.Message);
            }
        }

        private void fileWatcher_Raised(object sender, FileSystemEventArgs e)
        {
            try
            {
                // The extension comparison is exact and case-sensitive, so a file ending in
                // ".XOUT" is ignored here.
                string stringExtension = Path.GetExtension(e.FullPath);
                if (stringExtension != this.BillExtension
                && stringExtension != this.CommandExtension
                && stringExtension != this.EmptyReiseWatcherExtension)
                {
                    return;
                }

                WatcherChangesCount++;
                WatcherReise();
            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, false);
            }
        }

        /// <summary>
        /// Drains WatcherChangesCount by running one CheckWorkingFolder per counted change on the
        /// calling watcher thread. Example: the first event sets the count to 1 and starts the
        /// loop; three events during that scan raise it to 4, the decrement leaves 3, and three
        /// more scans follow.
        /// </summary>
        public void WatcherReise()
        {
            // Reentrancy guard: a handler that fires while the loop is running only increments
            // WatcherChangesCount, and the running loop picks the extra count up. The flag is
            // checked and set under a lock, so only one watcher thread runs the loop;
            // CheckWorkingFolder's lock still serializes the scans themselves.
            lock (watcherRaiseLock)
            {
                if (fileWatcherIsRaised) return;
                fileWatcherIsRaised = true;
            }

            try
            {
                fileWatcherIsRaised = true;

                // Each scan handles at most one bill, so in watcher mode a backlog of several
                // bills needs as many counted changes to clear.
                while (WatcherChangesCount != 0)
                {
                    CheckWorkingFolder();
                    WatcherChangesCount--;
                }
            }
            finally
            {
                // Cleared in finally so that an exception from a scan does not leave the guard set
                // and block every later event.
                fileWatcherIsRaised = false;
            }
        }
        #endregion

        /// <summary>
        /// Performs one scan pass: pick a bill file from the working folder, send it, clean old
        /// answer files, then handle stand-alone command files. Bills are looked for only while the
        /// server state is running and the program is not Embedded, but command files are looked at
        /// on every pass.
        /// </summary>
        private void CheckWorkingFolder()
        {
            lock (scaningFolderLock)
            {
                try
                {
                    string billFileName = null;
                    try
                    {
                        #region kontrola pracovneho adresara
                        if (this.ServerState.ServerIsRunning && !GlobalGalviren.Embedded)
                        {
                            billFileName = GetNewBillFileNumber(GlobalGalviren.ServerManager.WorkingFolder);
                            // Returning here still runs the finally block, so command files are
                            // processed even when no bill is waiting.
                            if (string.IsNullOrEmpty(billFileName))
                                return;

                            //pred spustenim skennovania sa pocka 0,5sek pretoze je mozne ze sa vo vystupnom adresari vytvaraju a naplnajuju subory.
                            System.Threading.Thread.Sleep(500);
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // A failure while looking for the bill is reported but does not stop the
                        // command-file step in finally.
                        ServerState.HandleException(ex, true);
                    }
                    finally
                    {
                        #region Spracovanie uctenky
                        // billFileName is set only after a bill was found, so a failure before
                        // that point skips sending.
                        if (!string.IsNullOrEmpty(billFileName))
                        {
                            GlobalGalviren.ServerManager.LogAction("");
                            GlobalGalviren.ServerManager.LogAction("Zistená nová účtenka: " + billFileName);

                            // SendBill returns false for a failed sale, for a thrown error and for
                            // a bill with neither items nor commands; in each case the bill file
                            // goes to the failed folder.
                            if (!SendBill(billFileName))
                                FailedBill(billFileName);

                            // Old answer files are cleaned only after a bill was handled, not on
                            // idle passes.
                            DeleteReturnFile();
                        }
                        #endregion

                        CheckCommandFile();
                    }
                }
                catch (Exception ex)
                {
                    ServerState.HandleException(ex, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Deletes .xin answers in the configured working folder whose last access time is more
        /// than one hour old, so an answer is kept at least one hour after it was last accessed.
        /// </summary>
        private void DeleteReturnFile()
        {
            if (!GlobalGalviren.Config.DeleteReturnFile)
                return;

            DirectoryInfo dirWorkingFolder = new System.IO.DirectoryInfo(GlobalGalviren.Config.WorkingFolderPath);
            if (!dirWorkingFolder.Exists)
                return;

            // Only the GalvirenBill answer extension is cleaned; ".in" answers for GermanBill are
            // never deleted here.
            System.IO.FileInfo[] files = dirWorkingFolder.GetFiles("*.xin");
            for (int i = 0; i < files.Length; i++)
            {
                // One hour: 1000 * 60 * 60 = 3,600,000 ms.
                int maxTimeOfReadFile = 1000 * 60 * 60; // 1 hod.
                if ((DateTime.Now - files[i].LastAccessTime).TotalMilliseconds > maxTimeOfReadFile)
                {
                    files[i].Delete();
                }
            }
        }

        /// <summary>
        /// Funkcia vráti celú cestu k súboru účtenky v zadanom priečinku.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal string GetNewBillFileNumber(string path)
        {
            // Files with the bill extension whose name contains "blocek[" and a number before "]"
            // are accepted. Each accepted file replaces the previous pick, so the result is the
            // full path of the last match in GetFiles order; 999999999 marks that nothing was
            // found.
            int maxBillNumber = 999999999;
            string stringFileNameWithMaxNumber = "";
            DirectoryInfo dirWorking = new System.IO.DirectoryInfo(path);
            // When the folder is missing, the user is asked. Declining stops listening and returns
            // null, and a failure to ask or create also returns null, so the caller skips this
            // pass.
            if (!dirWorking.Exists)
            {
                try
                {
                    bool result = GlobalGalviren.GalvirenMsg.ShowQuestionBox("Upozornenie: Pracovný adresár '" + dirWorking.FullName + "' pre účtenky neexistuje!" + "\r\n" + "Chcete tento adresár vytvoriť?", true);
                    if (result)
                    {
                        dirWorking.Create();
                        GlobalGalviren.ServerManager.LogAction("Pracovný adresár bol vytvorený.");
                    }
                    else
                    {
                        GlobalGalviren.ServerManager.LogAction("Pracovný adresár neexistuje - kontrola účteniek bude zastavená.");
                        StopLisening();
                        return null;
                    }
                }
                catch (Exception)
                {
                    GlobalGalviren.ServerManager.LogAction("Nepodarilo sprístupniť pracovný adresár.");
                    return null;
                }
            }
            foreach (System.IO.FileInfo fi in dirWorking.GetFiles())
            {
                if (fi.Extension == this.BillExtension)
                {
                    if (fi.Name.IndexOf("blocek[") > -1)
                    {
                        // Substring(7) drops the seven characters of "blocek[", which requires the
                        // name to start with it.
                        string stringNumber = fi.Name.Substring(7);
                        int index = stringNumber.IndexOf("]");
                        // If no "]" follows, the file is skipped.
                        if (index < 0)
                            continue;
                        stringNumber = stringNumber.Substring(0, index);
                        try
                        {
                            // A number too large for int raises OverflowException, and the file
                            // is skipped. Example: "blocek[12].xout" gives 12.
                            int newMaxBillNumber = int.Parse(stringNumber);
                            // int.Parse accepts a leading minus, so "blocek[-3]" parses but is
                            // skipped here.
                            if (newMaxBillNumber > -1)
                            {
                                maxBillNumber = newMaxBillNumber;
                                stringFileNameWithMaxNumber = fi.FullName;
                            }
                        }
                        catch (FormatException) { }
                        catch (OverflowException) { }
                    }
                }
            }

            // The sentinel is still in place when no file matched; a file numbered exactly
            // 999999999 also leaves it unchanged and is reported as no bill.
            if (maxBillNumber == 999999999)
            {
                maxBillNumber = 0;
                stringFileNameWithMaxNumber = null;
            }
            return stringFileNameWithMaxNumber;
        }

        /// <summary>
        /// Sends one bill file and returns whether the device confirmed it. It reads the file,
        /// merges the companion command file, logs the result as a bill or as commands, picks the
        /// device from the bill's device info, and then relays the bill, prints it or runs its
        /// commands. Success moves the bill to the successful folder and writes the answer; failure
        /// writes an error answer. Progress goes 1, 5, 96, 100 and back to 0 in finally.
        /// </summary>
        private bool SendBill(string fileFullName)
        {
            GlobalGalviren.ShowProgress(1);
            // Starts true so that, if reading the file throws before ReturnAnswer is known, an
            // error answer file is still written.
            bool rerutnAnswer = true;
            bool executed = false;
            OutputDevice device = null;

            Bill bill = null;
            try
            {
                GlobalGalviren.ServerManager.LogAction("Načítanie účtenky.");
                bill = ReadFile(fileFullName);
                // Runs before logging and sending, so commands from the .xcmd file with the same
                // base name go out with this bill, and that file is deleted here instead of being
                // run alone by CheckCommandFile.
                ReadBillCommand(ref bill, fileFullName);

                if (bill.BillItems.Count > 0)
                    GlobalGalviren.ServerManager.LogBill(bill.OriginalXml);
                else
                    GlobalGalviren.ServerManager.LogCommands(bill.OriginalXml);

                rerutnAnswer = bill.ReturnAnswer;

                GlobalGalviren.ServerManager.OnStartSale(bill);
                if (bill == null)
                    return false;
                // device is used below without a null check, so a lookup that returns null ends in
                // the catch block as a failed sale.
                device = GlobalGalviren.GetOutputDeviceByCode(bill.DeviceInfo, true, null);
                GlobalGalviren.ShowProgress(5);

                GlobalGalviren.ServerManager.LogAction("Začiatok predaja účtenky: " + fileFullName);
                
                System.Diagnostics.Stopwatch time = System.Diagnostics.Stopwatch.StartNew();
                if (bill.BillItems.Count > 0 && device.OutputDriver is POSServerDevice)
                {
                    // A server client device's driver prints nothing: the whole bill is relayed, as ServerManager does.
                    foreach (CommServerAnswer answer in device.POSClient.SendXml(new GalvirenJobData { Bill = bill }, false, true) ?? new CommServerAnswer[0])
                        bill.ReturnedAnswerCollection.Add(answer.ToOdpoved());
                    // Success means no returned answer is an error; a null result from SendXml
                    // adds no answers.
                    executed = !bill.ReturnedAnswerCollection.Any(x => x.IsError);
                }
                else if (bill.BillItems.Count > 0)
                {
                    // The device reports success through the out parameter.
                    device.SendBill(bill, out executed, CommServerType.FileServer);
                }
                else
                if (bill.Commands != null && bill.Commands.Count > 0)
                {
                    // A bill with only commands counts as done once ExecuteCommands returns
                    // without throwing.
                    device.ExecuteCommands(bill, false, false, CommServerType.FileServer);
                    executed = true;
                }
                time.Stop();

                GlobalGalviren.ShowProgress(96);

                if (executed)
                {
                    device.DeviceState.SetStateOk();
                    GlobalGalviren.ServerManager.LogAction("Predaj úspešný - presun účtenky (" + time.Elapsed.TotalSeconds + "s)");
                    // The bill file is moved before the answer is written; CreateReturnFile uses
                    // only the bill's file name, not the file itself.
                    MoveFile(GlobalGalviren.ServerManager.WorkingFolder, GlobalGalviren.ServerManager.SuccessfulFolder, fileFullName, false);

                    CreateReturnFile(bill);
                    GlobalGalviren.ServerManager.LogAction("Koniec predaja účtenky: " + fileFullName);

                    GlobalGalviren.ServerManager.OnEndSale(bill);
                }
                else //stala sa chyba rozposlania povelu + zapis do protokolu
                {
                    // On failure the bill file stays in the working folder here, and
                    // CheckWorkingFolder then moves it to the failed folder.
                    GlobalGalviren.ServerManager.OnErrorSale(bill, device.DeviceState.EventText);

                    if (bill.ReturnAnswer)
                        CreateReturnFileError(fileFullName, device.DeviceState.EventText, bill);
                }
                GlobalGalviren.ShowProgress(100);
            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, false);

                // A new empty Bill goes to OnErrorSale. The error text comes from the device when
                // one was found, and otherwise from the server state.
                GlobalGalviren.ServerManager.OnErrorSale(new Bill(), (device != null ? device.DeviceState.EventText : ServerState.EventText));

                if (rerutnAnswer)
                    CreateReturnFileError(fileFullName, (device != null ? device.DeviceState.EventText : ServerState.EventText), bill);
            }
            finally
            {
                GlobalGalviren.ShowProgress(0);
            }

            // False after an error, when the device did not confirm, or for a bill with neither
            // items nor commands.
            return executed;
        }

        private void FailedBill(string fileFullName)
        {
            try
            {
                GlobalGalviren.ServerManager.LogAction("Zistená chyba pri predaji.");
                GlobalGalviren.ServerManager.LogAction("Účtenka: " + fileFullName + " bola presunutá do adresára pre zlyhané účtenky.");
                // Uses the same dated-subfolder move as successful bills, only into the failed
                // folder.
                MoveFile(GlobalGalviren.ServerManager.WorkingFolder, GlobalGalviren.ServerManager.FailedFolder, fileFullName, true);
            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, false);
            }
        }

        /// <summary>
        /// Writes the success answer next to the bill. For GermanBilZenrolia, and only when
        /// CreateOutputFile is on, it writes a .in text file in code page 1250 with the new bill
        /// number and the sale time as yyyyMMdd-HHmmss. Otherwise it saves the returned answers as
        /// .xin when the bill asks for an answer; for example "blocek[12].xout" gives
        /// "blocek[12].xin".
        /// </summary>
        private void CreateReturnFile(Bill bill)
        {
            if (bill == null) return;
            if (bill.FileInfo == null) return;
            if (GlobalGalviren.Config.BillType == GalvirenBillType.GermanBilZenrolia)
            {
                if (!GlobalGalviren.Config.CreateOutputFile)
                    return;

                //Nutne kvôli berlínskemu predajnému programu
                string fileNameOut = GlobalGalviren.ServerManager.WorkingFolder + "//" + bill.FileInfo.Name.Replace(bill.FileInfo.Extension, ".in");
                StreamWriter swOut = new StreamWriter(fileNameOut, false, System.Text.Encoding.GetEncoding(1250));
                swOut.WriteLine(bill.NewBillNo.ToString());
                swOut.WriteLine(bill.NewBillSaleDate.ToString("yyyyMMdd-HHmmss"));
                swOut.Close();
            }
            else
            {
                if (!bill.ReturnAnswer)
                    return;

                string pathXmlIn = GlobalGalviren.ServerManager.WorkingFolder + "//" + bill.FileInfo.Name.Replace(bill.FileInfo.Extension, ".xin");
                bill.ReturnedAnswerCollection.Save(pathXmlIn, bill);
            }
        }

        /// <summary>
        /// Writes the error answer for a failed or thrown sale. The GermanBilZenrolia form is a .in
        /// file with -1 on the first line and the error text on the second. The Default form is a
        /// .xin built from the bill's answers, with a Sale answer holding the time and error added
        /// when there are none. Any other bill type gets no file.
        /// </summary>
        private void CreateReturnFileError(string fileFullName, string error, Bill bill)
        {
            System.IO.FileInfo sourceFile = new System.IO.FileInfo(fileFullName);
            if (GlobalGalviren.Config.BillType == GalvirenBillType.GermanBilZenrolia)
            {
                if (!GlobalGalviren.Config.CreateOutputFile)
                    return;

                //Nutne kvôli berlínskemu predajnému programu
                string fileNameOut = GlobalGalviren.ServerManager.WorkingFolder + "//" + sourceFile.Name.Replace(sourceFile.Extension, ".in");

                StreamWriter swOut = new StreamWriter(fileNameOut, false, System.Text.Encoding.GetEncoding(1250));
                swOut.WriteLine("-1");
                swOut.WriteLine(error);
                swOut.Close();
            }
            else
            if (GlobalGalviren.Config.BillType == GalvirenBillType.Default)
            {
                DateTime saleTime = DateTime.Now;
                AnswerCollection answerCollection =  bill != null ? bill.ReturnedAnswerCollection : new AnswerCollection();
                if (answerCollection.Count == 0)
                    answerCollection.Add(new Answer(Command.Sale, saleTime, error));

                // The name comes from the path passed in, because bill is null when reading the
                // file threw.
                string pathXmlIn = GlobalGalviren.ServerManager.WorkingFolder + "//" + sourceFile.Name.Replace(sourceFile.Extension, ".xin");
                answerCollection.Save(pathXmlIn, bill);
            }
        }

        /// <summary>
        /// Moves the working-folder bill file with the same base name as fileFullName into a
        /// yyyy-MM subfolder of destinationFolder, creating folders as needed. Names are compared
        /// without extension or case, and the first match is moved. Returns false only when the
        /// source folder was missing, which it then creates; it returns true even when no file
        /// matched.
        /// </summary>
        public bool MoveFile(string sourceFolder, string destinationFolder, string fileFullName, bool isError)
        {
            DirectoryInfo dirWorking = new System.IO.DirectoryInfo(sourceFolder);
            if (!dirWorking.Exists)
            {
                dirWorking.Create();
                return false;
            }
            DirectoryInfo dirDestination = new System.IO.DirectoryInfo(destinationFolder);
            if (!dirDestination.Exists)
            {
                dirDestination.Create();
            }
            // A month folder named yyyy-MM from the current local time groups the moved bills.
            dirDestination = new System.IO.DirectoryInfo(Path.Combine(dirDestination.FullName, DateTime.Now.ToString("yyyy-MM")));
            if (!dirDestination.Exists)
            {
                dirDestination.Create();
            }
            destinationFolder = dirDestination.FullName;

            System.IO.FileInfo sourceFile = new System.IO.FileInfo(fileFullName);

            foreach (System.IO.FileInfo fi in dirWorking.GetFiles())
            {
                if (ToolsLocal.ToLowerOrDefault(fi.Extension) == this.BillExtension)
                {
                    if ((fi.Name.ToLower().Replace(fi.Extension.ToLower(), "") == sourceFile.Name.ToLower().Replace(sourceFile.Extension.ToLower(), "")))
                    {
                        // The timestamp goes between the full name and a repeated extension:
                        // "blocek[12].xout" becomes "blocek[12].xout-yyyyMMdd-HHmmss.xout", so the
                        // moved file still ends in the bill extension.
                        string destinationName = fi.Name + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + fi.Extension;
                        string destinationPath = System.IO.Path.Combine(destinationFolder, destinationName);
                        fi.MoveTo(destinationPath);
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the commands from the bill's companion file (the same path with .xcmd in place of
        /// the bill extension) to the bill, then deletes that file, even when it could not be
        /// parsed. Does nothing when command files are disabled or no such file exists.
        /// </summary>
        private void ReadBillCommand(ref Bill bill, string billFileName)
        {
            if (GlobalGalviren.Config.DisableCommandFile)
                return;

            System.IO.FileInfo fiBill = new System.IO.FileInfo(billFileName);
            if (fiBill.Extension == this.BillExtension)
            {
                billFileName = billFileName.Replace(this.BillExtension, this.CommandExtension);
            }
            fiBill = new System.IO.FileInfo(billFileName);
            if (!fiBill.Exists)
                return;

            GlobalGalviren.ServerManager.LogAction("Nájdenie a načítanie príkazového dokumentu.");

            Bill billCommand = Bill.BillFromFile(fiBill.FullName);
            if (billCommand != null)
                bill.Commands.AddRange(billCommand.Commands.ToList());
            fiBill.Delete();
        }

        public string BillExtension
        {
            get
            {
                // ".out" for GermanBill and any other non-Galviren type.
                if (GlobalGalviren.Config.BillType != GalvirenBillType.Default)
                    return ".out";
                else
                    return ".xout";
            }
        }

        public string CommandExtension
        {
            get
            {
                return ".xcmd";
            }
        }

        /// <summary>
        /// Files with this extension are read nowhere in this class; their only effect is to pass
        /// the watcher filter and so start a scan.
        /// </summary>
        public string EmptyReiseWatcherExtension
        {
            get
            {
                return ".xhlp";
            }
        }

        /// <summary>
        /// Reads the bill and retries on IOException: up to RepeatNo extra attempts, RepeatTimeout
        /// ms apart, after which the last exception is rethrown. Example: with RepeatNo 2, attempts
        /// 1 to 3 run, and the third failure has repeatCount 3 &gt; 2 and is thrown. Other
        /// exceptions are not retried.
        /// </summary>
        private Bill ReadFile(string fileFullName)
        {
            Bill bill;
            StreamReader srFisRead = null;
            int confRepeatNo = GlobalGalviren.Config.RepeatNo;
            int confRepeatTimeout = GlobalGalviren.Config.RepeatTimeout;
            string readToEnd = "";
            int repeatCount = 0;
            while (true)
            {
                repeatCount++;
                try
                {
                    if (GlobalGalviren.Config.BillType == GalvirenBillType.Default)
                    {
                        // Default type: the whole text is read and the reader closed at once, then
                        // parsed as XML below.
                        srFisRead = new FileStreamServices().GetStreamReader(fileFullName, System.Text.Encoding.GetEncoding(1250), 1000);
                        try
                        {
                            readToEnd = srFisRead.ReadToEnd();
                        }
                        finally
                        {
                            srFisRead.Close();
                        }
                        break;
                    }
                    else
                    {
                        // Other bill types: the reader is left open and handed to MakeGermanBill,
                        // which closes it.
                        srFisRead = new FileStreamServices().GetStreamReader(fileFullName, System.Text.Encoding.GetEncoding(1250), 1000);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    if (repeatCount > confRepeatNo)
                    {
                        throw (ex);
                    }
                    GlobalGalviren.ServerManager.LogAction("Nepodarilo sa načítať účtenku: " + ex.Message);
                    GlobalGalviren.ServerManager.LogAction("Opätovný pokus o načítanie za: " + GlobalGalviren.Config.RepeatTimeout.ToString() + "ms.");
                    System.Threading.Thread.Sleep(confRepeatTimeout);
                    continue;
                }
                // Reached only after a successful open for a bill type other than Default.
                break;
            }
            if (GlobalGalviren.Config.BillType == GalvirenBillType.Default)
            {
                bill = Bill.BillFromXml(readToEnd, fileFullName);
            }
            else
            {
                bill = MakeGermanBill(srFisRead, fileFullName);
            }

            return bill;
        }

        /// <summary>
        /// vyvola predaj povelov uvedrnenych v povelnom puborc ak existuje
        /// </summary>
        private void CheckCommandFile()
        {
            // Runs each .xcmd file in the working folder that has no bill file with the same base
            // name; a command file that has a bill is left for SendBill. While the server is
            // running all commands go to the device; while it is stopped only the listed query and
            // report commands run, and the rest get a "server not running" answer. Each processed
            // command file is deleted, and its non-null answers are saved as a .xin file with the
            // same name.
            if (GlobalGalviren.Config.DisableCommandFile) return;

            if (GlobalGalviren.ServerManager.WorkingFolder == "")
                return;
            DirectoryInfo dirWorking = new System.IO.DirectoryInfo(GlobalGalviren.ServerManager.WorkingFolder);
            if (!dirWorking.Exists)
                return;

            System.IO.FileInfo[] fileInfos = dirWorking.GetFiles();
            foreach (System.IO.FileInfo fi in fileInfos)
            {
                if (fi.Extension == this.CommandExtension)
                {
                    bool billExists = false;
                    // Strips as many characters as the bill extension has; ".xcmd" and ".xout" are
                    // both five characters long, so "a.xcmd" gives "a".
                    string fiNameWithoutExtension = fi.Name.Remove(fi.Name.Length - this.BillExtension.Length, this.BillExtension.Length);
                    foreach (System.IO.FileInfo fiTest in fileInfos)
                    {
                        if (fiTest.Extension == this.BillExtension)
                        {
                            string fiTextNameWithoutExtension = fiTest.Name.Remove(fiTest.Name.Length - this.BillExtension.Length, this.BillExtension.Length);
                            // Base names match without regard to case, unlike the exact extension
                            // checks.
                            if (fiTextNameWithoutExtension.ToUpper() == fiNameWithoutExtension.ToUpper())
                            {
                                billExists = true;
                                break;
                            }
                        }
                    }
                    if (!billExists)
                    {
                        // A file that cannot be read becomes a new Bill, so the code below still
                        // runs and the file is still deleted.
                        Bill billCommand = Bill.BillFromFile(fi.FullName);
                        if (billCommand == null)
                            billCommand = new Bill();

                        try
                        {
                            if (billCommand != null && billCommand.Commands.Count > 0)
                            {
                                OutputDevice device = GlobalGalviren.GetOutputDeviceByCode(billCommand.DeviceInfo, true, null);
                                // The running state is checked again here because
                                // CheckWorkingFolder calls this even while the server is stopped.
                                if (ServerState.ServerIsRunning)
                                {
                                    device.ExecuteCommands(billCommand, false, false, CommServerType.FileServer);
                                }
                                else
                                {
                                    GlobalGalviren.ServerManager.LogAction("");
                                    foreach (CommandDef command in billCommand.Commands)
                                    {
                                        if (command == null)
                                            continue;
                                        else
                                        {
                                            // Each listed command is executed on its own and its
                                            // answer added, with command.Answer passed along.
                                            switch (command.Command)
                                            {
                                                case Command.PrintCopyBill:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.CheckState:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.GetVersion:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.CheckState2:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.GetLastBillNo:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.None:
                                                    {
                                                        // A line with no known command only adds an empty
                                                        // answer so that the answer list stays in step.
                                                        billCommand.ReturnedAnswerCollection.Add(new Answer("", Command.None));
                                                        continue;
                                                    }
                                                case Command.XReport:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.CheckPrintState:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);
                                                        continue;
                                                    }
                                                case Command.GetJournalMemoryState:
                                                    {
                                                        billCommand.ReturnedAnswerCollection.Add(device.ExecuteCommand(command, CommServerType.FileServer), command.Answer);            
                                                        continue;
                                                    }
                                                default:
                                                    {
                                                        if (command.Command != Command.None)
                                                        {
                                                            // Without a Description attribute the name is null
                                                            // and shows as empty in the message.
                                                            string commandName = GlobalGalviren.GetAtt<DescriptionAttribute>(command.Command, null)?.Description;
                                                            GlobalGalviren.ServerManager.LogAction("Príkaz: '" + commandName + "' nie je možné vykonať. Server nepracuje!");
                                                            billCommand.ReturnedAnswerCollection.Add(new Answer(command.Command, "Príkaz: '" + commandName + "' nie je možné vykonať. Server nepracuje!"), command.Answer);
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Nášla sa prázdna účtenka
                                billCommand.ReturnedAnswerCollection.Add(new Answer(Command.None, "Súbor príkazu nemá správny formát."), true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error while executing is turned into an answer, so a .xin file is
                            // still written.
                            GlobalGalviren.HandleException(ex, false);
                            billCommand.ReturnedAnswerCollection.Add(new Answer(Command.None, ex.Message), true);
                        }
                        finally
                        {
                            // Deleted even after an error, so a failing command file is not run
                            // again on the next scan.
                            fi.Delete();
                        }

                        AnswerCollection answerCollection = new AnswerCollection();
                        // Null answers are dropped before saving.
                        answerCollection.AddRange(billCommand.ReturnedAnswerCollection.Where(x => x != null));

                        // No answer file is written when there are no answers.
                        if (answerCollection != null && answerCollection.Count > 0)
                        {
                            // Saved next to the deleted command file: "a.xcmd" gives "a.xin".
                            answerCollection.Save(fi.FullName.Replace(fi.Extension, ".xin"), billCommand);
                        }

                    }

                }

            }
        }

        /// <summary>
        /// Parses the line-based bill layout in two passes. The first pass finds the line
        /// containing "netto"; the line after it holds the tax rate dph ("19 %" gives 19), and a
        /// file with no such line leaves -1 and throws. The second pass reopens the file, skips six
        /// header lines, reads a seventh, then reads items of six lines each until an item's first
        /// line contains "netto" or 500 items are read.
        /// </summary>
        private Bill MakeGermanBill(StreamReader sr, string fileFullName)
        {
            try
            {
                decimal dph = -1;
                while (!sr.EndOfStream)
                {
                    if (sr.ReadLine().IndexOf("netto") > -1)
                    {
                        string stringDph = ReadGermanLine(sr.ReadLine()).Replace("%", "").Trim();
                        // A rate that cannot be read as a number counts as 0.
                        dph = (stringDph.ToDecimal() ?? 0M);
                        break;
                    }
                }
                sr.Close();
                if (dph < 0)
                {
                    throw new MessageException("Neznáma dph: '" + dph.ToString() + "'!");
                }
                sr = new FileStreamServices().GetStreamReader(fileFullName, System.Text.Encoding.GetEncoding(1250), 1000);
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                sr.ReadLine();
                string datumStr = ReadGermanLine(sr.ReadLine());
                List<BillItem> billItems = new List<BillItem>();
                for (int i = 0; i < 500; i++)
                {
                    string line = sr.ReadLine();
                    if (line.IndexOf("netto") > -1)
                        break;

                    line = ReadGermanLine(line);
                    string name = ReadGermanLine(sr.ReadLine());
                    string quantityStr = ReadGermanLine(sr.ReadLine());
                    decimal quantity = (quantityStr.ToDecimal() ?? 0M);
                    string unitText = ReadGermanLine(sr.ReadLine()).ToLower();
                    string unitPriceStr = ReadGermanLine(sr.ReadLine());
                    decimal unitPrice = (unitPriceStr.ToDecimal() ?? 0M);
                    string unitPriceTotalStr = ReadGermanLine(sr.ReadLine());
                    decimal unitPriceTotal = (unitPriceTotalStr.ToDecimal() ?? 0M);

                    // Net unit price to gross: 10 at 19 gives 10 * 1.19 = 11.90; a rate of 0 keeps
                    // the price.
                    decimal unitPriceWithDph = dph == 0 ? unitPrice : unitPrice * (1 + dph / 100);

                    // A negative price or quantity makes the line a negative quantity with a
                    // positive price: quantity 2 and price -5 become -2 and 5, and the item is
                    // marked Storno below.
                    if (unitPriceWithDph < 0 || quantity < 0)
                    {
                        quantity = Math.Abs(quantity) * -1;
                        unitPriceWithDph = Math.Abs(unitPriceWithDph);
                    }
                    else
                    {
                        quantity = Math.Abs(quantity);
                        unitPriceWithDph = Math.Abs(unitPriceWithDph);
                    }

                    SaleItemTask type = SaleItemTask.Normal;
                    if (quantity < 0)
                        type = SaleItemTask.Storno;
                    // The item stores the gross unit price, and the rate goes into Dph.
                    billItems.Add(new BillItem()
                    {
                        Name = name,
                        UnitText = unitText,
                        Dph = new Dph(dph),
                        UnitPrice = unitPriceWithDph,
                        Quantity = quantity,
                        SpecificationSale = type
                    });
                }

                // The resulting Bill carries only the file info and the items.
                return
                         new Bill()
                {
                    FileInfo = new System.IO.FileInfo(fileFullName),
                    BillItems = billItems,
                };
            }
            finally
            {
                // Closes the reader opened for the second pass; the first one was closed above.
                sr.Close();
            }
        }

        /// <summary>
        /// Returns the text after the first "]]", trimmed: "[[x]] 19 %" gives "19 %". Without "]]",
        /// IndexOf gives -1, so only the first character is dropped.
        /// </summary>
        private string ReadGermanLine(string line)
        {
            return line.Substring(line.IndexOf("]]") + 2).Trim();
        }

        #region ICommServer Members

        /// <summary>
        /// Starts the chosen trigger once; does nothing when the file server is off in config or
        /// already started. Watcher mode needs an existing working folder, and without one it sets
        /// an error state, logs it and shows an error box. After turning events on, it counts the
        /// files already in the folder and drains that count through WatcherReise on the calling
        /// thread.
        /// </summary>
        public void StartLisening()
        {
            if (!GlobalGalviren.Config.FileServer) return;
            if (this.WatchWorkingDirStarted)
                return;

            try
            {
                if (GlobalGalviren.Config.FileWatcher)
                {
                    if (string.IsNullOrEmpty(fileWatcher.Path))
                    {
                        if (System.IO.Directory.Exists(GlobalGalviren.Config.WorkingFolderPath))
                            fileWatcher.Path = GlobalGalviren.Config.WorkingFolderPath;
                    }

                    if (string.IsNullOrEmpty(fileWatcher.Path))
                    {
                        ServerState.SetState(string.Format("Cesta k pracovnému adresáru '{0}' neexistuje.", GlobalGalviren.Config.WorkingFolderPath), System.Diagnostics.TraceEventType.Error);

                        GlobalGalviren.ServerManager.LogAction(ServerState.EventText);

                        GlobalGalviren.GalvirenMsg.ShowErrorBox(ServerState.EventText);

                        return;
                    }

                    // Events are turned on before the backlog is counted, so a file arriving
                    // during startup is not missed; it may be counted twice, which costs only an
                    // extra scan.
                    fileWatcher.EnableRaisingEvents = true;

                    ServerState.SetStateStart();

                    WatchWorkingDirStarted = true;

                    try
                    {
                        int fileCount = System.IO.Directory.GetFiles(GlobalGalviren.Config.WorkingFolderPath).Length;
                        if (fileCount > 0)
                        {
                            // Every file counts, not only bills, so the backlog can start more
                            // scans than there are bills; a scan that finds no bill returns after
                            // the command-file check.
                            WatcherChangesCount += fileCount;
                            WatcherReise();
                        }
                    }
                    catch (Exception ex)
                    {
                        ServerState.HandleException(ex, false, "Nastal problém pri zistení počtu súborov v pracovnom adresári: " + ex.Message);
                    }
                }
                else
                {
                    ServerState.SetStateStart();

                    // Timer mode: the first scan happens after one Interval, not at once.
                    tmrReadFile.Start();

                    WatchWorkingDirStarted = true;
                }

            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Turns off whichever trigger the current config selects. The early return when not
        /// started still runs finally, so each call clears the started flag and sets the state to
        /// stopped.
        /// </summary>
        public void StopLisening()
        {
            try
            {
                if (!WatchWorkingDirStarted)
                    return;

                if (GlobalGalviren.Config.FileWatcher)
                {
                    fileWatcher.EnableRaisingEvents = false;
                }
                else
                {
                    tmrReadFile.Stop();
                }
                WatchWorkingDirStarted = false;
            }
            catch (Exception ex)
            {
                ServerState.HandleException(ex, true);
            }
            finally
            {
                WatchWorkingDirStarted = false;

                ServerState.SetStateStop();
            }
        }

        /// <summary>
        /// Start work, including the backlog drain, runs synchronously; the returned task is
        /// already complete.
        /// </summary>
        public Task StartServer()
        {
            StartLisening();
            return Task.CompletedTask;
        }

        public void StopServer() => StopLisening();

        public CommClientType ServerType => CommClientType.FileServer;

        public bool IsRunning
        {
            // Reports the state object's running flag, not WatchWorkingDirStarted.
            get { return ServerState.ServerIsRunning; }
        }

        public bool IsActive
        {
            // Active means enabled in config, whether or not listening has started.
            get { return GlobalGalviren.Config.FileServer; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposing only stops listening.
        /// </summary>
        public void Dispose()
        {
            StopLisening();
        }

        #endregion
    }
}
