/*
 * Customer identifier made of a code and its type, converted to and from an XML element whose
 * typKod attribute holds the type as an integer and whose kod attribute holds the code.
 */
using Newtonsoft.Json;
using Galviren.Classes;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Galviren
{
  public class CustomerData
  {
    public string kod;
    public CustomerIDType typKod;    

    public CustomerData(CustomerIDType typ_kod, string kod)
    {
      this.typKod = typ_kod;
      this.kod = kod;
    }

    public static CustomerData Get(XElement e)
    {
      // typKod is required: if AttributeValueInt yields null, .Value throws
      // InvalidOperationException.
      return new CustomerData((CustomerIDType)GlobalGalviren.AttributeValueInt(e, "typKod").Value,
                                            GlobalGalviren.AttributeValue(e, "kod", false));
    }

    /// <summary>
    /// The element name defaults to "odberatel"; Get(XElement) does not check the name, so any
    /// element with these attributes is read back.
    /// </summary>
    public static XElement Get(CustomerData e, string elementName = null)
    {
      return new XElement(elementName ?? "odberatel").AddAttr("typKod", (int)e.typKod)
                                                     .AddAttr("kod", e.kod);
    }

  }

}
