/*
 * Holds a list of bill item formats that can be deep-copied and edited in place by adding,
 * deleting or replacing its entries. Clone builds a new list holding a clone of each entry, and
 * Copy returns the same result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galviren.Classes.Device.Elfp
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BillItemFormats : List<BillItemFormat>, ICloneable
    {
        public object Clone()
        {
            BillItemFormats clone = new BillItemFormats();
            // An entry whose Clone result is not a BillItemFormat is added as null.
            foreach (BillItemFormat item in this) clone.Add(item.Clone() as BillItemFormat);
            return clone;
        }
        public string FormText { get { return ""; } }
        public bool IsFormIcon { get { return false; } }
        public object Copy()
        {
            return Clone();
        }

        public bool ControlNewValue(object newValue)
        {
            // Throws if newValue is not BillItemFormats; the entries are copied before clearing,
            // so passing this same list keeps its contents.
            BillItemFormats formats = (BillItemFormats)newValue;
            List<BillItemFormat> items = new List<BillItemFormat>(formats);
            Clear();
            base.AddRange(items);
            return true;
        }

        public bool CanAddItem { get { return true; } }

        public bool CanRemoveItem { get { return true; } }

        public object AddNewItem()
        {
            BillItemFormat format = new BillItemFormat();
            // The new entry goes at the end and is returned so the caller can fill it in.
            base.Add(format);
            return format;
        }

        public void DeleteItem(object item)
        {
            // Other argument types, including null, are ignored, and Remove drops only the first
            // matching entry.
            if (item is BillItemFormat) Remove(item as BillItemFormat);
        }

        /// <summary>
        /// The count summary is left out of XML and JSON output and hidden from property grids, and
        /// its setter discards any value.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [Browsable(false)]
        public string ExpandableString { get { return $"Formát dokladov (nastavených {this.Count})"; } set {; } }
    }
}
