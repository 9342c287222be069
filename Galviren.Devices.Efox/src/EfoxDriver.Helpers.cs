/*
 * Reads and splits device replies, supplies fixed device identity values and rounding, controls
 * the serial port, and opens the cash drawer. ComReceiveParams reads one line from Comm, splits it
 * on tabs, and logs the wait time and reply in its finally block. A timeout becomes a
 * MessageException. PortOpen and the drawer call both depend on Comm, and PortOpen throws when
 * Comm is null. OpenCashDrawer wraps the drawer command between Connect and Disconnect, so the
 * connection is released even when the command fails.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

using Galviren;
using Galviren.Models;
using Galviren.Models.Devices;
using Galviren.Comm;
using Tools;
using Tools.ConvertObjects;
using Tools.ComponentModel;
using System.IO.Ports;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace Galviren.Devices.Efox {
    public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, IDisposable, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog {
        // ------------------------------------
        #region Receive parameters
        /// <summary>
        /// Dostanem odpoved z COM portu a rozsekam ju do pola;
        /// </summary>
        /// <returns></returns>
        private string[] ComReceiveParams() {
            // Starts as empty so the finally log has a value when ReadLine throws before assigning
            // it.
            string data = "";
            Stopwatch stopwatch = Stopwatch.StartNew();
            try {
                data = Comm.ReadLine();
                stopwatch.Stop();
                // A null or empty reply yields an empty array rather than one empty element.
                if (string.IsNullOrEmpty(data)) return new string[0];
                // A reply of "A\tB\t" becomes ["A", "B", ""], because a trailing tab leaves an
                // empty last field.
                return data.Split('\t');
            } catch (TimeoutException ex) {
                stopwatch.Stop();
                // Only timeouts are translated here, and any other exception propagates unchanged
                // after the finally log runs.
                throw new MessageException("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie dlhšie neodpovedá.", System.Diagnostics.TraceEventType.Error, ex);
            } finally { OnLogDevice($"Čakanie na odpoveď: {stopwatch.Elapsed.TotalMilliseconds}ms, odpoveď: '{data ?? ""}'", System.Diagnostics.TraceEventType.Verbose); }
        }
        #endregion

        // ------------------------------------
        #region IDeviceFCDefinition
        /// <summary>
        /// Musí byt definovane pre vsetky FC zariadenia.
        /// </summary>
        public DeviceType DeviceType => DeviceType.ElcomFP;
        /// <summary>
        /// Musí byt definovane pre vsetky FC zariadenia.
        /// </summary>
        public string MyDeviceName => "EFox";
        #endregion

        #region Convert text
        /// <summary>
        /// Ak potrebuje meniť kódovanie pre výstup do zariadenia.
        /// </summary>
        private string ConvertToFMChar(string text) {
            return text;
        }
        
        public decimal Round(decimal number, int decimals) {
            return RoundNumber(number, decimals);
        }

        public static decimal RoundNumber(decimal number, int decimals) {
            // Midpoints round away from zero, so 2.345 at 2 decimals gives 2.35 and -2.345 gives
            // -2.35.
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
        }
        #endregion
        #region ICash
        public int CashNo {
            get {
                // The getter always returns 0, and the setter discards the assigned value.
                return 0;
            }

            set {

            }
        }
        #endregion

        // ------------------------------------
        #region DeviceDef
        internal bool PortOpen {
            set {
                if(Comm == null) {
                    throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");
                }
                if(value)
                    Comm.Open();
                else
                    Comm.Close();
            }
            get {
                if(Comm == null) {
                    throw new MessageException("Nie je inicializovaný ovladač pre sériový port.");
                }
                return Comm.IsOpen;
            }
        }
        #endregion
        #region IDispose - dealokácia
        public void Dispose() {
            // The null check lets Dispose run on a driver whose Comm was never set.
            Comm?.Close();
        }
        #endregion

        #region Otvorenie pokladničnej zásuvky
        public bool OpenCashDrawer() {
            Connect();
            try {
                // Drawer numbers of 1 or less, such as 0 or negative values, are sent as 1, while
                // 2 stays 2.
                LowOpenDrawer(Config.DrawerNo > 1 ? Config.DrawerNo : 1);
                return true;
            } finally {
                // Runs after success or failure, and a failed drawer command propagates as an
                // exception instead of returning false.
                Disconnect();
            }
        }
        #endregion
    }
}
