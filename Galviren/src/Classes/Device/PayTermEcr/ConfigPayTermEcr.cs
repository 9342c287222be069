/*
 * Holds the settings for talking to a payment terminal: connection type, TCP address and port,
 * serial port number and speed, and timeouts, plus device data read back at run time. The setters
 * for Speed, TcpPort and Port clamp or ignore out-of-range values instead of throwing. Refresh
 * shows only the connection fields that match CommunicationType by switching their Browsable
 * attribute in a DynamicAttributeManager, then raises AfterRefresh. CommunicationType is a plain
 * auto-property, so the display follows a change only after Refresh is called. Device-reported
 * fields carry XmlIgnore and are not saved with the settings, and Clone returns a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Tools;
using Tools.ComponentModel;
using Tools.ComponentModel.Design;
using Tools.ConvertObjects;
using Tools.EET;
using Tools.Script;

namespace Galviren.Classes.Device.PayTermEcr
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigPayTermEcr : BindableBase, ICloneable, IDynamicAttributeManager
    {
        public const string CategoryBasic = "1. Základné";
        public const string CategoryPrint = "4. Účtenka a tlač";
        public const string CategoryExt = "5. Rozšírené";

       

        [Browsable(false)]
        public string Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }

        string version = "1.0.0.0";
        

        


        /// <summary>
        /// Typ banky
        /// </summary>
        [DisplayName("Typ banky")]
        [OrderProperty(10)]
        [Category(CategoryBasic)]
        [Browsable(false)]
        [Description("Typ banky komunikacie so zariadenim.")]
        public PtcBankCommType BankCommType { get; set; }

        /// <summary>
        /// Komunikačná rýchlosť
        /// </summary>
        [DisplayName("Rýchlosť komunikácie")]
        [OrderProperty(61)]
        [Category(CategoryBasic)]
        [Browsable(false)]
        [Description("Komunikačná rýchlosť")]
        [ListProperty(9600, 19200, 38400, 57600, 115200)]
        public int Speed
        {
            get
            {
                return speed;
            }

            // Only an upper bound is enforced: 230400 is stored as 115200, while values under
            // 9600, zero or negatives are kept as given. The ListProperty values are not checked
            // here.
            set
            {
                if (value > 115200)
                {
                    speed = 115200;
                }
                else
                {
                    speed = value;
                }
            }
        }
        int speed = 115200;



        /// <summary>
        /// IP
        /// </summary>
        [DisplayName("IP adresa")]
        [OrderProperty(50)]
        [Category(CategoryBasic)]
        [Description("IP adresa zariadenia")]
        [Browsable(true)]
        public string IpAddress { get; set; }


        /// <summary>
        /// tcp port
        /// </summary>
        [DisplayName("TCP Port")]
        [OrderProperty(51)]
        [Category(CategoryBasic)]
        [Description("TCP Port zariadenia")]
        [Browsable(true)]
        public int TcpPort
        {
            get
            {
                return tcpPort;
            }

            // Values outside 1..65535 are dropped silently and the previous value stays, so
            // setting 0 or 70000 on a fresh instance leaves 53535.
            set
            {
                if (value < 1 || value > 65535)
                {
                    return;
                }

                tcpPort = value;
            }
        }
        int tcpPort = 53535;



        /// <summary>
        /// Typ spojenia
        /// </summary>
        [DisplayName("Typ spojenia")]
        [OrderProperty(40)]
        [Category(CategoryBasic)]
        [Browsable(true)]
        [Description("Typ spojenia zariadenia.")]
        public PtcCommType CommunicationType { get; set; } = PtcCommType.TCPIP;

        /// <summary>
        /// Číslo komunikačného portu
        /// </summary>
        [DisplayName("Číslo portu")]
        [OrderProperty(60)]
        [Category(CategoryBasic)]
        [Description("Číslo komunikačného portu.")]
        [Browsable(true)]
        public int Port
        {
            get
            {
                return port;
            }

            // Accepts 1..255 only and ignores anything else. PayTermEcrComm builds the serial port
            // name from it, so the default 9 opens "COM9".
            set
            {
                if (value < 1 || value > 255)
                {
                    return;
                }

                port = value;
            }
        }
        int port = 9;


        /// <summary>
        /// Verzia protokolu banky
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        [DisplayName("Verzia protokolu (firmware)")]
        [OrderProperty(10)]
        [Category(CategoryBasic)]
        [Description("Verzia komunikačného protokolu (verzia firmware) zariadena. Prečíta po úspešnom teste komunikácie.")]
        public string ProtocolVersion
        {
            // There is no setter here; the text is filled through ProtocolVersionNo or
            // ProtocolVersion_. With XmlIgnore it starts empty on every new or loaded instance.
            get
            {
                return protocolVersion;
            }
        }
        string protocolVersion = "";

        /// <summary>
        /// Numeric form of the protocol version. Setting it rewrites protocolVersion as well, so
        /// both stay in step as long as this setter is the one used.
        /// </summary>
        decimal protocolVersionNo = 0;
        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public decimal ProtocolVersionNo
        {
            get
            {
                return protocolVersionNo;
            }
            set
            {
                protocolVersionNo = value;
                // The custom format drops trailing zeros and rounds to three decimals, and the
                // replace turns a comma decimal separator into a dot: 12.3456 gives "12,346" under
                // a comma culture and ends as "12.346", while 1.5 gives "1.5".
                protocolVersion = protocolVersionNo.ToString("####.###").Replace(',', '.');
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string ProtocolVersion_
        {
            get
            {
                return protocolVersion;
            }

            // Writes the text alone without touching protocolVersionNo, so after this setter the
            // text and numeric forms can disagree.
            set
            {
                protocolVersion = value;
            }
        }

        /// <summary>
        /// SerialNo is the writable entry point, and SerialNoText returns the same serialNo field
        /// read-only for the property grid. Neither is saved with the settings.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string SerialNo
        {
            get
            {
                return serialNo;
            }

            set
            {
                serialNo = value;
            }
        }

        /// <summary>
        /// Seriové číslo zariadenia
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        [DisplayName("Seriové číslo")]
        [OrderProperty(12)]
        [Category(CategoryBasic)]
        [Description("Seriové číslo zariadenia. Prečíta po úspešnom teste komunikácie.")]
        public string SerialNoText
        {
            get
            {
                return serialNo;
            }
        }

        string serialNo = "";


        /// <summary>
        /// Ako dlho čakať na odpoveď
        /// </summary>
        [DisplayName("Max. čakanie na odpoveď (ms)")]
        [OrderProperty(560)]
        [Category(CategoryBasic)]
        [Description("Ako dlho sa má čakať na odpoveď od zariadenia (nie pri tlači, ale pri bežnej komunikácii). Default je 5000. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie.")]
        [Browsable(true)]
        public int ReadTimeout
        {
            get
            {
                return readTimeout;

            }
            // No range check is made: zero or negative values are stored as given and reach the
            // communication layer unchanged.
            set
            {
                readTimeout = value;
            }
        }
        public const int ReadTimeoutDefault = 5000;
        int readTimeout = ReadTimeoutDefault;

        /// <summary>
        /// Ako dlho čakať na odpoveď pri tlači
        /// </summary>
        [DisplayName("Max. čakanie na odpoveď (ms)")]
        [OrderProperty(560)]
        [Category(CategoryPrint)]
        [Description("Ako dlho sa má čakať na odpoveď od zariadenia (nie pri tlači, ale pri bežnej komunikácii). Default je 5000. POZOR: Táto hodnota nedefinuje, že sa vždy bude čakať daný časový interval. Ak zariadenie odpovie skôr, tak program nebude čakať než vyprší tento interval. Toto nastavenie definuje len maximálne čakanie.")]
        [Browsable(false)]
        public int PrintTimeout
        {
            get
            {
                return printTimeout;

            }
            set
            {
                printTimeout = value;
            }
        }
        /// <summary>
        /// Kept apart from ReadTimeout with its own default of 25000 ms, and hidden from the grid.
        /// </summary>
        public const int PrintTimeoutDefault = 25000;
        int printTimeout = PrintTimeoutDefault;


        /// <summary>
        /// Čítať potvrdenie pre zákazníka
        /// </summary>
        [DisplayName("Čítať potvrdenie pre zákazníka")]
        [OrderProperty(600)]
        [Category(CategoryExt)]
        [Description("Priamo zo zariadenia sa číta potvrdenie pre zákazníka pre tlač na účtenke.")]
        [Browsable(false)]
        public bool ReadCustomerText
        {
            get
            {
                return readCustomerText;

            }
            set
            {
                readCustomerText = value;
            }
        }
        bool readCustomerText = false;




        /// <summary>
        /// Raised as the last step of Refresh, so handlers see the Browsable attributes already
        /// updated.
        /// </summary>
        public event AfterRefreshHandler AfterRefresh;

        [Browsable(false)]
        [XmlIgnore]
        public DynamicAttributeManager DynamicAttributeManager
        {
            get
            {
                return dynamicAttributeManager;
            }

            set
            {
                dynamicAttributeManager = value;
            }
        }

        /// <summary>
        /// Created per instance and marked XmlIgnore, so it is never restored from saved settings.
        /// Clone hands the same object to the copy.
        /// </summary>
        DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

        /// <summary>
        /// RS232 makes Speed and Port browsable and hides IpAddress and TcpPort, and TCPIP does the
        /// reverse. A CommunicationType other than these two hides all four.
        /// </summary>
        public void Refresh()
        {
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(Speed), CommunicationType == PtcCommType.RS232);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(Port), CommunicationType == PtcCommType.RS232);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(IpAddress), CommunicationType == PtcCommType.TCPIP);
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, nameof(TcpPort), CommunicationType == PtcCommType.TCPIP);

            AfterRefresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly. Numbers and strings are independent afterwards,
        /// but the copy shares dynamicAttributeManager and the AfterRefresh subscribers, so Refresh
        /// on either instance goes through the same manager object.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
