/*
 * Customer display contract: text at a position, a DisplayData object, a demo run, or a clear.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface ICustomerDisplay
    {
        void DisplayRunDemo();
        void DisplayText(int position, string text);
        void DisplayClear();
        void DisplayData(DisplayData data);
    }
}
