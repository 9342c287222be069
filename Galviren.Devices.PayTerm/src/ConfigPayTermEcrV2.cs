/*
 * Adds terminal and device identifiers, link-test and transaction-wait settings, tip prompting and
 * receipt-printing choices to the base terminal configuration. The identifier setters cut input to
 * 16 characters before checking it against a pattern, and MaxWaitTransact resets out-of-range
 * values to its default rather than keeping the old one. Refresh first sets the visibility of the
 * print-code and tip fields and then calls the base Refresh, so AfterRefresh is raised only after
 * both levels have updated their attributes.
 */
#nullable disable
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Galviren.Devices.PayTerm.Properties;
using Tools.ComponentModel.Design;
using Tools.Enums;

namespace Galviren.Devices.PayTerm;

[ComVisible(false)]
public class ConfigPayTermEcrv2 : ConfigPayTermEcr
{
	/// <summary>
	/// Shared by the TerminalID and DeviceID setters; their length cut makes any input at most 16
	/// characters before this pattern is applied.
	/// </summary>
	private string regexID = "^[0-9A-Za-z]{0,16}";

	private string terminalID = "";

	private string deviceID = "ECR01";

	private int checkLine = 25;

	private int maxWaitTransact = 180;

	private bool askForTip = true;

	private bool printMerchant = true;

	private string printMerchantCodes = "";

	private PtcPrintCustomer printCustomer = PtcPrintCustomer.Send;

	private string printCustomerCodes = "";

	[LocalizedDisplayName("PayTermConfigTerminalID", typeof(PayResources))]
	[OrderProperty(5)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTerminalID2Desc", typeof(PayResources))]
	[Browsable(true)]
	public string TerminalID
	{
		get
		{
			return terminalID;
		}
		set
		{
			string empty = string.Empty;
			// The value must not be null, because Length is read first. An 18-character
			// "ABCDEFGHIJKLMNOPQR" is stored as "ABCDEFGHIJKLMNOP"; the temporary only carries the
			// assignment.
			empty = ((value.Length <= 16) ? (terminalID = value) : (terminalID = value.Substring(0, 16)));
			if (!Regex.Match(terminalID, regexID, RegexOptions.IgnoreCase).Success)
			{
				terminalID = "";
			}
		}
	}

	[LocalizedDisplayName("PayTermConfigEcrID", typeof(PayResources))]
	[OrderProperty(6)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigEcrIDDesc", typeof(PayResources))]
	[Browsable(true)]
	public string DeviceID
	{
		get
		{
			return deviceID;
		}
		set
		{
			string empty = string.Empty;
			// Same truncation as TerminalID; the fallback below restores the field's initial
			// "ECR01" instead of an empty string.
			empty = ((value.Length <= 16) ? (deviceID = value) : (deviceID = value.Substring(0, 16)));
			if (!Regex.Match(deviceID, regexID, RegexOptions.IgnoreCase).Success)
			{
				deviceID = "ECR01";
			}
		}
	}

	/// <summary>
	/// This DefaultValue matches the field initializer, so the grid treats 25 as unchanged; editing
	/// one without the other makes them disagree.
	/// </summary>
	[DefaultValue(25)]
	[LocalizedDisplayName("PayTermConfigTestLink", typeof(PayResources))]
	[OrderProperty(210)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTestLinkDesc", typeof(PayResources))]
	[Browsable(true)]
	public int CheckLine
	{
		get
		{
			return checkLine;
		}
		set
		{
			checkLine = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigTransactionWait", typeof(PayResources))]
	[OrderProperty(400)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTransactionWaitDesc", typeof(PayResources))]
	[Browsable(true)]
	public int MaxWaitTransact
	{
		get
		{
			return maxWaitTransact;
		}
		set
		{
			maxWaitTransact = value;
			// The accepted range is 5–300 inclusive; 4 or 400 become 180, the initial value, while
			// 5 and 300 are kept.
			if (maxWaitTransact < 5 || maxWaitTransact > 300)
			{
				maxWaitTransact = 180;
			}
		}
	}

	[LocalizedDisplayName("PayTermConfigAskTip", typeof(PayResources))]
	[OrderProperty(410)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigAskTipDesc", typeof(PayResources))]
	[Browsable(true)]
	public bool AskForTip
	{
		get
		{
			return askForTip;
		}
		set
		{
			askForTip = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigPrintMerchant", typeof(PayResources))]
	[OrderProperty(560)]
	[LocalizedDescription("PayTermConfigPrintMerchantDesc", typeof(PayResources))]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	[Browsable(true)]
	public bool PrintMerchant
	{
		get
		{
			return printMerchant;
		}
		set
		{
			printMerchant = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigPrintMerchantCode", typeof(PayResources))]
	[OrderProperty(561)]
	[LocalizedDescription("PayTermConfigPrintMerchantCodeDesc", typeof(PayResources))]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	[Browsable(true)]
	public string PrintMerchantCodes
	{
		get
		{
			return printMerchantCodes;
		}
		set
		{
			printMerchantCodes = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigPrintCustomer", typeof(PayResources))]
	[OrderProperty(570)]
	[LocalizedDescription("PayTermConfigPrintCustomerDesc", typeof(PayResources))]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	[Browsable(true)]
	public PtcPrintCustomer PrintCustomer
	{
		get
		{
			return printCustomer;
		}
		set
		{
			printCustomer = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigPrintCustomerCode", typeof(PayResources))]
	[OrderProperty(571)]
	[LocalizedDescription("PayTermConfigPrintCustomerCodeDesc", typeof(PayResources))]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	[Browsable(true)]
	public string PrintCustomerCodes
	{
		get
		{
			return printCustomerCodes;
		}
		set
		{
			printCustomerCodes = value;
		}
	}

	public override void Refresh()
	{
		// The customer codes are browsable for every PrintCustomer choice except None.
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "PrintCustomerCodes", PrintCustomer != PtcPrintCustomer.None);
		// Tip prompting is offered only for the GPECRv3 bank type.
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AskForTip", BankCommType == PtcBankCommType.GPECRv3);
		// Called last so the base raises AfterRefresh after the two attributes above are also set.
		base.Refresh();
	}

	/// <summary>
	/// Payment, day report and link test. This list replaces the base list rather than adding to
	/// it, so any operation added to the base must also be added here.
	/// </summary>
	public override bool IsPossible(Operation operation)
	{
		switch (operation)
		{
		default:
			return false;
		case Operation.PayDayReportTotal:
		case Operation.PAY:
		case Operation.PayLinkTest:
			return true;
		}
	}
}
