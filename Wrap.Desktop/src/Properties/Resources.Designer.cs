namespace Wrap.Desktop.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Wrap.Desktop.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string About_AboutApp {
            get {
                return ResourceManager.GetString("About_AboutApp", resourceCulture);
            }
        }
        internal static string About_Support {
            get {
                return ResourceManager.GetString("About_Support", resourceCulture);
            }
        }
        internal static string About_SupportEmail {
            get {
                return ResourceManager.GetString("About_SupportEmail", resourceCulture);
            }
        }
        internal static string About_WWW {
            get {
                return ResourceManager.GetString("About_WWW", resourceCulture);
            }
        }
        internal static string ActionStoppedByUser {
            get {
                return ResourceManager.GetString("ActionStoppedByUser", resourceCulture);
            }
        }
        internal static string AddDevice {
            get {
                return ResourceManager.GetString("AddDevice", resourceCulture);
            }
        }
        internal static string AddItemDesc {
            get {
                return ResourceManager.GetString("AddItemDesc", resourceCulture);
            }
        }
        internal static string AddItemShortcut {
            get {
                return ResourceManager.GetString("AddItemShortcut", resourceCulture);
            }
        }
        internal static string AppDataFolder {
            get {
                return ResourceManager.GetString("AppDataFolder", resourceCulture);
            }
        }
        internal static string AppLanguageSetup {
            get {
                return ResourceManager.GetString("AppLanguageSetup", resourceCulture);
            }
        }
        internal static string ApplicationIsAlreadyRunning {
            get {
                return ResourceManager.GetString("ApplicationIsAlreadyRunning", resourceCulture);
            }
        }
        internal static string ApplicationSettings {
            get {
                return ResourceManager.GetString("ApplicationSettings", resourceCulture);
            }
        }
        internal static string AppStartDesc {
            get {
                return ResourceManager.GetString("AppStartDesc", resourceCulture);
            }
        }
        internal static string AppTLSSetup11 {
            get {
                return ResourceManager.GetString("AppTLSSetup11", resourceCulture);
            }
        }
        internal static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap back_32x32 {
            get {
                object obj = ResourceManager.GetObject("back_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap back_disabled_32x32 {
            get {
                object obj = ResourceManager.GetObject("back_disabled_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string BarCodeStringPositionAboveCode {
            get {
                return ResourceManager.GetString("BarCodeStringPositionAboveCode", resourceCulture);
            }
        }
        internal static string BarCodeStringPositionBelowCode {
            get {
                return ResourceManager.GetString("BarCodeStringPositionBelowCode", resourceCulture);
            }
        }
        internal static string BarCodeStringPositionHide {
            get {
                return ResourceManager.GetString("BarCodeStringPositionHide", resourceCulture);
            }
        }
        internal static string Bill {
            get {
                return ResourceManager.GetString("Bill", resourceCulture);
            }
        }
        internal static string BillFormatDateTitle {
            get {
                return ResourceManager.GetString("BillFormatDateTitle", resourceCulture);
            }
        }
        internal static string BillFormatDiscontTitle {
            get {
                return ResourceManager.GetString("BillFormatDiscontTitle", resourceCulture);
            }
        }
        internal static string BillFormatTextDiscontTitle {
            get {
                return ResourceManager.GetString("BillFormatTextDiscontTitle", resourceCulture);
            }
        }
        internal static string BillFormatTotalTitle {
            get {
                return ResourceManager.GetString("BillFormatTotalTitle", resourceCulture);
            }
        }
        internal static string BillPrintingFailed {
            get {
                return ResourceManager.GetString("BillPrintingFailed", resourceCulture);
            }
        }
        internal static string BillPrintingStarted {
            get {
                return ResourceManager.GetString("BillPrintingStarted", resourceCulture);
            }
        }
        internal static string BillTotal {
            get {
                return ResourceManager.GetString("BillTotal", resourceCulture);
            }
        }
        internal static string BixolonSRP275Desc {
            get {
                return ResourceManager.GetString("BixolonSRP275Desc", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap border_bottom {
            get {
                object obj = ResourceManager.GetObject("border_bottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_left {
            get {
                object obj = ResourceManager.GetObject("border_left", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_left_bottom {
            get {
                object obj = ResourceManager.GetObject("border_left_bottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_left_top {
            get {
                object obj = ResourceManager.GetObject("border_left_top", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_right {
            get {
                object obj = ResourceManager.GetObject("border_right", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_right_bottom {
            get {
                object obj = ResourceManager.GetObject("border_right_bottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_right_top {
            get {
                object obj = ResourceManager.GetObject("border_right_top", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap border_top {
            get {
                object obj = ResourceManager.GetObject("border_top", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap bullet_arrow_down {
            get {
                object obj = ResourceManager.GetObject("bullet_arrow_down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string Button_CommunicationTest {
            get {
                return ResourceManager.GetString("Button_CommunicationTest", resourceCulture);
            }
        }
        internal static string Button_PrintTextFormats {
            get {
                return ResourceManager.GetString("Button_PrintTextFormats", resourceCulture);
            }
        }
        internal static string Button_PrintTextFormatsDesc {
            get {
                return ResourceManager.GetString("Button_PrintTextFormatsDesc", resourceCulture);
            }
        }
        internal static string CashInInProgress {
            get {
                return ResourceManager.GetString("CashInInProgress", resourceCulture);
            }
        }
        internal static string CashInValueFormatIncorrect {
            get {
                return ResourceManager.GetString("CashInValueFormatIncorrect", resourceCulture);
            }
        }
        internal static string CashOutInProgress {
            get {
                return ResourceManager.GetString("CashOutInProgress", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest01 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest01", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest02 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest02", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest03 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest03", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest04 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest04", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest05 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest05", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest06 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest06", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest07 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest07", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest08 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest08", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest09 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest09", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest10 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest10", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest11 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest11", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest12 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest12", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest13 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest13", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest14 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest14", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest15 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest15", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest16 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest16", resourceCulture);
            }
        }
        internal static string CashPriinter_TextTest17 {
            get {
                return ResourceManager.GetString("CashPriinter_TextTest17", resourceCulture);
            }
        }
        internal static string CashPrinter_AdvancedSettings {
            get {
                return ResourceManager.GetString("CashPrinter_AdvancedSettings", resourceCulture);
            }
        }
        internal static string CashPrinter_AdvancedSettingsCategory {
            get {
                return ResourceManager.GetString("CashPrinter_AdvancedSettingsCategory", resourceCulture);
            }
        }
        internal static string CashPrinter_AdvancedSettingsDesc {
            get {
                return ResourceManager.GetString("CashPrinter_AdvancedSettingsDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeAllow {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeAllow", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeAllowDesc {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeAllowDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeCategory {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeCategory", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeHeight {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeHeight", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeHeightDesc {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeHeightDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeTextPosition {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeTextPosition", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeTextPositionDesc {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeTextPositionDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeType {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeType", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeTypeDesc {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeTypeDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeWidth {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeWidth", resourceCulture);
            }
        }
        internal static string CashPrinter_BarCodeWidthDesc {
            get {
                return ResourceManager.GetString("CashPrinter_BarCodeWidthDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_BasicCategory {
            get {
                return ResourceManager.GetString("CashPrinter_BasicCategory", resourceCulture);
            }
        }
        internal static string CashPrinter_BillCategory {
            get {
                return ResourceManager.GetString("CashPrinter_BillCategory", resourceCulture);
            }
        }
        internal static string CashPrinter_BrokenCutter {
            get {
                return ResourceManager.GetString("CashPrinter_BrokenCutter", resourceCulture);
            }
        }
        internal static string CashPrinter_CodePage {
            get {
                return ResourceManager.GetString("CashPrinter_CodePage", resourceCulture);
            }
        }
        internal static string CashPrinter_CodePageDesc {
            get {
                return ResourceManager.GetString("CashPrinter_CodePageDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_ConvertType {
            get {
                return ResourceManager.GetString("CashPrinter_ConvertType", resourceCulture);
            }
        }
        internal static string CashPrinter_ConvertTypeDesc {
            get {
                return ResourceManager.GetString("CashPrinter_ConvertTypeDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_CutSequence {
            get {
                return ResourceManager.GetString("CashPrinter_CutSequence", resourceCulture);
            }
        }
        internal static string CashPrinter_CutSequenceDesc {
            get {
                return ResourceManager.GetString("CashPrinter_CutSequenceDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_DataBits {
            get {
                return ResourceManager.GetString("CashPrinter_DataBits", resourceCulture);
            }
        }
        internal static string CashPrinter_DisableFormats {
            get {
                return ResourceManager.GetString("CashPrinter_DisableFormats", resourceCulture);
            }
        }
        internal static string CashPrinter_DisableFormatsDesc {
            get {
                return ResourceManager.GetString("CashPrinter_DisableFormatsDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountAsText {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountAsText", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountAsTextDesc {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountAsTextDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountItem {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountItem", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountItemDesc {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountItemDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountText {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountText", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountTextDefault {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountTextDefault", resourceCulture);
            }
        }
        internal static string CashPrinter_DiscountTextDesc {
            get {
                return ResourceManager.GetString("CashPrinter_DiscountTextDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_DrawerConnectorType {
            get {
                return ResourceManager.GetString("CashPrinter_DrawerConnectorType", resourceCulture);
            }
        }
        internal static string CashPrinter_DrawerConnectorTypeDesc {
            get {
                return ResourceManager.GetString("CashPrinter_DrawerConnectorTypeDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_DrawerSequence {
            get {
                return ResourceManager.GetString("CashPrinter_DrawerSequence", resourceCulture);
            }
        }
        internal static string CashPrinter_DrawerSequenceDesc {
            get {
                return ResourceManager.GetString("CashPrinter_DrawerSequenceDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_Enters {
            get {
                return ResourceManager.GetString("CashPrinter_Enters", resourceCulture);
            }
        }
        internal static string CashPrinter_EntersDesc {
            get {
                return ResourceManager.GetString("CashPrinter_EntersDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_ExternalDisplayCodes {
            get {
                return ResourceManager.GetString("CashPrinter_ExternalDisplayCodes", resourceCulture);
            }
        }
        internal static string CashPrinter_ExternalDisplayCodesDesc {
            get {
                return ResourceManager.GetString("CashPrinter_ExternalDisplayCodesDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_FontALength {
            get {
                return ResourceManager.GetString("CashPrinter_FontALength", resourceCulture);
            }
        }
        internal static string CashPrinter_FontALengthDesc {
            get {
                return ResourceManager.GetString("CashPrinter_FontALengthDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_FontBLength {
            get {
                return ResourceManager.GetString("CashPrinter_FontBLength", resourceCulture);
            }
        }
        internal static string CashPrinter_FontBLengthDesc {
            get {
                return ResourceManager.GetString("CashPrinter_FontBLengthDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_FontFormatsAlternativeFontColour {
            get {
                return ResourceManager.GetString("CashPrinter_FontFormatsAlternativeFontColour", resourceCulture);
            }
        }
        internal static string CashPrinter_FontFormatsAlternativeFontSize {
            get {
                return ResourceManager.GetString("CashPrinter_FontFormatsAlternativeFontSize", resourceCulture);
            }
        }
        internal static string CashPrinter_FontFormatsAlternativeFontSizeAndColour {
            get {
                return ResourceManager.GetString("CashPrinter_FontFormatsAlternativeFontSizeAndColour", resourceCulture);
            }
        }
        internal static string CashPrinter_FontFormatsDesc {
            get {
                return ResourceManager.GetString("CashPrinter_FontFormatsDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_FontFormatsNonFiscalText {
            get {
                return ResourceManager.GetString("CashPrinter_FontFormatsNonFiscalText", resourceCulture);
            }
        }
        internal static string CashPrinter_FontFormatsTitle {
            get {
                return ResourceManager.GetString("CashPrinter_FontFormatsTitle", resourceCulture);
            }
        }
        internal static string CashPrinter_Footer {
            get {
                return ResourceManager.GetString("CashPrinter_Footer", resourceCulture);
            }
        }
        internal static string CashPrinter_FooterDesc {
            get {
                return ResourceManager.GetString("CashPrinter_FooterDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_Header {
            get {
                return ResourceManager.GetString("CashPrinter_Header", resourceCulture);
            }
        }
        internal static string CashPrinter_HeaderDesc {
            get {
                return ResourceManager.GetString("CashPrinter_HeaderDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_HWProblem {
            get {
                return ResourceManager.GetString("CashPrinter_HWProblem", resourceCulture);
            }
        }
        internal static string CashPrinter_IPAddres {
            get {
                return ResourceManager.GetString("CashPrinter_IPAddres", resourceCulture);
            }
        }
        internal static string CashPrinter_IPAddresDesc {
            get {
                return ResourceManager.GetString("CashPrinter_IPAddresDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_Logo {
            get {
                return ResourceManager.GetString("CashPrinter_Logo", resourceCulture);
            }
        }
        internal static string CashPrinter_LogoDesc {
            get {
                return ResourceManager.GetString("CashPrinter_LogoDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_LogoSequence {
            get {
                return ResourceManager.GetString("CashPrinter_LogoSequence", resourceCulture);
            }
        }
        internal static string CashPrinter_LogoSequenceDesc {
            get {
                return ResourceManager.GetString("CashPrinter_LogoSequenceDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_NoPaper {
            get {
                return ResourceManager.GetString("CashPrinter_NoPaper", resourceCulture);
            }
        }
        internal static string CashPrinter_NoPaperSoon {
            get {
                return ResourceManager.GetString("CashPrinter_NoPaperSoon", resourceCulture);
            }
        }
        internal static string CashPrinter_OpenCover {
            get {
                return ResourceManager.GetString("CashPrinter_OpenCover", resourceCulture);
            }
        }
        internal static string CashPrinter_OpenDrawer {
            get {
                return ResourceManager.GetString("CashPrinter_OpenDrawer", resourceCulture);
            }
        }
        internal static string CashPrinter_OpenDrawerDesc {
            get {
                return ResourceManager.GetString("CashPrinter_OpenDrawerDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_Parity {
            get {
                return ResourceManager.GetString("CashPrinter_Parity", resourceCulture);
            }
        }
        internal static string CashPrinter_PortNumber {
            get {
                return ResourceManager.GetString("CashPrinter_PortNumber", resourceCulture);
            }
        }
        internal static string CashPrinter_PortNumberDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PortNumberDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PortType {
            get {
                return ResourceManager.GetString("CashPrinter_PortType", resourceCulture);
            }
        }
        internal static string CashPrinter_PortTypeDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PortTypeDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrintCategory {
            get {
                return ResourceManager.GetString("CashPrinter_PrintCategory", resourceCulture);
            }
        }
        internal static string CashPrinter_PrintCodeAlone {
            get {
                return ResourceManager.GetString("CashPrinter_PrintCodeAlone", resourceCulture);
            }
        }
        internal static string CashPrinter_PrintCodeAloneDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PrintCodeAloneDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrintCodes {
            get {
                return ResourceManager.GetString("CashPrinter_PrintCodes", resourceCulture);
            }
        }
        internal static string CashPrinter_PrintCodesDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PrintCodesDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterName {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterName", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterNameDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterNameDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterNameMissing {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterNameMissing", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterNameNotFound {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterNameNotFound", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterNameNotSet {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterNameNotSet", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterProtocol {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterProtocol", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterProtocolDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterProtocolDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterState {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterState", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterStateDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterStateDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterType {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterType", resourceCulture);
            }
        }
        internal static string CashPrinter_PrinterTypeDesc {
            get {
                return ResourceManager.GetString("CashPrinter_PrinterTypeDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_PrintingBroken {
            get {
                return ResourceManager.GetString("CashPrinter_PrintingBroken", resourceCulture);
            }
        }
        internal static string CashPrinter_ShowPercentage {
            get {
                return ResourceManager.GetString("CashPrinter_ShowPercentage", resourceCulture);
            }
        }
        internal static string CashPrinter_ShowPercentageDesc {
            get {
                return ResourceManager.GetString("CashPrinter_ShowPercentageDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_Speed {
            get {
                return ResourceManager.GetString("CashPrinter_Speed", resourceCulture);
            }
        }
        internal static string CashPrinter_SpeedDesc {
            get {
                return ResourceManager.GetString("CashPrinter_SpeedDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_StateCheckFailed {
            get {
                return ResourceManager.GetString("CashPrinter_StateCheckFailed", resourceCulture);
            }
        }
        internal static string CashPrinter_StopBits {
            get {
                return ResourceManager.GetString("CashPrinter_StopBits", resourceCulture);
            }
        }
        internal static string CashPrinter_StuckPaper {
            get {
                return ResourceManager.GetString("CashPrinter_StuckPaper", resourceCulture);
            }
        }
        internal static string CashPrinter_TCPPort {
            get {
                return ResourceManager.GetString("CashPrinter_TCPPort", resourceCulture);
            }
        }
        internal static string CashPrinter_TCPPortDesc {
            get {
                return ResourceManager.GetString("CashPrinter_TCPPortDesc", resourceCulture);
            }
        }
        internal static string CashPrinter_TestSuccess {
            get {
                return ResourceManager.GetString("CashPrinter_TestSuccess", resourceCulture);
            }
        }
        internal static string CashPrinter_UnknownHWProblem {
            get {
                return ResourceManager.GetString("CashPrinter_UnknownHWProblem", resourceCulture);
            }
        }
        internal static string CashPrinter_WrongState {
            get {
                return ResourceManager.GetString("CashPrinter_WrongState", resourceCulture);
            }
        }
        internal static string CashPrinterCommTypeRS232 {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeRS232", resourceCulture);
            }
        }
        internal static string CashPrinterCommTypeTCPIP {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeTCPIP", resourceCulture);
            }
        }
        internal static string CashPrinterCommTypeWindowsPrinter {
            get {
                return ResourceManager.GetString("CashPrinterCommTypeWindowsPrinter", resourceCulture);
            }
        }
        internal static string CashPrinterLogoPositionBottom {
            get {
                return ResourceManager.GetString("CashPrinterLogoPositionBottom", resourceCulture);
            }
        }
        internal static string CashPrinterLogoPositionNone {
            get {
                return ResourceManager.GetString("CashPrinterLogoPositionNone", resourceCulture);
            }
        }
        internal static string CashPrinterLogoPositionTop {
            get {
                return ResourceManager.GetString("CashPrinterLogoPositionTop", resourceCulture);
            }
        }
        internal static string CashPrinterTypeNone {
            get {
                return ResourceManager.GetString("CashPrinterTypeNone", resourceCulture);
            }
        }
        internal static string CashPrinterTypeNoSet {
            get {
                return ResourceManager.GetString("CashPrinterTypeNoSet", resourceCulture);
            }
        }
        internal static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        internal static string CloseSettingsDesc {
            get {
                return ResourceManager.GetString("CloseSettingsDesc", resourceCulture);
            }
        }
        internal static string CloudTest_Block {
            get {
                return ResourceManager.GetString("CloudTest_Block", resourceCulture);
            }
        }
        internal static string CloudTest_Deactive {
            get {
                return ResourceManager.GetString("CloudTest_Deactive", resourceCulture);
            }
        }
        internal static string CloudTest_NotFound {
            get {
                return ResourceManager.GetString("CloudTest_NotFound", resourceCulture);
            }
        }
        internal static string CloudTest_Offline {
            get {
                return ResourceManager.GetString("CloudTest_Offline", resourceCulture);
            }
        }
        internal static string CloudTest_Online {
            get {
                return ResourceManager.GetString("CloudTest_Online", resourceCulture);
            }
        }
        internal static string CloudTestSucessful {
            get {
                return ResourceManager.GetString("CloudTestSucessful", resourceCulture);
            }
        }
        internal static string CloudValidationInProgress {
            get {
                return ResourceManager.GetString("CloudValidationInProgress", resourceCulture);
            }
        }
        internal static string CloudValidationStarted {
            get {
                return ResourceManager.GetString("CloudValidationStarted", resourceCulture);
            }
        }
        internal static string CloudValidationSuccess {
            get {
                return ResourceManager.GetString("CloudValidationSuccess", resourceCulture);
            }
        }
        internal static string CloudValidationTimeout {
            get {
                return ResourceManager.GetString("CloudValidationTimeout", resourceCulture);
            }
        }
        internal static string CodePageTypeCustom {
            get {
                return ResourceManager.GetString("CodePageTypeCustom", resourceCulture);
            }
        }
        internal static string CommandAppExit {
            get {
                return ResourceManager.GetString("CommandAppExit", resourceCulture);
            }
        }
        internal static string CommandAppMax {
            get {
                return ResourceManager.GetString("CommandAppMax", resourceCulture);
            }
        }
        internal static string CommandAppMin {
            get {
                return ResourceManager.GetString("CommandAppMin", resourceCulture);
            }
        }
        internal static string CommandCashIn {
            get {
                return ResourceManager.GetString("CommandCashIn", resourceCulture);
            }
        }
        internal static string CommandCashOut {
            get {
                return ResourceManager.GetString("CommandCashOut", resourceCulture);
            }
        }
        internal static string CommandCheckPrintState {
            get {
                return ResourceManager.GetString("CommandCheckPrintState", resourceCulture);
            }
        }
        internal static string CommandCheckState {
            get {
                return ResourceManager.GetString("CommandCheckState", resourceCulture);
            }
        }
        internal static string CommandCheckState2 {
            get {
                return ResourceManager.GetString("CommandCheckState2", resourceCulture);
            }
        }
        internal static string CommandClearJournal {
            get {
                return ResourceManager.GetString("CommandClearJournal", resourceCulture);
            }
        }
        internal static string CommandConfirmInspectionRequest {
            get {
                return ResourceManager.GetString("CommandConfirmInspectionRequest", resourceCulture);
            }
        }
        internal static string CommandCopyDayReport {
            get {
                return ResourceManager.GetString("CommandCopyDayReport", resourceCulture);
            }
        }
        internal static string CommandCopyMonthReport {
            get {
                return ResourceManager.GetString("CommandCopyMonthReport", resourceCulture);
            }
        }
        internal static string CommandDayReport {
            get {
                return ResourceManager.GetString("CommandDayReport", resourceCulture);
            }
        }
        internal static string CommandDisplayClear {
            get {
                return ResourceManager.GetString("CommandDisplayClear", resourceCulture);
            }
        }
        internal static string CommandDisplayRunDemo {
            get {
                return ResourceManager.GetString("CommandDisplayRunDemo", resourceCulture);
            }
        }
        internal static string CommandDisplaySaleItem {
            get {
                return ResourceManager.GetString("CommandDisplaySaleItem", resourceCulture);
            }
        }
        internal static string CommandDisplayShowText {
            get {
                return ResourceManager.GetString("CommandDisplayShowText", resourceCulture);
            }
        }
        internal static string CommandDisplayTotal {
            get {
                return ResourceManager.GetString("CommandDisplayTotal", resourceCulture);
            }
        }
        internal static string CommandDisposeDriver {
            get {
                return ResourceManager.GetString("CommandDisposeDriver", resourceCulture);
            }
        }
        internal static string CommandEET {
            get {
                return ResourceManager.GetString("CommandEET", resourceCulture);
            }
        }
        internal static string CommandExportJournalToExternDevice {
            get {
                return ResourceManager.GetString("CommandExportJournalToExternDevice", resourceCulture);
            }
        }
        internal static string CommandFormatIncorrect {
            get {
                return ResourceManager.GetString("CommandFormatIncorrect", resourceCulture);
            }
        }
        internal static string CommandGetJournalMemoryState {
            get {
                return ResourceManager.GetString("CommandGetJournalMemoryState", resourceCulture);
            }
        }
        internal static string CommandGetLastBillNo {
            get {
                return ResourceManager.GetString("CommandGetLastBillNo", resourceCulture);
            }
        }
        internal static string CommandGetVersion {
            get {
                return ResourceManager.GetString("CommandGetVersion", resourceCulture);
            }
        }
        internal static string CommandInProgress {
            get {
                return ResourceManager.GetString("CommandInProgress", resourceCulture);
            }
        }
        internal static string CommandInProgressPleaseWait {
            get {
                return ResourceManager.GetString("CommandInProgressPleaseWait", resourceCulture);
            }
        }
        internal static string CommandInProgressWithWaiting {
            get {
                return ResourceManager.GetString("CommandInProgressWithWaiting", resourceCulture);
            }
        }
        internal static string CommandIsDrawerOpened {
            get {
                return ResourceManager.GetString("CommandIsDrawerOpened", resourceCulture);
            }
        }
        internal static string CommandLoadJournal {
            get {
                return ResourceManager.GetString("CommandLoadJournal", resourceCulture);
            }
        }
        internal static string CommandMonthReport {
            get {
                return ResourceManager.GetString("CommandMonthReport", resourceCulture);
            }
        }
        internal static string CommandOpenDrawer {
            get {
                return ResourceManager.GetString("CommandOpenDrawer", resourceCulture);
            }
        }
        internal static string CommandPAY {
            get {
                return ResourceManager.GetString("CommandPAY", resourceCulture);
            }
        }
        internal static string CommandPrintCopyBill {
            get {
                return ResourceManager.GetString("CommandPrintCopyBill", resourceCulture);
            }
        }
        internal static string CommandPrintCopyBillDone {
            get {
                return ResourceManager.GetString("CommandPrintCopyBillDone", resourceCulture);
            }
        }
        internal static string CommandPrintCopyBillNotSupported {
            get {
                return ResourceManager.GetString("CommandPrintCopyBillNotSupported", resourceCulture);
            }
        }
        internal static string CommandPrintCopyBillStarted {
            get {
                return ResourceManager.GetString("CommandPrintCopyBillStarted", resourceCulture);
            }
        }
        internal static string CommandPrintCopyDocument {
            get {
                return ResourceManager.GetString("CommandPrintCopyDocument", resourceCulture);
            }
        }
        internal static string CommandPrintCopyDocumentArgumentFormatError {
            get {
                return ResourceManager.GetString("CommandPrintCopyDocumentArgumentFormatError", resourceCulture);
            }
        }
        internal static string CommandPrintCopyDocumentFormatError {
            get {
                return ResourceManager.GetString("CommandPrintCopyDocumentFormatError", resourceCulture);
            }
        }
        internal static string CommandPrintIntervalReport {
            get {
                return ResourceManager.GetString("CommandPrintIntervalReport", resourceCulture);
            }
        }
        internal static string CommandRunJournalApp {
            get {
                return ResourceManager.GetString("CommandRunJournalApp", resourceCulture);
            }
        }
        internal static string CommandSale {
            get {
                return ResourceManager.GetString("CommandSale", resourceCulture);
            }
        }
        internal static string CommandServerStart {
            get {
                return ResourceManager.GetString("CommandServerStart", resourceCulture);
            }
        }
        internal static string CommandServerStop {
            get {
                return ResourceManager.GetString("CommandServerStop", resourceCulture);
            }
        }
        internal static string CommandSetDateTime {
            get {
                return ResourceManager.GetString("CommandSetDateTime", resourceCulture);
            }
        }
        internal static string CommandXReport {
            get {
                return ResourceManager.GetString("CommandXReport", resourceCulture);
            }
        }
        internal static string CommandXReportNotSupported {
            get {
                return ResourceManager.GetString("CommandXReportNotSupported", resourceCulture);
            }
        }
        internal static string CommunicationParityEven {
            get {
                return ResourceManager.GetString("CommunicationParityEven", resourceCulture);
            }
        }
        internal static string CommunicationParityMark {
            get {
                return ResourceManager.GetString("CommunicationParityMark", resourceCulture);
            }
        }
        internal static string CommunicationParityNone {
            get {
                return ResourceManager.GetString("CommunicationParityNone", resourceCulture);
            }
        }
        internal static string CommunicationParityOdd {
            get {
                return ResourceManager.GetString("CommunicationParityOdd", resourceCulture);
            }
        }
        internal static string CommunicationParitySpace {
            get {
                return ResourceManager.GetString("CommunicationParitySpace", resourceCulture);
            }
        }
        internal static string ConfigFileBroken {
            get {
                return ResourceManager.GetString("ConfigFileBroken", resourceCulture);
            }
        }
        internal static string ConfigForm_AdminPasswordDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AdminPasswordDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowAppDataPathChangeEmbedded {
            get {
                return ResourceManager.GetString("ConfigForm_AllowAppDataPathChangeEmbedded", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowAppDataPathChangeEmbeddedDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowAppDataPathChangeEmbeddedDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowChangeAppFolderPath {
            get {
                return ResourceManager.GetString("ConfigForm_AllowChangeAppFolderPath", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowChangeAppFolderPathDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowChangeAppFolderPathDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowNegativeItem {
            get {
                return ResourceManager.GetString("ConfigForm_AllowNegativeItem", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowNegativeItemDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowNegativeItemDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowReports {
            get {
                return ResourceManager.GetString("ConfigForm_AllowReports", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowReportsDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowReportsDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowUserFunctions {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserFunctions", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowUserFunctionsDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserFunctionsDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowUserTestSale {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserTestSale", resourceCulture);
            }
        }
        internal static string ConfigForm_AllowUserTestSaleDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AllowUserTestSaleDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AppDataFolder {
            get {
                return ResourceManager.GetString("ConfigForm_AppDataFolder", resourceCulture);
            }
        }
        internal static string ConfigForm_AutomaticPortControl {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControl", resourceCulture);
            }
        }
        internal static string ConfigForm_AutomaticPortControlDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControlDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_AutomaticPortControlEmbedded {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControlEmbedded", resourceCulture);
            }
        }
        internal static string ConfigForm_AutomaticPortControlEmbeddedDesc {
            get {
                return ResourceManager.GetString("ConfigForm_AutomaticPortControlEmbeddedDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_BalloonActive {
            get {
                return ResourceManager.GetString("ConfigForm_BalloonActive", resourceCulture);
            }
        }
        internal static string ConfigForm_ChangeAdminPassword {
            get {
                return ResourceManager.GetString("ConfigForm_ChangeAdminPassword", resourceCulture);
            }
        }
        internal static string ConfigForm_ChangeUserPassword {
            get {
                return ResourceManager.GetString("ConfigForm_ChangeUserPassword", resourceCulture);
            }
        }
        internal static string ConfigForm_CheckForUpdates {
            get {
                return ResourceManager.GetString("ConfigForm_CheckForUpdates", resourceCulture);
            }
        }
        internal static string ConfigForm_ClientKey {
            get {
                return ResourceManager.GetString("ConfigForm_ClientKey", resourceCulture);
            }
        }
        internal static string ConfigForm_ClientKeyDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ClientKeyDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_CloseQuestion {
            get {
                return ResourceManager.GetString("ConfigForm_CloseQuestion", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudDestinationGroup {
            get {
                return ResourceManager.GetString("ConfigForm_CloudDestinationGroup", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudDestinationGroupDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudDestinationGroupDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudReconectInterval {
            get {
                return ResourceManager.GetString("ConfigForm_CloudReconectInterval", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudReconectIntervalDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudReconectIntervalDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudRegistration {
            get {
                return ResourceManager.GetString("ConfigForm_CloudRegistration", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudRegistrationDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudRegistrationDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudServer {
            get {
                return ResourceManager.GetString("ConfigForm_CloudServer", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudServerDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudServerDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudTestConnection {
            get {
                return ResourceManager.GetString("ConfigForm_CloudTestConnection", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudTestConnectionDesc {
            get {
                return ResourceManager.GetString("ConfigForm_CloudTestConnectionDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_CloudURL {
            get {
                return ResourceManager.GetString("ConfigForm_CloudURL", resourceCulture);
            }
        }
        internal static string ConfigForm_ConfigFileFullNameDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ConfigFileFullNameDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_DeviceName {
            get {
                return ResourceManager.GetString("ConfigForm_DeviceName", resourceCulture);
            }
        }
        internal static string ConfigForm_DeviceNameDesc {
            get {
                return ResourceManager.GetString("ConfigForm_DeviceNameDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_DirNotExist {
            get {
                return ResourceManager.GetString("ConfigForm_DirNotExist", resourceCulture);
            }
        }
        internal static string ConfigForm_FailedDir {
            get {
                return ResourceManager.GetString("ConfigForm_FailedDir", resourceCulture);
            }
        }
        internal static string ConfigForm_FailedDirDesc {
            get {
                return ResourceManager.GetString("ConfigForm_FailedDirDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_FailedDirEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_FailedDirEmpty", resourceCulture);
            }
        }
        internal static string ConfigForm_HttpServer {
            get {
                return ResourceManager.GetString("ConfigForm_HttpServer", resourceCulture);
            }
        }
        internal static string ConfigForm_HttpServerEnabled {
            get {
                return ResourceManager.GetString("ConfigForm_HttpServerEnabled", resourceCulture);
            }
        }
        internal static string ConfigForm_HttpServerPublished {
            get {
                return ResourceManager.GetString("ConfigForm_HttpServerPublished", resourceCulture);
            }
        }
        internal static string ConfigForm_ICO {
            get {
                return ResourceManager.GetString("ConfigForm_ICO", resourceCulture);
            }
        }
        internal static string ConfigForm_ICODesc {
            get {
                return ResourceManager.GetString("ConfigForm_ICODesc", resourceCulture);
            }
        }
        internal static string ConfigForm_ICOEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_ICOEmpty", resourceCulture);
            }
        }
        internal static string ConfigForm_IntervalWatcher {
            get {
                return ResourceManager.GetString("ConfigForm_IntervalWatcher", resourceCulture);
            }
        }
        internal static string ConfigForm_IntervalWatcherDesc {
            get {
                return ResourceManager.GetString("ConfigForm_IntervalWatcherDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_KeepSerialPortOpen {
            get {
                return ResourceManager.GetString("ConfigForm_KeepSerialPortOpen", resourceCulture);
            }
        }
        internal static string ConfigForm_KeepSerialPortOpenDesc {
            get {
                return ResourceManager.GetString("ConfigForm_KeepSerialPortOpenDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_Licences {
            get {
                return ResourceManager.GetString("ConfigForm_Licences", resourceCulture);
            }
        }
        internal static string ConfigForm_LicencesDesc {
            get {
                return ResourceManager.GetString("ConfigForm_LicencesDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_NotifyIcon {
            get {
                return ResourceManager.GetString("ConfigForm_NotifyIcon", resourceCulture);
            }
        }
        internal static string ConfigForm_OpenDataAndLogsDir {
            get {
                return ResourceManager.GetString("ConfigForm_OpenDataAndLogsDir", resourceCulture);
            }
        }
        internal static string ConfigForm_OpenDrawerBeforeSaleEmbedded {
            get {
                return ResourceManager.GetString("ConfigForm_OpenDrawerBeforeSaleEmbedded", resourceCulture);
            }
        }
        internal static string ConfigForm_OpenDrawerBeforeSaleEmbeddedDesc {
            get {
                return ResourceManager.GetString("ConfigForm_OpenDrawerBeforeSaleEmbeddedDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_OpenWorkingFolder {
            get {
                return ResourceManager.GetString("ConfigForm_OpenWorkingFolder", resourceCulture);
            }
        }
        internal static string ConfigForm_PomAccessTokenEmpy {
            get {
                return ResourceManager.GetString("ConfigForm_PomAccessTokenEmpy", resourceCulture);
            }
        }
        internal static string ConfigForm_PomKod {
            get {
                return ResourceManager.GetString("ConfigForm_PomKod", resourceCulture);
            }
        }
        internal static string ConfigForm_PomKodDesc {
            get {
                return ResourceManager.GetString("ConfigForm_PomKodDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_PomServer {
            get {
                return ResourceManager.GetString("ConfigForm_PomServer", resourceCulture);
            }
        }
        internal static string ConfigForm_PomURL {
            get {
                return ResourceManager.GetString("ConfigForm_PomURL", resourceCulture);
            }
        }
        internal static string ConfigForm_PomURLDesc {
            get {
                return ResourceManager.GetString("ConfigForm_PomURLDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_PomURLEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_PomURLEmpty", resourceCulture);
            }
        }
        internal static string ConfigForm_POSServerIP {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerIP", resourceCulture);
            }
        }
        internal static string ConfigForm_POSServerIPDesc {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerIPDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_POSServerPort {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerPort", resourceCulture);
            }
        }
        internal static string ConfigForm_POSServerPortDesc {
            get {
                return ResourceManager.GetString("ConfigForm_POSServerPortDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_PrintCopyLastBillAuto {
            get {
                return ResourceManager.GetString("ConfigForm_PrintCopyLastBillAuto", resourceCulture);
            }
        }
        internal static string ConfigForm_PublishLANHttpServer {
            get {
                return ResourceManager.GetString("ConfigForm_PublishLANHttpServer", resourceCulture);
            }
        }
        internal static string ConfigForm_RegisterPlease {
            get {
                return ResourceManager.GetString("ConfigForm_RegisterPlease", resourceCulture);
            }
        }
        internal static string ConfigForm_RemoveDeviceQuestion {
            get {
                return ResourceManager.GetString("ConfigForm_RemoveDeviceQuestion", resourceCulture);
            }
        }
        internal static string ConfigForm_RepeatCount {
            get {
                return ResourceManager.GetString("ConfigForm_RepeatCount", resourceCulture);
            }
        }
        internal static string ConfigForm_RepeatTimeout {
            get {
                return ResourceManager.GetString("ConfigForm_RepeatTimeout", resourceCulture);
            }
        }
        internal static string ConfigForm_RepeatTimeoutDesc {
            get {
                return ResourceManager.GetString("ConfigForm_RepeatTimeoutDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_SameDir {
            get {
                return ResourceManager.GetString("ConfigForm_SameDir", resourceCulture);
            }
        }
        internal static string ConfigForm_SearchLocalServers {
            get {
                return ResourceManager.GetString("ConfigForm_SearchLocalServers", resourceCulture);
            }
        }
        internal static string ConfigForm_ServerLog {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLog", resourceCulture);
            }
        }
        internal static string ConfigForm_ServerLogAll {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogAll", resourceCulture);
            }
        }
        internal static string ConfigForm_ServerLogAllDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogAllDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_ServerLogBills {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogBills", resourceCulture);
            }
        }
        internal static string ConfigForm_ServerLogBillsDesc {
            get {
                return ResourceManager.GetString("ConfigForm_ServerLogBillsDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_SpecBillTypeDesc {
            get {
                return ResourceManager.GetString("ConfigForm_SpecBillTypeDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_SuccessDir {
            get {
                return ResourceManager.GetString("ConfigForm_SuccessDir", resourceCulture);
            }
        }
        internal static string ConfigForm_SuccessDirDesc {
            get {
                return ResourceManager.GetString("ConfigForm_SuccessDirDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_SuccessDirEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_SuccessDirEmpty", resourceCulture);
            }
        }
        internal static string ConfigForm_UseHttps {
            get {
                return ResourceManager.GetString("ConfigForm_UseHttps", resourceCulture);
            }
        }
        internal static string ConfigForm_UserPasswordDesc {
            get {
                return ResourceManager.GetString("ConfigForm_UserPasswordDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_WorkingDir {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDir", resourceCulture);
            }
        }
        internal static string ConfigForm_WorkingDirCheckInterval {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDirCheckInterval", resourceCulture);
            }
        }
        internal static string ConfigForm_WorkingDirDesc {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDirDesc", resourceCulture);
            }
        }
        internal static string ConfigForm_WorkingDirEmpty {
            get {
                return ResourceManager.GetString("ConfigForm_WorkingDirEmpty", resourceCulture);
            }
        }
        internal static string ConfigIssueNoDevice {
            get {
                return ResourceManager.GetString("ConfigIssueNoDevice", resourceCulture);
            }
        }
        internal static string ConfigIssueNoDeviceWithCode {
            get {
                return ResourceManager.GetString("ConfigIssueNoDeviceWithCode", resourceCulture);
            }
        }
        internal static string ConfigurationCorrupted {
            get {
                return ResourceManager.GetString("ConfigurationCorrupted", resourceCulture);
            }
        }
        internal static string CreateBillProgressText {
            get {
                return ResourceManager.GetString("CreateBillProgressText", resourceCulture);
            }
        }
        internal static string CreateCheckStateFile {
            get {
                return ResourceManager.GetString("CreateCheckStateFile", resourceCulture);
            }
        }
        internal static string CreateWithReadAccessError {
            get {
                return ResourceManager.GetString("CreateWithReadAccessError", resourceCulture);
            }
        }
        internal static string CurrencyCode {
            get {
                return ResourceManager.GetString("CurrencyCode", resourceCulture);
            }
        }
        internal static string DateTimeSet {
            get {
                return ResourceManager.GetString("DateTimeSet", resourceCulture);
            }
        }
        internal static string DayReportCopyPrinted {
            get {
                return ResourceManager.GetString("DayReportCopyPrinted", resourceCulture);
            }
        }
        internal static string DayReportNotPrinted {
            get {
                return ResourceManager.GetString("DayReportNotPrinted", resourceCulture);
            }
        }
        internal static string DayReportNotSupported {
            get {
                return ResourceManager.GetString("DayReportNotSupported", resourceCulture);
            }
        }
        internal static string DayReportPrinted {
            get {
                return ResourceManager.GetString("DayReportPrinted", resourceCulture);
            }
        }
        internal static string DayReportQuestion {
            get {
                return ResourceManager.GetString("DayReportQuestion", resourceCulture);
            }
        }
        internal static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        internal static string DeviceAlarmConfirmed {
            get {
                return ResourceManager.GetString("DeviceAlarmConfirmed", resourceCulture);
            }
        }
        internal static string DeviceControl_Active {
            get {
                return ResourceManager.GetString("DeviceControl_Active", resourceCulture);
            }
        }
        internal static string DeviceControl_DeviceCode {
            get {
                return ResourceManager.GetString("DeviceControl_DeviceCode", resourceCulture);
            }
        }
        internal static string DeviceControl_DeviceCodeDesc {
            get {
                return ResourceManager.GetString("DeviceControl_DeviceCodeDesc", resourceCulture);
            }
        }
        internal static string DeviceControl_Type {
            get {
                return ResourceManager.GetString("DeviceControl_Type", resourceCulture);
            }
        }
        internal static string DeviceHasBeenConnected {
            get {
                return ResourceManager.GetString("DeviceHasBeenConnected", resourceCulture);
            }
        }
        internal static string DeviceHasBeenDisconnected {
            get {
                return ResourceManager.GetString("DeviceHasBeenDisconnected", resourceCulture);
            }
        }
        internal static string DeviceHasBeenDisconnectedDesc {
            get {
                return ResourceManager.GetString("DeviceHasBeenDisconnectedDesc", resourceCulture);
            }
        }
        internal static string DeviceInitializationFailed {
            get {
                return ResourceManager.GetString("DeviceInitializationFailed", resourceCulture);
            }
        }
        internal static string DeviceIsConnected {
            get {
                return ResourceManager.GetString("DeviceIsConnected", resourceCulture);
            }
        }
        internal static string DeviceIsConnectedDesc {
            get {
                return ResourceManager.GetString("DeviceIsConnectedDesc", resourceCulture);
            }
        }
        internal static string DeviceIsDisconnectedDesc {
            get {
                return ResourceManager.GetString("DeviceIsDisconnectedDesc", resourceCulture);
            }
        }
        internal static string DeviceNotInitiated {
            get {
                return ResourceManager.GetString("DeviceNotInitiated", resourceCulture);
            }
        }
        internal static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        internal static string DeviceSettings {
            get {
                return ResourceManager.GetString("DeviceSettings", resourceCulture);
            }
        }
        internal static string DeviceStateSalePaused {
            get {
                return ResourceManager.GetString("DeviceStateSalePaused", resourceCulture);
            }
        }
        internal static string DeviceStateTestFailed {
            get {
                return ResourceManager.GetString("DeviceStateTestFailed", resourceCulture);
            }
        }
        internal static string DeviceStateTestFailedWithMessage {
            get {
                return ResourceManager.GetString("DeviceStateTestFailedWithMessage", resourceCulture);
            }
        }
        internal static string DeviceStateTestOk {
            get {
                return ResourceManager.GetString("DeviceStateTestOk", resourceCulture);
            }
        }
        internal static string DeviceStateTestOkButSale {
            get {
                return ResourceManager.GetString("DeviceStateTestOkButSale", resourceCulture);
            }
        }
        internal static string DeviceStateTestTimeout {
            get {
                return ResourceManager.GetString("DeviceStateTestTimeout", resourceCulture);
            }
        }
        internal static string DeviceTestPortClosed {
            get {
                return ResourceManager.GetString("DeviceTestPortClosed", resourceCulture);
            }
        }
        internal static string DeviceTypeCashPrinter {
            get {
                return ResourceManager.GetString("DeviceTypeCashPrinter", resourceCulture);
            }
        }
        internal static string DeviceTypeDisplay {
            get {
                return ResourceManager.GetString("DeviceTypeDisplay", resourceCulture);
            }
        }
        internal static string DeviceTypeFiskalPROTerminal {
            get {
                return ResourceManager.GetString("DeviceTypeFiskalPROTerminal", resourceCulture);
            }
        }
        internal static string DeviceTypeNotSelected {
            get {
                return ResourceManager.GetString("DeviceTypeNotSelected", resourceCulture);
            }
        }
        internal static string DeviceWithCode {
            get {
                return ResourceManager.GetString("DeviceWithCode", resourceCulture);
            }
        }
        internal static string DiscountOnBill {
            get {
                return ResourceManager.GetString("DiscountOnBill", resourceCulture);
            }
        }
        internal static string Display_AdvancedCategory {
            get {
                return ResourceManager.GetString("Display_AdvancedCategory", resourceCulture);
            }
        }
        internal static string Display_AdvancedSettings {
            get {
                return ResourceManager.GetString("Display_AdvancedSettings", resourceCulture);
            }
        }
        internal static string Display_AdvancedSettingsDesc {
            get {
                return ResourceManager.GetString("Display_AdvancedSettingsDesc", resourceCulture);
            }
        }
        internal static string Display_BasicCategory {
            get {
                return ResourceManager.GetString("Display_BasicCategory", resourceCulture);
            }
        }
        internal static string Display_BillCategory {
            get {
                return ResourceManager.GetString("Display_BillCategory", resourceCulture);
            }
        }
        internal static string Display_Brightness {
            get {
                return ResourceManager.GetString("Display_Brightness", resourceCulture);
            }
        }
        internal static string Display_BrightnessDesc {
            get {
                return ResourceManager.GetString("Display_BrightnessDesc", resourceCulture);
            }
        }
        internal static string Display_ChangeDemoText {
            get {
                return ResourceManager.GetString("Display_ChangeDemoText", resourceCulture);
            }
        }
        internal static string Display_DataBits {
            get {
                return ResourceManager.GetString("Display_DataBits", resourceCulture);
            }
        }
        internal static string Display_DefaultDemoTextLine1 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine1", resourceCulture);
            }
        }
        internal static string Display_DefaultDemoTextLine2 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine2", resourceCulture);
            }
        }
        internal static string Display_DefaultDemoTextLine3 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine3", resourceCulture);
            }
        }
        internal static string Display_DefaultDemoTextLine4 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine4", resourceCulture);
            }
        }
        internal static string Display_DefaultDemoTextLine5 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine5", resourceCulture);
            }
        }
        internal static string Display_DefaultDemoTextLine6 {
            get {
                return ResourceManager.GetString("Display_DefaultDemoTextLine6", resourceCulture);
            }
        }
        internal static string Display_DefaultShortDemoTextLine1 {
            get {
                return ResourceManager.GetString("Display_DefaultShortDemoTextLine1", resourceCulture);
            }
        }
        internal static string Display_DefaultShortDemoTextLine2 {
            get {
                return ResourceManager.GetString("Display_DefaultShortDemoTextLine2", resourceCulture);
            }
        }
        internal static string Display_DemoTextLayer {
            get {
                return ResourceManager.GetString("Display_DemoTextLayer", resourceCulture);
            }
        }
        internal static string Display_DemoTextSetup {
            get {
                return ResourceManager.GetString("Display_DemoTextSetup", resourceCulture);
            }
        }
        internal static string Display_DemoTextSetupDesc {
            get {
                return ResourceManager.GetString("Display_DemoTextSetupDesc", resourceCulture);
            }
        }
        internal static string Display_DemotTextLine1 {
            get {
                return ResourceManager.GetString("Display_DemotTextLine1", resourceCulture);
            }
        }
        internal static string Display_DemotTextLine1Desc {
            get {
                return ResourceManager.GetString("Display_DemotTextLine1Desc", resourceCulture);
            }
        }
        internal static string Display_DemotTextLine2 {
            get {
                return ResourceManager.GetString("Display_DemotTextLine2", resourceCulture);
            }
        }
        internal static string Display_DemotTextLine2Desc {
            get {
                return ResourceManager.GetString("Display_DemotTextLine2Desc", resourceCulture);
            }
        }
        internal static string Display_DisplayCategory {
            get {
                return ResourceManager.GetString("Display_DisplayCategory", resourceCulture);
            }
        }
        internal static string Display_DisplayMode {
            get {
                return ResourceManager.GetString("Display_DisplayMode", resourceCulture);
            }
        }
        internal static string Display_Layer1 {
            get {
                return ResourceManager.GetString("Display_Layer1", resourceCulture);
            }
        }
        internal static string Display_Layer12 {
            get {
                return ResourceManager.GetString("Display_Layer12", resourceCulture);
            }
        }
        internal static string Display_Layer123 {
            get {
                return ResourceManager.GetString("Display_Layer123", resourceCulture);
            }
        }
        internal static string Display_Layer13 {
            get {
                return ResourceManager.GetString("Display_Layer13", resourceCulture);
            }
        }
        internal static string Display_Layer2 {
            get {
                return ResourceManager.GetString("Display_Layer2", resourceCulture);
            }
        }
        internal static string Display_Layer23 {
            get {
                return ResourceManager.GetString("Display_Layer23", resourceCulture);
            }
        }
        internal static string Display_Layer3 {
            get {
                return ResourceManager.GetString("Display_Layer3", resourceCulture);
            }
        }
        internal static string Display_Parity {
            get {
                return ResourceManager.GetString("Display_Parity", resourceCulture);
            }
        }
        internal static string Display_Port {
            get {
                return ResourceManager.GetString("Display_Port", resourceCulture);
            }
        }
        internal static string Display_PortDesc {
            get {
                return ResourceManager.GetString("Display_PortDesc", resourceCulture);
            }
        }
        internal static string Display_Speed {
            get {
                return ResourceManager.GetString("Display_Speed", resourceCulture);
            }
        }
        internal static string Display_StopBits {
            get {
                return ResourceManager.GetString("Display_StopBits", resourceCulture);
            }
        }
        internal static string Display_TestCommunicationText {
            get {
                return ResourceManager.GetString("Display_TestCommunicationText", resourceCulture);
            }
        }
        internal static string Display_TestSuccess {
            get {
                return ResourceManager.GetString("Display_TestSuccess", resourceCulture);
            }
        }
        internal static string Display_TextMode1 {
            get {
                return ResourceManager.GetString("Display_TextMode1", resourceCulture);
            }
        }
        internal static string Display_TextMode12 {
            get {
                return ResourceManager.GetString("Display_TextMode12", resourceCulture);
            }
        }
        internal static string Display_TextMode2 {
            get {
                return ResourceManager.GetString("Display_TextMode2", resourceCulture);
            }
        }
        internal static string Display_Type {
            get {
                return ResourceManager.GetString("Display_Type", resourceCulture);
            }
        }
        internal static string Display_TypeDesc {
            get {
                return ResourceManager.GetString("Display_TypeDesc", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorClose {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorClose", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorCloseQuestion {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorCloseQuestion", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorDisplayType {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorDisplayType", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorSaveButton {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorSaveButton", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorSaveButtonDesc {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorSaveButtonDesc", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorSentToDisplay {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorSentToDisplay", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorShowText {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorShowText", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorText1 {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorText1", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorText2 {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorText2", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorText3 {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorText3", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorTextDisplaySetup {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextDisplaySetup", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorTexts {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTexts", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorTextsSaved {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextsSaved", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorTextsSetup {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextsSetup", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorTextsTitle {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTextsTitle", resourceCulture);
            }
        }
        internal static string Display_VFDDemoTextEditorTitle {
            get {
                return ResourceManager.GetString("Display_VFDDemoTextEditorTitle", resourceCulture);
            }
        }
        internal static string DisplayTextInProgress {
            get {
                return ResourceManager.GetString("DisplayTextInProgress", resourceCulture);
            }
        }
        internal static string DPH {
            get {
                return ResourceManager.GetString("DPH", resourceCulture);
            }
        }
        internal static string DPHDesc {
            get {
                return ResourceManager.GetString("DPHDesc", resourceCulture);
            }
        }
        internal static string DPHIsMissing {
            get {
                return ResourceManager.GetString("DPHIsMissing", resourceCulture);
            }
        }
        internal static string DPHReadingInProgress {
            get {
                return ResourceManager.GetString("DPHReadingInProgress", resourceCulture);
            }
        }
        internal static string DPTReadingInProgress {
            get {
                return ResourceManager.GetString("DPTReadingInProgress", resourceCulture);
            }
        }
        internal static string DPTSendingInProgress {
            get {
                return ResourceManager.GetString("DPTSendingInProgress", resourceCulture);
            }
        }
        internal static string DrawerConnectorTypeNone {
            get {
                return ResourceManager.GetString("DrawerConnectorTypeNone", resourceCulture);
            }
        }
        internal static string DrawerConnectorTypePin42 {
            get {
                return ResourceManager.GetString("DrawerConnectorTypePin42", resourceCulture);
            }
        }
        internal static string DrawerConnectorTypePin45 {
            get {
                return ResourceManager.GetString("DrawerConnectorTypePin45", resourceCulture);
            }
        }
        internal static string EETOnline_EETCategory {
            get {
                return ResourceManager.GetString("EETOnline_EETCategory", resourceCulture);
            }
        }
        internal static string EETOnline_EETDisabledError {
            get {
                return ResourceManager.GetString("EETOnline_EETDisabledError", resourceCulture);
            }
        }
        internal static string EETOnline_EETSetupIssue {
            get {
                return ResourceManager.GetString("EETOnline_EETSetupIssue", resourceCulture);
            }
        }
        internal static string EETOnline_TestSuccess {
            get {
                return ResourceManager.GetString("EETOnline_TestSuccess", resourceCulture);
            }
        }
        internal static string EETOnlineCertificateSetupIssue {
            get {
                return ResourceManager.GetString("EETOnlineCertificateSetupIssue", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_CertificateFileOpenFilter {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CertificateFileOpenFilter", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_CertificateFileOpenTitle {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CertificateFileOpenTitle", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_CertificatePasswordItemTitle {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CertificatePasswordItemTitle", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_CustomServiceUrl {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CustomServiceUrl", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_CustomServiceUrlDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_CustomServiceUrlDesc", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_LoadCertificate {
            get {
                return ResourceManager.GetString("EETOnlineConfig_LoadCertificate", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_LoadCertificateDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_LoadCertificateDesc", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_LoadCertificateItemTitle {
            get {
                return ResourceManager.GetString("EETOnlineConfig_LoadCertificateItemTitle", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_OnlineMode {
            get {
                return ResourceManager.GetString("EETOnlineConfig_OnlineMode", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_OnlineModeDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_OnlineModeDesc", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_PrinterTest {
            get {
                return ResourceManager.GetString("EETOnlineConfig_PrinterTest", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_ServiceUrl {
            get {
                return ResourceManager.GetString("EETOnlineConfig_ServiceUrl", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_ServiceUrlDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_ServiceUrlDesc", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_StringNotSet {
            get {
                return ResourceManager.GetString("EETOnlineConfig_StringNotSet", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_StringSet {
            get {
                return ResourceManager.GetString("EETOnlineConfig_StringSet", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_TestMode {
            get {
                return ResourceManager.GetString("EETOnlineConfig_TestMode", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_TestModeDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_TestModeDesc", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_Timeout {
            get {
                return ResourceManager.GetString("EETOnlineConfig_Timeout", resourceCulture);
            }
        }
        internal static string EETOnlineConfig_TimeoutDesc {
            get {
                return ResourceManager.GetString("EETOnlineConfig_TimeoutDesc", resourceCulture);
            }
        }
        internal static string EETOnlineModeDisabled {
            get {
                return ResourceManager.GetString("EETOnlineModeDisabled", resourceCulture);
            }
        }
        internal static string EETOnlineModeProduction {
            get {
                return ResourceManager.GetString("EETOnlineModeProduction", resourceCulture);
            }
        }
        internal static string EETOnlineModeProductionPlaygroundURL {
            get {
                return ResourceManager.GetString("EETOnlineModeProductionPlaygroundURL", resourceCulture);
            }
        }
        internal static string EETOnlineModeProductionProductionURL {
            get {
                return ResourceManager.GetString("EETOnlineModeProductionProductionURL", resourceCulture);
            }
        }
        internal static string EETOnlineModeTest {
            get {
                return ResourceManager.GetString("EETOnlineModeTest", resourceCulture);
            }
        }
        internal static string EETOnlineModeTestPlaygroundURL {
            get {
                return ResourceManager.GetString("EETOnlineModeTestPlaygroundURL", resourceCulture);
            }
        }
        internal static string EETOnlineModeTestProductionURL {
            get {
                return ResourceManager.GetString("EETOnlineModeTestProductionURL", resourceCulture);
            }
        }
        internal static string ElcomLKD30Desc {
            get {
                return ResourceManager.GetString("ElcomLKD30Desc", resourceCulture);
            }
        }
        internal static string ElcomLKT20Desc {
            get {
                return ResourceManager.GetString("ElcomLKT20Desc", resourceCulture);
            }
        }
        internal static string EndAppInProgess {
            get {
                return ResourceManager.GetString("EndAppInProgess", resourceCulture);
            }
        }
        internal static string EndAppQuestion {
            get {
                return ResourceManager.GetString("EndAppQuestion", resourceCulture);
            }
        }
        internal static string EpsonTM88Desc {
            get {
                return ResourceManager.GetString("EpsonTM88Desc", resourceCulture);
            }
        }
        internal static string EpsonTMH6000Desc {
            get {
                return ResourceManager.GetString("EpsonTMH6000Desc", resourceCulture);
            }
        }
        internal static string EpsonTMT202Desc {
            get {
                return ResourceManager.GetString("EpsonTMT202Desc", resourceCulture);
            }
        }
        internal static string EpsonTMT20Desc {
            get {
                return ResourceManager.GetString("EpsonTMT20Desc", resourceCulture);
            }
        }
        internal static string EpsonTMU220ADesc {
            get {
                return ResourceManager.GetString("EpsonTMU220ADesc", resourceCulture);
            }
        }
        internal static string EpsonTMU950Desc {
            get {
                return ResourceManager.GetString("EpsonTMU950Desc", resourceCulture);
            }
        }
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        internal static string EuroCashError01 {
            get {
                return ResourceManager.GetString("EuroCashError01", resourceCulture);
            }
        }
        internal static string EuroCashError02 {
            get {
                return ResourceManager.GetString("EuroCashError02", resourceCulture);
            }
        }
        internal static string EuroCashError03 {
            get {
                return ResourceManager.GetString("EuroCashError03", resourceCulture);
            }
        }
        internal static string EuroCashError04 {
            get {
                return ResourceManager.GetString("EuroCashError04", resourceCulture);
            }
        }
        internal static string EuroCashError05 {
            get {
                return ResourceManager.GetString("EuroCashError05", resourceCulture);
            }
        }
        internal static string EuroCashError06 {
            get {
                return ResourceManager.GetString("EuroCashError06", resourceCulture);
            }
        }
        internal static string EuroCashError07 {
            get {
                return ResourceManager.GetString("EuroCashError07", resourceCulture);
            }
        }
        internal static string EuroCashError08 {
            get {
                return ResourceManager.GetString("EuroCashError08", resourceCulture);
            }
        }
        internal static string EuroCashError09 {
            get {
                return ResourceManager.GetString("EuroCashError09", resourceCulture);
            }
        }
        internal static string EuroCashError10 {
            get {
                return ResourceManager.GetString("EuroCashError10", resourceCulture);
            }
        }
        internal static string EuroCashError101 {
            get {
                return ResourceManager.GetString("EuroCashError101", resourceCulture);
            }
        }
        internal static string EuroCashError102 {
            get {
                return ResourceManager.GetString("EuroCashError102", resourceCulture);
            }
        }
        internal static string EuroCashError103 {
            get {
                return ResourceManager.GetString("EuroCashError103", resourceCulture);
            }
        }
        internal static string EuroCashError104 {
            get {
                return ResourceManager.GetString("EuroCashError104", resourceCulture);
            }
        }
        internal static string EuroCashError105 {
            get {
                return ResourceManager.GetString("EuroCashError105", resourceCulture);
            }
        }
        internal static string EuroCashError106 {
            get {
                return ResourceManager.GetString("EuroCashError106", resourceCulture);
            }
        }
        internal static string EuroCashError107 {
            get {
                return ResourceManager.GetString("EuroCashError107", resourceCulture);
            }
        }
        internal static string EuroCashError108 {
            get {
                return ResourceManager.GetString("EuroCashError108", resourceCulture);
            }
        }
        internal static string EuroCashError109 {
            get {
                return ResourceManager.GetString("EuroCashError109", resourceCulture);
            }
        }
        internal static string EuroCashError11 {
            get {
                return ResourceManager.GetString("EuroCashError11", resourceCulture);
            }
        }
        internal static string EuroCashError110 {
            get {
                return ResourceManager.GetString("EuroCashError110", resourceCulture);
            }
        }
        internal static string EuroCashError111 {
            get {
                return ResourceManager.GetString("EuroCashError111", resourceCulture);
            }
        }
        internal static string EuroCashError112 {
            get {
                return ResourceManager.GetString("EuroCashError112", resourceCulture);
            }
        }
        internal static string EuroCashError113 {
            get {
                return ResourceManager.GetString("EuroCashError113", resourceCulture);
            }
        }
        internal static string EuroCashError114 {
            get {
                return ResourceManager.GetString("EuroCashError114", resourceCulture);
            }
        }
        internal static string EuroCashError115 {
            get {
                return ResourceManager.GetString("EuroCashError115", resourceCulture);
            }
        }
        internal static string EuroCashError116 {
            get {
                return ResourceManager.GetString("EuroCashError116", resourceCulture);
            }
        }
        internal static string EuroCashError117 {
            get {
                return ResourceManager.GetString("EuroCashError117", resourceCulture);
            }
        }
        internal static string EuroCashError118 {
            get {
                return ResourceManager.GetString("EuroCashError118", resourceCulture);
            }
        }
        internal static string EuroCashError119 {
            get {
                return ResourceManager.GetString("EuroCashError119", resourceCulture);
            }
        }
        internal static string EuroCashError12 {
            get {
                return ResourceManager.GetString("EuroCashError12", resourceCulture);
            }
        }
        internal static string EuroCashError120 {
            get {
                return ResourceManager.GetString("EuroCashError120", resourceCulture);
            }
        }
        internal static string EuroCashError121 {
            get {
                return ResourceManager.GetString("EuroCashError121", resourceCulture);
            }
        }
        internal static string EuroCashError122 {
            get {
                return ResourceManager.GetString("EuroCashError122", resourceCulture);
            }
        }
        internal static string EuroCashError123 {
            get {
                return ResourceManager.GetString("EuroCashError123", resourceCulture);
            }
        }
        internal static string EuroCashError124 {
            get {
                return ResourceManager.GetString("EuroCashError124", resourceCulture);
            }
        }
        internal static string EuroCashError125 {
            get {
                return ResourceManager.GetString("EuroCashError125", resourceCulture);
            }
        }
        internal static string EuroCashError126 {
            get {
                return ResourceManager.GetString("EuroCashError126", resourceCulture);
            }
        }
        internal static string EuroCashError127 {
            get {
                return ResourceManager.GetString("EuroCashError127", resourceCulture);
            }
        }
        internal static string EuroCashError128 {
            get {
                return ResourceManager.GetString("EuroCashError128", resourceCulture);
            }
        }
        internal static string EuroCashError129 {
            get {
                return ResourceManager.GetString("EuroCashError129", resourceCulture);
            }
        }
        internal static string EuroCashError13 {
            get {
                return ResourceManager.GetString("EuroCashError13", resourceCulture);
            }
        }
        internal static string EuroCashError130 {
            get {
                return ResourceManager.GetString("EuroCashError130", resourceCulture);
            }
        }
        internal static string EuroCashError131 {
            get {
                return ResourceManager.GetString("EuroCashError131", resourceCulture);
            }
        }
        internal static string EuroCashError132 {
            get {
                return ResourceManager.GetString("EuroCashError132", resourceCulture);
            }
        }
        internal static string EuroCashError133 {
            get {
                return ResourceManager.GetString("EuroCashError133", resourceCulture);
            }
        }
        internal static string EuroCashError134 {
            get {
                return ResourceManager.GetString("EuroCashError134", resourceCulture);
            }
        }
        internal static string EuroCashError135 {
            get {
                return ResourceManager.GetString("EuroCashError135", resourceCulture);
            }
        }
        internal static string EuroCashError136 {
            get {
                return ResourceManager.GetString("EuroCashError136", resourceCulture);
            }
        }
        internal static string EuroCashError137 {
            get {
                return ResourceManager.GetString("EuroCashError137", resourceCulture);
            }
        }
        internal static string EuroCashError138 {
            get {
                return ResourceManager.GetString("EuroCashError138", resourceCulture);
            }
        }
        internal static string EuroCashError139 {
            get {
                return ResourceManager.GetString("EuroCashError139", resourceCulture);
            }
        }
        internal static string EuroCashError14 {
            get {
                return ResourceManager.GetString("EuroCashError14", resourceCulture);
            }
        }
        internal static string EuroCashError140 {
            get {
                return ResourceManager.GetString("EuroCashError140", resourceCulture);
            }
        }
        internal static string EuroCashError141 {
            get {
                return ResourceManager.GetString("EuroCashError141", resourceCulture);
            }
        }
        internal static string EuroCashError142 {
            get {
                return ResourceManager.GetString("EuroCashError142", resourceCulture);
            }
        }
        internal static string EuroCashError143 {
            get {
                return ResourceManager.GetString("EuroCashError143", resourceCulture);
            }
        }
        internal static string EuroCashError144 {
            get {
                return ResourceManager.GetString("EuroCashError144", resourceCulture);
            }
        }
        internal static string EuroCashError145 {
            get {
                return ResourceManager.GetString("EuroCashError145", resourceCulture);
            }
        }
        internal static string EuroCashError146 {
            get {
                return ResourceManager.GetString("EuroCashError146", resourceCulture);
            }
        }
        internal static string EuroCashError147 {
            get {
                return ResourceManager.GetString("EuroCashError147", resourceCulture);
            }
        }
        internal static string EuroCashError148 {
            get {
                return ResourceManager.GetString("EuroCashError148", resourceCulture);
            }
        }
        internal static string EuroCashError149 {
            get {
                return ResourceManager.GetString("EuroCashError149", resourceCulture);
            }
        }
        internal static string EuroCashError150 {
            get {
                return ResourceManager.GetString("EuroCashError150", resourceCulture);
            }
        }
        internal static string EuroCashError151 {
            get {
                return ResourceManager.GetString("EuroCashError151", resourceCulture);
            }
        }
        internal static string EuroCashError152 {
            get {
                return ResourceManager.GetString("EuroCashError152", resourceCulture);
            }
        }
        internal static string EuroCashError153 {
            get {
                return ResourceManager.GetString("EuroCashError153", resourceCulture);
            }
        }
        internal static string EuroCashError154 {
            get {
                return ResourceManager.GetString("EuroCashError154", resourceCulture);
            }
        }
        internal static string EuroCashError155 {
            get {
                return ResourceManager.GetString("EuroCashError155", resourceCulture);
            }
        }
        internal static string EuroCashError156 {
            get {
                return ResourceManager.GetString("EuroCashError156", resourceCulture);
            }
        }
        internal static string EuroCashError157 {
            get {
                return ResourceManager.GetString("EuroCashError157", resourceCulture);
            }
        }
        internal static string EuroCashError158 {
            get {
                return ResourceManager.GetString("EuroCashError158", resourceCulture);
            }
        }
        internal static string EuroCashError159 {
            get {
                return ResourceManager.GetString("EuroCashError159", resourceCulture);
            }
        }
        internal static string EuroCashError160 {
            get {
                return ResourceManager.GetString("EuroCashError160", resourceCulture);
            }
        }
        internal static string EuroCashError161 {
            get {
                return ResourceManager.GetString("EuroCashError161", resourceCulture);
            }
        }
        internal static string EuroCashError162 {
            get {
                return ResourceManager.GetString("EuroCashError162", resourceCulture);
            }
        }
        internal static string EuroCashError163 {
            get {
                return ResourceManager.GetString("EuroCashError163", resourceCulture);
            }
        }
        internal static string EuroCashError164 {
            get {
                return ResourceManager.GetString("EuroCashError164", resourceCulture);
            }
        }
        internal static string EuroCashError165 {
            get {
                return ResourceManager.GetString("EuroCashError165", resourceCulture);
            }
        }
        internal static string EuroCashError166 {
            get {
                return ResourceManager.GetString("EuroCashError166", resourceCulture);
            }
        }
        internal static string EuroCashError167 {
            get {
                return ResourceManager.GetString("EuroCashError167", resourceCulture);
            }
        }
        internal static string EuroCashError168 {
            get {
                return ResourceManager.GetString("EuroCashError168", resourceCulture);
            }
        }
        internal static string EuroCashError169 {
            get {
                return ResourceManager.GetString("EuroCashError169", resourceCulture);
            }
        }
        internal static string EuroCashError170 {
            get {
                return ResourceManager.GetString("EuroCashError170", resourceCulture);
            }
        }
        internal static string EuroCashError171 {
            get {
                return ResourceManager.GetString("EuroCashError171", resourceCulture);
            }
        }
        internal static string EuroCashError172 {
            get {
                return ResourceManager.GetString("EuroCashError172", resourceCulture);
            }
        }
        internal static string EuroCashError173 {
            get {
                return ResourceManager.GetString("EuroCashError173", resourceCulture);
            }
        }
        internal static string EuroCashError174 {
            get {
                return ResourceManager.GetString("EuroCashError174", resourceCulture);
            }
        }
        internal static string EuroCashError175 {
            get {
                return ResourceManager.GetString("EuroCashError175", resourceCulture);
            }
        }
        internal static string EuroCashError176 {
            get {
                return ResourceManager.GetString("EuroCashError176", resourceCulture);
            }
        }
        internal static string EuroCashError177 {
            get {
                return ResourceManager.GetString("EuroCashError177", resourceCulture);
            }
        }
        internal static string EuroCashError178 {
            get {
                return ResourceManager.GetString("EuroCashError178", resourceCulture);
            }
        }
        internal static string EuroCashError179 {
            get {
                return ResourceManager.GetString("EuroCashError179", resourceCulture);
            }
        }
        internal static string EuroCashError180 {
            get {
                return ResourceManager.GetString("EuroCashError180", resourceCulture);
            }
        }
        internal static string EuroCashError181 {
            get {
                return ResourceManager.GetString("EuroCashError181", resourceCulture);
            }
        }
        internal static string EuroCashError182 {
            get {
                return ResourceManager.GetString("EuroCashError182", resourceCulture);
            }
        }
        internal static string EuroCashError183 {
            get {
                return ResourceManager.GetString("EuroCashError183", resourceCulture);
            }
        }
        internal static string EuroCashError184 {
            get {
                return ResourceManager.GetString("EuroCashError184", resourceCulture);
            }
        }
        internal static string EuroCashError185 {
            get {
                return ResourceManager.GetString("EuroCashError185", resourceCulture);
            }
        }
        internal static string EuroCashError186 {
            get {
                return ResourceManager.GetString("EuroCashError186", resourceCulture);
            }
        }
        internal static string EuroCashError187 {
            get {
                return ResourceManager.GetString("EuroCashError187", resourceCulture);
            }
        }
        internal static string EuroCashError188 {
            get {
                return ResourceManager.GetString("EuroCashError188", resourceCulture);
            }
        }
        internal static string EuroCashError189 {
            get {
                return ResourceManager.GetString("EuroCashError189", resourceCulture);
            }
        }
        internal static string EuroCashError190 {
            get {
                return ResourceManager.GetString("EuroCashError190", resourceCulture);
            }
        }
        internal static string EuroCashError191 {
            get {
                return ResourceManager.GetString("EuroCashError191", resourceCulture);
            }
        }
        internal static string EuroCashError192 {
            get {
                return ResourceManager.GetString("EuroCashError192", resourceCulture);
            }
        }
        internal static string EuroCashError193 {
            get {
                return ResourceManager.GetString("EuroCashError193", resourceCulture);
            }
        }
        internal static string EuroCashError194 {
            get {
                return ResourceManager.GetString("EuroCashError194", resourceCulture);
            }
        }
        internal static string EuroCashError195 {
            get {
                return ResourceManager.GetString("EuroCashError195", resourceCulture);
            }
        }
        internal static string EuroCashError300 {
            get {
                return ResourceManager.GetString("EuroCashError300", resourceCulture);
            }
        }
        internal static string ExportJournalToExternDeviceQuestion {
            get {
                return ResourceManager.GetString("ExportJournalToExternDeviceQuestion", resourceCulture);
            }
        }
        internal static string ExportJournalToExternDeviceStarted {
            get {
                return ResourceManager.GetString("ExportJournalToExternDeviceStarted", resourceCulture);
            }
        }
        internal static string FileServer {
            get {
                return ResourceManager.GetString("FileServer", resourceCulture);
            }
        }
        internal static string FileServerDesc {
            get {
                return ResourceManager.GetString("FileServerDesc", resourceCulture);
            }
        }
        internal static string FileServerWatcher {
            get {
                return ResourceManager.GetString("FileServerWatcher", resourceCulture);
            }
        }
        internal static string FileServerWatcherDesc {
            get {
                return ResourceManager.GetString("FileServerWatcherDesc", resourceCulture);
            }
        }
        internal static string FinishingInProgress {
            get {
                return ResourceManager.GetString("FinishingInProgress", resourceCulture);
            }
        }
        internal static string FiskalProVX520Desc {
            get {
                return ResourceManager.GetString("FiskalProVX520Desc", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap forward_32x32 {
            get {
                object obj = ResourceManager.GetObject("forward_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap forward_disabled_32x32 {
            get {
                object obj = ResourceManager.GetObject("forward_disabled_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string FPro_AdvancedSettingsCategory {
            get {
                return ResourceManager.GetString("FPro_AdvancedSettingsCategory", resourceCulture);
            }
        }
        internal static string FPro_AppMode {
            get {
                return ResourceManager.GetString("FPro_AppMode", resourceCulture);
            }
        }
        internal static string FPro_AppModeDesc {
            get {
                return ResourceManager.GetString("FPro_AppModeDesc", resourceCulture);
            }
        }
        internal static string FPro_AppProtocolDesc {
            get {
                return ResourceManager.GetString("FPro_AppProtocolDesc", resourceCulture);
            }
        }
        internal static string FPro_BadDateFormat {
            get {
                return ResourceManager.GetString("FPro_BadDateFormat", resourceCulture);
            }
        }
        internal static string FPro_BadDisplayCursorSet {
            get {
                return ResourceManager.GetString("FPro_BadDisplayCursorSet", resourceCulture);
            }
        }
        internal static string FPro_BadFormat {
            get {
                return ResourceManager.GetString("FPro_BadFormat", resourceCulture);
            }
        }
        internal static string FPro_BadZReportNo {
            get {
                return ResourceManager.GetString("FPro_BadZReportNo", resourceCulture);
            }
        }
        internal static string FPro_BasicCategory {
            get {
                return ResourceManager.GetString("FPro_BasicCategory", resourceCulture);
            }
        }
        internal static string FPro_BillCategory {
            get {
                return ResourceManager.GetString("FPro_BillCategory", resourceCulture);
            }
        }
        internal static string FPro_BillPaymentsError {
            get {
                return ResourceManager.GetString("FPro_BillPaymentsError", resourceCulture);
            }
        }
        internal static string FPro_CantChangeDateTime {
            get {
                return ResourceManager.GetString("FPro_CantChangeDateTime", resourceCulture);
            }
        }
        internal static string FPro_CashDrawer {
            get {
                return ResourceManager.GetString("FPro_CashDrawer", resourceCulture);
            }
        }
        internal static string FPro_CashDrawerDesc {
            get {
                return ResourceManager.GetString("FPro_CashDrawerDesc", resourceCulture);
            }
        }
        internal static string FPro_CashInNotAllowed {
            get {
                return ResourceManager.GetString("FPro_CashInNotAllowed", resourceCulture);
            }
        }
        internal static string FPro_CeckTime {
            get {
                return ResourceManager.GetString("FPro_CeckTime", resourceCulture);
            }
        }
        internal static string FPro_CeckTimeDesc {
            get {
                return ResourceManager.GetString("FPro_CeckTimeDesc", resourceCulture);
            }
        }
        internal static string FPro_CommBadAnswer {
            get {
                return ResourceManager.GetString("FPro_CommBadAnswer", resourceCulture);
            }
        }
        internal static string FPro_CommBadCountAnswer {
            get {
                return ResourceManager.GetString("FPro_CommBadCountAnswer", resourceCulture);
            }
        }
        internal static string FPro_CommBadRequestParams {
            get {
                return ResourceManager.GetString("FPro_CommBadRequestParams", resourceCulture);
            }
        }
        internal static string FPro_CommCantConnect {
            get {
                return ResourceManager.GetString("FPro_CommCantConnect", resourceCulture);
            }
        }
        internal static string FPro_CommCardPayment {
            get {
                return ResourceManager.GetString("FPro_CommCardPayment", resourceCulture);
            }
        }
        internal static string FPro_CommCartPaymentSuccess {
            get {
                return ResourceManager.GetString("FPro_CommCartPaymentSuccess", resourceCulture);
            }
        }
        internal static string FPro_CommCRCBad {
            get {
                return ResourceManager.GetString("FPro_CommCRCBad", resourceCulture);
            }
        }
        internal static string FPro_CommDeviceOccupied {
            get {
                return ResourceManager.GetString("FPro_CommDeviceOccupied", resourceCulture);
            }
        }
        internal static string FPro_CommDeviceOccupiedTimeout {
            get {
                return ResourceManager.GetString("FPro_CommDeviceOccupiedTimeout", resourceCulture);
            }
        }
        internal static string FPro_CommError {
            get {
                return ResourceManager.GetString("FPro_CommError", resourceCulture);
            }
        }
        internal static string FPro_CommError2 {
            get {
                return ResourceManager.GetString("FPro_CommError2", resourceCulture);
            }
        }
        internal static string FPro_CommErrorTime {
            get {
                return ResourceManager.GetString("FPro_CommErrorTime", resourceCulture);
            }
        }
        internal static string FPro_CommFatalError {
            get {
                return ResourceManager.GetString("FPro_CommFatalError", resourceCulture);
            }
        }
        internal static string FPro_CommFiscalError {
            get {
                return ResourceManager.GetString("FPro_CommFiscalError", resourceCulture);
            }
        }
        internal static string FPro_CommFMError {
            get {
                return ResourceManager.GetString("FPro_CommFMError", resourceCulture);
            }
        }
        internal static string FPro_CommInfo {
            get {
                return ResourceManager.GetString("FPro_CommInfo", resourceCulture);
            }
        }
        internal static string FPro_CommIPNotFound {
            get {
                return ResourceManager.GetString("FPro_CommIPNotFound", resourceCulture);
            }
        }
        internal static string FPro_CommLastPaperCancel {
            get {
                return ResourceManager.GetString("FPro_CommLastPaperCancel", resourceCulture);
            }
        }
        internal static string FPro_CommLenght {
            get {
                return ResourceManager.GetString("FPro_CommLenght", resourceCulture);
            }
        }
        internal static string FPro_CommMasterReset {
            get {
                return ResourceManager.GetString("FPro_CommMasterReset", resourceCulture);
            }
        }
        internal static string FPro_CommNeedZReport {
            get {
                return ResourceManager.GetString("FPro_CommNeedZReport", resourceCulture);
            }
        }
        internal static string FPro_CommNeedZReport2 {
            get {
                return ResourceManager.GetString("FPro_CommNeedZReport2", resourceCulture);
            }
        }
        internal static string FPro_CommNonReadableAnswer {
            get {
                return ResourceManager.GetString("FPro_CommNonReadableAnswer", resourceCulture);
            }
        }
        internal static string FPro_CommNotAllowed {
            get {
                return ResourceManager.GetString("FPro_CommNotAllowed", resourceCulture);
            }
        }
        internal static string FPro_CommNotAnswer {
            get {
                return ResourceManager.GetString("FPro_CommNotAnswer", resourceCulture);
            }
        }
        internal static string FPro_CommNotConnection {
            get {
                return ResourceManager.GetString("FPro_CommNotConnection", resourceCulture);
            }
        }
        internal static string FPro_CommNotIP {
            get {
                return ResourceManager.GetString("FPro_CommNotIP", resourceCulture);
            }
        }
        internal static string FPro_CommNotPort {
            get {
                return ResourceManager.GetString("FPro_CommNotPort", resourceCulture);
            }
        }
        internal static string FPro_CommOK {
            get {
                return ResourceManager.GetString("FPro_CommOK", resourceCulture);
            }
        }
        internal static string FPro_CommOpenDay {
            get {
                return ResourceManager.GetString("FPro_CommOpenDay", resourceCulture);
            }
        }
        internal static string FPro_CommPaperError {
            get {
                return ResourceManager.GetString("FPro_CommPaperError", resourceCulture);
            }
        }
        internal static string FPro_CommPaperOut {
            get {
                return ResourceManager.GetString("FPro_CommPaperOut", resourceCulture);
            }
        }
        internal static string FPro_CommPaymentError {
            get {
                return ResourceManager.GetString("FPro_CommPaymentError", resourceCulture);
            }
        }
        internal static string FPro_CommTimeSet {
            get {
                return ResourceManager.GetString("FPro_CommTimeSet", resourceCulture);
            }
        }
        internal static string FPro_CommTypeTCP {
            get {
                return ResourceManager.GetString("FPro_CommTypeTCP", resourceCulture);
            }
        }
        internal static string FPro_CommTypeUSB {
            get {
                return ResourceManager.GetString("FPro_CommTypeUSB", resourceCulture);
            }
        }
        internal static string FPro_CommUnknowError {
            get {
                return ResourceManager.GetString("FPro_CommUnknowError", resourceCulture);
            }
        }
        internal static string FPro_CommZReportOne {
            get {
                return ResourceManager.GetString("FPro_CommZReportOne", resourceCulture);
            }
        }
        internal static string FPro_CopyInvoice {
            get {
                return ResourceManager.GetString("FPro_CopyInvoice", resourceCulture);
            }
        }
        internal static string FPro_CopyInvoiceDesc {
            get {
                return ResourceManager.GetString("FPro_CopyInvoiceDesc", resourceCulture);
            }
        }
        internal static string FPro_DeviceMode {
            get {
                return ResourceManager.GetString("FPro_DeviceMode", resourceCulture);
            }
        }
        internal static string FPro_DeviceModeECRDesc {
            get {
                return ResourceManager.GetString("FPro_DeviceModeECRDesc", resourceCulture);
            }
        }
        internal static string FPro_DeviceModeFPDesc {
            get {
                return ResourceManager.GetString("FPro_DeviceModeFPDesc", resourceCulture);
            }
        }
        internal static string FPro_DeviceModePTDesc {
            get {
                return ResourceManager.GetString("FPro_DeviceModePTDesc", resourceCulture);
            }
        }
        internal static string FPro_DevicePayments {
            get {
                return ResourceManager.GetString("FPro_DevicePayments", resourceCulture);
            }
        }
        internal static string FPro_Discount {
            get {
                return ResourceManager.GetString("FPro_Discount", resourceCulture);
            }
        }
        internal static string FPro_DiscountEnd {
            get {
                return ResourceManager.GetString("FPro_DiscountEnd", resourceCulture);
            }
        }
        internal static string FPro_DiscountEndDesc {
            get {
                return ResourceManager.GetString("FPro_DiscountEndDesc", resourceCulture);
            }
        }
        internal static string FPro_DiscountText {
            get {
                return ResourceManager.GetString("FPro_DiscountText", resourceCulture);
            }
        }
        internal static string FPro_DiscountTextDefault {
            get {
                return ResourceManager.GetString("FPro_DiscountTextDefault", resourceCulture);
            }
        }
        internal static string FPro_DiscountTextDesc {
            get {
                return ResourceManager.GetString("FPro_DiscountTextDesc", resourceCulture);
            }
        }
        internal static string FPro_DiscountTextInfo {
            get {
                return ResourceManager.GetString("FPro_DiscountTextInfo", resourceCulture);
            }
        }
        internal static string FPro_DiscountTextInfoDesc {
            get {
                return ResourceManager.GetString("FPro_DiscountTextInfoDesc", resourceCulture);
            }
        }
        internal static string FPro_DisplayCol {
            get {
                return ResourceManager.GetString("FPro_DisplayCol", resourceCulture);
            }
        }
        internal static string FPro_DisplayColDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayColDesc", resourceCulture);
            }
        }
        internal static string FPro_DisplayDiscountPer {
            get {
                return ResourceManager.GetString("FPro_DisplayDiscountPer", resourceCulture);
            }
        }
        internal static string FPro_DisplayDiscountPerDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayDiscountPerDesc", resourceCulture);
            }
        }
        internal static string FPro_DisplayExt {
            get {
                return ResourceManager.GetString("FPro_DisplayExt", resourceCulture);
            }
        }
        internal static string FPro_DisplayExtDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayExtDesc", resourceCulture);
            }
        }
        internal static string FPro_DisplayKod {
            get {
                return ResourceManager.GetString("FPro_DisplayKod", resourceCulture);
            }
        }
        internal static string FPro_DisplayKodDesc {
            get {
                return ResourceManager.GetString("FPro_DisplayKodDesc", resourceCulture);
            }
        }
        internal static string FPro_DisplayText1 {
            get {
                return ResourceManager.GetString("FPro_DisplayText1", resourceCulture);
            }
        }
        internal static string FPro_DisplayText1Def {
            get {
                return ResourceManager.GetString("FPro_DisplayText1Def", resourceCulture);
            }
        }
        internal static string FPro_DisplayText1Desc {
            get {
                return ResourceManager.GetString("FPro_DisplayText1Desc", resourceCulture);
            }
        }
        internal static string FPro_DisplayText2 {
            get {
                return ResourceManager.GetString("FPro_DisplayText2", resourceCulture);
            }
        }
        internal static string FPro_DisplayText2Def {
            get {
                return ResourceManager.GetString("FPro_DisplayText2Def", resourceCulture);
            }
        }
        internal static string FPro_DisplayText2Desc {
            get {
                return ResourceManager.GetString("FPro_DisplayText2Desc", resourceCulture);
            }
        }
        internal static string FPro_FontsPattern {
            get {
                return ResourceManager.GetString("FPro_FontsPattern", resourceCulture);
            }
        }
        internal static string FPro_FontsPatternDesc {
            get {
                return ResourceManager.GetString("FPro_FontsPatternDesc", resourceCulture);
            }
        }
        internal static string FPro_FPFiscal {
            get {
                return ResourceManager.GetString("FPro_FPFiscal", resourceCulture);
            }
        }
        internal static string FPro_FPNonFiscal {
            get {
                return ResourceManager.GetString("FPro_FPNonFiscal", resourceCulture);
            }
        }
        internal static string FPro_IdemCode {
            get {
                return ResourceManager.GetString("FPro_IdemCode", resourceCulture);
            }
        }
        internal static string FPro_IdemCodeDesc {
            get {
                return ResourceManager.GetString("FPro_IdemCodeDesc", resourceCulture);
            }
        }
        internal static string FPro_IdemCodeRow {
            get {
                return ResourceManager.GetString("FPro_IdemCodeRow", resourceCulture);
            }
        }
        internal static string FPro_IdemCodeRowDesc {
            get {
                return ResourceManager.GetString("FPro_IdemCodeRowDesc", resourceCulture);
            }
        }
        internal static string FPro_IPAddress {
            get {
                return ResourceManager.GetString("FPro_IPAddress", resourceCulture);
            }
        }
        internal static string FPro_IPAddressDesc {
            get {
                return ResourceManager.GetString("FPro_IPAddressDesc", resourceCulture);
            }
        }
        internal static string FPro_ItemDiscountAplyText {
            get {
                return ResourceManager.GetString("FPro_ItemDiscountAplyText", resourceCulture);
            }
        }
        internal static string FPro_ItemDiscountText {
            get {
                return ResourceManager.GetString("FPro_ItemDiscountText", resourceCulture);
            }
        }
        internal static string FPro_ItemPriceNegative {
            get {
                return ResourceManager.GetString("FPro_ItemPriceNegative", resourceCulture);
            }
        }
        internal static string FPro_ItemPriceNotAllowed {
            get {
                return ResourceManager.GetString("FPro_ItemPriceNotAllowed", resourceCulture);
            }
        }
        internal static string FPro_ItemPriceZero {
            get {
                return ResourceManager.GetString("FPro_ItemPriceZero", resourceCulture);
            }
        }
        internal static string FPro_LogoDown {
            get {
                return ResourceManager.GetString("FPro_LogoDown", resourceCulture);
            }
        }
        internal static string FPro_LogoDownDesc {
            get {
                return ResourceManager.GetString("FPro_LogoDownDesc", resourceCulture);
            }
        }
        internal static string FPro_LogoUp {
            get {
                return ResourceManager.GetString("FPro_LogoUp", resourceCulture);
            }
        }
        internal static string FPro_LogoUpDesc {
            get {
                return ResourceManager.GetString("FPro_LogoUpDesc", resourceCulture);
            }
        }
        internal static string FPro_MemFreeText {
            get {
                return ResourceManager.GetString("FPro_MemFreeText", resourceCulture);
            }
        }
        internal static string FPro_MemFreeTextLeft {
            get {
                return ResourceManager.GetString("FPro_MemFreeTextLeft", resourceCulture);
            }
        }
        internal static string FPro_MemNonInvoice {
            get {
                return ResourceManager.GetString("FPro_MemNonInvoice", resourceCulture);
            }
        }
        internal static string FPro_MemNonInvoiceDesc {
            get {
                return ResourceManager.GetString("FPro_MemNonInvoiceDesc", resourceCulture);
            }
        }
        internal static string FPro_ModeSale {
            get {
                return ResourceManager.GetString("FPro_ModeSale", resourceCulture);
            }
        }
        internal static string FPro_ModeSaleDesc {
            get {
                return ResourceManager.GetString("FPro_ModeSaleDesc", resourceCulture);
            }
        }
        internal static string FPro_NeedFWUpdatePay {
            get {
                return ResourceManager.GetString("FPro_NeedFWUpdatePay", resourceCulture);
            }
        }
        internal static string FPro_NeedUpdateFW {
            get {
                return ResourceManager.GetString("FPro_NeedUpdateFW", resourceCulture);
            }
        }
        internal static string FPro_No {
            get {
                return ResourceManager.GetString("FPro_No", resourceCulture);
            }
        }
        internal static string FPro_NoCashPayment {
            get {
                return ResourceManager.GetString("FPro_NoCashPayment", resourceCulture);
            }
        }
        internal static string FPro_NonInvoide {
            get {
                return ResourceManager.GetString("FPro_NonInvoide", resourceCulture);
            }
        }
        internal static string FPro_NonInvoideDesc {
            get {
                return ResourceManager.GetString("FPro_NonInvoideDesc", resourceCulture);
            }
        }
        internal static string FPro_NotInicializedSerialPort {
            get {
                return ResourceManager.GetString("FPro_NotInicializedSerialPort", resourceCulture);
            }
        }
        internal static string FPro_NotSupportAlarm {
            get {
                return ResourceManager.GetString("FPro_NotSupportAlarm", resourceCulture);
            }
        }
        internal static string FPro_NotSupportedCommand {
            get {
                return ResourceManager.GetString("FPro_NotSupportedCommand", resourceCulture);
            }
        }
        internal static string FPro_PaperOut {
            get {
                return ResourceManager.GetString("FPro_PaperOut", resourceCulture);
            }
        }
        internal static string FPro_PayBadAnswerCount {
            get {
                return ResourceManager.GetString("FPro_PayBadAnswerCount", resourceCulture);
            }
        }
        internal static string FPro_PayBankTextSignature {
            get {
                return ResourceManager.GetString("FPro_PayBankTextSignature", resourceCulture);
            }
        }
        internal static string FPro_PayDecline {
            get {
                return ResourceManager.GetString("FPro_PayDecline", resourceCulture);
            }
        }
        internal static string FPro_PaymentAuto {
            get {
                return ResourceManager.GetString("FPro_PaymentAuto", resourceCulture);
            }
        }
        internal static string FPro_PaymentAutoDesc {
            get {
                return ResourceManager.GetString("FPro_PaymentAutoDesc", resourceCulture);
            }
        }
        internal static string FPro_PaymentNotExist {
            get {
                return ResourceManager.GetString("FPro_PaymentNotExist", resourceCulture);
            }
        }
        internal static string FPro_PayNotFound {
            get {
                return ResourceManager.GetString("FPro_PayNotFound", resourceCulture);
            }
        }
        internal static string FPro_PayNotFoundInDevice {
            get {
                return ResourceManager.GetString("FPro_PayNotFoundInDevice", resourceCulture);
            }
        }
        internal static string FPro_PayNotKnowdataAnswer {
            get {
                return ResourceManager.GetString("FPro_PayNotKnowdataAnswer", resourceCulture);
            }
        }
        internal static string FPro_PayReserveNotSupport {
            get {
                return ResourceManager.GetString("FPro_PayReserveNotSupport", resourceCulture);
            }
        }
        internal static string FPro_PayRetryConn {
            get {
                return ResourceManager.GetString("FPro_PayRetryConn", resourceCulture);
            }
        }
        internal static string FPro_PaySuccess {
            get {
                return ResourceManager.GetString("FPro_PaySuccess", resourceCulture);
            }
        }
        internal static string FPro_PayTimeout {
            get {
                return ResourceManager.GetString("FPro_PayTimeout", resourceCulture);
            }
        }
        internal static string FPro_PayUnknowAnswer {
            get {
                return ResourceManager.GetString("FPro_PayUnknowAnswer", resourceCulture);
            }
        }
        internal static string FPro_PayUnknowCommand {
            get {
                return ResourceManager.GetString("FPro_PayUnknowCommand", resourceCulture);
            }
        }
        internal static string FPro_PayUnknowError {
            get {
                return ResourceManager.GetString("FPro_PayUnknowError", resourceCulture);
            }
        }
        internal static string FPro_PortNo {
            get {
                return ResourceManager.GetString("FPro_PortNo", resourceCulture);
            }
        }
        internal static string FPro_PortNoDesc {
            get {
                return ResourceManager.GetString("FPro_PortNoDesc", resourceCulture);
            }
        }
        internal static string FPro_PortType {
            get {
                return ResourceManager.GetString("FPro_PortType", resourceCulture);
            }
        }
        internal static string FPro_PortTypeDesc {
            get {
                return ResourceManager.GetString("FPro_PortTypeDesc", resourceCulture);
            }
        }
        internal static string FPro_POSTerminal {
            get {
                return ResourceManager.GetString("FPro_POSTerminal", resourceCulture);
            }
        }
        internal static string FPro_POSTerminalDesc {
            get {
                return ResourceManager.GetString("FPro_POSTerminalDesc", resourceCulture);
            }
        }
        internal static string FPro_PrintCategory {
            get {
                return ResourceManager.GetString("FPro_PrintCategory", resourceCulture);
            }
        }
        internal static string FPro_PrintNonFiscalText {
            get {
                return ResourceManager.GetString("FPro_PrintNonFiscalText", resourceCulture);
            }
        }
        internal static string FPro_PrintNonFiscalTextDesc {
            get {
                return ResourceManager.GetString("FPro_PrintNonFiscalTextDesc", resourceCulture);
            }
        }
        internal static string FPro_ProtocolNo {
            get {
                return ResourceManager.GetString("FPro_ProtocolNo", resourceCulture);
            }
        }
        internal static string FPro_ProtocolNoDesc {
            get {
                return ResourceManager.GetString("FPro_ProtocolNoDesc", resourceCulture);
            }
        }
        internal static string FPro_PTPayCash {
            get {
                return ResourceManager.GetString("FPro_PTPayCash", resourceCulture);
            }
        }
        internal static string FPro_PTPayCashDesc {
            get {
                return ResourceManager.GetString("FPro_PTPayCashDesc", resourceCulture);
            }
        }
        internal static string FPro_RefundNotAllowed {
            get {
                return ResourceManager.GetString("FPro_RefundNotAllowed", resourceCulture);
            }
        }
        internal static string FPro_SendDiscount {
            get {
                return ResourceManager.GetString("FPro_SendDiscount", resourceCulture);
            }
        }
        internal static string FPro_SendDiscountDesc {
            get {
                return ResourceManager.GetString("FPro_SendDiscountDesc", resourceCulture);
            }
        }
        internal static string FPro_SerialNo {
            get {
                return ResourceManager.GetString("FPro_SerialNo", resourceCulture);
            }
        }
        internal static string FPro_SerialNoDesc {
            get {
                return ResourceManager.GetString("FPro_SerialNoDesc", resourceCulture);
            }
        }
        internal static string FPro_ServisNeedDays {
            get {
                return ResourceManager.GetString("FPro_ServisNeedDays", resourceCulture);
            }
        }
        internal static string FPro_Speed {
            get {
                return ResourceManager.GetString("FPro_Speed", resourceCulture);
            }
        }
        internal static string FPro_SpeedDesc {
            get {
                return ResourceManager.GetString("FPro_SpeedDesc", resourceCulture);
            }
        }
        internal static string FPro_Surcharge {
            get {
                return ResourceManager.GetString("FPro_Surcharge", resourceCulture);
            }
        }
        internal static string FPro_TCPPort {
            get {
                return ResourceManager.GetString("FPro_TCPPort", resourceCulture);
            }
        }
        internal static string FPro_TCPPortDesc {
            get {
                return ResourceManager.GetString("FPro_TCPPortDesc", resourceCulture);
            }
        }
        internal static string FPro_TextNonFiscalBill {
            get {
                return ResourceManager.GetString("FPro_TextNonFiscalBill", resourceCulture);
            }
        }
        internal static string FPro_TimeAuto {
            get {
                return ResourceManager.GetString("FPro_TimeAuto", resourceCulture);
            }
        }
        internal static string FPro_TimeAutoDesc {
            get {
                return ResourceManager.GetString("FPro_TimeAutoDesc", resourceCulture);
            }
        }
        internal static string FPro_TimeAutoDw {
            get {
                return ResourceManager.GetString("FPro_TimeAutoDw", resourceCulture);
            }
        }
        internal static string FPro_TimeAutoDwDesc {
            get {
                return ResourceManager.GetString("FPro_TimeAutoDwDesc", resourceCulture);
            }
        }
        internal static string FPro_TimeAutoUp {
            get {
                return ResourceManager.GetString("FPro_TimeAutoUp", resourceCulture);
            }
        }
        internal static string FPro_TimeAutoUpDesc {
            get {
                return ResourceManager.GetString("FPro_TimeAutoUpDesc", resourceCulture);
            }
        }
        internal static string FPro_TimeSet1 {
            get {
                return ResourceManager.GetString("FPro_TimeSet1", resourceCulture);
            }
        }
        internal static string FPro_TimeSetBad {
            get {
                return ResourceManager.GetString("FPro_TimeSetBad", resourceCulture);
            }
        }
        internal static string FPro_TimeSetBad2 {
            get {
                return ResourceManager.GetString("FPro_TimeSetBad2", resourceCulture);
            }
        }
        internal static string FPro_TimeSetBad3 {
            get {
                return ResourceManager.GetString("FPro_TimeSetBad3", resourceCulture);
            }
        }
        internal static string FPro_TimeTol {
            get {
                return ResourceManager.GetString("FPro_TimeTol", resourceCulture);
            }
        }
        internal static string FPro_TimeTolDesc {
            get {
                return ResourceManager.GetString("FPro_TimeTolDesc", resourceCulture);
            }
        }
        internal static string FPro_TimeWaitAnsw {
            get {
                return ResourceManager.GetString("FPro_TimeWaitAnsw", resourceCulture);
            }
        }
        internal static string FPro_TimeWaitAnswDesc {
            get {
                return ResourceManager.GetString("FPro_TimeWaitAnswDesc", resourceCulture);
            }
        }
        internal static string FPro_TimeWaitAnswPDesc {
            get {
                return ResourceManager.GetString("FPro_TimeWaitAnswPDesc", resourceCulture);
            }
        }
        internal static string FPro_UknowAnswer {
            get {
                return ResourceManager.GetString("FPro_UknowAnswer", resourceCulture);
            }
        }
        internal static string FPro_VATMissing {
            get {
                return ResourceManager.GetString("FPro_VATMissing", resourceCulture);
            }
        }
        internal static string FPro_WarningServis {
            get {
                return ResourceManager.GetString("FPro_WarningServis", resourceCulture);
            }
        }
        internal static string FPro_Yes {
            get {
                return ResourceManager.GetString("FPro_Yes", resourceCulture);
            }
        }
        internal static string FPro_ZReportDetail {
            get {
                return ResourceManager.GetString("FPro_ZReportDetail", resourceCulture);
            }
        }
        internal static string FPro_ZReportFormat {
            get {
                return ResourceManager.GetString("FPro_ZReportFormat", resourceCulture);
            }
        }
        internal static string FPro_ZReportFormatDesc {
            get {
                return ResourceManager.GetString("FPro_ZReportFormatDesc", resourceCulture);
            }
        }
        internal static string FPro_ZReportNoAllowed {
            get {
                return ResourceManager.GetString("FPro_ZReportNoAllowed", resourceCulture);
            }
        }
        internal static string FPro_ZReportNormal {
            get {
                return ResourceManager.GetString("FPro_ZReportNormal", resourceCulture);
            }
        }
        internal static string FPro_ZReportNoText {
            get {
                return ResourceManager.GetString("FPro_ZReportNoText", resourceCulture);
            }
        }
        internal static string FurtherSettings {
            get {
                return ResourceManager.GetString("FurtherSettings", resourceCulture);
            }
        }
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap history_32x32 {
            get {
                object obj = ResourceManager.GetObject("history_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap home_32x32 {
            get {
                object obj = ResourceManager.GetObject("home_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string HWChangeNoneName {
            get {
                return ResourceManager.GetString("HWChangeNoneName", resourceCulture);
            }
        }
        internal static string HWChangeNonePortNumber {
            get {
                return ResourceManager.GetString("HWChangeNonePortNumber", resourceCulture);
            }
        }
        internal static string HWChangeNotImportant {
            get {
                return ResourceManager.GetString("HWChangeNotImportant", resourceCulture);
            }
        }
        internal static string HWChangeNotPort {
            get {
                return ResourceManager.GetString("HWChangeNotPort", resourceCulture);
            }
        }
        internal static string HWChangeOccoured {
            get {
                return ResourceManager.GetString("HWChangeOccoured", resourceCulture);
            }
        }
        internal static System.Drawing.Icon IcoGalviren {
            get {
                object obj = ResourceManager.GetObject("IcoGalviren", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static System.Drawing.Icon IcoGalvirenG {
            get {
                object obj = ResourceManager.GetObject("IcoGalvirenG", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static string ID {
            get {
                return ResourceManager.GetString("ID", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap lorvito_pos_manazer {
            get {
                object obj = ResourceManager.GetObject("lorvito_pos_manazer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string lorviToCloudName {
            get {
                return ResourceManager.GetString("lorviToCloudName", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap ImgError {
            get {
                object obj = ResourceManager.GetObject("ImgError", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap ImgOk {
            get {
                object obj = ResourceManager.GetObject("ImgOk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap ImgRefresh {
            get {
                object obj = ResourceManager.GetObject("ImgRefresh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap ImgWarning {
            get {
                object obj = ResourceManager.GetObject("ImgWarning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        internal static string InitializationInProgress {
            get {
                return ResourceManager.GetString("InitializationInProgress", resourceCulture);
            }
        }
        internal static System.Drawing.Icon InProgress {
            get {
                object obj = ResourceManager.GetObject("InProgress", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static System.Drawing.Icon InProgressG {
            get {
                object obj = ResourceManager.GetObject("InProgressG", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static string IntervalReport_DateFrom {
            get {
                return ResourceManager.GetString("IntervalReport_DateFrom", resourceCulture);
            }
        }
        internal static string IntervalReport_DateRange {
            get {
                return ResourceManager.GetString("IntervalReport_DateRange", resourceCulture);
            }
        }
        internal static string IntervalReport_DateTo {
            get {
                return ResourceManager.GetString("IntervalReport_DateTo", resourceCulture);
            }
        }
        internal static string IntervalReport_DetailReport {
            get {
                return ResourceManager.GetString("IntervalReport_DetailReport", resourceCulture);
            }
        }
        internal static string IntervalReport_FirstReportNumber {
            get {
                return ResourceManager.GetString("IntervalReport_FirstReportNumber", resourceCulture);
            }
        }
        internal static string IntervalReport_LastReportNumber {
            get {
                return ResourceManager.GetString("IntervalReport_LastReportNumber", resourceCulture);
            }
        }
        internal static string IntervalReport_Print {
            get {
                return ResourceManager.GetString("IntervalReport_Print", resourceCulture);
            }
        }
        internal static string IntervalReport_Title {
            get {
                return ResourceManager.GetString("IntervalReport_Title", resourceCulture);
            }
        }
        internal static string IntervalReport_ZReportNumberRange {
            get {
                return ResourceManager.GetString("IntervalReport_ZReportNumberRange", resourceCulture);
            }
        }
        internal static string InvoiceDPHIsMissing {
            get {
                return ResourceManager.GetString("InvoiceDPHIsMissing", resourceCulture);
            }
        }
        internal static string InvoicePayment {
            get {
                return ResourceManager.GetString("InvoicePayment", resourceCulture);
            }
        }
        internal static string ItemName {
            get {
                return ResourceManager.GetString("ItemName", resourceCulture);
            }
        }
        internal static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        internal static string LogSaveDialog_Title {
            get {
                return ResourceManager.GetString("LogSaveDialog_Title", resourceCulture);
            }
        }
        internal static string LogsRemoved {
            get {
                return ResourceManager.GetString("LogsRemoved", resourceCulture);
            }
        }
        internal static string LogsRemoving {
            get {
                return ResourceManager.GetString("LogsRemoving", resourceCulture);
            }
        }
        internal static string MainForm_AboutApp {
            get {
                return ResourceManager.GetString("MainForm_AboutApp", resourceCulture);
            }
        }
        internal static string MainForm_AllDevicesOk {
            get {
                return ResourceManager.GetString("MainForm_AllDevicesOk", resourceCulture);
            }
        }
        internal static string MainForm_AllServersDown {
            get {
                return ResourceManager.GetString("MainForm_AllServersDown", resourceCulture);
            }
        }
        internal static string MainForm_AllServersDownDesc {
            get {
                return ResourceManager.GetString("MainForm_AllServersDownDesc", resourceCulture);
            }
        }
        internal static string MainForm_AnyDeviceDown {
            get {
                return ResourceManager.GetString("MainForm_AnyDeviceDown", resourceCulture);
            }
        }
        internal static string MainForm_AnyDeviceWarning {
            get {
                return ResourceManager.GetString("MainForm_AnyDeviceWarning", resourceCulture);
            }
        }
        internal static string MainForm_AnyServerDown {
            get {
                return ResourceManager.GetString("MainForm_AnyServerDown", resourceCulture);
            }
        }
        internal static string MainForm_Back {
            get {
                return ResourceManager.GetString("MainForm_Back", resourceCulture);
            }
        }
        internal static string MainForm_Bills {
            get {
                return ResourceManager.GetString("MainForm_Bills", resourceCulture);
            }
        }
        internal static string MainForm_CreateWorkingDirQuestion {
            get {
                return ResourceManager.GetString("MainForm_CreateWorkingDirQuestion", resourceCulture);
            }
        }
        internal static string MainForm_DefaultDeviceState {
            get {
                return ResourceManager.GetString("MainForm_DefaultDeviceState", resourceCulture);
            }
        }
        internal static string MainForm_End {
            get {
                return ResourceManager.GetString("MainForm_End", resourceCulture);
            }
        }
        internal static string MainForm_EndDesc {
            get {
                return ResourceManager.GetString("MainForm_EndDesc", resourceCulture);
            }
        }
        internal static string MainForm_History {
            get {
                return ResourceManager.GetString("MainForm_History", resourceCulture);
            }
        }
        internal static string MainForm_HistoryDesc {
            get {
                return ResourceManager.GetString("MainForm_HistoryDesc", resourceCulture);
            }
        }
        internal static string MainForm_Home {
            get {
                return ResourceManager.GetString("MainForm_Home", resourceCulture);
            }
        }
        internal static string MainForm_HomeDesc {
            get {
                return ResourceManager.GetString("MainForm_HomeDesc", resourceCulture);
            }
        }
        internal static string MainForm_Info {
            get {
                return ResourceManager.GetString("MainForm_Info", resourceCulture);
            }
        }
        internal static string MainForm_Logging {
            get {
                return ResourceManager.GetString("MainForm_Logging", resourceCulture);
            }
        }
        internal static string MainForm_LoggingDesc {
            get {
                return ResourceManager.GetString("MainForm_LoggingDesc", resourceCulture);
            }
        }
        internal static string MainForm_Logs {
            get {
                return ResourceManager.GetString("MainForm_Logs", resourceCulture);
            }
        }
        internal static string MainForm_NewVersionAvailable {
            get {
                return ResourceManager.GetString("MainForm_NewVersionAvailable", resourceCulture);
            }
        }
        internal static string MainForm_NewVersionDownload {
            get {
                return ResourceManager.GetString("MainForm_NewVersionDownload", resourceCulture);
            }
        }
        internal static string MainForm_Next {
            get {
                return ResourceManager.GetString("MainForm_Next", resourceCulture);
            }
        }
        internal static string MainForm_OpenHistory {
            get {
                return ResourceManager.GetString("MainForm_OpenHistory", resourceCulture);
            }
        }
        internal static string MainForm_OpenWorkingDir {
            get {
                return ResourceManager.GetString("MainForm_OpenWorkingDir", resourceCulture);
            }
        }
        internal static string MainForm_Port {
            get {
                return ResourceManager.GetString("MainForm_Port", resourceCulture);
            }
        }
        internal static string MainForm_Restore {
            get {
                return ResourceManager.GetString("MainForm_Restore", resourceCulture);
            }
        }
        internal static string MainForm_ServerType {
            get {
                return ResourceManager.GetString("MainForm_ServerType", resourceCulture);
            }
        }
        internal static string MainForm_Servis {
            get {
                return ResourceManager.GetString("MainForm_Servis", resourceCulture);
            }
        }
        internal static string MainForm_Settings {
            get {
                return ResourceManager.GetString("MainForm_Settings", resourceCulture);
            }
        }
        internal static string MainForm_SettingsClosed {
            get {
                return ResourceManager.GetString("MainForm_SettingsClosed", resourceCulture);
            }
        }
        internal static string MainForm_SettingsDesc {
            get {
                return ResourceManager.GetString("MainForm_SettingsDesc", resourceCulture);
            }
        }
        internal static string MainForm_SettingsDescDevice {
            get {
                return ResourceManager.GetString("MainForm_SettingsDescDevice", resourceCulture);
            }
        }
        internal static string MainForm_SettingsDescServer {
            get {
                return ResourceManager.GetString("MainForm_SettingsDescServer", resourceCulture);
            }
        }
        internal static string MainForm_SettingsGlobal {
            get {
                return ResourceManager.GetString("MainForm_SettingsGlobal", resourceCulture);
            }
        }
        internal static string MainForm_ShortDesc {
            get {
                return ResourceManager.GetString("MainForm_ShortDesc", resourceCulture);
            }
        }
        internal static string MainForm_ShowAdvancedTools {
            get {
                return ResourceManager.GetString("MainForm_ShowAdvancedTools", resourceCulture);
            }
        }
        internal static string MainForm_ShowSales {
            get {
                return ResourceManager.GetString("MainForm_ShowSales", resourceCulture);
            }
        }
        internal static string MainForm_SimpleDeviceOk {
            get {
                return ResourceManager.GetString("MainForm_SimpleDeviceOk", resourceCulture);
            }
        }
        internal static string MainForm_SingleDeviceDown {
            get {
                return ResourceManager.GetString("MainForm_SingleDeviceDown", resourceCulture);
            }
        }
        internal static string MainForm_SingleDeviceWarning {
            get {
                return ResourceManager.GetString("MainForm_SingleDeviceWarning", resourceCulture);
            }
        }
        internal static string MainForm_Start {
            get {
                return ResourceManager.GetString("MainForm_Start", resourceCulture);
            }
        }
        internal static string MainForm_StartDesc {
            get {
                return ResourceManager.GetString("MainForm_StartDesc", resourceCulture);
            }
        }
        internal static string MainForm_StartServer {
            get {
                return ResourceManager.GetString("MainForm_StartServer", resourceCulture);
            }
        }
        internal static string MainForm_Stop {
            get {
                return ResourceManager.GetString("MainForm_Stop", resourceCulture);
            }
        }
        internal static string MainForm_StopDesc {
            get {
                return ResourceManager.GetString("MainForm_StopDesc", resourceCulture);
            }
        }
        internal static string MainForm_Test {
            get {
                return ResourceManager.GetString("MainForm_Test", resourceCulture);
            }
        }
        internal static string MainForm_Testing {
            get {
                return ResourceManager.GetString("MainForm_Testing", resourceCulture);
            }
        }
        internal static string MainForm_TheEnd {
            get {
                return ResourceManager.GetString("MainForm_TheEnd", resourceCulture);
            }
        }
        internal static string MainForm_TheEndDesc {
            get {
                return ResourceManager.GetString("MainForm_TheEndDesc", resourceCulture);
            }
        }
        internal static string MainForm_ToolsDesc {
            get {
                return ResourceManager.GetString("MainForm_ToolsDesc", resourceCulture);
            }
        }
        internal static string MainForm_WorkingDirsCreated {
            get {
                return ResourceManager.GetString("MainForm_WorkingDirsCreated", resourceCulture);
            }
        }
        internal static string MenuConfirmAlarm {
            get {
                return ResourceManager.GetString("MenuConfirmAlarm", resourceCulture);
            }
        }
        internal static string MenuCopyJournalToJBM {
            get {
                return ResourceManager.GetString("MenuCopyJournalToJBM", resourceCulture);
            }
        }
        internal static string MenuCopyJournalToJBMDesc {
            get {
                return ResourceManager.GetString("MenuCopyJournalToJBMDesc", resourceCulture);
            }
        }
        internal static string MenuCopyLastBill {
            get {
                return ResourceManager.GetString("MenuCopyLastBill", resourceCulture);
            }
        }
        internal static string MenuDayReport {
            get {
                return ResourceManager.GetString("MenuDayReport", resourceCulture);
            }
        }
        internal static string MenuDayReportCopy {
            get {
                return ResourceManager.GetString("MenuDayReportCopy", resourceCulture);
            }
        }
        internal static string MenuIntervalReport {
            get {
                return ResourceManager.GetString("MenuIntervalReport", resourceCulture);
            }
        }
        internal static string MenuJournalState {
            get {
                return ResourceManager.GetString("MenuJournalState", resourceCulture);
            }
        }
        internal static string MenuLogs {
            get {
                return ResourceManager.GetString("MenuLogs", resourceCulture);
            }
        }
        internal static string MenuMonthReport {
            get {
                return ResourceManager.GetString("MenuMonthReport", resourceCulture);
            }
        }
        internal static string MenuMonthReportCopy {
            get {
                return ResourceManager.GetString("MenuMonthReportCopy", resourceCulture);
            }
        }
        internal static string MenuOpenDrawer {
            get {
                return ResourceManager.GetString("MenuOpenDrawer", resourceCulture);
            }
        }
        internal static string MenuPayDayReportSubTotal {
            get {
                return ResourceManager.GetString("MenuPayDayReportSubTotal", resourceCulture);
            }
        }
        internal static string MenuPayDayReportTotal {
            get {
                return ResourceManager.GetString("MenuPayDayReportTotal", resourceCulture);
            }
        }
        internal static string MenuPayLinkTest {
            get {
                return ResourceManager.GetString("MenuPayLinkTest", resourceCulture);
            }
        }
        internal static string MenuPayPrintCopyLast {
            get {
                return ResourceManager.GetString("MenuPayPrintCopyLast", resourceCulture);
            }
        }
        internal static string MenuServis {
            get {
                return ResourceManager.GetString("MenuServis", resourceCulture);
            }
        }
        internal static string MenuSetDateTime {
            get {
                return ResourceManager.GetString("MenuSetDateTime", resourceCulture);
            }
        }
        internal static string MenuSimpleSale {
            get {
                return ResourceManager.GetString("MenuSimpleSale", resourceCulture);
            }
        }
        internal static string MenuTestDevice {
            get {
                return ResourceManager.GetString("MenuTestDevice", resourceCulture);
            }
        }
        internal static string MenuXReport {
            get {
                return ResourceManager.GetString("MenuXReport", resourceCulture);
            }
        }
        internal static string MMS_MirovikCode {
            get {
                return ResourceManager.GetString("MMS_MirovikCode", resourceCulture);
            }
        }
        internal static string MMS_RegistrationFailed {
            get {
                return ResourceManager.GetString("MMS_RegistrationFailed", resourceCulture);
            }
        }
        internal static string MMS_RegistrationInProgerss {
            get {
                return ResourceManager.GetString("MMS_RegistrationInProgerss", resourceCulture);
            }
        }
        internal static string MMS_RegistrationLong {
            get {
                return ResourceManager.GetString("MMS_RegistrationLong", resourceCulture);
            }
        }
        internal static string MMS_ServerConfigurationInvalid {
            get {
                return ResourceManager.GetString("MMS_ServerConfigurationInvalid", resourceCulture);
            }
        }
        internal static string MonthReportCopyPrinted {
            get {
                return ResourceManager.GetString("MonthReportCopyPrinted", resourceCulture);
            }
        }
        internal static string MonthReportNotPrinted {
            get {
                return ResourceManager.GetString("MonthReportNotPrinted", resourceCulture);
            }
        }
        internal static string MonthReportNotSupported {
            get {
                return ResourceManager.GetString("MonthReportNotSupported", resourceCulture);
            }
        }
        internal static string MonthReportPrinted {
            get {
                return ResourceManager.GetString("MonthReportPrinted", resourceCulture);
            }
        }
        internal static string MonthReportQuestion {
            get {
                return ResourceManager.GetString("MonthReportQuestion", resourceCulture);
            }
        }
        internal static string MsgTitleUpdate {
            get {
                return ResourceManager.GetString("MsgTitleUpdate", resourceCulture);
            }
        }
        internal static string MsgUpdateNo {
            get {
                return ResourceManager.GetString("MsgUpdateNo", resourceCulture);
            }
        }
        internal static string MsgUpdateVersionAvalaible {
            get {
                return ResourceManager.GetString("MsgUpdateVersionAvalaible", resourceCulture);
            }
        }
        internal static string MsgUpdateWillDo {
            get {
                return ResourceManager.GetString("MsgUpdateWillDo", resourceCulture);
            }
        }
        internal static string MSS_ActionInProgress {
            get {
                return ResourceManager.GetString("MSS_ActionInProgress", resourceCulture);
            }
        }
        internal static string MSS_AddressFormatInvalid {
            get {
                return ResourceManager.GetString("MSS_AddressFormatInvalid", resourceCulture);
            }
        }
        internal static string MSS_AddressLookupFailed {
            get {
                return ResourceManager.GetString("MSS_AddressLookupFailed", resourceCulture);
            }
        }
        internal static string MSS_AddressLookupProblem {
            get {
                return ResourceManager.GetString("MSS_AddressLookupProblem", resourceCulture);
            }
        }
        internal static string MSS_BadAuthKey {
            get {
                return ResourceManager.GetString("MSS_BadAuthKey", resourceCulture);
            }
        }
        internal static string MSS_BadServerInstaceConfig {
            get {
                return ResourceManager.GetString("MSS_BadServerInstaceConfig", resourceCulture);
            }
        }
        internal static string MSS_Connecting {
            get {
                return ResourceManager.GetString("MSS_Connecting", resourceCulture);
            }
        }
        internal static string MSS_ConnectionBlocked {
            get {
                return ResourceManager.GetString("MSS_ConnectionBlocked", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailed {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailed", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailed2 {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailed2", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailed3 {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailed3", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailed4 {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailed4", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailed5 {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailed5", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailed6 {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailed6", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailedClientInactive {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailedClientInactive", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailedClientNotRegistered {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailedClientNotRegistered", resourceCulture);
            }
        }
        internal static string MSS_ConnectionFailedForTimeout {
            get {
                return ResourceManager.GetString("MSS_ConnectionFailedForTimeout", resourceCulture);
            }
        }
        internal static string MSS_ConnectionRefused {
            get {
                return ResourceManager.GetString("MSS_ConnectionRefused", resourceCulture);
            }
        }
        internal static string MSS_ConnectionSetupIssue {
            get {
                return ResourceManager.GetString("MSS_ConnectionSetupIssue", resourceCulture);
            }
        }
        internal static string MSS_DeviceState {
            get {
                return ResourceManager.GetString("MSS_DeviceState", resourceCulture);
            }
        }
        internal static string MSS_DeviceStateDesc {
            get {
                return ResourceManager.GetString("MSS_DeviceStateDesc", resourceCulture);
            }
        }
        internal static string MSS_DeviceStateOk {
            get {
                return ResourceManager.GetString("MSS_DeviceStateOk", resourceCulture);
            }
        }
        internal static string MSS_IPConnectionFailed {
            get {
                return ResourceManager.GetString("MSS_IPConnectionFailed", resourceCulture);
            }
        }
        internal static string MSS_MissingTasks {
            get {
                return ResourceManager.GetString("MSS_MissingTasks", resourceCulture);
            }
        }
        internal static string MSS_NewRegistration {
            get {
                return ResourceManager.GetString("MSS_NewRegistration", resourceCulture);
            }
        }
        internal static string MSS_NotAuthKey {
            get {
                return ResourceManager.GetString("MSS_NotAuthKey", resourceCulture);
            }
        }
        internal static string MSS_NotServerInstance {
            get {
                return ResourceManager.GetString("MSS_NotServerInstance", resourceCulture);
            }
        }
        internal static string MSS_NullableAction {
            get {
                return ResourceManager.GetString("MSS_NullableAction", resourceCulture);
            }
        }
        internal static string MSS_OldClientVersion {
            get {
                return ResourceManager.GetString("MSS_OldClientVersion", resourceCulture);
            }
        }
        internal static string MSS_PortNotFree {
            get {
                return ResourceManager.GetString("MSS_PortNotFree", resourceCulture);
            }
        }
        internal static string MSS_Reconnecting {
            get {
                return ResourceManager.GetString("MSS_Reconnecting", resourceCulture);
            }
        }
        internal static string MSS_ReconnectingFailed {
            get {
                return ResourceManager.GetString("MSS_ReconnectingFailed", resourceCulture);
            }
        }
        internal static string MSS_ServerNotConnected {
            get {
                return ResourceManager.GetString("MSS_ServerNotConnected", resourceCulture);
            }
        }
        internal static string MSS_ServerStopped {
            get {
                return ResourceManager.GetString("MSS_ServerStopped", resourceCulture);
            }
        }
        internal static string MSS_TaskInQueue {
            get {
                return ResourceManager.GetString("MSS_TaskInQueue", resourceCulture);
            }
        }
        internal static string MSS_TaskTimeoutException {
            get {
                return ResourceManager.GetString("MSS_TaskTimeoutException", resourceCulture);
            }
        }
        internal static string MSS_TestActionInProgress {
            get {
                return ResourceManager.GetString("MSS_TestActionInProgress", resourceCulture);
            }
        }
        internal static string MSS_TSClientConnectionFailed {
            get {
                return ResourceManager.GetString("MSS_TSClientConnectionFailed", resourceCulture);
            }
        }
        internal static string MSS_UnknowDisconnected {
            get {
                return ResourceManager.GetString("MSS_UnknowDisconnected", resourceCulture);
            }
        }
        internal static string MSS_URLInvalidConfig {
            get {
                return ResourceManager.GetString("MSS_URLInvalidConfig", resourceCulture);
            }
        }
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        internal static string NameMissing {
            get {
                return ResourceManager.GetString("NameMissing", resourceCulture);
            }
        }
        internal static string NegativePriceException {
            get {
                return ResourceManager.GetString("NegativePriceException", resourceCulture);
            }
        }
        internal static string NewBillItem {
            get {
                return ResourceManager.GetString("NewBillItem", resourceCulture);
            }
        }
        internal static string NewDocumentNumberUnknown {
            get {
                return ResourceManager.GetString("NewDocumentNumberUnknown", resourceCulture);
            }
        }
        internal static string NewPassword {
            get {
                return ResourceManager.GetString("NewPassword", resourceCulture);
            }
        }
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        internal static string NoDeviceSelected {
            get {
                return ResourceManager.GetString("NoDeviceSelected", resourceCulture);
            }
        }
        internal static string NoDeviceSetup {
            get {
                return ResourceManager.GetString("NoDeviceSetup", resourceCulture);
            }
        }
        internal static string NonFiscalNotSupported {
            get {
                return ResourceManager.GetString("NonFiscalNotSupported", resourceCulture);
            }
        }
        internal static string NoPrinterNamePleaseSetIt {
            get {
                return ResourceManager.GetString("NoPrinterNamePleaseSetIt", resourceCulture);
            }
        }
        internal static string NoPrinterTypePleaseSetIt {
            get {
                return ResourceManager.GetString("NoPrinterTypePleaseSetIt", resourceCulture);
            }
        }
        internal static string NotSupportedCommand {
            get {
                return ResourceManager.GetString("NotSupportedCommand", resourceCulture);
            }
        }
        internal static string NullableBill {
            get {
                return ResourceManager.GetString("NullableBill", resourceCulture);
            }
        }
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        internal static string OkPrintOK085Desc {
            get {
                return ResourceManager.GetString("OkPrintOK085Desc", resourceCulture);
            }
        }
        internal static string OldPassword {
            get {
                return ResourceManager.GetString("OldPassword", resourceCulture);
            }
        }
        internal static string OldPasswordInvalid {
            get {
                return ResourceManager.GetString("OldPasswordInvalid", resourceCulture);
            }
        }
        internal static string OpenFileDialogShortcut {
            get {
                return ResourceManager.GetString("OpenFileDialogShortcut", resourceCulture);
            }
        }
        internal static string OpenTestDeviceQuestion {
            get {
                return ResourceManager.GetString("OpenTestDeviceQuestion", resourceCulture);
            }
        }
        internal static string Paper {
            get {
                return ResourceManager.GetString("Paper", resourceCulture);
            }
        }
        internal static string PartnerRP300Desc {
            get {
                return ResourceManager.GetString("PartnerRP300Desc", resourceCulture);
            }
        }
        internal static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        internal static string PasswordChange {
            get {
                return ResourceManager.GetString("PasswordChange", resourceCulture);
            }
        }
        internal static string PasswordChanged {
            get {
                return ResourceManager.GetString("PasswordChanged", resourceCulture);
            }
        }
        internal static string PasswordCheck {
            get {
                return ResourceManager.GetString("PasswordCheck", resourceCulture);
            }
        }
        internal static string PasswordCopyInvalid {
            get {
                return ResourceManager.GetString("PasswordCopyInvalid", resourceCulture);
            }
        }
        internal static string PasswordInvalid {
            get {
                return ResourceManager.GetString("PasswordInvalid", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap pause_32x32 {
            get {
                object obj = ResourceManager.GetObject("pause_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap pause_48x48 {
            get {
                object obj = ResourceManager.GetObject("pause_48x48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Icon Paused {
            get {
                object obj = ResourceManager.GetObject("Paused", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static string PaymentBankCard {
            get {
                return ResourceManager.GetString("PaymentBankCard", resourceCulture);
            }
        }
        internal static string PaymentCash {
            get {
                return ResourceManager.GetString("PaymentCash", resourceCulture);
            }
        }
        internal static string PaymentCashBack {
            get {
                return ResourceManager.GetString("PaymentCashBack", resourceCulture);
            }
        }
        internal static string PaymentCheque {
            get {
                return ResourceManager.GetString("PaymentCheque", resourceCulture);
            }
        }
        internal static string PaymentEatTicket {
            get {
                return ResourceManager.GetString("PaymentEatTicket", resourceCulture);
            }
        }
        internal static string PaymentInstalments {
            get {
                return ResourceManager.GetString("PaymentInstalments", resourceCulture);
            }
        }
        internal static string PayMode_Cancel {
            get {
                return ResourceManager.GetString("PayMode_Cancel", resourceCulture);
            }
        }
        internal static string PayMode_Debit {
            get {
                return ResourceManager.GetString("PayMode_Debit", resourceCulture);
            }
        }
        internal static string PayMode_Refund {
            get {
                return ResourceManager.GetString("PayMode_Refund", resourceCulture);
            }
        }
        internal static string PayMode_Reserve {
            get {
                return ResourceManager.GetString("PayMode_Reserve", resourceCulture);
            }
        }
        internal static string PayResult_Approved {
            get {
                return ResourceManager.GetString("PayResult_Approved", resourceCulture);
            }
        }
        internal static string PayResult_Decline {
            get {
                return ResourceManager.GetString("PayResult_Decline", resourceCulture);
            }
        }
        internal static string PayResult_DeclineLocal {
            get {
                return ResourceManager.GetString("PayResult_DeclineLocal", resourceCulture);
            }
        }
        internal static string PiecesUnitShortcut {
            get {
                return ResourceManager.GetString("PiecesUnitShortcut", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap play_32x32 {
            get {
                object obj = ResourceManager.GetObject("play_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap play_48x48 {
            get {
                object obj = ResourceManager.GetObject("play_48x48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string PLUReadingInProgress {
            get {
                return ResourceManager.GetString("PLUReadingInProgress", resourceCulture);
            }
        }
        internal static string PLUSendingInProgress {
            get {
                return ResourceManager.GetString("PLUSendingInProgress", resourceCulture);
            }
        }
        internal static string Pom_CantConnectToURL {
            get {
                return ResourceManager.GetString("Pom_CantConnectToURL", resourceCulture);
            }
        }
        internal static string Pom_ConnectionStatusChanged {
            get {
                return ResourceManager.GetString("Pom_ConnectionStatusChanged", resourceCulture);
            }
        }
        internal static string Pom_Reconnect {
            get {
                return ResourceManager.GetString("Pom_Reconnect", resourceCulture);
            }
        }
        internal static string Pom_ReconnectCas {
            get {
                return ResourceManager.GetString("Pom_ReconnectCas", resourceCulture);
            }
        }
        internal static string Pom_Reconnecting {
            get {
                return ResourceManager.GetString("Pom_Reconnecting", resourceCulture);
            }
        }
        internal static string Pom_SlowConnection {
            get {
                return ResourceManager.GetString("Pom_SlowConnection", resourceCulture);
            }
        }
        internal static string POMClientType_Cloud {
            get {
                return ResourceManager.GetString("POMClientType_Cloud", resourceCulture);
            }
        }
        internal static string PomServer {
            get {
                return ResourceManager.GetString("PomServer", resourceCulture);
            }
        }
        internal static string PomServer_URL {
            get {
                return ResourceManager.GetString("PomServer_URL", resourceCulture);
            }
        }
        internal static string PomServerDesc {
            get {
                return ResourceManager.GetString("PomServerDesc", resourceCulture);
            }
        }
        internal static string PortChangeArrival {
            get {
                return ResourceManager.GetString("PortChangeArrival", resourceCulture);
            }
        }
        internal static string PortChangeNone {
            get {
                return ResourceManager.GetString("PortChangeNone", resourceCulture);
            }
        }
        internal static string PortChangeRemove {
            get {
                return ResourceManager.GetString("PortChangeRemove", resourceCulture);
            }
        }
        internal static string POSClientConfig_AdvancedSettings {
            get {
                return ResourceManager.GetString("POSClientConfig_AdvancedSettings", resourceCulture);
            }
        }
        internal static string POSClientConfig_AdvancedSettingsDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_AdvancedSettingsDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_CategoryAdvanced {
            get {
                return ResourceManager.GetString("POSClientConfig_CategoryAdvanced", resourceCulture);
            }
        }
        internal static string POSClientConfig_CategoryBasic {
            get {
                return ResourceManager.GetString("POSClientConfig_CategoryBasic", resourceCulture);
            }
        }
        internal static string POSClientConfig_CategoryTimes {
            get {
                return ResourceManager.GetString("POSClientConfig_CategoryTimes", resourceCulture);
            }
        }
        internal static string POSClientConfig_ClientKey {
            get {
                return ResourceManager.GetString("POSClientConfig_ClientKey", resourceCulture);
            }
        }
        internal static string POSClientConfig_ClientKeyDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_ClientKeyDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_ClientType {
            get {
                return ResourceManager.GetString("POSClientConfig_ClientType", resourceCulture);
            }
        }
        internal static string POSClientConfig_ClientTypeDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_ClientTypeDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_CloseTimeout2 {
            get {
                return ResourceManager.GetString("POSClientConfig_CloseTimeout2", resourceCulture);
            }
        }
        internal static string POSClientConfig_CloseTimeout2Desc {
            get {
                return ResourceManager.GetString("POSClientConfig_CloseTimeout2Desc", resourceCulture);
            }
        }
        internal static string POSClientConfig_DnsBackup {
            get {
                return ResourceManager.GetString("POSClientConfig_DnsBackup", resourceCulture);
            }
        }
        internal static string POSClientConfig_DnsBackupDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_DnsBackupDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikClientAnswerTimeoutMs {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikClientAnswerTimeoutMs", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikClientAnswerTimeoutMsDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikClientAnswerTimeoutMsDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikClientReconnectIntervalMs {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikClientReconnectIntervalMs", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikClientReconnectIntervalMsDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikClientReconnectIntervalMsDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikDestinationGroup {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikDestinationGroup", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikDestinationGroupDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikDestinationGroupDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikServerUrl {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikServerUrl", resourceCulture);
            }
        }
        internal static string POSClientConfig_MirovikServerUrlDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_MirovikServerUrlDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_OpenTimeout2 {
            get {
                return ResourceManager.GetString("POSClientConfig_OpenTimeout2", resourceCulture);
            }
        }
        internal static string POSClientConfig_OpenTimeout2Desc {
            get {
                return ResourceManager.GetString("POSClientConfig_OpenTimeout2Desc", resourceCulture);
            }
        }
        internal static string POSClientConfig_ReceiveTimeout2 {
            get {
                return ResourceManager.GetString("POSClientConfig_ReceiveTimeout2", resourceCulture);
            }
        }
        internal static string POSClientConfig_ReceiveTimeout2Desc {
            get {
                return ResourceManager.GetString("POSClientConfig_ReceiveTimeout2Desc", resourceCulture);
            }
        }
        internal static string POSClientConfig_SendTimeout2 {
            get {
                return ResourceManager.GetString("POSClientConfig_SendTimeout2", resourceCulture);
            }
        }
        internal static string POSClientConfig_SendTimeout2Desc {
            get {
                return ResourceManager.GetString("POSClientConfig_SendTimeout2Desc", resourceCulture);
            }
        }
        internal static string POSClientConfig_ServerIP {
            get {
                return ResourceManager.GetString("POSClientConfig_ServerIP", resourceCulture);
            }
        }
        internal static string POSClientConfig_ServerIPDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_ServerIPDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_ServerPort {
            get {
                return ResourceManager.GetString("POSClientConfig_ServerPort", resourceCulture);
            }
        }
        internal static string POSClientConfig_ServerPortDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_ServerPortDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_ServerUrl {
            get {
                return ResourceManager.GetString("POSClientConfig_ServerUrl", resourceCulture);
            }
        }
        internal static string POSClientConfig_ServerUrlDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_ServerUrlDesc", resourceCulture);
            }
        }
        internal static string POSClientConfig_TryTSClientIP {
            get {
                return ResourceManager.GetString("POSClientConfig_TryTSClientIP", resourceCulture);
            }
        }
        internal static string POSClientConfig_TryTSClientIPDesc {
            get {
                return ResourceManager.GetString("POSClientConfig_TryTSClientIPDesc", resourceCulture);
            }
        }
        internal static string POSClientType_Cloud {
            get {
                return ResourceManager.GetString("POSClientType_Cloud", resourceCulture);
            }
        }
        internal static string POSClientType_None {
            get {
                return ResourceManager.GetString("POSClientType_None", resourceCulture);
            }
        }
        internal static string POSClientType_WCFServer {
            get {
                return ResourceManager.GetString("POSClientType_WCFServer", resourceCulture);
            }
        }
        internal static string PrintingBillFailed {
            get {
                return ResourceManager.GetString("PrintingBillFailed", resourceCulture);
            }
        }
        internal static string PrintingBillFinished {
            get {
                return ResourceManager.GetString("PrintingBillFinished", resourceCulture);
            }
        }
        internal static string PrintingBillInProgress {
            get {
                return ResourceManager.GetString("PrintingBillInProgress", resourceCulture);
            }
        }
        internal static string PrintingFailed {
            get {
                return ResourceManager.GetString("PrintingFailed", resourceCulture);
            }
        }
        internal static string PrintingFinished {
            get {
                return ResourceManager.GetString("PrintingFinished", resourceCulture);
            }
        }
        internal static string PrintingInProgress {
            get {
                return ResourceManager.GetString("PrintingInProgress", resourceCulture);
            }
        }
        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        internal static string ProductNameEmbedded {
            get {
                return ResourceManager.GetString("ProductNameEmbedded", resourceCulture);
            }
        }
        internal static string ProductNameEmbeddedClient {
            get {
                return ResourceManager.GetString("ProductNameEmbeddedClient", resourceCulture);
            }
        }
        internal static string ProductNameServer {
            get {
                return ResourceManager.GetString("ProductNameServer", resourceCulture);
            }
        }
        internal static string ProductNameServerFile {
            get {
                return ResourceManager.GetString("ProductNameServerFile", resourceCulture);
            }
        }
        internal static string ProductNameServerTcpIp {
            get {
                return ResourceManager.GetString("ProductNameServerTcpIp", resourceCulture);
            }
        }
        internal static string ProductNameServerTwoLines {
            get {
                return ResourceManager.GetString("ProductNameServerTwoLines", resourceCulture);
            }
        }
        internal static string ProductOrServiceName {
            get {
                return ResourceManager.GetString("ProductOrServiceName", resourceCulture);
            }
        }
        internal static string ProductShortName {
            get {
                return ResourceManager.GetString("ProductShortName", resourceCulture);
            }
        }
        internal static string Quantity {
            get {
                return ResourceManager.GetString("Quantity", resourceCulture);
            }
        }
        internal static string QuantityDesc {
            get {
                return ResourceManager.GetString("QuantityDesc", resourceCulture);
            }
        }
        internal static string QuantityMissing {
            get {
                return ResourceManager.GetString("QuantityMissing", resourceCulture);
            }
        }
        internal static string QuantityShortcut {
            get {
                return ResourceManager.GetString("QuantityShortcut", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap questionmark_32x32 {
            get {
                object obj = ResourceManager.GetObject("questionmark_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string QuickPLUNotFound {
            get {
                return ResourceManager.GetString("QuickPLUNotFound", resourceCulture);
            }
        }
        internal static string QuickPLUNotSupported {
            get {
                return ResourceManager.GetString("QuickPLUNotSupported", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap quit_32x32 {
            get {
                object obj = ResourceManager.GetObject("quit_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap quit_48x48 {
            get {
                object obj = ResourceManager.GetObject("quit_48x48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        internal static string RemoveAll {
            get {
                return ResourceManager.GetString("RemoveAll", resourceCulture);
            }
        }
        internal static string RemoveDevice {
            get {
                return ResourceManager.GetString("RemoveDevice", resourceCulture);
            }
        }
        internal static string RemoveItemDesc {
            get {
                return ResourceManager.GetString("RemoveItemDesc", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap restore_48x48 {
            get {
                object obj = ResourceManager.GetObject("restore_48x48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap sale_32x32 {
            get {
                object obj = ResourceManager.GetObject("sale_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string SamsungSRP350Desc {
            get {
                return ResourceManager.GetString("SamsungSRP350Desc", resourceCulture);
            }
        }
        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap save_32x32 {
            get {
                object obj = ResourceManager.GetObject("save_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string SaveSettingsDesc {
            get {
                return ResourceManager.GetString("SaveSettingsDesc", resourceCulture);
            }
        }
        internal static string SelectCertificate_Desc {
            get {
                return ResourceManager.GetString("SelectCertificate_Desc", resourceCulture);
            }
        }
        internal static string SelectCertificate_Title {
            get {
                return ResourceManager.GetString("SelectCertificate_Title", resourceCulture);
            }
        }
        internal static string SendingBill {
            get {
                return ResourceManager.GetString("SendingBill", resourceCulture);
            }
        }
        internal static string SendingBillDone {
            get {
                return ResourceManager.GetString("SendingBillDone", resourceCulture);
            }
        }
        internal static string SendingBillFailed {
            get {
                return ResourceManager.GetString("SendingBillFailed", resourceCulture);
            }
        }
        internal static string SendingBillStarted {
            get {
                return ResourceManager.GetString("SendingBillStarted", resourceCulture);
            }
        }
        internal static string SendingTask {
            get {
                return ResourceManager.GetString("SendingTask", resourceCulture);
            }
        }
        internal static string SerialPortDoesNotExist {
            get {
                return ResourceManager.GetString("SerialPortDoesNotExist", resourceCulture);
            }
        }
        internal static string SerialPortOpenedOnSecontTime {
            get {
                return ResourceManager.GetString("SerialPortOpenedOnSecontTime", resourceCulture);
            }
        }
        internal static string SerialPortOpenFailedAndRetry {
            get {
                return ResourceManager.GetString("SerialPortOpenFailedAndRetry", resourceCulture);
            }
        }
        internal static string SerialPortOpeningFailed {
            get {
                return ResourceManager.GetString("SerialPortOpeningFailed", resourceCulture);
            }
        }
        internal static string SerialPortReadTimeout {
            get {
                return ResourceManager.GetString("SerialPortReadTimeout", resourceCulture);
            }
        }
        internal static string SerialPortReadTimeoutWithData {
            get {
                return ResourceManager.GetString("SerialPortReadTimeoutWithData", resourceCulture);
            }
        }
        internal static string SerialPortWriteFailed {
            get {
                return ResourceManager.GetString("SerialPortWriteFailed", resourceCulture);
            }
        }
        internal static string SerialPortWriteFailedAndReconnecting {
            get {
                return ResourceManager.GetString("SerialPortWriteFailedAndReconnecting", resourceCulture);
            }
        }
        internal static string SerialPortWriteReconnectingFailed {
            get {
                return ResourceManager.GetString("SerialPortWriteReconnectingFailed", resourceCulture);
            }
        }
        internal static string SerialPortWriteReconnectingFailedAndRestart {
            get {
                return ResourceManager.GetString("SerialPortWriteReconnectingFailedAndRestart", resourceCulture);
            }
        }
        internal static string SerialPortWriteTimeout {
            get {
                return ResourceManager.GetString("SerialPortWriteTimeout", resourceCulture);
            }
        }
        internal static string ServerStarted {
            get {
                return ResourceManager.GetString("ServerStarted", resourceCulture);
            }
        }
        internal static string ServerStarting {
            get {
                return ResourceManager.GetString("ServerStarting", resourceCulture);
            }
        }
        internal static string ServerState {
            get {
                return ResourceManager.GetString("ServerState", resourceCulture);
            }
        }
        internal static string ServerStopped {
            get {
                return ResourceManager.GetString("ServerStopped", resourceCulture);
            }
        }
        internal static string ServerStoppedBecauseOfConfig {
            get {
                return ResourceManager.GetString("ServerStoppedBecauseOfConfig", resourceCulture);
            }
        }
        internal static string ServerStopping {
            get {
                return ResourceManager.GetString("ServerStopping", resourceCulture);
            }
        }
        internal static string SetDateTime_Date {
            get {
                return ResourceManager.GetString("SetDateTime_Date", resourceCulture);
            }
        }
        internal static string SetDateTime_Done {
            get {
                return ResourceManager.GetString("SetDateTime_Done", resourceCulture);
            }
        }
        internal static string SetDateTime_Set {
            get {
                return ResourceManager.GetString("SetDateTime_Set", resourceCulture);
            }
        }
        internal static string SetDateTime_Time {
            get {
                return ResourceManager.GetString("SetDateTime_Time", resourceCulture);
            }
        }
        internal static string SetDateTime_Title {
            get {
                return ResourceManager.GetString("SetDateTime_Title", resourceCulture);
            }
        }
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap settings_32x32 {
            get {
                object obj = ResourceManager.GetObject("settings_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap settings_48x48 {
            get {
                object obj = ResourceManager.GetObject("settings_48x48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string Settings_Global {
            get {
                return ResourceManager.GetString("Settings_Global", resourceCulture);
            }
        }
        internal static string Settings_GlobalDesc {
            get {
                return ResourceManager.GetString("Settings_GlobalDesc", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap settings2_32x32 {
            get {
                object obj = ResourceManager.GetObject("settings2_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap settings2_64x64 {
            get {
                object obj = ResourceManager.GetObject("settings2_64x64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap settings3_32x32 {
            get {
                object obj = ResourceManager.GetObject("settings3_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap settings3_64x64 {
            get {
                object obj = ResourceManager.GetObject("settings3_64x64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string ShowPassword {
            get {
                return ResourceManager.GetString("ShowPassword", resourceCulture);
            }
        }
        internal static string SimpleSale {
            get {
                return ResourceManager.GetString("SimpleSale", resourceCulture);
            }
        }
        internal static string SimpleSale_BillSent {
            get {
                return ResourceManager.GetString("SimpleSale_BillSent", resourceCulture);
            }
        }
        internal static string SimpleSale_NoCancelLink {
            get {
                return ResourceManager.GetString("SimpleSale_NoCancelLink", resourceCulture);
            }
        }
        internal static string SimpleSale_NoItem {
            get {
                return ResourceManager.GetString("SimpleSale_NoItem", resourceCulture);
            }
        }
        internal static string SimpleSale_Sent {
            get {
                return ResourceManager.GetString("SimpleSale_Sent", resourceCulture);
            }
        }
        internal static string SimpleSale_SentDesc {
            get {
                return ResourceManager.GetString("SimpleSale_SentDesc", resourceCulture);
            }
        }
        internal static string SimpleSale_SentQuestion {
            get {
                return ResourceManager.GetString("SimpleSale_SentQuestion", resourceCulture);
            }
        }
        internal static string StarHSP7000Desc {
            get {
                return ResourceManager.GetString("StarHSP7000Desc", resourceCulture);
            }
        }
        internal static string StarSP500Desc {
            get {
                return ResourceManager.GetString("StarSP500Desc", resourceCulture);
            }
        }
        internal static string StarTSP650Desc {
            get {
                return ResourceManager.GetString("StarTSP650Desc", resourceCulture);
            }
        }
        internal static string StopBitsNone {
            get {
                return ResourceManager.GetString("StopBitsNone", resourceCulture);
            }
        }
        internal static string Stopped {
            get {
                return ResourceManager.GetString("Stopped", resourceCulture);
            }
        }
        internal static string StopServer {
            get {
                return ResourceManager.GetString("StopServer", resourceCulture);
            }
        }
        internal static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        internal static string TCP_IP_Server {
            get {
                return ResourceManager.GetString("TCP_IP_Server", resourceCulture);
            }
        }
        internal static string TCP_IP_ServerDesc {
            get {
                return ResourceManager.GetString("TCP_IP_ServerDesc", resourceCulture);
            }
        }
        internal static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        internal static string TrainingMode {
            get {
                return ResourceManager.GetString("TrainingMode", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_CertFromFile {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromFile", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_CertFromStore {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_CertFromStore_CurrentUser {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_CurrentUser", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_CertFromStore_LocalPC {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_LocalPC", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_CertFromStore_My {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_My", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_CertFromStore_Root {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_CertFromStore_Root", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_DeviceState {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_DeviceState", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_ServerTypeNotSet {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_ServerTypeNotSet", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestComm {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestComm", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestCommDesc {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestCommDesc", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestFailed {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestFailed", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestFailedWithUrl {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestFailedWithUrl", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestMessageWithDevice {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestMessageWithDevice", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOk {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOk", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOkRegBlock {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegBlock", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOkRegDeaktive {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegDeaktive", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOkRegNone {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegNone", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOkRegNotFound {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegNotFound", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOkRegOffline {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegOffline", resourceCulture);
            }
        }
        internal static string UIPOSClientConfig_TestOkRegOnline {
            get {
                return ResourceManager.GetString("UIPOSClientConfig_TestOkRegOnline", resourceCulture);
            }
        }
        internal static string UnitPriceDph {
            get {
                return ResourceManager.GetString("UnitPriceDph", resourceCulture);
            }
        }
        internal static string UnitPriceDphDesc {
            get {
                return ResourceManager.GetString("UnitPriceDphDesc", resourceCulture);
            }
        }
        internal static string UnitPriceMissing {
            get {
                return ResourceManager.GetString("UnitPriceMissing", resourceCulture);
            }
        }
        internal static string UnitsReadingInProgress {
            get {
                return ResourceManager.GetString("UnitsReadingInProgress", resourceCulture);
            }
        }
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        internal static string UnknownDevice {
            get {
                return ResourceManager.GetString("UnknownDevice", resourceCulture);
            }
        }
        internal static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        internal static string UnknownPrinterProtocol {
            get {
                return ResourceManager.GetString("UnknownPrinterProtocol", resourceCulture);
            }
        }
        internal static string UpdateScheduledTime {
            get {
                return ResourceManager.GetString("UpdateScheduledTime", resourceCulture);
            }
        }
        internal static string UpdateSereverNewVersionAvailable {
            get {
                return ResourceManager.GetString("UpdateSereverNewVersionAvailable", resourceCulture);
            }
        }
        internal static string UpdateServerUnavailable {
            get {
                return ResourceManager.GetString("UpdateServerUnavailable", resourceCulture);
            }
        }
        internal static string UpdateStartingNewVersion {
            get {
                return ResourceManager.GetString("UpdateStartingNewVersion", resourceCulture);
            }
        }
        internal static string UpdateStopingOldVersion {
            get {
                return ResourceManager.GetString("UpdateStopingOldVersion", resourceCulture);
            }
        }
        internal static string UpdateStopServer {
            get {
                return ResourceManager.GetString("UpdateStopServer", resourceCulture);
            }
        }
        internal static string UpdateWaitingQueJobs {
            get {
                return ResourceManager.GetString("UpdateWaitingQueJobs", resourceCulture);
            }
        }
        internal static string UserDataPathNotSet {
            get {
                return ResourceManager.GetString("UserDataPathNotSet", resourceCulture);
            }
        }
        internal static System.Drawing.Icon Warning {
            get {
                object obj = ResourceManager.GetObject("Warning", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static System.Drawing.Icon WarningG {
            get {
                object obj = ResourceManager.GetObject("WarningG", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static string Warrning {
            get {
                return ResourceManager.GetString("Warrning", resourceCulture);
            }
        }
        internal static string WorkingDir {
            get {
                return ResourceManager.GetString("WorkingDir", resourceCulture);
            }
        }
        internal static string XReportPrinted {
            get {
                return ResourceManager.GetString("XReportPrinted", resourceCulture);
            }
        }
        internal static string XReportQuestion {
            get {
                return ResourceManager.GetString("XReportQuestion", resourceCulture);
            }
        }
    }
}
