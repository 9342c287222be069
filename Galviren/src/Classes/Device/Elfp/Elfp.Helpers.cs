/*
 * Helper members of the Elfp device class: reading serial replies, rounding, device identity, port
 * control, a per-operation capability table and opening the cash drawer. ComReceiveParams reads
 * one reply line through Comm and turns a timeout into a MessageException. PortOpen and Dispose
 * act on the same Comm object. OpenCashDrawer wraps its low-level call between Connect and
 * Disconnect.
 */
using Newtonsoft.Json;
using Galviren.Classes.Device.EKasa;
using Galviren.Classes.ProcessingData;
using System;
using System.Diagnostics;
using Galviren.Classes.Communication;
using Galviren.Classes.Repository;

namespace Galviren.Classes.Device.Elfp {
  public partial class Elfp : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation {

    /// <summary>
    /// Reads one line and splits it on tabs, so "A\tB" gives ["A","B"] and a null or empty line
    /// gives an empty array. The finally block logs the wait time and raw reply even when the read
    /// throws, if the "LogEFoxSerialPort" debug parameter is set.
    /// </summary>
    private string[] ComReceiveParams() {
      var result = "";
      var _stoper = Stopwatch.StartNew();
      try {
        result = Comm.ReadLine();
        _stoper.Stop();
        return string.IsNullOrEmpty(result) ? new string[] {} : result.Split('\t');
      } catch (TimeoutException e) {
        _stoper.Stop();
        throw new global::Tools.MessageException("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie dlhšie neodpovedá.", TraceEventType.Error, e);
      } finally {
        #region Logovanie jazdy na serialporte ... kvoli analýze poruch
        if(GlobalGalviren.IsDebugParams("LogEFoxSerialPort"))
          GlobalGalviren.ServerManager.LogAction(string.Format("Čakanie na odpoveď: {0}ms, odpoveď: '{1}'", _stoper.Elapsed.TotalMilliseconds, result?? ""));
        #endregion
      }
    }

    private string ConvertToFMChar(string text) {
      return text;
    }

    public decimal Round(decimal number, int decimals) {
      return RoundNumber(number, decimals);
    }

    /// <summary>
    /// AwayFromZero rounds midpoints outward, so 2.345 at 2 decimals gives 2.35 and -2.345 gives
    /// -2.35, where banker's rounding would give 2.34.
    /// </summary>
    public static decimal RoundNumber(decimal number, int decimals) {
      return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
    }

    public DeviceType DeviceType => DeviceType.ElcomFP;

    public string MyDeviceName => "EFox";

    /// <summary>
    /// Always reads 0, and the setter discards the value.
    /// </summary>
    public int CashNo { get { return 0; } set { } }

    /// <summary>
    /// Both accessors throw MessageException while Comm is null. Setting true opens the port and
    /// setting false closes it.
    /// </summary>
    public bool PortOpen {
      get {
        if(Comm == null) throw new global::Tools.MessageException("Nie je inicializovaný ovladač pre sériový port.");
        return Comm.IsOpen;
      }
      set {
        if(Comm == null) throw new global::Tools.MessageException("Nie je inicializovaný ovladač pre sériový port.");
        if(value)
          Comm.Open();
        else
          Comm.Close();
      }
    }

    public void Dispose() {
      Comm?.Close();
    }

    /// <summary>
    /// Static, so it can be asked before any device exists. The config affects only the journal
    /// operations, which are allowed only without EKasa, and EKasaSetLocation, which requires it.
    /// Any operation not listed returns false.
    /// </summary>
    public static bool IsPossible(Operation operation, ConfigFPElcom config) {
      switch(operation) {
        case Operation.CopyDayReport:
          return false;
        case Operation.CopyLastBill:
          return true;
        case Operation.DayReport:
          return true;
        case Operation.MonthReport:
          return false;
        case Operation.CopyMonthReport:
          return false;
        case Operation.SetTime:
          return true;
        case Operation.XReport:
          return true;
        case Operation.OpenCashDrawer:
          return true;
        case Operation.SaleBill:
          return true;
        case Operation.ReadLastBillNo:
          return true;
        case Operation.ReadLastBillDate:
          return true;
        case Operation.PortOpen:
          return true;
        case Operation.PrintFreeText:
          return false;
        case Operation.DisplayClear:
          return true;
        case Operation.DisplayRunDemo:
          return true;
        case Operation.DisplayShowText:
          return true;
        case Operation.DisplayData:
          return true;
        case Operation.GetJournalMemoryState:
          return !config.EKasa;
        case Operation.ExportJournalToExternDevice:
          return !config.EKasa;
        case Operation.PrintIntervalReport:
          return true;
        case Operation.CashIn:
          return true;
        case Operation.CashOut:
          return true;
        case Operation.IsDrawerOpened:
          return true;
        case Operation.ConfirmInspectionRequest:
          return true;
        case Operation.GetTestModeState:
          return true;
        case Operation.EKasaSetLocation:
          return config.EKasa;
        default:
          return false;
      }
    }

    /// <summary>
    /// Disconnect sits in finally, so the connection is released even if LowOpenDrawer throws. A
    /// DrawerNo of 1 or less maps to drawer 1, while 3 stays 3.
    /// </summary>
    public bool OpenCashDrawer() {
      Connect();
      try {
        LowOpenDrawer(Config.DrawerNo > 1 ? Config.DrawerNo : 1);
        return true;
      } finally {
        Disconnect(); 
      }
    }
  }
}
