/*
 * Enumerations shared by device code: client and server transport kinds, device states, the
 * operations a device may support, drawer connectors, port change events, printer protocols, sale
 * modes and client states. Several carry LocalizedDescription and Browsable attributes for
 * display.
 */
using Galviren.ConvertObjects;
using Galviren.Models.Devices;
using System;
using System.ComponentModel;
using Tools.Enums;
using System.Xml.Serialization;

namespace Galviren
{
	/// <summary>
	/// Implicit numbering: None 0, WCFServer 1, MessagingServer 2, PomServer 3, FileServer 4.
	/// </summary>
	public enum CommClientType
	{
		[Browsable(true)]
		[LocalizedDescription("POSClientType_None")]
		None = 0,
		[Obsolete]
		[Browsable(true)]
		[LocalizedDescription("POSClientType_WCFServer")]
		WCFServer,
		[LocalizedDescription("POSClientType_MSS")]
		[Browsable(true)]
		MessagingServer,
		[LocalizedDescription("POMClientType_SignalR")]
		[Browsable(false)]
		PomServer,
		[LocalizedDescription("POSClientType_FileServer")]
		[Browsable(false)]
		FileServer,
		/// <summary>
		/// This is an alias with value 2, so ToString or parsing of 2 may yield either MirovikServer
		/// or MessagingServer.
		/// </summary>
		[Obsolete]
		[LocalizedDescription("POSClientType_Cloud")]
		[Browsable(false)]
		MirovikServer = MessagingServer,
		/// <summary>
		/// After the alias MirovikServer = 2, an implicit value would be 3 and collide with
		/// PomServer, so HttpServer is set to 5 explicitly; DiscoveryServer then becomes 6 and Lan
		/// 7.
		/// </summary>
		[LocalizedDescription("POSClientType_HttpServer")]
		[Browsable(false)]
		HttpServer = 5,
		[LocalizedDescription("POSClientType_DiscoveryServer")]
		[Browsable(false)]
		DiscoveryServer,
		/// <summary>
		/// LAN client: HTTP API when the server answers it, else net.tcp (POSClientConfig.LanTransport).
		/// </summary>
		Lan
	}

	/// <summary>
	/// Numbers differ from CommClientType for the same names: FileServer is 1 here but 4 there,
	/// PomServer 4 versus 3, MirovikServer 3 versus 2. Only Http/HttpServer 5 and the discovery
	/// members 6 line up.
	/// </summary>
	public enum CommServerType
	{
		None = 0,
		FileServer = 1,
		WcfServer = 2,
		MirovikServer = 3,
		PomServer = 4,
		Http = 5,
		DiscoveryService = 6
	}

	public enum DeviceStateType
	{
		Unknown = 0,
		Connected = 1,
		Error = 2,
		Warning = 3
	}

	/// <summary>
	/// Every member has an explicit number from 0 to 69 with no gaps, so new operations belong at
	/// the end with the next free value.
	/// </summary>
	public enum Operation
	{
		DayReport = 0,
		MonthReport = 1,
		XReport = 2,
		CopyDayReport = 3,
		CopyMonthReport = 4,
		CopyLastBill = 5,
		SetTime = 6,
		OpenCashDrawer = 7,
		SaleBill = 8,
		ReadLastBillNo = 9,
		ReadLastBillDate = 10,
		PortOpen = 11,
		PrintFreeText = 12,
		DisplayShowText = 13,
		DisplayClear = 14,
		DisplayRunDemo = 15,
		DisplayBill = 16,
		DisplayHtml = 17,
		CashIn = 18,
		CashOut = 19,
		DisplayData = 20,
		ExportJournalToExternDevice = 21,
		GetJournalMemoryState = 22,
		PrintIntervalReport = 23,
		ConfirmInspectionRequest = 24,
		CopyDocument = 25,
		GetTestModeState = 26,
		IsDrawerOpened = 27,
		EET = 28,
		PAY = 29,
		EKasa = 30,
		EKasaSend = 31,
		EKasaSendX = 32,
		EKasaUnprocessedRequests = 33,
		EKasaSetLocation = 34,
		PayLinkTest = 35,
		PayDayReportSubTotal = 36,
		PayDayReportTotal = 37,
		PayPrintCopyLast = 38,
		ScaleWeight = 39,
		JobCancel = 40,
		// Bill features that Country.AllowedOperation answers per country.
		BillPaymentCheque = 41,
		BillPaymentVoucher = 42,
		Prepayment = 43,
		VoucherTicket = 44,
		PrepaidTicketForEvent = 45,
		ReservedTable = 46,
		SalaryAccount = 47,
		TestPrint = 48,
		CashSaleWithRegistration = 49,
		PrepaidCard = 50,
		Cash = 51,
		Card = 52,
		Voucher = 53,
		Check = 54,
		SalesType = 55,
		OperationStorno = 56,
		OtherStorno = 57,
		Stornation = 58,
		Receipt = 59,
		DiscountOnBill = 60,
		DiscountOnItem = 61,
		Complaint = 62,
		PackageReceipt = 63,
		Reset = 64,
		LongText = 65,
		CreditNote = 66,
		PageBreak = 67,
		Textile = 68,
		Paragon = 69,
	}

	/// <summary>
	/// ExternDevice is set apart at 99.
	/// </summary>
	public enum DrawerConnectorType
	{
		[Browsable(true)]
		[LocalizedDescription("DrawerConnectorTypeNone")]
		None = 0,
		[Browsable(true)]
		[LocalizedDescription("DrawerConnectorTypePin42")]
		Pin42 = 1,
		[Browsable(true)]
		[LocalizedDescription("DrawerConnectorTypePin45")]
		Pin45 = 2,
		[Browsable(true)]
		[LocalizedDescription("DrawerConnectorExternalDevice")]
		ExternDevice = 99
	}

	public enum PortChangeType
	{
		[LocalizedDescription("PortChangeNone")]
		None = 0,
		[LocalizedDescription("PortChangeArrival")]
		Arrival,
		[LocalizedDescription("PortChangeRemove")]
		Remove
	}

	/// <summary>
	/// Star is the protocol passed by the Star printer models in their CashPrinterType attributes.
	/// </summary>
	public enum PrinterProtocol
	{
		[Browsable(true)]
		[LocalizedDescription("PrinterProtocolUnknown")]
		None = 0,
		[Browsable(true)]
		[LocalizedDescription("PrinterProtocolEpson")]
		Epson = 1,
		[Browsable(false)]
		[LocalizedDescription("PrinterProtocolStar")]
		Star = 2
	}

	/// <summary>
	/// No member has value 0, so an unset SaleMode field holds a number that matches none of them.
	/// </summary>
	public enum SaleMode
	{
		[LocalizedDescription("SaleModeNormal")]
		Fiscal = 1,
		[LocalizedDescription("SaleModeFiscal")]
		NoFiscal = 2,
		[LocalizedDescription("SaleModeTraing")]
		Training = 3
	}

	/// <summary>
	/// Implicit values run from None 0 through Block 5.
	/// </summary>
	public enum ClientState
	{
		None = 0,
		NotFound,
		Online,
		Offline,
		Deaktive,
		Block
	}
}
