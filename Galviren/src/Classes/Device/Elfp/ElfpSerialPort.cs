using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Galviren.Thread;
using System.Threading;

namespace Galviren.Classes.Device.Elfp
{
    /// <summary>
    /// Holds one device connection. Ports and sockets are created lazily on first use, and commType
    /// is read from Config on every call, so a change to Config changes which branch each method
    /// takes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class ElfpSerialPort
    {
        /// <summary>
        /// One link-layer frame: header fields, an optional payload and a two-byte checksum. It is
        /// used both to build frames for sending and to hold frames parsed by ReceiveFrameRS232.
        /// </summary>
        class Frame
        {
            /// <summary>
            /// Cache for Type. Once decoded it is never recomputed, so CTRL must be set before Type
            /// is first read.
            /// </summary>
            private FrameType? type;
            /// <summary>
            /// Checksum cache behind FCS. It stays null until FCS is first read or until
            /// ReceiveFrameRS232 stores the received checksum here.
            /// </summary>
            private List<byte> fcs;
            /// <summary>
            /// Start byte. A null value, like a null DST, SRC or CTRL, falls back to a default only
            /// when GetFrame serializes the frame; here the default is 0xAA.
            /// </summary>
            public int? STB { get; set; }
            /// <summary>
            /// Destination address, 0x02 when null on output. Senders set it from Config.LinkedNo,
            /// and the reader only accepts frames whose second byte is 0x01.
            /// </summary>
            public int? DST { get; set; }
            /// <summary>
            /// Source address, 0x01 when null on output, which matches the address the receiver
            /// waits for in incoming frames.
            /// </summary>
            public int? SRC { get; set; }
            /// <summary>
            /// Control byte holding the frame type, the sequence numbers and the 0x10 poll/final
            /// bit. It becomes 0x93, the U_SNRM value, when null on output.
            /// </summary>
            public int? CTRL { get; set; }
            /// <summary>
            /// Payload with stuffing removed. When it is non-null GetFrame writes a length byte in
            /// front of it; when it is null no length byte is written.
            /// </summary>
            public List<byte> DATA { get; set; }

            public FrameType Type
            {
                get
                {
                    if (type != null) { return type.Value; }
                    if (CTRL == null) { throw new Tools.MessageException("EFox neodpovedal správne.", System.Diagnostics.TraceEventType.Error, new Tools.MessageException("CTRL je null.")); }
                    switch (CTRL.Value)
                    {
                        case (byte)FrameType.U_SNRM:
                            type = FrameType.U_SNRM; break;
                        case (byte)FrameType.U_DISC:
                            type = FrameType.U_DISC; break;
                        case (byte)FrameType.U_UA:
                            type = FrameType.U_UA; break;
                        case (byte)FrameType.U_FRMR:
                            type = FrameType.U_FRMR; break;
                        default:
                            // Masking out only the three Nr bits leaves the type bits plus the
                            // poll/final bit, so S frames are recognised only with that bit set
                            // (0x11 or 0x15).
                            if ((~(int)FrameType.S_Nr_Mask & CTRL.Value) == (int)FrameType.S_RNR)
                            {
                                type = FrameType.S_RNR;
                            }
                            else if ((~(int)FrameType.S_Nr_Mask & CTRL.Value) == (int)FrameType.S_RR)
                            {
                                type = FrameType.S_RR;
                            }
                            else if ((~((int)FrameType.I_Nr_Mask | (int)FrameType.I_Ns_Mask) & CTRL.Value) == (int)FrameType.I)
                            {
                                type = FrameType.I;
                            }
                            break;
                    }
                    if (type != null) { return type.Value; }
                    throw new Tools.MessageException("EFox neodpovedal správne.", System.Diagnostics.TraceEventType.Error, new Tools.MessageException("CTRL je neznáme: " + CTRL.Value));

                }
            }
            public int I_Ns
            {
                get
                {
                    if (this.Type == FrameType.I)
                    {
                        // maska: <Nr 3 bit><Ns 3 bit><P-F 1 bit><Value 0>
                        return (CTRL.Value & (int)FrameType.I_Ns_Mask) >> 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            public int I_Nr
            {
                get
                {
                    if (this.Type == FrameType.I)
                    {
                        // maska: <Nr 3 bit><Ns 3 bit><P-F 1 bit><Value 0>
                        return (CTRL.Value & ((int)FrameType.I_Nr_Mask)) >> 5;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            /// <summary>
            /// Nr of an RR or RNR frame, taken from bits 5–7. Example: an RR with Nr 5 has CTRL
            /// 0xB1, and (0xB1 &amp; 0xE0) &gt;&gt; 5 = 5.
            /// </summary>
            public int S_Nr
            {
                get
                {
                    if (this.Type == FrameType.S_RNR || this.Type == FrameType.S_RR)
                    {
                        // maska: <Nr 3 bit><sSSS 3 bit><P-F 1 bit><Value 01>

                        return (CTRL.Value & (int)FrameType.S_Nr_Mask) >> 5;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            public int I_S_Nr
            {
                get
                {
                    if (this.Type == FrameType.I || this.Type == FrameType.S_RNR || this.Type == FrameType.S_RR)
                    {
                        // maska: <Nr 3 bit><Ns 3 bit><P-F 1 bit><Value 0>
                        // maska: <Nr 3 bit><sSSS 3 bit><P-F 1 bit><Value 01>
                        return (CTRL.Value & (int)FrameType.I_Nr_Mask) >> 5;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            /// <summary>
            /// Computes the checksum from the current fields on first read and caches it; a later
            /// change to DST, SRC, CTRL or DATA does not refresh it. ReceiveFrameRS232 assigns the
            /// received bytes here, so GetFrame would echo those bytes rather than recompute them.
            /// </summary>
            public List<byte> FCS
            {
                get
                {
                    if (fcs == null)
                    {
                        fcs = GetFCS();
                    }
                    return fcs;
                }
                set
                {
                    fcs = value;
                }
            }

            /// <summary>
            /// Computes a CRC-16 with polynomial 0x1021, initial value 0, most significant bit
            /// first and no final XOR. It runs over the stuffed body from GetFrame(true), so
            /// doubled 0xAA bytes are part of the checksummed input, while the start byte and the
            /// checksum itself are not. Unlike the FCS property it always recomputes, which is what
            /// ReceiveFrameRS232 relies on. The result is returned low byte first, so 0x1234
            /// becomes [0x34, 0x12].
            /// </summary>
            public List<byte> GetFCS()
            {

                List<byte> data1 = this.GetFrame(true);

                ushort i;
                ushort j;
                ushort c;
                ushort crc = 0;

                ushort poly = 0x1021;
                for (i = 0; i < data1.Count; i++)
                {
                    c = data1[i];
                    // Moving the data byte into bits 8–15 lets each of the eight rounds test one
                    // data bit against the top bit of crc.
                    c = (ushort)(c << 8);
                    for (j = 0; j < 8; j++)
                    {
                        if (((crc ^ c) & 0x8000) != 0)
                            crc = (ushort)((crc << 1) ^ poly);
                        else
                            crc = (ushort)(crc << 1);
                        c = (ushort)(c << 1);
                    }
                }
                // The checksum bytes are appended after stuffing, and GetFrame doubles a checksum
                // byte equal to 0xAA, as the reader in ReceiveFrameRS232 expects.
                return new List<byte>() { (byte)(crc % 256), (byte)(crc / 256) };

            }

            /// <summary>
            /// Vráti kompletný rámec v hexadecimálnej podobe. Prekonvertuje tiež byty ako napr. 170 na 170, 170.
            /// </summary>
            /// <returns></returns>
            public List<byte> GetFrame()
            {
                // Complete wire form: the start byte, the stuffed body and the stuffed checksum.
                return GetFrame(false);
            }

            /// <summary>
            /// Writes DST, SRC, CTRL and, when DATA is set, the length byte and the data, then
            /// doubles every 0xAA. With forFCSCounting false it also puts the start byte in front
            /// and appends the FCS bytes with their own doubling; with true it returns only the
            /// stuffed body, as GetFCS needs. Example: DST 2, SRC 1, CTRL 0x11 and no data give AA
            /// 02 01 11 followed by the two checksum bytes.
            /// </summary>
            private List<byte> GetFrame(bool forFCSCounting)
            {
                List<byte> frame = new List<byte>();
                frame.Add((byte)(DST ?? 0x02));
                frame.Add((byte)(SRC ?? 0x01));
                frame.Add((byte)(CTRL ?? 0x93));

                // The length byte counts itself, so three data bytes give 4. With
                // MaxDataLengthForIFrame at 251 the largest value is 252, which still fits one
                // byte.
                if (DATA != null)
                {
                    // Pridá sa dĺžka dát (dĺžka dát + byte dĺžky)
                    frame.Add((byte)(DATA.Count + 1));

                    // Pridajú sa dáta
                    frame.AddRange(DATA);

                }

                // konvertnutie bytov 170 na 170, 170
                for (int i = 0; i < frame.Count; i++)
                {
                    // Insert places a second 0xAA before this one. The extra i++ steps over the
                    // pair so the copy is not doubled again, which would otherwise loop forever.
                    // Example: 02 AA 11 becomes 02 AA AA 11.
                    if (frame[i] == 0xAA)
                    {
                        frame.Insert(i, 0xAA);
                        i++;
                    }
                }

                if (forFCSCounting == false)
                {
                    // The start byte is added after stuffing, so it is not doubled.
                    frame.Insert(0, (byte)(STB ?? 0xAA));

                    // Reading FCS here computes and caches the checksum if it was not already set.
                    foreach (byte fcsByte in FCS)
                    {
                        frame.Add(fcsByte);
                        if (fcsByte == 0xAA)
                        {
                            frame.Add(0xAA);
                        }
                    }
                }
                return frame;
            }

            /// <summary>
            /// Raw received bytes, stuffing included, set only by ReceiveFrameRS232.
            /// </summary>
            public List<int> ReadedData { get; set; }
        }

        /// <summary>
        /// Thrown by ReceiveFrameRS232 when the received checksum differs from the recomputed one.
        /// That same method catches it and rethrows it wrapped in FrameNotReceivedException.
        /// </summary>
        [Serializable]
        public class FrameCSCException : Tools.MessageException
        {
            public FrameCSCException()
            {
            }

            public FrameCSCException(string message) : base(message)
            {
            }

            public FrameCSCException(string message, Exception inner) : base(message, inner)
            {
            }

            /// <summary>
            /// Serialization constructor, which the [Serializable] attribute needs for the
            /// exception state to round-trip.
            /// </summary>
            protected FrameCSCException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }

            public FrameCSCException(string message, System.Diagnostics.TraceEventType type, Exception inner, params object[] customData) : base(message, type, inner, customData)
            {
            }
        }

        /// <summary>
        /// Signals that no valid frame arrived, either because of a read timeout or a checksum
        /// mismatch. Write counts these and polls again with RR before rethrowing the first one.
        /// </summary>
        [Serializable]
        public class FrameNotReceivedException : Tools.MessageException
        {
            public FrameNotReceivedException()
            {
            }

            public FrameNotReceivedException(string message) : base(message)
            {
            }

            public FrameNotReceivedException(string message, Exception inner) : base(message, inner)
            {
            }

            protected FrameNotReceivedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }

            public FrameNotReceivedException(string message, System.Diagnostics.TraceEventType type, Exception inner, params object[] customData) : base(message, type, inner, customData)
            {
            }
        }

        private enum FrameType : int
        {
            None = 0,
            U_SNRM = 147,
            U_DISC = 83,
            U_UA = 115,
            U_FRMR = 151,
            S_RR = 17,
            S_RNR = 21,
            S_Nr_Mask = 224,
            I = 16,
            I_Ns_Mask = 14,
            I_Nr_Mask = 224,
        }

        /// <summary>
        /// TCP objects, created lazily by the TcpClient and Stream properties and cleared by
        /// CloseTCP.
        /// </summary>
        TcpClient tcpClient = null;
        NetworkStream stream = null;
        /// <summary>
        /// Created on first access of the SerialPort property.
        /// </summary>
        GalvirenSerialPort serialPort;

        /// <summary>
        /// Port number found by automatic detection and cached here; it is ignored when
        /// Config.PortAuto is false.
        /// </summary>
        int? serialPortNumber = null;

        /// <summary>
        /// Android USB transport, supplied from outside through the UsbSerialPort setter.
        /// </summary>
        UsbSerialPort usbSerialPort = null;

        List<byte> inputBuffer = new List<byte>();

        private const int MaxDataLengthForIFrame = 251;

        private ConfigFPElcom config;

        /// <summary>
        /// Frame type last sent in RS232 mode. Write checks it after a UA to tell an answer to DISC
        /// from an answer to SNRM.
        /// </summary>
        private FrameType lastSendFrameType = FrameType.None;

        string sdm = "ndm";
        string sds = "notready";
        byte nsl_received_by_device = 0;
        byte nrl_received_frames = 0;

        /// <summary>
        /// Last valid frame from the device. Write chooses its next frame from it, and null forces
        /// a new SNRM.
        /// </summary>
        Frame lastReceivedFrame = null;

        /// <summary>
        /// True until the first SNRM is sent after construction or after a reset.
        /// </summary>
        bool firstFrame = true;

        /// <summary>
        /// In milliseconds; the ReadTimeout setter also pushes new values to the active TCP client
        /// or serial port.
        /// </summary>
        int readTimeout = 5000;

        /// <summary>
        /// Only stores the configuration; ports and sockets are created on first use.
        /// </summary>
        public ElfpSerialPort(ConfigFPElcom config)
        {
            this.Config = config;
        }

        /// <summary>
        /// On first access this creates a client with a 5000 ms send timeout, applies
        /// Config.DotReadTimeout through ReadTimeout and drops any old stream. The ReadTimeout
        /// setter reads this property again, but the field is already assigned by then, so no
        /// second client is made. Setting null, as CloseTCP does, also closes the stream, and the
        /// next read creates a fresh client that is not yet connected.
        /// </summary>
        private TcpClient TcpClient
        {
            get
            {
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient();
                    tcpClient.SendTimeout = 5000;
                    this.ReadTimeout = this.Config.DotReadTimeout;
                    this.Stream = null;
                }
                return tcpClient;
            }
            set
            {
                tcpClient = value;
                this.Stream = null;
            }
        }

        /// <summary>
        /// Obtained lazily from the client. GetStream needs a connected socket, so OpenTCP has to
        /// succeed first. The setter closes the previous stream before replacing it.
        /// </summary>
        private NetworkStream Stream
        {
            get
            {
                if (stream == null)
                {
                    stream = TcpClient.GetStream();
                }
                return stream;
            }
            set
            {
                if (stream != null)
                {
                    stream.Close();
                }
                stream = value;
            }
        }


        /// <summary>
        /// Builds the port on first access as COM plus SerialPortNumber, with Config.Speed, 8 data
        /// bits, no parity, one stop bit and code page 1250 text. USB mode gets
        /// Config.DotReadTimeout and LF as NewLine for ReadLine. Other modes use 500 ms or a debug
        /// value, which bounds each ReadByte in ReceiveFrameRS232. The port is opened once to
        /// discard stale input and then closed again, so callers must open it through Open or
        /// OpenPort, and errors from that clearing are only logged.
        /// </summary>
        private GalvirenSerialPort SerialPort
        {
            get
            {

                if (serialPort == null)
                {

                    // The setter assigns the field first, so the SerialPort reads made inside
                    // ReadTimeout and ComClearButffer return this object instead of recursing.
                    SerialPort = new GalvirenSerialPort("COM" + this.SerialPortNumber.ToString(), this.Config.Speed, Parity.None, 8, StopBits.One);
                    if (this.commType == ElfpConnType.USB)
                    {
                        this.ReadTimeout = this.Config.DotReadTimeout;
                        serialPort.NewLine = "\n";
                    }
                    else if (GlobalGalviren.IsDebugParams("LogEFoxSerialPort"))
                    {
                        serialPort.ReadTimeout = GlobalGalviren.DebugModeParams.GetValueInt("EFoxRS232TestTimeout") ?? 500;
                    }
                    else
                    {
                        serialPort.ReadTimeout = 500;
                    }

                    serialPort.Encoding = Encoding.GetEncoding(1250);
                    try
                    {
                        this.ComClearButffer();
                    }
                    catch (Exception ex)
                    {
                        // V prípade RETENCION USB môže nastať problém ak to preberie aplikácia Caja Automática EFox. 
                        GlobalGalviren.HandleException(ex, false);
                    }
                    finally
                    {
                        // Closing here also covers a clear that failed after the port was opened.
                        this.SerialPort.ClosePort();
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
        /// With Config.PortAuto it picks the first Windows port whose number is above 0 and whose
        /// friendly name, after ToLowerOrEmpty, contains the searched text; it caches that number
        /// and logs it. A null port list is treated as empty, and no match throws MessageException.
        /// Without PortAuto it returns Config.Port, and the cache is not used.
        /// </summary>
        public int SerialPortNumber
        {
            get
            {
                if (this.Config.PortAuto)
                {
                    if (this.serialPortNumber != null) { return this.serialPortNumber.Value; }
                    var ports = GalvirenSerialPort.GetPortNamesFromWIN();
                    if (ports == null) { ports = new List<GalvirenSerialPort.SerialPortDTO>(); }
                    var Efox = ports.Where(x => x.PortNo > 0 && x.PortFriendlyName.ToLowerOrEmpty().Contains("efox")).FirstOrDefault();
                    if (Efox != null)
                    {
                        this.serialPortNumber = Efox.PortNo;
                        GlobalGalviren.ServerManager.LogAction(string.Format("EFox nájdený na porte {0} ({1})", Efox.PortName, Efox.PortFriendlyName));
                        return this.serialPortNumber.Value;
                    }

                    throw new Tools.MessageException("Fiskálny modul EFox nie je pripojený k počítaču.", System.Diagnostics.TraceEventType.Error);
                }
                else
                {
                    return this.Config.Port;
                }
            }
            set
            {
                serialPortNumber = value;
            }
        }

        /// <summary>
        /// Must be assigned before any Android USB operation. Reading it while it is null throws
        /// CommunicationException with ErrorCode 991, which is why IsOpen tests the field instead.
        /// </summary>
        public UsbSerialPort UsbSerialPort
        {
            get
            {
                if (this.usbSerialPort == null)
                {
                    throw new CommunicationException(Galviren.Properties.Resources.UsbCommunicationNotInitialized, System.Diagnostics.TraceEventType.Error) { ErrorCode = 991 };
                }
                return this.usbSerialPort;
            }
            set
            {
                usbSerialPort = value;
            }
        }

        private ElfpConnType commType
        {
            get
            {
                return this.Config.CommType;
            }
        }

        public ConfigFPElcom Config
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
            }
        }

        private List<byte> InputBuffer
        {
            get
            {
                return inputBuffer;
            }
            set
            {
                inputBuffer = value;
            }
        }

        /// <summary>
        /// Returns the RS232 link state to its values before a connection, so the next Write pass
        /// sends SNRM again.
        /// </summary>
        private void ResetLocalState()
        {
            lastSendFrameType = FrameType.None;
            this.sdm = "ndm";
            this.sds = "notready";
            this.nsl_received_by_device = 0;
            this.nrl_received_frames = 0;
            firstFrame = true;
            this.lastReceivedFrame = null;
        }

        /// <summary>
        /// In TCP/IP, USB and Android USB modes the bytes are sent as they are. RS232 wraps them in
        /// the frame exchange below and returns only once finish is set, after which the received
        /// payload is appended to InputBuffer for ReadLine. Receive failures are retried and
        /// otherwise propagate as FrameNotReceivedException.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (commType == ElfpConnType.TCPIP)
            {
                // A failed write, or a connection found dead after the write, triggers one
                // reconnect and one more write; an error on that second write propagates.
                try
                {
                    this.Stream.Write(buffer.ToArray(), 0, count);
                    if (this.IsOpenTCP == false)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommNotConnection, System.Diagnostics.TraceEventType.Error)
                        { ErrorCode = 800 };
                    }
                }
                catch (Exception)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Stream closed, trying reconnect"));
                    }
                    this.CloseTCP();
                    this.OpenTCP();
                    this.Stream.Write(buffer.ToArray(), 0, count);
                }
            }
            else if (commType == ElfpConnType.USB)
            {
                this.SerialPort.Write(buffer, offset, count);
            }
            else if (commType == ElfpConnType.AndroidUSB)
            {
                this.UsbSerialPort.Write(buffer, ReadTimeout);
            }
            else
            {
                bool processIsFish = ASCIIEncoding.ASCII.GetString(buffer).Contains("DISCONNECT");
                bool finish = false;
                List<byte> bufferImport = new List<byte>();

                // Nevyhnutná hodnota nastavená na niečo viac ako 0.      
                List<byte> buffer_to_send = buffer.ToList();
                // Counts polls in which the device acknowledged nothing new while data is still
                // waiting to be sent; more than 5 ends the link with DISC.
                int wait_for_device_ready_count = 0;
                // Časovač na testovacie účely.
                int wait_for_not_ready_count = 0;
                // Start of a stretch of RNR replies after all data was sent; once it lasts more
                // than 3 seconds the link is disconnected.
                DateTime? start_timer_for_wait_for_not_ready = null;
                // Counts those 3-second expiries; more than 15 ends the loop even when the debug
                // resend option keeps refilling the buffer.
                int wait_for_not_ready_count_cyclingSend = 0;

                int wait_for_buffer_ready_count = 0;
                DateTime? start_timer_for_wait_for_buffer_ready = null;

                // Prvý cyklus while
                do
                {
                    // No link yet, or state cleared by ResetLocalState after a DISC: begin with
                    // SNRM and wait for UA.
                    if (firstFrame || lastReceivedFrame == null)
                    {
                        this.SendUFrame(FrameType.U_SNRM);
                        firstFrame = false;
                        sdm = "ndm";
                        lastSendFrameType = FrameType.U_SNRM;
                    }
                    else if (lastReceivedFrame.Type == FrameType.U_FRMR)
                    {
                        // FRMR means the device rejected a frame, so the link is set up again with
                        // SNRM.
                        this.SendUFrame(FrameType.U_SNRM);
                        sds = "notready";
                        sdm = "ndm";
                        lastSendFrameType = FrameType.U_SNRM;
                    }
                    else if (lastReceivedFrame.Type == FrameType.U_UA)
                    {
                        sds = "notready";
                        // A UA that answers DISC gets a new SNRM. A UA that answers SNRM completes
                        // setup, so the counters restart at 0 and the first poll goes out.
                        if (lastSendFrameType == FrameType.U_DISC)
                        {
                            this.SendUFrame(FrameType.U_SNRM);
                            lastSendFrameType = FrameType.U_SNRM;
                        }
                        else
                        {
                            this.ResetLocalState();
                            firstFrame = false;
                            sdm = "nrm";
                            if (sds == "ready" && buffer_to_send.Count > 0)
                            {
                                lastSendFrameType = FrameType.I;
                                SendIFrame(nsl_received_by_device, nrl_received_frames, buffer_to_send.Take(MaxDataLengthForIFrame).ToList());
                            }
                            else
                            {
                                lastSendFrameType = FrameType.S_RR;
                                SendSFrame(FrameType.S_RR, nrl_received_frames);
                            }
                        }
                    }
                    else if (lastReceivedFrame.Type == FrameType.I || lastReceivedFrame.Type == FrameType.S_RR || lastReceivedFrame.Type == FrameType.S_RNR)
                    {

                        bool pokracuj = true;

                        // Importujeme dáta
                        if (lastReceivedFrame.Type == FrameType.I)
                        {
                            // A repeat of the frame just imported is ignored. The subtraction is
                            // cast to byte before the modulo, so nrl 0 gives (byte)-1 = 255 and
                            // 255 % 8 = 7, the number before 0.
                            if (lastReceivedFrame.I_Ns != (byte)(nrl_received_frames - 1) % 8)
                            {
                                // Potwierdzenie
                                if (lastReceivedFrame.I_Ns == nrl_received_frames)
                                {
                                    bufferImport.AddRange(lastReceivedFrame.DATA);
                                    if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test"))
                                        GlobalGalviren.ServerManager.LogAction("ImportBuffer: " + GlobalGalviren.Join(bufferImport.ToList().Select(x => string.Format("{0}({1:x2})({2})", (x.ToString("000")), x, x > 32 ? ((char)x).ToString() : "")).ToList()));
                                    nrl_received_frames = (byte)((nrl_received_frames + 1) % 8);
                                }
                                else
                                {
                                    // Any other Ns means frames were lost, so the link is dropped
                                    // with DISC.
                                    pokracuj = false;
                                    lastSendFrameType = FrameType.U_DISC;
                                    this.SendUFrame(FrameType.U_DISC);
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
                        if (pokracuj)
                        {
                            bool send_data = true;
                            // S
                            if (lastReceivedFrame.I_S_Nr == (nsl_received_by_device + 1) % 8)
                            {
                                nsl_received_by_device = (byte)((nsl_received_by_device + 1) % 8);
                                buffer_to_send.RemoveRange(0, buffer_to_send.Count > MaxDataLengthForIFrame ? MaxDataLengthForIFrame : buffer_to_send.Count);

                                finish = InputBuffer.Count > 0;
                            }
                            else if (lastReceivedFrame.I_S_Nr == nsl_received_by_device)
                            {

                                // server pri príprave odpovede na poslanie nevie komunikovať na porte a odpovedá len sporadicky FF                                    
                                wait_for_device_ready_count++;

                                // An unchanged Nr means nothing new was acknowledged. If the
                                // imported data already holds an LF, the reply is complete and the
                                // exchange ends.
                                if (bufferImport.Count > 0 && bufferImport.IndexOf(0x0A) >= 0)
                                {
                                    // vymanenie dát so EFoxom ukončené lebo nalezený koniec odpovede.
                                    finish = true;
                                }
                                else
                                {
                                    // Data is still waiting but is not being acknowledged; after
                                    // more than 5 such polls the link is dropped with DISC.
                                    if (buffer_to_send.Count > 0)
                                    {
                                        wait_for_device_ready_count++;
                                        if (wait_for_device_ready_count > 5)
                                        {
                                            // EFox je hotový a nejaví známky komunikácie. Ukončujeme.
                                            GlobalGalviren.ServerManager.LogAction("deviceIsNotReadyAndBufferIsNotOut");
                                            wait_for_device_ready_count = 0;
                                            send_data = false;
                                            lastSendFrameType = FrameType.U_DISC;
                                            this.SendUFrame(FrameType.U_DISC);
                                        }
                                    }
                                    else if (lastReceivedFrame.Type == FrameType.S_RNR)
                                    {
                                        // odpovedz al zariadenie nie je pripravené
                                        if (start_timer_for_wait_for_not_ready == null)
                                        {
                                            // The first RNR with nothing left to send starts the
                                            // 3-second clock; later RNRs only add to the count
                                            // until it expires.
                                            start_timer_for_wait_for_not_ready = DateTime.Now;
                                            wait_for_not_ready_count = 1;
                                        }
                                        else if ((DateTime.Now - start_timer_for_wait_for_not_ready.Value).TotalSeconds > 3)
                                        {
                                            // 3 sekundy trva kým zariadenie nie je ready a zároveň nevráti buffer.
                                            // Mal by odpovedať FFFFFFFF.   
                                            GlobalGalviren.ServerManager.LogAction("deviceIsNotReturnDataAndBufferIsOut_times:" + wait_for_not_ready_count);
                                            start_timer_for_wait_for_not_ready = null;
                                            wait_for_not_ready_count = 0;
                                            send_data = false;
                                            lastSendFrameType = FrameType.U_DISC;
                                            this.SendUFrame(FrameType.U_DISC);
                                            wait_for_not_ready_count_cyclingSend++;
                                            // In debug resend mode the whole original buffer is
                                            // queued again instead of finishing.
                                            if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232TestCycleSendAgain"))
                                            {
                                                // test cyklického odoslania dát
                                                buffer_to_send = buffer.ToList();
                                            }
                                            else
                                            {
                                                finish = true;
                                            }
                                            if (wait_for_not_ready_count_cyclingSend > 15)
                                            {
                                                finish = true;
                                            }
                                        }
                                        else
                                        {
                                            wait_for_not_ready_count++;
                                        }
                                    }
                                    else
                                    {
                                        if (start_timer_for_wait_for_buffer_ready == null)
                                        {
                                            start_timer_for_wait_for_buffer_ready = DateTime.Now;
                                            wait_for_buffer_ready_count = 1;
                                        }
                                        else if ((DateTime.Now - start_timer_for_wait_for_buffer_ready.Value).TotalSeconds > 10)
                                        {
                                            // 10 sekúnd trva kým zariadenie príjma. 
                                            GlobalGalviren.ServerManager.LogAction("EFox pripojený, pripravuje odpoveď");
                                            start_timer_for_wait_for_buffer_ready = null;
                                            wait_for_buffer_ready_count = 0;
                                        }
                                        else
                                        {
                                            wait_for_buffer_ready_count++;
                                        }

                                        // After more than 4 polls in the current 10-second window,
                                        // each further pass pauses 20 ms, which slows the RR
                                        // polling.
                                        if (wait_for_buffer_ready_count > 4)
                                        {
                                            System.Threading.Thread.Sleep(20);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An Nr that is neither nsl nor nsl + 1 matches no frame that was
                                // sent, so the link is dropped.
                                send_data = false;
                                lastSendFrameType = FrameType.U_DISC;
                                this.SendUFrame(FrameType.U_DISC);
                            }
                            if (send_data)
                            {
                                if (sds == "ready" && buffer_to_send.Count > 0)
                                {
                                    lastSendFrameType = FrameType.I;
                                    SendIFrame(nsl_received_by_device, nrl_received_frames, buffer_to_send.Take(MaxDataLengthForIFrame).ToList());
                                }
                                else
                                {
                                    lastSendFrameType = FrameType.S_RR;
                                    SendSFrame(FrameType.S_RR, nrl_received_frames);
                                }
                            }
                        }
                    }
                    


                    if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test")) GlobalGalviren.ServerManager.LogAction(string.Format("type:{2},received:{1},received by device:{0}", nsl_received_by_device, nrl_received_frames, lastReceivedFrame != null ? lastReceivedFrame.Type.ToString() : ""));
                    
                    // Načítanie odpovede
                    int num          = 0;
                    Exception err    = null;
                    // Every sent frame is followed by one receive. A failed receive polls again
                    // with RR, and the fourth failure in a row rethrows the first error, so at
                    // most four reads are tried.
                    while(true)
                    { 
                        try
                        {
                            this.lastReceivedFrame = this.ReceiveFrameRS232();
                        }
                        catch (FrameNotReceivedException e)
                        {
                            if(err == null)
                            {
                                err = e;
                            }
                            num++;
                            if (num > 3)
                            {
                                throw err;
                            }
                            lastSendFrameType = FrameType.S_RR;
                            this.SendSFrame(FrameType.S_RR, this.nrl_received_frames);
                            continue;
                        }
                        break;
                    }
                    // Skontroluje čo sme dostali

                } while (finish == false);

                // Payload reaches InputBuffer only after the loop ends; an exception inside the
                // loop loses what was collected in bufferImport.
                InputBuffer.AddRange(bufferImport);

            }
        }

        /// <summary>
        /// Sends a U frame to Config.LinkedNo. For DISC the local state is reset before sending, so
        /// the next Write pass starts over with SNRM.
        /// </summary>
        private void SendUFrame(FrameType type)
        {
            Frame f = new Frame()
            {
                DST = this.Config.LinkedNo,
                CTRL = (byte)type
            };
            if (type == FrameType.U_DISC)
            {
                this.ResetLocalState();
            }
            SendFrame(f);
        }
        /// <summary>
        /// Pošle I frame
        /// </summary>
        /// <param name="Ns">Poradové číslo fráme. (od 0 do 7)</param>
        /// <param name="Nr">Pre na potvrdenie prijatí dát. (od 0 do 7)</param>
        /// <param name="data"></param>
        private void SendIFrame(int Ns, int Nr, List<byte> data)
        {
            // CTRL packs 0x10, Nr in bits 5–7 and Ns in bits 1–3. Example: Ns 3 and Nr 2 give 0x10
            // | 0x40 | 0x06 = 0x56. Values above 7 would spill into other fields or past bit 7.
            Frame f = new Frame()
            {
                DST = this.Config.LinkedNo,
                CTRL = (byte)FrameType.I | (Nr << 5) | (Ns << 1),
                DATA = data
            };
            SendFrame(f);
        }
        /// <summary>
        /// Pošle S frame
        /// </summary>
        /// <param name="type"></param>
        /// <param name="Nr"> Poradové číslo fráme. Udáva že je torechý frame je OK. (od 0 do 7)</param>
        private void SendSFrame(FrameType type, int Nr)
        {
            // RR or RNR with Nr in bits 5–7. Example: an RR with Nr 5 gives 0x11 | 0xA0 = 0xB1.
            Frame f = new Frame()
            {
                DST = this.Config.LinkedNo,
                CTRL = (byte)type | (Nr << 5)
            };
            SendFrame(f);
        }
        /// <summary>
        /// Serializes the frame with stuffing and checksum and writes it to the active transport.
        /// TCP write failures get one reconnect and retry, Android USB writes use ReadTimeout, and
        /// the other modes write to the serial port, which must already be open.
        /// </summary>
        private void SendFrame(Frame f)
        {
            List<byte> buffer = f.GetFrame();
            if (commType == ElfpConnType.TCPIP)
            {
                try
                {
                    this.Stream.Write(buffer.ToArray(), 0, buffer.Count);
                    if (this.IsOpenTCP == false)
                    {
                        throw new CommunicationException(Properties.Resources.FPro_CommNotConnection, System.Diagnostics.TraceEventType.Error)
                        { ErrorCode = 800 };
                    }
                }
                catch (Exception)
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Stream closed, trying reconnect"));
                    }
                    this.CloseTCP();
                    this.OpenTCP();
                    this.Stream.Write(buffer.ToArray(), 0, buffer.Count);
                }
            }
            else
            {
                if (commType == ElfpConnType.AndroidUSB)
                {
                    this.UsbSerialPort.Write(buffer.ToArray(), ReadTimeout);
                    return;
                }

                if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test"))
                    GlobalGalviren.ServerManager.LogAction("WriteFrame: " + GlobalGalviren.Join(buffer.ToList().Select(x => string.Format("{0}({1:x2})({2})", (x.ToString("000")), x, x > 32 ? ((char)x).ToString() : "")).ToList()));

                this.SerialPort.Write(buffer.ToArray(), 0, buffer.Count);
            }
        }
        
        /// <summary>
        /// Bytes skipped while searching for a frame start. The count accumulates across receives,
        /// changes otherwise only through the setter, and is attached to every
        /// FrameNotReceivedException.
        /// </summary>
        private int discardReceivedBytesCount = 0;
        public int DiscardedReceivedBytesCount
        {
            get
            {
                return this.discardReceivedBytesCount;
            }
            set
            {
                this.discardReceivedBytesCount = value;
            }
        }

        private Frame ReceiveFrameRS232()
        {

            List<int> data = new List<int>();
            try
            {

                // Nacitavanie 1. dvojice AA 01
                int b1;
                int b2;

                // Zahodenie bytov ktore neprisli z device. (Synchonizacia)
                while (true)
                {
                    // A byte other than 0xAA, or an 0xAA followed by anything but 0x01, is counted
                    // as discarded. The byte after a rejected 0xAA is not tested again as a new
                    // start.
                    b1 = SerialPort.ReadByte();
                    if (b1 != 170) // 170 (0xAA) 
                    {
                        this.DiscardedReceivedBytesCount++;
                        continue;
                    }
                    b2 = SerialPort.ReadByte();
                    if (b2 == 1)        // 01
                    {
                        break;
                    }
                    else
                    {
                        this.DiscardedReceivedBytesCount++;
                        continue;
                    }
                }
                data.Add(b1);
                data.Add(b2);

                // Načítanie ostatných 2 byte-ov
                data.AddRange(SerialPort.ReadBytes(2));

                // AA sa musí konvertnúť z dvojice 170, 170 na 1 170 
                if (data[2] == 170)
                {
                    data.Add(SerialPort.ReadByte());
                }
                if (data[3] == 170)
                {
                    data.Add(SerialPort.ReadByte());
                }

                Frame result = new Frame();
                result.STB = data[0];
                result.DST = data[1];
                result.SRC = data[2];
                result.CTRL = data.Last();

                if (result.Type == FrameType.I)
                {

                    // Ak je to I frame tak zistím dĺžku dát:  1 + (unWORD)rec_number - POCET CHYBAJUCICH BAJTOV
                    data.Add(SerialPort.ReadByte());

                    // The length byte counts itself, so count - 1 data bytes follow; a length of 5
                    // means 4 data bytes.
                    int count = data[data.Count - 1];
                    if (count == 170)
                    {
                        data.Add(SerialPort.ReadByte());
                    }

                    List<int> x = new List<int>();
                    int unstuffedCount = 0;
                    // The loop counts unstuffed bytes, and each 0xAA pulls in its duplicate, so x
                    // can hold more than count - 1 bytes.
                    while (unstuffedCount < count - 1)
                    {
                        int rb = SerialPort.ReadByte();
                        x.Add(rb);
                        if (rb == 170)
                        {
                            x.Add(SerialPort.ReadByte());
                        }
                        unstuffedCount++;
                    }
                    result.DATA = x.Select(item => (byte)item).ToList();
                    data.AddRange(x);
                    // Stuffing is removed by keeping each byte and skipping the one after every
                    // 0xAA, so AA AA 41 becomes AA 41.
                    if (result.DATA.Contains(0xAA))
                    {
                        List<byte> newData = new List<byte>();

                        for (int i = 0; i < result.DATA.Count; i++)
                        {
                            newData.Add(result.DATA[i]);
                            if (result.DATA[i] == 170)
                            {
                                i++;
                            }
                        }
                        result.DATA = newData;
                    }
                }

                // Nacitav zvysne 2 byte
                data.AddRange(SerialPort.ReadBytes(2));

                // AA sa musí konvertnúť z dvojice 170, 170 na 1 170 
                int CD1 = data[data.Count - 2];
                // If the first checksum byte was 0xAA, the second of the two bytes just read is
                // its duplicate, so one more byte is read as the real second checksum byte.
                if (CD1 == 170)
                {
                    data.Add(SerialPort.ReadByte());
                }
                int CD2 = data.Last();
                if (CD2 == 170)
                {
                    data.Add(SerialPort.ReadByte());
                }

                // Storing the received checksum in FCS keeps it apart from the value GetFCS
                // recomputes below.
                result.FCS = new List<byte>() { (byte)CD1, (byte)CD2 };

                result.ReadedData = data;

                List<byte> FCS_ForCompare = result.GetFCS();

                // Porovnai CRC
                if (FCS_ForCompare[0] != result.FCS[0] || FCS_ForCompare[1] != result.FCS[1])
                {
                    throw new FrameCSCException(
                        string.Format("EFox neodpovedal správne. Kontrolná suma sa nezhoduje."),
                        System.Diagnostics.TraceEventType.Error,
                        new Tools.MessageException(
                            string.Format("Kontrlná suma sa nezhoduje. Zo zariadenia prišlo {1} a {3} a malo by prísť {0} a {2}. Dáta: {4}",
                                FCS_ForCompare[0], result.FCS[0],
                                FCS_ForCompare[1], result.FCS[1],
                                GlobalGalviren.Join(data.ToList().Select(x => string.Format("{0}({1:x2})({2})", (x.ToString("000")), x, x > 32 ? ((char)x).ToString() : "")).ToList()))
                        ));

                }
                if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxRS232Test"))
                    GlobalGalviren.ServerManager.LogAction("ReceiveFrame: " + GlobalGalviren.Join(data.ToList().Select(x => string.Format("{0}({1:x2})({2})", (x.ToString("000")), x, x > 32 ? ((char)x).ToString() : "")).ToList()));
                return result;

            }
            catch (GalvirenSerialPort.ReadBytesTimeoutException te)
            {

            // Read timeouts from either the port wrapper or the framework become
            // FrameNotReceivedException, the exception that Write's retry loop catches.
            throw new FrameNotReceivedException(te.Message, System.Diagnostics.TraceEventType.Error, te, "Zahodenych bytov: "+this.DiscardedReceivedBytesCount);
            }
            catch (FrameCSCException te)
            {

            throw new FrameNotReceivedException(te.Message, System.Diagnostics.TraceEventType.Error, te, "Zahodenych bytov: "+this.DiscardedReceivedBytesCount);
            }
            catch(TimeoutException te)
            {
            throw new FrameNotReceivedException("EFox neodpovedal do stanoveného času.", System.Diagnostics.TraceEventType.Error, te, "Zahodenych bytov: "+this.DiscardedReceivedBytesCount);
            }

        }

        /// <summary>
        /// Returns one line without its LF. TCP reads 260-byte chunks until a chunk holds an LF
        /// past index 0 or no more data is waiting, and decodes code page 1250. Android USB does
        /// one read of up to 1024 bytes with ReadTimeout and decodes code page 852. USB uses the
        /// port's ReadLine, and RS232 takes the line from InputBuffer, which Write fills.
        /// </summary>
        public string ReadLine()
        {
            byte LF = 0x0A;

            if (commType == ElfpConnType.TCPIP)
            {
                byte[] networkBytes = new byte[260];
                List<byte> readBuffer = new List<byte>();
                do
                {
                    var numberOfBytesRead = Stream.Read(networkBytes, 0, networkBytes.Length);
                    if (numberOfBytesRead > 0)
                    {
                        readBuffer.AddRange(networkBytes.Take(numberOfBytesRead));

                        int lineBreakIndex = readBuffer.IndexOf(LF);
                        // The test is > 0, so an LF at index 0 does not end the read.
                        if (lineBreakIndex > 0)
                        {
                            readBuffer = readBuffer.Take(lineBreakIndex).ToList();
                            break;
                        }
                    }
                }
                while (Stream.DataAvailable);
                return Encoding.GetEncoding(1250).GetString(readBuffer.ToArray(), 0, readBuffer.Count);

            }
            else if (commType == ElfpConnType.AndroidUSB)
            {
                byte[] readBytes = new byte[1024];
                List<byte> readBuffer = new List<byte>();

                int readCount = this.UsbSerialPort.Read(readBytes, ReadTimeout);
                if (readCount > 0)
                {
                    readBuffer.AddRange(readBytes.Take(readCount));

                    int lineBreakIndex = readBuffer.IndexOf(LF);
                    if (lineBreakIndex > 0)
                    {
                        readBuffer = readBuffer.Take(lineBreakIndex).ToList();
                    }
                }
                return Encoding.GetEncoding(852).GetString(readBuffer.ToArray(), 0, readBuffer.Count);
            }
            else if (commType == ElfpConnType.USB)
            {
                return SerialPort.ReadLine();
            }
            else
            {
                // RS232 returns null when no complete line is buffered. Example: a buffer holding
                // OK, LF, AB returns OK and leaves AB for a later call.
                if (InputBuffer.Contains(LF) == false)
                {
                    return null;
                }

                List<byte> bbuffer = InputBuffer.TakeWhile(x => x != LF).ToList();
                // The + 1 removes the LF as well.
                InputBuffer.RemoveRange(0, bbuffer.Count + 1);


                return Encoding.GetEncoding(1250).GetString(bbuffer.ToArray());
            }


        }

        /// <summary>
        /// Kontroluje či je TCPClient ešte živý. Zistuje sa tu. 
        /// tcpClient.Connected sa totiž stane na false až po poslaní údajov. Takto to viem zistiť skôr.
        /// http://stackoverflow.com/a/6993334/1124259
        /// </summary>
        public bool IsOpenTCP
        {
            // Reading TcpClient here creates a client if none exists, and such a client reports
            // not connected. The socket must be writable without an error state; if it is also
            // readable, a peek that returns 0 bytes means the remote side closed. A socket that is
            // not writable counts as closed.
            get
            {
                if (this.TcpClient.Connected == false) { return false; }

                if (this.TcpClient.Client.Connected == false) { return false; }

                /* pear to the documentation on Poll:
                 * When passing SelectMode.SelectRead as a parameter to the Poll method it will return
                 * -either- true if Socket.Listen(Int32) has been called and a connection is pending;
                 * -or- true if data is available for reading; 
                 * -or- true if the connection has been closed, reset, or terminated; 
                 * otherwise, returns false
                 */

                // Detect if client disconnected
                if (this.TcpClient.Client.Poll(0, System.Net.Sockets.SelectMode.SelectWrite) && !this.TcpClient.Client.Poll(0, System.Net.Sockets.SelectMode.SelectError))
                {
                    byte[] buff = new byte[1];
                    // A socket that is readable but peeks 0 bytes means the peer closed the
                    // connection.
                    if (this.TcpClient.Client.Poll(0, System.Net.Sockets.SelectMode.SelectRead) && this.TcpClient.Client.Receive(buff, SocketFlags.Peek) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// If the serial port was never created this does nothing, not even clearing InputBuffer.
        /// Otherwise it drops unread port input and the collected RS232 payload.
        /// </summary>
        public void DiscardInBuffer()
        {
            if (serialPort == null) { return; }
            SerialPort.DiscardInBuffer();
            InputBuffer = new List<byte>();
        }
        /// <summary>
        /// Opens the serial port for USB and RS232, or the Android USB device. TCP is opened
        /// separately, through OpenTCP or the reconnect in Write and SendFrame.
        /// </summary>
        public void Open()
        {
            if (commType == ElfpConnType.USB || commType == ElfpConnType.RS232)
            {
                this.SerialPort.OpenPort();

            }
            else if (commType == ElfpConnType.AndroidUSB)
            {
                this.UsbSerialPort.Open();
            }
        }
        /// <summary>
        /// Same as Open, but for the serial modes it also empties InputBuffer, so lines from an
        /// earlier exchange are not returned.
        /// </summary>
        public void OpenPort()
        {
            if (commType == ElfpConnType.USB || commType == ElfpConnType.RS232)
            {
                this.InputBuffer = new List<byte>();
                this.SerialPort.OpenPort();
            }
            else if (commType == ElfpConnType.AndroidUSB)
            {
                this.UsbSerialPort.Open();
            }
        }
        /// <summary>
        /// Serial and Android USB ports are closed only when IsOpen reports them open.
        /// </summary>
        public void Close()
        {
            if (commType == ElfpConnType.TCPIP)
            {
                CloseTCP();
            }
            else if (commType == ElfpConnType.AndroidUSB)
            {
                if (IsOpen == false) { return; }
                this.UsbSerialPort.Close();
            }
            else
            {
                if (this.IsOpen == false) { return; }
                SerialPort.ClosePort();
            }
        }

        /// <summary>
        /// Checks the field rather than the property, so closing never creates a client; assigning
        /// null also closes the stream.
        /// </summary>
        private void CloseTCP()
        {
            if (tcpClient != null)
            {
                this.TcpClient.Close();
                this.TcpClient = null;
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Comunication closed"));
                }
            }
            else
            {
                if (GlobalGalviren.IsDebugMode)
                {
                    GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Comunication object not exist"));
                }
            }
        }

        /// <summary>
        /// TCP is always reported open, while IsOpenTCP does the real socket check. The other modes
        /// test the field first, so a port that was never created reads as closed instead of being
        /// created or throwing.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                if (commType == ElfpConnType.TCPIP)
                {
                    return true;
                }
                else if (commType == ElfpConnType.AndroidUSB)
                {
                    return this.usbSerialPort != null && this.UsbSerialPort.IsOpen();
                }
                else
                {
                    return this.serialPort != null && SerialPort.IsOpen;
                }
            }
        }

        /// <summary>
        /// The setter applies the milliseconds to the TCP client's receive timeout or to the serial
        /// port, creating either on demand, and always stores the value. Android USB only stores it
        /// and passes it with each read and write. In a serial mode, setting it can create the
        /// port, which briefly opens it to clear input.
        /// </summary>
        public int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            set
            {
                if (commType == ElfpConnType.TCPIP)
                {
                    // Milisekundy
                    this.TcpClient.ReceiveTimeout = value;
                }
                else if (commType == ElfpConnType.USB)
                {
                    this.SerialPort.ReadTimeout = value;
                }
                if (commType == ElfpConnType.RS232)
                {
                    // Milisekundy
                    this.SerialPort.ReadTimeout = value;
                }
                readTimeout = value;
            }
        }

        /// <summary>
        /// Opens the serial port, discards pending input and closes it again; it does nothing for
        /// TCP and Android USB.
        /// </summary>
        private void ComClearButffer()
        {

            if (commType == ElfpConnType.TCPIP)
            {
                return;
            }
            if (commType == ElfpConnType.AndroidUSB)
            {
                return;
            }
            SerialPort.OpenPort();
            SerialPort.DiscardInBuffer();
            SerialPort.ClosePort();
        }
        /// <summary>
        /// Connects to Config.IpAddress and TcpPort after checking that both are set, throwing
        /// codes 700 and 701 if not. A refused connection is retried every 500 ms for 10 seconds
        /// from the first attempt and then reported with code 705. An unknown host or a timeout
        /// throws code 702 at once, and socket errors not listed here are rethrown.
        /// </summary>
        public void OpenTCP()
        {
            if (string.IsNullOrEmpty(this.Config.IpAddress)) { throw new CommunicationException(Properties.Resources.FPro_CommNotIP, System.Diagnostics.TraceEventType.Error) { ErrorCode = 700 }; }
            if (this.Config.TcpPort <= 0) { throw new CommunicationException(Properties.Resources.FPro_CommNotPort, System.Diagnostics.TraceEventType.Error) { ErrorCode = 701 }; }

            bool isConnected = false;
            bool isConnectionRefused = false;

            DateTime untilTime = DateTime.Now;
            do
            {
                try
                {
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Connecting to {0}:{1}", this.Config.IpAddress, this.Config.TcpPort));
                    }
                    TcpClient.Connect(this.Config.IpAddress, this.Config.TcpPort);
                    if (GlobalGalviren.IsDebugMode)
                    {
                        GlobalGalviren.ServerManager.LogAction(string.Format("TCPIP: Comunication IsConnected"));
                    }
                    isConnected = true;
                    isConnectionRefused = false;

                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode == SocketError.HostNotFound)
                    {
                        throw new CommunicationException(
                            string.Format(Properties.Resources.FPro_CommIPNotFound, this.Config.IpAddress, this.Config.TcpPort),
                            System.Diagnostics.TraceEventType.Error)
                        {
                            ErrorCode = 702
                        };
                    }
                    else if (e.SocketErrorCode == SocketError.TimedOut)
                    {
                        throw new CommunicationException(
                            string.Format(Properties.Resources.FPro_CommCantConnect, this.Config.IpAddress, this.Config.TcpPort),
                            System.Diagnostics.TraceEventType.Error)
                        {
                            ErrorCode = 702
                        };
                    }
                    else if (e.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        isConnectionRefused = true;
                        GlobalGalviren.ServerManager.LogAction(string.Format(Properties.Resources.FPro_CommDeviceOccupied));
                        System.Threading.Thread.Sleep(500);
                        // continue in a do-while jumps to the loop condition, so the 10-second
                        // limit still applies.
                        continue;
                    }
                    else if (e.SocketErrorCode == SocketError.IsConnected)
                    {
                        // komunikacia je uz spojena
                    }
                    else
                    {
                        throw;
                    }

                }
                break;
            } while (untilTime.AddSeconds(10) > DateTime.Now);

            if (isConnectionRefused)
            {
                throw new CommunicationException(
                                               Galviren.Properties.Resources.FPro_CommDeviceOccupiedTimeout,
                                               System.Diagnostics.TraceEventType.Error)
                {
                    ErrorCode = 705
                };
            }

            // Reached with isConnected false when the loop ended without a successful Connect.
            if (isConnected == false)
            {
                throw new CommunicationException(
                                                string.Format(Properties.Resources.FPro_CommCantConnect,this.Config.IpAddress, this.Config.TcpPort),
                                                System.Diagnostics.TraceEventType.Error)
                {
                    ErrorCode = 702
                };
            }
        }

    }
}
