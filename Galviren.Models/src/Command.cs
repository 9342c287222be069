/*
 * Enumerates the operations a caller can request, from drawer and report actions through display,
 * journal, sale, eKasa, payment-terminal, scanner and scale requests. Most members pair a text
 * token from the Command attribute with a localized label key, and each area keeps its own
 * explicit range of numbers. None and the DC_ device-controller members carry neither attribute.
 */
using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// The values are explicit and don't follow the declared order, so changing one alters the
    /// meaning of any number stored or sent for that command.
    /// </summary>
    public enum Command
    {
        /// <summary>
        /// Default value 0; with no token and no label key, it stands for no command.
        /// </summary>
        None = 0,
        /// <summary>
        /// Values 1 to 11 cover the drawer, the bill copy, the X, day and month reports, the state
        /// check, server start and stop, and application exit, maximize and minimize.
        /// </summary>
        [Command("OTVOR_ZASUVKU")]
        [LocalizedDescription("CommandOpenDrawer")]
        OpenDrawer = 1,
        [Command("DUPLICITNY_EXPORT")]
        [LocalizedDescription("CommandPrintCopyBill")]
        PrintCopyBill = 2,
        [Command("UZAVIERKA_X")]
        [LocalizedDescription("CommandXReport")]
        XReport = 3,
        [Command("UZAVIERKA_Z")]
        [LocalizedDescription("CommandDayReport")]
        DayReport = 4,
        [Command("UZAVIERKA_MESACNA")]
        [LocalizedDescription("CommandMonthReport")]
        MonthReport = 5,
        [Command("KONTROLA_STAVU")]
        [LocalizedDescription("CommandCheckState")]
        CheckState = 6,
        [Command("SERVER_START")]
        [LocalizedDescription("CommandServerStart")]
        ServerStart = 7,
        [Command("SERVER_STOP")]
        [LocalizedDescription("CommandServerStop")]
        ServerStop = 8,
        [Command("APP_EXIT")]
        [LocalizedDescription("CommandAppExit")]
        AppExit = 9,
        [Command("APP_MAX")]
        [LocalizedDescription("CommandAppMax")]
        AppMax = 10,
        [Command("APP_MIN")]
        [LocalizedDescription("CommandAppMin")]
        AppMin = 11,
        /// <summary>
        /// Values 31 to 33 form the display block; DisplayBill and DisplayHtml extend it further
        /// down, at 140 and 141.
        /// </summary>
        [Command("DISPLAY_ZMAZ")]
        [LocalizedDescription("CommandDisplayClear")]
        DisplayClear = 31,
        [Command("DISPLAY_TEXT")]
        [LocalizedDescription("CommandDisplayShowText")]
        DisplayShowText = 32,
        [Command("DISPLAY_DEMO")]
        [LocalizedDescription("CommandDisplayRunDemo")]
        DisplayRunDemo = 33,
        /// <summary>
        /// Values 50 to 73 hold the journal, sale, state, version, cash-in and cash-out,
        /// display-line, bill-number, report-copy, date-time, EET and eKasa commands, and the
        /// members from 61 onward are declared after the 140s.
        /// </summary>
        [Command("CITAJ_ZURNAL")]
        [LocalizedDescription("CommandLoadJournal")]
        LoadJournal = 50,
        [Command("VYMAZ_ZURNAL")]
        [LocalizedDescription("CommandClearJournal")]
        ClearJournal = 51,
        [Command("PREDAJ")]
        [LocalizedDescription("CommandSale")]
        Sale = 52,
        [Command("TLAC_DOKLADU")]
        [LocalizedDescription("CommandPrintCopyDocument")]
        PrintCopyDocument = 53,
        [Command("KONTROLA_STAVU2")]
        [LocalizedDescription("CommandCheckState2")]
        CheckState2 = 54,
        [Command("APP_VERSION")]
        [LocalizedDescription("CommandGetVersion")]
        GetVersion = 55,
        [Command("SPUSTI_PROGRAM_ZURNALU")]
        [LocalizedDescription("CommandRunJournalApp")]
        RunJournalApp = 56,
        [Command("VKLAD_HOTOVOSTI")]
        [LocalizedDescription("CommandCashIn")]
        CashIn = 57,
        [Command("VYBER_HOTOVOSTI")]
        [LocalizedDescription("CommandCashOut")]
        CashOut = 58,
        [Command("DISPLAY_POLOZKA")]
        [LocalizedDescription("CommandDisplaySaleItem")]
        DisplaySaleItem = 59,
        [Command("DISPLAY_CELKOM")]
        [LocalizedDescription("CommandDisplayTotal")]
        DisplayTotal = 60,
        /// <summary>
        /// These two are declared between DisplayTotal (60) and GetLastBillNo (61) but numbered 140
        /// and 141, so ordering by value puts them after ScaleData (130), not here.
        /// </summary>
        [Command("DISPLAY_DOKLAD")]
        [LocalizedDescription("CommandDisplayBill")]
        DisplayBill = 140,
        [Command("DISPLAY_HTML")]
        [LocalizedDescription("CommandDisplayHtml")]
        DisplayHtml = 141,
        [Command("POSLEDNE_CISLO_DOKLADU")]
        [LocalizedDescription("CommandGetLastBillNo")]
        GetLastBillNo = 61,
        [Command("KOPIA_Z_UZAVIERKY")]
        [LocalizedDescription("CommandCopyDayReport")]
        CopyDayReport = 62,
        [Command("STAV_ZURNALU")]
        [LocalizedDescription("CommandGetJournalMemoryState")]
        GetJournalMemoryState = 63,
        [Command("EXTERNY_EXPORT_ZURNALU")]
        [LocalizedDescription("CommandExportJournalToExternDevice")]
        ExportJournalToExternDevice = 64,
        [Command("INTERVALOVA_UZAVIERKA")]
        [LocalizedDescription("CommandPrintIntervalReport")]
        PrintIntervalReport = 65,
        [Command("ALARM_POTVRD")]
        [LocalizedDescription("CommandConfirmInspectionRequest")]
        ConfirmInspectionRequest = 66,
        [Command("OTVORENA_ZASUVKA")]
        [LocalizedDescription("CommandIsDrawerOpened")]
        IsDrawerOpened = 67,
        [Command("KONTROLA_TLAC_STAVU")]
        [LocalizedDescription("CommandCheckPrintState")]
        CheckPrintState = 68,
        [Command("KONIEC_KOMUNIKACIE")]
        [LocalizedDescription("CommandDisposeDriver")]
        DisposeDriver = 69,
        [Command("NASTAV_CAS")]
        [LocalizedDescription("CommandSetDateTime")]
        SetDateTime = 70,
        [Command("KOPIA_MESACNEJ_Z_UZAVIERKY")]
        [LocalizedDescription("CommandCopyMonthReport")]
        CopyMonthReport = 71,
        /// <summary>
        /// EET (72) and EKasa (73) close the 50–73 block; the eKasa sending commands follow later,
        /// at 91.
        /// </summary>
        [Command("EET")]
        [LocalizedDescription("CommandEET")]
        EET = 72,
        [Command("EKasa")]
        [LocalizedDescription("CommandEKasa")]
        EKasa = 73,
        /// <summary>
        /// PAY at 80 is the only general payment command; the terminal report, link test and
        /// last-copy commands sit at 101 to 104.
        /// </summary>
        [Command("PAY")]
        [LocalizedDescription("CommandPAY")]
        PAY = 80,
        /// <summary>
        /// Values 91 to 94 group eKasa sending, the count of unsent requests, and the location.
        /// </summary>
        [Command("EKASASEND")]
        [LocalizedDescription("CommandEKasaSend")]
        EkasaSend = 91,
        [Command("EKASAXSEND")]
        [LocalizedDescription("CommandEKasaSendX")]
        EkasaXSend = 92,
        [Command("EKASAOFFCOUNT")]
        [LocalizedDescription("CommandEKasaCountNotSent")]
        EKasaUnprocessedRequests = 93,
        [Command("EKASALOCATION")]
        [LocalizedDescription("CommandEKasaSendX")]
        EkasaLocation = 94,
        [Command("PAY_REPORTSUBTOTAL")]
        [LocalizedDescription("CommandPayDayReportSubTotal")]
        PayDayReportSubTotal = 101,
        [Command("PAY_REPORTTOTAL")]
        [LocalizedDescription("CommandPayDayReportTotal")]
        PayDayReportTotal = 102,
        [Command("PAY_TESTLINK")]
        [LocalizedDescription("CommandPayTestLink")]
        PayLinkTest = 103,
        [Command("PAY_PRINTCOPYLAST")]
        [LocalizedDescription("CommandPayPrintCopyLast")]
        PayPrintCopyLast = 104,
        /// <summary>
        /// ScennerData (120) and ScaleData (130) cover scanner and weight-scale input.
        /// </summary>
        [Command("SCENNER_DATA")]
        [LocalizedDescription("CommandScenner")]
        ScennerData = 120,
        [Command("SCALE_DATA")]
        [LocalizedDescription("CommandScaleWeight")]
        ScaleData = 130,
        /// <summary>
        /// JobCancel holds 901, the highest value, set apart from every other group.
        /// </summary>
        [Command("JOB_CANCEL")]
        [LocalizedDescription("CommandJobCancel")]
        JobCancel = 901,
        /// <summary>
        /// Device controller commands (no token): the HTTP client (006) sends them without waiting
        /// for the answer when the job is async.
        /// </summary>
        DC_BUZZER_ON = 150,
        /// <summary>
        /// The DC_ members also lack a LocalizedDescription, so they have no label key either; they
        /// take 150 to 154.
        /// </summary>
        DC_BUZZER_OFF = 151,
        DC_RELEASEALL = 152,
        DC_POWERON = 153,
        DC_POWEROFF = 154,
    }
}
