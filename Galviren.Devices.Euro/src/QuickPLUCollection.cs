/*
 * Holds the quick keys to be programmed or read back. GetQuickPLUCollection first normalizes the
 * list to one entry for each number from 1 to CountQuickPLU, then concatenates each key's 26-byte
 * record. GetCollection builds the list from received packets and numbers the records from 1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tools;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.QuickPLUCollection")]
    [Guid("4E9A9E35-C4E8-367A-9076-321241A655F1")]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuickPLUCollection : List<QuickPLU>
    {
        public new void Add(QuickPLU quickPLU)
        {
            base.Add(quickPLU);
        }

        public new void Clear()
        {
            base.Clear();
        }

        public QuickPLU Create()
        {
            return new QuickPLU();
        }

        internal List<int> GetQuickPLUCollection(clsComm euroComm)
        {
            List<int> result = new List<int>();
            // This changes the collection itself: the empty entries added during the check stay in
            // it after the call.
            ControlOdrerCollection(euroComm.CashOptions.CountQuickPLU);
            foreach (QuickPLU quickPLU in this)
            {
                result.AddRange(quickPLU.GetData(euroComm));
            }
            return result;
        }

        private void ControlOdrerCollection(int count)
        {

            // Throws if there are more entries than count or if any number exceeds count. Numbers
            // of zero or below and duplicate numbers are not rejected.
            if (Count > count) throw new MessageException("Príliš veľa programovateľných kláves pre naprogramovanie. Maximály počet programovateľných kláves: '" + count + "'.");
            foreach (QuickPLU quickPLU in this)
                if (quickPLU.QuickPLUNumber > count) throw new MessageException("Nepovolené poradové číslo '" + quickPLU.QuickPLUNumber + "' programovateľnej klávesy '" + quickPLU.Name + "'.");
            // Each number from 1 to count that has no entry gets an empty QuickPLU, and then the
            // list is sorted by number. With count 4 and keys 2 and 4, keys 1 and 3 are added and
            // 104 bytes are produced.
            for (int i = 1; i <= count; i++)
            {
                bool err = false;
                foreach (QuickPLU quickPLU in this)
                    if (quickPLU.QuickPLUNumber == i)
                    {
                        err = true;
                        break;
                    }
                if (!err) Add(new QuickPLU(i));
            }
            Sort(Compare);
        }

        // ReSharper disable InconsistentNaming
        private int Compare(QuickPLU quickPlu1,QuickPLU quickPlu2)
        {
            if (quickPlu1.QuickPLUNumber < quickPlu2.QuickPLUNumber) return -1;
            if (quickPlu1.QuickPLUNumber == quickPlu2.QuickPLUNumber) return 0;
            return 1;
        }
        // ReSharper restore InconsistentNaming

        internal static QuickPLUCollection GetCollection(List<clsComm.Packet> packets, CashType cashType)
        {
            QuickPLUCollection collection = new QuickPLUCollection();
            const int QPLU_LENGTH = 26;
            int QPLUNo = 0;
            foreach (clsComm.Packet packet in packets)
            {
                // As in the DPH reader, the counter runs across packets, and each packet's data
                // must split into whole 26-byte records or GetRange throws.
                for (int i = 0; i < packet.Data.Count; i += QPLU_LENGTH)
                    collection.Add(QuickPLU.GetQuickPLU(cashType, packet.Data.GetRange(i, QPLU_LENGTH), ++QPLUNo));
            }
            return collection;
        }
    }
}
