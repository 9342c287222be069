/*
 * Sends byte commands to an FT5000 device and reads its replies over either a TCP socket or a
 * serial port, chosen from Config.CommType each time it is checked. Text is encoded with the code
 * page from the printer config. Outgoing bytes can be collected between StartBuffer and SendBuffer
 * and written in one go. The TCP client, its stream and the serial port are built lazily by their
 * properties and shared by all methods; closing the TCP link drops both client and stream, so the
 * next access builds new ones. A failed TCP write closes, reconnects and writes once more.
 * ReceiveByte reads a fixed length, a length announced after an ACK, or data up to EXT, and turns
 * timeouts into a MessageException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Tools;

namespace Galviren.Classes.Device.FT5000
{
  /// <summary>
  /// Holds one connection to the device; all I/O and buffering state lives in the fields below and
  /// is shared by every method.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  internal class FT5000Comm
  {
    #region Variables

    private TcpClient      tcpClient;
    private NetworkStream  stream;
    private GalvirenSerialPort serialPort;

    private ConfigFT5000 config;
    /// <summary>
    /// When true, SendBytes appends to bufferToSend instead of writing; StartBuffer sets it and
    /// SendBuffer clears it.
    /// </summary>
    private bool         addToBuffer;

    /// <summary>
    /// Last timeout passed to ReadTimeout, in milliseconds; stays at 5000 until a client or port
    /// applies Config.ReadTimeout.
    /// </summary>
    private int                 readTimeout  = 5000;
    private List<byte>          bufferToSend = new List<byte>();
    private const               byte EXT                                       = 0x03;
    private const               byte ACK                                       = 0x06;
    private const               byte NAK                                       = 0x15;
    private System.Text.Encoding _encoding;
    #endregion

    #region Konštruktory

    public FT5000Comm(ConfigFT5000 config)
    {
      Config = config;
    }

    #endregion

    #region Properties

    internal TcpClient TcpClient
    {
      get
      {
        // The field is assigned before ReadTimeout is set, so the setter sees a non-null client
        // and applies Config.ReadTimeout to it; Stream = null closes any stream left from a
        // previous client.
        if (tcpClient == null)
        {
          tcpClient = new TcpClient();
          tcpClient.SendTimeout = 5000;
          ReadTimeout = Config.ReadTimeout;
          Stream = null;
        }
        return tcpClient;
      }
      set
      {
        // Setting a client, including null as CloseTCP does, also closes and drops the cached
        // stream, so the next Stream access asks the new client.
        tcpClient = value;
        Stream    = null;
      }
    }

    internal NetworkStream Stream
    {
      get
      {
        // GetStream works only on a connected client, so a first access before OpenTCP has run
        // throws; SendBytes relies on its catch block to connect in that case.
        if (stream == null)
        {
          stream = TcpClient.GetStream();
        }

        return stream;
      }
      set
      {
        // The old stream is closed before it is replaced; a new one gets Config.ReadTimeout.
        if (stream != null)
          stream.Close();
        stream = value;

        if (stream != null)
          stream.ReadTimeout = Config.ReadTimeout;
      }
    }

    private GalvirenSerialPort SerialPort
    {
      get
      {
        // The field is assigned before ReadTimeout and ComClearButffer run, because both go back
        // through this property; with the field already set they reuse this instance instead of
        // building another.
        if (serialPort == null)
        {
          serialPort = new GalvirenSerialPort("COM" + Config.Port, Config.Speed, Parity.None, 8)
          {
            Handshake  = Handshake.None,
            DtrEnable  = true,
            Encoding   = encoding
          };
          serialPort.SerialPort.WriteTimeout = 5000;

          ReadTimeout = Config.ReadTimeout;

          // The port is opened once to discard stale input; a failure is reported but does not
          // stop the getter, and the finally block closes the port in every case.
          try
          {
            ComClearButffer();
          }
          catch (Exception ex)
          {
            GlobalGalviren.HandleException(ex);
          }

          finally
          {
            serialPort.ClosePort(false);
          }
        }

        return serialPort;
      }
      set { serialPort = value; }
    }

    private FT5000ConnType commType => Config.CommType;

    public ConfigFT5000 Config
    {
      get { return config; }
      set { config = value; }
    }

    #endregion

    #region Funkcie

    private void ComClearButffer()
    {
      // The TCP transport has no input buffer to clear here.
      if (commType == FT5000ConnType.TCPIP)
        return;

      SerialPort.OpenPort();
      SerialPort.DiscardInBuffer();
      SerialPort.ClosePort();
    }

    public void Dispose()
    {
      tcpClient?.Dispose();
      stream?.Dispose();
    }

    #region Comunication
    public int ReadTimeout
    {
      get { return readTimeout; }
      set
      {
        // In TCP mode before any client exists, only the field is stored. The USB branch goes
        // through the SerialPort property, so it creates the port if needed.
        if (commType == FT5000ConnType.TCPIP && tcpClient != null)
        {
          tcpClient.ReceiveTimeout = value;
          if (stream != null)
            stream.ReadTimeout = value;
        }
        else if (commType == FT5000ConnType.USB)
        {
          SerialPort.ReadTimeout = value;
        }
        readTimeout = value;
      }
    }
    #endregion
    #region Zapisovanie údajov
    public void SendLine(string line)
    {
      // Text is encoded first, then a fixed six-byte tail is appended and the whole line goes out
      // in one write or one buffer append; SendNewLine sends the first four bytes of the same
      // tail.
      List<byte> data = ConvertToFMString(line);
      data.Add(0x5e);
      data.Add(0x43);
      data.Add(0x5e);
      data.Add(0x4C);
      data.Add(0x1B);
      data.Add(0x65);
      SendBytes(data);
    }

    public void SendBytes(string val)
    {
      List<byte> data = ConvertToFMString(val);
      SendBytes(data);
    }

    public void SendNewLine()
    {
      SendBytes(0x5e, 0x43, 0x5e, 0x4C);
    }

    public void SendBytes(params int[] data)
    {
      // Each int is cast to byte unchecked, keeping its low 8 bits: 0x15E becomes 0x5E.
      SendBytes(data.Select(i => (byte) i).ToList());
    }

    public void StartBuffer()
    {
      addToBuffer = true;
      bufferToSend.Clear();
    }

    public void SendBuffer()
    {
      // The flag is cleared before the call, so SendBytes writes the collected bytes instead of
      // appending them back to the list being sent.
      addToBuffer = false;
      SendBytes(bufferToSend);
      bufferToSend.Clear();
    }

    public void SendBytes(List<byte> sendData)
    {
      // While buffering, nothing is written and nothing is logged; the bytes wait for SendBuffer.
      if (addToBuffer)
      {
        bufferToSend.AddRange(sendData);
        return;
      }
      if (GlobalGalviren.IsDebugMode)
      {
        // The debug log shows the command as code page 1250 text; zero bytes are replaced by 48,
        // so the logged string carries no null characters.
        GlobalGalviren.ServerManager.LogAction(string.Format("Prikaz: {0}", System.Text.Encoding.GetEncoding(1250).GetString(sendData.Select(x => x == 0 ? (byte) 48 : x).ToArray())));
      }

      if (commType == FT5000ConnType.TCPIP)
      {
        try
        {
          // The connection check runs after the write; a dropped link found here throws code 800
          // and leads into the reconnect below.
          Stream.Write(sendData.ToArray(), 0, sendData.Count);
          if (!IsOpenTCP)
            throw new CommunicationException(Galviren.Properties.Resources.FPro_CommNotConnection, TraceEventType.Error){ErrorCode = 800};
        }
        catch (Exception ex)
        {
          if(GlobalGalviren.IsDebugMode)
          {
            GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Stream closed, trying reconnect"));
            GlobalGalviren.HandleException(ex, false, sendData);
          }
          // Recovery closes and rebuilds the client, connects again and repeats the write once; a
          // failure of this second write is not caught and reaches the caller. The first send on a
          // fresh client also takes this path, since Stream cannot be obtained before a connection
          // exists.
          CloseTCP();
          OpenTCP();
          if (GlobalGalviren.IsDebugMode)
          {
            GlobalGalviren.ServerManager.LogAction(string.Format("PrikazRetry: {0}", System.Text.Encoding.GetEncoding(1250).GetString(sendData.Select(x => x == 0 ? (byte)48 : x).ToArray())));
          }
          Stream.Write(sendData.ToArray(), 0, sendData.Count);
        }

      }
      else 
      {
        // Each serial write calls OpenPort and discards unread input first, so a following
        // ReceiveByte sees only the reply to this command.
        SerialPort.OpenPort();
        SerialPort.DiscardInBuffer();
       SerialPort.Write(sendData.ToArray(), 0, sendData.Count);
      }
    }
    #endregion
    #region Open/Close port for serial com

    public bool IsOpen
    {
      get
      {
        // TCP reports open whatever the socket state; the real TCP state is checked through
        // IsOpenTCP inside SendBytes.
        if (commType == FT5000ConnType.TCPIP)
          return true;
        else
          return SerialPort != null && SerialPort.IsOpen;
      }
    }

    public void Open()
    {
      if (commType == FT5000ConnType.USB)
        SerialPort.OpenPort();
    }

    public void Close()
    {
      if (commType == FT5000ConnType.TCPIP)
      {
        CloseTCP();
        return;
      }
      else if (!IsOpen)
        return;

      SerialPort.ClosePort(false);//close port
    }

    #endregion
    #region TCP

    private bool IsOpenTCP
    {
      get
      {
        // A client counts as open only when it is connected, its socket is writable right now and
        // has no pending error; both polls use a zero timeout, so the check does not block.
        if (!TcpClient.Connected)
          return false;
        // Detect if client disconnected
        if (TcpClient.Client.Connected)
        {
          // Detect if client disconnected
          if (TcpClient.Client.Poll(0, SelectMode.SelectWrite) && !TcpClient.Client.Poll(0, SelectMode.SelectError))
          {
            return true;
          }
        }
        return false;
      }
    }

    private void OpenTCP()
    {
      try
      {
        // A missing address or port throws code 700 or 701 before any socket work.
        if (string.IsNullOrEmpty(Config.IpAddress))
          throw new CommunicationException(Galviren.Properties.Resources.FPro_CommNotIP, TraceEventType.Error){ErrorCode = 700};
        if (Config.TcpPort <= 0)
          throw new CommunicationException(Galviren.Properties.Resources.FPro_CommNotPort, TraceEventType.Error){ErrorCode = 701};

        if (GlobalGalviren.IsDebugMode) { GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Connecting to {0}:{1}", Config.IpAddress, Config.TcpPort)); }
        TcpClient.Connect(Config.IpAddress, Config.TcpPort);

      }
      catch (SocketException sex)
      {
        // Host-not-found and timeout become code 702 with the address and port in the message. An
        // IsConnected error means the client is already connected, so it is swallowed. Any other
        // socket error is rethrown unchanged.
        if (sex.SocketErrorCode == SocketError.HostNotFound)
          throw new CommunicationException(string.Format(Galviren.Properties.Resources.FPro_CommIPNotFound, Config.IpAddress, Config.TcpPort), TraceEventType.Error){ErrorCode = 702};
        else if (sex.SocketErrorCode == SocketError.TimedOut)
          throw new CommunicationException(string.Format(Galviren.Properties.Resources.FPro_CommCantConnect, Config.IpAddress, Config.TcpPort), TraceEventType.Error){ErrorCode = 702};

        else if (sex.SocketErrorCode != SocketError.IsConnected)
          throw;
        else if (GlobalGalviren.IsDebugMode) 
          GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Comunication IsConnected"));
      }
    }

    /// <summary>
    /// Odpojenie od hardvéru
    /// </summary>
    private void CloseTCP()
    {
      // Checks the field rather than the property, so an absent client is not created just to be
      // closed; setting TcpClient to null also closes the stream and lets the next access build a
      // fresh client.
      if (tcpClient != null)
      {
        TcpClient.Close();
        TcpClient = null;
        if (GlobalGalviren.IsDebugMode)
        { GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Comunication closed")); }
      }
      else if (GlobalGalviren.IsDebugMode) {
        GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Comunication object not exist"));
      }
    }
    #endregion

    #endregion

    #region Prijimanie údajov
    /// <summary>
    /// Prečíta byty
    /// </summary>
    /// <DateTime>22.8.2018</DateTime>

    public byte[] ReceiveByte(int countByte, bool cropEXT = false, bool readAck = false)
    {
      // countByte sets the expected length. With readAck, the first byte must be ACK or NAK, and
      // after an ACK a non-zero countByte is replaced by a two-byte length sent by the device.
      // With cropEXT, reading stops at EXT, and EXT plus anything after it is dropped.
      string strr       = null;
      Stopwatch control = Stopwatch.StartNew();
      try
      {
        if (commType == FT5000ConnType.TCPIP)
        {
          if (!Stream.CanRead)
            throw new CommunicationException("TCPIP: Nie je možné čítať údaje.", TraceEventType.Error){ErrorCode = 900};

          try
          {
            if (readAck)
            {
              int data = Stream.ReadByte();
              // A NAK, or an ACK when no data is expected, returns a one-byte array without
              // reading further.
              if (data == NAK)
                return (new byte[] {NAK});
              else if (data == ACK)
              {
                if (countByte == 0)
                  return (new byte[] {ACK});
                else
                {
                  int c = Stream.ReadByte();
                  int i = Stream.ReadByte();

                  // The length is high byte first: bytes 0x01 and 0x2C give 1*256+44 = 300. A
                  // ReadByte result of -1 at end of stream makes the value negative, and the range
                  // check rejects it with code 901.
                  int cnt = c * 256 + i;
                  if (cnt < 1 || cnt > 65536)
                    throw new CommunicationException(Galviren.Properties.Resources.FPro_CommLenght, TraceEventType.Error){ErrorCode = 901};
                  countByte = cnt;
                }
              }
              else
                throw new CommunicationException("Zariadenie odpovedalo nesprávnou hodnotou.", TraceEventType.Error){ErrorCode = 905};
            }
            byte[] bytes_recived  = new byte[countByte];
            // Reading repeats until countByte bytes arrive, or with cropEXT until 0x03 (EXT) is
            // received; a closed connection ends the read with an exception.
            int    bytes_recieved = 0;
            while (bytes_recieved < countByte)
            {
              int n = Stream.Read(bytes_recived, bytes_recieved, countByte - bytes_recieved);
              if (n <= 0)
                throw new System.IO.EndOfStreamException();
              bytes_recieved += n;
              if (cropEXT && Array.IndexOf(bytes_recived, EXT, bytes_recieved - n, n) >= 0)
                break;
            }

            if (cropEXT)
            {
              // Keeps only the bytes before the first EXT, so the terminator and anything after
              // it, including unfilled zero slots, are dropped; without an EXT the whole array is
              // kept.
              bytes_recived  = bytes_recived.TakeWhile(x => x != 0x03).ToArray();
              bytes_recieved = bytes_recived.Length;
            }
            if (GlobalGalviren.IsDebugMode)
            {
              strr = System.Text.Encoding.GetEncoding(1250).GetString(bytes_recived.Take(bytes_recieved).Select(x => x == 0 ? (byte) 48 : x).ToArray());
            }

            return bytes_recived;

          }
         catch(Exception)
          {
            throw;
          }

        }
        else 
        {
          if (readAck)
          {
            int data = SerialPort.ReadByte();
            if (data == NAK)
              return (new byte[] {NAK});
            else if (data == ACK)
            {
              if (countByte == 0)
                return (new byte[] {ACK});
              else
              {
                int c = SerialPort.ReadByte();
                int i = SerialPort.ReadByte();

                int cnt = c * 256 + i;
                if (cnt < 1 || cnt > 65536)
                  throw new CommunicationException(Galviren.Properties.Resources.FPro_CommLenght, TraceEventType.Error){ErrorCode = 901};
                countByte = cnt;
              }
            }
            else
              throw new CommunicationException("Zariadenie odpovedalo nesprávnou hodnotou.", TraceEventType.Error){ErrorCode = 905};
          }
          if (cropEXT)
          {
            // Serial replies with cropEXT are read up to EXT by the port wrapper and have no fixed
            // length.
            List<byte> dataToEXT = SerialPort.ReadTo(0x03);
            if (GlobalGalviren.IsDebugMode)
            {
              strr = System.Text.Encoding.GetEncoding(1250).GetString(dataToEXT.Select(x => x == 0 ? (byte)48 : x).ToArray());
            }
            return dataToEXT.ToArray();
          }
          byte[] data1 = SerialPort.ReadBytes(countByte).Select(b => (byte)b).ToArray();
          int   cnt1  = data1.Length;
          if (GlobalGalviren.IsDebugMode)
          {
            strr = System.Text.Encoding.GetEncoding(1250).GetString(data1.Take(cnt1).Select(x => x == 0 ? (byte)48 : x).ToArray());
          }
          return data1;
        }
      }
      catch (TimeoutException ex)
      {
        // Read timeouts from either transport become a MessageException with the no-answer text,
        // and the original exception is passed along with it.
        throw new MessageException(Galviren.Properties.Resources.FPro_CommNotAnswer, TraceEventType.Error, ex);
      }
      finally
      {
        control.Stop();
        // In debug mode this is logged on every exit, including errors; strr stays null, and is
        // logged as empty, when nothing was decoded, for example for an ACK or NAK reply.
        if (GlobalGalviren.IsDebugMode)
        { GlobalGalviren.ServerManager.LogAction($"Čakanie na odpoveď: {control.Elapsed.TotalMilliseconds}ms, odpoveď: \'{ strr ?? "" }\'"); }
      }
    }
    #endregion

    #region Pomocné funkcie

    internal void ClearButffer()
    {
      // Drops the buffered bytes without ending buffering mode.
      bufferToSend.Clear();
    }

    System.Text.Encoding encoding
    {
      // The code page is read from the printer config on first use and cached; the serial port is
      // built with this same encoding.
      get { return _encoding ?? (_encoding = System.Text.Encoding.GetEncoding(Config.PrinterConfig.TextConvertCodePage)); }
      set { _encoding = value; }
    }

    internal List<byte> ConvertToFMString(string text)
    {
      // Null or empty text yields an empty list, so SendLine then sends only its tail.
      if(string.IsNullOrEmpty(text))
        return new List<byte>();

      return encoding.GetBytes(text).ToList();
    }
    #endregion
  }
}
