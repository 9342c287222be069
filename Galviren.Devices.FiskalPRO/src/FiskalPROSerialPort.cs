/*
 * Frames commands for a FiskalPRO device and reads its replies over a TCP connection or a serial
 * port, chosen on each call from the configuration's communication type. Commands go out either as
 * framed packets, whose replies carry a length and a checksum, or as ESC lines ending in CR LF,
 * whose replies are read up to a line feed. The TCP client, its stream and the serial port are
 * created lazily through properties, and each picks up the configured read timeout when it is
 * created. A caller sends a command first and then calls the matching receive method. Status bytes
 * other than 6 are turned into a CommunicationException by ThrowEx.
 */
using Galviren;
using Galviren.Comm;
using Galviren.Devices.FiskalPRO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Tools;
using Tools.Exception;
using static Tools.ConvertObjects.ValueConverter;

namespace Galviren.Devices.FiskalPRO
{
    [ComVisible(false)]
    class FiskalPROSerialPort
    {
        TcpClient tcpClient;
        NetworkStream stream;
        GalvirenSerialPort serialPort;
        int? serialPortNumber;
        /// <summary>
        /// Sent twice at the head of every framed packet, ahead of the two length bytes.
        /// </summary>
        const int StartChar = 0x01;
        /// <summary>
        /// Code page 1250 is used both to turn outgoing text into bytes and to turn replies back
        /// into strings.
        /// </summary>
        Encoding encoding = Encoding.GetEncoding(1250);

        public FiskalPROSerialPort(ConfigFiskalPRO config)
        {
            this.Config = config;
        }

        internal Action<string, TraceEventType> LogAction { get; set; }

        void Log(string text, TraceEventType eventType = TraceEventType.Information)
        {
            // Verbose messages, which carry command and reply contents, are passed on only in
            // debug mode; all other levels always reach LogAction.
            if (!GlobalGalviren.IsDebugMode && eventType == TraceEventType.Verbose)
                return;
            LogAction?.Invoke(text, eventType);
        }

        TcpClient TcpClient
        {
            get
            {
                if (tcpClient == null)
                {
                    // The new client is stored in the field before ReadTimeout is set, because
                    // that setter reads this property again; without the assignment it would keep
                    // creating clients. Setting Stream to null drops any stream that belonged to
                    // an earlier client.
                    tcpClient = new TcpClient();
                    tcpClient.SendTimeout = 5000;
                    this.ReadTimeout = Config.ReadTimeout;
                    Stream = null;
                }
                return tcpClient;
            }
            set
            {
                tcpClient = value;
                // Replacing the client, including with null in CloseTCP, closes and forgets the
                // old stream so the next read or write asks the current client for a new one.
                Stream = null;
            }
        }

        NetworkStream Stream
        {
            get
            {
                if (stream == null)
                {
                    // GetStream works only on a connected client, so OpenTCP or the reconnect in
                    // SendPacket must have run first.
                    stream = TcpClient.GetStream();
                }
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
                if (serialPort is null)
                {
                    // The port name is built from Config.Port; for example, a port of 3 gives
                    // "COM3".
                    serialPort = new GalvirenSerialPort("COM" + SerialPortNumber.ToString(), this.Config.Speed);
                    serialPort.Handshake = Handshake.None;
                    serialPort.DtrEnable = true;
                    serialPort.SerialPort.WriteTimeout = 5000;

                    // Messages from the serial port go through Log, so its verbose output is
                    // filtered by debug mode in the same way.
                    serialPort.LogAction = (a, b) => Log(a, b);

                    this.ReadTimeout = Config.ReadTimeout;

                    // serialPort is already assigned, so ComClearButffer reaches this same object
                    // through the property. Any failure is handed to HandleException, and the port
                    // is always closed again, so a newly created port starts closed.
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
            set => serialPort = value;
        }

        CommunicationType commType => Config.CommunicationType;

        public int SerialPortNumber
        {
            get => Config.Port;
            set => serialPortNumber = value;
        }

        void ComClearButffer()
        {
            if (commType == CommunicationType.TCPIP)
                return;
            SerialPort.OpenPort();
            // Anything the device sent before this point is thrown away, so it cannot be read
            // later as the reply to the next command.
            SerialPort.DiscardInBuffer();
            SerialPort.ClosePort();
        }

        public ConfigFiskalPRO Config { get; set; }

        public bool ReadBool()
        {
            // The reply's last byte is its status. A value of 6 means success; any other value
            // goes to ThrowEx, which always throws, so this method either returns true or raises a
            // CommunicationException.
            byte last = ReceiveParams().Last();

            if (last == 6)
                return true;
            else
                ThrowEx(last);

            return false; //here was ex
        }

        public int ReadByte(bool readESC = false)
        {
            byte[] response = ReceiveParams(readESC);
            // Returns only the first byte of the reply as an int and ignores any bytes after it.
            return response.First();
        }

        public bool CheckOK(string item)
        {
            // Same check as ReadBool but on a reply already turned into text; the character's code
            // is what is compared with 6 and passed to ThrowEx.
            char last = item.Last();

            if (last == 6)
                return true;
            else
                ThrowEx(last);

            return false; //here was ex
        }

        public bool CheckOK(byte[] item)
        {
            byte last = item.Last();

            if (last == 6)
                return true;
            else
                ThrowEx(last);

            return false; //here was ex
        }

        public string[] ReceivePars(char separator, int count, bool readESC = false)
        {
            // If there are fewer fields than expected and the reply has only one field, its first
            // character is taken as a device error code. Otherwise the mismatch is reported with
            // the raw fields. The code is the raw byte: CP1250 text of codes from 0x80 up is another character.
            byte[] answer = ReceiveParams(readESC);
            string[] result = encoding.GetString(answer).Split(new char[] { separator });

            if (result.Length < count)
            {
                if (result.Length == 1)
                {
                    // With a single field, the first raw byte of the reply is the error code, so
                    // ThrowEx throws here and the return is reached only when at least count
                    // fields were parsed.
                    byte exVal = answer.First();
                    ThrowEx(exVal);
                }
                else
                {
                    throw new Tools.MessageException(string.Format(Properties.Resources.FPro_CommBadCountAnswer, count, string.Join(",", result)));
                }
            }
            return result;
        }

        public byte[] ReceiveParams(bool readESC = false)
        {
            byte[] answer;

            // ESC commands are answered by a line, and framed commands by a length-prefixed
            // packet; the caller must choose the one that matches how the command was sent.
            if (readESC)
                answer = ReceiveDataLine();
            else
                answer = ReceiveData();

            // A reply that is null or empty never reaches the parsers; each case raises a
            // MessageException with its own message.
            if (answer == null)
                throw new Tools.MessageException(Properties.Resources.FPro_CommBadAnswer);

            if (answer.Length == 0)
                throw new Tools.MessageException(Properties.Resources.FPro_CommNonReadableAnswer);

            return answer;
        }

        public string ReceiveParamsString(bool readESC = false)
        {
            return encoding.GetString(ReceiveParams(readESC));
        }

        public int ReceiveLocIntValue(int locationNo)
        {
            // SendPacket writes each argument's text with no separator between them, so location 5
            // goes out as "FRLOC5".
            SendPacket("FRLOC", locationNo);
            string result = ReceiveParamsString();
            if (!string.IsNullOrEmpty(result))
            {
                // The reply must be longer than "Loc:'" and must contain "oc:'" after its first
                // character. If it does not, the result is 0; if the text cut out by Substring
                // does not convert to an int, the result is -9999.
                if (result.Length > "Loc:'".Length && result.IndexOf("oc:'") > 0)
                    return result.Substring("Loc:'", "'").ToInt(-9999).GetValueOrDefault(-9999);

                return 0;
            }
            return -9998;
        }

        public string ReceiveLocStringValue(int locationNo)
        {
            SendPacket("FRLOC", locationNo);
            string s = ReceiveParamsString();

            // Returns the text cut out after "Loc:'" by Substring, or null when the reply lacks
            // the marker.
            if (!string.IsNullOrEmpty(s) && s.Length > "Loc:'".Length && s.IndexOf("oc:'") > 0)
                return s.Substring("Loc:'", "'");

            return null;
        }

        private byte[] ReceiveData()
        {
            string stringValue = null;

            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                if (commType == CommunicationType.TCPIP)
                {
                    if (!Stream.CanRead)
                    {
                        throw new CommunicationException("TCPIP: Nie je možné čítať údaje.", TraceEventType.Error)
                        { ErrorCode = 900 };
                    }

                    // The length comes in two bytes, high byte first; for example, 0x01 then 0x2C
                    // gives 300. If the stream ends, ReadByte returns -1, the length comes out
                    // below 1 and error 901 is raised.
                    int lenMSB = Stream.ReadByte();
                    int lenLSB = Stream.ReadByte();
                    int len = lenMSB * 256 + lenLSB;
                    if (len < 1 || len > 65536)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommLenght, TraceEventType.Error)
                        { ErrorCode = 901 };
                    }
                    byte[] recData = new byte[len];
                    int readTotal = 0;
                    // Read may return fewer bytes than asked for, so reading repeats until len
                    // bytes have arrived or the stream returns nothing.
                    while (readTotal < len)
                    {
                        int readNow = Stream.Read(recData, readTotal, len - readTotal);
                        if (readNow <= 0)
                            break;
                        readTotal += readNow;
                    }

                    int crcRec = Stream.ReadByte();
                    // A trailing XOR checksum byte follows the data. On TCP it is compared only
                    // when Config.CheckCRC is true, while the serial branch below always compares
                    // it.
                    if (Config.CheckCRC == true && crcRec != GetCRC(recData, len))
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommCRCBad, TraceEventType.Error)
                        { ErrorCode = 902 };
                    }

                    // The reply is turned into text only in debug mode, since the verbose log line
                    // in finally is dropped otherwise.
                    if (GlobalGalviren.IsDebugMode)
                        stringValue = encoding.GetString(recData);
                    return recData;
                }
                else
                {

                    int lenMSB = SerialPort.ReadByte();
                    int lenLSB = SerialPort.ReadByte();
                    int len = lenMSB * 256 + lenLSB;

                    if (len < 1 || len > 65536)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommLenght, TraceEventType.Error)
                        { ErrorCode = 901 };
                    }

                    byte[] recData = SerialPort.ReadBytes(len).Select(b => (byte)b).ToArray();

                    int crcRec = SerialPort.ReadByte();

                    if (crcRec != GetCRC(recData.ToArray(), len))
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommCRCBad, TraceEventType.Error)
                        { ErrorCode = 902 };
                    }

                    if (GlobalGalviren.IsDebugMode)
                        stringValue = encoding.GetString(recData);
                    return recData;
                }
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                throw new CommunicationException(Properties.Resources.FPro_CommNotAnswer, TraceEventType.Error)
                { ErrorCode = 700 };
            }
            finally
            {
                // The wait time and the reply are logged whether the read succeeds or throws;
                // after a failure the reply shows as empty.
                stopwatch.Stop();
                Log($"Čakanie na odpoveď: {stopwatch.Elapsed.TotalMilliseconds}ms, odpoveď: '{(stringValue != null ? stringValue : "")}'", TraceEventType.Verbose);
            }
        }

        private byte[] ReceiveDataLine()
        {
            string stringValue = null;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                if (commType == CommunicationType.TCPIP)
                {
                    if (!Stream.CanRead)
                    {
                        throw new CommunicationException("TCPIP: Nie je možné čítať údaje.", TraceEventType.Error)
                        { ErrorCode = 900 };
                    }

                    // ESC replies have no length prefix, so reads continue until a line feed
                    // arrives or 1024 bytes have been taken as the whole line.
                    int len = 1024;

                    if (len < 1 || len > 65536)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommLenght, TraceEventType.Error)
                        { ErrorCode = 901 };
                    }
                    byte[] recData = new byte[len];
                    int x = 0;
                    do
                    {
                        int readNow = Stream.Read(recData, x, len - x);
                        if (readNow <= 0)
                            break;
                        x += readNow;
                    }
                    while (x < len && recData[x - 1] != (byte)'\n');
                    // Trims the buffer to the bytes actually received.
                    recData = recData.Take(x).ToArray();

                    if (GlobalGalviren.IsDebugMode)
                        stringValue = encoding.GetString(recData);
                    return recData;
                }
                else
                {
                    byte[] recData = SerialPort.ReadLine().Select(b => (byte)b).ToArray();

                    if (GlobalGalviren.IsDebugMode)
                        stringValue = encoding.GetString(recData);
                    return recData;
                }
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                throw new CommunicationException(Properties.Resources.FPro_CommNotAnswer, TraceEventType.Error)
                { ErrorCode = 700 };
            }
            finally
            {
                stopwatch.Stop();
                Log($"Čakanie na odpoveď: {stopwatch.Elapsed.TotalMilliseconds}ms, odpoveď: '{(stringValue != null ? stringValue : "")}'", TraceEventType.Verbose);
            }
        }

        public void SendPacket(params object[] args)
        {

            if (args == null)
                args = new object[0];

            List<byte> sendData = new List<byte>();

            foreach (var item in args)
            {
                // Null arguments are skipped and add nothing to the packet.
                if (item == null)
                    continue;

                Type t = item.GetType();
                if (t == typeof(bool))
                    sendData.Add((bool)item ? (byte)'1' : (byte)'0');
                else if (t == typeof(decimal) || t == typeof(decimal?))
                    sendData.AddRange(encoding.GetBytes(item.ToString().Replace(",", ".")));
                else if (t == typeof(int[]))
                    sendData.AddRange(((int[])item).Select(x => (byte)x));
                else
                    sendData.AddRange(encoding.GetBytes(item.ToString()));
            }

            int dataLen = sendData.Count;
            // The checksum covers only the data, taken before the header is inserted. For example,
            // data "AB" (0x41, 0x42) gives a checksum of 0x03 and the frame 01 01 00 02 41 42 03.
            byte crc = GetCRC(sendData.ToArray(), dataLen);

            sendData.Insert(0, StartChar);
            sendData.Insert(1, StartChar);
            sendData.Insert(2, (byte)(dataLen / 256));
            sendData.Insert(3, (byte)(dataLen % 256));
            sendData.Add(crc);

            SendPacket(sendData);
        }

        public void SendPacketESC(params object[] args)
        {
            if (args == null)
                args = new object[0];

            List<byte> sendData = new List<byte>();

            foreach (var item in args)
            {
                if (item == null)
                    continue;

                Type t = item.GetType();
                if (t == typeof(bool))
                    sendData.Add((bool)item ? (byte)'1' : (byte)'0');
                else if (t == typeof(decimal) || t == typeof(decimal?))
                    sendData.AddRange(encoding.GetBytes(item.ToString().Replace(",", ".")));
                else if (t == typeof(int[]))
                    sendData.AddRange(((int[])item).Select(x => (byte)x));
                else if (t == typeof(byte))
                    sendData.Add((byte)item);
                else
                    sendData.AddRange(encoding.GetBytes(item.ToString()));
            }

            // ESC commands get no header or checksum, only a CR LF ending; their replies must be
            // read with readESC set to true.
            sendData.Add((byte)'\r');
            sendData.Add((byte)'\n');
            SendPacket(sendData);
        }

        public void SendPacket(List<byte> sendData)
        {
            if (GlobalGalviren.IsDebugMode)
            {
                // Zero bytes are shown as '0' so the logged command text is not cut at a NUL.
                var sendText = $"{encoding.GetString(sendData.Select(x => x == 0 ? (byte)'0' : x).ToArray())}";
                Log($"Prikaz: {sendText}", TraceEventType.Verbose);
            }
            if (commType == CommunicationType.TCPIP)
            {
                try
                {
                    Stream.Write(sendData.ToArray(), 0, sendData.Count);

                    // This check sits inside the try, so finding the connection closed after the
                    // write also leads to the reconnect below.
                    if (!IsOpenTCP)
                        throw new CommunicationException(Properties.Resources.FPro_CommNotConnection, TraceEventType.Error)
                        { ErrorCode = 800 };
                }
                catch (Exception ex)
                {
                    var isTimeout = ex is SocketException && (ex as SocketException).SocketErrorCode == SocketError.TimedOut;
                    if (GlobalGalviren.IsDebugMode)
                    {
                        if (isTimeout)
                            Log($"TCPIP: TimeoutException, trying reconnect", TraceEventType.Error);

                        Log($"TCPIP: Stream closed, trying reconnect", TraceEventType.Error);
                    }
                    // On any failure the client is dropped, a new one is connected, and the packet
                    // is written once more. A second failure is not caught here and goes to the
                    // caller.
                    CloseTCP();
                    OpenTCP();
                    Stream.Write(sendData.ToArray(), 0, sendData.Count);
                }
            }
            else
            {
                Open();
                // Stale input is discarded before each serial write so the next read returns only
                // this command's reply.
                SerialPort.DiscardInBuffer();
                WriteBytes(sendData.ToArray(), 0, sendData.Count);
            }
        }

        public bool IsOpenTCP
        {
            get
            {
                // Both the client's and the socket's Connected flags must be true. Reading
                // TcpClient creates a new client when none exists, and such a client reports
                // false.
                if (TcpClient.Connected == false)
                    return false;
                if (TcpClient.Client.Connected == false)
                    return false;
                return true;
            }
        }

        void WriteBytes(byte[] data, int offset, int count)
        {
            SerialPort.Write(data, offset, count);
        }

        byte GetCRC(byte[] b, int len)
        {
            // The checksum is the XOR of the first len bytes; for example, 0x41 ^ 0x42 = 0x03, and
            // zero bytes give 0.
            byte crc = 0;
            for (int i = 0; i < len; i++)
                crc ^= b[i];
            return crc;
        }

        public void DiscardInBuffer()
        {
            if (SerialPort is null)
                return;

            SerialPort.DiscardInBuffer();
        }

        public void OpenTCP()
        {
            try
            {
                // The address and the port are checked before connecting and reported as errors
                // 700 and 701.
                if (string.IsNullOrEmpty(Config.IpAddress))
                    throw new CommunicationException(Properties.Resources.FPro_CommNotIP, TraceEventType.Error)
                    { ErrorCode = 700 };

                if (Config.TcpPort <= 0)
                    throw new CommunicationException(Properties.Resources.FPro_CommNotPort, TraceEventType.Error)
                    { ErrorCode = 701 };

                Log($"TCPIP: Connecting to {Config.IpAddress}:{Config.TcpPort}", TraceEventType.Verbose);
                TcpClient.Connect(Config.IpAddress, Config.TcpPort);
            }
            catch (SocketException ex)
            {
                // An unknown host and a connect timeout both become error 702 with different
                // messages. An already-connected socket is only logged, and any other socket error
                // is rethrown unchanged.
                if (ex.SocketErrorCode == SocketError.HostNotFound)
                    throw new CommunicationException(string.Format(Properties.Resources.FPro_CommIPNotFound, Config.IpAddress, Config.TcpPort), TraceEventType.Error)
                    { ErrorCode = 702 };

                if (ex.SocketErrorCode == SocketError.TimedOut)
                    throw new CommunicationException(string.Format(Properties.Resources.FPro_CommCantConnect, Config.IpAddress, Config.TcpPort), TraceEventType.Error)
                    { ErrorCode = 702 };

                if (ex.SocketErrorCode == SocketError.IsConnected)
                    Log($"TCPIP: Comunication IsConnected", TraceEventType.Verbose);
                else
                    throw;
            }
        }
        public void Open()
        {
            // Only the serial port is opened here; the TCP connection is made by OpenTCP or by the
            // reconnect in SendPacket.
            if (commType == CommunicationType.RS232)
                SerialPort.OpenPort();
        }

        public void ClosePort()
        {
            Close();
        }

        public void ClosePort(bool controlKeepOpenSettings)
        {
            Close(controlKeepOpenSettings);
        }

        void CloseTCP()
        {
            if (tcpClient != null)
            {
                // Closing the client and then setting the property to null also closes its stream
                // through the setter, and the next use of TcpClient creates a new, unconnected
                // client.
                TcpClient.Close();
                TcpClient = null;
                Log($"TCPIP: Comunication closed", TraceEventType.Verbose);
            }
            else Log($"TCPIP: Comunication object not exist", TraceEventType.Verbose);
        }
        public void Close()
        {
            if (commType == CommunicationType.TCPIP)
            {
                CloseTCP();
                return;
            }
            if (IsOpen == false)
                return;

            SerialPort.ClosePort();
        }

        public void Close(bool controlKeepOpenSettings)
        {
            if (commType == CommunicationType.TCPIP)
            {
                // With controlKeepOpenSettings true the TCP connection stays up; for serial the
                // flag is passed on to the port's own ClosePort.
                if (controlKeepOpenSettings == false)
                    CloseTCP();
                return;
            }
            if (IsOpen == false)
                return;

            SerialPort.ClosePort(controlKeepOpenSettings);
        }
        public bool IsOpen
        {
            get
            {
                // TCP always reports open; the real connection state is in IsOpenTCP.
                if (commType == CommunicationType.TCPIP)
                    return true;
                else
                {
                    if (SerialPort is null)
                        return false;
                    return SerialPort.IsOpen;
                }
            }
        }
        public int ReadTimeout
        {
            set
            {
                // Applies only to the transport currently configured; for serial it creates the
                // port if it does not exist yet.
                Log($"{CommunicationType.TCPIP}: ReadTimeout se to {value}ms", TraceEventType.Verbose);
                if (commType == CommunicationType.TCPIP)
                    TcpClient.ReceiveTimeout = value;
                else
                    SerialPort.ReadTimeout = value;
            }
        }
        public int SendTimeout
        {
            set
            {
                Log($"{CommunicationType.TCPIP}: SendTimeout se to {value}ms", TraceEventType.Verbose);
                // The serial port ignores this value; its write timeout stays at the 5000 ms set
                // when it was created.
                if (commType == CommunicationType.TCPIP)
                    TcpClient.SendTimeout = value;
            }
        }

        void ThrowEx(int code)
        {
            // Unmatched codes, and code 0x09, keep this unknown-error message.
            string msg = Properties.Resources.FPro_CommUnknowError;
            switch (code)
            {
                case 0x01: msg = Properties.Resources.FPro_CommPaperOut; break;
                case 0x02: msg = Properties.Resources.FPro_CommPaperError; break;
                case 0x03: msg = Properties.Resources.FPro_CommFMError; break;
                case 0x04: msg = Properties.Resources.FPro_CommError; break;
                case 0x05: msg = Properties.Resources.FPro_CommLastPaperCancel; break;
                case 0x06: msg = Properties.Resources.FPro_CommOK; break;
                case 0x07: msg = Properties.Resources.FPro_CommNeedZReport; break;
                case 0x08: msg = Properties.Resources.FPro_CommOpenDay; break;
                case 0x09: break;
                case 0x0A: msg = Properties.Resources.FPro_CommErrorTime; break;
                case 0x0B: msg = Properties.Resources.FPro_CommTimeSet; break;
                case 0x0C: msg = Properties.Resources.FPro_CommNotAllowed; break;
                case 0x0D: msg = Properties.Resources.FPro_CommMasterReset; break;
                case 0x0E: msg = Properties.Resources.FPro_CommZReportOne; break;
                case 0x0F: msg = Properties.Resources.FPro_CommPaymentError; break;
                case 0x10: msg = Properties.Resources.FPro_CommCardPayment; break;
                case 0x12: msg = Properties.Resources.FPro_CommCartPaymentSuccess; break;

                case 0x1B: msg = "Neplatný index DPH"; break;
                case 0x14: msg = Properties.Resources.FPro_CommFiscalError; break;
                case 0x15: msg = Properties.Resources.FPro_CommInfo; break;
                case 0x16: msg = Properties.Resources.FPro_CommError2; break;
                case 0x17: msg = Properties.Resources.FPro_CommFatalError; break;
                case 0x1C: msg = Properties.Resources.FPro_DataNotFound; break;
                case 0x1D: msg = "V testovacom režime nie je možné vykonať Z report"; break;
                case 0x18: msg = Properties.Resources.FPro_CommNeedZReport2; break;
                #region FPRO EKasa
                case 0x24: msg = Properties.Resources.FPro_CommNotSumDoklad; break;
                case 0x25: msg = Properties.Resources.FPro_EKasaBlockActDoklad; break;

                // Codes 42 to 47 are decimal, so they are 0x2A to 0x2F and do not clash with the
                // hex cases above.
                case 42: msg = Properties.Resources.FPro_EKasaBlockDoklad; break;
                case 43: msg = "Neplatné číslo zákazníka."; break;
                case 44: msg = "Neplatné ID pre návrat."; break;
                case 45: msg = "Neplatný názov položky."; break;
                case 46: msg = "Neplatné referenčné číslo."; break;
                case 47: msg = "Neplatné číslo paragónu."; break;

                case 0xB0: msg = Properties.Resources.FPro_EKasaOfflineDataSending; break;
                case 0xB1: msg = "Neočekávaná chyba. Kontaktujte servis FiskalPro"; break;
                case 0xB2: msg = "Zastavujem posielanie offline dokladov"; break;
                case 0xB3: msg = "Doklad má veľa položiek. max 100 - 150"; break;
                case 0xB4: msg = "Nie je možné uplatniť poukaz. Možné dôvody: hodnota poukazu je vyžšia ako tovaru, iná dph, hodnota musí byť záporná."; break;
                case 0xB5: msg = "Chyba dát pre príkaz FTGETPRN"; break;
                case 0xB6: msg = "Nie je nastavena poloha. Pre mód PORTABLE musí byť vždy nastavená poloha."; break;
                case 0xB7: msg = "Neplatný PIN pre návrat na kartu."; break;
                case 0xB8: msg = "Neplatný doklad nesmie obsahovať ID zákazníka."; break;
                case 0xB9: msg = "Nie je možné ukončiť doklad bez položiek."; break;
                case 0xBA: msg = "Chyba zľavy na položku. Zľava nie je v rovnakej DPH ako zlavňovaná položka, alebo je zľava väčšia ako hodnota. Alebo doklad neobsahuje položky."; break;
                case 0xC0: msg = "Chyba licencie zaokrúhlenia."; break;
                #endregion
            }
            // Every code ends in an exception, including 0x06, and the device's code is copied
            // into ErrorCode so callers can tell the errors apart.
            CommunicationException ex = new CommunicationException(msg);
            ex.ErrorCode = code;
            ex.EventTypeApp = TraceEventType.Error;
            throw ex;
        }
    }
}
