/*
 * Enumerates the commands that can be requested, covering the drawer, reports, the application,
 * displays, the journal, sales, cash movements, eKasa sending, payments, a scanner and a scale.
 * Each member except None carries a localized description key and a Command attribute holding a
 * text name for the command.
 */
using Galviren.Classes;
using Galviren.Classes.Config;

namespace Galviren
{
	/// <summary>
	/// Values come in numbered blocks with gaps: 1–11 for general and application commands, 31–33
	/// for display, 50–73 for a mixed block of sale, journal, report and cash operations, 80 for
	/// PAY, 91–94 for eKasa, 101–104 for the payment terminal, and 120 and 130 for scanner and
	/// scale data. Because DisplayClear is 31, casting 31 gives DisplayClear, while 12 to 30 map to
	/// no named member.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum Command
	{
		/// <summary>
		/// None has neither attribute, so a lookup of its description key or command text finds
		/// nothing.
		/// </summary>
		None = 0,
		/// <summary>
		/// The command text differs from the member name; OpenDrawer maps to OTVOR_ZASUVKU, so
		/// Enum.Parse on that text would not find the member and the attribute has to be read.
		/// </summary>
		[LocalizedDescriptionAttribute("CommandOpenDrawer"), Command("OTVOR_ZASUVKU")]
		OpenDrawer = 1,
		[LocalizedDescriptionAttribute("CommandPrintCopyBill"), Command("DUPLICITNY_EXPORT")]
		PrintCopyBill = 2,
		[LocalizedDescriptionAttribute("CommandXReport"), Command("UZAVIERKA_X")]
		XReport = 3,
		[LocalizedDescriptionAttribute("CommandDayReport"), Command("UZAVIERKA_Z")]
		DayReport = 4,
		[LocalizedDescriptionAttribute("CommandMonthReport"), Command("UZAVIERKA_MESACNA")]
		MonthReport = 5,
		[LocalizedDescriptionAttribute("CommandCheckState"), Command("KONTROLA_STAVU")]
		CheckState = 6,
		[LocalizedDescriptionAttribute("CommandServerStart"), Command("SERVER_START")]
		ServerStart = 7,
		[LocalizedDescriptionAttribute("CommandServerStop"), Command("SERVER_STOP")]
		ServerStop = 8,
		[LocalizedDescriptionAttribute("CommandAppExit"), Command("APP_EXIT")]
		AppExit = 9,
		[LocalizedDescriptionAttribute("CommandAppMax"), Command("APP_MAX")]
		AppMax = 10,
		[LocalizedDescriptionAttribute("CommandAppMin"), Command("APP_MIN")]
		AppMin = 11,
		[LocalizedDescriptionAttribute("CommandDisplayClear"), Command("DISPLAY_ZMAZ")]
		DisplayClear = 31,
		[LocalizedDescriptionAttribute("CommandDisplayShowText"), Command("DISPLAY_TEXT")]
		DisplayShowText = 32,
		[LocalizedDescriptionAttribute("CommandDisplayRunDemo"), Command("DISPLAY_DEMO")]
		DisplayRunDemo = 33,
		[LocalizedDescriptionAttribute("CommandLoadJournal"), Command("CITAJ_ZURNAL")]
		LoadJournal = 50,
		[LocalizedDescriptionAttribute("CommandClearJournal"), Command("VYMAZ_ZURNAL")]
		ClearJournal = 51,
		[LocalizedDescriptionAttribute("CommandSale"), Command("PREDAJ")]
		Sale = 52,
		[LocalizedDescriptionAttribute("CommandPrintCopyDocument"), Command("TLAC_DOKLADU")]
		PrintCopyDocument = 53,
		/// <summary>
		/// CheckState2 has its own value and text, separate from CheckState.
		/// </summary>
		[LocalizedDescriptionAttribute("CommandCheckState2"), Command("KONTROLA_STAVU2")]
		CheckState2 = 54,
		[LocalizedDescriptionAttribute("CommandGetVersion"), Command("APP_VERSION")]
		GetVersion = 55,
		[LocalizedDescriptionAttribute("CommandRunJournalApp"), Command("SPUSTI_PROGRAM_ZURNALU")]
		RunJournalApp = 56,
		[LocalizedDescriptionAttribute("CommandCashIn"), Command("VKLAD_HOTOVOSTI")]
		CashIn = 57,
		[LocalizedDescriptionAttribute("CommandCashOut"), Command("VYBER_HOTOVOSTI")]
		CashOut = 58,
		[LocalizedDescriptionAttribute("CommandDisplaySaleItem"), Command("DISPLAY_POLOZKA")]
		DisplaySaleItem = 59,
		[LocalizedDescriptionAttribute("CommandDisplayTotal"), Command("DISPLAY_CELKOM")]
		DisplayTotal = 60,
		[LocalizedDescriptionAttribute("CommandGetLastBillNo"), Command("POSLEDNE_CISLO_DOKLADU")]
		GetLastBillNo = 61,
		[LocalizedDescriptionAttribute("CommandCopyDayReport"), Command("KOPIA_Z_UZAVIERKY")]
		CopyDayReport = 62,
		[LocalizedDescriptionAttribute("CommandGetJournalMemoryState"), Command("STAV_ZURNALU")]
		GetJournalMemoryState = 63,
		[LocalizedDescriptionAttribute("CommandExportJournalToExternDevice"), Command("EXTERNY_EXPORT_ZURNALU")]
		ExportJournalToExternDevice = 64,
		[LocalizedDescriptionAttribute("CommandPrintIntervalReport"), Command("INTERVALOVA_UZAVIERKA")]
		PrintIntervalReport = 65,
		[LocalizedDescriptionAttribute("CommandConfirmInspectionRequest"), Command("ALARM_POTVRD")]
		ConfirmInspectionRequest = 66,
		[LocalizedDescriptionAttribute("CommandIsDrawerOpened"), Command("OTVORENA_ZASUVKA")]
		IsDrawerOpened = 67,
		[LocalizedDescriptionAttribute("CommandCheckPrintState"), Command("KONTROLA_TLAC_STAVU")]
		CheckPrintState = 68,
		[LocalizedDescriptionAttribute("CommandDisposeDriver"), Command("KONIEC_KOMUNIKACIE")]
		DisposeDriver = 69,
		[LocalizedDescriptionAttribute("CommandSetDateTime"), Command("NASTAV_CAS")]
		SetDateTime = 70,
		[LocalizedDescriptionAttribute("CommandCopyMonthReport"), Command("KOPIA_MESACNEJ_Z_UZAVIERKY")]
		CopyMonthReport = 71,
		/// <summary>
		/// EET and EKasa use their own member names as command text, unlike most members.
		/// </summary>
		[LocalizedDescriptionAttribute("CommandEET"), Command("EET")]
		EET = 72,
		[LocalizedDescriptionAttribute("CommandEKasa"), Command("EKasa")]
		EKasa = 73,

		/// <summary>
		/// PAY at 80 stands alone between the 73 and 91 blocks.
		/// </summary>
		[LocalizedDescriptionAttribute("CommandPAY"), Command("PAY")]
		PAY = 80,

		[LocalizedDescriptionAttribute("CommandEKasaSend"), Command("EKASASEND")]
		EkasaSend = 91,
		[LocalizedDescriptionAttribute("CommandEKasaSendX"), Command("EKASAXSEND")]
		EkasaXSend = 92,
		[LocalizedDescriptionAttribute("CommandEKasaCountNotSent"), Command("EKASAOFFCOUNT")]
		EKasaUnprocessedRequests = 93,
		[LocalizedDescriptionAttribute("CommandEKasaSendX"), Command("EKASALOCATION")]
		EkasaLocation = 94,

		[LocalizedDescriptionAttribute("CommandPayDayReportSubTotal"), Command("PAY_REPORTSUBTOTAL")]
		PayDayReportSubTotal = 101,
		[LocalizedDescriptionAttribute("CommandPayDayReportTotal"), Command("PAY_REPORTTOTAL")]
		PayDayReportTotal = 102,
		[LocalizedDescriptionAttribute("CommandPayTestLink"), Command("PAY_TESTLINK")]
		PayLinkTest = 103,
		[LocalizedDescriptionAttribute("CommandPayPrintCopyLast"), Command("PAY_PRINTCOPYLAST")]
		PayPrintCopyLast = 104,

		[LocalizedDescriptionAttribute("CommandScenner"), Command("SCENNER_DATA")]
		ScennerData = 120,

		[LocalizedDescriptionAttribute("CommandScaleWeight"), Command("SCALE_DATA")]
		ScaleData = 130,
	}
}
