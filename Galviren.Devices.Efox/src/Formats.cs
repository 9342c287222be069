/*
 * Holds the receipt text formats for the Efox driver. Each BillItemFormat maps a text group, plus
 * a line number for header and trailer, to a text number. BillItemFormats is the editable list of
 * these entries: it can clone them item by item, replace its whole contents, add or remove entries
 * and give a summary with the entry count. Refresh must run after Destination changes for LineNo
 * to be shown or hidden.
 */
using Galviren.UI;
using System.Collections.Generic;
using System;
using Tools.Enums;
using System.ComponentModel;
using Tools.ComponentModel;
using Tools.ComponentModel.Design;
using static Galviren.Devices.Efox.EfoxDriver;
using System.Xml.Serialization;
using Tools.ConvertObjects;
using Newtonsoft.Json;

namespace Galviren.Devices.Efox
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BillItemFormats : List<BillItemFormat>, ICloneable
    {
        /// <summary>
        /// Clones each entry through BillItemFormat.Clone, which is a memberwise copy, so every
        /// copy shares its DynamicAttributeManager with the entry it came from.
        /// </summary>
        public object Clone()
        {
            BillItemFormats ret = new BillItemFormats();
            foreach (BillItemFormat item in this)
                ret.Add(item.Clone() as BillItemFormat);

            return ret;
        }

        public string FormText => "";

        public bool IsFormIcon => false;

        public object Copy()
        {
            return Clone();
        }

        public bool ControlNewValue(object newValue)
        {
            // A value that is not a BillItemFormats makes this cast throw, and a null value makes
            // the list copy below throw. Otherwise the method always returns true.
            BillItemFormats newFormats = (BillItemFormats)newValue;
            // The entries are copied before clearing, so passing this same list as newValue keeps
            // its contents.
            List<BillItemFormat> items = new List<BillItemFormat>(newFormats);
            Clear();
            AddRange(items);
            return true;
        }

        public bool CanAddItem => true;

        public bool CanRemoveItem => true;

        public object AddNewItem()
        {
            // The new entry starts with TextNo 1, LineNo 0 and the default Destination.
            BillItemFormat newItem = new BillItemFormat();
            base.Add(newItem);
            return newItem;
        }

        public void DeleteItem(object item)
        {
            // Objects that are not a BillItemFormat are ignored.
            if (item is BillItemFormat)
                base.Remove(item as BillItemFormat);
        }

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public string ExpandableString
        {
            get
            {
                // The count is read each time, so the text follows adds and deletes. The setter
                // ignores whatever value it is given.
                return string.Format("Formát dokladov (nastavených {0})", Count);
            }
            set { }
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class BillItemFormat : BindableBase, ICloneable
    {
        private const string CategoryBasic = "1. Základné";

        private FontAttributeGroup destination;
        private int lineNo;
        /// <summary>
        /// Starts at 1, so a new entry points at text 1 and not at 0.
        /// </summary>
        private int textNo = 1;
        DynamicAttributeManager dynamicAttributeManager = new DynamicAttributeManager();

        public BillItemFormat()
        {
        }

        #region property

        [DisplayName("Typ textu")]
        [OrderProperty(110)]
        [Description("Na ktorý text sa tento formát definuje.")]
        [Category("1. Základné")]
        [Browsable(true)]
        public FontAttributeGroup Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        [DisplayName("Číslo riadku")]
        [OrderProperty(115)]
        [Description("Číslo riadku hlavičky/päty dokladu.")]
        [Category("1. Základné")]
        [Browsable(true)]
        public int LineNo
        {
            get { return lineNo; }
            set { lineNo = value; }
        }

        [DisplayName("Číslo textu")]
        [OrderProperty(120)]
        [Description("Číslo textu z predlohy. Predlohu môžete vytlačiť v konfigurácii.")]
        [Category("1. Základné")]
        [Browsable(true)]
        public int TextNo
        {
            get { return textNo; }
            set
            {
                // Any value outside 0 to 63 is stored as 0. For example, 64 becomes 0 and -1
                // becomes 0.
                if (value < 0 || value > 63)
                    value = 0;

                textNo = value;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public FontAttribute FontAttribute
        {
            get
            {
                // Builds a new FontAttribute from TextNo on every read, so changes made to the
                // returned object are not kept.
                return new FontAttribute(TextNo);
            }
            set
            {
                // Goes through the TextNo setter, so an out-of-range FontAttDefNo is stored as 0.
                TextNo = value.FontAttDefNo;
            }
        }

        public override string ToString()
        {
            // For a header entry with LineNo 2 and TextNo 5, this gives the group description
            // followed by " (2) = text 5". Other groups leave out the line part.
            string ret = EnumTypeConverter.GetDescription(Destination);
            if (Destination == (FontAttributeGroup.FP_FAG_HEADER) || Destination == (FontAttributeGroup.FP_FAG_TRAILER))
                ret += string.Format(" ({0})", LineNo);

            ret += string.Format(" = text {0}", TextNo);

            return ret;
        }
        #endregion property

        #region DynamicAttributeManager

        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        public DynamicAttributeManager DynamicAttributeManager
        {
            get
            {
                return dynamicAttributeManager;
            }
            set
            {
                dynamicAttributeManager = value;
            }
        }

        public void Refresh()
        {
            // LineNo is visible only for header and trailer entries. The Destination setter does
            // not call this, so the visibility changes only when Refresh runs.
            dynamicAttributeManager.SetAttribute(DynamicAttributeType.Visible, this, nameof(LineNo), (Destination == (FontAttributeGroup.FP_FAG_HEADER) || Destination == (FontAttributeGroup.FP_FAG_TRAILER)));
        }

        #endregion DynamicAttributeManager

        #region ICloneable

        public object Clone()
        {
            // A shallow copy: destination, lineNo and textNo are values, but the manager reference
            // is shared.
            return this.MemberwiseClone();
        }

        #endregion ICloneable
    }
}
