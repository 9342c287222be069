/*
 * Builds text command frames for a fiscal printer, writes them to the port and checks the
 * printer's reply after each command. Most print helpers first clean their arguments: they cut
 * pre/post lines to 3 characters, pass text through ConvertToFMChar and round amounts. They then
 * set a font attribute group, call SendCommand and read the reply with ReceiveBool. SendCommand
 * encodes the command name, "REQ" and each parameter as HT-separated fields in code page 1250, and
 * ComSendSequence connects and opens the port when needed. ReceiveParams treats reply field 2 as
 * the status: "0" passes, "901"–"903" raise BillPrintedButWarningException, and other codes go to
 * ThrowEx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tools;
using Tools.Devices;
using Tools.Enums;
using Tools.Exception;
using Tools.Xml;

namespace Galviren.Classes.Device.Elfp
{
	public partial class Elfp : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, Galviren.Classes.Device.Elfp.IEKasaRegisterLocation
	{
		/// <summary>
		/// Prints one item line. A negative quantity sets issale, which picks "pRIR" and the
		/// return-item font group. Price, quantity and unit price are then sent as absolute values,
		/// so the sign is carried only by the command choice. In eKasa mode the field list gains an
		/// exemption-reason slot after VatId and a link slot after the unit name.
		/// </summary>
		private void LowPrintRecItem(string description, decimal itemPrice, decimal quantity,
			VatEntry dph, decimal? unitPrice, string unitName, string preLine, string postLine, FontAttribute fontAtt, BillItem item)
		{
			bool issale = quantity < 0;

			string cmd;

			if (issale)
				cmd = "pRIR"; // Tlač riadku položky-vratka
			else
				cmd = "pRI";  //Tlač riadku položky (konstanty, string, konstanta, IČP, číslo?, string, string)

			// Pre and post lines are cut to their first 3 characters, e.g. "ABCDE" becomes "ABC".
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
			{
				postLine = postLine.Substring(0, 3);
			}
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
			{
				preLine = preLine.Substring(0, 3);
			}
			// Unit names are not cut: a name longer than 3 characters is dropped to empty. A
			// 3-character name is also dropped when ToInt on its first character yields a value,
			// e.g. "1ks".
			if (!string.IsNullOrEmpty(unitName) && unitName.Length > 3)
			{
				unitName = "";
			}
			else if (!string.IsNullOrEmpty(unitName) && unitName.Length == 3 && (unitName[0]).ToString().ToInt().HasValue)
			{
				unitName = "";
			}
			if (!string.IsNullOrEmpty(description) && description.Length > 80)	//Ak je znakov v popise viac ako 80 orezat na 80
			{
				description = description.Substring(0, 80);
			}

			// Rounding to 3 decimals happens before Math.Abs, e.g. -2.5004 becomes -2.500 and then
			// 2.500.
			itemPrice = Math.Abs(Round(itemPrice, 3));
			quantity = Math.Abs(Round(quantity, 3));
			if (unitPrice.HasValue)
			{
				unitPrice = Math.Abs(Round(unitPrice.Value, 3));
			}

			// Conversion runs after the length cuts, so the 80-character limit applies to the text
			// before conversion.
			unitName = ConvertToFMChar(unitName);
			description = ConvertToFMChar(description);

			SetFontAttribute(issale ? FontAttributeGroup.FP_FAG_RETURN_ITEM : FontAttributeGroup.FP_FAG_ITEM, fontAtt);

			if (!IsEKasa)
			{
				// A null unitPrice goes out as an empty field, because SendCommand writes only the
				// separator for null parameters.
				SendCommand(cmd,
				description,
				itemPrice,
				quantity,
				dph.VatId,
				unitPrice,
				unitName,
				preLine,
				postLine);
			}
			else
			{
				// An exemption reason is sent only for a nontaxable VAT entry when the item's Dph
				// is zero. Otherwise the slot gets "".
				int? excuse = dph.VatType == VatEntryType.FP_VF_NONTAXABLE && item.Dph.Value == 0 ? (int?)item.VATExcludeReason : (int?)null;
				// The link is filled only for issale lines that are not returnable containers and
				// have a non-empty CanceledLink.
				string link = issale && !item.ReturnableContainer && !string.IsNullOrEmpty(item.CanceledLink) ? item.CanceledLink : "";

				if (!excuse.HasValue)
				{
					SendCommand(cmd,
						description,
						itemPrice,
						quantity,
						dph.VatId,
						"",
						unitPrice,
						unitName,
						link,
						preLine,
						postLine);
				}
				else
				{
					SendCommand(cmd,
					description,
					itemPrice,
					quantity,
					dph.VatId,
					excuse.Value,
					unitPrice,
					unitName,
					link,
					preLine,
					postLine);
				}
			}
			// Every command is followed by reading its reply. A non-zero status makes
			// ReceiveParams throw here, so a failed line raises an exception instead of returning
			// quietly.
			ReceiveBool();
		}

		/// <summary>
		/// Sends a voucher line with "pRISPV". Unlike item lines, the price is always sent as an
		/// absolute value under the item font group, with no return variant.
		/// </summary>
		private void LowPrintRecVoucher(string voucherNo, decimal itemPrice, int vatId, string preLine, string postLine, FontAttribute fontAtt, BillItem item)
		{
			string cmd;
			cmd = "pRISPV";

			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
			{
				postLine = postLine.Substring(0, 3);
			}
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
			{
				preLine = preLine.Substring(0, 3);
			}

			if (!string.IsNullOrEmpty(voucherNo) && voucherNo.Length > 50)	//Ak je znakov v popise viac ako 50 orezat na 50
			{
				voucherNo = voucherNo.Substring(0, 50);
			}

			itemPrice = Math.Abs(Round(itemPrice, 3));

			voucherNo = ConvertToFMChar(voucherNo);

			SetFontAttribute(FontAttributeGroup.FP_FAG_ITEM, fontAtt);

			// The exemption reason is chosen by the numeric vatId (neither 5 nor 4) and a zero
			// item Dph, not by the VAT entry type as on item lines.
			int? excuse = vatId != 5 && vatId != 4 && item.Dph.Value == 0 ? (int?)item.VATExcludeReason : (int?)null;

			if (!excuse.HasValue)
			{
				SendCommand(cmd,
					itemPrice,
					vatId,
					voucherNo,
					"",
					preLine,
					postLine);
			}
			else
			{
				SendCommand(cmd,
					itemPrice,
					vatId,
					voucherNo,
					excuse.Value,
					preLine,
					postLine);
			}
			ReceiveBool();
		}

		/// <summary>
		/// The payment id is appended only when one is given. The amount goes out unrounded and
		/// with its sign.
		/// </summary>
		private void LowPrintRecCash(decimal amount, int? paymentID)
		{
			if (paymentID != null)
				SendCommand("pRC", amount, paymentID.Value);
			else
				SendCommand("pRC", amount);
			ReceiveBool();
		}

		/// <summary>
		/// Sends an item adjustment. FP_ADJ_NONE returns before anything is sent, and the amount is
		/// passed without rounding or Math.Abs.
		/// </summary>
		private void LowPrintRecItemAdjustment(AdjustmentType type, string description, decimal amount, int vatId, string preLine, string postLine, FontAttribute fontAtt, BillItem item)
		{
			if (type == AdjustmentType.FP_ADJ_NONE)
			{
				return;
			}

			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
			{
				postLine = postLine.Substring(0, 3);
			}
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
			{
				preLine = preLine.Substring(0, 3);
			}

			description = ConvertToFMChar(description);
			// An empty description after conversion is replaced by a single space, so the field is
			// never empty.
			if (string.IsNullOrEmpty(description))
			{
				description = " ";
			}

			SetFontAttribute(FontAttributeGroup.FP_FAG_ADJUSTMENT, fontAtt);

			if (!IsEKasa)
			{
				SendCommand("pRIA", (int)type, description, amount, vatId, preLine, postLine);
			}
			else
			{
				// In eKasa mode a null excuse still takes its position and is written as an empty
				// field.
				int? excuse = vatId != 5 && item.Dph.Value == 0 ? (int?)item.VATExcludeReason : (int?)null;
				SendCommand("pRIA", (int)type, description, amount, vatId, excuse, preLine, postLine);
			}
			ReceiveBool();
		}

		/// <summary>
		/// Sends one adjustment spread over VAT groups. It does nothing for FP_ADJ_NONE or a null
		/// or empty package list.
		/// </summary>
		private void LowPrintRecPackageAdjustment(AdjustmentType type, string description, List<PackageAdjustmentDef> adjustmentPackages, string preLine, string postLine, FontAttribute fontAtt)
		{
			if (type == AdjustmentType.FP_ADJ_NONE)
			{
				return;
			}
			if (adjustmentPackages == null || adjustmentPackages.Count < 1)
			{
				return;
			}

			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
			{
				postLine = postLine.Substring(0, 3);
			}
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
			{
				preLine = preLine.Substring(0, 3);
			}

			description = ConvertToFMChar(description);
			if (string.IsNullOrEmpty(description))
			{
				description = " ";
			}

			//Necháme sčítanie rovnakých skupín danov v rovnakých packagoch na daňovej klase.
			adjustmentPackages = adjustmentPackages.GroupBy(a => a.VatId).Select(g => new PackageAdjustmentDef()
			{
				VatId = g.Key,
				Amount = g.Sum(x => x.Amount)
			}).ToList();

			SetFontAttribute(FontAttributeGroup.FP_FAG_PACKAGE, fontAtt);

			// The packages are first merged by VatId and then written as "id,amount" pairs joined
			// by ";". For example, (1, 2.50), (1, 1.00) and (2, 0.30) become "1,3.50;2,0.30", with
			// any decimal comma turned into a dot.
			string str = (adjustmentPackages.Select(x => string.Format("{0},{1}", x.VatId, x.Amount.ToString().Replace(",", ".")))).ToList().Join(";");
			SendCommand("pRPA", (int)type, description, str, preLine, postLine);			
			ReceiveBool();
		}

		/// <summary>
		/// FP_MSG_NONE sends nothing. NonFiscal uses "pN" with the text only, and every other type
		/// uses "pRM" with the type as an integer.
		/// </summary>
		private void LowPrintMessage(MessageType type, string message)
		{
			if (type == MessageType.FP_MSG_NONE)
			{
				return;
			}

			if(type == MessageType.NonFiscal)
			{
				SendCommand("pN", message);//Tlač nefiškálnej správy (text)
			}
			else
			{
				SendCommand("pRM", (int)type, message);//Tlač fiškálnej správy (konstanta, text)
			}
			ReceiveBool();
		}

		/// <summary>
		/// Prints the receipt total together with a payment amount and description.
		/// </summary>
		private void LowPrintRecTotal(decimal total, decimal? payment, string paymentDescription, string preLine, string postLine, int? paymentId)
		{
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
			{
				postLine = postLine.Substring(0, 3);
			}
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
			{
				preLine = preLine.Substring(0, 3);
			}

			paymentDescription = ConvertToFMChar(paymentDescription);
			// The description defaults to "Platba" when conversion leaves it empty.
			if (string.IsNullOrEmpty(paymentDescription))
			{
				paymentDescription = "Platba";
			}

			// Under protocol 50 with payment registration, the description field carries the
			// payment id instead of text. For example, paymentId 3 sends "3", while null or 0
			// sends "1".
			if (PropIsProtocol50 && PropPaymentsRegistration)
			{
				paymentDescription = "1";
				if (paymentId != null && paymentId.Value > 0)
				{
					paymentDescription = paymentId.Value.ToString();
				}
			}

			// A zero or negative payment is sent as an empty field. A null payment stays null,
			// because the lifted comparison is false.
			if (payment <= 0)
			{
				payment = null;
			}
				
			SendCommand("pRT", total, payment, paymentDescription, preLine, postLine);
			ReceiveBool();
		}

		private void LowPrintRecVoid(string description)
		{
			SendCommand("pRV", description);
			ReceiveBool();
		}

		/// <summary>
		/// The clear runs under the longer config.ReadTimeoutJournal for both send and reply. The
		/// finally block restores ReadTimeout even when the reply throws.
		/// </summary>
		private void LowClearJournal(JournalType type)
		{
			try
			{
				SetReadTimeout(config.ReadTimeoutJournal);
				SendCommand("cJ", (int)type);			//Vymaže fiškálny obsah ekonomickej pamäti  - clear Journal
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}

		private void LowConfirmJournalStorageContent(JournalType type, string journalHash)
		{
			SendCommand("cJSC", (int)type, journalHash);
			ReceiveBool();
		}

		/// <summary>
		/// Same timeout handling as LowClearJournal: the journal timeout covers the send and the
		/// reply, and the normal timeout is always restored.
		/// </summary>
		private void LowExportJournal(JournalType type)
		{
			try
			{
				SetReadTimeout(config.ReadTimeoutJournal);
				SendCommand("eJ", (int)type);
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}

		/// <summary>
		/// Returns the first data field of the reply, which is field 3 after the three header
		/// fields.
		/// </summary>
		private string LowGetJournalLine(JournalType type, int lineNo)
		{
			SendCommand("gJL", (int)type, lineNo);	//Požiadavka na riadok ekonomickej pamäti - get Jurnal Line
			return ReceivePar1();
		}

		/// <summary>
		/// Reads two data fields, in order: business day count, then journal line count.
		/// </summary>
		private JournalStorageInfo LowGetJournalStorageInfoJournal(JournalType type)
		{
			JournalStorageInfo info = new JournalStorageInfo();

			SendCommand("gJSI", (int)type);
			var par = ReceivePars(2);
			info.BusinessDayCount = (int)GlobalGalviren.ConvertType(par[0], typeof(int));
			info.JournalLineCount = (int)GlobalGalviren.ConvertType(par[1], typeof(int));
			return info;
		}

		/// <summary>
		/// Reads five data fields: document count, start line, end line, date (index 3) and
		/// business day id (index 4). The id is set before the date is parsed, so a date that
		/// cannot be read as ddMMyyyy raises a warning that names that id and lists the raw fields.
		/// </summary>
		private BusinessDayStorageInfo LowGetBusinessDayJournalInfo(JournalType type, int dayStorageIndex)
		{
			BusinessDayStorageInfo info = new BusinessDayStorageInfo();

			SendCommand("gBDJI", (int)type, dayStorageIndex);
			var par = ReceivePars(5);
			info.DocumentCount = (int)GlobalGalviren.ConvertType(par[0], typeof(int));
			info.StartLineNumber = (int)GlobalGalviren.ConvertType(par[1], typeof(int));
			info.EndLineNumber = (int)GlobalGalviren.ConvertType(par[2], typeof(int));
			info.BusinessDayID = (int)GlobalGalviren.ConvertType(par[4], typeof(int));

			var date = GlobalGalviren.ConvertToDateTime(par[3], "ddMMyyyy");
			if (date == null)
			{
				throw new MessageException(string.Format(@"Konverzia dátumu obchodného dňa '{1}' číslo '{0}' sa nepodarila - nesprávny formát. Prijaté dáta: {2}.",
					info.BusinessDayID, par[3], string.Join(", ", par)), System.Diagnostics.TraceEventType.Warning);
			}
			info.BusinessDayDate = date.Value;

			return info;
		}

		private void Connect()
		{
			this.Connect(true);
		}

		/// <summary>
		/// When allowTraining is false, any sale mode other than Fiscal throws. This check comes
		/// before the Connected test, so it applies even to an open connection.
		/// </summary>
		private void Connect(bool allowTraining)
		{
			if (!allowTraining)
			{
				if (this.Config.SaleMode != SaleMode.Fiscal)
				{
					throw new MessageException("Príkaz nie je v tréningovom režime povolený.", System.Diagnostics.TraceEventType.Warning);
				}
			}

			if (Connected)
			{
				return;
			}
			else
			{
				LowConnect();
			}
		}

		/// <summary>
		/// PortOpen is cleared in the finally block, so it ends false even when the device was not
		/// connected or LowDisconnect throws.
		/// </summary>
		private void Disconnect()
		{
			try
			{
				if (!Connected)
				{
					return;
				}
				else
				{
					LowDisconnect();
				}
			}
			finally
			{
				this.PortOpen = false;
			}
		}

		/// <summary>
		/// Picks the VatTable entry to send for a rate. Containers need a container entry with the
		/// same rate. Simplified invoices take the first entry of that type whatever its rate.
		/// Otherwise a rate of 0 first looks for a nontaxable entry, and any other rate needs a
		/// normal entry with the same value. If nothing matches, it throws a warning
		/// MessageException.
		/// </summary>
		private VatEntry GetVatId(decimal vat, VatEntryType? vatType)
		{
			if (vatType != null && vatType.Value == VatEntryType.FP_VF_CONTAINER)
			{
				foreach (var item in VatTable)
				{
					if (item != null && item.VatVal != null && item.VatVal.Value == vat && item.VatType == VatEntryType.FP_VF_CONTAINER)
						return item;
				}
				throw new MessageException(string.Format("Zariadenie nemá nastavenú daňovú hladinu {0}%, v ktorej by bolo možné predať vratný obal.", vat), System.Diagnostics.TraceEventType.Warning);
			}
			else if (vatType != null && vatType.Value == VatEntryType.FP_VF_SIMPINVOICE)
			{
				foreach (var item in VatTable)
				{
					if (item != null && item.VatType == VatEntryType.FP_VF_SIMPINVOICE)
						return item;
				}
				throw new MessageException(string.Format("Zariadenie nemá nastavenú daňovú hladinu pre úhradu faktúr."), System.Diagnostics.TraceEventType.Warning);
			}

			foreach (var item in VatTable)
			{
				if (item != null && vat == 0 && item.VatType == VatEntryType.FP_VF_NONTAXABLE)
					return item;
				else if (item != null && item.VatVal != null && (item == null || item.VatType != VatEntryType.FP_VF_SIMPINVOICE) && (vat != 0 || item.VatType == VatEntryType.FP_VF_NONTAXABLE) && (vat == item.VatVal.Value && item.VatType == VatEntryType.FP_VF_NORMAL))
					return item;
			}

			// Only a rate of 0 falls back to a normal entry whose rate is 0, and only when no
			// nontaxable entry exists.
			if (vat == 0)
			{
				foreach (var item in VatTable)
				{
					if (item != null && item.VatVal != null && (item == null || item.VatType != VatEntryType.FP_VF_SIMPINVOICE) && (vat == item.VatVal.Value && item.VatType == VatEntryType.FP_VF_NORMAL))
						return item;
				}
			}

			throw new MessageException(string.Format(@"Zariadenie nemá nastvenú daňovú hladinu {0}%.", vat), System.Diagnostics.TraceEventType.Warning);
		}

		/// <summary>
		/// Checks the connection by default before writing.
		/// </summary>
		private bool SendCommand(string cmd, params object[] args)
		{
			return SendCommand(true, cmd, args);
		}

		/// <summary>
		/// Frames a command. For example, SendCommand("pRC", 12.5m, 2) produces "pRC", HT, "REQ",
		/// HT, "12.5", HT, "2" and then 0x0A. A null parameter adds only its HT, leaving an empty
		/// field.
		/// </summary>
		private bool SendCommand(bool controlConnect, string cmdStr, params object[] args)
		{
			if (args == null)
				args = new object[0];
			List<byte> cmd = new List<byte>();
			Encoding encoding = Encoding.GetEncoding(1250);
			cmd.AddRange(encoding.GetBytes(cmdStr));
			cmd.Add(HT); //, 
			cmd.Add((byte)'R');//82
			cmd.Add((byte)'E');//69
			cmd.Add((byte)'Q');//81

			foreach (object parameter in args)
			{
				cmd.Add(HT); //, 

				if (parameter != null)
				{
					Type t = parameter.GetType();
					// Booleans become '1' or '0'. Decimals use their ToString text with a comma
					// turned into a dot. An int[] is written as raw bytes, one per element.
					// Everything else is written as its ToString text in code page 1250.
					if (t == typeof(bool))
					{
						cmd.Add((bool)parameter ? (byte)'1' : (byte)'0'); //true|false hodnoty
					}
					else if (t == typeof(decimal) || t == typeof(decimal?))
					{
						cmd.AddRange(encoding.GetBytes(parameter.ToString().Replace(",", "."))); //decimal hodnoty -> vždy vo formáte ###.#####
					}
					else if (t == typeof(int[]))
					{
						cmd.AddRange(((int[])parameter).Select(x => (byte)x)); //IČP hodnoty -> pole(0,1,2,3,...) - bez (),}
					}
					else
					{
						cmd.AddRange(encoding.GetBytes(parameter.ToString())); //string|celé číslo (konstanta) -> v texte (1234)
					}
				}
			}

			// LF bytes inside the fields become spaces, so the only line feed left is the one that
			// ends the frame.
			for(int i = 0; i < cmd.Count; i++)
			{
				if (cmd[i] == LF)
				{
					cmd[i] = 0x20;
				}
			}

			cmd.Add(0x0A);//</PRE REQUEST>

			// In the debug log, zero bytes are shown as '0'. The bytes sent are not changed.
			if (GlobalGalviren.IsDebugParams("LogEFoxSerialPort"))
			{
				GlobalGalviren.ServerManager.LogAction(string.Format(
					"Prikaz: {0}", encoding.GetString(cmd.Select(x => x == 0 ? (byte)0x30 : x).ToArray()))); //Debug
			}

			return ComSendSequence(cmd.ToArray(), controlConnect);
		}

		/// <summary>
		/// With controlConnect, it connects first when not Connected, using Connect() with training
		/// allowed. Setting PortOpen and then reading it back tells whether the port really opened;
		/// if not, it returns false without writing. It returns true right after the write, without
		/// waiting for a reply.
		/// </summary>
		private bool ComSendSequence(byte[] send, bool controlConnect)
		{
			if (controlConnect && !Connected)
			{
				Connect();
			}

			if (!PortOpen)
			{
				PortOpen = true;
				if (!PortOpen)
				{
					return false;
				}
			}

			Comm.Write(send, 0, send.Length);

			return true;
		}

		/// <summary>
		/// Builds a fixed-point format such as "0.00" for decimals 2, so 3.14159 gives "3.14". The
		/// output always uses a dot.
		/// </summary>
		private string GetFormatNumber(decimal number, int decimals)
		{
			number = Round(number, decimals);
			string _concrete = number.ToString("0.".PadRight(decimals + 2, '0')).Replace(',', '.');
			return _concrete;
		}

		private string GetFormatNumber(decimal number, int decimals, bool addZero)
		{
			string _concrete = GetFormatNumber(number, decimals);

			if (addZero == false)
				_concrete = DeleteZero(_concrete);

			return _concrete;
		}

		/// <summary>
		/// Acts only on strings that contain a dot. It strips trailing zeros and then a trailing
		/// dot, e.g. "12.500" gives "12.5" and "12.000" gives "12", while "1200" stays unchanged.
		/// </summary>
		private string DeleteZero(string number)
		{
			bool found = false;

			foreach (char c in number)
			{
				if (c == '.')
				{
					found = true;
					break;
				}
			}

			if (found == true)
			{
				while (found)
				{
					if (number[number.Length - 1] != '.')
					{
						if (number[number.Length - 1] != '0')
						{
							found = false;
						}
						else
						{
							number = number.Remove(number.Length - 1, 1);
						}
					}
					else
					{
						number = number.Remove(number.Length - 1, 1);
						found = false;
					}
				}
			}
			return number;
		}

		/// <summary>
		/// Always returns true. A failure comes out as an exception from ReceiveParams.
		/// </summary>
		private bool ReceiveBool()
		{
			ReceiveParams();
			return true;
		}

		private string ReceivePar2()
		{
			return this.ReceivePar(2);
		}

		private string ReceivePar1()
		{
			return this.ReceivePar(1);
		}

		/// <summary>
		/// parNo is 1-based, so ReceivePar(2) returns the second data field.
		/// </summary>
		private string ReceivePar(int parNo)
		{
			return this.ReceivePars(parNo)[parNo - 1];
		}

		/// <summary>
		/// Reply fields 0–2 are the header, so count data fields need count+3 fields. For example,
		/// count 2 needs 5 fields and returns fields 3 and 4.
		/// </summary>
		private string[] ReceivePars(int count)
		{
			bool isError = false;
			var par = ReceiveParams(true, out isError);
			if (par.Length < count + 3)
			{
				throw new MessageException(
					string.Format("FP neodpovedalo požadovaným počtom parametrov. Požadovaný počet parameterov: {0}, odpoveď FP: {1}.", count + 3, string.Join(",", par)));
			}

			string[] result = new string[count];
			for (int i = 3; i < count + 3; i++)
			{
				result[i - 3] = par[i];
			}

			return result;
		}

		private string[] ReceiveParams()
		{
			bool isError = false;
			return ReceiveParams(true, out isError);
		}

		/// <summary>
		/// With throwEx false, an error status returns the reply and sets isException. Status codes
		/// 901–903 throw regardless of throwEx.
		/// </summary>
		private string[] ReceiveParams(bool throwEx, out bool isException)
		{
			isException = false;

			string[] resp = ComReceiveParams();

			if (resp == null)
			{
				throw new MessageException("FP neodpovedal správne.");
			}
			else if (resp.Length < 3)
			{
				throw new MessageException(string.Format("FP neodpovedal požadovaným počtom parametrov: {0}.", string.Join(",", resp)));
			}

			if (resp[2] == "0") //OK
			{
				return resp;
			}
			else if (resp[2] == "901" ||
				resp[2] == "902" ||
				resp[2] == "903")
			{
				String message = "";
				switch (resp[2])
				{
					case "901":
						message = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, " +
							"ale vplyvom otvorenia krytu tlačiarne mohlo dôjsť k nedotlačeniu " +
							"niektorých riadkov za fiskálnym logom.";
						break;
					case "902":
						message = "Strihač papiera je v zlom stave, " +
							"ale účtenka bola kompletne vytlačená";
						break;
					case "903":
						message = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, " +
							"ale vplyvom vonkajšieho zásahu alebo minutia sa papierovej pásky mohlo dôjsť k nedotlačeniu " +
							"niektorých riadkov za fiskálnym logom.";
						break;
					default:
						break;
				}
				// The specific warning text is shown first. BillPrintedButWarningException then
				// tells the caller that the receipt counts as valid even though its printout may
				// be incomplete.
				GlobalGalviren.HandleMessage(System.Diagnostics.TraceEventType.Warning, message, false);
				throw new BillPrintedButWarningException(
					"Fiskálna účtenka je platná a započítaná do dennej uzávierky. " +
					"Skontrolujte prosím, či bola správne vytlačená, prípadne vytlačte kópiu účtenky.");
			}
			else
			{
				if(!throwEx)
				{
					isException = true;
					return resp;
				}
				isException = true;
				string cmd = resp[0];
				string error = resp[2];
				ThrowEx(error, resp, cmd);
				return null;
			}
		}
	}
}
