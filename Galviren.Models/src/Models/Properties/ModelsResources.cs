/*
 * Exposes a fixed table of localized strings as static read-only properties, each of which asks
 * one shared ResourceManager for a single key. The first read of any property goes through the
 * ResourceManager getter, which builds the manager for this assembly and caches it in a static
 * field, and every later read reuses that instance. Each lookup also passes the static culture
 * override, so a value assigned through Culture applies to all later reads on every thread, while
 * the default null defers to the calling thread's UI culture. No call order is required:
 * properties can be read at any time, and Culture can be assigned before or between reads.
 */
namespace Galviren.Models.Properties {
    /// <summary>
    /// Strongly typed access to the string table embedded under the base name
    /// "Galviren.Models.Properties.ModelsResources". All members are static, and the class holds no
    /// per-instance state. The generator attribute marks this file as output of the resource tool,
    /// so hand edits are overwritten whenever the .resx is saved or regenerated. Texts are added,
    /// renamed or removed in the .resx, and this file follows. Each property maps to exactly one
    /// key. The lookup uses the key literal inside the getter, not the property name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ModelsResources {

        /// <summary>
        /// Cache for the manager built by the ResourceManager getter. It stays null until the first
        /// string is requested and is then assigned, so all later lookups share one instance
        /// together with the per-culture resource sets that ResourceManager keeps internally after
        /// loading them.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Culture override passed as the second argument of every GetString call below. It starts
        /// as null, and a null culture makes ResourceManager use the calling thread's
        /// CurrentUICulture, so the same property can return different texts on threads with
        /// different UI cultures until a value is assigned here.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// No member of the class reads instance state, so an object made through this constructor
        /// exposes nothing the static properties do not. The suppression attribute only stops the
        /// named analyzer rule from reporting this constructor.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ModelsResources() {
        }

        /// <summary>
        /// Vrací instanci ResourceManager.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            // Lazily creates the manager on first access. There is no lock around the check and
            // assignment, so two threads making their first read at the same moment may each
            // construct a manager; the last assignment stays in the field, and both instances read
            // the same embedded resources from the same assembly.
            get {
                // ReferenceEquals compares the raw references, so the null test cannot be affected
                // by any equality operator. This check runs on every property read, because every
                // getter goes through this property.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the manifest resource name of the compiled .resx
                    // without its .resources suffix. If the .resx moves to another namespace or
                    // folder and this literal stays the same, the first GetString throws
                    // MissingManifestResourceException instead of returning null. Passing this
                    // type's assembly makes the manager read the neutral strings from it and
                    // search for satellite assemblies beside it, for example a culture-named
                    // subfolder holding the translated table.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galviren.Models.Properties.ModelsResources", typeof(ModelsResources).Assembly);
                    // The constructed manager is held in a local first and assigned to the field
                    // only after the constructor has returned, so the cached reference refers to a
                    // finished object.
                    resourceMan = temp;
                }
                // From the second call on, this getter does no more than the reference check and
                // this read, so repeated property reads do not rebuild the manager.
                return resourceMan;
            }
        }

        /// <summary>
        /// Přepíše aktuální vlastnost CurrentUICulture pro zajištění prostředků pomocí tohoto
        /// silného typu prostředků prostřednictvím vyhledávání prostředků.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            // Returns the override exactly as stored; null here means no override is in effect,
            // not a failure to load anything.
            get {
                return resourceCulture;
            }
            // Because the field is static, an assignment changes the culture used by every later
            // property read in the process, on all threads, and it does not change
            // Thread.CurrentUICulture. Assigning null restores the per-thread behavior. Example:
            // with the thread UI culture de-DE and this set to fr-FR, reading Yes tries the fr-FR
            // table, then fr, then the neutral strings in this assembly, and never consults de-DE.
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// A C# identifier cannot begin with a digit or contain a dot, so the key "6.1.3" cannot
        /// serve as the property name; the getter still looks up the original dotted key literal.
        /// Renaming the property therefore changes nothing about which entry is read, while
        /// changing the key in the .resx without regenerating makes this getter return null.
        /// </summary>
        internal static string _6_1_3 {
            get {
                // Like every getter in this class, it runs a fresh lookup on each read rather than
                // caching the string. When no culture in the fallback chain holds the key,
                // GetString returns null, so code that concatenates or formats the result receives
                // null, not an empty string.
                return ResourceManager.GetString("6.1.3", resourceCulture);
            }
        }

        /// <summary>
        /// Center, Left, LeftAutomatic and Right are four independent keys that share a prefix.
        /// Nothing here ties them to one another or to any enumeration, so each text has to exist
        /// as its own entry in the table.
        /// </summary>
        internal static string BarCodeJustificationCenter {
            get {
                return ResourceManager.GetString("BarCodeJustificationCenter", resourceCulture);
            }
        }

        internal static string BarCodeJustificationLeft {
            get {
                return ResourceManager.GetString("BarCodeJustificationLeft", resourceCulture);
            }
        }

        internal static string BarCodeJustificationLeftAutomatic {
            get {
                return ResourceManager.GetString("BarCodeJustificationLeftAutomatic", resourceCulture);
            }
        }

        internal static string BarCodeJustificationRight {
            get {
                return ResourceManager.GetString("BarCodeJustificationRight", resourceCulture);
            }
        }

        /// <summary>
        /// AboveCode, Automatic, BelowCode and Hide appear in alphabetical order of their keys, as
        /// do all properties in this class when compared without regard to case, so the sequence
        /// reflects key spelling, not any order of positions.
        /// </summary>
        internal static string BarCodeStringPositionAboveCode {
            get {
                return ResourceManager.GetString("BarCodeStringPositionAboveCode", resourceCulture);
            }
        }

        internal static string BarCodeStringPositionAutomatic {
            get {
                return ResourceManager.GetString("BarCodeStringPositionAutomatic", resourceCulture);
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

        /// <summary>
        /// Bill and BillTotal are separate entries from the BillFormat… keys that follow; changing
        /// the text of one leaves the others untouched, because each getter fetches only its own
        /// literal.
        /// </summary>
        internal static string Bill {
            get {
                return ResourceManager.GetString("Bill", resourceCulture);
            }
        }

        internal static string BillDiscountOn {
            get {
                return ResourceManager.GetString("BillDiscountOn", resourceCulture);
            }
        }

        /// <summary>
        /// The BillFormat… keys are grouped only by their shared prefix. This class applies no
        /// formatting to any returned text, so placeholders inside a value, if the table has any,
        /// are filled by whatever code receives the string.
        /// </summary>
        internal static string BillFormatDateTitle {
            get {
                return ResourceManager.GetString("BillFormatDateTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The lookup key is spelled exactly as the property name. Key comparison is case-sensitive
        /// unless IgnoreCase is set on the manager, and it is not set here, so a .resx entry
        /// spelled in any other way, even differing only in letter case, makes this getter return
        /// null.
        /// </summary>
        internal static string BillFormatDiscontTitle {
            get {
                return ResourceManager.GetString("BillFormatDiscontTitle", resourceCulture);
            }
        }

        internal static string BillFormatHeaderPrice {
            get {
                return ResourceManager.GetString("BillFormatHeaderPrice", resourceCulture);
            }
        }

        internal static string BillFormatHeaderQuantity {
            get {
                return ResourceManager.GetString("BillFormatHeaderQuantity", resourceCulture);
            }
        }

        internal static string BillFormatHeaderUnitPrice {
            get {
                return ResourceManager.GetString("BillFormatHeaderUnitPrice", resourceCulture);
            }
        }

        /// <summary>
        /// BillFormatTextDiscontTitle and BillFormatDiscontTitle are distinct keys, so they can
        /// hold different texts; editing one in the table does not change what the other returns.
        /// </summary>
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

        /// <summary>
        /// Although the key name ends in Exception, the getter only returns text; nothing here
        /// creates or throws an exception, and the string is used however the caller chooses.
        /// </summary>
        internal static string BillNegativePriceException {
            get {
                return ResourceManager.GetString("BillNegativePriceException", resourceCulture);
            }
        }

        /// <summary>
        /// BillPrintingFailed and BillPrintingStarted are looked up independently, so a missing
        /// translation for one falls back to the neutral text while the other can still come from a
        /// satellite table.
        /// </summary>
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

        /// <summary>
        /// The returned text comes straight from the resolved table; if the value contains
        /// composite-format placeholders such as {0}, the argument count is checked only when a
        /// caller passes it to string.Format, not in this getter.
        /// </summary>
        internal static string CashInValueFormatIncorrect {
            get {
                return ResourceManager.GetString("CashInValueFormatIncorrect", resourceCulture);
            }
        }

        /// <summary>
        /// Bottom, None and Top are three separate logo-position keys; the getter order follows key
        /// spelling, not placement on the page.
        /// </summary>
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

        /// <summary>
        /// The CashPrinterType…Desc keys from here on each resolve on their own through the culture
        /// fallback chain; a description missing from a satellite table falls back to the neutral
        /// text without affecting the other models' descriptions.
        /// </summary>
        internal static string CashPrinterTypeBixolonSRP275Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeBixolonSRP275Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeCashinoPTP2Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeCashinoPTP2Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeElcomLKD30Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeElcomLKD30Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeElcomLKT20Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeElcomLKT20Desc", resourceCulture);
            }
        }

        /// <summary>
        /// This key has no Desc suffix and is a separate entry from the …Desc keys that follow it;
        /// the two kinds are looked up independently and may hold unrelated texts.
        /// </summary>
        internal static string CashPrinterTypeEpson {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpson", resourceCulture);
            }
        }

        internal static string CashPrinterTypeEpsonTM88Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpsonTM88Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeEpsonTMH6000Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpsonTMH6000Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeEpsonTMT202Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpsonTMT202Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeEpsonTMT20Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpsonTMT20Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeEpsonTMU220ADesc {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpsonTMU220ADesc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeEpsonTMU950Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeEpsonTMU950Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeFiskalProVX520Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeFiskalProVX520Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeGoojPRTPT210Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeGoojPRTPT210Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeiMinD1Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeiMinD1Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeiMinD4Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeiMinD4Desc", resourceCulture);
            }
        }

        /// <summary>
        /// CashPrinterTypeNone and CashPrinterTypeNone1 are two different keys, and the same holds
        /// for the NoSet pair below. The trailing digit is part of each key literal, so each pair
        /// can hold different texts and must be kept distinct when the table is edited.
        /// </summary>
        internal static string CashPrinterTypeNone {
            get {
                return ResourceManager.GetString("CashPrinterTypeNone", resourceCulture);
            }
        }

        internal static string CashPrinterTypeNone1 {
            get {
                return ResourceManager.GetString("CashPrinterTypeNone1", resourceCulture);
            }
        }

        internal static string CashPrinterTypeNoSet {
            get {
                return ResourceManager.GetString("CashPrinterTypeNoSet", resourceCulture);
            }
        }

        /// <summary>
        /// Like its sibling without the trailing digit, this getter has no link to the other member
        /// of the pair; removing either key from the .resx without regenerating leaves a property
        /// that returns null.
        /// </summary>
        internal static string CashPrinterTypeNoSet1 {
            get {
                return ResourceManager.GetString("CashPrinterTypeNoSet1", resourceCulture);
            }
        }

        internal static string CashPrinterTypeOCOM58ZXDesc {
            get {
                return ResourceManager.GetString("CashPrinterTypeOCOM58ZXDesc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeOCOM88ADesc {
            get {
                return ResourceManager.GetString("CashPrinterTypeOCOM88ADesc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeOkPrintOK085Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeOkPrintOK085Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypePartnerRP300Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypePartnerRP300Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypePaxA920ProDesc {
            get {
                return ResourceManager.GetString("CashPrinterTypePaxA920ProDesc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeRongtaRPP200Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeRongtaRPP200Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeRongtaRPP210Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeRongtaRPP210Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeRongtaRPP300Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeRongtaRPP300Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeRongtaRPP328Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeRongtaRPP328Desc", resourceCulture);
            }
        }

        /// <summary>
        /// RPP8502 sorts before RPP850 because the digit 2 compares lower than the letter D of
        /// Desc, which is why these two properties appear in this order.
        /// </summary>
        internal static string CashPrinterTypeRongtaRPP8502Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeRongtaRPP8502Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeRongtaRPP850Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeRongtaRPP850Desc", resourceCulture);
            }
        }

        /// <summary>
        /// This key is separate from MediumOfPaymentRoundingCash further down; the two similar
        /// texts are stored and looked up independently, so changing one does not change the other.
        /// </summary>
        internal static string CashPrinterTypeRoundingCash {
            get {
                return ResourceManager.GetString("CashPrinterTypeRoundingCash", resourceCulture);
            }
        }

        internal static string CashPrinterTypeSamsungSRP350Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeSamsungSRP350Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeStarHSP7000Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeStarHSP7000Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeStarSP500Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeStarSP500Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeStarTSP650Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeStarTSP650Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeSunmiT1Desc {
            get {
                return ResourceManager.GetString("CashPrinterTypeSunmiT1Desc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeSunmiT2mDesc {
            get {
                return ResourceManager.GetString("CashPrinterTypeSunmiT2mDesc", resourceCulture);
            }
        }

        internal static string CashPrinterTypeSunmiV2PRODesc {
            get {
                return ResourceManager.GetString("CashPrinterTypeSunmiV2PRODesc", resourceCulture);
            }
        }

        /// <summary>
        /// CodePageTypeCustom is a different key from TextConvertType_Custom near the end of the
        /// class; each getter reads only its own entry.
        /// </summary>
        internal static string CodePageTypeCustom {
            get {
                return ResourceManager.GetString("CodePageTypeCustom", resourceCulture);
            }
        }

        /// <summary>
        /// The Command… keys form the largest group sharing a prefix. Each getter returns one text
        /// and knows nothing about the other members of the group, so keys with related names, such
        /// as CommandCheckState and CommandCheckState2, are unrelated entries as far as this class
        /// is concerned.
        /// </summary>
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

        /// <summary>
        /// The trailing 2 belongs to the key literal, so this entry is read independently of
        /// CommandCheckState and may hold any text.
        /// </summary>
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

        /// <summary>
        /// The CommandDisplay… keys are seven independent lookups with a shared prefix; adding
        /// another display text means adding a key to the .resx and regenerating so that a matching
        /// getter appears here.
        /// </summary>
        internal static string CommandDisplayBill {
            get {
                return ResourceManager.GetString("CommandDisplayBill", resourceCulture);
            }
        }

        internal static string CommandDisplayClear {
            get {
                return ResourceManager.GetString("CommandDisplayClear", resourceCulture);
            }
        }

        internal static string CommandDisplayHtml {
            get {
                return ResourceManager.GetString("CommandDisplayHtml", resourceCulture);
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

        /// <summary>
        /// CommandEET and the CommandEKasa… keys sort by key spelling with EE ahead of EK, and
        /// CommandExport… follows because k compares lower than x.
        /// </summary>
        internal static string CommandEET {
            get {
                return ResourceManager.GetString("CommandEET", resourceCulture);
            }
        }

        internal static string CommandEKasa {
            get {
                return ResourceManager.GetString("CommandEKasa", resourceCulture);
            }
        }

        internal static string CommandEKasaCountNotSent {
            get {
                return ResourceManager.GetString("CommandEKasaCountNotSent", resourceCulture);
            }
        }

        internal static string CommandEKasaSend {
            get {
                return ResourceManager.GetString("CommandEKasaSend", resourceCulture);
            }
        }

        internal static string CommandEKasaSendX {
            get {
                return ResourceManager.GetString("CommandEKasaSendX", resourceCulture);
            }
        }

        internal static string CommandExportJournalToExternDevice {
            get {
                return ResourceManager.GetString("CommandExportJournalToExternDevice", resourceCulture);
            }
        }

        /// <summary>
        /// CommandFormatIncorrect and CommandFormatIncorrect1 are separate entries; a caller
        /// reading one never receives the other's text, even if one of them is missing and returns
        /// null.
        /// </summary>
        internal static string CommandFormatIncorrect {
            get {
                return ResourceManager.GetString("CommandFormatIncorrect", resourceCulture);
            }
        }

        internal static string CommandFormatIncorrect1 {
            get {
                return ResourceManager.GetString("CommandFormatIncorrect1", resourceCulture);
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

        /// <summary>
        /// InProgress, InProgressPleaseWait and InProgressWithWaiting are three keys looked up
        /// separately; any resemblance between their texts is held in the table, not enforced here.
        /// </summary>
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

        /// <summary>
        /// The key must keep this exact upper-case spelling, because lookups are case-sensitive; it
        /// is a separate entry from the CommandPay… keys that follow, which sort after it because
        /// the comparison that orders the properties ignores case.
        /// </summary>
        internal static string CommandPAY {
            get {
                return ResourceManager.GetString("CommandPAY", resourceCulture);
            }
        }

        internal static string CommandPayDayReportSubTotal {
            get {
                return ResourceManager.GetString("CommandPayDayReportSubTotal", resourceCulture);
            }
        }

        internal static string CommandPayDayReportTotal {
            get {
                return ResourceManager.GetString("CommandPayDayReportTotal", resourceCulture);
            }
        }

        internal static string CommandPayPrintCopyLast {
            get {
                return ResourceManager.GetString("CommandPayPrintCopyLast", resourceCulture);
            }
        }

        internal static string CommandPayTestLink {
            get {
                return ResourceManager.GetString("CommandPayTestLink", resourceCulture);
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

        /// <summary>
        /// The CommandPrintCopyBill… keys (Done, NotSupported, Started) are independent of
        /// CommandPrintCopyBill itself; each getter resolves only its own key through the fallback
        /// chain.
        /// </summary>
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

        /// <summary>
        /// ArgumentFormatError and FormatError are distinct keys for CommandPrintCopyDocument; each
        /// lookup returns only its own text or null.
        /// </summary>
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

        internal static string CommandScaleWeight {
            get {
                return ResourceManager.GetString("CommandScaleWeight", resourceCulture);
            }
        }

        internal static string CommandScenner {
            get {
                return ResourceManager.GetString("CommandScenner", resourceCulture);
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

        /// <summary>
        /// CommandXReport and CommandXReportNotSupported are read independently, so a missing
        /// translation of one does not affect the other.
        /// </summary>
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

        /// <summary>
        /// The DeviceType… keys, mostly ending in Desc, each return one description string.
        /// DeviceTypeCashPrinter and DeviceTypeDisplay carry no Desc suffix, but they are read the
        /// same way as the others.
        /// </summary>
        internal static string DeviceTypeAegasEKasaDesc {
            get {
                return ResourceManager.GetString("DeviceTypeAegasEKasaDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeCashDrawerDesc {
            get {
                return ResourceManager.GetString("DeviceTypeCashDrawerDesc", resourceCulture);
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

        internal static string DeviceTypeEETDesc {
            get {
                return ResourceManager.GetString("DeviceTypeEETDesc", resourceCulture);
            }
        }

        /// <summary>
        /// The key starts with a lower-case letter after the prefix; because lookups are
        /// case-sensitive, the .resx entry must keep exactly this casing, while the ordering of
        /// properties here ignores case and places it after DeviceTypeEETDesc.
        /// </summary>
        internal static string DeviceTypeeFoxDesc {
            get {
                return ResourceManager.GetString("DeviceTypeeFoxDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeElcomFPDesc {
            get {
                return ResourceManager.GetString("DeviceTypeElcomFPDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeElcomRegDesc {
            get {
                return ResourceManager.GetString("DeviceTypeElcomRegDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeFiskalPRODesc {
            get {
                return ResourceManager.GetString("DeviceTypeFiskalPRODesc", resourceCulture);
            }
        }

        internal static string DeviceTypeFM4000Desc {
            get {
                return ResourceManager.GetString("DeviceTypeFM4000Desc", resourceCulture);
            }
        }

        internal static string DeviceTypeFT4000BDesc {
            get {
                return ResourceManager.GetString("DeviceTypeFT4000BDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeFT5000Desc {
            get {
                return ResourceManager.GetString("DeviceTypeFT5000Desc", resourceCulture);
            }
        }

        internal static string DeviceTypeGPtomDesc {
            get {
                return ResourceManager.GetString("DeviceTypeGPtomDesc", resourceCulture);
            }
        }

        /// <summary>
        /// This text is an ordinary table entry like the device descriptions; nothing in this class
        /// treats it as a default or returns it when another key is missing, since a missing key
        /// yields null.
        /// </summary>
        internal static string DeviceTypeNotSelected {
            get {
                return ResourceManager.GetString("DeviceTypeNotSelected", resourceCulture);
            }
        }

        /// <summary>
        /// The DeviceTypePay… keys share a prefix only; each getter reads one entry and has no
        /// dependency on the other payment device descriptions.
        /// </summary>
        internal static string DeviceTypePayAeyaDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayAeyaDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayDotypayDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayDotypayDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayFiskalPRODesc {
            get {
                return ResourceManager.GetString("DeviceTypePayFiskalPRODesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayKverkomDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayKverkomDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayMPosPayDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayMPosPayDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayOneposDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayOneposDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayP3PayDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayP3PayDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayTermEcrDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayTermEcrDesc", resourceCulture);
            }
        }

        /// <summary>
        /// TB5 sorts before TB because the digit 5 compares lower than the D of Desc, which
        /// explains why DeviceTypePayTermEcrTB5Desc appears before DeviceTypePayTermEcrTBDesc.
        /// </summary>
        internal static string DeviceTypePayTermEcrTB5Desc {
            get {
                return ResourceManager.GetString("DeviceTypePayTermEcrTB5Desc", resourceCulture);
            }
        }

        internal static string DeviceTypePayTermEcrTBDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayTermEcrTBDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayTermEcrV2Desc {
            get {
                return ResourceManager.GetString("DeviceTypePayTermEcrV2Desc", resourceCulture);
            }
        }

        internal static string DeviceTypePayTermGPEcrV3Desc {
            get {
                return ResourceManager.GetString("DeviceTypePayTermGPEcrV3Desc", resourceCulture);
            }
        }

        internal static string DeviceTypePayTermMposSwitchioDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayTermMposSwitchioDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePayTeyaDesc {
            get {
                return ResourceManager.GetString("DeviceTypePayTeyaDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePC3000EKasaDesc {
            get {
                return ResourceManager.GetString("DeviceTypePC3000EKasaDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePegasEKasaDesc {
            get {
                return ResourceManager.GetString("DeviceTypePegasEKasaDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePegasFM06Desc {
            get {
                return ResourceManager.GetString("DeviceTypePegasFM06Desc", resourceCulture);
            }
        }

        internal static string DeviceTypePortosEKasaDesc {
            get {
                return ResourceManager.GetString("DeviceTypePortosEKasaDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePortosServiceDesc {
            get {
                return ResourceManager.GetString("DeviceTypePortosServiceDesc", resourceCulture);
            }
        }

        internal static string DeviceTypePOSServerClientDesc {
            get {
                return ResourceManager.GetString("DeviceTypePOSServerClientDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeScannerDesc {
            get {
                return ResourceManager.GetString("DeviceTypeScannerDesc", resourceCulture);
            }
        }

        internal static string DeviceTypeWeightScaleDesc {
            get {
                return ResourceManager.GetString("DeviceTypeWeightScaleDesc", resourceCulture);
            }
        }

        /// <summary>
        /// The drawer connector keys (ExternalDevice, TypeNone and the three TypePin… entries) are
        /// independent lookups; the digits in the pin key names are part of the key literals.
        /// </summary>
        internal static string DrawerConnectorExternalDevice {
            get {
                return ResourceManager.GetString("DrawerConnectorExternalDevice", resourceCulture);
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

        internal static string DrawerConnectorTypePin47 {
            get {
                return ResourceManager.GetString("DrawerConnectorTypePin47", resourceCulture);
            }
        }

        /// <summary>
        /// Error, Unknown, Warrning, Yes and No are short general-purpose keys. Each is looked up
        /// like any other entry and can be translated separately in satellite tables.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        /// The HWChange… keys are five independent entries; their texts come entirely from the
        /// table, and no formatting is applied here.
        /// </summary>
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

        /// <summary>
        /// Each MediumOfPayment… getter returns one label. Cash and CashBack are separate keys,
        /// with CashBack sorting after Cash only because it is longer with the same prefix.
        /// </summary>
        internal static string MediumOfPaymentBank {
            get {
                return ResourceManager.GetString("MediumOfPaymentBank", resourceCulture);
            }
        }

        internal static string MediumOfPaymentCash {
            get {
                return ResourceManager.GetString("MediumOfPaymentCash", resourceCulture);
            }
        }

        internal static string MediumOfPaymentCashBack {
            get {
                return ResourceManager.GetString("MediumOfPaymentCashBack", resourceCulture);
            }
        }

        internal static string MediumOfPaymentCheque {
            get {
                return ResourceManager.GetString("MediumOfPaymentCheque", resourceCulture);
            }
        }

        internal static string MediumOfPaymentCredit {
            get {
                return ResourceManager.GetString("MediumOfPaymentCredit", resourceCulture);
            }
        }

        internal static string MediumOfPaymentEatTicket {
            get {
                return ResourceManager.GetString("MediumOfPaymentEatTicket", resourceCulture);
            }
        }

        internal static string MediumOfPaymentInstalments {
            get {
                return ResourceManager.GetString("MediumOfPaymentInstalments", resourceCulture);
            }
        }

        internal static string MediumOfPaymentQr {
            get {
                return ResourceManager.GetString("MediumOfPaymentQr", resourceCulture);
            }
        }

        /// <summary>
        /// Shares its wording with CashPrinterTypeRoundingCash but is a different key, so the two
        /// texts can diverge in any culture.
        /// </summary>
        internal static string MediumOfPaymentRoundingCash {
            get {
                return ResourceManager.GetString("MediumOfPaymentRoundingCash", resourceCulture);
            }
        }

        /// <summary>
        /// An underscore is valid in a C# identifier, so the property name and the key are
        /// identical here, unlike _6_1_3, whose key had to be adjusted for its property name.
        /// </summary>
        internal static string MSS_NullableAction {
            get {
                return ResourceManager.GetString("MSS_NullableAction", resourceCulture);
            }
        }

        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        /// <summary>
        /// The PayMode_… keys (Cancel, Debit, Refund, Reserve, State) are each read separately; the
        /// underscore is part of every key literal, so the table entries must contain it.
        /// </summary>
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

        internal static string PayMode_State {
            get {
                return ResourceManager.GetString("PayMode_State", resourceCulture);
            }
        }

        /// <summary>
        /// The PayResult_… keys are independent lookups; DeclineLocal sorts after Decline because
        /// the shorter key comes first when the prefix is shared.
        /// </summary>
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

        internal static string PayResult_Mismatch {
            get {
                return ResourceManager.GetString("PayResult_Mismatch", resourceCulture);
            }
        }

        internal static string PayResult_Partially {
            get {
                return ResourceManager.GetString("PayResult_Partially", resourceCulture);
            }
        }

        /// <summary>
        /// This key begins with PayTeya, not PayResult_ or PayMode_, so it sits after those groups
        /// in key order and belongs to neither.
        /// </summary>
        internal static string PayTeyaPrintPaymentApproved {
            get {
                return ResourceManager.GetString("PayTeyaPrintPaymentApproved", resourceCulture);
            }
        }

        internal static string PiecesUnitShortcut {
            get {
                return ResourceManager.GetString("PiecesUnitShortcut", resourceCulture);
            }
        }

        /// <summary>
        /// The prefix here is POM, not POS, so this key sorts before the POSClientType_… group and
        /// is not part of it; each getter in both groups resolves its own key.
        /// </summary>
        internal static string POMClientType_SignalR {
            get {
                return ResourceManager.GetString("POMClientType_SignalR", resourceCulture);
            }
        }

        /// <summary>
        /// The POSClientType_… keys are five separate entries; the suffix after the underscore is
        /// part of each key and must match the .resx exactly.
        /// </summary>
        internal static string POSClientType_Cloud {
            get {
                return ResourceManager.GetString("POSClientType_Cloud", resourceCulture);
            }
        }

        internal static string POSClientType_FileServer {
            get {
                return ResourceManager.GetString("POSClientType_FileServer", resourceCulture);
            }
        }

        internal static string POSClientType_MSS {
            get {
                return ResourceManager.GetString("POSClientType_MSS", resourceCulture);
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

        /// <summary>
        /// The Print… keys here are labels looked up one at a time; related pairs such as
        /// PrintTotal and PrintTotalAmount are independent entries that may hold different texts.
        /// </summary>
        internal static string PrintAID {
            get {
                return ResourceManager.GetString("PrintAID", resourceCulture);
            }
        }

        internal static string PrintAmount {
            get {
                return ResourceManager.GetString("PrintAmount", resourceCulture);
            }
        }

        internal static string PrintAnswerCode {
            get {
                return ResourceManager.GetString("PrintAnswerCode", resourceCulture);
            }
        }

        /// <summary>
        /// PrintApproveCode sorts before PrintApproved because c compares lower than d; the two
        /// keys are unrelated apart from their shared prefix.
        /// </summary>
        internal static string PrintApproveCode {
            get {
                return ResourceManager.GetString("PrintApproveCode", resourceCulture);
            }
        }

        internal static string PrintApproved {
            get {
                return ResourceManager.GetString("PrintApproved", resourceCulture);
            }
        }

        internal static string PrintAuthorizeCode {
            get {
                return ResourceManager.GetString("PrintAuthorizeCode", resourceCulture);
            }
        }

        internal static string PrintCancel {
            get {
                return ResourceManager.GetString("PrintCancel", resourceCulture);
            }
        }

        internal static string PrintCard {
            get {
                return ResourceManager.GetString("PrintCard", resourceCulture);
            }
        }

        internal static string PrintComplete {
            get {
                return ResourceManager.GetString("PrintComplete", resourceCulture);
            }
        }

        internal static string PrintDecline {
            get {
                return ResourceManager.GetString("PrintDecline", resourceCulture);
            }
        }

        internal static string PrintEPOS {
            get {
                return ResourceManager.GetString("PrintEPOS", resourceCulture);
            }
        }

        /// <summary>
        /// The PrinterProtocol… keys fall between PrintEPOS and PrintPayment in the ordering
        /// because the comparison ignores case, placing "printer" after "printep" and before
        /// "printp".
        /// </summary>
        internal static string PrinterProtocolEpson {
            get {
                return ResourceManager.GetString("PrinterProtocolEpson", resourceCulture);
            }
        }

        internal static string PrinterProtocolStar {
            get {
                return ResourceManager.GetString("PrinterProtocolStar", resourceCulture);
            }
        }

        internal static string PrinterProtocolUnknown {
            get {
                return ResourceManager.GetString("PrinterProtocolUnknown", resourceCulture);
            }
        }

        internal static string PrintPayment {
            get {
                return ResourceManager.GetString("PrintPayment", resourceCulture);
            }
        }

        internal static string PrintPIN {
            get {
                return ResourceManager.GetString("PrintPIN", resourceCulture);
            }
        }

        internal static string PrintRefund {
            get {
                return ResourceManager.GetString("PrintRefund", resourceCulture);
            }
        }

        internal static string PrintSale {
            get {
                return ResourceManager.GetString("PrintSale", resourceCulture);
            }
        }

        /// <summary>
        /// The key literal matches the property name character for character; changing the spelling
        /// in either place alone breaks the lookup, which then returns null.
        /// </summary>
        internal static string PrintSequencialCode {
            get {
                return ResourceManager.GetString("PrintSequencialCode", resourceCulture);
            }
        }

        internal static string PrintTID {
            get {
                return ResourceManager.GetString("PrintTID", resourceCulture);
            }
        }

        internal static string PrintTip {
            get {
                return ResourceManager.GetString("PrintTip", resourceCulture);
            }
        }

        internal static string PrintTitleCustomer {
            get {
                return ResourceManager.GetString("PrintTitleCustomer", resourceCulture);
            }
        }

        internal static string PrintTitleMerchant {
            get {
                return ResourceManager.GetString("PrintTitleMerchant", resourceCulture);
            }
        }

        internal static string PrintTotal {
            get {
                return ResourceManager.GetString("PrintTotal", resourceCulture);
            }
        }

        internal static string PrintTotalAmount {
            get {
                return ResourceManager.GetString("PrintTotalAmount", resourceCulture);
            }
        }

        /// <summary>
        /// PrintTypeAnswerApproved and PrintTypeAnswerVoid are separate from PrintApproved and the
        /// other Print… keys; no getter falls back to a related key when its own is missing.
        /// </summary>
        internal static string PrintTypeAnswerApproved {
            get {
                return ResourceManager.GetString("PrintTypeAnswerApproved", resourceCulture);
            }
        }

        internal static string PrintTypeAnswerVoid {
            get {
                return ResourceManager.GetString("PrintTypeAnswerVoid", resourceCulture);
            }
        }

        internal static string PrintVerification {
            get {
                return ResourceManager.GetString("PrintVerification", resourceCulture);
            }
        }

        /// <summary>
        /// Fiscal, Normal and Traing are three independent sale-mode keys; the spelling of each
        /// literal must match its .resx entry exactly for the lookup to succeed.
        /// </summary>
        internal static string SaleModeFiscal {
            get {
                return ResourceManager.GetString("SaleModeFiscal", resourceCulture);
            }
        }

        internal static string SaleModeNormal {
            get {
                return ResourceManager.GetString("SaleModeNormal", resourceCulture);
            }
        }

        internal static string SaleModeTraing {
            get {
                return ResourceManager.GetString("SaleModeTraing", resourceCulture);
            }
        }

        /// <summary>
        /// The ScaleMode_… and ScaleResult_… groups share the Scale prefix but are separate keys;
        /// each getter returns its own entry or null.
        /// </summary>
        internal static string ScaleMode_PLUProgram {
            get {
                return ResourceManager.GetString("ScaleMode_PLUProgram", resourceCulture);
            }
        }

        internal static string ScaleMode_Weight {
            get {
                return ResourceManager.GetString("ScaleMode_Weight", resourceCulture);
            }
        }

        internal static string ScaleResult_Error {
            get {
                return ResourceManager.GetString("ScaleResult_Error", resourceCulture);
            }
        }

        internal static string ScaleResult_OK {
            get {
                return ResourceManager.GetString("ScaleResult_OK", resourceCulture);
            }
        }

        /// <summary>
        /// The Server… keys hold six separate state texts; the order here is alphabetical by key,
        /// so Started, Starting and State appear together even though they describe different
        /// states.
        /// </summary>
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

        /// <summary>
        /// ServerStoppedBecauseOfConfig sorts between ServerStopped and ServerStopping because b
        /// compares lower than i; it is a separate entry from ServerStopped.
        /// </summary>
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

        /// <summary>
        /// The TextConvertType_… keys each return one label; the digits in names such as
        /// Cyrillic1251 and Windows1250 are part of the key literals, and this class does not read
        /// them as code pages.
        /// </summary>
        internal static string TextConvertType_Ascii {
            get {
                return ResourceManager.GetString("TextConvertType_Ascii", resourceCulture);
            }
        }

        internal static string TextConvertType_Custom {
            get {
                return ResourceManager.GetString("TextConvertType_Custom", resourceCulture);
            }
        }

        internal static string TextConvertType_Cyrillic1251 {
            get {
                return ResourceManager.GetString("TextConvertType_Cyrillic1251", resourceCulture);
            }
        }

        internal static string TextConvertType_Cyrillic2 {
            get {
                return ResourceManager.GetString("TextConvertType_Cyrillic2", resourceCulture);
            }
        }

        /// <summary>
        /// Cyrillic1251, Cyrillic2 and Cyrillic855 are ordered by the first differing character, 1
        /// before 2 before 8, not by numeric value.
        /// </summary>
        internal static string TextConvertType_Cyrillic855 {
            get {
                return ResourceManager.GetString("TextConvertType_Cyrillic855", resourceCulture);
            }
        }

        internal static string TextConvertType_Euro {
            get {
                return ResourceManager.GetString("TextConvertType_Euro", resourceCulture);
            }
        }

        internal static string TextConvertType_Latin1 {
            get {
                return ResourceManager.GetString("TextConvertType_Latin1", resourceCulture);
            }
        }

        internal static string TextConvertType_Latin2 {
            get {
                return ResourceManager.GetString("TextConvertType_Latin2", resourceCulture);
            }
        }

        internal static string TextConvertType_None {
            get {
                return ResourceManager.GetString("TextConvertType_None", resourceCulture);
            }
        }

        internal static string TextConvertType_Nordic {
            get {
                return ResourceManager.GetString("TextConvertType_Nordic", resourceCulture);
            }
        }

        internal static string TextConvertType_Windows1250 {
            get {
                return ResourceManager.GetString("TextConvertType_Windows1250", resourceCulture);
            }
        }

        /// <summary>
        /// Unknown and UnknownDevice are different keys; the shorter one sorts first, and neither
        /// is used as a fallback for the other.
        /// </summary>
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

        /// <summary>
        /// The UsbDriverType… keys are six independent labels; Serial sorts before STM32 because
        /// the case-insensitive comparison puts e ahead of t.
        /// </summary>
        internal static string UsbDriverTypeCh34x {
            get {
                return ResourceManager.GetString("UsbDriverTypeCh34x", resourceCulture);
            }
        }

        internal static string UsbDriverTypeCp21xx {
            get {
                return ResourceManager.GetString("UsbDriverTypeCp21xx", resourceCulture);
            }
        }

        internal static string UsbDriverTypeFtdi {
            get {
                return ResourceManager.GetString("UsbDriverTypeFtdi", resourceCulture);
            }
        }

        internal static string UsbDriverTypeProlific {
            get {
                return ResourceManager.GetString("UsbDriverTypeProlific", resourceCulture);
            }
        }

        internal static string UsbDriverTypeSerial {
            get {
                return ResourceManager.GetString("UsbDriverTypeSerial", resourceCulture);
            }
        }

        internal static string UsbDriverTypeSTM32 {
            get {
                return ResourceManager.GetString("UsbDriverTypeSTM32", resourceCulture);
            }
        }

        /// <summary>
        /// The key is looked up exactly as written here, so the .resx entry has to carry the same
        /// spelling for this getter to return anything but null.
        /// </summary>
        internal static string Warrning {
            get {
                return ResourceManager.GetString("Warrning", resourceCulture);
            }
        }

        /// <summary>
        /// Yes and No resolve independently through the fallback chain; with Culture null, a thread
        /// whose UI culture has a satellite table with only No translated gets the translated No
        /// and the neutral Yes.
        /// </summary>
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
