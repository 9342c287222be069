namespace Galviren.Properties {
    public partial class Resources {

        public static string ConfigForm_ServerLog {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLog", resourceCulture);
            }
        }
        
        public static string ConfigForm_ServerLogAll {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogAll", resourceCulture);
            }
        }
        
        public static string ConfigForm_ServerLogAllDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogAllDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_ServerLogBills {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogBills", resourceCulture);
            }
        }
        
        public static string ConfigForm_ServerLogBillsDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogBillsDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_SpecBillTypeDesc {
            get {
                return ResourceManager.GetString("ConfigForm_SpecBillTypeDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_SuccessDir {
            get {
                return ResourceManager.GetString("ConfigForm_SuccessDir", resourceCulture);
            }
        }
        
        public static string ConfigForm_SuccessDirDesc {
            get {
                return ResourceManager.GetString("ConfigForm_SuccessDirDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_SuccessDirEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_SuccessDirEmpty", resourceCulture);
            }
        }
        
        public static string ConfigForm_UseHttps {
            get {
                return ResourceManager.GetString("ConfigForm_UseHttps", resourceCulture);
            }
        }
        
        public static string ConfigForm_UserPasswordDesc {
            get {
                return ResourceManager.GetString("ConfigForm_UserPasswordDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_WorkingDir {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDir", resourceCulture);
            }
        }
        
        public static string ConfigForm_WorkingDirCheckInterval {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDirCheckInterval", resourceCulture);
            }
        }
        
        public static string ConfigForm_WorkingDirDesc {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDirDesc", resourceCulture);
            }
        }
        
        public static string ConfigForm_WorkingDirEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDirEmpty", resourceCulture);
            }
        }
        
        public static string ConfigIssueNoDevice {
            get {
                return ResourceManager.GetString("ConfigIssueNoDevice", resourceCulture);
            }
        }
        
        public static string ConfigIssueNoDeviceWithCode {
            get {
                return ResourceManager.GetString("ConfigIssueNoDeviceWithCode", resourceCulture);
            }
        }
        
        public static string ConfigurationCorrupted {
            get {
                return ResourceManager.GetString("ConfigurationCorrupted", resourceCulture);
            }
        }
        
        public static string CreateBillProgressText {
            get {
                return ResourceManager.GetString("CreateBillProgressText", resourceCulture);
            }
        }
        
        public static string CreateCheckStateFile {
            get {
                return ResourceManager.GetString("CreateCheckStateFile", resourceCulture);
            }
        }
        
        public static string CreateWithReadAccessError {
            get {
                return ResourceManager.GetString("CreateWithReadAccessError", resourceCulture);
            }
        }
        
        public static string CreatingDeviceInstance {
            get {
                return ResourceManager.GetString("CreatingDeviceInstance", resourceCulture);
            }
        }
        
        public static string CreatingDeviceInstanceFailed {
            get {
                return ResourceManager.GetString("CreatingDeviceInstanceFailed", resourceCulture);
            }
        }
        
        public static string CreatingDevices {
            get {
                return ResourceManager.GetString("CreatingDevices", resourceCulture);
            }
        }
        
        public static string CurrencyCode {
            get {
                return ResourceManager.GetString("CurrencyCode", resourceCulture);
            }
        }
        
        public static string DateTimeSet {
            get {
                return ResourceManager.GetString("DateTimeSet", resourceCulture);
            }
        }
        
        public static string DayReportCopyPrinted {
            get {
                return ResourceManager.GetString("DayReportCopyPrinted", resourceCulture);
            }
        }
        
        public static string DayReportNotPrinted {
            get {
                return ResourceManager.GetString("DayReportNotPrinted", resourceCulture);
            }
        }
        
        public static string DayReportNotSupported {
            get {
                return ResourceManager.GetString("DayReportNotSupported", resourceCulture);
            }
        }
        
        public static string DayReportPrinted {
            get {
                return ResourceManager.GetString("DayReportPrinted", resourceCulture);
            }
        }
        
        public static string DayReportQuestion {
            get {
                return ResourceManager.GetString("DayReportQuestion", resourceCulture);
            }
        }
        
        public static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        public static string DeviceAlarmConfirmed {
            get {
                return ResourceManager.GetString("DeviceAlarmConfirmed", resourceCulture);
            }
        }
        
        public static string DeviceCantCreateError {
            get {
                return ResourceManager.GetString("DeviceCantCreateError", resourceCulture);
            }
        }
        
        public static string DeviceControl_Active {
            get {
                return ResourceManager.GetString("DeviceControl_Active", resourceCulture);
            }
        }
        
        public static string DeviceControl_DeviceCode {
            get {
                return ResourceManager.GetString("DeviceControl_DeviceCode", resourceCulture);
            }
        }
        
        public static string DeviceControl_DeviceCodeDesc {
            get {
                return ResourceManager.GetString("DeviceControl_DeviceCodeDesc", resourceCulture);
            }
        }
        
        public static string DeviceControl_Type {
            get {
                return ResourceManager.GetString("DeviceControl_Type", resourceCulture);
            }
        }
        
        public static string DeviceHasBeenConnected {
            get {
                return ResourceManager.GetString("DeviceHasBeenConnected", resourceCulture);
            }
        }
        
        public static string DeviceHasBeenDisconnected {
            get {
                return ResourceManager.GetString("DeviceHasBeenDisconnected", resourceCulture);
            }
        }
        
        public static string DeviceHasBeenDisconnectedDesc {
            get {
                return ResourceManager.GetString("DeviceHasBeenDisconnectedDesc", resourceCulture);
            }
        }
        
        public static string DeviceInitializationFailed {
            get {
                return ResourceManager.GetString("DeviceInitializationFailed", resourceCulture);
            }
        }
        
        public static string DeviceIsConnected {
            get {
                return ResourceManager.GetString("DeviceIsConnected", resourceCulture);
            }
        }
        
        public static string DeviceIsConnectedDesc {
            get {
                return ResourceManager.GetString("DeviceIsConnectedDesc", resourceCulture);
            }
        }
        
        public static string DeviceIsDisconnectedDesc {
            get {
                return ResourceManager.GetString("DeviceIsDisconnectedDesc", resourceCulture);
            }
        }
        
        public static string DeviceNotInitiated {
            get {
                return ResourceManager.GetString("DeviceNotInitiated", resourceCulture);
            }
        }
        
        public static string DeviceNotSupportFunction {
            get {
                return ResourceManager.GetString("DeviceNotSupportFunction", resourceCulture);
            }
        }
        
        public static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        
        public static string DeviceSettings {
            get {
                return ResourceManager.GetString("DeviceSettings", resourceCulture);
            }
        }
        
        public static string DeviceStateSalePaused {
            get {
                return ResourceManager.GetString("DeviceStateSalePaused", resourceCulture);
            }
        }
        
        public static string DeviceStateTestFailed {
            get {
                return ResourceManager.GetString("DeviceStateTestFailed", resourceCulture);
            }
        }
        
        public static string DeviceStateTestFailedWithMessage {
            get {
                return ResourceManager.GetString("DeviceStateTestFailedWithMessage", resourceCulture);
            }
        }
        
        public static string DeviceStateTestOk {
            get {
                return ResourceManager.GetString("DeviceStateTestOk", resourceCulture);
            }
        }
        
        public static string DeviceStateTestOkButSale {
            get {
                return ResourceManager.GetString("DeviceStateTestOkButSale", resourceCulture);
            }
        }
        
        public static string DeviceStateTestTimeout {
            get {
                return ResourceManager.GetString("DeviceStateTestTimeout", resourceCulture);
            }
        }
        
        public static string DeviceTestPortClosed {
            get {
                return ResourceManager.GetString("DeviceTestPortClosed", resourceCulture);
            }
        }
        
        public static string DeviceTypeCashPrinter {
            get {
                return ResourceManager.GetString("DeviceTypeCashPrinter", resourceCulture);
            }
        }
        
        public static string DeviceTypeDisplay {
            get {
                return ResourceManager.GetString("DeviceTypeDisplay", resourceCulture);
            }
        }
        
        public static string DeviceTypeFiskalPROTerminal {
            get {
                return ResourceManager.GetString("DeviceTypeFiskalPROTerminal", resourceCulture);
            }
        }
        
        public static string DeviceTypeNotSelected {
            get {
                return ResourceManager.GetString("DeviceTypeNotSelected", resourceCulture);
            }
        }
        
        public static string DeviceWithCode {
            get {
                return ResourceManager.GetString("DeviceWithCode", resourceCulture);
            }
        }
        
        public static string DiscountOnBill {
            get {
                return ResourceManager.GetString("DiscountOnBill", resourceCulture);
            }
        }
        
        public static string Display_AdvancedCategory {
            get {
                return ResourceManager.GetString("Display_AdvancedCategory", resourceCulture);
            }
        }
        
        public static string Display_AdvancedSettings {
            get {
                return ResourceManager.GetString("Display_AdvancedSettings", resourceCulture);
            }
        }
        
        public static string Display_AdvancedSettingsDesc {
            get {
                return ResourceManager.GetString("Display_AdvancedSettingsDesc", resourceCulture);
            }
        }
        
        public static string Display_BasicCategory {
            get {
                return ResourceManager.GetString("Display_BasicCategory", resourceCulture);
            }
        }
        
        public static string Display_BillCategory {
            get {
                return ResourceManager.GetString("Display_BillCategory", resourceCulture);
            }
        }
        
        public static string Display_Brightness {
            get {
                return ResourceManager.GetString("Display_Brightness", resourceCulture);
            }
        }
        
        public static string Display_BrightnessDesc {
            get {
                return ResourceManager.GetString("Display_BrightnessDesc", resourceCulture);
            }
        }
        
        public static string Display_ChangeDemoText {
            get {
                return ResourceManager.GetString("Display_ChangeDemoText", resourceCulture);
            }
        }
        
        public static string Display_DataBits {
            get {
                return ResourceManager.GetString("Display_DataBits", resourceCulture);
            }
        }
        
        public static string Display_DefaultDemoTextLine1 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine1", resourceCulture);
            }
        }
        
        public static string Display_DefaultDemoTextLine2 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine2", resourceCulture);
            }
        }
        
        public static string Display_DefaultDemoTextLine3 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine3", resourceCulture);
            }
        }
        
        public static string Display_DefaultDemoTextLine4 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine4", resourceCulture);
            }
        }
        
        public static string Display_DefaultDemoTextLine5 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine5", resourceCulture);
            }
        }
        
        public static string Display_DefaultDemoTextLine6 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine6", resourceCulture);
            }
        }
        
        public static string Display_DefaultShortDemoTextLine1 {
            get {
                return ResourceManager.GetString("Display_DefaultShortDemoTextLine1", resourceCulture);
            }
        }
        
        public static string Display_DefaultShortDemoTextLine2 {
            get {
                return ResourceManager.GetString("Display_DefaultShortDemoTextLine2", resourceCulture);
            }
        }
        
        public static string Display_DemoTextLayer {
            get {
                return ResourceManager.GetString("Display_DemoTextLayer", resourceCulture);
            }
        }
        
        public static string Display_DemoTextSetup {
            get {
                return ResourceManager.GetString("Display_DemoTextSetup", resourceCulture);
            }
        }
        
        public static string Display_DemoTextSetupDesc {
            get {
                return ResourceManager.GetString("Display_DemoTextSetupDesc", resourceCulture);
            }
        }
        
        public static string Display_DemotTextLine1 {
            get {
                return ResourceManager.GetString("Display_DemotTextLine1", resourceCulture);
            }
        }
        
        public static string Display_DemotTextLine1Desc {
            get {
                return ResourceManager.GetString("Display_DemotTextLine1Desc", resourceCulture);
            }
        }
        
        public static string Display_DemotTextLine2 {
            get {
                return ResourceManager.GetString("Display_DemotTextLine2", resourceCulture);
            }
        }
        
        public static string Display_DemotTextLine2Desc {
            get {
                return ResourceManager.GetString("Display_DemotTextLine2Desc", resourceCulture);
            }
        }
        
        public static string Display_DisplayCategory {
            get {
                return ResourceManager.GetString("Display_DisplayCategory", resourceCulture);
            }
        }
        
        public static string Display_DisplayMode {
            get {
                return ResourceManager.GetString("Display_DisplayMode", resourceCulture);
            }
        }
        
        public static string Display_Layer1 {
            get {
                return ResourceManager.GetString("Display_Layer1", resourceCulture);
            }
        }
        
        public static string Display_Layer12 {
            get {
                return ResourceManager.GetString("Display_Layer12", resourceCulture);
            }
        }
        
        public static string Display_Layer123 {
            get {
                return ResourceManager.GetString("Display_Layer123", resourceCulture);
            }
        }
        
        public static string Display_Layer13 {
            get {
                return ResourceManager.GetString("Display_Layer13", resourceCulture);
            }
        }
        
        public static string Display_Layer2 {
            get {
                return ResourceManager.GetString("Display_Layer2", resourceCulture);
            }
        }
        
        public static string Display_Layer23 {
            get {
                return ResourceManager.GetString("Display_Layer23", resourceCulture);
            }
        }
        
        public static string Display_Layer3 {
            get {
                return ResourceManager.GetString("Display_Layer3", resourceCulture);
            }
        }
        
        public static string Display_Parity {
            get {
                return ResourceManager.GetString("Display_Parity", resourceCulture);
            }
        }
        
        public static string Display_Port {
            get {
                return ResourceManager.GetString("Display_Port", resourceCulture);
            }
        }
        
        public static string Display_PortDesc {
            get {
                return ResourceManager.GetString("Display_PortDesc", resourceCulture);
            }
        }
        
        public static string Display_Speed {
            get {
                return ResourceManager.GetString("Display_Speed", resourceCulture);
            }
        }
        
        public static string Display_StopBits {
            get {
                return ResourceManager.GetString("Display_StopBits", resourceCulture);
            }
        }
        
        public static string Display_TestCommunicationText {
            get {
                return ResourceManager.GetString("Display_TestCommunicationText", resourceCulture);
            }
        }
        
        public static string Display_TestSuccess {
            get {
                return ResourceManager.GetString("Display_TestSuccess", resourceCulture);
            }
        }
        
        public static string Display_TextMode1 {
            get {
                return ResourceManager.GetString("Display_TextMode1", resourceCulture);
            }
        }
        
        public static string Display_TextMode12 {
            get {
                return ResourceManager.GetString("Display_TextMode12", resourceCulture);
            }
        }
        
        public static string Display_TextMode2 {
            get {
                return ResourceManager.GetString("Display_TextMode2", resourceCulture);
            }
        }
        
        public static string Display_Type {
            get {
                return ResourceManager.GetString("Display_Type", resourceCulture);
            }
        }
        
        public static string Display_TypeDesc {
            get {
                return ResourceManager.GetString("Display_TypeDesc", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorClose {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorClose", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorCloseQuestion {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorCloseQuestion", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorDisplayType {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorDisplayType", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorSaveButton {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorSaveButton", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorSaveButtonDesc {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorSaveButtonDesc", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorSentToDisplay {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorSentToDisplay", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorShowText {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorShowText", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorText1 {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorText1", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorText2 {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorText2", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorText3 {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorText3", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorTextDisplaySetup {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextDisplaySetup", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorTexts {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTexts", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorTextsSaved {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextsSaved", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorTextsSetup {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextsSetup", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorTextsTitle {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextsTitle", resourceCulture);
            }
        }
        
        public static string Display_VFDDemoTextEditorTitle {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTitle", resourceCulture);
            }
        }
        
        public static string DisplayTextInProgress {
            get {
                return ResourceManager.GetString("DisplayTextInProgress", resourceCulture);
            }
        }
        
        public static string DPH {
            get {
                return ResourceManager.GetString("DPH", resourceCulture);
            }
        }
        
        public static string DPHDesc {
            get {
                return ResourceManager.GetString("DPHDesc", resourceCulture);
            }
        }
        
        public static string DPHIsMissing {
            get {
                return ResourceManager.GetString("DPHIsMissing", resourceCulture);
            }
        }
        
        public static string DPHReadingInProgress {
            get {
                return ResourceManager.GetString("DPHReadingInProgress", resourceCulture);
            }
        }
        
        public static string DPTReadingInProgress {
            get {
                return ResourceManager.GetString("DPTReadingInProgress", resourceCulture);
            }
        }
        
        public static string DPTSendingInProgress {
            get {
                return ResourceManager.GetString("DPTSendingInProgress", resourceCulture);
            }
        }
        
        public static string DrawerConnectorExternalDevice {
            get {
                return ResourceManager.GetString("DrawerConnectorExternalDevice", resourceCulture);
            }
        }
        
        public static string DrawerConnectorTypeNone {
            get {
                return ResourceManager.GetString("DrawerConnectorTypeNone", resourceCulture);
            }
        }
        
        public static string DrawerConnectorTypePin42 {
            get {
                return ResourceManager.GetString("DrawerConnectorTypePin42", resourceCulture);
            }
        }
        
        public static string DrawerConnectorTypePin45 {
            get {
                return ResourceManager.GetString("DrawerConnectorTypePin45", resourceCulture);
            }
        }
        
        public static string DrawerConnectorTypePin47 {
            get {
                return ResourceManager.GetString("DrawerConnectorTypePin47", resourceCulture);
            }
        }
        
        public static string DrawerTypeBT100U {
            get {
                return ResourceManager.GetString("DrawerTypeBT100U", resourceCulture);
            }
        }
        
        public static string DrawerTypeiMin {
            get {
                return ResourceManager.GetString("DrawerTypeiMin", resourceCulture);
            }
        }
        
        public static string DrawerTypeSunmi {
            get {
                return ResourceManager.GetString("DrawerTypeSunmi", resourceCulture);
            }
        }
        
        public static string EETOnline_EETCategory {
            get {
                return ResourceManager.GetString("EETOnline_EETCategory", resourceCulture);
            }
        }
        
        public static string EETOnline_EETDisabledError {
            get {
                return ResourceManager.GetString("EETOnline_EETDisabledError", resourceCulture);
            }
        }
        
        public static string EETOnline_EETSetupIssue {
            get {
                return ResourceManager.GetString("EETOnline_EETSetupIssue", resourceCulture);
            }
        }
        
        public static string EETOnline_TestSuccess {
            get {
                return ResourceManager.GetString("EETOnline_TestSuccess", resourceCulture);
            }
        }
        
        public static string EETOnlineCertificateSetupIssue {
            get {
                return ResourceManager.GetString("EETOnlineCertificateSetupIssue", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_CertificateFileOpenFilter {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CertificateFileOpenFilter", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_CertificateFileOpenTitle {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CertificateFileOpenTitle", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_CertificatePasswordItemTitle {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CertificatePasswordItemTitle", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_CustomServiceUrl {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CustomServiceUrl", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_CustomServiceUrlDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CustomServiceUrlDesc", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_LoadCertificate {
            get {
                return ResourceManager.GetString("EETOnlineConfig_LoadCertificate", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_LoadCertificateDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_LoadCertificateDesc", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_LoadCertificateItemTitle {
            get {
                return ResourceManager.GetString("EETOnlineConfig_LoadCertificateItemTitle", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_OnlineMode {
            get {
                return ResourceManager.GetString("EETOnlineConfig_OnlineMode", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_OnlineModeDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_OnlineModeDesc", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_PrinterTest {
            get {
                return ResourceManager.GetString("EETOnlineConfig_PrinterTest", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_ServiceUrl {
            get {
                return ResourceManager.GetString("EETOnlineConfig_ServiceUrl", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_ServiceUrlDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_ServiceUrlDesc", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_StringNotSet {
            get {
                return ResourceManager.GetString("EETOnlineConfig_StringNotSet", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_StringSet {
            get {
                return ResourceManager.GetString("EETOnlineConfig_StringSet", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_TestMode {
            get {
                return ResourceManager.GetString("EETOnlineConfig_TestMode", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_TestModeDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_TestModeDesc", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_Timeout {
            get {
                return ResourceManager.GetString("EETOnlineConfig_Timeout", resourceCulture);
            }
        }
        
        public static string EETOnlineConfig_TimeoutDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_TimeoutDesc", resourceCulture);
            }
        }
        
        public static string EETOnlineModeDisabled {
            get {
                return ResourceManager.GetString("EETOnlineModeDisabled", resourceCulture);
            }
        }
        
        public static string EETOnlineModeProduction {
            get {
                return ResourceManager.GetString("EETOnlineModeProduction", resourceCulture);
            }
        }
        
        public static string EETOnlineModeProductionPlaygroundURL {
            get {
                return ResourceManager.GetString("EETOnlineModeProductionPlaygroundURL", resourceCulture);
            }
        }
        
        public static string EETOnlineModeProductionProductionURL {
            get {
                return ResourceManager.GetString("EETOnlineModeProductionProductionURL", resourceCulture);
            }
        }
        
        public static string EETOnlineModeTest {
            get {
                return ResourceManager.GetString("EETOnlineModeTest", resourceCulture);
            }
        }
        
        public static string EETOnlineModeTestPlaygroundURL {
            get {
                return ResourceManager.GetString("EETOnlineModeTestPlaygroundURL", resourceCulture);
            }
        }
        
        public static string EETOnlineModeTestProductionURL {
            get {
                return ResourceManager.GetString("EETOnlineModeTestProductionURL", resourceCulture);
            }
        }
        
        public static string EKasa_DocumentNotRegistered {
            get {
                return ResourceManager.GetString("EKasa_DocumentNotRegistered", resourceCulture);
            }
        }
        
        public static string EKasa_DocumentNotSent {
            get {
                return ResourceManager.GetString("EKasa_DocumentNotSent", resourceCulture);
            }
        }
        
        public static string EKasa_NotEnableEKasaMode {
            get {
                return ResourceManager.GetString("EKasa_NotEnableEKasaMode", resourceCulture);
            }
        }

        public static string ElcomLKD30Desc {
            get {
                return ResourceManager.GetString("ElcomLKD30Desc", resourceCulture);
            }
        }
        
        public static string ElcomLKT20Desc {
            get {
                return ResourceManager.GetString("ElcomLKT20Desc", resourceCulture);
            }
        }
        
        public static string Email_AddressFrom {
            get {
                return ResourceManager.GetString("Email_AddressFrom", resourceCulture);
            }
        }
        
        public static string Email_AddressFromDesc {
            get {
                return ResourceManager.GetString("Email_AddressFromDesc", resourceCulture);
            }
        }
        
        public static string Email_Authenticate {
            get {
                return ResourceManager.GetString("Email_Authenticate", resourceCulture);
            }
        }
        
        public static string Email_AuthenticateDesc {
            get {
                return ResourceManager.GetString("Email_AuthenticateDesc", resourceCulture);
            }
        }
        
        public static string Email_Body {
            get {
                return ResourceManager.GetString("Email_Body", resourceCulture);
            }
        }
        
        public static string Email_BodyDefault {
            get {
                return ResourceManager.GetString("Email_BodyDefault", resourceCulture);
            }
        }
        
        public static string Email_BodyDesc {
            get {
                return ResourceManager.GetString("Email_BodyDesc", resourceCulture);
            }
        }
        
        public static string Email_DisplayName {
            get {
                return ResourceManager.GetString("Email_DisplayName", resourceCulture);
            }
        }
        
        public static string Email_DisplayNameDesc {
            get {
                return ResourceManager.GetString("Email_DisplayNameDesc", resourceCulture);
            }
        }
        
        public static string Email_EnableSSL {
            get {
                return ResourceManager.GetString("Email_EnableSSL", resourceCulture);
            }
        }
        
        public static string Email_EnableSSLDesc {
            get {
                return ResourceManager.GetString("Email_EnableSSLDesc", resourceCulture);
            }
        }
        
        public static string Email_SMTPHost {
            get {
                return ResourceManager.GetString("Email_SMTPHost", resourceCulture);
            }
        }
        
        public static string Email_SMTPHostDesc {
            get {
                return ResourceManager.GetString("Email_SMTPHostDesc", resourceCulture);
            }
        }
        
        public static string Email_SMTPPassword {
            get {
                return ResourceManager.GetString("Email_SMTPPassword", resourceCulture);
            }
        }
        
        public static string Email_SMTPPasswordDesc {
            get {
                return ResourceManager.GetString("Email_SMTPPasswordDesc", resourceCulture);
            }
        }
        
        public static string Email_SMTPPort {
            get {
                return ResourceManager.GetString("Email_SMTPPort", resourceCulture);
            }
        }
        
        public static string Email_SMTPPortDesc {
            get {
                return ResourceManager.GetString("Email_SMTPPortDesc", resourceCulture);
            }
        }
        
        public static string Email_Subject {
            get {
                return ResourceManager.GetString("Email_Subject", resourceCulture);
            }
        }
        
        public static string Email_SubjectDefault {
            get {
                return ResourceManager.GetString("Email_SubjectDefault", resourceCulture);
            }
        }
        
        public static string Email_SubjectDesc {
            get {
                return ResourceManager.GetString("Email_SubjectDesc", resourceCulture);
            }
        }
        
        public static string Email_Timeout {
            get {
                return ResourceManager.GetString("Email_Timeout", resourceCulture);
            }
        }
        
        public static string Email_TimeoutDesc {
            get {
                return ResourceManager.GetString("Email_TimeoutDesc", resourceCulture);
            }
        }
        
        public static string Email_UserName {
            get {
                return ResourceManager.GetString("Email_UserName", resourceCulture);
            }
        }
        
        public static string Email_UserNameDesc {
            get {
                return ResourceManager.GetString("Email_UserNameDesc", resourceCulture);
            }
        }
        
        public static string EmailCategory {
            get {
                return ResourceManager.GetString("EmailCategory", resourceCulture);
            }
        }
        
        public static string EndAppInProgess {
            get {
                return ResourceManager.GetString("EndAppInProgess", resourceCulture);
            }
        }
        
        public static string EndAppQuestion {
            get {
                return ResourceManager.GetString("EndAppQuestion", resourceCulture);
            }
        }
        
        public static string EnumSaleModeFiscal {
            get {
                return ResourceManager.GetString("EnumSaleModeFiscal", resourceCulture);
            }
        }
        
        public static string EnumSaleModeNormal {
            get {
                return ResourceManager.GetString("EnumSaleModeNormal", resourceCulture);
            }
        }
        
        public static string EnumSaleModeTraing {
            get {
                return ResourceManager.GetString("EnumSaleModeTraing", resourceCulture);
            }
        }
        
        public static string Epson {
            get {
                return ResourceManager.GetString("Epson", resourceCulture);
            }
        }
        
        public static string EpsonTM88Desc {
            get {
                return ResourceManager.GetString("EpsonTM88Desc", resourceCulture);
            }
        }
        
        public static string EpsonTMH6000Desc {
            get {
                return ResourceManager.GetString("EpsonTMH6000Desc", resourceCulture);
            }
        }
        
        public static string EpsonTMT202Desc {
            get {
                return ResourceManager.GetString("EpsonTMT202Desc", resourceCulture);
            }
        }
        
        public static string EpsonTMT20Desc {
            get {
                return ResourceManager.GetString("EpsonTMT20Desc", resourceCulture);
            }
        }
    }
}
