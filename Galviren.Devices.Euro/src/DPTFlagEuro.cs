/*
 * A two-byte department flag for Euro registers. Its properties read and write fields packed into
 * byte 0 through FlagBase's GetInt, GetBit, SetInt and SetBit; no property addresses byte 1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.DPTFlagEuro")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class DPTFlagEuro : FlagBase,DPTFlag
    {
        public DPTFlagEuro()
        {
            Data = new List<int>(new[] { 0x61, 0x07 });
        }
        public new List<int> Data
        {
            get { return base.Data; }
            set { base.Data = value; }
        }

        public int DPH
        {
            // The setter accepts only 0–7, the same range that DPH.DphIndex enforces, even though
            // the field is four bits wide.
            get { return GetInt(0, 0, 4); }
            set
            {
                if (value < 0 || value > 7) throw new MessageException("Index daňovej hladiny mimo rozsah.");
                SetInt(0,0,4,value);
            }
        }

        public bool SaleOneItemOnly
        {
            get { return GetBit(0, 4); }
            set { SetBit(0,4,value);}
        }

        public int SaleKind
        {
            // The field is two bits at bits 5–6, so the setter's range of 0–3 uses every value the
            // field can hold.
            get { return GetInt(0,5,2);  }
            set
            {
                if (value < 0 || value > 3) throw new MessageException("Index možnosti predaja mimo rozsah.");
                SetInt(0, 5, 2, value);}
        }

        public bool SaleUnderStock
        {
            get { return GetBit(0,7); }
            set { SetBit(0,7,value); }
        }

        public int PriceLimit 
        { 
            get { return 0;}
            set {} 
        }
    }
}
