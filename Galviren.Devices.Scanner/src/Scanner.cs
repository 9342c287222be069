using Galviren.Comm;
using Tools;
using System;
using System.Diagnostics;
using System.Threading;

namespace Galviren.Devices.Scanner
{
	/// <summary>
	/// Barcode/RFID scanner on a serial line (RS232, port "COM" + Port): a reader thread takes each code, ended by
	/// CR or LF, keeps it for ScannerRead/ExtScannerRead and, with ScannerDataSendType.Event, raises ScannerData.
	/// With CommType ExtDevice the codes are read from the devices named in ExternScannerCodes.
	/// </summary>
	public class Scanner : IOutputDriver, IBarCodeScanner, IExtBarCodeScanner
	{
		private readonly object sync = new object();

		private GalvirenSerialPort serialPort;

		private Thread reader;

		private volatile bool running;

		/// <summary>
		/// The last code not yet read.
		/// </summary>
		private byte[] lastCode;

		public Scanner(IConfigDevice config)
		{
			Config = config as ConfigScanner ?? new ConfigScanner();
		}

		public ConfigScanner Config { get; }

		public event DeviceState4.ChangeStateHandler ChangeState;

		public event ShowProgressEventHandler ShowProgress;

		public event EventHandlerScanner ScannerData;

		public void InitDriver()
		{
			if (Config.CommType != ScannerCommType.RS232 || reader != null)
			{
				return;
			}
			running = true;
			reader = new Thread(Read) { IsBackground = true, Name = "Scanner COM" + Config.Port };
			reader.Start();
		}

		public bool TestDevice(int situation = 0)
		{
			if (Config.CommType == ScannerCommType.ExtDevice)
			{
				return true;
			}
			lock (sync)
			{
				return Port().IsOpen;
			}
		}

		public bool CheckPortIdentity(PortChangeEventArgs e)
		{
			return Config.CommType == ScannerCommType.RS232 && Config.Port == e.COMPortNo;
		}

		public InfoDevice GetDeviceInfo()
		{
			return null;
		}

		/// <summary>
		/// The next code: one already scanned, else the first within ReadTimeout.
		/// </summary>
		public byte[] ScannerRead()
		{
			if (Config.CommType == ScannerCommType.ExtDevice)
			{
				return GlobalGalviren.DoOnExternalDevice((IExtBarCodeScanner s) => s.ExtScannerRead(), Config.ExternScannerCodes)
					?? throw new MessageException(Properties.Resources.ScannerCommNotAnswer, TraceEventType.Warning);
			}
			lock (sync)
			{
				if (lastCode == null)
				{
					Monitor.Wait(sync, Config.ReadTimeout);
				}
				byte[] code = lastCode ?? throw new MessageException(Properties.Resources.ScannerCommNotAnswer, TraceEventType.Warning);
				lastCode = null;
				return code;
			}
		}

		public byte[] ExtScannerRead()
		{
			return ScannerRead();
		}

		public void ScannerWrite(byte[] data)
		{
			lock (sync)
			{
				Port().Write(data, 0, data.Length);
			}
		}

		public void Dispose()
		{
			running = false;
			reader?.Join();
			reader = null;
			lock (sync)
			{
				serialPort?.ClosePort(false);
				serialPort = null;
			}
		}

		/// <summary>
		/// The reader thread: opens the port (again after a fault) and splits what comes into codes.
		/// </summary>
		private void Read()
		{
			var code = new List<byte>();
			while (running)
			{
				try
				{
					GalvirenSerialPort port;
					lock (sync)
					{
						port = Port();
					}
					int b = port.ReadByte();
					if (b != 13 && b != 10)
					{
						code.Add((byte)b);
					}
					else if (code.Count > 0)
					{
						Received(code);
						code = new List<byte>();
					}
				}
				catch (TimeoutException)
				{
				}
				catch (Exception ex)
				{
					GlobalGalviren.ServerManager?.LogAction($"Scanner COM{Config.Port}: {ex.Message}");
					lock (sync)
					{
						serialPort?.ClosePort(false);
					}
					Thread.Sleep(Config.ReadTimeout);
				}
			}
		}

		/// <summary>
		/// The listeners of ScannerData get the code first, then it waits for ScannerRead.
		/// </summary>
		private void Received(List<byte> code)
		{
			if (Config.ScannerDataSendType == ScannerDataSendType.Event)
			{
				ScannerData?.Invoke(this, new EventArgsScanner(code, this));
			}
			lock (sync)
			{
				lastCode = code.ToArray();
				Monitor.PulseAll(sync);
			}
		}

		/// <summary>
		/// The serial port, opened on first use. A short read timeout lets the reader thread see Dispose.
		/// </summary>
		private GalvirenSerialPort Port()
		{
			if (Config.CommType != ScannerCommType.RS232)
			{
				throw new MessageException(Properties.Resources.ServiceCommunicationNotInitialized, TraceEventType.Error);
			}
			serialPort ??= new GalvirenSerialPort("COM" + Config.Port, Config.Speed, (System.IO.Ports.Parity)Config.Parity, Config.DataBits, (System.IO.Ports.StopBits)Config.StopBits)
			{
				ReadTimeout = 200
			};
			serialPort.OpenPort();
			return serialPort;
		}
	}
}
