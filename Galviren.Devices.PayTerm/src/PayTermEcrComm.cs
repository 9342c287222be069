/*
 * Frames and exchanges messages with a payment terminal over a TCP socket or a serial port, chosen
 * by Config.CommunicationType on every call. Outgoing data is built as STX, payload, ETX and an
 * XOR check byte by SendPacket or Packet.ToSend, then written by SendData. ReceiveData reads the
 * reply, answers a leading ENQ, and returns a bare ACK, NAK or ESC as a one-character string;
 * otherwise it collects bytes up to ETX, checks the CRC and decodes the payload. Packet, Head,
 * Data and ListData model a message with a fixed 53-character header and one-character-keyed
 * fields, each ending in FS. Packet(string) parses that message back from the received text. The
 * TCP client, its stream and the serial port are created lazily by their properties, and the text
 * encoding is a static field shared by every instance and every nested type.
 */
using Galviren.Comm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Globalization;
using Tools;
using Tools.Enums;
using System.Text;
using System.Diagnostics;
using Galviren.Devices.PayTerm.Properties;

namespace Galviren.Devices.PayTerm
{
    [ComVisible(false)]
    internal class PayTermEcrComm
    {
        #region Object & Properties
        /// <summary>
        /// True for the TB, CSOBv2 and GPECRv3 bank protocols. ReceiveData then sends ACK back as
        /// soon as a frame's ETX arrives, before the CRC is verified.
        /// </summary>
        private bool sendAnswerACK;
        private TcpClient tcpClient;
        private NetworkStream stream;
        private GalvirenSerialPort serialPort;
        private int? serialPortNumber;

        /// <summary>
        /// Used by Data, Packet and SendPacket for every conversion between bytes and text. It
        /// starts as code page 1250 and is replaced by the constructor when an encoding is passed
        /// or the bank protocol is GPECRv3.
        /// </summary>
        internal static Encoding encoding = Encoding.GetEncoding(1250);
        /// <summary>
        /// A null config throws at once, because Config.BankCommType is read here. Nothing else is
        /// validated, so a missing IP address or port only shows when OpenTCP runs.
        /// </summary>
        public PayTermEcrComm(ConfigPayTermEcr config, System.Text.Encoding encoding = null)
        {
            this.Config = config;
            sendAnswerACK = (
                Config.BankCommType == PtcBankCommType.TB ||
                Config.BankCommType == PtcBankCommType.CSOBv2 ||
                Config.BankCommType == PtcBankCommType.GPECRv3
                );
            // Writes the static field, so the choice applies to every other instance too. With no
            // argument and a bank type other than GPECRv3, whatever encoding an earlier instance
            // left stays in use.
            if (encoding != null)
                PayTermEcrComm.encoding = encoding;
            else if (Config.BankCommType == PtcBankCommType.GPECRv3)
                PayTermEcrComm.encoding = Encoding.UTF8;
        }

        /// <summary>
        /// When set, log text goes here instead of to the global server manager.
        /// </summary>
        public Action<string, TraceEventType> LogAction { get; set; }
        void Log(string text, TraceEventType eventType = TraceEventType.Information)
        {
            // Verbose tracing is dropped unless the configuration's debug mode is on. That covers
            // the command dump in SendData, each TCP step and the answer dump in ReceiveData.
            if (eventType == TraceEventType.Verbose && !Config.IsDebugMode)
                return;

            if (LogAction == null)
                GlobalGalviren.ServerManager.LogAction(new LogDeviceArgs(text, eventType));
            else
                LogAction(text, eventType);
        }

        /// <summary>
        /// A frame is STX, payload, ETX and one XOR check byte. The terminal may open with ENQ,
        /// which is answered with ACK, or may reply with a single ACK, NAK or ESC.
        /// </summary>
        const int StartChar = 0x01;
        const byte EOT = 0x04;
        const byte ENQ = 0x05;
        const byte ACK = 0x06;
        const byte STX = 0x02;
        const byte ETX = 0x03;
        const byte NAK = 0x15;
        const byte ESC = 0x1B;

        /// <summary>
        /// Builds the client on first use with a 5 s send timeout. Setting Stream to null closes
        /// any stream left from an earlier client, so the next Stream access binds to this one.
        /// </summary>
        TcpClient TcpClient
        {
            get
            {
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient();
                    tcpClient.SendTimeout = 5000;
                    tcpClient.ReceiveTimeout = 1000;
                    // Replaces the 1 s receive timeout with Config.ReadTimeout. The setter reads
                    // TcpClient again, but tcpClient is already assigned, so this does not
                    // recurse.
                    ReadTimeout = Config.ReadTimeout;
                    Stream = null;
                }
                return tcpClient;
            }
            // Assigning a value also closes and forgets the stream; CloseTCP assigns null. A later
            // access therefore creates a new client and a new stream together.
            set
            {
                tcpClient = value;
                Stream = null;
            }
        }

        /// <summary>
        /// Obtained from the current client on first access. GetStream needs a connected client, so
        /// OpenTCP must have run before any read or write. Assigning a new stream closes the
        /// previous one first.
        /// </summary>
        NetworkStream Stream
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

        GalvirenSerialPort SerialPort
        {
            get
            {
                if (serialPort == null)
                {
                    // The port is named COM plus Config.Port, so port 3 gives "COM3". It uses 8
                    // data bits, no parity and one stop bit.
                    serialPort = new GalvirenSerialPort($"COM{SerialPortNumber}", Config.Speed, Parity.None, 8, StopBits.One);
                    serialPort.Handshake = Handshake.None;
                    serialPort.DtrEnable = true;
                    serialPort.SerialPort.WriteTimeout = 5000;
                    ReadTimeout = Config.ReadTimeout;

                    // Opens the new port once to drop any bytes waiting in its input buffer. An
                    // error here goes to the global handler without being rethrown, and the
                    // finally closes the port whether or not the clear worked.
                    try
                    {
                        // Calls back into this property, but serialPort is already assigned, so
                        // the same object is returned and no second port is built.
                        ComClearButffer();
                    }
                    catch (Exception ex)
                    {
                        GlobalGalviren.HandleException(ex, false);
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
        /// Read from the configuration on each use, so changing Config.CommunicationType moves
        /// every later call between the TCP and serial paths.
        /// </summary>
        PtcCommType commType { get { return Config.CommunicationType; } }

        public int SerialPortNumber
        {
            get
            {
                return Config.Port;
            }
            set
            {
                serialPortNumber = value;
            }
        }

        /// <summary>
        /// Does nothing for TCP. For serial it opens the port, discards unread input and closes the
        /// port again.
        /// </summary>
        private void ComClearButffer()
        {
            if (commType == PtcCommType.TCPIP)
                return;

            SerialPort.OpenPort();
            SerialPort.DiscardInBuffer();
            SerialPort.ClosePort();
        }
        #endregion

        public ConfigPayTermEcr Config { get; set; }

        /// <summary>
        /// Reads one reply and tests only its last character. For a framed reply ETX is already
        /// stripped, so the last payload character decides. ACK (0x06) gives true; any other value
        /// raises a CommunicationException whose ErrorCode is that character's code.
        /// </summary>
        public bool ReadBool()
        {
            byte item = (byte)ReceiveData().Last();
            if (item == 0x06)
                return true;
            else
                ThrowEx(item);
            return false;
        }

        /// <summary>
        /// Returns the code of the first decoded character of the reply. For a one-byte answer that
        /// is the ACK, NAK or ESC value; for a frame it is the first payload character.
        /// </summary>
        public int ReadByte()
        {
            var item = ReceiveData();
            return item.First();
        }

        /// <summary>
        /// Same test as ReadBool, applied to a reply that was already read. The last character must
        /// be ACK; otherwise its code becomes the ErrorCode of the thrown exception, and NAK gets
        /// its own message.
        /// </summary>
        public bool CheckOK(string item)
        {
            char ch = item.Last();
            if (ch == 0x06) // Ok
                return true;
            else // Error
                ThrowEx(ch);
            return false;
        }

        /// <summary>
        /// Byte-array form of the same check. Only the last byte counts, so {0x02, 0x06} passes,
        /// while {0x15} throws with ErrorCode 21.
        /// </summary>
        public bool CheckOK(byte[] item)
        {
            byte b = item.Last();
            if (b == 0x06) // Ok
                return true;
            else // Error
                ThrowEx(b);
            return false;
        }

        /// <summary>
        /// Reads one reply and splits it on the separator. A reply with more items than count is
        /// accepted and returned unchanged.
        /// </summary>
        public string[] ReceivePars(char separator, int count)
        {
            var items = ReceiveData().Split(separator);
            if (items.Length < count)
            {
                // A single item is taken as a one-byte status, and its first character goes to
                // ThrowEx even when the item is data. For example, "OK" with count 2 throws with
                // ErrorCode 79. Any other split that is too short is reported with the expected
                // count and the items received.
                if (items.Length == 1)
                {
                    var value = (byte)items.First().FirstOrDefault();
                    ThrowEx(value);
                }
                else
                    throw new MessageException(string.Format(PayResources.PayTermEcrReceiveDiffrentParametersCount, count, string.Join(",", items)));
            }
            return items;
        }

        /// <summary>
        /// Parses the reply text into a Packet. Unless notThrowError is set, it throws a
        /// warning-level MessageException with the resolved message and numeric code when IsError
        /// holds. A readTimeout of 0 keeps the current timeout.
        /// </summary>
        internal Packet ReceivePacket(int readTimeout = 0, bool notThrowError = false)
        {
            var packet = new Packet(ReceiveData(readTimeout));
            if(!notThrowError && packet.IsError)
                throw new MessageException(string.Format("{0} - {1}", packet.ResponseMessage, packet.ResponseCode), TraceEventType.Warning);
            
            return packet;
        }

        /// <summary>
        /// Same flow as ReceivePacket, using PayTermEcrv5Driver.PacketTB5, which is always
        /// constructed with CommandTB5.SALE.
        /// </summary>
        internal PayTermEcrv5Driver.PacketTB5 ReceivePacketTB5(int readTimeout = 0, bool notThrowError = false)
        {
            var packet = new  PayTermEcrv5Driver.PacketTB5(ReceiveData(readTimeout), PayTermEcrv5Driver.CommandTB5.SALE);
            if(!notThrowError && packet.IsError)
                throw new MessageException(string.Format("{0} - {1}", packet.ResponseMessage, packet.ResponseCode), TraceEventType.Warning);
            
            return packet;
        }        

        /// <summary>
        /// Reads exactly one reply from the active link and returns it as text. A bare ACK, NAK or
        /// ESC comes back as one character; anything else is the payload between STX and ETX,
        /// decoded with the shared encoding. A positive readTimeout applies to this read only and
        /// is restored afterwards. Framing errors raise code 905, CRC errors code 902, and an
        /// unreadable stream code 900.
        /// </summary>
        public string ReceiveData(int readTimeout = 0)
        {
            Stopwatch sw = null; byte[] debugData = null;
            // buffer holds the single lead byte. crcCheck holds the byte after ETX, or 0 when none
            // has arrived.
            int buffer = 0, crcCheck = 0;

            // The stopwatch exists only in debug mode and times the whole read for the verbose
            // answer log.
            if (GlobalGalviren.IsDebugMode)
                sw = Stopwatch.StartNew();

            try
            {
                if (commType == PtcCommType.TCPIP)
                {
                    // Saved so that the finally block can put the timeout back when this call
                    // overrode it.
                    var oldTimeout = Stream.ReadTimeout;
                    if (readTimeout > 0)
                        Stream.ReadTimeout = readTimeout;

                    if(!Stream.CanRead)
                        throw new CommunicationException(PayResources.PayTermEcrTCPCantRead, TraceEventType.Error){ErrorCode = 900};
                    try
                    {
                        // An ENQ lead byte is answered with ACK, and the next byte is then taken
                        // as the real start.
                        buffer = Stream.ReadByte();
                        if (buffer == ENQ)
                        {
                            SendData(new byte[] { ACK });
                            buffer = Stream.ReadByte();
                        }
                        // One-byte answers end the read here, for callers such as ReadBool,
                        // CheckOK and ReceivePars.
                        switch (buffer)
                        {
                            case ACK:
                            case NAK:
                            case ESC:
                                return ((char)buffer).ToString();
                        }
                        // The STX itself is consumed here and never becomes part of the returned
                        // text.
                        if (buffer != STX)
                            throw new CommunicationException(PayResources.PayTermEcrUnknowDataFormat, TraceEventType.Error){ErrorCode = 905};

                        // Reads chunks of up to 2048 bytes while the stream reports more data.
                        var @byte = new byte[2048];
                        var bufferItems = new List<byte>();
                        do
                        {
                            var length = Stream.Read(@byte, 0, @byte.Length);
                            if (length > 0)
                            {
                                bufferItems.AddRange(@byte.Take(length));
                                // An ETX at index 0 does not end the frame. For example, for
                                // received bytes 41 03 42, ETX is at index 1, crcCheck becomes
                                // 0x42 and the list is cut to 41 03, so any bytes after the check
                                // byte are dropped.
                                var crcIndex = bufferItems.IndexOf(ETX);
                                if (crcIndex > 0)
                                {
                                    // When ETX is the last byte read so far, no check byte is
                                    // waited for. crcCheck is then 0, which later skips
                                    // verification.
                                    crcCheck = bufferItems.Count <= crcIndex + 1 ? 0 : bufferItems.Skip(crcIndex + 1).Take(1).FirstOrDefault();
                                    bufferItems = bufferItems.Take(crcIndex + 1).ToList();
                                    if (sendAnswerACK)
                                        SendData(new byte[] { ACK });
                                    break;
                                }
                            }
                        } 
                        while (Stream.DataAvailable);

                        // The check is an XOR over the payload plus ETX, with STX excluded,
                        // matching how SendPacket builds it: 0x41 ^ 0x03 = 0x42 fits the example
                        // above. A check byte of 0, whether it was absent or really zero, is not
                        // verified.
                        if (crcCheck > 0 && crcCheck != GetCRC(bufferItems.ToArray(), bufferItems.Count))
                            throw new CommunicationException(PayResources.PayTermEcrWrongCrc, TraceEventType.Error){ErrorCode = 902};

                        // Kept for the verbose answer log in the outer finally. It still includes
                        // ETX.
                        if (GlobalGalviren.IsDebugMode)
                            debugData = bufferItems.ToArray();

                        // Count - 1 drops the ETX, so only payload bytes are decoded.
                        return encoding.GetString(bufferItems.ToArray(), 0, bufferItems.Count - 1);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // Restores the timeout whether the read succeeded or threw.
                        if (Stream.ReadTimeout != oldTimeout)
                            Stream.ReadTimeout = oldTimeout;
                    }                    
                }
                else
                {
                    
                    // The serial path follows the same steps on the port. Its read loop has no
                    // data-available exit, so it ends only at ETX or when a read times out.
                    var portTimeout = SerialPort.ReadTimeout;
                    if (readTimeout > 0)
                        SerialPort.ReadTimeout = readTimeout;
                    try
                    {
                        buffer = SerialPort.ReadByte();
                        if (buffer == ENQ)
                        {
                            SendData(new byte[] { ACK });
                            buffer = SerialPort.ReadByte();
                        }
                        switch (buffer)
                        {
                            case ACK:
                            case NAK:
                            case ESC:
                                return ((char)buffer).ToString();
                        }
                        if (buffer != STX)
                            throw new CommunicationException(PayResources.PayTermEcrUnknowDataFormat, TraceEventType.Error){ErrorCode = 905};

                        List<byte> add = new System.Collections.Generic.List<byte>();
                        do
                        {
                            // Reads what is already buffered, or waits for one byte when the
                            // buffer is empty. The loop ends once ETX has arrived.
                            List<int> bytes = SerialPort.BytesToRead > 0 ? SerialPort.ReadBytes(SerialPort.BytesToRead) : new List<int> { SerialPort.ReadByte() };
                            if (bytes.Count > 0)
                            {
                                add.AddRange(bytes.Select(x => (byte)x));
                                // ETX must sit at index 1 or later. The byte after it is taken as
                                // the check byte, and everything past ETX is discarded.
                                int index = add.IndexOf(ETX);
                                if (index > 0)
                                {
                                    crcCheck = add.Count <= index + 1 ? 0 : add.Skip(index + 1).Take(1).FirstOrDefault();
                                    add = add.Take(index + 1).ToList();
                                    if(sendAnswerACK)
                                        SendData(new byte[] { ACK });
                                    break;
                                }
                            }
                        } while (true);
                        
                        // Same XOR check as the TCP path. A mismatch throws 902 even though the
                        // ACK may already have been sent.
                        if (crcCheck > 0 && crcCheck != GetCRC(add.ToArray(), add.Count))
                            throw new CommunicationException(PayResources.PayTermEcrWrongCrc, TraceEventType.Error){ErrorCode = 902};
                        
                        if (GlobalGalviren.IsDebugMode)
                            debugData = add.ToArray();

                        return encoding.GetString(add.ToArray(), 0, add.Count - 1);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        if(SerialPort.ReadTimeout != portTimeout)
                            SerialPort.ReadTimeout = portTimeout;
                    }  
                }
            }
            catch (TimeoutException ex)
            {
                throw new MessageException(PayResources.PayTermEcrDeviceNoAnswer, TraceEventType.Error, ex);
            }
            finally
            {
                sw?.Stop();
                // Only framed replies are logged, because one-byte answers leave debugData null.
                // Bytes up to 0x20 are shown as bracketed two-digit decimals, for example ETX as
                // [03] and a space as [32]. Elapsed time is -1 when no stopwatch ran.
                if (GlobalGalviren.IsDebugMode && debugData != null)
                {
                    var str = (debugData.Length == 0 ? "" :
                        ToolsLocal.Join(
                            debugData
                            .Select(x => 
                                x <= 0x20 ? "[" + ((int)x).ToString("00") + "]" :
                                ((char)x).ToString()
                            ).ToList()
                            ,""));
                    Log($"{commType.ToString()} " + string.Format(PayResources.PayTermEcrAnswerDebug, sw?.Elapsed.TotalMilliseconds ?? -1, str), TraceEventType.Verbose);
                }                    
            }
        }

        /// <summary>
        /// Builds and writes one frame from loose values. Nulls are skipped and bool becomes '1' or
        /// '0'. A decimal has its comma replaced by a dot, an int[] is written as raw bytes cut to
        /// their low byte, a byte is written raw, and anything else as its ToString text in the
        /// shared encoding.
        /// </summary>
        public void SendPacket(params object[] args)
        {
            if (args == null)
                args = new object[0];

            List<byte> data = new System.Collections.Generic.List<byte>();
            foreach (var item in args)
            {
                if (item == null)
                    continue;

                var type = item.GetType();
                if (type == typeof(bool))
                    data.Add((bool)item == true ? (byte)'1' : (byte)'0');
                else if (type == typeof(decimal) || type == typeof(decimal?))
                    data.AddRange(encoding.GetBytes(item.ToString().Replace(",", ".")));
                else if (type == typeof(int[]))
                    data.AddRange(((int[])item).Select(x => (byte)x));
                else if (type == typeof(byte))
                    data.Add((byte)item);
                else
                    data.AddRange(encoding.GetBytes(item.ToString()));
            }
            data.Add(0x03);

            // The check covers payload plus ETX, taken before STX is inserted. For example,
            // SendPacket("A") gives payload 41 03, check 0x41 ^ 0x03 = 0x42, and the frame 02 41
            // 03 42.
            byte crc = GetCRC(data.ToArray(), data.Count);
            data.Insert(0, 0x02);
            data.Add(crc);
            
            this.SendData(data.ToArray());
        }

        public void SendByte(byte arg)
        {
            this.SendData(new byte[] { arg });
        }

        /// <summary>
        /// Writes raw bytes to the active link. Over TCP, a failed write leads to one close,
        /// reconnect and rewrite, and so does code 800, raised when the client is not connected
        /// right after the write. An error from that second write propagates. Over serial, the port
        /// is opened and its input buffer cleared first, so stale bytes are not read as the answer
        /// to this command.
        /// </summary>
        public void SendData(byte[] data)
        {
            Log($"Prikaz: {encoding.GetString(data)}", TraceEventType.Verbose);
            if (commType == PtcCommType.TCPIP)
            {
                try
                {
                    Log("TCPIP: Sending data", TraceEventType.Verbose);
                    Stream.Write(data, 0, data.Length);
                    Log("TCPIP: Data sent", TraceEventType.Verbose);
                    if(!IsOpenTCP)
                        throw new CommunicationException("TCPIP: Nie je spojenie.", TraceEventType.Error) {ErrorCode = 800};
                }
                catch (Exception)
                {
                    Log("TCPIP: Stream closed, trying reconnect", TraceEventType.Verbose);
                    // CloseTCP discards the client and its stream, so OpenTCP connects a newly
                    // created TcpClient.
                    CloseTCP();
                    OpenTCP();
                    Stream.Write(data, 0, data.Length);
                }                
            }
            else
            {
                Open();
                SerialPort.DiscardInBuffer();
                this.WriteBytes(data, 0, data.Length);
            }
        }

        /// <summary>
        /// True only when both the TcpClient and its socket report a connection. These flags
        /// reflect the last socket operation, so a vanished peer can still look connected until a
        /// send or receive fails. Reading this property creates a client if none exists.
        /// </summary>
        public bool IsOpenTCP
        {
            get
            {
                Log("TCPIP: IsOpen check start", TraceEventType.Verbose);
                if (!TcpClient.Connected)
                    return false;
                Log("TCPIP: IsOpen connected", TraceEventType.Verbose);
                if (!TcpClient.Client.Connected)
                    return false;
                Log("TCPIP: IsOpen clent connected", TraceEventType.Verbose);
                return true;
            }
        }

        private void WriteBytes(byte[] data, int offset, int count)
        {
            SerialPort.Write(data, offset, count);
        }

        /// <summary>
        /// A socket read timeout, direct or wrapped (IOException); Mono reports it as WouldBlock,
        /// .NET as TimedOut.
        /// </summary>
        internal static bool IsTimeOut(Exception e)
        {
            // Checks the exception itself, then one level of InnerException. A null argument
            // yields false.
            var code = ((e as SocketException) ?? (e?.InnerException as SocketException))?.SocketErrorCode;
            return code == SocketError.TimedOut || code == SocketError.WouldBlock;
        }

        /// <summary>
        /// Characters outside ASCII are encoded as '?' before the XOR. The string length serves as
        /// the byte count, which matches because ASCII gives one byte per character.
        /// </summary>
        internal static byte GetCRC(string b)
        {
            return GetCRC(System.Text.ASCIIEncoding.ASCII.GetBytes(b), b.Length);
        }

        /// <summary>
        /// XOR of the first len bytes, for example 0x50 ^ 0x52 = 0x02. A len of 0 gives 0, and a
        /// len larger than the array throws IndexOutOfRangeException.
        /// </summary>
        internal static byte GetCRC(byte[] b, int len)
        {
            byte crc = 0;
            for (var i = 0; i < len; i++)
                crc ^= b[i];
            return crc;
        }

        /// <summary>
        /// Source and destination IDs are stored with at most 16 characters and always read back as
        /// exactly 16, padded with spaces; "POS1" reads as "POS1" followed by 12 spaces. ToSend
        /// therefore writes fixed-width fields that Packet(string) can cut at fixed offsets.
        /// </summary>
        internal class Head
        {
            public string SourceID
            {
                get
                {
                    if (sourceID.Length <= 16)
                        return sourceID.PadRight(16, ' ');
                    else
                        return sourceID.Substring(0, 16);
                }
                private set
                {
                    if (value.Length > 16)
                        sourceID = value.Substring(0, 16);
                    else
                        sourceID = value;
                }
            }

            public string DestinationID
            {
                get
                {
                    if (destinationID.Length <= 16)
                        return destinationID.PadRight(16, ' ');
                    else
                        return destinationID.Substring(0, 16);
                }
                private set
                {
                    if (value.Length > 16)
                        destinationID = value.Substring(0, 16);
                    else
                        destinationID = value;
                }
            }

            public int SessionID { get; private set; }

            /// <summary>
            /// Public fields, so that Packet(string) can overwrite them with the values found in
            /// received text.
            /// </summary>
            public string Protocol = "PRTC";
            public string ProtocolVersion = "02";
            
            private string sourceID, destinationID;
            /// <summary>
            /// The backing fields start as empty strings before the setters run, and a null ID
            /// makes a setter throw. Only a GPECRv3 configuration switches to "ECR3" and "03"; a
            /// null config keeps "PRTC" and "02".
            /// </summary>
            public Head(string sourceID, string destinationID, int sessionID, ConfigPayTermEcr config = null)
            {
                this.sourceID = "";
                this.destinationID = "";
                this.SourceID = sourceID;
                this.DestinationID = destinationID;
                this.SessionID = sessionID;
                if(config != null && config.BankCommType == PtcBankCommType.GPECRv3)
                {
                    Protocol = "ECR3";
                    ProtocolVersion = "03";                    
                }
            }
        }

        /// <summary>
        /// Each value is the single character written at header offset 6. ToSend casts it to char
        /// and Packet(string) casts the received character back, so a character not listed still
        /// yields an unnamed Command value.
        /// </summary>
        internal enum Command
        {
            START_RQ = 'S',
            START_RSP = 'R',
            FINISH = 'F',
            CONFIRM = 'C',
            END = 'E',
            RQ_SRV = '0',
            RSP_SRV = '1',
            INFO = '2',
            RQ_IN = '3',
            RSP_IN = '4'
        }

        /// <summary>
        /// Two-character code written at header offsets 7–8. Each static property returns a new
        /// instance, so compare instances by Value rather than by reference. None is "00".
        /// </summary>
        internal class SubCommand
        {
            public SubCommand(string value)
            {
                Value = value;
            }
            public string Value { get; set; }

            public static SubCommand None { get { return new SubCommand("00"); } }
            public static SubCommand AT { get { return new SubCommand("AT"); } }
            public static SubCommand AS { get { return new SubCommand("AS"); } }
            public static SubCommand AL { get { return new SubCommand("AL"); } }

            public static SubCommand CP { get { return new SubCommand("CP"); } }
            public static SubCommand CC { get { return new SubCommand("CC"); } }
            public static SubCommand CR { get { return new SubCommand("CR"); } }
            public static SubCommand CT { get { return new SubCommand("CT"); } }
            public static SubCommand CS { get { return new SubCommand("CS"); } }
            public static SubCommand CL { get { return new SubCommand("CL"); } }

            public static SubCommand LA { get { return new SubCommand("LA"); } }
            public static SubCommand LR { get { return new SubCommand("LR"); } }
            public static SubCommand LC { get { return new SubCommand("LC"); } }
            public static SubCommand LB { get { return new SubCommand("LB"); } }
            public static SubCommand LL { get { return new SubCommand("LL"); } }

            public static SubCommand TC { get { return new SubCommand("TC"); } }
            public static SubCommand TR { get { return new SubCommand("TR"); } }
            public static SubCommand TT { get { return new SubCommand("TT"); } }
            public static SubCommand TS { get { return new SubCommand("TS"); } }
            public static SubCommand TL { get { return new SubCommand("TL"); } }

            public static SubCommand KP { get { return new SubCommand("KP"); } }
            public static SubCommand KR { get { return new SubCommand("KR"); } }
            public static SubCommand KT { get { return new SubCommand("KT"); } }
            public static SubCommand KL { get { return new SubCommand("KL"); } }

            public static SubCommand RR { get { return new SubCommand("RR"); } }
            public static SubCommand SS { get { return new SubCommand("SS"); } }
            public static SubCommand ST { get { return new SubCommand("ST"); } }
            public static SubCommand SL { get { return new SubCommand("SL"); } }
            public static SubCommand PP { get { return new SubCommand("PP"); } }
            public static SubCommand PR { get { return new SubCommand("PR"); } }
            public static SubCommand PC { get { return new SubCommand("PC"); } }
        }

        /// <summary>
        /// Field list keyed by a one-character ID. Lookups take the first entry whose ID matches.
        /// </summary>
        internal class ListData : List<Data>
        {
            /// <summary>
            /// Replaces the value when the ID is already present, so a duplicate ID in received
            /// data leaves the last value.
            /// </summary>
            public void AddData(string id, object val)
            {
                var item = this.Where(e => e.ID == id).FirstOrDefault();
                if (item == null)
                    this.Add(new Data(id, val));
                else
                    item.Value = val;
            }

            /// <summary>
            /// A missing ID gives "" for string, 0 for int and a space for char. A present value is
            /// converted by type: int through the ToInt extension, with 0 when that yields null,
            /// and char through char.Parse, which throws unless the text is exactly one character.
            /// Other types get the stored object cast to T.
            /// </summary>
            public T GetDataValue<T>(string id)
            {
                var gg = this.Where(e => e.ID == id).FirstOrDefault();
                if (typeof(T) == typeof(string))
                    return (T)(object)(!string.IsNullOrEmpty((string)gg?.Value) ? gg?.Value : "");
                else if (typeof(T) == typeof(int))
                    return (T)(object)(gg?.Value.ToInt() ?? 0);
                else if (typeof(T) == typeof(char))
                    return (T)(object)(!string.IsNullOrEmpty((string)gg?.Value) ? char.Parse((string)gg?.Value) : ' ');
                else
                    return (T)(object)(gg?.Value);
            }

            public Data GetData(string id)
            {
                return this.Where(e => e.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// One field on the wire: the ID text, then the value text, then FS (0x1C) as terminator.
        /// </summary>
        internal class Data
        {
            const byte FS = 0x1C;
            public string ID;
            public object Value;
            
            public Data(string id, object val)
            {
                ID = id;
                Value = val;
            }

            public string ToString() 
            {
                if (string.IsNullOrEmpty(ID))
                    return "";
                else
                    return string.Format("ID: {0} Value: {1}", ID, Value);
            }

            /// <summary>
            /// Serializes with the same value rules as SendPacket. For example, ID "B" with 12.50m
            /// gives B, 1, 2, ., 5, 0 and then 0x1C, whichever decimal separator the current
            /// culture prints. A null ID returns null, and an empty ID writes the value alone.
            /// </summary>
            public List<byte> ToData()
            {
                if(this.ID == null)
                    return null;

                var data = new List<byte>();
                if (!string.IsNullOrEmpty(ID))
                    data.AddRange(encoding.GetBytes(ID.ToString()));

                if (this.Value != null)
                {
                    var type = this.Value.GetType();
                    if (type == typeof(Data))
                        data.AddRange(encoding.GetBytes((this.Value as Data).ToString()));

                    if (type == typeof(bool))
                        data.Add((bool)Value == true ? (byte)'1' : (byte)'0');
                    else if (type == typeof(decimal) || type == typeof(decimal?))
                        data.AddRange(encoding.GetBytes(Value.ToString().Replace(",", ".")));
                    else if (type == typeof(int[]))
                        data.AddRange(((int[])Value).Select(x => (byte)x));
                    else if (type == typeof(byte))
                        data.Add((byte)Value);
                    else
                        data.AddRange(encoding.GetBytes(Value.ToString()));
                }
                data.Add(FS);
                return data;
            }
        }

        /// <summary>
        /// ToSend builds the outgoing frame and the string constructor parses a received payload.
        /// The remaining properties read named fields from Data.
        /// </summary>
        internal class Packet
        {
            public Head Head { get; private set; }
            public int PacketID { get; private set; }

            /// <summary>
            /// Reading Data never returns null, because the getter creates an empty list on demand.
            /// A null passed to the constructor or setter simply means no fields.
            /// </summary>
            private ListData data;
            public ListData Data
            {
                get
                {
                    if (data == null)
                        data = new ListData();

                    return data;
                }
                set { data = value; }
            }
            public Command Command = Command.START_RQ;
            public SubCommand SubCommand = SubCommand.None;

            const byte FS = 0x1C;

            /// <summary>
            /// A null subCommand becomes SubCommand.None ("00").
            /// </summary>
            public Packet(Head head, int packetID, Command command, SubCommand subCommand = null, ListData data = null)
            {
                this.Head = head;
                this.PacketID = packetID;
                this.Command = command;
                this.SubCommand = subCommand == null ? SubCommand.None : subCommand;
                this.Data = data;
            }

            /// <summary>
            /// Parses the text ReceiveData returns, with STX, ETX and the check byte already
            /// removed. Header offsets: 0–3 protocol, 4–5 version, 6 command, 7–8 subcommand, 9–24
            /// source, 25–40 destination, 41–44 session, 45–48 packet ID, 49–52 data length. Fields
            /// start at 53. Shorter text or an unknown protocol tag leaves an empty packet with no
            /// Head and ResponseCode 0.
            /// </summary>
            public Packet(string data)
            {
                if (string.IsNullOrEmpty(data) || data.Length < 52)
                    return;

                if (data.Substring(0, 4) == "PRTC" || data.Substring(0, 4) == "POST" || data.Substring(0, 4) == "ECR3")
                {
                    this.PacketID = data.Substring(45, 4).ToInt() ?? 0;

                    this.Command = (Command)data.Substring(6, 1).ToCharArray()[0];
                    this.SubCommand = new SubCommand(data.Substring(7, 2));
                    // The new Head starts with PRTC 02, so the received protocol and version are
                    // written over it right after.
                    this.Head = new Head(
                        data.Substring(9, 16),
                        data.Substring(25, 16),
                        data.Substring(41, 4).ToInt() ?? 0
                    );
                    this.Head.ProtocolVersion = data.Substring(4, 2);
                    this.Head.Protocol = data.Substring(0, 4);

                    // The data length only decides whether fields exist. When it is above zero,
                    // everything from offset 53 is split on FS; each piece's first character is
                    // the ID and the rest its string value, so "R1001" gives ID R with value
                    // "1001".
                    if ((data.Substring(49, 4).ToInt() ?? 0) > 0)
                    {
                        var packetData = new ListData();
                        var items = data.Substring(53).Split((char)FS);
                        foreach (var item in items)
                            packetData.AddData(item.Substring(0, 1), item.Substring(1));

                        this.Data = packetData;
                    }
                }
            }

            /// <summary>
            /// Codes above 1000 are errors except 1202 and 1401. So 1001 is an error, while 1000
            /// and 1202 are not. A missing R field gives 0 and no error.
            /// </summary>
            public bool IsError 
            {
                get
                {
                    int item = this.ResponseCode;
                    return item > 1000 && item != 1202 && item != 1401;
                }
            }

            /// <summary>
            /// A known code's text replaces the terminal's own "m" message. With neither, the
            /// generic unknown-error text is given.
            /// </summary>
            public string ResponseMessage
            {
                get
                {
                    string item = this.Data.GetDataValue<string>("m");
                    string errMsg = string.Empty;
                    if (ResponseCode > 0)
                    {
                        errMsg = ToErrorMessage(ResponseCode);
                        if (!string.IsNullOrEmpty(errMsg))
                            item = errMsg;
                    }

                    if (string.IsNullOrEmpty(item))
                        item = string.Format(PayResources.PayTermErrMsgUnknow, ResponseCode);

                    return item;
                }
            }
            /// <summary>
            /// Numeric code from field R, or 0 when it is missing. It drives both IsError and
            /// ResponseMessage.
            /// </summary>
            public int ResponseCode { get { return this.Data.GetDataValue<int>("R"); } }

            public string DisplayMessage { get { return this.Data.GetDataValue<string>("D"); } }
            public string PrintMessage { get { return this.Data.GetDataValue<string>("P"); } }
            public string PrintMessageType { get { return this.Data.GetDataValue<string>("x"); } }
            /// <summary>
            /// Field r is read as "10" when missing. The ToInt extension is called with 11; a null
            /// result gives 12 and any exception gives 13.
            /// </summary>
            public int PayResult
            {
                get
                {
                    try
                    {
                        return (this.Data.GetData("r")?.Value ?? "10").ToInt(11) ?? 12;
                    }
                    catch (System.Exception)
                    {
                        return 13;
                    }
                }
            }
            public char RqInputDevice { get { return this.Data.GetDataValue<char>("Z"); } }
            public string RqInputDeviceVals { get { return this.Data.GetDataValue<string>("V"); } }

            /// <summary>
            /// Field t is parsed in yyyyMMddHHmmss with the invariant culture. A missing or
            /// malformed value falls back to the current local time instead of failing.
            /// </summary>
            public DateTime PayDateTime {
                get
                {
                    try
                    {
                        return DateTime.ParseExact(Data.GetDataValue<string>("t"),
                                    "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                    return DateTime.Now;
                }
            }
            public string PayAuthCode { get { return this.Data.GetDataValue<string>("A"); } }
            /// <summary>
            /// The only writable field accessor; setting it adds or replaces field F.
            /// </summary>
            public string PayTransactionID
            {
                get { return this.Data.GetDataValue<string>("F"); }
                set{ this.Data.AddData("F", value); }
            }
            /// <summary>
            /// 'Y' gives true, a missing field (read as a space) gives null, and any other single
            /// character gives false. PaySign applies the same rule to field s.
            /// </summary>
            public bool? PayPIN { get { return (this.Data.GetDataValue<char>("p") == ' ' ? (bool?)null : (this.Data.GetDataValue<char>("p") == 'Y' ? true : false)); } }
            public bool? PaySign { get { return (this.Data.GetDataValue<char>("s") == ' ' ? (bool?)null : (this.Data.GetDataValue<char>("s") == 'Y' ? true : false)); } }
            /// <summary>
            /// The part of field d before the first comma, or the whole value when there is no
            /// comma. A missing field gives "".
            /// </summary>
            public string PayCardNo
            {
                get
                {
                    string item = this.Data.GetDataValue<string>("d");
                    try
                    {
                        return item.Split(',')[0];
                    }
                    catch (Exception)
                    {
                        return item;
                    }
                }
            }
            public string PayCardBrand { get { return this.Data.GetDataValue<string>("b"); } }
            /// <summary>
            /// Field O: 'M' maps to Meal and 'L' to Loyalty. Any other or missing value gives Pay.
            /// </summary>
            public string PayCardType 
            { 
                get
                {
                    switch (this.Data.GetDataValue<char>("O"))
                    {
                        case 'M':
                            return "Meal";
                        case 'L':
                            return "Loyalty";
                        default:
                            return "Pay";
                    }
                }
            }
            /// <summary>
            /// Field k read as an integer: 1, 2 and 3 map to the entry-method names. 0, a missing
            /// field or any other number gives "Unknow".
            /// </summary>
            public string PayCardInterface 
            { 
                get
                {
                    switch (this.Data.GetDataValue<int>("k"))
                    {
                        case 1:
                            return "Magstripe";
                        case 2:
                            return "Chip";
                        case 3:
                            return "CTLS";
                        default:
                            return "Unknow";
                    }
                } 
            }
            /// <summary>
            /// Resource text for known terminal codes. 0 and unlisted codes give an empty string,
            /// so ResponseMessage keeps the terminal's own m text or falls back to the generic
            /// text.
            /// </summary>
            private string ToErrorMessage(int errNo)
            {
                switch (errNo)
                {
                    case 0:
                        return string.Empty;
                    case 1001:
                        return PayResources.PayTermErrMsg1001;
                    case 1002:
                        return PayResources.PayTermErrMsg1002;
                    case 1003:
                        return PayResources.PayTermErrMsg1003;
                    case 1004:
                        return PayResources.PayTermErrMsg1004;
                    case 1005:
                        return PayResources.PayTermErrMsg1005;
                    case 1006:
                        return PayResources.PayTermErrMsg1006;
                    case 1007:
                        return PayResources.PayTermErrMsg1007;
                    case 1008:
                        return PayResources.PayTermErrMsg1008;
                    case 1009:
                        return PayResources.PayTermErrMsg1009;
                    case 1100:
                        return PayResources.PayTermErrMsg1100;
                    case 1101:
                        return PayResources.PayTermErrMsg1101;
                    case 1102:
                        return PayResources.PayTermErrMsg1102;
                    case 1103:
                        return PayResources.PayTermErrMsg1103;
                    case 1104:
                        return PayResources.PayTermErrMsg1104;
                    case 1105:
                        return PayResources.PayTermErrMsg1105;
                    case 1106:
                        return PayResources.PayTermErrMsg1106;
                    case 1201:
                        return PayResources.PayTermErrMsg1201;
                    case 1202:
                        return PayResources.PayTermErrMsg1202;
                    case 1400:
                        return PayResources.PayTermErrMsg1400;
                    case 1401:
                        return PayResources.PayTermErrMsg1401;
                    case 1402:
                        return PayResources.PayTermErrMsg1402;
                    case 1500:
                        return PayResources.PayTermErrMsg1500;
                    case 1501:
                        return PayResources.PayTermErrMsg1501;
                    case 1502:
                        return PayResources.PayTermErrMsg1502;
                    case 1503:
                        return PayResources.PayTermErrMsg1503;
                    case 1504:
                        return PayResources.PayTermErrMsg1504;
                    case 2000:
                        return PayResources.PayTermErrMsg2000;
                    case 2001:
                        return PayResources.PayTermErrMsg2001;
                    case 2002:
                        return PayResources.PayTermErrMsg2002;
                    case 2999:
                        return PayResources.PayTermErrMsg2999;
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Writes the header fields in the order Packet(string) reads them, then the serialized
            /// fields and ETX. STX goes in front and the XOR check byte at the end, the same
            /// framing as SendPacket. Head must be set, so a packet parsed from short or unknown
            /// text cannot be sent.
            /// </summary>
            public byte[] ToSend()
            {
                List<byte> items = new List<byte>();

                List<object> head = new List<object>();
                head.Add(Head.Protocol);
                head.Add(Head.ProtocolVersion);
                head.Add((char)Command);
                head.Add(SubCommand.Value);
                head.Add(Head.SourceID);
                head.Add(Head.DestinationID);
                // Session, packet ID and data length are zero-padded to four digits, so 7 becomes
                // "0007". PadLeft never shortens, so a value above 9999 takes five characters.
                head.Add(Head.SessionID.ToString().PadLeft(4, '0'));
                head.Add(PacketID.ToString().PadLeft(4, '0'));

                List<byte> data = new List<byte>();

                if (this.Data != null)
                {
                    object[] items_data = this.Data?.ToArray();
                    data = ToByte(items_data);
                }

                // The length counts bytes of the serialized fields, FS terminators included. One
                // field R with value 1001 gives 6 bytes and the header text "0006".
                var nn = data.Count;
                head.Add(nn.ToString().PadLeft(4, '0'));

                var head_out = ToByte(head.ToArray());

                items.AddRange(head_out);
                items.AddRange(data);
                items.Add(0x03); // End of text
                byte crc = PayTermEcrComm.GetCRC(items.ToArray(), items.Count);

                items.Insert(0, 0x02); // Start of text
                items.Add(crc);

                return items.ToArray();
            }

            /// <summary>
            /// Frame text without STX and the check byte, but with ETX still at the end. Any
            /// failure, such as a missing Head, gives an empty string.
            /// </summary>
            public string ToString() 
            { 
                try 
                {
                    var bytes = ToSend();
                    return PayTermEcrComm.encoding.GetString(bytes, 1, bytes.Length - 2);
                } 
                catch (System.Exception) 
                {
                    return "";
                } 
            }

            /// <summary>
            /// Serializes values by the SendPacket rules; Data items add their ID, value and FS,
            /// and nulls are skipped. ToSend uses it for both the header list and the field list.
            /// </summary>
            public static List<byte> ToByte(params object[] args)
            {
                List<byte> items = new List<byte>();

                foreach (var item in args)
                {
                    if (item == null)
                        continue;

                    var type = item.GetType();

                    if(type == typeof(Data))
                        items.AddRange((item as Data).ToData());
                    else if (type == typeof(bool))
                        items.Add((bool)item == true ? (byte)'1' : (byte)'0');
                    else if (type == typeof(decimal) || type == typeof(decimal?))
                        items.AddRange(encoding.GetBytes(item.ToString().Replace(",", ".")));
                    else if (type == typeof(int[]))
                        items.AddRange(((int[])item).Select(x => (byte)x));
                    else if (type == typeof(byte))
                        items.Add((byte)item);
                    else
                        items.AddRange(encoding.GetBytes(item.ToString()));
                }

                return items;                
            }
        }

        public void DiscardInBuffer()
        {
            if (SerialPort == null)
                return;

            SerialPort.DiscardInBuffer();
        }

        /// <summary>
        /// Checks the configured address and port first, giving codes 700 and 701. It then connects
        /// the client, which the property creates if needed. Host-not-found and timeout both become
        /// code 702. An already-connected socket is only logged, so a second call does not fail;
        /// other socket errors are rethrown unchanged.
        /// </summary>
        public void OpenTCP()
        {
            try
            {
                if(string.IsNullOrEmpty(Config.IpAddress))
                    throw new CommunicationException("Nie je nastavená IP adresa zariadenia.", TraceEventType.Error) {ErrorCode = 700};
                if(Config.TcpPort <= 0)
                    throw new CommunicationException("Nie je nastavený Port spojenia na zariadenie.", TraceEventType.Error) {ErrorCode = 701};

                Log($"TCPIP: Connecting to {Config.IpAddress}:{Config.TcpPort}", TraceEventType.Verbose);
                TcpClient.Connect(Config.IpAddress, Config.TcpPort);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                if(ex.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound)
                    throw new CommunicationException($"Zadaná IP adresa {Config.IpAddress}:{Config.TcpPort} nebola nájdená.", TraceEventType.Error) {ErrorCode = 702};
                else if(ex.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                    throw new CommunicationException($"Nepodarilo sa spojiť so zariadením. IP adresa {Config.IpAddress}:{Config.TcpPort}.", TraceEventType.Error) {ErrorCode = 702};
                else if(ex.SocketErrorCode == System.Net.Sockets.SocketError.IsConnected)
                    Log("TCPIP: Comunication IsConnected", TraceEventType.Verbose);
                else
                    throw;
            }
        }

        /// <summary>
        /// Opens only the link the configuration selects. Other communication types do nothing.
        /// </summary>
        public void Open()
        {
            if (commType == PtcCommType.RS232)
                SerialPort.OpenPort();

            if (commType == PtcCommType.TCPIP)
                OpenTCP();
        }

        public void ClosePort()
        {
            Close();
        }

        public void ClosePort(bool controlKeepOpenSettings)
        {
            Close(controlKeepOpenSettings);
        }

        /// <summary>
        /// Closes and discards the client. Assigning null through the property also closes the
        /// stream, so the next access builds a new TcpClient with fresh timeouts. Without a client
        /// this only logs.
        /// </summary>
        private void CloseTCP()
        {
            if (tcpClient != null)
            {
                TcpClient.Close();
                TcpClient = null;
                Log("TCPIP: Comunication closed", TraceEventType.Verbose);
            }
            else
                Log("TCPIP: Comunication object not exist", TraceEventType.Verbose);
        }

        /// <summary>
        /// TCP always disconnects. Serial closes the port only when it is open.
        /// </summary>
        public void Close()
        {
            if (commType == PtcCommType.TCPIP)
            {
                CloseTCP();
                return;
            }

            if (!IsOpen)
                return;

            SerialPort.ClosePort();
        }

        /// <summary>
        /// With controlKeepOpenSettings true, a TCP connection is left open. For serial, the flag
        /// is passed to the port's own ClosePort once the port is found open.
        /// </summary>
        public void Close(bool controlKeepOpenSettings)
        {
            if (commType == PtcCommType.TCPIP)
            {
                if(!controlKeepOpenSettings)
                    CloseTCP();
            }
            else
            {
                if (!IsOpen)
                    return;
                SerialPort.ClosePort(controlKeepOpenSettings);
            }
        }

        /// <summary>
        /// TCP always reports true; IsOpenTCP gives the socket state instead. For serial, reading
        /// the property creates the port if needed and returns its open state.
        /// </summary>
        public bool IsOpen 
        {
            get
            {
                if(commType == PtcCommType.TCPIP)
                    return true;
                
                return SerialPort != null && SerialPort.IsOpen;
            }
        }

        /// <summary>
        /// Write-only. It sets the receive timeout of the active link, in milliseconds for
        /// TcpClient, and both lazy getters call it with Config.ReadTimeout. Under TCP it reads the
        /// TcpClient property, which creates the client if needed.
        /// </summary>
        public int ReadTimeout
        {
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
        /// <summary>
        /// Always throws a CommunicationException with the code as ErrorCode. NAK (0x15) gets its
        /// own text; any other code gets a generic one.
        /// </summary>
        private void ThrowEx(int code)
        {
            string err = "Neznáma chyba.";
            if (code == 0x15)
                err = "Zariadenie je zaneprázdnené.";
            throw new CommunicationException(err) { ErrorCode = code };
        }
    }
}
