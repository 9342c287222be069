/*
 * Turns an error code reported by the fiscal printer into a Slovak message and a symbolic
 * identifier, then throws them as an FPException. The single private method ThrowEx does this in
 * two passes over shared locals. First, a switch on the numeric code sets a generic message and
 * identifier. Second, a switch on the short command name replaces the message with
 * command-specific wording when that command lists the identifier. The identifier must be trimmed
 * between the passes because the first pass stores most identifiers with a trailing space. The
 * method never returns normally: it ends in a throw that carries the code, the identifier and the
 * request parameters.
 */
using Newtonsoft.Json;
using Galviren.Classes.Device.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.ConvertObjects;
using Tools.Enums;
using Tools.Exception.FPException;
using Tools.Exception.NetException;
using Tools.Exception.NetException.OutputDriverException;
using Tools.Exception.OutputDriverException;
using Tools.Serial;
using Tools.Text;
using Tools.Xml;
using Tools.EET;
using Tools.Exception.EETException;


namespace Galviren.Classes.Device.Elfp
{
	public partial class Elfp : DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation
	{
		/// <summary>
		/// Always throws, never returns. code is the device's numeric error code as text, items are
		/// the parameters of the failed request (used only in CustomData), and command picks the
		/// second-pass wording. items must not be null: string.Join throws ArgumentNullException on
		/// a null array, and that exception would surface instead of the FPException. A null or
		/// unlisted command skips the second pass and keeps the generic message.
		/// </summary>
		private void ThrowEx(string code, string[] items, string command)
		{
			// A null or empty code becomes "-1". That value matches no case below, so it reaches
			// the default branch and the final text ends with "kód: -1". A whitespace-only code
			// such as "  " passes this check and becomes "" after the Trim, which also falls to
			// the default branch.
			if (code == null || code == "")
			{
				code = "-1";
			}

			// Trimming lets a padded code such as " 203 " still match case "203". Other
			// differences, such as a leading zero in "0203", do not match and end in the default
			// branch.
			code = code.Trim();

			// msg and ident are the working values that both switches overwrite. ident starts as
			// "unknown", and only the default branch leaves it that way, which later decides
			// whether the raw code is appended to the message.
			string msg = "";
			// Suffix appended to the internal-error messages of codes 293 to 297 and to their
			// command-specific copies. It asks the user to restart the fiscal device and to
			// contact their service partner if the problem continues.
			string after = ". Reštartujte fiskálne zariadenie. Ak budú problémy pretrvávať kontaktujte svojho servisného partnera.";
			string ident = "unknown";

			// First pass: an exact string comparison of the trimmed code. Each listed code sets
			// both msg and ident, and nothing in this switch throws. The message text comes only
			// from the code, so the same code always gives the same generic text here, whatever
			// the command.
			switch (code)
			{
				// Most identifiers in this switch end with a space, like "E_ILLEGAL " here. The
				// Trim after the switch removes it so that the second-pass labels, which have no
				// trailing space, can match.
				case "106":
					msg = "Bola poslaná nesprávna hodnota jedného z parametrov";
					ident = "E_ILLEGAL ";
					break;

				// Code 108 reports that the device is offline. No command block below lists
				// E_OFFLINE, so this generic text always reaches the exception.
				case "108":
					msg = "FP je v režime OffLine";
					ident = "E_OFFLINE";
					break;

				case "109":
					msg = "Špecifikovaná objekt alebo údaj neexistuje.";
					ident = "E_NOEXIST ";
					break;

				case "111":
					msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bol tlačený doklad riadne dokončený.";
					ident = "E_FAILURE ";
					break;

				case "201":
					msg = "Tlačiareň má otvorený kryt";
					ident = "EFP_COVER_OPEN ";
					break;

				case "203":
					msg = "V tlačiarni chýba papier";
					ident = "EFP_REC_EMPTY ";
					break;

				case "207":
					msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
					ident = "EFP_WRONG_STATE ";
					break;

				case "209":
					msg = "FP detegoval chybu obvodu reálneho času";
					ident = "EFP_CLOCK_ERROR ";
					break;

				case "210":
					msg = "Kapacita záznamov daného typu v FM zaplnená";
					ident = "EFP_FISCAL_MEMORY_FULL ";
					break;

				case "211":
					msg = "FM je odpojená";
					ident = "EFP_FM_DISCONNECTED ";
					break;

				case "213":
					msg = "Parameter množstva bol poslaný nesprávne";
					ident = "EFP_BAD_QUANTITY ";
					break;

				case "214":
					msg = "Jeden z finančných parametrov bol poslaný nesprávne";
					ident = "EFP_BAD_AMOUNT ";
					break;

				case "215":
					msg = "Popisný parameter bol poslaný nesprávne";
					ident = "EFP_BAD_DESCRIPTION ";
					break;

				case "216":
					msg = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
					ident = "EFP_REC_TOTAL_OVERFLOW ";
					break;

				case "217":
					msg = "Parameter označenia daňovej skupiny bol poslaný nesprávne (napr. je mimo rozsah 1 až NumVatRates)";
					ident = "EFP_BAD_VAT ";
					break;

				case "218":
					msg = "Parameter jednotkovej ceny bol poslaný nesprávne";
					ident = "EFP_BAD_PRICE ";
					break;

				case "219":
					msg = "Parameter dátumu bol poslaný nesprávne";
					ident = "EFP_BAD_DATE ";
					break;

				case "220":
					msg = "Parameter ref. číslo dokladu nebol poslaný alebo bol nesprávny.";
					ident = "EFP_BAD_REF_RECEIPT ";
					break;

				case "221":
					msg = "Parameter ref. číslo dokladu nie je povolený pre tento príkaz.";
					ident = "EFP_UNEXPECT_REF_RECEIPT "; 
					break;

				case "222":
					msg = "Parameter špeciálnej regulácie nebol poslaný alebo bol poslaný nesprávne.";
					ident = "EFP_BAD_SPEC_REG ";
					break;

				case "223":
					msg = "Parameter špeciálnej regulácie nie je povolený v tomto stave (nie je povolený v režime faktúry a pre inú ako nezdaniteľnú daňovú hladinu).";
					// This identifier and those of codes 231 to 266 have no trailing space. The
					// later Trim makes both forms equal, so either style can be used when adding a
					// case.
					ident = "EFP_UNEXPECT_SPEC_REG";
					break;

				case "224":
					msg = "Pred vykonaním príkazu je potrebné vykonať dennú Uzávierku";
					ident = "EFP_DAY_END_REQUIRED ";
					break;

				case "225":
					msg = "Je potrebné potvrdiť aktivovanú požiadavku na servisný zásah alebo servisný zásah priamo vykonať";
					ident = "EFP_INSPECTION_REQUEST ";
					break;

				case "226":
					// Code 226 means a receipt registration with the eKasa server, or printing of
					// its data, is in progress. The text tells the user to call endFiscalReceipt
					// again, so this code asks for a retry rather than reporting a broken device.
					msg = "Začala registrácia dokladu na serveri eKasa alebo tlač údajov z tejto registrácie, požadovaný príkaz sa teraz nedá vykonať. Je potrebné opäť zavolať príkaz endFiscalReceipt.";
					ident = "EFP_TAX_AUTH_REG_IN_PROGRESS ";
					break;

				case "231":
					msg = "Bola aktivovaná požiadavka na aktualizáciu firmvéru.";
					ident = "EFP_FW_UPDATE_REQUEST";
					break;

				case "232":
					msg = "Neplatný podpis firmvéru.";
					ident = "EFP_INVALID_FW_SIGNATURE";
					break;

				case "233":
					msg = "Nesprávna verzia firmvéru.";
					ident = "EFP_WRONG_FW";
					break;

				case "234":
					msg = "Nie je zadané sériové číslo.";
					ident = "EFP_EMPTY_SERIAL_NUM";
					break;

				case "235":
					msg = "Žiadny podpisový certifikát.";
					ident = "EFP_NO_CERTIFICATE";
					break;

				case "236":
					msg = "Platnosť certifikátu vypršala alebo certifikát ešte nezačal platiť.";
					ident = "EFP_INVALID_CERTIFICATE";
					break;

				case "237":
					msg = "Chýbajúce identifikačné údaje podnikateľa.";
					ident = "EFP_MISSING_IDENTITY_DATA";
					break;

				case "239":
					msg = "Prebieha sťahovanie aktualiyácie softvéru, je potrebné počkať cca 1 minútu.";
					ident = "EFP_FW_DOWNLOADING";
					break;

				case "266":
					// Code 266: the receipt's data message has exceeded the item limit
					// NumDataMsgItems, and the text states that the receipt can no longer be
					// completed properly.
					msg = "Bol prekročený maximálny počet položiek v dátovej správe dokladu definovaný hodnotou property NumDataMsgItems. Doklad už nie je možné riadne dokončiť.";
					ident = "EFP_MAX_DTMSG_ITEMS_EXCEEDED";
					break;

				case "291":
					msg = "Displej je odpojený";
					ident = "EFP_DSP_DISCONNECTED ";
					break;

				case "292":
					msg = "Tlačiareň je odpojená";
					ident = "EFP_PRN_DISCONNECTED ";
					break;

				// Codes 293 to 297 are the only ones in this switch whose message gets the restart
				// suffix. For example, code "293" yields "Pri práci s FM vznikla interná chyba.
				// Reštartujte fiskálne zariadenie. …".
				case "293":
					msg = "Pri práci s FM vznikla interná chyba" + after;
					ident = "EFP_FM_INTERNAL_ERROR ";
					break;

				case "294":
					msg = "Pri práci s displejom vznikla interná chyba" + after;
					ident = "EFP_DSP_INTERNAL_ERROR ";
					break;

				case "295":
					msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
					ident = "EFP_PRN_INTERNAL_ERROR ";
					break;

				case "296":
					msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
					ident = "EEJ_ERROR_IN_OPERATION ";
					break;

				case "297":
					msg = "Interná chyba. Pri vykonávaní príkazu nastala nešpecifikovaná chyba" + after;
					ident = "EFP_OPERATION_ERROR ";
					break;

				case "301":
					msg = "Nie sú splnené požadované podmienky pre vykonanie tohto príkazu";
					ident = "EFP_ILLEGAL_COMMAND ";
					break;

				case "302":
					msg = "FP je v režime READ_ONLY, je potrebné vymeniť FM";
					ident = "EFP_READ_ONLY ";
					break;

				case "303":
					msg = "FP fiskalizovaný, operáciu nemožno vykonať po fiskalizácii";
					ident = "EFP_ALREADY_FISCAL ";
					break;

				case "304":
					msg = "V pamäti bitmáp nie je dostatok priestoru na uloženie bitmapy";
					ident = "EFP_TOOBIG ";
					break;

				case "305":
					msg = "FP nie je uvedený do prevádzky, operáciu nemožno vykonať pred uvedením do prevádzky.";
					ident = "EFP_NOT_FISCAL ";
					break;

				case "321":
					msg = "Strihač papiera je v zlom stave";
					ident = "EFP_CUTTER ";
					break;

				case "401":
					msg = "Aspoň jeden z poslaných parametrov nespĺňa formálne požiadavky definované pre jeho dátový typ.";
					ident = "EFP_DATA_TYPE ";
					break;

				case "403":
					msg = "V správe bolo poslané niektoré pole príkazu navyše";
					ident = "EFP_EXTRA_FIELD ";
					break;

				case "404":
					msg = "V správe nebolo poslané niektoré pole príkazu";
					ident = "EFP_MISSING_FIELD ";
					break;

				case "405":
					msg = "V správe nebol poslaný niektorý z povinných parametrov";
					ident = "EFP_MISSING_PRM ";
					break;

				case "406":
					msg = "Neznámy príkaz";
					ident = "EFP_UNKNOWN_CMD ";
					break;

				case "501":
					msg = "Žurnál ešte nebol prečítaný";
					ident = "EEJ_NOT_READ ";
					break;

				// Codes 502 and 503 both produce the identifier EEJ_MEDIUM_ERROR. A caller testing
				// FPErrorIdent cannot tell them apart, but FPErrorCode still differs.
				case "502":
					msg = "Záložné médium (JBM) je z FP vybraté, alebo je poškodené prípadne je naformátované nekompatibilným formátom";
					ident = "EEJ_MEDIUM_ERROR ";
					break;

				case "503":
					msg = "Kryt záložného média (JBM) je otvorený";
					ident = "EEJ_MEDIUM_ERROR ";
					break;

				case "504":
					msg = "Nedostatok miesta pre uloženie žurnálu";
					ident = "EEJ_NOT_ENOUGH_SPACE ";
					break;

				case "505":
					msg = "Export dát na záložné médium sa nepodaril";
					ident = "EEJ_EXPORT ";
					break;

				case "601":
					msg = "Nastala chyba komunikácie s ChDÚ.";
					ident = "EFP_ICM_COMM_ERROR ";
					break;

				case "602":
					msg = "ChDÚ je zaneprázdnené, operáciu teraz nie je možné vykonať.";
					ident = "EFP_ICM_BUSY ";
					break;

				case "603":
					msg = "Pri práci s ChDÚ vznikla interná chyba.";
					ident = "EFP_ICM_OPERATION_ERROR ";
					break;

				case "604":
					// Code 604 covers a receipt or location registration rejected by the tax
					// authority's server. It passes through unchanged for every command, since no
					// command block lists EFP_TAX_AUTH_REGIST_REJECTED.
					msg = "Požiadavka na registráciu dokladu alebo polohy bola zamietnutá serverom daňovej správy.";
					ident = "EFP_TAX_AUTH_REGIST_REJECTED ";
					break;

				case "605":
					msg = "Nedostatok miesta pre uloženie kópie dokladu. Bol dosiahnutý maximálny možný počet vytlačených riadkov na jeden doklad. Doklad už nie je možné riadne dokončiť.";
					ident = "EFP_DUPLICATE_BUFFER_FULL ";
					break;

				// Codes 901 to 903 describe cases where the receipt was still completed or counted
				// in the daily closure, yet they are thrown exactly like errors. A caller that
				// wants to treat them as warnings must catch the FPException and inspect
				// FPErrorCode or FPErrorIdent.
				case "901":
					msg = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom otvorenia krytu tlačiarne mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
					ident = "EFP_COVER_OPEN_WARNING ";
					break;

				case "902":
					msg = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
					ident = "EFP_CUTTER_WARNING ";
					break;

				case "903":
					msg = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom vonkajšieho zásahu alebo minutia sa papierovej pásky mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
					ident = "EFP_REC_EMPTY_WARNING ";
					break;


				// Any other code, including the "-1" substituted for null or empty input, leaves
				// ident as "unknown". That value matches no second-pass label, and the final
				// message will append the raw code.
				default:
					msg = "FP odpovedalo neznámym chybým kódom";
					break;

			}

			// This Trim must come before the command switch. Without it, "EFP_REC_EMPTY " would
			// not equal the label "EFP_REC_EMPTY", and no command-specific wording would ever
			// apply.
			ident = ident.Trim();
			msg = msg.Trim();

			// Second pass. For a listed command, an identifier that appears under it gets that
			// command's wording. Identifiers not listed under a command, and unlisted or null
			// commands, keep the first-pass message. Each inner case assigns ident the value it
			// already holds, so only msg can change here. Several inner texts equal the generic
			// ones.
			switch (command)
			{

				// Under bFR, these identifiers get their own wording: E_ILLEGAL names the
				// fiscalReceiptType parameter, EFP_BAD_DESCRIPTION names transactionID,
				// EFP_ILLEGAL_COMMAND mentions training mode and a pending service request, and
				// EFP_READ_ONLY says the command cannot run. The remaining cases repeat the
				// generic texts with at most a change of letter case.
				case "bFR":

					switch (ident)
					{
						// Worked example: code "106" with command "bFR". The first pass sets ident
						// "E_ILLEGAL ", which is trimmed and matches here. The final message
						// becomes "Fiskálne zariadnie hlási: Parameter fiscalReceiptType nie je z
						// množiny dovolených hodnôt", and FPErrorCode stays "106".
						case "E_ILLEGAL":
							msg = "Parameter fiscalReceiptType nie je z množiny dovolených hodnôt";
							ident = "E_ILLEGAL";
							break;
						case "EFP_BAD_DESCRIPTION":
							msg = "Parameter transactionID nebol poslaný správne";
							ident = "EFP_BAD_DESCRIPTION";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_ILLEGAL_COMMAND":
							msg = "Operácia vklad nie je povolená v tréningovom režime, alebo nie je možné začať tlač dokladu z\u00A0dôvodu požiadavky na servisný zásah";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_DAY_END_REQUIRED":
							msg = "Pred vykonaním príkazu je potrebné vykonať dennú uzávierku";
							ident = "EFP_DAY_END_REQUIRED";
							break;
						case "EFP_READ_ONLY":
							msg = "FP je v režime ReadOnly, príkaz nemožno vykonať";
							ident = "EFP_READ_ONLY";
							break;
						case "EFP_INSPECTION_REQUEST":
							msg = "Je potrebné potvrdiť aktivovanú požiadavku na servisný zásah alebo servisný zásah priamo vykonať";
							ident = "EFP_INSPECTION_REQUEST";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EFP_CUTTER":
							msg = "Strihač papiera je v zlom stave";
							ident = "EFP_CUTTER";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_CLOCK_ERROR":
							msg = "FP detegoval chybu obvodu reálneho času";
							ident = "EFP_CLOCK_ERROR";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
					}
					break;

				// Under bNF, only EFP_ILLEGAL_COMMAND gets a distinct text, saying a service
				// request prevents starting the document. Every other case listed here equals its
				// first-pass message.
				case "bNF":

					switch (ident)
					{
						case "EFP_ILLEGAL_COMMAND":
							msg = "Nie je možné začať tlač dokladu z dôvodu požiadavky na servisný zásah";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_INSPECTION_REQUEST":
							msg = "Je potrebné potvrdiť aktivovanú požiadavku na servisný zásah alebo servisný zásah priamo vykonať";
							ident = "EFP_INSPECTION_REQUEST";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EFP_CUTTER":
							msg = "Strihač papiera je v zlom stave";
							ident = "EFP_CUTTER";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
					}
					break;

				// Under eFR, E_FAILURE is reworded to speak of the purchase receipt rather than a
				// printed document. This is one of two command blocks listing
				// EFP_COVER_OPEN_WARNING and EFP_REC_EMPTY_WARNING (codes 901 and 903), whose
				// texts match the generic ones apart from a no-break space.
				case "eFR":

					switch (ident)
					{
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_REC_EMPTY_WARNING":
							msg = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom vonkajšieho zásahu alebo minutia sa papierovej pásky mohlo dôjsť k\u00A0nedotlačeniu niektorých riadkov za fiskálnym logom.";
							ident = "EFP_REC_EMPTY_WARNING";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EFP_COVER_OPEN_WARNING":
							msg = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom otvorenia krytu tlačiarne mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
							ident = "EFP_COVER_OPEN_WARNING";
							break;
						case "EFP_CUTTER":
							msg = "Strihač papiera je v zlom stave";
							ident = "EFP_CUTTER";
							break;
						case "EFP_CUTTER_WARNING":
							msg = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
							ident = "EFP_CUTTER_WARNING";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_CLOCK_ERROR":
							msg = "FP detegoval chybu obvodu reálneho času";
							ident = "EFP_CLOCK_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
					}
					break;

				case "eNF":

					switch (ident)
					{
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_CUTTER":
							msg = "Strihač papiera je v zlom stave";
							ident = "EFP_CUTTER";
							break;
						case "EFP_CUTTER_WARNING":
							msg = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
							ident = "EFP_CUTTER_WARNING";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
					}
					break;

				// Under pRC, four identifiers get their own wording. EFP_WRONG_STATE says the
				// device is not in the FISCAL_RECEIPT state, and EFP_ILLEGAL_COMMAND says a
				// purchase or refund receipt is being processed. EFP_BAD_AMOUNT names the amount
				// parameter, and EFP_FM_DISCONNECTED says the fiscal memory is disconnected from
				// the main board.
				case "pRC":

					switch (ident)
					{
						case "EFP_WRONG_STATE":
							msg = "FP nie je práve v stave FISCAL_RECEIPT";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_ILLEGAL_COMMAND":
							msg = "FP je v procese realizácie účtenky nákupu/vrátenia";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_BAD_AMOUNT":
							msg = "Parameter amount bol poslaný nesprávne";
							ident = "EFP_BAD_AMOUNT";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu.";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
					}
					break;

				// Under pRI, the messages for EFP_BAD_QUANTITY, EFP_BAD_AMOUNT and EFP_BAD_PRICE
				// name quantity, price and unitPrice with the note "(<= 0)". That note is only
				// display text, since this method does not check any values. EFP_ILLEGAL_COMMAND
				// says a cash-deposit receipt is in progress.
				case "pRI":

					switch (ident)
					{
						case "EFP_BAD_QUANTITY":
							// Worked example: code "213" with command "pRI". Trimmed ident
							// "EFP_BAD_QUANTITY" matches here, so the user sees "Fiskálne
							// zariadnie hlási: Parameter quantity bol poslaný nesprávne (<= 0)".
							msg = "Parameter quantity bol poslaný nesprávne (<= 0)";
							ident = "EFP_BAD_QUANTITY";
							break;
						case "EFP_BAD_AMOUNT":
							msg = "Parameter price bol poslaný nesprávne (<= 0)";
							ident = "EFP_BAD_AMOUNT";
							break;
						case "EFP_BAD_VAT":
							msg = "Parameter vatID bol poslaný nesprávne";
							ident = "EFP_BAD_VAT";
							break;
						case "EFP_BAD_PRICE":
							msg = "Parameter unitPrice bol poslaný nesprávne (<= 0)";
							ident = "EFP_BAD_PRICE";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_ILLEGAL_COMMAND":
							msg = "FP je v procese realizácie účtenky vkladu hotovosti";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_REC_TOTAL_OVERFLOW":
							msg = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
							ident = "EFP_REC_TOTAL_OVERFLOW";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu.";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
					}
					break;

				// Under pRIA, E_ILLEGAL names the adjustmentType parameter. EFP_ILLEGAL_COMMAND
				// adds that a refund receipt may be printing, and EFP_BAD_AMOUNT names the amount
				// parameter.
				case "pRIA":

					switch (ident)
					{
						case "E_ILLEGAL":
							msg = "Parameter adjustmentType nie je z množiny dovolených hodnôt";
							ident = "E_ILLEGAL";
							break;
						case "EFP_BAD_AMOUNT":
							msg = "Parameter amount bol poslaný nesprávne (napr. menší alebo rovný 0)";
							ident = "EFP_BAD_AMOUNT";
							break;
						case "EFP_BAD_VAT":
							msg = "Parameter vatID bol poslaný nesprávne";
							ident = "EFP_BAD_VAT";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_ILLEGAL_COMMAND":
							msg = "FP je v procese realizácie účtenky vkladu hotovosti alebo práve prebieha tlač účtenky vrátenia";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_REC_TOTAL_OVERFLOW":
							msg = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
							ident = "EFP_REC_TOTAL_OVERFLOW";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu.";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
					}
					break;

				// pRIR lists the same parameter identifiers as pRI, but uses pRIA's
				// EFP_ILLEGAL_COMMAND text. EFP_REC_TOTAL_OVERFLOW is listed last, which does not
				// matter because case order in a string switch has no effect on matching.
				case "pRIR":

					switch (ident)
					{
						case "EFP_BAD_QUANTITY":
							msg = "Parameter quantity bol poslaný nesprávne (<= 0)";
							ident = "EFP_BAD_QUANTITY";
							break;
						case "EFP_BAD_AMOUNT":
							msg = "Parameter price bol poslaný nesprávne (<= 0)";
							ident = "EFP_BAD_AMOUNT";
							break;
						case "EFP_BAD_VAT":
							msg = "Parameter vatID bol poslaný nesprávne";
							ident = "EFP_BAD_VAT";
							break;
						case "EFP_BAD_PRICE":
							msg = "Parameter unitPrice bol poslaný nesprávne (<= 0)";
							ident = "EFP_BAD_PRICE";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_ILLEGAL_COMMAND":
							msg = "FP je v procese realizácie účtenky vkladu hotovosti alebo práve prebieha tlač účtenky vrátenia";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu.";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
						case "EFP_REC_TOTAL_OVERFLOW":
							msg = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
							ident = "EFP_REC_TOTAL_OVERFLOW";
							break;

					}
					break;

				// Under pRM, E_ILLEGAL names the messageType parameter. The other texts follow the
				// pattern of the item commands, including the main-board wording for
				// EFP_FM_DISCONNECTED.
				case "pRM":

					switch (ident)
					{
						case "E_ILLEGAL":
							msg = "Parameter messageType nie je z množiny dovolených hodnôt";
							ident = "E_ILLEGAL";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu.";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
					}

					break;

				// Under pRT, E_ILLEGAL is given a new meaning: the total computed by the
				// application differs from the device's total. The text adds that the receipt is
				// cancelled automatically and that the device moves to FISCAL_RECEIPT_ENDING.
				// EFP_BAD_AMOUNT mentions the payment and total parameters.
				case "pRT":

					switch (ident)
					{
						case "EFP_BAD_DESCRIPTION":
							msg = "Parameter description bol poslaný nesprávne";
							ident = "EFP_BAD_DESCRIPTION";
							break;
						case "E_ILLEGAL":
							// Worked example: code "106" with command "pRT" ends here, not at the
							// generic "incorrect parameter value" text. The caller therefore sees
							// the totals-mismatch explanation, while FPErrorIdent stays
							// "E_ILLEGAL".
							msg = "Hodnota total vypočítaná aplikáciou sa nezhoduje s hodnotou, ktorú vypočítala FP (účtenka je automaticky zrušená a FP prejde do stavu FISCAL_RECEIPT_ENDING)";
							ident = "E_ILLEGAL";
							break;
						case "EFP_BAD_AMOUNT":
							msg = "Parametre payment (napr. < 0) a/alebo total boli poslané nesprávne.";
							ident = "EFP_BAD_AMOUNT";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_ILLEGAL_COMMAND":
							msg = "FP je v procese realizácie účtenky vkladu hotovosti";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu.";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_CLOCK_ERROR":
							msg = "FP detegoval chybu obvodu reálneho času";
							ident = "EFP_CLOCK_ERROR";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
					}
					break;

				// Under pRV, the E_FAILURE and EFP_FM_DISCONNECTED texts are reworded.
				// EFP_DSP_DISCONNECTED and EFP_CUTTER are not listed, so for this command they
				// keep the first-pass message.
				case "pRV":

					switch (ident)
					{
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
							ident = "E_FAILURE";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená od hlavnej dosky";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_DSP_INTERNAL_ERROR":
							msg = "Pri práci s displejom vznikla interná chyba" + after;
							ident = "EFP_DSP_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;

						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;

					}
					break;

				case "pXR":

					switch (ident)
					{
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EFP_CUTTER":
							msg = "Strihač papiera je v zlom stave";
							ident = "EFP_CUTTER";
							break;
						case "EFP_CUTTER_WARNING":
							msg = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
							ident = "EFP_CUTTER_WARNING";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
					}
					break;

				// Under pZR, EFP_ILLEGAL_COMMAND explains three causes: a closure was already made
				// today, no transaction has happened since the last daily Z closure, or the device
				// is in training mode. EFP_FISCAL_MEMORY_FULL is narrowed to daily Z closure
				// records, and E_FAILURE refers to the closure document. This is the only command
				// block listing EFP_FM_INTERNAL_ERROR.
				case "pZR":

					switch (ident)
					{
						case "EFP_ILLEGAL_COMMAND":
							msg = "V tento deň už bola vykonaná jedna uzávierka, alebo nebola zatiaľ zrealizovaná žiadna transakcia od poslednej dennej Z uzávierky, alebo je FP prepnutá do tréningového režimu";
							ident = "EFP_ILLEGAL_COMMAND";
							break;
						case "EFP_WRONG_STATE":
							msg = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
							ident = "EFP_WRONG_STATE";
							break;
						case "EFP_FISCAL_MEMORY_FULL":
							msg = "Kapacita záznamov dennej Z uzávierky v FM zaplnená";
							ident = "EFP_FISCAL_MEMORY_FULL";
							break;
						case "EFP_COVER_OPEN":
							msg = "Tlačiareň má otvorený kryt";
							ident = "EFP_COVER_OPEN";
							break;
						case "EFP_CUTTER":
							msg = "Strihač papiera je v zlom stave";
							ident = "EFP_CUTTER";
							break;
						case "EFP_CUTTER_WARNING":
							msg = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
							ident = "EFP_CUTTER_WARNING";
							break;
						case "EFP_REC_EMPTY":
							msg = "V tlačiarni chýba papier";
							ident = "EFP_REC_EMPTY";
							break;
						case "EEJ_NOT_ENOUGH_SPACE":
							msg = "Nedostatok miesta pre uloženie žurnálu";
							ident = "EEJ_NOT_ENOUGH_SPACE";
							break;
						case "EFP_DSP_DISCONNECTED":
							msg = "Displej je odpojený";
							ident = "EFP_DSP_DISCONNECTED";
							break;
						case "EFP_PRN_DISCONNECTED":
							msg = "Tlačiareň je odpojená";
							ident = "EFP_PRN_DISCONNECTED";
							break;
						case "EFP_FM_DISCONNECTED":
							msg = "FM je odpojená";
							ident = "EFP_FM_DISCONNECTED";
							break;
						case "EFP_CLOCK_ERROR":
							msg = "FP detegoval chybu obvodu reálneho času";
							ident = "EFP_CLOCK_ERROR";
							break;
						case "EFP_FM_INTERNAL_ERROR":
							msg = "Pri práci s FM vznikla interná chyba" + after;
							ident = "EFP_FM_INTERNAL_ERROR";
							break;
						case "EFP_PRN_INTERNAL_ERROR":
							msg = "Pri práci s tlačiarňou vznikla interná chyba" + after;
							ident = "EFP_PRN_INTERNAL_ERROR";
							break;
						case "EEJ_ERROR_IN_OPERATION":
							msg = "Pri práci so žurnálmi vznikla interná chyba" + after;
							ident = "EEJ_ERROR_IN_OPERATION";
							break;
						case "E_FAILURE":
							msg = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bol tlačený doklad uzávierky riadne dokončený.";
							ident = "E_FAILURE";
							break;

					}
					break;

			}


			// ident is trimmed again after the second pass. The check below compares it exactly
			// with "unknown".
			ident = ident.Trim();

			// Only codes that reached the default branch keep ident "unknown". For example, code
			// "999" gives "Fiskálne zariadnie hlási: FP odpovedalo neznámym chybým kódom kód:
			// 999". Known codes leave the number out of the text, but it is still available in
			// FPErrorCode.
			if (ident == "unknown")
			{
				msg = "Fiskálne zariadnie hlási: " + msg.Trim() + " kód: " + code;
			}
			else
			{
				// Worked example: code "203" with command "pRI" gives "Fiskálne zariadnie hlási: V
				// tlačiarni chýba papier", because the pRI case for EFP_REC_EMPTY repeats the
				// generic text.
				msg = "Fiskálne zariadnie hlási: " + msg.Trim();
			}


			// FPErrorCode holds the trimmed code ("-1" for null or empty input), and FPErrorIdent
			// holds the trimmed identifier. CustomData gets three labelled strings. For example,
			// items {"A","B"} produce "Params = A,B", and an empty array produces "Params = ".
			throw new FPException(msg)
			{
				FPErrorCode = code,
				FPErrorIdent = ident,
				CustomData = new System.Collections.Generic.List<object>() { "Code = " + code, "Ident = " + ident, "Params = " + string.Join(",", items) }
			};
		}

	}
}
