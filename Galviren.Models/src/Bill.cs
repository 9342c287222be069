/*
 * Carries one cash-desk document (items, payments, discounts, commands) between JSON, XML and
 * printable text. JSON goes straight through Json.NET with BillJsonSetting.Settings. XML is built
 * from that same JSON tree: properties with their own XML forms are removed, the rest become
 * nested elements, and the own forms are appended by hand. Reading reverses this, with the JSON
 * contract steering element-to-property matching. The command-ident table is built once by
 * reflection over Command's CommandAttribute idents. ToStringList turns the bill into fixed-width
 * lines through AddText and AddLine, using line lengths from IBillFormatSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Galviren;
/// <summary>
/// Doklad (uctenka) zo CashDesku: polozky, platidla, zlavy a povely pre zariadenie; po vykonani
/// nesie cislo noveho dokladu a odpovede.
/// JSON uses the names below (BillJsonSetting contract). XML (root "uctenka") is the same tree:
/// objects are elements, a list repeats its element per entry; platidla hold one element per
/// medium named by its XmlTag ("hotovost", "kredit", "halcelkom" ...), povely hold "povel"
/// elements with CommandDef's XmlElement names, and odberatel/EETData/EKasaData/payData/scaleData
/// keep the attribute forms of their own Get methods.
/// </summary>
public class Bill
{
    [JsonProperty("guid")]
    public string Guid { get; set; }

    [JsonProperty("zariadenie")]
    public DeviceInfo DeviceInfo { get; set; }

    [JsonProperty("typDokladu")]
    public BillType BillType { get; set; }

    [JsonProperty("nefiskalny")]
    public bool NonFiscal { get; set; }

    [JsonProperty("kopia")]
    public bool IsCopy { get; set; }

    [JsonProperty("pocetKopii")]
    public int? CountOfCopies { get; set; }

    [JsonProperty("otvorZasuvku")]
    public bool AutoOpenDrawer { get; set; }

    [JsonProperty("rezanie")]
    public BillCutMode BillCutMode { get; set; }

    [JsonProperty("nazovDokladu")]
    public string DocumentName { get; set; }

    [JsonProperty("polozky")]
    public List<BillItem> BillItems { get; set; } = new List<BillItem>();

    /// <summary>
    /// Bill discounts the drivers sum up from the item discounts.
    /// </summary>
    [JsonIgnore]
    public List<Discount> DiscountBill { get; set; } = new List<Discount>();

    [JsonProperty("platidla")]
    public List<Payment> Payments { get; set; } = new List<Payment>();

    /// <summary>
    /// The rounding of the total (medium Rounding), kept apart from Payments.
    /// </summary>
    [JsonProperty("halcelkom")]
    public Payment RoundingTotal { get; set; }

    [JsonProperty("povely")]
    public List<CommandDef> Commands { get; set; } = new List<CommandDef>();

    [JsonProperty("hlavicka")]
    public List<TextItem> BannerLines { get; set; } = new List<TextItem>();

    [JsonProperty("paticka")]
    public List<TextItem> FooterLines { get; set; } = new List<TextItem>();

    [JsonProperty("ciarovyKod")]
    public BarCode BarCode { get; set; }

    [JsonProperty("celkom")]
    public TotalDesc TotalInfo { get; set; }

    [JsonProperty("datum")]
    public DateDesc DateInfo { get; set; }

    [JsonProperty("fontAttZlavaKoniec")]
    public FontAttribute EndDiscountFontAtt { get; set; }

    [JsonProperty("cisloKarty")]
    public string CreditCardNo { get; set; }

    [JsonProperty("odberatel")]
    public CustomerData CustomerData { get; set; }

    [JsonProperty("eetData")]
    public EETData EETData { get; set; }

    [JsonProperty("eKasaData")]
    public EKasaData EKasaData { get; set; }

    [JsonProperty("payData")]
    public PayData PayData { get; set; }

    [JsonProperty("scaleData")]
    public ScaleData ScaleData { get; set; }

    /// <summary>
    /// Whether the sender wants answers back.
    /// </summary>
    [JsonProperty("odpovedat"), DefaultValue(true)]
    public bool ReturnAnswer { get; set; } = true;

    [JsonIgnore]
    public AnswerCollection ReturnedAnswerCollection { get; set; } = new AnswerCollection();

    [JsonIgnore]
    public int NewBillNo { get; set; }

    [JsonIgnore]
    public DateTime NewBillSaleDate { get; set; }

    [JsonIgnore]
    public string OriginalXml { get; set; }

    /// <summary>
    /// The file the bill was read from (file exchange folder), else null.
    /// </summary>
    [JsonIgnore]
    public FileInfo FileInfo { get; set; }

    /// <summary>
    /// A Normal item counts when its price is non-zero, and Price wins over UnitPrice. For example,
    /// Price null with UnitPrice 2.5 counts, while both null gives 0 and does not.
    /// </summary>
    [JsonIgnore]
    public bool ExistPriceOnBill => BillItems.Any(x => x != null && x.ItemType == ItemType.Normal && (x.Price ?? x.UnitPrice ?? 0) != 0);

    /// <summary>
    /// The total's currency is tried first, then each payment's symbol in list order, and the first
    /// non-empty one wins. When TotalInfo is null its slot is null and is passed over by the same
    /// filter.
    /// </summary>
    [JsonIgnore]
    public string PrimaryCurrencySymbol => new[] { TotalInfo?.Currency }.Concat(Payments.Select(x => x.CurrencySymbol)).FirstOrDefault(x => !string.IsNullOrEmpty(x));

    /// <summary>
    /// Json.NET calls this after filling the object. That happens in BillFromJSON and also in the
    /// ToObject step of BillFromXml, so both paths lose null commands.
    /// </summary>
    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
        // CommandConverter reads unknown commands as null.
        Commands.RemoveAll(x => x == null);
    }

    #region commands

    /// <summary>
    /// Built once per process from the enum's public static fields (its members). A member carrying
    /// several CommandAttributes yields several idents. When two members share an ident, the first
    /// one found keeps it.
    /// </summary>
    private static readonly Dictionary<string, Command> commandIdents = typeof(Command).GetFields(BindingFlags.Public | BindingFlags.Static)
        .SelectMany(f => f.GetCustomAttributes<CommandAttribute>().Select(a => new { a.Ident, Command = (Command)f.GetValue(null) }))
        .GroupBy(x => x.Ident).ToDictionary(g => g.Key, g => g.First().Command);

    /// <summary>
    /// The text ident of the command (its CommandAttribute), or null when it has none.
    /// </summary>
    public static string GetCmdTextIdent(Command command)
    {
        // An undefined enum value prints as a number, so GetField finds no field and the result is
        // null. A member with several idents returns its first.
        return typeof(Command).GetField(command.ToString())?.GetCustomAttributes<CommandAttribute>().FirstOrDefault()?.Ident;
    }

    /// <summary>
    /// The commands whose idents occur as words in the text, in order of appearance, e.g.
    /// "VKLAD_HOTOVOSTI;10" or "Command=INTERVALOVA_UZAVIERKA;Detail=True".
    /// </summary>
    public static Command[] GetCommands(string text)
    {
        if (string.IsNullOrEmpty(text))
            return new Command[0];
        // \w+ splits on anything but letters, digits and underscore. "VKLAD_HOTOVOSTI;10" yields
        // "VKLAD_HOTOVOSTI" and "10", and only the first is a known ident. Distinct keeps the
        // first occurrence of a repeated command.
        return Regex.Matches(text, @"\w+").Cast<Match>()
            .Where(m => commandIdents.ContainsKey(m.Value)).Select(m => commandIdents[m.Value]).Distinct().ToArray();
    }

    #endregion

    #region XML and JSON

    /// <summary>
    /// A new serializer on every access, so BillFromXml can change its DefaultValueHandling without
    /// touching the shared settings.
    /// </summary>
    private static JsonSerializer Serializer => JsonSerializer.Create(BillJsonSetting.Settings);

    /// <summary>
    /// JSON properties written in XML in their own forms instead of the generic tree.
    /// </summary>
    private static readonly string[] xmlOwnForms = { "platidla", "halcelkom", "povely", "odberatel", "eetData", "eKasaData", "payData", "scaleData" };

    public static string BillToJson(Bill bill)
    {
        return JsonConvert.SerializeObject(bill, BillJsonSetting.Settings);
    }

    public static Bill BillFromJSON(string json)
    {
        return JsonConvert.DeserializeObject<Bill>(json, BillJsonSetting.Settings);
    }

    public string BillToXml()
    {
        // Uses the same serializer as BillToJson, so element names are the JSON names and
        // JsonIgnore properties never reach the XML.
        var json = JObject.FromObject(this, Serializer);
        // Without this removal, the generic tree would write these properties a second time next
        // to their own forms.
        foreach (var name in xmlOwnForms)
            json.Remove(name);
        var root = ToXml("uctenka", json);
        // DataToXml yields null for each missing part, and XContainer.Add skips null content.
        root.Add(DataToXml(CustomerData, EETData, EKasaData, PayData, ScaleData));
        // RoundingTotal is written first, inside "platidla" with its own tag. A payment whose
        // medium has no XmlTag is left out of the XML entirely.
        var payments = new[] { RoundingTotal }.Concat(Payments).Where(x => x != null && GetXmlTag(x.MediumOfPayment) != null).ToList();
        if (payments.Count > 0)
            root.Add(new XElement("platidla", payments.Select(x => new XElement(GetXmlTag(x.MediumOfPayment), x.PaymentValue,
                Attr("text", x.Text), Attr("mena", x.CurrencySymbol), Attr("fontAtt", x.FontAtt > 0 ? (int?)x.FontAtt : null), Attr("poradie", x.OrderNo != 0 ? (int?)x.OrderNo : null)))));
        if (Commands.Count > 0)
            root.Add(new XElement("povely", Commands.Where(x => x != null).Select(x => new XElement("povel",
                new XElement("prikaz", x.CommandText ?? GetCmdTextIdent(x.Command)), new XElement("predPredajom", x.BeforeSale),
                new XElement("poradie", x.Order), new XElement("odpovedat", x.Answer), x.TaskId == null ? null : new XElement("taskid", x.TaskId),
                DataToXml(null, x.EETData, x.EKasaData, x.PayData, x.ScaleData)))));
        return root.ToString();
    }

    /// <summary>
    /// Reads a bill from XML; fileFullName, when given, is the file it came from.
    /// </summary>
    public static Bill BillFromXml(string xml, string fileFullName = null)
    {
        // XDocument.Parse throws on malformed XML.
        var root = XDocument.Parse(xml).Root;
        // A value the XML holds is read even when it equals its DefaultValue (an item's dpt 1).
        var serializer = Serializer;
        serializer.DefaultValueHandling = DefaultValueHandling.Include;
        // A root without child elements makes FromXml return a value or null rather than a
        // JObject. The empty JObject then gives a bill with default values.
        var bill = ((FromXml(root, typeof(Bill), xmlOwnForms) as JObject) ?? new JObject()).ToObject<Bill>(serializer);
        bill.OriginalXml = xml;
        bill.FileInfo = fileFullName == null ? null : new FileInfo(fileFullName);
        // The own forms skipped above are read here by their Get methods. An absent element leaves
        // the property null.
        bill.CustomerData = Read(root, "odberatel", CustomerData.Get);
        bill.EETData = Read(root, "EETData", EETData.Get);
        bill.EKasaData = Read(root, "EKasaData", EKasaData.Get);
        bill.PayData = Read(root, "payData", PayData.Get);
        bill.ScaleData = Read(root, "scaleData", ScaleData.Get);
        foreach (var e in root.Elements("platidla").Elements())
        {
            // Casting to the nullable type makes FirstOrDefault return null for an unknown tag
            // instead of the enum's default value. Tags are compared by local name only.
            var medium = Enum.GetValues(typeof(MediumOfPayment)).Cast<MediumOfPayment?>().FirstOrDefault(x => GetXmlTag(x.Value) == e.Name.LocalName);
            if (medium == null)
                continue;
            var payment = new Payment
            {
                MediumOfPayment = medium.Value, PaymentValue = (decimal)e, Text = (string)e.Attribute("text"), CurrencySymbol = (string)e.Attribute("mena"),
                FontAtt = (int?)e.Attribute("fontAtt"), OrderNo = (int?)e.Attribute("poradie") ?? 0
            };
            // A second rounding element replaces the first.
            if (medium == MediumOfPayment.Rounding)
                bill.RoundingTotal = payment;
            else
                bill.Payments.Add(payment);
        }
        foreach (var e in root.Elements("povely").Elements("povel"))
        {
            // Missing child elements default to false or 0. Each command remembers the file the
            // bill came from.
            var cmd = new CommandDef
            {
                commandFile = bill.FileInfo, CommandText = (string)e.Element("prikaz"), BeforeSale = (bool?)e.Element("predPredajom") ?? false, Order = (int?)e.Element("poradie") ?? 0,
                Answer = (bool?)e.Element("odpovedat") ?? false, TaskId = (string)e.Element("taskid"), EETData = Read(e, "EETData", EETData.Get),
                EKasaData = Read(e, "EKasaData", EKasaData.Get), PayData = Read(e, "payData", PayData.Get), ScaleData = Read(e, "scaleData", ScaleData.Get)
            };
            // JSON does this in CommandDef.OnDeserializedMethod.
            cmd.ReadCommandValue(cmd.CommandText);
            bill.Commands.Add(cmd);
        }
        return bill;
    }

    /// <summary>
    /// A command or bill file of the file exchange folder (windows-1250), or null when it is missing.
    /// </summary>
    public static Bill BillFromFile(string fileFullName)
    {
        // A missing file gives null instead of throwing.
        return File.Exists(fileFullName) ? BillFromXml(File.ReadAllText(fileFullName, Encoding.GetEncoding(1250)), fileFullName) : null;
    }

    /// <summary>
    /// The number and date of the new document, put before each answer; null before printing.
    /// </summary>
    public static XElement GetBillDocNumberAndInfoElement(Bill bill)
    {
        // A non-positive NewBillNo means the document has not been printed yet.
        if (bill == null || bill.NewBillNo <= 0)
            return null;
        // The date is written without fractions or offset, e.g. 2024-03-05T14:07:00.
        return new XElement("doklad", new XAttribute("cislo", bill.NewBillNo), new XAttribute("datum", bill.NewBillSaleDate.ToString("yyyy-MM-ddTHH:mm:ss")),
            Attr("guid", bill.Guid), Attr("nazov", bill.DocumentName));
    }

    /// <summary>
    /// A null value yields a null attribute, which XElement ignores, so the attribute is simply
    /// omitted.
    /// </summary>
    private static XAttribute Attr(string name, object value) => value == null ? null : new XAttribute(name, value);

    /// <summary>
    /// Null when the member has no XmlTagAttribute or the value is undefined; BillToXml and
    /// BillFromXml treat such media as having no XML form.
    /// </summary>
    private static string GetXmlTag(MediumOfPayment medium) =>
        typeof(MediumOfPayment).GetField(medium.ToString())?.GetCustomAttributes<XmlTagAttribute>().FirstOrDefault()?.XmlTag;

    private static T Read<T>(XElement parent, string name, Func<XElement, T> get) where T : class
    {
        var e = parent.Element(name);
        return e == null ? null : get(e);
    }

    /// <summary>
    /// Always five entries, null where a part is missing. Commands pass null for the customer
    /// because they carry none.
    /// </summary>
    private static IEnumerable<XElement> DataToXml(CustomerData customer, EETData eet, EKasaData eKasa, PayData pay, ScaleData scale)
    {
        return new[] { customer == null ? null : CustomerData.Get(customer), eet == null ? null : EETData.Get(eet),
            eKasa == null ? null : EKasaData.Get(eKasa), pay == null ? null : PayData.Get(pay), scale == null ? null : ScaleData.Get(scale) };
    }

    private static XElement ToXml(string name, JToken token)
    {
        // Each property becomes a child element. An array property repeats its element once per
        // entry with no wrapping element, so two items give two "polozky" siblings. A JSON null
        // gives an empty element.
        return token is JObject o
            ? new XElement(name, o.Properties().SelectMany(p => p.Value is JArray a ? a.Select(x => ToXml(p.Name, x)) : new[] { ToXml(p.Name, p.Value) }))
            : new XElement(name, (token as JValue)?.Value);
    }

    /// <summary>
    /// Builds the JSON tree of type t from its XML form, with the types the JSON contract needs
    /// (lists, font numbers); skip names the properties read in their own forms.
    /// </summary>
    private static JToken FromXml(XElement e, Type t, string[] skip = null)
    {
        // Font attributes travel as integers. Empty text gives null, and other text goes through
        // int.Parse, which throws on a non-integer.
        if (t == typeof(FontAttribute))
            return e.Value.Length == 0 ? null : new JValue(int.Parse(e.Value));
        var resolver = BillJsonSetting.Settings.ContractResolver;
        // Only an element with children is read as an object. A leaf element for an object-typed
        // property falls through to the value case below.
        if (resolver.ResolveContract(t) is JsonObjectContract contract && e.HasElements)
        {
            var o = new JObject();
            // Grouping by name collects repeated sibling elements so that a list property gets all
            // of them.
            foreach (var g in e.Elements().GroupBy(x => x.Name.LocalName))
            {
                // GetClosestMatchProperty tries the exact name first, then a case-insensitive
                // match.
                var p = contract.Properties.GetClosestMatchProperty(g.Key);
                if (p == null || p.Ignored || skip?.Contains(p.PropertyName) == true)
                    continue;
                // A list property takes every element of the group, each converted to the item
                // type. Any other property takes only the first element, and later duplicates are
                // dropped.
                o[p.PropertyName] = resolver.ResolveContract(p.PropertyType) is JsonArrayContract list
                    ? new JArray(g.Select(x => FromXml(x, list.CollectionItemType)))
                    : FromXml(g.First(), p.PropertyType);
            }
            return o;
        }
        // "<x/>" gives null while "<x></x>" gives an empty string. The string is converted to the
        // property's type later by ToObject.
        return e.IsEmpty ? null : new JValue(e.Value);
    }

    #endregion

    #region text form

    /// <summary>
    /// The bill as printable lines (non-fiscal printing): banner, items, total, discounts,
    /// rounding and payments, date, footer and bar code.
    /// </summary>
    public List<TextItem> ToStringList(IBillFormatSettings settings)
    {
        var lines = new List<TextItem>();
        if (!string.IsNullOrEmpty(settings.AdditionalNonFiscalBanner))
            AddText(lines, settings.AdditionalNonFiscalBanner, null, settings);
        foreach (var line in BannerLines)
            AddText(lines, line.Text, line.TextFontAtt, settings, line.SuppressStringSplit);
        lines.AddRange(ToStringList(BillItems, settings, null));
        // A TotalInfo on the settings overrides the bill's own.
        var total = settings.TotalInfo ?? TotalInfo;
        // Skipped when a TotalSumar item exists, since that item already printed the total at its
        // own place among the items.
        if (total != null && total.PrintTotal && !BillItems.Any(x => x?.ItemType == ItemType.TotalSumar))
            AddTotal(lines, total, null, settings);
        if (settings.SendDiscount)
            foreach (var discount in DiscountBill.Where(x => (x.discountCash ?? 0) != 0))
                AddLine(lines, discount.text ?? settings.DiscountItemText, Price(-discount.discountCash.Value), EndDiscountFontAtt, settings);
        // Rounding comes before the payments. AddPayments drops null, zero-valued and None
        // entries, so a missing RoundingTotal adds nothing.
        AddPayments(lines, new[] { RoundingTotal }.Concat(Payments), settings);
        if (DateInfo != null && DateInfo.PrintDate)
            AddLine(lines, DateInfo.Text, DateTime.Now.ToString("dd.MM.yyyy HH:mm"), DateInfo.Font, settings);
        foreach (var line in FooterLines)
            AddText(lines, line.Text, line.TextFontAtt, settings, line.SuppressStringSplit);
        // EET receipt codes: FIK and BKP once registered, else BKP and PKP (sale without a FIK).
        if (EETData != null && !string.IsNullOrEmpty(EETData.FIK ?? EETData.PKP))
        {
            AddText(lines, "BKP:\n" + EETData.BKP, EETData.Font, settings);
            AddText(lines, string.IsNullOrEmpty(EETData.FIK) ? "PKP:\n" + EETData.PKP : "FIK:\n" + EETData.FIK, EETData.Font, settings);
        }
        // The line's text is the code itself, and the attached BarCode tells the printer to render
        // it as a bar code.
        if (BarCode != null && !string.IsNullOrEmpty(BarCode.Code))
            lines.Add(new TextItem(BarCode.Code, null) { BarCode = BarCode });
        if (!string.IsNullOrEmpty(settings.AdditionalNonFiscalFooter))
            AddText(lines, settings.AdditionalNonFiscalFooter, null, settings);
        return lines;
    }

    /// <summary>
    /// Printable lines of the items (a TotalSumar item prints settings.TotalInfo), then of the
    /// payments when given.
    /// </summary>
    public static List<TextItem> ToStringList(List<BillItem> items, IBillFormatSettings settings, List<Payment> payments = null)
    {
        var lines = new List<TextItem>();
        foreach (var item in items.Where(x => x != null))
        {
            // Computed per item because each item's font can change the line width.
            var length = LineLength(settings, item.FontAtt);
            switch (item.ItemType)
            {
                case ItemType.Logo:
                    break;
                case ItemType.TotalSumar:
                    // Prints only when settings.TotalInfo is set; the bill's own TotalInfo is not
                    // used here.
                    if (settings.TotalInfo != null)
                        AddTotal(lines, settings.TotalInfo, item, settings);
                    break;
                case ItemType.SeparatorItem:
                    lines.Add(new TextItem(Separator(item.SeparatorChar, item.Name, length), item.FontAtt));
                    break;
                case ItemType.Normal:
                    var name = item.Name ?? "";
                    if (settings.PrintCode && !string.IsNullOrEmpty(item.Code))
                    {
                        if (settings.PrintCodeAlone)
                            AddText(lines, item.Code, item.CodeFontAtt, settings);
                        else
                            name = $"{item.Code}, {name}";
                    }
                    // A missing quantity counts as one piece.
                    var quantity = item.Quantity ?? 1;
                    // Price is after the discount: printed with the discount line, the item shows the price before it.
                    var discount = settings.SendDiscount && (item.DiscountItem?.discountCash ?? 0) != 0 ? item.DiscountItem.discountCash.Value * quantity : 0;
                    // Without Price, UnitPrice times quantity is taken as the discounted total as
                    // well.
                    var price = Price((item.Price ?? (item.UnitPrice ?? 0) * quantity) + discount);
                    if (quantity == 1)
                        AddLine(lines, name, price, item.FontAtt, settings);
                    else
                    {
                        AddText(lines, name, item.FontAtt, settings);
                        // Example: quantity 2.5, UnitText "kg", UnitPrice 4 gives "  2.5 kg x
                        // 4.00", using the current culture's decimal separator. An empty UnitText
                        // is trimmed away.
                        AddLine(lines, $"  {quantity:0.###} {item.UnitText}".TrimEnd() + $" x {Price(item.UnitPrice ?? 0)}", price, item.FontAtt, settings);
                    }
                    if (discount != 0)
                    {
                        // The item's own discount text is used only when it has one and
                        // SendDiscountAsText is off.
                        var text = settings.SendDiscountAsText || string.IsNullOrEmpty(item.DiscountItem.text) ? settings.DiscountItemText : item.DiscountItem.text;
                        if (settings.DiscountShowPercentage && item.DiscountItem.discount.HasValue)
                            text += $" {item.DiscountItem.discount:0.00}%";
                        AddLine(lines, text, Price(-discount), item.DiscountItemFontAtt, settings);
                    }
                    if (!string.IsNullOrEmpty(item.TextUnderItem))
                        AddText(lines, item.TextUnderItem, item.TextUnderItemFontAtt, settings);
                    if (item.BarCode != null && !string.IsNullOrEmpty(item.BarCode.Code))
                        lines.Add(new TextItem(item.BarCode.Code, null) { BarCode = item.BarCode });
                    // The trailing separator carries no name and no font, so it uses the
                    // default-font width.
                    if (item.SeparateItemFromNextItem)
                        lines.Add(new TextItem(Separator(item.SeparatorChar, null, length), null));
                    break;
                default:
                    var left = item.Name ?? "";
                    // Centres within the line: length 40 and a 5-character name pad to 22, giving
                    // 17 leading spaces.
                    if (item.NameCenter)
                        left = left.PadLeft((length + left.Length) / 2);
                    if (string.IsNullOrEmpty(item.NameRight))
                        AddText(lines, left, item.FontAtt, settings);
                    else if (left.Contains("{0"))
                        AddText(lines, string.Format(left, item.NameRight), item.FontAtt, settings); // a caption that places its value ("TID: {0}")
                    else
                        AddLine(lines, left, item.NameRight, item.FontAtt, settings);
                    if (!string.IsNullOrEmpty(item.TextUnderItem))
                        AddText(lines, item.TextUnderItem, item.TextUnderItemFontAtt, settings);
                    break;
            }
        }
        if (payments != null)
            AddPayments(lines, payments, settings);
        return lines;
    }

    /// <summary>
    /// Always two decimals, with the current culture's separator.
    /// </summary>
    private static string Price(decimal value) => value.ToString("0.00");

    private static int LineLength(IBillFormatSettings settings, FontAttribute fontAtt)
    {
        // A non-positive length from the settings falls back to 40.
        var length = settings.GetLineLength(fontAtt);
        return length > 0 ? length : DefaultBillFormatSettings.DefaultLineLength;
    }

    private static string Separator(string separatorChar, string name, int length)
    {
        // The repeat is cut to the exact length, so a multi-character separator also fits: "=-"
        // with length 5 gives "=-=-=".
        var separator = string.Concat(Enumerable.Repeat(string.IsNullOrEmpty(separatorChar) ? "-" : separatorChar, length)).Substring(0, length);
        // A name that cannot fit with a space on each side is returned alone, with no separator
        // around it.
        if (string.IsNullOrEmpty(name) || name.Length + 2 > length)
            return string.IsNullOrEmpty(name) ? separator : name;
        // Length 40 and name "DPH" give start 17: 17 separator characters, then " DPH ", then the
        // remaining 18, for 40 in total.
        var start = (length - name.Length - 2) / 2;
        return separator.Substring(0, start) + " " + name + " " + separator.Substring(start + name.Length + 2);
    }

    /// <summary>
    /// Adds the text as lines (one per line break); null adds nothing, "" a blank line.
    /// </summary>
    private static void AddText(List<TextItem> lines, string text, FontAttribute fontAtt, IBillFormatSettings settings, bool suppressSplit = false)
    {
        if (text == null)
            return;
        // Every break form (CRLF, CR, LF) ends a line. With suppressSplit the text stays one item
        // and is marked so it is not split again.
        foreach (var line in suppressSplit ? new[] { text } : text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
            lines.Add(new TextItem(line, fontAtt) { SuppressStringSplit = suppressSplit });
    }

    /// <summary>
    /// Left text and right-aligned value on one line, or on two when they do not fit.
    /// </summary>
    private static void AddLine(List<TextItem> lines, string left, string right, FontAttribute fontAtt, IBillFormatSettings settings)
    {
        // right must not be null. Only left is defaulted.
        left = left ?? "";
        var length = LineLength(settings, fontAtt);
        // Length 40 with a 30-character left and a 10-character right needs 41, so left goes on
        // its own line and the value follows alone, right-aligned.
        if (left.Length + right.Length + 1 > length)
        {
            AddText(lines, left, fontAtt, settings);
            left = "";
        }
        // Padding to length minus right's length right-aligns the value: "Cash" with "12.00 EUR"
        // at length 40 pads to 31. Math.Max keeps left whole when right alone is wider than the
        // line.
        lines.Add(new TextItem(left.PadRight(Math.Max(length - right.Length, left.Length)) + right, fontAtt));
    }

    private static void AddTotal(List<TextItem> lines, TotalDesc total, BillItem item, IBillFormatSettings settings)
    {
        // Nothing prints without a Total. A TotalSumar item's name and font replace the
        // TotalDesc's, and TrimEnd drops the space left by a missing currency.
        if (total.Total.HasValue)
            AddLine(lines, item?.Name ?? total.Text, $"{Price(total.Total.Value)} {total.Currency}".TrimEnd(), item?.FontAtt ?? total.Font, settings);
    }

    private static void AddPayments(List<TextItem> lines, IEnumerable<Payment> payments, IBillFormatSettings settings)
    {
        // Without its own text, a payment is labelled with the medium's resource description.
        foreach (var payment in payments.Where(x => x != null && x.PaymentValue != 0 && x.MediumOfPayment != MediumOfPayment.None))
            AddLine(lines, payment.Text ?? Galviren.Models.LocalResourceManager.GetEnumDescription(payment.MediumOfPayment),
                $"{Price(payment.PaymentValue)} {payment.CurrencySymbol}".TrimEnd(), payment.FontAtt, settings);
    }

    #endregion

    /// <summary>
    /// Zlava na polozku alebo na doklad: percento (discount), suma (discountCash), text a DPH.
    /// </summary>
    public class Discount
    {
        [JsonProperty("text")]
        public string text;

        /// <summary>
        /// Percentage.
        /// </summary>
        [JsonProperty("zlava")]
        public decimal? discount;

        /// <summary>
        /// Amount: per unit on an item, for the whole bill in DiscountBill.
        /// </summary>
        [JsonProperty("zlavaSuma")]
        public decimal? discountCash;

        [JsonProperty("dph")]
        public Dph dph;

        [JsonProperty("typPolozky"), DefaultValue(SaleItemTask.Normal)]
        public SaleItemTask specificationSale;

        /// <summary>
        /// Price total the drivers sum up for a bill discount.
        /// </summary>
        [JsonIgnore]
        public decimal Total;

        public Discount()
        {
        }

        public Discount(string text, decimal? discount, decimal? discountCash, Dph dph, SaleItemTask specificationSale)
        {
            this.text = text;
            this.discount = discount;
            this.discountCash = discountCash;
            this.dph = dph;
            this.specificationSale = specificationSale;
        }
    }

    /// <summary>
    /// Platidlo: suma zaplatena danym platidlom.
    /// </summary>
    public class Payment
    {
        [JsonProperty("suma")]
        public decimal PaymentValue { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("platidlo")]
        public MediumOfPayment MediumOfPayment { get; set; }

        [JsonProperty("mena")]
        public string CurrencySymbol { get; set; }

        [JsonProperty("fontAtt")]
        public FontAttribute FontAtt { get; set; }

        /// <summary>
        /// 0 means no order; the XML form omits poradie in that case.
        /// </summary>
        [JsonProperty("poradie")]
        public int OrderNo { get; set; }
    }

    /// <summary>
    /// What a device gives ToStringList: line lengths and how codes and discounts are printed.
    /// </summary>
    public interface IBillFormatSettings
    {
        /// <summary>
        /// Settable because it overrides the bill's TotalInfo and is the only total source for a
        /// TotalSumar item.
        /// </summary>
        TotalDesc TotalInfo { get; set; }
        /// <summary>
        /// A non-positive result is replaced by DefaultLineLength in LineLength.
        /// </summary>
        int GetLineLength(FontAttribute fa);
        bool SendDiscount { get; }
        bool SendDiscountAsText { get; }
        string DiscountItemText { get; }
        bool DiscountShowPercentage { get; }
        bool PrintCode { get; }
        bool PrintCodeAlone { get; }
        string AdditionalNonFiscalBanner { get; }
        string AdditionalNonFiscalFooter { get; }
    }

    public class DefaultBillFormatSettings : IBillFormatSettings
    {
        /// <summary>
        /// Also the fallback for any non-positive line length.
        /// </summary>
        internal const int DefaultLineLength = 40;

        public DefaultBillFormatSettings(TotalDesc totalInfo = null)
        {
            TotalInfo = totalInfo;
        }

        public TotalDesc TotalInfo { get; set; }
        public int NormalLineLength { get; set; } = DefaultLineLength;
        public int AltLineLength { get; set; } = DefaultLineLength;
        public bool DisableFormating { get; set; }
        public bool SendDiscount { get; set; }
        public bool SendDiscountAsText { get; set; }
        public string DiscountItemText { get; set; }
        public bool DiscountShowPercentage { get; set; }
        public bool PrintCode { get; set; }
        public bool PrintCodeAlone { get; set; }
        public string AdditionalNonFiscalBanner { get; set; }
        public string AdditionalNonFiscalFooter { get; set; }

        public int GetLineLength(FontAttribute fa) => FontAttribute.GetLineLength(fa, NormalLineLength, AltLineLength, DisableFormating);
    }
}
