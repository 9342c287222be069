using Microsoft.Win32;
using Newtonsoft.Json;
using Galviren.Core;
using Galviren.Models;
using Galviren.Models.Devices;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using Tools;
using Tools.Windows;
using Form = System.Windows.Forms.Form;

namespace Galviren.Devices.Euro
{
    /// <summary>Základná trieda pre prácu s elektronickou registračnou pokladňou na báze Euro.</summary>
    /// <version>Verzia 1.0.xx, 21.08.2005</version>
    [ProgId("Kelp.Galviren.EuroCashRegister")]
    [GuidAttribute("EFFC6C60-1CE1-34BD-A471-9F91242E7CC0")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IEvents))]
    public class Cash
    {
        #region Private Fields
        private EuroCash icash;
        private EuroEKasa driver;
        private bool keepSerialPortOpen;
        private SystemFlag systemFlag;
        private static bool isRunn = false;
        private DPHCollection dphCollection = new DPHCollection();
        private PLUCollection pluCollection = new PLUCollection();
        private DPTCollection dptCollection = new DPTCollection();
        private QuickPLUCollection quickPLUCollection = new QuickPLUCollection();
        private SaledPLUCollection saledPLUCollection = new SaledPLUCollection();
        private Journal journal = new Journal();
        private int port;
        private int speed;
        private CashType cashType;
        /// <summary>
        /// A static default error, so CashException returns something meaningful before any
        /// operation has failed.
        /// </summary>
        private static CashException cashException = new CashException(Resources.UnknownError);
        private static Tools.Windows.Forms.Progress progress = new Tools.Windows.Forms.Progress();
        #endregion

        #region Constructors
        ///<summary>Inicializuje novú inštanciu triedy <see cref="GalvirenCash.Euro.Cash"/>.</summary>
        public Cash()
            : base()
        {
        }
        #endregion

        public int CountryCode
        {
            get { return (int)Country.CurrentCountry; }
            set { Galviren.Core.Country.SetCurrentCountry((CountryCode)value); }
        }

        public EuroCash clsCash
        {
            get
            {
                if (icash == null)
                {
                    icash = new EuroCash();
                    // The keep-open flag is copied only at creation, so changing
                    // KeepSerialPortOpen afterwards does not affect an instance that already
                    // exists.
                    icash.EuroComm.SerialPort.KeepSerialPortOpen = KeepSerialPortOpen;
                }
                return icash;
            }
            set { icash = value; }
        }

        public EuroEKasa Driver
        {
            get
            {
                if (driver == null)
                {
                    // A driver created lazily takes Port and CashType as they are at first access,
                    // so both must be set before the first use of Driver. Later changes to
                    // CashType do not reach an existing driver.
                    driver = new EuroEKasa(new ConfigRegElcom() { Port = Port, CashType = CashType });
                    driver.SerialPort.KeepSerialPortOpen = KeepSerialPortOpen;
                }
                return driver;
            }
            set
            {
                driver = value;
            }
        }

        /// <summary>
        /// This checks the field, not the Driver property, so that the check does not create a
        /// driver as a side effect. Every method uses it to choose between the EuroEKasa and
        /// EuroCash paths.
        /// </summary>
        public bool isDriver
        {
            get
            {
                return driver != null;
            }
        }

        #region ComRegisterFunction
        [ComRegisterFunction]
        public static void RegisterClass(string key)
        {
            try
            {
                // Strip CLSID
                StringBuilder sb = new StringBuilder(key);
                // COM registration passes a key path that starts with the HKEY_CLASSES_ROOT
                // prefix. Stripping the prefix makes the path relative, so it can be opened under
                // ClassesRoot.
                sb.Replace(@"HKEY_CLASSES_ROOT\", "");

                // Open the key
                RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

                // Add the Control key
                k.CreateSubKey("Control").Close();

                // Into the InprocServer32 key, put the fully qualified path
                // to the .ocx file.
                RegistryKey ctrl = k.OpenSubKey("InprocServer32", true);
                // Writes the assembly's location as CodeBase, so that COM can load the assembly
                // from its folder without it being installed in the GAC.
                ctrl.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);

                ctrl.Close();
                k.Close();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ComUnregisterFunction
        [ComUnregisterFunction]
        public static void UnregisterClass(string key)
        {
            try
            {
                // Strip CLSID
                StringBuilder sb = new StringBuilder(key);
                sb.Replace(@"HKEY_CLASSES_ROOT\", "");

                // Open the key
                RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

                // Remove the Control key
                k.DeleteSubKey("Control", false);

                // The subkey opened here is not kept. The delete on the next line runs against the
                // CLSID key itself.
                k.OpenSubKey("InprocServer32", true);
                k.DeleteSubKey("CodeBase", false);

                k.Close();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Events
        /// <summary>A handler called when progress proccess processes in Elcom EKV cash device.</summary>
        /// <param name="i">The index of progress component in the list covered by progress proccess.</param>
        /// <param name="count">The count of progress components covered by progress proccess.</param>
        /// <param name="text">The text of progress component.</param>
        /// <returns> true if stop progress proccess </returns>
        [method: SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        public delegate bool ProgressHandler(int i, int count, string text);
        /// <summary>A handler called when proccess is starting.</summary>
        [method: SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        public delegate void ProgressStartHandler();
        /// <summary>A handler called when proccess is quiting.</summary>
        [method: SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        public delegate void ProgressStopHandler();

        /// <summary>
        /// Nastáva pri prebiehajúcom procese.
        /// </summary>
        public static event ProgressHandler ProgressEvent;
        /// <summary>
        /// Nastáva pri štarte procesu.
        /// </summary>
        public static event ProgressStartHandler ProgressStartEvent;
        /// <summary>
        /// Nastáva pri ukončení procesu.
        /// </summary>
        public static event ProgressStopHandler ProgressStopEvent;
        #endregion

        #region Progress
        internal static void ProgressStart()
        {
            try
            {
                // The external start handler is called before the built-in progress bar is shown.
                // isRunn is set only once the bar has actually started.
                if (ProgressStartEvent != null) ProgressStartEvent();
                ProgressBar.StartProgress();
                isRunn = true;
                Tools.Windows.Forms.Progress.ProgressForm.ProgressSet(0, Resources.InitializationInProgress);
            }
            catch (Exception e)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(e, false, "Problém pri spustení zobrazania priebehu (progress bar).");
            }
        }
        internal static void ProgressStop()
        {
            try
            {
                // The isRunn guard makes ProgressStop safe to call repeatedly. It runs in finally
                // blocks, in ThrowEx and in Dispose, often more than once for the same operation.
                if (!isRunn)
                    return;
                isRunn = false;
                if (ProgressStopEvent != null) ProgressStopEvent();
                Tools.Windows.Forms.Progress.ProgressForm.ProgressSet(0, Resources.FinishingInProgress);
                ProgressBar.StopProgress();
            }
            catch (Exception e)
            {
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.HandleException(e, false, "Problém pri ukončení zobrazania priebehu (progress bar).");
            }
        }

        /// <summary>
        /// Always returns false, whatever the handler returns, so a handler cannot stop the
        /// operation through this method.
        /// </summary>
        internal static bool Progress(int index, int count, string text)
        {
            try
            {
                if (ProgressEvent != null)
                {
                    ProgressEvent(index, count, text);
                }
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            return false;
        }
        /// <summary>Obsahuje informácie o chybe (vyvolanú výnimku).</summary>
        public CashException CashException
        {
            get
            {
                try
                {
                    // Falls back to a new empty exception if null was assigned, so COM clients
                    // never receive null.
                    return cashException ?? (new CashException());
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    cashException = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        [ComVisible(false)]
        public ConfigRegElcom Config
        {
            get { return EuroComm.Config; }
            set { EuroComm.Config = value; }
        }

        /// <summary>Základná trieda pre komunikáciu s elektronickou registračnou pokladňou EURO.</summary>
        [ComVisible(false)]
        public clsComm EuroComm
        {
            get
            {
                return this.clsCash.EuroComm;
            }
        }
        /// <summary>Zobrazuje priebeh určitej akcie pri komunikácii s hardwarom.</summary>
        internal static Tools.Windows.Forms.Progress ProgressBar
        {
            get
            {
                try
                {
                    return progress;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }

            }
            set
            {
                try
                {
                    progress = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>
        /// Ponecháva otvorený port po ukončení operácie.
        /// Vhodné pri sekvenčnom zapise/citaní dát z/do pokladne, pri opatovnom volani triedy bude zachovana stavova premenna predchadzajuceho volania.
        /// </summary>
        public bool KeepSerialPortOpen
        {
            get { return keepSerialPortOpen; }
            set { keepSerialPortOpen = value; }
        }

        #endregion

        #region PROPERTIES

        #region Collections
        /// <summary>Obsahuje kolekcie všetkých sadzieb DPH načítaných z elektronickej registračnej pokladne.</summary>
        public DPHCollection DPHs
        {
            get
            {
                try
                {
                    return dphCollection;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    dphCollection = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Obsahuje všetky systémové príznaky zariadenia poslednej operácie.</summary>
        public SystemFlag SystemFlag
        {
            get
            {
                try
                {
                    if (systemFlag == null)
                    {
                        systemFlag = new SystemFlag(EuroComm);
                    }
                    return systemFlag;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    systemFlag = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Obsahuje kolekcie všetkých PLU načítaných z elektronickej registračnej pokladne.</summary>
        public PLUCollection PLUs
        {
            get
            {
                try
                {
                    return pluCollection;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    pluCollection = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Obsahuje kolekcie všetkých DPT položiek načítaných z elektronickej registračnej pokladne.</summary>
        public DPTCollection DPTs
        {
            get
            {
                try
                {
                    return dptCollection;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                dptCollection = value;
            }
        }

        /// <summary>Obsahuje kolekcie všetkých Quick PLU načítaných z elektronickej registračnej pokladne.</summary>
        public QuickPLUCollection QuickPLUs
        {
            get
            {
                try
                {
                    return quickPLUCollection;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    quickPLUCollection = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Obsahuje Saled PLU položky načítané z elektronickej registračnej pokladne.</summary>
        public SaledPLUCollection SaledPLUs
        {
            get
            {
                try
                {
                    return saledPLUCollection;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    saledPLUCollection = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Obsahuje záznamy žurnálu.</summary>
        public Journal Journal
        {
            get
            {
                try
                {
                    return journal;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return null;
                }
            }
            set
            {
                try
                {
                    journal = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }

            }
        }
        #endregion

        #region Properties for construct nav kolekcie
        /// <summary>Obsahuje počet načítaných PLU.</summary>
        public int CountPLUs
        {
            get
            {
                try
                {
                    return pluCollection == null ? 0 : pluCollection.Count;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
        }
        /// <summary>Obsahuje počet načítaných DPH.</summary>
        public int CountDPHs
        {
            get
            {
                try
                {
                    return dphCollection == null ? 0 : dphCollection.Count;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
        }

        /// <summary>Obsahuje počet načítaných DPT.</summary>
        public int CountDPTs
        {
            get
            {
                try
                {
                    return dptCollection == null ? 0 : dptCollection.Count;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
        }
        /// <summary>Obsahuje počet Qick PLU.</summary>
        public int CountQuickPLUs
        {
            get
            {
                try
                {
                    return quickPLUCollection == null ? 0 : quickPLUCollection.Count;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
        }
        /// <summary>Obsahuje počet Saled PLU.</summary>
        public int CountSaledPLUs
        {
            get
            {
                try
                {
                    return saledPLUCollection == null ? 0 : saledPLUCollection.Count;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
        }

        /// <summary>Obsahuje počet Journal.</summary>
        public int CountJournal
        {
            get
            {
                try
                {
                    return journal == null ? 0 : journal.Count;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
        }

        #endregion

        #region Nastavenie pokladnice

        /// <summary>Nastavuje a vracia hodnotu čísla portu pre komunikáciu s RS232.</summary>
        public int Port
        {
            get
            {
                try
                {
                    // The port is read back from the EuroCash serial port name for model codes up
                    // to 10000. For example, "COM3" is lowercased to "com3", stripped to "3" and
                    // converted to 3, and a name that does not parse gives 0. Above 10000 the
                    // stored field is returned instead.
                    return (int)CashType <= 10000 ? ToolsLocal.ToInt(clsCash.EuroPacket.EuroComm.SerialPort.PortName.ToLower().Replace("com", ""), 0).Value : port;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
            set
            {
                try
                {
                    port = value;
                    // The port name goes to the driver only after the driver exists, so setting
                    // Port before Initialize on a fiscal-online model changes the EuroCash port.
                    // In that case the value reaches the driver only through the cached field when
                    // Driver is first created lazily.
                    if (isDriver)
                        Driver.SerialPort.PortName = "COM" + value.ToString();
                    else
                        clsCash.EuroPacket.EuroComm.SerialPort.PortName = "COM" + value.ToString();
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Nastavuje, zisťuje prenosovú rýchlosť v bitoch za sekundu.</summary>
        public int Speed
        {
            get
            {
                try
                {
                    return (int)CashType <= 10000 ? clsCash.EuroPacket.EuroComm.SerialPort.BaudRate : speed;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
            set
            {
                try
                {
                    speed = value;
                    if ((int)CashType > 10000)
                        return;
                    //BaudRate
                    clsCash.EuroPacket.EuroComm.SerialPort.BaudRate = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Nastavuje, zisťuje typ pokladňice.</summary>
        public CashType CashType
        {
            get
            {
                try
                {
                    return cashType;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return CashType.EuroF100T;
                }
            }
            set
            {
                try
                {
                    // Older model codes are mapped to newer ones before being stored. For example,
                    // 22, 23 and 29 become 72. The mapped value is written both here and to
                    // EuroComm, so both report the same type.
                    var val = ConvertCashType((int)value);
                    cashType = (CashType)val;
                    EuroComm.CashType = (CashType)val;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Nastavuje a zistuje počet desatinných miest v cene.</summary>
        public int DecimalsDispPrice
        {
            get
            {
                // Fiscal-online models report fixed values from these getters: 2 price decimals, 3
                // quantity decimals, a tolerance of 90 and a timeout of 2000. Their setters do
                // nothing.
                if ((int)CashType > 10000)
                    return 2;
                try
                {
                    return clsCash.DecimalsDispPrice;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
                finally
                {
                    // Reading the value from the register leaves the port open, so it is closed in
                    // the finally block. Note that clsCash is never null here, because the
                    // property creates an instance on demand.
                    if (clsCash != null)
                        clsCash.PortOpen = false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.DecimalsDispPrice = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Nastavuje a zistuje počet desatinných miest v cene.</summary>
        public int DecimalsPrice
        {
            get
            {
                if ((int)CashType > 10000)
                    return 2;
                try
                {
                    // This reads DecimalsDispPrice, not a separate price setting, so DecimalsPrice
                    // reports the display decimals.
                    return clsCash.DecimalsDispPrice;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
                finally
                {
                    if (clsCash != null)
                        clsCash.PortOpen = false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    // The rounding decimals are set first and the display decimals second. Both
                    // receive the same value.
                    DecimalsRoundPrice = value;
                    DecimalsDispPrice = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Nastavuje a zistuje počet desatinných miest v cene.</summary>
        public int DecimalsRoundPrice
        {
            get
            {
                if ((int)CashType > 10000)
                    return 2;
                try
                {
                    return clsCash.DecimalsRoundPrice;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
                finally
                {
                    if (clsCash != null)
                        clsCash.PortOpen = false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.DecimalsRoundPrice = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Zistuje, nastavuje počet desatinných miest v množstve.</summary>
        public int DecimalsQuantity
        {
            get
            {
                if ((int)CashType > 10000)
                    return 3;
                try
                {
                    return clsCash.DecimalsQuantity;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.DecimalsQuantity = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Číslo pokladne v systéme (1 až 16)</summary>
        public int CashNo
        {
            get
            {
                try
                {
                    // Fiscal-online models always report register number 1.
                    if ((int)CashType > 10000)
                        return 1;
                    return clsCash.EuroPacket.EuroComm.CashNo;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.EuroPacket.EuroComm.CashNo = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Pripojenie doplnkovej počítacovej pamäti pokladnice.</summary>
        public bool MemoryModule
        {
            get
            {
                try
                {
                    return EuroComm.CashOptions.MemoryModule;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            set
            {
                try
                {
                    EuroComm.CashOptions.MemoryModule = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Automatické načítanie sadzieb DPH pokladnice.</summary>
        public bool DynamicDph
        {
            get
            {
                if ((int)CashType > 10000) return true;
                try
                {
                    return EuroComm.AutomaticReadDph;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            // For model codes up to 10000 this setter accepts a value and stores nothing, so
            // DynamicDph can only be read. The ControlDph setter behaves the same way.
            set
            {
                if ((int)CashType > 10000)
                    return;
            }
        }
        /// <summary>Automatické nastavovanie počtu desatinných miest pokladnice.</summary>
        public bool DynamicDecimalsCount
        {
            get
            {
                if ((int)CashType > 10000) return true;
                try
                {
                    return EuroComm.AutomaticDecimalsControl;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    EuroComm.AutomaticDecimalsControl = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Automatické kontrolovanie a nastavovanie sadzieb DPH pokladnice.</summary>
        public bool ControlDph
        {
            get
            {
                if ((int)CashType > 10000)
                    return true;
                try
                {
                    return EuroComm.ControlDph;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
            }
        }
        /// <summary>Automatické kontrolovanie a nastavovanie dátumu a času pokladnice.</summary>
        public bool ControlDateTime
        {
            get
            {
                if ((int)CashType > 10000)
                    return true;
                try
                {
                    return clsCash.EuroPacket.CheckDateTime;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.EuroPacket.CheckDateTime = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Tolerančný čas v minutach pre kontrolu času a dátumu v pokladnici.</summary>
        public int CheckDateTimeTolerance
        {
            get
            {
                if ((int)CashType > 10000)
                    return 90;
                try
                {
                    return clsCash.EuroPacket.CheckDateTimeTolerance;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.EuroPacket.CheckDateTimeTolerance = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Kontrolovanie a nastavovanie počtu desatinných miest množstva v pokladnici.</summary>
        public bool ControlDecimalsCount
        {
            get
            {
                if ((int)CashType > 10000)
                    return true;
                try
                {
                    return EuroComm.ControlDecimlasCount;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    EuroComm.ControlDecimlasCount = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }
        /// <summary>Kontrolovanie a nastavovanie Safe módu v pokladnici.</summary>
        public bool ControlSafeMode
        {
            get
            {
                try
                {
                    return EuroComm.ControlSafeMode;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return false;
                }
            }
            set
            {
                try
                {
                    EuroComm.ControlSafeMode = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        /// <summary>Nastavuje, zisťuje čas odpovede na RS232 v milisekundách.</summary>
        public int Timeout
        {
            get
            {
                if ((int)CashType > 10000)
                    return 2000;
                try
                {
                    return clsCash.EuroPacket.EuroComm.Timeout;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                    return 0;
                }
            }
            set
            {
                if ((int)CashType > 10000)
                    return;
                try
                {
                    clsCash.EuroPacket.EuroComm.Timeout = value;
                }
                catch (Exception e)
                {
                    ThrowEx(e);
                }
            }
        }

        #endregion

        #region PUBLIC METHODS
        /// <summary>Vytvorenie triedy s prenastavením niektorých parametrov.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// </list>
        /// </summary>
        /// <param name="type">Typ elektronickej registračnej pokladne.</param>
        /// <param name="port">Číslo portu pre komunikáciu. (1 - 256)</param>
        /// <param name="speed">Rýchlosť prenosu v bitoch za sekundu. (40, 80, 416)</param>
        /// <param name="cashNo">Číslo pokladne v systéme. (1 - 16)</param>
        public void Initialize(int type, int port, int speed, int cashNo)
        {
            try
            {
                // The mapping is applied here and again inside the CashType setter that
                // Initialize2 calls. Running it twice is harmless because none of the mapped
                // results is itself a key in the table.
                cashType = (CashType)ConvertCashType(type);
                ConfigRegElcom config = new ConfigRegElcom();
                config.CashType = cashType;
                config.Port = port;
                config.Speed = speed;
                config.CashNo = cashNo;
                Initialize2(config);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Vytvorenie triedy s prenastavením niektorých parametrov.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// </list>
        /// </summary>
        [ComVisible(false)]
        public void Initialize2(ConfigRegElcom config)
        {
            // Config is assigned through EuroComm, which creates a default EuroCash through
            // clsCash even for fiscal-online models. That instance is then left unused when the
            // driver is created below.
            this.Config = config;
            CashType = config.CashType;
            // Only one of the two back ends is rebuilt, so an object left over from an earlier
            // Initialize call with the other family stays in place. isDriver stays true once a
            // driver has been created.
            if ((int)CashType > 10000)
            {
                Driver = new EuroEKasa(config);
                Driver.SerialPort.KeepSerialPortOpen = KeepSerialPortOpen;
            }
            else
            {
                clsCash = new EuroCash(config);
                clsCash.EuroComm.SerialPort.KeepSerialPortOpen = KeepSerialPortOpen;
            }
        }

        /// <summary>
        /// Konvertuje čislo v delfi konštante na číslo jazyka C#
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private int ConvertCashType(int type)
        {
            // Maps legacy model numbers to their current equivalents. Any number not listed passes
            // through unchanged.
            switch (type)
            {
                case 22: return 72;
                case 23: return 72;
                case 26: return 67;
                case 27: return 71;
                case 28: return 70;
                case 29: return 72;
                case 30: return 71;
                default: return type;
            }
        }
        /// <summary>Vytvorenie kolekcie PLU.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.Name = "PLU" + i.ToString();</term></item>
        /// <item><term>   plu.PluNumber = 100 + i;</term></item>
        /// <item><term>   plu.PluName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   plu.DPH = 19.7f;</term></item>
        /// <item><term>   plu.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ClearPLUs()
        {
            try
            {
                if (PLUs != null) PLUs.Clear();
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Vytvorenie novej inštancie PLU pre nasledovné pridanie do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.Name = "PLU" + i.ToString();</term></item>
        /// <item><term>   plu.PluNumber = 100 + i;</term></item>
        /// <item><term>   plu.PluName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   plu.DPH = 19.7f;</term></item>
        /// <item><term>   plu.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <returns>Vytvorenú inštanciu PLU.</returns>
        public PLU CreatePLU()
        {
            try
            {
                // The new PLU is bound to the current model type, so CashType should be set before
                // PLUs are created.
                return new PLU(EuroComm.CashType);
            }
            catch (Exception e)
            {
                ThrowEx(e);
                return null;
            }
        }

        /// <summary>Pridá PLU do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.Name = "PLU" + i.ToString();</term></item>
        /// <item><term>   plu.PluNumber = 100 + i;</term></item>
        /// <item><term>   plu.PluName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   plu.DPH = 19.7f;</term></item>
        /// <item><term>   plu.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void AddPLU(PLU plu)
        {
            try
            {
                if (pluCollection == null) pluCollection = new PLUCollection();
                pluCollection.Add(plu);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Odosielanie PLU do pokladne.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.Name = "PLU" + i.ToString();</term></item>
        /// <item><term>   plu.PluNumber = 100 + i;</term></item>
        /// <item><term>   plu.PluName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   plu.DPH = 19.7f;</term></item>
        /// <item><term>   plu.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void SendPLUs()
        {
            try
            {
                ProgressStart();
                if (isDriver)
                    Driver.SendPLUWithQuantity(pluCollection);
                else
                    clsCash.SendPLUWithQuantity(pluCollection);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Vymazanie PLU pokladne.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.Name = "PLU" + i.ToString();</term></item>
        /// <item><term>   plu.PluNumber = 100 + i;</term></item>
        /// <item><term>   plu.PluName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   plu.DPH = 19.7f;</term></item>
        /// <item><term>   plu.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendPLUs();</term></item>
        /// <item><term>cash.DeletePLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void DeletePLUs()
        {
            try
            {
                ProgressStart();
                if (isDriver)
                    Driver.DeletePLU(pluCollection);
                else
                    clsCash.DeletePLU(pluCollection);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Negeneruje report, prečíta konfiguráciu pokladňice a načíta PLU z pokladne v režime administrátora. DepartmentNo a GroupNo je pri tomto nastavení 0.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 1; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.PluNumber = i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.ReadPLUs(false);</term></item>
        /// <summary>
        /// foreach (PLU plu in cash.PLUs)
        /// </summary>
        /// <item><term>     Console.WriteLine(plu.PluNumber.ToString() + ": " + plu.Name + "   -->  " + plu.Price.ToString("#.00"));</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <param name="allPLUs">Hodnota true znamená, že načte všetky PLU.
        /// <list type="bullet">
        /// <item><description>True = načíta všetky PLU.</description></item>
        /// <item><description>False = načíta len zadefinované PLU v aplikácii.</description></item>
        /// </list>
        /// </param>
        /// <summary>Negeneruje requestSaledPLUs, prečíta konfiguráciu pokladňice a načíta PLU z pokladne v režime administrátora. DepartmentNo a GroupNo je pri tomto nastavení 0.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 1; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.PluNumber = i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.ReadPLUs();</term></item>
        /// <summary>
        /// foreach (PLU plu in cash.PLUs)
        /// </summary>
        /// <item><term>     Console.WriteLine(plu.PluNumber.ToString() + ": " + plu.Name + "   -->  " + plu.Price.ToString("#.00"));</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ReadPLUs(bool allPLUs)
        {
            ReadReportPLUs(allPLUs);
        }

        /// <summary>Negeneruje report requestPLUs, prečíta konfiguráciu pokladňice a načíta PLU z pokladne v režime administrátora. DepartmentNo a GroupNo je pri tomto nastavení 0.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearPLUs();</term></item>
        /// <summary>
        /// for (int i = 1; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   PLU plu = cash.CreatePLU();</term></item>
        /// <item><term>   plu.PluNumber = i;</term></item>
        /// <item><term>   cash.AddPLU(plu);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.ReadReportPLUs(false);</term></item>
        /// <summary>
        /// foreach (PLU plu in cash.PLUs)
        /// </summary>
        /// <item><term>     Console.WriteLine(plu.PluNumber.ToString() + ": " + plu.Name + "   -->  " + plu.Price.ToString("#.00"));</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <param name="allPLUs">Hodnota true znamená, že načte všetky PLU.
        /// <list type="bullet">
        /// <item><description>True = načíta všetky PLU.</description></item>
        /// <item><description>False = načíta len zadefinované PLU v aplikácii.</description></item>
        /// </list>
        /// </param>
        public void ReadReportPLUs(bool allPLUs)
        {
            try
            {
                // The model code splits the two families. Values up to 10000 use the EuroCash
                // path, and values above 10000 use the EuroEKasa driver. This check uses "< 10000"
                // while the rest of the class uses "<= 10000", so the value 10000 itself skips
                // ReloadCashInfo here.
                ProgressStart();
                if ((int)CashType < 10000)
                    clsCash.EuroPacket.EuroComm.ReloadCashInfo(false);
                // The range starts with from as a sentinel larger than any PLU number and to as 0,
                // and the loop below narrows it to the smallest and largest requested numbers. For
                // PLUs 5, 12 and 8 the range is from = 5 and to = 12, so 12 - 5 + 1 = 8 records
                // are requested, including the unrequested 6, 7, 9, 10 and 11.
                int from = 999999999;
                int to = 0;
                if (allPLUs)
                {
                    from = 1;
                    // With allPLUs the whole PLU memory, numbers 1 to CountPLU, is read from the
                    // register.
                    to = EuroComm.CashOptions.CountPLU;
                }
                else
                {
                    // If pluCollection is empty while allPLUs is false, the range stays from =
                    // 999999999 and to = 0, so the requested count becomes 0 - 999999999 + 1,
                    // which is negative.
                    foreach (PLU plu in pluCollection)
                    {
                        if (plu.PluNumber < from) from = plu.PluNumber;
                        if (plu.PluNumber > to) to = plu.PluNumber;
                    }
                }

                PLUCollection saledPLUs1 = new PLUCollection();
                SaledPLUCollection newReportPLUs1 = null;
                if (isDriver)
                    newReportPLUs1 = Driver.ReadReportPLU(from, to - from + 1);
                else
                    newReportPLUs1 = clsCash.ReadReportPLU(from, to - from + 1);

                // Each report row carries its totals separately from its PLU, so they are copied
                // onto the PLU object so that callers see them through the PLUs collection.
                foreach (SaledPLU plu in newReportPLUs1)
                {
                    plu.PLU.TotalQuantity = plu.TotalQuantity;
                    plu.PLU.TotalSum = plu.TotalSum;
                    saledPLUs1.Add(plu.PLU);
                }

                // When only selected PLUs are read, entries in pluCollection are replaced in place
                // by the matching rows, and PLUs the register did not return stay as the caller
                // created them. Extra numbers that fell inside the range are dropped.
                if (!allPLUs)
                {
                    for (int i = 0; i < pluCollection.Count; i++)
                        foreach (PLU plu in saledPLUs1)
                            if (plu.PluNumber == pluCollection[i].PluNumber)
                                pluCollection[i] = plu;
                }
                else
                {
                    // When all PLUs are read, the caller's collection is discarded and replaced by
                    // exactly what the register returned.
                    pluCollection = saledPLUs1;
                }

                // Diagnostic listing of the PLUs with their VAT, written only when the
                // ElcomRegDPHTest debug parameter is on.
                if (GlobalGalviren.DebugModeParams.GetValueBoolean("ElcomRegDPHTest"))
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Zoznam PLU: " + pluCollection.Select(x => string.Format("PLU{0}={1}(dph {2}%)", x.PluNumber, x.Name, x.DPH)).ToList().Join(", "));
            }
            catch (Exception ex)
            {
                ThrowEx(ex);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Načítanie zoznamu predaných PLU z pokladne.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ReadSaledPLUs();</term></item>
        /// <summary>
        /// foreach(SaledPLU plu in cash.SaledPLUs)
        /// </summary>
        /// <item><term>   Console.WriteLine(plu.PLU.PluNumber.ToString() + ": " + plu.PLU.Name + "   -->  " + plu.PLU.Price.ToString("#.00"));</term></item>
        /// <item><term>cash.DeleteSaledPLUs(true);</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ReadSaledPLUs()
        {
            try
            {
                ProgressStart();
                // The old collection is cleared before the read and then replaced by the returned
                // collection, so any outside reference to the old object is left empty.
                saledPLUCollection.Clear();
                if (isDriver)
                    saledPLUCollection = Driver.ReadSaledPLUCollection();
                else
                    saledPLUCollection = clsCash.ReadSaledPLUCollection();

                // pluCollection is rebuilt from the sold items, so after this call PLUs holds only
                // sold PLUs with their totals, and any list the caller built earlier is lost.
                if (pluCollection == null) pluCollection = new PLUCollection();
                pluCollection.Clear();

                foreach (SaledPLU plu in saledPLUCollection)
                {
                    plu.PLU.TotalQuantity = plu.TotalQuantity;
                    plu.PLU.TotalSum = plu.TotalSum;
                    pluCollection.Add(plu.PLU);
                }
                // Same diagnostic listing as in ReadReportPLUs, taken from the sold items.
                if (GlobalGalviren.DebugModeParams.GetValueBoolean("ElcomRegDPHTest"))
                    GlobalGalviren.HandleMessage(TraceEventType.Information, "Zoznam predanych PLU: " + saledPLUCollection.Select(x => string.Format("PLU{0}={1}(dph {2}%)", x.PLU.PluNumber, x.PLU.Name, x.PLU.DPH)).ToList().Join(", "));
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }
        /// <summary>Vymazanie predaných PLU z pokladnice.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ReadSaledPLUs();</term></item>
        /// <summary>
        /// foreach (SaledPLU plu in cash.SaledPLUs)
        /// </summary>
        /// <item><term>   Console.WriteLine(plu.PLU.PluNumber.ToString() + ": " + plu.PLU.Name + "   -->  " + plu.PLU.Price.ToString("#.00"));</term></item>
        /// <item><term>cash.DeleteSaledPLUs(true);</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <param name="printReport">Vytlačí daňovú správu zo súhrnmi predaja.</param>
        public void DeleteSaledPLUs(bool printReport)
        {
            try
            {
                ProgressStart();
                if (isDriver)
                    Driver.DeleteSaledPLU(printReport);
                else
                    clsCash.DeleteSaledPLU(printReport);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }
        /// <summary>Načítanie žurnálu z pokladne (nepodporované).</summary>
        public void ReadJournal()
        {
            try
            {
                // This operation always fails with NotSupportedCommand. ProgressStop in the
                // finally block does nothing, because no progress display was started.
                throw new MessageException(Resources.NotSupportedCommand);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }
        /// <summary>Vymazanie Journal (nepodporované).</summary>
        public void DeleteJournal()
        {
            try
            {
                throw new MessageException(Resources.NotSupportedCommand);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Vytvorenie kolekcie DPT.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPTs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPT dpt = cash.CreateDPT();</term></item>
        /// <item><term>   dpt.Name = "DPT" + i.ToString();</term></item>
        /// <item><term>   dpt.DptNumber = 20 + i;</term></item>
        /// <item><term>   dpt.DptName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   dpt.DPH = 19.7f;</term></item>
        /// <item><term>   dpt.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddDPT(dpt);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPTs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ClearDPTs()
        {
            try
            {
                if (DPTs != null) DPTs.Clear();
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Vytvorenie novej inštancie DPT pre nasledovné pridanie do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPTs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPT dpt = cash.CreateDPT();</term></item>
        /// <item><term>   dpt.Name = "DPT" + i.ToString();</term></item>
        /// <item><term>   dpt.DptNumber = 20 + i;</term></item>
        /// <item><term>   dpt.DptName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   dpt.DPH = 19.7f;</term></item>
        /// <item><term>   dpt.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddDPT(dpt);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPTs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <returns>Vytvorenú inštanciu DPT.</returns>
        public DPT CreateDPT()
        {
            try
            {
                return new DPT(EuroComm);
            }
            catch (Exception e)
            {
                ThrowEx(e);
                return null;
            }
        }

        /// <summary>Pridá DPT do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPTs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPT dpt = cash.CreateDPT();</term></item>
        /// <item><term>   dpt.Name = "DPT" + i.ToString();</term></item>
        /// <item><term>   dpt.DptNumber = 20 + i;</term></item>
        /// <item><term>   dpt.DptName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   dpt.DPH = 19.7f;</term></item>
        /// <item><term>   dpt.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddDPT(dpt);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPTs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void AddDPT(DPT dpt)
        {
            try
            {
                if (dptCollection == null)
                    dptCollection = new DPTCollection();

                dptCollection.Add(dpt);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Odosielanie DPT do pokladne.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPTs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPT dpt = cash.CreateDPT();</term></item>
        /// <item><term>   dpt.Name = "DPT" + i.ToString();</term></item>
        /// <item><term>   dpt.DptNumber = 20 + i;</term></item>
        /// <item><term>   dpt.DptName = "NAZOV1" + i.ToString();</term></item>
        /// <item><term>   dpt.DPH = 19.7f;</term></item>
        /// <item><term>   dpt.Price = 10f + i;</term></item>
        /// <item><term>   cash.AddDPT(dpt);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPTs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void SendDPTs()
        {
            try
            {
                ProgressStart();

                // The driver receives the price decimals, which are fixed at 2 above 10000.
                // EuroCash receives its own display and show decimals.
                if (isDriver)
                    Driver.SendDPTCollection(dptCollection, DecimalsPrice);
                else
                    clsCash.SendDPTCollection(dptCollection, clsCash.DecimalsDispPrice, clsCash.DecimalsShowPrice);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Pridá DPH do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPH dph = cash.CreateDPH();</term></item>
        /// <item><term>   dph.Index = i;</term></item>
        /// <item><term>   dph.DPHValue = 19.7f;</term></item>
        /// <item><term>   dph.Name = "DPH" + i.ToString();</term></item>
        /// <item><term>   cash.AddDPH(dph);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPHs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void AddDPH(DPH dph)
        {
            try
            {
                if (dphCollection == null)
                    dphCollection = new DPHCollection();

                dphCollection.Add(dph);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Vytvorenie kolekcie DPH.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPH dph = cash.CreateDPH();</term></item>
        /// <item><term>   dph.Index = i;</term></item>
        /// <item><term>   dph.DPHValue = 19.7f;</term></item>
        /// <item><term>   dph.Name = "DPH" + i.ToString();</term></item>
        /// <item><term>   cash.AddDPH(dph);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPHs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ClearDPHs()
        {
            try
            {
                if (DPHs != null) DPHs.Clear();
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Vytvorenie novej inštancie DPH pre nasledovné pridanie do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   DPH dph = cash.CreateDPH();</term></item>
        /// <item><term>   dph.Index = i;</term></item>
        /// <item><term>   dph.DPH = 19.7f;</term></item>
        /// <item><term>   dph.Name = "DPH" + i.ToString();</term></item>
        /// <item><term>   cash.AddDPH(dph);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendDPHs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <returns>Vytvorenú inštanciu DPH.</returns>
        public DPH CreateDPH(int index)
        {
            try
            {
                return new DPH(index);
            }
            catch (Exception e)
            {
                ThrowEx(e);
                return null;
            }
        }
        /// <summary>
        /// Odosielanie DPH do pokladnice.
        /// </summary>
        public void SendDPHs()
        {
            try
            {
                throw new MessageException(Resources.NotSupportedCommand);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Načítavanie DPH pokladnice.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ReadDPHs();</term></item>
        /// <summary>
        /// foreach(DPH dph in cash.DPHs)
        /// </summary>
        /// <item><term>   Console.WriteLine(dph.Index.ToString() + ": " + dph.DPH.ToString("#.0") + " [" + dph.Name + "]");</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ReadDPHs()
        {
            try
            {
                ProgressStart();
                // Both paths store the VAT rates they read in dphCollection.
                if (isDriver)
                    dphCollection = Driver.ReadDPH();
                else
                    dphCollection = clsCash.ReadDPH();
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Testovanie prítomnosti periferie pokladne.
        /// Vo verzii Elcom.DLL 1.0.29 obsahujú hodnoty systemFlag.FirstDisplayCheckup, systemFlag.SecondDisplayCheckup
        /// hodnotu 0 aj v prípade pripojených displejov k pokladnici. V prípade vyskytnutia sa problému,
        /// kedy sa nepodarí nájsť displej, paketová komunikácia neinformuje o nedostupnosti displeja a pokračuje vo
        /// vykonaní. To znamená, že displeje môžu byť nedostupné a komunikácia prebehne korektne. Preto tento test nie
        /// je vhodný na zisťovanie stavu displejov. Súčasne žiaľ nemôžeme išť inou cestou a zisťovať dostupnosť
        /// displejov skúmaním ich príznakov, pretože tých môžu vykazovať aj stav, kedy je displeja pripojený a
        /// funkčný, napriek tomu fakt, že niektoré kontroly pamäti a pod. nemusia dopadnúť ideálne.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>bool test = cash.TestCommunication();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <returns>Vracia stav prítomnosti.
        /// <list type="bullet">
        /// <item><description>True = pokladňica je prítomná.</description></item>
        /// <item><description>False = pokladňica nie je prítomná.</description></item>
        /// </list>
        /// </returns>
        public bool TestCommunication()
        {
            return TestCommunication(0);
        }

        /// <summary>Testovanie prítomnosti periferie pokladne.
        /// Vo verzii Elcom.DLL 1.0.29 obsahujú hodnoty systemFlag.FirstDisplayCheckup, systemFlag.SecondDisplayCheckup
        /// hodnotu 0 aj v prípade pripojených displejov k pokladnici. V prípade vyskytnutia sa problému,
        /// kedy sa nepodarí nájsť displej, paketová komunikácia neinformuje o nedostupnosti displeja a pokračuje vo
        /// vykonaní. To znamená, že displeje môžu byť nedostupné a komunikácia prebehne korektne. Preto tento test nie
        /// je vhodný na zisťovanie stavu displejov. Súčasne žiaľ nemôžeme išť inou cestou a zisťovať dostupnosť
        /// displejov skúmaním ich príznakov, pretože tých môžu vykazovať aj stav, kedy je displeja pripojený a
        /// funkčný, napriek tomu fakt, že niektoré kontroly pamäti a pod. nemusia dopadnúť ideálne.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>bool test = cash.TestCommunication(1);</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <param name="situation">Číslo prípadu s príkladmi zobrazenia stavu pokladňice.</param>
        /// <returns>Vracia stav prítomnosti.
        /// <list type="bullet">
        /// <item><description>True = pokladňica je prítomná.</description></item>
        /// <item><description>False = pokladňica nie je prítomná.</description></item>
        /// </list>
        /// </returns>
        public bool TestCommunication(int situation)
        {
            try
            {
                ProgressStart();

                //driver
                if (isDriver)
                    return Driver.TestDevice(situation);

                // Clearing the cached flags forces TestDevice to read them again from the
                // register, instead of reporting those left from the last operation.
                clsCash.EuroPacket.SystemFlag = null;
                // The test writes the flags it reads into the systemFlag field, so SystemFlag
                // shows the result of the test on the EuroCash path. The driver path does not
                // update it.
                bool retVal = clsCash.TestDevice(out systemFlag);
                return retVal;
            }
            catch (Exception e)
            {
                ThrowEx(e);
                return false;
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Uzavretie všetkých portov, zatvorí aplikáciu.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (isDriver)
                {
                    // Errors during closing are deliberately ignored, so Dispose can be called on
                    // a port that was never opened or is already closed.
                    Driver.SerialPort.ClosePort(false);
                }
                else
                {
                    clsCash.EuroPacket.SystemFlag = null;
                    clsCash.EuroPacket.EuroComm.SerialPort.ClosePort(false);
                }
            }
            catch
            {
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Načíta a nakonfiguruje systémový príznak.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ReadSystemFlag();</term></item>
        /// <item><term>bool automatic = cash.SystemFlag.AutomaticLongRemoteHeader;</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void ReadSystemFlag()
        {
            try
            {
                ProgressStart();
                // Fiscal-online models do not read flags from the device. A new SystemFlag is
                // built from EuroComm instead.
                if ((int)CashType > 10000)
                    SystemFlag = new SystemFlag(EuroComm);
                else
                    SystemFlag = clsCash.ReadSystemFlag();
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        /// <summary>Odosielanie zoznamu zadefinovaných odmeraných jednotiek pokladňici.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.SendUnitItems("ks", "kg", "l", "g", "ml", "cm", "m²", "m³");</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <param name="unit1">Prvá zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit2">Druhá zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit3">Tretia zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit4">Štvrtá zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit5">Piata zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit6">Šiesta zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit7">Siedma zadefinovaná odmeraná jednotka.</param>
        /// <param name="unit8">Ôsma zadefinovaná odmeraná jednotka.</param>
        public void SendUnitItems(string unit1, string unit2, string unit3, string unit4, string unit5, string unit6, string unit7, string unit8)
        {
            try
            {
                ProgressStart();
                if (isDriver)
                {
                    // The driver takes the eight units as a list, while EuroCash takes them as
                    // separate arguments. The order from unit1 to unit8 is kept either way.
                    var units = new List<string>() { unit1, unit2, unit3, unit4, unit5, unit6, unit7, unit8 };
                    Driver.SendUnitItems(units);
                }
                else
                    clsCash.SendUnitItems(unit1, unit2, unit3, unit4, unit5, unit6, unit7, unit8);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }
        /// <summary>Vytvorenie novej inštancie QuickPLU pre nasledovné pridanie do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   QuickPLU quickPLU = cash.CreateQuickPLU();</term></item>
        /// <item><term>   quickPLU.FunctionName = "Popcorn press";</term></item>
        /// <item><term>   quickPLU.FunctionValue = 109;</term></item>
        /// <item><term>   quickPLU.QuickPLUNumber = i;</term></item>
        /// <item><term>   cash.AddQuickPLU(quickPLU);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendQuickPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        /// <returns>Vytvorenú inštanciu QuickPLU.</returns>
        public QuickPLU CreateQuickPLU()
        {
            try
            {
                return new QuickPLU();
            }
            catch (Exception e)
            {
                ThrowEx(e);
                return null;
            }
        }

        /// <summary>Pridá QuickPLU do kolekcie.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   QuickPLU quickPLU = cash.CreateQuickPLU();</term></item>
        /// <item><term>   quickPLU.FunctionName = "Popcorn press";</term></item>
        /// <item><term>   quickPLU.FunctionValue = 109;</term></item>
        /// <item><term>   quickPLU.QuickPLUNumber = i;</term></item>
        /// <item><term>   cash.AddQuickPLU(quickPLU);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendQuickPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void AddQuickPLU(QuickPLU quickPLU)
        {
            try
            {
                if (quickPLUCollection == null) quickPLUCollection = new QuickPLUCollection();

                // Quick key numbers must be unique. A duplicate number throws before anything is
                // added, and the message uses the QuickPLUNotFound resource text.
                foreach (QuickPLU plu in quickPLUCollection)
                    if (plu.QuickPLUNumber == quickPLU.QuickPLUNumber)
                        throw new MessageException(string.Format(Resources.QuickPLUNotFound, quickPLU.QuickPLUNumber));

                quickPLUCollection.Add(quickPLU);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }
        /// <summary>Vyprázdnenie kolekcie zoznamu QuickPLU.</summary>
        public void ClearQuickPLUs()
        {
            try
            {
                // Unlike the other Clear methods, this has no null check. If the collection was
                // set to null, the failure is reported through ThrowEx.
                quickPLUCollection.Clear();
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
        }

        /// <summary>Odosielanie QuickPLU do pokladnice.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   QuickPLU quickPLU = cash.CreateQuickPLU();</term></item>
        /// <item><term>   quickPLU.FunctionName = "Popcorn press";</term></item>
        /// <item><term>   quickPLU.FunctionValue = 109;</term></item>
        /// <item><term>   quickPLU.QuickPLUNumber = i;</term></item>
        /// <item><term>   cash.AddQuickPLU(quickPLU);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendQuickPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void SendQuickPLUs()
        {
            SendQuickPLUsMerge(true);
        }

        /// <summary>Odosielanie QuickPLU do pokladnice.
        /// <list type="bullet">
        /// <item><term>EuroCashRegister cash = new EuroCashRegister();</term></item>
        /// <item><term>cash.Initialize(int.Parse(PFC.__ECRType), int.Parse(PFC.__ECRPortNumber),int.Parse(PFC.__ECRPortSpeed), int.Parse(PFC.__CashNo));</term></item>
        /// <item><term>cash.ClearDPHs();</term></item>
        /// <summary>
        /// for (int i = 0; i &lt; 10; i++)
        /// </summary>
        /// <item><term>{</term></item>
        /// <item><term>   QuickPLU quickPLU = cash.CreateQuickPLU();</term></item>
        /// <item><term>   quickPLU.FunctionName = "Popcorn press";</term></item>
        /// <item><term>   quickPLU.FunctionValue = 109;</term></item>
        /// <item><term>   quickPLU.QuickPLUNumber = i;</term></item>
        /// <item><term>   cash.AddQuickPLU(quickPLU);</term></item>
        /// <item><term>}</term></item>
        /// <item><term>cash.SendQuickPLUs();</term></item>
        /// <item><term>cash.Dispose();</term></item>
        /// </list>
        /// </summary>
        public void SendQuickPLUsMerge(bool mergeExistQPLU)
        {
            try
            {
                // Quick keys exist only for model codes up to 10000. The check runs before
                // ProgressStart, so the progress display is never opened for the rejected case.
                if ((int)CashType > 10000)
                    throw new MessageException(Resources.QuickPLUNotSupported);
                ProgressStart();
                clsCash.SendQuickPLU(quickPLUCollection, mergeExistQPLU);
            }
            catch (Exception e)
            {
                ThrowEx(e);
            }
            finally
            {
                ProgressStop();
            }
        }

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Central error path for every public member: traces the exception, closes the progress
        /// display, stores it in the static CashException and rethrows it. Because it always
        /// throws, the "return null" or "return 0" lines after each call are never reached; they
        /// exist only to satisfy the compiler.
        /// </summary>
        private static void ThrowEx(Exception ex)
        {
            try
            {
                // Tracing is wrapped in its own try so that a failing trace listener cannot
                // replace the original exception.
                Trace.TraceError(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.ffffff: ") + "Automatic throwed exeption\n" + GlobalGalviren.GalvirenVersion + "\n{0}", ex);
            }
            catch { }
            // Stopping progress here as well as in each finally block is harmless, because
            // ProgressStop returns at once when isRunn is already false.
            ProgressStop();
            // The exception is stored before being thrown, so a COM client that only sees a failed
            // call can still read the details through the CashException property. The field is
            // static, so all instances share the last error.
            cashException = new CashException(ex);
            throw cashException;
        }
        #endregion
    }
    #endregion
}
