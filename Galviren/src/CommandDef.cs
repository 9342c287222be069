/*
 * Holds one command: its kind, its text, its ordering and flags, and the values parsed out of a
 * raw command string. ReadCommandValue passes the same string to four readers. Each reader returns
 * at once unless Command is its kind, and no two readers test the same kind, so at most one of
 * them does any work for a given command. The readers store their results on this instance:
 * display position and text, amount and medium of payment, or DisplayData. Any exception inside a
 * reader goes to GlobalGalviren.HandleException instead of reaching the caller.
 */
using Newtonsoft.Json;
using Galviren.Classes;
using Galviren.Properties;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Tools;
using Tools.Resources;

namespace Galviren
{
  public class CommandDef
  {
    /// <summary>
    /// Backing field of Command; it is public but marked only JsonIgnore, so JSON carries the
    /// command solely through CommandText.
    /// </summary>
    [JsonIgnore]
    public Command command;

    [JsonIgnore]
    [XmlIgnore]
    public FileInfo commandFile;

    string commandText;

    [XmlIgnore]
    [JsonIgnore]
    bool beforeSale;

    int order;

    /// <summary>
    /// Starts at 1; ReadDisplayText changes it only when it also finds a non-empty text.
    /// </summary>
    int displayPosition = 1;

    string displayText = "";

    bool answer;

    public CommandDef(bool beforeSale, Command command, int order, FileInfo commandFile, bool answer)
    {
      this.order = order;
      this.Command = command;
      // CommandText is looked up once here from the command kind; assigning Command later does not
      // refresh it.
      this.CommandText = ProcessingData.ServerManager.GetCmdTextS(command);
      this.BeforeSale = beforeSale;
      this.commandFile = commandFile;
      this.answer = answer;
    }

    [XmlIgnore]
    [JsonIgnore]
    public Command Command
    {
      get { return this.command; }
      set { this.command = value; }
    }

    [XmlElement("prikaz")]
    [JsonProperty("prikaz")]
    public string CommandText
    {
      get { return commandText; }
      set { commandText = value; }
    }

    [XmlElement("predPredajom")]
    [JsonProperty("predPredajom")]
    public bool BeforeSale
    {
      get { return beforeSale; }
      set { this.beforeSale = value; }
    }


    [XmlElement("poradie")]
    [JsonProperty("poradie")]
    public int Order
    {
      get { return order; }
      set { this.order = value; }
    }

    [XmlElement("odpovedat")]
    [JsonProperty("odpovedat")]
    public bool Answer
    {
      get { return answer; }
      set { this.answer = value; }
    }

    /// <summary>
    /// Pozicia 1 alebo 2, kde ma byt text zobrazeny
    /// </summary>
    [XmlIgnore]
    [JsonIgnore]
    public int DisplayPosition
    {
      get { return displayPosition; }
      set { this.displayPosition = value; }
    }

    [XmlIgnore]
    [JsonIgnore]
    public string DisplayText
    {
      get { return displayText; }
      set { this.displayText = value; }
    }

    [XmlIgnore]
    [JsonIgnore]
    public decimal DecValue
    {
      get;
      set;
    }

    /// <summary>
    /// Forma vyplaty pre prikaz banknote
    /// </summary>
    [XmlIgnore]
    [JsonIgnore]
    public MediumOfPayment? MediumOfPayment
    {
      get; set;
    }

    /// <summary>
    /// Starts as an empty instance so ReadDisplayTotal and ReadDisplaySaleItem can assign its
    /// members without a null check; unlike the display fields above it has no ignore attribute.
    /// </summary>
    public DisplayData DisplayData { get; set; } = new DisplayData();

    public EETData EETData { get; set; } = null;

    public EKasaData EKasaData { get; set; } = null;

    public PayData PayData { get; set; } = null;

    public ScaleData ScaleData { get; set; } = null;

    public void ReadCommandValue(string command)
    {
      ReadDisplayText(command);
      ReadCashValue(command);

      ReadDisplayTotal(command);
      ReadDisplaySaleItem(command);
    }

    public void ReadDisplayText(string text)
    {
      try
      {
        if (this.Command != Command.DisplayShowText)
          return;
        // These locals shadow the fields, so nothing is stored unless a non-empty text is found;
        // an empty first block keeps position 1.
        int displayPosition = 1;
        string displayText = "";
        int i = text.IndexOf(GlobalGalviren.ServerManager.GetCmdText(Command.DisplayShowText));
        // If the command text is not found, i is -1 and Substring(-1) throws, which ends in the
        // catch block; int.Parse below does the same for a non-numeric position.
        string s = text.Substring(i);
        i = s.IndexOf("/*");
        int i2 = s.IndexOf("*/");
        string s1 = s.Substring(i + 2, i2 - i - 2);
        if (s1 != "")
        {
          displayPosition = int.Parse(s1);
        }
        string s2 = s.Substring(i2 + 2);
        i = s2.IndexOf("/*");
        i2 = s2.IndexOf("*/");
        displayText = s2.Substring(i + 2, i2 - i - 2);

        if (displayText != "")
        {
          this.displayPosition = displayPosition;
          this.displayText = displayText;
        }
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(ex);
      }
    }

    /// <summary>
    /// Reads "cmd;amount;text;medium" for CashIn and CashOut, where text and medium are optional.
    /// For "X;150;Deposit;2", DecValue becomes 150, DisplayText becomes "Deposit" and
    /// MediumOfPayment becomes the enum value 2.
    /// </summary>
    public void ReadCashValue(string command)
    {
      try
      {
        if (this.Command != Command.CashIn && this.Command != Command.CashOut)
          return;

        var sls = command.Split(new char[] { ';' }, StringSplitOptions.None);
        if (sls.Length < 2)
          throw new MessageException(Resources.CommandFormatIncorrect);

        decimal? d = (decimal?)GlobalGalviren.ConvertType(sls[1], typeof(decimal));
        // A null or zero amount raises a MessageException, which the catch block hands to
        // HandleException, so DecValue is not set.
        if (!d.HasValue || d.Value == (decimal)0)
          throw new MessageException(Resources.CashInValueFormatIncorrect);

        if (sls.Length > 2)
          this.DisplayText = sls[2];

        if (sls.Length > 3)
        {
          // A numeric fourth part is cast straight to the enum. Otherwise a non-empty part is
          // trimmed and compared in lower case against each member's XmlTag attribute, and the
          // first match wins; with no match MediumOfPayment keeps its value.
          int? mop = GlobalGalviren.ToInt(sls[3]);
          if (mop.HasValue)
            MediumOfPayment = (MediumOfPayment)mop.Value;
          else if (!string.IsNullOrEmpty(sls[3]))
          {
            var ms = Enum.GetValues(typeof(MediumOfPayment)).Cast<MediumOfPayment>().Select(x => new { Mop = x, XmlTag = GlobalGalviren.GetAtt<XmlTagAttribute>(x) }).Where(x => x.XmlTag != null && !string.IsNullOrEmpty(x.XmlTag.XmlTag) && GlobalGalviren.ToLowerOrDefault(x.XmlTag.XmlTag) == GlobalGalviren.TrimOrEmpty(GlobalGalviren.ToLowerOrDefault(sls[3]))).ToList();
            if (ms.Count > 0)
              MediumOfPayment = ms.FirstOrDefault().Mop;
          }
        }

        DecValue = d.Value;
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(ex);
      }
    }

    /// <summary>
    /// Format "cmd;text;total;currency". With 3 parts the currency falls back to the primary
    /// currency symbol.
    /// </summary>
    public void ReadDisplayTotal(string command)
    {
      // For "X;Total;12;€", Text becomes "Total", Total becomes 12 and the currency ends as "EUR".
      // An amount ConvertType cannot read falls back to the 0 passed as its default.
      try
      {
        if (this.Command != Command.DisplayTotal)
          return;

        var ls = command.Split(new char[] { ';' });
        if (ls.Length < 3)
          throw new MessageException(Resources.CommandFormatIncorrect);

        DisplayTotal e = new DisplayTotal();
        e.Text = ls[1] ?? "";
        e.CurrencySymbol = (ls.Length > 3 ? GlobalGalviren.ConvertType(ls[3], typeof(string), GlobalGalviren.PrimaryCurrencySymbol) : GlobalGalviren.PrimaryCurrencySymbol).ToString();
        e.Total = (decimal)GlobalGalviren.ConvertType(ls[2], typeof(decimal), 0);
        // Stored before the euro check, but e is the same object, so the replacement below is
        // still seen through DisplayData.
        DisplayData.DisplayTotal = e;

        // take bad decision - primary currency is euro
        if (e.CurrencySymbol.IndexOf('€') > -1)
          e.CurrencySymbol = "EUR";
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(ex);
      }
    }

    /// <summary>
    /// Format "cmd;code;name;qty;unit;unitPrice;itemPrice;currency". With 7 parts the currency
    /// falls back to the primary currency symbol.
    /// </summary>
    public void ReadDisplaySaleItem(string command)
    {
      // For "X;A1;Milk;2;pcs;3;6", the item gets code A1, name Milk, quantity 2, unit pcs, unit
      // price 3 and item price 6 in the primary currency. The item price is taken as sent, not
      // computed from quantity and unit price.
      try
      {
        if (this.Command != Command.DisplaySaleItem)
          return;

        var ls = command.Split(new char[] { ';' });
        if (ls.Length < 7)
          throw new MessageException(Resources.CommandFormatIncorrect);

        DisplaySaleItem e = new DisplaySaleItem();
        e.Code = ls[1] ?? "";
        e.Name = ls[2] ?? "";
        e.Quantity = (decimal)GlobalGalviren.ConvertType(ls[3], typeof(decimal), 0);
        e.Unit = ls[4] ?? "";
        e.UnitPrice = (decimal)GlobalGalviren.ConvertType(ls[5], typeof(decimal), 0);
        e.ItemPrice = (decimal)GlobalGalviren.ConvertType(ls[6], typeof(decimal), 0);
        e.CurrencySymbol = (ls.Length > 7 ? GlobalGalviren.ConvertType(ls[7], typeof(string), GlobalGalviren.PrimaryCurrencySymbol) : GlobalGalviren.PrimaryCurrencySymbol).ToString();
        DisplayData.DisplaySaleItem = e;

        // take bad decision - primary currency is euro
        if (e.CurrencySymbol.IndexOf('€') > -1)
          e.CurrencySymbol = "EUR";
      }
      catch (Exception ex)
      {
        GlobalGalviren.HandleException(ex);
      }
    }
  }

}
