/*
 * Declares the value sets the device layer shares: document kinds, sale modes, receipt printer
 * models with per-model attribute data, drawer connectors, USB serial drivers, port change events,
 * print and logo layouts, printer families and protocols, sale item tasks, rounding modes and bill
 * layouts. Every enum here is marked ComVisible(false), so none is exported to COM even if the
 * assembly is. Many members carry Browsable and LocalizedDescription attributes, which code can
 * read through reflection to decide what to list and which text key to show.
 */
namespace Galviren.Classes
{
	/// <summary>
	/// Numbering starts at 1, so default(DocumentType), value 0, matches no member;
	/// ICashCopyPrinter.PrintCopyDocument takes this type to pick the document.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DocumentType
	{
		Bill = 1,
		DayReport = 2,

		MonthReport = 2
	}

	/// <summary>
	/// Members start at 1, so a zero-initialized SaleMode field names no mode until it is set.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SaleMode
	{
		/// <summary>
		/// Platná faktura, v prípade že je hlavička platná
		/// (daňové pokladnice)
		/// </summary>
		[LocalizedDescription("EnumSaleModeNormal")]
		Fiscal = 1,

		/// <summary>
		/// Platná faktura, pre obchod, pre zákazníka neplatná
		/// (všetky pokladnice)
		/// </summary>
		[LocalizedDescription("EnumSaleModeFiscal")]
		NoFiscal = 2,

		/// <summary>
		/// Faktúra neplatná, pre výučbu
		/// (FPrint)
		/// </summary>
		[LocalizedDescription("EnumSaleModeTraing")]
		Training = 3,
	}

	/// <summary>
	/// One member per receipt printer model, each with a CashPrinterType attribute holding its
	/// data. Numeric values are not in declaration order (EpsonTMU220A = 2 follows ElcomLKD30 = 6),
	/// so Enum.GetValues, which sorts by value, lists them in a different order from the source. A
	/// new model needs an unused number, since two members sharing one value could not be told
	/// apart.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum CashPrinterType
	{
		/// <summary>
		/// Even None carries a full CashPrinterType attribute, so code reading the attribute finds
		/// data for every member, including this one.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("CashPrinterTypeNone")]
		[CashPrinterType(false, 40, 56, "27, 105", 10, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		None = 0,

		/// <summary>
		/// The attribute's positional arguments are a boolean, two integers, a string of
		/// comma-separated numbers, an integer, a CashPrinterTextConvertType and a second such
		/// string.
		/// </summary>
		[LocalizedDescription("SamsungSRP350Desc")]
		[CashPrinterType(true, 42, 56, "13, 10,29,86,1, 13, 10", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		SamsungSRP350 = 1,

		[LocalizedDescription("BixolonSRP275Desc")]
		[CashPrinterType(true, 33, 40, "13, 10,29,86,1, 13, 10", 10, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		BixolonSRP275 = 4,

		[LocalizedDescription("ElcomLKT20Desc")]
		[CashPrinterType(true, 42, 56, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		ElcomLKT20 = 5,

		[LocalizedDescription("ElcomLKD30Desc")]
		[CashPrinterType(false, 33, 40, "27, 105", 10, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		ElcomLKD30 = 6,

		[LocalizedDescription("EpsonTMU220ADesc")]
		[CashPrinterType(false, 33, 40, "27, 105", 10, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		EpsonTMU220A = 2,

		[LocalizedDescription("EpsonTMT20Desc")]
		[CashPrinterType(true, 42, 56, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		EpsonTMT20 = 120,

		[LocalizedDescription("EpsonTMT202Desc")]
		[CashPrinterType(true, 48, 64, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		EpsonTMT202 = 122,

		[LocalizedDescription("EpsonTM88Desc")]
		[CashPrinterType(true, 42, 56, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		EpsonTM88 = 3,

		[LocalizedDescription("EpsonTMH6000Desc")]
		[CashPrinterType(true, 56, 42, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		EpsonTMH6000 = 100,

		[LocalizedDescription("EpsonTMU950Desc")]
		[CashPrinterType(true, 40, 30, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		EpsonTMU950 = 110,

		/// <summary>
		/// The 600 range groups the Rongta, Cashino, Gooj, Sunmi, OCOM and iMin models; 606, 609,
		/// 613 to 619 and 622 to 629 are still free there.
		/// </summary>
		[LocalizedDescription("RongtaRPP200Desc")]
		[CashPrinterType(true, 32, 42, "", 3, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		RongtaRPP200 = 600,

		[LocalizedDescription("RongtaRPP210Desc")]
		[CashPrinterType(true, 22, 42, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		RongtaRPP210 = 601,

		[LocalizedDescription("RongtaRPP300Desc")]
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		RongtaRPP300 = 602,

		[LocalizedDescription("RongtaRPP328Desc")]
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		RongtaRPP328 = 603,

		[LocalizedDescription("RongtaRPP850Desc")]
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		RongtaRPP850 = 604,

		[LocalizedDescription("RongtaRPP8502Desc")]
		[CashPrinterType(true, 42, 56, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		RongtaRPP8502 = 605,

		[LocalizedDescription("CashinoPTP2Desc")]
		[CashPrinterType(true, 32, 42, "", 3, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		CashinoPTP2 = 607,

		/// <summary>
		/// The only model whose text conversion is CashPrinterTextConvertType.None; every other
		/// model uses Latin2 except FiskalProVX520, which uses Windows1250.
		/// </summary>
		[LocalizedDescription("GoojPRTPT210Desc")]
		[CashPrinterType(true, 32, 32, "", 2, CashPrinterTextConvertType.None, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		GoojPRTPT210 = 608,

		[LocalizedDescription("SunmiV2PRODesc")]
		[CashPrinterType(true, 32, 32, "", 6, CashPrinterTextConvertType.Latin2, "")]
		[System.ComponentModel.Browsable(true)]
		SunmiV2PRO = 610,

		[LocalizedDescription("SunmiT1Desc")]
		[CashPrinterType(true, 48, 48, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		SunmiT1 = 611,

		[LocalizedDescription("SunmiT2mDesc")]
		[CashPrinterType(true, 32, 32, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		SunmiT2m = 612,

		/// <summary>
		/// The only model that also sets the named properties OpenDrawerSequencePin42 and
		/// OpenDrawerSequencePin45; for all the others those properties keep whatever default the
		/// attribute class gives them.
		/// </summary>
		[LocalizedDescription("OCOM58ZXDesc")]
		[CashPrinterType(true, 32, 42, "", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1", OpenDrawerSequencePin42 = "27, 64", OpenDrawerSequencePin45 = "27, 64")]
		[System.ComponentModel.Browsable(true)]
		OCOM58ZX = 620,

		[LocalizedDescription("OCOM88ADesc")]
		[CashPrinterType(true, 48, 64, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		OCOM88A = 621,

		[LocalizedDescription("iMinD1Desc")]
		[CashPrinterType(true, 32, 48, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		iMinD1 = 630,

		[LocalizedDescription("iMinD4Desc")]
		[CashPrinterType(true, 48, 62, "29, 86, 48", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		iMinD4 = 631,

		/// <summary>
		/// This member and the other two Star models insert PrinterProtocol.Star before the last
		/// string, so the attribute has at least two constructors; members using the shorter one
		/// leave the protocol to the attribute class.
		/// </summary>
		[LocalizedDescription("StarSP500Desc")]
		[CashPrinterType(false, 42, 35, "27, 100, 0", 10, CashPrinterTextConvertType.Latin2, PrinterProtocol.Star, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		StarSP500 = 200,

		[LocalizedDescription("StarTSP650Desc")]
		[CashPrinterType(true, 48, 64, "27, 100, 0", 6, CashPrinterTextConvertType.Latin2, PrinterProtocol.Star, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		StarTSP650 = 230,

		[LocalizedDescription("StarHSP7000Desc")]
		[CashPrinterType(true, 48, 64, "27, 100, 0", 6, CashPrinterTextConvertType.Latin2, PrinterProtocol.Star, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		StarHSP7000 = 250,

		[LocalizedDescription("PartnerRP300Desc")]
		[CashPrinterType(true, 48, 64, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		PartnerRP300 = 300,

		[LocalizedDescription("OkPrintOK085Desc")]
		[CashPrinterType(true, 48, 24, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		OkPrintOK085 = 400,

		[LocalizedDescription("FiskalProVX520Desc")]
		[CashPrinterType(true, 42, 42, "27, 105", 6, CashPrinterTextConvertType.Windows1250, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		FiskalProVX520 = 500,

		/// <summary>
		/// Its value 999999 lies above every model number, and its attribute arguments are the same
		/// as those of ElcomLKT20, EpsonTMT20 and EpsonTM88.
		/// </summary>
		[LocalizedDescription("CashPrinterTypeNoSet")]
		[CashPrinterType(true, 42, 56, "27, 105", 6, CashPrinterTextConvertType.Latin2, "29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1")]
		[System.ComponentModel.Browsable(true)]
		NoSet = 999999,
	}

	/// <summary>
	/// ExternDevice jumps to 99, leaving 3 to 98 free, so a new connector can take a value there
	/// without moving ExternDevice.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DrawerConnectorType
	{
		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("DrawerConnectorTypeNone")]
		None = 0,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("DrawerConnectorTypePin42")]
		Pin42 = 1,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("DrawerConnectorTypePin45")]
		Pin45 = 2,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("DrawerConnectorExternalDevice")]
		ExternDevice = 99
	}

	/// <summary>
	/// Uses fixed DescriptionAttribute text rather than LocalizedDescription keys. Cp21xx, Ftdi,
	/// Prolific and Ch34x take implicit values 1 to 4, and STM32 = 5 continues that run, so
	/// inserting a member before Ch34x would push Ch34x to 5 and collide with STM32.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum UsbDriverType
	{
		/// <summary>
		/// Value 0 is described as Serial, so a description lookup shows Serial for the None
		/// member.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Serial")]
		None = 0,

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Cp21xx")]
		Cp21xx,

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Ftdi")]
		Ftdi,

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Prolific")]
		Prolific,

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Ch34x")]
		Ch34x,

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("STM32")]
		STM32 = 5
	}

	/// <summary>
	/// None = 0 is what an uninitialized PortChangeType field holds.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PortChangeType
	{
		[LocalizedDescription("PortChangeNone")]
		None = 0,

		[LocalizedDescription("PortChangeArrival")]
		Arrival = 1,

		[LocalizedDescription("PortChangeRemove")]
		Remove = 2
	}

	/// <summary>
	/// Has no zero member, so default(PrintMode) matches neither OneLine nor TwoLine.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PrintMode
	{
		OneLine = 1,
		TwoLine = 2
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum LogoPosition
	{
		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("CashPrinterLogoPositionNone")]
		None = 0,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("CashPrinterLogoPositionTop")]
		Top = 1,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("CashPrinterLogoPositionBottom")]
		Bottom = 2
	}

	/// <summary>
	/// Unlike PrinterProtocol below, these members carry no Browsable or description attributes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PrinterType
	{
		None = 0,
		Epson4_5 = 1,
		Epson4_2 = 2,
		Star4_5 = 3,
		Star4_2 = 4,
	}

	/// <summary>
	/// The CashPrinterType attribute receives PrinterProtocol.Star for the three Star models.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PrinterProtocol
	{
		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("UnknownPrinterProtocol")]
		None = 0,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("Epson")]
		Epson = 1,

		[System.ComponentModel.Browsable(true)]
		[LocalizedDescription("Star")]
		Star = 2
	}

	/// <summary>
	/// Normal = 0, so an unset SaleItemTask field reads as Normal.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SaleItemTask
	{
		Normal = 0,
		Storno = 1,
		Discount = 2,
		NegativeItem = 3
	}

	/// <summary>
	/// None = 0, so an unset RoundType field reads as None.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum RoundType
	{
		None = 0,
		Downward = 1,
		Upward = 2,
		Arithmetic = 3,
		OnCent = 4,
	}

	/// <summary>
	/// The description on GermanBilZenrolia is empty, so anything that shows the description
	/// displays nothing for it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum GalvirenBillType
	{
		/// <summary>
		/// Has no Description attribute, so a DescriptionAttribute lookup finds one only for
		/// GermanBilZenrolia.
		/// </summary>
		Default = 0,
		[System.ComponentModel.Description("")]
		GermanBilZenrolia = 1
	}
}
