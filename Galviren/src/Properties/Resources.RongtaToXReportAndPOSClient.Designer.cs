namespace Galviren.Properties {
    
    
    public partial class Resources {
        
        public static string RongtaRPP200Desc {
            get {
                return ResourceManager.GetString("RongtaRPP200Desc", resourceCulture);
            }
        }
        
        public static string RongtaRPP210Desc {
            get {
                return ResourceManager.GetString("RongtaRPP210Desc", resourceCulture);
            }
        }
        
        public static string RongtaRPP300Desc {
            get {
                return ResourceManager.GetString("RongtaRPP300Desc", resourceCulture);
            }
        }
        
        public static string RongtaRPP328Desc {
            get {
                return ResourceManager.GetString("RongtaRPP328Desc", resourceCulture);
            }
        }
        
        public static string RongtaRPP8502Desc {
            get {
                return ResourceManager.GetString("RongtaRPP8502Desc", resourceCulture);
            }
        }
        
        public static string RongtaRPP850Desc {
            get {
                return ResourceManager.GetString("RongtaRPP850Desc", resourceCulture);
            }
        }
        
        public static string RoundingCash {
            get {
                return ResourceManager.GetString("RoundingCash", resourceCulture);
            }
        }
        
        public static string SamsungSRP350Desc {
            get {
                return ResourceManager.GetString("SamsungSRP350Desc", resourceCulture);
            }
        }
        
        public static string GalvirenDeviceLicenseExpiring {
            get {
                return ResourceManager.GetString("GalvirenDeviceLicenseExpiring", resourceCulture);
            }
        }
        
        public static string GalvirenNotEntryDeviceLicense {
            get {
                return ResourceManager.GetString("GalvirenNotEntryDeviceLicense", resourceCulture);
            }
        }
        
        public static string GalvirenNotValidDeviceLicense {
            get {
                return ResourceManager.GetString("GalvirenNotValidDeviceLicense", resourceCulture);
            }
        }
        
        public static string GalvirenNotValidDeviceLicenseExspired {
            get {
                return ResourceManager.GetString("GalvirenNotValidDeviceLicenseExspired", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveSettingsDesc {
            get {
                return ResourceManager.GetString("SaveSettingsDesc", resourceCulture);
            }
        }
        
        public static string Scanner_SendDataType {
            get {
                return ResourceManager.GetString("Scanner_SendDataType", resourceCulture);
            }
        }
        
        public static string Scanner_SendDataTypeDesc {
            get {
                return ResourceManager.GetString("Scanner_SendDataTypeDesc", resourceCulture);
            }
        }
        
        public static string Scanner_Type {
            get {
                return ResourceManager.GetString("Scanner_Type", resourceCulture);
            }
        }
        
        public static string Scanner_TypeDesc {
            get {
                return ResourceManager.GetString("Scanner_TypeDesc", resourceCulture);
            }
        }
        
        public static string ScannerDataSendTypeCloud {
            get {
                return ResourceManager.GetString("ScannerDataSendTypeCloud", resourceCulture);
            }
        }
        
        public static string ScannerDataSendTypeEvent {
            get {
                return ResourceManager.GetString("ScannerDataSendTypeEvent", resourceCulture);
            }
        }
        
        public static string ScannerTypeBarcode {
            get {
                return ResourceManager.GetString("ScannerTypeBarcode", resourceCulture);
            }
        }
        
        public static string ScannerTypeExternDevice {
            get {
                return ResourceManager.GetString("ScannerTypeExternDevice", resourceCulture);
            }
        }
        
        public static string ScannerTypeMIFARE {
            get {
                return ResourceManager.GetString("ScannerTypeMIFARE", resourceCulture);
            }
        }
        
        public static string ScannerTypeRFID {
            get {
                return ResourceManager.GetString("ScannerTypeRFID", resourceCulture);
            }
        }
        
        public static string SelectCertificate_Desc {
            get {
                return ResourceManager.GetString("SelectCertificate_Desc", resourceCulture);
            }
        }
        
        public static string SelectCertificate_Title {
            get {
                return ResourceManager.GetString("SelectCertificate_Title", resourceCulture);
            }
        }
        
        public static string SendingBill {
            get {
                return ResourceManager.GetString("SendingBill", resourceCulture);
            }
        }
        
        public static string SendingBillDone {
            get {
                return ResourceManager.GetString("SendingBillDone", resourceCulture);
            }
        }
        
        public static string SendingBillDoneDebug {
            get {
                return ResourceManager.GetString("SendingBillDoneDebug", resourceCulture);
            }
        }
        
        public static string SendingBillFailed {
            get {
                return ResourceManager.GetString("SendingBillFailed", resourceCulture);
            }
        }
        
        public static string SendingBillFailedDebug {
            get {
                return ResourceManager.GetString("SendingBillFailedDebug", resourceCulture);
            }
        }
        
        public static string SendingBillStarted {
            get {
                return ResourceManager.GetString("SendingBillStarted", resourceCulture);
            }
        }
        
        public static string SendingBillStartedDebug {
            get {
                return ResourceManager.GetString("SendingBillStartedDebug", resourceCulture);
            }
        }
        
        public static string SendingTask {
            get {
                return ResourceManager.GetString("SendingTask", resourceCulture);
            }
        }
        
        public static string SendingTaskDebug {
            get {
                return ResourceManager.GetString("SendingTaskDebug", resourceCulture);
            }
        }
        
        public static string SerialPortDoesNotExist {
            get {
                return ResourceManager.GetString("SerialPortDoesNotExist", resourceCulture);
            }
        }
        
        public static string SerialPortOpenedOnSecontTime {
            get {
                return ResourceManager.GetString("SerialPortOpenedOnSecontTime", resourceCulture);
            }
        }
        
        public static string SerialPortOpenFailedAndRetry {
            get {
                return ResourceManager.GetString("SerialPortOpenFailedAndRetry", resourceCulture);
            }
        }
        
        public static string SerialPortOpeningFailed {
            get {
                return ResourceManager.GetString("SerialPortOpeningFailed", resourceCulture);
            }
        }
        
        public static string SerialPortReadTimeout {
            get {
                return ResourceManager.GetString("SerialPortReadTimeout", resourceCulture);
            }
        }
        
        public static string SerialPortReadTimeoutWithData {
            get {
                return ResourceManager.GetString("SerialPortReadTimeoutWithData", resourceCulture);
            }
        }
        
        public static string SerialPortWriteFailed {
            get {
                return ResourceManager.GetString("SerialPortWriteFailed", resourceCulture);
            }
        }
        
        public static string SerialPortWriteFailedAndReconnecting {
            get {
                return ResourceManager.GetString("SerialPortWriteFailedAndReconnecting", resourceCulture);
            }
        }
        
        public static string SerialPortWriteReconnectingFailed {
            get {
                return ResourceManager.GetString("SerialPortWriteReconnectingFailed", resourceCulture);
            }
        }
        
        public static string SerialPortWriteReconnectingFailedAndRestart {
            get {
                return ResourceManager.GetString("SerialPortWriteReconnectingFailedAndRestart", resourceCulture);
            }
        }
        
        public static string SerialPortWriteTimeout {
            get {
                return ResourceManager.GetString("SerialPortWriteTimeout", resourceCulture);
            }
        }
        
        public static string ServerAlreadyRunning {
            get {
                return ResourceManager.GetString("ServerAlreadyRunning", resourceCulture);
            }
        }
        
        public static string ServerAlreadyStoped {
            get {
                return ResourceManager.GetString("ServerAlreadyStoped", resourceCulture);
            }
        }
        
        public static string ServerStarted {
            get {
                return ResourceManager.GetString("ServerStarted", resourceCulture);
            }
        }
        
        public static string ServerStarting {
            get {
                return ResourceManager.GetString("ServerStarting", resourceCulture);
            }
        }
        
        public static string ServerState {
            get {
                return ResourceManager.GetString("ServerState", resourceCulture);
            }
        }
        
        public static string ServerStopped {
            get {
                return ResourceManager.GetString("ServerStopped", resourceCulture);
            }
        }
        
        public static string ServerStoppedBecauseOfConfig {
            get {
                return ResourceManager.GetString("ServerStoppedBecauseOfConfig", resourceCulture);
            }
        }
        
        public static string ServerStopping {
            get {
                return ResourceManager.GetString("ServerStopping", resourceCulture);
            }
        }
        
        public static string ServiceCommunicationNotInitialized {
            get {
                return ResourceManager.GetString("ServiceCommunicationNotInitialized", resourceCulture);
            }
        }
        
        public static string SetDateTime_Date {
            get {
                return ResourceManager.GetString("SetDateTime_Date", resourceCulture);
            }
        }
        
        public static string SetDateTime_Done {
            get {
                return ResourceManager.GetString("SetDateTime_Done", resourceCulture);
            }
        }
        
        public static string SetDateTime_Set {
            get {
                return ResourceManager.GetString("SetDateTime_Set", resourceCulture);
            }
        }
        
        public static string SetDateTime_Time {
            get {
                return ResourceManager.GetString("SetDateTime_Time", resourceCulture);
            }
        }
        
        public static string SetDateTime_Title {
            get {
                return ResourceManager.GetString("SetDateTime_Title", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Settings_Global {
            get {
                return ResourceManager.GetString("Settings_Global", resourceCulture);
            }
        }
        
        public static string Settings_GlobalDesc {
            get {
                return ResourceManager.GetString("Settings_GlobalDesc", resourceCulture);
            }
        }
        
        public static string ShowPassword {
            get {
                return ResourceManager.GetString("ShowPassword", resourceCulture);
            }
        }
        
        public static string SimpleSale {
            get {
                return ResourceManager.GetString("SimpleSale", resourceCulture);
            }
        }
        
        public static string SimpleSale_BillSent {
            get {
                return ResourceManager.GetString("SimpleSale_BillSent", resourceCulture);
            }
        }
        
        public static string SimpleSale_NoItem {
            get {
                return ResourceManager.GetString("SimpleSale_NoItem", resourceCulture);
            }
        }
        
        public static string SimpleSale_Sent {
            get {
                return ResourceManager.GetString("SimpleSale_Sent", resourceCulture);
            }
        }
        
        public static string SimpleSale_SentDesc {
            get {
                return ResourceManager.GetString("SimpleSale_SentDesc", resourceCulture);
            }
        }
        
        public static string SimpleSale_SentQuestion {
            get {
                return ResourceManager.GetString("SimpleSale_SentQuestion", resourceCulture);
            }
        }
        
        public static string Star {
            get {
                return ResourceManager.GetString("Star", resourceCulture);
            }
        }
        
        public static string StarHSP7000Desc {
            get {
                return ResourceManager.GetString("StarHSP7000Desc", resourceCulture);
            }
        }
        
        public static string StarSP500Desc {
            get {
                return ResourceManager.GetString("StarSP500Desc", resourceCulture);
            }
        }
        
        public static string StarTSP650Desc {
            get {
                return ResourceManager.GetString("StarTSP650Desc", resourceCulture);
            }
        }
        
        public static string StateServerChange {
            get {
                return ResourceManager.GetString("StateServerChange", resourceCulture);
            }
        }
        
        public static string StopBitsNone {
            get {
                return ResourceManager.GetString("StopBitsNone", resourceCulture);
            }
        }
        
        public static string Stopped {
            get {
                return ResourceManager.GetString("Stopped", resourceCulture);
            }
        }
        
        public static string StopServer {
            get {
                return ResourceManager.GetString("StopServer", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String2 {
            get {
                return ResourceManager.GetString("String2", resourceCulture);
            }
        }
        
        public static string String3 {
            get {
                return ResourceManager.GetString("String3", resourceCulture);
            }
        }
        
        public static string SunmiT1Desc {
            get {
                return ResourceManager.GetString("SunmiT1Desc", resourceCulture);
            }
        }
        
        public static string SunmiT2mDesc {
            get {
                return ResourceManager.GetString("SunmiT2mDesc", resourceCulture);
            }
        }
        
        public static string SunmiV2PRODesc {
            get {
                return ResourceManager.GetString("SunmiV2PRODesc", resourceCulture);
            }
        }
        
        public static string TCP_IP_Server {
            get {
                return ResourceManager.GetString("TCP_IP_Server", resourceCulture);
            }
        }
        
        public static string TCP_IP_ServerDesc {
            get {
                return ResourceManager.GetString("TCP_IP_ServerDesc", resourceCulture);
            }
        }
        
        public static string TestingDevices {
            get {
                return ResourceManager.GetString("TestingDevices", resourceCulture);
            }
        }
        
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        public static string TrainingMode {
            get {
                return ResourceManager.GetString("TrainingMode", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_CertFromFile {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromFile", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_CertFromStore {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_CertFromStore_CurrentUser {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_CurrentUser", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_CertFromStore_LocalPC {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_LocalPC", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_CertFromStore_My {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_My", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_CertFromStore_Root {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_Root", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_DeviceState {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_DeviceState", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_ServerTypeNotSet {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_ServerTypeNotSet", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestComm {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestComm", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestCommDesc {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestCommDesc", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestFailed {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestFailed", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestFailedWithUrl {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestFailedWithUrl", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestMessageWithDevice {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestMessageWithDevice", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOk {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOk", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOkRegBlock {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegBlock", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOkRegDeaktive {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegDeaktive", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOkRegNone {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegNone", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOkRegNotFound {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegNotFound", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOkRegOffline {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegOffline", resourceCulture);
            }
        }
        
        public static string UIPOSClientConfig_TestOkRegOnline {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegOnline", resourceCulture);
            }
        }
        
        public static string UnitPriceDph {
            get {
                return ResourceManager.GetString("UnitPriceDph", resourceCulture);
            }
        }
        
        public static string UnitPriceDphDesc {
            get {
                return ResourceManager.GetString("UnitPriceDphDesc", resourceCulture);
            }
        }
        
        public static string UnitPriceMissing {
            get {
                return ResourceManager.GetString("UnitPriceMissing", resourceCulture);
            }
        }
        
        public static string UnitsReadingInProgress {
            get {
                return ResourceManager.GetString("UnitsReadingInProgress", resourceCulture);
            }
        }
        
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        public static string UnknownDevice {
            get {
                return ResourceManager.GetString("UnknownDevice", resourceCulture);
            }
        }
        
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        public static string UnknownPrinterProtocol {
            get {
                return ResourceManager.GetString("UnknownPrinterProtocol", resourceCulture);
            }
        }
        
        public static string UpdateSereverNewVersionAvailable {
            get {
                return ResourceManager.GetString("UpdateSereverNewVersionAvailable", resourceCulture);
            }
        }
        
        public static string UpdateServerUnavailable {
            get {
                return ResourceManager.GetString("UpdateServerUnavailable", resourceCulture);
            }
        }
        
        public static string UsbCommunicationNotInitialized {
            get {
                return ResourceManager.GetString("UsbCommunicationNotInitialized", resourceCulture);
            }
        }
        
        public static string UserDataPathNotSet {
            get {
                return ResourceManager.GetString("UserDataPathNotSet", resourceCulture);
            }
        }
        
        public static string Warrning {
            get {
                return ResourceManager.GetString("Warrning", resourceCulture);
            }
        }
        
        public static string WorkingDir {
            get {
                return ResourceManager.GetString("WorkingDir", resourceCulture);
            }
        }
        
        public static string XReportPrinted {
            get {
                return ResourceManager.GetString("XReportPrinted", resourceCulture);
            }
        }
        
        public static string XReportQuestion {
            get {
                return ResourceManager.GetString("XReportQuestion", resourceCulture);
            }
        }

        public static string POSClientConfig_LanTransport {
            get {
                return ResourceManager.GetString("POSClientConfig_LanTransport", resourceCulture);
            }
        }

        public static string POSClientConfig_LanTransportDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_LanTransportDesc", resourceCulture);
            }
        }

        public static string POSClientLanTransport_Auto {
            get {
                return ResourceManager.GetString("POSClientLanTransport_Auto", resourceCulture);
            }
        }

        public static string POSClientLanTransport_NetTcp {
            get {
                return ResourceManager.GetString("POSClientLanTransport_NetTcp", resourceCulture);
            }
        }

        public static string POSClientLanTransport_Http {
            get {
                return ResourceManager.GetString("POSClientLanTransport_Http", resourceCulture);
            }
        }

        public static string POSClient_LanHttpConnected {
            get {
                return ResourceManager.GetString("POSClient_LanHttpConnected", resourceCulture);
            }
        }

        public static string POSClient_LanHttpUnavailable {
            get {
                return ResourceManager.GetString("POSClient_LanHttpUnavailable", resourceCulture);
            }
        }

        public static string DeviceIsNotAvailableNow {
            get {
                return ResourceManager.GetString("DeviceIsNotAvailableNow", resourceCulture);
            }
        }

        public static string POSClient_LanFallbackNetTcp {
            get {
                return ResourceManager.GetString("POSClient_LanFallbackNetTcp", resourceCulture);
            }
        }

        public static string POSClient_LanNetTcpFailedTryHttp {
            get {
                return ResourceManager.GetString("POSClient_LanNetTcpFailedTryHttp", resourceCulture);
            }
        }

        public static string POSClient_LanHttpFactoryMissing {
            get {
                return ResourceManager.GetString("POSClient_LanHttpFactoryMissing", resourceCulture);
            }
        }
    }
}
