using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Výsledok transakcie.
    /// </summary>
    public enum PayResult
    {
        /// <summary>
        /// Transakcia povolená.
        /// </summary>
        [LocalizedDescription("PayResult_Approved")]
        Approved = 0,
        /// <summary>
        /// Transakcia zamietnutá.
        /// </summary>
        [LocalizedDescription("PayResult_Decline")]
        Decline = 1,
        /// <summary>
        /// Transakcia povolená po autorizácii.
        /// </summary>
        [LocalizedDescription("PayResult_Mismatch")]
        MismatchApproved = 2,
        /// <summary>
        /// Transakcia čiastočne povolená.
        /// </summary>
        [LocalizedDescription("PayResult_Partially")]
        PartiallyApproved = 3,
        /// <summary>
        /// Transakcia zamietnutá – chyba spojenia, prerušená karta.
        /// </summary>
        [LocalizedDescription("PayResult_DeclineLocal")]
        DeclineLocal = 9
    }
}
