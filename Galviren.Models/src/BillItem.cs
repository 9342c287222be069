/*
 * Holds one line of a bill (name, code, prices, quantity, VAT data, discount, links to other
 * documents and print formatting) and maps it to JSON under the short names given in the
 * JsonProperty attributes. The state lives in private backing fields behind pass-through
 * properties. Only the four font-attribute properties add logic: each creates a default
 * FontAttribute when first read. The decimal counts for price and quantity, the basic unit price
 * and the deduct flag are JsonIgnore, so they do not survive a JSON round trip.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using Tools.Xml;
using Tools;
using Galviren.Models;
using Tools.ConvertObjects;

namespace Galviren
{
    public class BillItem
    {
        private bool returnableContainer;
        private string code;
        private string name;
        private decimal? price;
        private decimal? quantity;
        private int amountDecimalsPrice;
        private int amountDecimalsQuantity;
        private string unitText;
        private int? plu;
        private decimal? unitPrice;
        private decimal? unitBasicPrice;
        private SaleItemTask specificationSale;
        private string currency;
        private Bill.Discount discountItem;
        private FontAttribute codeFontAtt;
        private FontAttribute textUnderItemFontAtt;
        private FontAttribute fontAtt;
        private FontAttribute discountItemFontAtt;
        private string couponNo;
        private string documentLink;
        private string canceledLink;
        private CustomerIDType vatLinkType;
        private string vatLink;
        private VATExcludeType vatExcludeReason;
        private string image;
        private string guid;
        /// <summary>
        /// A new item reports Dpt as -1 until a value is assigned.
        /// </summary>
        private int dpt = -1;
        /// <summary>
        /// Starts as a non-null Dph, so a new item has one without setup; the full constructor
        /// replaces it with its dph argument as given.
        /// </summary>
        private Dph dph = new Dph(default(decimal?), null);
        /// <summary>
        /// Starts as an empty string rather than null, so a parameterless-constructed item gives ""
        /// for TextUnderItem.
        /// </summary>
        private string textUnderItem = "";

        public BillItem()
        {
        }

        /// <summary>
        /// Copies the arguments into the item. PLU, ItemType, ReturnableContainer, the layout
        /// flags, font attributes, barcode, image and guid are not parameters, so they keep their
        /// initial values. Writing through a property or straight to a field makes no difference
        /// here, because each setter used only stores the value.
        /// </summary>
        public BillItem(string name, decimal price, decimal unitBasicPrice, decimal quantity,
            Dph dph, string unitText, decimal unitPrice, string currency,
            int amountDecimalsPrice, int amountDecimalsQuantity,
            SaleItemTask specifySale, string code, Bill.Discount discountItem, string textUnderItem, string couponNo,
            string documentLink, string canceledLink, VATExcludeType vatExcludeReason,
            CustomerIDType vatLinkType, string vatLink)
        {
            this.DiscountItem = discountItem;
            this.currency = currency;
            this.AmountDecimalsPrice = amountDecimalsPrice;
            this.AmountDecimalsQuantity = amountDecimalsQuantity;
            // A null dph argument replaces the non-null default from the field initializer.
            this.Dph = dph;
            this.Name = name;
            this.Price = price;
            this.UnitBasicPrice = unitBasicPrice;
            this.Quantity = quantity;
            this.unitPrice = unitPrice;
            this.UnitText = unitText;
            this.SpecificationSale = specifySale;
            this.Code = code;
            this.TextUnderItem = textUnderItem;
            this.couponNo = couponNo;
            this.canceledLink = canceledLink;
            this.documentLink = documentLink;
            this.vatExcludeReason = vatExcludeReason;
            this.VATLinkType = vatLinkType;
            this.VATLink = vatLink;
        }

        /// <summary>
        /// Defaults to ItemType.Normal for every new item, whichever constructor is used.
        /// </summary>
        [JsonProperty("typZaznamu")] 
        public ItemType ItemType { get; set; } = ItemType.Normal;

        [JsonProperty("vratnyObal"), DefaultValue(false)]
        public bool ReturnableContainer
        {
            get { return returnableContainer; }
            set { returnableContainer = value; }
        }

        [JsonProperty("kod"), DefaultValue(null)]
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        [JsonProperty("nazov"), DefaultValue(null)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

		[JsonProperty("oddelovac"), DefaultValue(null)]
        public string SeparatorChar { get; set; }

        [JsonProperty("naKoniecPredchPol"), DefaultValue(false)]
        public bool SeparateItemFromNextItem { get; set; }	

		[JsonProperty("nazovNaPravo"), DefaultValue(null)]
		public string NameRight { get; set; }

        [JsonProperty("polCena"), DefaultValue(null)]
        public decimal? Price
        {
            get { return price; }
            set { price = value; }
        }

        [JsonProperty("mnozstvo"), DefaultValue(null)]
        public decimal? Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        [JsonProperty("dpt"), DefaultValue(1)]
        public int Dpt 
        {
            get { return dpt; } 
            set { dpt = value; }
        }

        /// <summary>
        /// Not serialized, so after JSON deserialization both decimal counts are 0 until they are
        /// set again.
        /// </summary>
        [JsonIgnore]
        public int AmountDecimalsPrice
        {
            get { return amountDecimalsPrice; }
            set { amountDecimalsPrice = value; }
        }

        [JsonIgnore]
        public int AmountDecimalsQuantity
        {
            get { return amountDecimalsQuantity; }
            set { amountDecimalsQuantity = value; }
        }

        [JsonProperty("mernaJednotka"), DefaultValue(null)]
        public string UnitText
        {
            get { return unitText; }
            set { unitText = value; }
        }

        [JsonProperty("dph")]
        public Dph Dph
        {
            get { return dph; }
            set { dph = value; }
        }

        [JsonProperty("plu"), DefaultValue(null)]
        public int? PLU
        {
            get { return plu; }
            set { plu = value; }
        }

        [JsonProperty("jednCena"), DefaultValue(null)]
        public decimal? UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; }
        }

        /// <summary>
        /// Not serialized, so this is null after JSON deserialization and is filled only by the
        /// full constructor or the setter.
        /// </summary>
        [JsonIgnore]
        public decimal? UnitBasicPrice
        {
            get { return unitBasicPrice; }
            set { unitBasicPrice = value; }
        }

        [JsonProperty("typPolozky"), DefaultValue(SaleItemTask.Normal)]
        public SaleItemTask SpecificationSale
        {
            get { return specificationSale; }
            set { specificationSale = value; }
        }

        /// <summary>
        /// The field has no initializer, so an item built with the parameterless constructor has a
        /// null currency. The EUR in DefaultValue is read only by Json.NET and does not set the
        /// field for items created in code.
        /// </summary>
        [JsonProperty("mena"), DefaultValue("EUR")]
        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        [JsonProperty("zlavaPolozky")]
        public Bill.Discount DiscountItem
        {
            get
            {
                return discountItem;
            }
            set
            {
                discountItem = value;
            }
        }

        [JsonProperty("popis"), DefaultValue(null)]
        public string TextUnderItem
        {
            get
            {
                return textUnderItem;
            }
            set
            {
                textUnderItem = value;
            }
        }

        [JsonProperty("ciarovyKod"), DefaultValue(null)]
        public BarCode BarCode { get; set; }

        [JsonProperty("polCenaNF")]
        [DefaultValue(null)]
        public decimal? NonFiscalItemPrice { get; set; }

		[JsonProperty("centrovat")]
		[DefaultValue(false)]
		public bool NameCenter { get; set; }

        /// <summary>
        /// Joins name, code, right-hand name, the text under the item and the barcode's code with
        /// ", ". A missing barcode contributes an empty string, so no null reference is followed.
        /// </summary>
        public override string ToString()
        {
            return $"{ToolsLocal.Join(new List<string>{Name, Code, NameRight, TextUnderItem, BarCode != null? BarCode.Code : ""}, ", ")}";
        }

		/// <summary>
		/// On first read the getter creates a default FontAttribute and keeps it. It therefore
		/// never returns null, and a caller can change the returned object in place. Assigning null
		/// makes the next read create a fresh one. Serialization also reads through the getter, so
		/// this property is written as an object even when it was never set.
		/// </summary>
		[JsonProperty("fontAttKod"), DefaultValue(null)]
		public FontAttribute CodeFontAtt
		{
			get
			{
				if (codeFontAtt == null)
				{
					codeFontAtt = new FontAttribute();
				}
				return codeFontAtt;
			}
			set
			{
				codeFontAtt = value;
			}
		}

		/// <summary>
		/// Same lazy creation as CodeFontAtt: a read never yields null, and the created instance is
		/// kept for later reads.
		/// </summary>
		[JsonProperty("fontAttPopis"), DefaultValue(null)]
		public FontAttribute TextUnderItemFontAtt
		{
			get
			{
				if (textUnderItemFontAtt == null)
				{
					textUnderItemFontAtt = new FontAttribute();
				}
				return textUnderItemFontAtt;
			}
			set
			{
				textUnderItemFontAtt = value;
			}
		}

		/// <summary>
		/// Same lazy creation as CodeFontAtt, applied to the font of the item line itself.
		/// </summary>
		[JsonProperty("fontAtt"), DefaultValue(null)]
		public FontAttribute FontAtt
		{
			get
			{
				if (fontAtt == null)
				{
					fontAtt = new FontAttribute();
				}
				return fontAtt;
			}
			set
			{
				fontAtt = value;
			}
		}

		/// <summary>
		/// Same lazy creation as CodeFontAtt, applied to the font of the item's discount line.
		/// </summary>
		[JsonProperty("fontAttZlava"), DefaultValue(null)]
		public FontAttribute DiscountItemFontAtt
		{
			get
			{
				if (discountItemFontAtt == null)
				{
					discountItemFontAtt = new FontAttribute();
				}
				return discountItemFontAtt;
			}
			set
			{
				discountItemFontAtt = value;
			}
		}

        /// <summary>
        /// The class sets no relation between the discount, surcharge, deduct and coupon flags;
        /// each is stored on its own.
        /// </summary>
        [JsonProperty("zlavovaPolozka")]
        [DefaultValue(false)]
        public bool ItemIsDiscount { get; set; }

        [JsonProperty("prirazkovaPolozka")]
        [DefaultValue(false)]
        public bool ItemIsSurcharge { get; set; }

        /// <summary>
        /// JsonIgnore, so this flag is false after JSON deserialization whatever it was before
        /// serializing.
        /// </summary>
        [JsonIgnore]
        public bool ItemIsDeduct { get; set; }

        /// <summary>
        /// The backing field has no initializer, so it starts as null even though DefaultValue
        /// names an empty string.
        /// </summary>
        [JsonProperty("poukazCislo"), DefaultValue("")]
        public string CouponNo
        {
            get
            {
                return couponNo;
            }
            set
            {
                couponNo = value;
            }
        }

        [JsonProperty("poukazkaPolozka"), DefaultValue(false)]
        public bool ItemIsCoupon { get; set; }

        [JsonProperty("dokladVazb"), DefaultValue("")]
        public string DocumentLink
        {
            get
            {
                return documentLink;
            }
            set
            {
                documentLink = value;
            }
        }

        [JsonProperty("stornoVazb"), DefaultValue("")]
        public string CanceledLink
        {
            get
            {
                return canceledLink;
            }
            set
            {
                canceledLink = value;
            }
        }

        [JsonProperty("danTypZa"), DefaultValue(CustomerIDType.ICDPH)]
        public CustomerIDType VATLinkType
        {
            get
            {
                return vatLinkType;
            }
            set
            {
                vatLinkType = value;
            }
        }

        [JsonProperty("danZa"), DefaultValue("")]
        public string VATLink
        {
            get
            {
                return vatLink;
            }
            set
            {
                vatLink = value;
            }
        }

        [JsonProperty("typReg"), DefaultValue(0)]
        public VATExcludeType VATExcludeReason
        {
            get
            {
                return vatExcludeReason;
            }
            set
            {
                vatExcludeReason = value;
            }
        }
        [JsonProperty("obrazok"), DefaultValue(null)]
        public string Image
        {
            get { return image; }
            set { image = value; }
        }

        [JsonProperty("uprava"), DefaultValue(false)]
        public bool LastEdit { get; set; }

        [JsonProperty("guid"), DefaultValue(null)]
        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
    }
}
