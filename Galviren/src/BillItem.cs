using Newtonsoft.Json;
using Galviren.Classes;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// One sale or print line of a receipt. Price, ItemIsDeduct and the two decimal-count settings
    /// are JsonIgnore, so they are never sent in the JSON request.
    /// </summary>
    [ComVisible(false)]
    public class BillItem
    {
        bool returnableContainer;
        string code;
        string name;
        decimal? price;
        decimal? quantity;
        /// <summary>
        /// -1 is the default department; per the Dpt comment it selects the department for an open
        /// receipt.
        /// </summary>
        int dpt = -1;
        int amountDecimalsPrice;
        int amountDecimalsQuantity;
        string unitText;
        /// <summary>
        /// Dph starts as a fresh instance, so it is non-null unless a caller sets it to null.
        /// </summary>
        Dph dph = new Dph();
        int? plu;
        decimal? unitPrice;
        decimal? unitBasicPrice;
        SaleItemTask specificationSale;
        string currency;
        ItemType itemType = ItemType.Normal;
        Bill.Discount discountItem;
        /// <summary>
        /// Starts as an empty string, not null, so TextUnderItem is always present in ToString
        /// unless set to null.
        /// </summary>
        string textUnderItem = "";

        FontAttribute codeFontAtt;
        FontAttribute textUnderItemFontAtt;
        FontAttribute fontAtt;
        FontAttribute discountItemFontAtt;

        string couponNo;
        string documentLink;
        string canceledLink;

        CustomerIDType vatLinkType;
        string vatLink;
        VATExcludeType vatExcludeReason;

        public BillItem(string name, decimal price, decimal unitBasicPrice, decimal quantity, Dph dph, string unitText,
            decimal unitPrice, string currency, int amountDecimalsPrice, int amountDecimalsQuantity, SaleItemTask specifySale, string code,
            Bill.Discount discountItem, string textUnderItem, string couponNo, string documentLink,
            string canceledLink, VATExcludeType vatExcludeReason, CustomerIDType vatLinkType, string vatLink)
        {
            // Discount first; the order of these assignments has no effect because every setter
            // only stores its value.
            DiscountItem = discountItem;
            // Currency and unitPrice go straight to their fields; their setters are plain, so this
            // matches using the properties.
            this.currency = currency;
            AmountDecimalsPrice = amountDecimalsPrice;
            AmountDecimalsQuantity = amountDecimalsQuantity;
            Dph = dph;
            Name = name;
            Price = price;
            UnitBasicPrice = unitBasicPrice;
            Quantity = quantity;
            // UnitPrice, once given, is printed as sent instead of being computed.
            this.unitPrice = unitPrice;
            UnitText = unitText;
            SpecificationSale = specifySale;
            Code = code;
            TextUnderItem = textUnderItem;

            this.couponNo = couponNo;
            this.canceledLink = canceledLink;
            this.documentLink = documentLink;

            this.vatExcludeReason = vatExcludeReason;
            VATLinkType = vatLinkType;
            VATLink = vatLink;
        }
        /// <summary>
        /// Parameterless constructor for deserialization and object initializers; defaults are Dpt
        /// -1, ItemType.Normal and a new Dph.
        /// </summary>
        public BillItem() { }

        /// <summary>
        /// Typ predávanej položky
        /// </summary>
        [JsonProperty("typZaznamu")]
        public ItemType ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }

        /// <summary>
        /// Predávaná položka je vratný obal
        /// </summary>
        [JsonProperty("vratnyObal")]
        public bool ReturnableContainer
        {
            get { return returnableContainer; }
            set { returnableContainer = value; }
        }

        /// <summary>
        /// Kód predávanej položky
        /// </summary>
        [JsonProperty("kod")]
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Názov predávanej položky
        /// </summary>
        [JsonProperty("nazov")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Oddelovač jednotlivých častí položky
        /// </summary>
        [JsonProperty("oddelovac")]
        public string SeparatorChar { get; set; }

        /// <summary>
        /// Príznak, že predávaná položka je oddelovačom položiek
        /// </summary>
        [JsonProperty("naKoniecPredchPol")]
        public bool SeparateItemFromNextItem { get; set; }

        /// <summary>
        /// Text, ktorý bude pri položke vytlačený zarovnaný na pravú stranu
        /// </summary>
        [JsonProperty("nazovNaPravo")]
        public string NameRight { get; set; }

        /// <summary>
        /// Celková suma za predávanú položku
        /// </summary>
        [JsonIgnore]
        public decimal? Price
        {
            // Total for the line; JsonIgnore keeps it out of the request, so the printer gets
            // quantity and unit price instead.
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Požadované množstvo predávanej položky
        /// </summary>
        [JsonProperty("mnozstvo")]
        public decimal? Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        /// <summary>
        /// Oddelenie FP pre túto položku (-1 nastaví oddelenie pre otvorený bon - úrovne) 
        /// </summary>
        [JsonProperty("dpt")]
        public int Dpt
        {
            get { return dpt; }
            set { dpt = value; }
        }

        /// <summary>
        /// Maximalny početr desatinnych miest pre tlač sumy položky
        /// </summary>
        [JsonIgnore]
        public int AmountDecimalsPrice
        {
            get { return amountDecimalsPrice; }
            set { amountDecimalsPrice = value; }
        }

        /// <summary>
        /// Maximalny početr desatinnych miest pre tlač množstva položky
        /// </summary>
        [JsonIgnore]
        public int AmountDecimalsQuantity
        {
            get { return amountDecimalsQuantity; }
            set { amountDecimalsQuantity = value; }
        }


        /// <summary>
        /// Merná jednotka predávanej položky
        /// </summary>
        [JsonProperty("mernaJednotka")]
        public string UnitText
        {
            get { return unitText; }
            set { unitText = value; }
        }

        /// <summary>
        /// Sadzba DPH pre predávanú položku
        /// </summary>
        [JsonProperty("dph")]
        public Dph Dph
        {
            get { return dph; }
            set { dph = value; }
        }

        /// <summary>
        /// Príkaz GetPLUsection, ak je požiadavka napína s typom poukazu UcnoCoupon. 
        /// Ak sa táto vlastnosť nastaví protokol FSCom vytiahne z konfigurácie POSu kód DPH pre poukaz s daným PLU a táto sadzba je použitá bez ohľadu na vlastnosť Dph
        /// </summary>
        [JsonProperty("plu")]
        public int? PLU
        {
            // When set for a coupon, the VAT code comes from the POS configuration for this PLU
            // and the Dph property is ignored.
            get { return plu; }
            set { plu = value; }
        }

        /// <summary>
        /// Jednotková cena položky (ak je daný, tak sa neráta a tlačí sa tá čo sa poslala)
        /// </summary>
        [JsonProperty("jednCena")]
        public decimal? UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; }
        }

        /// <summary>
        /// Cena prepočítaná na základné jednotky merania. Napríklad pri whisky v fľašiach by sa vytlačil aj takýto prepočet, ako informácia pre zákazníka, koľko stojí napríklad 1 liter whisky:

        ///WHISKY JACK 0.7 l x 26.75
        ///1 l = 38.21 EUR
        /// </summary>
        [JsonIgnore]
        public decimal? UnitBasicPrice
        {
            // Price per base unit, e.g. 26.75 for a 0.7 l bottle gives 26.75 / 0.7 = 38.21 per
            // litre; JsonIgnore keeps it out of the request.
            get { return unitBasicPrice; }
            set { unitBasicPrice = value; }
        }

        /// <summary>
        /// Informácia POS, vynulovať FP counter, resp. zvýšiť o 1 pred a po vytlačení danej položky (pri Slovak Tronic používané vo výdajných riadkoch).
        /// </summary>
        [JsonProperty("typPolozky")]
        public SaleItemTask SpecificationSale
        {
            get { return specificationSale; }
            set { specificationSale = value; }
        }

        /// <summary>
        /// Mena pre tlač sumy položky
        /// </summary>
        [JsonProperty("mena")]
        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        /// <summary>
        /// Zľava tlačovanej položky
        /// </summary>
        [JsonProperty("zlavaPolozky")]
        public Bill.Discount DiscountItem
        {
            get { return discountItem; }
            set { discountItem = value; }
        }

        /// <summary>
        /// Popis predávanej položky
        /// </summary>
        [JsonProperty("popis")]
        public string TextUnderItem
        {
            get { return textUnderItem; }
            set { textUnderItem = value; }
        }

        /// <summary>
        /// Čiarový kód predávanej položky
        /// </summary>
        [JsonProperty("ciarovyKod")]
        public BarCode BarCode { get; set; }

        /// <summary>
        /// Cena nefiškálnej položky
        /// </summary>
        [JsonProperty("polCena")]
        public decimal? NonFiscalItemPrice { get; set; }

        /// <summary>
        /// Centrovat text názvu položky 
        /// </summary>
        [JsonProperty("centrovat")]
        public bool NameCenter { get; set; }

        public override string ToString()
        {
            // Joins the non-barcode texts and the barcode code; a null BarCode contributes an
            // empty string.
            return string.Format("{0}",
                GlobalGalviren.Join(new List<string> { Name, Code, NameRight, TextUnderItem, BarCode != null ? BarCode.Code : "" }, ", "));
        }


        /// <summary>
        /// Atribúty kódu položky
        /// </summary>
        [JsonProperty("fontAttKod")]
        public FontAttribute CodeFontAtt
        {
            get
            {
                // Same lazy default as the other font getters: reading creates and keeps an
                // attribute with value 0.
                if (codeFontAtt == null)
                { //default values
                    codeFontAtt = new FontAttribute();
                }
                return codeFontAtt;
            }
            set { codeFontAtt = value; }
        }

        /// <summary>
        /// Atribúty textu popisu
        /// </summary>
        [JsonProperty("fontAttPopis")]
        public FontAttribute TextUnderItemFontAtt
        {
            get
            {
                if (textUnderItemFontAtt == null)
                { //default values
                    textUnderItemFontAtt = new FontAttribute();
                }

                return textUnderItemFontAtt;
            }
            set { textUnderItemFontAtt = value; }
        }

        /// <summary>
        /// Atribúty položky v bloku
        /// </summary>
        [JsonProperty("fontAtt")]
        public FontAttribute FontAtt
        {
            get
            {
                // Reading FontAtt never yields null, so callers need no null check, but
                // serialization always emits it.
                if (fontAtt == null)
                { //default values
                    fontAtt = new FontAttribute();
                }
                return fontAtt;
            }
            set { fontAtt = value; }
        }

        /// <summary>
        /// Atribúty sumy položky / zľavy
        /// </summary>
        [JsonProperty("fontAttZlava")]
        public FontAttribute DiscountItemFontAtt
        {
            get
            {
                // Also applies to the item amount, not only to the discount text.
                if (discountItemFontAtt == null)
                { //default values
                    discountItemFontAtt = new FontAttribute();
                }
                return discountItemFontAtt;
            }
            set { discountItemFontAtt = value; }
        }

        /// <summary>
        /// Tato položka je zľavový riadok
        /// </summary>
        [JsonProperty("zlavovaPolozka")]
        public bool ItemIsDiscount { get; set; }

        /// <summary>
        /// Tato položka je prirážkový riadok
        /// </summary>
        [JsonProperty("prirazkovaPolozka")]
        public bool ItemIsSurcharge { get; set; }

        /// <summary>
        /// Tato položka je odpočet z celkovej výšky dokladu
        /// </summary>
        [JsonIgnore]
        public bool ItemIsDeduct { get; set; }

        /// <summary>
        /// Číslo poukazu
        /// </summary>
        [JsonProperty("poukazCislo")]
        public string CouponNo
        {
            // Used together with ItemIsCoupon; PLU may then decide the VAT code.
            get { return couponNo; }
            set { couponNo = value; }
        }

        /// <summary>
        /// Tato položka je poukaz
        /// </summary>
        [JsonProperty("poukazkaPolozka")]
        public bool ItemIsCoupon { get; set; }

        /// <summary>
        /// Odkaz na sumu reporte dokladu (tag &lt; Report type = "DOC" &gt; vo StarXml, alebo Dokument v zapise typu HSTR) 
        /// </summary>
        [JsonProperty("dokladVazb")]
        public string DocumentLink
        {
            get { return documentLink; }
            set { documentLink = value; }
        }

        /// <summary>
        /// Odkaz na doklad storna
        /// </summary>
        [JsonProperty("stornoVazb")]
        public string CanceledLink
        {
            get { return canceledLink; }
            set { canceledLink = value; }
        }

        /// <summary>
        /// Typ identifikácie v reporote
        /// </summary>
        [JsonProperty("danTypZa")]
        public CustomerIDType VATLinkType
        {
            get { return vatLinkType; }
            set { vatLinkType = value; }
        }

        /// <summary>
        /// DIČ zákazníka v reporote
        /// </summary>
        [JsonProperty("danZa")]
        public string VATLink
        {
            get { return vatLink; }
            set { vatLink = value; }
        }

        /// <summary>
        /// Dôvod vylúčenia z DPH
        /// </summary>
        [JsonProperty("typReg")]
        public VATExcludeType VATExcludeReason
        {
            get { return vatExcludeReason; }
            set { vatExcludeReason = value; }
        }
    }
}
