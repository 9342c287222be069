namespace Galviren.Properties {
    public partial class Resources {
        
        public static string EpsonTMU220ADesc {
            get {
                return ResourceManager.GetString("EpsonTMU220ADesc", resourceCulture);
            }
        }
        
        public static string EpsonTMU950Desc {
            get {
                return ResourceManager.GetString("EpsonTMU950Desc", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string EuroCashError01 {
            get {
                return ResourceManager.GetString("EuroCashError01", resourceCulture);
            }
        }
        
        public static string EuroCashError02 {
            get {
                return ResourceManager.GetString("EuroCashError02", resourceCulture);
            }
        }
        
        public static string EuroCashError03 {
            get {
                return ResourceManager.GetString("EuroCashError03", resourceCulture);
            }
        }
        
        public static string EuroCashError04 {
            get {
                return ResourceManager.GetString("EuroCashError04", resourceCulture);
            }
        }
        
        public static string EuroCashError05 {
            get {
                return ResourceManager.GetString("EuroCashError05", resourceCulture);
            }
        }
        
        public static string EuroCashError06 {
            get {
                return ResourceManager.GetString("EuroCashError06", resourceCulture);
            }
        }
        
        public static string EuroCashError07 {
            get {
                return ResourceManager.GetString("EuroCashError07", resourceCulture);
            }
        }
        
        public static string EuroCashError08 {
            get {
                return ResourceManager.GetString("EuroCashError08", resourceCulture);
            }
        }
        
        public static string EuroCashError09 {
            get {
                return ResourceManager.GetString("EuroCashError09", resourceCulture);
            }
        }
        
        public static string EuroCashError10 {
            get {
                return ResourceManager.GetString("EuroCashError10", resourceCulture);
            }
        }
        
        public static string EuroCashError101 {
            get {
                return ResourceManager.GetString("EuroCashError101", resourceCulture);
            }
        }
        
        public static string EuroCashError102 {
            get {
                return ResourceManager.GetString("EuroCashError102", resourceCulture);
            }
        }
        
        public static string EuroCashError103 {
            get {
                return ResourceManager.GetString("EuroCashError103", resourceCulture);
            }
        }
        
        public static string EuroCashError104 {
            get {
                return ResourceManager.GetString("EuroCashError104", resourceCulture);
            }
        }
        
        public static string EuroCashError105 {
            get {
                return ResourceManager.GetString("EuroCashError105", resourceCulture);
            }
        }
        
        public static string EuroCashError106 {
            get {
                return ResourceManager.GetString("EuroCashError106", resourceCulture);
            }
        }
        
        public static string EuroCashError107 {
            get {
                return ResourceManager.GetString("EuroCashError107", resourceCulture);
            }
        }
        
        public static string EuroCashError108 {
            get {
                return ResourceManager.GetString("EuroCashError108", resourceCulture);
            }
        }
        
        public static string EuroCashError109 {
            get {
                return ResourceManager.GetString("EuroCashError109", resourceCulture);
            }
        }
        
        public static string EuroCashError11 {
            get {
                return ResourceManager.GetString("EuroCashError11", resourceCulture);
            }
        }
        
        public static string EuroCashError110 {
            get {
                return ResourceManager.GetString("EuroCashError110", resourceCulture);
            }
        }
        
        public static string EuroCashError111 {
            get {
                return ResourceManager.GetString("EuroCashError111", resourceCulture);
            }
        }
        
        public static string EuroCashError112 {
            get {
                return ResourceManager.GetString("EuroCashError112", resourceCulture);
            }
        }
        
        public static string EuroCashError113 {
            get {
                return ResourceManager.GetString("EuroCashError113", resourceCulture);
            }
        }
        
        public static string EuroCashError114 {
            get {
                return ResourceManager.GetString("EuroCashError114", resourceCulture);
            }
        }
        
        public static string EuroCashError115 {
            get {
                return ResourceManager.GetString("EuroCashError115", resourceCulture);
            }
        }
        
        public static string EuroCashError116 {
            get {
                return ResourceManager.GetString("EuroCashError116", resourceCulture);
            }
        }
        
        public static string EuroCashError117 {
            get {
                return ResourceManager.GetString("EuroCashError117", resourceCulture);
            }
        }
        
        public static string EuroCashError118 {
            get {
                return ResourceManager.GetString("EuroCashError118", resourceCulture);
            }
        }
        
        public static string EuroCashError119 {
            get {
                return ResourceManager.GetString("EuroCashError119", resourceCulture);
            }
        }
        
        public static string EuroCashError12 {
            get {
                return ResourceManager.GetString("EuroCashError12", resourceCulture);
            }
        }
        
        public static string EuroCashError120 {
            get {
                return ResourceManager.GetString("EuroCashError120", resourceCulture);
            }
        }
        
        public static string EuroCashError121 {
            get {
                return ResourceManager.GetString("EuroCashError121", resourceCulture);
            }
        }
        
        public static string EuroCashError122 {
            get {
                return ResourceManager.GetString("EuroCashError122", resourceCulture);
            }
        }
        
        public static string EuroCashError123 {
            get {
                return ResourceManager.GetString("EuroCashError123", resourceCulture);
            }
        }
        
        public static string EuroCashError124 {
            get {
                return ResourceManager.GetString("EuroCashError124", resourceCulture);
            }
        }
        
        public static string EuroCashError125 {
            get {
                return ResourceManager.GetString("EuroCashError125", resourceCulture);
            }
        }
        
        public static string EuroCashError126 {
            get {
                return ResourceManager.GetString("EuroCashError126", resourceCulture);
            }
        }
        
        public static string EuroCashError127 {
            get {
                return ResourceManager.GetString("EuroCashError127", resourceCulture);
            }
        }
        
        public static string EuroCashError128 {
            get {
                return ResourceManager.GetString("EuroCashError128", resourceCulture);
            }
        }
        
        public static string EuroCashError129 {
            get {
                return ResourceManager.GetString("EuroCashError129", resourceCulture);
            }
        }
        
        public static string EuroCashError13 {
            get {
                return ResourceManager.GetString("EuroCashError13", resourceCulture);
            }
        }
        
        public static string EuroCashError130 {
            get {
                return ResourceManager.GetString("EuroCashError130", resourceCulture);
            }
        }
        
        public static string EuroCashError131 {
            get {
                return ResourceManager.GetString("EuroCashError131", resourceCulture);
            }
        }
        
        public static string EuroCashError132 {
            get {
                return ResourceManager.GetString("EuroCashError132", resourceCulture);
            }
        }
        
        public static string EuroCashError133 {
            get {
                return ResourceManager.GetString("EuroCashError133", resourceCulture);
            }
        }
        
        public static string EuroCashError134 {
            get {
                return ResourceManager.GetString("EuroCashError134", resourceCulture);
            }
        }
        
        public static string EuroCashError135 {
            get {
                return ResourceManager.GetString("EuroCashError135", resourceCulture);
            }
        }
        
        public static string EuroCashError136 {
            get {
                return ResourceManager.GetString("EuroCashError136", resourceCulture);
            }
        }
        
        public static string EuroCashError137 {
            get {
                return ResourceManager.GetString("EuroCashError137", resourceCulture);
            }
        }
        
        public static string EuroCashError138 {
            get {
                return ResourceManager.GetString("EuroCashError138", resourceCulture);
            }
        }
        
        public static string EuroCashError139 {
            get {
                return ResourceManager.GetString("EuroCashError139", resourceCulture);
            }
        }
        
        public static string EuroCashError14 {
            get {
                return ResourceManager.GetString("EuroCashError14", resourceCulture);
            }
        }
        
        public static string EuroCashError140 {
            get {
                return ResourceManager.GetString("EuroCashError140", resourceCulture);
            }
        }
        
        public static string EuroCashError141 {
            get {
                return ResourceManager.GetString("EuroCashError141", resourceCulture);
            }
        }
        
        public static string EuroCashError142 {
            get {
                return ResourceManager.GetString("EuroCashError142", resourceCulture);
            }
        }
        
        public static string EuroCashError143 {
            get {
                return ResourceManager.GetString("EuroCashError143", resourceCulture);
            }
        }
        
        public static string EuroCashError144 {
            get {
                return ResourceManager.GetString("EuroCashError144", resourceCulture);
            }
        }
        
        public static string EuroCashError145 {
            get {
                return ResourceManager.GetString("EuroCashError145", resourceCulture);
            }
        }
        
        public static string EuroCashError146 {
            get {
                return ResourceManager.GetString("EuroCashError146", resourceCulture);
            }
        }
        
        public static string EuroCashError147 {
            get {
                return ResourceManager.GetString("EuroCashError147", resourceCulture);
            }
        }
        
        public static string EuroCashError148 {
            get {
                return ResourceManager.GetString("EuroCashError148", resourceCulture);
            }
        }
        
        public static string EuroCashError149 {
            get {
                return ResourceManager.GetString("EuroCashError149", resourceCulture);
            }
        }
        
        public static string EuroCashError150 {
            get {
                return ResourceManager.GetString("EuroCashError150", resourceCulture);
            }
        }
        
        public static string EuroCashError151 {
            get {
                return ResourceManager.GetString("EuroCashError151", resourceCulture);
            }
        }
        
        public static string EuroCashError152 {
            get {
                return ResourceManager.GetString("EuroCashError152", resourceCulture);
            }
        }
        
        public static string EuroCashError153 {
            get {
                return ResourceManager.GetString("EuroCashError153", resourceCulture);
            }
        }
        
        public static string EuroCashError154 {
            get {
                return ResourceManager.GetString("EuroCashError154", resourceCulture);
            }
        }
        
        public static string EuroCashError155 {
            get {
                return ResourceManager.GetString("EuroCashError155", resourceCulture);
            }
        }
        
        public static string EuroCashError156 {
            get {
                return ResourceManager.GetString("EuroCashError156", resourceCulture);
            }
        }
        
        public static string EuroCashError157 {
            get {
                return ResourceManager.GetString("EuroCashError157", resourceCulture);
            }
        }
        
        public static string EuroCashError158 {
            get {
                return ResourceManager.GetString("EuroCashError158", resourceCulture);
            }
        }
        
        public static string EuroCashError159 {
            get {
                return ResourceManager.GetString("EuroCashError159", resourceCulture);
            }
        }
        
        public static string EuroCashError160 {
            get {
                return ResourceManager.GetString("EuroCashError160", resourceCulture);
            }
        }
        
        public static string EuroCashError161 {
            get {
                return ResourceManager.GetString("EuroCashError161", resourceCulture);
            }
        }
        
        public static string EuroCashError162 {
            get {
                return ResourceManager.GetString("EuroCashError162", resourceCulture);
            }
        }
        
        public static string EuroCashError163 {
            get {
                return ResourceManager.GetString("EuroCashError163", resourceCulture);
            }
        }
        
        public static string EuroCashError164 {
            get {
                return ResourceManager.GetString("EuroCashError164", resourceCulture);
            }
        }
        
        public static string EuroCashError165 {
            get {
                return ResourceManager.GetString("EuroCashError165", resourceCulture);
            }
        }
        
        public static string EuroCashError166 {
            get {
                return ResourceManager.GetString("EuroCashError166", resourceCulture);
            }
        }
        
        public static string EuroCashError167 {
            get {
                return ResourceManager.GetString("EuroCashError167", resourceCulture);
            }
        }
        
        public static string EuroCashError168 {
            get {
                return ResourceManager.GetString("EuroCashError168", resourceCulture);
            }
        }
        
        public static string EuroCashError169 {
            get {
                return ResourceManager.GetString("EuroCashError169", resourceCulture);
            }
        }
        
        public static string EuroCashError170 {
            get {
                return ResourceManager.GetString("EuroCashError170", resourceCulture);
            }
        }
        
        public static string EuroCashError171 {
            get {
                return ResourceManager.GetString("EuroCashError171", resourceCulture);
            }
        }
        
        public static string EuroCashError172 {
            get {
                return ResourceManager.GetString("EuroCashError172", resourceCulture);
            }
        }
        
        public static string EuroCashError173 {
            get {
                return ResourceManager.GetString("EuroCashError173", resourceCulture);
            }
        }
        
        public static string EuroCashError174 {
            get {
                return ResourceManager.GetString("EuroCashError174", resourceCulture);
            }
        }
        
        public static string EuroCashError175 {
            get {
                return ResourceManager.GetString("EuroCashError175", resourceCulture);
            }
        }
        
        public static string EuroCashError176 {
            get {
                return ResourceManager.GetString("EuroCashError176", resourceCulture);
            }
        }
        
        public static string EuroCashError177 {
            get {
                return ResourceManager.GetString("EuroCashError177", resourceCulture);
            }
        }
        
        public static string EuroCashError178 {
            get {
                return ResourceManager.GetString("EuroCashError178", resourceCulture);
            }
        }
        
        public static string EuroCashError179 {
            get {
                return ResourceManager.GetString("EuroCashError179", resourceCulture);
            }
        }
        
        public static string EuroCashError180 {
            get {
                return ResourceManager.GetString("EuroCashError180", resourceCulture);
            }
        }
        
        public static string EuroCashError181 {
            get {
                return ResourceManager.GetString("EuroCashError181", resourceCulture);
            }
        }
        
        public static string EuroCashError182 {
            get {
                return ResourceManager.GetString("EuroCashError182", resourceCulture);
            }
        }
        
        public static string EuroCashError183 {
            get {
                return ResourceManager.GetString("EuroCashError183", resourceCulture);
            }
        }
        
        public static string EuroCashError184 {
            get {
                return ResourceManager.GetString("EuroCashError184", resourceCulture);
            }
        }
        
        public static string EuroCashError185 {
            get {
                return ResourceManager.GetString("EuroCashError185", resourceCulture);
            }
        }
        
        public static string EuroCashError186 {
            get {
                return ResourceManager.GetString("EuroCashError186", resourceCulture);
            }
        }
        
        public static string EuroCashError187 {
            get {
                return ResourceManager.GetString("EuroCashError187", resourceCulture);
            }
        }
        
        public static string EuroCashError188 {
            get {
                return ResourceManager.GetString("EuroCashError188", resourceCulture);
            }
        }
        
        public static string EuroCashError189 {
            get {
                return ResourceManager.GetString("EuroCashError189", resourceCulture);
            }
        }
        
        public static string EuroCashError190 {
            get {
                return ResourceManager.GetString("EuroCashError190", resourceCulture);
            }
        }
        
        public static string EuroCashError191 {
            get {
                return ResourceManager.GetString("EuroCashError191", resourceCulture);
            }
        }
        
        public static string EuroCashError192 {
            get {
                return ResourceManager.GetString("EuroCashError192", resourceCulture);
            }
        }
        
        public static string EuroCashError193 {
            get {
                return ResourceManager.GetString("EuroCashError193", resourceCulture);
            }
        }
        
        public static string EuroCashError194 {
            get {
                return ResourceManager.GetString("EuroCashError194", resourceCulture);
            }
        }
        
        public static string EuroCashError195 {
            get {
                return ResourceManager.GetString("EuroCashError195", resourceCulture);
            }
        }
        
        public static string EuroCashError300 {
            get {
                return ResourceManager.GetString("EuroCashError300", resourceCulture);
            }
        }
        
        public static string ExportJournalToExternDeviceQuestion {
            get {
                return ResourceManager.GetString("ExportJournalToExternDeviceQuestion", resourceCulture);
            }
        }
        
        public static string ExportJournalToExternDeviceStarted {
            get {
                return ResourceManager.GetString("ExportJournalToExternDeviceStarted", resourceCulture);
            }
        }
        
        public static string ExternalDevice {
            get {
                return ResourceManager.GetString("ExternalDevice", resourceCulture);
            }
        }
        
        public static string FileServer {
            get {
                return ResourceManager.GetString("FileServer", resourceCulture);
            }
        }
        
        public static string FileServerDesc {
            get {
                return ResourceManager.GetString("FileServerDesc", resourceCulture);
            }
        }
        
        public static string FileServerWatcher {
            get {
                return ResourceManager.GetString("FileServerWatcher", resourceCulture);
            }
        }
        
        public static string FileServerWatcherDesc {
            get {
                return ResourceManager.GetString("FileServerWatcherDesc", resourceCulture);
            }
        }
        
        public static string FinishingInProgress {
            get {
                return ResourceManager.GetString("FinishingInProgress", resourceCulture);
            }
        }
        
        public static string FiskalProVX520Desc {
            get {
                return ResourceManager.GetString("FiskalProVX520Desc", resourceCulture);
            }
        }

        public static string FPro_AdvancedSettingsCategory {
            get {
                return ResourceManager.GetString("FPro_AdvancedSettingsCategory", resourceCulture);
            }
        }

        public static string FPro_AppMode {
            get {
                return ResourceManager.GetString("FPro_AppMode", resourceCulture);
            }
        }

        public static string FPro_AppModeDesc {
            get {
                return ResourceManager.GetString("FPro_AppModeDesc", resourceCulture);
            }
        }

        public static string FPro_AppProtocol {
            get {
                return ResourceManager.GetString("FPro_AppProtocol", resourceCulture);
            }
        }

        public static string FPro_AppProtocolDesc {
            get {
                return ResourceManager.GetString("FPro_AppProtocolDesc", resourceCulture);
            }
        }

        public static string FPro_BadDateFormat {
            get {
                return ResourceManager.GetString("FPro_BadDateFormat", resourceCulture);
            }
        }

        public static string FPro_BadDisplayCursorSet {
            get {
                return ResourceManager.GetString("FPro_BadDisplayCursorSet", resourceCulture);
            }
        }

        public static string FPro_BadFormat {
            get {
                return ResourceManager.GetString("FPro_BadFormat", resourceCulture);
            }
        }

        public static string FPro_BadZReportNo {
            get {
                return ResourceManager.GetString("FPro_BadZReportNo", resourceCulture);
            }
        }

        public static string FPro_BankaZNeedOff {
            get {
                return ResourceManager.GetString("FPro_BankaZNeedOff", resourceCulture);
            }
        }

        public static string FPro_BasicCategory {
            get {
                return ResourceManager.GetString("FPro_BasicCategory", resourceCulture);
            }
        }

        public static string FPro_BillCategory {
            get {
                return ResourceManager.GetString("FPro_BillCategory", resourceCulture);
            }
        }

        public static string FPro_BillPaymentsError {
            get {
                return ResourceManager.GetString("FPro_BillPaymentsError", resourceCulture);
            }
        }

        public static string FPro_CantChangeDateTime {
            get {
                return ResourceManager.GetString("FPro_CantChangeDateTime", resourceCulture);
            }
        }

        public static string FPro_CashDrawer {
            get {
                return ResourceManager.GetString("FPro_CashDrawer", resourceCulture);
            }
        }

        public static string FPro_CashDrawerDesc {
            get {
                return ResourceManager.GetString("FPro_CashDrawerDesc", resourceCulture);
            }
        }

        public static string FPro_CashDrawerOpen {
            get {
                return ResourceManager.GetString("FPro_CashDrawerOpen", resourceCulture);
            }
        }

        public static string FPro_CashDrawerOpenDesc {
            get {
                return ResourceManager.GetString("FPro_CashDrawerOpenDesc", resourceCulture);
            }
        }

        public static string FPro_CashInNotAllowed {
            get {
                return ResourceManager.GetString("FPro_CashInNotAllowed", resourceCulture);
            }
        }

        public static string FPro_CeckTime {
            get {
                return ResourceManager.GetString("FPro_CeckTime", resourceCulture);
            }
        }

        public static string FPro_CeckTimeDesc {
            get {
                return ResourceManager.GetString("FPro_CeckTimeDesc", resourceCulture);
            }
        }

        public static string FPro_CheckDeviceInterval {
            get {
                return ResourceManager.GetString("FPro_CheckDeviceInterval", resourceCulture);
            }
        }

        public static string FPro_CheckDeviceIntervalDesc {
            get {
                return ResourceManager.GetString("FPro_CheckDeviceIntervalDesc", resourceCulture);
            }
        }

        public static string FPro_CommBadAnswer {
            get {
                return ResourceManager.GetString("FPro_CommBadAnswer", resourceCulture);
            }
        }

        public static string FPro_CommBadCountAnswer {
            get {
                return ResourceManager.GetString("FPro_CommBadCountAnswer", resourceCulture);
            }
        }

        public static string FPro_CommBadRequestParams {
            get {
                return ResourceManager.GetString("FPro_CommBadRequestParams", resourceCulture);
            }
        }

        public static string FPro_CommCantConnect {
            get {
                return ResourceManager.GetString("FPro_CommCantConnect", resourceCulture);
            }
        }

        public static string FPro_CommCardPayment {
            get {
                return ResourceManager.GetString("FPro_CommCardPayment", resourceCulture);
            }
        }

        public static string FPro_CommCartPaymentSuccess {
            get {
                return ResourceManager.GetString("FPro_CommCartPaymentSuccess", resourceCulture);
            }
        }

        public static string FPro_CommCRCBad {
            get {
                return ResourceManager.GetString("FPro_CommCRCBad", resourceCulture);
            }
        }

        public static string FPro_CommDeviceOccupied {
            get {
                return ResourceManager.GetString("FPro_CommDeviceOccupied", resourceCulture);
            }
        }

        public static string FPro_CommDeviceOccupiedTimeout {
            get {
                return ResourceManager.GetString("FPro_CommDeviceOccupiedTimeout", resourceCulture);
            }
        }

        public static string FPro_CommError {
            get {
                return ResourceManager.GetString("FPro_CommError", resourceCulture);
            }
        }

        public static string FPro_CommError2 {
            get {
                return ResourceManager.GetString("FPro_CommError2", resourceCulture);
            }
        }

        public static string FPro_CommErrorTime {
            get {
                return ResourceManager.GetString("FPro_CommErrorTime", resourceCulture);
            }
        }

        public static string FPro_CommFatalError {
            get {
                return ResourceManager.GetString("FPro_CommFatalError", resourceCulture);
            }
        }

        public static string FPro_CommFiscalError {
            get {
                return ResourceManager.GetString("FPro_CommFiscalError", resourceCulture);
            }
        }

        public static string FPro_CommFMError {
            get {
                return ResourceManager.GetString("FPro_CommFMError", resourceCulture);
            }
        }

        public static string FPro_CommInfo {
            get {
                return ResourceManager.GetString("FPro_CommInfo", resourceCulture);
            }
        }

        public static string FPro_CommIPNotFound {
            get {
                return ResourceManager.GetString("FPro_CommIPNotFound", resourceCulture);
            }
        }

        public static string FPro_CommLastPaperCancel {
            get {
                return ResourceManager.GetString("FPro_CommLastPaperCancel", resourceCulture);
            }
        }

        public static string FPro_CommLenght {
            get {
                return ResourceManager.GetString("FPro_CommLenght", resourceCulture);
            }
        }

        public static string FPro_CommMasterReset {
            get {
                return ResourceManager.GetString("FPro_CommMasterReset", resourceCulture);
            }
        }

        public static string FPro_CommNeedZReport {
            get {
                return ResourceManager.GetString("FPro_CommNeedZReport", resourceCulture);
            }
        }

        public static string FPro_CommNeedZReport2 {
            get {
                return ResourceManager.GetString("FPro_CommNeedZReport2", resourceCulture);
            }
        }

        public static string FPro_CommNonReadableAnswer {
            get {
                return ResourceManager.GetString("FPro_CommNonReadableAnswer", resourceCulture);
            }
        }

        public static string FPro_CommNotAllowed {
            get {
                return ResourceManager.GetString("FPro_CommNotAllowed", resourceCulture);
            }
        }

        public static string FPro_CommNotAnswer {
            get {
                return ResourceManager.GetString("FPro_CommNotAnswer", resourceCulture);
            }
        }

        public static string FPro_CommNotConnection {
            get {
                return ResourceManager.GetString("FPro_CommNotConnection", resourceCulture);
            }
        }

        public static string FPro_CommNotIP {
            get {
                return ResourceManager.GetString("FPro_CommNotIP", resourceCulture);
            }
        }

        public static string FPro_CommNotPort {
            get {
                return ResourceManager.GetString("FPro_CommNotPort", resourceCulture);
            }
        }

        public static string FPro_CommNotSumDoklad {
            get {
                return ResourceManager.GetString("FPro_CommNotSumDoklad", resourceCulture);
            }
        }

        public static string FPro_CommOK {
            get {
                return ResourceManager.GetString("FPro_CommOK", resourceCulture);
            }
        }

        public static string FPro_CommOpenDay {
            get {
                return ResourceManager.GetString("FPro_CommOpenDay", resourceCulture);
            }
        }

        public static string FPro_CommPaperError {
            get {
                return ResourceManager.GetString("FPro_CommPaperError", resourceCulture);
            }
        }

        public static string FPro_CommPaperOut {
            get {
                return ResourceManager.GetString("FPro_CommPaperOut", resourceCulture);
            }
        }

        public static string FPro_CommPaymentError {
            get {
                return ResourceManager.GetString("FPro_CommPaymentError", resourceCulture);
            }
        }

        public static string FPro_CommTimeSet {
            get {
                return ResourceManager.GetString("FPro_CommTimeSet", resourceCulture);
            }
        }

        public static string FPro_CommTypeTCP {
            get {
                return ResourceManager.GetString("FPro_CommTypeTCP", resourceCulture);
            }
        }

        public static string FPro_CommTypeUSB {
            get {
                return ResourceManager.GetString("FPro_CommTypeUSB", resourceCulture);
            }
        }

        public static string FPro_CommUnknowError {
            get {
                return ResourceManager.GetString("FPro_CommUnknowError", resourceCulture);
            }
        }

        public static string FPro_CommZReportOne {
            get {
                return ResourceManager.GetString("FPro_CommZReportOne", resourceCulture);
            }
        }

        public static string FPro_CopyInvoice {
            get {
                return ResourceManager.GetString("FPro_CopyInvoice", resourceCulture);
            }
        }

        public static string FPro_CopyInvoiceDesc {
            get {
                return ResourceManager.GetString("FPro_CopyInvoiceDesc", resourceCulture);
            }
        }

        public static string FPro_DataNotFound {
            get {
                return ResourceManager.GetString("FPro_DataNotFound", resourceCulture);
            }
        }

        public static string FPro_DeviceMode {
            get {
                return ResourceManager.GetString("FPro_DeviceMode", resourceCulture);
            }
        }

        public static string FPro_DeviceModeECRDesc {
            get {
                return ResourceManager.GetString("FPro_DeviceModeECRDesc", resourceCulture);
            }
        }

        public static string FPro_DeviceModeFPDesc {
            get {
                return ResourceManager.GetString("FPro_DeviceModeFPDesc", resourceCulture);
            }
        }

        public static string FPro_DeviceModePTDesc {
            get {
                return ResourceManager.GetString("FPro_DeviceModePTDesc", resourceCulture);
            }
        }

        public static string FPro_DevicePayments {
            get {
                return ResourceManager.GetString("FPro_DevicePayments", resourceCulture);
            }
        }

        public static string FPro_Discount {
            get {
                return ResourceManager.GetString("FPro_Discount", resourceCulture);
            }
        }

        public static string FPro_DiscountEnd {
            get {
                return ResourceManager.GetString("FPro_DiscountEnd", resourceCulture);
            }
        }

        public static string FPro_DiscountEndDesc {
            get {
                return ResourceManager.GetString("FPro_DiscountEndDesc", resourceCulture);
            }
        }

        public static string FPro_DiscountText {
            get {
                return ResourceManager.GetString("FPro_DiscountText", resourceCulture);
            }
        }

        public static string FPro_DiscountTextDefault {
            get {
                return ResourceManager.GetString("FPro_DiscountTextDefault", resourceCulture);
            }
        }

        public static string FPro_DiscountTextDesc {
            get {
                return ResourceManager.GetString("FPro_DiscountTextDesc", resourceCulture);
            }
        }

        public static string FPro_DiscountTextInfo {
            get {
                return ResourceManager.GetString("FPro_DiscountTextInfo", resourceCulture);
            }
        }

        public static string FPro_DiscountTextInfoDesc {
            get {
                return ResourceManager.GetString("FPro_DiscountTextInfoDesc", resourceCulture);
            }
        }

        public static string FPro_DisplayCol {
            get {
                return ResourceManager.GetString("FPro_DisplayCol", resourceCulture);
            }
        }

        public static string FPro_DisplayColDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayColDesc", resourceCulture);
            }
        }

        public static string FPro_DisplayDiscountPer {
            get {
                return ResourceManager.GetString("FPro_DisplayDiscountPer", resourceCulture);
            }
        }

        public static string FPro_DisplayDiscountPerDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayDiscountPerDesc", resourceCulture);
            }
        }

        public static string FPro_DisplayExt {
            get {
                return ResourceManager.GetString("FPro_DisplayExt", resourceCulture);
            }
        }

        public static string FPro_DisplayExtDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayExtDesc", resourceCulture);
            }
        }

        public static string FPro_DisplayKod {
            get {
                return ResourceManager.GetString("FPro_DisplayKod", resourceCulture);
            }
        }

        public static string FPro_DisplayKodDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayKodDesc", resourceCulture);
            }
        }

        public static string FPro_DisplayText1 {
            get {
                return ResourceManager.GetString("FPro_DisplayText1", resourceCulture);
            }
        }

        public static string FPro_DisplayText1Def {
            get {
                return ResourceManager.GetString("FPro_DisplayText1Def", resourceCulture);
            }
        }

        public static string FPro_DisplayText1Desc {
            get {
                return ResourceManager.GetString("FPro_DisplayText1Desc", resourceCulture);
            }
        }

        public static string FPro_DisplayText2 {
            get {
                return ResourceManager.GetString("FPro_DisplayText2", resourceCulture);
            }
        }

        public static string FPro_DisplayText2Def {
            get {
                return ResourceManager.GetString("FPro_DisplayText2Def", resourceCulture);
            }
        }

        public static string FPro_DisplayText2Desc {
            get {
                return ResourceManager.GetString("FPro_DisplayText2Desc", resourceCulture);
            }
        }

        public static string FPro_EKasaBlockActDoklad {
            get {
                return ResourceManager.GetString("FPro_EKasaBlockActDoklad", resourceCulture);
            }
        }

        public static string FPro_EKasaBlockDoklad {
            get {
                return ResourceManager.GetString("FPro_EKasaBlockDoklad", resourceCulture);
            }
        }

        public static string FPro_EKasaMode {
            get {
                return ResourceManager.GetString("FPro_EKasaMode", resourceCulture);
            }
        }

        public static string FPro_EKasaModeDesc {
            get {
                return ResourceManager.GetString("FPro_EKasaModeDesc", resourceCulture);
            }
        }

        public static string FPro_EKasaOfflineDataSending {
            get {
                return ResourceManager.GetString("FPro_EKasaOfflineDataSending", resourceCulture);
            }
        }

        public static string FPro_FontsPattern {
            get {
                return ResourceManager.GetString("FPro_FontsPattern", resourceCulture);
            }
        }

        public static string FPro_FontsPatternDesc {
            get {
                return ResourceManager.GetString("FPro_FontsPatternDesc", resourceCulture);
            }
        }

        public static string FPro_FPFiscal {
            get {
                return ResourceManager.GetString("FPro_FPFiscal", resourceCulture);
            }
        }

        public static string FPro_FPNonFiscal {
            get {
                return ResourceManager.GetString("FPro_FPNonFiscal", resourceCulture);
            }
        }

        public static string FPro_IdemCode {
            get {
                return ResourceManager.GetString("FPro_IdemCode", resourceCulture);
            }
        }

        public static string FPro_IdemCodeDesc {
            get {
                return ResourceManager.GetString("FPro_IdemCodeDesc", resourceCulture);
            }
        }

        public static string FPro_IdemCodeRow {
            get {
                return ResourceManager.GetString("FPro_IdemCodeRow", resourceCulture);
            }
        }

        public static string FPro_IdemCodeRowDesc {
            get {
                return ResourceManager.GetString("FPro_IdemCodeRowDesc", resourceCulture);
            }
        }

        public static string FPro_IPAddress {
            get {
                return ResourceManager.GetString("FPro_IPAddress", resourceCulture);
            }
        }

        public static string FPro_IPAddressDesc {
            get {
                return ResourceManager.GetString("FPro_IPAddressDesc", resourceCulture);
            }
        }
    }
}
