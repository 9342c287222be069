/*
 * Holds the settings of one payment terminal device and shows them in a property grid through
 * localized name, category, order and browsable attributes. Setters trim or reset values as they
 * arrive. The store and terminal IDs also accept a "label@id" form, where only the part after the
 * first '@' is kept. Token values are not fields: they live in GlobalGalviren.Storage under keys
 * built from DeviceCode, so they outlast the object and follow its device code. Refresh works out
 * which properties the grid shows and then raises AfterRefresh. SetConfigurationMode must be
 * called first for clearing the store ID to also clear the terminal ID.
 */
using PtcPrintCustomer = Galviren.Devices.PayTerm.PtcPrintCustomer;
using Newtonsoft.Json;
using Galviren.Core;
using Galviren.Devices.PayTeya.Properties;
using Galviren.Models.Devices;
using Galviren.UI;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Tools;
using Tools.ComponentModel;
using Tools.ComponentModel.Design;

namespace Galviren.Devices.PayTeya
{
    [ComVisible(false)]
    public class ConfigPayTeya : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
    {
        #region Category
        /// <summary>
        /// Passed as the first argument of LocalizedCategory, which splits the properties into the
        /// basic group "1." and the print group "2.".
        /// </summary>
        public const string BasicCategoryNumber = "1.";
        public const string CategoryPrintNumber = "2.";
        #endregion

        /// <summary>
        /// Starting value of readTimeout; the ReadTimeout setter stores whatever it is given later.
        /// </summary>
        public const int ReadTimeoutDefault = 2000;

        private string regexID = "^[0-9A-Za-z]{0,16}";

        private string deviceCode = "";
        private string nameUser = "";
        private string storeID = "";
        private string terminalID = "";
        /// <summary>
        /// The default currency depends on Country.IsCZ, read once when the object is created; the
        /// CurrencyCode setter later keeps at most three characters.
        /// </summary>
        private string currencyCode = Country.IsCZ ? "CZK" : "EUR";
        private string clientID = "<client-id>";
        private string clientSecret = "<client-secret>";
        private string apiUrl = "https://api.teya.com/poslink/v1";
        private string authUrl = "https://id.teya.com/oauth/v2";
        /// <summary>
        /// Matches the DefaultValue(25) on CheckLine, but the attribute only informs designers and
        /// serializers, so this initializer is what sets the real starting value.
        /// </summary>
        private int checkLine = 25;
        /// <summary>
        /// 180 is also the value the MaxWaitTransact setter falls back to for out-of-range input.
        /// </summary>
        private int maxWaitTransact = 180;
        private int readTimeout = ReadTimeoutDefault;
        private bool askForTip;
        private bool askForVariableSymbol;
        // print
        private bool printMerchant = true;
        private string printMerchantCodes = "";
        /// <summary>
        /// Matches the DefaultValue(PtcPrintCustomer.Send) on PrintCustomer, which only informs
        /// designers; this initializer sets the actual start value.
        /// </summary>
        private PtcPrintCustomer printCustomer = PtcPrintCustomer.Send;
        private string printCustomerCodes = "";
        // print misceleanous
        private int normalLineLength = 32;
        private bool printAlignCenter = true;
        private bool isDebug;
        /// <summary>
        /// Only SetConfigurationMode sets this. While it is true, a StoreID that resolves to empty
        /// also clears TerminalID.
        /// </summary>
        private bool setConfigDefaults;

        #region misceleanous
        [LocalizedDisplayName("PayTermConfigPrintNormalLineLenght", typeof(PayTeyaResources))]
        [OrderProperty(572)]
        [LocalizedCategory(CategoryPrintNumber, "PayTermCategoryPrint", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigPrintNormalLineLengDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        public int NormalLineLength
        {
            get { return normalLineLength; }
            set { normalLineLength = value; }
        }

        /// <summary>
        /// Left out of JSON, so a config loaded from JSON keeps the initializer value true.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public bool PrintAlignCenter
        {
            get { return printAlignCenter; }
            set { printAlignCenter = value; }
        }
        #endregion

        #region General
        [LocalizedDisplayName("PayTermConfigStoreName", typeof(PayTeyaResources))]
        [OrderProperty(700)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigStoreNameDesc", typeof(PayTeyaResources))]
        [ReadOnly(true)]
        public string StoreName
        {
            get { return storeName; }
            // Keeps at most the first 250 characters. ReadOnly(true) stops edits in the grid only;
            // code and deserialization can still set the value. StoreAddress and StoreCity follow
            // the same rule.
            set { storeName = value.Length > 250 ? value.Substring(0, 250) : value; }
        }

        [LocalizedDisplayName("PayTermConfigStoreAddress", typeof(PayTeyaResources))]
        [OrderProperty(701)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigStoreAddressDesc", typeof(PayTeyaResources))]
        [ReadOnly(true)]
        public string StoreAddress
        {
            get { return storeAddress; }
            set { storeAddress = value.Length > 250 ? value.Substring(0, 250) : value; }
        }

        [LocalizedDisplayName("PayTermConfigStoreCity", typeof(PayTeyaResources))]
        [OrderProperty(702)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigStoreCityDesc", typeof(PayTeyaResources))]
        [ReadOnly(true)]
        public string StoreCity
        {
            get { return storeCity; }
            set { storeCity = value.Length > 250 ? value.Substring(0, 250) : value; }
        }
        #endregion

        /// <summary>
        /// These start empty, so the getters return an empty string before anything is set.
        /// </summary>
        private string storeName = string.Empty;
        private string storeAddress = string.Empty;
        private string storeCity = string.Empty;

        #region IConfigDevice

        [LocalizedDisplayName("PayTermConfigDeviceCode", typeof(PayTeyaResources))]
        [OrderProperty(3)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigDeviceCodeDesc", typeof(PayTeyaResources))]
        [ReadOnly(true)]
        public string DeviceCode
        {
            get { return this.deviceCode; }
            // Capped at 250 characters. DeviceCode also forms PrefixKeyId, so changing it switches
            // which stored entries AccessToken, RefreshToken and TokenExpiration read.
            set { this.deviceCode = value.Length > 250 ? value.Substring(0, 250) : value; }
        }

        [LocalizedDisplayName("PayTermConfigNameUser", typeof(PayTeyaResources))]
        [OrderProperty(1)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigNameUserDesc", typeof(PayTeyaResources))]
        public string NameUser
        {
            get { return nameUser; }
            // Keeps at most the first 64 characters.
            set { nameUser = value.Length > 64 ? value.Substring(0, 64) : value; }
        }

        [LocalizedDisplayName("PayTermConfigStoreID", typeof(PayTeyaResources))]
        [OrderProperty(4)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigStoreIDDesc", typeof(PayTeyaResources))]
        public string StoreID
        {
            get
            {
                return storeID;
            }
            set
            {
                // IndexOf > 0 needs at least one character before '@'. A value that starts with
                // '@' takes the plain branch and is kept whole, up to 36 characters.
                if (!string.IsNullOrEmpty(value) && value.IndexOf('@') > 0)
                {
                    // Keeps everything after the first '@', with no length cap: "Main shop@AB12"
                    // gives "AB12", and "x@a@b" gives "a@b".
                    storeID = value.Substring(value.IndexOf('@') + 1);
                    // These words mean no store. "none" and "clear" are also the ids that
                    // TerminalListService gives its action entries, so picking one of those
                    // entries empties the field.
                    if (storeID == "bez" || storeID == "none" || storeID == "clear") storeID = string.Empty;
                    // Only in configuration mode does an emptied store ID carry over to the
                    // terminal ID. That change goes through the TerminalID setter.
                    if (setConfigDefaults && string.IsNullOrEmpty(storeID))
                    {
                        TerminalID = string.Empty;
                    }
                }
                else
                {
                    // Plain values, with no '@' or with '@' in front, keep their first 36
                    // characters.
                    storeID = (value.Length > 36) ? value.Substring(0, 36) : value;
                }
                if (!Regex.Match(storeID, regexID, RegexOptions.IgnoreCase).Success)
                {
                    storeID = string.Empty;
                }
            }
        }

        [LocalizedDisplayName("PayTermConfigTerminalID", typeof(PayTeyaResources))]
        [OrderProperty(5)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigTerminalIDDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        public string TerminalID
        {
            get
            {
                return terminalID;
            }
            set
            {
                // Same '@' handling and clearing words as StoreID, but nothing carries over to
                // another field.
                if (!string.IsNullOrEmpty(value) && value.IndexOf('@') > 0)
                {
                    terminalID = value.Substring(value.IndexOf('@') + 1);
                    if (terminalID == "bez" || terminalID == "none" || terminalID == "clear") terminalID = string.Empty;
                }
                else
                {
                    // Plain values keep their first 16 characters: "ABCDEFGHIJKLMNOPQR" becomes
                    // "ABCDEFGHIJKLMNOP".
                    terminalID = (value.Length > 16) ? value.Substring(0, 16) : value;
                }
                if (!Regex.Match(terminalID, regexID, RegexOptions.IgnoreCase).Success)
                {
                    terminalID = "";
                }
            }
        }

        [LocalizedDisplayName("PayTermConfigMena", typeof(PayTeyaResources))]
        [OrderProperty(6)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigMenaDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        public string CurrencyCode
        {
            get
            {
                return currencyCode;
            }
            set
            {
                // Keeps the first three characters, so "EURO" becomes "EUR".
                currencyCode = (value.Length > 3) ? value.Substring(0, 3) : value;
                if (!Regex.Match(currencyCode, regexID, RegexOptions.IgnoreCase).Success)
                {
                    currencyCode = "";
                }
            }
        }

        /// <summary>
        /// The credentials have no setter and are excluded from JSON and XML, so a saved config
        /// never carries or overrides them. The URLs are kept like the other settings.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        [LocalizedDisplayName("PayTermConfigClientId", typeof(PayTeyaResources))]
        [OrderProperty(60)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigClientIdDesc", typeof(PayTeyaResources))]
        [Browsable(false)]
        [ReadOnly(true)]
        public string ClientID
        {
            get { return clientID; }
        }

        [JsonIgnore]
        [XmlIgnore]
        [LocalizedDisplayName("PayTermConfigClientSecret", typeof(PayTeyaResources))]
        [OrderProperty(61)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigClientSecretDesc", typeof(PayTeyaResources))]
        [Browsable(false)]
        [ReadOnly(true)]
        public string ClientSecret
        {
            get { return clientSecret; }
        }

        [LocalizedDisplayName("PayTermConfigAPIURL", typeof(PayTeyaResources))]
        [OrderProperty(62)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigAPIURLDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        [ReadOnly(true)]
        public string APIUrl
        {
            get { return apiUrl; }
            // Stored as given with no trimming. ReadOnly only affects the grid, and Refresh shows
            // both URL properties only in debug mode.
            set { apiUrl = value; }
        }

        [LocalizedDisplayName("PayTermConfigAuthUrl", typeof(PayTeyaResources))]
        [OrderProperty(63)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigAuthUrlDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        [ReadOnly(true)]
        public string AuthUrl
        {
            get { return authUrl; }
            set { authUrl = value; }
        }

        [JsonIgnore]
        [XmlIgnore]
        [LocalizedDisplayName("PayTermConfigAccessToken", typeof(PayTeyaResources))]
        [OrderProperty(64)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigAccessTokenDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        [ReadOnly(true)]
        public string AccessToken
        {
            // Read from and written to GlobalGalviren.Storage rather than a field, under
            // PrefixKeyId plus "AccessToken". Device code "T1" gives the key
            // "device.payteya.T1.AccessToken". The value therefore outlives this object and is
            // shared with its clones.
            get { return GlobalGalviren.Storage.GetVariable(PrefixKeyId + "AccessToken", string.Empty); }
            set { GlobalGalviren.Storage.SetVariable(PrefixKeyId + "AccessToken", value, true); }
        }

        [JsonIgnore]
        [XmlIgnore]
        [LocalizedDisplayName("PayTermConfigTokenExpiration", typeof(PayTeyaResources))]
        [OrderProperty(65)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigTokenExpirationDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        [ReadOnly(true)]
        public DateTime TokenExpiration
        {
            get
            {
                var tokenExpiration = GlobalGalviren.Storage.GetVariable(PrefixKeyId + "TokenExpiration", string.Empty);
                if (!string.IsNullOrEmpty(tokenExpiration))
                {
                    // The setter stores the value as text. When that text does not convert, the
                    // null result falls back to DateTime.MinValue. This is the same value returned
                    // when nothing is stored, so MinValue means no known expiry.
                    return ((object)tokenExpiration).ToDateTime(DateTime.MinValue) ?? DateTime.MinValue;
                }
                return DateTime.MinValue;
            }
            // value.ToString() formats with the current culture, and the getter converts that text
            // back.
            set { GlobalGalviren.Storage.SetVariable(PrefixKeyId + "TokenExpiration", value.ToString(), true); }
        }

        [JsonIgnore]
        [XmlIgnore]
        [LocalizedDisplayName("PayTermConfigRefreshToken", typeof(PayTeyaResources))]
        [OrderProperty(66)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigRefreshTokenDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        [ReadOnly(true)]
        public string RefreshToken
        {
            get { return GlobalGalviren.Storage.GetVariable(PrefixKeyId + "RefreshToken", string.Empty); }
            set { GlobalGalviren.Storage.SetVariable(PrefixKeyId + "RefreshToken", value, true); }
        }

        [JsonIgnore]
        [XmlIgnore]
        [Browsable(false)]
        public string PrefixKeyId
        {
            // Built fresh on every read from the current DeviceCode, so each device code gets its
            // own set of token entries in storage.
            get { return "device.payteya." + DeviceCode + "."; }
        }

        [DefaultValue(25)]
        [LocalizedDisplayName("PayTermConfigCheckLine", typeof(PayTeyaResources))]
        [OrderProperty(10)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigCheckLineDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        public int CheckLine
        {
            get
            {
                return checkLine;
            }
            set
            {
                checkLine = value;
            }
        }

        [LocalizedDisplayName("PayTermConfigTransactionWait", typeof(PayTeyaResources))]
        [OrderProperty(400)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigTransactionWaitDesc", typeof(PayTeyaResources))]
        [Browsable(true)]
        public int MaxWaitTransact
        {
            get
            {
                return maxWaitTransact;
            }
            set
            {
                maxWaitTransact = value;
                // Values outside 5..300 are reset to 180, not clamped: 400 and 4 both become 180,
                // while 5 and 300 are kept.
                if (maxWaitTransact < 5 || maxWaitTransact > 300)
                {
                    maxWaitTransact = 180;
                }
            }
        }

        [LocalizedDisplayName("PayTermConfigCommWaitAnswer", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigCommWaitAnswerDesc", typeof(PayTeyaResources))]
        [OrderProperty(560)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [Browsable(false)]
        public int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            set
            {
                readTimeout = value;
            }
        }

        [LocalizedDisplayName("PayTermConfigAskTip", typeof(PayTeyaResources))]
        [OrderProperty(410)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigAskTipDesc", typeof(PayTeyaResources))]
        [Browsable(false)]
        public bool AskForTip
        {
            get
            {
                return askForTip;
            }
            set
            {
                this.askForTip = value;
            }
        }

        [LocalizedDisplayName("PayTermConfigAskVariableSymbol", typeof(PayTeyaResources))]
        [OrderProperty(411)]
        [LocalizedCategory(BasicCategoryNumber, "PayTermConfigBasicCategory", typeof(PayTeyaResources))]
        [LocalizedDescription("PayTermConfigAskVariableSymbolDesc", typeof(PayTeyaResources))]
        [Browsable(false)]
        public bool AskForVariableSymbol
        {
            get
            {
                return askForVariableSymbol;
            }
            set
            {
                this.askForVariableSymbol = value;
            }
        }

        //Print
        [LocalizedDisplayName("PayTermConfigPrintMerchant", typeof(PayTeyaResources))]
        [OrderProperty(560)]
        [LocalizedDescription("PayTermConfigPrintMerchantDesc", typeof(PayTeyaResources))]
        [LocalizedCategory(CategoryPrintNumber, "PayTermCategoryPrint", typeof(PayTeyaResources))]
        [Browsable(true)]
        public bool PrintMerchant
        {
            get
            {
                return printMerchant;
            }
            set
            {
                printMerchant = value;
            }
        }

        [LocalizedDisplayName("PayTermConfigPrintMerchantCode", typeof(PayTeyaResources))]
        [OrderProperty(561)]
        [LocalizedDescription("PayTermConfigPrintMerchantCodeDesc", typeof(PayTeyaResources))]
        [LocalizedCategory(CategoryPrintNumber, "PayTermCategoryPrint", typeof(PayTeyaResources))]
        [Browsable(true)]
        public string PrintMerchantCodes
        {
            get
            {
                return printMerchantCodes;
            }
            set
            {
                printMerchantCodes = value;
            }
        }

        [LocalizedDisplayName("PayTermConfigPrintCustomer", typeof(PayTeyaResources))]
        [OrderProperty(570)]
        [LocalizedDescription("PayTermConfigPrintCustomerDesc", typeof(PayTeyaResources))]
        [LocalizedCategory(CategoryPrintNumber, "PayTermCategoryPrint", typeof(PayTeyaResources))]
        [Browsable(true)]
        [DefaultValue(PtcPrintCustomer.Send)]
        public PtcPrintCustomer PrintCustomer
        {
            get
            {
                return printCustomer;
            }
            set
            {
                printCustomer = value;
            }
        }

        [LocalizedDisplayName("PayTermConfigPrintCustomerCode", typeof(PayTeyaResources))]
        [OrderProperty(571)]
        [LocalizedDescription("PayTermConfigPrintCustomerCodeDesc", typeof(PayTeyaResources))]
        [LocalizedCategory(CategoryPrintNumber, "PayTermCategoryPrint", typeof(PayTeyaResources))]
        [Browsable(true)]
        public string PrintCustomerCodes
        {
            get
            {
                return printCustomerCodes;
            }
            set
            {
                printCustomerCodes = value;
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        [Browsable(false)]
        internal bool IsDebugMode
        {
            // Any one of four sources turns debug on: the instance flag, the global debug mode, or
            // the debug parameters "Teya" or "httpLog".
            get { return isDebug || GlobalGalviren.IsDebugMode || GlobalGalviren.IsDebugParams("Teya") || GlobalGalviren.IsDebugParams("httpLog"); }
        }

        #region DynamicAttributeManager
        public event AfterRefreshHandler AfterRefresh;

        /// <summary>
        /// Reached through the DynamicAttributeManager property and left out of XML and JSON. Clone
        /// copies the reference, so a clone and its original share one manager.
        /// </summary>
        internal DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        public DynamicAttributeManager DynamicAttributeManager
        {
            get { return dynamicAttributeManager; }
            set { dynamicAttributeManager = value; }
        }
        #endregion

        public void Refresh()
        {
            // Uses the global debug flag only, not IsDebugMode, so the "Teya" and "httpLog" debug
            // parameters do not reveal these properties.
            var isDebugMode = GlobalGalviren.IsDebugMode;
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "DeviceCode", isDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "PrefixKeyId", isDebugMode);

            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AuthUrl", isDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "APIUrl", isDebugMode);

            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "MaxWaitTransact", isDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AccessToken", isDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "RefreshToken", isDebugMode);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TokenExpiration", isDebugMode);
            // Setup opens up step by step: StoreID appears only once an access token is stored,
            // and TerminalID only once StoreID is non-empty.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "StoreID", !string.IsNullOrEmpty(AccessToken));
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TerminalID", !string.IsNullOrEmpty(StoreID));

            // Raised after every attribute is set, so handlers see the final visibility.
            AfterRefresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Payment, link test, copy of the last receipt and job cancel are supported. Every other
        /// operation (the day report too: the driver has none), including any added later, reports false.
        /// </summary>
        public bool IsPossible(Operation operation)
        {
            switch (operation)
            {
                case Operation.PAY:
                case Operation.PayLinkTest:
                case Operation.PayPrintCopyLast:
                case Operation.JobCancel:
                    return true;
                default:
                    return false;
            }
        }

        public object Clone()
        {
            // Shallow copy. Strings and values are copied, but the DynamicAttributeManager
            // reference and the AfterRefresh subscribers are shared. Tokens stay in the common
            // storage keyed by DeviceCode.
            var x = MemberwiseClone();
            return x;
        }

        public string GetVersion()
        {
            // Reports the version of the process's entry assembly, not of this device library.
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public void SetConfigurationMode()
        {
            // Nothing here resets the flag, so the store-to-terminal clearing stays on for the
            // rest of this object's life.
            setConfigDefaults = true;
        }
        #endregion
    }
}
