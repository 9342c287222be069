/*
 * Describes one command run around a sale, such as showing text or totals on a display or a cash
 * in/out. It loads from XML, which stores only the command text, or from JSON, which stores both
 * the enum and its text. The Command getter resolves the enum from the text when needed. After
 * JSON deserialization, OnDeserializedMethod passes the text to ReadCommandValue, whose parsers
 * each act only for their own command and fill DisplayPosition and DisplayText, DecValue and
 * MediumOfPayment, or DisplayData. Parse errors are swallowed and leave those values as they were.
 */
using System;
using System.Linq;
using Tools;
using System.IO;
using System.Xml.Serialization;
using Galviren;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Tools.Xml;
using System.ComponentModel;

namespace Galviren
{
    public class CommandDef
    {
        public CommandDef()
        {
        }

		/// <summary>
		/// Fills both the enum and the script text derived from it with Bill.GetCmdTextIdent, so
		/// the XML form, which keeps only CommandText, still identifies the command.
		/// </summary>
		public CommandDef(bool beforeSale, Command command, int order, FileInfo commandFile, bool answer)
		{
			this.order = order;
			Command = command;
			CommandText = Bill.GetCmdTextIdent(command);
			BeforeSale = beforeSale;
			this.commandFile = commandFile;
			this.answer = answer;
		}

		[XmlIgnore()]
		[JsonProperty("prikaz")]
        public Command Command
        {
            get
            {
                // After XML load only the text is filled, so the first read resolves the enum from
                // it and caches the first match; text with no match leaves None and is tried
                // again on every read.
                if (command == Command.None && !string.IsNullOrEmpty(commandText))
                {
                    Command[] c = Bill.GetCommands(commandText);
                    if (c.Length > 0)
                    {
                        command = c[0];
                    }
                }
                return command;
            }
            // Setting the enum does not update CommandText, so the two can differ after an
            // assignment.
            set
            {
                command = value;
            }
        }

		/// <summary>
		/// In XML this text is the "prikaz" element. In JSON, "prikaz" holds the enum and the text
		/// goes under "prikaz_text".
		/// </summary>
		[XmlElement("prikaz")]
		[JsonProperty("prikaz_text")]
        public string CommandText
        {
            get { return commandText; }
            set { commandText = value; }
        }

		[JsonIgnore]
		public Command command = Command.None;

		[JsonIgnore]
		[XmlIgnore()]
		public FileInfo commandFile = null;

		private string commandText = null;

		[XmlIgnore()]
		[JsonIgnore]
		private bool beforeSale = false;

		[XmlElement("predPredajom")]
		[JsonProperty("predPredajom"), DefaultValue(false)]
        public bool BeforeSale
        {
            get { return beforeSale; }
            set { beforeSale = value; }
        }

		[XmlElement("poradie")]
		[JsonProperty("poradie")]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
		private int order = 0;

		[XmlElement("odpovedat")]
		[JsonProperty("odpovedat")]
        public bool Answer
        {
            get { return answer; }
            set { answer = value; }
        }
		private bool answer = false;

        [JsonProperty("taskid")]
        public string TaskId;

		[XmlIgnore()]
		[JsonIgnore]
		public int DisplayPosition
        {
            get { return displayPosition; }
            set { displayPosition = value; }
        }
		/// <summary>
		/// Position 1 is used when the command text gives an empty position block.
		/// </summary>
		private int displayPosition = 1;

		[XmlIgnore()]
		[JsonIgnore]
		public string DisplayText
        {
            get { return displayText; }
            set { displayText = value; }
        }
		private string displayText = "";

		private decimal decValue = 0;

		[XmlIgnore()]
		[JsonIgnore]
		public decimal DecValue
        {
            get { return decValue; }
            set { decValue = value; }
        }

		[XmlIgnore()]
		[JsonIgnore]
		public MediumOfPayment? MediumOfPayment { get; set; }

		private DisplayData displayData = new DisplayData();
		[XmlIgnore()]
		[JsonIgnore]
		public DisplayData DisplayData
        {
            get { return displayData; }
            set { displayData = value; }
        }

		[JsonProperty("screenData"), DefaultValue(null)]
        public ScreenData ScreenData { get; set; }

        [JsonProperty("eetData"), DefaultValue(null)]
        public EETData EETData { get; set; }

        [JsonProperty("eKasaData"), DefaultValue(null)]
        public EKasaData EKasaData { get; set; }

        [JsonProperty("payData"), DefaultValue(null)]
        public PayData PayData { get; set; }

        [JsonProperty("scaleData"), DefaultValue(null)]
        public ScaleData ScaleData { get; set; }

        /// <summary>
        /// Json.NET calls this after filling the object, so commands loaded from JSON get their
        /// parsed values. XmlSerializer does not run OnDeserialized callbacks, so commands loaded
        /// from XML are parsed only if ReadCommandValue is called on them.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            if (!string.IsNullOrEmpty(CommandText))
            {
                ReadCommandValue(CommandText);
            }
        }

        /// <summary>
        /// Each parser returns at once unless Command is its own type, and the types they check
        /// differ. So at most one of them changes the object, and the call order has no effect.
        /// </summary>
        public void ReadCommandValue(string command)
        {
            this.ReadDisplayText(command);
            this.ReadCashValue(command);
            this.ReadDisplayTotal(command);
            this.ReadDisplaySaleItem(command);
        }

		public void ReadDisplayText(string text)
		{
            if (Command != Command.DisplayShowText)
            {
                return;
            }

            try
            {
                var displayPosition = 1;
                var displayText = "";

                var position = text.IndexOf(EnumService.GetAttribute<CommandAttribute>(Command.DisplayShowText).Ident);
                var restOfText = text.Substring(position);

                var commentStart = restOfText.IndexOf("/*");
                var commentEnd = restOfText.IndexOf("*/");

                var positionText = restOfText.Substring(commentStart + 2, commentEnd - commentStart - 2);

                if (positionText != "")
                {
                    // A non-numeric position makes int.Parse throw, so nothing is stored.
                    displayPosition = int.Parse(positionText);
                }

                // Skips past the first block's closing marker so the next search finds the second
                // block.
                restOfText = restOfText.Substring(commentEnd + 2);

                commentStart = restOfText.IndexOf("/*");
                commentEnd = restOfText.IndexOf("*/");

                displayText = restOfText.Substring(commentStart + 2, commentEnd - commentStart - 2);

                if (displayText != "")
                {
                    this.displayPosition = displayPosition;
                    this.displayText = displayText;
                }
            }
            catch (Exception)
            {
            }			
		}

		/// <summary>
		/// Reads "ident;amount[;text[;payment]]"; field 0 is not read. For example,
		/// "X;150;Deposit;2" sets DecValue to 150, DisplayText to "Deposit" and MediumOfPayment to
		/// the member whose value is 2.
		/// </summary>
		public void ReadCashValue(string command)
		{
            if (this.Command != Command.CashIn && this.Command != Command.CashOut)
            {
                return;
            }

            try
            {
                string[] vals = command.Split(';');
                if (vals.Length < 2)
                {
                    // The MessageExceptions thrown here are caught by this method's own catch. A
                    // short command therefore just leaves DecValue unchanged, and the caller gets
                    // no error.
                    throw new MessageException(Galviren.Models.Properties.ModelsResources.CommandFormatIncorrect);
                }

                var decValue = (decimal?)ToolsLocal.ConvertType(vals[1], typeof(decimal));
                // A zero amount is rejected like an unconvertible one, so this path never sets
                // DecValue to 0.
                if (!decValue.HasValue || decValue.Value == 0)
                {
                    throw new MessageException(Galviren.Models.Properties.ModelsResources.CashInValueFormatIncorrect);
                }

                if (vals.Length > 2)
                {
                    DisplayText = vals[2];
                }

                if (vals.Length > 3)
                {
                    // An integer is cast straight to the enum, and the cast also accepts values
                    // that have no named member.
                    var mopNumber = vals[3].ToInt();

                    if (mopNumber != null)
                    {
                        MediumOfPayment = (MediumOfPayment)mopNumber;
                    }
                    else if (!string.IsNullOrEmpty(vals[3]))
                    {
                        // Otherwise the text, lowercased and trimmed, is compared with each
                        // member's XmlTag in lowercase. The first match wins, and no match leaves
                        // MediumOfPayment as it was.
                        var mop = Enum.GetValues(typeof(MediumOfPayment))
                            .Cast<MediumOfPayment>()
                            .Select(x => new { Mop = x, XmlTag = EnumService.GetAttribute<XmlTagAttribute>(x, null) })
                            .Where(x => x.XmlTag != null && !string.IsNullOrEmpty(x.XmlTag.XmlTag) && x.XmlTag.XmlTag.ToLowerOrDefault() == vals[3].ToLowerOrDefault().TrimOrEmpty()).ToList();
                        if (mop.Count > 0)
                        {
                            MediumOfPayment = mop.FirstOrDefault().Mop;
                        }
                    }
                }

				// DecValue is written last. An exception during the payment lookup therefore
				// leaves DisplayText already set but DecValue unchanged.
				this.DecValue = decValue.Value;
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// Reads "ident;text;total[;currency]". For example, "X;Total;12" gives Text "Total", Total
		/// 12 and currency EUR. The total passes 0 as the fallback argument to ConvertType.
		/// </summary>
		public void ReadDisplayTotal(string command)
		{
            if (this.Command != Command.DisplayTotal)
            {
                return;
            }

            try
            {
                string[] vals = command.Split(';');
                if (vals.Length < 3)
                {
                    throw new MessageException(Galviren.Models.Properties.ModelsResources.CommandFormatIncorrect);
                }

                DisplayTotal displayTotal = new DisplayTotal();
                displayTotal.Text = vals[1] ?? "";
                displayTotal.CurrencySymbol = ToolsLocal.ConvertType(vals.Length > 3 ? vals[3] : "EUR", typeof(string), "EUR").ToString();
                displayTotal.Total = (decimal)ToolsLocal.ConvertType(vals[2], typeof(decimal), 0);

                this.DisplayData.DisplayTotal = displayTotal;
                // A symbol containing the euro sign is rewritten on displayTotal to the code EUR.
                if (displayTotal.CurrencySymbol.IndexOf('€') > -1)
                {
                    displayTotal.CurrencySymbol = "EUR";
                }
            }
            catch (Exception)
            {
            }			
		}

		/// <summary>
		/// Needs at least seven fields: ident;code;name;quantity;unit;unit price;item price, plus
		/// an optional currency that defaults to EUR. For example, "X;123;Milk;2;pcs;1;2" gives
		/// quantity 2, unit price 1 and item price 2. The numbers are stored as given and not
		/// checked against each other.
		/// </summary>
		public void ReadDisplaySaleItem(string command)
		{
            if (this.Command != Command.DisplaySaleItem)
            {
                return;
            }

            try
            {
                string[] vals = command.Split(';');
                if (vals.Length < 7)
                {
                    throw new MessageException(Galviren.Models.Properties.ModelsResources.CommandFormatIncorrect);
                }

                DisplaySaleItem displaySaleItem = new DisplaySaleItem();
                displaySaleItem.Code = vals[1] ?? "";
                displaySaleItem.Name = vals[2] ?? "";
                displaySaleItem.Quantity = (decimal)ToolsLocal.ConvertType(vals[3], typeof(decimal), 0);
                displaySaleItem.Unit = vals[4] ?? "";
                displaySaleItem.UnitPrice = (decimal)ToolsLocal.ConvertType(vals[5], typeof(decimal), 0);
                displaySaleItem.ItemPrice = (decimal)ToolsLocal.ConvertType(vals[6], typeof(decimal), 0);
                displaySaleItem.CurrencySymbol = ToolsLocal.ConvertType(vals.Length > 7 ? vals[7] : "EUR", typeof(string), "EUR").ToString();

                this.DisplayData.DisplaySaleItem = displaySaleItem;
                // As in ReadDisplayTotal, a symbol containing the euro sign is rewritten to EUR.
                if (displaySaleItem.CurrencySymbol.IndexOf('€') > -1)
                {
                    displaySaleItem.CurrencySymbol = "EUR";
                }
            }
            catch (Exception)
            {
            }			
		}
    }
}
