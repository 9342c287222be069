/*
 * Turns bill items, barcodes and report requests into printer commands for a fiscal printer
 * driver. Text goes through SendText, which picks a font-attribute group, wraps the text to the
 * current line width and sends each line with LowPrintMessage. The SetFontAttribute overloads turn
 * a FontAttribute into a bit mask and skip the device call when LastSetFontAttributeCache shows
 * the same template is already applied. SendBarCode checks the barcode and clamps its type, height
 * and width before calling LowPrintBarCode. The report and journal methods run their device calls
 * between Connect and a Disconnect in a finally block, and turn journal sizes into whole
 * free-space percentages compared against a configured tolerance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using System.Xml.Serialization;
using Tools.ConvertObjects;
using Tools.Exception;

namespace Galviren.Classes.Device.Elfp
{
	public partial class Elfp : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation
	{
		/// <summary>
		/// Formats one bill item with fiscal or non-fiscal format settings, chosen by isFiscalMode,
		/// and sends each resulting line with the font attribute that the formatter attached to it.
		/// </summary>
		private void SendBillTextItem(Bill bill, BillItem item, bool isFiscalMode)
		{
			// A separator with no character gets "-" written into the item itself, so the caller's
			// item is changed too, and the dash-line test below can then match.
			if (item.SeparateItemFromNextItem && string.IsNullOrEmpty(item.SeparatorChar))
			{
				item.SeparatorChar = "-";
			}

			var list1 = new List<BillItem>();
			list1.Add(item);
			foreach (var text in Bill.ToStringList(list1, isFiscalMode ? DefaultFiscalFormatSettings(bill.TotalInfo) : DefaultNonFiscalFormatSettings(bill.TotalInfo)))
			{
				var messageType = Elfp.MessageType.FREE_TEXT2;
				// Only a bare separator (dash character, no name, code or text under it) becomes a
				// DASH_LINE message, which SendText prints with no text or font change; every
				// other line goes as FREE_TEXT2.
				if (item.SeparatorChar == "-" && item.ItemType == ItemType.SeparatorItem && string.IsNullOrEmpty(item.Name) && string.IsNullOrEmpty(item.Code) && string.IsNullOrEmpty(item.TextUnderItem))
				{
					messageType = Elfp.MessageType.DASH_LINE;
				}
				this.SendText(messageType, text.Text, true, text.TextFontAtt);
			}
		}

		/// <summary>
		/// Returns silently when barcode printing is off or the code is null or empty, and warns
		/// and returns for codes over 15 characters or unsupported types. Otherwise it prints
		/// TextBefore, the barcode and TextAfter; a barcode failure is only logged, so the
		/// surrounding text is still printed and the sale continues.
		/// </summary>
		private void SendBarCode(BarCode barCode, bool nonFiscal)
		{
			if (!this.Config.BarCodePrint)
				return;
			if (barCode == null)
				return;
			if (string.IsNullOrEmpty(barCode.Code))
				return;
			if (barCode.Code.Length > 15)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Warning, String.Format("Čiarový kód '{0}' má viac ako 15 znakov, preto ho nie je možné vytlačiť.", barCode.Code), false);
				return;
			}

			// Unknown on the barcode falls back to the configured type; if that is also Unknown it
			// passes the check and is later sent as printer type 3, like Code39.
			var barCodeType = barCode.CodeType == BarCodeType.Unknown ? this.Config.BarCodeType : barCode.CodeType;
			if (barCodeType != BarCodeType.EAN13 && barCodeType != BarCodeType.EAN8 && barCodeType != BarCodeType.Code39 && barCodeType != BarCodeType.Unknown)
			{
				GlobalGalviren.HandleMessage(TraceEventType.Warning, String.Format("Zariadenie E-Fox nevie vytlačiť čiarový kód '{0}' typu '{1}'. Typ môže byť len EAN8, EAN13 a Code39.", barCode.Code, barCodeType.ToString()), false);
				return;
			}
			
			// printIfEmpty is false, so a null or blank TextBefore prints nothing.
			this.SendText(nonFiscal ? Elfp.MessageType.NonFiscal : Elfp.MessageType.FREE_TEXT1, barCode.TextBefore, false);
			
			var barCodeHeight = this.Config.BarCodeHeight;
			if (barCode.Height.HasValue)
				barCodeHeight = barCode.Height.Value;
			// A height outside 1..255, such as 0 from the configuration or 300 on the barcode, is
			// replaced by 100.
			if (barCodeHeight < 1 || barCodeHeight > 255)
				barCodeHeight = 100;

			// Printer codes: EAN13 is 2, EAN8 is 1, and anything else (Code39 or Unknown) is 3.
			// The default width is 1 for both EAN types and 5 for type 3.
			var barCodeTypeForPrinter = barCodeType == BarCodeType.EAN13 ? 2 : (barCodeType == BarCodeType.EAN8 ? 1 : 3);
			var widthIndex = barCodeType == BarCodeType.EAN13 ? 1 : (barCodeType == BarCodeType.EAN8 ? 1 : 5);

			// Width precedence: the barcode's own value, then the configured width type unless it
			// is Unknown, then the default. The result is clamped to 1..5.
			if (barCode.WidthIndex.HasValue)
				widthIndex = barCode.WidthIndex.Value;
			else if (this.Config.BarCodeWidthType != BarCodeWidthType.Unknown)
				widthIndex = (int)this.Config.BarCodeWidthType;
			if (widthIndex < 1)
				widthIndex = 1;
			if (widthIndex > 5)
				widthIndex = 5;

			// For type 3, longer codes force narrower widths: 4 characters allow at most 4, 5-6 at
			// most 3, 7-9 at most 2, and 10-15 only 1. For example, an 8-character code asked at
			// width 5 drops to 4, then 3, then 2.
			if (barCodeTypeForPrinter == 3)
			{
				if (barCode.Code.Length > 3 && widthIndex > 4)
					widthIndex = 4;
				if (barCode.Code.Length > 4 && widthIndex > 3)
					widthIndex = 3;
				if (barCode.Code.Length > 6 && widthIndex > 2)
					widthIndex = 2;
				if (barCode.Code.Length > 9 && widthIndex > 1)
					widthIndex = 1;
			}

			// EAN13 is capped at width 4 after the general clamp.
			if (barCodeTypeForPrinter == 2 && widthIndex > 4)
				widthIndex = 4;

			var symbolPrintPosition = 2;
			var barCodeStringPosition = barCode.CodeStringPosition == BarCodeStringPosition.Unknown ? this.Config.BarCodeStringPosition : barCode.CodeStringPosition;
			// Human-readable text position: AboveCode is 2, Hide is 1, anything else is 3. Unknown
			// on the barcode falls back to the configured position.
			var lowPos = barCodeStringPosition == BarCodeStringPosition.AboveCode ? 2 : (barCodeStringPosition == BarCodeStringPosition.Hide ? 1 : 3);
			try
			{
				this.LowPrintBarCode(barCode.Code, barCodeTypeForPrinter, barCodeHeight, widthIndex, symbolPrintPosition, lowPos);
			}
			catch (Exception ex)
			{
				GlobalGalviren.HandleException(ex, false, string.Format("Nepodarila sa tlač čiarového kódú '{1}'. Predaj bude pokračovať. Dôvod zlyhania: {0}", (object)ex.Message, (object)barCode.Code));
			}

			this.SendText(nonFiscal ? Elfp.MessageType.NonFiscal : Elfp.MessageType.FREE_TEXT1, barCode.TextAfter, false);
		}

		/// <summary>
		/// Prints a non-fiscal sample sheet of font templates. For each of four index values, the
		/// two bits read from it choose a template set; a heading is printed only when at least one
		/// bit is set, and then every template line is printed with its number. Disconnect runs in
		/// the outer finally even if printing throws.
		/// </summary>
		public void PrintTextFormats()
		{
			this.Connect();
			try
			{
				this.LowBeginNonFiscal();
				// Passing null resets the non-fiscal line group to a default FontAttribute,
				// through the cache-aware overload.
				this.SetFontAttribute(null, Elfp.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
				this.SendText(Elfp.MessageType.NonFiscal, "Vzorkovník formátovania písma", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				for (var index1 = 0; index1 < 4; ++index1)
				{
					var bitValue1 = FontAttribute.GetBit(index1, 0);
					var bitValue2 = FontAttribute.GetBit(index1, 1);
					this.SetFontAttribute(0, Elfp.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
					if (bitValue1 | bitValue2)
					{
						this.SendText(Elfp.MessageType.NonFiscal, "", true);
						this.SendText(Elfp.MessageType.NonFiscal, "", true);
						this.SendText(Elfp.MessageType.NonFiscal, "", true);
						this.SendText(Elfp.MessageType.NonFiscal, "", true);
						var str = "";
						if (bitValue1 && !bitValue2)
							str = "Alternatívna veľkosť písma";
						if (!bitValue1 & bitValue2)
							str = "Alternatívna farba písma";
						if (bitValue1 && bitValue2)
							str = "Alternatívna veľkosť a farba písma";
						this.SendText(Elfp.MessageType.NonFiscal, str, true);
						this.SendText(Elfp.MessageType.NonFiscal, "", true);
						this.SendText(Elfp.MessageType.NonFiscal, "", true);
					}
					foreach (var templateList in FontAttribute.GetTemplateList(bitValue1, bitValue2))
						this.SendText(Elfp.MessageType.NonFiscal, templateList.FontAttDefNo + ". Nefiskálny doklad", true, templateList);
				}
				this.SetFontAttribute(null, Elfp.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				this.SendText(Elfp.MessageType.NonFiscal, "Z predlohy si vyberte číslo písma, ktorým chcete formátovať text", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				this.SendText(Elfp.MessageType.NonFiscal, "", true);
				try
				{
					// Ending the receipt prints the whole sheet, so the read timeout is raised by
					// 30 per-item steps. The inner finally restores the normal timeout even if
					// ending fails.
					this.SetReadTimeout(this.ReadTimeoutForPrint + this.ReadTimeoutPerItem * 30);
					this.LowEndNonFiscal(true);
				}
				finally
				{
					this.SetReadTimeout(this.ReadTimeout);
				}
			}
			finally
			{
				this.Disconnect();
			}
		}

		/// <summary>
		/// An explicit attribute wins. Otherwise every configured BillItemFormat for the group is
		/// applied to its own line by template number, and when there is no configuration or no
		/// entry for the group a default attribute is applied. Calls that pass null first resolve
		/// to the (FontAttribute, group) overload, because null cannot convert to the enum.
		/// </summary>
		public void SetFontAttribute(Elfp.FontAttributeGroup group, FontAttribute extFA)
		{
			if (extFA != null)
			{
				this.SetFontAttribute(extFA, group);
			}
			else
			{
				if (this.Config.BillItemFormats == null)
				{
					this.SetFontAttribute(null, group);
				}
				else
				{
					var list = this.Config.BillItemFormats.Where(x => x.Destination == group).ToList();
					if (list.Count == 0)
						this.SetFontAttribute(null, group);
					else
					{
						foreach (var billItemFormat in list)
							this.SetFontAttribute(billItemFormat.TextNo, group, billItemFormat.LineNo);
					}
				}
			}
		}

		private void SetSavedFontAttributeGroup(Bill bill)
		{
			var num = 0;
			var intList = new List<Elfp.FontAttributeGroup>();
			if (bill.DateInfo != null && bill.DateInfo.Font != null && bill.DateInfo.Font.FontAttDefNo > 0)
			{
				this.SetFontAttribute(bill.DateInfo.Font, Elfp.FontAttributeGroup.FP_FAG_DATE_TIME, 0);
				intList.Add(Elfp.FontAttributeGroup.FP_FAG_DATE_TIME);
				++num;
			}
			// When a TotalSumar item exists, its font alone decides the total group, and
			// TotalInfo.Font is ignored even if the item has no font.
			var billItem = bill.BillItems.Where(x => x.ItemType == ItemType.TotalSumar).FirstOrDefault();
			if (billItem != null)
			{
				if (billItem.FontAtt != null && billItem.FontAtt.FontAttDefNo > 0)
				{
					this.SetFontAttribute(billItem.FontAtt, Elfp.FontAttributeGroup.FP_FAG_TOTAL, 0);
					intList.Add(Elfp.FontAttributeGroup.FP_FAG_TOTAL);
					++num;
				}
			}
			else if (bill.TotalInfo != null && bill.TotalInfo.Font != null && bill.TotalInfo.Font.FontAttDefNo > 0)
			{
				this.SetFontAttribute(bill.TotalInfo.Font, Elfp.FontAttributeGroup.FP_FAG_TOTAL, 0);
				intList.Add(Elfp.FontAttributeGroup.FP_FAG_TOTAL);
				++num;
			}
			// Only the first cash-back payment with a non-zero value and a positive FontAtt is
			// used; its integer FontAtt goes through the int overload.
			if (bill.Payments != null && bill.Payments.Any(x => x.MediumOfPayment == MediumOfPayment.CashBack && x.PaymentValue != Decimal.Zero && x.FontAtt > 0))
			{
				var payment = bill.Payments.Where(x => x.MediumOfPayment == MediumOfPayment.CashBack && x.PaymentValue != Decimal.Zero && x.FontAtt > 0).FirstOrDefault();
				if (payment != null)
				{
					this.SetFontAttribute(payment.FontAtt, Elfp.FontAttributeGroup.FP_FAG_CHANGE, 0);
					intList.Add(Elfp.FontAttributeGroup.FP_FAG_CHANGE);
					++num;
				}
			}
			if (this.Config.BillItemFormats != null)
			{
				foreach (var billItemFormat in this.Config.BillItemFormats)
				{
					// Configured entries for a destination already set from the bill are skipped.
					// Several entries for the same destination, such as header lines, are each
					// applied with their own LineNo.
					if ((billItemFormat != null) && (billItemFormat.Destination != 0) && !intList.Contains(billItemFormat.Destination))
					{
						++num;
						this.SetFontAttribute(billItemFormat.FontAttribute, billItemFormat.Destination, billItemFormat.LineNo);
					}
				}
			}
		}

		/// <summary>
		/// Holds the last template number applied per group, and per line for header and trailer
		/// groups. Replacing or nulling it changes which SetFontAttribute calls reach the device.
		/// </summary>
		public List<BillItemFormat> LastSetFontAttributeCache { get => lastSetFontAttributeCache; set => lastSetFontAttributeCache = value; }

		public void SetFontAttribute(int fontAttributeNo, Elfp.FontAttributeGroup group, int? line = null)
		{
			this.SetFontAttribute(new FontAttribute(fontAttributeNo), group, line);
		}

		/// <summary>
		/// Groups above 1000 are ignored with no device call. Header and trailer entries are
		/// matched by group and line, all other groups by group alone. Example: with a cached
		/// FREE_TEXT entry for template 3, asking for 3 returns, 5 replaces it and is sent, and 0
		/// removes it and is sent. A later 0 finds no entry and returns. While the cache is still
		/// null, every call is sent.
		/// </summary>
		public void SetFontAttribute(FontAttribute fontAttribute, Elfp.FontAttributeGroup group, int? line = null)
		{
			if ((int)group > 1000)
				return;
			if (fontAttribute == null)
				fontAttribute = new FontAttribute();

			if (this.LastSetFontAttributeCache != null)
			{
				var beforeItem = LastSetFontAttributeCache.Where(x => x.Destination == group && (group != Elfp.FontAttributeGroup.FP_FAG_HEADER && group != Elfp.FontAttributeGroup.FP_FAG_TRAILER || x.LineNo == (line ?? 0))).FirstOrDefault();
				if (beforeItem != null)
				{
					if (beforeItem.TextNo == fontAttribute.FontAttDefNo)
						return;

					LastSetFontAttributeCache.Remove(beforeItem);
				}
				else if (fontAttribute.FontAttDefNo == 0)
					return;
			}

			var num = 0;
			// Bit 0 holds the alternative-font flag inverted when NormalFontLineLength differs
			// from PropFontALineLength, and as given when they are equal; bits 1-5 hold the other
			// flags.
			if (NormalFontLineLength != PropFontALineLength)
				num = FontAttribute.SetBit(num, 0, !fontAttribute.AlternativeFontType);
			else
				num = FontAttribute.SetBit(num, 0, fontAttribute.AlternativeFontType);
			
			num = FontAttribute.SetBit(num, 1, fontAttribute.DoubleWidth);
			num = FontAttribute.SetBit(num, 2, fontAttribute.DoubleHeight);
			num = FontAttribute.SetBit(num, 3, fontAttribute.Bold);
			num = FontAttribute.SetBit(num, 4, fontAttribute.Underline);
			num = FontAttribute.SetBit(num, 5, fontAttribute.AlternativeColor);
			this.LowSetFontAttribute((int)group, line ?? 0, num);

			if (this.LastSetFontAttributeCache == null)
				this.LastSetFontAttributeCache = new List<BillItemFormat>();
			// Only non-zero template numbers are cached, so sending template 0 leaves the group
			// without an entry.
			if (fontAttribute.FontAttDefNo != 0)
				this.LastSetFontAttributeCache.Add(new BillItemFormat()
				{
					LineNo = line ?? 0,
					TextNo = fontAttribute.FontAttDefNo,
					Destination = group
				});
		}

		private void SendText(Elfp.MessageType messageType, string textToPrint, bool printIfEmpty)
		{
			this.SendText(messageType, textToPrint, printIfEmpty, null);
		}

		private void SendText(Elfp.MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa)
		{
			this.SendText(messageType, textToPrint, printIfEmpty, fa, null);
		}

		/// <summary>
		/// Built once on first use, with the alternative font type when the alternative line is
		/// longer. Later changes to the line lengths do not affect it.
		/// </summary>
		public FontAttribute PaperNotValidFontAttribute
		{
			get
			{
				if (this.paperNotValidFontAttribute == null)
				{
					this.paperNotValidFontAttribute = new FontAttribute
					{
						AlternativeFontType = this.AltFontLineLength > this.NormalFontLineLength
					};
				}
				return this.paperNotValidFontAttribute;
			}
		}

		/// <summary>
		/// The notice is left-padded to the longer of the two line lengths, so it prints
		/// right-aligned; it is cached after the first read.
		/// </summary>
		public string PaperNotValidText
		{
			get
			{
				if (this.paperNotValidText == null)
				{
					this.paperNotValidText = "NEPLATNÝ DOKLAD".PadLeft(this.AltFontLineLength > this.NormalFontLineLength ? this.AltFontLineLength : this.NormalFontLineLength, ' ');
				}
				return this.paperNotValidText;
			}
		}

		/// <summary>
		/// Dash, dot and empty lines are sent with no text and no font change. For any other type
		/// the font group is set before the emptiness check, so the font change happens even when
		/// nothing is printed.
		/// </summary>
		private void SendText(Elfp.MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa, DateTime? printGroupMarkTime)
		{
			if (messageType == Elfp.MessageType.DASH_LINE || messageType == Elfp.MessageType.DOT_LINE || messageType == Elfp.MessageType.EMPTY_LINE)
			{
				this.LowPrintMessage(messageType, "");
			}
			else
			{
				this.SetFontAttribute(fa, messageType == Elfp.MessageType.NonFiscal ? Elfp.FontAttributeGroup.FP_FAG_NONFISCAL_LINE : Elfp.FontAttributeGroup.FP_FAG_FREE_TEXT);
				var stringList = new List<string>();
				if (string.IsNullOrEmpty(GlobalGalviren.TrimOrDefault(textToPrint)) && !printIfEmpty)
					return;

				// Line width comes from the attribute, and every type except NonFiscal loses 4
				// columns. For example, a width of 32 splits a 70-character paragraph into 32, 32
				// and 6 characters.
				var maxLength = FontAttribute.GetLineLength(fa, this.NormalFontLineLength, this.AltFontLineLength);
				if (messageType != Elfp.MessageType.NonFiscal)
					maxLength -= 4;

				// Conversion happens before splitting, so the wrap lengths apply to the converted
				// text.
				textToPrint = ConvertToFMChar(textToPrint);
				foreach (var paragraph in textToPrint.Split(new string[3] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
				{
					var ss = paragraph;
					while (true)
					{
						// A blank paragraph is sent as a single space, which keeps empty lines and
						// makes every queued line non-empty.
						if (string.IsNullOrEmpty(ss.Trim()))
						{
							stringList.Add(" ");
							break;
						}
						else if (ss.Length > maxLength)
						{
							stringList.Add(ss.Substring(0, maxLength));
							ss = ss.Substring(maxLength);
						}
						else
						{
							stringList.Add(ss);
							break;
						}
					}
				}

				// A different group mark, including a change to null, restarts the line count. The
				// count carries across calls that share a mark, so the every-second-line parity
				// continues between calls.
				if (this.lastSendTextGroupMarkTime != printGroupMarkTime)
				{
					this.lastSendTextGroupMarkTime = printGroupMarkTime;
					this.lastSendTextGroupLineNo = 0;
				}
				// The invalid-document notice is added only for non-fiscal text with
				// PrintNotValidPaper on and a group mark given.
				var needPrintNotValidText = (messageType == Elfp.MessageType.NonFiscal && this.Config.PrintNotValidPaper && printGroupMarkTime != null &&  this.lastSendTextGroupMarkTime == printGroupMarkTime);
				foreach (var str in stringList)
				{
					this.LowPrintMessage(messageType, str);
					if (needPrintNotValidText && !String.IsNullOrEmpty(str))
					{
						this.lastSendTextGroupLineNo++;
						// After every second line of a group, the notice is printed in its own
						// font, and then the caller's font is restored on the non-fiscal group.
						// Example: three one-line calls with the same mark get the notice after
						// the second line only.
						if (this.lastSendTextGroupLineNo % 2 == 0)
						{
							this.SetFontAttribute(PaperNotValidFontAttribute, Elfp.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
							this.LowPrintMessage(messageType, PaperNotValidText);
							this.SetFontAttribute(fa, Elfp.FontAttributeGroup.FP_FAG_NONFISCAL_LINE);
						}
					}
				}
			}
		}

		/// <summary>
		/// Credit and any unlisted medium both get the generic payment label.
		/// </summary>
		private string GetModeOfPaymentText(MediumOfPayment mop)
		{
			switch (mop)
			{
				case MediumOfPayment.Cash:
					return "Hotovosť";
				case MediumOfPayment.Cheque:
					return "Šek";
				case MediumOfPayment.CreditCard:
					return "Kredit";
				case MediumOfPayment.EatTicket:
					return "Stravné lístky";
				case MediumOfPayment.Partial:
					return "Splátky";
				case MediumOfPayment.Credit:
					return "Platba";
				default:
					return "Platba";
			}
		}

		/// <summary>
		/// Cheque and Credit share id 2, and any unlisted medium gets 1, the same as Cash, so the
		/// result is never null.
		/// </summary>
		private int? GetModeOfPaymentId(MediumOfPayment mop)
		{
			switch (mop)
			{
				case MediumOfPayment.Cash:
					return new int?(1);
				case MediumOfPayment.Cheque:
					return new int?(2);
				case MediumOfPayment.CreditCard:
					return new int?(3);
				case MediumOfPayment.EatTicket:
					return new int?(4);
				case MediumOfPayment.Partial:
					return new int?(5);
				case MediumOfPayment.Credit:
					return new int?(2);
				default:
					return new int?(1);
			}
		}

		#region Header

		/// <summary>
		/// Prints the X report first. Then, for non-eKasa devices with journal control, it waits 3
		/// s on USB before reading journal sizes. It throws a warning after the report is printed
		/// if either free percentage is below the tolerance.
		/// </summary>
		public bool XReport()
		{
			this.Connect(false);
			try
			{
				this.LowPrintXReport();
				if (!this.IsEKasa && this.Config.ControlFreeJournal)
				{
					if (this.Config.CommType == ElfpConnType.USB)
						Thread.Sleep(3000);
					var propBjSize = this.PropBJSize;
					var propBjFreeSpace = this.PropBJFreeSpace;
					var propTjSize = this.PropTJSize;
					var propTjFreeSpace = this.PropTJFreeSpace;
					// Free space is truncated to a whole percent: 333 free of 1000 gives 33.3,
					// which becomes 33.
					var num1 = (int)((Decimal)propBjFreeSpace / (Decimal)propBjSize * 100M);
					var num2 = (int)((Decimal)propTjFreeSpace / (Decimal)propTjSize * 100M);
					if (num1 < this.Config.ControlFreeJournalTolerance || num2 < this.Config.ControlFreeJournalTolerance)
						throw new Tools.MessageException(string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (voľná binárna pamäť: {0}%, voľná textová pamäť: {1}%).", num1, num2), TraceEventType.Warning)
						{
							ShowBallon = true,
							EventTypeApp = TraceEventType.Warning
						};
				}
				return true;
			}
			finally
			{
				this.Disconnect();
			}
		}

		/// <summary>
		/// Refuses when no day is open and records the day's start date as ClosedDay. After the Z
		/// report, problems reading the journal state become warning text instead of exceptions,
		/// because the report is already done. Failures while disconnecting are only logged.
		/// </summary>
		public DayReportInfo DayReport()
		{
			var dayReportInfo = new DayReportInfo();
			this.Connect(false);
			try
			{
				if (!this.PropDayOpened)
					throw new Tools.MessageException(string.Format("Na fiskálnom module nie je rozúčtovaný nový deň. Uzávierku na zariadení nie je potrebné vykonať."), TraceEventType.Warning)
					{
						ShowBallon = true
					};
				var nullable = this.LowGetDate(Elfp.DateType.FP_DT_START);
				if (nullable.HasValue)
					dayReportInfo.ClosedDay = new DateTime?(nullable.Value);
				var flag = false;
				// While the printer answers error code "111", the Z report is retried every 5 s
				// with no limit; any other printer error propagates.
				do
				{
					try
					{
						flag = false;
						this.LowPrintZReport();
					}
					catch (Elfp.FPException ex)
					{
						if (ex.FPErrorCode == "111")
						{
							GlobalGalviren.ServerManager.LogAction("Čakám na výmenu papiera v tlačiarni pre vykonanie uzávierky. " + ex.FPErrorCode);
							Thread.Sleep(5000);
							flag = true;
						}
						else
							throw;
					}
				}
				while (flag);
				if (this.IsEKasa)
				{
					dayReportInfo.ReportNo = GlobalGalviren.ToInt(this.LowGetData(65, 0));
				}
				else
				{
					dayReportInfo.ReportNo = GlobalGalviren.ToInt(this.LowGetData(75, 0));
				}
				dayReportInfo.ReportPrinted = true;
				GlobalGalviren.HandleMessage(TraceEventType.Information, string.Format("Bola vykonaná denná uzávierka číslo {0}.", dayReportInfo.ReportNo), false);
				if (!this.IsEKasa)
				{
					try
					{
						// The journal check runs only when automatic export is off, so its text
						// never competes with export messages.
						if (!this.Config.AutoExportJournlaToSDMemory && this.Config.ControlFreeJournal)
						{
							Thread.Sleep(3000);
							var propBjSize = this.PropBJSize;
							var propBjFreeSpace = this.PropBJFreeSpace;
							var propTjSize = this.PropTJSize;
							var propTjFreeSpace = this.PropTJFreeSpace;
							var num1 = (int)((Decimal)propBjFreeSpace / (Decimal)propBjSize * 100M);
							var num2 = (int)((Decimal)propTjFreeSpace / (Decimal)propTjSize * 100M);
							dayReportInfo.JournalStateInfo = new JournalStateInfo();
							dayReportInfo.JournalStateInfo.TextMemoryState = num2;
							dayReportInfo.JournalStateInfo.BinaryMemoryState = num1;
							if (num1 < this.Config.ControlFreeJournalTolerance || num2 < this.Config.ControlFreeJournalTolerance)
							{
								dayReportInfo.RerortInfoText = string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (voľná binárna pamäť: {0}%, voľná textová pamäť: {1}%).", num1, num2);
								dayReportInfo.ReportInfoType = TraceEventType.Warning;
							}
						}
					}
					catch (Exception ex)
					{
						GlobalGalviren.HandleException(ex, false);
						dayReportInfo.RerortInfoText = string.Format("Denná uzávierka bola vykonaná, ale pri zistení stavu žurnálu nastal problém: {0}", ex.Message);
						dayReportInfo.ReportInfoType = TraceEventType.Warning;
					}
				}
			}
			finally
			{
				try
				{
					this.Disconnect();
				}
				catch (Exception ex)
				{
					GlobalGalviren.HandleException(ex, false);
				}
			}
			// The export runs only after the disconnect above. MessageException text is reported
			// without logging, other exceptions are logged, and both set a warning on the result.
			if (!this.IsEKasa && this.Config.AutoExportJournlaToSDMemory)
			{
				try
				{
					this.ExportJournalToExternDevice();
				}
				catch (Tools.MessageException ex)
				{
					dayReportInfo.RerortInfoText = string.Format("Denná uzávierka bola vykonaná úspešne, ale nepodarilo sa presunúť žurnál na pamäťovú kartu: {0}", ex.Message);
					dayReportInfo.ReportInfoType = TraceEventType.Warning;
				}
				catch (Exception ex)
				{
					GlobalGalviren.HandleException(ex, false);
					dayReportInfo.RerortInfoText = string.Format("Denná uzávierka bola vykonaná úspešne, ale nepodarilo sa presunúť žurnál na pamäťovú kartu: {0}", ex.Message);
					dayReportInfo.ReportInfoType = TraceEventType.Warning;
				}
			}
			return dayReportInfo;
		}

		public DateTime? ControledOpenDay { get => controledOpenDay; set => controledOpenDay = value; }

		public MonthReportInfo MonthReport() { throw new Tools.MessageException("Zariadenie nepodporuje tlač mesačnej uzávierky."); }

		public bool CopyLastMonthReport()
		{ throw new Tools.MessageException("Zariadenie nepodporuje tlač kópie poslednej mesačnej uzávierky."); }

		/// <summary>
		/// eKasa devices report 100% free with an empty message and no connection. Otherwise the
		/// same percentages as the reports are computed, and a low value only changes the message
		/// and never throws.
		/// </summary>
		public JournalStateInfo GetJournalMemoryState()
		{
			if (this.IsEKasa)
			{
				return new JournalStateInfo()
				{
					TextMemoryState = 100,
					BinaryMemoryState = 100,
					Message = ""
				};
			}
			// A debug parameter logs the LoadJournal output before connecting.
			if (GlobalGalviren.DebugModeParams.GetValueBoolean("EFoxLoadJournal"))
				GlobalGalviren.ServerManager.LogAction(this.LoadJournal());
			this.Connect();
			try
			{
				var propBjSize = this.PropBJSize;
				var propBjFreeSpace = this.PropBJFreeSpace;
				var propTjSize = this.PropTJSize;
				var propTjFreeSpace = this.PropTJFreeSpace;
				var num1 = (int)((Decimal)propBjFreeSpace / (Decimal)propBjSize * 100M);
				var num2 = (int)((Decimal)propTjFreeSpace / (Decimal)propTjSize * 100M);
				var journalStateInfo = new JournalStateInfo();
				journalStateInfo.TextMemoryState = num2;
				journalStateInfo.BinaryMemoryState = num1;
				if (num1 < this.Config.ControlFreeJournalTolerance || num2 < this.Config.ControlFreeJournalTolerance)
					journalStateInfo.Message = string.Format("Pamäť žurnálu je takmer plná. Odporúčame Vám vyčítať ju (voľná binárna pamäť: {0}%, voľná textová pamäť: {1}%).", num1, num2);
				else
					journalStateInfo.Message = string.Format("Voľná pamäť binárneho žurnálu: {0}%, voľná pamäť textového žurnálu: {1}%.", num1, num2);
				return journalStateInfo;
			}
			finally
			{
				this.Disconnect();
			}
		}

		public bool YearReport()
		{
			throw new Tools.MessageException("Ročnú uzávierku zariadenie nepodporuje.");
		}

		/// <summary>
		/// Potvrdí (vypne) upozornenia aktuálne spustené na zariadení.
		/// </summary>
		public void AffirmCurrentInspectionRequest()
		{
			// Only a fired request is affirmed, by its own type; when none is fired a warning is
			// thrown, and the device is still disconnected.
			this.Connect();
			try
			{
				var inspectionRequest = this.LowGetInspectionRequest(Elfp.InspectionRequestType.FP_INSPRQ_FIRED);
				if (inspectionRequest != null && inspectionRequest.IsFired)
					this.LowAffirmInspectionRequest(inspectionRequest.InspectionRequestType);
				else
					throw new Tools.MessageException("Nie je žiadny aktívny alarm, ktorý je potrebné potvrdiť.", TraceEventType.Warning);
			}
			finally
			{
				this.Disconnect();
			}
		}

		#endregion

		/// <summary>
		/// Only RS232 and USB connections can match. With PortAuto, a failure to read the current
		/// port number counts as the same port, and the event's port is adopted when its friendly
		/// name contains the expected fragment. The result requires both the same port and that
		/// fragment, matched case-insensitively through ToLower.
		/// </summary>
		public bool CheckPortIdentity(PortChangeEventArgs e)
		{
			if (Config.CommType != ElfpConnType.RS232 && Config.CommType != ElfpConnType.USB)
				return false;
			
			bool sameCOMOpened = false;
			if (Config.PortAuto)
			{
				try { sameCOMOpened = Comm.SerialPortNumber == e.COMPortNo; }
				catch (Exception)
				{
					sameCOMOpened = true;
					if (e.PortFriendlyName.ToLower().IndexOf("efox") > -1)
						Comm.SerialPortNumber = e.COMPortNo;
				}
			}
			else
			{
				sameCOMOpened = Comm.SerialPortNumber == e.COMPortNo;
			}
			return sameCOMOpened && e.PortFriendlyName.ToLower().IndexOf("efox") > -1;
		}
	}
}
