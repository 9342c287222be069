/*
 * Defines the supported device kinds and the system groups they fall into. Each DeviceType member
 * carries a display description, either fixed text or a localized key, and a DeviceSystemType
 * attribute that places it in Printers, Bill, Payment, ServerClient or Others. ConfigDevice reads
 * that attribute to find a configured device's group and switches on the members to choose decimal
 * counts. Members marked Browsable(false) are still valid enum values.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Galviren
{
	/// <summary>
	/// Group numbers are explicit and not in declaration order; Others is 999 and ServerClient 800.
	/// </summary>
	public enum DeviceTypeSystem
	{
		Others = 999,
		Printers = 10,
		Bill = 20,
		Payment = 30,
		ServerClient = 800,
	}

	/// <summary>
	/// Members are not in numeric order and the values have gaps; for example, PegasEKasa at 62 is
	/// declared after PC3000EKasa at 67.
	/// </summary>
	public enum DeviceType
	{
		[LocalizedDescriptionAttribute("DeviceTypeNotSelected"), DeviceSystemType(DeviceTypeSystem.Others)]
		None = 0,

		[Browsable(true), Description("Elcom - EFox eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		ElcomFP = 6,

		[Browsable(true), Description("Elcom - reg. pokladňa eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		ElcomReg = 8,

		[Browsable(true), Description("lorviTo POS Manažér - Server"), DeviceSystemType(DeviceTypeSystem.ServerClient)]
		POSServerClient = 9,

		[Browsable(true), LocalizedDescription("DeviceTypeCashPrinter"), DeviceSystemType(DeviceTypeSystem.Printers)]
		CashPrinter = 10,

		[Browsable(true), LocalizedDescription("DeviceTypeDisplay"), DeviceSystemType(DeviceTypeSystem.Others)]
		Display = 11,

		[Browsable(true), Description("EET - Elektronická Evidence Tržeb"), DeviceSystemType(DeviceTypeSystem.Bill)]
		EET = 13,

		[Browsable(true), Description("A3Soft - FiskalPRO eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		FiskalPRO = 15,

		[Browsable(false), Description("Elcom - eFox eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		eFox = 63,

		[Browsable(false), Description("A3Soft - FiskalPro eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		eFiskalPRO = 64,

		[Browsable(false), Description("NineDigit - lorviTo Portos eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		PortosEKasa = 65,

		[Browsable(true), Description("PC3000 - eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		PC3000EKasa = 67,

		[Browsable(true), Description("BOWA – Pegas eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		PegasEKasa = 62,

		/// <summary>
		/// AegasEKasa has the same description text as PegasEKasa but is not browsable, so display
		/// text alone does not tell them apart.
		/// </summary>
		[Browsable(false), Description("BOWA – Pegas eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		AegasEKasa = 68,

		[Browsable(true), Description("Varos - FT4000B / FT5000B eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		FT4000B = 66,

		[Browsable(true), Description("Varos - FT5000 eKasa"), DeviceSystemType(DeviceTypeSystem.Bill)]
		FT5000 = 61,

		/// <summary>
		/// FM4000 and PegasFM06 are non-browsable Bill types that ConfigDevice's decimal switches
		/// still list by name.
		/// </summary>
		[Browsable(false), Description("Varos - FT4000"), DeviceSystemType(DeviceTypeSystem.Bill)]
		FM4000 = 7,

		[Browsable(false), Description("BOWA – Pegas FM06/Pegassino FT (v2)"), DeviceSystemType(DeviceTypeSystem.Bill)]
		PegasFM06 = 12,
		
		/// <summary>
		/// The payment terminal members together use every value from 51 to 59, declared in mixed
		/// order.
		/// </summary>
		[Browsable(true), Description("Plat.Terminál - CSOB, TB (PRTC02)"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayTermEcrV2 = 54,
		
		[Browsable(true), Description("Plat.Terminál - CSOB"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayTermEcr = 51,
		
		[Browsable(true), Description("Plat.Terminál - Tatrabanka"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayTermEcrTB = 52,
		
		[Browsable(false), Description("Plat.Terminál - Tatrabanka v2"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayTermEcrTB5 = 58,

		[Browsable(true), Description("Plat.Terminál - FiskalPRO"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayFiskalPRO = 53,

		[Browsable(true), Description("Plat.Terminál - Dotypay"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayDotypay = 56,

		[Browsable(true), Description("Plat.Terminál - P3 Pay"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayP3Pay = 57,

		[Browsable(true), Description("Plat.Terminál - Teya"), DeviceSystemType(DeviceTypeSystem.Payment)]
		PayTeya = 59,

		[Browsable(false), Description("Plat.Terminál - GP tom "), DeviceSystemType(DeviceTypeSystem.Payment)]
		GPtom = 55,

		/// <summary>
		/// Scanner, CashDrawer and WeightScale use 70, 80 and 90 and all fall in the Others group.
		/// </summary>
		[Browsable(true), Description("BarCode - Scanner"), DeviceSystemType(DeviceTypeSystem.Others)]
		Scanner = 70,

		[Browsable(true), Description("Pokl.zásuvka - CashDrawer"), DeviceSystemType(DeviceTypeSystem.Others)]
		CashDrawer = 80,

		[Browsable(true), Description("Váhy - CAS protokol"), DeviceSystemType(DeviceTypeSystem.Others)]
		WeightScale = 90,
	}
}
