/*
 * Lists the payment media. Every member except None carries a localized description key and an
 * XmlTag attribute with a text tag and a number.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galviren.Classes;
using Tools;

namespace Galviren
{
	/// <summary>
	/// Members are declared out of numeric order: Rounding is 998 and None is 999, while the
	/// remaining media use 0 to 7, with 4 unused.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum MediumOfPayment
	{
		[LocalizedDescriptionAttribute("RoundingCash"), XmlTag("halcelkom", 1)]
		Rounding = 998,
		[LocalizedDescriptionAttribute("PaymentCash"), XmlTag("hotovost", 9999)]
		Cash = 0,
		[LocalizedDescriptionAttribute("PaymentCheque"), XmlTag("sek", 20)]
		Cheque = 1,

		[LocalizedDescriptionAttribute("PaymentBankCard"), XmlTag("kredit", 30)]
		CreditCard = 2,

		None = 999,

		[LocalizedDescriptionAttribute("PaymentEatTicket"), XmlTag("stravneListky", 10)]
		EatTicket = 3,

		[LocalizedDescriptionAttribute("PaymentInstalments"), XmlTag("splatky", 50)]
		Partial = 5,

		[LocalizedDescriptionAttribute("PaymentCashBack"), XmlTag("vydavok", 99999)]
		CashBack = 6,

		[LocalizedDescriptionAttribute("PaymentCredit"), XmlTag("kreditucet", 60)]
		Credit = 7,
	}
}
