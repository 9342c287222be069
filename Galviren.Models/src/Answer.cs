using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Tools;

namespace Galviren;
/// <summary>
/// Odpoved objekt, vytvarany pri kazdej odpovedi na prikaz zo CashDesku. Pomocou tohto 
/// objektu sa vytvara XML soubor, ktory sa nasledne posiela do CashDesku ako odpoved na prikaz
/// alebo oznameie udalosti.
/// </summary>
[Serializable]
[XmlRoot("odpoved")]
public partial class Answer : Galviren.IAnswerBase
{
    #region members
    private string fullCommandText;
    private bool? serverIsOn;
    private bool? deviceIsReady;
    #endregion

    #region properties
    /// <summary>
    /// Data eidtu
    /// </summary>
    [XmlIgnore]
    public EETData EETData {get; set;}

    /// <summary>
    /// Data eidtu
    /// </summary>
    [JsonProperty("x-fik")]
    public string EETDataFIK => this.EETData?.FIK;

    /// <summary>
    /// Data eidtu
    /// </summary>
    [JsonProperty("x-bkp")]
    public string EETDataBKP => this.EETData?.BKP;

    /// <summary>
    /// Data ZIP
    /// </summary>
    [JsonProperty("payData")]
    public PayData PayData {get; set;}

    /// <summary>
    /// Data scale
    /// </summary>
    [JsonProperty("scaleData")]
    public ScaleData ScaleData {get; set;}

    /// <summary>
    /// Data elektronicke kasy pre komunikaciu so strediskom ekasa
    /// </summary>
    [XmlIgnore]
    public EKasaData EKasaData {get; set;}

    /// <summary>
    /// UID Elektronickej kasy
    /// </summary>
    [JsonProperty("x-uid")]
    public string EKasaDataUID => this.EKasaData?.UID;

    /// <summary>
    /// OKP Elektronickej kasy
    /// </summary>
    [JsonProperty("x-okp")]
    public string EKasaDataOKP => this.EKasaData?.OKP;

    /// <summary>
    /// Typ(Uroven) spravy
    /// </summary>
    [JsonIgnore]
    public TraceEventType EventType {get; set;} = TraceEventType.Information;

    /// <summary>
    /// Cas odpovedi
    /// </summary>
    [JsonProperty("cas")]
    public DateTime? Time {get; set;} = DateTime.Now;

    /// <summary>
    /// verzia
    /// </summary>
    [JsonProperty("verzia")]
    public string Version {get; set;} = typeof(Bill).Assembly.GetName().Version.ToString();
    #endregion

    #region constructors
    public Answer()
    {
    }

    /// <summary>
    /// Setting IsError to true after the Command switches EventType from the default Information to
    /// Error.
    /// </summary>
    public Answer(Command command, DateTime time, string errorText)
    {
        this.Command = command;
        Time = time;
        IsError = true;
        Message = errorText;
    }

    public Answer(Command command, DateTime time, int billNo)
    {
        this.Command = command;
        Time = time;
        BillNo = billNo;
    }

    public Answer(Command command, string errorText)
    {
        this.Command = command;
        IsError = true;
        Message = errorText;
    }

    public Answer(Command command, string message, TraceEventType type)
    {
        this.Command = command;
        EventType = type;
        Message = message;
    }

    public Answer(string data, Command command)
    {
        this.Command = command;
        Data = data;
    }

    public Answer(string data, Command command, TraceEventType type, string message)
    {
        this.Command = command;
        Data = data;
        EventType = type;
        Message = message;
    }
    #endregion

    #region properties
    /// <summary>
    /// Indikator chybovej spravy
    /// </summary>
    [JsonProperty("chyba")]
    public bool IsError
    {
        get 
        {
            // Warning counts as an error here too, so a warning answer reports chyba = true.
            return EventType == TraceEventType.Error || EventType == TraceEventType.Warning;
        }
        set 
        {
            // Setting true forces Error. Setting false only clears Error back to Information, so a
            // Warning or Critical level stays, and for Warning IsError still reads true
            // afterwards.
            EventType = value ? TraceEventType.Error : EventType;
            if (EventType == TraceEventType.Error && !value)
            {
                EventType = TraceEventType.Information;
            }
        }
    }

    /// <summary>
    /// Uroven chbovej spravy
    /// </summary>
    [JsonProperty("chybaLevel")]
    public int ErrorLevel
    {
        get 
        {
            // EventTypeApp overrides EventType when it is set. Warning is level 2 only on that
            // path and level 1 otherwise. Critical and Error are always 1, and every other level
            // is 0.
            if (EventTypeApp == null) 
            {
                switch (EventType)
                {
                    case TraceEventType.Critical:
                        return 1;
                    case TraceEventType.Error:
                        return 1;
                    case TraceEventType.Information:
                        return 0;
                    case TraceEventType.Verbose:
                        return 0;
                    case TraceEventType.Warning:
                        return 1;
                    default:
                        return 0;
                }
            }
            else
            {
                switch ((TraceEventType)EventTypeApp)
                {
                    case TraceEventType.Critical:
                        return 1;
                    case TraceEventType.Error:
                        return 1;
                    case TraceEventType.Information:
                        return 0;
                    case TraceEventType.Verbose:
                        return 0;
                    case TraceEventType.Warning:
                        return 2;
                    default:
                        return 0;
                }
            }
        }
        // The setter ignores its value, so a chybaLevel read from JSON is dropped and the level is
        // always derived again from the event types.
        set 
        {}
    }

    /// <summary>
    /// Typ(Uroven) spravy pre App
    /// </summary>
    [JsonIgnore]
    public TraceEventType? EventTypeApp {get; set;}

    /// <summary>
    /// Sprava odpovede
    /// </summary>
    [JsonProperty("popis")]
    public string Message {get; set;}


    /// <summary>
    /// Cislo uctenky
    /// </summary>
    [JsonIgnore]
    public int BillNo
    {
        set 
        {
            // Zero clears the number: a non-empty BillNoStr becomes "", while null or "" stays as
            // it is. Any other value is stored as text, for example 42 becomes "42".
            BillNoStr = value == 0 ? (!string.IsNullOrEmpty(BillNoStr) ? "" : BillNoStr) : value.ToString();
        }
        get
        {
            // Text that does not parse as a number, and null, read back as 0.
            return BillNoStr.ToInt(0).GetValueOrDefault();
        }
    }

    /// <summary>
    /// Cislo uctenky
    /// </summary>
    [JsonProperty("cisloUctenky")]
    public string BillNoStr {get; set;}

    /// <summary>
    /// Data odkazovaneho prikazu, ktore chceme povratit
    /// </summary>
    [JsonIgnore]
    public string Data { get; set;}

    /// <summary>
    /// Navratovy prikaz
    /// </summary>
    [JsonProperty("prikaz")]
    public string FullCommandText
    {
        // When no text was set explicitly, the Ident of the CommandAttribute on Command is used.
        // If Command carries no such attribute, the result is null.
        get { return (string.IsNullOrEmpty(fullCommandText)) ? (Command.GetAttribute<CommandAttribute>()?.Ident) : fullCommandText; }
        set { fullCommandText = value; }
    }

    /// <summary>
    /// Command
    /// </summary>
    [JsonIgnore]
    public Command Command {get; set;}

    /// <summary>
    /// Indikace ze server je vypnuty
    /// </summary>
    [JsonProperty("server")]
    public bool? ServerIsOn
    {
        get 
        {
            // An unset state reads as true, so the getter never returns null and the server
            // element is always written with a value.
            return serverIsOn.GetValueOrDefault(true);
        }
        set 
        {
            serverIsOn = value;
        }
    }

    /// <summary>
    /// Indikace ze zariadenie / klavesnica je pripojena
    /// </summary>
    [JsonProperty("zariadenie")]
    public bool? DeviceIsReady
    {
        get 
        {
            // An unset state reads as true, the same as ServerIsOn.
            return deviceIsReady.GetValueOrDefault(true);
        }
        set 
        {
            deviceIsReady = value;
        }
    }

    /// <summary>
    /// Mesacny report
    /// </summary>
    [JsonIgnore]
    public MonthReportInfo MonthReportInfo { get; set; }

    /// <summary>
    /// Denny report
    /// </summary>
    [JsonIgnore]
    public DayReportInfo DayReportInfo { get; set; }

    /// <summary>
    /// Zaplnena fiskalna Pamet
    /// </summary>
    [JsonIgnore]
    public JournalStateInfo JournalStateInfo { 
        get
        {
            // A value set directly wins. Otherwise the journal state is taken from DayReportInfo,
            // if that is present.
            if (journalStateInfo == null && this.DayReportInfo != null)
            {
                return this.DayReportInfo.JournalStateInfo;
            }
            else 
            {
                return journalStateInfo;
            }
        }
        set
        { 
            journalStateInfo = value;
        }
    }
    private JournalStateInfo journalStateInfo;
    #endregion
}
