#nullable disable
using System.ComponentModel;
using System.Runtime.InteropServices;
using Galviren.Devices.PayTerm.Properties;
using Tools.ComponentModel.Design;

namespace Galviren.Devices.PayTerm;

/// <summary>
/// Settings of a nexo terminal (Dotypay, P3Pay, MPosPay) reached over HTTP(S): the link and
/// receipt settings of ConfigPayTermEcrv2 plus authorisation, cloud, currency and print layout.
/// </summary>
[ComVisible(false)]
public class ConfigPayTermNexo : ConfigPayTermEcrv2
{
	[LocalizedDisplayName("PayTermConfigToken", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTokenDesc", typeof(PayResources))]
	[OrderProperty(70)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string TokenBearer { get; set; } = "";

	[LocalizedDisplayName("PayTermConfigAuthUser", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigAuthUserDesc", typeof(PayResources))]
	[OrderProperty(71)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string AuthUser { get; set; } = "";

	[LocalizedDisplayName("PayTermConfigAuthPassword", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigAuthPasswordDesc", typeof(PayResources))]
	[OrderProperty(72)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[PasswordPropertyText(true)]
	public string AuthPassword { get; set; } = "";

	/// <summary>
	/// Key of the cloud account, sent with every cloud request (header X-Cloud-Key).
	/// </summary>
	[LocalizedDisplayName("PayTermConfigCloud", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCloudDesc", typeof(PayResources))]
	[OrderProperty(80)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string CloudKey { get; set; } = "";

	[LocalizedDisplayName("PayTermConfigCloudURL", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCloudURLDesc", typeof(PayResources))]
	[OrderProperty(81)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string CloudUrl { get; set; } = "";

	[LocalizedDisplayName("PayTermConfigCloudId", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCloudIdDesc", typeof(PayResources))]
	[OrderProperty(82)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string CloudId { get; set; } = "";

	/// <summary>
	/// Milliseconds one HTTP answer may take; also the grace added to the payment deadline.
	/// </summary>
	[LocalizedDisplayName("PayTermConfigCommWaitAnswer", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCommWaitAnswerDesc", typeof(PayResources))]
	[OrderProperty(561)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public int ReadTimeoutHttp { get; set; } = 30000;

	/// <summary>
	/// Minutes to wait at the first device test for the terminal service to start.
	/// </summary>
	[LocalizedDisplayName("PayTermConfigServiceStartWait", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigServiceStartWaitDesc", typeof(PayResources))]
	[OrderProperty(562)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public int ServiceStartWait { get; set; } = 2;

	[LocalizedDisplayName("PayTermConfigMena", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigMenaDesc", typeof(PayResources))]
	[OrderProperty(420)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string CurrencyCode { get; set; } = "EUR";

	[LocalizedDisplayName("PayTermConfigAskVariableSymbol", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigAskVariableSymbolDesc", typeof(PayResources))]
	[OrderProperty(411)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public bool AskForVariableSymbol { get; set; }

	[LocalizedDisplayName("PayTermConfigPrintNormalLineLenght", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigPrintNormalLineLengDesc", typeof(PayResources))]
	[OrderProperty(580)]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	public int NormalLineLength { get; set; } = 40;

	[OrderProperty(581)]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	public bool PrintAlignCenter { get; set; } = true;

	/// <summary>
	/// Dotypay authorises with the token (and the cloud fields for a cloud link), the others with
	/// user and password.
	/// </summary>
	public override void Refresh()
	{
		bool dotypay = BankCommType == PtcBankCommType.Dotypay;
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TokenBearer", dotypay);
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AuthUser", !dotypay);
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "AuthPassword", !dotypay);
		foreach (var name in new[] { "CloudKey", "CloudUrl", "CloudId" })
			dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, name, dotypay && CommunicationType == PtcCommType.Cloud);
		base.Refresh();
	}

	/// <summary>
	/// The nexo driver also reprints its last receipt.
	/// </summary>
	public override bool IsPossible(Operation operation) => operation == Operation.PayPrintCopyLast || base.IsPossible(operation);
}
