/*
 * Operation numbers device actions explicitly from 0 to 37 with no gaps, and DeviceStateType gives
 * a device's state as Unknown, Connected, Error or Warning.
 */
namespace Galviren.Classes.ProcessingData
{
	/// <summary>
	/// IConfigDevice.IsPossible takes one of these values; many names mirror methods on ICash,
	/// ICustomerDisplay, ICashEKasa and ITerminal, for example CashIn, DisplayClear, EKasaSend and
	/// PayLinkTest.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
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
		CashIn = 16,
		CashOut = 17,
		DisplayData = 18,
		ExportJournalToExternDevice = 19,
		GetJournalMemoryState = 20,
		PrintIntervalReport = 21,
		ConfirmInspectionRequest = 22,
		CopyDocument = 23,
		GetTestModeState = 24,
		IsDrawerOpened = 25,
        EET = 26,
        PAY = 27,
        EKasa = 28,
        EKasaSend = 29,
        EKasaSendX = 30,
        EKasaUnprocessedRequests = 31,
        EKasaSetLocation = 32,
        PayLinkTest = 33,
        PayDayReportSubTotal = 34,
        PayDayReportTotal = 35,
        PayPrintCopyLast = 36,
        ScaleWeight = 37
    }

    /// <summary>
    /// Unknown = 0 is what an unset DeviceStateType field holds.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum DeviceStateType
    {
        Unknown = 0,
        Connected = 1,
        Error = 2,
        Warning = 3
    }
}
