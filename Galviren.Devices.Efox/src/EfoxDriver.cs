/*
 * Drives a fiscal cash register through an ElfpSerialPort by sending short text commands with
 * SendCommand and reading the replies with ReceiveBool and the ReceivePar family. Most Low*
 * methods wrap a single device command. Device properties go through LowGetProperty ("gP" plus a
 * property id), and many getters cache the converted value in nullable fields so the device is
 * asked only once per driver instance. The protocol version string is parsed into an integer that
 * gates features: 50 or more for payments, 2000 or more for eKasa, 3000 or more for IsProtocol30.
 * Public wrappers such as PaymentsRegistration or IsProtocol50 bracket their work with Connect and
 * Disconnect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using Galviren.Comm;
using Galviren.Models.Devices;
using Tools;
using Tools.ComponentModel;
using Tools.ConvertObjects;
using Tools.Enums;
using Tools.Exception;

namespace Galviren.Devices.Efox
{
	public partial class EfoxDriver : DeviceUSBSerialPort, IOutputDriver, IDisposable, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog
	{
		/// <summary>
		/// Transport used by every command; the constructor builds it from Config and routes its
		/// log output to OnLogDevice.
		/// </summary>
		private ElfpSerialPort commPort;

		private ConfigFPElcom config;

		private bool connected;

		private bool checkBillStatus = true;

		private bool fullTest = true;

		/// <summary>
		/// The value None means the variant has not been read yet; PropPrinterVariant fills it in
		/// on first use.
		/// </summary>
		private PrinterMechanicType propPrinterVariant;

		private string propFirmwareVersion;

		private string propProtocolVersion;

		/// <summary>
		/// Lazily filled cache; PaymentsRegistration clears it to force a fresh read, and the
		/// setter updates it after writing to the device.
		/// </summary>
		private bool? propPaymentsRegistration;

		private int? propNumPayments;

		private string iCMFirmwareVersion;

		private string protocolAndFirmwareVersion;

		/// <summary>
		/// Parsed protocol version; it is set only after a successful parse, so a failed parse is
		/// retried on the next read.
		/// </summary>
		private int? protocolVersionCache;

		private int? fontALineLength;

		private int? fontBLineLength;

		private int? displayColumns;

		private int? displayRows;

		/// <summary>
		/// Built once by VatTable and then reused for the life of the driver.
		/// </summary>
		private List<VatEntry> vatTable;

		/// <summary>
		/// Computed once by IsEKasa from the protocol version and also copied into Config.EKasa.
		/// </summary>
		private bool? isEKasa;

		/// <summary>
		/// Reset at the start of every fiscal receipt and set only when the device forced a
		/// firmware-update deferral (error 231).
		/// </summary>
		private bool fwUpdateNeeded;

		private string lastBillGuidDoneStatus;

		private List<BillItemFormat> lastSetFontAttributeCache;

		private DateTime lastFullTest = DateTime.Now;

		private DateTime lastCheckTest = DateTime.MinValue;

		private DateTime lastCheckFirmware = DateTime.MinValue;

		private DateTime? lastSendTextGroupMarkTime;

		private int lastSendTextGroupLineNo;

		private FontAttribute paperNotValidFontAttribute;

		private string paperNotValidText;

		private DateTime? controledOpenDay;

		private string permanentFWWarning;

		private InfoDevice infoDevice;

		private InfoEKasa infoEKasa;

		internal ElfpSerialPort Comm
		{
			get
			{
				return commPort;
			}
			set
			{
				commPort = value;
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

		public bool Connected
		{
			get
			{
				return connected;
			}
			set
			{
				connected = value;
			}
		}

		/// <summary>
		/// Only a ConfigFPElcom argument is stored in Config; a null argument is replaced by a new
		/// default ConfigFPElcom before the check.
		/// </summary>
		public EfoxDriver(IConfigDevice config)
		{
			if (config == null)
			{
				config = new ConfigFPElcom();
			}
			if (config is ConfigFPElcom)
			{
				Config = config as ConfigFPElcom;
			}
			// The port is built from Config, so Config has to be assigned before this line.
			Comm = new ElfpSerialPort(Config);
			Comm.LogAction = OnLogDevice;
		}

		public void InitDriver()
		{
		}

		/// <summary>
		/// Fiscal line lengths are the font widths minus 4 characters, so a 42-column font gives
		/// 38; the non-fiscal variant below uses the full width.
		/// </summary>
		private Bill.IBillFormatSettings DefaultFiscalFormatSettings(TotalDesc totalInfo)
		{
			return new Bill.DefaultBillFormatSettings(totalInfo)
			{
				AdditionalNonFiscalBanner = Config.NonFiscalDocumentBanner,
				AdditionalNonFiscalFooter = Config.NonFiscalDocumentFoot,
				AltLineLength = AltFontLineLength - 4,
				DisableFormating = false,
				DiscountItemText = Config.DiscountText,
				DiscountShowPercentage = Config.DiscountShowPercentage,
				NormalLineLength = NormalFontLineLength - 4,
				PrintCode = Config.PrintCodeGoods,
				PrintCodeAlone = Config.PrintCodeAlone,
				SendDiscount = Config.SendDiscountItem,
				SendDiscountAsText = Config.SendDiscountItemAsText
			};
		}

		private Bill.IBillFormatSettings DefaultNonFiscalFormatSettings(TotalDesc totalInfo)
		{
			return new Bill.DefaultBillFormatSettings(totalInfo)
			{
				AdditionalNonFiscalBanner = Config.NonFiscalDocumentBanner,
				AdditionalNonFiscalFooter = Config.NonFiscalDocumentFoot,
				AltLineLength = AltFontLineLength,
				DisableFormating = false,
				DiscountItemText = Config.DiscountText,
				DiscountShowPercentage = Config.DiscountShowPercentage,
				NormalLineLength = NormalFontLineLength,
				PrintCode = Config.PrintCodeGoods,
				PrintCodeAlone = Config.PrintCodeAlone,
				SendDiscount = Config.SendDiscountItem,
				SendDiscountAsText = Config.SendDiscountItemAsText
			};
		}

		/// <summary>
		/// Not cached; every read sends a new query to the device.
		/// </summary>
		private PrinterState PropPrinterState
		{
			get
			{
				return (PrinterState)(int)LowGetProperty(PropertyConst.PrinterState, typeof(int), 0);
			}
		}

		/// <summary>
		/// Read from the device once: a reply of 1 selects TermoPrinter, and any other value,
		/// including the default 0, selects DotPrinter. The port timeout is then refreshed, because
		/// ReadTimeout depends on this variant; by that point the field is already set, so the
		/// nested read does not query again.
		/// </summary>
		private PrinterMechanicType PropPrinterVariant
		{
			get
			{
				if (propPrinterVariant == PrinterMechanicType.None)
				{
					if ((int)LowGetProperty(PropertyConst.PrinterVariant, typeof(int), 0) == 1)
					{
						propPrinterVariant = PrinterMechanicType.TermoPrinter;
					}
					else
					{
						propPrinterVariant = PrinterMechanicType.DotPrinter;
					}
					Comm.ReadTimeout = ReadTimeout;
				}
				return propPrinterVariant;
			}
		}

		private bool PropDayOpened
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.DayOpened, typeof(bool), true);
			}
		}

		private bool IsPortableCashRegister
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.PortableCashRegister, typeof(bool), true);
			}
		}

		private int ProtectedStorageUsage
		{
			get
			{
				return (int)LowGetProperty(PropertyConst.ProtectedStorageUsage, typeof(int), 0);
			}
		}

		/// <summary>
		/// Below protocol 3000 the count is fixed at 7 without asking the device.
		/// </summary>
		private int NumVatRates
		{
			get
			{
				if (!IsProtocol30)
				{
					return 7;
				}
				return (int)LowGetProperty(PropertyConst.NumVatRates, typeof(int), 7);
			}
		}

		private string IpChdu
		{
			get
			{
				return (string)LowGetProperty(PropertyConst.ICMIPv4Address, typeof(string), true);
			}
		}

		private bool PropDrawerOpened
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.DrawerOpened, typeof(bool), false);
			}
		}

		private bool PropTrainingModeActive
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.TrainingModeActive, typeof(bool), true);
			}
		}

		private bool PropRecNearEnd
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.RecNearEnd, typeof(bool), false);
			}
		}

		private bool PropRecEmpty
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.RecEmpty, typeof(bool), false);
			}
		}

		private bool PropCoverOpen
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.CoverOpen, typeof(bool), false);
			}
		}

		/// <summary>
		/// Cached with ??, so an empty reply is cached too and is not asked for again.
		/// </summary>
		private string PropFirmwareVersion
		{
			get
			{
				propFirmwareVersion = propFirmwareVersion ?? LowGetProperty(PropertyConst.FPFirmwareVersion, typeof(string), "").ToString();
				return propFirmwareVersion;
			}
		}

		private string PropProtocolVersion
		{
			get
			{
				propProtocolVersion = propProtocolVersion ?? LowGetProperty(PropertyConst.ProtocolVersion, typeof(string), "").ToString();
				return propProtocolVersion;
			}
		}

		/// <summary>
		/// Device error 106 on the read is taken as registration being enabled (true). The setter
		/// writes property 35 as "1" or "0".
		/// </summary>
		private bool PropPaymentsRegistration
		{
			get
			{
				if (!propPaymentsRegistration.HasValue)
				{
					try
					{
						propPaymentsRegistration = (bool)LowGetProperty(PropertyConst.PaymentsRegistration, typeof(bool), false);
					}
					catch (FPException ex) when (ex.FPErrorCode == "106")
					{
						propPaymentsRegistration = true;
					}
				}
				return propPaymentsRegistration.Value;
			}
			set
			{
				LowSetProperty(35, value ? "1" : "0");
				propPaymentsRegistration = value;
			}
		}

		/// <summary>
		/// Rejects devices below protocol 50 with an Information-level MessageException, and always
		/// disconnects in the finally block, even after that exception.
		/// </summary>
		public bool PaymentsRegistration
		{
			get
			{
				Connect();
				try
				{
					if (!PropIsProtocol50)
					{
						throw new MessageException("Verzia firmware zariadenia EFox je staršia a nepodporuje platidlá. Potrebujete verziu firmware minimálne 3.078.", TraceEventType.Information);
					}
					// Clears the cache so the value is read fresh from the device instead of an
					// earlier result.
					propPaymentsRegistration = null;
					return PropPaymentsRegistration;
				}
				finally
				{
					Disconnect();
				}
			}
		}

		private int PropNumPayments
		{
			get
			{
				if (!propNumPayments.HasValue)
				{
					propNumPayments = (int)LowGetProperty(PropertyConst.NumPayments, typeof(int), 0);
				}
				return propNumPayments.Value;
			}
		}

		private bool PropChangeType
		{
			get
			{
				return (bool)LowGetProperty(PropertyConst.ChangeType, typeof(bool), false);
			}
		}

		private string ICMFirmwareVersion
		{
			get
			{
				iCMFirmwareVersion = iCMFirmwareVersion ?? ((string)LowGetProperty(PropertyConst.ICMFirmwareVersion, typeof(string), false));
				return iCMFirmwareVersion;
			}
		}

		/// <summary>
		/// While the cached field is null, the text is rebuilt on every call as "protocol (FW
		/// firmware)". eKasa devices add the ICM firmware version as a third part.
		/// </summary>
		public string ProtocolAndFirmwareVersion
		{
			get
			{
				Connect();
				try
				{
					if (protocolAndFirmwareVersion == null)
					{
						if (IsEKasa)
						{
							return string.Format("{0} (FW {1}, ChDÚ {2})", PropProtocolVersion, PropFirmwareVersion, ICMFirmwareVersion);
						}
						return string.Format("{0} (FW {1})", PropProtocolVersion, PropFirmwareVersion);
					}
					return protocolAndFirmwareVersion;
				}
				finally
				{
					Disconnect();
				}
			}
		}

		/// <summary>
		/// Takes the text before any '(' with spaces removed, splits it on '.', and needs exactly
		/// two parts; the result is major*1000+minor. For example, "3.078 (x)" becomes "3.078" and
		/// then 3078. An empty string or a part count other than two returns -1, and a non-numeric
		/// part converts to 0.
		/// </summary>
		public int PropProtocolVersionInt
		{
			get
			{
				if (protocolVersionCache.HasValue)
				{
					return protocolVersionCache.Value;
				}
				string propProtocolVersion = PropProtocolVersion;
				if (string.IsNullOrEmpty(propProtocolVersion))
				{
					return -1;
				}
				if (propProtocolVersion.IndexOf('(') >= 0)
				{
					propProtocolVersion = propProtocolVersion.Substring(0, propProtocolVersion.IndexOf('(')).Replace(" ", "");
				}
				string[] array = propProtocolVersion.Split('.');
				if (array.Length != 2)
				{
					return -1;
				}
				int num = (int)ToolsLocal.ConvertType(array[0], typeof(int), 0) * 1000;
				int num2 = (int)ToolsLocal.ConvertType(array[1], typeof(int), 0);
				protocolVersionCache = num + num2;
				return protocolVersionCache.Value;
			}
		}

		private bool PropIsProtocol50
		{
			get
			{
				return PropProtocolVersionInt >= 50;
			}
		}

		public bool IsProtocol50
		{
			get
			{
				Connect();
				try
				{
					return PropIsProtocol50;
				}
				finally
				{
					Disconnect();
				}
			}
		}

		/// <summary>
		/// Unlike IsProtocol50 this does not connect, so the caller has to be connected unless the
		/// version is already cached.
		/// </summary>
		public bool IsProtocol30
		{
			get
			{
				return PropProtocolVersionInt >= 3000;
			}
		}

		private string PropSerialNumber
		{
			get
			{
				return LowGetProperty(PropertyConst.SerialNumber, typeof(string), "").ToString().Trim();
			}
		}

		/// <summary>
		/// Picks whichever font width is closer to 40, and a tie goes to font B. With A=42 and B=56
		/// the distances are 2 and 16, so A (42) wins; with A=32 and B=48 both distances are 8, so
		/// B (48) wins.
		/// </summary>
		private int NormalFontLineLength
		{
			get
			{
				if (System.Math.Abs(40 - PropFontALineLength) >= System.Math.Abs(40 - PropFontBLineLength))
				{
					return PropFontBLineLength;
				}
				return PropFontALineLength;
			}
		}

		/// <summary>
		/// The font not chosen as normal; if both fonts have the same width, both properties return
		/// that width.
		/// </summary>
		private int AltFontLineLength
		{
			get
			{
				if (NormalFontLineLength != PropFontALineLength)
				{
					return PropFontALineLength;
				}
				return PropFontBLineLength;
			}
		}

		/// <summary>
		/// Read once and cached; PropFontBLineLength, PropDisplayColumns and PropDisplayRows follow
		/// the same pattern.
		/// </summary>
		private int PropFontALineLength
		{
			get
			{
				if (fontALineLength.HasValue)
				{
					return fontALineLength.Value;
				}
				fontALineLength = (int)LowGetProperty(PropertyConst.FontALineLength, typeof(int), "42");
				return fontALineLength.Value;
			}
		}

		/// <summary>
		/// The getter asks the device every time. The setter writes property 29; the header and
		/// format-profile setters below use ids 28 and 22.
		/// </summary>
		public int PropTrailerBitmapId
		{
			get
			{
				return (int)LowGetProperty(PropertyConst.TrailerBitmap, typeof(int), "0");
			}
			set
			{
				LowSetProperty(29, value.ToString());
			}
		}

		public int PropHeaderBitmapId
		{
			get
			{
				return (int)LowGetProperty(PropertyConst.HeaderBitmap, typeof(int), "0");
			}
			set
			{
				LowSetProperty(28, value.ToString());
			}
		}

		public int PropFormatProfile
		{
			get
			{
				return (int)LowGetProperty(PropertyConst.FormatProfile, typeof(int), "3");
			}
			set
			{
				LowSetProperty(22, value.ToString());
			}
		}

		private int PropFontBLineLength
		{
			get
			{
				if (fontBLineLength.HasValue)
				{
					return fontBLineLength.Value;
				}
				fontBLineLength = (int)LowGetProperty(PropertyConst.FontBLineLength, typeof(int), "42");
				return fontBLineLength.Value;
			}
		}

		private int PropDisplayColumns
		{
			get
			{
				if (displayColumns.HasValue)
				{
					return displayColumns.Value;
				}
				displayColumns = (int)LowGetProperty(PropertyConst.DisplayColumns, typeof(int), "20");
				return displayColumns.Value;
			}
		}

		private int PropDisplayRows
		{
			get
			{
				if (displayRows.HasValue)
				{
					return displayRows.Value;
				}
				displayRows = (int)LowGetProperty(PropertyConst.DisplayRows, typeof(int), "2");
				return displayRows.Value;
			}
		}

		/// <summary>
		/// Built lazily by reading entries 1 through NumVatRates one at a time, so a device below
		/// protocol 3000 gives 7 entries.
		/// </summary>
		private List<VatEntry> VatTable
		{
			get
			{
				if (vatTable != null)
				{
					return vatTable;
				}
				Connect();
				int num = NumVatRates;
				List<VatEntry> list = new List<VatEntry>();
				for (int i = 1; i <= num; i++)
				{
					list.Add(LowGetVatEntry(i));
				}
				vatTable = list;
				return vatTable;
			}
		}

		/// <summary>
		/// When the configured mechanic type is None, the value comes from the device variant (8000
		/// for both types); otherwise the dot or thermo value from Config is used.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public int ReadTimeout
		{
			get
			{
				if (Config.PrinterMechanicType2 == PrinterMechanicType.None)
				{
					if (PropPrinterVariant == PrinterMechanicType.DotPrinter)
					{
						return 8000;
					}
					return 8000;
				}
				if (Config.PrinterMechanicType2 == PrinterMechanicType.DotPrinter)
				{
					return Config.DotReadTimeout;
				}
				return Config.TermoReadTimeout;
			}
		}

		/// <summary>
		/// With mechanic type None, the per-item default is 2000 for a dot printer and 200 for a
		/// thermo printer.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public int ReadTimeoutPerItem
		{
			get
			{
				if (Config.PrinterMechanicType2 == PrinterMechanicType.None)
				{
					if (PropPrinterVariant == PrinterMechanicType.DotPrinter)
					{
						return 2000;
					}
					return 200;
				}
				if (Config.PrinterMechanicType2 == PrinterMechanicType.DotPrinter)
				{
					return Config.DotReadTimeoutPerItem;
				}
				return Config.TermoReadTimeoutPerItem;
			}
		}

		/// <summary>
		/// With mechanic type None, the print default is 25000 for a dot printer and 8000 for a
		/// thermo printer; LowPrintZReport and LowPrintXReport switch to this value.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public int ReadTimeoutForPrint
		{
			get
			{
				if (Config.PrinterMechanicType2 == PrinterMechanicType.None)
				{
					if (PropPrinterVariant == PrinterMechanicType.DotPrinter)
					{
						return 25000;
					}
					return 8000;
				}
				if (Config.PrinterMechanicType2 == PrinterMechanicType.DotPrinter)
				{
					return Config.DotReadTimeoutForPrint;
				}
				return Config.TermoReadTimeoutForPrint;
			}
		}

		/// <summary>
		/// Device error 301 on the first CONNECT triggers one more attempt, and a failure on that
		/// attempt propagates. Any other error is rethrown. Connected becomes true only after a
		/// successful reply.
		/// </summary>
		private void LowConnect()
		{
			LastSetFontAttributeCache = null;
			SendCommand(false, "CONNECT", new object[0]);
			try
			{
				ReceiveBool();
			}
			catch (FPException ex)
			{
				if (ex.FPErrorCode != "301")
				{
					throw ex;
				}
				SendCommand(false, "CONNECT", new object[0]);
				ReceiveBool();
			}
			Connected = true;
		}

		/// <summary>
		/// Connected ends up false and the font cache is cleared even when the DISCONNECT reply
		/// fails.
		/// </summary>
		private void LowDisconnect()
		{
			try
			{
				SendCommand("DISCONNECT", new object[0]);
				Connected = false;
				ReceiveBool();
			}
			finally
			{
				Connected = false;
				LastSetFontAttributeCache = null;
			}
		}

		private void LowResetPrinter()
		{
			LastSetFontAttributeCache = null;
			SendCommand("rP", new object[0]);
			ReceiveBool();
		}

		/// <summary>
		/// The timeout is raised for printing and put back to ReadTimeout in the finally block, so
		/// a failed report does not leave the long timeout in place.
		/// </summary>
		private void LowPrintZReport()
		{
			try
			{
				SetReadTimeout(ReadTimeoutForPrint);
				SendCommand("pZR", new object[0]);
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}

		private void LowPrintXReport()
		{
			try
			{
				SetReadTimeout(ReadTimeoutForPrint);
				SendCommand("pXR", new object[0]);
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}

		private void SetReadTimeout(int timeout)
		{
			Comm.ReadTimeout = timeout;
			OnLogDevice("Set read timeout to: " + timeout, TraceEventType.Verbose);
		}

		private string LowGetCounter(int counterType, int vatId, int optArg)
		{
			SendCommand("gC", counterType, vatId, optArg);
			return ReceivePar(1);
		}

		private string LowGetData(int dataItem, int optArg)
		{
			SendCommand("gD", dataItem, optArg);
			return ReceivePar1();
		}

		/// <summary>
		/// Reads data item 46; a reply that cannot be converted yields 0.
		/// </summary>
		private int LowGetLastBillNo()
		{
			return (int)ToolsLocal.ConvertType(LowGetData(46, 0), typeof(int), 0);
		}

		/// <summary>
		/// If the version cannot be parsed (-1), the cached value becomes false for the rest of the
		/// driver's life.
		/// </summary>
		private bool IsEKasa
		{
			get
			{
				if (!isEKasa.HasValue)
				{
					isEKasa = PropProtocolVersionInt >= 2000;
					Config.EKasa = isEKasa.GetValueOrDefault();
				}
				return isEKasa.GetValueOrDefault();
			}
		}

		/// <summary>
		/// Without eKasa, only the last bill number is read, and the bill is reported as registered
		/// with the current time. With eKasa, the gLRRI reply is read by index: 3 is the date, 4
		/// the number, 5 the status, 6 the UID, 7 OKP, 8 PKP, 9 the error code and 10 the error
		/// message.
		/// </summary>
		private DocInfo LowGetLastBill()
		{
			if (!IsEKasa)
			{
				int num = LowGetLastBillNo();
				return new DocInfo
				{
					No = num,
					Day = DateTime.Now,
					Status = AuthRegistStatus.FP_TARS_REGISTERED
				};
			}
			try
			{
				// A fixed read timeout of 20000 is used for this query, and ReadTimeout is
				// restored in the finally block.
				SetReadTimeout(20000);
				SendCommand("gLRRI", new object[0]);
				string[] array = ReceiveParams();
				DocInfo docInfo = new DocInfo
				{
					Day = DateTime.Now,
					Status = (AuthRegistStatus)(int)ToolsLocal.ConvertType(array[5], typeof(int), 0),
					No = (ToolsLocal.ToInt(array[4], 0) ?? 0)
				};
				docInfo.Day = ToolsLocal.ConvertToDateTime(array[3], "ddMMyyyyHHmmss") ?? DateTime.Now;
				// If fields 9 and 10 are missing or cannot be read, the error code falls back to
				// 900 plus the numeric status, so a status value of 3 would give 903.
				if (docInfo.Status == AuthRegistStatus.FP_TARS_REJECTED)
				{
					try
					{
						docInfo.ErrorCode = (ToolsLocal.ToInt(array[9], 0) ?? 0);
						docInfo.ErrorMessage = array[10];
						return docInfo;
					}
					catch
					{
						docInfo.ErrorCode = 900 + (int)docInfo.Status;
						docInfo.ErrorMessage = docInfo.Status.ToString();
						return docInfo;
					}
				}
				if (docInfo.Status == AuthRegistStatus.FP_TARS_SUSP_OFFLINE || docInfo.Status == AuthRegistStatus.FP_TARS_SUSP_NO_ACCESS || docInfo.Status == AuthRegistStatus.FP_TARS_SUSP_TIMEOUT)
				{
					docInfo.OKP = array[7];
					docInfo.PKP = array[8];
					return docInfo;
				}
				if (docInfo.Status == AuthRegistStatus.FP_TARS_REGISTERED)
				{
					docInfo.UID = array[6];
					docInfo.OKP = array[7];
					docInfo.PKP = array[8];
					return docInfo;
				}
				// Any status other than rejected, suspended or registered takes the device error
				// code when it is positive, and otherwise the 900-plus-status code.
				if ((ToolsLocal.ToInt(array[9], 0) ?? 0) > 0)
				{
					docInfo.ErrorCode = (ToolsLocal.ToInt(array[9], 0) ?? 0);
					docInfo.ErrorMessage = array[10];
					return docInfo;
				}
				docInfo.ErrorCode = 900 + (int)docInfo.Status;
				docInfo.ErrorMessage = docInfo.Status.ToString();
				return docInfo;
			}
			catch (Exception ex)
			{
				GlobalGalviren.HandleException(ex, false, Galviren.Properties.Resources.NewDocumentNumberUnknown);
				return new DocInfo();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}

		private string LowGetTotalizer(int totalizerType, int vatId, int optArg)
		{
			SendCommand("gT", totalizerType, vatId, optArg);
			return ReceivePar1();
		}

		/// <summary>
		/// Reply fields 3 to 8 hold the id, monitored value, limit, description, message and fired
		/// flag.
		/// </summary>
		private InspectionRequest LowGetInspectionRequest(InspectionRequestType type)
		{
			SendCommand("gIR", (int)type);
			string[] array = ReceiveParams();
			return new InspectionRequest
			{
				Id = (int)ToolsLocal.ConvertType(array[3], typeof(int), 0),
				MonitoredValue = ((string)ToolsLocal.ConvertType(array[4], typeof(string), "")).ToString(),
				LimitValue = ((string)ToolsLocal.ConvertType(array[5], typeof(string), "")).ToString(),
				Description = ((string)ToolsLocal.ConvertType(array[6], typeof(string), "")).ToString(),
				Message = ((string)ToolsLocal.ConvertType(array[7], typeof(string), "")).ToString(),
				IsFired = (bool)ToolsLocal.ConvertType(array[8], typeof(bool), false)
			};
		}

		/// <summary>
		/// Reply fields 3 to 6 hold availability, the FP and ICM versions, and the fired flag. A
		/// message is built only when an update is available, and it includes the due date only
		/// when that date is between now and DateTime.MaxValue.
		/// </summary>
		private FirmwareUpdateRequest LowGetFirmwareUpdateRequest(bool readUpdateDue = true)
		{
			try
			{
				SendCommand("gFUR", new object[0]);
				string[] array = ReceiveParams();
				FirmwareUpdateRequest firmwareUpdateRequest = new FirmwareUpdateRequest();
				firmwareUpdateRequest.IsUpdateAvailable = (bool)ToolsLocal.ConvertType(array[3], typeof(bool), false);
				firmwareUpdateRequest.FPVersion = ((string)ToolsLocal.ConvertType(array[4], typeof(string), "")).ToString();
				firmwareUpdateRequest.ICMVersion = ((string)ToolsLocal.ConvertType(array[5], typeof(string), "")).ToString();
				firmwareUpdateRequest.IsFired = (bool)ToolsLocal.ConvertType(array[6], typeof(bool), false);
				firmwareUpdateRequest.Message = "";
				if (firmwareUpdateRequest.IsUpdateAvailable)
				{
					firmwareUpdateRequest.Message = "Je dostupná aktualizácia " + (string.IsNullOrEmpty(firmwareUpdateRequest.FPVersion) ? "" : ("firmware " + firmwareUpdateRequest.FPVersion + " ")) + (string.IsNullOrEmpty(firmwareUpdateRequest.ICMVersion) ? "" : ("ChDÚ " + firmwareUpdateRequest.ICMVersion + " ")) + ". ";
					if (readUpdateDue)
					{
						firmwareUpdateRequest.UpdateDue = LowGetMandatoryFirmwareUpdateDateTime();
						if (firmwareUpdateRequest.UpdateDue >= DateTime.Now && firmwareUpdateRequest.UpdateDue < DateTime.MaxValue)
						{
							firmwareUpdateRequest.Message += "Aktualizáciu je potrebné vykonať do " + firmwareUpdateRequest.UpdateDue + ". Inak sa zariadenie zablokuje.";
						}
					}
					if (firmwareUpdateRequest.IsFired)
					{
						firmwareUpdateRequest.Message += "\nZariadenie je blokované voči ďalšiemu predaju. Treba dokončiť jeho update.";
					}
				}
				return firmwareUpdateRequest;
			}
			catch (FPException ex) when (ex.FPErrorCode == "407")
			{
				return new FirmwareUpdateRequest();
			}
			catch (Exception ex2)
			{
				GlobalGalviren.HandleException(ex2, false, "Firmware get update info");
				return new FirmwareUpdateRequest();
			}
		}

		/// <summary>
		/// Returns DateTime.MaxValue to mean no deadline. This happens below protocol 3000, on an
		/// empty or all-zero reply, or when the text does not parse as ddMMyyyyHHmmss.
		/// </summary>
		private DateTime LowGetMandatoryFirmwareUpdateDateTime()
		{
			if (IsProtocol30)
			{
				string text = LowGetProperty(PropertyConst.MandatoryFirmwareUpdateDateTime, typeof(string), null).ToString();
				if (!string.IsNullOrEmpty(text) && !(text == "00000000000000"))
				{
					try
					{
						return DateTime.ParseExact(text, "ddMMyyyyHHmmss", CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
					}
				}
			}
			return DateTime.MaxValue;
		}

		private bool LowAffirmInspectionRequest(InspectionRequestType type)
		{
			SendCommand("aIR", (int)type);
			return ReceiveBool();
		}

		/// <summary>
		/// An empty reply or an unparsable date throws a MessageException; an all-zero date returns
		/// null.
		/// </summary>
		private DateTime? LowGetDate(DateType dateType)
		{
			SendCommand("gDT", (int)dateType);
			string text = ReceivePar2();
			if (string.IsNullOrEmpty(text))
			{
				throw new MessageException("FP neodpovedala správnym formátom dátumu = odpoveď je prázdny reťazec.");
			}
			if (text == "00000000000000")
			{
				return null;
			}
			DateTime? dateTime = ToolsLocal.ConvertToDateTime(text, "ddMMyyyyHHmmss");
			if (!dateTime.HasValue)
			{
				throw new MessageException(string.Format("FP neodpovedala správnym formátom dátumu. Odpoveď FP: {0}.", text));
			}
			return dateTime;
		}

		/// <summary>
		/// Same as the overload below, except that the property is given by its raw number, as the
		/// property setters use.
		/// </summary>
		private object LowGetProperty(int type, Type dataType, object defaultValue)
		{
			SendCommand("gP", type);
			string text = ReceivePar2();
			return ToolsLocal.ConvertType(text, dataType, defaultValue);
		}

		private object LowGetProperty(PropertyConst type, Type dataType, object defaultValue)
		{
			SendCommand("gP", (int)type);
			string text = ReceivePar2();
			return ToolsLocal.ConvertType(text, dataType, defaultValue);
		}

		/// <summary>
		/// The reply has to be an integer from 1 to 6 before it is cast to TransactionStatus;
		/// anything else throws.
		/// </summary>
		private TransactionStatus LowGetTransactionStatus(string transactionId)
		{
			SendCommand("gTS", transactionId);
			string value = ReceivePar2();
			int? num = (int?)ToolsLocal.ConvertType(value, typeof(int), null);
			if (!num.HasValue || num.Value < 1 || num.Value > 6)
			{
				throw new MessageException($"FM je v neznámom stave ({value})!");
			}
			return (TransactionStatus)num.Value;
		}

		/// <summary>
		/// Reply field 1 is the rate type and field 2 the rate value; VatVal is null when field 2
		/// is not a decimal.
		/// </summary>
		private VatEntry LowGetVatEntry(int vatId)
		{
			SendCommand("gVE", vatId);
			string[] array = ReceivePars(3);
			return new VatEntry
			{
				VatId = vatId,
				VatType = (VatEntryType)((int)ToolsLocal.ConvertType(array[1], typeof(int), 0)),
				VatVal = (decimal?)ToolsLocal.ConvertType(array[2], typeof(decimal), null)
			};
		}

		private string[] LowGetPaymentEntry(int paymentID)
		{
			SendCommand("gPE", paymentID);
			string[] array = ReceivePars(3);
			return array;
		}

		private void LowCutPrinter()
		{
			SendCommand("cP", new object[0]);
			ReceiveBool();
		}

		private void LowPrintBarCode(string data, int symbology, int height, int width, int aligment, int textposition)
		{
			SendCommand("pBC", data, symbology, height, width, aligment, textposition);
			ReceiveBool();
		}

		private void LowPrintQRCode(string data)
		{
			SendCommand("pQRC", data);
			ReceiveBool();
		}

		private void LowClearDisplay(int row)
		{
			SendCommand("cD", row);
			ReceiveBool();
		}

		private void LowDisplayText(int row, int position, string text)
		{
			text = ConvertToFMChar(text);
			SendCommand("dTA", row, position, text);
			ReceiveBool();
		}

		/// <summary>
		/// A drawer number is sent only when it is above 1; null or 1 sends an empty argument.
		/// </summary>
		private void LowOpenDrawer(int? drawerNo)
		{
			SendCommand("oD", new object[1]
			{
				(drawerNo.HasValue && drawerNo > 1) ? drawerNo.Value.ToString() : ""
			});
			ReceiveBool();
		}

		/// <summary>
		/// On eKasa a second argument is sent: 0 when the protocol is 3000 or higher and a customer
		/// e-mail is given, otherwise 1. For errors 224, 231, 241 and 242 the command is retried
		/// exactly once, and a failure on the retry propagates. Error 239 and any other code are
		/// rethrown.
		/// </summary>
		private void LowBeginFiscalReceipt(FiscalReceiptType type, string transId, string emailCustomer = null)
		{
			fwUpdateNeeded = false;
			if (IsEKasa)
			{
				int num = (!(IsProtocol30 && !string.IsNullOrEmpty(emailCustomer))) ? 1 : 0;
				SendCommand("bFR", ((int)type).ToString(), num, transId);
				try
				{
					ReceiveBool();
					return;
				}
				catch (FPException ex)
				{
					if (ex.FPErrorCode == "224")
					{
						// Error 224 is handled by printing a Z report, logging it, and then
						// reopening the receipt.
						LowPrintZReport();
						OnLogDevice("Automatická denná uzávierka", TraceEventType.Information);
						SendCommand("bFR", ((int)type).ToString(), num, transId);
						ReceiveBool();
						return;
					}
					if (ex.FPErrorCode == "231")
					{
						// Error 231 defers the firmware update by Config.DeferFWUpdateHour hours,
						// sets fwUpdateNeeded, and then reopens the receipt.
						SendCommand("dFUR", Config.DeferFWUpdateHour);
						ReceiveBool();
						fwUpdateNeeded = true;
						OnLogDevice($"Odložený update FW o {Config.DeferFWUpdateHour} hodín", TraceEventType.Information);
						SendCommand("bFR", ((int)type).ToString(), num, transId);
						ReceiveBool();
						return;
					}
					if (ex.FPErrorCode == "239")
					{
						OnLogDevice($"Prebieha sťahovanie aktualizácie softvéru, je potrebné počkať cca 1 minútu a príkaz znovu zopakovať.", TraceEventType.Information);
						throw;
					}
					if (ex.FPErrorCode == "241")
					{
						OnLogDevice($"ChDÚ zaplnené na viac ako 80%", TraceEventType.Information);
						SendCommand("bFR", ((int)type).ToString(), num, transId);
						ReceiveBool();
						return;
					}
					if (ex.FPErrorCode == "242")
					{
						OnLogDevice($"ChDÚ zaplnené na viac ako 95%, treba zážiť výmenu, inak sa zariadenie pri zaplnení zablokuje.", TraceEventType.Information);
						SendCommand("bFR", ((int)type).ToString(), num, transId);
						ReceiveBool();
						return;
					}
					throw;
				}
			}
			// Devices without eKasa get only the receipt type and transaction id.
			SendCommand("bFR", ((int)type).ToString(), transId);
			ReceiveBool();
		}

		/// <summary>
		/// The id is trimmed. An empty result is sent as null, and anything longer than 50
		/// characters is cut to its first 50.
		/// </summary>
		private void LowSetCustomer(FiscalCustomerId custIdType, string custId)
		{
			custId = ToolsLocal.TrimOrDefault(custId);
			if (string.IsNullOrEmpty(custId))
			{
				custId = null;
			}
			else if (custId.Length > 50)
			{
				custId = custId.Substring(0, 50);
			}
			SendCommand("sC", (int)custIdType, custId);
			ReceiveBool();
		}

		private void LowSetParagon(int paragonNo, DateTime paragonDate, FiscalParagonType paragonType)
		{
			// The date goes to the device with minute precision in the ddMMyyyyHHmm form, without
			// seconds.
			string arg = paragonDate.ToString("ddMMyyyyHHmm");
			SendCommand("sPA", paragonNo, arg);
			ReceiveBool();
		}

		private void LowBeginNonFiscal()
		{
			SendCommand("bNF", new object[0]);
			ReceiveBool();
		}

		private void LowBeginTraining()
		{
			SendCommand("bT", new object[0]);
			ReceiveBool();
		}

		private void LowEndTraining()
		{
			SendCommand("eT", new object[0]);
			ReceiveBool();
		}

		private void LowEndNonFiscal(bool printSeparator)
		{
			// The flag is sent as "1" or "0".
			SendCommand("eNF", printSeparator ? "1" : "0");
			ReceiveBool();
		}

		private void LowEraseFiscalMemory()
		{
			SendCommand("eFM", new object[0]);
			ReceiveBool();
		}
	}
}
