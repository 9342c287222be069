/*
 * Holds the settings for embedded mode, reached through ConfigDriver.Embedded and serialized with
 * it as a nested object. It only stores values, and any key missing from the stored text keeps the
 * field default.
 */
namespace Galviren.Classes.Config
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigEmbedded
    {
        /// <summary>
        /// Tray icon, port control, user functions and keeping the serial port open default to on;
        /// balloon and reports default to off.
        /// </summary>
        private bool tryIcon = true;
        private bool balloonEnabled;
        private bool automaticPortControl = true;
        private bool allowReports;
        private bool allowUserFunctions = true;
        private bool allowChangeAppDataFolder;
        private bool keepSerialPortOpen = true;

        public bool TryIcon
        {
            get { return tryIcon; }
            set { tryIcon = value; }
        }

        public bool BalloonEnabled
        {
            get
            {
                return balloonEnabled;
            }
            set { balloonEnabled = value; }
        }

        public bool AutomaticPortControl {
            get { return automaticPortControl; }
            set { automaticPortControl = value; }
        }

        public bool AllowReports {
            get {
                return allowReports;
            }
            set {
                allowReports = value;
            }
        }

        public bool AllowUserFunctions {
            get { return allowUserFunctions; }
            set { allowUserFunctions = value; }
        }

        public bool AllowChangeAppDataFolder {
            get {
                return false;
            }
            set {
                allowChangeAppDataFolder = value;
            }
        }

        public string AppDataFolderPath { get; set; }

        public bool KeepSerialPortOpen
        {
            get { return keepSerialPortOpen; }
            set { keepSerialPortOpen = value; }
        }

        public bool LogTemp { get; set; }
        public bool LogBills { get; set; }
        public bool LogAllCommands { get; set; }
        public bool PrintCopyLastBillAuto { get; set; }
        public bool OpenDrawerBeforeSale { get; set; }
        /// <summary>
        /// Nullable, so an absent value stays null rather than becoming zero.
        /// </summary>
        public int? DefaultPerTaskMaxWaitingMillisecons { get; set; }
    }
}
