/*
 * Frames, sends and receives checksummed packets over a serial port to a cash register, and turns
 * its replies into data or exceptions. Every exchange opens with SendStartBlock: a break impulse,
 * a regnum packet and an init packet, each answered by an ack. After that, SendCommand or
 * SendCommandsSafe push command packets, or ReadData collects data blocks through ReadDataList.
 * The exchange ends with an EOC packet in each direction. The nested Packet class holds the type,
 * the data and a summed checksum and decides validity; ReceivePacket builds Packets from raw
 * bytes, and SendPacket writes them as leading byte, type, length, data and checksum. Nonzero ack
 * codes become CashCodeException through ThrowAckException, and the static helpers at the end
 * convert numbers to and from little-endian bytes, IEEE doubles and BCD for packet data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using Galviren;
using System.ComponentModel;
using System.Reflection;
using Galviren.Comm;
using Tools;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Owns one serial port, the register configuration and its options. Every send reads Config,
	/// CashType and CashNo at the moment the packet is built, and each public entry point opens the
	/// port itself, so a caller only constructs the object and calls a command or read method.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)] 
	public class clsComm
	{
		#region class Packet

		/// <summary>
		/// One protocol frame: a type, a data list and a checksum that is the plain sum of the data
		/// values. A Packet built from its own data is always valid, while one built from received
		/// bytes is valid only if the sent checksum matches the data.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)] 
		internal class Packet
		{
			#region Variables
			/// <summary>
			/// Type packetu
			/// </summary>
			private int type;

			/// <summary>
			/// Dlzka dat
			/// </summary>
			private int dataLenght;

			/// <summary>
			/// Data packetu
			/// </summary>
			private List<int> data;

			/// <summary>
			/// CheckSum packetu
			/// </summary>
			private int checkSum;

			/// <summary>
			/// SendCommand and ReadData pass this to SendStartBlock; packets built by the helper
			/// senders carry None and received ones carry OnLine.
			/// </summary>
			private Commnad cmd;

			/// <summary>
			/// Indikuje ci packet je validny
			/// </summary>
			private bool dataIsValid;

			private CashType cashType;
            #endregion Variables

            #region Properties

            /// <summary>
            /// Only appears in the text of a CashCodeException thrown by ThrowAckException; an
            /// empty or null name is left out of that text.
            /// </summary>
            private string name = "";

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
			
			/// <summary>
			/// Leading Byte packetu. Konstant = 254
			/// </summary>
			public int LeadingByte
			{
				// Marker that starts every frame: SendPacket writes it first, and ReceivePacket
				// discards incoming bytes until it reads this value.
				get { return 254; }
			}

			/// <summary>
			/// Type packetu.
			/// </summary>
			public PacketType Type
			{
				// Stored as a raw int so that a received type byte can be cast straight through;
				// GetDataLenght rejects values outside the five members when the packet is built.
				get { return (PacketType)type; }
				set { type = (int)value; }
			}

			/// <summary>
			/// Datova dlzka packetu
			/// </summary>
			public DataLenght DataLength
			{
				// Fixed per type by GetDataLenght; SendPacket writes Data.Count as the length
				// field, so this value does not limit what is sent.
				get { return (DataLenght)dataLenght; }
			}

			/// <summary>
			/// DataBlock packetu
			/// </summary>
			public List<int> Data
			{
				// Assigning new data updates neither CheckSum nor DataIsValid; IsValidData
				// recomputes against the new list, but DataIsValid keeps the value from
				// construction.
				get { return data; }
				set { data = value; }
			}

			/// <summary>
			/// Kontrolny sucet packetu
			/// </summary>
			public int CheckSum
			{
				get { return checkSum; }
				set { checkSum = value; }
			}

			public Commnad Command
			{
				get { return cmd; }
				set { cmd = value; }
			}

			/// <summary>
			/// Vlastnost indikuje, ci data v packete su validne. Implicitne sa nastavi na false.
			/// </summary>
			public bool DataIsValid
			{
				// Snapshot from construction. SendCommand and ReadData test it before sending,
				// while IsAckPacket and IsEocPacket call IsValidData for a fresh check.
				get{return dataIsValid;}
			}

			public CashType CashType
			{
				get { return cashType; }
				set { cashType = value; }
			}
			#endregion Properties

			#region Metody
			/// <summary>
			/// Konstruktor triedy. Pri vytorveni sa definuje Packet ako neplatny - DataIsValid = false
			/// </summary>
			public Packet(PacketType type, List<int> data, CashType cashType, Commnad cmd)
			{
				this.cmd = cmd;
				dataIsValid = false;
				this.type = (int)type;
				this.data = data;
				dataLenght = 0;
				checkSum = 0;
				this.cashType = cashType;
				// Throws MessageException for a type outside the enum, so construction stops
				// before validity is set.
				dataLenght = (int)GetDataLenght(type);
				// Sum of the data values; for example, data 200, 100 gives 300, which SendPacket
				// writes as the bytes 44, 1.
				checkSum = GetCheckSum(data);
				// True here because the checksum was just computed from the same list.
				dataIsValid = IsValidData();
			}

			/// <summary>
			/// Konstruktor triedy. Pri vytorveni sa definuje Packet ako neplatny - DataIsValid = false
			/// </summary>
			public Packet(PacketType type, List<int> data, int checkSum, CashType cashType, Commnad cmd)
			{
				this.cmd = cmd;
				dataIsValid = false;
				this.type = (int)type;
				this.data = data;
				dataLenght = 0;
				this.checkSum = 0;
				this.cashType = cashType;
				dataLenght = (int)GetDataLenght(type);
				// The received checksum is kept as given so that validity compares it with the sum
				// of the received data; ReceivePacket builds packets this way.
				this.checkSum = checkSum;
				// False when the low 16 bits of the stored checksum differ from the data sum; for
				// example, a received checksum of 300 with data summing to 299 is invalid.
				dataIsValid = IsValidData();
			}

			/// <summary>
			/// Metoda vracia, ci su data v packete platne.
			/// </summary>
			/// <returns></returns>
			public bool IsValidData()
			{
				// Validity rests only on the checksum; the expected data length for the type is
				// not compared with Data.Count.
				return IsValidCheckSum();
			}

			/// <summary>
			/// Metoda overuje validitu CheckSum
			/// </summary>
			/// <returns></returns>
			public bool IsValidCheckSum()
			{
				// Compares the stored checksum with the sum of the data as it is now, so changing
				// Data after construction can make a valid packet invalid. Only the low 16 bits
				// travel, so only those are compared.
				if((checkSum & 0xFFFF) == (GetCheckSum(data) & 0xFFFF))
					return true;
				return false;
			}

			/// <summary>
			/// Metoda vracia datovu dlzku packetu v zavislosti od typu.
			/// </summary>
			/// <param name="type"></param>
			/// <returns></returns>
			public DataLenght GetDataLenght(PacketType type)
			{
				// Ack, Eoc and Regnum map to one data byte, Init to six and DataBlock to 0x1c
				// (28). Any other value, such as a received type byte of 7, throws
				// MessageException.
				if(type.Equals(PacketType.Ack))
					return DataLenght.Regnum;
				else if(type.Equals(PacketType.DataBlock))
					return DataLenght.DataBlock;
				else if(type.Equals(PacketType.Eoc))
					return DataLenght.Regnum;
				else if(type.Equals(PacketType.Init))
					return DataLenght.Init;
				else if(type.Equals(PacketType.Regnum))
					return DataLenght.Regnum;
				else
					throw new MessageException("Type packet is out of range.");
			}

			/// <summary>
			/// Metoda vraci kontrolny sucet packetu.
			/// </summary>
			/// <returns></returns>
			public int GetCheckSum(List<int> data)
			{
				// Plain int sum with no masking, so it can exceed 16 bits; only its low two bytes
				// are written or compared. An empty list sums to 0.
				int suma = 0;
				foreach(int i in data)
				{
					suma += i;
				}
				return suma;
			}
			#endregion Methody

		}
		#endregion class Packet

		#region Enums

		/// <summary>
		/// dlzky packetov
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)] 
		internal enum DataLenght
		{
			/// <summary>
			/// Values are data byte counts per packet type. Init's 6 matches the six bytes SendInit
			/// builds: cash type, command, and start and length as two bytes each.
			/// </summary>
			Regnum = 1,
			Init = 6,
			/// <summary>
			/// Received blocks are read by the length field in their header, not by this value.
			/// </summary>
			DataBlock = 0x1c,
			Ack = 1,
			Eoc = 1
		};

		/// <summary>
		/// Typ packetu v pripade komunikacie, iniciovanej pocitacom. Odpoved pokladnice je vzdy ACK packet
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)] 
		internal enum PacketType
		{
			/// <summary>
			/// Znaci start bloku. Urcuje ciriselnik pokladnice regnum pre obsluhu piperiferi
			/// </summary>
			Regnum = 0,
			/// <summary>
			/// Typ CP a zaciatok dotazu alebo zapisu do pokl.registrov
			/// </summary>
			Init = 1,
			/// <summary>
			/// Blok dat do, alebo z pokladnice. Len pri dopyte alebo programovani registrov
			/// </summary>
			DataBlock = 2,
			/// <summary>
			/// Potvrdenie prijatia packetu, alebo odmietnutie packetu pri zle komunikacii
			/// </summary>
			Ack = 3,
			/// <summary>
			/// Znaci koniec komunikacie pri standartnej komunikacii. pri blokovej to znaci potvrdenie vsetkych packetov
			/// </summary>
			Eoc = 4};

		#endregion Enums

		#region Variables
		// timeoute
		const int SerialPortTimeout = 2000;

		/// <summary>
		/// Used by every send and receive; its ReadTimeout is the Timeout property and limits each
		/// ReadByte and ReadBytes call in ReceivePacket.
		/// </summary>
		private GalvirenSerialPort serialPort;
		/// <summary>
		/// Derived from Config and rebuilt whenever CashType is set; ReloadCashInfo caches the
		/// register info in it.
		/// </summary>
		private CashOptions cashOptions;
		/// <summary>
		/// Count of data blocks accepted by the latest ReadDataList call; it is reset to zero at
		/// the start of each read.
		/// </summary>
		private int co;
		/// <summary>
		/// Both constructors replace this instance, so the initializer only matters until a
		/// constructor body runs.
		/// </summary>
		private ConfigRegElcom config = new ConfigRegElcom();
        /// <summary>
        /// This flag and the next both default to true and are only stored and exposed here.
        /// </summary>
        private bool automaticDecimalsControl = true;
        private bool controlDecimalsCount = true;
        #endregion Variables

        #region Costructor
        internal clsComm()
        {
            Config = new ConfigRegElcom();
            SerialPort = new GalvirenSerialPort();
            // CashOptions has not been assigned yet on this path, so the read timeout falls back
            // to 8000 ms. The port comes from its parameterless constructor.
            SerialPort.ReadTimeout = CashOptions != null ? CashOptions.Timeout : 8000;
        }
		/// <summary>
		/// Konstruktor.
		/// </summary>
		internal clsComm(ConfigRegElcom config)
		{
			Config = config;
			// The port name is built from the configured number, so Port 3 gives "COM3"; the line
			// runs at Config.Speed with 8 data bits, no parity and one stop bit.
			SerialPort = new GalvirenSerialPort("COM" + Config.Port, Config.Speed, Parity.None, 8, StopBits.One);
            // Must run before the next line, which takes the timeout from these options.
            CashOptions = new CashOptions(Config);
			SerialPort.ReadTimeout = CashOptions.Timeout;
		}		
		#endregion Costructor

		#region Properties

        public ConfigRegElcom Config
        {
            get { return config; }
            set { config = value; }
        }

		internal GalvirenSerialPort SerialPort
		{
			get { return serialPort; }
			set { serialPort = value; }
		}

		/// <summary>
		/// Vracia alebo nastavuje cas timeoutu. Kolko sa caka na pokladnicu od jednej operacie po druhu. Pocas dlhych operacii (napr. uzavierok, zapisov, ...)
		/// musi byt tato hodnota veca.
		/// <para>
		/// Default hodnota je preddefinovaná.
		/// </para>
		/// </summary>
		public int Timeout
		{
			// Reads and writes the port's ReadTimeout directly, so a new value applies from the
			// next byte read.
			get { return serialPort.ReadTimeout; }
			set { serialPort.ReadTimeout = value; }
		}

		internal CashType CashType
		{
			get { return Config.CashType; }
            set
            {
                // The type is written into Config and CashOptions is rebuilt from Config, so the
                // options follow the current type. SendInit sends this value as its first data
                // byte, and SendStartBlock uses it to decide on the break impulse.
                Config.CashType = value;
                CashOptions = new CashOptions(Config);
            } 
		}

		/// <summary>
		/// Ci sa maju DPH citat automaticky z pokladnice.
		/// </summary>
		public bool AutomaticReadDph
		{
			// Fixed at true, with no setter; ControlDph below works the same way.
			get { return true; }
		}

        public bool AutomaticDecimalsControl
        {
            get { return automaticDecimalsControl; }
            set { automaticDecimalsControl = value; }
        }

        public bool ControlDecimlasCount
        {
            get { return controlDecimalsCount; }
            set { controlDecimalsCount = value; }
        }

		/// <summary>
		/// Ci sa maju DPH kontrolovat ci su v rozmedzi.
		/// </summary>
		public bool ControlDph
		{
			get { return true; }
		}

		/// <summary>
		/// Ci sa ma operacia potvrdzovat po jednej. Pomala komunikacia, ale podchyti operaciu pri chybe.
		/// </summary>
		public bool ControlSafeMode
		{
			// Kept in Config rather than here, so it travels with the configuration object.
			get { return Config.ControlSafeMode; }
            set { Config.ControlSafeMode = value; }
		}

		public CashOptions CashOptions
		{
			get { return cashOptions; }
			set { cashOptions = value; }
		}

		/// <summary>
		/// Vracia alebo nastavuje ciselne cislo pokladnice.
		/// </summary>
		
		public int CashNo
		{
			// Sent as the single data byte of every regnum packet, so it must fit in 0..255;
			// otherwise the byte conversion in WriteToPort throws OverflowException.
			get { return Config.CashNo; }
            set { Config.CashNo = value; }
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Metoda vykona kontrolu na platnost aktualnych informacii a v pripade potreby kontroly prenacita.
		/// </summary>
		/// <param name="force"></param>
		public void ReloadCashInfo(bool force)
		{
            // force clears the cache so the check below always reads from the register; without
            // it, the register is asked only when no info is cached.
            if (force)
            {
                CashOptions.CashInfo = null;
            }

            if (CashOptions.CashInfo == null)
            {
                // Reading runs a full start block, data and EOC exchange; the result is copied
                // into Config so both objects hold the same info.
                CashOptions.CashInfo = ReadInfo();
                Config.CashInfo = CashOptions.CashInfo;
            }
		}

		/// <summary>
		/// Precita aktualne info z pokladnice.
		/// </summary>
		/// <returns></returns>
		internal CashInfo ReadInfo()
		{
			// The options are asked about this command first, before any port traffic.
			CashOptions.CanCommand(Commnad.ReadInfo);
			// An empty data list gives checksum 0, so the request packet is valid; it only carries
			// the command into the start block.
			Packet sendPacket = new Packet(PacketType.DataBlock, new List<int>(), CashType, Commnad.ReadInfo);
			// Start and end are both 0, and no duplicate check is made on the received blocks.
			List<Packet> packets = ReadData(sendPacket, 0, 0, false, 1, 2);
			// Expects at least one data block before the EOC; only the first block's data is
			// decoded.
			return new CashInfo(packets[0].Data);
		}


		/// <summary>
		/// Precita info o fiskalizacii z pokladnice.
		/// </summary>
		/// <returns></returns>
		internal CashFiscalInfo ReadFiscalInfo()
		{
			CashOptions.CanCommand(Commnad.ReadFiscalInfo);
			Packet sendPacket = new Packet(PacketType.DataBlock, new List<int>(), CashType, Commnad.ReadFiscalInfo);
			// Same exchange as ReadInfo with a different command; only the first data block is
			// decoded.
			List<Packet> packets = ReadData(sendPacket, 0, 0, false, 1, 2);
			return new CashFiscalInfo(packets[0].Data);
		}

		/// <summary>
		/// Posle prikaz do pokladnice.
		/// </summary>
		/// <param name="sendPacket"></param>
		internal void SendCommand(Packet sendPacket)
		{
			// Sends 0 for both start and length in the init packet.
			SendCommand(sendPacket, 0, 0);
		}


        /// <summary>
        /// Duležitý CommandSend
        /// </summary>
        /// <param name="sendPacket"></param>
       internal void SendCommand(Packet sendPacket, int start, int end)
        {
            // Opens the port on every call; the checks below then choose between sending and one
            // of two errors.
            serialPort.OpenPort();
            if (serialPort.IsOpen && sendPacket.DataIsValid)
            {
                // The start block (break, regnum and init, each acked) goes first, then the
                // command packet itself.
                SendStartBlock(sendPacket.Command, start, end);
                SendPacket(sendPacket);
                Packet packet = ReceivePacket();
                // A non-ack reply and an ack with a wrong checksum both end here, before the code
                // byte is looked at.
                if (!IsAckPacket(packet))
                    throw new MessageException("Pokladňa nepotvrdila prijatie prikazu.");
                // Any nonzero code byte becomes a CashCodeException, so the EOC exchange is
                // skipped when a command is refused.
                if (packet.Data[0] != 0)
                    ThrowAckException(packet.Data[0], packet);
                // Closes the exchange; the register must answer with an EOC packet, otherwise
                // SendEndBlock throws.
                SendEndBlock();
            }
            else if (!serialPort.IsOpen)
                throw new MessageException("Port je zatvorený.");
            else if (!sendPacket.DataIsValid)
                throw new MessageException("Packet, ktorý sa má poslať nemá korektný formát. Zistila sa chyba kontrolnej sumy CheckSum.");
        }


        /// <summary>
        /// Pošle viac packetov bezpečne
        /// </summary>
        /// <param name="packets"></param>
        /// <param name="cmd"></param>
        /// <param name="progressIncrease"></param>
        /// <param name="progressMaximum"></param>
        internal void SendCommandsSafe(List<Packet> packets, Commnad cmd, int progressIncrease, int progressMaximum)
        {
            // Sends a whole batch inside one start and end block, confirming each packet
            // separately before the next is sent.
            serialPort.OpenPort();

            if (serialPort.IsOpen)
            {
                // pocet pokusov o poslanie jedneho packetu
                int repetitonCount = 3;
                int failCountAll = 0;
                int lastAckError = 0;
                // The init packet's length field carries the packet count; for example, 40 packets
                // give length bytes 40, 0.
                SendStartBlock(cmd, 0, packets.Count);
                foreach (Packet sendPacket in packets)
                {
                    // pokusy
                    for (int cycle = 1; cycle <= repetitonCount; cycle++)
                    {
                        // Each try resends the same packet and waits for one reply. A timeout in
                        // ReceivePacket is not retried here and leaves the method without the EOC
                        // exchange.
                        SendPacket(sendPacket);
                        Packet packet = ReceivePacket();
                        // ak sa prenos podarilo
                        if (IsAckPacket(packet) && ((IsAckPacket(packet) && packet.Data[0] == (int)AckCode.NepovolenaHodnotaPreZmenuDH && cmd == Commnad.SetPLUWithQuantity) || (packet.Data[0] == (int)AckCode.NepovolenaHodnotaPreZmenuDH && cmd == Commnad.SetPLUWithoutQuantity) || (packet.Data[0] != (int)AckCode.ChybaPocasKomunikacie && packet.Data[0] == 0)))
                            break;

                        // Reached only after a failed try. Success is an ack with code 0, or an
                        // ack with NepovolenaHodnotaPreZmenuDH when cmd is either SetPLU command.
                        // Tries one and two record the first nonzero code, and the third failure
                        // throws with that code and the failing packet.
                        if (cycle != repetitonCount)
                        {
                            if (lastAckError == 0)
                                lastAckError = packet.Data[0];
                        }
                        else
                        {
                            ThrowAckException(lastAckError, sendPacket);
                        }
                    }
                    // Reset so that each packet reports only its own error.
                    lastAckError = 0;
                    failCountAll++;
                }
                // Sent only after every packet has been accepted.
                SendEndBlock();
            }
            else
                throw new MessageException("Port je zatvorený.");
        }

		/// <summary>
		/// Precita data z pokladnice
		/// </summary>
		/// <param name="sendPacket"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <param name="safeCommunication"></param>
		internal List<Packet> ReadData(Packet sendPacket, int start, int end, bool safeCommunication, int progressIncrease, int progressMaximum)
		{
			// Uses the same guards as SendCommand. After the start block, a second regnum packet
			// is sent and the replies are collected by ReadDataList until EOC.
			serialPort.OpenPort();
			if(serialPort.IsOpen && sendPacket.DataIsValid)
			{
				SendStartBlock(sendPacket.Command, start, end);
				SendRegnum(CashNo);
				return ReadDataList(safeCommunication, progressIncrease, progressMaximum);

			}
			else if(!serialPort.IsOpen)
				throw new MessageException("Port je zatvorený.");
			else if(!sendPacket.DataIsValid)
				throw new MessageException("Packet, ktorý sa má poslať nemá korektný formát. Zistila sa chyba kontrolnej sumy CheckSum.");


			return null;
		}
		private List<Packet> ReadDataList(bool safeComm, int progressIncrease, int progressMaximum)
		{
			// Reset for each read; counts the blocks accepted below.
			co = 0;
			List<Packet> dataList = new List<Packet>();
			// repeat counts consecutive resent blocks. It is zeroed after each accepted block, and
			// the loop increment makes it 1 on the next receive.
			int repeatMax = 3;
			// -1 never equals an index built from two byte values, so the first block is never
			// taken for a duplicate.
			int di = -1;

			
			// cyklus cez vsetky packety az dokial neni koniec prenosu dat
			for(int repeat = 0; ; repeat++)
			{
				Packet recvPack = null;
				// Throws on a timeout, a failed leading-byte search or a DataBlock checksum error;
				// a bad checksum is not answered with a negative ack.
				recvPack = ReceivePacket();

				// ak eoc, packetov dosiatstocne prijate
				if (IsEocPacket(recvPack))
				{
					// The register's EOC is answered with an EOC, which ends the exchange on both
					// sides.
					SendEoc();
					return dataList;
				}
				// ak nejaka chyba
				else if(IsAckPacket(recvPack))
				{
					// An ack during a read means the register refused. ThrowAckException always
					// throws, so control never reaches the data handling below.
					ThrowAckException(recvPack.Data[0], null);
				}

				
				// detekcia ci posledny packet nepotvrdzuje druhy resp to, ci posledny packet prisiel, kedze vysilac dal v
				// odpovedi ACK a ak ACK nebol pokladne zrozumitelny, tak vysiela ten isty, ale zminena kontrola je pre istotu
				if(safeComm)
				{
					// The first two data bytes form a little-endian block index; for example,
					// bytes 5, 1 give 261.
					int di2 = GetInt(recvPack.Data[0], recvPack.Data[1]);

					// The same index as the last accepted block means the block was resent, so it
					// gets a negative ack and is not stored. Trace: after an accept repeat is 1,
					// duplicates at 1, 2 and 3 each get a negative ack, and a fourth duplicate at
					// repeat 4 throws.
					if(di == di2)
					{
						if(repeat >  repeatMax)
							throw new MessageException("Komunikácia s pokladňou zlyhala. Pokúste sa o operáciu opäť.");
						else
						{
							SendAck(false);
							continue;
						}
					}

					// Updated only for accepted blocks, since duplicates continue above.
					di = di2;
				}

				repeat = 0;
				// Blocks are kept in arrival order, with their index bytes still in Data.
				dataList.Add(recvPack);
				co++;
				// A positive ack asks the register for the next block.
				SendAck();
			}

		}

		/// <summary>
		/// Posle packet do pokl
		/// </summary>
		/// <param name="sendPacket"></param>
		private void SendPacket(Packet sendPacket)
		{
			// Frame layout is leading byte 254, type, data length low and high, the data values,
			// then checksum low and high. For example, a regnum packet for cash number 1 is
			// written as 254, 0, 1, 0, 1, 1, 0.
			int dataLenL = 0;
			int dataLenH = 0;
			// The length field comes from the actual data count.
			int dataLength = sendPacket.Data.Count;

			GetLowHighInt( dataLength,  ref dataLenL, ref dataLenH);
			int checkSumL = 0;
			int checkSumH = 0;
			// Only the low 16 bits of the int checksum are written; for example, 300 becomes 44,
			// 1.
			GetLowHighInt(sendPacket.CheckSum, ref checkSumL, ref checkSumH);

			int i = 0;
			int[] vals = new int[4+dataLength+2];
			vals[i++] = sendPacket.LeadingByte;
			vals[i++] = (int)sendPacket.Type;
			vals[i++] = dataLenL;
			vals[i++] = dataLenH;
            for (int cycle = 0; cycle < dataLength; cycle++)
            {
                vals[i] = sendPacket.Data[cycle];
                i++;
            }
			vals[i++] = checkSumL;
			vals[i++] = checkSumH;

			// Every value must be in 0..255, or the conversion in WriteToPort throws before
			// anything is written.
			WriteToPort(vals);
		}

		/// <summary>
		/// Zapis na seriovy port
		/// </summary>
		/// <param name="vals"></param>
		internal void WriteToPort(List<int> vals)
		{
			// Opens the port on every call, unlike the array overload, which only opens it when it
			// is closed.
			serialPort.OpenPort();
					
			byte[] buffer = new byte[vals.Count];
			int i = 0;
			foreach(int val in vals)
			{
				// The cast keeps only the low 8 bits, so 300 is written as 44 instead of throwing
				// as the array overload does.
				buffer[i++] = (byte) val;
			}
			serialPort.Write(buffer, 0 , buffer.Length);
		}

		/// <summary>
		/// Zapis na seriovy port
		/// </summary>
		/// <param name="vals"></param>
		private void WriteToPort(int[] vals)
		{
			if(!serialPort.IsOpen)
				serialPort.OpenPort();

            // Convert.ToByte throws OverflowException for values outside 0..255, so one bad value
            // stops the whole frame from being written.
            byte[] result = Array.ConvertAll(vals, new Converter<int, byte>(Convert.ToByte));
            serialPort.Write(result, 0, result.Length);
		}

		#region Receive Data
		/// <summary>
		/// Ziska packet
		/// </summary>
		/// <returns></returns>
		private Packet ReceivePacket()
		{
			CashType cashType = CashType;
			int b0 = -1;
			int intb1 = -1;
			int intb2 = -1;
			int intb3 = -1;
			int intb4 = -1;
			int intb5 = -1;
			int checkSum = -1;

			int length = 0;

			try
			{
                // Starts at -1 so the first read counts as 0. Up to 501 bytes of noise are
                // skipped; the 502nd read makes the count 501 and throws FormatException whatever
                // its value.
                int recvFailCount = -1;
				// prva cast prijatych dat. orezava sa vsetko po prve stratovacie leading byte
				while(b0 != 254)
				{
                    recvFailCount++;
					b0 = serialPort.ReadByte();
					// Only used in the error message.
					length = serialPort.BytesToRead;
					if(recvFailCount > 500)
						throw new FormatException(string.Format("Pokladna neodpovedala správne (LB: {0}, L:{1}).",b0 ,length));
				}

				// na prvu cast prijatych dat pridam dalsie, vysledkom je, ze v tuto chvilu mam prve 4 byty packetu.
				List<int> firstBlock = serialPort.ReadBytes(3);

				// nasledne packety 
				intb1 = firstBlock[0];
				// The header after the leading byte is type, then length low and high. A type byte
				// outside 0..4 makes the Packet constructor below throw MessageException.
				intb2 = firstBlock[1];
				intb3 = firstBlock[2];
				// For example, bytes 28, 0 give a length of 28, and bytes 0, 1 give 256.
				length = GetInt(intb2, intb3);

				if(intb2 == -1)
					throw new MessageException("Pokladna neodpovedala správne. Dĺžka vrátených dát nie je správna.");
				// Bounds the read below to at most 10000 data bytes plus the checksum.
				if(length > 10000)
					throw new MessageException("Pokladna neodpovedala správne. Dĺžka dát je príliš veľká.");

				List<int> block = new List<int>();

				// druha cast prijatych dat, dlzka podla hlavicky packetu a 2 byty checksumu
				block = serialPort.ReadBytes(length+2);

				// ziskanie checksum
				intb4 = block[block.Count-2];
				// The last two bytes read are the checksum, low byte first; they are cut off so
				// that Data holds only the payload.
				intb5 = block[block.Count-1];

				// oreznutie bloku o checksum
				block = block.GetRange(0, block.Count-2);
				
				// z poslednych 2 bytov vytvorim celociselnu checkSum
				checkSum = GetInt(intb4, intb5);

				// vytvorim packet
				Packet packet = new Packet((PacketType)intb1, block, checkSum, cashType, Commnad.OnLine);

				// kontrola checkSum (Ack and Eoc are checked by IsAckPacket/IsEocPacket)
				if(packet.Type == PacketType.DataBlock && !packet.IsValidCheckSum())
					throw new MessageException("Pokladňa neodpovedala správne. Zistila sa chyba kontrolnej sumy CheckSum.");

				// Optional pause after each received packet, in milliseconds from Config, before
				// the caller sends its reply.
				if(Config.DelayAfterAnswer != 0)
				{
					Thread.Sleep(Config.DelayAfterAnswer);
				}
				
				return packet;
			}
			catch(TimeoutException e)
			{
				// Timeouts are rethrown with a register-specific message, keeping the original as
				// the inner exception. FormatException from the leading-byte search passes through
				// unchanged, and SendStartBlock retries both types.
				throw new TimeoutException("Pokladňa neodpovedala do stanoveného limitu.", e);
			}
		}


		#endregion Receive Data

		#region sendAckPackets


		private void SendStartBlock(Commnad cmd, int start, int end)
		{
			// id counts attempts. A timeout or framing failure is retried after 200 ms, and the
			// fourth failure is rethrown as TimeoutException, so at most four attempts are made.
			// MessageException and CashCodeException from a refusing ack are not retried.
			int id = 0;
			while(true)
			{
				id++;
				try
				{
					int repeat = 0;
					// This inner loop always leaves on its first pass, by break or by exception.
					while(true)
					{
						repeat++;
						// Stale bytes from an earlier exchange are dropped, so the next
						// ReceivePacket sees only replies to this attempt.
						SerialPort.DiscardInBuffer();

						// break impulz pred startom komunikacie
						if(CashType != CashType.EuroF500TEHandy && CashType != CashType.EuroF500TXHandy && CashType != CashType.EuroF500FP)
						{
							// The break impulse is sent for every cash type except the two Handy
							// types and EuroF500FP.
							SendTimeout();
						}

						// 1. musi sa poslat regnum
						SendRegnum(CashNo);
						// The regnum reply must be a valid ack. ZleCisloPokladnice gets its own
						// message, and any other code besides OK goes through ThrowAckException.
						Packet packet1 = ReceivePacket();
						if(!IsAckPacket(packet1))
							throw new MessageException("Pokladňa neodpovedala na štartovný blok (regnum).");
						else
						{
							if (packet1.Data[0] == (int)AckCode.ZleCisloPokladnice)
								throw new MessageException("Nie je nastavené správne číslo pokladne!");
							if(packet1.Data[0] != (int)AckCode.OK)
								ThrowAckException(packet1.Data[0], packet1);
						}

						// 2. musi sa poslat command
						SendInit(cmd, start, end);
						// The init packet carries the cash type, the command, start and length,
						// and its ack must be OK as well.
						Packet packet2 = ReceivePacket();
						if(!IsAckPacket(packet2))
							throw new MessageException("Pokladňa neodpovedala na štartovný blok (init).");
						else if(packet2.Data[0] != (int)AckCode.OK)
							ThrowAckException(packet2.Data[0], packet2);
						
						// pokial je vsetko v poriadku, break prerusi cyklus
						break;
					}
					break;
				}

				catch(TimeoutException te)
				{
					if(id > 3)
					{
						throw new TimeoutException("Pokladňa neodpovedá. Vypršal čas čakania na odpoveď.", te);
					}
					else
					{
						// systemova pauza pred dalsim pokusom
						Thread.Sleep(200);
						continue;
					}
				}
				catch (FormatException fe)
				{
					if (id > 3)
					{
                        
						// After four framing failures, the caller sees a TimeoutException carrying
						// the FormatException's message.
						throw new TimeoutException(fe.Message, fe);
					}
					else
					{
						// systemova pauza pred dalsim pokusom
						Thread.Sleep(200);
						continue;
					}
				}
			}
			
		}

		private string GetCommandName(Commnad cmd)
		{
			// A command with no Description attribute gives its member name followed by "...".
			return GetDescription(cmd) + "...";
		}

		public static string GetDescription(Enum value)
		{
			// GetField returns null when the value is not a named member, such as an undefined
			// number cast to the enum; ToString's text is then returned.
			FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
			DescriptionAttribute[] attributes = fieldInfo == null ? null : (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes == null || attributes.Length <= 0)
				return value.ToString();
			// Only the first Description attribute is used.
			return attributes[0].Description;
		}

		private void SendEndBlock()
		{
			// The host sends EOC first. The register must answer with an EOC packet whose checksum
			// matches, otherwise MessageException is thrown.
			SendEoc();
			Packet ackPacket = ReceivePacket();
			if(!IsEocPacket(ackPacket))
				throw new MessageException("Pokladňa neodpovedala na ukončovací blok (eoc).");
		}

		/// <summary>
		/// Arguments: code - specific exception code, p - packet which cause exception
		/// </summary>
		/// <param name="code"></param>
		/// <param name="p"></param>
		private void ThrowAckException(int code, Packet p)
		{
			// Default text for any code not listed below.
			string text = "Nezmáma chyba pokladnice euro.";
			// Each case only picks the text; the method throws afterwards in every case, the OK
			// code included.
			switch (code)
			{
				case (int)AckCode.OK: text = "OK (Operácia bola úspešne vykonaná)"; break;
				case (int)AckCode.ChybaPocasKomunikacie: text = "Chyba počas komunikácie (zlé CRC, zlý paket, zlá operácia...)"; break;
				case (int)AckCode.ZmenaDHNemozna: text = "Príkaz zmeny daňových hladín nie je možné vykonať. Daňové hladiny neboli zmenené. Je potrebné vykonať uzávierku (pre programovanie daňových hladín)."; break;
				case (int)AckCode.VytvorenyRozuctovanyNakup: text = "Na pokladnici je rozúčtovaný nákup (komunikácia nie je možná)."; break;
				case (int)AckCode.MimoDHLimit: text = "Priradenie k daňovej hladine je mimo rozsah (neexistujúca, alebo zakázaná daňová hladina)."; break;
				case (int)AckCode.MimoTovarSkupinyLimit: text = "Priradenie k tovarovej skupine je mimo povoleného rozsahu!"; break;
				case (int)AckCode.MimoPredajnejJednotkyLimit: text = "Predajná jednotka je mimo povoleného rozsahu!"; break;
				case (int)AckCode.MimoMnozstvoLimit: text = "Množstvo je mimo povoleného rozsahu!"; break;
				case (int)AckCode.MimoCenaLimit: text = "Cena je mimo povoleného rozsahu!"; break;
				case (int)AckCode.ONLINENiePovolenyVtomtoRezime: text = "ONLINE predaj nie je povolený v tomto režime! (potrebné prepnúť pokladnicu do R alebo T režimu)"; break;
				case (int)AckCode.MimoPrikazLimit: text = "Príkaz je mimo povoleného rozsahu, alebo nie je povolený v tomto režime!"; break;
				case (int)AckCode.MimoIndextovaPolozkaLimit: text = "Index tovarovej položky je mimo povoleného rozsahu!"; break;
				case (int)AckCode.TextNieJeVypisatelny: text = "Názot tovarovej položky (alebo číslo kreditnej karty) obsahuje znak, ktorý pokladňa nevie vytlačiť."; break;
				case (int)AckCode.MimoSumaLimit: text = "Platená suma je mimo povoleného rozsahu!"; break;
				case (int)AckCode.MimoTypePlatbyLimit: text = "Typ platby je mimo povoleného rozsahu!"; break;
				case (int)AckCode.MenaNieJePovolenaAjDalsie: text = "Platba v príslušnej mene nie je v povolenom rozsahu, alebo tento typ nemôže byť použitý, pretože pokladnica je v zlej Euro fáze."; break;
				case (int)AckCode.PredajNieJeZacaty: text = "Predaj nie je začatý – teraz nie je príkaz povolený!!"; break;
				case (int)AckCode.ZlyObsahTlacenehoRiadku: text = "Zlý obsah tlačeného riadku! (nepodporované znaky)"; break;
				case (int)AckCode.SpravaMaViacAkoPatRiadkov: text = "Správa pre obsluhu má viac ako 5 riadkov! (nie je možné poslať správu)"; break;
				case (int)AckCode.ElektronickyZurnalJePlny: text = "Elektronický žurnál je plný. Nie je možné vykonať operáciu. (platí len pre pokladnice s elektronickým žurnálom)"; break;
				case (int)AckCode.PrirazkaZlavaNijePovolena: text = "Príznak prirážky/zľavy je mimo povoleného rozsahu."; break;
				case (int)AckCode.PrirazkaZlavaType: text = "Typ prirážky/zľavy je mimo povoleného rozsahu."; break;
				case (int)AckCode.PrirazkaZlavaDBType: text = "Typ databázovej prirážky/zľavy je mimo povoleného rozsahu."; break;
				case (int)AckCode.PrirazkaZlavaHodnota: text = "Hodnota prirážky/zľavy je mimo povoleného rozsahu."; break;
				case (int)AckCode.NepovolenaPrirazkaZlava: text = "Nesprávne použitie prirážky/zľavy (nie okamžite za predaným PLU)."; break;
				case (int)AckCode.NespravnyCiarovyKod: text = "Nesprávny čiarový kód."; break;
				case (int)AckCode.NespraveUzaverky1: text = "Nie je možné vykonať operáciu. Je potrebné vykonať dennú uzávierku."; break;
				case (int)AckCode.NespraveUzaverky2: text = "Nie je možné vykonať operáciu. Fiškálna pamäť je plná."; break;
				case (int)AckCode.NepovolenaOperaciaVtomtoRezime: text = "Operácia nie je možná. Pokladnica je v režime čítania."; break;
				case (int)AckCode.NespravnaPeriodickaUzaverka: text = "Nie je možné vykonať hodinovú uzávierku (periodickú). Najprv je potrebné vykonať hodinovú uzávierku (dennú)."; break;
				case (int)AckCode.NepovolenyVymazZurnal: text = "Nie je možné vymazať textový žurnál z pokladnice. Žurnál nebol celý prenesený do PC."; break;
				case (int)AckCode.MimoPovolenydovyLimitLinkovanehoPlu: text = "Číslo linkovaného PLU je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPopisnehoPlu: text = "Hodnota príznaku 'Popisné PLU' je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPredajPluJedinej: text = "Hodnota príznaku PLU pre predaj jedinej položky je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPluVypisPriUzavierke: text = "Hodnota príznaku PLU pre výpis zásob pri uzávierke je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPredajPriZpapornejZasobe: text = "Hodnota príznaku PLU pre predaj položky pri zápornej zásobe je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPredajZlomkovehoMnozstva: text = "Hodnota príznaku PLU pre predaj zlomkového množstva je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPluRezimu: text = "Hodnota režimu predaja PLU je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPrizankuPlu5HALO: text = "Hodnota príznaku PLU pre HALO je mimo povoleného rozsahu."; break;
				case (int)AckCode.PokladnicaNieJefiskalizovana: text = "Pokladnica nie je fiškalizovaná."; break;
				case (int)AckCode.MimoPovolenydovyLimitZlavaPrirazka: text = "Hodnota prirážky-zľavy je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitKupon: text = "Hodnota kupónu je mimo povoleného rozsahu."; break;
				case (int)AckCode.PokladnicaJefiskalizovana: text = "Pokladnica je fiškalizovaná."; break;
				case (int)AckCode.MimoPovolenydovyLimitPluKomisnyPredaj: text = "Hodnota príznaku PLU pre komisný predaj je mimo povoleného rozsahu."; break;
				case (int)AckCode.MimoPovolenydovyLimitPluDBType: text = "Hodnota príznaku PLU pre typ DB je mimo povoleného rozsahu."; break;
				case (int)AckCode.ZlyTypPokladnice: text = "Zlý typ pokladnice."; break;
				case (int)AckCode.PozadovanaPLUUzaverka: text = "Operácia nie je možná. Je potrebné vykonať uzávierku PLU."; break;
				case (int)AckCode.PozadovanaDPTUzaverka: text = "Operácia nie je možná. Je potrebné vykonať uzávierku DPT."; break;
				case (int)AckCode.PozadovanaPokladnikUzaverka: text = "Operácia nie je možná. Je potrebné vykonať uzávierku pokladníkov."; break;
				case (int)AckCode.ZmenaKurzuNieJePovoleny: text = "Zmena kurzu nie je povolená v tejto fáze (platí pre 0. aj 2.euro fázu - duálny hotovostný obeh)."; break;
				case (int)AckCode.KurzAlebo12ciferneUdajeMimoLimit1: text = "Kurz, alebo parametre cudzej meny sú mimo rozsah."; break;
				case (int)AckCode.NeplatneCisloDokumentu: text = "Neplatné číslo dokumentu (online – príkaz 11)"; break;
				case (int)AckCode.KurzAlebo12ciferneUdajeMimoLimit2: text = "Platbu v danej mene nie je možné vykonať, pretože hodnota pre vyplatenie účtenky v tejto mene je rovná nule."; break;
				case (int)AckCode.MimoParametrovyPrikazLimit: text = "Hodnota parametra príkazu je mimo rozsah."; break;
				case (int)AckCode.InyNeAnglickyKeyboada: text = "Nesprávne rozloženie základnej klávesnice. Klávesnica nebola naprogramovaná."; break;
				case (int)AckCode.InyNeAnglickyKeyboadaUzaverkaPotrebna: text = "Chýbajú dôležité klávesy v rozložení základnej klávesnice. Klávesnica naprogramovaná."; break;
				case (int)AckCode.ZurnalJePoskodemy: text = "Žurnál je poškodený - nedá sa prečítať."; break;
				case (int)AckCode.KurzAlebo12ciferneUdajeMimoLimit3: text = "Kurz, alebo parametre sekundárnej meny sú mimo povoleného rozsahu."; break;
				case (int)AckCode.NepodporovanyPrikaz: text = "Príkaz nie je podporovaný."; break;
				case (int)AckCode.ZapisDoFMFail: text = "Zlyhal zápis do FM."; break;
				case (int)AckCode.NeskorsiaZUzaeverka: text = "Nie je možné vykonať Z uzávierku. (Nebolo nič zaúčtované, alebo v daný deň už bola vykonaná uzávierka.)"; break;
				case (int)AckCode.NefiskalnychTextValidator: text = "Bol prekročený maximálny počet nefiškálnych textov v nákupe (online príkaz 12). Maximálny počet je 20."; break;
				case (int)AckCode.CasovyDatumChybaNieJeMozneZacat: text = "Operáciu nie je možné vykonať, pretože bol zistený problém s dátumom a časom."; break;
				case (int)AckCode.NPrikazPreklepoveParametre: text = "Dátová časť príkazu obsahuje chybné parametre."; break;
				case (int)AckCode.NenajdenaUzaverka: text = "Nebola nájdená žiadna uzávierka v zadanom rozsahu."; break;
				case (int)AckCode.NesprpavaDlzkaPaketuVseobecnaChyba: text = "Nesprávna dĺžka paketu. Pokladňa pravdepodobne používa rozdielny počet DPH."; break;
				case (int)AckCode.MalPovinnostRobitUzaverku: text = "Nie je možné vykonať! Je potrebné vykonať mesačnú uzávierku."; break;
				case (int)AckCode.DKPziHoPoslali: text = "DKP už je zapísané vo fiškálnej pamäti."; break;
				case (int)AckCode.ChybaPriVykonavaniPrikazu: text = "Chyba pri vykonávaní príkazu (nedovolená operácia/postupnosť operácií)."; break;
				case (int)AckCode.TovarNebolPredany: text = "Tovar nebol predaný."; break;
				case (int)AckCode.UkoncitNakup: text = "Ukončite nákup (bola dosiahnutá maximálna dĺžka jedného nákupu)."; break;
				case (int)AckCode.PrekroceneNasobeni: text = "Prekročenie limitu násobenia."; break;
				case (int)AckCode.NemoznoPredatTovarSCenou: text = "Nie je možné predať tovar s naprogramovanou cenou. Naprogramovaná cena je neaktívna."; break;
				case (int)AckCode.ViacAkoMaxTotal: text = "Prekročená maximálna hodnota pre jednu daňovú hladinu v uzávierke."; break;
				case (int)AckCode.CHYBANadanyNakupBezpruduAVratnyObal: text = "Nedovolená operácia s vratnými obalmi."; break;
				case (int)AckCode.PLUJeNeaktivne: text = "Zakázaný predaj daného PLU. PLU nie je aktívne."; break;
				case (int)AckCode.DHJeNeaktivna: text = "Neaktívna daňová hladina."; break;
				case (int)AckCode.ChybaCenaTovaru: text = "Chýba cena tovaru."; break;
				case (int)AckCode.ChybaCenaTovaru2: text = "Došlo k podtečeniu zásob. Operácia spôsobila záporný stav zásob."; break;
				case (int)AckCode.ChybaPrevysujesMaxCenuNasobeniPrekrocenaSumaDanovejHladiny: text = "Prekročenie limitu ceny jedného nákupu."; break;
				case (int)AckCode.ChybaChybaPrevysujesCiferCeny: text = "Prekročenie limitu počtu číslic ceny."; break;
				case (int)AckCode.ChybaChybaNejdeReabtobatNaVraneObaly: text = "Pokus o aplikovanie prirážky/zľavy na vratný obal."; break;
				case (int)AckCode.ChybaOpenCenaNieJeAktivna: text = "Otvorená cena nie je aktívna."; break;
				case (int)AckCode.ChybaChybaNespravnyKupon: text = "Prekročenie limitu prirážky/zľavy."; break;
				case (int)AckCode.ChybaChybaViacAko6Desatin: text = "Prekročenie limitu desatinných miest."; break;
				case (int)AckCode.ChybaChybaNemozemRobitNaZapornuHodnotu: text = "Nie je možné použiť prirážku/zľavu na zápornú hodnotu."; break;
				case (int)AckCode.ChybaChybaStornoNemozepClenokBoloCiastocnePredane: text = "Storno nie je možné v tejto fáze predaja."; break;
				case (int)AckCode.ChybaChybaViacJakHranicnaVyska: text = "Prekročenie maximálnej hodnoty GT."; break;
				case (int)AckCode.ChybaChybaName03: text = "Záporná hodnota GT."; break;
				case (int)AckCode.ChybaChybaRealizaceNečekaneNamenaCudziPenaze: text = "Pokus o platbu šekom, alebo kreditom v cudzej mene."; break;
				case (int)AckCode.ChybaChceshPripisatViacJakBolDluzenejSumy: text = "Prekročenie limitu platby kreditnou kartou."; break;
				case (int)AckCode.ChybaSplatenieSpadaMouNarozsah: text = "Záporná hodnota daňovej hladiny."; break;
				case (int)AckCode.ChybaCiarovyKod: text = "Nesprávny čiarový kód."; break;
				case (int)AckCode.ChybaPLUMenaZeVeKlicuSTristupujNiJeNaNapisenu: text = "Názov predávanej položky je prázdny. Predaj nie je možný."; break;
				case (int)AckCode.ChybaStaleMasBavitNouPrvniPlatbaMusiBytNula: text = "Pre účtenku so zápornou hodnotou nie je možné zadať nenulovú platbu (platí pre ukončenie online platby šekom alebo kreditom)."; break;
				case (int)AckCode.ChybaViaceJakLimitRadkoyNepritelne: text = "Prekročenie počtu záporných položiek."; break;
				case (int)AckCode.ChybaViaceNezleviomDodrzimLimit: text = "Prekročenie limitu počtu zliav."; break;
				case (int)AckCode.ChybaPoskozenyZaznamDaneKontrolovatNakup: text = "Poškodený záznam dane."; break;
				case (int)AckCode.ZaplnenaLimitPamateOnline: text = "Nedostatok miesta v žurnále, poslednou platbou ukončite nákup."; break;
				case (int)AckCode.ChybaaHod6zDoCelku: text = "Nedovolená operácia v danom režime."; break;
				case (int)AckCode.HrachCHybaPasnemSokoPpopuluToNemaDamRazNorton: text = "Nedostatok miesta v žurnále na vykonanie operácie."; break;
				case (int)AckCode.FakturaJeNeaktivna: text = "Faktúra je neaktívna. (Nie je aktívna daňová hladina, ktorá sa používa pre faktúry.)"; break;
				case (int)AckCode.CHYBAnejdeTekLiTo: text = "Je potrebné vykonať uzávierku."; break;
				case (int)AckCode.NespravyCiarovyKodSamaSestka: text = "Naprogramovaný čiarový kód má nesprávny formát"; break;
				case (int)AckCode.NelzeIdyozacticPokudnebudeopravenoMlemouri: text = "Prihlásený pokladník nemá právo pre vykonanie operácie vrátenia tovaru."; break;
				case (int)AckCode.PreklepnouryUPrikazuNejdyToNrsnardlalNorad: text = "Prekročenie limitu výslednej ceny pre tvorbu EAN-u."; break;
				case (int)AckCode.HrachUTocBMneytoTokGotUsilovou: text = "Prekročenie limitu ceny PLU pre tvorbu EAN-u."; break;
				case (int)AckCode.HrachUTocCMneytoTokGotUsilovou: text = "Prekročenie limitu množstva PLU pre tvorbu EAN-u."; break;
				case (int)AckCode.MaJesMocDlouhyTextPodolomKlavesayNemohuSmysletNaNicVeseleho: text = "Je potrebné zadať číslo dokumentu, aby bolo možné otvoriť účtenku."; break;
			}
			// The code is appended to the text and also passed to CashCodeException. A null packet
			// or an empty Name adds nothing; otherwise ", " and the Name follow the code inside
			// the parentheses.
			throw new CashCodeException(text + "(kód " + code + (p == null ? "" : (p.Name == null || p.Name == "" ? "" : ", " + p.Name)) + ").", code);
		}

		/// <summary>
		/// Metoda posiela break impulz
		/// </summary>
		private void SendTimeout()
		{
			// Holds the line in break state for ImpulseTime milliseconds, with pauses before and
			// after taken from Config; a setting of zero skips that pause.
			if(Config.DelayBeforeImpulse != 0)
			{
				Thread.Sleep(Config.DelayBeforeImpulse);
			}
			serialPort.BreakState = true;
			if(Config.ImpulseTime != 0)
			{
				Thread.Sleep(Config.ImpulseTime);
			}
			serialPort.BreakState = false;
			if(Config.DelayAfterImpulse != 0)
			{
				Thread.Sleep(Config.DelayAfterImpulse);
			}
		}

		/// <summary>
		/// Metoda posiela eoc packet
		/// </summary>
		private void SendEoc()
		{
			// One zero data byte, so the checksum is 0 and the packet is valid.
			List<int> data = new List<int>();
			data.Add(0);
			Packet packet = new Packet(PacketType.Eoc, data, CashType, Commnad.None);
			SendPacket(packet);
		}

		/// <summary>
		/// Metoda vysle ack packet
		/// </summary>
		private void SendAck()
		{
			SendAck(true);
		}

		private void SendAck(bool ok)
		{
			List<int> data = new List<int>();

			// A negative ack carries 1 and a positive one carries 0; ReadDataList sends the
			// negative form to refuse a resent block.
			if(!ok)
				data.Add(1);
			else
				data.Add(0);

			Packet packet = new Packet(PacketType.Ack, data, CashType, Commnad.None);
			SendPacket(packet);
		}

		private void SendInit(Commnad cmd)
		{
			SendInit(cmd, 0, 0);
		}

		/// <summary>
		/// Metoda posle inicializacny packet so zadanych parametrov
		/// </summary>
		/// <param name="cmd"></param>
		private void SendInit(Commnad cmd, int start, int length)
		{
			List<int> data = new List<int>();
			// The numeric value of the CashType enum is what goes on the wire as the first data
			// byte.
			int cashIndex = (int)CashType;
			data.Add(cashIndex);
			data.Add((int)cmd);
			
			int start_LSB, start_MSB;
			int length_LSB, length_MSB;
			int unused;

			// Only the low two bytes of start and length are sent; for example, start 300 gives
			// 44, 1, and values above 65535 lose their upper bytes.
			GetByte(start, out start_LSB, out start_MSB, out unused, out unused);
			GetByte(length, out length_LSB, out length_MSB, out unused, out unused);
			data.Add(start_LSB);
			data.Add(start_MSB);
			data.Add(length_LSB);
			data.Add(length_MSB);

			// Six data bytes in all, matching DataLenght.Init.
			Packet packet = new Packet(PacketType.Init, data, CashType, Commnad.None);
			SendPacket(packet);
		}

		/// <summary>
		/// Metoda posle packet regnum s cislom pokladnice. Ostatne parametre su preddefinovane
		/// </summary>
		/// <param name="cashNo"></param>
		private void SendRegnum(int cashNo)
		{
			List<int> data = new List<int>();
			// CashNo becomes the only data byte, and therefore also the checksum.
			data.Add(cashNo);
			Packet packet = new Packet(PacketType.Regnum, data, CashType, Commnad.None);

			this.SendPacket(packet);
		}
		#endregion sendAckPackets

		#region IsPackets
		private bool IsAckPacket(Packet packet)
		{
			// Requires both the Ack type and a matching checksum, so callers treat a corrupted ack
			// like any non-ack reply.
			if(packet.IsValidData() && packet.Type == PacketType.Ack)
				return true;
			return false;
		}

		private bool IsEocPacket(Packet packet)
		{
			// As with acks, an EOC with a wrong checksum is not accepted as an EOC.
			if(packet.IsValidData() && packet.Type == PacketType.Eoc)
				return true;
			return false;
		}
		#endregion

		#region Convert Data


		/// <summary>
		/// Zaokruhluje cislo. Je najdolezitejsia z vypoctov
		/// </summary>
		/// <param name="number"></param>
		/// <param name="decimals"></param>
		/// <returns></returns>
		internal static decimal Round(decimal number, int decimals)
		{
            // Halves go away from zero, so 2.5 becomes 3 and -2.5 becomes -3, unlike the default
            // to-even rounding of Math.Round.
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
		}


		private void GetLowHighInt(int number, ref int intL, ref int intH) 
		{
			// Low and high byte of the number's 32-bit form via GetWord; for example, 300 gives 44
			// and 1, and -1 gives 255 and 255.
			intL = GetByte(number, 0);
			intH = GetByte(number, 1);
		}

		internal static int GetInt(int int0, int int1)
		{
			// Little-endian pair, low byte first, so GetInt(44, 1) is 300. There is no masking, so
			// inputs are expected in 0..255.
			return (int1 * 256) + int0;
		}

		internal static double GetDouble(int[] data, int start, int length)
		{
			// Copies the array into a list; the list overload does the work.
			return GetDouble(new List<int>(data), start, length);
		}

		internal static double GetDouble(List<int> data, int start, int length)
		{
			// For example, start 4 and length 4 need at least 8 items.
			if(start+length > data.Count)
			{
				throw new MessageException("Nesprávna dĺžka dát pre konverziu na desatinné číslo.");
			}
			
			double num = 0; //8 byte

			// Adds data[i] times 256 to the power of (i - start), so the bytes are read low byte
			// first.
			for(int i = start; i < (length+start); i++)
			{
				double nasobicFactor = data[i];
				for(int j = 0; j < i-start; j++)
				{
					nasobicFactor *= 256;
				}
				num += nasobicFactor;
			}

			// The top bit of the last byte marks a negative two's-complement value: bytes 254, 255
			// with length 2 give 65534, then 65534 - 65536 = -2.
			if((data[start+length-1] / 128) != 0)
			{
				num = num - Math.Pow(2, length * 8);
			}

			return num;
		}

		internal static double GetDouble8(int[] data, int start)
		{
			// The array is copied, so the masking done by the list overload does not reach the
			// caller's array.
			return GetDouble8(new List<int>(data), start);
		}

		internal static double GetDouble8(List<int> data, int start)
		{
			// Decodes an IEEE 754 double stored low byte first in eight values. Bit 7 of the last
			// byte is the sign, the next 11 bits are the biased exponent, and the remaining 52
			// bits are the fraction.
			int sign = (data[start+7] / 128) == 0 ? 1: -1;
			// For 1.0, stored with last bytes 0xF0, 0x3F: 0xF0 >> 4 = 15, plus (0x3F & 127) * 16 =
			// 1008, gives 1023, so the exponent is 0.
			int exponent = (data[start+6] >> 4) + ((data[start+7] & 127) * 16) - 1023; //128 - byte 7,6

			// Keeps only the fraction bits of this byte and writes them back into the passed list,
			// so the caller's list is changed.
			data[start+6] = data[start+6] & 15;

			double mantisa = 0; //52 bitov

			// Fraction bits run from most to least significant: the low nibble of byte 6, then
			// bytes 5 down to 0, each from bit 7 to bit 0.
			int[] data2 = new int[52];
			data2[0] = GetBit(data[start+6], 3); 
			data2[1] = GetBit(data[start+6], 2);
			data2[2] = GetBit(data[start+6], 1);
			data2[3] = GetBit(data[start+6], 0);

			int k = 4;
			for(int i = start+5; i >= start; i--)
			{
				for(int j = 7; j >= 0; j--)
				{
					data2[k++] += GetBit(data[i], j);
				}
			}

			// Horner form from the last bit up gives the sum of bit k times 2^-(k+1); for example,
			// a first bit of 1 with the rest 0 gives 0.5.
			for(int i = data2.Length-1; i >=0; i--)
			{
				mantisa = (mantisa + data2[i]) / 2;
			}
			// The implicit leading 1 is added for every exponent value, and the sign is applied
			// last.
			return (1+mantisa) * Math.Pow(2, exponent) * sign;
		}

		private static int GetBit(int data, int bit)
		{
			// For example, GetBit(0x08, 3) is 1 and GetBit(0x08, 2) is 0.
			return (data & (int)Math.Pow(2, bit)) >> bit;
		}

		public static void CheckPozitiveIntRange(decimal no, string identForExcption)
		{
			// Zero is allowed; negatives get the cannot-be-negative message.
			CheckRange(no, identForExcption, 0, int.MaxValue);
		}

		public static void CheckIntRange(decimal no, string identForExcption)
		{
			CheckRange(no, identForExcption, int.MinValue, int.MaxValue);
		}

		public static void CheckRange(decimal no, string identForExcption, decimal min, decimal max)
		{
			// Both limits are inclusive. A minimum of exactly 0 switches the too-small message to
			// the negative-number one.
			if(no > max)
				throw new MessageException(identForExcption + " - hodnota je mimo povolený rozsah (je príliš veľká).");
			else if(no < min)
			{
				if(min == 0)
					throw new MessageException(identForExcption + " - nemôže byť záporné číslo.");
				throw new MessageException(identForExcption + " - hodnota je mimo povolený rozsah (je príliš malá)");
			}
		}

		/// <summary>
		/// Najprv word naopak ako low, high, high, low.
		/// </summary>
		/// <returns></returns>
		internal static int[] GetWordHigToLow(decimal number)
		{
			// Reverses GetWord's low-first bytes, so 300 gives 0, 0, 1, 44.
			int[] result = new int[4];
			int[] word = GetWord(number);
			result[0] = word[3];
			result[1] = word[2];
			result[2] = word[1];
			result[3] = word[0];
			return result;
		}
		
		/// <summary>
		/// Prevedie celociselnu premennu na word.
		/// </summary>
		/// <returns></returns>
		internal static int[] GetWord(decimal number)
		{
			int[] result = new int[4];
			int int0 = 0;
			int int1 = 0;
			int int2 = 0;
			int int3 = 0;
			// Bytes come low first, so 300 gives 44, 1, 0, 0.
			GetByte((double)number, out int0, out int1, out int2, out int3);
			result[0] = int0;
			result[1] = int1;
			result[2] = int2;
			result[3] = int3;
			return result;
		}

		/// <summary>
		/// Z celociselneho cisla vytvori bajt. Index sa pocita od 0.
		/// </summary>
		internal static int GetByte(decimal number, int index)
		{
			// Each call converts the whole number again and returns one of its four low-first
			// bytes; an index outside 0..3 throws.
			if(index == 0)
				return GetWord(number)[0];
			else if(index == 1)
				return GetWord(number)[1];
			else if(index == 2)
				return GetWord(number)[2];
			else if(index == 3)
				return GetWord(number)[3];
			else
				throw new MessageException("Nesprávny index pre konverziu čísla do bajtu.");
		}

		/// <summary>
		/// Rozlozi cislo na 4 bajty
		/// </summary>
		/// <returns></returns>
		internal static void GetByte(double number, out int int0, out int int1, out int int2, out int int3)
		{
			// The number is first rounded half away from zero, so 2.5 becomes 3 and only whole
			// numbers are split.
			int0 = -1;
			int1 = -1;
			int2 = -1;
			int3 = -1;
			// musi sa zaokruhlit na celociselnu hodnotu
			number = (double)Round((decimal)number, 0);
			
			bool minus = number < 0;
			number = Math.Abs(number);
			// Negatives are encoded as 2^32 minus the magnitude, the 32-bit two's complement: -1
			// becomes 4294967295 and splits into 255, 255, 255, 255.
			if(minus)
				number = Math.Pow(2, 32) - number;

			// The division is done in doubles and the int casts drop the fractional part; for
			// example, 300 / 256 % 256 is about 1.17 and yields 1.
			int0 = (int)(number % 256);
			int1 = (int)((number / 256) % 256);
			int2 = (int)((number / Math.Pow(256,2)) % 256);
			int3 = (int)((number / Math.Pow(256,3)) % 256);
			// For negatives, the sign bit of the top byte is forced on; a magnitude above 2^31
			// would otherwise leave it clear, as with -(2^31 + 5), whose top byte 127 becomes 255.
			if(minus)
				int3 = int3 + (int3 < 128 ? 128 : 0);
		}

		// BCD konversie ------------------------------------------------------------------------------
		/// <summary>
		/// Nesmie byt negativne
		/// </summary>
		/// <returns></returns>
		internal static int[] ConvertStringToBCD(string text, int lengthBCD)
		{
			// Each BCD byte holds two digits, so the text may have at most twice lengthBCD
			// characters.
			if(text.Length > lengthBCD*2)
			{
				throw new MessageException("Nesprávna dĺžka dát pre konverziu do BCD kódu.");
			}
			// je vstup sucastou konverzie
			List<int> vals = new List<int>();
			foreach(char znak in text)
			{
				int val = 0;
				// Every character must parse as one digit, so a sign or a decimal point throws.
				if(!int.TryParse(znak.ToString(), out val))
				{
					throw new MessageException("V reťazci '" + text + "' je nesprávny znak pre konverziu do BCD kódu.");
				}
				vals.Add(val);
			}
			// Left-pads with zeros; for example, "123" with lengthBCD 2 becomes the digits 0, 1,
			// 2, 3, and an empty text gives all zeros.
			vals.InsertRange(0, new int[lengthBCD*2-vals.Count]);	// vsunu sa nuly na začiatok pola.

			// konverzia
			int[] result = new int[lengthBCD];
			for(int i = 0; i < lengthBCD; i++)
			{
				// The even digit goes to the high nibble and the odd one to the low nibble, so 0,
				// 1 and 2, 3 give 0x01 and 0x23 (1 and 35).
				result[i] = vals[2*i+1] + vals[2*i] * 16;
			}
			return result;
		}

		/// <summary>
		/// pouzitie na konverziu dat v BCD formate do celociselneho retazca
		/// </summary>
		/// <param name="data"></param>
		/// <param name="startIndex"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		internal static string ConvertBCDToString(List<int> data, int startIndex, int length)
		{
			string result = "";
			for(int i = startIndex; i < startIndex+length; i++)
			{
				// High nibble first, then low nibble, each checked to be 0..9; for example, bytes
				// 0x01, 0x23 give "0123", keeping the leading zero.
				if(data[i] >> 4 > 9 || data[i] < 0)
					throw new MessageException("Konverzia na BCD- konvertované číslo je mimo rozmer;");

				result += (data[i] >> 4).ToString();
				

				if((data[i] & 15) > 9 || data[i] < 0)
				{
					throw new MessageException("Konverzia na BCD- konvertované číslo je mimo rozmer;");
				}
				result += (data[i] & 15).ToString();
			}
			return result;
		}
		#endregion Convert Data

		#endregion Methods

	}
}
