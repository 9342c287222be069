using System;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using Galviren.Comm;
using UsbSerialPort = Galviren.Comm.UsbSerialPort.UsbSerialPort;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Tools;
using System.Dynamic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices.ComTypes;
using Galviren.Properties;

namespace Galviren.Devices.Efox
{
  internal class ElfpSerialPort
  {
    #region Definicie

    /// <summary>
    /// Raised by ReceiveFrameRS232 for read timeouts and checksum mismatches alike; Write catches
    /// only this type when it retries a receive by sending RR.
    /// </summary>
    [Serializable]
    public class FrameNotReceivedException : MessageException
    {
      public FrameNotReceivedException() { }

      public FrameNotReceivedException(string message) : base(message) {  }
      public FrameNotReceivedException(string message, System.Exception inner) : base(message, inner) { }
      protected FrameNotReceivedException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

      public FrameNotReceivedException(string message, TraceEventType type, Exception inner, params object[] customData) : base(message, type, inner, customData) { }
    }

    /// <summary>
    /// Signals a checksum mismatch; ReceiveFrameRS232 catches its own throw and rewraps it as
    /// FrameNotReceivedException, so this type does not reach Write directly.
    /// </summary>
    [Serializable]
    public class FrameCSCException : MessageException
    {
      public FrameCSCException() { }

      public FrameCSCException(string message) : base(message) { }
      public FrameCSCException(string message, System.Exception inner) : base(message, inner) { }
      protected FrameCSCException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

      public FrameCSCException(string message, TraceEventType type, Exception inner, params object[] customData) : base(message, type, inner, customData) { }
    }

    #endregion
    #region Premenne

    /// <summary>
    /// Created on demand by the TcpClient property and released by CloseTCP; code that must not
    /// create a client reads this field instead of the property.
    /// </summary>
    private System.Net.Sockets.TcpClient tcpClient;
    private NetworkStream stream;
    /// <summary>
    /// Created on demand by the SerialPort property; null means no port has been built yet, which
    /// DiscardInBuffer and IsOpen test without creating one.
    /// </summary>
    private GalvirenSerialPort serialPort;
    //Port je udaje oznacuje cislo comportu.
    private int? serialPortNumber;
    private UsbSerialPort usbSerialPort;

    private const int MaxDataLengthForIFrame = 251;

    #endregion
    #region Class Frame
    /// <summary>
    /// One link-layer frame with destination, source, control byte, optional payload and a two-byte
    /// check sequence; GetFrame turns it into bytes to send, and ReceiveFrameRS232 fills it from
    /// bytes read.
    /// </summary>
    private class Frame
    {
      private List<byte> fcs = null;
      /// <summary>
      /// Caches the decoded CTRL; once Type has been read, later changes to CTRL are not reflected.
      /// </summary>
      private FrameType? type = null;

      public int? STB { get; set; }
      public int? DST { get; set; }
      public int? SRC { get; set; }
      public int? CTRL { get; set; }
      public List<byte> DATA { get; set; }

      /// <summary>
      /// Set by ReceiveFrameRS232 to the raw bytes read for this frame, escape copies included.
      /// </summary>
      public List<int> ReadedData { get; set; }
      public FrameType Type
      {
        get
        {
          // The four U codes are matched whole. Otherwise bits 5–7 (Nr) are masked off and
          // compared with RNR and then RR, and finally the Ns and Nr bits are masked off and
          // compared with I. For CTRL 0x35, 0x35 & ~0xE0 = 0x15, so the frame is an RNR with Nr 1.
          // A null or unmatched CTRL throws MessageException.
          if (!type.HasValue)
          {
            if (!CTRL.HasValue)
              throw new MessageException("EFox neodpovedal správne.", System.Diagnostics.TraceEventType.Error, new MessageException("CTRL je null."));

            int x = CTRL.Value;
            if (x == (byte)FrameType.U_SNRM || x == (byte)FrameType.U_DISC || x == (byte)FrameType.U_UA || x == (byte)FrameType.U_FRMR && (byte)FrameType.U_FRMR == x)              
              type = (FrameType)x;
            else if ((~(int)FrameType.S_Nr_Mask & x) == (int)FrameType.S_RNR)
              type = FrameType.S_RNR;
            else if ((~(int)FrameType.S_Nr_Mask & x) == (int)FrameType.S_RR)
              type = FrameType.S_RR;
            else if ((~((int)FrameType.I_Ns_Mask | (int)FrameType.I_Nr_Mask) & x) == (int)FrameType.I)
              type = FrameType.I;

            if (!type.HasValue)
              throw new MessageException("EFox neodpovedal správne.", System.Diagnostics.TraceEventType.Error, new MessageException("CTRL je neznáme: " + x));
          }          
          return type.Value;
        }
      }

      /// <summary>
      /// Ns sits in bits 1–3 and Nr in bits 5–7. For CTRL 0x74, Type is I, I_Ns is (0x74 &amp;
      /// 0x0E) &gt;&gt; 1 = 2 and I_Nr is (0x74 &amp; 0xE0) &gt;&gt; 5 = 3. Each property returns 0
      /// for other frame types, and reading any of them throws when CTRL cannot be decoded.
      /// </summary>
      public int I_Ns { get { return Type == FrameType.I ? (CTRL.Value & (byte)FrameType.I_Ns_Mask) >> 1 : 0; } }
      public int I_Nr { get { return Type == FrameType.I ? (CTRL.Value & (byte)FrameType.I_Nr_Mask) >> 5 : 0; } }
      public int S_Nr { get { return Type == FrameType.S_RNR || Type == FrameType.S_RR ? (CTRL.Value & (byte)FrameType.S_Nr_Mask) >> 5 : 0; } }
      public int I_S_Nr { get { return Type == FrameType.I || Type == FrameType.S_RNR || Type == FrameType.S_RR ? (CTRL.Value & (byte)FrameType.I_Nr_Mask) >> 5 : 0; } }

      /// <summary>
      /// Computed from the frame fields on first read. ReceiveFrameRS232 sets it to the received
      /// bytes so that it can be compared with a fresh GetFCS.
      /// </summary>
      public List<byte> FCS
      {
        get
        {
          if (fcs == null)
            fcs = GetFCS();
          return fcs;
        }
        set { fcs = value; }
      }

      /// <summary>
      /// CRC-16 with polynomial 0x1021 and initial value zero, shifted most significant bit first,
      /// over the escaped address, control, length and data bytes without the start byte. The
      /// result comes back low byte first, so a register of 0x1234 gives 0x34, 0x12.
      /// </summary>
      public List<byte> GetFCS()
      {
        List<byte> buffer = GetFrame(forFCSCounting: true);

        ushort i, j;
        ushort crcReg = 0x0000;
        ushort flag;
        ushort CRC16 = 0x1021;

        for (i = 0; i < buffer.Count; i++)
        {
          flag = buffer[i];
          flag <<= 8;

          for (j = 0; j < 8; j++)
          {
            if (((crcReg ^ flag) & 0x8000) != 0)
              crcReg = (ushort)((crcReg << 1) ^ CRC16);
            else
              crcReg = (ushort)(crcReg << 1);

            flag <<= 1;
          }
        }
        return new List<byte>() { (byte)(crcReg % 256), (byte)(crcReg / 256) };
      }

      public List<byte> GetFrame()
      {
        return GetFrame(forFCSCounting: false);
      }

      /// <summary>
      /// Layout is [start] DST SRC CTRL [length data] FCS. The length byte is the payload size plus
      /// one, counted before escaping, so a 3-byte payload gets length 4. Missing fields default to
      /// destination 2, source 1 and control SNRM.
      /// </summary>
      private List<byte> GetFrame(bool forFCSCounting)
      {
        List<byte> buffer = new List<byte>();
        buffer.Add((byte)(DST ?? 2));
        buffer.Add((byte)(SRC ?? 1));
        buffer.Add((byte)(CTRL ?? (int)FrameType.U_SNRM));
        if (DATA != null)
        {
          buffer.Add((byte)(DATA.Count + 1));
          buffer.AddRange(DATA);
        }
        //zavedenie escape sekvencii pre znaky, ktore sa vyrusuju s povel a odpovedou
        for (int i = 0; i < buffer.Count; i++)
          if (buffer[i] == 0xAA)
          {
            // The copy goes in front of the 0xAA and the index skips past both, so each original
            // 0xAA becomes exactly two; 01 AA 02 becomes 01 AA AA 02.
            buffer.Insert(i, (byte)0xAA);
            i++;
          }

        // For checksum counting, the start byte and the checksum itself are left out, so the CRC
        // covers only the escaped body.
        if (!forFCSCounting)
        {
          // The checksum bytes are appended with escaping. The receiver reads one extra byte
          // after any checksum byte that equals 0xAA.
          buffer.Insert(0, (byte)(STB ?? (int)0xAA));
          foreach (byte b in FCS)
          {
            buffer.Add(b);
            if (b == 0xAA)
              buffer.Add(b);
          }
        }

        return buffer;
      }
    }
    #endregion

    #region Interne udaje
    /// <summary>
    /// Holds reply payload collected by the framed RS232 Write until ReadLine removes it line by
    /// line.
    /// </summary>
    private List<byte> inputBuffer = new List<byte>(); //Pomocny buffer pre novy typ komunikacie.

    /// <summary>
    /// Written as "ndm" when SNRM is sent or state is reset, and as "nrm" after a UA is handled in
    /// Write.
    /// </summary>
    private string sdm = "ndm";
    private string sds = "notready";
    /// <summary>
    /// Type of the last frame sent; the UA branch of Write checks it for DISC.
    /// </summary>
    private FrameType lastSendFrameType = FrameType.None;

    private byte nsl_received_by_device = 0;  //Cislo posledneho ramca, ktore prijalo zariadenie.
    private byte nrl_received_frames = 0;   //Cislo posledneho ramca, ktore islo od zariadenia a ktore prijmame.

    /// <summary>
    /// Makes Write begin with SNRM; ResetLocalState sets it again.
    /// </summary>
    private bool firstFrame = true;

    /// <summary>
    /// The frame that decides what the next pass of the Write loop sends; null also leads to a
    /// fresh SNRM.
    /// </summary>
    private Frame lastReceivedFrame = null;    
    #endregion

    public ElfpSerialPort(ConfigFPElcom config)
    {
      Config = config;
    }

    #region Action
    /// <summary>
    /// Text, logovací level
    /// </summary>
    internal Action<string, System.Diagnostics.TraceEventType> LogAction { get; set; }

    /// <summary>
    /// Verbose messages are dropped unless GlobalGalviren.IsDebugMode is on; all other messages go
    /// to LogAction when one is set.
    /// </summary>
    private void Log(string text, TraceEventType eventType = TraceEventType.Information)
    {
      if (!GlobalGalviren.IsDebugMode && eventType == TraceEventType.Verbose)
        return;
      LogAction?.Invoke(text, eventType);
    }
    #endregion

    #region Vlastnosti
    /// <summary>
    /// Timeout in milliseconds. The ReadTimeout setter also pushes it to the active transport, and
    /// AndroidUSB reads and writes pass it on each call.
    /// </summary>
    private int readTimeout = 5000;
    
    private TcpClient TcpClient
    {
      get
      {
        if (tcpClient == null)
        {
          // The field is assigned before ReadTimeout is set because that setter reads TcpClient
          // again for TCP/IP; the assignment keeps it from creating a second client. Stream = null
          // closes any stream left from an earlier client.
          tcpClient = new TcpClient();
          tcpClient.SendTimeout = 5000; 
          ReadTimeout = Config.DotReadTimeout;// 5000;
          Stream = null;
        }
        return tcpClient;
      }
      // Replacing the client also closes and clears the cached stream, so the next Stream read
      // asks the new client.
      set 
      { 
        tcpClient = value;
        Stream = null;
      }
    }    
    /// <summary>
    /// Obtained lazily from the client. GetStream needs a connected client, so a write before
    /// OpenTCP throws and lands in the reconnect branch of Write or SendFrame.
    /// </summary>
    private NetworkStream Stream
    {
      get
      {
        if (stream == null)
          stream = TcpClient.GetStream();
        return stream;
      }
      set
      {
        if (stream != null)
          stream.Close();
        stream = value;
      }
    }
    private GalvirenSerialPort SerialPort
    {
      get
      {
        if (serialPort == null)
        {
          // Assigned through the setter first, because the following lines read SerialPort again
          // and would otherwise create another port.
          SerialPort = new GalvirenSerialPort("COM" + SerialPortNumber, Config.Speed, Parity.None, 8, StopBits.One);
          // USB uses the configured timeout and LF as NewLine for ReadLine. The framed RS232 path
          // gets 500 ms per read, and ReceiveFrameRS232 turns a timeout into a lost frame.
          if (commType == ElfpConnType.USB)
          {
            ReadTimeout = Config.DotReadTimeout;// 5000;
            SerialPort.NewLine = "\n";
          }
          else
          {
            SerialPort.ReadTimeout = 500;
          }
          SerialPort.LogAction = Log;
          // The new port is opened once to drop stale input and is closed again whether or not
          // that succeeds, so callers open it afterwards. A failure here goes to the global
          // handler instead of propagating.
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
            SerialPort.ClosePort(false);
          }

        }
        return serialPort;
      }
      set
      {
        serialPort = value;
      }
    }
    /// <summary>
    /// Resolves the COM number used when the serial port is created; with PortAuto it throws
    /// MessageException when no matching port is listed.
    /// </summary>
    public int SerialPortNumber
    {
      get
      {
        if (Config.PortAuto)
        {
          if (serialPortNumber.HasValue)
            return serialPortNumber.Value;
          List<GalvirenSerialPort.SerialPortDTO> ports = GalvirenSerialPort.GetPortNamesFromWIN();
          if (ports == null)
            ports = new List<GalvirenSerialPort.SerialPortDTO>();
          // Takes the first listed port with a positive number whose friendly name, passed through
          // ToLowerOrEmpty, contains "efox". The number is cached, so the port list is read once.
          var efoxPort = ports.Where(x => x.PortNo > 0 && x.PortFriendlyName.ToLowerOrEmpty().Contains("efox")).FirstOrDefault();

          if (efoxPort != null)
          {
            serialPortNumber = efoxPort.PortNo;
            Log($"EFox nájdený na porte {efoxPort.PortName} ({efoxPort.PortFriendlyName})");
            return serialPortNumber.Value;
          }

          throw new MessageException("Fiskálny modul EFox nie je pripojený k počítaču.", TraceEventType.Error, false);
        }
        // Without PortAuto the configured number is used and the cached value is ignored.
        return Config.Port;
      }
      set
      {
        serialPortNumber = value;
      }
    }    
    /// <summary>
    /// Throws CommunicationException with code 991 when nothing has been assigned, so AndroidUSB
    /// use needs an assignment first.
    /// </summary>
    public UsbSerialPort UsbSerialPort
    {
      get
      { 
        if (usbSerialPort == null)
          throw new CommunicationException(Resources.UsbCommunicationNotInitialized, TraceEventType.Error) { ErrorCode = 991 };
        return usbSerialPort; 
      }
      set { usbSerialPort = value; }
    }
    private ElfpConnType commType
    {
      get { return Config.CommType; }
    }
    private ConfigFPElcom config = null;
    public ConfigFPElcom Config
    {
      get { return config; }
      set { config = value; }
    }

    private List<byte> InputBuffer
    {
      get { return inputBuffer; }
      set { inputBuffer = value; }
    }

    #endregion


    /// <summary>
    /// Puts link state back to its starting values, with both sequence counters at 0 and firstFrame
    /// true, so the next Write pass opens with SNRM. SendUFrame calls it for every DISC.
    /// </summary>
    private void ResetLocalState()
    {
      lastSendFrameType = FrameType.None;
      sdm = "ndm";
      sds = "notready";
      nsl_received_by_device = 0;
      nrl_received_frames = 0;
      firstFrame = true;
      lastReceivedFrame = null; 
    }

    #region Zapis
    /// <summary>
    /// Sends one command. TCP/IP, USB and AndroidUSB write the bytes as they are. RS232 runs the
    /// framed exchange below until the reply is complete, then moves the collected payload into
    /// InputBuffer for ReadLine.
    /// </summary>
    public void Write(byte[] buffer, int offset, int count)
    {

      if (commType == ElfpConnType.TCPIP) //Ak komunikuje cez tcpip, tak odosielame inak.
      {
        try
        {
          // A write that throws, or that leaves the socket disconnected, closes the client,
          // connects again and writes once more; a second failure propagates.
          Stream.Write(buffer.ToArray(), 0, count);
          if (!IsOpenTCP)
            throw new CommunicationException(Resources.FPro_CommNotConnection, TraceEventType.Error) { ErrorCode = 800 };
        }
        catch (Exception)
        {
          Log($"TCPIP: Stream closed, trying reconnect", TraceEventType.Verbose);
          CloseTCP();
          OpenTCP();
          Stream.Write(buffer.ToArray(), 0, count);
        }
        return;
      }

      if (commType == ElfpConnType.USB)
      {
        SerialPort.Write(buffer, offset, count);
        return;
      }
      if (commType == ElfpConnType.AndroidUSB)
      {
        UsbSerialPort.Write(buffer, ReadTimeout);
        return;
      }

      bool continueToReceive = false;
      List<byte> receivedDataFromReceiveResponse = new List<byte>();
      List<byte> sendData = buffer.ToList();
      int deviceIsNotReadyAndNotReturnDataAndTimeoutNotOut = 0;
      DateTime? whenFirstReceivedRnrOrEmptyResponse = null;
      int rrrnrCount = 0;
      int lastRrrnrCounter = 0;
      DateTime? whenFirstReceivedDevice = null;
      int countReceivedDevice = 0;
      do
      {
        // Each pass sends one frame chosen from the last received frame and then receives the
        // device's answer.
        if (firstFrame || lastReceivedFrame == null)
        {
          SendUFrame(FrameType.U_SNRM);
          firstFrame = false;
          sdm = "ndm";
          lastSendFrameType = FrameType.U_SNRM;
        }
        else if (lastReceivedFrame.Type == FrameType.U_FRMR)
        {
          // A frame reject restarts the link with SNRM.
          SendUFrame(FrameType.U_SNRM);
          sds = "notready";
          sdm = "ndm";
          lastSendFrameType = FrameType.U_SNRM;
        }
        else if (lastReceivedFrame.Type == FrameType.U_UA)
        {
          sds = "notready";
          if (lastSendFrameType == FrameType.U_DISC)
          {
            SendUFrame(FrameType.U_SNRM);
            lastSendFrameType = FrameType.U_SNRM;
          }
          else
          {
            // A UA that accepts the link zeroes both sequence counters. ResetLocalState also sets
            // firstFrame, so it is cleared again here to keep the next pass from repeating SNRM.
            ResetLocalState();
            firstFrame = false;
            sdm = "nrm";
            if (sds == "ready" && sendData.Count > 0)
            {
              lastSendFrameType = FrameType.I;
              SendIFrame(nsl_received_by_device, nrl_received_frames, sendData.Take(MaxDataLengthForIFrame).ToList());
            }
            else
            {
              lastSendFrameType = FrameType.S_RR;
              SendSFrame(FrameType.S_RR, nrl_received_frames);
            }
          }
        }
        else if (lastReceivedFrame.Type == FrameType.I ||
                 lastReceivedFrame.Type == FrameType.S_RR ||
                 lastReceivedFrame.Type == FrameType.S_RNR
        )
        {
          bool sendNext = true;
          if (lastReceivedFrame.Type == FrameType.I)
          {
            // Ns equal to the previous number marks a repeated frame, whose data is ignored; only
            // the expected Ns is appended. With nrl 0 the previous number is (byte)(0 - 1) % 8 =
            // 255 % 8 = 7, and a frame with Ns 0 is appended, after which nrl becomes 1.
            if (lastReceivedFrame.I_Ns != (byte)(nrl_received_frames - 1) % 8)
            {
              if (lastReceivedFrame.I_Ns == nrl_received_frames)
              {
                //Vraca pozadovane data                
                receivedDataFromReceiveResponse.AddRange(lastReceivedFrame.DATA);
                nrl_received_frames = (byte)((nrl_received_frames + 1) % 8);
              }
              else
              {
                sendNext = false;
                lastSendFrameType = FrameType.U_DISC;
                SendUFrame(FrameType.U_DISC);
              }
            }
          }
          else if (lastReceivedFrame.Type == FrameType.S_RR)
          {
            sds = "ready";
          }
          else if (lastReceivedFrame.Type == FrameType.S_RNR)
          {
            sds = "notready";
          }


          if (sendNext)
          {
            bool sendI = true;
            if (lastReceivedFrame.I_S_Nr == (nsl_received_by_device + 1) % 8)
            {
              nsl_received_by_device = (byte)((nsl_received_by_device + 1) % 8);

              sendData.RemoveRange(0, (sendData.Count > MaxDataLengthForIFrame ? MaxDataLengthForIFrame : sendData.Count));
              // After an acknowledgement the loop ends only if InputBuffer already holds bytes;
              // otherwise it keeps sending or polling.
              continueToReceive = InputBuffer.Count > 0;
            }
            else if (lastReceivedFrame.I_S_Nr == nsl_received_by_device)
            {
              // Nr equal to nsl acknowledges nothing new.
              deviceIsNotReadyAndNotReturnDataAndTimeoutNotOut++;
              // An LF in the collected payload means a reply line has arrived, which ends the
              // exchange.
              if (receivedDataFromReceiveResponse.Count > 0 && receivedDataFromReceiveResponse.IndexOf(0x0A) >= 0)
                continueToReceive = true;
              else if (sendData.Count > 0)
              {
                // With data still waiting, the counter rises twice per pass, so the third such
                // pass (2, 4, 6 > 5) drops the link with DISC.
                deviceIsNotReadyAndNotReturnDataAndTimeoutNotOut++;
                if (deviceIsNotReadyAndNotReturnDataAndTimeoutNotOut > 5)
                {
                  Log("deviceIsNotReadyAndBufferIsNotOut");
                  deviceIsNotReadyAndNotReturnDataAndTimeoutNotOut = 0;
                  sendI = false;
                  lastSendFrameType = FrameType.U_DISC;
                  SendUFrame(FrameType.U_DISC);
                }
              }
              else if (lastReceivedFrame.Type == FrameType.S_RNR)
              {
                // RNR answers are timed from the first one. The first RNR arriving more than 3
                // seconds later sends DISC and ends the exchange, unless the
                // EFoxRS232TestCycleSendAgain debug flag asks to resend the whole command. After
                // more than 15 such timeouts the exchange ends in either case.
                if (!whenFirstReceivedRnrOrEmptyResponse.HasValue)
                {
                  whenFirstReceivedRnrOrEmptyResponse = DateTime.Now;
                  rrrnrCount = 1;
                }
                else if ((DateTime.Now - whenFirstReceivedRnrOrEmptyResponse.Value).TotalSeconds > 3.0)
                {
                  Log("deviceIsNotReturnDataAndBufferIsOut_times:" + rrrnrCount);
                  whenFirstReceivedRnrOrEmptyResponse = null;
                  rrrnrCount = 0;
                  sendI = false;
                  lastSendFrameType = FrameType.U_DISC;
                  SendUFrame(FrameType.U_DISC);

                  lastRrrnrCounter++;
                  if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232TestCycleSendAgain"))
                    sendData = buffer.ToList();
                  else
                    continueToReceive = true;
                  if (lastRrrnrCounter > 15)
                    continueToReceive = true;
                }
                else
                  rrrnrCount++;
              }
              else
              {
                if (!whenFirstReceivedDevice.HasValue)
                {
                  whenFirstReceivedDevice = DateTime.Now;
                  countReceivedDevice = 1;
                }
                else if ((DateTime.Now - whenFirstReceivedDevice.Value).TotalSeconds > 10.0)
                {
                  Log("EFox pripojený, pripravuje odpoveď");
                  whenFirstReceivedDevice = null;
                  countReceivedDevice = 0;
                }
                else
                  countReceivedDevice++;
                if (countReceivedDevice > 4)
                  Thread.Sleep(20);
              }
            }
            else
            {
              // Any other Nr matches no frame sent, so the link is dropped.
              sendI = false;
              lastSendFrameType = FrameType.U_DISC;
              SendUFrame(FrameType.U_DISC);
            }

            if (sendI)
            {
              if (sds == "ready" && sendData.Count > 0)
              {
                lastSendFrameType = FrameType.I;
                SendIFrame(nsl_received_by_device, nrl_received_frames, sendData.Take(MaxDataLengthForIFrame).ToList());
              }
              else
              {
                lastSendFrameType = FrameType.S_RR;
                SendSFrame(FrameType.S_RR, nrl_received_frames);
              }
            }
          }
        }

        if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test"))
          Log($"type:{(lastReceivedFrame != null ? lastReceivedFrame.Type.ToString() : "")},received:{nrl_received_frames},received by device:{nsl_received_by_device}");

        //Prijmame ramec za predpokladu chybnosti.
        int tryCount = 0;
        Exception ex = null;
        // Up to four receive attempts. After each of the first three failures an RR with the
        // current Nr asks the device to answer again, and the fourth failure rethrows the first
        // exception.
        while (true)
        {
          try
          {
            lastReceivedFrame = ReceiveFrameRS232();            
          }
          catch (FrameNotReceivedException exc)
          {
            if (ex == null)
              ex = exc;
            tryCount++;
            if (tryCount > 3)
              throw ex;
            lastSendFrameType = FrameType.S_RR;
            SendSFrame(FrameType.S_RR, nrl_received_frames);
            continue;
          }
          break;
        };
      }
      while (!continueToReceive);

      // Reply payload reaches InputBuffer only after the whole exchange has ended.
      InputBuffer.AddRange(receivedDataFromReceiveResponse);
    }

    //Zaslanie ramcu U-typu.
    private void SendUFrame(FrameType type)
    {
      // U frames carry no payload and no sequence numbers; the destination comes from
      // Config.LinkedNo and the source defaults to 1 in GetFrame.
      Frame frame = new Frame()
      {
        DST = Config.LinkedNo,
        CTRL = (byte)type
      };

      // DISC resets local state before it goes out, so the next Write pass starts again with SNRM.
      if (type == FrameType.U_DISC)
        ResetLocalState();
      SendFrame(frame);
    }

    /// <summary>
    /// CTRL packs Nr into bits 5–7 and Ns into bits 1–3 over 0x10, so Ns 2 with Nr 3 gives 0x10 |
    /// 0x60 | 0x04 = 0x74. Both numbers must stay within 0..7 or they spill into other bits; the
    /// callers keep them modulo 8.
    /// </summary>
    private void SendIFrame(int Ns, int Nr, List<byte> data)
    {
      Frame frame = new Frame()
      {
        DST = Config.LinkedNo,
        CTRL = (byte)FrameType.I | (Nr << 5) | (Ns << 1),
        DATA = data
      };
      SendFrame(frame);
    }

    /// <summary>
    /// S frame control is the type code with Nr in bits 5–7: RR with Nr 3 is 0x11 | 0x60 = 0x71,
    /// which Frame.Type decodes back to S_RR.
    /// </summary>
    private void SendSFrame(FrameType type, int Nr)
    {
      Frame frame = new Frame()
      {
        DST = Config.LinkedNo,
        CTRL = (byte)type | (Nr << 5)        
      };
      SendFrame(frame);
    }

    /// <summary>
    /// Serialises the frame with start byte, escaping and checksum, and writes it to the active
    /// transport. TCP/IP reconnects once on failure as Write does, and USB and RS232 share the
    /// serial port write.
    /// </summary>
    private void SendFrame(Frame f)
    {
      var buffer = f.GetFrame();

      if (commType == ElfpConnType.TCPIP) //Ak komunikuje cez tcpip, tak odosielame inak.
      {
        try
        {
          Stream.Write(buffer.ToArray(), 0, buffer.Count);
          if (!IsOpenTCP)
            throw new CommunicationException(Resources.FPro_CommNotConnection, TraceEventType.Error) { ErrorCode = 800 };
        }
        catch (Exception)
        {
          Log($"TCPIP: Stream closed, trying reconnect", TraceEventType.Verbose);
          CloseTCP();
          OpenTCP();
          Stream.Write(buffer.ToArray(), 0, buffer.Count);
        }
        return;
      }

      if (commType == ElfpConnType.AndroidUSB) 
      {
        UsbSerialPort.Write(buffer.ToArray(), ReadTimeout);
        return;
      }
      if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test"))
        Log("WriteFrame: " + buffer.ToList().Select(x => $"{x.ToString("000")}({x:x2})({(x > 32 ? ((char)x).ToString() : "")})").ToList().Join(" "));

      SerialPort.Write(buffer.ToArray(), 0, buffer.Count);
    }
    #endregion
    #region Citanie
    /// <summary>
    /// Counts bytes skipped while searching for a frame start, added up over all reads. It is
    /// reported in the exceptions below and changes back only through its setter.
    /// </summary>
    public int DiscardedReceivedBytesCount { get; set; } = 0;

    //Prijimame ramec S/I-typu.
    private Frame ReceiveFrameRS232()
    {
      // Reads one frame byte by byte, undoing the sender's 0xAA doubling, then checks the
      // checksum. Timeouts and checksum failures leave as FrameNotReceivedException with the
      // discarded byte count; a control byte that Frame.Type cannot decode leaves as
      // MessageException.
      List<int> receivedBuffer;
      try
      {
        receivedBuffer = new List<int>();
        int rec01;
        int rec02;
        // Bytes are skipped until the pair 0xAA 0x01 appears; a 0xAA followed by anything else is
        // discarded together with that next byte.
        while (true)
        {
          rec01 = SerialPort.ReadByte();
          if (rec01 != 0xAA)
          {
            DiscardedReceivedBytesCount++;
            continue; //continue medzi prvymi znakmi;
          }
          rec02 = SerialPort.ReadByte();
          if (rec02 == 1)
            break;
          DiscardedReceivedBytesCount++;
        }
        receivedBuffer.Add(rec01);   //0xAA
        receivedBuffer.Add(rec02);   //0x01
        // SRC and CTRL follow. An escaped 0xAA in either position pulls one more byte, and CTRL is
        // taken as the last byte read so far.
        receivedBuffer.AddRange(SerialPort.ReadBytes(2));
        //Este kotrolujeme escape sekvenciu v prvych troch bytoch.
        if (receivedBuffer[2] == 0xAA)
          receivedBuffer.Add(SerialPort.ReadByte());
        if (receivedBuffer[3] == 0xAA)
          receivedBuffer.Add(SerialPort.ReadByte());

        Frame frame = new Frame
        {
          STB = receivedBuffer[0],
          DST = receivedBuffer[1],
          SRC = receivedBuffer[2],
          CTRL = receivedBuffer.Last()
        };

        //Prijmame data.
        if (frame.Type == FrameType.I)
        {
          // The length byte counts payload plus one, so count - 1 payload bytes follow, and each
          // 0xAA among them brings its escape copy, read inside the loop. For length 4, three
          // payload bytes are read, or four if one of them is 0xAA.
          receivedBuffer.Add(SerialPort.ReadByte());
          int count = receivedBuffer[receivedBuffer.Count - 1];
          if (count == 0xAA)
            receivedBuffer.Add(SerialPort.ReadByte());

          var ptBuffer = new List<int>();
          for (int k = 0; k < count - 1; k++)
          {
            int b = SerialPort.ReadByte();
            ptBuffer.Add(b);
            if (b == 0xAA)
              ptBuffer.Add(SerialPort.ReadByte());
          }
          frame.DATA = ptBuffer.Select(x => (byte)x).ToList();
          receivedBuffer.AddRange(ptBuffer);

          //kontrola escape sekvencie v data.
          if (frame.DATA.Contains(0xAA))
          {
            // Doubled 0xAA bytes are collapsed to one. The bytes read above include the escape
            // copies, because the length is taken before escaping on the sending side.
            var dataNoEsq = new List<byte>();
            for (int i = 0; i < frame.DATA.Count; i++)
            {
              dataNoEsq.Add(frame.DATA[i]);
              if (frame.DATA[i] == 0xAA)
                i++;
            }
            frame.DATA = dataNoEsq;
          }
        }

        //Prijmame FCS
        receivedBuffer.AddRange(SerialPort.ReadBytes(2));
        // If the first checksum byte is 0xAA, the second of the two bytes just read is its copy.
        // One more byte is then read and taken as the second checksum byte, which may itself be
        // escaped.
        int d01 = receivedBuffer[receivedBuffer.Count - 2];
        if (d01 == 0xAA)
          receivedBuffer.Add(SerialPort.ReadByte());
        int d02 = receivedBuffer.Last();
        if (d02 == 0xAA)
          receivedBuffer.Add(SerialPort.ReadByte());

        frame.FCS = new List<byte>() { (byte)d01, (byte)d02 };
        frame.ReadedData = receivedBuffer;

        // GetFCS recomputes over the decoded fields and escapes the payload again, so a match
        // shows the fields were read as they were sent.
        var fcs = frame.GetFCS();

        if (fcs[0] != frame.FCS[0] || fcs[1] != frame.FCS[1])
        {
          string message = "EFox neodpovedal správne. Kontrolná suma sa nezhoduje.";
          throw new FrameCSCException(message, type: System.Diagnostics.TraceEventType.Error, inner: new MessageException($"Kontrlná suma sa nezhoduje. Zo zariadenia prišlo {frame.FCS[0]} a {frame.FCS[1]} a malo by prísť {fcs[0]} a {fcs[1]}. Dáta: {receivedBuffer.Select(x => $"{x.ToString("000")}({x:x2})({(x > 32 ? ((char)x).ToString() : "")})").ToList().Join(" ")}"));
        }
        if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test"))
          Log("ReceiveFrame: " + receivedBuffer.Select(x => $"{x.ToString("000")}({x:x2})({(x > 32 ? ((char)x).ToString() : "")})").ToList().Join(" "));

        return frame;
      }
      catch (Galviren.Comm.GalvirenSerialPort.ReadBytesTimeoutException exct)
      {
        // Each failure is rewrapped so that the retry loop in Write, which catches only
        // FrameNotReceivedException, handles it.
        throw new FrameNotReceivedException(exct.Message, type: System.Diagnostics.TraceEventType.Error, inner: exct, customData: "Zahodenych bytov: " + DiscardedReceivedBytesCount);        
      }
      catch (FrameCSCException exc)
      {
        throw new FrameNotReceivedException(exc.Message, type: System.Diagnostics.TraceEventType.Error, inner: exc, customData: "Zahodenych bytov: " + DiscardedReceivedBytesCount);
      }
      catch (System.TimeoutException exc)
      {
        string message = "EFox neodpovedal do stanoveného času.";
        throw new FrameNotReceivedException(message, type: System.Diagnostics.TraceEventType.Error, inner: exc, customData: "Zahodenych bytov: " + DiscardedReceivedBytesCount);
      }
    }
    
    /// <summary>
    /// Returns the next reply line without its LF; how much is read and which code page decodes it
    /// depend on the transport.
    /// </summary>
    public string ReadLine()
    {
      byte LF = 0x0A;
      if (commType == ElfpConnType.TCPIP)
      {
        // Reads in chunks of 260 bytes while the stream reports more data, and stops at the first
        // LF found past position 0. The text before it is decoded with code page 1250, and bytes
        // after the LF in that chunk are not kept.
        byte[] rbuffer = new byte[260];
        List<byte> returnBuffer = new List<byte>();

        do
        {
          int c = Stream.Read(rbuffer, 0, rbuffer.Length);
          if (c > 0)
          {
            returnBuffer.AddRange(rbuffer.Take(c));
            int index = returnBuffer.IndexOf(LF);
            if (index > 0)
            {
              returnBuffer = returnBuffer.Take(index).ToList();
              break;
            }
          }
        }
        while (Stream.DataAvailable);
        return System.Text.Encoding.GetEncoding(1250).GetString(returnBuffer.ToArray(), 0, returnBuffer.Count);
      }
      if (commType == ElfpConnType.AndroidUSB)
      {
        byte[] rbuffer = new byte[1024];
        List<byte> returnBuffer = new List<byte>();
        // A single read of up to 1024 bytes with the stored timeout; the text before an LF past
        // position 0 is decoded with code page 852.
        int count = UsbSerialPort.Read(rbuffer, ReadTimeout);
        if (count > 0)
        {
          returnBuffer.AddRange(rbuffer.Take(count));
          int index = returnBuffer.IndexOf(LF);
          if (index > 0)
          {
            returnBuffer = returnBuffer.Take(index).ToList();
          }
        }
        return System.Text.Encoding.GetEncoding(852).GetString(returnBuffer.ToArray(), 0, returnBuffer.Count);
      }
      if (commType == ElfpConnType.USB) 
      {
        // Relies on NewLine having been set to LF when the port was created.
        return SerialPort.ReadLine();
      }
      // Returns null while no complete line has been collected. Otherwise the line and its LF are
      // removed: for buffered bytes 4F 4B 0A 41 it returns 4F 4B decoded with code page 1250 and
      // leaves 41 for the next call.
      if (!InputBuffer.Contains(LF))
        return null;
      var tb = InputBuffer.TakeWhile(x => x != LF).ToList();
      InputBuffer.RemoveRange(0, tb.Count + 1);
      return System.Text.Encoding.GetEncoding(1250).GetString(tb.ToArray());
    }
    #endregion

    #region Open, Close...
    /// <summary>
    /// Reading this creates a client when none exists, and that new client reports not connected.
    /// </summary>
    public bool IsOpenTCP
    {
      get
      {
        if (!TcpClient.Connected)
          return false;
        if (!TcpClient.Client.Connected)
          return false;
        return true;
      }
    }
    public void DiscardInBuffer()
    {
      // A port that was never created has nothing to discard; testing the field keeps the property
      // from creating and clearing a new port.
      if (serialPort == null)
        return;
      SerialPort.DiscardInBuffer();
      InputBuffer = new List<byte>();
    }

    /// <summary>
    /// Tato metóda sa použiva na opätovné otvorenie poru v prípade, ked je port na arduine otvorený.
    /// Je to smrder, ale je to trochu lepšia metóda ako otvortenie poru ako Open, kde sa restartovali zariadenia.
    /// </summary>
    public void Open()
    {
      // Opens the existing serial or Android USB connection and leaves InputBuffer untouched;
      // TCP/IP is connected only by OpenTCP.
      if (commType == ElfpConnType.USB || commType == ElfpConnType.RS232)
      {
        SerialPort.OpenPort();
        return;
      }
      if (commType == ElfpConnType.AndroidUSB)
      {
        UsbSerialPort.Open();
        return;
      }
    }

    public void OpenPort()
    {
      if (commType == ElfpConnType.USB || commType == ElfpConnType.RS232)
      {
        // Unlike Open, this also drops reply bytes still waiting in InputBuffer.
        InputBuffer = new List<byte>();
        SerialPort.OpenPort();
        return;
      }
      if (commType == ElfpConnType.AndroidUSB)
      {
        UsbSerialPort.Open();
        return;
      }
    }

    /// <summary>
    /// Each transport closes only its own connection. Serial and Android USB are skipped when not
    /// open, and TCP/IP always goes through CloseTCP.
    /// </summary>
    public void Close()
    {
      if (commType == ElfpConnType.TCPIP)
      {
        CloseTCP();
        return;
      }
      if (commType == ElfpConnType.AndroidUSB)
      {
        if (!IsOpen)
          return;
        else
          UsbSerialPort.Close();
        return;
      }
      if (!IsOpen)
        return;      
      else
        SerialPort.ClosePort(false);      
    }
    private void CloseTCP()
    {
      // The field is tested so that closing does not create a client. Setting the property to null
      // also closes the cached stream, so the next use starts from a new client.
      if (tcpClient != null)
      {
        TcpClient.Close();
        TcpClient = null;
        Log($"TCPIP: Comunication closed", TraceEventType.Verbose);
      }
      else
        Log($"TCPIP: Comunication object not exist", TraceEventType.Verbose);
    }

    /// <summary>
    /// TCP/IP always reports true here, while IsOpenTCP gives the socket state. The other checks
    /// test the fields first, so a missing port counts as closed instead of being created.
    /// </summary>
    public bool IsOpen
    {
      get
      {
        if (commType == ElfpConnType.TCPIP)
          return true;
        if (commType == ElfpConnType.AndroidUSB)
          return usbSerialPort != null && UsbSerialPort.IsOpen();
        return serialPort != null && SerialPort.IsOpen;
      }
    }

    /// <summary>
    /// The setter forwards the value to the current transport, creating the TCP client or the
    /// serial port if needed; for AndroidUSB the value is only stored and passed to each Read and
    /// Write.
    /// </summary>
    public int ReadTimeout
    {
      get { return readTimeout; }
      set
      {
        if (commType == ElfpConnType.TCPIP)
          TcpClient.ReceiveTimeout = value;
        else if (commType == ElfpConnType.USB)
          SerialPort.ReadTimeout = value;
        if (commType == ElfpConnType.RS232)
          SerialPort.ReadTimeout = value;
        readTimeout = value;
      }
    }

    /// <summary>
    /// Used only for the serial transports: opens the port, drops unread input and closes it again.
    /// </summary>
    private void ComClearButffer()
    {
      if (commType == ElfpConnType.TCPIP || commType == ElfpConnType.AndroidUSB)
        return;

      SerialPort.OpenPort();
      SerialPort.DiscardInBuffer();      
      SerialPort.ClosePort();
    }

    /// <summary>
    /// Validates the address and port (errors 700 and 701), then connects the lazily created
    /// client, retrying while the device refuses.
    /// </summary>
    public void OpenTCP()
    {
      if (string.IsNullOrEmpty(Config.IpAddress))
        throw new CommunicationException(Resources.FPro_CommNotIP, eventType: System.Diagnostics.TraceEventType.Error) { ErrorCode = 700 };
      if (Config.TcpPort <= 0)
        throw new CommunicationException(Resources.FPro_CommNotPort, eventType: System.Diagnostics.TraceEventType.Error) { ErrorCode = 701 };

      // isError turns true only after Connect returns and is checked after the loop; isOccupied
      // records that the last attempt was refused.
      bool isError = false;
      bool isOccupied = false;

      DateTime start = DateTime.Now;
      // Attempts repeat for at most 10 seconds counted from the first one.
      do
      {
        try
        {
          Log($"TCPIP: Connecting to {Config.IpAddress}:{Config.TcpPort}", TraceEventType.Verbose);
          TcpClient.Connect(Config.IpAddress, Config.TcpPort);
          Log($"TCPIP: Comunication IsConnected", TraceEventType.Verbose);
          isError = true;
          isOccupied = false;
        }
        catch (SocketException exs)
        {
          // Unknown host and timeout stop at once with error 702.
          if (exs.SocketErrorCode == SocketError.HostNotFound)
            throw new CommunicationException(string.Format(Resources.FPro_CommIPNotFound, Config.IpAddress, Config.TcpPort), eventType: System.Diagnostics.TraceEventType.Error) { ErrorCode = 702 };
          else if (exs.SocketErrorCode == SocketError.TimedOut)
            throw new CommunicationException(string.Format(Resources.FPro_CommCantConnect, Config.IpAddress, Config.TcpPort), eventType: System.Diagnostics.TraceEventType.Error) { ErrorCode = 702 };
          else if (exs.SocketErrorCode == SocketError.ConnectionRefused)
          {
            // A refused connection is taken as the device being busy. The method waits 500 ms and
            // tries again while the 10 seconds last; continue goes straight to the loop condition.
            isOccupied = true;
            Log(Resources.FPro_CommDeviceOccupied);
            Thread.Sleep(500);
            continue;
          }
          else if (exs.SocketErrorCode == SocketError.IsConnected)
          {
            //vsetko OK
          }
          else
          {
            throw;
          }
        }
        break;
      }
      while (start.AddSeconds(10) > DateTime.Now);
      // A connection still refused when time runs out gives 705; any other failure to connect
      // gives 702.
      if (isOccupied)
        throw new CommunicationException(Resources.FPro_CommDeviceOccupiedTimeout, eventType: System.Diagnostics.TraceEventType.Error) { ErrorCode = 705 };
      if (!isError)
        throw new CommunicationException(string.Format(Resources.FPro_CommCantConnect, Config.IpAddress, Config.TcpPort), eventType: System.Diagnostics.TraceEventType.Error) { ErrorCode = 702 };
    }
    #endregion Open, Close...
    private enum FrameType : int
    {
      None = 0,
      U_SNRM = 0x93,
      U_DISC = 0x53,
      U_UA = 0x73,
      U_FRMR = 0x97, //0b10010111
      S_RR = 0x11,
      S_RNR = 0x15,
      S_Nr_Mask = 0xE0,//0b11100000;
      I = 0x10,
      I_Ns_Mask = 0x0E,//0b00001110,
      I_Nr_Mask = 0xE0 //0b11100000,
    }
  }
}
