/*
 * Declares device contracts for receipt printers and fiscal cash registers. They are split into
 * small capability interfaces (barcode printing, job cancelling, the core register, document
 * copies, eKasa data, an external drawer), so a driver type can implement only the set it supports
 * and callers can test for each one separately. It also holds the printer model catalogue, where
 * each model's settings sit in a CashPrinterType attribute on its enum member. The remaining
 * declarations are logo positions, the device-log delegate and bit-flag license states.
 */
using Galviren.ConvertObjects;
using Galviren.Models.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Galviren
{
	public interface ICashPrintBarCode
	{
		/// <summary>
		/// textItems defaults to null, so callers may invoke it with no arguments.
		/// </summary>
		bool PrintBarCode(List<TextItem> textItems = null);
	}

	public interface ICancelJob
	{
		bool CancelJob(string taskId);
	}

	/// <summary>
	/// Core register contract of 20 members. Eleven report success as a bool; the reports, the last
	/// bill number, the cash moves and the journal state return values; and three calls return
	/// nothing.
	/// </summary>
	public interface ICash
	{
		bool OpenCashDrawer();

		bool SendBill(Bill bill);

		bool XReport();

		DayReportInfo DayReport();

		MonthReportInfo MonthReport();

		bool TestPrinter();

		int GetLastBillNo();

		bool IsDrawerOpened();

		bool CopyLastBill();

		bool SetTime(DateTime dateTime);

		bool CopyLastDayReport();

		bool CopyLastMonthReport();

		bool PrintFreeText(string text);

		/// <summary>
		/// val is a decimal amount and mop is nullable, so a cash movement can be recorded without
		/// naming a medium of payment; CashOut takes the same arguments and returns the same type.
		/// </summary>
		CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop);

		CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop);

		JournalStateInfo GetJournalMemoryState();

		void ExportJournalToExternDevice();

		void PrintIntervalReport(IntervalReport report);

		void AffirmCurrentInspectionRequest();

		bool GetTestModeState();
	}

	public interface ICashCopyPrinter
	{
		/// <summary>
		/// Reprints one earlier document chosen by type, date and bill number, whereas the ICash
		/// copy calls take no arguments and target only the last bill or report.
		/// </summary>
		bool PrintCopyDocument(DocumentType documentType, DateTime date, int billNo);
	}

	public interface ICashEKasa
	{
		bool SendDataNow();

		/// <summary>
		/// Variant of SendDataNow that takes an IntervalData argument.
		/// </summary>
		bool SendDataNowX(IntervalData intervalData);

		int GetUnprocessedRequestsCount();

		InfoEKasa GetInfoEKasa();
	}

	/// <summary>
	/// Ext-prefixed drawer calls kept apart from ICash.OpenCashDrawer and ICash.IsDrawerOpened, so
	/// a driver can offer a second drawer path without implementing ICash.
	/// </summary>
	public interface ICashDrawer
	{
		bool ExtOpenCashDrawer();

		bool ExtIsDrawerOpened();
	}

	/// <summary>
	/// Implicit values 0, 1 and 2; None is what an unset field of this type holds.
	/// </summary>
	public enum LogoPosition
	{
		[Browsable(true)]
		[LocalizedDescription("CashPrinterLogoPositionNone")]
		None,
		[Browsable(true)]
		[LocalizedDescription("CashPrinterLogoPositionTop")]
		Top,
		[Browsable(true)]
		[LocalizedDescription("CashPrinterLogoPositionBottom")]
		Bottom
	}

	/// <summary>
	/// Printer model catalogue. Members with an explicit value fix their number, and members
	/// without one take the previous member plus one, so inserting or moving a member renumbers the
	/// implicit ones after it. The numbers are not contiguous, and checked member by member none
	/// repeat.
	/// </summary>
	public enum CashPrinterType
	{
		[Browsable(true)]
		[CashPrinterType(false, 40, 56, "27, 105", 10, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeNone")]
		None = 0,
		[CashPrinterType(true, 42, 56, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeEpsonTM88Desc")]
		[Browsable(true)]
		EpsonTM88 = 3,
		[CashPrinterType(true, 56, 42, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeEpsonTMH6000Desc")]
		[Browsable(true)]
		EpsonTMH6000 = 100,
		[CashPrinterType(true, 40, 30, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeEpsonTMU950Desc")]
		[Browsable(true)]
		EpsonTMU950 = 110,
		/// <summary>
		/// Anchors the Sunmi block: SunmiT1 becomes 611 and SunmiT2m 612.
		/// </summary>
		[Browsable(true)]
		[LocalizedDescription("CashPrinterTypeSunmiV2PRODesc")]
		SunmiV2PRO = 610,
		[CashPrinterType(true, 48, 48, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeSunmiT1Desc")]
		[Browsable(true)]
		SunmiT1,
		[CashPrinterType(true, 32, 32, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeSunmiT2mDesc")]
		[Browsable(true)]
		SunmiT2m,
		/// <summary>
		/// iMinD4 follows as 631.
		/// </summary>
		[CashPrinterType(true, 32, 48, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeiMinD1Desc")]
		[Browsable(true)]
		iMinD1 = 630,
		[CashPrinterType(true, 48, 62, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeiMinD4Desc")]
		[Browsable(true)]
		iMinD4,
		[CashPrinterType(true, 32, 32, "", 5, TextConvertType.None, "")]
		[LocalizedDescription("CashPrinterTypePaxA920ProDesc")]
		[Browsable(true)]
		PaxA920Pro = 641,
		/// <summary>
		/// The only model that passes TextConvertType.Windows1250.
		/// </summary>
		[CashPrinterType(true, 42, 42, "27, 105", 6, TextConvertType.Windows1250, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeFiskalProVX520Desc")]
		[Browsable(true)]
		FiskalProVX520 = 500,
		/// <summary>
		/// Anchors the Rongta block: RPP210 = 601, RPP300 = 602, RPP328 = 603, RPP850 = 604 and
		/// RPP8502 = 605, leaving 606 unused before the explicit 607 and 608 below.
		/// </summary>
		[CashPrinterType(true, 32, 42, "", 3, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeRongtaRPP200Desc")]
		[Browsable(true)]
		RongtaRPP200 = 600,
		[CashPrinterType(true, 22, 42, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeRongtaRPP210Desc")]
		[Browsable(true)]
		RongtaRPP210,
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeRongtaRPP300Desc")]
		[Browsable(true)]
		RongtaRPP300,
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeRongtaRPP328Desc")]
		[Browsable(true)]
		RongtaRPP328,
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeRongtaRPP850Desc")]
		[Browsable(true)]
		RongtaRPP850,
		[CashPrinterType(true, 42, 56, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeRongtaRPP8502Desc")]
		[Browsable(true)]
		RongtaRPP8502,
		[CashPrinterType(true, 32, 32, "", 2, TextConvertType.None, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeGoojPRTPT210Desc")]
		[Browsable(true)]
		GoojPRTPT210 = 608,
		[CashPrinterType(true, 32, 42, "", 3, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeCashinoPTP2Desc")]
		[Browsable(true)]
		CashinoPTP2 = 607,
		/// <summary>
		/// The only model that sets the named OpenDrawerSequencePin42 and OpenDrawerSequencePin45
		/// properties, which are named after the Pin42 and Pin45 members of DrawerConnectorType.
		/// </summary>
		[CashPrinterType(true, 32, 42, "", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1", OpenDrawerSequencePin42 = "27, 64", OpenDrawerSequencePin45 = "27, 64")]
		[LocalizedDescription("CashPrinterTypeOCOM58ZXDesc")]
		[Browsable(true)]
		OCOM58ZX = 620,
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeOCOM88ADesc")]
		[Browsable(true)]
		OCOM88A = 621,
		/// <summary>
		/// SamsungSRP350 = 1, EpsonTMU220A = 2 and EpsonTM88 = 3 are set explicitly; BixolonSRP275
		/// = 4 makes ElcomLKT20 5, and ElcomLKD30 = 6 continues without a gap.
		/// </summary>
		[CashPrinterType(true, 42, 56, "13, 10,29,86,1, 13, 10", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeSamsungSRP350Desc")]
		[Browsable(true)]
		SamsungSRP350 = 1,
		[CashPrinterType(true, 33, 40, "13, 10,29,86,1, 13, 10", 10, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeBixolonSRP275Desc")]
		[Browsable(true)]
		BixolonSRP275 = 4,
		[CashPrinterType(true, 42, 56, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeElcomLKT20Desc")]
		[Browsable(true)]
		ElcomLKT20,
		[CashPrinterType(false, 33, 40, "27, 105", 10, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeElcomLKD30Desc")]
		[Browsable(true)]
		ElcomLKD30 = 6,
		/// <summary>
		/// The three Star models use the constructor overload with a PrinterProtocol argument
		/// before the last string; every other model omits it.
		/// </summary>
		[CashPrinterType(false, 42, 35, "27, 100, 0", 10, TextConvertType.Latin2, PrinterProtocol.Star, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeStarSP500Desc")]
		[Browsable(true)]
		StarSP500 = 200,
		[CashPrinterType(true, 48, 64, "27, 100, 0", 6, TextConvertType.Latin2, PrinterProtocol.Star, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeStarTSP650Desc")]
		[Browsable(true)]
		StarTSP650 = 230,
		[CashPrinterType(true, 48, 64, "27, 100, 0", 6, TextConvertType.Latin2, PrinterProtocol.Star, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeStarHSP7000Desc")]
		[Browsable(true)]
		StarHSP7000 = 250,
		[CashPrinterType(false, 33, 40, "27, 105", 10, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeEpsonTMU220ADesc")]
		[Browsable(true)]
		EpsonTMU220A = 2,
		[CashPrinterType(true, 42, 56, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeEpsonTMT20Desc")]
		[Browsable(true)]
		EpsonTMT20 = 120,
		[CashPrinterType(true, 48, 64, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeEpsonTMT202Desc")]
		[Browsable(true)]
		EpsonTMT202 = 122,
		[CashPrinterType(true, 48, 64, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypePartnerRP300Desc")]
		[Browsable(true)]
		PartnerRP300 = 300,
		[CashPrinterType(true, 48, 24, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeOkPrintOK085Desc")]
		[Browsable(true)]
		OkPrintOK085 = 400,
		/// <summary>
		/// Explicit 999999, far above every other model value.
		/// </summary>
		[CashPrinterType(true, 42, 56, "27, 105", 6, TextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[LocalizedDescription("CashPrinterTypeNoSet")]
		[Browsable(true)]
		NoSet = 999999
	}

	/// <summary>
	/// Handler shape for device log events; IOutputDriverLog.LogDevice is declared with it.
	/// </summary>
	public delegate void LogDeviceEventHandler(LogDeviceArgs args);

	/// <summary>
	/// Flags enum, so states combine bitwise, e.g. Valid | Expiring = 3. None is 0, so
	/// HasFlag(None) is true for every value and None has to be tested with == instead.
	/// </summary>
	[Flags]
	public enum LicenseState : int
	{
		None = 0,

		Valid = 1 << 0,

		Expiring = 1 << 1,

		Expired = 1 << 2,

		/// <summary>
		/// Error uses bit 5 (32), leaving bits 3 and 4 (8 and 16) unassigned.
		/// </summary>
		Error = 1 << 5
	}
}
