/*
 * Frames commands for a payment terminal and reads its replies, picking TCP or serial transport on
 * each call from Config.CommunicationType. SendPacket builds STX, payload, ETX and an XOR checksum
 * and hands the frame to SendData. ReceiveData answers ENQ with ACK and returns either a bare ACK
 * or NAK as one character or the checked text between STX and ETX. ReadBool, CheckOK and
 * ReceivePars turn status bytes other than ACK into exceptions through ThrowEx. The TcpClient, its
 * stream and the serial port are built lazily and shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Galviren.Classes.Device.IceLink.ViewModel;
using Tools;
using Tools.Types;

namespace Galviren.Classes.Device.PayTermEcr
{
    /// <summary>
    /// Komunikácia s platobným terminálom
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class PayTermEcrComm
    {
        /// <summary>
        /// Decided once in the constructor from Config.BankCommType. Only for TB does ReceiveData
        /// send an ACK after each complete frame, and a later change to the config does not update
        /// it.
        /// </summary>
        bool sendAnswerACK;
        const int StartChar = 1;

        #region Control Codes

       
        /// <summary>
        /// ReceiveData and the check methods compare against these values written as literals: 2
        /// STX, 3 ETX, 5 ENQ, 6 ACK and 21 (0x15) NAK.
        /// </summary>
        const byte EOT = 0x04;  // end of transmission
        const byte ENQ = 0x05;  // enquiry
        const byte ACK = 0x06;  // acknowledgement
        const byte STX = 0x02;  // begin frame (start of text)
        const byte ETX = 0x03;  // end frame (end of frame)
        const byte NAK = 0x15;  // not acknowledged
        #endregion

       

        /// <summary>
        /// Keeps the config object by reference, so later edits to it are seen by commType, the
        /// ports and the timeouts, except for the ACK flag fixed here.
        /// </summary>
        public PayTermEcrComm(ConfigPayTermEcr config)
        {
            Config = config;
            sendAnswerACK = Config.BankCommType == PtcBankCommType.TB;
        }

        TcpClient tcpClient;
        TcpClient TcpClient
        {
            get
            {
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient();
                    tcpClient.SendTimeout = 5000;
                    tcpClient.ReceiveTimeout = 1000;
                    // tcpClient is already assigned, so the ReadTimeout setter's own access to
                    // TcpClient returns this client instead of recursing. In TCP mode the 1000 ms
                    // set above is replaced by Config.ReadTimeout, which defaults to 5000.
                    this.ReadTimeout = this.Config.ReadTimeout;
                    // Closes any stream left from an earlier client, so the next Stream access
                    // asks this new client for one.
                    Stream = null;
                }

                return tcpClient;
            }
            // CloseTCP passes null here. The stream is closed along with it, and the next
            // TcpClient access builds an unconnected client.
            set
            {
                tcpClient = value;
                Stream = null;
            }
        }

        NetworkStream stream;
        NetworkStream Stream
        {
            get
            {
                if (stream == null)
                {
                    // TcpClient.GetStream throws InvalidOperationException on a client that is not
                    // connected, so on a fresh client the first Stream use fails until OpenTCP has
                    // run. SendData relies on its catch to connect in that case.
                    stream = TcpClient.GetStream();
                }

                return stream;
            }
            set
            {
                // Closes the previous stream before replacing it, so assigning null also closes
                // it.
                if (stream != null)
                {
                    stream.Close();
                }

                stream = value;
            }
        }

        /// <summary>
        /// Code page 1250 turns text into bytes in SendPacket and bytes back into text in
        /// ReceiveData and the debug logs. The serial port gets the same encoding.
        /// </summary>
        Encoding encoding = Encoding.GetEncoding(1250);

        GalvirenSerialPort serialPort;
        GalvirenSerialPort SerialPort
        {
            get
            {
                if (serialPort == null)
                {
                    // With the default Config.Port of 9 and Speed of 115200, this opens "COM9" at
                    // 115200 baud with 8 data bits, no parity and one stop bit.
                    serialPort = new GalvirenSerialPort("COM" + SerialPortNumber.ToString(), Config.Speed, Parity.None, 8, StopBits.One);

                    serialPort.Handshake = Handshake.None;
                    serialPort.DtrEnable = true;
                    serialPort.Encoding = encoding;
                    serialPort.SerialPort.WriteTimeout = 5000;
                    // serialPort is already assigned, so the ReadTimeout setter reaches this
                    // object in RS232 mode instead of building another one.
                    this.ReadTimeout = this.Config.ReadTimeout;

                    // The first access opens the port, drops waiting input and closes it again. A
                    // failure is passed to GlobalGalviren.HandleException rather than thrown, so
                    // the port object is still returned, and the finally closes it in every case.
                    try
                    {
                        ComClearButffer();
                    }
                    catch (Exception e)
                    {
                        GlobalGalviren.HandleException(e);
                    }
                    finally
                    {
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

        /// <summary>
        /// Read from the config on every call, so switching CommunicationType changes the transport
        /// used by the next call. Objects created for the other transport stay in their fields.
        /// </summary>
        PtcCommType commType => Config.CommunicationType;

        #region Open and close port
        int? serialPortNumber;

        /// <summary>
        /// The getter returns Config.Port, from which SerialPort builds the COM name.
        /// </summary>
        public int SerialPortNumber
        {
            set
            {
                serialPortNumber = value;
            }

            get
            {
                return Config.Port;
            }
        }

        /// <summary>
        /// Opening, discarding and closing again leaves the serial port closed. SendData opens it
        /// before each write.
        /// </summary>
        void ComClearButffer()
        {
            if (commType == PtcCommType.TCPIP)
            {
                return;
            }

            SerialPort.OpenPort();
            SerialPort.DiscardInBuffer();
            SerialPort.ClosePort();
        }
        #endregion

        public ConfigPayTermEcr Config { get; set; }

        public bool ReadBool()
        {
            // The status is the last character of the reply. ACK returns true, and anything else
            // goes to ThrowEx, which always throws, so false is never returned. A bare NAK reply
            // ends as a CommunicationException with ErrorCode 21.
            byte r = (byte)ReceiveData().Last();
            if (r == 0x06)
            {
                return true;
            }
            ThrowEx(r);
            return false;
        }

        /// <summary>
        /// Prečíta jeden byte z komunikácie
        /// </summary>
        /// <returns></returns>
        public int ReadByte()
        {
            // Returns the first character as its code: 6 for a bare ACK, 21 for NAK, or the first
            // payload character of a frame.
            return ReceiveData().First();
        }

        public bool CheckOK(string item)
        {
            // Applies the same status rule as ReadBool, but to text already received. Last throws
            // on an empty string.
            int r = item.Last();
            if (r == 0x06)
            {
                return true;
            }
            ThrowEx(r);
            return false;
        }

        public bool CheckOK(byte[] item)
        {
            // Byte-array form of the same check. An empty array also throws from Last.
            int r = item.Last();
            if (r == 0x06)
            {
                return true;
            }
            ThrowEx(r);
            return false;
        }

        /// <summary>
        /// Prečíta odpoveď
        /// </summary>
        /// <param name="separator"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public string[] ReceivePars(char separator, int count)
        {
            // Example with separator ';': a reply "0;12;AB" with count 3 gives three parts, while
            // count 4 throws a MessageException listing 0,12,AB. Parts beyond count are returned
            // without complaint.
            string[] ret = ReceiveData().Split(separator);
            if (ret.Length < count)
            {
                // A single part is taken as a status reply, so a bare NAK throws through ThrowEx
                // with code 21. Since ThrowEx always throws, only complete replies reach the
                // return.
                if (ret.Length == 1)
                {
                    byte code = (byte)ret.First().FirstOrDefault();
                    ThrowEx(code);
                }
                else
                {
                    throw new MessageException($"FP neodpovedalo požadovaným počtom parametrov. Požadovaný počet parameterov: {count}, odpoveď FP: {string.Join(",", ret)}.");
                }
            }
            return ret;
        }

        /// <summary>
        /// Prečíta odpoveď
        /// </summary>
        /// <param name="readTimeout"></param>
        /// <returns></returns>
        public string ReceiveData(int readTimeout = 0)
        {
            // A readTimeout above 0 replaces the transport's read timeout for this call only and
            // is restored in the inner finally; 0 keeps the current value. The stopwatch measures
            // elapsed time for the debug log.
            var sw = Stopwatch.StartNew();
            StringBuilder rs = new StringBuilder();
            int sl = 0;
            int crc = 0;
            try
            {
                

                if (commType == PtcCommType.TCPIP)
                {
                    int ReadTimeout = Stream.ReadTimeout;
                    if (readTimeout > 0)
                    {
                        Stream.ReadTimeout = readTimeout;
                    }

                    if (!Stream.CanRead)
                    {
                        throw new CommunicationException("TCPIP: Nie je možné čítať údaje.", TraceEventType.Error) { ErrorCode = 900 };
                    }
                    try
                    {
                        // The first byte decides the reply type. ENQ is answered with ACK and the
                        // next byte is read instead; ACK and NAK become a one-character string;
                        // STX starts a frame. Anything else, including -1 when the stream has
                        // ended, throws with code 905.
                        sl = Stream.ReadByte();
                        if (sl == 5)
                        {
                            SendData(new byte[] { 6 });
                            sl = Stream.ReadByte();
                        }

                        if (sl == 6 || sl == 21)
                        {
                            rs = new StringBuilder(((char)sl).ToString());
                        }
                        else if (sl == 2)
                        {
                            byte[] buffer = new byte[260];
                            int cnt = 0;
                            List<byte> data = new List<byte>();
                            do
                            {
                                // Reads in chunks of up to 260 bytes and keeps going while the
                                // stream reports more data, stopping early once ETX has arrived.
                                cnt = Stream.Read(buffer, 0, buffer.Length);
                                if (cnt > 0)
                                {
                                    data.AddRange(buffer.Take(cnt));

                                    // Only an ETX after index 0 counts, so a frame needs at least
                                    // one payload byte. The byte right after ETX is the checksum
                                    // if it is already in the buffer, otherwise crc stays 0.
                                    // Anything later is cut off, leaving ETX as the last byte.
                                    int p = data.IndexOf(0x03);
                                    if (p > 0)
                                    {
                                        crc = ((p + 1 >= data.Count) ? 0 : data.Skip(p + 1).Take(1).FirstOrDefault());

                                        data = data.Take(p + 1).ToList();
                                        // The ACK goes out only after the whole frame has been
                                        // read, and only for the TB bank type.
                                        if (sendAnswerACK)
                                        {
                                            SendData(new byte[] { 6 });
                                        }

                                        break;
                                    }
                                }
                            } while (Stream.DataAvailable);
                            // ----.{parA, parB, parC, parD}.{CRC}

                            if (crc > 0)
                            {
                                // Checks the XOR of payload and ETX, the same bytes SendPacket
                                // covers. For "OK", 0x4F ^ 0x4B ^ 0x03 = 0x07, so 0x07 must follow
                                // ETX. A checksum byte of 0, or none received, skips the check.
                                if (crc != GetCRC(data.ToArray(), data.Count))
                                {
                                    throw new CommunicationException("Zariadenie neodpovedá správne. Nesprávne CRC. Pravedepodobne vzniká rušenie na spojení so zariadením.",
                                    TraceEventType.Error) { ErrorCode = 902 };
                                }
                            }

                            // Count minus one drops ETX, so the frame above yields "OK".
                            rs.Append(encoding.GetString(data.ToArray(), 0, data.Count - 1));
                        }
                        else
                        {
                            throw new CommunicationException("Zariadenie neodpovedalo správny formát údajov.", TraceEventType.Error) { ErrorCode = 905 };
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // Restores the saved timeout on success and failure alike, so an override
                        // does not leak into later reads.
                        if (Stream.ReadTimeout != ReadTimeout)
                        {
                            Stream.ReadTimeout = ReadTimeout;
                        }
                    }
                }
                else
                {
                    // Runs the same reply protocol on the serial port. rSerialPortNumber holds the
                    // port's previous read timeout for the restore below.
                    int rSerialPortNumber = SerialPort.ReadTimeout;
                    if (readTimeout > 0)
                    {
                        SerialPort.ReadTimeout = readTimeout;
                    }

                    try
                    {
                        sl = SerialPort.ReadByte();
                        if (sl == 5)
                        {
                            SendData(new byte[] { 6 });
                            sl = SerialPort.ReadByte();
                        }

                        if (sl == 6 || sl == 21)
                        {
                            rs = new StringBuilder(((char)sl).ToString());
                        }
                        else if (sl == 2)
                        {
                            List<byte> b = new List<byte>();
                            do
                            {

                                // Takes what is already buffered, or waits for one byte when the
                                // buffer is empty. The loop ends once ETX has arrived.
                                List<int> d = SerialPort.BytesToRead > 0 ? SerialPort.ReadBytes(SerialPort.BytesToRead) : new List<int> { SerialPort.ReadByte() };
                                if (d.Count > 0)
                                {
                                    b.AddRange(d.Select(x => (byte)x));

                                    // Uses the same ETX, checksum and trimming rules as the TCP
                                    // branch. The loop exits only through the break after ETX or
                                    // an exception from the port read.
                                    int p = b.IndexOf(0x03);
                                    if (p > 0)
                                    {
                                        crc = ((p + 1 >= b.Count) ? 0 : b.Skip(p + 1).Take(1).FirstOrDefault());

                                        b = b.Take(p + 1).ToList();

                                        if (sendAnswerACK)
                                        {
                                            SendData(new byte[] { 6 });
                                        }

                                        break;
                                    }
                                }

                            } while (true);
                            // ----.{parA, parB, parC, parD}.{CRC}

                            if (crc > 0)
                            {
                                if (crc != GetCRC(b.ToArray(), b.Count))
                                {
                                    throw new CommunicationException("Zariadenie neodpovedá správne. Nesprávne CRC. Pravedepodobne vzniká rušenie na spojení so zariadením.",
                                    TraceEventType.Error) { ErrorCode = 902 };
                                }
                            }

                            rs.Append(encoding.GetString(b.ToArray(), 0, b.Count - 1));
                        }
                        else
                        {
                            throw new CommunicationException("Zariadenie neodpovedalo správny formát údajov.", TraceEventType.Error) { ErrorCode = 905 };
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        if (SerialPort.ReadTimeout != rSerialPortNumber)
                        {
                            SerialPort.ReadTimeout = rSerialPortNumber;
                        }
                    }
                }
               
            }
            catch (TimeoutException e)
            {
                // A TimeoutException from either branch becomes a MessageException saying the
                // device does not respond, with the original as inner exception. Other exceptions
                // pass through unchanged.
                throw new MessageException("Zariadenie neodpovedá.", System.Diagnostics.TraceEventType.Error, e);
            }
            finally
            {
                sw.Stop();

                // Runs on success and failure, so in debug mode a partial or empty reply is logged
                // with the time spent.
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"Čakanie na odpoveď: {sw.Elapsed.TotalMilliseconds}ms, odpoveď: '{rs.ToString()}'");
                }
            }

            return rs.ToString();
        }

        /// <summary>
        /// Vytvorí paket na odoslanie
        /// </summary>
        /// <param name="args"></param>
        public void SendPacket(params object[] args)
        {
            // Arguments are joined with no separators, so callers pass any delimiters themselves.
            // Null arguments are skipped, and a null array sends a frame with no payload.
            if (args == null)
                args = new object[0];

            List<byte> data = new List<byte>();
            foreach (var i in args)
            {
                if (i is null)
                {
                    continue;
                }

                // The exact runtime type picks the encoding. A decimal 12.50 is sent as "12.50"
                // even under a culture that prints "12,50", and a bool becomes '1' or '0'.
                Type t = i.GetType();
                if (t == typeof(bool))
                {
                    data.Add((bool)i ? (byte)'1' : (byte)'0');
                }
                else if (t == typeof(decimal) || t == typeof(decimal?))
                {
                    //1654,315
                    data.AddRange(encoding.GetBytes(i.ToString().Replace(",", ".")));
                }
                else if (t == typeof(int[]))
                {
                    // Each int keeps only its low byte, so 300 is sent as 44.
                    data.AddRange((i as int[]).Select(x => (byte)x));
                }
                else if (t == typeof(byte))
                {
                    data.Add((byte)i);
                }
                else
                {
                    // Anything else goes out as its ToString text in code page 1250; for example,
                    // int 42 becomes the bytes '4' and '2'.
                    data.AddRange(encoding.GetBytes(i.ToString()));
                }

            }

            // ETX is added before the checksum is computed, so it is included, while STX is
            // inserted afterwards and left out.
            data.Add(0x03);

            // Example: SendPacket("A") computes 0x41 ^ 0x03 = 0x42 and sends 02 41 03 42.
            byte crc = GetCRC(data.ToArray(), data.Count);

            data.Insert(0, 0x02);
            data.Add((byte)crc);

            SendData(data.ToArray());
        }

        /// <summary>
        /// Odosle data na zariadenie
        /// </summary>
        /// <param name="data"></param>
        public void SendData(byte[] data)
        {
            // In debug mode the raw bytes, control characters included, are logged as text.
            if (GlobalGalviren.IsDebugMode)
            {
                GlobalGalviren.ServerManager.LogAction($"Prikaz: {encoding.GetString(data)}");
            }

            if (commType == PtcCommType.TCPIP)
            {
                try
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Sending data");
                    }

                    // The write comes first and IsOpenTCP is checked afterwards. Any exception
                    // here, including GetStream on an unconnected client or the code 800 thrown
                    // below, leads to a close, a fresh connect and one more write of the same
                    // bytes. A failure there propagates to the caller.
                    Stream.Write(data, 0, data.Length);

                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Data sent");
                    }

                    if (!IsOpenTCP)
                    {
                        throw new CommunicationException("TCPIP: Nie je spojenie.", TraceEventType.Error) { ErrorCode = 800 };
                    }
                }
                catch (Exception)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Stream closed, trying reconnect");
                    }

                    CloseTCP();
                    OpenTCP();
                    Stream.Write(data, 0, data.Length);
                }
            }
            else
            {
                // serial port
                Open();
                // Dropping stale input before the write makes the next ReceiveData start with the
                // reply to this command.
                SerialPort.DiscardInBuffer();
                this.WriteBytes(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Connected flags, a write-ready poll without error, then a one-byte peek only when the
        /// socket is readable. Peek leaves the byte in the buffer for the next read. Zero bytes
        /// means the peer closed. If nothing is waiting, the link counts as open.
        /// </summary>
        public bool IsOpenTCP
        {
            get
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: IsOpen check start");
                }

                if (!TcpClient.Connected)
                {
                    return false;
                }

                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: IsOpen connected");
                }

                if (!TcpClient.Client.Connected)
                {
                    return false;
                }

                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: IsOpen clent connected");
                }

                if (TcpClient.Client.Poll(0, SelectMode.SelectWrite) && !TcpClient.Client.Poll(0, SelectMode.SelectError))
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: IsOpen trying read");
                    }

                    // The peek below runs with a 1500 ms receive timeout, and the previous value
                    // is put back on both return paths.
                    int ReceiveTimeout = TcpClient.ReceiveTimeout;
                    TcpClient.ReceiveTimeout = 1500;

                    byte[] buff = new byte[1];
                    // Polling for readability first keeps Receive from blocking when nothing is
                    // waiting.
                    if (TcpClient.Client.Poll(0, SelectMode.SelectRead) && TcpClient.Client.Receive(buff, SocketFlags.Peek) == 0)
                    {
                        TcpClient.ReceiveTimeout = ReceiveTimeout;
                        return false;
                    }
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: IsOpen");
                    }

                    TcpClient.ReceiveTimeout = ReceiveTimeout;

                    return true;
                }
                else
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Not Open end");
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Zapíše data na sériový port
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        private void WriteBytes(byte[] data, int offset, int count)
        {
            SerialPort.Write(data, offset, count);
        }

        /// <summary>
        /// Vypočíta CRC zo stringu
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private byte GetCRC(string b)
        {

            // ASCII gives one byte per character, so b.Length equals the array length.
            return GetCRC(Encoding.ASCII.GetBytes(b), b.Length);
        }

        /// <summary>
        /// Vypočíta CRC
        /// </summary>
        /// <param name="b"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private byte GetCRC(byte[] b, int len)
        {
            // Takes the XOR of the first len bytes, so byte order does not matter, and 0x41, 0x03
            // gives 0x42. A len past the end of the array throws.
            byte crc = 0x00;

            for (int i = 0; i < len; i++)
            {
                crc = (byte)(crc ^ b[i]);
            }

            return crc;
        }

        public void DiscardInBuffer()
        {
            if (SerialPort == null)
            {
                return;
            }

            SerialPort.DiscardInBuffer();
        }

        /// <summary>
        /// Connects the lazily created client to Config.IpAddress and Config.TcpPort; after
        /// CloseTCP this is a new client. An empty address is rejected with code 700 before any
        /// socket call.
        /// </summary>
        public void OpenTCP()
        {
            try
            {

                if (string.IsNullOrEmpty(Config.IpAddress))
                {
                    throw new CommunicationException("Nie je nastavená IP adresa zariadenia.", TraceEventType.Error) { ErrorCode = 700 };
                }

                if (Config.TcpPort <= 0)
                {
                    throw new CommunicationException("Nie je nastavený Port spojenia na zariadenie.", TraceEventType.Error) { ErrorCode = 701 };
                }

                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Connecting to {Config.IpAddress}:{Config.TcpPort}");
                }

                TcpClient.Connect(Config.IpAddress, Config.TcpPort);
            }
            catch (SocketException e)
            {
                

                // HostNotFound and TimedOut both map to code 702 with the address in the message.
                // IsConnected counts as success, and other socket errors are rethrown as they
                // came.
                if (e.SocketErrorCode == SocketError.HostNotFound)
                {
                    throw new CommunicationException($"Zadaná IP adresa {Config.IpAddress}:{Config.TcpPort} nebola nájdená.", TraceEventType.Error) { ErrorCode = 702 };
                }

                if (e.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new CommunicationException($"Nepodarilo sa spojiť so zariadením. IP adresa {Config.IpAddress}:{Config.TcpPort}.", TraceEventType.Error) { ErrorCode = 702 };
                }

                // socket is already connected
                if (e.SocketErrorCode == SocketError.IsConnected)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication IsConnected");
                    }
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Otvorí sériový port, pri TCP nerobí nič
        /// </summary>
        public void Open()
        {
            // Only the serial port is opened here; a TCP connection is made by OpenTCP or by
            // SendData's reconnect. A CommunicationType other than these two does nothing.
            if (commType == PtcCommType.TCPIP)
            {
                return;
            }
            else if (commType == PtcCommType.RS232)
            {
                SerialPort.OpenPort();
            }
        }

        public void ClosePort()
        {
            Close();
        }

        public void ClosePort(bool controlKeepOpenSettings)
        {
            Close(controlKeepOpenSettings);
        }

        private void CloseTCP()
        {
            // Tests the field rather than the property, so no client is created only to be closed.
            // Setting TcpClient to null also closes and clears the stream.
            if (tcpClient != null)
            {
                TcpClient.Close();
                TcpClient = null;
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication closed");
                }
            }
            else
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction($"TCPIP: Comunication object not exist");
                }
            }
        }
        public void Close()
        {
            // On TCP the connection is always dropped. On serial the port is closed only when
            // IsOpen reports it open.
            if (commType == PtcCommType.TCPIP)
            {
                CloseTCP();
                return;
            }

            if (!IsOpen)
            {
                return;
            }

            SerialPort.ClosePort();
        }

        /// <summary>
        /// Close COM port, controll is port settings should be keeped
        /// </summary>
        /// <param name="controlKeepOpenSettings"></param>
        public void Close(bool controlKeepOpenSettings)
        {
            // On TCP, true keeps the connection and false drops it. On serial the flag is passed
            // to ClosePort.
            if (commType == PtcCommType.TCPIP)
            {
                if (!controlKeepOpenSettings)
                {
                    CloseTCP();
                }

                return;
            }

            if (!IsOpen)
            {
                return;
            }

            SerialPort.ClosePort(controlKeepOpenSettings);
        }

        /// <summary>
        /// Port je otvoreny
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // For TCP this is always true, whatever the connection state; IsOpenTCP makes the
                // actual check.
                if (commType == PtcCommType.TCPIP)
                {
                    return true;
                }

                return SerialPort != null && SerialPort.IsOpen;
            }

        }

        /// <summary>
        /// Cas cakania pre data zo zariadenia
        /// </summary>
        public int ReadTimeout
        {
            // Write-only. On TCP it sets the client's ReceiveTimeout, creating the client if none
            // exists; otherwise it sets the serial port's read timeout.
            set
            {
                if (commType == PtcCommType.TCPIP)
                {
                    TcpClient.ReceiveTimeout = value;
                    return;
                }

                SerialPort.ReadTimeout = value;
            }
        }

        private void ThrowEx(int code)
        {
            // Always throws. Code 21 (NAK) reports the device as busy and any other code as
            // unknown, and the code is kept as ErrorCode.
            string exMesage = "Neznáma chyba.";

            if (code == 21)
            {
                exMesage = "Zariadenie je zaneprázdnené.";
            }

            throw new CommunicationException(exMesage) { ErrorCode = code };
        }
    }
}
