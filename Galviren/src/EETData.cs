/*
 * Immutable bundle of receipt data for EET calls: sale mode, print font, identifiers, sale date,
 * amounts, the result codes FIK, BKP and PKP, and error details. Get(XElement) builds an instance
 * from an element's attributes and also accepts FIK and BKP as child elements. Get(EETData) writes
 * an instance back, putting FIK and BKP into child elements and leaving out PKP and the error
 * fields. Once a call has run, its result is recorded through With, which returns a copy with only
 * the given result fields replaced. Empty is a default instance in Print mode with zero, empty or
 * null values.
 */
using Newtonsoft.Json;
using Galviren.Classes;
using System;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Galviren
{
  /// <summary>
  /// Trida EET dat obsahujici vsetky strukturovane data nevyhnutne pri EET volanci
  /// </summary>
  public class EETData
  {
    /// <summary>
    /// Priznak rezimu (platby)
    /// </summary>
    public readonly EETSaleMode SaleMode;

    /// <summary>
    /// Formatovaci attributy tlace pre FIK (a BKP)
    /// </summary>
    public readonly FontAttribute Font;

    /// <summary>
    /// DIC Poplatnika [String(10)]
    /// </summary>
    public readonly string dic_popl;
    /// <summary>
    /// Identifikace provozovny - ciselny kod [int]
    /// </summary>
    public readonly int id_provoz;
    /// <summary>
    /// Identifikace pokladniho zarizeni - alfanumericky kod [String(20)]
    /// </summary>
    public readonly string id_pokl;
    /// <summary>
    /// Poradove cislo uctenky [String(25)]
    /// </summary>
    public readonly string porad_cis;
    /// <summary>
    /// Datum a cas trzby [DateTime]    
    /// </summary>
    public readonly DateTime dat_trzby;
    /// <summary>
    /// Priznak rezimu EET [int]: 0 rezim bezny, 1 rezim zjednoduseny
    /// </summary>
    public readonly int rezim;

    /// <summary>
    /// The only amount that is not nullable: Get(XElement) turns a missing attribute into 0, and
    /// Empty also uses 0.
    /// </summary>
    public readonly decimal celk_trzba;
    /// <summary>
    /// The numbered amounts are nullable, so a missing attribute stays null instead of becoming 0.
    /// Both Get methods use an attribute named exactly like the field.
    /// </summary>
    public readonly decimal? zakl_dan1;
    public readonly decimal? dan1;
    public readonly decimal? zakl_dan2;
    public readonly decimal? dan2;
    public readonly decimal? zakl_dan3;
    public readonly decimal? dan3;

    public readonly string dic_poverujiciho;
    /// <summary>
    /// Further optional amounts; like the numbered ones they stay null when absent and are null in
    /// Empty.
    /// </summary>
    public readonly decimal? zakl_nepodl_dph;
    public readonly decimal? cest_sluz;
    public readonly decimal? pouzit_zboz1;
    public readonly decimal? pouzit_zboz2;
    public readonly decimal? pouzit_zboz3;
    public readonly decimal? urceno_cerp_zuct;
    public readonly decimal? cerp_zuct;
    /// <summary>
    /// Nullable flag read through AttributeValueBool; Empty sets it to false rather than null.
    /// </summary>
    public readonly bool? prvni_zaslani;

    /// <summary>
    /// Result codes set through With once a call has run; Get(EETData) writes FIK and BKP as the
    /// child elements x-fik and x-bkp.
    /// </summary>
    public readonly string FIK;
    public readonly string BKP;
    /// <summary>
    /// PKP is never written to XML, and Get(XElement) sets it to "", so it does not survive a round
    /// trip.
    /// </summary>
    public readonly string PKP;

    /// <summary>
    /// Error details are also left out of XML. Get(XElement) resets them to "" and 0, while Empty
    /// holds null for both.
    /// </summary>
    public readonly string ErrorMessage;
    public readonly int? ErrorType;

    /// <summary>
    /// Stores every argument as given, with no check or default, so a null font or string stays
    /// null here. Fallback values come only from Get(XElement) and Empty.
    /// </summary>
    public EETData(
      EETSaleMode saleMode,
      FontAttribute font,
      string dic_popl,
      int id_provoz,
      string id_pokl,
      string porad_cis,
      DateTime dat_trzby,
      int rezim,
      decimal celk_trzba,
      decimal? zakl_dan1,
      decimal? dan1,
      decimal? zakl_dan2,
      decimal? dan2,
      decimal? zakl_dan3,
      decimal? dan3,
      string dic_poverujiciho,
      decimal? zakl_nepodl_dph,
      decimal? cest_sluz,
      decimal? pouzit_zboz1,
      decimal? pouzit_zboz2,
      decimal? pouzit_zboz3,
      decimal? urceno_cerp_zuct,
      decimal? cerp_zuct,
      bool? prvni_zaslani,
      string fik, string bkp, string pkp,
      string errorMessage,
      int? errorType
    )
    {
      this.SaleMode = saleMode;
      this.Font = font;

      this.FIK = fik;
      this.BKP = bkp;
      this.PKP = pkp;

      this.dic_popl = dic_popl;
      this.id_provoz = id_provoz;
      this.id_pokl = id_pokl;
      this.porad_cis = porad_cis;
      this.dat_trzby = dat_trzby;
      this.rezim = rezim;
      this.celk_trzba = celk_trzba;
      this.zakl_dan1 = zakl_dan1;
      this.dan1 = dan1;
      this.zakl_dan2 = zakl_dan2;
      this.dan2 = dan2;
      this.zakl_dan3 = zakl_dan3;
      this.dan3 = dan3;
      this.dic_poverujiciho = dic_poverujiciho;
      this.zakl_nepodl_dph = zakl_nepodl_dph;
      this.cest_sluz = cest_sluz;
      this.pouzit_zboz1 = pouzit_zboz1;
      this.pouzit_zboz2 = pouzit_zboz2;
      this.pouzit_zboz3 = pouzit_zboz3;
      this.urceno_cerp_zuct = urceno_cerp_zuct;
      this.cerp_zuct = cerp_zuct;
      this.prvni_zaslani = prvni_zaslani;
      this.ErrorMessage = errorMessage;
      this.ErrorType = errorType;
    }

    /// <summary>
    /// Reads each field from an attribute named like it, with x-mod and x-font for mode and font.
    /// Missing values fall back as follows: font 0, id_provoz and rezim 0, dat_trzby
    /// DateTime.MinValue, celk_trzba 0, and the nullable amounts null.
    /// </summary>
    public static EETData Get(XElement e)
    {
      // x-mod is required: if AttributeValueInt yields null, .Value throws
      // InvalidOperationException. FIK and BKP are tried first as attributes and then as child
      // elements, and the child elements are the form Get(EETData) writes.
      return new EETData(/* mode */
                         (EETSaleMode)GlobalGalviren.AttributeValueInt(e, "x-mod").Value,
                     /* font */
                     (FontAttribute)(GlobalGalviren.AttributeValueInt(e, "x-font") ?? 0),
                     /* dic_popl */
                     GlobalGalviren.AttributeValue(e, "dic_popl", false),
                     /* id_provoz */
                     GlobalGalviren.AttributeValueInt(e, "id_provoz") ?? 0,
                     /* id_pokl */
                     GlobalGalviren.AttributeValue(e, "id_pokl", false),
                     /* porad_cis */
                     GlobalGalviren.AttributeValue(e, "porad_cis", false),
                     /* dat_trzby */
                     GlobalGalviren.AttributeValueDate(e, "dat_trzby") ?? DateTime.MinValue,
                     /* rezim */
                     GlobalGalviren.AttributeValueInt(e, "rezim") ?? 0,
                     /* celk_trzba */
                     GlobalGalviren.AttributeValueDecimal(e, "celk_trzba") ?? 0.0M,
                     /* zakl_dan1 */
                     GlobalGalviren.AttributeValueDecimal(e, "zakl_dan1"),
                     /* dan1 */
                     GlobalGalviren.AttributeValueDecimal(e, "dan1"),
                     /* zakl_dan2 */
                     GlobalGalviren.AttributeValueDecimal(e, "zakl_dan2"),
                     /* dan2 */
                     GlobalGalviren.AttributeValueDecimal(e, "dan2"),
                     /* zakl_dan3 */
                     GlobalGalviren.AttributeValueDecimal(e, "zakl_dan3"),
                     /* dan3 */
                     GlobalGalviren.AttributeValueDecimal(e, "dan3"),
                     /* dic_poverujiciho */
                     GlobalGalviren.AttributeValue(e, "dic_poverujiciho", false),
                     /* zakl_nepodl_dph */
                     GlobalGalviren.AttributeValueDecimal(e, "zakl_nepodl_dph"),
                     /* cest_sluz */
                     GlobalGalviren.AttributeValueDecimal(e, "cest_sluz"),
                     /* pouzit_zboz1 */
                     GlobalGalviren.AttributeValueDecimal(e, "pouzit_zboz1"),
                     /* pouzit_zboz2 */
                     GlobalGalviren.AttributeValueDecimal(e, "pouzit_zboz2"),
                     /* pouzit_zboz3 */
                     GlobalGalviren.AttributeValueDecimal(e, "pouzit_zboz3"),
                     /* urceno_cerp_zuct */
                     GlobalGalviren.AttributeValueDecimal(e, "urceno_cerp_zuct"),
                     /* cerp_zuct */
                     GlobalGalviren.AttributeValueDecimal(e, "cerp_zuct"),
                     /* prvni_zaslani */
                     GlobalGalviren.AttributeValueBool(e, "prvni_zaslani"),
                     /* fik */ GlobalGalviren.AttributeValue(e, "x-fik", false) ?? GlobalGalviren.ElementValue(e, "x-fik", false),
                             /* bkp */ GlobalGalviren.AttributeValue(e, "x-bkp", false) ?? GlobalGalviren.ElementValue(e, "x-bkp", false),
                             /* pkp */ "",
                             /* errorMessage */ "",
                             /* errorType */ 0
                         );
    }

    /// <summary>
    /// Writes mode and font as integers, which matches the casts in Get(XElement), and writes FIK
    /// and BKP as child elements. PKP, ErrorMessage and ErrorType are not written, so reading the
    /// result back gives "", "" and 0 for them.
    /// </summary>
    public static XElement Get(EETData e, string elementName = null)
    {
      return new XElement(elementName ?? "EETData").AddAttr("x-mod", (int)e.SaleMode)
                                                       .AddAttr("x-font", (int)e.Font)
                                                       .AddAttr("dic_popl", e.dic_popl)
                                                       .AddAttr("id_provoz", e.id_provoz)
                                                       .AddAttr("id_pokl", e.id_pokl)
                                                       .AddAttr("porad_cis", e.porad_cis)
                                                       .AddAttr("dat_trzby", e.dat_trzby)
                                                       .AddAttr("rezim", e.rezim)
                                                       .AddAttr("celk_trzba", e.celk_trzba)
                                                       .AddAttr("zakl_dan1", e.zakl_dan1)
                                                       .AddAttr("dan1", e.dan1)
                                                       .AddAttr("zakl_dan2", e.zakl_dan2)
                                                       .AddAttr("dan2", e.dan2)
                                                       .AddAttr("zakl_dan3", e.zakl_dan3)
                                                       .AddAttr("dan3", e.dan3)
                                                       .AddAttr("dic_poverujiciho", e.dic_poverujiciho)
                                                       .AddAttr("zakl_nepodl_dph", e.zakl_nepodl_dph)
                                                       .AddAttr("cest_sluz", e.cest_sluz)
                                                       .AddAttr("pouzit_zboz1", e.pouzit_zboz1)
                                                       .AddAttr("pouzit_zboz2", e.pouzit_zboz2)
                                                       .AddAttr("pouzit_zboz3", e.pouzit_zboz3)
                                                       .AddAttr("urceno_cerp_zuct", e.urceno_cerp_zuct)
                                                       .AddAttr("cerp_zuct", e.cerp_zuct)
                                                       .AddAttr("prvni_zaslani", e.prvni_zaslani)
                                                       .AddElement("x-fik", e.FIK)
                                                       .AddElement("x-bkp", e.BKP);
    }

    /// <summary>
    /// Copies every field and replaces only the result and error fields passed in. A null argument
    /// means "keep the current value", so With cannot clear a field back to null. For example,
    /// With(fik: "A") sets FIK to "A" and keeps BKP, PKP and the errors.
    /// </summary>
    public EETData With(
      string fik = null,
      string bkp = null,
      string pkp = null,
      string errorMessage = null,
      int? errorType = null)
    {
      // Arguments follow the constructor's order. A new field must be passed in the same position
      // here, in Get(XElement) and in Empty.
      return new EETData(this.SaleMode,
                         this.Font,
                         this.dic_popl,
                         this.id_provoz,
                         this.id_pokl,
                         this.porad_cis,
                         this.dat_trzby,
                         this.rezim,
                         this.celk_trzba,
                         this.zakl_dan1,
                         this.dan1,
                         this.zakl_dan2,
                         this.dan2,
                         this.zakl_dan3,
                         this.dan3,
                         this.dic_poverujiciho,
                         this.zakl_nepodl_dph,
                         this.cest_sluz,
                         this.pouzit_zboz1,
                         this.pouzit_zboz2,
                         this.pouzit_zboz3,
                         this.urceno_cerp_zuct,
                         this.cerp_zuct,
                         this.prvni_zaslani,
                         fik ?? this.FIK,
                         bkp ?? this.BKP,
                         pkp ?? this.PKP,
                         errorMessage ?? this.ErrorMessage,
                         errorType ?? this.ErrorType
                         );

    }

    /// <summary>
    /// Prazdne data
    /// </summary>
    public static readonly EETData Empty = new EETData(/* mode */
                                                       EETSaleMode.Print,
                                                   /* font */
                                                   (FontAttribute)0,
                                                   /* dic_popl */
                                                   "",
                                                   /* id_provoz */
                                                   0,
                                                   /* id_pokl */
                                                   "",
                                                   /* porad_cis */
                                                   "",
                                                   /* dat_trzby */
                                                   DateTime.MinValue,
                                                   /* rezim */
                                                   0,
                                                   /* celk_trzba */
                                                   0.0M,
                                                   /* zakl_dan1 */
                                                   null,
                                                   /* dan1 */
                                                   null,
                                                   /* zakl_dan2 */
                                                   null,
                                                   /* dan2 */
                                                   null,
                                                   /* zakl_dan3 */
                                                   null,
                                                   /* dan3 */
                                                   null,
                                                   /* dic_poverujiciho */
                                                   "",
                                                   /* zakl_nepodl_dph */
                                                   null,
                                                   /* cest_sluz */
                                                   null,
                                                   /* pouzit_zboz1 */
                                                   null,
                                                   /* pouzit_zboz2 */
                                                   null,
                                                   /* pouzit_zboz3 */
                                                   null,
                                                   /* urceno_cerp_zuct */
                                                   null,
                                                   /* cerp_zuct */
                                                   null,
                                                   /* prvni_zaslani */
                                                   false,
                                                   /* fik */
                                                   null,
                                                   /* bkp */
                                                   null,
                                                   /* pkp */
                                                   null,
                                                   /* errorMessage */
                                                   null,
                                                   /* errorType */
                                                   null);

  }
}
