using Galviren.Comm;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Tools;

namespace Galviren.Devices.FT5000
{
    /// <summary>
    /// Sends byte commands to a device and reads its replies over TCP or a serial port. Each call
    /// picks the transport from Config.CommType. The TCP client, its stream and the serial port are
    /// each built lazily on first access to their property.
    /// </summary>
    [ComVisible(false)]
    class FT5000Comm
    {        
        /// <summary>
        /// Read through the TcpClient property, which rebuilds the client after CloseTCP sets it to
        /// null.
        /// </summary>
        private TcpClient tcpClient;
        private NetworkStream stream;
        /// <summary>
        /// Created on first access to SerialPort and reused after that; the port is opened and
        /// closed around each use.
        /// </summary>
        private GalvirenSerialPort serialPort;
        private ConfigFT5000 config;
        /// <summary>
        /// A reply ends at this byte when ReceiveByte is called with cropEXT.
        /// </summary>
        private const byte EXT = 3;
        /// <summary>
        /// When readAck is set, this byte as the first reply byte means accepted; two length bytes
        /// follow.
        /// </summary>
        private const byte ACK = 6;
        /// <summary>
        /// When readAck is set, this byte as the first reply byte means rejected; ReceiveByte
        /// returns it alone.
        /// </summary>
        private const byte NAK = 21;
        /// <summary>
        /// Holds 5000 until the ReadTimeout setter runs, which happens the first time the client or
        /// port is created.
        /// </summary>
        private int readTimeout = 5000;

        public FT5000Comm(ConfigFT5000 config)
        {
            this.Config = config;
        }
        
        #region Socket Method
        internal TcpClient TcpClient
        {
            get
            {
                // A new client is not connected yet. OpenTCP connects it, usually from the
                // reconnect path in SendBytes.
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient();
                    tcpClient.SendTimeout = 5000;
                    // tcpClient is already assigned at this point, so the ReadTimeout setter
                    // applies the timeout to this new client.
                    ReadTimeout = Config.ReadTimeout;

                    // Closes any stream left from an earlier client, so Stream builds a new one
                    // from this client.
                    Stream = null;
                }
                return tcpClient;
            }
            set
            {
                tcpClient = value;
                // Setting the client always drops the cached stream, so a stream never outlives
                // the client it came from.
                Stream = null;
            }
        }

        internal NetworkStream Stream
        {
            get
            {
                if (stream == null)
                {
                    // GetStream throws InvalidOperationException if the client is not connected.
                    // In SendBytes that exception reaches the catch block, which connects and
                    // resends.
                    stream = TcpClient.GetStream();
                }
                return stream;
            }
            set
            {
                // Any stream being replaced is closed before the new value is stored.
                if (stream != null)
                    stream.Close();
                stream = value;
                if (stream != null)
                {
                    stream.ReadTimeout = Config.ReadTimeout;
                }
            }
        }

        private GalvirenSerialPort SerialPort
        {
            get
            {
                if (serialPort == null)
                {
                    // The port name is built from the configured number; for example, Port 3 gives
                    // "COM3".
                    serialPort = new GalvirenSerialPort("COM" + Config.Port, Config.Speed,  Parity.None, 8);
                    serialPort.Handshake = Handshake.None;
                    serialPort.DtrEnable = true;
                    serialPort.SerialPort.WriteTimeout = 5000;
                    // serialPort is already assigned here, so the USB branch of the ReadTimeout
                    // setter reuses this instance and does not recurse into creation.
                    ReadTimeout = Config.ReadTimeout;
                    try
                    {
                        // Clears input left over in the port when it is first created. A failure
                        // here is only reported, so creating the property still succeeds.
                        ComClearButffer();
                    }
                    catch (Exception ex)
                    {
                        GlobalGalviren.HandleException(ex, false);
                    }
                    finally
                    {
                        // Always runs, so the new port is handed back closed whether or not the
                        // clear worked.
                        serialPort.ClosePort(false);
                    }
                }
                return serialPort;
            }
            set
            {
                serialPort = value;
            }
        }

        private FT5000ConnType commType
        {
            get
            {
                return Config.CommType;
            }
        }

        public ConfigFT5000 Config
        {
            get { return config; }
            set { config = value; }
        }

        private void ComClearButffer()
        {
            // TCP has no input buffer to discard, so only serial connections do any work here.
            if (commType == FT5000ConnType.TCPIP)
            {
                return;
            }
            else
            {

                // Opens the port, drops any bytes already received, then closes it again.
                SerialPort.OpenPort();
                SerialPort.DiscardInBuffer();
                SerialPort.ClosePort();

            }
        }

        /// <summary>
        /// Releases only objects that already exist; it does not create a client or stream just to
        /// dispose of it.
        /// </summary>
        public void Dispose()
        {
            if (tcpClient != null)
                tcpClient.Dispose();

            if (stream != null)
                stream.Dispose();
        }
        #endregion Socket Method

        public int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            // Applies the timeout to the active transport and stores it. Under TCP with no client
            // yet, the value is only stored.
            set
            {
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

        /// <summary>
        /// Sends the encoded text followed by a fixed six-byte trailer. With null or empty text,
        /// only the trailer is sent.
        /// </summary>
        public void SendLine(string line)
        {
            // Text is encoded with the printer code page from the config, not with code page 1250,
            // which is used only for the debug log.
            List<byte> data = ConvertToFMString(line);
            data.Add(94);   //^
            data.Add(67);   //C
            data.Add(94);   //^
            data.Add(76);   //L
            data.Add(27);   //ESC
            data.Add(101);  //e
            SendBytes(data);
        }

        public void SendBytes(string val)
        {
            var data = ConvertToFMString(val);

            SendBytes(data);
        }

        public void SendNewLine()
        {
            SendBytes(94,67,94, 76);
        }

        public void SendBytes(params int[] data)
        {
            // Each int is truncated to its low byte by the cast; for example, 300 becomes 44.
            SendBytes(data.Select(i => (byte)i).ToList());

        }

        /// <summary>
        /// While true, SendBytes appends to bufferToSend instead of writing, so several commands
        /// can go out as one write.
        /// </summary>
        private bool addToBuffer;
        private List<byte> bufferToSend = new List<byte>();

        /// <summary>
        /// Starts collecting and drops anything collected earlier.
        /// </summary>
        public void StartBuffer()
        {
            this.addToBuffer = true;
            this.bufferToSend.Clear();
        }

        public void SendBuffer()
        {
            // The flag is cleared before sending. Otherwise SendBytes would append the buffer to
            // itself instead of writing it.
            this.addToBuffer = false;

            SendBytes(this.bufferToSend);

            this.bufferToSend.Clear();
        }

        public void SendBytes(List<byte> sendData)
        {
            // In buffering mode nothing reaches the device until SendBuffer.
            if (this.addToBuffer)
            {
                this.bufferToSend.AddRange(sendData);
                return;
            }

            if (GlobalGalviren.IsDebugMode)
                GlobalGalviren.ServerManager.LogAction($"Prikaz: {Encoding.GetEncoding(1250).GetString(sendData.Select(x => (x == 0 ? (byte)48 : x)).ToArray())}");

            if (commType == FT5000ConnType.TCPIP)
            {
                try
                {
                    Stream.Write(sendData.ToArray(), 0, sendData.Count);
                    // The state is checked after the write. If the connection has dropped, the
                    // exception thrown here is caught just below, which reconnects and resends.
                    if (!IsOpenTCP)
                    {
                        var ex = new CommunicationException(Properties.Resources.FPro_CommNotConnection, System.Diagnostics.TraceEventType.Error);
                        ex.ErrorCode = 800;
                        throw ex;
                    }
                }
                catch (Exception ex)
                {                    
                    // Exceptions are logged only in debug mode. The reconnect below runs in every
                    // case.
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Stream closed, trying reconnect");
                        GlobalGalviren.HandleException(ex, false, sendData);
                    }
                    //ak je problem s connetom, tak pokus o znovunavazanie spojenia
                    
                    CloseTCP();
                    // OpenTCP runs on the fresh client that CloseTCP left behind; its validation
                    // or connect errors reach the caller.
                    OpenTCP();
                    if (GlobalGalviren.IsDebugMode)
                        GlobalGalviren.ServerManager.LogAction($"PrikazRetry: {Encoding.GetEncoding(1250).GetString(sendData.Select(x => (x == 0 ? (byte)48 : x)).ToArray())}");
                    // This resend is outside the try, so a second failure goes to the caller
                    // instead of retrying again.
                    Stream.Write(sendData.ToArray(), 0, sendData.Count);
                }
            }
            else
            {
                // The serial port is opened on each send, and waiting input is discarded so older
                // bytes are not read as the reply to this command.
                SerialPort.OpenPort();
                SerialPort.DiscardInBuffer();
                SerialPort.Write(sendData.ToArray(), 0, sendData.Count);
            }
        }

        public bool IsOpen {
            get {
                // Under TCP this is always true; the live connection is checked inside SendBytes
                // instead.
                if (commType == FT5000ConnType.TCPIP)
                {
                    return true;
                }
                else
                {
                    return SerialPort != null && SerialPort.IsOpen;
                }
            }            
        }

        public void Open()
        {
            if (commType == FT5000ConnType.USB)
            {
                SerialPort.OpenPort();
            }
        }

        public void Close()
        {
            // Turns off buffering so later sends go straight out. Collected bytes stay in
            // bufferToSend until StartBuffer or ClearButffer empties them.
            this.addToBuffer = false;

            if (commType == FT5000ConnType.TCPIP)
            {                
                // Under TCP, closing always drops the client, so the next send reconnects.
                CloseTCP();
                return;
            }

            if (!IsOpen)
                return;

            SerialPort.ClosePort(false);
        }

        /// <summary>
        /// True only when both the client and its socket report connected, the socket is writable
        /// and it has no pending error. Each Poll uses a zero timeout, so this check never blocks.
        /// </summary>
        private bool IsOpenTCP
        {
            get
            {
                if (!TcpClient.Connected)
                    return false;

                if (!TcpClient.Client.Connected)
                    return false;

                if (TcpClient.Client.Poll(0, SelectMode.SelectWrite) && !(TcpClient.Client.Poll(0, SelectMode.SelectError)))
                    return true;                

                return false;
            }
        }

        private void OpenTCP()
        {
            try
            {
                // Validation errors use codes 700 for a missing address and 701 for a port of zero
                // or less.
                if (string.IsNullOrEmpty(Config.IpAddress))
                {
                    var ex = new CommunicationException(Properties.Resources.FPro_CommNotIP, System.Diagnostics.TraceEventType.Error);
                    ex.ErrorCode = 700;
                    throw ex;
                }

                if (Config.TcpPort <= 0)
                {
                    var ex = new CommunicationException(Properties.Resources.FPro_CommNotPort, System.Diagnostics.TraceEventType.Error);
                    ex.ErrorCode = 701;
                    throw ex;
                }

                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Connecting to {Config.IpAddress}:{Config.TcpPort}");

                TcpClient.Connect(Config.IpAddress, Config.TcpPort);

            }
            catch (SocketException ex)
            {               
                // Both an unknown host and a timeout map to code 702 with different messages;
                // other socket errors are rethrown unchanged.
                if (ex.SocketErrorCode == SocketError.HostNotFound)
                {
                    var e = new CommunicationException(string.Format(Properties.Resources.FPro_CommIPNotFound, Config.IpAddress, Config.TcpPort), System.Diagnostics.TraceEventType.Error);
                    e.ErrorCode = 702;
                    throw e;
                }
                else if (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    var e = new CommunicationException(string.Format(Properties.Resources.FPro_CommCantConnect, Config.IpAddress, Config.TcpPort), System.Diagnostics.TraceEventType.Error);
                    e.ErrorCode = 702;
                    throw e;
                }
                else if (ex.SocketErrorCode == SocketError.IsConnected)
                {
                    if (GlobalGalviren.IsDebugMode)
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication IsConnected");
                }
                else
                {
                    throw;
                }
            }

        }

        private void CloseTCP()
        {
            // The field is tested so that no client is created just to be closed.
            if (tcpClient != null)
            {
                TcpClient.Close();
                // Through the setter, this also closes and drops the stream, and the next
                // TcpClient access builds a new client.
                TcpClient = null;
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication closed");
            }
            else if (GlobalGalviren.IsDebugMode)
                GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication object not exist");
        }

        /// <summary>
        /// Reads a reply of countByte bytes. cropEXT stops at the EXT byte, and readAck first reads
        /// a status byte and, after ACK, a two-byte length that replaces countByte. A read timeout
        /// becomes a MessageException.
        /// </summary>
        public byte[] ReceiveByte(int countByte, bool cropEXT = false, bool readAck = false)
        {
            string strdebug = null;
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                if (commType == FT5000ConnType.TCPIP)
                {
                    
                    // Error code 900 marks a stream that cannot be read.
                    if (!Stream.CanRead)
                    {
                        var exp = new CommunicationException($"TCPIP: Nie je možné čítať údaje.", System.Diagnostics.TraceEventType.Error);
                        exp.ErrorCode = 900;
                        throw exp;
                    }

                    try
                    {
                        if (readAck)
                        {
                            var bAck = Stream.ReadByte();
                            if (bAck == NAK)
                            {
                                // A NAK reply is returned alone, and no length or data is read.
                                return new[] { NAK };
                            }
                            if (bAck == ACK)
                            {
                                // A countByte of 0 means only the acknowledgement is expected.
                                if (countByte == 0)
                                {
                                    return new[] { ACK };
                                }

                                var bCountByte1 = Stream.ReadByte();
                                var bCountByte2 = Stream.ReadByte();
                                // The length is big-endian; for example, bytes 1 and 44 give
                                // 1*256+44 = 300. ReadByte returns -1 at end of stream, so a
                                // closed connection gives a negative length and fails the check
                                // below with code 901.
                                var newCountByte = bCountByte1 * 256 + bCountByte2;
                                if (newCountByte < 1 || newCountByte > 65536)
                                {
                                    var exp = new CommunicationException(Properties.Resources.FPro_CommLenght, System.Diagnostics.TraceEventType.Error);
                                    exp.ErrorCode = 901;
                                    throw exp;
                                }

                                countByte = newCountByte;
                            }
                            else
                            {
                                var exp = new CommunicationException($"Zariadenie odpovedalo nesprávnou hodnotou.", System.Diagnostics.TraceEventType.Error);
                                exp.ErrorCode = 905;
                                throw exp;
                            }
                        }

                        var buffer = new Byte[countByte];
                        var data = 0;
                        // Reads in chunks until countByte bytes arrive, the stream returns
                        // nothing, or, with cropEXT, the latest chunk contains EXT.
                        while (data < countByte)
                        {
                            var read = Stream.Read(buffer, data, countByte - data);
                            if (read <= 0)
                                break;
                            data += read;
                            // Only the newly read chunk is searched, so earlier bytes are not
                            // scanned again.
                            if (cropEXT && Array.IndexOf(buffer, EXT, data - read, read) >= 0)
                                break;
                        }

                        if (cropEXT)
                        {
                            // Cuts the reply at the first EXT and drops it; for example,
                            // 'A','B',EXT gives 'A','B'.
                            buffer = buffer.TakeWhile(x => x != EXT).ToArray();
                            data = buffer.Length;
                        }

                        if (GlobalGalviren.IsDebugMode)
                            strdebug = Encoding.GetEncoding(1250).GetString(buffer.Take(data).Select(x => (x == 0 ? (byte)48 : x)).ToArray());

                        return buffer;
                    }
                    catch (Exception)
                    {                        
                        throw;
                    }
                }
                else
                {   
                    if (readAck)
                    {
                        // The serial branch follows the same acknowledgement and length rules as
                        // the TCP branch above.
                        var bAck = SerialPort.ReadByte();
                        if (bAck == NAK)
                        {
                            return new[] { NAK };
                        }
                        if (bAck == ACK)
                        {
                            if (countByte == 0)
                            {
                                return new[] { ACK };
                            }

                            var bCountByte1 = SerialPort.ReadByte();
                            var bCountByte2 = SerialPort.ReadByte();
                            var newCountByte = bCountByte1 * 256 + bCountByte2;
                            if (newCountByte < 1 || newCountByte > 65536)
                            {
                                var exp = new CommunicationException(Properties.Resources.FPro_CommLenght, System.Diagnostics.TraceEventType.Error);
                                exp.ErrorCode = 901;
                                throw exp;
                            }

                            countByte = newCountByte;
                        }
                        else
                        {
                            var exp = new CommunicationException($"Zariadenie odpovedalo nesprávnou hodnotou.", System.Diagnostics.TraceEventType.Error);
                            exp.ErrorCode = 905;
                            throw exp;
                        }
                    }

                    if (cropEXT)
                    {
                        // With cropEXT, countByte is ignored and the port wrapper reads up to the
                        // EXT byte.
                        var buffer = SerialPort.ReadTo(EXT);

                        if (GlobalGalviren.IsDebugMode)
                            strdebug = Encoding.GetEncoding(1250).GetString(buffer.Select(x => (x == 0 ? (byte)48 : x)).ToArray());

                        return buffer.ToArray();
                    }
                    else
                    {
                        // Each value read from the port is cast down to a byte.
                        byte[] buffer = SerialPort.ReadBytes(countByte).Select(b => (byte)b).ToArray();

                        var retVal = buffer.Length;
                        if (GlobalGalviren.IsDebugMode)
                            strdebug = Encoding.GetEncoding(1250).GetString(buffer.Take(retVal).Select(x => (x == 0 ? (byte)48 : x)).ToArray());

                        return buffer;
                    }
                }

            }
            catch (TimeoutException ex)
            {
                throw new MessageException(Properties.Resources.FPro_CommNotAnswer, System.Diagnostics.TraceEventType.Error, ex);
            }
            finally
            {
                stopWatch.Stop();
                // The time and the decoded reply are logged whether the read succeeds, returns
                // early or throws. strdebug stays null on error and is logged as empty.
                if (GlobalGalviren.IsDebugMode)
                    GlobalGalviren.ServerManager.LogAction($"Čakanie na odpoveď: {stopWatch.Elapsed.TotalMilliseconds}ms, odpoveď: '{(strdebug != null ? strdebug : "")}'");
            }
        }

        /// <summary>
        /// Empties only the buffer of collected sends; the buffering flag is not changed.
        /// </summary>
        internal void ClearButffer()
        {
            bufferToSend.Clear();
        }

        #region convert
        private Encoding _encoding;


        private Encoding encoding
        {
            get
            {
                if (_encoding == null)
                {
                    // The code page is read from the config once and cached, so later changes to
                    // the config do not affect text already being encoded.
                    _encoding = Encoding.GetEncoding(Config.PrinterConfig.TextConvertCodePage);
                }
                return _encoding;
            }
            set { _encoding = value; }
        }

        internal List<byte> ConvertToFMString(string text)
        {
            // Null and empty text both give an empty list, which the send methods accept.
            if (string.IsNullOrEmpty(text))
                return new List<byte>();

            return encoding.GetBytes(text).ToList();
        }

        #endregion
    }
}
