using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Rezim platenej transakcie.
    /// </summary>
    public enum PayMode
    {
        /// <summary>
        /// Platba.
        /// </summary>
        [LocalizedDescription("PayMode_Debit")]
        Debit = 1,
        /// <summary>
        /// Return of money to the customer. It is distinct from Cancel, which voids a transaction
        /// already paid.
        /// </summary>
        [LocalizedDescription("PayMode_Refund")]
        Refund = 2,
        /// <summary>
        /// Zrusenie uz raz platenej transakcie.
        /// </summary>
        [LocalizedDescription("PayMode_Cancel")]
        Cancel = 3,
        /// <summary>
        /// Rezervacia. Preautorizacia.
        /// </summary>
        [LocalizedDescription("PayMode_Reserve")]
        Reserve = 5,
        /// <summary>
        /// Stav transakcie.
        /// </summary>
        [LocalizedDescription("PayMode_State")]
        State = 90
    }
}
