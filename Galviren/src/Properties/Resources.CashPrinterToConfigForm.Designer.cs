namespace Galviren.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string CashPrinter_SpeedDesc {
            get {
                return ResourceManager.GetString("CashPrinter_SpeedDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_StateCheckFailed {
            get {
                return ResourceManager.GetString("CashPrinter_StateCheckFailed", resourceCulture);
            }
        }
        
        public static string CashPrinter_StopBits {
            get {
                return ResourceManager.GetString("CashPrinter_StopBits", resourceCulture);
            }
        }
        
        public static string CashPrinter_StuckPaper {
            get {
                return ResourceManager.GetString("CashPrinter_StuckPaper", resourceCulture);
            }
        }
        
        public static string CashPrinter_TCPPort {
            get {
                return ResourceManager.GetString("CashPrinter_TCPPort", resourceCulture);
            }
        }
        
        public static string CashPrinter_TCPPortDesc {
            get {
                return ResourceManager.GetString("CashPrinter_TCPPortDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_TestSuccess {
            get {
                return ResourceManager.GetString("CashPrinter_TestSuccess", resourceCulture);
            }
        }
        
        public static string CashPrinter_UnknownHWProblem {
            get {
                return ResourceManager.GetString("CashPrinter_UnknownHWProblem", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbDriverType {
            get {
                return ResourceManager.GetString("CashPrinter_UsbDriverType", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbDriverTypeDesc {
            get {
                return ResourceManager.GetString("CashPrinter_UsbDriverTypeDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbPID {
            get {
                return ResourceManager.GetString("CashPrinter_UsbPID", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbPIDDesc {
            get {
                return ResourceManager.GetString("CashPrinter_UsbPIDDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbPort {
            get {
                return ResourceManager.GetString("CashPrinter_UsbPort", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbPortDesc {
            get {
                return ResourceManager.GetString("CashPrinter_UsbPortDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbSN {
            get {
                return ResourceManager.GetString("CashPrinter_UsbSN", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbSNDesc {
            get {
                return ResourceManager.GetString("CashPrinter_UsbSNDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbSNValid {
            get {
                return ResourceManager.GetString("CashPrinter_UsbSNValid", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbSNValidDesc {
            get {
                return ResourceManager.GetString("CashPrinter_UsbSNValidDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbVID {
            get {
                return ResourceManager.GetString("CashPrinter_UsbVID", resourceCulture);
            }
        }
        
        public static string CashPrinter_UsbVIDDesc {
            get {
                return ResourceManager.GetString("CashPrinter_UsbVIDDesc", resourceCulture);
            }
        }
        
        public static string CashPrinter_WrongState {
            get {
                return ResourceManager.GetString("CashPrinter_WrongState", resourceCulture);
            }
        }
        
        public static string CashPrinterCommServiceAndroidiMin {
            get {
                return ResourceManager.GetString("CashPrinterCommServiceAndroidiMin", resourceCulture);
            }
        }
        
        public static string CashPrinterCommServiceAndroidNFC {
            get {
                return ResourceManager.GetString("CashPrinterCommServiceAndroidNFC", resourceCulture);
            }
        }
        
        public static string CashPrinterCommServiceAndroidSunmi {
            get {
                return ResourceManager.GetString("CashPrinterCommServiceAndroidSunmi", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidBLE {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidBLE", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidBT {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidBT", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidDisplayPre {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidDisplayPre", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidDisplayPreDesc {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidDisplayPreDesc", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidService {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidService", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidServicesIMINPrinter {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidServicesIMINPrinter", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidServicesNeptune {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidServicesNeptune", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidServicesNone {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidServicesNone", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidServicesSunmiPrinter {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidServicesSunmiPrinter", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidServicesSunmiPrinterDisplay {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidServicesSunmiPrinterDisplay", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeAndroidUSB {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeAndroidUSB", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeExternDevice {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeExternDevice", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeRS232 {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeRS232", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeTCPIP {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeTCPIP", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeToFile {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeToFile", resourceCulture);
            }
        }
        
        public static string CashPrinterCommTypeWindowsPrinter {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeWindowsPrinter", resourceCulture);
            }
        }
        
        public static string CashPrinterFontColorAndroidBlue {
            get {
                return ResourceManager.GetString("CashPrinterFontColorAndroidBlue", resourceCulture);
            }
        }
        
        public static string CashPrinterFontColorAndroidGreen {
            get {
                return ResourceManager.GetString("CashPrinterFontColorAndroidGreen", resourceCulture);
            }
        }
        
        public static string CashPrinterFontColorAndroidRed {
            get {
                return ResourceManager.GetString("CashPrinterFontColorAndroidRed", resourceCulture);
            }
        }
        
        public static string CashPrinterFontColorAndroidYellow {
            get {
                return ResourceManager.GetString("CashPrinterFontColorAndroidYellow", resourceCulture);
            }
        }
        
        public static string CashPrinterLogoPositionBottom {
            get {
                return ResourceManager.GetString("CashPrinterLogoPositionBottom", resourceCulture);
            }
        }
        
        public static string CashPrinterLogoPositionNone {
            get {
                return ResourceManager.GetString("CashPrinterLogoPositionNone", resourceCulture);
            }
        }
        
        public static string CashPrinterLogoPositionTop {
            get {
                return ResourceManager.GetString("CashPrinterLogoPositionTop", resourceCulture);
            }
        }
        
        public static string CashPrinterTypeNone {
            get {
                return ResourceManager.GetString("CashPrinterTypeNone", resourceCulture);
            }
        }
        
        public static string CashPrinterTypeNoSet {
            get {
                return ResourceManager.GetString("CashPrinterTypeNoSet", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string CloseSettingsDesc {
            get {
                return ResourceManager.GetString("CloseSettingsDesc", resourceCulture);
            }
        }
        
        public static string CloudTest_Block {
            get {
                return ResourceManager.GetString("CloudTest_Block", resourceCulture);
            }
        }
        
        public static string CloudTest_Deactive {
            get {
                return ResourceManager.GetString("CloudTest_Deactive", resourceCulture);
            }
        }
        
        public static string CloudTest_NotFound {
            get {
                return ResourceManager.GetString("CloudTest_NotFound", resourceCulture);
            }
        }
        
        public static string CloudTest_Offline {
            get {
                return ResourceManager.GetString("CloudTest_Offline", resourceCulture);
            }
        }
        
        public static string CloudTest_Online {
            get {
                return ResourceManager.GetString("CloudTest_Online", resourceCulture);
            }
        }
        
        public static string CloudTestSucessful {
            get {
                return ResourceManager.GetString("CloudTestSucessful", resourceCulture);
            }
        }
        
        public static string CloudValidationInProgress {
            get {
                return ResourceManager.GetString("CloudValidationInProgress", resourceCulture);
            }
        }
        
        public static string CloudValidationStarted {
            get {
                return ResourceManager.GetString("CloudValidationStarted", resourceCulture);
            }
        }
        
        public static string CloudValidationSuccess {
            get {
                return ResourceManager.GetString("CloudValidationSuccess", resourceCulture);
            }
        }
        
        public static string CloudValidationTimeout {
            get {
                return ResourceManager.GetString("CloudValidationTimeout", resourceCulture);
            }
        }
        
        public static string CodePageNotSupported {
            get {
                return ResourceManager.GetString("CodePageNotSupported", resourceCulture);
            }
        }
        
        public static string CodePageTypeCustom {
            get {
                return ResourceManager.GetString("CodePageTypeCustom", resourceCulture);
            }
        }
        
        public static string CommandAppExit {
            get {
                return ResourceManager.GetString("CommandAppExit", resourceCulture);
            }
        }
        
        public static string CommandAppMax {
            get {
                return ResourceManager.GetString("CommandAppMax", resourceCulture);
            }
        }
        
        public static string CommandAppMin {
            get {
                return ResourceManager.GetString("CommandAppMin", resourceCulture);
            }
        }
        
        public static string CommandCashIn {
            get {
                return ResourceManager.GetString("CommandCashIn", resourceCulture);
            }
        }
        
        public static string CommandCashOut {
            get {
                return ResourceManager.GetString("CommandCashOut", resourceCulture);
            }
        }
        
        public static string CommandCheckPrintState {
            get {
                return ResourceManager.GetString("CommandCheckPrintState", resourceCulture);
            }
        }
        
        public static string CommandCheckState {
            get {
                return ResourceManager.GetString("CommandCheckState", resourceCulture);
            }
        }
        
        public static string CommandCheckState2 {
            get {
                return ResourceManager.GetString("CommandCheckState2", resourceCulture);
            }
        }
        
        public static string CommandClearJournal {
            get {
                return ResourceManager.GetString("CommandClearJournal", resourceCulture);
            }
        }
        
        public static string CommandConfirmInspectionRequest {
            get {
                return ResourceManager.GetString("CommandConfirmInspectionRequest", resourceCulture);
            }
        }
        
        public static string CommandCopyDayReport {
            get {
                return ResourceManager.GetString("CommandCopyDayReport", resourceCulture);
            }
        }
        
        public static string CommandCopyMonthReport {
            get {
                return ResourceManager.GetString("CommandCopyMonthReport", resourceCulture);
            }
        }
        
        public static string CommandDayReport {
            get {
                return ResourceManager.GetString("CommandDayReport", resourceCulture);
            }
        }
        
        public static string CommandDisplayBill {
            get {
                return ResourceManager.GetString("CommandDisplayBill", resourceCulture);
            }
        }
        
        public static string CommandDisplayClear {
            get {
                return ResourceManager.GetString("CommandDisplayClear", resourceCulture);
            }
        }
        
        public static string CommandDisplayHtml {
            get {
                return ResourceManager.GetString("CommandDisplayHtml", resourceCulture);
            }
        }
        
        public static string CommandDisplayRunDemo {
            get {
                return ResourceManager.GetString("CommandDisplayRunDemo", resourceCulture);
            }
        }
        
        public static string CommandDisplaySaleItem {
            get {
                return ResourceManager.GetString("CommandDisplaySaleItem", resourceCulture);
            }
        }
        
        public static string CommandDisplayShowText {
            get {
                return ResourceManager.GetString("CommandDisplayShowText", resourceCulture);
            }
        }
        
        public static string CommandDisplayTotal {
            get {
                return ResourceManager.GetString("CommandDisplayTotal", resourceCulture);
            }
        }
        
        public static string CommandDisposeDriver {
            get {
                return ResourceManager.GetString("CommandDisposeDriver", resourceCulture);
            }
        }
        
        public static string CommandEET {
            get {
                return ResourceManager.GetString("CommandEET", resourceCulture);
            }
        }
        
        public static string CommandEKasa {
            get {
                return ResourceManager.GetString("CommandEKasa", resourceCulture);
            }
        }
        
        public static string CommandEKasaCountNotSent {
            get {
                return ResourceManager.GetString("CommandEKasaCountNotSent", resourceCulture);
            }
        }
        
        public static string CommandEKasaSend {
            get {
                return ResourceManager.GetString("CommandEKasaSend", resourceCulture);
            }
        }
        
        public static string CommandEKasaSendX {
            get {
                return ResourceManager.GetString("CommandEKasaSendX", resourceCulture);
            }
        }
        
        public static string CommandExportJournalToExternDevice {
            get {
                return ResourceManager.GetString("CommandExportJournalToExternDevice", resourceCulture);
            }
        }
        
        public static string CommandFormatIncorrect {
            get {
                return ResourceManager.GetString("CommandFormatIncorrect", resourceCulture);
            }
        }
        
        public static string CommandGetJournalMemoryState {
            get {
                return ResourceManager.GetString("CommandGetJournalMemoryState", resourceCulture);
            }
        }
        
        public static string CommandGetLastBillNo {
            get {
                return ResourceManager.GetString("CommandGetLastBillNo", resourceCulture);
            }
        }
        
        public static string CommandGetVersion {
            get {
                return ResourceManager.GetString("CommandGetVersion", resourceCulture);
            }
        }
        
        public static string CommandInProgress {
            get {
                return ResourceManager.GetString("CommandInProgress", resourceCulture);
            }
        }
        
        public static string CommandInProgressPleaseWait {
            get {
                return ResourceManager.GetString("CommandInProgressPleaseWait", resourceCulture);
            }
        }
        
        public static string CommandInProgressWithWaiting {
            get {
                return ResourceManager.GetString("CommandInProgressWithWaiting", resourceCulture);
            }
        }
        
        public static string CommandIsDrawerOpened {
            get {
                return ResourceManager.GetString("CommandIsDrawerOpened", resourceCulture);
            }
        }
        
        public static string CommandLoadJournal {
            get {
                return ResourceManager.GetString("CommandLoadJournal", resourceCulture);
            }
        }
        
        public static string CommandMonthReport {
            get {
                return ResourceManager.GetString("CommandMonthReport", resourceCulture);
            }
        }
        
        public static string CommandOpenDrawer {
            get {
                return ResourceManager.GetString("CommandOpenDrawer", resourceCulture);
            }
        }
        
        public static string CommandPAY {
            get {
                return ResourceManager.GetString("CommandPAY", resourceCulture);
            }
        }
        
        public static string CommandPayDayReportSubTotal {
            get {
                return ResourceManager.GetString("CommandPayDayReportSubTotal", resourceCulture);
            }
        }
        
        public static string CommandPayDayReportTotal {
            get {
                return ResourceManager.GetString("CommandPayDayReportTotal", resourceCulture);
            }
        }
        
        public static string CommandPayPrintCopyLast {
            get {
                return ResourceManager.GetString("CommandPayPrintCopyLast", resourceCulture);
            }
        }
        
        public static string CommandPayTestLink {
            get {
                return ResourceManager.GetString("CommandPayTestLink", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyBill {
            get {
                return ResourceManager.GetString("CommandPrintCopyBill", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyBillDone {
            get {
                return ResourceManager.GetString("CommandPrintCopyBillDone", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyBillNotSupported {
            get {
                return ResourceManager.GetString("CommandPrintCopyBillNotSupported", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyBillStarted {
            get {
                return ResourceManager.GetString("CommandPrintCopyBillStarted", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyDocument {
            get {
                return ResourceManager.GetString("CommandPrintCopyDocument", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyDocumentArgumentFormatError {
            get {
                return ResourceManager.GetString("CommandPrintCopyDocumentArgumentFormatError", resourceCulture);
            }
        }
        
        public static string CommandPrintCopyDocumentFormatError {
            get {
                return ResourceManager.GetString("CommandPrintCopyDocumentFormatError", resourceCulture);
            }
        }
        
        public static string CommandPrintIntervalReport {
            get {
                return ResourceManager.GetString("CommandPrintIntervalReport", resourceCulture);
            }
        }
        
        public static string CommandRunJournalApp {
            get {
                return ResourceManager.GetString("CommandRunJournalApp", resourceCulture);
            }
        }
        
        public static string CommandSale {
            get {
                return ResourceManager.GetString("CommandSale", resourceCulture);
            }
        }
        
        public static string CommandScaleWeight {
            get {
                return ResourceManager.GetString("CommandScaleWeight", resourceCulture);
            }
        }
        
        public static string CommandScenner {
            get {
                return ResourceManager.GetString("CommandScenner", resourceCulture);
            }
        }
        
        public static string CommandServerStart {
            get {
                return ResourceManager.GetString("CommandServerStart", resourceCulture);
            }
        }
        
        public static string CommandServerStop {
            get {
                return ResourceManager.GetString("CommandServerStop", resourceCulture);
            }
        }
        
        public static string CommandSetDateTime {
            get {
                return ResourceManager.GetString("CommandSetDateTime", resourceCulture);
            }
        }
        
        public static string CommandXReport {
            get {
                return ResourceManager.GetString("CommandXReport", resourceCulture);
            }
        }
        
        public static string CommandXReportNotSupported {
            get {
                return ResourceManager.GetString("CommandXReportNotSupported", resourceCulture);
            }
        }
        
        public static string CommunicationParityEven {
            get {
                return ResourceManager.GetString("CommunicationParityEven", resourceCulture);
            }
        }
        
        public static string CommunicationParityMark {
            get {
                return ResourceManager.GetString("CommunicationParityMark", resourceCulture);
            }
        }
        
        public static string CommunicationParityNone {
            get {
                return ResourceManager.GetString("CommunicationParityNone", resourceCulture);
            }
        }
        
        public static string CommunicationParityOdd {
            get {
                return ResourceManager.GetString("CommunicationParityOdd", resourceCulture);
            }
        }
        
        public static string CommunicationParitySpace {
            get {
                return ResourceManager.GetString("CommunicationParitySpace", resourceCulture);
            }
        }
        
        public static string ConfigFileBroken {
            get {
                return ResourceManager.GetString("ConfigFileBroken", resourceCulture);
            }
        }
        
        public static string ConfigForm_AdminPasswordDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AdminPasswordDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowAppDataPathChangeEmbedded {
            get {
                return ResourceManager.GetString("ConfigForm_AllowAppDataPathChangeEmbedded", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowAppDataPathChangeEmbeddedDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowAppDataPathChangeEmbeddedDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowChangeAppFolderPath {
            get {
                return ResourceManager.GetString("ConfigForm_AllowChangeAppFolderPath", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowChangeAppFolderPathDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowChangeAppFolderPathDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowNegativeItem {
            get {
                return ResourceManager.GetString("ConfigForm_AllowNegativeItem", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowNegativeItemDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowNegativeItemDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowReports {
            get {
                return ResourceManager.GetString("ConfigForm_AllowReports", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowReportsDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowReportsDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowUserFunctions {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserFunctions", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowUserFunctionsDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserFunctionsDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowUserTestSale {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserTestSale", resourceCulture);
            }
        }
        
        public static string ConfigForm_AllowUserTestSaleDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserTestSaleDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AppDataFolder {
            get {
                return ResourceManager.GetString("ConfigForm_AppDataFolder", resourceCulture);
            }
        }
        
        public static string ConfigForm_AutomaticPortControl {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControl", resourceCulture);
            }
        }
        
        public static string ConfigForm_AutomaticPortControlDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControlDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_AutomaticPortControlEmbedded {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControlEmbedded", resourceCulture);
            }
        }
        
        public static string ConfigForm_AutomaticPortControlEmbeddedDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControlEmbeddedDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_BalloonActive {
            get {
                return ResourceManager.GetString("ConfigForm_BalloonActive", resourceCulture);
            }
        }
        
        public static string ConfigForm_ChangeAdminPassword {
            get {
                return ResourceManager.GetString("ConfigForm_ChangeAdminPassword", resourceCulture);
            }
        }
        
        public static string ConfigForm_ChangeUserPassword {
            get {
                return ResourceManager.GetString("ConfigForm_ChangeUserPassword", resourceCulture);
            }
        }
        
        public static string ConfigForm_ClientKey {
            get {
                return ResourceManager.GetString("ConfigForm_ClientKey", resourceCulture);
            }
        }
        
        public static string ConfigForm_ClientKeyDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ClientKeyDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloseQuestion {
            get {
                return ResourceManager.GetString("ConfigForm_CloseQuestion", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudDestinationGroup {
            get {
                return ResourceManager.GetString("ConfigForm_CloudDestinationGroup", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudDestinationGroupDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudDestinationGroupDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudReconectInterval {
            get {
                return ResourceManager.GetString("ConfigForm_CloudReconectInterval", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudReconectIntervalDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudReconectIntervalDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudRegistration {
            get {
                return ResourceManager.GetString("ConfigForm_CloudRegistration", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudRegistrationDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudRegistrationDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudServer {
            get {
                return ResourceManager.GetString("ConfigForm_CloudServer", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudServerDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudServerDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudTestConnection {
            get {
                return ResourceManager.GetString("ConfigForm_CloudTestConnection", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudTestConnectionDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudTestConnectionDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_CloudURL {
            get {
                return ResourceManager.GetString("ConfigForm_CloudURL", resourceCulture);
            }
        }
        
        public static string ConfigForm_ConfigFileFullNameDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ConfigFileFullNameDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_DirNotExist {
            get {
                return ResourceManager.GetString("ConfigForm_DirNotExist", resourceCulture);
            }
        }
        
        public static string ConfigForm_FailedDir {
            get {
                return ResourceManager.GetString("ConfigForm_FailedDir", resourceCulture);
            }
        }
        
        public static string ConfigForm_FailedDirDesc {
            get {
                return ResourceManager.GetString("ConfigForm_FailedDirDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_FailedDirEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_FailedDirEmpty", resourceCulture);
            }
        }
        
        public static string ConfigForm_HttpServerEnabled {
            get {
                return ResourceManager.GetString("ConfigForm_HttpServerEnabled", resourceCulture);
            }
        }
        
        public static string ConfigForm_IntervalWatcher {
            get {
                return ResourceManager.GetString("ConfigForm_IntervalWatcher", resourceCulture);
            }
        }
        
        public static string ConfigForm_IntervalWatcherDesc {
            get {
                return ResourceManager.GetString("ConfigForm_IntervalWatcherDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_KeepSerialPortOpen {
            get {
                return ResourceManager.GetString("ConfigForm_KeepSerialPortOpen", resourceCulture);
            }
        }
        
        public static string ConfigForm_KeepSerialPortOpenDesc {
            get {
                return ResourceManager.GetString("ConfigForm_KeepSerialPortOpenDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_NotifyIcon {
            get {
                return ResourceManager.GetString("ConfigForm_NotifyIcon", resourceCulture);
            }
        }
        
        public static string ConfigForm_OpenDataAndLogsDir {
            get {
                return ResourceManager.GetString("ConfigForm_OpenDataAndLogsDir", resourceCulture);
            }
        }
        
        public static string ConfigForm_OpenDrawerBeforeSaleEmbedded {
            get {
                return ResourceManager.GetString("ConfigForm_OpenDrawerBeforeSaleEmbedded", resourceCulture);
            }
        }
        
        public static string ConfigForm_OpenDrawerBeforeSaleEmbeddedDesc {
            get {
                return ResourceManager.GetString("ConfigForm_OpenDrawerBeforeSaleEmbeddedDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_OpenWorkingFolder {
            get {
                return ResourceManager.GetString("ConfigForm_OpenWorkingFolder", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomAccessTokenEmpy {
            get {
                return ResourceManager.GetString("ConfigForm_PomAccessTokenEmpy", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomKod {
            get {
                return ResourceManager.GetString("ConfigForm_PomKod", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomKodDesc {
            get {
                return ResourceManager.GetString("ConfigForm_PomKodDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomServer {
            get {
                return ResourceManager.GetString("ConfigForm_PomServer", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomURL {
            get {
                return ResourceManager.GetString("ConfigForm_PomURL", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomURLDesc {
            get {
                return ResourceManager.GetString("ConfigForm_PomURLDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_PomURLEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_PomURLEmpty", resourceCulture);
            }
        }
        
        public static string ConfigForm_POSServerIP {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerIP", resourceCulture);
            }
        }
        
        public static string ConfigForm_POSServerIPDesc {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerIPDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_POSServerPort {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerPort", resourceCulture);
            }
        }
        
        public static string ConfigForm_POSServerPortDesc {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerPortDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_PrintCopyLastBillAuto {
            get {
                return ResourceManager.GetString("ConfigForm_PrintCopyLastBillAuto", resourceCulture);
            }
        }
        
        public static string ConfigForm_PublishLANHttpServer {
            get {
                return ResourceManager.GetString("ConfigForm_PublishLANHttpServer", resourceCulture);
            }
        }
        
        public static string ConfigForm_RegisterPlease {
            get {
                return ResourceManager.GetString("ConfigForm_RegisterPlease", resourceCulture);
            }
        }
        
        public static string ConfigForm_RemoveDeviceQuestion {
            get {
                return ResourceManager.GetString("ConfigForm_RemoveDeviceQuestion", resourceCulture);
            }
        }
        
        public static string ConfigForm_RepeatCount {
            get {
                return ResourceManager.GetString("ConfigForm_RepeatCount", resourceCulture);
            }
        }
        
        public static string ConfigForm_RepeatTimeout {
            get {
                return ResourceManager.GetString("ConfigForm_RepeatTimeout", resourceCulture);
            }
        }
        
        public static string ConfigForm_RepeatTimeoutDesc {
            get {
                return ResourceManager.GetString("ConfigForm_RepeatTimeoutDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_SameDir {
            get {
                return ResourceManager.GetString("ConfigForm_SameDir", resourceCulture);
            }
        }
        
        public static string ConfigForm_SearchLocalServers {
            get {
                return ResourceManager.GetString("ConfigForm_SearchLocalServers", resourceCulture);
            }
        }
    }
}
