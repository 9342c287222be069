namespace Galviren
{
    /// <summary>
    /// The store printed in the head of a card payment slip (BillExtensions.GetPrintBillPaper).
    /// </summary>
    public class PayDataStore
    {
        public string StoreName { get; set; }
        public string StoreAddress { get; set; }
        public string StoreCity { get; set; }
    }
}
