using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galviren.Devices.PayTerm;

/// <summary>
/// Definuje otázky týkajúce sa tlače bločkov pri transakciách
/// </summary>
[ComVisible(false)]
[DefaultValue(999)]
public enum PtcPrintCustomer
{
    /// <summary>
    /// Pri transakcií nikdy netlačiť účtenku pre zákazníka a nepýtať sa na to
    /// </summary>
    [Tools.ComponentModel.LocalizedDescription("PayTermPtcPrintCustomerNone", typeof(Galviren.Devices.PayTerm.Properties.PayResources))]
    None = 0,

    /// <summary>
    /// Pri transakcií vždy chcieť tlačiť účtenku pre zákazníka - pre varianty, kedy BANKA neponúka takúto otázku 
    /// </summary>
    [Tools.ComponentModel.LocalizedDescription("PayTermPtcPrintCustomerDevice", typeof(Galviren.Devices.PayTerm.Properties.PayResources))]
    Device = 1,

    /// <summary>
    /// Pri transakcií sa vždy pýtať koncového používateľa POS, či účtenku tlačiť alebo nie
    /// </summary>
    [Tools.ComponentModel.LocalizedDescription("PayTermPtcPrintCustomerSend", typeof(Galviren.Devices.PayTerm.Properties.PayResources))]
    Send = 2,
}

/// <summary>
/// Definuje spôsob komunikácie s platobným terminálom
/// </summary>
[ComVisible(false)]
[DefaultValue((int)PtcCommType.TCPIP)]
public enum PtcCommType
{
    /// <summary>
    /// Priamo cez lokálny COM (fyzické RS232 alebo virtuálny USB/COM) rozhranie
    /// </summary>
    [Description("RS232 alebo USB")]
    RS232 = 0,

    /// <summary>
    /// Komunikácia cez TCP/IP
    /// </summary>
    [Description("TCP/IP")]
    TCPIP = 1,

    /// <summary>
    /// Cloudová komunikácia
    /// </summary>
    [Description ("Cloud")]
    Cloud = 2,

    /// <summary>
    /// Service na Android terminály
    /// </summary>
    [Description ("Service")]
    AndroidService = 5,
}

/// <summary>
/// Definuje spôsob komunikácie s platobným terminálom pre P3 Pay na Androide (nie všetky ako u existujúcich platobných terminálov)
/// </summary>
[ComVisible (false)]
public enum PtcCommTypeP3PayAndroid
{
    /// <summary>
    /// Komunikácia cez TCP/IP
    /// </summary>
    [Description("TCP/IP")]
    TCPIP = 1,

    /// <summary>
    /// Service na Android terminály
    /// </summary>
    [Description("Service")]
    AndroidService = 5,
}

/// <summary>
/// Definuje spôsoby komunikácie medzi IF a platobným ECR
/// </summary>
[ComVisible(false)]
[DefaultValue((int)PtcCommProtocol.HTTPS)]
public enum PtcCommProtocol
{
    /// <summary>
    /// HTTP
    /// </summary>
    [Description("Http")]
    HTTP = 0,

    /// <summary>
    /// TCP/IP 
    /// </summary>
    [Browsable(false)]
    [Description("TCP/IP")]
    TCPIP = 1,

    /// <summary>
    /// HTTPS
    /// </summary>
    [Description("Https")]
    HTTPS = 2,
}

/// <summary>
/// Definuje spôsoby komunikácie medzi IF a platobným ECR
/// </summary>
[ComVisible(false)]
public enum PtcCommProtocolP3PayAndroid
{
    /// <summary>
    /// HTTP
    /// </summary>
    [Description("Http")]
    HTTP = 0,

    /// <summary>
    /// HTTPS
    /// </summary>
    [Description("Https")]
    HTTPS = 2,
}

/// <summary>
/// Definuje aká banka je pripojená
/// </summary>
[ComVisible(false)]
[DefaultValue((int)PtcBankCommType.CSOB)]
public enum PtcBankCommType
{
    /// <summary>
    /// CSOB
    /// </summary>
    [Description("CSOB")]
    CSOB = 0,

    /// <summary>
    /// Tatra banka
    /// </summary>
    [Description("Tatrabanka")]
    TB = 1,

    /// <summary>
    /// CSOB novší typ terminálu s inou konfiguráciou
    /// </summary>
    [Description("CSOB v2")]
    CSOBv2 = 2,

    /// <summary>
    /// Tatrabanka prsk05 protokol
    /// </summary>
    [Description("Tatrabanka prsk05")]
    TBv5 = 3,

    /// <summary>
    /// Legacy protocol through an ECR link (waits before reading the result).
    /// </summary>
    [Browsable(false)]
    [Description("ECR")]
    ECR = 4,

    /// <summary>
    /// Dotypay NEXO terminál
    /// </summary>
    [Description("Dotypay NEXO")]
    Dotypay = 5,

    /// <summary>
    /// P3 Pay NEXO terminál
    /// </summary>
    [Description("P3 Pay NEXO")]
    P3Pay = 6,

    /// <summary>
    /// MPOS Pay NEXO terminál
    /// </summary>
    [Description("MPOS Pay NEXO")]
    MPosPay = 7,

    /// <summary>
    /// GP ECR v3
    /// </summary>
    [Description("GP ECR v3")]
    GPECRv3 = 9,
}
