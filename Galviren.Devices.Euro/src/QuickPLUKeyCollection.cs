/*
 * An ordered list of quick-key codes whose Add and Clear hide List's own and forward to them;
 * QuickPLU.GetData sends at most its first 16 entries.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.QuickPLUKeysCollection")]
    [Guid("BF63E296-A7A6-3B34-81F8-615E93B7057B")]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuickPLUKeyCollection : List<QuickPLUKey>
    {
        public new void Add(QuickPLUKey quickPLUKeys)
        {
            base.Add(quickPLUKeys);
        }

        public new void Clear()
        {
            base.Clear();
        }
    }
}
