/*
 * Bill kinds: None (0) or PaperPayment (1), with no localized labels.
 */
namespace Galviren
{
    public enum BillType
    {
        None = 0,
        PaperPayment = 1
    }
}
