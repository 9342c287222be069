/*
 * Turns an error code reported by the fiscal printer into an FPException that carries a Slovak
 * message for the operator. ThrowEx first maps the trimmed code to a default message and an
 * identifier. Then, when the command string names one of thirteen handled commands, it may replace
 * that message with wording specific to the command, matching on the trimmed identifier. The final
 * message, the code, the identifier and the joined command parameters are packed into the
 * exception. Every path ends in that throw, and the method touches no fields of the driver, so its
 * result depends only on its three arguments.
 */
using Galviren.Models.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Versioning;

namespace Galviren.Devices.Efox
{
    public partial class EfoxDriver : Comm.DeviceUSBSerialPort, IOutputDriver, ICash, ICustomerDisplay, ICashEKasa, IEKasaRegisterLocation, IOutputDriverLog
    {
        /// <summary>
        /// Builds and throws the exception for one failed device command, so it never returns
        /// normally. code is the device's error code as text, items are the parameters that were
        /// sent (echoed into the exception's CustomData), and command picks the command-specific
        /// wording. items must not be null, because it goes straight to string.Join at the end, and
        /// string.Join throws ArgumentNullException for a null array before any FPException is
        /// thrown. command may be null or unknown; the command switch then matches nothing and the
        /// generic text stays.
        /// </summary>
        private void ThrowEx(string code, string[] items, string command)
        {
            // A null or empty code becomes "-1". No case label matches "-1", so it falls to the
            // default branch, the identifier stays "unknown", and the thrown message ends with
            // "kód: -1". The caller still gets an exception, not a crash on a null code.
            if (string.IsNullOrEmpty(code))
            {
                code = "-1";
            }

            // Trimming here lets a padded reply such as " 203\r" match the "203" label. A code
            // made only of spaces passes the IsNullOrEmpty check above, because that check runs
            // before the trim, and then becomes "". "" matches no label, so the message ends with
            // an empty "kód: " and FPErrorCode is "".
            code = code.Trim();
            // Every case of the first switch, including the default, assigns err, so err is never
            // empty when the command switch starts.
            var err = "";
            // Suffix telling the operator to restart the fiscal device and contact their service
            // partner if the problem persists. It starts with ". " so it reads as a second
            // sentence after the base text it is appended to. The first switch appends it only to
            // the internal-error codes 293 to 297, and the command switch appends it again
            // wherever it rewrites those same identifiers, so the suffix survives the rewrite.
            var more = ". Reštartujte fiskálne zariadenie. Ak budú problémy pretrvávať kontaktujte svojho servisného partnera.";
            // Sentinel identifier. Only the default branch leaves it unchanged, and the check
            // after both switches uses it to decide whether the raw code must be added to the
            // message.
            var ident = "unknown";

            // Exact, case-sensitive string comparison on the trimmed code, so "0203" does not
            // match "203". Many identifiers below end in a trailing space. That padding is removed
            // right after this switch, before any identifier is compared in the command switch.
            switch(code)
            {
                // E_ILLEGAL is rewritten by the bFR, pRIA, pRM and pRT branches. For the first
                // three the new text names the parameter whose value is not allowed. For pRT it
                // names a mismatch of the total.
                case "106":
                    err = "Bola poslaná nesprávna hodnota jedného z parametrov";
                    ident = "E_ILLEGAL ";
                    break;                          
                // No command branch has a case for E_OFFLINE or E_NOEXIST, so codes 108 and 109
                // always keep this generic text.
                case "108":
                    err = "FP je v režime OffLine";
                    ident = "E_OFFLINE";
                    break;
                case "109":
                    err = "Špecifikovaná objekt alebo údaj neexistuje.";
                    ident = "E_NOEXIST ";
                    break;
                // E_FAILURE is rewritten by nine branches: eFR, pRC, pRI, pRIA, pRIR, pRM, pRT,
                // pRV and pZR. Most of them say the purchase receipt could not be finished. pZR
                // says the closing report could not be finished. bFR, bNF, eNF and pXR keep this
                // wording, which speaks of a printed document.
                case "111":
                    err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bol tlačený doklad riadne dokončený.";
                    ident = "E_FAILURE ";
                    break;
                // Every one of the thirteen command branches has a case for EFP_COVER_OPEN, and
                // each repeats this exact text. The final message for code 201 is therefore the
                // same whatever command failed.
                case "201":
                    err = "Tlačiareň má otvorený kryt";
                    ident = "EFP_COVER_OPEN ";
                    break;
                // As with 201, all thirteen command branches handle EFP_REC_EMPTY with identical
                // text, so the paper-out message never changes with the command.
                case "203":
                    err = "V tlačiarni chýba papier";
                    ident = "EFP_REC_EMPTY ";
                    break;
                // All thirteen branches handle EFP_WRONG_STATE. Only pRC replaces the text, saying
                // the device is not in the FISCAL_RECEIPT state. Every other branch repeats this
                // wording.
                case "207":
                    err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                    ident = "EFP_WRONG_STATE ";
                    break;
                // EFP_CLOCK_ERROR appears only in the bFR, eFR, pRT and pZR branches, each with
                // this same text. Under other commands the text is also the same, because the
                // generic message is kept.
                case "209":
                    err = "FP detegoval chybu obvodu reálneho času";
                    ident = "EFP_CLOCK_ERROR ";
                    break;
                // Only the pZR branch rewrites EFP_FISCAL_MEMORY_FULL, narrowing "records of the
                // given type" to the daily Z closure records.
                case "210":
                    err = "Kapacita záznamov daného typu v FM zaplnená";
                    ident = "EFP_FISCAL_MEMORY_FULL ";
                    break;
                // All thirteen branches handle EFP_FM_DISCONNECTED. pRC, pRI, pRIA, pRIR, pRM, pRT
                // and pRV extend the text to say the FM is disconnected from the main board. bFR,
                // bNF, eFR, eNF, pXR and pZR keep the short form.
                case "211":
                    err = "FM je odpojená";
                    ident = "EFP_FM_DISCONNECTED ";
                    break;
                // EFP_BAD_QUANTITY is rewritten only by pRI and pRIR, to name the quantity
                // parameter and the "<= 0" condition.
                case "213":
                    err = "Parameter množstva bol poslaný nesprávne";
                    ident = "EFP_BAD_QUANTITY ";
                    break;
                // EFP_BAD_AMOUNT is rewritten by pRC, pRI, pRIA, pRIR and pRT. pRC and pRIA name
                // amount, pRI and pRIR name price, and pRT names payment and total. Other commands
                // keep this generic "one of the financial parameters" text.
                case "214":
                    err = "Jeden z finančných parametrov bol poslaný nesprávne";
                    ident = "EFP_BAD_AMOUNT ";
                    break;
                // EFP_BAD_DESCRIPTION gets a parameter name only under bFR (transactionID) and pRT
                // (description).
                case "215":
                    err = "Popisný parameter bol poslaný nesprávne";
                    ident = "EFP_BAD_DESCRIPTION ";
                    break;
                // pRI, pRIA and pRIR each have a case for EFP_REC_TOTAL_OVERFLOW, but all of them
                // use this same sentence, so the message does not change.
                case "216":
                    err = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
                    ident = "EFP_REC_TOTAL_OVERFLOW ";
                    break;
                // pRI, pRIA and pRIR rewrite EFP_BAD_VAT to name vatID. The rewritten text drops
                // the range hint given here, so the hint shows only under other commands.
                case "217":
                    err = "Parameter označenia daňovej skupiny bol poslaný nesprávne (napr. je mimo rozsah 1 až NumVatRates)";
                    ident = "EFP_BAD_VAT ";
                    break;
                // EFP_BAD_PRICE is rewritten only by pRI and pRIR, which name unitPrice and the
                // "<= 0" condition.
                case "218":
                    err = "Parameter jednotkovej ceny bol poslaný nesprávne";
                    ident = "EFP_BAD_PRICE ";
                    break;
                // Codes 219 through 223 have no case in any command branch, so their text here is
                // final.
                case "219":
                    err = "Parameter dátumu bol poslaný nesprávne";
                    ident = "EFP_BAD_DATE ";
                    break;
                case "220":
                    err = "Parameter ref. číslo dokladu nebol poslaný alebo bol nesprávny.";
                    ident = "EFP_BAD_REF_RECEIPT ";
                    break;
                case "221":
                    err = "Parameter ref. číslo dokladu nie je povolený pre tento príkaz.";
                    ident = "EFP_UNEXPECT_REF_RECEIPT ";
                    break;
                case "222":
                    err = "Parameter špeciálnej regulácie nebol poslaný alebo bol poslaný nesprávne.";
                    ident = "EFP_BAD_SPEC_REG ";
                    break;
                // Unlike most identifiers, this one has no trailing space. The trim after the
                // switch makes padded and unpadded identifiers behave the same, so either form is
                // fine when adding a case.
                case "223":
                    err = "Parameter špeciálnej regulácie nie je povolený v tomto stave (nie je povolený v režime faktúry a pre inú ako nezdaniteľnú daňovú hladinu).";
                    ident = "EFP_UNEXPECT_SPEC_REG";
                    break;
                // Only bFR handles EFP_DAY_END_REQUIRED, and its text differs from this one only
                // in the lowercase "uzávierku".
                case "224":
                    err = "Pred vykonaním príkazu je potrebné vykonať dennú Uzávierku";
                    ident = "EFP_DAY_END_REQUIRED ";
                    break;
                // bFR and bNF handle EFP_INSPECTION_REQUEST with this same sentence.
                case "225":
                    err = "Je potrebné potvrdiť aktivovanú požiadavku na servisný zásah alebo servisný zásah priamo vykonať";
                    ident = "EFP_INSPECTION_REQUEST ";
                    break;
                // Codes 226 to 237 have no case in any command branch, so the texts here reach the
                // exception unchanged, apart from trimming.
                case "226":
                    err = "Začala registrácia dokladu na serveri eKasa alebo tlač údajov z tejto registrácie, požadovaný príkaz sa teraz nedá vykonať. Je potrebné opäť zavolať príkaz endFiscalReceipt.";
                    ident = "EFP_TAX_AUTH_REG_IN_PROGRESS ";
                    break;
                case "227":
                    err = "Zacala registrácia polohy na serveri ˇ eKasa, požadovaný príkaz sa teraz nedá vykonat’.Je potrebné opät’ zavolat’ príkaz registerLocation.";
                    ident = "EFP_LOCATION_REG_IN_PROGRESS ";
                    break;
                case "228":
                    err = "Pre prenosnú pokladnicu nebola na serveri eKasa zaregistrovaná poloha predaja.";
                    ident = "EFP_LOCATION_NOT_SET ";
                    break;
                case "229":
                    err = "Parameter označenia typu platby bol poslaný nesprávne(napr.je mimo rozsah 1 až 10).";
                    ident = "EFP_BAD_PAYMENT ";
                    break;
                case "231":
                    err = "Bola aktivovaná požiadavka na aktualizáciu firmvéru.";
                    ident = "EFP_FW_UPDATE_REQUEST";
                    break;
                case "232":
                    err = "Neplatný podpis firmvéru.";
                    ident = "EFP_INVALID_FW_SIGNATURE";
                    break;
                case "233":
                    err = "Nesprávna verzia firmvéru.";
                    ident = "EFP_WRONG_FW";
                    break;
                case "234":
                    err = "Nie je zadané sériové číslo.";
                    ident = "EFP_EMPTY_SERIAL_NUM";
                    break;
                // The texts for 235 and 236 contain an embedded newline. String.Trim removes only
                // leading and trailing whitespace, so the line break stays inside the final
                // message.
                case "235":
                    err = "Žiadny podpisový certifikát.\nZažiadajte si o nový certifikát na portáli Finančnej správy.";
                    ident = "EFP_NO_CERTIFICATE";
                    break;
                case "236":
                    err = "Platnosť certifikátu vypršala.\nZažiadajte si o nový certifikát na portáli Finančnej správy.";
                    ident = "EFP_INVALID_CERTIFICATE";
                    break;
                case "237":
                    err = "Chýbajúce identifikačné údaje podnikateľa.";
                    ident = "EFP_MISSING_IDENTITY_DATA";
                    break;
                // Codes 239 to 270 are not handled by any command branch either. Their texts are
                // final.
                case "239":
                    err = "Prebieha sťahovanie aktualiyácie softvéru, je potrebné počkať cca 1 minútu.";
                    ident = "EFP_FW_DOWNLOADING";
                    break;
                case "240":
                    err = "ChDÚ je zablokované, operáciu teraz nie je možné vykonat’.";
                    ident = "EFP_ICM_BLOCKED";
                    break;
                // Both storage-fill codes, 241 and 242, say in their text that the command must be
                // repeated. ThrowEx does not retry; it throws for them exactly as for any other
                // code.
                case "241":
                    err = "ChDÚ je zaplnené na viac ako 80%, je potrebné opakovat’ volanie príkazu.";
                    ident = "EFP_PSTORAGE_WRN_LIMIT1";
                    break;
                case "242":
                    err = "ChDÚ je takmer plné (zaplnené na viac ako 95 %). Zanedlho dôjde k zaplneniu ChDÚ a bude nutná jeho výmena. Zvážte preto výmenu ChDÚ co najskôr. Je potrebné opakovat’ volanie príkazu.";
                    ident = "EFP_PSTORAGE_WRN_LIMIT2";
                    break;
                case "266":
                    err = "Bol prekročený maximálny počet položiek v dátovej správe dokladu definovaný hodnotou property NumDataMsgItems. Doklad už nie je možné riadne dokončiť.";
                    ident = "EFP_MAX_DTMSG_ITEMS_EXCEEDED";
                    break;
                case "267":
                    err = "Bol prekrocený maximálny počet platieb alebo výdavkov na doklade. Maximálny pocet platieb vrátane výdavkov na jednom doklade je 256.Doklad už nie je možné riadne dokoncit’";
                    ident = "EFP_MAX_PAYMENT_CNT_EXCEEDED";
                    break;
                case "268":
                    err = "Nevyplatitel’ná suma platby, alebo výdavku v hotovosti, suma nie je zaokrúhlená.";
                    ident = "EFP_NOT_PAYABLE_AMOUNT";
                    break;
                case "269":
                    err = "Zadaná emailová adresa nemá správny formát.";
                    ident = "EFP_BAD_EMAIL_ADDRESS";
                    break;
                case "270":
                    err = "Záporné položky (zľavy, odpocítané zálohy) prevyšujú sumou kladné položky vrámci niektorej z danových hladín.";
                    ident = "EFP_NEG_ITEMS_OVER";
                    break;
                // Every command branch except pRV has a case for EFP_DSP_DISCONNECTED, all with
                // this text. pRV simply keeps the generic message, so the outcome is the same.
                case "291":
                    err = "Displej je odpojený";
                    ident = "EFP_DSP_DISCONNECTED ";
                    break;
                // All thirteen branches handle EFP_PRN_DISCONNECTED with identical text.
                case "292":
                    err = "Tlačiareň je odpojená";
                    ident = "EFP_PRN_DISCONNECTED ";
                    break;
                // Codes 293 to 297 are the only ones that get the restart suffix here. Of their
                // identifiers, EFP_FM_INTERNAL_ERROR is handled only by pZR, which rebuilds the
                // same text with the suffix.
                case "293":
                    err = "Pri práci s FM vznikla interná chyba" + more;
                    ident = "EFP_FM_INTERNAL_ERROR ";
                    break;
                // EFP_DSP_INTERNAL_ERROR is handled by bFR, pRI, pRIA, pRIR, pRM, pRT and pRV.
                // Each rebuilds this same text, with the suffix.
                case "294":
                    err = "Pri práci s displejom vznikla interná chyba" + more;
                    ident = "EFP_DSP_INTERNAL_ERROR ";
                    break;
                // All thirteen branches handle EFP_PRN_INTERNAL_ERROR, each rebuilding this exact
                // text with the suffix.
                case "295":
                    err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                    ident = "EFP_PRN_INTERNAL_ERROR ";
                    break;
                // The identifier here starts with EEJ although it sits among the 29x codes. The
                // bFR, eFR, pRI, pRIA, pRIR, pRM, pRV and pZR branches match it under that exact
                // name.
                case "296":
                    err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                    ident = "EEJ_ERROR_IN_OPERATION ";
                    break;
                // No command branch has a case for EFP_OPERATION_ERROR, so this text with the
                // suffix is final.
                case "297":
                    err = "Interná chyba. Pri vykonávaní príkazu nastala nešpecifikovaná chyba" + more;
                    ident = "EFP_OPERATION_ERROR ";
                    break;
                case "298":
                    err = "ChDÚ je vymenené.";
                    ident = "EFP_ICM_CHANGED ";
                    break;
                case "299":
                    err = "ChDÚ je plné a je nutná jeho výmena, kontaktujte servis.";
                    ident = "EFP_PSTORAGE_FULL ";
                    break;
                // EFP_ILLEGAL_COMMAND gets a command-specific explanation from bFR, bNF, pRC, pRI,
                // pRIA, pRIR, pRT and pZR. This generic "conditions not met" text remains only for
                // other commands.
                case "301":
                    err = "Nie sú splnené požadované podmienky pre vykonanie tohto príkazu";
                    ident = "EFP_ILLEGAL_COMMAND ";
                    break;
                // Only bFR rewrites EFP_READ_ONLY, and its wording drops the need to replace the
                // FM.
                case "302":
                    err = "FP je v režime READ_ONLY, je potrebné vymeniť FM";
                    ident = "EFP_READ_ONLY ";
                    break;
                case "303":
                    err = "FP fiskalizovaný, operáciu nemožno vykonať po fiskalizácii";
                    ident = "EFP_ALREADY_FISCAL ";
                    break;
                case "304":
                    err = "V pamäti bitmáp nie je dostatok priestoru na uloženie bitmapy";
                    ident = "EFP_TOOBIG ";
                    break;
                case "305":
                    err = "FP nie je uvedený do prevádzky, operáciu nemožno vykonať pred uvedením do prevádzky.";
                    ident = "EFP_NOT_FISCAL ";
                    break;
                // EFP_CUTTER is handled by bFR, bNF, eFR, eNF, pXR and pZR, all with this same
                // text.
                case "321":
                    err = "Strihač papiera je v zlom stave";
                    ident = "EFP_CUTTER ";
                    break;                
                // No command branch handles the 4xx codes, so these texts are final.
                case "401":
                    err = "Aspoň jeden z poslaných parametrov nespĺňa formálne požiadavky definované pre jeho dátový typ.";
                    ident = "EFP_DATA_TYPE ";
                    break;
                case "403":
                    err = "V správe bolo poslané niektoré pole príkazu navyše";
                    ident = "EFP_EXTRA_FIELD ";
                    break;
                case "404":
                    err = "V správe nebolo poslané niektoré pole príkazu";
                    ident = "EFP_MISSING_FIELD ";
                    break;
                case "405":
                    err = "V správe nebol poslaný niektorý z povinných parametrov";
                    ident = "EFP_MISSING_PRM ";
                    break;
                case "406":
                    err = "Neznámy príkaz";
                    ident = "EFP_UNKNOWN_CMD ";
                    break;
                case "407":
                    err = "FP nemá prístup na internet alebo server neodpovedá";
                    ident = "EFP_NETWORK ";
                    break;
                case "408":
                    err = "Je nutné vykonat’ aktualizáciu SW";
                    ident = "EFP_MANDATORY_FW_UPDATE ";
                    break;
                case "409":
                    err = "Aktualizácia firmvéru z internetu vyžaduje uvedenie do prevádzky";
                    ident = "EFP_FW_UPDATE_NEED_FISCAL ";
                    break;
                case "410":
                    err = "FP nie aktívne na cloude mojakasa.sk";
                    ident = "EFP_INACTIVE_ON_CLOUD ";
                    break;
                case "411":
                    err = "Nie je aktivovaná licencia eKasa 2025";
                    ident = "EFP_INACTIV_VAT_LICENCE ";
                    break;
                case "412":
                    err = "Nie je aktivovaná licencia pre QR platbu. Skontrolujte si stav Vašich licencií na cloude mojakasa.sk.";
                    ident = "EFP_INACTIV_QRPAY_LICENCE ";
                    break;
                case "413":
                    err = "Nie je aktivovaná licencia pre aktualizáciu SW. Skontrolujte si stav Vašich licencií na cloude mojakasa.sk.";
                    ident = "EFP_INACTIV_UPDATE_LICENCE ";
                    break;
                case "501":
                    err = "Žurnál ešte nebol prečítaný";
                    ident = "EEJ_NOT_READ ";
                    break;
                // Codes 502 and 503 map to the same identifier, so FPErrorIdent cannot tell them
                // apart. FPErrorCode and the message text can.
                case "502":
                    err = "Záložné médium (JBM) je z FP vybraté, alebo je poškodené prípadne je naformátované nekompatibilným formátom";
                    ident = "EEJ_MEDIUM_ERROR ";
                    break;
                case "503":
                    err = "Kryt záložného média (JBM) je otvorený";
                    ident = "EEJ_MEDIUM_ERROR ";
                    break;
                // EEJ_NOT_ENOUGH_SPACE is handled by bFR, eFR, pRC, pRI, pRIA, pRIR, pRM, pRT and
                // pZR. Some of them add a final period, which is the only difference in the
                // message.
                case "504":
                    err = "Nedostatok miesta pre uloženie žurnálu";
                    ident = "EEJ_NOT_ENOUGH_SPACE ";
                    break;
                case "505":
                    err = "Export dát na záložné médium sa nepodaril";
                    ident = "EEJ_EXPORT ";
                    break;
                // The 6xx codes have no case in any command branch. Their texts are final.
                case "601":
                    err = "Nastala chyba komunikácie s ChDÚ.";
                    ident = "EFP_ICM_COMM_ERROR ";
                    break;
                case "602":
                    err = "ChDÚ je zaneprázdnené, operáciu teraz nie je možné vykonať.";
                    ident = "EFP_ICM_BUSY ";
                    break;
                case "603":
                    err = "Pri práci s ChDÚ vznikla interná chyba.";
                    ident = "EFP_ICM_OPERATION_ERROR ";
                    break;
                case "604":
                    err = "Požiadavka na registráciu dokladu alebo polohy bola zamietnutá serverom daňovej správy.";
                    ident = "EFP_TAX_AUTH_REGIST_REJECTED ";
                    break;
                case "605":
                    err = "Nedostatok miesta pre uloženie kópie dokladu. Bol dosiahnutý maximálny možný počet vytlačených riadkov na jeden doklad. Doklad už nie je možné riadne dokončiť.";
                    ident = "EFP_DUPLICATE_BUFFER_FULL ";
                    break;
                case "606":
                    err = "Interná chyba ChDÚ - dokument žurnálu nie je uzavretý.";
                    ident = "EFP_ICM_JRN_DOC_UNFINISHED ";
                    break;
                // The 9xx texts report that the receipt was completed or is valid. The method
                // still throws for them. Callers can separate these from hard errors only through
                // FPErrorCode or FPErrorIdent.
                case "901":
                    err = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom otvorenia krytu tlačiarne mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
                    ident = "EFP_COVER_OPEN_WARNING ";
                    break;
                // EFP_CUTTER_WARNING is handled by eFR, eNF, pXR and pZR with this same text.
                case "902":
                    err = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
                    ident = "EFP_CUTTER_WARNING ";
                    break;
                // Only eFR has a case for EFP_REC_EMPTY_WARNING. Its copy of this text uses a
                // non-breaking space after "k" where this one uses a plain space.
                case "903":
                    err = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom vonkajšieho zásahu alebo minutia sa papierovej pásky mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
                    ident = "EFP_REC_EMPTY_WARNING ";
                    break;
                // Any code not listed lands here, including "-1" from a null or empty code and ""
                // from a blank one. ident keeps "unknown", so the final message gets the code
                // appended.
                default:
                    err = "FP odpovedalo neznámym chybým kódom";
                    break;
            }

            // Needed before the command switch, whose labels have no padding. Without it, code 106
            // would leave ident as "E_ILLEGAL " and bFR's "E_ILLEGAL" case would never match. The
            // trimmed value is also what ends up in FPErrorIdent.
            ident = ident.Trim();
            // Trims only the ends. Inner newlines and the restart suffix stay untouched.
            err = err.Trim();

            // Exact, case-sensitive match on command, with no default. A null, blank or unlisted
            // command leaves the generic message. Each inner switch sets ident back to the value
            // it matched, so only err can change here. The "unknown" sentinel has no inner case,
            // so unmapped codes are never rewritten. Example: code "106" with command "pRM" gives
            // ident "E_ILLEGAL", and err becomes the messageType text.
            switch (command)
            {
                // bFR handles the largest mix of identifiers, including the only cases for
                // EFP_READ_ONLY and EFP_DAY_END_REQUIRED. E_ILLEGAL and EFP_BAD_DESCRIPTION here
                // name fiscalReceiptType and transactionID.
                case "bFR":
                    switch (ident)
                    {
                        case "E_ILLEGAL":
                            err = "Parameter fiscalReceiptType nie je z množiny dovolených hodnôt";
                            ident = "E_ILLEGAL";
                            break;
                        case "EFP_BAD_DESCRIPTION":
                            err = "Parameter transactionID nebol poslaný správne";
                            ident = "EFP_BAD_DESCRIPTION";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_ILLEGAL_COMMAND":
                            err = "Operácia vklad nie je povolená v tréningovom režime, alebo nie je možné začať tlač dokladu z\u00A0dôvodu požiadavky na servisný zásah";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_DAY_END_REQUIRED":
                            err = "Pred vykonaním príkazu je potrebné vykonať dennú uzávierku";
                            ident = "EFP_DAY_END_REQUIRED";
                            break;
                        case "EFP_READ_ONLY":
                            err = "FP je v režime ReadOnly, príkaz nemožno vykonať";
                            ident = "EFP_READ_ONLY";
                            break;
                        case "EFP_INSPECTION_REQUEST":
                            err = "Je potrebné potvrdiť aktivovanú požiadavku na servisný zásah alebo servisný zásah priamo vykonať";
                            ident = "EFP_INSPECTION_REQUEST";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EFP_CUTTER":
                            err = "Strihač papiera je v zlom stave";
                            ident = "EFP_CUTTER";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_CLOCK_ERROR":
                            err = "FP detegoval chybu obvodu reálneho času";
                            ident = "EFP_CLOCK_ERROR";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                    }
                    break;
                // bNF has a narrow set of cases. Its EFP_ILLEGAL_COMMAND text mentions only the
                // service-request reason, whereas bFR's also mentions training mode.
                case "bNF":
                    switch (ident)
                    {
                        case "EFP_ILLEGAL_COMMAND":
                            err = "Nie je možné začať tlač dokladu z dôvodu požiadavky na servisný zásah";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_INSPECTION_REQUEST":
                            err = "Je potrebné potvrdiť aktivovanú požiadavku na servisný zásah alebo servisný zásah priamo vykonať";
                            ident = "EFP_INSPECTION_REQUEST";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EFP_CUTTER":
                            err = "Strihač papiera je v zlom stave";
                            ident = "EFP_CUTTER";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                    }
                    break;
                // eFR is the only branch that handles both EFP_COVER_OPEN_WARNING and
                // EFP_REC_EMPTY_WARNING. In both, the receipt is described as valid and counted,
                // yet an exception is still thrown.
                case "eFR":
                    switch (ident)
                    {
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_REC_EMPTY_WARNING":
                            err = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom vonkajšieho zásahu alebo minutia sa papierovej pásky mohlo dôjsť k\u00A0nedotlačeniu niektorých riadkov za fiskálnym logom.";
                            ident = "EFP_REC_EMPTY_WARNING";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EFP_COVER_OPEN_WARNING":
                            err = "Fiskálna účtenka je platná a započítaná do dennej uzávierky, ale vplyvom otvorenia krytu tlačiarne mohlo dôjsť k nedotlačeniu niektorých riadkov za fiskálnym logom.";
                            ident = "EFP_COVER_OPEN_WARNING";
                            break;
                        case "EFP_CUTTER":
                            err = "Strihač papiera je v zlom stave";
                            ident = "EFP_CUTTER";
                            break;
                        case "EFP_CUTTER_WARNING":
                            err = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
                            ident = "EFP_CUTTER_WARNING";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_CLOCK_ERROR":
                            err = "FP detegoval chybu obvodu reálneho času";
                            ident = "EFP_CLOCK_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                    }
                    break;
                // eNF handles nine identifiers, all with the same wording as the first switch, so
                // under eNF the message never differs from the generic one.
                case "eNF":
                    switch (ident)
                    {
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_CUTTER":
                            err = "Strihač papiera je v zlom stave";
                            ident = "EFP_CUTTER";
                            break;
                        case "EFP_CUTTER_WARNING":
                            err = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
                            ident = "EFP_CUTTER_WARNING";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                    }
                    break;
                // pRC is the only branch whose EFP_WRONG_STATE text differs from the generic one.
                // Its EFP_ILLEGAL_COMMAND text mentions a purchase or refund receipt in progress.
                case "pRC":
                    switch (ident)
                    {
                        case "EFP_WRONG_STATE":
                            err = "FP nie je práve v stave FISCAL_RECEIPT";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_ILLEGAL_COMMAND":
                            err = "FP je v procese realizácie účtenky nákupu/vrátenia";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_BAD_AMOUNT":
                            err = "Parameter amount bol poslaný nesprávne";
                            ident = "EFP_BAD_AMOUNT";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu.";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                    }
                    break;
                // pRI names quantity, price, vatID and unitPrice in its parameter errors. Its
                // EFP_ILLEGAL_COMMAND text speaks of a cash-deposit receipt in progress.
                case "pRI":
                    switch (ident)
                    {
                        case "EFP_BAD_QUANTITY":
                            err = "Parameter quantity bol poslaný nesprávne (<= 0)";
                            ident = "EFP_BAD_QUANTITY";
                            break;
                        case "EFP_BAD_AMOUNT":
                            err = "Parameter price bol poslaný nesprávne (<= 0)";
                            ident = "EFP_BAD_AMOUNT";
                            break;
                        case "EFP_BAD_VAT":
                            err = "Parameter vatID bol poslaný nesprávne";
                            ident = "EFP_BAD_VAT";
                            break;
                        case "EFP_BAD_PRICE":
                            err = "Parameter unitPrice bol poslaný nesprávne (<= 0)";
                            ident = "EFP_BAD_PRICE";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_ILLEGAL_COMMAND":
                            err = "FP je v procese realizácie účtenky vkladu hotovosti";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_REC_TOTAL_OVERFLOW":
                            err = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
                            ident = "EFP_REC_TOTAL_OVERFLOW";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu.";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                    }
                    break;
                // pRIA names adjustmentType for E_ILLEGAL. Its EFP_ILLEGAL_COMMAND text adds
                // refund-receipt printing to the cash-deposit case.
                case "pRIA":
                    switch (ident)
                    {
                        case "E_ILLEGAL":
                            err = "Parameter adjustmentType nie je z množiny dovolených hodnôt";
                            ident = "E_ILLEGAL";
                            break;
                        case "EFP_BAD_AMOUNT":
                            err = "Parameter amount bol poslaný nesprávne (napr. menší alebo rovný 0)";
                            ident = "EFP_BAD_AMOUNT";
                            break;
                        case "EFP_BAD_VAT":
                            err = "Parameter vatID bol poslaný nesprávne";
                            ident = "EFP_BAD_VAT";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_ILLEGAL_COMMAND":
                            err = "FP je v procese realizácie účtenky vkladu hotovosti alebo práve prebieha tlač účtenky vrátenia";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_REC_TOTAL_OVERFLOW":
                            err = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
                            ident = "EFP_REC_TOTAL_OVERFLOW";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu.";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                    }
                    break;
                // pRIR uses the same parameter texts as pRI, but the EFP_ILLEGAL_COMMAND text of
                // pRIA. Its EFP_REC_TOTAL_OVERFLOW case is listed last. The order of case labels
                // does not affect matching.
                case "pRIR":
                    switch (ident)
                    {
                        case "EFP_BAD_QUANTITY":
                            err = "Parameter quantity bol poslaný nesprávne (<= 0)";
                            ident = "EFP_BAD_QUANTITY";
                            break;
                        case "EFP_BAD_AMOUNT":
                            err = "Parameter price bol poslaný nesprávne (<= 0)";
                            ident = "EFP_BAD_AMOUNT";
                            break;
                        case "EFP_BAD_VAT":
                            err = "Parameter vatID bol poslaný nesprávne";
                            ident = "EFP_BAD_VAT";
                            break;
                        case "EFP_BAD_PRICE":
                            err = "Parameter unitPrice bol poslaný nesprávne (<= 0)";
                            ident = "EFP_BAD_PRICE";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_ILLEGAL_COMMAND":
                            err = "FP je v procese realizácie účtenky vkladu hotovosti alebo práve prebieha tlač účtenky vrátenia";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu.";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                        case "EFP_REC_TOTAL_OVERFLOW":
                            err = "Príkaz by spôsobil prekročenie maximálnej hodnoty jedného nákupu";
                            ident = "EFP_REC_TOTAL_OVERFLOW";
                            break;
                    }
                    break;
                // pRM rewrites E_ILLEGAL to name messageType. It has no case for
                // EFP_ILLEGAL_COMMAND, so that identifier keeps the generic text.
                case "pRM":
                    switch (ident)
                    {
                        case "E_ILLEGAL":
                            err = "Parameter messageType nie je z množiny dovolených hodnôt";
                            ident = "E_ILLEGAL";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu.";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                    }
                    break;
                // Under pRT, E_ILLEGAL means the total computed by the application differs from
                // the device's. The text says the receipt is cancelled automatically and the
                // device moves to FISCAL_RECEIPT_ENDING.
                case "pRT":
                    switch (ident)
                    {
                        case "EFP_BAD_DESCRIPTION":
                            err = "Parameter description bol poslaný nesprávne";
                            ident = "EFP_BAD_DESCRIPTION";
                            break;
                        case "E_ILLEGAL":
                            err = "Hodnota total vypočítaná aplikáciou sa nezhoduje s hodnotou, ktorú vypočítala FP (účtenka je automaticky zrušená a FP prejde do stavu FISCAL_RECEIPT_ENDING)";
                            ident = "E_ILLEGAL";
                            break;
                        case "EFP_BAD_AMOUNT":
                            err = "Parametre payment (napr. < 0) a/alebo total boli poslané nesprávne.";
                            ident = "EFP_BAD_AMOUNT";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_ILLEGAL_COMMAND":
                            err = "FP je v procese realizácie účtenky vkladu hotovosti";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu.";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_CLOCK_ERROR":
                            err = "FP detegoval chybu obvodu reálneho času";
                            ident = "EFP_CLOCK_ERROR";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                    }
                    break;
                // pRV has no case for EFP_DSP_DISCONNECTED, EEJ_NOT_ENOUGH_SPACE or
                // EFP_ILLEGAL_COMMAND. Those identifiers keep the generic text under this command.
                case "pRV":
                    switch (ident)
                    {
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bola účtenka nákupu riadne dokončená.";
                            ident = "E_FAILURE";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená od hlavnej dosky";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_DSP_INTERNAL_ERROR":
                            err = "Pri práci s displejom vznikla interná chyba" + more;
                            ident = "EFP_DSP_INTERNAL_ERROR";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                    }
                    break;
                // pXR handles nine identifiers, all with text identical to the first switch, so
                // under pXR the message never differs from the generic one.
                case "pXR":
                    switch (ident)
                    {
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EFP_CUTTER":
                            err = "Strihač papiera je v zlom stave";
                            ident = "EFP_CUTTER";
                            break;
                        case "EFP_CUTTER_WARNING":
                            err = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
                            ident = "EFP_CUTTER_WARNING";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                    }
                    break;

                // pZR is the only branch with cases for EFP_FISCAL_MEMORY_FULL and
                // EFP_FM_INTERNAL_ERROR. Its EFP_ILLEGAL_COMMAND text lists the reasons a daily
                // closing is refused.
                case "pZR":
                    switch (ident)
                    {                
                        case "EFP_ILLEGAL_COMMAND":
                            err = "V tento deň už bola vykonaná jedna uzávierka, alebo nebola zatiaľ zrealizovaná žiadna transakcia od poslednej dennej Z uzávierky, alebo je FP prepnutá do tréningového režimu";
                            ident = "EFP_ILLEGAL_COMMAND";
                            break;
                        case "EFP_WRONG_STATE":
                            err = "Aktuálny stav FP nedovoľuje vykonanie tohto príkazu";
                            ident = "EFP_WRONG_STATE";
                            break;
                        case "EFP_FISCAL_MEMORY_FULL":
                            err = "Kapacita záznamov dennej Z uzávierky v FM zaplnená";
                            ident = "EFP_FISCAL_MEMORY_FULL";
                            break;
                        case "EFP_COVER_OPEN":
                            err = "Tlačiareň má otvorený kryt";
                            ident = "EFP_COVER_OPEN";
                            break;
                        case "EFP_CUTTER":
                            err = "Strihač papiera je v zlom stave";
                            ident = "EFP_CUTTER";
                            break;
                        case "EFP_CUTTER_WARNING":
                            err = "Strihač papiera je v zlom stave, ale účtenka bola kompletne vytlačená";
                            ident = "EFP_CUTTER_WARNING";
                            break;
                        case "EFP_REC_EMPTY":
                            err = "V tlačiarni chýba papier";
                            ident = "EFP_REC_EMPTY";
                            break;
                        case "EEJ_NOT_ENOUGH_SPACE":
                            err = "Nedostatok miesta pre uloženie žurnálu";
                            ident = "EEJ_NOT_ENOUGH_SPACE";
                            break;
                        case "EFP_DSP_DISCONNECTED":
                            err = "Displej je odpojený";
                            ident = "EFP_DSP_DISCONNECTED";
                            break;
                        case "EFP_PRN_DISCONNECTED":
                            err = "Tlačiareň je odpojená";
                            ident = "EFP_PRN_DISCONNECTED";
                            break;
                        case "EFP_FM_DISCONNECTED":
                            err = "FM je odpojená";
                            ident = "EFP_FM_DISCONNECTED";
                            break;
                        case "EFP_CLOCK_ERROR":
                            err = "FP detegoval chybu obvodu reálneho času";
                            ident = "EFP_CLOCK_ERROR";
                            break;
                        case "EFP_FM_INTERNAL_ERROR":
                            err = "Pri práci s FM vznikla interná chyba" + more;
                            ident = "EFP_FM_INTERNAL_ERROR";
                            break;                
                        case "EFP_PRN_INTERNAL_ERROR":
                            err = "Pri práci s tlačiarňou vznikla interná chyba" + more;
                            ident = "EFP_PRN_INTERNAL_ERROR";
                            break;
                        case "EEJ_ERROR_IN_OPERATION":
                            err = "Pri práci so žurnálmi vznikla interná chyba" + more;
                            ident = "EEJ_ERROR_IN_OPERATION";
                            break;
                        case "E_FAILURE":
                            err = "Nastala chyba vnútorného zariadenia, ktorá neumožňuje, aby bol tlačený doklad uzávierky riadne dokončený.";
                            ident = "E_FAILURE";
                            break;
                    }
                    break;
            }

            // Every identifier set above is already trimmed, so this trim changes nothing on the
            // current paths. The sentinel comparison below always sees an unpadded value.
            ident = ident.Trim();

            // When the code was not recognized, the message is generic, so the raw code is added.
            // Example: code "999" gives "Fiskálne zariadnie hlási: FP odpovedalo neznámym chybým
            // kódom kód: 999".
            if (ident == "unknown")
            {
                err = $"Fiskálne zariadnie hlási: {err.Trim()} kód: {code}";
            }
            else
            {
                // For a recognized code, the message omits the number. The code is still carried
                // in FPErrorCode and in CustomData.
                err = $"Fiskálne zariadnie hlási: {err.Trim()}";
            }

            // FPErrorCode receives the trimmed code, or "-1" when the code was null or empty.
            // CustomData holds three strings. Example: code "203", command "eFR" and items {"1",
            // "2.50"} give the message about missing paper, plus "Code = 203", "Ident =
            // EFP_REC_EMPTY" and "Params = 1,2.50". An empty items array gives "Params = ".
            throw new FPException(err) { FPErrorCode = code, FPErrorIdent = ident, CustomData = new object[] { $"Code = {code}", $"Ident = {ident}", $"Params = {string.Join(",", items)}" } };
        }
    }
}
