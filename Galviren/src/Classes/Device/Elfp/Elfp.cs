/*
 * Drives a device that prints fiscal and non-fiscal receipts and reports, over a serial link with
 * short text commands. Each Low* method sends one command through SendCommand and reads the reply
 * with a Receive* call, and device errors surface as FPException carrying an error code. Device
 * properties are read through LowGetProperty by numeric id. Some values are cached in nullable
 * fields, so the device is asked only once. Public wrappers open the link with Connect and close
 * it with Disconnect in a finally block around a single read. Printing commands raise the read
 * timeout first and restore the normal value afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.AspNet.SignalR.Client;
using Galviren.Forms;
using Galviren.Properties;
using Tools;
using Tools.Enums;

namespace Galviren.Classes.Device.Elfp;

[ComVisible(false)]
public partial class Elfp : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation
{
	private bool checkBillStatus = true;

	private bool fullTest = true;

	/// <summary>
	/// Built from the configuration in the constructor and exposed through Comm, whose ReadTimeout
	/// the timeout helpers change.
	/// </summary>
	private ElfpSerialPort commPort;

	private ConfigFPElcom config;

	private bool connected;

	/// <summary>
	/// Unknown means the variant has not yet been read from the device, and PropPrinterVariant then
	/// queries it.
	/// </summary>
	private PrinterMechanicType propPrinterVariant;

	/// <summary>
	/// This nullable field and the ones below act as caches: null until first read, then reused
	/// without another device round trip.
	/// </summary>
	private bool? propPaymentsRegistration;

	private int? propNumPayments;

	private int? protocolVersionCache;

	private int? fontALineLength;

	private int? fontBLineLength;

	private int? displayColumns;

	private int? displayRows;

	/// <summary>
	/// Stays null until the VatTable getter fills it with seven entries.
	/// </summary>
	private List<VatEntry> vatTable;

	private bool? isEKasa;

	/// <summary>
	/// Cleared at the start of each LowBeginFiscalReceipt and set only when that call deferred a
	/// firmware update.
	/// </summary>
	private bool fwUpdateNeeded;

	private string lastBillGuidDoneStatus;

	/// <summary>
	/// Set to null whenever the link is connected, disconnected or the printer is reset, so stale
	/// font state is never reused across sessions.
	/// </summary>
	private List<BillItemFormat> lastSetFontAttributeCache;

	private DateTime? lastSendTextGroupMarkTime;

	private int lastSendTextGroupLineNo;

	private FontAttribute paperNotValidFontAttribute;

	private string paperNotValidText;

	private DateTime? controledOpenDay;

	private int testDeviceMethodCounter;

	public List<BillItemFormat> LastSetFontAttributeCache
	{
		get
		{
			return lastSetFontAttributeCache;
		}
		set
		{
			lastSetFontAttributeCache = value;
		}
	}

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
	/// Not cached: every access sends a property query and casts the integer reply to PrinterState.
	/// </summary>
	private Elfp.PrinterState PropPrinterState => (PrinterState)(int)LowGetProperty(1, typeof(int), 0);

	private PrinterMechanicType PropPrinterVariant
	{
		get
		{
			// Queried only once; property 33 equal to 1 selects TermoPrinter, and any other reply,
			// including the default 0, selects DotPrinter.
			if (propPrinterVariant == PrinterMechanicType.Unknown)
			{
				if ((int)LowGetProperty(33, typeof(int), 0) == 1)
				{
					propPrinterVariant = PrinterMechanicType.TermoPrinter;
				}
				else
				{
					propPrinterVariant = PrinterMechanicType.DotPrinter;
				}
				// The variant is cached just above, so ReadTimeout can read PropPrinterVariant
				// here without querying again.
				Comm.ReadTimeout = ReadTimeout;
			}
			return propPrinterVariant;
		}
	}

	private bool PropDayOpened => (bool)LowGetProperty(3, typeof(bool), true);

	private bool IsPortableCashRegister => (bool)LowGetProperty(82, typeof(bool), true);

	private string IpChdu => (string)LowGetProperty(81, typeof(string), true);

	private bool PropDrawerOpened => (bool)LowGetProperty(72, typeof(bool), false);

	private bool PropTrainingModeActive => (bool)LowGetProperty(4, typeof(bool), true);

	private bool PropRecNearEnd => (bool)LowGetProperty(14, typeof(bool), false);

	private bool PropRecEmpty => (bool)LowGetProperty(13, typeof(bool), false);

	private bool PropCoverOpen => (bool)LowGetProperty(12, typeof(bool), false);

	private bool PropPowerOFF => (bool)LowGetProperty(25, typeof(bool), false);

	private string PropFirmwareVersion => LowGetProperty(9, typeof(string), "").ToString();

	private string PropProtocolVersion => LowGetProperty(8, typeof(string), "").ToString();

	/// <summary>
	/// The getter caches property 35, and the setter writes "1" or "0" to the device before
	/// updating the cache.
	/// </summary>
	private bool PropPaymentsRegistration
	{
		get
		{
			if (!propPaymentsRegistration.HasValue)
			{
				propPaymentsRegistration = (bool)LowGetProperty(35, typeof(bool), false);
			}
			return propPaymentsRegistration.Value;
		}
		set
		{
			LowSetProperty(35, value ? "1" : "0");
			propPaymentsRegistration = value;
		}
	}

	public bool PaymentsRegistration
	{
		get
		{
			// The link is closed in the finally block even when the version check throws.
			Connect();
			try
			{
				if (!PropIsProtocol50)
				{
					throw new MessageException("Verzia firmware zariadenia EFox je staršia a nepodporuje platidlá. Potrebujete verziu firmware minimálne 3.078.", TraceEventType.Information);
				}
				// Clearing the cache forces a fresh read from the device instead of a value cached
				// in an earlier session.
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
				propNumPayments = (int)LowGetProperty(36, typeof(int), 0);
			}
			return propNumPayments.Value;
		}
	}

	private bool PropChangeType => (bool)LowGetProperty(37, typeof(bool), false);

	private string ICMFirmwareVersion => (string)LowGetProperty(79, typeof(string), false);

	public string ProtocolAndFirmwareVersion
	{
		get
		{
			Connect();
			try
			{
				if (IsEKasa)
				{
					return string.Format("{0} (FW {1}, ChDÚ {2})", PropProtocolVersion, PropFirmwareVersion, ICMFirmwareVersion);
				}
				return string.Format("{0} (FW {1})", PropProtocolVersion, PropFirmwareVersion);
			}
			finally
			{
				Disconnect();
			}
		}
	}

	/// <summary>
	/// Combines major and minor into one number, major times 1000 plus minor; "2.05 (x)" is cut at
	/// '(' to "2.05", split into "2" and "05", and gives 2005.
	/// </summary>
	public int PropProtocolVersionInt
	{
		get
		{
			if (protocolVersionCache.HasValue)
			{
				return protocolVersionCache.Value;
			}
			string text = PropProtocolVersion;
			if (string.IsNullOrEmpty(text))
			{
				// A -1 result is not cached, so the next call asks the device again.
				return -1;
			}
			if (text.IndexOf('(') >= 0)
			{
				text = text.Substring(0, text.IndexOf('(')).Replace(" ", "");
			}
			string[] array = text.Split('.');
			if (array.Length != 2)
			{
				return -1;
			}
			// A part that does not convert counts as 0, so "a.7" yields 7.
			int num = (int)GlobalGalviren.ConvertType(array[0], typeof(int), 0) * 1000;
			int num2 = (int)GlobalGalviren.ConvertType(array[1], typeof(int), 0);
			protocolVersionCache = num + num2;
			return protocolVersionCache.Value;
		}
	}

	/// <summary>
	/// Compares the combined number, so "0.50" (50) passes and a failed parse (-1) fails.
	/// </summary>
	private bool PropIsProtocol50 => PropProtocolVersionInt >= 50;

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

	private string PropErrorExtension => LowGetProperty(25, typeof(string), "").ToString();

	private string PropErrorString => LowGetProperty(17, typeof(string), "").ToString();

	private string PropSerialNumber => LowGetProperty(11, typeof(string), "").ToString().Trim();

	/// <summary>
	/// Picks the font whose line length is closer to 40, with ties going to font B; A=42 and B=56
	/// give 2 against 16, so A; A=32 and B=48 tie at 8, so B.
	/// </summary>
	private int NormalFontLineLength
	{
		get
		{
			if (Math.Abs(40 - PropFontALineLength) >= Math.Abs(40 - PropFontBLineLength))
			{
				return PropFontBLineLength;
			}
			return PropFontALineLength;
		}
	}

	/// <summary>
	/// Returns the font not chosen as normal; when both lengths are equal it returns B, the same as
	/// the normal one.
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

	private int PropFontALineLength
	{
		get
		{
			if (fontALineLength.HasValue)
			{
				return fontALineLength.Value;
			}
			// Reads property 15 once and falls back to 42 when the reply does not convert.
			fontALineLength = (int)LowGetProperty(15, typeof(int), "42");
			return fontALineLength.Value;
		}
	}

	public int PropTrailerBitmapId
	{
		// Not cached: each get or set is a separate device round trip.
		get
		{
			return (int)LowGetProperty(29, typeof(int), "0");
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
			return (int)LowGetProperty(28, typeof(int), "0");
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
			return (int)LowGetProperty(22, typeof(int), "3");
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
			fontBLineLength = (int)LowGetProperty(16, typeof(int), "42");
			return fontBLineLength.Value;
		}
	}

	private int PropTJFreeSpace => (int)LowGetProperty(48, typeof(int), false);

	public int TJFreeSpace
	{
		get
		{
			// Like the other public journal properties, this opens the link, reads one property
			// and closes the link even on failure.
			Connect();
			try
			{
				return PropTJFreeSpace;
			}
			finally
			{
				Disconnect();
			}
		}
	}

	private int PropTJSize => (int)LowGetProperty(49, typeof(int), false);

	public int TJSize
	{
		get
		{
			Connect();
			try
			{
				return PropTJSize;
			}
			finally
			{
				Disconnect();
			}
		}
	}

	private bool PropTJCleared => (bool)LowGetProperty(43, typeof(bool), false);

	public bool TJCleared
	{
		get
		{
			Connect();
			try
			{
				return PropTJCleared;
			}
			finally
			{
				Disconnect();
			}
		}
	}

	private int PropBJFreeSpace => (int)LowGetProperty(46, typeof(int), false);

	public int BJFreeSpace
	{
		get
		{
			Connect();
			try
			{
				return PropBJFreeSpace;
			}
			finally
			{
				Disconnect();
			}
		}
	}

	private int PropBJSize => (int)LowGetProperty(47, typeof(int), false);

	public int BJSize
	{
		get
		{
			Connect();
			try
			{
				return PropBJSize;
			}
			finally
			{
				Disconnect();
			}
		}
	}

	private bool PropBJCleared => (bool)LowGetProperty(41, typeof(bool), false);

	public bool BJCleared
	{
		get
		{
			Connect();
			try
			{
				return PropBJCleared;
			}
			finally
			{
				Disconnect();
			}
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
			// Read once with a fallback of 20 columns, and 2 rows for the property below.
			displayColumns = (int)LowGetProperty(61, typeof(int), "20");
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
			displayRows = (int)LowGetProperty(62, typeof(int), "2");
			return displayRows.Value;
		}
	}

	private List<VatEntry> VatTable
	{
		get
		{
			if (vatTable != null)
			{
				return vatTable;
			}
			// Opens the link, then reads VAT entries 1 through 7 in order; later accesses return
			// the same list without contacting the device.
			Connect();
			List<VatEntry> list = new List<VatEntry>();
			for (int i = 1; i <= 7; i++)
			{
				list.Add(LowGetVatEntry(i));
			}
			vatTable = list;
			return vatTable;
		}
	}

	[Browsable(false)]
	[XmlIgnore]
	public int ReadTimeout
	{
		get
		{
			// With no mechanic type configured, the first access reads the variant from the
			// device, and 8000 is returned for either variant.
			if (Config.PrinterMechanicType2 == PrinterMechanicType.Unknown)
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
			// Any configured type other than DotPrinter uses the thermal values.
			return Config.TermoReadTimeout;
		}
	}

	[Browsable(false)]
	[XmlIgnore]
	public int ReadTimeoutPerItem
	{
		get
		{
			if (Config.PrinterMechanicType2 == PrinterMechanicType.Unknown)
			{
				if (PropPrinterVariant == PrinterMechanicType.DotPrinter)
				{
					// Falls back to 2000 per item for dot printers and 200 for thermal ones.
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

	[Browsable(false)]
	[XmlIgnore]
	public int ReadTimeoutForPrint
	{
		get
		{
			if (Config.PrinterMechanicType2 == PrinterMechanicType.Unknown)
			{
				if (PropPrinterVariant == PrinterMechanicType.DotPrinter)
				{
					// Falls back to 25000 for dot printers and 8000 for thermal ones.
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

	public Elfp(ConfigFPElcom config)
	{
		// A null argument is replaced by a default configuration, and the port is built from that
		// final object.
		if (config == null)
		{
			config = new ConfigFPElcom();
		}
		this.config = config;
		Comm = new ElfpSerialPort(Config);
	}

	public void InitDriver()
	{
	}

	private void LowConnect()
	{
		// The font cache is cleared before connecting so that no font state from an earlier
		// session carries over.
		LastSetFontAttributeCache = null;
		SendCommand(replaceCommand: false, "CONNECT");
		try
		{
			ReceiveBool();
		}
		catch (FPException ex)
		{
			// Only error code 301 earns one more CONNECT; any other code is rethrown, and a
			// failure of the second attempt propagates.
			if (ex.FPErrorCode != "301")
			{
				throw ex;
			}
			SendCommand(replaceCommand: false, "CONNECT");
			ReceiveBool();
		}
		Connected = true;
	}

	private void LowDisconnect()
	{
		try
		{
			SendCommand("DISCONNECT");
			// Connected is set false before the reply is read and again in finally, so the flag
			// and font cache are reset even if the reply fails.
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
		SendCommand("rP");
		ReceiveBool();
	}

	private void LowPrintZReport()
	{
		try
		{
			// Printing takes longer than a plain reply, so the print timeout applies to this
			// command and the normal one is restored even on error.
			SetReadTimeout(ReadTimeoutForPrint);
			SendCommand("pZR");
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
			SendCommand("pXR");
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
		// Logs the change only when the LogEFoxSerialPort debug parameter is enabled.
		if (GlobalGalviren.IsDebugParams("LogEFoxSerialPort"))
		{
			GlobalGalviren.ServerManager.LogAction("Set read timeout to: " + timeout);
		}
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

	private int LowGetLastBillNo()
	{
		// Data item 46, converted to int; a reply that does not convert gives 0.
		return (int)GlobalGalviren.ConvertType(LowGetData(46, 0), typeof(int), 0);
	}

	private bool IsEKasa
	{
		get
		{
			if (!isEKasa.HasValue)
			{
				// Decided once from the protocol number (2005 qualifies, 1023 does not) and copied
				// into Config.EKasa; a failed version read caches false.
				isEKasa = PropProtocolVersionInt >= 2000;
				Config.EKasa = isEKasa.GetValueOrDefault();
			}
			return isEKasa.GetValueOrDefault();
		}
	}

	private DocInfo LowGetLastBill()
	{
		if (!IsEKasa)
		{
			// Without eKasa only the number is known, so the date is the current time and the
			// status is assumed registered.
			int no = LowGetLastBillNo();
			return new DocInfo
			{
				No = no,
				Day = DateTime.Now,
				Status = AuthRegistStatus.FP_TARS_REGISTERED
			};
		}
		try
		{
			SendCommand("gLRRI");
			string[] array = ReceiveParams();
			DocInfo docInfo = new DocInfo();
			docInfo.Day = DateTime.Now;
			// Reply fields used: 3 date, 4 number, 5 status, 6 UID, 7 OKP, 8 PKP, 9 error code, 10
			// error message.
			AuthRegistStatus authRegistStatus = (AuthRegistStatus)GlobalGalviren.ConvertType(array[5], typeof(int), 0);
			docInfo.Status = authRegistStatus;
			docInfo.No = GlobalGalviren.ToInt(array[4], 0).Value;
			docInfo.Day = GlobalGalviren.ConvertToDateTime(array[3], "ddMMyyyyHHmmss") ?? DateTime.Now;
			if (authRegistStatus == AuthRegistStatus.FP_TARS_REJECTED)
			{
				try
				{
					docInfo.ErrorCode = GlobalGalviren.ToInt(array[9], 0).Value;
					docInfo.ErrorMessage = array[10];
				}
				catch
				{
					// When the error fields are missing or do not convert, the code is 900 plus
					// the status value, so a status of 5 gives 905.
					docInfo.ErrorCode = 900 + (int)authRegistStatus;
					docInfo.ErrorMessage = authRegistStatus.ToString();
				}
			}
			else if (authRegistStatus == AuthRegistStatus.FP_TARS_SUSP_OFFLINE || authRegistStatus == AuthRegistStatus.FP_TARS_SUSP_NO_ACCESS)
			{
				docInfo.OKP = array[7];
				docInfo.PKP = array[8];
			}
			else if (authRegistStatus == AuthRegistStatus.FP_TARS_REGISTERED)
			{
				docInfo.UID = array[6];
				docInfo.OKP = array[7];
				docInfo.PKP = array[8];
			}
			else
			{
				// For other statuses a positive device error code is kept; otherwise the same
				// 900-plus-status code is built.
				int? errorCode = GlobalGalviren.ToInt(array[9], 0);
				if (errorCode.Value > 0)
				{
					docInfo.ErrorCode = GlobalGalviren.ToInt(array[9], 0).Value;
					docInfo.ErrorMessage = array[10];
				}
				else
				{
					docInfo.ErrorCode = 900 + (int)authRegistStatus;
					docInfo.ErrorMessage = authRegistStatus.ToString();
				}
			}
			return docInfo;
		}
		catch (Exception ex)
		{
			// Any failure is reported through HandleException, and an empty DocInfo is returned
			// instead of throwing.
			GlobalGalviren.HandleException(ex, silent: false, Resources.NewDocumentNumberUnknown);
			return new DocInfo();
		}
	}

	private string LowGetTotalizer(int totalizerType, int vatId, int optArg)
	{
		SendCommand("gT", totalizerType, vatId, optArg);
		return ReceivePar1();
	}

	private InspectionRequest LowGetInspectionRequest(InspectionRequestType type)
	{
		SendCommand("gIR", (int)type);
		string[] array = ReceiveParams();
		// Reply fields 3 to 8 map to the request; fields that do not convert fall back to 0, empty
		// text or false.
		return new InspectionRequest
		{
			Id = (int)GlobalGalviren.ConvertType(array[3], typeof(int), 0),
			MonitoredValue = GlobalGalviren.ConvertType(array[4], typeof(string), "").ToString(),
			LimitValue = GlobalGalviren.ConvertType(array[5], typeof(string), "").ToString(),
			Description = GlobalGalviren.ConvertType(array[6], typeof(string), "").ToString(),
			Message = GlobalGalviren.ConvertType(array[7], typeof(string), "").ToString(),
			IsFired = (bool)GlobalGalviren.ConvertType(array[8], typeof(bool), false)
		};
	}

	private bool LowAffirmInspectionRequest(InspectionRequestType type)
	{
		SendCommand("aIR", (int)type);
		return ReceiveBool();
	}

	private DateTime? LowGetDate(DateType dateType)
	{
		SendCommand("gDT", (int)dateType);
		string text = ReceivePar2();
		// An empty reply is an error, while a reply of fourteen zeros means no date is set and
		// yields null.
		if (string.IsNullOrEmpty(text))
		{
			throw new MessageException("FP neodpovedala správnym formátom dátumu = odpoveď je prázdny reťazec.");
		}
		if (text == "00000000000000")
		{
			return null;
		}
		DateTime? dateTime = GlobalGalviren.ConvertToDateTime(text, "ddMMyyyyHHmmss");
		if (!dateTime.HasValue)
		{
			throw new MessageException($"FP neodpovedala správnym formátom dátumu. Odpoveď FP: {text}.");
		}
		return dateTime;
	}

	private object LowGetProperty(int type, Type dataType, object defaultValue)
	{
		SendCommand("gP", type);
		// Sends "gP" with the id and hands the second reply parameter, the target type and the
		// default to ConvertType.
		return GlobalGalviren.ConvertType(ReceivePar2(), dataType, defaultValue);
	}

	private TransactionStatus LowGetTransactionStatus(string transactionId)
	{
		SendCommand("gTS", transactionId);
		string value = ReceivePar2();
		int? num = (int?)GlobalGalviren.ConvertType(value, typeof(int));
		// Only values 1 to 6 are accepted; a null, out-of-range or unconvertible reply throws with
		// the raw value in the message.
		if (!num.HasValue || num < 1 || num > 6)
		{
			throw new MessageException($"FM je v neznámom stave ({value})!");
		}
		return (TransactionStatus)num.Value;
	}

	private VatEntry LowGetVatEntry(int vatId)
	{
		SendCommand("gVE", vatId);
		// Reads three parameters and uses the second as the type and the third as the rate; a rate
		// that does not convert leaves VatVal null.
		string[] array = ReceivePars(3);
		return new VatEntry
		{
			VatId = vatId,
			VatType = (VatEntryType)(int)GlobalGalviren.ConvertType(array[1], typeof(int), 0),
			VatVal = (decimal?)GlobalGalviren.ConvertType(array[2], typeof(decimal))
		};
	}

	private void LowCutPrinter()
	{
		SendCommand("cP");
		ReceiveBool();
	}

	private void LowPrintBarCode(string data, int symbology, int height, int width, int aligment, int textposition)
	{
		SendCommand("pBC", data, symbology, height, width, aligment, textposition);
		ReceiveBool();
	}

	private void LowClearDisplay(int row)
	{
		SendCommand("cD", row);
		ReceiveBool();
	}

	private void LowDisplayText(int row, int position, string text)
	{
		// The text is converted with ConvertToFMChar before it is sent.
		text = ConvertToFMChar(text);
		SendCommand("dTA", row, position, text);
		ReceiveBool();
	}

	private void LowOpenDrawer(int? drawerNo)
	{
		// A drawer number is sent only when it is above 1; null or 1 sends an empty argument.
		SendCommand("oD", (drawerNo.HasValue && drawerNo > 1) ? drawerNo.Value.ToString() : "");
		ReceiveBool();
	}

	private void LowBeginFiscalReceipt(FiscalReceiptType type, string transId)
	{
		fwUpdateNeeded = false;
		// In eKasa mode an extra argument of 1 is sent before the transaction id.
		if (IsEKasa)
		{
			int arg = 1;
			SendCommand("bFR", ((int)type).ToString(), arg, transId);
			try
			{
				ReceiveBool();
				return;
			}
			catch (FPException ex)
			{
				// On error 231 the firmware update is deferred by Config.DeferFWUpdateHour, the
				// flag is set, and bFR is sent once more; a second failure propagates.
				if (ex.FPErrorCode == "231")
				{
					SendCommand("dFUR", Config.DeferFWUpdateHour);
					ReceiveBool();
					fwUpdateNeeded = true;
					GlobalGalviren.ServerManager.LogAction($"Odložený update FW o {Config.DeferFWUpdateHour} hodín");
					SendCommand("bFR", ((int)type).ToString(), arg, transId);
					ReceiveBool();
					return;
				}
				throw;
			}
		}
		SendCommand("bFR", ((int)type).ToString(), transId);
		ReceiveBool();
	}

	private void LowSetCustomer(FiscalCustomerId custIdType, string custId)
	{
		// The id is trimmed, empty becomes null, and anything over 50 characters keeps its first
		// 50.
		custId = GlobalGalviren.TrimOrDefault(custId);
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
		// The date is sent to the minute, and paragonType is not sent to the device.
		string text = paragonDate.ToString("ddMMyyyyHHmm");
		SendCommand("sPA", paragonNo, text);
		ReceiveBool();
	}

	private void LowBeginNonFiscal()
	{
		SendCommand("bNF");
		ReceiveBool();
	}

	private void LowBeginTraining()
	{
		SendCommand("bT");
		ReceiveBool();
	}

	private void LowEndTraining()
	{
		SendCommand("eT");
		ReceiveBool();
	}

	private void LowEndNonFiscal(bool printSeparator)
	{
		SendCommand("eNF", printSeparator ? "1" : "0");
		ReceiveBool();
	}

	private void LowEraseFiscalMemory()
	{
		SendCommand("eFM");
		ReceiveBool();
	}

	private void LowEndFiscalReceipt(bool separation)
	{
		// Retries eFR while repeat is set; each continue jumps to the while test, so clearing
		// repeat ends the loop.
		bool repeat;
		do
		{
			repeat = false;
			try
			{
				SendCommand("eFR", separation);
				ReceiveBool();
			}
			catch (FPException ex)
			{
				// On 601 it waits 3000, then repeats only while the printer reports
				// RECEIPT_ENDING; in any other state the loop ends and the method returns without
				// throwing.
				if (ex.FPErrorCode == "601")
				{
					Thread.Sleep(3000);
					PrinterState propPrinterState = PropPrinterState;
					if (propPrinterState == PrinterState.RECEIPT_ENDING)
					{
						repeat = true;
						GlobalGalviren.ServerManager.LogAction("Čakám na spracovanie ukončenia dokladu v zariadení. " + ex.FPErrorCode + " " + propPrinterState);
					}
					continue;
				}
				// On 226 it waits 5000 and retries with no attempt limit until paper is replaced
				// or another error occurs.
				if (ex.FPErrorCode == "226")
				{
					GlobalGalviren.ServerManager.LogAction("Čakám na výmenu papiera v tlačiarni pre ukončenie dokladu. " + ex.FPErrorCode);
					Thread.Sleep(5000);
					repeat = true;
					continue;
				}
				throw;
			}
		}
		while (repeat);
	}

	private void LowSetDate(DateTime dateTime)
	{
		SendCommand("sD", dateTime.ToString("ddMMyyyyHHmmss"));
		try
		{
			ReceiveBool();
		}
		catch (FPException ex)
		{
			// Only error 219 is examined further; any other code is rethrown unchanged.
			if (ex.FPErrorCode != "219")
			{
				throw ex;
			}
			DateTime? dateTime2 = LowGetDate(DateType.FP_DT_SETTING_LIMIT);
			if (!dateTime2.HasValue)
			{
				throw ex;
			}
			// If the device has no setting limit, or the limit is earlier than the requested time,
			// the device error is rethrown.
			if (dateTime2 < dateTime)
			{
				throw ex;
			}
			// Otherwise, e.g. a request for 10:00 with a limit of 11:00, the user is told the
			// earliest time to which the clock may be set back.
			throw new MessageException(string.Format("Nie je možné posunúť čas dozadu viac ako do '{0}'. Ak chcete čas zmeniť, počkajte do tohto času.", dateTime2.Value.ToString("dd.MM.yyyy HH:mm:ss")), TraceEventType.Error, showMessage: true)
			{
				EventTypeApp = TraceEventType.Error
			};
		}
	}

	private void LowRegisterLocation(EKasaLocation ekasaLocation)
	{
		try
		{
			switch (ekasaLocation.Type)
			{
			// GPS locations are rejected before anything is sent.
			case EKasaLocationType.GPS:
				throw new MessageException($"Zariadenie nepodporuje {ekasaLocation.Type} typ polohy");
			case EKasaLocationType.Adress:
				// Address locations use type 1 with five address fields and an empty description;
				// Other uses type 2 with only the description.
				SendCommand("rL", 1, ekasaLocation.StreetName, ekasaLocation.BuildingNumber, ekasaLocation.PropertyRegNumber, ekasaLocation.Municipality, ekasaLocation.PostalCode, "");
				ReceiveBool();
				break;
			case EKasaLocationType.Other:
				SendCommand("rL", 2, "", "", "", "", "", ekasaLocation.Description);
				ReceiveBool();
				break;
			default:
				throw new MessageException($"Neznámy typ polohy : {ekasaLocation.Type}");
			}
		}
		catch (FPException)
		{
			throw;
		}
	}

	private void LowSetFontAttribute(int groupNo, int optArg, int fontAttribute)
	{
		SendCommand("sFA", groupNo, optArg, fontAttribute);
		ReceiveBool();
	}

	private void LowSetProperty(int propId, string data)
	{
		SendCommand("sP", propId, data);
		ReceiveBool();
	}

	private void LowSetPaymentType(int paymentId, string paymentName)
	{
		SendCommand("sPT", paymentId, paymentName);
		ReceiveBool();
	}

	private void LowPrintDuplicate()
	{
		try
		{
			// Reprinting a receipt uses the longer print timeout, which is restored afterwards.
			SetReadTimeout(ReadTimeoutForPrint);
			SendCommand("pDR");
			ReceiveBool();
		}
		finally
		{
			SetReadTimeout(ReadTimeout);
		}
	}

	private void LowPrintReport(int reportType, int pointoutType, string startPoint, string endPoint)
	{
		try
		{
			SetReadTimeout(ReadTimeoutForPrint);
			SendCommand("pR", reportType, pointoutType, startPoint, endPoint);
			ReceiveBool();
		}
		finally
		{
			SetReadTimeout(ReadTimeout);
		}
	}

	private Bill.IBillFormatSettings DefaultFiscalFormatSettings(TotalDesc totalInfo)
	{
		// Fiscal documents get line lengths 4 shorter than the chosen fonts, so a 42-column font
		// yields 38; the non-fiscal settings below use the full lengths.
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
}
