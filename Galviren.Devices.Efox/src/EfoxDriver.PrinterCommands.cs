/*
 * Low-level command layer of a fiscal printer driver: each Low method prepares its arguments,
 * sends one tab-separated command frame and then reads the device reply. Text fields are shortened
 * to device limits, prices are rounded, and the font attribute is set before the item, adjustment
 * or package command it applies to. SendCommand builds the frame in code page 1250, and
 * ComSendSequence connects if needed and writes it. ReceiveParams checks the result code in reply
 * field 2 and turns error codes into exceptions. Every send must be followed by a receive so
 * replies stay paired with commands, and print and journal commands raise the read timeout and
 * restore it in finally.
 */
using Galviren.Models;
using Tools;
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Threading;
using System.Net.Sockets;
using Tools.ConvertObjects;
using System.Linq;
using System.IO.Ports;

namespace Galviren.Devices.Efox
{
	/// <summary>
	/// Ovladač pre elcom ELF.
	/// </summary>
	public partial class EfoxDriver : Comm.DeviceUSBSerialPort, IOutputDriver, IDisposable, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog
	{
		#region Handling

		/// <summary>
		/// Sends the end-of-receipt command and retries while a catch branch sets loop. Codes 601
		/// and 602 wait 3 s and re-read the printer state, retrying only while it is
		/// RECEIPT_ENDING. Code 226 waits 5 s for paper and retries without a limit. Other listed
		/// codes check the last eKasa document. The limited branches count sends in loopCount, so
		/// the 10th failing send throws instead of retrying.
		/// </summary>
		private void LowEndFiscalReceipt(bool separation)
		{
			bool loop = false;
			int count = 5;
			int loopCount = 0;
			do
			{
				try
				{
					if (loop == true)
					{
						// loop is true only when a previous attempt failed and asked for a retry.
						OnLogDevice("Zariadeniu sa posiela opäť príkaz na ukončenie dokladu.", TraceEventType.Information);
					}
					loop = false;
					count--;
					loopCount++;
					SendCommand("eFR", separation);
					ReceiveBool();
				}
				catch (FPException ex)
				{
					if (ex.FPErrorCode == "601"
						|| ex.FPErrorCode == "602")
					{
						System.Threading.Thread.Sleep(3000);

						var state = PropPrinterState;
						if (state == PrinterState.RECEIPT_ENDING)
						{
							// For example, a failure on send 9 sets loop true, while a failure on
							// send 10 reaches the throw below.
							loop = loopCount <= 10;
							OnLogDevice("Čakám na spracovanie ukončenia dokladu v zariadení. " + ex.FPErrorCode + " " + state.ToString(), TraceEventType.Information);
							if (loopCount >= 10)
							{
								throw new MessageException("Chyba registrácie pokladničného dokladu do ChDú. Zariadenie je v divnom stave. Vypnite a zapnite zariadenie.");
							}
						}
					}
					else if (ex.FPErrorCode == "226")
					{
						OnLogDevice("Čakám na výmenu papiera v tlačiarni pre ukončenie dokladu. " + ex.FPErrorCode, TraceEventType.Information);
						System.Threading.Thread.Sleep(5000);
						loop = true;
					}
					else if (ex.FPErrorCode == "111"
						|| ex.FPErrorCode == "203"
						|| ex.FPErrorCode == "201"
						|| ex.FPErrorCode == "321"
						|| ex.FPErrorCode == "291"
						|| ex.FPErrorCode == "292"
						|| ex.FPErrorCode == "601"
						|| ex.FPErrorCode == "602"
						)
					{
						OnLogDevice("Zariadenie pri ukončení dokladu hlási odpoveď " + ex.FPErrorCode + " " + ex.Message + ". Zisťuje sa stav eKasa.", TraceEventType.Information);
						// Checks the eKasa registration status of the last document to decide
						// whether to resend or to keep waiting.
						DocInfo docInfo = LowGetLastBill();
						OnLogDevice("Informácia k eKasa poslednému dokladu " + docInfo.Status.ToString() + " " + docInfo.ErrorMessage, TraceEventType.Information);
						if(docInfo.Status == AuthRegistStatus.FP_TARS_REG_NOT_STARTED
							|| docInfo.Status == AuthRegistStatus.FP_TARS_INTERNAL_ERROR)
						{
							// A reset failure is ignored so the caller always gets the resend
							// message below.
							try
							{
								OnLogDevice("Vykonanie reset tlačiarne.", TraceEventType.Information);
								LowResetPrinter();
							}
							catch { }
							throw new MessageException("Chyba registrácie pokladničného dokladu, vykonajte opätovné poslanie na zariadenie.");
						}
						else
						{
							loop = loopCount <= 10;
							if (loopCount >= 10)
							{
								throw new MessageException("Chyba registrácie pokladničného dokladu. Zariadenie je v divnom stave. Vypnite a zapnite zariadenie.");
							}
						}
					}
					else
						throw;
				}
			} while (loop || count < 0);
		}
		private void LowSetDate(DateTime dateTime)
		{
			// The device expects day, month, year, hours, minutes and seconds as digits with no
			// separators.
			SendCommand("sD", dateTime.ToString("ddMMyyyyHHmmss"));
			try
			{
				ReceiveBool();
			}
			catch (FPException ex)
			{
				if (ex.FPErrorCode == "219")
				{
					// Code 219 means the clock may not be moved that far back. The device limit is
					// read so the user can be told when the change becomes possible.
					DateTime? limit = LowGetDate(DateType.FP_DT_SETTING_LIMIT);
					if (limit == null)
					{
						throw ex;
					}
					// A limit before the requested time means the refusal had another cause, so
					// the device error is rethrown.
					if (limit < dateTime)
					{
						throw ex;
					}
					else
					{
						throw new MessageException(
							string.Format("Nie je možné posunúť čas dozadu viac ako do '{0}'. Ak chcete čas zmeniť, počkajte do tohto času.", limit.Value.ToString("dd.MM.yyyy HH:mm:ss")),
							System.Diagnostics.TraceEventType.Error,
							true
							)
						{ EventTypeApp = System.Diagnostics.TraceEventType.Error };
					}
				}
				throw ex;
			}
		}
		private void LowRegisterLocation(EKasaLocation ekasaLocation)
		{
			try
			{
				switch (ekasaLocation.Type)
				{
					case EKasaLocationType.GPS:
						throw new MessageException((string)$"Zariadenie nepodporuje {ekasaLocation.Type} typ polohy");
					case EKasaLocationType.Adress:
						// The rL frame always has six text fields after the type code. Address
						// locations fill the five address fields and leave the last one empty.
						SendCommand("rL",
							((int)EKasaLocationType.Adress),
							ekasaLocation.StreetName,
							ekasaLocation.BuildingNumber,
							ekasaLocation.PropertyRegNumber,
							ekasaLocation.Municipality,
							ekasaLocation.PostalCode,
							"");
						ReceiveBool();
						break;
					case EKasaLocationType.Other:
						// Other locations leave the five address fields empty and put the
						// free-text description in the sixth.
						SendCommand("rL",
							((int)EKasaLocationType.Other),
							"",
							"",
							"",
							"",
							"",
							ekasaLocation.Description);
						ReceiveBool();
						break;
					default:
						throw new MessageException((string)$"Neznámy typ polohy : {ekasaLocation.Type}");
				}
			}
			catch (FPException)
			{
				throw;
			}
		}
		/// <summary>
		/// Nastavi atribut fontu
		/// </summary>
		/// <param name="groupNo">cislo skupiny kam se má font priradiť - popsáno v LFP_Commands_EN.pdf</param>
		/// <param name="optArg">volitelný argument, ak nu není potrebný a rátí sa 0</param>
		/// <param name="fontAttribute">atribrut fontu</param>
		private void LowSetFontAttribute(int groupNo, int optArg, int fontAttribute)
		{
			SendCommand("sFA", groupNo, optArg, fontAttribute);
			ReceiveBool();
		}
		private void LowSetProperty(int propId, string data)
		{
			SendCommand("sP", propId, data);
			ReceiveBool();
		}
		private void LowSetPaymentType(int paymentId, string paymentName)
		{
			SendCommand("sPT", paymentId, paymentName);
			ReceiveBool();
		}
		private void LowPrintDuplicate()
		{
			try
			{
				// Printing a duplicate can take longer than a normal reply, so the print timeout
				// is used and the normal one is restored in finally, even on failure.
				SetReadTimeout(ReadTimeoutForPrint);
				SendCommand("pDR");
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}
		private void LowPrintReport(int reportType, int pointoutType, string startPoint, string endPoint)
		{
			try
			{
				SetReadTimeout(ReadTimeoutForPrint);
				SendCommand("pR", reportType, pointoutType, startPoint, endPoint);
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}
		private void LowPrintRecItem(string description, decimal itemPrice, decimal quantity,
			VatEntry dph, decimal? unitPrice, string unitName, string preLine, string postLine, FontAttribute fontAtt, BillItem item)
		{
			// A negative quantity selects the refund command pRIR. The sign is dropped below, so
			// the command alone carries the direction. For example, quantity -2.5 is sent as pRIR
			// with quantity 2.5.
			bool isBillReturn = quantity < 0;
			string command = isBillReturn ? "pRIR" : "pRI";

			// Pre-lines and post-lines are cut to at most 3 characters.
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
				postLine = postLine.Substring(0, 3);
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
				preLine = preLine.Substring(0, 3);
			// A unit name longer than 3 characters, or one of exactly 3 whose first character
			// converts through ToInt, is sent as an empty unit.
			if (!string.IsNullOrEmpty(unitName) && unitName.Length > 3)
				unitName = "";
			else
				if (!string.IsNullOrEmpty(unitName) && unitName.Length == 3 && unitName[0].ToString().ToInt() != null)
				unitName = "";
			// Descriptions are cut to 80 characters.
			if (!string.IsNullOrEmpty(description) && description.Length > 80)
				description = description.Substring(0, 80);
			itemPrice = Math.Abs(Round(itemPrice, 3));
			quantity = Math.Abs(Round(quantity, 3));
			if (unitPrice != null)
				unitPrice = Math.Abs(Round(unitPrice.Value, 3));
			unitName = ConvertToFMChar(unitName);
			description = ConvertToFMChar(description);
			// The font attribute group must match the command sent next: the refund group for pRIR
			// and the item group for pRI.
			SetFontAttribute(isBillReturn ? FontAttributeGroup.FP_FAG_REFUND : FontAttributeGroup.FP_FAG_ITEM, fontAtt);
			if (IsEKasa == false)
			{
				// The non-eKasa frame has eight fields. A null unitPrice is still sent as an empty
				// field because SendCommand writes a tab for every argument.
				SendCommand(command,
					description,
					itemPrice,
					quantity,
					dph.VatId,
					unitPrice,
					unitName,
					preLine,
					postLine
					);
			}
			else
			{
				// A VAT exclusion reason is sent only for a nontaxable VAT entry when the item VAT
				// value is 0. In every other case its field is left empty.
				int? vatExcludeReason = dph.VatType == VatEntryType.FP_VF_NONTAXABLE && item.Dph.Value == 0 ? (int?)item.VATExcludeReason : null;
				// The cancelled document reference is sent only for refunds of items that are not
				// returnable containers and have a CanceledLink.
				string reason = isBillReturn && !item.ReturnableContainer && !string.IsNullOrEmpty(item.CanceledLink) ? item.CanceledLink : "";
				if (vatExcludeReason == null)
					SendCommand(command,
						description,
						itemPrice,
						quantity,
						dph.VatId,
						"",
						unitPrice,
						unitName,
						reason,
						preLine,
						postLine
						);
				else
					SendCommand(command,
						description,
						itemPrice,
						quantity,
						dph.VatId,
						vatExcludeReason.GetValueOrDefault(),
						unitPrice,
						unitName,
						reason,
						preLine,
						postLine
						);
			}
			ReceiveBool();
		}
		private void LowPrintRecVoucher(string voucherNo, decimal itemPrice, int vatId, string preLine, string postLine, FontAttribute fontAtt, BillItem item)
		{
			string command = "pRISPV";
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
				postLine = postLine.Substring(0, 3);
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
				preLine = preLine.Substring(0, 3);
			// Voucher numbers are cut to 50 characters.
			if (!string.IsNullOrEmpty(voucherNo) && voucherNo.Length > 50)
				voucherNo = voucherNo.Substring(0, 50);
			itemPrice = Math.Abs(Round(itemPrice, 3));
			voucherNo = ConvertToFMChar(voucherNo);
			SetFontAttribute(FontAttributeGroup.FP_FAG_ITEM, fontAtt);
			// Unlike in LowPrintRecItem, the exclusion reason is chosen here by VAT id 4 or 5, or
			// by a zero item VAT value.
			int? vatExcludeReason = vatId == 5 || vatId == 4 || item.Dph.Value == 0 ? (int?)item.VATExcludeReason : null;
			if (vatExcludeReason == null)
				SendCommand(command,
					itemPrice,
					vatId,
					voucherNo,
					"",
					preLine,
					postLine
					);
			else
				SendCommand(command,
					itemPrice,
					vatId,
					voucherNo,
					vatExcludeReason.GetValueOrDefault(),
					preLine,
					postLine
					);
			ReceiveBool();
		}

		private void LowPrintRecCash(decimal amount, int? paymentID)
		{
			// Without a payment id the frame simply ends after the amount.
			if (paymentID != null)
				SendCommand("pRC", amount, paymentID.Value);
			else
				SendCommand("pRC", amount);
			ReceiveBool();
		}

		private void LowPrintRecItemAdjustment(AdjustmentType type, string description, decimal amount, int vatId, string preLine, string postLine, FontAttribute fontAtt, BillItem item, FiscalReceiptType receiptType)
		{
			// AdjustmentType.None sends nothing and reads nothing.
			if (type == AdjustmentType.None)
			{
				return;
			}
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
				postLine = postLine.Substring(0, 3);
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
				preLine = preLine.Substring(0, 3);
			description = ConvertToFMChar(description);
			// An empty description becomes a single space, so the description field is never
			// empty.
			if (string.IsNullOrEmpty(description))
				description = " ";
			SetFontAttribute(FontAttributeGroup.FP_FAG_ADJUSTMENT, fontAtt);
			// On a sales receipt a surcharge is sent as a discount, and on a refund receipt a
			// discount is sent as a surcharge.
			if (type == AdjustmentType.SURCHARGE && receiptType == FiscalReceiptType.FP_RT_SALES)
			{
				type = AdjustmentType.DISCOUNT;
			}
			if (type == AdjustmentType.DISCOUNT && receiptType == FiscalReceiptType.FP_RT_REFUND)
			{
				type = AdjustmentType.SURCHARGE;
			}
			if (IsEKasa == false)
			{
				SendCommand("pRIA",
					(int)type,
					description,
					amount,
					vatId,
					preLine,
					postLine
					);
			}
			else
			{
				// When the exclusion reason is null, SendCommand writes it as an empty field, so
				// the eKasa frame always has seven fields after the command.
				int? vatExcludeReason = vatId == 5 || item.Dph.Value == 0 ? (int?)item.VATExcludeReason : null;
				SendCommand("pRIA",
						(int)type,
						description,
						amount,
						vatId,
						vatExcludeReason,
						preLine,
						postLine
						);
			}
			ReceiveBool();
		}

		private void LowPrintRecPackageAdjustment(AdjustmentType type, string description, List<PackageAdjustmentDef> adjustmentPackages, string preLine, string postLine, FontAttribute fontAtt)
		{
			if (type == AdjustmentType.None)
			{
				return;
			}
			// A null or empty package list sends nothing.
			if (adjustmentPackages == null || adjustmentPackages.Count < 1)
			{
				return;
			}
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
				postLine = postLine.Substring(0, 3);
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
				preLine = preLine.Substring(0, 3);
			description = ConvertToFMChar(description);
			if (string.IsNullOrEmpty(description))
				description = " ";
			// Entries are merged by VAT id, and the groups keep the order in which each VAT id
			// first appears.
			adjustmentPackages = adjustmentPackages.GroupBy(a => a.VatId).Select(g => new PackageAdjustmentDef { VatId = g.Key, Amount = g.Sum(x => x.Amount) }).ToList();
			SetFontAttribute(FontAttributeGroup.FP_FAG_PACKAGE, fontAtt);
			// For example, entries (1, 2.50), (2, 1.00) and (1, 0.50) give "1,3.00;2,1.00", with
			// decimal commas replaced by dots.
			string packages = adjustmentPackages.Select(x => string.Format("{0},{1}", x.VatId, x.Amount.ToString().Replace(",", "."))).ToList().Join(";");
			SendCommand("pRPA",
				(int)type,
				description,
				packages,
				preLine,
				postLine
				);
			ReceiveBool();
		}
		private void LowPrintMessage(MessageType type, string message)
		{
			if (type == MessageType.None)
			{
				return;
			}
			// Non-fiscal text uses pN without a type field, while the other message types send
			// their numeric type with pRM.
			if (type == MessageType.NonFiscal)
				SendCommand("pN", message);
			else
				SendCommand("pRM", (int)type, message);
			ReceiveBool();
		}
		private void LowPrintRecTotal(decimal total, decimal? payment, string paymentDescription,
			string preLine, string postLine, int? paymentId, decimal? rounding = null)
		{
			if (!string.IsNullOrEmpty(postLine) && postLine.Length > 3)
				postLine = postLine.Substring(0, 3);
			if (!string.IsNullOrEmpty(preLine) && preLine.Length > 3)
				preLine = preLine.Substring(0, 3);
			paymentDescription = ConvertToFMChar(paymentDescription);

			// An empty payment description is replaced by "Platba".
			if (string.IsNullOrEmpty(paymentDescription))
				paymentDescription = "Platba";
			// Under protocol 30, or protocol 50 with payment registration, the description field
			// carries the payment id as text instead. It falls back to "1" when the id is missing
			// or not positive.
			if (IsProtocol30 || (PropIsProtocol50 && PropPaymentsRegistration))
			{
				paymentDescription = "1";
				if (paymentId != null && paymentId.Value > 0)
				{
					paymentDescription = paymentId.Value.ToString();
				}
			}
			// A missing, zero or negative payment is sent as an empty field.
			if (payment == null || payment <= 0) payment = null;
			SendCommand("pRT",
				total,
				payment,
				paymentDescription,
				" ",
				" "
				);
			ReceiveBool();
		}
		private void LowPrintRecVoid(string description)
		{
			SendCommand("pRV", description);
			ReceiveBool();
		}
		private void LowClearJournal(JournalType type)
		{
			try
			{
				// Clearing a journal uses its own configured journal timeout, which is restored to
				// the normal timeout in finally.
				SetReadTimeout(config.ReadTimeoutJournal);
				SendCommand("cJ", ((int)type));
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}
		private void LowConfirmJournalStorageContent(JournalType type, string journalHash)
		{
			SendCommand("cJSC", ((int)type), journalHash);
			ReceiveBool();
		}
		private void LowExportJournal(JournalType type)
		{
			try
			{
				SetReadTimeout(config.ReadTimeoutJournal);
				SendCommand("eJ", ((int)type));
				ReceiveBool();
			}
			finally
			{
				SetReadTimeout(ReadTimeout);
			}
		}
		private string LowGetJournalLine(JournalType type, int lineNo)
		{
			SendCommand("gJL", ((int)type), lineNo);
			return ReceivePar1();
		}
		private JournalStorageInfo LowGetJournalStorageInfoJournal(JournalType type)
		{
			SendCommand("gJSI", ((int)type));
			JournalStorageInfo journalStorageInfo = new JournalStorageInfo();
			// The reply holds the business-day count followed by the journal line count.
			string[] parms = ReceivePars(2);
			journalStorageInfo.BusinessDayCount = (int)(parms[0].ConvertType(typeof(int), 0));
			journalStorageInfo.JournalLineCount = (int)(parms[1].ConvertType(typeof(int), 0));
			return journalStorageInfo;
		}
		private BusinessDayStorageInfo LowGetBusinessDayJournalInfo(JournalType type, int dayStorageIndex)
		{
			SendCommand("gBDJI", ((int)type), dayStorageIndex);
			BusinessDayStorageInfo busDayInfo = new BusinessDayStorageInfo();
			// The reply fields are the document count, start line, end line, business-day date as
			// ddMMyyyy and business-day id, in that order.
			string[] parms = ReceivePars(5);
			busDayInfo.DocumentCount = (int)(parms[0].ConvertType(typeof(int), 0));
			busDayInfo.StartLineNumber = (int)(parms[1].ConvertType(typeof(int), 0));
			busDayInfo.EndLineNumber = (int)(parms[2].ConvertType(typeof(int), 0));
			busDayInfo.BusinessDayID = (int)(parms[4].ConvertType(typeof(int), 0));
			DateTime? dt = ToolsLocal.ConvertToDateTime(parms[3], "ddMMyyyy");
			// A date that cannot be parsed is reported as a warning that includes every received
			// field.
			if (dt == null)
			{
				throw new MessageException(string.Format("Konverzia dátumu obchodného dňa '{1}' číslo '{0}' sa nepodarila - nesprávny formát. Prijaté dáta: {2}.", busDayInfo.BusinessDayID, parms[3], string.Join(", ", parms)), System.Diagnostics.TraceEventType.Warning);
			}
			busDayInfo.BusinessDayDate = dt.Value;
			return busDayInfo;
		}

		/// <summary>
		/// Metoda ktorá pripojí tlačiareň ak už nebola pripojená.
		/// </summary>
		private void Connect()
		{
			// Calls the overload with allowTraining true, so this overload never checks the sale
			// mode.
			Connect(true);
		}

		/// <summary>
		/// Metoda ktorá pripojí tlačiareň ak už nebola pripojená.
		/// </summary>
		private void Connect(bool allowTraining)
		{
			// With allowTraining false the command is refused in any sale mode other than Fiscal.
			if (!allowTraining && Config.SaleMode != SaleMode.Fiscal)
				throw new MessageException("Príkaz nie je v tréningovom režime povolený.", TraceEventType.Warning);
			// An existing connection is reused, so repeated calls are cheap.
			if (Connected)
				return;
			LowConnect();
		}

		/// <summary>
		/// Odpojí pokladnicu a uvolní port.
		/// </summary>
		private void Disconnect()
		{
			try
			{
				if (!Connected)
					return;
				LowDisconnect();
			}
			finally
			{
				// PortOpen is cleared in finally, so it is reset even when the printer was not
				// connected or LowDisconnect throws.
				PortOpen = false;
			}
		}

		/// <summary>
		/// vrati daanovu skupinu podla DPH.
		/// </summary>
		private VatEntry GetVatId(decimal vat, VatEntryType? vatType)
		{
			// Container items match only a container entry with the same rate.
			if (vatType.HasValue && vatType.Value == VatEntryType.FP_VF_CONTAINER)
			{
				foreach (VatEntry t in VatTable)
				{
					if (t != null && t.VatVal.HasValue && t.VatVal.Value == vat && t.VatType == VatEntryType.FP_VF_CONTAINER)
					{
						return t;
					}
				}
				throw new MessageException(string.Format("Zariadenie nemá nastavenú daňovú hladinu {0}%, v ktorej by bolo možné predať vratný obal.", vat), TraceEventType.Warning);
			}
			else if (vatType.HasValue && vatType.Value == VatEntryType.FP_VF_SIMPINVOICE)
			{
				// A simplified invoice uses the first entry of that type, whatever rate is passed.
				foreach (VatEntry t in VatTable)
				{
					if (t != null && t.VatType == VatEntryType.FP_VF_SIMPINVOICE)
					{
						return t;
					}
				}
				throw new MessageException(string.Format("Zariadenie nemá nastavenú daňovú hladinu pre úhradu faktúr.", vat), TraceEventType.Warning);
			}
			else
			{
				// Table order decides the match. For rate 0 the first nontaxable entry wins, and
				// for other rates the first normal entry with an equal rate wins.
				foreach (VatEntry t in VatTable)
				{
					if (t != null && vat == 0 && t.VatType == VatEntryType.FP_VF_NONTAXABLE)
					{
						return t;
					}
					if (t != null && t.VatVal.HasValue && t.VatType != VatEntryType.FP_VF_SIMPINVOICE &&
						(vat != 0 || t.VatType == VatEntryType.FP_VF_NONTAXABLE) &&
						vat == t.VatVal.Value && t.VatType == VatEntryType.FP_VF_NORMAL)
					{
						return t;
					}
				}
				// Second pass for rate 0 when the table has no nontaxable entry: a normal entry
				// with a 0% rate is accepted. For example, a table with only a normal 0% entry is
				// matched here.
				if (vat == decimal.Zero)
				{
					foreach (VatEntry t in VatTable)
					{
						if (t != null && t.VatVal.HasValue && t.VatType != VatEntryType.FP_VF_SIMPINVOICE && t.VatVal.Value == vat && t.VatType == VatEntryType.FP_VF_NORMAL)
						{
							return t;
						}
					}
				}
				throw new MessageException(string.Format("Zariadenie nemá nastvenú daňovú hladinu {0}%.", vat), TraceEventType.Warning);
			}
		}

		/// <summary>
		/// Vytvori a odošle afiskálny príkaz.
		/// </summary>
		private bool SendCommand(string cmd, params object[] args)
		{
			// Passes controlConnect true, so the printer is connected first when needed.
			return SendCommand(true, cmd, args);
		}
		private bool SendCommand(bool controlConnect, string cmdStr, params object[] args)
		{
			// Builds the frame "command, tab, REQ" followed by a tab and a value for each
			// argument, ending with a newline. For example, ("pRC", 12.5m, 3) becomes
			// "pRC\tREQ\t12.5\t3\n". A null argument still adds its tab, so it becomes an empty
			// field.
			if (args == null)
				args = new object[] { };
			List<byte> send = new List<byte>();
			Encoding enc = Encoding.GetEncoding(1250);
			send.AddRange(enc.GetBytes(cmdStr));
			send.Add((byte)'\t');
			send.Add((byte)'R');
			send.Add((byte)'E');
			send.Add((byte)'Q');
			foreach (object o in args)
			{
				send.Add((byte)'\t');
				if (o != null)
				{
					Type t = o.GetType();
					if (t == typeof(bool))
					{
						send.Add((bool)o ? (byte)'1' : (byte)'0');
					}
					else if (t == typeof(decimal) || t == typeof(decimal?))
					{
						// Decimals are converted with the current culture, so a decimal comma is
						// replaced by the dot the device expects.
						send.AddRange(enc.GetBytes(o.ToString().Replace(",", ".")));
					}
					else if (t == typeof(int[]))
					{
						// An int array is written as raw bytes, one per element, without text
						// conversion.
						send.AddRange(((int[])o).Select(x => (byte)x));
					}
					else
					{
						send.AddRange(enc.GetBytes(o.ToString()));
					}
				}
			}
			// A newline ends the frame, so any newline inside a field is replaced by a space
			// before the real terminator is added.
			for (int i = 0; i < send.Count; i++)
			{
				if (send[i] == (byte)'\n')
				{
					send[i] = (byte)' ';
				}
			}
			send.Add((byte)'\n');
			// Zero bytes are shown as the character '0' in the log only, and the bytes sent stay
			// unchanged.
			OnLogDevice(string.Format("Prikaz: {0}", enc.GetString(send.Select(x => x == 0 ? (byte)'0' : x).ToArray())), TraceEventType.Verbose);

			return ComSendSequence(send.ToArray(), controlConnect);
		}

		/// <summary>
		/// Odosle sekvenciu na elektronicku pokladnicu.
		/// </summary>
		private bool ComSendSequence(byte[] send, bool controlConnect)
		{
			// Reconnects only when the caller asked for it. With controlConnect false a closed
			// connection is not reopened here.
			if (controlConnect && !Connected)
			{
				Connect();
			}
			if (!PortOpen)
			{
				// Setting PortOpen asks for the port to be opened, and the value is read again to
				// see whether it worked. If it did not, nothing is written and false is returned.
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
		/// Vráiť formátované číslo.
		/// </summary>
		/// <param name="decimals">Na koľko desatinných miest sa má vykonať zaokrúhlenie.</param>
		private string GetFormatNumber(decimal number, int decimals)
		{
			number = Round(number, decimals);
			// The format string is "0." followed by the number of decimal zeros. For example,
			// decimals 2 gives "0.00", so 7.5 is printed as "7.50".
			return number.ToString("0.".PadRight(decimals + 2, '0')).Replace(',', '.');
		}

		private string GetFormatNumber(decimal number, int decimals, bool addZero)
		{
			string n = GetFormatNumber(number, decimals);
			if (!addZero)
			{
				n = DeleteZero(n);
			}
			return n;
		}
		/// <summary>
		/// Trailing zeros are removed only when the text contains a dot, and a dot left at the end
		/// is removed too. For example, "7.50" becomes "7.5", "7.00" becomes "7", and "120" stays
		/// unchanged.
		/// </summary>
		private string DeleteZero(string number)
		{
			bool isDot = false;
			foreach (char c in number)
			{
				if (c == '.')
				{
					isDot = true;
					break;
				}
			}
			if (isDot)
			{
				while (isDot)
				{
					if (number[number.Length - 1] != '.')
					{
						if (number[number.Length - 1] == '0')
						{
							number = number.Remove(number.Length - 1, 1);
						}
						else
						{
							isDot = false;
						}
					}
					else
					{
						number = number.Remove(number.Length - 1, 1);
						isDot = false;
					}
				}
			}
			return number;
		}

		private bool ReceiveBool()
		{
			// Errors are raised as exceptions by ReceiveParams, so the returned value is always
			// true.
			ReceiveParams();
			return true;
		}
		private string ReceivePar2()
		{
			return ReceivePar(2);
		}
		private string ReceivePar1()
		{
			return ReceivePar(1);
		}
		private string ReceivePar(int parNo)
		{
			// Asks for parNo payload fields and returns the last one. For example, ReceivePar(2)
			// reads two fields and returns the second.
			return ReceivePars(parNo)[parNo - 1];
		}
		private string[] ReceivePars(int count)
		{
			bool temp = false;
			string[] chBuf = ReceiveParams(true, ref temp);

			// Reply fields 0 to 2 are the header, with the command at 0 and the result code at 2,
			// so the payload starts at index 3. For example, count 2 needs at least 5 fields and
			// returns fields 3 and 4.
			if (chBuf.Length < count + 3)
			{
				throw new MessageException(string.Format("FP neodpovedalo požadovaným počtom parametrov. Požadovaný počet parameterov: {0}, odpoveď FP: {1}.", count + 3, string.Join(",", chBuf)));
			}
			string[] result = new string[count];
			for (int i = 3; i < (count + 3); i++)
			{
				result[i - 3] = chBuf[i];
			}
			return result;
		}
		private string[] ReceiveParams()
		{
			bool temp = false;
			return ReceiveParams(true, ref temp);
		}

		/// <summary>
		/// Prijme odpoved z elektronickej pokladnice.
		/// </summary>
		private string[] ReceiveParams(bool throwEx, ref bool isException)
		{
			// isException is reset first, so it is true only when this reply carried an error
			// code.
			isException = false;
			string[] chbuf = ComReceiveParams();

			if (chbuf == null)
			{
				throw new MessageException("FP neodpovedal správne.");
			}
			if (chbuf.Length < 3)
			{
				throw new MessageException(string.Format("FP neodpovedal požadovaným počtom parametrov: {0}.", string.Join(",", chbuf)));
			}
			if (chbuf[2] == "0")
			{//vsetko je OK
				return chbuf;
			}
			else if (chbuf[2] == "901" || chbuf[2] == "902" || chbuf[2] == "903")
			{
				//hlaska že sa všetk podarilo urobiť, ale že to bolo divne.
				string str = "";
				switch (chbuf[2])
				{
					case "901":
						str = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom otvorenia krytu tlačiarne mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
						break;
					case "902":
						str = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
						break;
					case "903":
						str = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom vonkajšieho zásahu alebo minutia sa papierovej pásky mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
						break;
				}
				GlobalGalviren.HandleMessage(TraceEventType.Warning, str, false);
				throw new BillPrintedButWarningException("Fiskálna účtenka je platná a započítaná do dennej uzávierky. Skontrolujte prosím, či bola správne vytlačená, prípadne vytlačte kópiu účtenky.");
			}
			else
			{
				// With throwEx false, the error reply is returned with isException set, leaving
				// the caller to examine the result code.
				if (throwEx == false)
				{
					isException = true;
					return chbuf;
				}
				else
				{
					isException = true;
					string command = chbuf[0];
					string commandResult = chbuf[2];
					// ThrowEx receives the result code, all reply fields and the command name to
					// build the exception.
					ThrowEx(commandResult, chbuf, command);
					return null;//tento return nenastane
				}
			}
		}
		#endregion
	}
}
