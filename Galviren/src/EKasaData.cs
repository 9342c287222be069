/*
 * Immutable bundle of eKasa receipt data: sale mode, print font, paragon number and date,
 * recipient email, the result codes UID and OKP, and error details. Get(XElement) reads it from an
 * element. Get(EKasaData) writes it back, with UID and OKP as child elements and the error fields
 * left out. With returns a copy with the given result fields replaced. Empty uses
 * DateTime.MinValue for datumParagon, whereas Get(XElement) leaves a missing date null.
 */
using Newtonsoft.Json;
using Galviren.Classes;
using System;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Galviren
{
  /// <summary>
  /// Trida eKasa dat obsahujici vsetky strukturovane data nevyhnutne pri eKasa volanci
  /// </summary>
  public class EKasaData
  {
    /// <summary>
    /// Priznak rezimu (platby)
    /// </summary>
    public readonly EKasaSaleMode SaleMode;

    /// <summary>
    /// Formatovaci attributy tlace
    /// </summary>
    public readonly FontAttribute Font;

    /// <summary>
    /// Cislo paragonu
    /// </summary>
    public readonly string cisloParagon;

    /// <summary>
    /// Datum paragonu
    /// </summary>
    public readonly DateTime? datumParagon;

    /// <summary>
    /// Email prijemcu dokladu
    /// </summary>
    public readonly string email;


    /// <summary>
    /// Result codes; each is read from the x-okp or x-uid attribute first and then from the child
    /// element of that name, which is the form Get(EKasaData) writes.
    /// </summary>
    public readonly string OKP;

    public readonly string UID;

    /// <summary>
    /// Not stored in XML: Get(XElement) sets them to "" and 0, and Empty sets them to null.
    /// </summary>
    public readonly string ErrorMessage;
    public readonly int? ErrorType;

    /// <summary>
    /// In the parameter order uid comes before okp, and both come before the paragon fields; every
    /// value is stored as given.
    /// </summary>
    public EKasaData(
      EKasaSaleMode saleMode,
      FontAttribute font,
      string uid,
      string okp,
      string cislo_paragon,
      DateTime? datum_paragon,
      string email,
      string errorMessage,
      int? errorType
    )
    {
      this.SaleMode = saleMode;
      this.Font = font;

      this.UID = uid;
      this.OKP = okp;

      this.cisloParagon = cislo_paragon;
      this.datumParagon = datum_paragon;
      this.email = email;

      this.ErrorMessage = errorMessage;
      this.ErrorType = errorType;
    }

    /// <summary>
    /// x-mod is required. A missing datumParagon stays null.
    /// </summary>
    public static EKasaData Get(XElement e)
    {
      // A missing x-font becomes font 0, and the error fields start as "" and 0 whatever the
      // element holds.
      return new EKasaData(/* mode */
                             (EKasaSaleMode)GlobalGalviren.AttributeValueInt(e, "x-mod").Value,
                             /* font */
                             (FontAttribute)(GlobalGalviren.AttributeValueInt(e, "x-font") ?? 0),

                             /* uid */
                             GlobalGalviren.AttributeValue(e, "x-uid", false) ?? GlobalGalviren.ElementValue(e, "x-uid", false),

                             /* okp */
                             GlobalGalviren.AttributeValue(e, "x-okp", false) ?? GlobalGalviren.ElementValue(e, "x-okp", false),

                             /* cisloParagon */
                             GlobalGalviren.AttributeValue(e, "cisloParagon", false),

                             /* datumParagon */
                             GlobalGalviren.AttributeValueDate(e, "datumParagon"),

                             /* email */
                             GlobalGalviren.AttributeValue(e, "email", false),

                             /* errorMessage */ "",
                             /* errorType */ 0
                         );
    }

    /// <summary>
    /// Mode and font are written as integers to match the casts in Get(XElement); the error fields
    /// are dropped, so a round trip resets them.
    /// </summary>
    public static XElement Get(EKasaData e, string elementName = null)
    {
      return new XElement(elementName ?? "EKasaData").AddAttr("x-mod", (int)e.SaleMode)
                                                        .AddAttr("x-font", (int)e.Font)

                                                        .AddAttr("cisloParagon", e.cisloParagon)
                                                        .AddAttr("datumParagon", e.datumParagon)
                                                        .AddAttr("email", e.email)

                                                        .AddElement("x-uid", e.UID)
                                                        .AddElement("x-okp", e.OKP)
                                                        ;
    }

    /// <summary>
    /// Null arguments keep the current values, so a field cannot be reset to null here. Mode, font,
    /// the paragon fields and email are always copied unchanged.
    /// </summary>
    public EKasaData With(
      string uid = null,
      string okp = null,
      string errorMessage = null,
      int? errorType = null)
    {
      return new EKasaData(this.SaleMode,
                           this.Font,
                           uid ?? this.UID,
                           okp ?? this.OKP,
                           this.cisloParagon,
                           this.datumParagon,
                           this.email,
                           errorMessage ?? this.ErrorMessage,
                           errorType ?? this.ErrorType
                           );

    }

    /// <summary>
    /// Prazdne data
    /// </summary>
    public static readonly EKasaData Empty = new EKasaData(/* mode */
                                                             EKasaSaleMode.Print,
                                                         /* font */
                                                         (FontAttribute)0,
                                                         /* uid */
                                                         "",
                                                         /* okp */
                                                         "",
                                                         /* cisloParagon */
                                                         "",
                                                         /* datumParagon */
                                                         DateTime.MinValue,
                                                         /* email */
                                                         "",
                                                         /* errorMessage */
                                                         null,
                                                         /* errorType */
                                                         null);
  }

}
