/*
 * Payment media with localized label keys and XmlTag names, each name paired with a number; None,
 * RetrunContainer and CashBilateral carry no attributes. The values are explicit and declared out
 * of order.
 */
using Galviren.Models;

namespace Galviren
{
    public enum MediumOfPayment
    {
        [LocalizedDescription("MediumOfPaymentRoundingCash")]
        [XmlTag("halcelkom", 1)]
        Rounding = 998,
        /// <summary>
        /// Cash is 0 while its XmlTag number is 9999; the tag number differs from the enum value
        /// for every tagged member.
        /// </summary>
        [LocalizedDescription("MediumOfPaymentCash")]
        [XmlTag("hotovost", 9999)]
        Cash = 0,
        [LocalizedDescription("MediumOfPaymentCheque")]
        [XmlTag("sek", 20)]
        Cheque = 1,
        [LocalizedDescription("MediumOfPaymentBankCard")]
        [XmlTag("kredit", 30)]
        CreditCard = 2,
        /// <summary>
        /// None (999) sits next to Rounding (998), outside the 0–7 and 100–103 ranges used by the
        /// other members.
        /// </summary>
        None = 999,
        [LocalizedDescription("MediumOfPaymentEatTicket")]
        [XmlTag("stravneListky", 10)]
        EatTicket = 3,
        [LocalizedDescription("MediumOfPaymentInstalments")]
        [XmlTag("splatky", 50)]
        Partial = 5,
        [LocalizedDescription("MediumOfPaymentCashBack")]
        [XmlTag("vydavok", 99999)]
        CashBack = 6,
        [LocalizedDescription("MediumOfPaymentCredit")]
        [XmlTag("kreditucet", 60)]
        Credit = 7,
        [LocalizedDescription("MediumOfPaymentBank")]
        [XmlTag("banka", 70)]
        BankTransaction = 100,
        [LocalizedDescription("MediumOfPaymentQr")]
        [XmlTag("qr", 71)]
        QRTransaction = 101,
        /// <summary>
        /// Named by the Euro driver (015): a payment by returned containers and a cash movement in both currencies; no job tag carries them.
        /// </summary>
        RetrunContainer = 102,
        CashBilateral = 103
    }
}
