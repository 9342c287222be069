/*
 * Holds the settings for a payment terminal reached over TCP/IP or a serial line, exposed as
 * properties that a property grid reads through their display, category, order and browsable
 * attributes. Most setters validate as they store: out-of-range ports are ignored and speeds are
 * capped. Refresh recomputes which properties are browsable from the chosen communication and bank
 * types through the shared DynamicAttributeManager, then raises AfterRefresh. IsPossible answers
 * which terminal operations this configuration supports.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Galviren.Devices.PayTerm.Properties;
using Galviren.UI;
using Tools.ComponentModel.Design;
using Tools.Enums;

namespace Galviren.Devices.PayTerm;

[ComVisible(false)]
public class ConfigPayTermEcr : BindableBase, IConfigDevice, ICloneable, IDynamicAttributeManager
{
	/// <summary>
	/// The LocalizedCategory attributes below pass the literal "1." rather than this constant, so
	/// changing the constant alone does not move any property.
	/// </summary>
	public const string BasicCategoryNumber = "1.";

	public const string CategoryPrintNumber = "2.";

	private bool isDebug;

	private decimal protocolVersionNo;

	/// <summary>
	/// The readTimeout and printTimeout field initializers repeat these numbers instead of using
	/// the constants, so editing a constant alone leaves the actual default unchanged.
	/// </summary>
	public const int ReadTimeoutDefault = 5000;

	public const int PrintTimeoutDefault = 25000;

	private string version = "1.0.0.0";

	private int speed = 115200;

	private int tcpPort = 53535;

	private int port = 9;

	private string protocolVersion = "";

	private string serialNo = "";

	private int readTimeout = 5000;

	private int printTimeout = 25000;

	private bool readCustomerText;

	private bool setConfigDefaults;

	/// <summary>
	/// The subclass's Refresh uses this field directly, and the public property can swap in another
	/// instance, which Refresh then writes to.
	/// </summary>
	internal DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

	[Browsable(false)]
	[XmlIgnore]
	[JsonIgnore]
	internal bool IsDebugMode
	{
		get
		{
			// True when the local flag or the global debug mode is set; otherwise the result of
			// the "Ecr" debug-parameter lookup decides.
			if (!isDebug && !GlobalGalviren.IsDebugMode)
			{
				return GlobalGalviren.IsDebugParams("Ecr");
			}
			return true;
		}
	}

	[Browsable(false)]
	public string Version
	{
		get
		{
			return version;
		}
		set
		{
			version = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigTypeBank", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeBankDesc", typeof(PayResources))]
	[OrderProperty(10)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(false)]
	public PtcBankCommType BankCommType { get; set; }

	[LocalizedDisplayName("PayTermConfigTypeSerialPortSpeed", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeSerialPortSpeedDesc", typeof(PayResources))]
	[OrderProperty(61)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(false)]
	[ListProperty(new object[] { 9600, 19200, 38400, 57600, 115200 })]
	public int Speed
	{
		get
		{
			return speed;
		}
		set
		{
			// Only the upper bound is enforced: 230400 is stored as 115200, while any value at or
			// below 115200, including ones not in the list above, is kept as given.
			if (value > 115200)
			{
				speed = 115200;
			}
			else
			{
				speed = value;
			}
		}
	}

	[LocalizedDisplayName("PayTermConfigTypeIPAddress", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeIPAddressDesc", typeof(PayResources))]
	[OrderProperty(50)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(true)]
	public string IpAddress { get; set; }

	[LocalizedDisplayName("PayTermConfigTypeTCPPort", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeTCPPortDesc", typeof(PayResources))]
	[OrderProperty(51)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(true)]
	public int TcpPort
	{
		get
		{
			return tcpPort;
		}
		set
		{
			// Values outside 1–65535 are silently dropped and the previous port stays, so 0 or
			// 70000 leaves 53535 on a fresh instance.
			if (value >= 1 && value <= 65535)
			{
				tcpPort = value;
			}
		}
	}

	[LocalizedDisplayName("PayTermConfigTypeSerialPortNo", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeSerialPortNoDesc", typeof(PayResources))]
	[OrderProperty(60)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(true)]
	public int Port
	{
		get
		{
			return port;
		}
		set
		{
			// Same pattern as TcpPort with a 1–255 range: assigning 0 keeps the current value, 9
			// by default.
			if (value >= 1 && value <= 255)
			{
				port = value;
			}
		}
	}

	[LocalizedDisplayName("PayTermConfigProtocolNoInfo", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigProtocolNoInfoDesc", typeof(PayResources))]
	[OrderProperty(10)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[XmlIgnore]
	[JsonIgnore]
	[Browsable(false)]
	[ReadOnly(true)]
	[Description("")]
	public string ProtocolVersion => protocolVersion;

	[XmlIgnore]
	[JsonIgnore]
	[Browsable(false)]
	[ReadOnly(true)]
	public decimal ProtocolVersionNo
	{
		get
		{
			return protocolVersionNo;
		}
		set
		{
			protocolVersionNo = value;
			// The "#" placeholders drop leading and trailing zeros and round to three decimals, so
			// 2.50 gives "2.5", 1.2346 gives "1.235" and 0 gives an empty string; the Replace
			// normalises cultures whose decimal separator is a comma.
			protocolVersion = protocolVersionNo.ToString("####.###").Replace(',', '.');
		}
	}

	[XmlIgnore]
	[JsonIgnore]
	[Browsable(false)]
	public string ProtocolVersion_
	{
		get
		{
			return protocolVersion;
		}
		set
		{
			// Writes the text directly without touching protocolVersionNo, so the two can disagree
			// until ProtocolVersionNo is set again.
			protocolVersion = value;
		}
	}

	[XmlIgnore]
	[JsonIgnore]
	[Browsable(false)]
	public string SerialNo
	{
		get
		{
			return serialNo;
		}
		set
		{
			serialNo = value;
		}
	}

	/// <summary>
	/// A read-only display copy of serialNo; it changes only through SerialNo.
	/// </summary>
	[LocalizedDisplayName("PayTermConfigDeviceSerialNo", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigDeviceSerialNoDesc", typeof(PayResources))]
	[XmlIgnore]
	[JsonIgnore]
	[Browsable(false)]
	[ReadOnly(true)]
	[OrderProperty(12)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	public string SerialNoText => serialNo;

	[LocalizedDisplayName("PayTermConfigCommWaitAnswer", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCommWaitAnswerDesc", typeof(PayResources))]
	[OrderProperty(560)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(true)]
	public int ReadTimeout
	{
		get
		{
			return readTimeout;
		}
		set
		{
			readTimeout = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigCommWaitAnswer", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCommWaitAnswerDesc", typeof(PayResources))]
	[OrderProperty(560)]
	[LocalizedCategory("2.", "PayTermCategoryPrint", typeof(PayResources))]
	[Browsable(false)]
	public int PrintTimeout
	{
		get
		{
			return printTimeout;
		}
		set
		{
			printTimeout = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigCustomerInfoRead", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigCustomerInfoReadDesc", typeof(PayResources))]
	[OrderProperty(600)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(false)]
	public bool ReadCustomerText
	{
		get
		{
			return readCustomerText;
		}
		set
		{
			readCustomerText = value;
		}
	}

	[LocalizedDisplayName("PayTermConfigTypeComm", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeCommDesc", typeof(PayResources))]
	[OrderProperty(40)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(true)]
	[DefaultValue(PtcCommType.TCPIP)]
	public PtcCommType CommunicationType { get; set; } = PtcCommType.TCPIP;


	[LocalizedDisplayName("PayTermConfigTypeProtocol", typeof(PayResources))]
	[LocalizedDescription("PayTermConfigTypeProtocolDesc", typeof(PayResources))]
	[OrderProperty(42)]
	[LocalizedCategory("1.", "PayTermConfigBasicCategory", typeof(PayResources))]
	[Browsable(true)]
	[DefaultValue(PtcCommProtocol.HTTPS)]
	public PtcCommProtocol Protocol { get; set; } = PtcCommProtocol.HTTPS;

	public event AfterRefreshHandler AfterRefresh;

	[Browsable(false)]
	[XmlIgnore]
	[JsonIgnore]
	public DynamicAttributeManager DynamicAttributeManager
	{
		get
		{
			return dynamicAttributeManager;
		}
		set
		{
			dynamicAttributeManager = value;
		}
	}

	public virtual void Refresh()
	{
		// Serial-only fields are browsable only for RS232 and network fields only for TCPIP; any
		// other communication type hides all four.
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Speed", CommunicationType == PtcCommType.RS232);
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Port", CommunicationType == PtcCommType.RS232);
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "IpAddress", CommunicationType == PtcCommType.TCPIP);
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "TcpPort", CommunicationType == PtcCommType.TCPIP);
		// Protocol depends on the bank type, not on CommunicationType, so it can be visible while
		// the network fields are hidden.
		dynamicAttributeManager.SetAttribute(DynamicAttributeType.Browsable, this, "Protocol", BankCommType == PtcBankCommType.Dotypay || BankCommType == PtcBankCommType.P3Pay);
		// Raised after every attribute is set, so handlers rebuilding the grid see the final
		// visibility.
		this.AfterRefresh?.Invoke(this, EventArgs.Empty);
	}

	public object Clone()
	{
		// A shallow copy: the clone shares the same DynamicAttributeManager instance and the
		// AfterRefresh subscribers with the original.
		return MemberwiseClone();
	}

	/// <summary>
	/// Answers the operations OutputDevice asks of a terminal: payment, link test and day report.
	/// Every other operation is reported as unsupported.
	/// </summary>
	public virtual bool IsPossible(Operation operation)
	{
		switch (operation)
		{
		default:
			return false;
		case Operation.PayDayReportTotal:
		case Operation.PayLinkTest:
		case Operation.PAY:
			return true;
		}
	}

	public string GetVersion()
	{
		// This reports the entry assembly version, not the Version property; a host without one
		// (unmanaged code, a test runner) reports this assembly's.
		return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
	}

	public void SetConfigurationMode()
	{
		setConfigDefaults = true;
	}
}
