namespace Galviren.Devices.Drawer;

using System.Diagnostics;
using Galviren.Comm;

/// <summary>
/// Cash drawer on a serial line (RS232, port "COM" + Port). Opening writes the configured sequence (ESC p by
/// default); the state query DLE EOT 1 is answered with one status byte whose bit 2 (0x04) is set while the
/// drawer is open. The drawer opens on its own command or for a printer that names it in its external drawer codes.
/// </summary>
/// <pdm name="DRWR.CashDrawer"/>
public class CashDrawer : IOutputDriver, ICash, ICashDrawer
{
  private static readonly byte[] StateQuery = { 0x10, 0x04, 0x01 };

  private GalvirenSerialPort serialPort;

  public CashDrawer(IConfigDevice config)
  {
    Config = config as ConfigCashDrawer ?? new ConfigCashDrawer();
  }

  public ConfigCashDrawer Config { get; }

  public event DeviceState4.ChangeStateHandler ChangeState;

  public event ShowProgressEventHandler ShowProgress;

  #region IOutputDriver

  /// <summary>
  /// The drawer is ready when its port opens.
  /// </summary>
  public bool TestDevice(int situation = 0) => Port().IsOpen;

  public bool CheckPortIdentity(PortChangeEventArgs e) => Config.CommType == DrawerCommType.RS232 && Config.Port == e.COMPortNo;

  public void InitDriver()
  {
  }

  public InfoDevice GetDeviceInfo() => null;

  public void Dispose()
  {
    serialPort?.ClosePort(false);
    serialPort = null;
  }

  #endregion

  #region ICashDrawer

  public bool ExtOpenCashDrawer()
  {
    var sequence = GlobalGalviren.SplitToInt(Config.OpenDrawerSequence, ",", ";").Select(x => (byte)x).ToArray();
    if (sequence.Length == 0)
      return false;
    Port().Write(sequence, 0, sequence.Length);
    return true;
  }

  public bool ExtIsDrawerOpened()
  {
    var port = Port();
    port.DiscardInBuffer();
    port.Write(StateQuery, 0, StateQuery.Length);
    try
    {
      return (port.ReadByte() & 0x04) != 0;
    }
    catch (TimeoutException)
    {
      throw new global::Tools.MessageException(Properties.Resources.DrawerCommNotAnswer, TraceEventType.Error);
    }
  }

  #endregion

  #region ICash

  public bool OpenCashDrawer() => ExtOpenCashDrawer();

  public bool IsDrawerOpened() => ExtIsDrawerOpened();

  public bool TestPrinter() => true;

  public bool SendBill(Bill bill) => false;

  public bool XReport() => false;

  public DayReportInfo DayReport() => null;

  public MonthReportInfo MonthReport() => null;

  public int GetLastBillNo() => 0;

  public bool CopyLastBill() => false;

  public bool SetTime(DateTime dateTime) => false;

  public bool CopyLastDayReport() => false;

  public bool CopyLastMonthReport() => false;

  public bool PrintFreeText(string text) => false;

  public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop) => null;

  public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop) => null;

  public JournalStateInfo GetJournalMemoryState() => null;

  public void ExportJournalToExternDevice()
  {
  }

  public void PrintIntervalReport(IntervalReport report)
  {
  }

  public void AffirmCurrentInspectionRequest()
  {
  }

  public bool GetTestModeState() => false;

  #endregion

  /// <summary>
  /// The serial port, opened on first use and kept open until Dispose. Only RS232 runs on the desktop.
  /// </summary>
  private GalvirenSerialPort Port()
  {
    if (Config.CommType != DrawerCommType.RS232)
      throw new global::Tools.MessageException(Properties.Resources.ServiceCommunicationNotInitialized, TraceEventType.Error);
    serialPort ??= new GalvirenSerialPort("COM" + Config.Port, Config.Speed, (System.IO.Ports.Parity)Config.Parity, Config.DataBits, (System.IO.Ports.StopBits)Config.StopBits)
    {
      ReadTimeout = Config.ReadTimeout
    };
    serialPort.OpenPort();
    return serialPort;
  }
}
