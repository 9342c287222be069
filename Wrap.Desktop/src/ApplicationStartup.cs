using Galviren;
using Galviren.Core;
using Galviren.Storage;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Wrap.Desktop.Events;
using Wrap.Desktop.Tools;

namespace Wrap.Desktop
{
    /// <summary>
    /// Start of the CZ and SK editions: country and culture, the host's handlers, every part's
    /// factory, config, licences, devices and servers, then the tray icon and the message loop
    /// until the AppExit command or the menu's end; then servers and devices stop.
    /// </summary>
    public static class ApplicationStartup
    {
        public static InfoBox InfoBox { get; } = new InfoBox();

        public static INotifyIcon NotifyIcon { get; private set; }

        private static ApplicationContext context;

        public static void StartApplication(string[] param, CountryCode country)
        {
            // Country first: the data folder and the config style depend on it.
            Country.SetCurrentCountry(country);
            CultureInfo culture = CultureInfo.CreateSpecificCulture(country.GetAttribute<CultureAttribute>().Name);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            GlobalGalviren.SetCurrentThreadUICultureInfo(culture.Name);
            GlobalGalviren.StartupPath = AppDomain.CurrentDomain.BaseDirectory;
            Application.EnableVisualStyles();
            Application.ThreadException += (s, e) => GlobalGalviren.HandleException(e.Exception, false);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => GlobalGalviren.HandleException(e.ExceptionObject as Exception, false);
            new GalvirenHostEvents();
            // Each part's factory, once, before the config is read: they create the device configs.
            Galviren.Comm.Factory.Init();
            Galviren.Comm.HttpServer.Factory.Init();
            Galviren.Comm.mDNS.Factory.Init();
            Galviren.Comm.SignalR.Factory.Init();
            Galviren.Devices.ServerService.Factory.Init();
            Galviren.Devices.PayTerm.Factory.Init();
            Galviren.Devices.PayTeya.Factory.Init();
            Galviren.Devices.Drawer.Factory.Init();
            Galviren.Devices.Scanner.Factory.Init();
            Galviren.Devices.ScaleWeight.Factory.Init();
            Galviren.Devices.FiskalPRO.Factory.Init();
            Galviren.Devices.FT5000.Factory.Init();
            Galviren.Devices.Printers.Factory.Init();
            Galviren.Devices.Efox.Factory.Init();
            Galviren.Devices.Euro.Factory.Init();
            Galviren.Devices.Pegas.Factory.Init();
            GlobalGalviren.Config = ConfigDriver.Load();
            if (!File.Exists(ConfigDriver.ConfigFileFullName))
                GlobalGalviren.Config.Save();
            // The mDNS publisher (HttpServer) and discovery (DiscoveryServer) share one service.
            GlobalGalviren.ServerManager.PublishService = new Galviren.Comm.mDNS.mDNSService(GlobalGalviren.Config.ServerClientKey, () => GlobalGalviren.Config.AppIdent);
            if (GlobalGalviren.Config.AllowChangeAppDataFolder)
                GlobalGalviren.AppDataPath = null;
            GlobalGalviren.LicensesManager.LoadLicenses(GlobalGalviren.Storage, null);
            GlobalGalviren.CreateOutputDevices();
            GlobalGalviren.TestDevicesReadyDelay();
            if (GlobalGalviren.Config.AutoRun)
                GlobalGalviren.ServerManager.StartServer(false);
            NotifyIcon = GlobalGalviren.Config.TryIcon ? new GalvirenNotifyIcon() : (INotifyIcon)new HugNotifyIcon();
            NotifyIcon.Initialize();
            Application.Run(context = new ApplicationContext());
            GlobalGalviren.ServerManager.StopServer(true);
            GlobalGalviren.DisposeOutputDevices();
            GlobalGalviren.Storage.SaveVariables();
            NotifyIcon.NotifyIcon?.Dispose();
        }

        /// <summary>
        /// Ends the message loop (call on the UI thread); StartApplication then stops servers and
        /// devices. An open box runs a loop of its own: Application.Exit closes it and ends that
        /// loop, the start's loop ends on its next turn.
        /// </summary>
        public static void Exit()
        {
            Application.Exit();
            SynchronizationContext.Current.Post(state => context.ExitThread(), null);
        }
    }
}
