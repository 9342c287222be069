/*
 * Sends commands to the register and reads its answers over whichever link IsTcp selects at each
 * call. A caller opens the link with OpenPort, then SendPacket encodes the arguments, frames them
 * with the device number and an XOR checksum, drops stale input and writes. The answer is then
 * read either with ReadBool for a single ACK or NAK byte, or with ReceiveParams and ReceivePars.
 * Those go through ReceiveDATAGET, which reads one checksummed frame, sends NAK and retries on
 * timeouts or bad checksums, writes ETX on success and splits the text on ';'. All I/O passes
 * through ReadByte, ReadBytes and WriteBytes, which choose the socket or the lazily built serial
 * port each time. Device error codes end in ThrowEx as a CommunicationException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using Tools;
using System.Runtime.InteropServices;
using Galviren.Comm;

namespace Galviren.Devices.Pegas
{
    /// <summary>
    /// The framed link to the register: over TCP to the register's service (CommunicationType.TCPIP), else over the
    /// serial port "COM" + Config.Port.
    /// </summary>
    [ComVisible(false)]
    class PegasSerialPort
    {
        /// <summary>
        /// Built on the first read of the SerialPort property, not in the constructor.
        /// DiscardInBuffer, ClosePort and IsOpen test this field rather than the property, so they
        /// never create a port just to check it.
        /// </summary>
        private GalvirenSerialPort serialPort;
        private int? serialPortNumber;
        private ConfigPegasEKasa config;
        /// <summary>
        /// Set by OpenPort in TCP mode and cleared by ClosePort; stream is the connected client's
        /// NetworkStream and is null while no connection exists.
        /// </summary>
        private TcpClient tcpClient;
        private NetworkStream stream;
        /// <summary>
        /// Kept apart from any stream so that a stream opened later by OpenPort gets a timeout set
        /// before the connection existed.
        /// </summary>
        private int readTimeout;

        /// <summary>
        /// Byte values of the link's control characters. ReceiveDATAGET compares the first reply
        /// byte with 0x04, which equals EOT, and writes NAK and ETX back to the device.
        /// </summary>
        const int ACK = 0x06;
        const int NAK = 0x15;
        const int ETX = 0x03;
        const int EOT = 0x04;
        const int LF = 0x0A;
        const int CR = 0x0D;
        const int ETB = 0x17;

        /// <summary>
        /// Only stores config and its read timeout; no port is built or opened here.
        /// </summary>
        public PegasSerialPort(ConfigPegasEKasa config)
        {
            Config = config;
            readTimeout = config.ReadTimeout;
        }

        private GalvirenSerialPort SerialPort
        {
            get
            {
                if (serialPort == null)
                {
                    // No parity, 8 data bits and two stop bits at config.Speed, on the port named
                    // from Config.Port.
                    serialPort = new GalvirenSerialPort("COM" + SerialPortNumber, config.Speed, Parity.None, 8, StopBits.Two);

                    // Goes through the ReadTimeout setter, which reads SerialPort again. Because
                    // the field was assigned just above, that read returns this same instance
                    // instead of building another.
                    ReadTimeout = config.ReadTimeout;
                    serialPort.Handshake = Handshake.RequestToSend;
                    serialPort.DtrEnable = true;
                    serialPort.Encoding = Encoding.GetEncoding(852);
                    serialPort.SerialPort.WriteTimeout = 5000; // 5 sekund

                    // Opens, empties and closes the new port once so that old input is dropped. A
                    // failure goes to GlobalGalviren.HandleException instead of propagating, and
                    // ClosePort(false) runs in either case before the port is returned.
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
            set
            {
                serialPort = value;

            }
        }

        public int SerialPortNumber { get { return Config.Port; } set { serialPortNumber = value; } }


        /// <summary>
        /// Evaluated on every call, so each transport choice follows the current Config.
        /// </summary>
        private bool IsTcp => Config.CommunicationType == CommunicationType.TCPIP;

        /// <summary>
        /// Code page 852 encodes outgoing text in SendPacket and decodes reply text in
        /// ReceiveDATAGET.
        /// </summary>
        public Encoding Encoding { get; } = Encoding.GetEncoding(852);

        /// <summary>
        /// Counts only bytes already received, so a drain that uses it never waits for more.
        /// </summary>
        private int BytesToRead => IsTcp ? tcpClient.Available : SerialPort.BytesToRead;

        /// <summary>
        /// A socket read that times out is a <see cref="TimeoutException"/> as on the serial port; a closed link is an IOException.
        /// </summary>
        private int ReadByte()
        {
            if (!IsTcp)
                return SerialPort.ReadByte();
            try
            {
                // A value of -1 means the peer closed the stream; turning it into an exception
                // keeps it out of the frame data.
                int b = stream.ReadByte();
                return b >= 0 ? b : throw new IOException("Spojenie so zariadením bolo ukončené.");
            }
            catch (IOException ex) when (ex.InnerException is SocketException se && (se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock))
            {
                throw new TimeoutException(ex.Message, ex);
            }
        }

        /// <summary>
        /// In TCP mode each byte is a separate ReadByte, so every one of them may wait up to the
        /// read timeout; a count of 0 gives an empty list.
        /// </summary>
        private List<int> ReadBytes(int count) => IsTcp ? Enumerable.Range(0, count).Select(x => ReadByte()).ToList() : SerialPort.ReadBytes(count);

        /// <summary>
        /// Uses the property; inside the getter above, this returns the port that was just
        /// assigned.
        /// </summary>
        private void ComClearButffer()
        {
            SerialPort.OpenPort();
            SerialPort.DiscardInBuffer();
            SerialPort.ClosePort();
        }

        public ConfigPegasEKasa Config { get { return config; } set { config = value; } }

        /// <summary>
        /// Expects a one-byte answer, and ACK gives true. Any other byte is followed by an error
        /// code byte that ThrowEx turns into a CommunicationException, so the method either returns
        /// true or throws.
        /// </summary>
        public bool ReadBool()
        {
            if (ReadByte() == ACK)
            {
                return true;
            }

            int code = ReadByte();

            ThrowEx(code);

            return false;
        }

        public string ReceivePar2()
        {
            return ReceivePar(2);
        }

        public string ReceivePar1()
        {
            return ReceivePar(1);
        }

        /// <summary>
        /// Reads parNo fields and returns the last one; ReceivePar(2) returns the reply's fifth
        /// field, result[4].
        /// </summary>
        public string ReceivePar(int parNo)
        {
            return ReceivePars(parNo)[parNo - 1];
        }

        /// <summary>
        /// The first three reply fields are skipped and the next count fields are returned. For
        /// count = 2 the reply needs at least 5 fields, and the result holds the fields at indexes
        /// 3 and 4; any fields beyond count + 3 are ignored.
        /// </summary>
        public string[] ReceivePars(int count)
        {
            string[] result = ReceiveParams();

            if (result.Length < count + 3)
            {
                throw new MessageException($"FP neodpovedalo požadovaným počtom parametrov. Požadovaný počet parameterov: {count + 3}, odpoveď FP: {string.Join(",", result)}.");
            }

            string[] resultCount = new string[count];

            for (int i = 3; i < count + 3; i++)
            {
                resultCount[i - 3] = result[i];
            }

            return resultCount;
        }

        /// <summary>
        /// Guards the result of ReceiveDATAGET: null or empty becomes a MessageException, so
        /// callers always get at least one field.
        /// </summary>
        public string[] ReceiveParams()
        {
            string[] result = ReceiveDATAGET();

            if (result == null)
            {
                throw new MessageException("FP neodpovedal správne.");
            }

            if (result.Length == 0)
            {
                throw new MessageException($"FP neodpovedal požadovaným počtom parametrov: {String.Join(",", result)}.");
            }

            return result;
        }

        private string[] ReceiveDATAGET()
        {
            // Reads one frame: start byte 0x3A, a length byte L, then L + 3 more bytes, of which
            // the last is the XOR of all bytes before it. For L = 4 the frame is 9 bytes, at
            // indexes 0 to 8; the text is indexes 2 to 6, and index 7 is dropped along with the
            // checksum.
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                // Every pass increments dataRowError, whether it timed out or not, and timeouts is
                // checked first. So at most four reads are tried, and four timeouts report no
                // response rather than a wrong response.
                int timeouts = 0;
                int dataRowError = 0;

                List<int> data;

                while (true)
                {
                    if (timeouts > 3)
                    {
                        throw new Exception("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie neodpovedá.");
                    }

                    if (dataRowError > 3)
                    {
                        throw new Exception("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie neodpovedá správne.");
                    }

                    dataRowError++;

                    data = new List<int>();


                    try
                    {
                        data.Add(ReadByte());

                        // A reply that doesn't begin with 0x3A is not retried. 0x04 ends the
                        // exchange and NAK carries an error code for ThrowEx. Any other byte
                        // drains the buffered bytes and throws an Exception that neither timeout
                        // handler catches.
                        if (data[0] != 0x3A)
                        {
                            if (data[0] == 0x04)
                            {
                                throw new MessageException("FP ukončil komunikáciu.");
                            }
                            if (data[0] == NAK)
                            {
                                int errorNumber = ReadByte();

                                ThrowEx(errorNumber);
                                return null;
                            }

                            data.AddRange(ReadBytes(BytesToRead));

                            throw new Exception("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie neodpovedalo správne.");
                        }

                        data.Add(ReadByte());
                        // Reads the remaining L + 3 bytes, using the length byte read just above.
                        data.AddRange(ReadBytes(data[1] + 2 + 1));


                    }
                    catch (TimeoutException)
                    {
                        // On a read timeout the input is cleared and NAK is written, then the loop
                        // tries again while the limits above allow.
                        timeouts++;

                        DiscardInBuffer();
                        WriteBytes(new byte[] { PegasSerialPort.NAK }, 0, 1);

                        continue;
                    }

                    // The checksum over every byte except the last must equal the last byte; a
                    // match leaves the loop with a valid frame in data.
                    if (data[data.Count - 1] == GetCRC(data.GetRange(0, data.Count - 1)))
                    {
                        break;
                    }

                    //ostatné prípady
                    WriteBytes(new byte[] { PegasSerialPort.NAK }, 0, 1);

                }

                // Written once, only after a frame has passed its checksum and before its text is
                // decoded.
                WriteBytes(new byte[] { PegasSerialPort.ETX }, 0, 1);

                sw.Stop();

                // Skips the start and length bytes and drops the final two, matching the frame
                // layout above.
                string stringData = Encoding.GetString(data.GetRange(2, data.Count - 4).Select(x => (byte)x).ToArray());

                if (GlobalGalviren.IsDebugPegas)
                {
                    GlobalGalviren.ServerManager.LogAction($"Čakanie na odpoveď: {sw.Elapsed.TotalMilliseconds}ms, odpoveď: '{stringData ?? ""}'");
                }

                // Fields are separated by ';' and each one goes through ToolsLocal.TrimOrEmpty; an
                // empty text still gives an array of one field.
                return stringData.Split(';').Select(x => ToolsLocal.TrimOrEmpty(x)).ToArray();
            }
            catch (TimeoutException ex)
            {
                // Reached by a TimeoutException raised outside the inner read block, for example a
                // serial write timing out while sending NAK or ETX; it is wrapped as a
                // MessageException.
                sw.Stop();
                throw new MessageException("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie dlhšie neodpovedá.", System.Diagnostics.TraceEventType.Error, ex);
            }
        }

        /// <summary>
        /// Builds the command body: the command byte, then each argument's bytes followed by a 0
        /// delimiter, so a null argument leaves only the delimiter. For example, SendPacket(c,
        /// true, "AB") gives c, '1', 0, 'A', 'B', 0.
        /// </summary>
        public void SendPacket(int commandCode, params object[] args)
        {
            if (args == null)
            {
                args = new object[0];
            }

            List<byte> paramData = new List<byte>();
            Encoding encoding = Encoding;


            paramData.Add((byte)commandCode);

            foreach (var item in args)
            {
                if (item != null)
                {
                    Type type = item.GetType();

                    if (type == typeof(bool))
                    {
                        paramData.Add((bool)item ? (byte)'1' : (byte)'0');
                    }
                    else if (type == typeof(decimal) || type == typeof(decimal?))
                    {
                        // The decimal's text follows the current culture, so commas become dots:
                        // 12,50 is sent as "12.50".
                        paramData.AddRange(encoding.GetBytes(item.ToString().Replace(',', '.')));
                    }
                    else if (type == typeof(int[]))
                    {
                        // Each int is cast to byte, which keeps only its low 8 bits.
                        paramData.AddRange(((int[])item).Select(x => (byte)x));
                    }
                    else
                    {
                        //číslo, decimal, string
                        paramData.AddRange(encoding.GetBytes(item.ToString()));
                    }
                }

                // Written after every argument, the last one included.
                paramData.Add((byte)0); //delimiter
            }


            if (GlobalGalviren.IsDebugPegas)
            {
                // Affects the logged copy only: the 0 delimiters are shown as the character '0'.
                GlobalGalviren.ServerManager.LogAction($"Prikaz: {encoding.GetString(paramData.Select(x=> x == 0 ? (byte)'0' : x).ToArray())}");
            }
            SendPacket(paramData);
        }


        public void SendPacket(List<byte> paramData)
        {
            // Frame: 0x1C, device number, the command and its
            // parameters, 0x04, then an XOR checksum over every byte before it.
            List<byte> finalPacket = new List<byte>() { 0x1C, (byte)Config.DeviceDN };
            finalPacket.AddRange(paramData);
            finalPacket.Add(0x04);
            // For the bytes 0x1C, 0x01, 0x04 the checksum would be 0x1C ^ 0x01 ^ 0x04 = 0x19.
            finalPacket.Add((byte)GetCRC(finalPacket.Select(x => (int)x).ToList()));

            // Connects first if needed, so sending also works on a closed link. Stale input is
            // then dropped so the next read sees only the reply to this command.
            OpenPort();

            DiscardInBuffer();
            WriteBytes(finalPacket.ToArray(), 0, finalPacket.Count);
        }

        private void WriteBytes(byte[] data, int offset, int count)
        {
            // TCP writes go straight to the stream with no line check.
            if (IsTcp)
            {
                stream.Write(data, offset, count);
                return;
            }
            // In serial mode nothing is written unless the device holds DSR; otherwise a
            // MessageException reports the device as off or unplugged.
            if (!SerialPort.DsrHolding)
            {
                throw new MessageException("Nepodarilo sa nadviazať spojenie so zariadením. Zariadenie je vypnuté alebo odpojené.", TraceEventType.Error);
            }

            SerialPort.Write(data, offset, count);
        }
        private int GetCRC(List<int> data)
        {
            // XOR of all values, starting from the first. A one-value list returns that value, and
            // an empty list fails at data[0]. For 0x3A, 0x02 the result is 0x38.
            int cislo = data[0];

            foreach (int temp in data.Skip(1))
            {
                cislo = cislo ^ temp;
            }


            return cislo;
        }

        public void DiscardInBuffer()
        {
            if (IsTcp)
            {
                // Drains by reading every byte the socket reports as available.
                if (stream != null) ReadBytes(BytesToRead);
                return;
            }
            // Reads the field so that a port that was never built isn't created just to be
            // cleared.
            if (serialPort == null) return;
            SerialPort.DiscardInBuffer();
        }

        public void OpenPort()
        {
            if (IsTcp)
            {
                // An already connected client is reused; otherwise a new one replaces it.
                if (tcpClient?.Connected == true) return;
                tcpClient = new TcpClient();
                try
                {
                    tcpClient.Connect(Config.IpAddress, Config.TcpPort);
                }
                catch (SocketException ex)
                {
                    // Set to null so that IsOpen reports closed and the next OpenPort connects
                    // again.
                    tcpClient = null;
                    throw new MessageException($"Nepodarilo sa pripojiť k službe zariadenia {Config.IpAddress}:{Config.TcpPort}.", TraceEventType.Error, ex);
                }
                stream = tcpClient.GetStream();
                // Applies the stored timeout, which ReadTimeout may have changed while no stream
                // existed.
                stream.ReadTimeout = readTimeout;
                return;
            }
            SerialPort.OpenPort();
        }

        public void ClosePort()
        {
            if (IsTcp)
            {
                // Both fields are cleared so that the next OpenPort makes a fresh connection.
                tcpClient?.Close();
                tcpClient = null;
                stream = null;
                return;
            }
            if (serialPort == null) return;
            SerialPort.ClosePort();
        }

        public void ClosePort(bool controlKeepOpenSettings)
        {
            if (IsTcp)
            {
                // TCP has no keep-open setting, so this falls back to a full close.
                ClosePort();
                return;
            }
            if (serialPort == null) return;
            SerialPort.ClosePort(controlKeepOpenSettings);
        }

        public bool IsOpen
        {
            get
            {
                // Serial mode reads the field first, so checking never creates a port.
                return IsTcp ? tcpClient?.Connected == true : serialPort == null ? false : SerialPort.IsOpen;
            }
        }
        /// <summary>
        /// Write-only. In serial mode the setter creates the port if it doesn't exist yet; in TCP
        /// mode it reaches only a stream that is already open, and otherwise waits for OpenPort.
        /// </summary>
        public int ReadTimeout
        {
            set
            {
                readTimeout = value;
                if (IsTcp)
                {
                    if (stream != null) stream.ReadTimeout = value;
                }
                else
                    SerialPort.ReadTimeout = value;
            }
        }

        private void ThrowEx(int code)
        {
            // Always throws a CommunicationException whose ErrorCode is the device code and whose
            // message is the matching text, or the default text for any code not listed. For
            // example, 0x31 gives ErrorCode 49.
            string message = "Neznáma chyba.";

            switch (code)
            {
                // Even ACK throws, with an empty message.
                case 0x06: message = ""; break;
                case 0x20: message = "nesprávny počet položiek v príkaze "; break; //0x20
                case 0x21: message = "nesprávny počet znakov v niektorej položke príkazu "; break;
                case 0x22: message = "neznáme platidlo "; break;
                case 0x23: message = "cena Celkom je nesprávna "; break;
                case 0x24: message = "cena Celkom nie je v minimálnom platidle "; break;
                case 0x25: message = "v položkách platby nie sú žiadne znaky "; break;
                case 0x26: message = "v položke Ponúknutá suma alebo Cena celkom je chyba "; break;
                case 0x27: message = "v položke Kurz je chyba "; break;
                case 0x28: message = "v položke Popis sú nepovolené znaky "; break;
                case 0x2A: message = "preplatenie platidlom nie je povolené "; break;

                case 0x30: message = "odpojená tlačiareň /prerušený loop na doske FM/ "; break;
                case 0x31: message = "nesprávne heslo v príkaze vyžadujúcom heslo "; break;
                case 0x32: message = "odmietnutie opätovnej fiskalizácie /FM už je zfiskalizovaný/ "; break;
                case 0x33: message = "odmietnutie ďalšieho otvorenia dňa do 24:00h po vykonanej závierke "; break;
                case 0x34: message = "neznámy, alebo nepovolený príkaz v danom stave FM "; break;
                case 0x35: message = "neúspešná fiskalizácia, lebo FP nie je vložená alebo nie je čistá "; break;

                case 0x40: message = "chyba časovania komunikácie, zariadenie ukončilo komunikáciu "; break;
                case 0x41: message = "chybné BCC v príkaze od PC, /a doposiaľ aj chyba číslovania riadku príkazu/ "; break;
                case 0x42: message = "nesprávny formát dátumu, času "; break;
                case 0x43: message = "chyba číslovania riadkov v príkazoch /rozdelenie chyby 41H/ "; break;

                case 0x46: message = "nastavovaný dátum do RTC je menší ako dátum poslednej DU z FP ak DU existuje a ak FM je zfiskalizovaný "; break;


                case 0x50: message = "nevložená FP "; break;
                case 0x51: message = "cudzia FP /iné SN a DKP/ "; break;
                case 0x52: message = "FP s dosiahnutými limitmi "; break;
                case 0x53: message = "čistá FP /FP bez zápisov/ "; break;
                case 0x54: message = "nezasunutá μSD karta pre kontrolný záznam (ELJ) "; break;
                case 0x55: message = "cudzia μSD karta /iné SN a DKP/ "; break;
                case 0x56: message = "odpojený displej "; break;
                case 0x57: message = "chybný zápis do μSD karty "; break;
                case 0x58: message = "chybný zápis do FP "; break;
                case 0x59: message = "SD karta je zapísaná do max. kapacity "; break;

                case 0x60: message = "chyba parametra v príkaze "; break;
                case 0x61: message = "odmietnutie príkazu otvorenia účtenky z dôvodu prechodu 24:00h bez závierky "; break;
                case 0x62: message = "odmietnutie iného príkazu ako potvrdenie o servisnej prehliadke a Get variable "; break;
                case 0x63: message = "odmietnutie iného príkazu ako potvrdenie o zostatkoch DU vo FP a Get variable "; break;
                case 0x64: message = "odmietnutie príkazu zmeň heslo z dôvodu, že HW prepínač je v polohe nedovoľujúcej meniť heslo tzn. v tejto polohe platí default heslo. "; break;

                case 0x65: message = "V tento deň už nie je možné vykonať uzávierku. Jedna už bola vykonaná."; break;
                case 0x66: message = "Odmietnutie príkazu vykonania servisnej prehliadky, nakoľko doposiaľ nebola oznamovaná informácia o tejto potrebe. "; break;
                case 0x67: message = "Odmietnutie príkazu z dôvodu, že SPI nebola identifikovaná, tzn. , že došlo k HW závade na SPI odstrániteľnej len servisným zásahom. Zariadenie je v stave S120. Povolený príkaz GET variable. "; break;
                case 0x68: message = "Odmietnutie príkazu z dôvodu, že nastala závada pri zápise dát –back up údajov do SPI, tzn., že došlo k HW závade na SPI., ktorú je možné odstrániť výmazom back up údajov a následným zápisom aktuálnych back up údajov. Zariadenie je v stave S121. Povolený príkaz GET variable a príkaz obnovy SPI.=kode 78H. "; break;
                case 0x69: message = "Odmietnutie príkazu z dôvodu, že nastala závada pri zápise dát do MMC. FM bude v stave S122. Povolené príkazy sú Get variable, Get back up, Test HW. "; break;
                case 0x6A: message = "Odmietnutie príkazu z dôvodu, že nastala závada na RTC /RTC dáva nereálne dátumy a časy/. FM bude v stave S123. Povolené príkazy sú Get variable, Get back up, Test HW. "; break;
                case 0x6B: message = "Odmietnutie prikazu z dôvodu, že nastala závada na FP počas zápisu dát. FM bude  v stave S124. Povolené príkazy sú Get variable. "; break;
                case 0x6C: message = "Odmietnutie príkazu init FM z dôvodu, že síce SN a DKP, MMC a SN, FP a SN, DKP FM sú zhodné, ale dátum a číslo poslednej závierky z FP a dátum a číslo poslednej závierky z ELJ nie sú zhodné. "; break;
                case 0x6D: message = "Chyba overenia CRC ELJ. CRC z ELJ nie je totožné s CRC z ELJ uložené vo FP. "; break;




                case 0x81: message = "Ponúknutá suma nie je násobkom minimálneho platidla hlavnej meny(mena 16 alebo platidlo s kurzom 0) ide o chybu parametra v príkaze. "; break;

                case 0x82: message = "Minimálne platidlo akumulátorov 1..16 pri zadefinovanom kurze 0 (čiže hlavná mena je platidlo 16) nie je násobkom najmenšej možnej jednotky čiže vmp.(virtuálne minimálne platidlo) toto nastane iba ak virtuál min. teraz natvrdo=0.01 by nebolo celistvým násobkom min. platidiel, tak to nastane a vysvieti sa chyba parametra. "; break;

                case 0x83: message = "Ponúknutá suma vedľajších mien nie je násobkom minimálneho platidla týchto mien. Ide o platidlo zahr. mena, keď by ponúknutá suma nebola celistvým násobkom min. platidla danej zahr. meny, chyba parametra. "; break;

                case 0x84: message = "Virtuálne minimálne platidlo, alebo minimálne platidlo je nulové. Chyba nastavenia min. platidla. "; break;

                case 0x85: message = "Preplatenie nie je dovolené. Ponúknutá suma je väčšia ako suma na doplatenie. Ide o nedovolene preplatenie. "; break;
            }

            throw new CommunicationException(message) { ErrorCode = code };
        }
    }
}
