/*
 * Defines the outcome codes of a payment and the kind of payment operation requested, each member
 * with a localized description key.
 */
using Tools;

namespace Galviren
{
	/// <summary>
	/// Result 0 is the plain approval and 1 the plain decline, 2 and 3 are approved variants, and 9
	/// is the local decline.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PayResult
	{
		[LocalizedDescription("PayResult_Approved")]
		Approved = 0,   // trans appr
		[LocalizedDescription("PayResult_Decline")]
		Decline = 1,    // trans dec
		[LocalizedDescription("PayResult_Mismatch")]
		MismatchApproved = 2,
		[LocalizedDescription("PayResult_Partially")]
		PartiallyApproved = 3,   // ciastocne schvalena
		[LocalizedDescription("PayResult_DeclineLocal")]
		DeclineLocal = 9,    // unable to trans
	}

	/// <summary>
	/// Mode values jump: Reserve is 5 with 4 unused, and State is 90.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PayMode
	{
		[LocalizedDescription("PayMode_Debit")]
		Debit = 1,
		[LocalizedDescription("PayMode_Refund")]
		Refund = 2,
		[LocalizedDescription("PayMode_Cancel")]
		Cancel = 3,
		[LocalizedDescription("PayMode_Reserve")]
		Reserve = 5,
		[LocalizedDescription("PayMode_State")]
		State = 90,
	}
}
