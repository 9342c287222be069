/*
 * Answers per-model questions about a Euro-series cash register: capacities, field lengths, packet
 * sizes, which operations it supports and which flag objects to build. The model is read once from
 * the ConfigRegElcom given to the constructor. Most members collapse it through GetCashShortType
 * into a CashShortType and switch on that, while AllowOverwriteNegativeStockQuantity, GetCountPLU
 * and the journal checks in CanCommand switch on the full CashType. When a CashInfo has been
 * assigned, LengthName, LengthBarCode, CountPLU and CountDPT return its values instead of the
 * built-in tables, and Timeout builds on CountPLU. Unsupported models or operations are reported
 * by throwing MessageException with a message that names the register through GetCashName.
 */
using Tools.ComponentModel;
using Tools;

namespace Galviren.Devices.Euro
{
	/// <summary>
	/// Keeps this class out of COM interop even if the assembly is otherwise exposed to COM.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CashOptions
	{
		/// <summary>
		/// Optional per-device data; while null, the size properties fall back to the fixed
		/// per-model tables below.
		/// </summary>
		private CashInfo cashInfo;
		/// <summary>
		/// Taken from the configuration in the constructor and never reassigned, so assigning a new
		/// Config later does not change the model this object reports.
		/// </summary>
		private CashType cashType;
		/// <summary>
		/// Holds the configuration whose Timeout is the base value for the Timeout property.
		/// </summary>
		private ConfigRegElcom config;
		/// <summary>
		/// Only stored and returned by MemoryModule; CountPLU does not read it and always asks
		/// GetCountPLU for the capacity without a memory module.
		/// </summary>
		private bool memoryModule;

		/// <summary>
		/// Dereferences config right away, so a null configuration fails here with a
		/// NullReferenceException instead of later.
		/// </summary>
		public CashOptions(ConfigRegElcom config)
		{
			Config = config;
			// Snapshot of the model; every switch in this class works from this value or from its
			// short form.
			cashType = config.CashType;
		}

		/// <summary>
		/// Set this once the device's own figures are known; until then the table values apply.
		/// </summary>
		public CashInfo CashInfo
		{
			get { return cashInfo; }
			set { cashInfo = value; }
		}

		/// <summary>
		/// Recomputed on every read by GetCashShortType, so any property that reads it throws
		/// MessageException when cashType has no mapping there.
		/// </summary>
		public CashShortType CashShortType
		{
			get { return GetCashShortType(cashType); }
		}

		/// <summary>
		/// Returns the stored value directly with no validation, which is why switches on CashType
		/// never fail because of a missing mapping.
		/// </summary>
		public CashType CashType
		{
			get
			{
				return cashType;
			}
		}

		/// <summary>
		/// The setter replaces only the configuration used for Timeout; CashType keeps the value
		/// read in the constructor.
		/// </summary>
		public ConfigRegElcom Config
		{
			get { return config; }
			set { config = value; }
		}

		/// <summary>
		/// Yes/no table of whether the model keeps a quantity stock; EuroF100 and EuroF50CashE are
		/// the only mapped models that return false, and the rest of the mapped short types return
		/// true.
		/// </summary>
		public bool HasQuantityStock
		{
			get
			{
				switch (CashShortType)
				{
					// A CashType with no mapping already throws inside GetCashShortType with this
					// same message before the switch is reached.
					case CashShortType.Unknown:
						throw new MessageException("Nepodporovaný typ pokladne.");
					case CashShortType.EuroF2000TAlpha:
						return true;
					case CashShortType.EuroF2000TEAlpha:
						return true;
					case CashShortType.EuroF500THandy:
						return true;
					case CashShortType.EuroF500TXHandy:
						return true;
					case CashShortType.EuroF500TEHandy:
						return true;
					case CashShortType.EuroF2100:
						return true;
					case CashShortType.EuroF100:
						return false;
					case CashShortType.EuroF200:
					    return true;
					case CashShortType.EuroF500FP:
						return true;
                    case CashShortType.EuroF50Mini:
                        return true;
                    case CashShortType.EuroF50Cash:
                        return true;
                    case CashShortType.EuroF150Flexy:
                        return true;
                    case CashShortType.EuroF50MiniE:
                        return true;
                    case CashShortType.EuroF50CashE:
                        return false;
                    case CashShortType.EuroF150FlexyE:
                        return true;
                    case CashShortType.EuroF80BE:
                        return true;
                    // Reached only by a short type that has no case above; the message names the
                    // register through GetCashName.
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je definované, či pracuje so skladom zásob.");
				}
			}
		}

		/// <summary>
		/// Switches on the full CashType, so it can tell EuroF200TE and EuroF200TX apart from other
		/// types and never throws: any type not listed, mapped or not, gets false.
		/// </summary>
		public bool AllowOverwriteNegativeStockQuantity
		{
			get
			{
				// Five types return true: EuroF2000TE, EuroF500TEHandy, EuroF200TE, EuroF200TX and
				// EuroF2100TE.
				switch (CashType)
				{
					case CashType.EuroF2000TE:
						return true;
					case CashType.EuroF500TEHandy:
						return true;
					case CashType.EuroF200TE:
						return true;
					case CashType.EuroF200TX:
					    return true;
					case CashType.EuroF2100TE:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Length of a PLU name in characters; a set CashInfo wins over the table, otherwise the
		/// model decides, for example 14 for EuroF2000TAlpha and 42 for the F150 Flexy and F80BE
		/// models.
		/// </summary>
		public int LengthName
		{
			get
			{
				// Checked before the switch, so with a CashInfo present even a model without a
				// table entry gets a length and no exception.
				if (CashInfo != null)
				{
					return CashInfo.LengthPluName;
				}
				switch (CashShortType)
				{
					case CashShortType.Unknown:
						throw new MessageException("Nepodporovaný typ pokladne.");
					case CashShortType.EuroF2000TAlpha:
						return 14; //14 znakov
					case CashShortType.EuroF2000TEAlpha:
						return 24; //24 znakov
					case CashShortType.EuroF500THandy:
						return 14; //14 znakov
					case CashShortType.EuroF500TXHandy:
						return 24; //24 znakov
					case CashShortType.EuroF500TEHandy:
						return 24;
					case CashShortType.EuroF2100:
					// EuroF2100 falls through to EuroF200 and shares its value of 24.
					case CashShortType.EuroF200:
                        return 24; //24 znakov
					case CashShortType.EuroF100:
						return 18; //18 znakov
					case CashShortType.EuroF500FP:
						return 24;
                    case CashShortType.EuroF50Mini:
                        return 18;
                    case CashShortType.EuroF50Cash:
                        return 24;
                    case CashShortType.EuroF150Flexy:
                        return 42;
                    case CashShortType.EuroF50MiniE:
                        return 18;
                    case CashShortType.EuroF50CashE:
                        return 24;
                    case CashShortType.EuroF150FlexyE:
                        return 42;
                    case CashShortType.EuroF80BE:
                        return 42;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je nastavený počet znakov názvu položky.");
				}
			}
		}

		/// <summary>
		/// Unlike LengthName this never consults CashInfo; the values match LengthName except for
		/// EuroF2000TAlpha and EuroF500THandy, which get 17 here against 14 for the name.
		/// </summary>
		public int LineLength
		{
			get
			{ 
				// Throws for unmapped or untabled models even when a CashInfo is set, because no
				// override is checked first.
				switch (CashShortType)
				{
					case CashShortType.Unknown:
						throw new MessageException("Nepodporovaný typ pokladne.");
					case CashShortType.EuroF2000TAlpha:
                        return 17;
					case CashShortType.EuroF2000TEAlpha:
                        return 24;
					case CashShortType.EuroF500THandy:
                        return 17;
					case CashShortType.EuroF500TXHandy:
                        return 24;
					case CashShortType.EuroF500TEHandy:
                        return 24;
					case CashShortType.EuroF2100:
					case CashShortType.EuroF200:
                        return 24; //24 znakov
					case CashShortType.EuroF100:
						return 18; //18 znakov
					case CashShortType.EuroF500FP:
						return 24;
                    case CashShortType.EuroF50Mini:
                        return 18;
                    case CashShortType.EuroF50Cash:
                        return 24;
                    case CashShortType.EuroF150Flexy:
                        return 42;
                    case CashShortType.EuroF50MiniE:
                        return 18;
                    case CashShortType.EuroF50CashE:
                        return 24;
                    case CashShortType.EuroF150FlexyE:
                        return 42;
                    case CashShortType.EuroF80BE:
                        return 42;
						// Uses the same message text as LengthName for unknown models.
						default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je nastavený počet znakov názvu položky.");
				}
			}			
		}

		/// <summary>
		/// Bar code length per model, again replaced by CashInfo.LengthBarCode when CashInfo is
		/// set; the older models use 7 or 9 and the F50, F150 and F80BE families use 18.
		/// </summary>
		public int LengthBarCode
		{
			get
			{
				// The override path returns before CashShortType is evaluated, so no model check
				// happens when CashInfo is present.
				if (CashInfo != null)
				{
					return CashInfo.LengthBarCode;
				}
				
				switch (CashShortType)
				{
					case CashShortType.Unknown:
						throw new MessageException("Nepodporovaný typ pokladne.");
					case CashShortType.EuroF2000TAlpha:
						return 7;
					case CashShortType.EuroF2000TEAlpha:
						return 9;
					case CashShortType.EuroF500THandy:
						return 7;
					case CashShortType.EuroF500TXHandy:
						return 7;
					case CashShortType.EuroF500TEHandy:
						return 9;
					case CashShortType.EuroF2100:
                        return 9;
					case CashShortType.EuroF100:
						return 9;
					case CashShortType.EuroF200:
						return 9;
					// EuroF500FP gets 1 from the table, unlike every other mapped model.
					case CashShortType.EuroF500FP:
						return 1;
                    case CashShortType.EuroF50Mini:
                        return 18;
                    case CashShortType.EuroF50Cash:
                        return 18;
                    case CashShortType.EuroF150Flexy:
                        return 18;
                    case CashShortType.EuroF50MiniE:
                        return 18;
                    case CashShortType.EuroF50CashE:
                        return 18;
                    case CashShortType.EuroF150FlexyE:
                        return 18;
                    case CashShortType.EuroF80BE:
                        return 18;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je nastavená dĺžka čiarového kódu.");
				}
			}
		}

		/// <summary>
		/// Plain flag with no side effects; changing it does not alter CountPLU or Timeout.
		/// </summary>
		public bool MemoryModule
		{
			get
			{
				return memoryModule;
			}
			set
			{
				memoryModule = value;
			}
		}

		/// <summary>
		/// Capacity of the PLU table; CashInfo.CountPlu wins when set, otherwise GetCountPLU is
		/// asked for the capacity without a memory module.
		/// </summary>
		public int CountPLU
		{
			get
			{
				if (CashInfo != null)
				{
					return CashInfo.CountPlu;
				}

				// Passing false here means the larger memory-module capacities of EuroF200TE/TX
				// and EuroF2100TE are never returned by this property.
				return GetCountPLU(CashType, false);
			}
		}

		/// <summary>
		/// Static capacity table keyed on the full CashType; isMemoryModule only matters for the
		/// F200 and F2100TE types, and any type not listed returns 0 rather than throwing.
		/// </summary>
		internal static int GetCountPLU(CashType cashType, bool isMemoryModule)
		{
			switch (cashType)
			{
                // EuroF200TE and EuroF200TX share a capacity: 2400 without the module, 10000 with
                // it.
                case CashType.EuroF200TE:
                case CashType.EuroF200TX:
                    if (isMemoryModule == false)
                        return 2400;
                    else
                        return 10000;
				case CashType.EuroF100T:
					return 1500;
					
					
				// EuroF2100TE: 6500 without the module, 21500 with it.
				case CashType.EuroF2100TE:
					if (isMemoryModule == false)
						return 6500;
					else
						return 21500;
					
				// The EuroF2000 and EuroF500 Handy types all share 7000 regardless of the module
				// flag.
				case CashType.EuroF2000T:
				case CashType.EuroF2000TE:
				case CashType.EuroF500THandy:
				case CashType.EuroF500TXHandy:
				case CashType.EuroF500TEHandy:
					return 7000;
					
				// EuroF500FP, EuroF50Cash and EuroF50CashE share the small capacity of 10.
				case CashType.EuroF500FP:
					return 10;

                case CashType.EuroF50Mini:
                case CashType.EuroF150Flexy:
                case CashType.EuroF50MiniE:
                case CashType.EuroF150FlexyE:
                    return 2000;

                case CashType.EuroF50Cash:
                case CashType.EuroF50CashE:
                    return 10;

                // Types with no case, such as EuroF80BE, return 0; callers get a zero capacity,
                // not an error.
                default:
					return 0;
			}
		}

		/// <summary>
		/// V sekundach
		/// </summary>
		public int Timeout
		{
			// Result is in seconds; the configured timeout applies up to 8000 PLUs, and above that
			// one extra second is added for every 4 PLUs beyond 8000.
			get
			{
				// Nothing in the built-in table exceeds 7000, so the extended branch is reached
				// only through a CashInfo value; a capacity of 0 also stays on this branch.
				if (this.CountPLU <= 8000)
				{
					return Config.Timeout;
				}
				else
				{
					// Integer division rounds down: with CountPLU 10000 the timeout grows by
					// (10000 - 8000) / 4 = 500 seconds, and with 8003 it grows by 0.
					return this.Config.Timeout+((this.CountPLU-8000) / 4);
				}
			}
		}

		/// <summary>
		/// Number of departments (DPT) per model, with CashInfo.CountDpt taking precedence when
		/// CashInfo is set.
		/// </summary>
		public int CountDPT
		{
			get
			{
				if (CashInfo != null)
				{
					return CashInfo.CountDpt;
				}
				
				// Values range from 2 for the F50 Cash models to 30 for the F500, F2100 and F200
				// families.
				switch (CashShortType)
				{
					case CashShortType.Unknown:
						throw new MessageException("Nepodporovaný typ pokladne.");
					case CashShortType.EuroF2000TAlpha:
						return 8;
					case CashShortType.EuroF2000TEAlpha:
						return 8;
					case CashShortType.EuroF500THandy:
						return 30;
					case CashShortType.EuroF500TXHandy:
						return 30;
					case CashShortType.EuroF500TEHandy:
						return 30;
					case CashShortType.EuroF2100:
						return 30;
					case CashShortType.EuroF100:
						return 10;
					case CashShortType.EuroF200:
						return 30;
					case CashShortType.EuroF500FP:
						return 30;
                    case CashShortType.EuroF50Mini:
                        return 20;
                    case CashShortType.EuroF50Cash:
                        return 2;
                    case CashShortType.EuroF150Flexy:
                        return 20;
                    case CashShortType.EuroF50MiniE:
                        return 20;
                    case CashShortType.EuroF50CashE:
                        return 2;
                    case CashShortType.EuroF150FlexyE:
                        return 20;
                    case CashShortType.EuroF80BE:
                        return 20;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je napĺňanie DPT podporovené.");
				}
			}
		}

		/// <summary>
		/// Only EuroF2100 (72) and EuroF200 (20) have programmable keys here, matching the models
		/// CanCommand accepts for SendQuickPLU and ReadQuickPLU.
		/// </summary>
		public int CountQuickPLU
		{
			get
			{
				// Every other model, including ones with a mapping, throws, so call CanCommand or
				// catch MessageException before reading this.
				switch (CashShortType)
				{
					case CashShortType.EuroF2100:
						return 72;
					case CashShortType.EuroF200:
						return 20;
					default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je napĺňanie programovateľných kláves podporovené.");
				}
			}
		}

		/// <summary>
		/// Per-model count used when reading PLUs in packets; no CashInfo override exists for this
		/// or the other packet properties below.
		/// </summary>
		public int CountReadPLUInPacket
		{
			get
			{
				// The F50, F150 and F80BE families share one value with EuroF500FP, 39.
				switch (this.CashShortType)
				{
					case CashShortType.EuroF2000TAlpha:
						return 43;

					case CashShortType.EuroF2000TEAlpha:
						return 32;

					case CashShortType.EuroF500THandy:
						return 43;

					case CashShortType.EuroF500TXHandy:
						return 33;


					case CashShortType.EuroF500TEHandy:
						return 32;

					case CashShortType.EuroF2100:
						return 32;

					case CashShortType.EuroF100:
						return 41;
					case CashShortType.EuroF200:
						return 32;
					case CashShortType.EuroF500FP:
						return 39;
                    case CashShortType.EuroF50Mini:
                    case CashShortType.EuroF150Flexy:
                    case CashShortType.EuroF50Cash:
                    case CashShortType.EuroF50MiniE:
                    case CashShortType.EuroF150FlexyE:
                    case CashShortType.EuroF50CashE:
                    case CashShortType.EuroF80BE:
                        return 39;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je čítanie PLU podporovené.");
				}
			}
		}

		/// <summary>
		/// Per-model online packet length; 28 for EuroF2000TAlpha and EuroF500THandy, 38 for the
		/// TE/TX and F2100, F200 and F500FP models, and 32 for EuroF100 and the newer families.
		/// </summary>
		public int OnlinePacketLength
		{
			get
			{
				// Models without an entry throw; the message text repeats the one used by
				// CountReadReportPLUInPacket.
				switch (this.CashShortType)
				{
					case CashShortType.EuroF2000TAlpha:
						return 28;

					case CashShortType.EuroF2000TEAlpha:
						return 38; //38 znakov

					case CashShortType.EuroF500THandy:
						return 28;

					case CashShortType.EuroF500TXHandy:
						return 38; //38 znakov


					case CashShortType.EuroF500TEHandy:
						return 38;

					case CashShortType.EuroF2100:
						return 38;

					case CashShortType.EuroF100:
						return 32;

					case CashShortType.EuroF200:
						return 38;
					case CashShortType.EuroF500FP:
						return 38;
                    case CashShortType.EuroF50Mini:
                    case CashShortType.EuroF150Flexy:
                    case CashShortType.EuroF50Cash:
                    case CashShortType.EuroF50MiniE:
                    case CashShortType.EuroF150FlexyE:
                    case CashShortType.EuroF50CashE:
                    case CashShortType.EuroF80BE:
                        return 32;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je čítanie správy PLU podporovené.");
				}
			}
		}

		/// <summary>
		/// Per-model count for reading the PLU report in packets; the newer families share 29 with
		/// EuroF500FP.
		/// </summary>
		public int CountReadReportPLUInPacket
		{
			get
			{
				switch (this.CashShortType)
				{
					case CashShortType.EuroF2000TAlpha:
						return 32;

					case CashShortType.EuroF2000TEAlpha:
						return 25;

					case CashShortType.EuroF500THandy:
						return 32;

					case CashShortType.EuroF500TXHandy:
						return 26;


					case CashShortType.EuroF500TEHandy:
						return 25;

					case CashShortType.EuroF2100:
						return 25;

					case CashShortType.EuroF100:
						return 31;
					case CashShortType.EuroF200:
						return 25;
					case CashShortType.EuroF500FP:
						return 29;
                    case CashShortType.EuroF50Mini:
                    case CashShortType.EuroF150Flexy:
                    case CashShortType.EuroF50Cash:
                    case CashShortType.EuroF50MiniE:
                    case CashShortType.EuroF150FlexyE:
                    case CashShortType.EuroF50CashE:
                    case CashShortType.EuroF80BE:
                        return 29;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je čítanie správy PLU podporovené.");
				}
			}
		}

		/// <summary>
		/// Per-model count for reading sold PLUs in packets; EuroF2000TEAlpha stands out with 7,
		/// while the newer families share 28 with EuroF500FP.
		/// </summary>
		public int CountReadSaledPLUInPacket
		{
			get
			{
				switch (this.CashShortType)
				{
					case CashShortType.EuroF2000TAlpha:
						return 31;

					case CashShortType.EuroF2000TEAlpha:
						return 7;

					case CashShortType.EuroF500THandy:
						return 31;

					case CashShortType.EuroF500TXHandy:
						return 25;


					case CashShortType.EuroF500TEHandy:
						return 24;

					case CashShortType.EuroF2100:
						return 24;

					case CashShortType.EuroF100:
						return 29;
					case CashShortType.EuroF200:
						return 24;
					case CashShortType.EuroF500FP:
						return 28;
                    case CashShortType.EuroF50Mini:
                    case CashShortType.EuroF150Flexy:
                    case CashShortType.EuroF50Cash:
                    case CashShortType.EuroF50MiniE:
                    case CashShortType.EuroF150FlexyE:
                    case CashShortType.EuroF50CashE:
                    case CashShortType.EuroF80BE:
                        return 28;
                    default:
						throw new MessageException("Pre pokladňu " + GetCashName() + " nie je čítanie predaných PLU s nenulovou hodnotou podporovené.");
				}
			}
		}

		/// <summary>
		/// Gate to call before an operation: it returns normally when the current model supports
		/// cmd and otherwise throws MessageException, so a refusal is reported only through that
		/// exception.
		/// </summary>
		public void CanCommand(Commnad cmd)
		{
			// Every branch that switches on CashShortType evaluates it first, so an unmapped
			// CashType throws from GetCashShortType here even for commands whose inner switch
			// allows everything.
			switch (cmd)
			{
				// None is treated like an unknown command and always throws.
				case Commnad.None:
					throw new MessageException("Pokladňa požiadala o vykonanie neznámej operácie.");

				// Online sale is refused for EuroF50Mini, EuroF50Cash, EuroF50MiniE and
				// EuroF50CashE, which fall to the default branch.
				case Commnad.OnLine:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
							break;
						case CashShortType.EuroF2000TEAlpha:
							break;
						case CashShortType.EuroF500THandy:
							break;
						case CashShortType.EuroF500TXHandy:
							break;
						case CashShortType.EuroF500TEHandy:
							break;
						case CashShortType.EuroF500FP:
							break;
						case CashShortType.EuroF2100:
							break;
						case CashShortType.EuroF100:
							break;
						case CashShortType.EuroF200:
						    break;
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje on-line predaj.");
					}
					break;
				// The day report is allowed for all sixteen mapped short types.
				case Commnad.DayReport:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
							break;
						case CashShortType.EuroF2000TEAlpha:
							break;
						case CashShortType.EuroF500THandy:
							break;
						case CashShortType.EuroF500TXHandy:
							break;
						case CashShortType.EuroF500TEHandy:
							break;
						case CashShortType.EuroF500FP:
							break;
						case CashShortType.EuroF2100:
							break;
						case CashShortType.EuroF100:
							break;
						case CashShortType.EuroF200:
							break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje dennú uzávierku.");
					}
					break;
				// The month report is refused for every model; the only branch left throws after
				// the model has been resolved.
				case Commnad.MonthReport:
					switch (CashShortType)
					{
						default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje mesačnú uzávierku.");
					}
				// Setting the secondary currency rate always throws as well, with a separate
				// message when the short type is Unknown.
				case Commnad.SecondaryCurse:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje nastavenie kurzu sekundárnej meny.");
					}
				// Reading PLUs is allowed for all mapped short types.
				case Commnad.ReadPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                           break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;

                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje čítanie PLU");
					}
					break;
				// Filling PLUs with quantity is allowed for every mapped short type except
				// EuroF100, which has no case here and throws.
				case Commnad.SetPLUWithQuantity:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF200:
                            break;    
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje naplnenie PLU s množstvom.");
					}
					break;

				// Filling PLUs without quantity is allowed for all mapped short types, including
				// EuroF100.
				case Commnad.SetPLUWithoutQuantity:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
                            break;
						case CashShortType.EuroF200:
						case CashShortType.EuroF100:
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje naplnenie PLU s množstvom.");
					}
					break;

				// The sold-PLU count, PLU report, sold-PLU read and sold-PLU delete checks all
				// accept the same set: every mapped short type.
				case Commnad.ReadCountSaledPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                            break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje zistenie počtu PLU denného predaja s nenulovým množstvom.");
					}
					break;

				case Commnad.ReadReportPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                            break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje prečítanie správy PLU aj s nulovým predajom.");
					}
					break;

				case Commnad.ReadSaledPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                            break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje prečítanie denného predaja s nenulovým množstvom.");
					}
					break;

				case Commnad.DeleteSaledPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                            break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje vymazanie denného predaja.");
					}
					break;

				// The journal checks switch on the full CashType and accept only the older types
				// listed; EuroF50Mini, EuroF50Cash, the F150 Flexy types, the E variants and
				// EuroF80BE fall to default and throw.
				case Commnad.JournalSize:
					switch (this.CashType)
					{
						case CashType.EuroF2000T:
							break;
						case CashType.EuroF2000TE:
							break;
						case CashType.EuroF500FP:
							break;
						case CashType.EuroF500THandy:
							break;
						case CashType.EuroF500TXHandy:
							break;
						case CashType.EuroF500TEHandy:
							break;
                        case CashType.EuroF200TE:
                        case CashType.EuroF200TX:
							break;
                        case CashType.EuroF100T:
                            break;
                        case CashType.EuroF2100TE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje zistenie dĺžky žurnálu.");
					}
					break;

				// Same accepted list as JournalSize; keep the five journal commands in step when
				// adding a model.
				case Commnad.ReadTextJournal:
					switch (this.CashType)
					{
						case CashType.EuroF2000T:
							break;
						case CashType.EuroF2000TE:
							break;
						case CashType.EuroF500FP:
							break;
						case CashType.EuroF500THandy:
							break;
						case CashType.EuroF500TXHandy:
							break;
						case CashType.EuroF500TEHandy:
							break;
                        case CashType.EuroF200TE:
                        case CashType.EuroF200TX:
							break;
                        case CashType.EuroF100T:
                            break;
                        case CashType.EuroF2100TE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje vyčítanie el. žurnálu.");
					}
					break;

				case Commnad.ReadAndDeleteTextJournal:
					switch (this.CashType)
					{
						case CashType.EuroF2000T:
							break;
						case CashType.EuroF2000TE:
							break;
						case CashType.EuroF500FP:
							break;
						case CashType.EuroF500THandy:
							break;
						case CashType.EuroF500TXHandy:
							break;
						case CashType.EuroF500TEHandy:
							break;
                        case CashType.EuroF200TE:
                        case CashType.EuroF200TX:
							break;
                        case CashType.EuroF100T:
                            break;
                        case CashType.EuroF2100TE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje čítanie (s vymazaním) el. žurnálu.");
					}
					break;

				// The deletion checks reuse the read-and-delete message text for refusals.
				case Commnad.DeleteTextJournal:
					switch (this.CashType)
					{
						case CashType.EuroF2000T:
							break;
						case CashType.EuroF2000TE:
							break;
						case CashType.EuroF500FP:
							break;
						case CashType.EuroF500THandy:
							break;
						case CashType.EuroF500TXHandy:
							break;
						case CashType.EuroF500TEHandy:
							break;
                        case CashType.EuroF200TE:
                        case CashType.EuroF200TX:
							break;
                        case CashType.EuroF100T:
                            break;
                        case CashType.EuroF2100TE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje čítanie (s vymazaním) el. žurnálu.");
					}
					break;

				case Commnad.DeleteBinaryJournal:
					switch (this.CashType)
					{
						case CashType.EuroF2000T:
							break;
						case CashType.EuroF2000TE:
							break;
						case CashType.EuroF500FP:
							break;
						case CashType.EuroF500THandy:
							break;
						case CashType.EuroF500TXHandy:
							break;
						case CashType.EuroF500TEHandy:
							break;
                        case CashType.EuroF200TE:
                        case CashType.EuroF200TX:
							break;
                        case CashType.EuroF100T:
                            break;
                        case CashType.EuroF2100TE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje čítanie (s vymazaním) el. žurnálu.");
					}
					break;

				// Sending unit items and sending departments are allowed for all mapped short
				// types.
				case Commnad.SendUnitItem:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                            break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje naplnenie merných jednotiek.");
					}
					break;

				case Commnad.SendDPT:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2000TAlpha:
                            break;

						case CashShortType.EuroF2000TEAlpha:
                            break;

						case CashShortType.EuroF500THandy:
                            break;

						case CashShortType.EuroF500TXHandy:
                            break;

						case CashShortType.EuroF500TEHandy:
                            break;
						case CashShortType.EuroF500FP:
                            break;

						case CashShortType.EuroF2100:
						case CashShortType.EuroF100:
						case CashShortType.EuroF200:
                            break;
                        case CashShortType.EuroF50Mini:
                        case CashShortType.EuroF150Flexy:
                        case CashShortType.EuroF50Cash:
                        case CashShortType.EuroF50MiniE:
                        case CashShortType.EuroF150FlexyE:
                        case CashShortType.EuroF50CashE:
                        case CashShortType.EuroF80BE:
                            break;
                        default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje naplnenie tovarových skupín.");
					}
					break;

				// Only EuroF2100 and EuroF200 accept writing programmable keys, in line with
				// CountQuickPLU.
				case Commnad.SendQuickPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2100:
						case CashShortType.EuroF200:
							break;
						default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje naplnenie programovateľných kláves.");
					}
					break;

				// Reading programmable keys uses the same two models as writing them.
				case Commnad.ReadQuickPLU:
					switch (CashShortType)
					{
						case CashShortType.Unknown:
							throw new MessageException("Nepodporovaný typ pokladne.");
						case CashShortType.EuroF2100:
						case CashShortType.EuroF200:
							break;
						default:
							throw new MessageException("Pokladňa " + GetCashName() + " nepodporuje prečítanie programovateľných kláves.");
					}
					break;

				// This and the following commands up to ReadFiscalInfo allow every model; their
				// empty switches still evaluate CashShortType, so only an unmapped CashType can
				// make them throw.
				case Commnad.ReadDPH:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;

				case Commnad.SendDPH:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;

				case Commnad.ReadSystemFlag:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;

				case Commnad.ReadUnitItems:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;
				
				case Commnad.OpenCashDrawer:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;
				
				case Commnad.ReadInfo:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;
				case Commnad.ReadFiscalInfo:
					switch (CashShortType)
					{
						default:
							break;
					}
					break;
				// Cash in/out is accepted only for EuroF500FP; the refusal message tells the user
				// to make the deposit by hand on the register.
				case Commnad.CashInOut:
                    switch (CashShortType)
                    {
                        case CashShortType.EuroF500FP:
                            break;
                        default:
                            throw new MessageException("Pokladňa " + GetCashName() +
                                                       " nepodporuje vklad/výber v hotovosti. Vklad musíte spraviť ručne na pokladni.");
                    }
					break;

				// Any command value not handled above is treated as an unknown operation.
				default:
					throw new MessageException("Pokladňa požiadala o vykonanie neznámej operácie.");
			}
		}
		
		/// <summary>
		/// Instance shortcut that builds the flag object for this object's model through the static
		/// overload.
		/// </summary>
		public PLUFlag CreatePLUFlag()
		{
			return CreatePLUFlag(this.CashType);
		}
		
		/// <summary>
		/// Factory returning a new PLU flag object suited to the model; it can be used without a
		/// CashOptions instance because it needs only the CashType.
		/// </summary>
		public static PLUFlag CreatePLUFlag(CashType cashType)
		{
			// Mapping goes through GetCashShortType, so an unmapped CashType throws there before
			// any flag is created.
			switch (CashOptions.GetCashShortType(cashType))
			{
				case CashShortType.EuroF2000TAlpha:
					return new PLUFlag200_500_2000();

				case CashShortType.EuroF2000TEAlpha:
					return new PLUFlag200_500_2000();

				case CashShortType.EuroF500THandy:
					return new PLUFlag200_500_2000();

				case CashShortType.EuroF500TXHandy:
					return new PLUFlag200_500_2000();

				case CashShortType.EuroF500TEHandy:
					return new PLUFlag200_500_2000();

				case CashShortType.EuroF2100:
					return new PLUFlag200_500_2000();

				// EuroF100 is the only model given PLUFlag100; the EuroF2000, EuroF500, EuroF2100
				// and EuroF200 models share PLUFlag200_500_2000.
				case CashShortType.EuroF100:
					return new PLUFlag100();

				case CashShortType.EuroF200:
					return new PLUFlag200_500_2000();

				case CashShortType.EuroF500FP:
					return new PLUFlag200_500_2000();

                // EuroF50Mini, both F150 Flexy types, EuroF50MiniE and EuroF80BE use
                // PLUFlag50Mini.
                case CashShortType.EuroF50Mini:
                    return new PLUFlag50Mini();
                case CashShortType.EuroF150Flexy:
                    return new PLUFlag50Mini();
                // Both F50 Cash types get PLUFlag50Cash.
                case CashShortType.EuroF50Cash:
                    return new PLUFlag50Cash();
                case CashShortType.EuroF50MiniE:
                    return new PLUFlag50Mini();
                case CashShortType.EuroF150FlexyE:
                    return new PLUFlag50Mini();
                case CashShortType.EuroF50CashE:
                    return new PLUFlag50Cash();
                case CashShortType.EuroF80BE:
                    return new PLUFlag50Mini();
                default:
					throw new MessageException("Pre pokladňu " + GetCashName(cashType) + " nie je práca s príznakmi PLU podporovená.");
			}
		}
		
		/// <summary>
		/// Every mapped short type receives a new DPTFlagEuro, so the switch matters only for
		/// rejecting models that have no case.
		/// </summary>
		public DPTFlag CreateDPTFlag()
		{
			switch (CashShortType)
			{
				case CashShortType.EuroF2000TAlpha:
					return new DPTFlagEuro();

				case CashShortType.EuroF2000TEAlpha:
					return new DPTFlagEuro();

				case CashShortType.EuroF500THandy:
					return new DPTFlagEuro();

				case CashShortType.EuroF500TXHandy:
					return new DPTFlagEuro();

				case CashShortType.EuroF500TEHandy:
					return new DPTFlagEuro();

				case CashShortType.EuroF2100:
					return new DPTFlagEuro();

				case CashShortType.EuroF100:
					return new DPTFlagEuro();

				case CashShortType.EuroF200:
					return new DPTFlagEuro();
					
				case CashShortType.EuroF500FP:
					return new DPTFlagEuro();

                case CashShortType.EuroF50Mini:
                    return new DPTFlagEuro();

                case CashShortType.EuroF150Flexy:
                    return new DPTFlagEuro();

                case CashShortType.EuroF50Cash:
					return new DPTFlagEuro();

               case CashShortType.EuroF50MiniE:
                    return new DPTFlagEuro();

                case CashShortType.EuroF150FlexyE:
                    return new DPTFlagEuro();

                case CashShortType.EuroF50CashE:
					return new DPTFlagEuro();

                case CashShortType.EuroF80BE:
                    return new DPTFlagEuro();

                default:
					throw new MessageException("Pre pokladňu " + GetCashName() + " nie je práca s príznakmi tovarových skupín podporovená.");
			}
		}

		/// <summary>
		/// Folds the full CashType into the short type used by most switches; EuroF200TX and
		/// EuroF200TE both become EuroF200, and every other listed type maps to exactly one short
		/// type.
		/// </summary>
		public static CashShortType GetCashShortType(CashType cashType)
		{
			switch (cashType)
			{
				case CashType.EuroF100T:
					return CashShortType.EuroF100;

                // Because both F200 types collapse here, members that must tell them apart switch
                // on CashType instead.
                case CashType.EuroF200TX:
                case CashType.EuroF200TE:
                    return CashShortType.EuroF200;

                case CashType.EuroF2100TE:
					return CashShortType.EuroF2100;

				case CashType.EuroF2000T:
					return CashShortType.EuroF2000TAlpha;

				case CashType.EuroF2000TE:
					return CashShortType.EuroF2000TEAlpha;

				case CashType.EuroF500FP:
					return CashShortType.EuroF500FP;

				case CashType.EuroF500THandy:
					return CashShortType.EuroF500THandy;

				case CashType.EuroF500TXHandy:
					return CashShortType.EuroF500TXHandy;

				case CashType.EuroF500TEHandy:
					return CashShortType.EuroF500TEHandy;

                case CashType.EuroF50Mini:
                    return CashShortType.EuroF50Mini;
                case CashType.EuroF150Flexy:
                    return CashShortType.EuroF150Flexy;
                case CashType.EuroF50Cash:
                    return CashShortType.EuroF50Cash;
                case CashType.EuroF50MiniE:
                    return CashShortType.EuroF50MiniE;
                case CashType.EuroF150FlexyE:
                    return CashShortType.EuroF150FlexyE;
                case CashType.EuroF50CashE:
                    return CashShortType.EuroF50CashE;
                case CashType.EuroF80BE:
                    return CashShortType.EuroF80BE;
                // Any type without a case throws, so this method never returns
                // CashShortType.Unknown.
                default:
					throw new MessageException("Nepodporovaný typ pokladne.");
			}
		}

		/// <summary>
		/// Instance form used in the exception messages, based on the cashType captured at
		/// construction.
		/// </summary>
		internal string GetCashName()
		{
			return GetCashName(this.cashType);
		}

		/// <summary>
		/// Wraps the text from clsComm.GetDescription for the type in single quotes so it stands
		/// out inside the messages.
		/// </summary>
		internal static string GetCashName(CashType cashType)
		{
			return "'" + clsComm.GetDescription(cashType) + "'";
		}
	}
}
